using UnityEngine;

/// <summary>
/// Enemy health; reaching zero destroys the object and, unless ignoreCoins is set, pays its AI coin
/// reward.
/// </summary>
public class HealthComponent : MonoBehaviour
{

    public float maxHealth;

    private float health;

    // Use this for initialization
    void Awake()
    {
        health = maxHealth;
    }

    public void addDamage(float damage, bool ignoreCoins = false)
    {
        // Destroy is deferred, so a hit after the killing one in the same frame pays nothing more.
        if (health <= 0)
            return;

        health -= damage;
        if (health <= 0)
        {
            // Requires an AI component on the same object when coins are paid.
            if(!ignoreCoins)
                Coins.coins += GetComponent<AI>().coins;

            Destroy(gameObject);
        }
    }
}
