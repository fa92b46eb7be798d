using System;
using System.Collections.Generic;
using UnityEngine;

public class OwlLogic : MonoBehaviour
{
    //Instance of the Owl Controller
    public static OwlLogic Instance;

    //Gameobject containing the owl animator
    [Header("Owl Object")]
    [SerializeField]
    private GameObject owlObject;

    //The Animator that controls this object
    [Header("Owl Animator")]
    [SerializeField]
    private Animator owlAnimator;

    //The object that contains the owl bird, don't include camera
    [Header("Owl Object")]
    [SerializeField]
    private GameObject owlCharacterObject;

    //Make sure there is an instance
    void Awake()
    {
        // Only the first instance registers; a later copy keeps running Update but is never
        // reachable through Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    //Update is called once per frame
    void Update()
    {
        //IF Mouse or screen is touched:
        if (Input.GetMouseButtonDown(0) && !(Extensions.IsPointerOverUI()))
        {
            // Taps that land on UI are ignored so a button press over the owl does not also
            // trigger it.
            CheckRaycast();
        }
    }

    private void CheckRaycast()
    {
        // Owl taps count only in the menu state and while no popup is showing, so a second popup
        // cannot stack.
        if (!GameManager.IsCurrentGameState(GameState.Menu) || PopupWindowUI.instance.IsShowing())
        {
            return;
        }

        // The ray is cast from the 3D background camera, not the main camera, because the owl
        // lives in that scene.
        Ray _ray = UI3DBackground.Instance.Camera3D.ScreenPointToRay(Input.mousePosition);
        RaycastHit _hit;

        // Only a collider tagged "Owl" triggers the popup and sound; any other hit is ignored.
        if (Physics.Raycast(_ray, out _hit) && _hit.collider.CompareTag("Owl"))
        {
            OpenAdPopup();
            AudioController.Play("UI_Owl");
        }
    }

    void OpenAdPopup()
    {
        ShowAd();
    }

    private void ShowAd()
    {
        // The analytics event is sent before the video is requested, so it is logged whether or
        // not the ad completes.
        Dictionary<string, object> _payload = new Dictionary<string, object>();
        _payload.Add("Reward_Type", "Free_Coins_Owl");
        AnalyticsManager.PayloadCustomEvent("rewarded_ad", _payload);

        AdManager.ShowVideoAd(AdComplete, AdFailed, UserCancelled);
    }

    //Give owl reward...
    private void AdComplete()
    {
        // Recording the watch time and clearing the waiting flag happen before the coins are
        // added.
        GameManager.previousAdWatchTime = DateTime.Now;
        GameManager.adWaiting = false;
        CurrencyManager.AddCurrency(Player.Instance.upgradeSystem.CalculateRewardForOwl());
    }

    //Dont give owl reward...
    private void AdFailed() { }
    private void UserCancelled() { }

    /// <summary>
    /// Hides the owl when no rewarded ad is ready and requests one, so the owl only shows when an
    /// ad can play.
    /// </summary>
    public void CheckIfOwlAvailable()
    {
        bool adAvailable = AdManager.IncentivizedAdAvaialable();
        ToggleOwlState(adAvailable);

        if (adAvailable == false)
        {
            AdManager.RequestIncentivizedAd();
        }
    }

    public void ToggleOwlState(bool _newState)
    {
        owlCharacterObject.SetActive(_newState);
    }
}
