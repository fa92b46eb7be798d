using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the miniboss fight in the graveyard: once the player stands at the arena's standing point
/// the boss rises and summons waves of enemies (boss kits from ObsKitSpawner). Each wave burned
/// counts in wavesPassed; after wavesPerFight waves the boss dies and the run goes on. In a boss
/// battle minigame the waves never end.
/// </summary>
public class MinibossManager : MonoBehaviour
{
    public static MinibossManager Instance;

    #region Static Values
    /// <summary>
    /// Waves burned this run. Read by the end-of-round screen, the death marker and the tournament
    /// score after the round, so it is only cleared once the round is cleaned up (PlayerDied).
    /// </summary>
    public static int wavesPassed;
    #endregion

    #region Variables
    [HideInInspector] public bool fightStarted;

    [Header("Boss")]
    public Miniboss minibossPrefab;
    /// <summary>
    /// Where the boss rises, from the player's standing point.
    /// </summary>
    [SerializeField] private Vector3 bossOffset = new Vector3(0f, 0f, 12f);

    [Header("Waves")]
    [SerializeField] private int wavesPerFight = 3;
    [SerializeField] private float timeBeforeFirstWave = 1.5f;
    [SerializeField] private float timeBetweenWaves = 1.5f;

    [Header("Death")]
    [SerializeField] private float deathAnimTime = 1.5f;

    private Miniboss currentBoss;
    private bool fightRunning;
    #endregion

    #region Unity Fns
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    #endregion

    #region Fight
    /// <summary>
    /// Called when the player enters the graveyard (the kits, enemies and pickups are already
    /// cleared and the camera is on its way to the boss view).
    /// </summary>
    public void StartMiniboss()
    {
        ResetValues();

        fightRunning = true;
        StartCoroutine(MinibossFight());
    }

    private IEnumerator MinibossFight()
    {
        // The player walks to the standing point; Player clears calledForMiniboss on arrival.
        while (Player.Instance.calledForMiniboss)
        {
            if (!FightGoesOn()) yield break;
            yield return null;
        }

        Vector3 standingPos = EnvKitSpawner.Instance.playerStandingPos != null
            ? EnvKitSpawner.Instance.playerStandingPos.position
            : Player.Instance.GetNodeTransform().position;
        Vector3 bossPos = standingPos + bossOffset;

        SpawnBoss(bossPos);
        fightStarted = true;

        yield return new WaitForSeconds(timeBeforeFirstWave);

        bool endless = MinigameManager.minigameActive && MinigameManager.currentMinigame == MinigameType.BossBattle;
        int wavesThisFight = 0;

        while (endless || wavesThisFight < wavesPerFight)
        {
            if (!FightGoesOn()) yield break;

            // The boss summons: a boss kit in the arena whose spawn points hold the wave.
            if (currentBoss) currentBoss.SetAnimatorBool("Summoning", true);
            OBSKit waveKit = ObsKitSpawner.Instance.SpawnBossKit();

            while (WaveAlive(waveKit))
            {
                if (!FightGoesOn()) yield break;
                yield return null;
            }

            if (!FightGoesOn()) yield break;

            wavesThisFight++;
            wavesPassed++;
            UIManager.UI_Distance.UpdateScoreValues();

            // The boss flashes as its wave burns, then takes its colour back.
            if (currentBoss)
            {
                currentBoss.SetAnimatorBool("Summoning", false);
                currentBoss.SetAnimatorTrigger("Hit");
                currentBoss.StartTint();
            }

            ObsKitSpawner.Instance.ClearAllKits();

            yield return new WaitForSeconds(timeBetweenWaves);

            if (currentBoss) currentBoss.TintBack();
        }

        if (!FightGoesOn()) yield break;

        // Won: the boss dies and the run carries on past the graveyard.
        if (currentBoss)
        {
            currentBoss.PlayDeathAnim();
            yield return new WaitForSeconds(deathAnimTime);

            currentBoss.PlayDeathPFX(bossPos);
            currentBoss.Die();
            currentBoss = null;
        }

        if (!FightGoesOn()) yield break;

        FinishFight();
    }

    private void SpawnBoss(Vector3 _position)
    {
        if (minibossPrefab == null)
        {
            return;
        }

        currentBoss = Instantiate(minibossPrefab);
        currentBoss.transform.position = _position;
        currentBoss.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f));

        currentBoss.PlaySpawnPFX(_position);
        currentBoss.PlayAnimation("Spawn");
    }

    /// <summary>
    /// The wave lives while any enemy it spawned is active.
    /// </summary>
    private bool WaveAlive(OBSKit _waveKit)
    {
        List<Enemy> enemies = EnemyManager.Instance.activeEnemies;

        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null && enemies[i].kitSpawnedIn == _waveKit)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The fight stops when the player dies or leaves the run.
    /// </summary>
    private bool FightGoesOn()
    {
        return fightRunning && GameManager.IsCurrentGameState(GameState.MiniBoss, GameState.Paused);
    }

    private void FinishFight()
    {
        fightRunning = false;
        fightStarted = false;

        CheckpointManager.Instance.bossesFoughtThisCheckpoint++;

        CameraRig.Instance.GoToNormalPos();
        ObsKitSpawner.Instance.SpawnMultipleKits();

        Player.Instance.calledForMiniboss = false;
        GameManager.Instance.SetGameState(GameState.InGame);
    }
    #endregion

    #region Reset
    /// <summary>
    /// The player died or left the run: the round is cleaned up.
    /// </summary>
    public void PlayerDied()
    {
        ResetValues();
        wavesPassed = 0;
    }

    /// <summary>
    /// Stops any fight and removes the boss. wavesPassed is kept for the end-of-round screen.
    /// </summary>
    public void ResetValues()
    {
        StopAllCoroutines();

        fightRunning = false;
        fightStarted = false;

        if (currentBoss)
        {
            Destroy(currentBoss.gameObject);
        }

        currentBoss = null;
    }
    #endregion
}
