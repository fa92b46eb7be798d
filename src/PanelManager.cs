using UnityEngine;

/// <summary>
/// Turns the game's screens on and off. panels holds one root object per PanelID, in the enum's
/// order; popupController is the popup queue (PopupWindowUI) shown on the Popups panel.
/// </summary>
public class PanelManager : MonoBehaviour
{
    public static PanelManager Instance;

    [Header("Screens, indexed by PanelID")]
    public GameObject[] panels;

    [Header("Popups")]
    public PopupMessageBase popupController;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    #region Screens
    public void EnableScreen(PanelID _panel)
    {
        GameObject panel = GetPanel(_panel);
        if (panel != null)
        {
            panel.SetActive(true);
        }
    }

    public void DisableScreen(PanelID _panel)
    {
        GameObject panel = GetPanel(_panel);
        if (panel != null)
        {
            panel.SetActive(false);
        }
    }

    /// <summary>
    /// Closes _from, then opens _to.
    /// </summary>
    public void SwitchToScreen(PanelID _from, PanelID _to)
    {
        DisableScreen(_from);
        EnableScreen(_to);
    }

    public bool IsScreenEnabled(PanelID _panel)
    {
        GameObject panel = GetPanel(_panel);
        return panel != null && panel.activeSelf;
    }

    /// <summary>
    /// Closes every screen. With _keepPopups the popup layer stays as it is, so a popup on screen
    /// stays up; without it the popups close too.
    /// </summary>
    public void DisableAllScreens(bool _keepPopups)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (_keepPopups && i == (int)PanelID.Popups)
            {
                continue;
            }

            if (panels[i] != null)
            {
                panels[i].SetActive(false);
            }
        }
    }

    private GameObject GetPanel(PanelID _panel)
    {
        int index = (int)_panel;
        if (panels == null || index < 0 || index >= panels.Length)
        {
            Debug.LogError("PanelManager has no panel for " + _panel);
            return null;
        }
        return panels[index];
    }
    #endregion
}
