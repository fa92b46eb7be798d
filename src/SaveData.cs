using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Everything the game keeps between sessions, stored in PlayerPrefs. A getter and its setter
/// always share one key, even where their names differ (SetPlayerDeathCount / GetTotalDeathCount).
/// Every setter writes the prefs to storage at once.
/// </summary>
public static class SaveData
{
    #region Keys
    // Read raw by other files, so these names must not change:
    // FirstPurchasePackage.ShouldBeEnabled reads "FppPurchased" and "FPPEndTime", AchievementManager
    // checks each achievement under its bare id, UAManager builds the "Sub_..." + productId keys.
    private const string FPPPurchasedKey = "FppPurchased";
    private const string FPPEndTimeKey = "FPPEndTime";

    private const string CoinsKey = "Coins";
    private const string CoinMultiplierKey = "CurrentCoinMultiplier";
    private const string MilestoneKey = "CurrentMilestone";
    private const string MilestoneValueKey = "CurrentMilestoneValue";
    private const string DifficultyIndexKey = "CurrentDifficultyIndex";
    private const string KitDifficultyKey = "CurrentKitDifficulty";

    private const string HighscoreKey = "Highscore";
    private const string GamesPlayedKey = "GamesPlayed";
    private const string GameplayTimerKey = "GameplayTimer";
    private const string DeathCountKey = "PlayerDeathCount";
    private const string DeathMilestoneKey = "PlayerDeathMilestone";
    private const string JackpotKey = "CurrentJackpot";

    private const string CharacterStringKey = "CurrentCharacter";
    private const string CharacterIndexKey = "CurrentCharacterIndex";
    private const string TorchStringKey = "CurrentTorch";
    private const string TorchIndexKey = "CurrentTorchIndex";
    private const string CharacterLockPrefix = "CharacterUnlocked_";
    private const string TorchLockPrefix = "TorchUnlocked_";
    private const string FirstCharacterUnlockedKey = "FirstCharacterUnlocked";
    private const string ItemAdsWatchedPrefix = "ItemAdsWatched_";
    private const string StoreSnapKey = "StoreSnapRequired";

    private const string MutedKey = "Muted";
    private const string HapticsOffKey = "HapticsOff";

    private const string FTUECompleteKey = "FTUEComplete";
    private const string UpgradesFTUECompleteKey = "UpgradesFTUEComplete";

    private const string UpdateSeenKey = "UpdateSeen";
    private const string RateMeLaterKey = "RateMeLater";
    private const string RateButtonCounterKey = "RateButtonCounter";
    private const string IncentiveShareTimeKey = "IncentiveShareTime";
    private const string LastPlayedTimeKey = "LastPlayedTime";

    private const string NoAdsKey = "NoAds";
    private const string SubscriptionKey = "SubscriptionActive";

    /// <summary>
    /// The key names UAManager.SaveSubscriptionProduct writes for one product, each followed by the
    /// product id.
    /// </summary>
    private static readonly string[] SubscriptionStringKeys =
    {
        "Sub_CostWithoutCurrency", "Sub_CurrencyCode", "Sub_ProductID", "Sub_Payload",
        "Sub_TransactionID", "Sub_Json", "Sub_Signature"
    };
    #endregion

    #region Defaults
    /// <summary>
    /// The items every player owns and starts with (UI_Store falls back to them).
    /// </summary>
    public const string DefaultCharacter = "character_default";
    public const string DefaultTorch = "torch_default";

    /// <summary>
    /// Distance of the first checkpoint when the milestone table has no first row; later
    /// checkpoints without a row are 200 apart as well (CheckpointManager.UpdateCheckpoint).
    /// </summary>
    private const int FallbackFirstMilestoneValue = 200;

    /// <summary>
    /// Hours between two share rewards on the end-of-round screen.
    /// </summary>
    private const double IncentiveShareCooldownHours = 24;
    #endregion

    #region Coins and Progress
    /// <summary>
    /// The coin balance of older versions, before coins became a BigInteger ("BigIntCoins").
    /// CurrencyManager moves it over once; 0 when there is none.
    /// </summary>
    public static long GetCoins()
    {
        long value;
        if (long.TryParse(PlayerPrefs.GetString(CoinsKey, "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return 0;
    }

    public static float GetCurrentCoinMultiplier()
    {
        return PlayerPrefs.GetFloat(CoinMultiplierKey, 1f);
    }

    public static void SetCurrentCoinsMultiplier(float _multiplier)
    {
        PlayerPrefs.SetFloat(CoinMultiplierKey, _multiplier);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Index of the next milestone (checkpoint) to reach; 0 before the first.
    /// </summary>
    public static int GetCurrentMilestone()
    {
        return PlayerPrefs.GetInt(MilestoneKey, 0);
    }

    public static void SetCurrentMilestone(int _milestone)
    {
        PlayerPrefs.SetInt(MilestoneKey, _milestone);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Distance in metres of the next checkpoint. Before any is saved this is the first row of the
    /// milestone table (or 200 without one), so the first run does not pass a checkpoint at 0 m.
    /// </summary>
    public static int GetCurrentMilestoneValue()
    {
        if (PlayerPrefs.HasKey(MilestoneValueKey))
        {
            return PlayerPrefs.GetInt(MilestoneValueKey);
        }

        if (DataManager.MilestoneAvailable(0))
        {
            return DataManager.GetMilestoneData(0).milestoneTarget;
        }

        return FallbackFirstMilestoneValue;
    }

    public static void SetCurrentMilestoneValue(int _value)
    {
        PlayerPrefs.SetInt(MilestoneValueKey, _value);
        PlayerPrefs.Save();
    }

    public static int GetCurrentDifficultyIndex()
    {
        return PlayerPrefs.GetInt(DifficultyIndexKey, 0);
    }

    public static void SetCurrentDifficultyIndex(int _index)
    {
        PlayerPrefs.SetInt(DifficultyIndexKey, _index);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Kit difficulty 0 (VeryEasy) to 4.
    /// </summary>
    public static int GetCurrentKitDifficulty()
    {
        return PlayerPrefs.GetInt(KitDifficultyKey, 0);
    }

    public static void SetCurrentKitDifficulty(int _difficulty)
    {
        PlayerPrefs.SetInt(KitDifficultyKey, _difficulty);
        PlayerPrefs.Save();
    }
    #endregion

    #region Stats
    public static int GetHighscore()
    {
        return PlayerPrefs.GetInt(HighscoreKey, 0);
    }

    public static void SetHighscore(int _score)
    {
        PlayerPrefs.SetInt(HighscoreKey, _score);
        PlayerPrefs.Save();
    }

    public static int GetGamesPlayed()
    {
        return PlayerPrefs.GetInt(GamesPlayedKey, 0);
    }

    public static void SetGamesPlayed(int _games)
    {
        PlayerPrefs.SetInt(GamesPlayedKey, _games);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Seconds played in runs, summed over all sessions.
    /// </summary>
    public static float GetGameplayTimer()
    {
        return PlayerPrefs.GetFloat(GameplayTimerKey, 0f);
    }

    public static void SetGameplayTimer(float _seconds)
    {
        PlayerPrefs.SetFloat(GameplayTimerKey, _seconds);
        PlayerPrefs.Save();
    }

    public static int GetTotalDeathCount()
    {
        return PlayerPrefs.GetInt(DeathCountKey, 0);
    }

    public static void SetPlayerDeathCount(int _count)
    {
        PlayerPrefs.SetInt(DeathCountKey, _count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Index into Player.playerDeathMilstones of the next death count to report; starts at the
    /// first (0).
    /// </summary>
    public static int GetPlayerDeathMilestone()
    {
        return PlayerPrefs.GetInt(DeathMilestoneKey, 0);
    }

    public static void SetPlayerDeathMilestoneIndex(int _index)
    {
        PlayerPrefs.SetInt(DeathMilestoneKey, _index);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rounds played towards the jackpot (up to DesignManager.timeUntilJackpot).
    /// </summary>
    public static float GetCurrentJackpot()
    {
        return PlayerPrefs.GetFloat(JackpotKey, 0f);
    }

    public static void SetCurrentJackpot(float _rounds)
    {
        PlayerPrefs.SetFloat(JackpotKey, _rounds);
        PlayerPrefs.Save();
    }
    #endregion

    #region Characters and Torches
    public static string GetCurrentCharacterString()
    {
        return PlayerPrefs.GetString(CharacterStringKey, DefaultCharacter);
    }

    public static void SetCurrentCharacterString(string _id)
    {
        PlayerPrefs.SetString(CharacterStringKey, _id);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Position of the equipped character in the store list; 0 (the default character) at first.
    /// </summary>
    public static int GetCurrentCharacterIndex()
    {
        return PlayerPrefs.GetInt(CharacterIndexKey, 0);
    }

    public static void SetCurrentCharacterIndex(int _index)
    {
        PlayerPrefs.SetInt(CharacterIndexKey, _index);
        PlayerPrefs.Save();
    }

    public static string GetCurrentTorchString()
    {
        return PlayerPrefs.GetString(TorchStringKey, DefaultTorch);
    }

    public static void SetCurrentTorchString(string _id)
    {
        PlayerPrefs.SetString(TorchStringKey, _id);
        PlayerPrefs.Save();
    }

    public static int GetCurrentTorchIndex()
    {
        return PlayerPrefs.GetInt(TorchIndexKey, 0);
    }

    public static void SetCurrentTorchIndex(int _index)
    {
        PlayerPrefs.SetInt(TorchIndexKey, _index);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves the character as unlocked and, when the character data is loaded, updates its lock
    /// state there too, so the store shows the change at once.
    /// </summary>
    public static void UnlockCharacter(string _id)
    {
        SetCharacterLockState(_id, CharacterLockState.Unlocked);
    }

    public static void LockCharacter(string _id)
    {
        SetCharacterLockState(_id, CharacterLockState.Locked);
    }

    /// <summary>
    /// The default character is unlocked until something locks it.
    /// </summary>
    public static CharacterLockState IsCharacterUnlocked(string _id)
    {
        int defaultValue = _id == DefaultCharacter ? 1 : 0;
        return PlayerPrefs.GetInt(CharacterLockPrefix + _id, defaultValue) == 1 ? CharacterLockState.Unlocked : CharacterLockState.Locked;
    }

    public static void UnlockTorch(string _id)
    {
        SetTorchLockState(_id, CharacterLockState.Unlocked);
    }

    public static void LockTorch(string _id)
    {
        SetTorchLockState(_id, CharacterLockState.Locked);
    }

    /// <summary>
    /// The default torch is unlocked until something locks it.
    /// </summary>
    public static CharacterLockState IsTorchUnlocked(string _id)
    {
        int defaultValue = _id == DefaultTorch ? 1 : 0;
        return PlayerPrefs.GetInt(TorchLockPrefix + _id, defaultValue) == 1 ? CharacterLockState.Unlocked : CharacterLockState.Locked;
    }

    private static void SetCharacterLockState(string _id, CharacterLockState _state)
    {
        PlayerPrefs.SetInt(CharacterLockPrefix + _id, _state == CharacterLockState.Unlocked ? 1 : 0);
        PlayerPrefs.Save();

        if (DataManager.characterData != null && DataManager.characterData.ContainsKey(_id))
        {
            DataManager.characterData[_id].lockState = _state;
        }
    }

    private static void SetTorchLockState(string _id, CharacterLockState _state)
    {
        PlayerPrefs.SetInt(TorchLockPrefix + _id, _state == CharacterLockState.Unlocked ? 1 : 0);
        PlayerPrefs.Save();

        if (DataManager.torchData != null && DataManager.torchData.ContainsKey(_id))
        {
            DataManager.torchData[_id].lockState = _state;
        }
    }

    public static bool IsFirstCharacterUnlocked()
    {
        return PlayerPrefs.GetInt(FirstCharacterUnlockedKey, 0) == 1;
    }

    public static void SetFirstCharacterUnlocked()
    {
        PlayerPrefs.SetInt(FirstCharacterUnlockedKey, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Rewarded ads watched towards unlocking the item (its cost is the number needed).
    /// </summary>
    public static int GetItemAdsWatched(string _id)
    {
        return PlayerPrefs.GetInt(ItemAdsWatchedPrefix + _id, 0);
    }

    public static void SetItemAdsWatched(string _id, int _count)
    {
        PlayerPrefs.SetInt(ItemAdsWatchedPrefix + _id, _count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True when the next store opening should jump to the event character (UpdatePopup.StoreSnap).
    /// </summary>
    public static bool GetStoreSnapRequired()
    {
        return PlayerPrefs.GetInt(StoreSnapKey, 0) == 1;
    }

    public static void SetStoreSnapRequired(bool _required)
    {
        PlayerPrefs.SetInt(StoreSnapKey, _required ? 1 : 0);
        PlayerPrefs.Save();
    }
    #endregion

    #region Achievements
    /// <summary>
    /// The achievement's saved JSON, stored under its bare id.
    /// </summary>
    public static string GetAchievement(string _id)
    {
        return PlayerPrefs.GetString(_id, string.Empty);
    }

    public static void SetAchievement(string _id, string _json)
    {
        PlayerPrefs.SetString(_id, _json);
        PlayerPrefs.Save();
    }
    #endregion

    #region Settings
    public static bool IsGameMuted()
    {
        return PlayerPrefs.GetInt(MutedKey, 0) == 1;
    }

    /// <summary>
    /// 1 = muted, 0 = sound on.
    /// </summary>
    public static void SetMutedState(int _muted)
    {
        PlayerPrefs.SetInt(MutedKey, _muted);
        PlayerPrefs.Save();
    }

    public static bool AreHapticsOff()
    {
        return PlayerPrefs.GetInt(HapticsOffKey, 0) == 1;
    }

    /// <summary>
    /// 1 = haptics off, 0 = on.
    /// </summary>
    public static void SetHapticState(int _off)
    {
        PlayerPrefs.SetInt(HapticsOffKey, _off);
        PlayerPrefs.Save();
    }
    #endregion

    #region FTUE
    public static bool ISFTUEComplete()
    {
        return PlayerPrefs.GetInt(FTUECompleteKey, 0) == 1;
    }

    public static void SetFTUEComplete()
    {
        PlayerPrefs.SetInt(FTUECompleteKey, 1);
        PlayerPrefs.Save();
    }

    public static bool ISUpgradesFTUEComplete()
    {
        return PlayerPrefs.GetInt(UpgradesFTUECompleteKey, 0) == 1;
    }

    public static void SetUpgradesFTUEComplete()
    {
        PlayerPrefs.SetInt(UpgradesFTUECompleteKey, 1);
        PlayerPrefs.Save();
    }
    #endregion

    #region Popups and Times
    public static bool GetUpdateSeen()
    {
        return PlayerPrefs.GetInt(UpdateSeenKey, 0) == 1;
    }

    public static void SetUpdateSeen()
    {
        PlayerPrefs.SetInt(UpdateSeenKey, 1);
        PlayerPrefs.Save();
    }

    public static bool RateMeLater()
    {
        return PlayerPrefs.GetInt(RateMeLaterKey, 0) == 1;
    }

    public static void SetRateMeLater()
    {
        PlayerPrefs.SetInt(RateMeLaterKey, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// How many times the rate-me popup has been seen; the menu's rate button shows while it is
    /// under 5.
    /// </summary>
    public static int GetRateButtonCounter()
    {
        return PlayerPrefs.GetInt(RateButtonCounterKey, 0);
    }

    /// <summary>
    /// Counts one more showing of the rate-me popup.
    /// </summary>
    public static void SetRateMeSeen()
    {
        PlayerPrefs.SetInt(RateButtonCounterKey, GetRateButtonCounter() + 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// When the next share reward becomes available. Never shared: DateTime.MinValue (available).
    /// </summary>
    public static DateTime GetIncentiveShareTime()
    {
        return GetDate(IncentiveShareTimeKey, DateTime.MinValue);
    }

    /// <summary>
    /// Called when the share reward is taken: the next one is available a day later.
    /// </summary>
    public static void SetIncentiveShareTime()
    {
        SetDate(IncentiveShareTimeKey, DateTime.Now.AddHours(IncentiveShareCooldownHours));
    }

    /// <summary>
    /// When the game was last paused or closed; now when it never was, so no offline time has
    /// passed.
    /// </summary>
    public static DateTime GetLastPlayedTime()
    {
        return GetDate(LastPlayedTimeKey, DateTime.Now);
    }

    public static void UpdateLastPlayedTime()
    {
        SetDate(LastPlayedTimeKey, DateTime.Now);
    }

    /// <summary>
    /// Dates are stored as DateTime.ToBinary text, which keeps the local time exactly and does not
    /// depend on the culture.
    /// </summary>
    private static DateTime GetDate(string _key, DateTime _default)
    {
        long binary;
        string stored = PlayerPrefs.GetString(_key, string.Empty);
        if (long.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out binary))
        {
            return DateTime.FromBinary(binary);
        }
        return _default;
    }

    private static void SetDate(string _key, DateTime _date)
    {
        PlayerPrefs.SetString(_key, _date.ToBinary().ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }
    #endregion

    #region Purchases
    public static bool GetNoAds()
    {
        return PlayerPrefs.GetInt(NoAdsKey, 0) == 1;
    }

    /// <summary>
    /// Set by IAPManager when ad removal is bought.
    /// </summary>
    public static void SetNoAds()
    {
        PlayerPrefs.SetInt(NoAdsKey, 1);
        PlayerPrefs.Save();
    }

    public static bool IsFPPPurchased()
    {
        return PlayerPrefs.HasKey(FPPPurchasedKey);
    }

    /// <summary>
    /// Set by IAPManager when the first-purchase package is bought; ends the offer.
    /// </summary>
    public static void SetFPPPurchased()
    {
        PlayerPrefs.SetInt(FPPPurchasedKey, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The first-purchase offer's end time, as the text FirstPurchasePackage stored.
    /// </summary>
    public static string GetFPPEndTime()
    {
        return PlayerPrefs.GetString(FPPEndTimeKey, string.Empty);
    }

    public static void SetFPPEndTime(string _endTime)
    {
        PlayerPrefs.SetString(FPPEndTimeKey, _endTime);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The subscription state last read from the store (GameManager.CheckIfSubscriptionActive).
    /// </summary>
    public static bool IsSubscriptionActive()
    {
        return PlayerPrefs.GetInt(SubscriptionKey, 0) == 1;
    }

    /// <summary>
    /// 1 = active, 0 = not.
    /// </summary>
    public static void SetSubscription(int _active)
    {
        PlayerPrefs.SetInt(SubscriptionKey, _active);
        PlayerPrefs.Save();
    }

    public static string GetSubscriptionString(string _key, string _default)
    {
        return PlayerPrefs.GetString(_key, _default);
    }

    public static void SetSubscriptionString(string _key, string _value)
    {
        PlayerPrefs.SetString(_key, _value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True when every subscription string UAManager.SaveSubscriptionProduct writes has been saved
    /// for the product.
    /// </summary>
    public static bool CheckForSubscriptionStrings(string _productId)
    {
        for (int i = 0; i < SubscriptionStringKeys.Length; i++)
        {
            if (!PlayerPrefs.HasKey(SubscriptionStringKeys[i] + _productId))
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region Reset
    /// <summary>
    /// Deletes every saved value (all of the game's PlayerPrefs, including the keys other classes
    /// write directly).
    /// </summary>
    public static void ClearAllData()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
    #endregion
}
