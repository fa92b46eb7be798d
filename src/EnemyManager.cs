using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the enemies of the obstacle kits and ticks every active one each frame through
/// Enemy.UpdateEnemy (enemies have no Update of their own). Also owns the enemy difficulty, which
/// rises with every checkpoint reached.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    public static EnemyManager Instance;

    #region Static Values
    /// <summary>
    /// Colour every enemy (and the player) eases toward; shifts with the difficulty.
    /// </summary>
    public static Color currentEnemyTintTarget = Color.white;

    /// <summary>
    /// Speed and animation multiplier of every enemy; rises with the difficulty.
    /// </summary>
    public static float currentMulitpler = 1f;
    #endregion

    #region Variables
    [HideInInspector] public List<Enemy> activeEnemies = new List<Enemy>();

    /// <summary>
    /// Speed at which enemies walk toward the player.
    /// </summary>
    [Header("Movement")]
    public float distanceSpeed = 1.5f;
    /// <summary>
    /// How fast the torch pushes a stunned enemy back.
    /// </summary>
    public float pushBackStrength = 6f;

    /// <summary>
    /// Below this score (outside minigames) enemies burn almost at once.
    /// </summary>
    [Header("Difficulty")]
    public float enemyInstantKillDistance = 20f;
    /// <summary>
    /// Scales every enemy's time to die; 1 at the first checkpoint.
    /// </summary>
    [HideInInspector] public float globalEnemyDifficultyMultiplier = 1f;
    [SerializeField] private float difficultyIncreasePerCheckpoint = 0.15f;
    [SerializeField] private float maxEnemyDifficultyMultiplier = 4f;
    [SerializeField] private float speedIncreasePerCheckpoint = 0.05f;
    [SerializeField] private float maxSpeedMultiplier = 1.75f;
    /// <summary>
    /// Metres of a normal run counted as one checkpoint when a minigame gives its difficulty as a
    /// distance (checkpoints past the milestone table are 200 m apart).
    /// </summary>
    [SerializeField] private float metresPerCheckpoint = 200f;

    [Header("Tint")]
    [SerializeField] private Color easyTint = Color.white;
    [SerializeField] private Color hardTint = new Color(1f, 0.45f, 0.45f, 1f);
    [SerializeField] private int checkpointsUntilFullTint = 10;

    /// <summary>
    /// Enemies this far behind the player are removed.
    /// </summary>
    [Header("Clean Up")]
    [SerializeField] private float outOfRangeDistance = 15f;
    #endregion

    #region Unity Fns
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        CalculateGlobalDifficultyIncrease();
    }

    private void Update()
    {
        UpdateEnemies(Time.deltaTime);

        if (GameManager.IsCurrentGameState(GameState.InGame))
        {
            ClearOutOfRangeEnemies();
        }
    }
    #endregion

    #region Spawning
    /// <summary>
    /// Creates an enemy at _position facing the player, initialises it and starts its spawn
    /// animation; from then on it is ticked every frame until it dies.
    /// </summary>
    public Enemy SpawnEnemy(GameObject _enemyPrefab, Vector3 _position, OBSKit _kit)
    {
        if (_enemyPrefab == null)
        {
            return null;
        }

        GameObject enemyObject = Instantiate(_enemyPrefab);
        enemyObject.transform.SetParent(transform, true);

        Enemy enemy = enemyObject.GetComponent<Enemy>();
        if (enemy == null)
        {
            Debug.LogWarning("Enemy prefab without an Enemy component: " + _enemyPrefab.name);
            Destroy(enemyObject);
            return null;
        }

        // Faces the player on the ground plane; the enemy turns toward the player as it chases.
        Quaternion rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f));
        if (Player.Instance != null)
        {
            Vector3 toPlayer = Player.Instance.GetNodePositon() - _position;
            toPlayer.y = 0f;
            if (toPlayer.x * toPlayer.x + toPlayer.z * toPlayer.z > 0.0001f)
            {
                rotation = Quaternion.LookRotation(toPlayer);
            }
        }

        // UpdateEnemy writes position and rotation to the transform, so both are set first.
        enemy.position = _position;
        enemy.rotation = rotation;
        enemyObject.transform.SetPositionAndRotation(_position, rotation);
        enemy.kitSpawnedIn = _kit;

        enemy.Init();
        enemy.ChangeState(EnemyState.Spawning);

        activeEnemies.Add(enemy);
        return enemy;
    }

    /// <summary>
    /// Ticks every active enemy; those that report false (dying or dead) leave the list and are
    /// destroyed.
    /// </summary>
    private void UpdateEnemies(float _deltaTime)
    {
        // Backwards, because an enemy's death (an exploding ghoul) can change others in the list.
        for (int i = activeEnemies.Count - 1; i > -1; i--)
        {
            if (i >= activeEnemies.Count) continue;

            Enemy enemy = activeEnemies[i];

            if (enemy == null)
            {
                activeEnemies.RemoveAt(i);
                continue;
            }

            if (!enemy.UpdateEnemy(_deltaTime))
            {
                activeEnemies.Remove(enemy);
                Destroy(enemy.gameObject);
            }
        }
    }
    #endregion

    #region Difficulty
    /// <summary>
    /// Difficulty for the checkpoint reached (SaveData.GetCurrentMilestone): time to die, enemy
    /// speed and tint.
    /// </summary>
    public void CalculateGlobalDifficultyIncrease()
    {
        ApplyDifficulty(SaveData.GetCurrentMilestone());
    }

    /// <summary>
    /// Time-to-die multiplier of a minigame whose enemies are as tough as at _distanceOfDifficulty
    /// metres of a normal run.
    /// </summary>
    public float CalculateMinigameEnemyDifficulty(float _distanceOfDifficulty)
    {
        float checkpoints = Math.Max(0f, _distanceOfDifficulty) / metresPerCheckpoint;
        return Math.Min(1f + difficultyIncreasePerCheckpoint * checkpoints, maxEnemyDifficultyMultiplier);
    }

    /// <summary>
    /// After the save data was cleared: back to the difficulty of the first checkpoint.
    /// </summary>
    public void ResetValuesForGameReset()
    {
        ClearAllEnemies();
        ApplyDifficulty(SaveData.GetCurrentMilestone());
    }

    private void ApplyDifficulty(int _checkpointsReached)
    {
        int checkpoints = Math.Max(0, _checkpointsReached);

        globalEnemyDifficultyMultiplier = Math.Min(1f + difficultyIncreasePerCheckpoint * checkpoints, maxEnemyDifficultyMultiplier);
        currentMulitpler = Math.Min(1f + speedIncreasePerCheckpoint * checkpoints, maxSpeedMultiplier);

        float tintAmount = checkpointsUntilFullTint > 0 ? (float)checkpoints / checkpointsUntilFullTint : 1f;
        currentEnemyTintTarget = Color.Lerp(easyTint, hardTint, tintAmount);
    }
    #endregion

    #region Clearing
    /// <summary>
    /// Removes every enemy without effects (end of round, back to the menu).
    /// </summary>
    public void ClearAllEnemies()
    {
        for (int i = activeEnemies.Count - 1; i > -1; i--)
        {
            if (activeEnemies[i] != null)
            {
                Destroy(activeEnemies[i].gameObject);
            }
        }

        activeEnemies.Clear();
    }

    /// <summary>
    /// Removes the enemies the player has left behind.
    /// </summary>
    public void ClearOutOfRangeEnemies()
    {
        if (Player.Instance == null) return;

        float playerZ = Player.Instance.GetNodePositon().z;
        List<Enemy> outOfRange = new List<Enemy>();

        for (int i = 0; i < activeEnemies.Count; i++)
        {
            if (activeEnemies[i] != null && activeEnemies[i].position.z < playerZ - outOfRangeDistance)
            {
                outOfRange.Add(activeEnemies[i]);
            }
        }

        for (int i = 0; i < outOfRange.Count; i++)
        {
            outOfRange[i].DeathForBoss();
        }
    }

    /// <summary>
    /// Every enemy bursts at once (entering the boss arena, game over); no rewards.
    /// </summary>
    public void RemoveEnemiesForBoss()
    {
        // DeathForBoss takes the enemy out of activeEnemies, so a copy is walked.
        List<Enemy> enemies = new List<Enemy>(activeEnemies);

        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null)
            {
                enemies[i].DeathForBoss();
            }
        }

        activeEnemies.Clear();
    }
    #endregion
}
