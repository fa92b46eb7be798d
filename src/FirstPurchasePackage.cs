/*
 * Runs the first-purchase package offer. RoundEnd shows the offer when the saved games-played
 * count equals fppGamesUntilReady. Showing waits on TimeValidator, opens the popup and saves an
 * end time fppTimer seconds ahead, which ShouldBeEnabled later compares with the validated clock.
 * RefreshButtonState, run on Awake and after each round, hides this object. PurchaseIAP buys a
 * fixed product, and its callbacks close the loading screen, adding a popup on failure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FirstPurchasePackage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently woken instance is the one referenced.
    /// </summary>
    public static FirstPurchasePackage instance;

    [Header("Text Hookup")]
    [SerializeField] private Text timerText;

    [Header("Games Until Popup")]
    [SerializeField] private int fppGamesUntilReady;
    DateTime expirationTime;

    public TimeSpan remainingTimeUntilExpiration;
    /// <summary>
    /// 60 * 60 * 48 is 172800 seconds, or forty-eight hours.
    /// </summary>
    float fppTimer = 60 * 60 * 48; // Amount of time the FPP is valid for
    int lastSecond = -1;

    void Awake()
    {
        instance = this;
        RefreshButtonState();
    }

    void Update()
    {
    }

    void UpdateRemoteVariables()
    {
        fppTimer = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.FPPDuration, 60 * 60 * 48);
        fppGamesUntilReady = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.FPPLevel, fppGamesUntilReady);
    }

    public bool ShouldBeEnabled()
    {
        // Returns true only when no purchase flag exists, an end time was saved and that time is
        // still ahead; an end 10 seconds away gives true, one already passed gives false.
        if (!PlayerPrefs.HasKey("FppPurchased") && PlayerPrefs.HasKey("FPPEndTime"))
        {
            expirationTime = DateTime.Parse(SaveData.GetFPPEndTime());
            var remainingTime = expirationTime - TimeValidator.Instance.GetRealTime();
            if (remainingTime.TotalSeconds > 0)
            {
                return true;
            }
        }
        return false;
    }

    public void RoundEnd()
    {
        // Make sure the package is never activated twice
        int gamesPlayed = SaveData.GetGamesPlayed();
        // Equality means the offer fires at a single games-played count, and every later round
        // skips it.
        if (gamesPlayed == fppGamesUntilReady)
        {
            ShowFPP();
        }

        TimeValidator.Instance.TimeBasedAction(RefreshButtonState, false);
    }

    void ShowFPP()
    {
        TimeValidator.Instance.TimeBasedAction(InitFPP);
    }

    void InitFPP()
    {
        OpenFPP();
        // The end time comes from the offset-corrected clock, the same clock ShouldBeEnabled
        // subtracts, so with 172800 seconds the offer lasts forty-eight hours of corrected time.
        var endTime = TimeValidator.Instance.GetRealTime().AddSeconds((double)fppTimer);

        // Saved as DateTime.ToString text, which ShouldBeEnabled reads back with DateTime.Parse;
        // both use the current culture.
        SaveData.SetFPPEndTime(endTime.ToString());
        TimeValidator.Instance.TimeBasedAction(RefreshButtonState, false);
    }

    public void OpenFPP()
    {
        // Once the package is bought, the popup is no longer shown.
        if (SaveData.IsFPPPurchased())
        {
            return;
        }

        PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.FPP));
        AudioController.Play("UI_FPP");
    }

    //First Check if player should visit this package.
    public void RefreshButtonState()
    {
	gameObject.SetActive(false);
    }

    public void PurchaseIAP()
    {
        string fppProductID = "ghostpop_fpp";
        PanelManager.Instance.EnableScreen(PanelID.Loading);
        IAPManager.BuyProduct(fppProductID, PurchaseIAPSuccess, PurchaseIAPFailed);
    }

    void PurchaseIAPSuccess(string _messgae)
    {
        // On success this class only hides the loading screen.
        PanelManager.Instance.DisableScreen(PanelID.Loading);
        Debug.Log("Purchase Successful");
    }

    void PurchaseIAPFailed(string _messgae)
    {
        PanelManager.Instance.DisableScreen(PanelID.Loading);
        PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(LocIDs.Purcahse_Failed, null, LocIDs.Purcahse_Failed, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default));
        Debug.Log("IAP Purchase Failed: " + _messgae);
    }
}
