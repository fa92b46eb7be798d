using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Designer tuning in one place: torch, economy, jackpot, special item timers, kit difficulty,
/// colours and the prefabs the UI and effects instantiate.
/// </summary>
public class DesignManager : MonoBehaviour
{
    public static DesignManager Instance;

    #region Static Values
    /// <summary>
    /// Divides the drag sensitivity of the torch slider (CustomSlider); must not be 0.
    /// </summary>
    public static float remoteSensitivityMultiplier = 1f;

    /// <summary>
    /// Fog colour per environment, filled in Awake from environmentTints.
    /// </summary>
    public static Dictionary<EnvironmentType, EnvironmentTint> tintColours = new Dictionary<EnvironmentType, EnvironmentTint>();

    /// <summary>
    /// Colour of the text popups while a power-up runs (white when none).
    /// </summary>
    public static Color currentPopupTextColour = Color.white;
    #endregion

    #region Prefabs
    [Header("Store Items")]
    public GameObject characterItemPrefab;
    public GameObject torchItemPrefab;

    [Header("Character PFX")]
    public GameObject characterCoinPFX;
    public GameObject characterPowerPFX;
    public GameObject characterScorePFX;

    [Header("Coin PFX")]
    public GameObject chestCoinPFX;
    public GameObject coinPFX;
    public GameObject coinPuffPFX;

    [Header("Special Items")]
    public GameObject chestPrefab;
    /// <summary>
    /// One power-up prefab serves every kind: OBSKit.SetForSpecial sets its powerupType.
    /// </summary>
    public GameObject powerupPrefab;
    #endregion

    #region Colours
    [Header("Power-up Colours")]
    public Color coinColour = new Color(1f, 0.84f, 0.2f, 1f);
    public Color powerColour = new Color(0.3f, 0.8f, 1f, 1f);
    public Color scoreColour = new Color(1f, 0.35f, 0.85f, 1f);

    [Header("Rarity Colours")]
    public Color commonTorchColour = new Color(1f, 0.95f, 0.75f, 1f);
    public Color rareTorchColour = new Color(0.35f, 0.6f, 1f, 1f);
    public Color epicTorchColour = new Color(0.7f, 0.35f, 1f, 1f);
    public Color vipTorchColour = new Color(1f, 0.8f, 0.1f, 1f);
    public Color halloweenColour = new Color(1f, 0.5f, 0f, 1f);

    [Header("Environment Fog")]
    public EnvironmentTint[] environmentTints = new EnvironmentTint[]
    {
        new EnvironmentTint { environmentType = EnvironmentType.Forest, fogTintColour = new Color(0.25f, 0.35f, 0.3f, 1f) },
        new EnvironmentTint { environmentType = EnvironmentType.Swamp, fogTintColour = new Color(0.3f, 0.35f, 0.2f, 1f) },
        new EnvironmentTint { environmentType = EnvironmentType.Graveyard, fogTintColour = new Color(0.3f, 0.25f, 0.4f, 1f) },
    };
    public EnvironmentType startingEnvironment = EnvironmentType.Forest;
    #endregion

    #region Economy
    [Header("Coins")]
    public int chestCoinAmount = 100;
    public int coinFrenzyAmount = 10;
    public int criticalHitAmount = 5;
    public int fairyCoinAmount = 50;

    [Header("Tournament Prizes (share of the owl reward, at least the minimum)")]
    public int firstPrizeMinimum = 1000;
    public float firstPrizeOwlMultiplier = 3f;
    public int secondPrizeMinimum = 500;
    public float secondPrizeOwlMultiplier = 2f;
    public int thirdPrizeMinimum = 250;
    public float thirdPrizeOwlMultiplier = 1f;

    /// <summary>
    /// Share of the owl reward paid per wave passed in a boss battle minigame.
    /// </summary>
    [Header("Minigames")]
    public float percentageOfOwlForBossMinigame = 0.25f;

    [Header("Score")]
    [HideInInspector] public int currentScoreMultiplier = 1;

    /// <summary>
    /// Rounds to play before the jackpot is ready.
    /// </summary>
    [Header("Jackpot")]
    public float timeUntilJackpot = 5f;
    public JackpotData[] jackpotData = new JackpotData[]
    {
        new JackpotData { chanceOfJackpot = 50, jackpotMultiplier = 2f },
        new JackpotData { chanceOfJackpot = 80, jackpotMultiplier = 3f },
        new JackpotData { chanceOfJackpot = 95, jackpotMultiplier = 5f },
        new JackpotData { chanceOfJackpot = 100, jackpotMultiplier = 10f },
    };
    #endregion

    #region Torch
    /// <summary>
    /// Seconds of light in a full battery (before the battery life upgrade).
    /// </summary>
    [Header("Torch")]
    public float torchOnTime = 5f;
    /// <summary>
    /// Battery seconds regained per second with the torch off.
    /// </summary>
    public float torchRechargeRate = 1f;
    /// <summary>
    /// Seconds before recharging starts after the battery ran empty.
    /// </summary>
    public float torchCooldownWhenDead = 1.5f;
    /// <summary>
    /// Burn rate factor while SuperCharge runs.
    /// </summary>
    public float torchBurnMultiplier = 3f;
    public float minTorchScale = 1f;
    public float maxTorchScale = 1.5f;
    public float maxTorchScalePowerup = 1.3f;
    #endregion

    #region Specials
    [Header("Power-ups")]
    public float powerupActiveTime = 8f;
    /// <summary>
    /// Seconds the beam must rest on a power-up to trigger it.
    /// </summary>
    public float powerupBurnTime = 1f;

    [Header("Special Item Spawning (seconds between)")]
    public float chestSpawnInterval = 20f;
    public float powerupSpawnInterval = 30f;

    /// <summary>
    /// Count down during a run; at 0 or less the next obstacle kit gets a chest or power-up.
    /// </summary>
    [HideInInspector] public float chestTimer;
    [HideInInspector] public float powerupTimer;
    #endregion

    #region Kits and Enemies
    [Header("Kits")]
    [HideInInspector] public ObsKitDifficulty globalKitDifficulty = ObsKitDifficulty.VeryEasy;

    /// <summary>
    /// Off-screen enemies get an indicator once they are this close ahead of the player.
    /// </summary>
    [Header("Enemies")]
    public float enemyIndicatorDistance = 30f;
    #endregion

    #region Unity Fns
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        BuildTintColours();
        ResetDesign();
    }

    private void Update()
    {
        if (!GameManager.IsCurrentGameState(GameState.InGame))
        {
            return;
        }

        chestTimer -= Time.deltaTime;
        powerupTimer -= Time.deltaTime;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Every environment gets an entry, so a missing row in the inspector cannot break the fog
    /// lookup.
    /// </summary>
    private void BuildTintColours()
    {
        tintColours = new Dictionary<EnvironmentType, EnvironmentTint>();

        for (int i = 0; i < environmentTints.Length; i++)
        {
            if (environmentTints[i] == null) continue;

            tintColours[environmentTints[i].environmentType] = environmentTints[i];
        }

        foreach (EnvironmentType type in Enum.GetValues(typeof(EnvironmentType)))
        {
            if (!tintColours.ContainsKey(type))
            {
                tintColours.Add(type, new EnvironmentTint { environmentType = type, fogTintColour = new Color(0.5f, 0.5f, 0.5f, 1f) });
            }
        }
    }

    public static void SetPopupTextColour(Color _colour)
    {
        currentPopupTextColour = _colour;
    }

    public void SetChestTimer()
    {
        chestTimer = chestSpawnInterval;
    }

    public void SetPowerupTimer()
    {
        powerupTimer = powerupSpawnInterval;
    }

    /// <summary>
    /// Picks one of the power-up specials at random, each equally likely.
    /// </summary>
    public SpecialType SelectPowerupToSpawn()
    {
        SpecialType[] powerups = { SpecialType.SuperCharge, SpecialType.CoinFrenzy, SpecialType.SuperScore };
        return powerups[UnityEngine.Random.Range(0, powerups.Length)];
    }

    /// <summary>
    /// Sets the obstacle kit difficulty, clamped to the defined difficulties.
    /// </summary>
    public void SetKitDifficulty(int _difficulty)
    {
        int max = Enum.GetValues(typeof(ObsKitDifficulty)).Length - 1;
        globalKitDifficulty = (ObsKitDifficulty)Mathf.Clamp(_difficulty, 0, max);
    }

    /// <summary>
    /// Puts the per-run values back at the end of a round: special item timers, score multiplier
    /// and popup colour.
    /// </summary>
    public void ResetDesign()
    {
        SetChestTimer();
        SetPowerupTimer();
        currentScoreMultiplier = 1;
        currentPopupTextColour = Color.white;
    }
    #endregion
}
