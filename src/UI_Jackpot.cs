/*
 * Shows the end-of-round jackpot popup. On enable it shows this round's coins and offers the
 * rewarded ad only when those are above zero. A successful ad starts the Spin animation and resets
 * the saved jackpot. DetermineJackpot, called from outside this class, rolls a multiplier and
 * stores the payout. RefreshCoinsEarned then shows and credits that payout, so it must run after
 * DetermineJackpot.
 */
using Keiwando.BigInteger;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_Jackpot : MonoBehaviour
{
    [Header("Animator")]
    [SerializeField] private Animator jackpotAnimator;

    [Header("Text Hookup")]
    [SerializeField] private Text jackpotResultText;
    [SerializeField] private Text coinsEarnedInRoundText;
    [SerializeField] private Text youNeedCoinsText;

    [Header("Buttons")]
    [SerializeField] private Button watchAdButton;
    [SerializeField] private Button sweetButton;
    [SerializeField] private Button dismissButton;

    /// <summary>
    /// Payout set by DetermineJackpot and paid by RefreshCoinsEarned.
    /// </summary>
    private BigInteger jackPotCoinAmount;

    private void OnEnable()
    {
        coinsEarnedInRoundText.text = GameManager.Instance.GetCurrencyForUI(GameManager.Instance.CoinsEarnedThisRound);
        // With zero coins there is nothing to multiply, so the "need coins" text replaces the ad
        // button.
        bool isMultiply = GameManager.Instance.CoinsEarnedThisRound > 0 ? true : false;
        watchAdButton.gameObject.SetActive(isMultiply);
        youNeedCoinsText.gameObject.SetActive(!isMultiply);

        AudioController.Play("Jackpot_Enter");
    }

    public void WatchAd()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("Reward_Type", "Jackpot");
        AnalyticsManager.PayloadCustomEvent("rewarded_ad", dictionary);
        // The same AdFailed handler covers both failure callbacks, and it only logs.
        AdManager.ShowVideoAd(AdSuccessful, AdFailed, AdFailed);
    }

    private void AdSuccessful()
    {
        jackpotAnimator.SetTrigger("Spin");
        // Records the watch time and clears the waiting flag on GameManager before the spin sound
        // starts.
        GameManager.previousAdWatchTime = System.DateTime.Now;
        GameManager.adWaiting = false;
        SaveData.SetCurrentJackpot(0);
        AudioController.Play("Jackpot_Spin");
    }

    private void AdFailed()
    {
        Debug.Log("Ad Failed");
    }

    public void DetermineJackpot()
    {
        float reward = GetReward();
        // Example: 200 coins with a multiplier of 3 gives a payout of 600.
        jackPotCoinAmount = GameManager.MultiplierBigIntByFloat(GameManager.Instance.CoinsEarnedThisRound, reward);
        jackpotResultText.text = "x" + reward.ToString();
    }

    public void RefreshCoinsEarned()
    {
        coinsEarnedInRoundText.text = GameManager.Instance.GetCurrencyForUI(jackPotCoinAmount);
        // Each call adds the payout again, so it should run once per jackpot.
        CurrencyManager.AddCurrency(jackPotCoinAmount);
    }

    public void PopupOff()
    {
        GameManager.Instance.OpenMenuFromJackpot();
        PanelManager.Instance.popupController.PopupCancelled();
    }

    private float GetReward()
    {
        // Rolls an integer from 0 to 99. The first entry whose chanceOfJackpot exceeds the roll
        // wins, so thresholds must ascend. With chances 10 and 40, a roll of 25 picks the second
        // entry. A roll of 40 or more falls back to a multiplier of 1.
        int random = UnityEngine.Random.Range(0, 100);
        AudioController.Play("Jackpot_Reveal");
        AudioController.Stop("Jackpot_Spin");
        var jackpotData = DesignManager.Instance.jackpotData;
        for (int i = 0, l = jackpotData.Length; i < l; ++i)
        {
            if(random < jackpotData[i].chanceOfJackpot)
            {
                return jackpotData[i].jackpotMultiplier;
            }
        }
        return 1;
    }
}
