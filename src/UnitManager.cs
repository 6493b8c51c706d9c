/*
 * Keeps the singleton lists of registered towers and living enemies, and each frame assigns every
 * tower a target. Towers join through Tower.Placed and leave through the delete button in
 * UpgradePanel. Enemies join through registerEnemy and leave only when they compare equal to null,
 * that is, after they are destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour {

    static public UnitManager instance;

    List<Tower> towers = new List<Tower>();
    List<HealthComponent> enemies = new List<HealthComponent>();

    void Awake() {
        // The static instance is set here, so other scripts must not use it before this Awake
        // runs.
        instance = this;
        StartCoroutine(slowUpdate());
    }

    public void registerTower(Tower t) {
        towers.Add(t);
    }

    public void removeTower(Tower t) {
        towers.Remove(t);
    }

    public void registerEnemy(HealthComponent h) {
        enemies.Add(h);
    }

    /// <summary>
    /// Counts every registered entry, including any destroyed since the last cleanup pass.
    /// </summary>
    public int UnitAmount {
        get { return enemies.Count; }
    }

    public List<Tower> Towers {
        get { return towers; }
    }
     
    IEnumerator slowUpdate()
    {
        // The coroutine runs for the whole lifetime of this component and resumes once per frame
        // because it yields null.
        while (true)
        {
            //clean up dead or destroyed objects
            for (int i = enemies.Count-1; i >= 0; i--)
            {

                // Iterating backwards keeps the indices of entries not yet visited valid after
                // RemoveAt.
                if (enemies[i] == null) {
                    enemies.RemoveAt(i);
                }
            }
            // set all the targethealth
            for (int x = 0; x < towers.Count; x++)
            {
                if (towers[x].target != null) {
                    // A target is kept until it moves farther than range away; the continue skips
                    // a new search, so towers keep their target instead of switching to a closer
                    // one.
                    if (Vector3.Distance(towers[x].transform.position, towers[x].target.transform.position) > towers[x].currentLevelData.range)
                    {
                        towers[x].target = null;
                    }
                    else {
                        continue;
                    }
                }
               

                int targetId = -1;
                // Holds the distance of the current best candidate and is valid only once targetId
                // is no longer -1.
                float dist = 0;
                // Default mode chooses the nearest enemy strictly within range; a tie with the
                // nearest found so far keeps the earlier list entry.
                if (towers[x].attackStrongestTarget == false)
                {
                    for (int i = 0; i < enemies.Count; i++)
                    {
                        var d = Vector3.Distance(enemies[i].transform.position, towers[x].transform.position);
                        if (d < towers[x].currentLevelData.range)
                        {
                            if (targetId == -1)
                            {
                                targetId = i;
                                dist = d;
                            }
                            else if (d < dist)
                            {
                                targetId = i;
                                dist = d;
                            }
                        }
                    }
                }
                else
                {
                    // Strongest mode compares maxHealth rather than current health, and the
                    // earliest entry wins ties. For example, enemies with maxHealth 50, 80 and 80
                    // in range give index 1.
                    for (int i = 0; i < enemies.Count; i++)
                    {
                        var d = Vector3.Distance(enemies[i].transform.position, towers[x].transform.position);
                        if (d < towers[x].currentLevelData.range)
                        {
                            if (targetId == -1)
                            {
                                targetId = i;
                            }
                            else if (enemies[i].maxHealth > enemies[targetId].maxHealth)
                            {
                                targetId = i;
                            }
                        }
                    }
                }
                // If no enemy is in range, the target stays null and the tower does not fire.
                if (targetId != -1)
                {
                    towers[x].target = enemies[targetId];
                }
            }

            yield return null;
        }
    }
}
