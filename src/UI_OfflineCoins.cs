/*
 * Shows and pays out the offline coin reward held in the static lastOfflineCoins, which is set
 * outside this class before the panel opens. Each enable clears the collected flag, fills the
 * labels from that amount, and polls for a rewarded ad so the triple button is clickable only when
 * an ad is ready. A claim, plain or through the ad, credits the coins once and closes the panel;
 * its OnDisable then runs the upgrades tutorial check.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Keiwando.BigInteger;

public class UI_OfflineCoins : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem collectCoinPFX;

    [SerializeField]
    private Button doubleCoinsButton;

    [Header("Text Hookups")]
    [SerializeField]
    private Text youEarnedText;

    [SerializeField]
    private Text claimText;

    [SerializeField]
    private Text claimTripleText;

    [SerializeField]
    private GameObject fairy;

    [Header("Subscription Hookups")]
    [SerializeField] private GameObject subscriptionContainer;
    [SerializeField] private Text subscriptionCurrencyText;

    /// <summary>
    /// Stops a second payout, for example when both the ad callback and a button press reach
    /// CollectCoins; OnEnable clears it for each showing.
    /// </summary>
    private bool coinsCollected = false;
    public static BigInteger lastOfflineCoins;

    private bool hasSubscription;

    private void OnEnable()
    {
        CheckForRewardedAd();
        coinsCollected = false;
        SetCoinValues();

		// In the menu state the main menu is forced on under this panel, and if it was off, the
		// achievements and store screens are closed first.
		if (GameManager.IsCurrentGameState(GameState.Menu))
        {
            if (!PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu))
            {
                PanelManager.Instance.DisableScreen(PanelID.Achievements);
                PanelManager.Instance.DisableScreen(PanelID.Store);
            }

			PanelManager.Instance.EnableScreen(PanelID.MainMenu);
		}

        CheckForSubscription();

        if (RemoteSettingsHandler.GetBool("Halloween"))
        {
            fairy.SetActive(false);
        }
    }

    public void CheckForSubscription()
    {
        hasSubscription = GameManager.IsSubscriptionActive;
    }

    void OnDisable()
    {
        GameManager.Instance.ShowUpgradesFTUEIfNeccessary();
	}

    
    /// <summary>
    /// While no rewarded ad is ready, the button is greyed, a load is requested, and this method
    /// runs again two seconds later.
    /// </summary>
    void CheckForRewardedAd()
    {
       bool isAdAvailable = AdManager.IncentivizedAdAvaialable();

        doubleCoinsButton.interactable = isAdAvailable;
        doubleCoinsButton.GetComponent<Animator>().SetBool("Inactive", !isAdAvailable);

        if (!isAdAvailable)
        {
            AdManager.RequestIncentivizedAd();
            Invoke("CheckForRewardedAd", 2);
        }
    }

    public void CollectCoins(int _index)
    {
		if (coinsCollected) 
        {
            return;
        }

        // Index 1 is the ad path and credits three times the amount, so 500 offline coins become
        // 1500; any other index credits 500.
        bool isDouble = _index == 1;

        if (isDouble)
        {
            GameManager.previousAdWatchTime = System.DateTime.Now;
            GameManager.adWaiting = false;
        }
        
        CurrencyManager.AddCurrency(isDouble ? lastOfflineCoins * 3 : lastOfflineCoins);
        GameManager.awaitingAdPlay = true;
		coinsCollected = true;
        AudioController.Play("UI_NewStage");
		PanelManager.Instance.DisableScreen(PanelID.OfflineCoins);
	}

    public void PlayAdForDouble()
    {
        var analyticsData = new Dictionary<string,object>();
        analyticsData.Add("Reward_Type", "Offline Coins Triple");
        AnalyticsManager.PayloadCustomEvent("rewarded_ad",analyticsData);
        
        // The first callback pays the tripled reward, the third pays the plain one, and the second
        // only logs.
        AdManager.ShowVideoAd(() => CollectCoins(1), () => Debug.Log("Ad Failed"), () => CollectCoins(0));
    }

    public void PlayCollectPFX()
    {
        collectCoinPFX.Play();
    }

    public void SetCoinValues()
    {
        string val = GameManager.Instance.GetCurrencyForUI(lastOfflineCoins);
        youEarnedText.text = val;
        claimText.text = val;
        claimTripleText.text = GameManager.Instance.GetCurrencyForUI(lastOfflineCoins * 3);

        if (subscriptionContainer != null)
        {
            if (hasSubscription)
            {
                subscriptionContainer.SetActive(true);
                if (subscriptionCurrencyText != null)
                {
                    // Subscribers also see the offline amount scaled by 0.75.
                    subscriptionCurrencyText.text = string.Empty + GameManager.MultiplierBigIntByFloat(lastOfflineCoins,
                        0.75f);
                }
            }
            else
            {
                subscriptionContainer.SetActive(false);
			}
        }
    }

}
