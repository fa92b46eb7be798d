/*
 * Drives the in-run HUD: score text, the battery gauge with its colour bands and low-battery cues,
 * the powerup bar, and pooled popups. Start prewarms 15 score and 15 critical popups. It parents
 * them and hands them back through ClearPopups, so later spawns reuse them; the ticker pool fills
 * on demand. Score and ticker popups share one parent, and critical popups use another.
 * ClearPopups recycles by walking those parents, telling ticker popups apart by name.
 * UpdateBatteryFIll and UpdatePowerUpTimer are meant to be called every frame, because each call
 * eases the fill a step using stored SmoothDamp velocities.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;
using UnityEngine.UI;

public class UI_HUD : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text scoreText;

    [Header("Enemy Indicators Parent")]
    public GameObject enemyIndicatorPrefab;
    public Transform indicatorsParent;
    /// <summary>
    /// DeleteIndicatorUI destroys every object in this list and empties it; nothing in this class
    /// adds to it.
    /// </summary>
    public List<GameObject> activeIndicators = new List<GameObject>();

    [Header("Score Popups")]
    [SerializeField] private Transform scorepopupParent;
    [SerializeField] private Transform criticalpopupParent;
    [SerializeField] private GameObject scorePopup;
    [SerializeField] private GameObject criticalPopup;
    [SerializeField] private GameObject tickerPopup;
    /// <summary>
    /// Three separate pools, one per prefab; each popup must go back to the pool it came from.
    /// </summary>
    private RecycleStack scorePopupStack;
    private RecycleStack criticalPopupStack;
    private RecycleStack tickerPopupStack;

    [Header("Battery")]
    [SerializeField] private Image batteryVignette;
    [SerializeField] private Image batteryDarkenator;
    [SerializeField] private Image fillAmount;
    [SerializeField] private Animator batteryAnimator;

    /// <summary>
    /// SmoothDamp velocity carried between UpdateBatteryFIll calls; powerupVelocity plays the same
    /// role for the powerup bar so the two eases stay independent.
    /// </summary>
    private float velocity = 0;
    private float powerupVelocity = 0;
    [SerializeField] private Animator batteryClickAnimator;

    [SerializeField] private Color batteryFullColour;
    [SerializeField] private Color batteryMidColour;
    [SerializeField] private Color batteryEmptyColour;
    /// <summary>
    /// Written by the battery colour bands and then by UpdateBatteryFillColour, so an active
    /// powerup's colour wins.
    /// </summary>
    public Color currentColour;

    [SerializeField] private GameObject subscriptionBattery;

    // PowerUp
    [Header("Power up")]
    [SerializeField] private Image powerupFill;
    [SerializeField] private GameObject powerupPFX;
    [SerializeField] private GameObject powerupBar;
    [SerializeField] private GameObject powerupCoin;
    [SerializeField] private GameObject powerupSupercharge;
    [SerializeField] private GameObject powerupScore;

    /// <summary>
    /// Latch so the warning sound plays once per drop below 0.35; it re-arms when the amount
    /// returns to 0.35 or above.
    /// </summary>
    private bool playedLowBatteryAudio = false;
    private int batteryLowHash;

	// Use this for initialization
	void Start () {
        scorePopupStack = new RecycleStack();
        // Prewarms 15 score popups under their parent; the loop below does the same for critical
        // popups.
        for (int i = 0; i < 15; ++i)
        {
            GameObject popupObject = scorePopupStack.RetrieveOrCreate(scorePopup, false);
            popupObject.transform.SetParent(scorepopupParent, false);
        }

        criticalPopupStack = new RecycleStack();
        for (int i = 0; i < 15; ++i)
        {
            GameObject popupObject = criticalPopupStack.RetrieveOrCreate(criticalPopup, false);
            popupObject.transform.SetParent(criticalpopupParent, false);
        }

        // Returns every prewarmed popup to its pool, so spawns start from ready objects.
        ClearPopups();

        tickerPopupStack = new RecycleStack();

        batteryLowHash = Animator.StringToHash("LowBattery");

        // Walks the scorePopup prefab reference itself, and without the true argument it lists
        // only active children.
        Transform[] panelArray = scorePopup.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < panelArray.Length; i++)
        {
            UnityEngine.Debug.Log("游戏成绩=UI_HUD=" + panelArray[i].name + "=i=" + i);
            if (panelArray[i].name == "Panel_Coins" || panelArray[i].name == "GameCenterButton")
            {
                panelArray[i].gameObject.SetActive(true);
            }
            if (panelArray[i].name == "Image_PlusCoins")
            {
                panelArray[i].gameObject.SetActive(false);
            }
        }
    }
    private void OnEnable()
    {
        // Runs each time the HUD is shown, resetting the vignette and the subscription battery.
        SetVignetteClear();
        CheckForSubscription();
    }

    public void CheckForSubscription()
    {
        //订阅模式的激活
        if (GameManager.IsSubscriptionActive)
        {
            subscriptionBattery.SetActive(true);
        }
        else
        {
            subscriptionBattery.SetActive(false);
        }
    }
        
    public void UpdateScoreText()
    {
        scoreText.text = GameManager.Instance.CurrentScore.ToString() + "m";
    }
    // 删除指示器UI
    public void DeleteIndicatorUI()
    {
        // Destroy runs at the end of the frame, so the list is emptied by Clear rather than by the
        // destruction itself.
        for (int i = activeIndicators.Count - 1; i > -1; i--)
        {
            Destroy(activeIndicators[i].gameObject);
        }
        activeIndicators.Clear();

        ClearPopups();
    }
    // 回收HUD上的积分弹出节点
    public void ClearPopups()
    {
        // childCount is read once; recycling must not reparent children away, or GetChild(i) would
        // skip or run past entries. Ticker popups share this parent and go back to their own pool.
        int count = scorepopupParent.childCount;
        for (int i = 0; i < count; ++i)
        {
            GameObject popup = scorepopupParent.GetChild(i).gameObject;
            // Relies on ticker instances having names that start with the ticker prefab's name.
            if (popup.name.StartsWith(tickerPopup.name))
                RecycleTickerPopup(popup);
            else
                RecycleScorePopup(popup);
        }

        count = criticalpopupParent.childCount;
        for (int i = 0; i < count; ++i)
        {
            RecycleCriticalPopup(criticalpopupParent.GetChild(i).gameObject);
        }
    }

    public void UpdateBatteryFIll(float _amount, bool _override = false)
    {
        // Override sets the exact fill at once and skips the colour, audio and animator updates.
        if (_override)
        {
            this.fillAmount.fillAmount = _amount;
            return;
        }
        // Mathf.Lerp clamps its t to 0..1, so an input of 1.3 targets a fill of 1.
        float fillAmount = Mathf.Lerp(0, 1, _amount);
        // Eases the shown fill toward the target with a 0.1 s smooth time. A big jump therefore
        // spreads over several frames.
        this.fillAmount.fillAmount = Mathf.SmoothDamp(this.fillAmount.fillAmount, fillAmount, ref velocity, 0.1f);

        // Colour comes from the raw amount, not the smoothed fill. Example: 0.75 gives
        // (0.75-0.5)/0.5 = 0.5, halfway from the mid to the full colour.
        if(_amount > 0.5f)
        {
            float newColourFill = Mathf.Lerp(0, 1, (_amount - 0.5f) / 0.5f);
            currentColour = Color.Lerp(batteryMidColour, batteryFullColour, newColourFill);
        }
        else if(_amount <= 0.5f && _amount > 0.25f)
        {
            // Example: 0.3 gives (0.3-0.25)/0.25 = 0.2, a fifth of the way from the empty to the
            // mid colour.
            float newColourFill = Mathf.Lerp(0, 1, (_amount - 0.25f) / 0.25f);
            currentColour = Color.Lerp(batteryEmptyColour, batteryMidColour, newColourFill);
        }
        else if(_amount <= 0.25)
        {
            currentColour = batteryEmptyColour;
        }

        // The 0.35 threshold sits inside the empty-to-mid band, so the warning starts before the
        // colour reaches pure empty.
        if (_amount < 0.35f && !playedLowBatteryAudio)
        {
            AudioController.Play("Torch_Warning");            
            playedLowBatteryAudio = true;
        }
        else if(_amount >= 0.35f)
        {
            playedLowBatteryAudio = false;
        }

        // Keeps the animator's LowBattery bool in step with the same 0.35 threshold on every call.
        if (_amount < 0.35f)
        {
            batteryAnimator.SetBool(batteryLowHash, true);
        }
        else
        {
            batteryAnimator.SetBool(batteryLowHash, false);
        }

        // Applies an active powerup's colour over the battery band colour.
        UpdateBatteryFillColour();
        this.fillAmount.color = currentColour;
    }

    public void SetVignetteClear()
    {
        batteryVignette.color = Color.clear;
    }
    public void SetVignetteFull()
    {
        batteryVignette.color = Color.black;
    }

    private void PlayLowBatteryHaptic()
    {
        // Skipped in the editor and when haptics are turned off.
        if(!Application.isEditor && GameManager.hapticsOff == false)
            MMVibrationManager.Haptic(HapticTypes.Warning);
    }

    public void SetTorchDarkenator(bool _newState)
    {
        batteryDarkenator.gameObject.SetActive(_newState);
    }

    public void UpdateBatteryFillColour()
    {
        // Any other powerup value leaves currentColour as the battery band set it.
        switch (PowerupManager.Instance.currentActivePowerup)
        {
            case PowerUpType.CoinFrenzy:
                currentColour = DesignManager.Instance.coinColour;
                break;
            case PowerUpType.SuperCharge:
                currentColour = DesignManager.Instance.powerColour;
                break;
            case PowerUpType.SuperScore:
                currentColour = DesignManager.Instance.scoreColour;
                break;
        }
        // Forces the alpha channel high so a translucent design colour cannot fade the fill.
        currentColour.a = 255;
        fillAmount.color = currentColour;

    }

    public void TurnOnPowerUp(PowerUpType _type)
    {
        // Shows only the icon matching _type and starts the bar full; UpdatePowerUpTimer then
        // drains it.
        batteryAnimator.SetBool("Powerup", true);

        powerupCoin.SetActive(_type == PowerUpType.CoinFrenzy ? true : false);
        powerupSupercharge.SetActive(_type == PowerUpType.SuperCharge ? true : false);
        powerupScore.SetActive(_type == PowerUpType.SuperScore ? true : false);

        powerupPFX.SetActive(true);
        powerupBar.SetActive(true);
        powerupFill.fillAmount = 1;
    }

    public void TurnOffPowerup()
    {
        // Leaves powerupFill at its last value; the next TurnOnPowerUp resets it to 1.
        batteryAnimator.SetBool("Powerup", false);

        powerupCoin.SetActive(false);
        powerupSupercharge.SetActive(false);
        powerupScore.SetActive(false);

        powerupPFX.SetActive(false);
        powerupBar.SetActive(false);
        
    }


    public void UpdatePowerUpTimer(float _amount)
    {
        // Same clamp and ease as the battery fill, using its own velocity.
        float fillAmount = Mathf.Lerp(0, 1, _amount);
        this.powerupFill.fillAmount = Mathf.SmoothDamp(this.powerupFill.fillAmount, fillAmount, ref powerupVelocity, 0.1f);
    }

    public void SetBatteryTrigger(string _trigger)
    {
        batteryAnimator.SetTrigger(_trigger);
    }

    public void ClickBattery()
    {
        // Restarts the Click state from time 0 on layer 0, even mid-play.
        batteryClickAnimator.Play("Click", 0, 0);
        batteryAnimator.SetTrigger("TorchOn");
    }

    public ScorePopup SpawnTextPopup(Vector2 _enemyPos, int _score, Color _colour)
    {
        // Reparents each spawned popup, so ClearPopups can find it under scorepopupParent later.
        var popupObject = scorePopupStack.RetrieveOrCreate(scorePopup, true);
        popupObject.transform.SetParent(scorepopupParent, false);
        ScorePopup scorepopup = popupObject.GetComponent<ScorePopup>();
        scorepopup.SetPosition(_enemyPos);
        scorepopup.SetText(_score, _colour);
        scorepopup.SetCritical(false);
        return scorepopup;
    }

    public ScorePopup SpawnTickerPopup(Vector2 _enemyPos, int _score)
    {
        // Ticker popups sit under the score parent; ClearPopups sorts them back by name. No text
        // is set here.
        var popupObject = tickerPopupStack.RetrieveOrCreate(tickerPopup, true);
        popupObject.transform.SetParent(scorepopupParent, false);
        ScorePopup scorepopup = popupObject.GetComponent<ScorePopup>();
        scorepopup.SetPosition(_enemyPos);
        scorepopup.SetCritical(false);
        return scorepopup;
    }

    public void SpawnTextPopup(Vector2 _enemyPos, string _text, Color _colour, bool _powerUp = false, bool _coins = false)
    {
        var popupObject = scorePopupStack.RetrieveOrCreate(scorePopup, true);
        popupObject.transform.SetParent(scorepopupParent, false);
        ScorePopup scorepopup = popupObject.GetComponent<ScorePopup>();
        scorepopup.SetPosition(_enemyPos);
        scorepopup.SetText(_text, _colour);
        scorepopup.SetCritical(false);
        if (_powerUp)
        {
            scorepopup.PlayAnimation("Powerup");
        }
        else if (_coins)
        {
            scorepopup.PlayAnimation("Coins");
        }
    }

    public void ShowCriticalPopup(Vector2 _enemyPos)
    {
        // Critical popups use their own parent and pool, and SetCritical(true) sets them apart
        // from score popups.
        var popupObject = criticalPopupStack.RetrieveOrCreate(criticalPopup, true);
        popupObject.transform.SetParent(criticalpopupParent, false);
        ScorePopup scorepopup = popupObject.GetComponent<ScorePopup>();
        scorepopup.SetPosition(_enemyPos);
        scorepopup.SetCritical(true);
    }

    public void RecycleScorePopup(GameObject _obj)
    {
        scorePopupStack.Recycle(_obj);
    }
    public void RecycleCriticalPopup(GameObject _obj)
    {
        criticalPopupStack.Recycle(_obj);
    }
    public void RecycleTickerPopup(GameObject _obj)
    {
        tickerPopupStack.Recycle(_obj);
    }
}
