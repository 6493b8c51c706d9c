/*
 * A tower fires projectiles on its own cooldown at whatever target UnitManager assigns to its
 * target field, and it moves through the stats in levelData on each upgrade. Placed must run for
 * the tower to be registered with UnitManager; until then nothing sets a target, so it never
 * fires. CompareUpgrade sends the current, next and final level stats to an UpgradePanel, whose
 * upgrade button spends coins and then calls Upgrade. Start resets the tower to level 0, so
 * levelData needs at least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tower : MonoBehaviour {

    /// <summary>
    /// One entry per level, indexed by currentLevel; the last entry is the maximum level.
    /// </summary>
    public TowerStats[] levelData;
    [HideInInspector]
    public TowerStats currentLevelData;

    int currentLevel;

    public int buildingCost;
    public string displayName;
    public string soundName;
    public float volume;
    public float range;
    public bool attackStrongestTarget;
    public bool freeze;

    [Header("Unit")]
    public GameObject unitPrefab;
    public GameObject unitSpawnPos;
    public GameObject projectileSpawnPos;
    public GameObject projectile;
    public bool unitLookAtTarget;
    public bool rotateTowardsTarget;
    public float projectileSpeed = 5;

    GameObject unit;

    /// <summary>
    /// Seconds left before the next shot; it counts down only while positive, so a shot is taken on
    /// the first frame it reaches zero or below.
    /// </summary>
    float cooldown;
    public HealthComponent target;
    /// <summary>
    /// Divides the shot interval: with speed 1.5 and a multiplier of 2, the cooldown becomes 0.75
    /// s.
    /// </summary>
    [HideInInspector]
    public float speedMultiplier=1;

    void Start () {
        currentLevel = 0;
        currentLevelData = levelData[0];
    }
	
	void Update () {
        if (cooldown > 0)
        {
            cooldown -= Time.deltaTime;
        }
        else {
            if (target != null) {
                // The cooldown is reset only when a shot is actually fired, so a tower without a
                // target stays ready and fires on the very frame it gets one.
                cooldown = currentLevelData.speed / speedMultiplier;
                var obj = (GameObject)Instantiate(projectile);
                // Converts the spawn point's local origin to world space, giving the spawn
                // object's world position.
                obj.transform.position = projectileSpawnPos.transform.TransformPoint(Vector3.zero);
                var targetPos = target.transform.position;
                // Aims 1.5 units above the target's pivot.
                targetPos.y +=1.5f;
                // Only the yaw toward the target is used; the fixed 90° pitch lays the projectile
                // flat.
                obj.transform.rotation = Quaternion.Euler(90, Quaternion.LookRotation(targetPos - obj.transform.position).eulerAngles.y, 0);
                obj.GetComponent<Projectile>().deactivated = false;
                obj.GetComponent<Projectile>().target = target.transform;
                obj.GetComponent<Projectile>().speed = projectileSpeed;
                obj.GetComponent<Projectile>().damage = currentLevelData.damage;
                if (freeze) {
                    obj.GetComponent<Projectile>().freezeTime = 2;
                }
                if (soundName != null) {
                    SoundManager.Play(soundName, obj.transform.position,volume,range);
                }
                if (unitLookAtTarget)
                {
                    unit.transform.rotation = Quaternion.Euler(0, Quaternion.LookRotation(targetPos - unit.transform.position).eulerAngles.y, 0);
                }
            }
        }

        if (rotateTowardsTarget && target != null) {
            transform.rotation = Quaternion.Euler(-90, Quaternion.LookRotation(target.transform.position-unit.transform.position).eulerAngles.y, 0);
        }
	}

    /// <summary>
    /// Spawns the optional unit model as a child placed at the spawn marker's local position.
    /// Registration with UnitManager happens only inside this branch, so a tower with no unitPrefab
    /// is never given targets.
    /// </summary>
    public virtual void  Placed() {
        if (unitPrefab != null)
        {
            unit = Instantiate(unitPrefab);
            unit.transform.SetParent(gameObject.transform);
            unit.transform.localPosition = unitSpawnPos.transform.localPosition;

            UnitManager.instance.registerTower(this);
        }
    }

    /// <summary>
    /// Each row pairs the current and next level with the final level's value, which the compare
    /// panel uses as the scale for its bars; at max level, getNextData returns the current stats,
    /// so both columns match.
    /// </summary>
    public virtual void  CompareUpgrade(UpgradePanel panel)
    {
        var list = new List<UpgradePanel.CompareValue>();
        list.Add(new UpgradePanel.CompareValue("Damage:",currentLevelData.damage.ToString(), getNextData().damage.ToString(), currentLevelData.damage, getNextData().damage, getLastLevel().damage));
        list.Add(new UpgradePanel.CompareValue("Range:", currentLevelData.range.ToString(), getNextData().range.ToString(), currentLevelData.range, getNextData().range, getLastLevel().range));
        list.Add(new UpgradePanel.CompareValue("Speed:", currentLevelData.speed.ToString()+"s", getNextData().speed.ToString() + "s", currentLevelData.speed, getNextData().speed, getLastLevel().speed));
        // The level is sent 1-based (currentLevel+1) together with the total number of levels,
        // e.g. "Level 1/3" for a new three-level tower.
        panel.Compare(list, currentLevelData.upgradeCost,this,currentLevel+1,levelData.Length);
    }

    /// <summary>
    /// The guard makes calls at max level do nothing; coins are deducted by the caller before this
    /// runs.
    /// </summary>
    public virtual void Upgrade() {
        if (UpgradeAvailable())
        {
            currentLevel++;
            currentLevelData = levelData[currentLevel];
            // The mesh is always swapped, but materials are swapped only when the new level lists
            // some, so otherwise the previous ones are kept.
            gameObject.GetComponent<MeshFilter>().sharedMesh = currentLevelData.model;
            if (currentLevelData.materials != null && currentLevelData.materials.Length>0) {
                gameObject.GetComponent<MeshRenderer>().sharedMaterials = currentLevelData.materials;
            }
            Instantiate(HUD.instance.upgradeParticleSystem, gameObject.transform.position+Vector3.up*0.3f,Quaternion.Euler(-90,0,0));
            SoundManager.Play("Upgrade", gameObject.transform.position,0.75f,100f);
        }
    }

    /// <summary>
    /// With three levels, this is true at levels 0 and 1 and false at level 2.
    /// </summary>
    public bool UpgradeAvailable() {
        if (currentLevel < levelData.Length-1)
        {
            return true;
        }
        return false;
    }

    TowerStats getNextData() {
        if (currentLevel < levelData.Length - 1)
        {
           return levelData[currentLevel + 1];
        }
        return currentLevelData;
    }

    /// <summary>
    /// Stats of the highest level, used as the maximum for the comparison bars.
    /// </summary>
    TowerStats getLastLevel() {
        return levelData[levelData.Length - 1];
    }
}

[System.Serializable]
public class TowerStats {
    public float damage;
    public float range;
    public float speed;
    public int upgradeCost;
    public Mesh model;
    public Material[] materials;
}
