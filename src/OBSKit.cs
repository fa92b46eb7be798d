using UnityEngine;

/// <summary>
/// An obstacle kit: the enemies it places through EnemyManager, the special spawners that may hold
/// a chest or power-up, and the end node the next kit chains onto.
/// </summary>
public class OBSKit : MonoBehaviour
{
    #region Variables
    [Header("Kit Nodes")]
    public Transform endNode;

    [Header("Difficulty")]
    public ObsKitDifficulty currentDifficulty;

    /// <summary>
    /// Where the kit's enemies appear; point i gets enemyPrefabs[i] (wrapping round when there are
    /// fewer prefabs than points).
    /// </summary>
    [Header("Enemy Spawns")]
    public Transform[] enemySpawnPoints;
    public GameObject[] enemyPrefabs;

    [Header("Special Item Spawns")]
    public Transform[] specialSpawners;

    [HideInInspector] public bool specialItemHasSpawned;

    private GameObject anchorPoint;
    private GameObject specialItem;
    #endregion

    #region Methods
    /// <summary>
    /// Spawns the kit's enemies at its spawn points.
    /// </summary>
    public void SetSpawns()
    {
        if (enemyPrefabs.Length == 0 || EnemyManager.Instance == null)
        {
            return;
        }

        for (int i = 0; i < enemySpawnPoints.Length; i++)
        {
            if (enemySpawnPoints[i] == null) continue;

            GameObject prefab = enemyPrefabs[i % enemyPrefabs.Length];
            EnemyManager.Instance.SpawnEnemy(prefab, enemySpawnPoints[i].position, this);
        }
    }

    /// <summary>
    /// Puts the kit's anchor point on its end node and hands it to ObsKitSpawner as the newest
    /// anchor; once the player's spawn checker is far enough past it, the oldest kit is recycled and
    /// a new one spawned.
    /// </summary>
    public void CreateAnchorTransform()
    {
        if (anchorPoint == null)
        {
            GameObject prefab = ObsKitSpawner.Instance != null ? ObsKitSpawner.Instance.kitAnchorPointPrefab : null;
            anchorPoint = prefab != null ? Instantiate(prefab) : new GameObject();
            anchorPoint.name = "KitAnchorPoint";
            anchorPoint.transform.SetParent(transform, false);
        }

        anchorPoint.SetActive(true);
        anchorPoint.transform.position = endNode != null ? endNode.position : transform.position;

        if (ObsKitSpawner.Instance != null)
        {
            ObsKitSpawner.Instance.latestKitAnchorPoint = anchorPoint;
        }
    }

    /// <summary>
    /// Places a chest or a power-up (DesignManager's prefabs) at a random special spawner and
    /// registers it with PowerupManager.
    /// </summary>
    public void SetForSpecial(SpecialType _type)
    {
        if (specialSpawners.Length == 0)
        {
            return;
        }

        GameObject prefab = _type == SpecialType.Chest ? DesignManager.Instance.chestPrefab : DesignManager.Instance.powerupPrefab;
        if (prefab == null)
        {
            return;
        }

        Transform spawner = specialSpawners[Random.Range(0, specialSpawners.Length)];
        if (spawner == null)
        {
            return;
        }

        specialItem = Instantiate(prefab, spawner, false);
        specialItem.transform.position = spawner.position;

        // One power-up prefab serves every kind; the special names the power-up it holds.
        Powerup powerup = specialItem.GetComponent<Powerup>();
        if (powerup != null && _type != SpecialType.Chest)
        {
            powerup.powerupType = ToPowerUpType(_type);
        }

        PowerupManager.Instance.activeSpecialItems.Add(specialItem);
    }

    /// <summary>
    /// Readies the kit for its pool: a special item the player never reached is removed.
    /// </summary>
    public void ResetKit()
    {
        specialItemHasSpawned = false;

        if (specialItem != null)
        {
            PowerupManager.Instance.activeSpecialItems.Remove(specialItem);
            Destroy(specialItem);
        }

        specialItem = null;
    }

    private static PowerUpType ToPowerUpType(SpecialType _type)
    {
        switch (_type)
        {
            case SpecialType.SuperCharge:
                return PowerUpType.SuperCharge;
            case SpecialType.CoinFrenzy:
                return PowerUpType.CoinFrenzy;
            case SpecialType.SuperScore:
                return PowerUpType.SuperScore;
            default:
                return PowerUpType.None;
        }
    }
    #endregion
}
