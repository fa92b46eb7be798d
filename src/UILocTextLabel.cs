/*
 * Fills a UI Text from the current language's row in LocManager. It switches font, scales font
 * size as the language requires and replaces numbered placeholders. RefreshText runs at Start and
 * whenever LocManager, SetSubstituteStrings or SetCSVLineNo asks, and labels with isTranslated off
 * are never touched.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocTextLabel : UILabelBase {
    [SerializeField]
    public int csvLineNo = 1;
    public bool isTranslated;

    int originalTextSize;
    bool hasBeenResized;

    string[] substituteStrings;

    void Start()
    {
        RefreshText();
    }

    public void RefreshText()
    {
        if (!isTranslated)
            return;

        string newText;
        bool useExtraSupportFont;
        float? overrideFontSize;

        if (LocManager.instance.Get(csvLineNo, out newText, out useExtraSupportFont, out overrideFontSize))
        {
            if (string.IsNullOrEmpty(newText))
                newText = "[MISSING!]";

            // Covers a call that arrives before Awake has set textLabel.
            if (textLabel == null)
                Awake();

            // The unscaled size is captured only until the first override, so later changes scale
            // from the original; e.g. size 30 at 0.8 gives 24, then 1.2 gives 36, not 28.
            if (!hasBeenResized)
                originalTextSize = textLabel.fontSize;

            if (useExtraSupportFont)
                textLabel.font = LocManager.instance.extraSupportFont;
            else
                textLabel.font = LocManager.instance.regularFont;


            if (overrideFontSize != null)
            {
                hasBeenResized = true;
                textLabel.fontSize = (int)(originalTextSize * overrideFontSize.GetValueOrDefault());
            }
            else if (hasBeenResized)
            {
                textLabel.fontSize = originalTextSize;
            }

            if (substituteStrings != null)
            {
                for (int i = 0; i < substituteStrings.Length; i++)
                {
                    // Placeholders are [0], [1] and so on, each matched by index to
                    // substituteStrings.
                    newText = newText.Replace("[" + i + "]", substituteStrings[i]);
                }
            }

            textLabel.text = newText;

            Debug.Log("文本提示框=="+ newText);
        }
        else
        {
            Debug.LogError("Invalid loc text on '" + gameObject.name + " CSV Line No '" + csvLineNo + "')", this);
        }
    }

    // Set a string that has variable text that needs to be passed in
    public void SetSubstituteStrings(string[] _subsituteStrings, bool _refreshText = false)
    {
        // The strings persist and are applied on every later refresh until they are replaced.
        substituteStrings = _subsituteStrings;
        if (_refreshText)
            RefreshText();
    }

    public void SetCSVLineNo(int _csvLineNo)
    {
        csvLineNo = _csvLineNo;
        RefreshText();
    }
}
