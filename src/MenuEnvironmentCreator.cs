/*
 * Builds the menu backdrop around this object in Awake, passing 0 where Map passes
 * BattleData.biome.
 */
using UnityEngine;

public class MenuEnvironmentCreator : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        FindObjectOfType<RandomTerrainGenerator>().createEnvironment(gameObject, 0);
    }
}
