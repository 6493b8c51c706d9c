/*
 * Holds the enemy path and runs the waves. Awake stores waypoint positions flattened to y = 0 and
 * builds the terrain for BattleData.biome. startNextWave raises the wave number, gets its
 * SpawnData from WaveCreator and starts spawnUpdate, which spawns, paths and registers each enemy
 * in turn, then waits until no units remain and tells the HUD the round is over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Map : MonoBehaviour
{
    public static Map instance;

    public GameObject startPos;
    public GameObject endPos;

    public GameObject[] movementWaypoints;

    private Vector3[] wayPoints;

    public int currentWave;


    void Awake()
    {
        instance = this;
        // Positions are read once here, so moving waypoint objects later does not change the path.
        wayPoints = new Vector3[movementWaypoints.Length];
        for (int i = 0; i < wayPoints.Length; i++)
        {
            wayPoints[i] = movementWaypoints[i].transform.position;
            wayPoints[i].y = 0;
        }

        FindObjectOfType<RandomTerrainGenerator>().createEnvironment(gameObject, BattleData.biome);


    }

    public void startNextWave()
    {
        currentWave++;
        SpawnData[] data = WaveCreator.instance.getWave(currentWave, BattleData.difficulty);
        StartCoroutine(spawnUpdate(data));
    }

    IEnumerator spawnUpdate(SpawnData[] data)
    {
        for(int i = 0; i < data.Length; i++)
        {
            GameObject obj = Instantiate(data[i].prefab);
            // Every enemy gets the same array object, not its own copy.
            obj.GetComponent<AI>().wayPoints = wayPoints;

            // TransformPoint of the zero vector is startPos's world position.
            obj.transform.position = startPos.transform.TransformPoint(Vector3.zero);

            UnitManager.instance.registerEnemy(obj.GetComponent<HealthComponent>());

            yield return new WaitForSeconds(data[i].waitTime); 
        }

        // Checked once per frame, so the round only ends when UnitManager counts no units left.
        while (UnitManager.instance.UnitAmount > 0)
            yield return null;

        HUD.instance.roundFinished(currentWave);


        yield return null;
    }




}
