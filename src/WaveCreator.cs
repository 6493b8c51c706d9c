/*
 * Builds a random enemy wave from a point budget that grows with wave level and difficulty. Each
 * pick is drawn from enemies already allowed at this level that still fit the remaining budget,
 * and its difficulty is subtracted from it. Each spawn also gets a random wait time that scales
 * with that enemy's difficulty.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class WaveCreator : MonoBehaviour {

    public static WaveCreator instance;
    public EnemyData[] enemies;

    void Awake() {
        instance = this;
    }

    public SpawnData[] getWave(int level, float difficulty) {
        var wave = new List<SpawnData>();

        // For example, level 4 at difficulty 1 gives 4^1.05 × 2.5 ≈ 10.7 points.
        float points = Mathf.Pow(level * difficulty,1.05f)*2.5f;

        // The last pick may push points below zero, so a wave can cost slightly more than its
        // budget.
        while (points > 0)
        {
            var data = getDataForPoints(level, points);
            if (data == null) {
                break;
            }

            points -= data.difficulty;
            // A difficulty-5 enemy gets maxWait 1.5; one time in twenty (Random.Range(0,20)
            // returns 0–19) it becomes 7.5 before the clamp.
            float maxWait = 0.3f * data.difficulty;
            if (UnityEngine.Random.Range(0, 20) == 0)
            {
                maxWait *= 5;
            }
            maxWait = Mathp.Clamp(maxWait, 0.3f, 5);
            
            // The actual wait is chosen uniformly between 0.1 and maxWait.
            wave.Add(new SpawnData(data.prefab, UnityEngine.Random.Range(0.1f, maxWait)));
        }

        return wave.ToArray();
    }

    EnemyData getDataForPoints(int level, float points) {
        // An enemy qualifies when it fits the remaining points and the level has reached its
        // firstPossibleWave.
        var possibleEnemies = enemies.Where(n => n.difficulty <= points && level >= n.firstPossibleWave).ToArray();
        if (possibleEnemies == null || possibleEnemies.Length == 0)
        {
            // When nothing qualifies, the first entry is used whatever its cost, so enemies[0] is
            // the fallback and its difficulty is what ends the loop.
            return enemies[0];
        }
        else if (possibleEnemies.Length == 1)
        {
            return possibleEnemies[0];
        }
        else {
            return possibleEnemies[UnityEngine.Random.Range(0, possibleEnemies.Length)];
        }
    }
}

[System.Serializable]
public class EnemyData
{
    public GameObject prefab;
    [Range(0, 100)]
    public float difficulty;
    public int firstPossibleWave;
}

public class SpawnData
{
    public GameObject prefab;
    public float waitTime;

    public SpawnData(GameObject prefab, float waitTime) {
        this.prefab = prefab;
        this.waitTime = waitTime;
    }
}
