/*
 * Acts as the goal trigger: each collider with an AI component that enters costs its damage in
 * health and is destroyed, and the HUD shows the new value.
 */
using UnityEngine;

public class EndPoint : MonoBehaviour
{
    public int maxHealth = 100;
    private int health = 100;
    private HUD hud;

    void Start()
    {
        hud = FindObjectOfType<HUD>();
        health = maxHealth;
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.GetComponent<AI>() != null)
        {
            health -= col.GetComponent<AI>().damage;
            Destroy(col.gameObject);
            hud.showHealth(health, maxHealth);
        }
    }
}
