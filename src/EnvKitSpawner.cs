using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the environment kits in a row along z, a few behind and several ahead of the player, and
/// recycles them as the player walks on. Once per stage (between two checkpoints) it lays the
/// graveyard kit where the miniboss is fought; a boss battle minigame gets it straight away.
/// </summary>
public class EnvKitSpawner : BaseKitSpawner
{
    public static EnvKitSpawner Instance;

    #region Variables
    [Header("Environment Kits")]
    public GameObject[] environmentKits;

    /// <summary>
    /// The miniboss arena: a Kit of type Graveyard with the "Graveyard" and "TransitionTrigger"
    /// triggers and its playerStandingPos.
    /// </summary>
    [Header("Graveyard Kit")]
    public GameObject graveyardKit;

    [Header("Layout")]
    [SerializeField] private float kitLength = 30f;
    [SerializeField] private int kitsBehind = 1;
    [SerializeField] private int kitsAhead = 6;

    /// <summary>
    /// Where in the stage the graveyard is laid: 0 at the last checkpoint, 1 at the next.
    /// </summary>
    [Header("Miniboss")]
    [Range(0f, 1f)]
    [SerializeField] private float bossStagePosition = 0.4f;

    /// <summary>
    /// Position in the row of the graveyard in a boss battle minigame.
    /// </summary>
    [SerializeField] private int bossBattleKitIndex = 3;

    public EnvironmentType currentEnvironmentType;

    /// <summary>
    /// The kit the player is in; during the miniboss, the graveyard.
    /// </summary>
    public Kit currentKit { get; set; }

    /// <summary>
    /// Where the player walks to for the miniboss fight (set when the graveyard is entered).
    /// </summary>
    public Transform playerStandingPos { get; set; }

    /// <summary>
    /// The active kits, oldest (furthest behind) first.
    /// </summary>
    public List<GameObject> ActiveKits => activeKits;

    private float nextKitZ;
    private int graveyardMilestone = -1;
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

    #region Kit Functions
    /// <summary>
    /// Lays the row of kits around the player at the start of a run.
    /// </summary>
    public override void SpawnInitialKits()
    {
        ClearAllKits();

        currentEnvironmentType = DesignManager.Instance.startingEnvironment;
        graveyardMilestone = -1;
        currentKit = null;
        playerStandingPos = null;

        float playerZ = Player.Instance.GetNodePositon().z;
        nextKitZ = Mathf.FloorToInt(playerZ / kitLength) * kitLength - kitsBehind * kitLength;

        for (int i = 0; i < kitsBehind + kitsAhead; i++)
        {
            SpawnNextKit();
        }

        UpdateCurrentKit(playerZ);
    }

    /// <summary>
    /// Once the player is a whole kit past the oldest one, it is recycled and a new kit laid at the
    /// front.
    /// </summary>
    protected override void CheckForNewKit()
    {
        if (activeKits.Count == 0)
        {
            return;
        }

        float playerZ = Player.Instance.GetNodePositon().z;

        while (activeKits.Count > 0 && activeKits[0].transform.position.z + kitLength * (kitsBehind + 1) <= playerZ)
        {
            PopKit(0);
            SpawnNextKit();
        }

        UpdateCurrentKit(playerZ);
    }

    /// <summary>
    /// Clean-up at the end of a round.
    /// </summary>
    public void EORReset()
    {
        ClearAllKits();

        currentKit = null;
        playerStandingPos = null;
        graveyardMilestone = -1;
    }

    private void SpawnNextKit()
    {
        GameObject prefab = ShouldSpawnGraveyard(nextKitZ) ? graveyardKit : SelectKitToSpawn();

        if (prefab == null)
        {
            return;
        }

        if (prefab == graveyardKit)
        {
            graveyardMilestone = SaveData.GetCurrentMilestone();
        }

        GameObject kit = SpawnKit(prefab);
        kit.transform.position = new Vector3(0f, 0f, nextKitZ);

        nextKitZ += kitLength;
    }

    /// <summary>
    /// A random environment kit of the current environment (any kit when none matches).
    /// </summary>
    private GameObject SelectKitToSpawn()
    {
        List<GameObject> matching = new List<GameObject>();

        for (int i = 0; i < environmentKits.Length; i++)
        {
            if (environmentKits[i] == null) continue;

            Kit kit = environmentKits[i].GetComponent<Kit>();
            if (kit == null || kit.type == currentEnvironmentType)
            {
                matching.Add(environmentKits[i]);
            }
        }

        if (matching.Count == 0)
        {
            for (int i = 0; i < environmentKits.Length; i++)
            {
                if (environmentKits[i] != null) matching.Add(environmentKits[i]);
            }
        }

        if (matching.Count == 0)
        {
            return null;
        }

        return matching[Random.Range(0, matching.Count)];
    }

    /// <summary>
    /// One graveyard per stage, laid ahead of the player at bossStagePosition of the stage and
    /// only while no boss was fought since the last checkpoint. In a boss battle minigame it comes
    /// at bossBattleKitIndex; a horde minigame has none.
    /// </summary>
    private bool ShouldSpawnGraveyard(float _kitZ)
    {
        if (graveyardKit == null || graveyardMilestone == SaveData.GetCurrentMilestone())
        {
            return false;
        }

        if (MinigameManager.minigameActive)
        {
            return MinigameManager.currentMinigame == MinigameType.BossBattle && activeKits.Count >= bossBattleKitIndex;
        }

        if (CheckpointManager.Instance.bossesFoughtThisCheckpoint > 0)
        {
            return false;
        }

        float playerZ = Player.Instance.GetNodePositon().z;

        int previousMilestone = SaveData.GetCurrentMilestone() - 1;
        int nextMilestoneValue = SaveData.GetCurrentMilestoneValue();
        float stageStart = DataManager.MilestoneAvailable(previousMilestone)
            ? DataManager.GetMilestoneData(previousMilestone).milestoneTarget
            : Mathf.Clamp(nextMilestoneValue - 200, 0, nextMilestoneValue);

        float bossZ = Mathf.Lerp(stageStart, nextMilestoneValue, bossStagePosition);

        // The whole arena lies in front of the player and before the checkpoint.
        return _kitZ >= bossZ && _kitZ > playerZ + kitLength && _kitZ + kitLength <= nextMilestoneValue;
    }

    /// <summary>
    /// The kit the player stands in; left alone during the miniboss fight, where it is the
    /// graveyard.
    /// </summary>
    private void UpdateCurrentKit(float _playerZ)
    {
        if (GameManager.IsCurrentGameState(GameState.MiniBoss))
        {
            return;
        }

        for (int i = 0; i < activeKits.Count; i++)
        {
            float kitZ = activeKits[i].transform.position.z;
            if (_playerZ >= kitZ && _playerZ < kitZ + kitLength)
            {
                currentKit = activeKits[i].GetComponent<Kit>();
                return;
            }
        }
    }
    #endregion
}
