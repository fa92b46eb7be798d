using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the character, torch and milestone data from Resources and keeps it in static lookups.
/// Characters and torches come in store order from the JSON lists (Data/Characters,
/// Data/Torches) through a CharacterLoadOrderScriptable / TorchLoadOrderScriptable; the milestone
/// table is the CSV Data/Milestones (target metres, unlock ids, unlock type). Their lock states
/// come from SaveData (LoadSaveData).
/// </summary>
public class DataManager : MonoBehaviour
{
    public static DataManager Instance;

    #region Static Data
    public static Dictionary<string, CharacterLoaderScriptable> characterData = new Dictionary<string, CharacterLoaderScriptable>();
    /// <summary>
    /// Character ids in store order.
    /// </summary>
    public static List<string> characterStrings = new List<string>();
    /// <summary>
    /// Store position of each character id.
    /// </summary>
    public static Dictionary<string, int> characterIDs = new Dictionary<string, int>();

    public static Dictionary<string, TorchLoadScriptable> torchData = new Dictionary<string, TorchLoadScriptable>();
    public static List<string> torchStrings = new List<string>();
    public static Dictionary<string, int> torchIDs = new Dictionary<string, int>();

    /// <summary>
    /// Distance in metres at which a character or torch is unlocked, by id (from the milestone
    /// table).
    /// </summary>
    public static Dictionary<string, int> charMilestones = new Dictionary<string, int>();

    private static List<MilestoneData> milestones;
    #endregion

    #region Variables
    private const string CharacterDataPath = "Data/Characters";
    private const string TorchDataPath = "Data/Torches";
    private const string MilestoneDataPath = "Data/Milestones";

    /// <summary>
    /// Character model used for every character (the data files hold no art).
    /// </summary>
    [Header("Placeholder Art")]
    public CharacterArt characterArtPrefab;

    private CharacterLoadOrderScriptable characterLoadOrder;
    private TorchLoadOrderScriptable torchLoadOrder;
    #endregion

    #region Data File Shapes
    /// <summary>
    /// One character or torch as written in the JSON lists; enum values are written by name.
    /// </summary>
    [Serializable]
    private class ItemEntry
    {
        public string store_id = string.Empty;
        public string displayName = string.Empty;
        public string rarity = string.Empty;
        public string locID = string.Empty;
        public string purchaseType = string.Empty;
        public int cost;
        /// <summary>
        /// Torches only: "RRGGBB" or "RRGGBBAA".
        /// </summary>
        public string colour = string.Empty;
    }

    [Serializable]
    private class ItemList
    {
        public ItemEntry[] items;
    }
    #endregion

    #region Unity Fns
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        LoadCharacters();
        LoadTorches();
        LoadMilestones();
        LoadSaveData();
    }
    #endregion

    #region Save Data
    /// <summary>
    /// Reads every character's and torch's lock state from SaveData.
    /// </summary>
    public void LoadSaveData()
    {
        foreach (var character in characterData)
        {
            character.Value.lockState = SaveData.IsCharacterUnlocked(character.Key);
        }

        foreach (var torch in torchData)
        {
            torch.Value.lockState = SaveData.IsTorchUnlocked(torch.Key);
        }
    }
    #endregion

    #region Milestones
    /// <summary>
    /// True when the milestone table has a row for milestone _index (0 = the first checkpoint).
    /// </summary>
    public static bool MilestoneAvailable(int _index)
    {
        EnsureMilestonesLoaded();
        return _index >= 0 && _index < milestones.Count;
    }

    public static MilestoneData GetMilestoneData(int _index)
    {
        EnsureMilestonesLoaded();
        return milestones[_index];
    }

    private static void EnsureMilestonesLoaded()
    {
        if (milestones == null)
        {
            LoadMilestones();
        }
    }

    /// <summary>
    /// One MilestoneData per CSV row after the header; each unlock id also records its distance in
    /// charMilestones.
    /// </summary>
    private static void LoadMilestones()
    {
        milestones = new List<MilestoneData>();
        charMilestones = new Dictionary<string, int>();

        TextAsset csv = Resources.Load<TextAsset>(MilestoneDataPath);
        if (csv == null)
        {
            Debug.LogWarning("Milestone table missing: Resources/" + MilestoneDataPath);
            return;
        }

        List<string[]> rows = ParseCSV(csv.text);

        // Row 0 is the header.
        for (int i = 1; i < rows.Count; i++)
        {
            MilestoneData milestone = new MilestoneData(rows[i]);
            milestones.Add(milestone);

            for (int j = 0; j < milestone.unlockIDs.Length; j++)
            {
                string id = milestone.unlockIDs[j].Trim();
                milestone.unlockIDs[j] = id;

                if (id.Length > 0 && !charMilestones.ContainsKey(id))
                {
                    charMilestones.Add(id, milestone.milestoneTarget);
                }
            }
        }
    }

    /// <summary>
    /// Splits CSV text into rows of cells. A cell in double quotes may hold commas (several unlock
    /// ids); blank lines and lines starting with '#' are skipped.
    /// </summary>
    private static List<string[]> ParseCSV(string _text)
    {
        List<string[]> rows = new List<string[]>();
        string[] lines = _text.Replace("\r", string.Empty).Split('\n');

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;

            List<string> cells = new List<string>();
            System.Text.StringBuilder cell = new System.Text.StringBuilder();
            bool quoted = false;

            for (int c = 0; c < line.Length; c++)
            {
                char ch = line[c];
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (ch == ',' && !quoted)
                {
                    cells.Add(cell.ToString().Trim());
                    cell.Length = 0;
                }
                else
                {
                    cell.Append(ch);
                }
            }

            cells.Add(cell.ToString().Trim());
            rows.Add(cells.ToArray());
        }

        return rows;
    }
    #endregion

    #region Characters and Torches
    private void LoadCharacters()
    {
        characterData = new Dictionary<string, CharacterLoaderScriptable>();
        characterStrings = new List<string>();
        characterIDs = new Dictionary<string, int>();

        // The list order is the load (store) order.
        characterLoadOrder = ScriptableObject.CreateInstance<CharacterLoadOrderScriptable>();
        characterLoadOrder.charList = new CharList();

        ItemEntry[] entries = ReadItems(CharacterDataPath);
        for (int i = 0; i < entries.Length; i++)
        {
            CharacterLoaderScriptable character = ScriptableObject.CreateInstance<CharacterLoaderScriptable>();
            character.name = entries[i].store_id;
            character.store_id = entries[i].store_id;
            character.characterName = entries[i].displayName;
            character.characterRarity = ParseEnum(entries[i].rarity, CharacterRarity.Common);
            character.locID = ParseEnum(entries[i].locID, LocIDs.None);
            character.purchaseType = ParseEnum(entries[i].purchaseType, PurchaseType.Coins);
            character.cost = entries[i].cost;
            character.artObj = characterArtPrefab;

            characterLoadOrder.charList.Add(character);
        }

        for (int i = 0; i < characterLoadOrder.charList.Count; i++)
        {
            CharacterLoaderScriptable character = characterLoadOrder.charList[i];
            if (characterData.ContainsKey(character.store_id)) continue;

            characterIDs.Add(character.store_id, characterStrings.Count);
            characterStrings.Add(character.store_id);
            characterData.Add(character.store_id, character);
        }
    }

    private void LoadTorches()
    {
        torchData = new Dictionary<string, TorchLoadScriptable>();
        torchStrings = new List<string>();
        torchIDs = new Dictionary<string, int>();

        torchLoadOrder = ScriptableObject.CreateInstance<TorchLoadOrderScriptable>();
        torchLoadOrder.torchList = new TorchList();

        ItemEntry[] entries = ReadItems(TorchDataPath);
        for (int i = 0; i < entries.Length; i++)
        {
            TorchLoadScriptable torch = ScriptableObject.CreateInstance<TorchLoadScriptable>();
            torch.name = entries[i].store_id;
            torch.store_id = entries[i].store_id;
            torch.torchDisplayName = entries[i].displayName;
            torch.torchRarity = ParseEnum(entries[i].rarity, CharacterRarity.Common);
            torch.locID = ParseEnum(entries[i].locID, LocIDs.None);
            torch.purchaseType = ParseEnum(entries[i].purchaseType, PurchaseType.Coins);
            torch.cost = entries[i].cost;
            torch.torchColour = ParseColour(entries[i].colour);

            torchLoadOrder.torchList.Add(torch);
        }

        for (int i = 0; i < torchLoadOrder.torchList.Count; i++)
        {
            TorchLoadScriptable torch = torchLoadOrder.torchList[i];
            if (torchData.ContainsKey(torch.store_id)) continue;

            torchIDs.Add(torch.store_id, torchStrings.Count);
            torchStrings.Add(torch.store_id);
            torchData.Add(torch.store_id, torch);
        }
    }

    private static ItemEntry[] ReadItems(string _path)
    {
        TextAsset json = Resources.Load<TextAsset>(_path);
        if (json == null)
        {
            Debug.LogWarning("Data file missing: Resources/" + _path);
            return new ItemEntry[0];
        }

        ItemList list = JsonUtility.FromJson<ItemList>(json.text);
        return list != null && list.items != null ? list.items : new ItemEntry[0];
    }

    private static T ParseEnum<T>(string _value, T _default) where T : struct
    {
        T result;
        return !string.IsNullOrEmpty(_value) && Enum.TryParse(_value.Trim(), out result) ? result : _default;
    }

    /// <summary>
    /// "RRGGBB" or "RRGGBBAA" in hex (a leading '#' is allowed); white when unreadable.
    /// </summary>
    private static Color ParseColour(string _hex)
    {
        string hex = string.IsNullOrEmpty(_hex) ? string.Empty : _hex.Trim().TrimStart('#');
        if (hex.Length != 6 && hex.Length != 8)
        {
            return Color.white;
        }

        try
        {
            float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
            float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
            float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
            float a = hex.Length == 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
            return new Color(r, g, b, a);
        }
        catch (FormatException)
        {
            return Color.white;
        }
    }
    #endregion
}
