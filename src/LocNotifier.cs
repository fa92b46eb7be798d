/*
 * Changes the LocManager language from UI callbacks, either by stepping forward or back through
 * the Languages enum with wrap-around or by a given index. Every change is saved to PlayerPrefs.
 */
using UnityEngine;

public class LocNotifier : MonoBehaviour {
    public void ChangeToNextLanguage()
    {
        ChangeLanguage(true);
    }

    public void ChangeToPreviousLanguage()
    {
        ChangeLanguage(false);
    }

    private void ChangeLanguage(bool increase)
    {
        int currentlanguage = (int)LocManager.instance.currentLanguage;
        int newLanguage = currentlanguage + (increase ? +1 : -1);

        int languageCount = System.Enum.GetValues(typeof(LocManager.Languages)).Length;
        // Wraps both ways; e.g. from Arabic (12), next gives 13, which resets to English (0), and
        // previous from English gives 12.
        if (newLanguage >= languageCount)
        {
            newLanguage = 0;
        }
        else if (newLanguage < 0)
        {
            newLanguage = languageCount - 1;
        }
        LocManager.instance.SetLanguage((LocManager.Languages)newLanguage);
        LocManager.instance.SaveLanguageSelection();
    }


    public void ChangeLanguage(int a_language)
    {
        LocManager.instance.SetLanguage((LocManager.Languages)a_language);
        LocManager.instance.SaveLanguageSelection();

    }
}
