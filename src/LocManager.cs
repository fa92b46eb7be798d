/*
 * Loads a tab-separated localisation table from Resources into one row per non-blank line, with
 * one column for each Languages value. The single scene instance holds the current language and
 * restores it from PlayerPrefs at Start. On each change it tells every UILocTextLabel,
 * LocalisedURLOpener and LocalisedImageSwitch under its own GameObject, including inactive ones,
 * to refresh. Lookups take 1-based numbers that count only non-blank lines, and they also report
 * whether the language uses the extra support font or a size percentage.
 */
using UnityEngine;


public class LocManager : MonoBehaviour
{
	public Languages currentLanguage { get; private set; }

	public const string locFileName = "Loc_Strings";

	// Make sure adding new languages under here keeps the mapping to the LanguageStrings class
	public enum Languages
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Chinese_Simplified,
		Chinese_Traditional,
		Japanese,
		Korean,
		Brazilian_Portuguese,
		Russian,
		Thai,
		Arabic
	};

	[SerializeField] private Languages defaultLanguage;

	/// <summary>
	/// Languages for which Get tells labels to use extraSupportFont.
	/// </summary>
	[SerializeField] private Languages[] fontChangeLanguages;

	public Font regularFont;
	public Font extraSupportFont;

	// Add any languages that need to show text differnetly
	public Languages[] languagesToUseDifferentSizes;
	/// <summary>
	/// Runs parallel to languagesToUseDifferentSizes: entry i is the size multiplier for language i
	/// of that array, so it must be at least as long.
	/// </summary>
	public float[] languageSizePercentages;

	/////////////////////////////////////////

	const string playerPrefsKey = "CurrentLanguage";

	/// <summary>
	/// Rows kept in file order with blank lines skipped; a csvLineNo is the index plus one.
	/// </summary>
	LanguageStrings[] allText;
	public static LocManager instance;

	void Awake()
	{
		// A second LocManager waking while instance is already set throws and does not replace the
		// first one.
		if(instance != null) 
		{
			throw new UnityException("Singleton instance already created");
		}

		instance = this;

		allText = GetLanguageStrings();
	}

	void Start()
	{
		// With no saved choice, the game starts in defaultLanguage.
		SetLanguage((Languages)PlayerPrefs.GetInt(playerPrefsKey, (int)defaultLanguage));
	}

	public static LanguageStrings[] GetLanguageStrings()
	{
		TextAsset asset = Resources.Load<TextAsset>(locFileName);

		if(asset == null)
		{
			throw new UnityException("Could not open CSV file Resources/" + locFileName);
		}

		// Normalises Windows line endings so no carriage return is left at the end of the last
		// column.
		string content = asset.text.Replace("\r\n", "\n");
		string[] lines = content.Split('\n');

		var strings = new System.Collections.Generic.List<LanguageStrings>();


		// One column per enum member, so the enum order must match the column order in the file.
		int expectedColumns = System.Enum.GetValues(typeof(Languages)).Length;

		for(int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];

			if(string.IsNullOrEmpty(line.Trim()))
			{
				continue;
			}

			// Ignore the key in the first column
			var splits = line.Substring(line.IndexOf('\t') + 1).Split('\t');

			// Short lines throw, while extra columns are kept and never read. The reported i
			// counts all lines from zero, blank ones included.
			if(splits.Length < expectedColumns)
			{
				throw new UnityException("Error parsing 'Loc_Strings.csv' line " + i + ": Incorrect number of columns (has " + splits.Length + ", expected " + expectedColumns + "\n" + line);
			}
			strings.Add(new LanguageStrings(splits));
		}
		
		return strings.ToArray();
	}

	public void SetLanguage(Languages _language)
	{
		currentLanguage = _language;
		RefreshAllLocalizedText();
	}

	public void RefreshAllLocalizedText()
	{
		UILocTextLabel[] allTextItems = gameObject.GetComponentsInChildren<UILocTextLabel>(true);
		foreach(UILocTextLabel t in allTextItems)
		{
			t.RefreshText();
		}

		LocalisedURLOpener[] allURLs = gameObject.GetComponentsInChildren<LocalisedURLOpener>(true);
		foreach(LocalisedURLOpener t in allURLs)
		{
			t.RefreshURL();
		}
		
		LocalisedImageSwitch[] allImages = gameObject.GetComponentsInChildren<LocalisedImageSwitch>(true);
		foreach(LocalisedImageSwitch t in allImages)
		{
			t.UpdateImage();
		}
	}

	public void SaveLanguageSelection()
	{
		PlayerPrefs.SetInt(playerPrefsKey, (int)currentLanguage);
		PlayerPrefs.Save();
	}

	public bool Get(int _csvLineNo, out string _output, out bool _useExtraSupportFont, out float? _overrideFontSizePercentage)
	{
		_useExtraSupportFont = false;
		_overrideFontSizePercentage = null;

		// Out-of-range numbers give an empty string and false, which callers treat as an invalid
		// ID.
		if (_csvLineNo < 1 || _csvLineNo > allText.Length)
		{
			_output = string.Empty;
			return false;
		}

		_output = allText[_csvLineNo - 1].Get(currentLanguage);


		// Does this language need an extra support font?
		for(int i = 0; i < fontChangeLanguages.Length; i++)
		{
			if(fontChangeLanguages[i] == currentLanguage)
			{
				_useExtraSupportFont = true;
				break;
			}
		}


		// Does this language need to use modified font sizing?
		for(int i = 0; i < languagesToUseDifferentSizes.Length; i++)
		{
			if(languagesToUseDifferentSizes[i] == currentLanguage)
			{
				// There is no break here, so if a language is listed twice the last matching
				// percentage wins.
				_overrideFontSizePercentage = languageSizePercentages[i];
			}
		}

		return true;
	}

	/// <summary>
	/// The same row lookup, without any font information.
	/// </summary>
	public string Get(int _csvLineNo)
	{
		if (_csvLineNo < 1 || _csvLineNo > allText.Length)
		{
			return string.Empty;
		}

		return allText[_csvLineNo - 1].Get(currentLanguage);
	}

	/// <summary>
	/// Each LocIDs value is used directly as a 1-based line number.
	/// </summary>
	public string Get(LocIDs _locID)
	{
		return Get((int)_locID);
	}

	/// <summary>
	/// Returns its input unchanged.
	/// </summary>
	public string GetLater(string _input)
	{
		return _input;
	}

	public class LanguageStrings
	{
		public string[] strings;

		public LanguageStrings(string[] _strings)
		{
			strings = _strings;
		}

		public string Get(Languages _language)
		{
			return strings[(int)_language];
		}
	}
}
