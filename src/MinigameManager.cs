using UnityEngine;

/// <summary>
/// Starts and ends minigame runs (boss battle, horde). A minigame is a normal run started the way
/// the menu starts one, with the minigame's rules laid over it: no checkpoints or highscore, enemy
/// toughness from the minigame's distance, its own distance panel and end-of-round texts, and
/// optionally another character.
/// </summary>
public class MinigameManager : MonoBehaviour
{
    public static MinigameManager Instance;

    #region Static Values
    public static bool minigameActive;
    public static MinigameData currentMinigameData;
    public static MinigameType currentMinigame = MinigameType.Normal;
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

    #region Methods
    /// <summary>
    /// Starts a run with _data's rules. Used by MinigameNotifier (a menu button) and by the
    /// tournament screen.
    /// </summary>
    public void StartMinigame(MinigameData _data)
    {
        if (_data == null)
        {
            _data = new MinigameData();
        }

        // The same start as the menu's play button. GameManager.StartGame resets the minigame
        // values to a normal run, so they are set after it.
        UIManager.UI_MainMenu.StartGame();

        minigameActive = _data.minigameType != MinigameType.Normal;
        currentMinigameData = _data;
        currentMinigame = _data.minigameType;

        if (!minigameActive)
        {
            return;
        }

        MinibossManager.wavesPassed = 0;

        // No checkpoint or highscore marker in a minigame.
        CheckpointManager.Instance.ClearCheckpoints();
        GameManager.Instance.RemoveHighscoreMarker();

        UIManager.UI_Distance.BeginGame(currentMinigame);
        UIManager.UI_Distance.UpdateScoreValues();

        ApplyCharacterOverride(_data.characterOverrideID);

        // A minigame starts at 0 m, not at the last checkpoint; the environment and the obstacles
        // are laid again there under the minigame's rules (a boss battle gets its graveyard at
        // once).
        Player.Instance.ResetPlayer(true);
        EnvKitSpawner.Instance.SpawnInitialKits();
        EnemyManager.Instance.ClearAllEnemies();
        ObsKitSpawner.Instance.SpawnMultipleKits();
    }

    /// <summary>
    /// Plays this run with another character; the equipped one stays saved.
    /// </summary>
    private void ApplyCharacterOverride(string _characterID)
    {
        if (string.IsNullOrEmpty(_characterID) || !DataManager.characterData.ContainsKey(_characterID))
        {
            return;
        }

        Player.Instance.RemoveBody();
        Player.Instance.LoadBody(_characterID);
    }

    /// <summary>
    /// Back to the normal game after a minigame's end-of-round screen.
    /// </summary>
    public void FinishMinigame()
    {
        minigameActive = false;
        currentMinigameData = null;
        currentMinigame = MinigameType.Normal;

        // The saved upgrade levels are read again, as when a minigame is quit from the pause menu.
        Player.Instance.upgradeSystem = new UpgradeSystem();

        // The distance panel shows the normal game's bar again instead of the minigame's counter.
        UIManager.UI_Distance.BeginGame(MinigameType.Normal);
    }
    #endregion
}
