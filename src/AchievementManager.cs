/*
 * Loads achievement definitions from a CSV resource into an id lookup and per-type arrays, then
 * builds one flat array that saving, loading and the bulk methods walk. Init has to run its steps
 * in order: definitions first, then the flat array, then saved progress read over it, then a
 * silent Refresh that completes anything already at its target without a header.
 * RegisterAchievement feeds progress into one type and refreshes that type. Achievement holds one
 * entry's progress and state, and AchievementSaveData is its JSON form. All manager state is
 * static, so every caller shares the same objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager
{
    /// <summary>
    /// Keyed by id and filled only from the all-achievements CSV. It holds the same Achievement
    /// objects as the per-type arrays and AchievementsIterator, so a change made through any of
    /// them shows in all three.
    /// </summary>
    private static Dictionary<string, Achievement> AchievementDatabase = new Dictionary<string, Achievement>();
    /// <summary>
    /// One array per type in CSV row order. Only types with at least one accepted row get a key, so
    /// callers check ContainsKey before indexing.
    /// </summary>
    private static Dictionary<AchievementType, Achievement[]> allAchievementArrays = new Dictionary<AchievementType, Achievement[]>();

    public const string Achievement_Order_CSV = "CSV/AchievementOrder";
    public const string Achievement_All_CSV = "CSV/AllAchievements";

    private static bool initalised = false;
    /// <summary>
    /// Null until InitCorrectAchievementsOrder runs. Save checks for null, but the other bulk
    /// methods do not, so they need Init to have run.
    /// </summary>
    public static Achievement[] AchievementsIterator;

    public static bool IsInitialised
    {
        get { return initalised; }
    }

    public static void Init()
    {
        // Clearing the lookup lets Init run again without Add throwing on ids that are already
        // present.
        AchievementDatabase.Clear();

        //init all achievements
        InitAllAchievements();

        //init achievements iterator from order of CSV
        InitCorrectAchievementsOrder();

        //read save data for all achievements
        ReadSaveData();

        //check if they should show the header to tell the player to clr out stuff
        Refresh(false);

        initalised = true;
    }

    /// <summary>
    /// Moves every Achieved entry back to AchievedButNotSeen, which makes AchievementReadyForUnlock
    /// return true. It reads AchievementsIterator, so Init must have run.
    /// </summary>
    private static void HandleLegacyUser()
    {
        int achLength = AchievementsIterator.Length;
        for (int i = 0; i < achLength; i++)
        {
            Achievement achievement = AchievementsIterator[i];
            if (achievement.AchievementState == AchievementState.Achieved)
            {
                achievement.SetAchievementState(AchievementState.AchievedButNotSeen);
            }
        }
    }

    private static void AddAchievement(Achievement _ach)
    {
        // Dictionary.Add throws on a duplicate key, so the caller checks ContainsKey first.
        AchievementDatabase.Add(_ach.id, _ach);
    }

    private static void InitCorrectAchievementsOrder()
    {
        List<Achievement> achievementOrderList = new List<Achievement>();

        List<string> achievementOrderIDs = new List<string>();

        TextAsset csvAchievementOrder = Resources.Load<TextAsset>(Achievement_Order_CSV);

        if (csvAchievementOrder == null)
        {
            Debug.LogError("No AchievementOrder.csv found at location " + Achievement_Order_CSV);
        }
        else
        {
            // Splits on newline and trims a trailing carriage return from each row, so files with
            // either line ending parse the same. Row 0 is a header and is skipped.
            string[] data = csvAchievementOrder.text.Split(new char[] {'\n'});
            for (int i = 1; i < data.Length; i++)
            {
                string[] row = data[i].TrimEnd(new char[] { '\r' }).Split(new char[] { ',' });
                string id = row[0];
                // A blank first cell or any '#' in it skips the row. For example, "#ach_old,..."
                // is treated as commented out.
                if (string.IsNullOrEmpty(id) || id.Contains("#"))
                {
                    //this row is commented out
                    continue;
                }

                achievementOrderIDs.Add(id);
            }
        }

        // Builds the flat order by walking types from DefeatEnemy up to, but not including, MAX,
        // and within each type by CSV row order. Types with no array are skipped.
        for (AchievementType i = AchievementType.DefeatEnemy; i < AchievementType.MAX; i++)
        {
            if (!allAchievementArrays.ContainsKey(i))
            {
                continue;
            }

            for (int j = 0; j < allAchievementArrays[i].Length; j++)
            {
                Achievement achievement = allAchievementArrays[i][j];
                if (achievement == null)
                {
                    continue;
                }

                achievementOrderList.Add(achievement);
            }
        }

        AchievementsIterator = achievementOrderList.ToArray();

    }


    private static void InitAllAchievements()
    {
        // If the CSV is missing, no arrays are built, and AchievementsIterator later becomes an
        // empty array.
        TextAsset csvAchievementAll = Resources.Load<TextAsset>(Achievement_All_CSV);
        if (csvAchievementAll == null)
        {
            Debug.LogError("No Achievement CSV found at location: " + Achievement_All_CSV);
            return;
        }


        string[] data = csvAchievementAll.text.Split(new char[] { '\n' });

        Dictionary<AchievementType, List<Achievement>> dicAllAchievements = new Dictionary<AchievementType, List<Achievement>>();

        for (int i = 1; i < data.Length; i++)
        {
            string[] row = data[i].TrimEnd(new char[] { '\r' }).Split(new char[] { ',' });

            // Blank rows are skipped, such as the empty string left after a trailing newline.
            if (string.IsNullOrEmpty(row[0]))
            {
                continue;
            }

            AchievementType type = row[0].ParseEnum<AchievementType>();

            if (!dicAllAchievements.ContainsKey(type))
            {
                dicAllAchievements.Add(type, new List<Achievement>());
            }

            List<Achievement> achieveList = dicAllAchievements[type];

            Achievement achievement = new Achievement();

            // Init reads the row by BaseCSVColumns index, so a row with fewer than six cells
            // throws IndexOutOfRangeException.
            achievement.Init(row);

            // The first row with a given id wins. Later duplicates are logged and left out of both
            // the lookup and the type list.
            if (!AchievementDatabase.ContainsKey(achievement.id))
            {
                achieveList.Add(achievement);
                AddAchievement(achievement);
            }
            else
            {
                Debug.LogError("Duplicated Coin Achievement found in database with id " + achievement.id);
            }

            
        }

        // Turns each type's list into a fixed array once every row has been read.
        foreach (KeyValuePair<AchievementType, List<Achievement>> entry in dicAllAchievements)
        {
            List<Achievement> achievementList = entry.Value;

            if (!allAchievementArrays.ContainsKey(entry.Key))
            {
                allAchievementArrays.Add(entry.Key, achievementList.ToArray());
            }
        }
    }

    /// <summary>
    /// Progress is read only for ids that have a PlayerPrefs key under the raw id. Entries without
    /// one keep the values they were given at construction.
    /// </summary>
    private static void ReadSaveData()
    {
        int achLength = AchievementsIterator.Length;
        for (int i = 0; i < achLength; i++)
        {
            string id = AchievementsIterator[i].id;

            if (PlayerPrefs.HasKey(id))
            {
                AchievementsIterator[i].ReadSaveData(SaveData.GetAchievement(id));
            }
        }
    }


    /// <summary>
    /// takes _delta and increases or decreases the saved amount until we reach the max amount of the reward
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_totalScore"></param>
    /// <param name="_delta"></param>
    public static void RegisterAchievement(AchievementType _type, int _totalScore, int _delta)
    {
        // A type with no accepted rows is logged and ignored.
        if (!allAchievementArrays.ContainsKey(_type))
        {
            Debug.Log("No Achievement of this type in Dictionary, Returning...");
            return;
        }

        int achLength = allAchievementArrays[_type].Length;

        for (int i = 0; i < achLength; i++)
        {
            Achievement ach = allAchievementArrays[_type][i];

            // Only entries still NotAchieved take progress, so completed ones keep the savedAmount
            // that SetComplete set.
            if (ach.AchievementState == AchievementState.NotAchieved)
            {
                if (ach.isAccumulative)
                {
                    // Accumulative entries add the delta. For example, savedAmount 3 with delta 1
                    // becomes 4, and a negative delta lowers it.
                    ach.savedAmount += _delta;
                }
                else
                {
                    // Non-accumulative entries keep the best total seen. For example, saved 120
                    // with total 90 stays 120, while a total of 150 raises it to 150.
                    if (_totalScore > ach.savedAmount)
                    {
                        ach.savedAmount = _totalScore;
                    }
                }
            }
        }

        // Refreshes with the header on, so any entry that has just reached requiredAmount
        // completes and shows its unlock popup.
        RefreshAchievements(_type, true);
    }

    public static void Refresh(bool _showHeader = true)
    {
        for (AchievementType i = AchievementType.DefeatEnemy; i < AchievementType.MAX; i++)
        {
            if (allAchievementArrays.ContainsKey(i))
            {
                RefreshAchievements(i, _showHeader);
            }
        }
    }

    /// <summary>
    /// Indexes the dictionary directly and throws KeyNotFoundException for a type with no array,
    /// which is why both callers check ContainsKey first.
    /// </summary>
    private static void RefreshAchievements(AchievementType _type, bool _showHeader = true)
    {
        int achLength = allAchievementArrays[_type].Length;
        for (int i = 0; i < achLength; i++)
        {
            allAchievementArrays[_type][i].Refresh(_showHeader);
        }
    }


    /// <summary>
    /// Called when the popup is opened, checks if one acheivement should be displayed since its saved when popup
    /// is open
    /// </summary>
    /// <returns></returns>
    public static bool AchievementReadyForUnlock()
    {
        // Returns true at the first AchievedButNotSeen entry in flat order, and false when there
        // is none or the array is empty.
        for (int i = 0; i < AchievementsIterator.Length; i++)
        {
            if (AchievementsIterator[i].AchievementState == AchievementState.AchievedButNotSeen)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Logs and returns null for an unknown id, so callers must check the result.
    /// </summary>
    public static Achievement GetAchievement(string _id)
    {
        if (AchievementDatabase.ContainsKey(_id))
        {
            return AchievementDatabase[_id];
        }

        Debug.LogError("No achievement found with id " + _id + " in AchievementDatabase");
        return null;
    }


    public static void Save()
    {
        // Calling Save before Init writes nothing.
        if (AchievementsIterator == null)
        {
            return;
        }

        int achievementsToSave = AchievementsIterator.Length;
        for (int i = 0; i < achievementsToSave; i++)
        {
            // Each entry's JSON from Serialize is handed to SaveData under that entry's id.
            SaveData.SetAchievement(AchievementsIterator[i].id, AchievementsIterator[i].Serialize());
        }
    }

    public static void CompleteAllAchievements()
    {
        int achLength = AchievementsIterator.Length;
        for (int i = 0; i < achLength; i++)
        {
            if (AchievementsIterator[i].AchievementState == AchievementState.NotAchieved)
            {
                // Passing false suppresses the unlock popup, but SetComplete still sends the
                // analytics event and sets savedAmount to requiredAmount.
                AchievementsIterator[i].SetComplete(false);
            }
        }
    }

    public static void ResetAllAchievements()
    {
        int achLength = AchievementsIterator.Length;
        for (int i = 0; i < achLength; i++)
        {
            AchievementsIterator[i].SetAchievementState(AchievementState.NotAchieved);
            AchievementsIterator[i].savedAmount = 0;
        }

        // Saves straight away, so the zeroed progress and NotAchieved state reach storage without
        // waiting for a later Save.
        Save();
    }

    public static void UpdateAchievementRemoteVariables()
    {
        int achLength = AchievementsIterator.Length;
        for (int i = 0; i < achLength; i++)
        {
            // Calls each entry's overridable hook. The base Achievement version does nothing.
            AchievementsIterator[i].UpdateRemoteVariables();
        }
    }
}

/// <summary>
/// One achievement entry. It takes its fields from a CSV row, tracks progress in savedAmount, and
/// moves to AchievedButNotSeen when Refresh finds the target met.
/// </summary>
public class Achievement
{
    public string id;
    public int requiredAmount;
    public int rewardValue;
    /// <summary>
    /// Either enemies killed or the amount of charactors unlocked or torches unlocked
    /// </summary>
    public int savedAmount;

    public bool isAccumulative;

    protected AchievementState achievementState;
    public LocIDs localisationID;

    protected float achievementRequirementMultiplier = 1f;

    public AchievementState AchievementState
    {
        get { return achievementState; }
    }

    /// <summary>
    /// Cell indices within a row. Cell 0 holds the type, which the manager parses, and Init reads
    /// the other five.
    /// </summary>
    public enum BaseCSVColumns
    {
        AchievementType = 0,
        ID = 1,
        RequiredAmount = 2,
        RewardValue = 3,
        Accumulative = 4,
        LocType = 5
    }


    public virtual void Init(string[] _csvData)
    {
        id = _csvData[(int)BaseCSVColumns.ID];

        requiredAmount = _csvData[(int)BaseCSVColumns.RequiredAmount].ParseInt();

        rewardValue = _csvData[(int)BaseCSVColumns.RewardValue].ParseInt();


        // Only "y" or "Y" gives true, so values like "yes" or "1" read as false.
        isAccumulative = _csvData[(int)BaseCSVColumns.Accumulative].ToLower() == "y";

        localisationID = _csvData[(int)BaseCSVColumns.LocType].ParseEnum<LocIDs>();

        // Runs after every CSV field is set, so an override can adjust values that were read from
        // the row.
        UpdateRemoteVariables();
    }

    public virtual void Refresh(bool _showHeader = true)
    {
        // Completes once progress reaches the target while still NotAchieved. For example, 10 of
        // 10 completes, and a requiredAmount of 0 completes on the first Refresh.
        if ((savedAmount >= requiredAmount) && AchievementState == AchievementState.NotAchieved)
        {
            SetComplete(_showHeader);
        }
    }

    //Format
    //<achievement type>, -- ParseEnum for the type, nothing else needed
    //<unique id>, -- kept as a string
    //<required amount>, -- parseInt for converting to number
    //<reward value>, -- parseInt for converting to number
    //<accumulative - y>, -- Check if it is the letter y for yes set to true, anything else set to false
    //<loc enum> -- Convert it to the right value and return for the display statesment

    public virtual string DisplayString
    {
        // Fills each '#' in the localised text with requiredAmount formatted "n0" in the current
        // culture. For example, 12500 becomes "12,500" under an English culture.
        get
        {
            string locAchievement = LocManager.instance.Get(localisationID);

            //replace the # with the required amount
           return locAchievement.Replace("#", requiredAmount.ToString("n0"));
        }
    }

    public virtual float FillProgress
    {
        get
        {
            // The ratio is not clamped, so 15 of 10 gives 1.5. A requiredAmount of 0 gives
            // infinity, or NaN when savedAmount is also 0, because float division does not throw.
            if (isAccumulative)
            {
                //return percentage of required amount as a float # 0 - 1
                return (float)savedAmount / (float)requiredAmount;
            }
            else
            {
                // Non-accumulative entries show all or nothing: 0 while NotAchieved and 1 in any
                // other state.
                return AchievementState == AchievementState.NotAchieved ? 0 : 1;
            }
        }
    }

    public virtual void ReadSaveData(string _serializedData)
    {
        // Restores both the state, stored as its enum name, and savedAmount from the JSON that
        // Serialize produces.
        AchievementSaveData saveData = JsonUtility.FromJson<AchievementSaveData>(_serializedData);
        achievementState = saveData.achievementState.ParseEnum<AchievementState>();
        savedAmount = saveData.savedAmount;
    }

    public virtual string Serialize()
    {
        AchievementSaveData achievementSaveData = new AchievementSaveData();
        achievementSaveData.RegisterBaseSaveData(this);
        return JsonUtility.ToJson(achievementSaveData);
    }

    public virtual void UpdateRemoteVariables()
    {

    }

    public virtual void SetComplete(bool _showHeader = true)
    {
        // Sets savedAmount to requiredAmount, so an accumulative bar reads exactly 1 after
        // completion. It then sends analytics with the display text, shows the popup if asked, and
        // flags the main menu alert when in the Menu state.
        achievementState = AchievementState.AchievedButNotSeen;
   
        savedAmount = requiredAmount;


        Dictionary<string, object> achievementUnlocked = new Dictionary<string, object>();
        achievementUnlocked.Add("Achievement Name", DisplayString);
        AnalyticsManager.PayloadCustomEvent("Achievement Unlocked", achievementUnlocked);

        if (_showHeader)
        {
            UIManager.UI_AchievementsUnlock.UnlockAchievemnt(this);
        }

        if(GameManager.IsCurrentGameState(GameState.Menu))
        {
            UIManager.UI_MainMenu.CheckForAchievementAlert();
        }
    }

    /// <summary>
    /// Changes only the state. It does not refresh, save or touch savedAmount.
    /// </summary>
    public void SetAchievementState(AchievementState _state)
    {
        achievementState = _state;
    }

    /// <summary>
    /// Unlike the string overload, this restores only the state and leaves savedAmount as it was.
    /// </summary>
    public void ReadSaveData(AchievementSaveData _saveData)
    {
        achievementState = _saveData.achievementState.ParseEnum<AchievementState>();
    }
}


/// <summary>
/// Marked serializable so that JsonUtility writes its public fields. The state is stored by enum
/// name and read back with ParseEnum.
/// </summary>
[System.Serializable]
public class AchievementSaveData
{
    public string achievementState;
    public int savedAmount;

    public void RegisterBaseSaveData(Achievement _achievement)
    {
        achievementState = _achievement.AchievementState.ToString();
        savedAmount = _achievement.savedAmount;
    }
}
