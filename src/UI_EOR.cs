/*
 * Runs the end-of-round screen. On enable it reads subscription and rewarded-ad state, fills the
 * earned, claim and triple coin texts, and sets up the minigame and duel displays. It also enables
 * a share reward once its saved cooldown time has passed. Coin collection first removes the
 * cross-promo icon when that popup exists, and a guard flag allows coins to be collected once per
 * enable. Start hides the jackpot section, and the jackpot fill coroutine animates between two
 * progress values over 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_EOR : MonoBehaviour
{
    [Header("Jackpot")]
    [SerializeField] private Slider jackpotFill = default;
    [SerializeField] private Animator jackpotAnimator = default;
    [SerializeField] private GameObject doubleBtnContainer = default;
    [SerializeField] private GameObject jackpotBtnContainer = default;

    [SerializeField] private ParticleSystem collectCoinPFX = default;

    [Header("Ad Related Buttons")]
    [SerializeField] private Button doubleCoinsButton = default;
    [SerializeField] private Button jackpotButton = default;

    [Header("Text Hookups")]
    [SerializeField] private Text youEarnedText = default;
    [SerializeField] private Text claimText = default;
    [SerializeField] private Text tripleText = default;
    [SerializeField] private Text titleText = default;

    [Header("Subscription Hookups")]
    [SerializeField] private GameObject subscriptionContainer = default;
    [SerializeField] private Text subscriptionCurrencyText = default;

    [Header("Minigame Hookup")]
    [SerializeField] private GameObject wavesContainer = default;
    [SerializeField] private GameObject distanceContainer = default;
    [SerializeField] private Text wavesClearedText = default;
    [SerializeField] private Text distanceTravelledText = default;

    [Header("Share Button")]
    [SerializeField] private GameObject shareButton = default;

	[SerializeField] private GameObject[] incentivizedShareContent = default;

	/// <summary>
	/// This is set on collection and cleared on each enable, so coins can be claimed once per
	/// showing.
	/// </summary>
	private bool coinsCollected = false;
	private Keiwando.BigInteger.BigInteger shareReward;
	private bool shareRewardReady = false;

	private bool subscribed = false;

    #region Monobehaviour Functions
    private void OnEnable()
    {
        // Subscription state is read before SetEORCoinValue, which uses it to decide whether to
        // show the subscriber bonus.
        CheckForSubscription();
        CheckForRewardedAd();

        coinsCollected = false;
        // CheckForMinigame below overwrites this title based on the minigame type.
        titleText.text = LocManager.instance.Get(LocIDs.NEW_HIGH_SCORE_1);

        SetEORCoinValue();
        CheckForMinigame();

        // calculate the share reward if we're past the cooldown
        if (System.DateTime.Now >= SaveData.GetIncentiveShareTime())
        {
				// The reward is computed on each enable past the cooldown and kept until
				// ShareReward pays it out.
				shareReward = Player.Instance.upgradeSystem.CalculateRewardForOwl();
		
			for (int i = 0; i < incentivizedShareContent.Length; i++)
				incentivizedShareContent[i].SetActive(true);

            shareRewardReady = true;
        }
        else
        {
            for (int i = 0; i < incentivizedShareContent.Length; i++)
                incentivizedShareContent[i].SetActive(false);

            shareRewardReady = false;
        }
    }
    #endregion

    #region Subscription
    public void CheckForSubscription()
    {
        subscribed = GameManager.IsSubscriptionActive;
    }

    public void ShareReward()
    {
        // Paying out clears the ready flag and saves a new share time, so repeated presses give
        // nothing until a later enable finds the cooldown has passed.
        if (shareRewardReady)
        {
            CurrencyManager.AddCurrency(shareReward);
            PlayCollectPFX();

            for (int i = 0; i < incentivizedShareContent.Length; i++)
                incentivizedShareContent[i].SetActive(false);
            
            SaveData.SetIncentiveShareTime();
            shareRewardReady = false;
        }
    }

    public void SetEORCoinValue()
    {
        string currencyAsText = GameManager.Instance.GetCurrencyForUI(GameManager.Instance.CoinsEarnedThisRound);
        youEarnedText.text = currencyAsText;
        claimText.text = currencyAsText;
        tripleText.text = GameManager.Instance.GetCurrencyForUI(GameManager.Instance.CoinsEarnedThisRound * 3);

        if (subscriptionContainer != null)
        {
            if (subscribed)
            {   
                subscriptionContainer.SetActive(true);

                if (subscriptionCurrencyText != null)
                {
                    // The subscriber line shows half of the round's coins. For example, 250 earned
                    // shows 125.
                    subscriptionCurrencyText.text = string.Empty + (GameManager.Instance.CoinsEarnedThisRound / 2);
                }
            }
            else
            {
                subscriptionContainer.SetActive(false);
            }
        }
    }
    #endregion

    public bool CheckForMinigame()
    {
        // A duel score submission hides the share button, and the same result is returned to
        // callers.
        bool isDuel = DuelsManager.startState == DuelsManager.StartStates.SubmitScore;

        shareButton.SetActive(!isDuel);

        wavesContainer.SetActive(MinigameManager.currentMinigame == MinigameType.BossBattle);
        distanceContainer.SetActive(MinigameManager.currentMinigame == MinigameType.Horde);

        wavesClearedText.text = MinibossManager.wavesPassed.ToString();
        distanceTravelledText.text = GameManager.Instance.DistanceThisRound.ToString();

        // This overrides the title set in OnEnable. Boss battles get a fixed wave bonus title, and
        // every other mode gets the localized high-score title.
        if (MinigameManager.currentMinigame == MinigameType.BossBattle)
            titleText.text = "WAVES BONUS";
        else
            titleText.text = LocManager.instance.Get(LocIDs.NEW_HIGH_SCORE_1);

        return isDuel;
    }

    #region Ending Game
    /// <summary>
    /// This is set to public so that it can be called in the PanelManager through unity editor
    /// </summary>
    public void RestartGame()
    {
        // return if we're waiting for an ad
        if (GameManager.awaitingAdPlay)
            return;

        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.HUD);
    }

    /// <summary>
    /// This is set to public so that it can be called in the PanelManager through unity editor
    /// </summary>
    public void ReturnToMenu()
    {
        GameManager.Instance.ReturnToMenu(PanelID.EOR, true);
    }
    #endregion

    #region Rewarded Ad Handlers
    private void CheckForRewardedAd()
    {
        bool adAvailable = AdManager.IncentivizedAdAvaialable();

        doubleCoinsButton.interactable = adAvailable;
        // The animator's Inactive flag mirrors the button, so it shows as inactive while no ad is
        // ready.
        doubleCoinsButton.GetComponent<Animator>().SetBool("Inactive", !adAvailable);

        // With no ad available, it requests one and schedules this check again two seconds later
        // through Invoke. This repeats until an ad is available.
        if (!adAvailable)
        {
            AdManager.RequestIncentivizedAd();
            Invoke("CheckForRewardedAd", 2f);
        }
    }

    public void CollectCoins(int _index)
    {
        
        // When the cross-promo popup exists, its small icon is removed first and collection runs
        // in the callback.
        if (CrossPromoPopUp.instance != null)
        {
            CrossPromoPopUp.instance.RemoveSmallIcon(() => { CollectCoinsAfterIconClosed(_index); });
        }
        else
        {
            CollectCoinsAfterIconClosed(_index);
        }
    }

    private void CollectCoinsAfterIconClosed(int _index)
    {
       
        // This guard stops ad callbacks and button presses from collecting twice in one showing.
        if (coinsCollected)
            return;
		
		// Index 1 means the reward ad was watched. That path records the watch time and clears the
		// waiting flag before GameManager collects with the ad bonus.
		bool watchAd = _index == 1;
		
		if(watchAd == true)
		{
			GameManager.previousAdWatchTime = System.DateTime.Now;
			GameManager.adWaiting = false;
		}
		
		GameManager.Instance.CollectCoins(watchAd);
		
        coinsCollected = true;
        AudioController.Play("UI_NewStage");
       
    }

    public void PlayAdForDouble()
    {
        string eventName = "rewarded_ad";
        Dictionary<string, object> analyticsParams = new Dictionary<string, object> { { "Reward_Type", "EOR Triple" } };
        AnalyticsManager.PayloadCustomEvent(eventName, analyticsParams);

        if (CrossPromoPopUp.instance != null)
        {
            CrossPromoPopUp.instance.RemoveSmallIcon(() =>
            {
                // The first callback collects with the ad index 1, the second only logs, and the
                // third collects the plain reward with index 0.
                AdManager.ShowVideoAd(() => CollectCoins(1), () => Debug.Log("Ad Failed"), () => CollectCoins(0));
            });
        }
        else
        {
            AdManager.ShowVideoAd(() => CollectCoins(1), () => Debug.Log("Ad Failed"), () => CollectCoins(0));
        }
       
    }
    #endregion

    #region Coin Collect PFX Functions
    /// <summary>
    /// Called from UpgradeCurrency script on spawn to play the PFX
    /// </summary>
    public void PlayCollectPFX()
    {
        collectCoinPFX.Play();
    }
    #endregion

    #region Jackpot Handler
    public void OpenJackpot()
    {
        // The jackpot popup is queued only after the cross-promo icon has been removed.
        CrossPromoPopUp.instance.RemoveSmallIcon(() =>
        {
            PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Jackpot);

            PopupWindowUI.instance.PopupOrQueue(popupInfo);
        });
    }

    private void UpdateJackpot()
    {
        float jackpotProgress = SaveData.GetCurrentJackpot();
        // Below or above the threshold, the bar animates from one step back to the saved progress.
        // At exactly the threshold it is shown full.
        if (jackpotProgress != DesignManager.Instance.timeUntilJackpot)
            StartCoroutine(LerpJackpotBar(jackpotProgress - 1f, jackpotProgress));
        else
            jackpotFill.value = 1f;

        // Progress counts as ready once it reaches the threshold. This hides the double button
        // container and clears Inactive on the jackpot animator.
        bool jackpotReady = jackpotProgress >= DesignManager.Instance.timeUntilJackpot;

        doubleBtnContainer.SetActive(!jackpotReady);
        jackpotBtnContainer.SetActive(false);
        jackpotAnimator.SetBool("Inactive", !jackpotReady);
    }

    private IEnumerator LerpJackpotBar(float _previous, float _target)
    {
        // A negative start value is clamped to 0 so the bar begins empty.
        if (_previous <= 0)
            _previous = 0;

        // Both ends are fractions of the threshold, and Mathf.Lerp clamps them to 0..1. For
        // example, a threshold of 5 with previous 2 and target 3 animates the fill from 0.4 to
        // 0.6.
        float valueAsPercentage = _previous / DesignManager.Instance.timeUntilJackpot;
        jackpotFill.value = Mathf.Lerp(0f, 1f, valueAsPercentage);

        float previousVal = jackpotFill.value;

        float time = 1.5f;
        float timer = time;

        valueAsPercentage = _target / DesignManager.Instance.timeUntilJackpot;
        float target = Mathf.Lerp(0f, 1f, valueAsPercentage);

        // The loop runs about 1.5 seconds, one step per frame. The last frame can push the lerp
        // factor past 1, which Mathf.Lerp clamps to the target.
        while (timer >= 0f)
        {
            timer -= Time.deltaTime;
            jackpotFill.value = Mathf.Lerp(previousVal, target, (time - timer) / time);
            yield return null;
        }
    }

    public void ResetJackpot()
    {
        jackpotFill.value = 0;
        jackpotAnimator.SetBool("Inactive", true);
    }
    #endregion

    private void Start()
    {
        jackpotBtnContainer.SetActive(false);
        jackpotButton.gameObject.SetActive(false);
        jackpotFill.gameObject.SetActive(false);

        // This includes this object at index 0 and skips inactive children, so the fixed indexes
        // below follow the active hierarchy order at start.
        Transform[] children = transform.GetComponentsInChildren<Transform>();

        for (int i = 0; i < children.Length; i++)
        {
            Debug.Log("游戏结束界面=UI_EOR=" + children[i].name + "=i=" + i);
            
            if (children[i].name == "Panel_Coins" || children[i].name == "GameCenterButton")
            {
                children[i].gameObject.SetActive(true);
            }
            
            if (children[i].name == "Image_PlusCoins")
            {
                children[i].gameObject.SetActive(false);
            }
        }

        // This hides the transforms at positions 62 and 59 of that order, so any change to the
        // hierarchy shifts which objects are hidden.
        children[62].gameObject.SetActive(false);

        children[59].gameObject.SetActive(false);


    }
}
