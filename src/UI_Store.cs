/*
 * Runs a store screen with two tabs, characters and torches, shown as a horizontal snapping
 * carousel of spawned store items. The carousel and the data lists are indexed differently:
 * carousel positions map to data indices through activeObjects and DataIndex/CarouselIndex, and
 * UpdateStoreUI always takes a data index. UpdateStoreUI fills in the name, the rarity badge and
 * the action buttons for the shown item. Unlocks come from IAP, rewarded ads counted against the
 * item's cost, subscriptions, or timed rentals. A rental's expiry time is kept in PlayerPrefs and
 * checked every frame, which relocks the item and re-equips the default when it lapses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Heyzap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Store : MonoBehaviour
{
  [Header("Transform Hookups")]
  [SerializeField]
  private Transform charactersParent = null;

  [Header("Scroll Snapper")]
  [SerializeField]
  private HorizontalScrollSnap scrollSnap = null;

  [Header("UI Hookup")]
  [SerializeField]
  private Text characterNameText = null;
  [SerializeField]
  private GameObject rarityCommon = null;
  [SerializeField]
  private GameObject rarityRare = null;
  [SerializeField]
  private GameObject rarityLegendary = null;
  [SerializeField]
  private GameObject rarityVIP = null;
  [SerializeField]
  private GameObject rarityHalloween = null;

  [Header("Buttons")]
  [SerializeField]
  private Button buyButtonCoins = null;
  [SerializeField]
  private Button buyButtonIAP = null;
  [SerializeField]
  private Button buyButtonAds = null;
  [SerializeField]
  private Button equipButton = null;
  [SerializeField]
  private Button equipedButton = null;
  [SerializeField]
  private Button charactersButton = null;
  [SerializeField]
  private Button torchesButton = null;
  [SerializeField]
  private Button unlockAtButton = null;
  [SerializeField]
  private Button rentButton = null;
  [SerializeField]
  private Button vipButton = null;

  [Header("Text")]
  [SerializeField]
  private Text adsCurrentText = null;
  [SerializeField]
  private Text adsTargetText = null;
  [SerializeField]
  private Text coinCostText = null;
  [SerializeField]
  private Text iapCostText = null;
  [SerializeField]
  private Text unlockAtText = null;
  [SerializeField]
  private Text rentCooldownText = null;


  /// <summary>
  /// Item currently shown in the characters tab. CheckRentedCharacter and CheckForSubscriptions act
  /// only on this item, so rentals are checked for the displayed item and not for every rented one.
  /// </summary>
  private CharacterLoaderScriptable currentCharacter;
  private TorchLoadScriptable currentTorch;
  private StoreState currentStoreState;
  /// <summary>
  /// Spawned store items in the same order as their siblings under charactersParent, so index i
  /// here is carousel position i. DataIndex depends on that match.
  /// </summary>
  private List<GameObject> activeObjects = new List<GameObject>();
  private bool enableIAP;
  /// <summary>
  /// Rental length in seconds; AddSeconds and FormatSecondToTimer both use it that way. Awake
  /// overwrites it from remote settings.
  /// </summary>
  private double rentCooldown = 60;
  /// <summary>
  /// While true, items with the Subscription purchase type are left out when the carousel is built.
  /// Awake sets it to true.
  /// </summary>
  private bool storeSubDeactivate;
  private TimeSpan rentTimeSpanCharacter;
  private TimeSpan rentTimeSpanTorch;

  //Store GUI

  private void Awake()
  {
    // The scroll snap reports a carousel position, so it is converted to a data index before
    // UpdateStoreUI reads the data lists.
    scrollSnap.OnValueChange += (_position) => UpdateStoreUI(DataIndex(_position));
    UpdateRemoteVariables();
    storeSubDeactivate = true;
  }

  private void UpdateRemoteVariables()
  {
    // The key is read from remote settings, with 600 passed alongside it.
    rentCooldown = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.RentCooldown, 600);
    enableIAP = RemoteSettingsHandler.GetBool(RemoteSettingsHandler.EnableIAP, false);
  }

  // Handlers

  private void OnEnable()
  {
    UIManager.Instance.Toggle3DCamera(true);
    OwlLogic.Instance.ToggleOwlState(false);
    // A non-empty list means the store was already built on an earlier enable, so the current tab
    // is re-highlighted and the carousel jumps to the saved selection without rebuilding.
    if (activeObjects.Count > 0)
    {
      int index = 0;
      switch (currentStoreState)
      {
        case StoreState.Characters:
          charactersButton.animator.Play("Selected_OnIdle", 0, 0f);
          charactersButton.animator.SetBool("Selected", true);
          index = SaveData.GetCurrentCharacterIndex();
          break;
        case StoreState.Torches:
          torchesButton.animator.Play("Selected_OnIdle", 0, 0f);
          torchesButton.animator.SetBool("Selected", true);
          index = SaveData.GetCurrentTorchIndex();
          break;
      }
      UpdateStoreUI(index);
      // SetToTargetPos takes a carousel position, so the saved data index is mapped back. An item
      // that is not listed lands on position 0.
      scrollSnap.SetToTargetPos(CarouselIndex(index));
    }
    else
    {
      // First enable always builds the characters tab, because SpawnAllCharacters sets
      // currentStoreState to Characters.
      SpawnAllCharacters(); //Populate the store with all the characters.
      int index = SaveData.GetCurrentCharacterIndex();
      // The scroll is deferred through StartScroll, which waits for the end of the frame instead
      // of moving the carousel in the same call that spawned the items.
      StartCoroutine(StartScroll(index));
    }
    if (SaveData.GetStoreSnapRequired())
    {
      // A pending snap request scrolls to the character_bat entry by its data index, and the flag
      // is then cleared so the snap happens once.
      StartCoroutine(StartScroll(DataManager.characterIDs["character_bat"]));
      SaveData.SetStoreSnapRequired(false);
    }
    CheckForSubscriptions();
  }
  private void OnDisable() => UIManager.Instance.Toggle3DCamera(false);
  public void CheckForSubscriptions()
  {
    // Fills currentCharacter and currentTorch from the saved selection if they are still null, so
    // the non-subscriber branch below can read them.
    SetCurrentCharacter();
    // With an active subscription, every Subscription item in both dictionaries is unlocked, not
    // only the shown one.
    if (GameManager.IsSubscriptionActive)
    {
      foreach (var item in DataManager.characterData)
      {
        if (item.Value.purchaseType == PurchaseType.Subscription)
        {
          SaveData.UnlockCharacter(item.Value.store_id);
        }
      }

      foreach (var item in DataManager.torchData)
      {
        if (item.Value.purchaseType == PurchaseType.Subscription)
        {
          SaveData.UnlockTorch(item.Value.store_id);
        }
      }
    }
    else
    {
      // Without a subscription, only the item held in currentCharacter or currentTorch is relocked
      // and replaced with the default. After UpdateStoreUI that is the item shown in the carousel.
      if (currentCharacter.purchaseType == PurchaseType.Subscription)
      {
        SaveData.LockCharacter(currentCharacter.store_id);
        SelectCharacter("character_default");
      }
      if (currentTorch.purchaseType == PurchaseType.Subscription)
      {
        SaveData.LockTorch(currentTorch.store_id);
        SelectCharacter("torch_default");
      }
    }
  }
  public void SpawnAllCharacters()
  {
    //Activate the characters store.
    currentStoreState = StoreState.Characters;

    // The bound is the character dictionary's size while entries are looked up through
    // characterStrings[i], so characterStrings needs at least that many entries.
    for (int i = 0; i < DataManager.characterData.Count; i++)
    {
      // Items whose name contains "Power Practical" are never listed. From that point on, carousel
      // positions and data indices drift apart.
      if (!DataManager.characterData[DataManager.characterStrings[i]].characterName.Contains("Power Practical"))
      {
        if (DataManager.characterData[DataManager.characterStrings[i]].purchaseType != PurchaseType.Subscription || !storeSubDeactivate)
        {
          GameObject storeItem = Instantiate(DesignManager.Instance.characterItemPrefab);
          storeItem.transform.SetParent(charactersParent, false);
          // The item receives its data index i. DataIndex later reads the item's storeIndex to map
          // carousel positions back to data.
          storeItem.GetComponent<CharacterStoreItem>().InitCharacter(i);
          // Keeps the sibling order under charactersParent the same as the order of activeObjects.
          storeItem.transform.SetAsLastSibling();
          activeObjects.Add(storeItem);
        }
      }
    }

    // The scroll snap must rescan its children after spawning, and ScrollShrink is initialized
    // after that.
    scrollSnap.RefreshItemList();
    scrollSnap.GetComponent<ScrollShrink>().Initialize();
  }
  /// <summary>
  /// _index is a data index into characterStrings or torchStrings, depending on the active tab.
  /// </summary>
  public void UpdateStoreUI(int _index)
  {
    if (currentStoreState == StoreState.Characters)
    {
      currentCharacter = DataManager.characterData[DataManager.characterStrings[_index]];
    }
    else if (currentStoreState == StoreState.Torches)
    {
      currentTorch = DataManager.torchData[DataManager.torchStrings[_index]];
    }

    bool isCharStore = currentStoreState == StoreState.Characters;
    characterNameText.text = LocManager.instance.Get(isCharStore ? currentCharacter.locID : currentTorch.locID);

    {
      // Exactly one of the five badges ends up active for those rarities; any other rarity leaves
      // all five hidden.
      CharacterRarity charRarity = isCharStore ? currentCharacter.characterRarity : currentTorch.torchRarity;
      rarityCommon.SetActive(charRarity == CharacterRarity.Common);
      rarityRare.SetActive(charRarity == CharacterRarity.Rare);
      rarityLegendary.SetActive(charRarity == CharacterRarity.Legendary);
      rarityVIP.SetActive(charRarity == CharacterRarity.VIP);
      rarityHalloween.SetActive(charRarity == CharacterRarity.Halloween);
    }

    // The tick sound plays on every refresh, including refreshes caused by selecting an item and
    // by a rental expiring.
    AudioController.Play("UI_Tick");

    // The text is cleared on every refresh. CheckRentedCharacter writes the countdown again in the
    // next Update while the shown item is rented.
    rentCooldownText.text = string.Empty;
    string idToCompare = isCharStore ? currentCharacter.store_id : currentTorch.store_id;
    string idToCompareToo = isCharStore ? SaveData.GetCurrentCharacterString() : SaveData.GetCurrentTorchString();
    // When the shown item is the one already equipped, only the Equipped button stays visible.
    if (idToCompare == idToCompareToo)
    {

      unlockAtButton.gameObject.SetActive(false);

      buyButtonAds.gameObject.SetActive(false);
      buyButtonIAP.gameObject.SetActive(false);
      buyButtonCoins.gameObject.SetActive(false);
      equipButton.gameObject.SetActive(false);
      rentButton.gameObject.SetActive(false);
      vipButton.gameObject.SetActive(false);

      equipedButton.gameObject.SetActive(true);
    }
    else
    {
      // locked is true when the item's lockState is Unlocked. In that case only Equip is shown;
      // otherwise rent, unlock-at or VIP are offered according to the purchase type.
      bool locked = isCharStore ? currentCharacter.lockState == CharacterLockState.Unlocked : currentTorch.lockState == CharacterLockState.Unlocked;
      PurchaseType purchaseType = isCharStore ? currentCharacter.purchaseType : currentTorch.purchaseType;
      bool isSubscription = purchaseType == PurchaseType.Subscription;
      bool isIAP = purchaseType == PurchaseType.IAP;

      // The coin, IAP and ad buy buttons are hidden in both branches of this method.
      buyButtonAds.gameObject.SetActive(false);
      buyButtonIAP.gameObject.SetActive(false);
      buyButtonCoins.gameObject.SetActive(false);
      // Renting needs a rewarded ad to be available right now, and subscription items cannot be
      // rented.
      rentButton.gameObject.SetActive(!locked && HZIncentivizedAd.IsAvailable() && !isSubscription);
      unlockAtButton.gameObject.SetActive(!locked && !isSubscription && !isIAP);
      equipButton.gameObject.SetActive(locked);
      equipedButton.gameObject.SetActive(false);
      vipButton.gameObject.SetActive(!locked && isSubscription);
      SetButtonTexts(purchaseType, isCharStore);
    }
  }
  /// <summary>
  /// Sets the IAP price text from the product id, which is "ghostpop_" plus the store id, the same
  /// id PurchaseIAP buys.
  /// </summary>
  private void SetButtonTexts(PurchaseType _type, bool isCharStore)
  {
    CharacterRarity charRarity = isCharStore ? currentCharacter.characterRarity : currentTorch.torchRarity;

    iapCostText.text = IAPManager.GetCostText("ghostpop_" + (isCharStore ? currentCharacter.store_id : currentTorch.store_id));

    string store_id = (isCharStore ? currentCharacter.store_id : currentTorch.store_id);
    if(isCharStore)
    {
      // The distance text is only rewritten for locked items that are neither subscription nor
      // IAP. In the other cases unlockAtText keeps its previous content.
      if(SaveData.IsCharacterUnlocked(store_id) == CharacterLockState.Locked && currentCharacter.purchaseType != PurchaseType.Subscription && currentCharacter.purchaseType != PurchaseType.IAP)
      {
        // The "#" placeholder in the localized string is replaced with the milestone value for
        // this store id.
        string totalString = LocManager.instance.Get(LocIDs.Unlock_Distance).Replace("#", DataManager.charMilestones[store_id].ToString());
        unlockAtText.text = totalString;
      }
    }
    else
    {
      if(SaveData.IsTorchUnlocked(store_id) == CharacterLockState.Locked && currentTorch.purchaseType != PurchaseType.Subscription && currentTorch.purchaseType != PurchaseType.IAP)
      {
        string totalString = LocManager.instance.Get(LocIDs.Unlock_Distance).Replace("#", DataManager.charMilestones[store_id].ToString());
        unlockAtText.text = totalString;
      }
    }
  }

  //Unlocking/Selecting

  public void SelectCharacter()
  {
    // The scroll snap gives a carousel position, which is converted to a data index before the
    // save data is written.
    int index = DataIndex(scrollSnap.GetCurrentIndex());
    switch (currentStoreState)
    {
      case StoreState.Characters:
        SaveData.SetCurrentCharacterString(DataManager.characterStrings[index]);
        SaveData.SetCurrentCharacterIndex(index);
        break;
      case StoreState.Torches:
        SaveData.SetCurrentTorchString(DataManager.torchStrings[index]);
        SaveData.SetCurrentTorchIndex(index);
        break;
    }

    UpdateStoreUI(index);
  }

  /// <summary>
  /// Dispatches on substrings of the id: anything containing "char" is treated as a character, even
  /// if it also contains "torch". Only the character path respawns the preview through
  /// UICharacterSpawner. Being static, it does not refresh the store UI.
  /// </summary>
  public static void SelectCharacter(string _id)
  {
    if(_id.Contains("char"))
    {
      SaveData.SetCurrentCharacterString(_id);
      SaveData.SetCurrentCharacterIndex(DataManager.characterIDs[_id]);
      UICharacterSpawner.Instance.PopulateCharacter();
    }

    else
    {
      if(_id.Contains("torch"))
      {
        SaveData.SetCurrentTorchString(_id);
        SaveData.SetCurrentTorchIndex(DataManager.torchIDs[_id]);
      }
    }
  }

  /// <summary>
  /// index is a data index. It is saved for the active tab and the UI is refreshed for it.
  /// </summary>
  public void SelectCharacter(int index)
  {
    switch (currentStoreState)
    {
      case StoreState.Characters:
        SaveData.SetCurrentCharacterString(DataManager.characterStrings[index]);
        SaveData.SetCurrentCharacterIndex(index);
        break;
      case StoreState.Torches:
        SaveData.SetCurrentTorchString(DataManager.torchStrings[index]);
        SaveData.SetCurrentTorchIndex(index);
        break;
    }

    UpdateStoreUI(index);
  }

  /// <summary>
  /// Rentals go through this method too, so a rented character also registers the achievement and
  /// the "Character Purchased" event.
  /// </summary>
  public static void UnlockCharacter(CharacterLoaderScriptable _character)
  {
    SaveData.UnlockCharacter(_character.store_id);

    // Sets the first-character flag once.
    if (!SaveData.IsFirstCharacterUnlocked())
    {
      SaveData.SetFirstCharacterUnlocked();
    }

    AchievementManager.RegisterAchievement(AchievementType.UnlockCharacter, 0, 1);

    string eventName = "Character Purchased";
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add("Character Name", _character.store_id);
    parameters.Add("Character Rarity", _character.characterRarity);
    AnalyticsManager.PayloadCustomEvent(eventName, parameters);
  }
  /// <summary>
  /// Same flow as UnlockCharacter, minus the first-unlock flag.
  /// </summary>
  public static void UnlockTorch(TorchLoadScriptable _torch)
  {
    SaveData.UnlockTorch(_torch.store_id);

    AchievementManager.RegisterAchievement(AchievementType.UnlockTorch, 0, 1);

    string eventName = "Torch Purchased";
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add("Torch Name", _torch.store_id);
    parameters.Add("Torch Rarity", _torch.torchRarity);
    AnalyticsManager.PayloadCustomEvent(eventName, parameters);
  }

  public void SelectPurchaseType()
  {

  }
  public void TriggerPurchasePopup()
  {
  }


  //Purchasing
  public void PurchaseCharacter()
  {
  }
  public void PurchaseIAP()
	{
        Debug.Log("购买按钮"  + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.transform.name +"_1");
        // Builds the same "ghostpop_" product id that SetButtonTexts priced.
        string store_id = "ghostpop_" + (currentStoreState == StoreState.Characters ? currentCharacter.store_id : currentTorch.store_id);
    // The 3D camera is turned off and the loading screen shown for the whole purchase; both the
    // success and the failure handlers restore them.
    UIManager.Instance.Toggle3DCamera(false);
    PanelManager.Instance.EnableScreen(PanelID.Loading);
    // The data index is captured now, so the success callback equips the item that was shown when
    // the button was pressed, even if the carousel has moved since.
    int index = DataIndex(scrollSnap.GetCurrentIndex());
    IAPManager.BuyProduct(store_id, (_message) => { SelectCharacter(index); PurchaseIAPSuccess(_message); }, PurchaseIAPFailed);
  }
  private void PurchaseIAPSuccess(string _messgae)
  {
    PanelManager.Instance.DisableScreen(PanelID.Loading);
    UIManager.Instance.Toggle3DCamera(true);
    Debug.Log("IAP Purchase Successful: " + _messgae);
  }
  private void PurchaseIAPFailed(string _messgae)
  {
    PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.Purcahse_Failed, null, LocIDs.Purcahse_Failed, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default, null, null, null);
    PopupWindowUI.instance.PopupOrQueue(popupInfo);
    PanelManager.Instance.DisableScreen(PanelID.Loading);
    UIManager.Instance.Toggle3DCamera(true);
    Debug.Log("IAP Purchase Failed: " + _messgae);
  }
  public void ShowWatchAd()
  {
    string itemName = currentStoreState == StoreState.Characters ? LocManager.instance.Get(LocIDs.Generic_Character) : LocManager.instance.Get(LocIDs.Generic_Torch);
    string[] nameArr = new string[] { itemName };
    // The popup gets the localized generic item word as its argument. Confirming it starts the
    // video ad, and only completion counts toward the unlock.
    PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(currentStoreState == StoreState.Characters ? LocIDs.Ad_Title_1 : LocIDs.Ad_Title_2, null, LocIDs.Watch_Ad_Item, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, (nameArr), () => { AdManager.ShowVideoAd(AdComplete, AdFailed, UserCancelled); }, null);
    PopupWindowUI.instance.PopupOrQueue(popupInfo);
  }

  private void AdComplete()
  {
    UpdateCharacterAdProgress();
    Debug.Log("Ad Complete");
  }
  private void AdFailed()
  {
    Debug.Log("Ad Failed");
  }
  private void UserCancelled()
  {
    Debug.Log("User Cancelled");
  }
  public void ShowRentAd()
  {
    // The cooldown in seconds is formatted as a timer and passed as the popup's text argument.
    string timerTitle = Extensions.FormatSecondToTimer((float)rentCooldown);
    string[] nameArr = new string[] { timerTitle };
    PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.Rent_Title, null, currentStoreState == StoreState.Characters ? LocIDs.Rent_Character : LocIDs.Rent_Torch, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo, nameArr, () => { StartRentAdNow(); }, null);
    PopupWindowUI.instance.PopupOrQueue(popupInfo);
  }
  private void StartRentAdNow()
  {
    //Register an event for rewared ads watched
    string eventName = "rewarded_ad";
    Dictionary<string, object> parameters = new Dictionary<string, object>();
    parameters.Add("Reward_Type", currentStoreState == StoreState.Characters ? "Rent_Character" : "Rent_Torch");
    // The analytics event is sent before the ad runs, so it is recorded whatever the ad's outcome.
    AnalyticsManager.PayloadCustomEvent(eventName, parameters);

    AdManager.ShowVideoAd(RentAdComplete, RentAdFailed, RentUserCancelled);
  }
  private void RentAdComplete()
  {
    if (currentStoreState == StoreState.Characters)
    {
      UnlockCharacter(currentCharacter);
      SelectCharacter(currentCharacter.store_id);

      // The expiry is stored as local time plus rentCooldown seconds under "rentCharacter" plus
      // the store id. It is written with DateTime.ToString and read back with Convert.ToDateTime,
      // both in the current culture.
      string rentString = "rentCharacter" + currentCharacter.store_id;
      DateTime exTime = DateTime.Now;
      exTime = exTime.AddSeconds(rentCooldown);
      PlayerPrefs.SetString(rentString, exTime.ToString());
    }
    else
    {
      UnlockTorch(currentTorch);
      SelectCharacter(currentTorch.store_id);

      string rentString = "rentTorch" + currentTorch.store_id;
      DateTime exTime = DateTime.Now;
      exTime = exTime.AddSeconds(rentCooldown);
      PlayerPrefs.SetString(rentString, exTime.ToString());
    }

    // Refreshes the buttons, which now show Equipped for the rented item.
    UpdateStoreUI(DataIndex(scrollSnap.GetCurrentIndex()));
    Debug.Log("Ad Complete");
  }
  private void RentAdFailed()
  {
    Debug.Log("Ad Failed");
  }
  private void RentUserCancelled()
  {
    Debug.Log("User Cancelled");
  }
  /// <summary>
  /// The item's cost is counted in ads watched. Example: cost 3 with 2 already watched gives 3,
  /// which meets the cost, so the item is unlocked and equipped and the count is stored as 3. With
  /// 0 watched, the count becomes 1 and is saved. The stored count never exceeds cost.
  /// </summary>
  private void UpdateCharacterAdProgress()
  {
    bool isCharStore = currentStoreState == StoreState.Characters;
    string store_id = isCharStore ? currentCharacter.store_id : currentTorch.store_id;
    int cost = isCharStore ? currentCharacter.cost : currentTorch.cost;
    int itemsWatched = SaveData.GetItemAdsWatched(store_id);

    itemsWatched += 1;

    if (itemsWatched >= cost)
    {
      // Uses whichever item is shown when the ad finishes, not necessarily the one shown when the
      // popup opened.
      if (isCharStore) UnlockCharacter(currentCharacter); else UnlockTorch(currentTorch);
      SelectCharacter();
      SaveData.SetItemAdsWatched(store_id, cost);
    }
    else
    {
      SaveData.SetItemAdsWatched(store_id, itemsWatched);
    }

    adsCurrentText.text = SaveData.GetItemAdsWatched(currentStoreState == StoreState.Characters ? currentCharacter.store_id : currentTorch.store_id).ToString();
    adsTargetText.text = currentStoreState == StoreState.Characters ? currentCharacter.cost.ToString() : currentTorch.cost.ToString();
  }

  public void SwitchStoreState(int _index)
  {
    // The int comes from the tab buttons and is cast straight to StoreState. Pressing the active
    // tab again changes nothing.
    if (currentStoreState == (StoreState)_index)
      return;

    currentStoreState = (StoreState)_index;

    // The old items must go before spawning the other tab, or the carousel would hold both lists.
    ClearStore();
    int index = 0;
    switch (currentStoreState)
    {
      case StoreState.Characters:
        SpawnAllCharacters();
        index = SaveData.GetCurrentCharacterIndex();
        charactersButton.animator.SetBool("Selected", true);
        torchesButton.animator.SetBool("Selected", false);
        break;
      case StoreState.Torches:
        SpawnAllTorches();
        index = SaveData.GetCurrentTorchIndex();
        torchesButton.animator.SetBool("Selected", true);
        charactersButton.animator.SetBool("Selected", false);
        break;
    }
    StartCoroutine(StartScroll(index));
  }
  /// <summary>
  /// DestroyImmediate removes the items at once, so they are no longer under charactersParent when
  /// RefreshItemList runs next. Deferred Destroy would leave them there until the end of the frame.
  /// </summary>
  private void ClearStore()
  {
    for (int i = activeObjects.Count - 1; i > -1; i--)
    {
      DestroyImmediate(activeObjects[i]);
    }
    activeObjects.Clear();
  }
  /// <summary>
  /// Same as ClearStore but with Unity's deferred Destroy, so the objects remain until the end of
  /// the frame.
  /// </summary>
  private void ClearOnDisable()
  {
    for (int i = activeObjects.Count - 1; i > -1; i--)
    {
      Destroy(activeObjects[i]);
    }
    activeObjects.Clear();
  }
  private void SpawnAllTorches()
  {
    currentStoreState = StoreState.Torches;

    for (int i = 0, l = DataManager.torchData.Count; i < l; i++)
    {
      if (!DataManager.torchData[DataManager.torchStrings[i]].torchDisplayName.Contains("Power Practical"))
      {
        if (DataManager.torchData[DataManager.torchStrings[i]].purchaseType != PurchaseType.Subscription || !storeSubDeactivate)
        {
          GameObject storeItem = Instantiate(DesignManager.Instance.torchItemPrefab);
          storeItem.transform.SetParent(charactersParent, false);
          storeItem.GetComponent<TorchStoreItem>().InitTorch(i);
          storeItem.transform.SetAsLastSibling();
          activeObjects.Add(storeItem);

          // A mesh set on the torch data replaces the mesh of the first MeshFilter found on the
          // spawned item or its children.
          if (DataManager.torchData[DataManager.torchStrings[i]].meshOverride)
          {
            storeItem.GetComponentInChildren<MeshFilter>().sharedMesh = DataManager.torchData[DataManager.torchStrings[i]].meshOverride;
          }
        }
      }
    }

    scrollSnap.RefreshItemList();
    scrollSnap.GetComponent<ScrollShrink>().Initialize();
  }
  /// <summary>
  /// _index is a data index. Waiting for the end of the frame delays both the UI refresh and the
  /// carousel jump to that point in the frame.
  /// </summary>
  private IEnumerator StartScroll(int _index)
  {
    yield return new WaitForEndOfFrame();
    UpdateStoreUI(_index);
    scrollSnap.SetToTargetPos(CarouselIndex(_index));
  }

  public void Update()
  {
    // Rental expiry is polled every frame while this component is active.
    CheckRentedCharacter();
  }

  /// <summary>
  /// Lets other code expire rentals: the current items are filled from the save data first, in case
  /// the store has not set them yet.
  /// </summary>
  public void RemoveRentedItems()
  {
    SetCurrentCharacter();
    CheckRentedCharacter();
  }

  /// <summary>
  /// Only fills null fields, so once the store has shown an item, the displayed item is kept rather
  /// than the saved selection.
  /// </summary>
  void SetCurrentCharacter()
  {
    if (currentCharacter == null)
    {
      currentCharacter = DataManager.characterData[SaveData.GetCurrentCharacterString()];
    }

    if (currentTorch == null)
    {
      currentTorch = DataManager.torchData[SaveData.GetCurrentTorchString()];
    }
  }

  void CheckRentedCharacter()
  {
    string storedTimeCharacter = string.Empty;
    string storedTimeTorch = string.Empty;
    if (currentCharacter != null)
    {
      // An empty stored string means no rental; expiry writes an empty string back under the same
      // key.
      storedTimeCharacter = PlayerPrefs.GetString("rentCharacter" + currentCharacter.store_id);
    }
    if (currentTorch != null)
    {
      storedTimeTorch = PlayerPrefs.GetString("rentTorch" + currentTorch.store_id);
    }

    if (!string.IsNullOrEmpty(storedTimeCharacter))
    {
      // The countdown is only written for the tab being shown, but expiry below is checked for
      // both tabs.
      if (currentStoreState == StoreState.Characters)
      {
        rentTimeSpanCharacter = Convert.ToDateTime(storedTimeCharacter) - DateTime.Now;
        rentCooldownText.text = "Time Remaining: " + Extensions.FormatSecondToTimer((float)rentTimeSpanCharacter.TotalSeconds);
      }

      if (DateTime.Now > Convert.ToDateTime(storedTimeCharacter))
      {
        // A lapsed rental that is still equipped is swapped for the default before it is locked.
        if (SaveData.GetCurrentCharacterString() == currentCharacter.store_id)
        {
          SelectCharacter("character_default");
        }

        SaveData.LockCharacter(currentCharacter.store_id);

        PlayerPrefs.SetString("rentCharacter" + currentCharacter.store_id, string.Empty);

        rentCooldownText.text = string.Empty;

        // The carousel position is converted before refreshing. Before the store is built,
        // DataIndex passes the value through unchanged.
        UpdateStoreUI(DataIndex(scrollSnap.GetCurrentIndex()));
      }
    }
    if (!string.IsNullOrEmpty(storedTimeTorch))
    {
      if (currentStoreState == StoreState.Torches)
      {
        rentTimeSpanTorch = Convert.ToDateTime(storedTimeTorch) - DateTime.Now;
        rentCooldownText.text = "Time Remaining: " + Extensions.FormatSecondToTimer((float)rentTimeSpanTorch.TotalSeconds);
      }

      // Same expiry flow as for characters, using the "rentTorch" key and torch_default.
      if (DateTime.Now > Convert.ToDateTime(storedTimeTorch))
      {
        if (SaveData.GetCurrentTorchString() == currentTorch.store_id)
        {
          SelectCharacter("torch_default");
        }

        SaveData.LockTorch(currentTorch.store_id);

        PlayerPrefs.SetString("rentTorch" + currentTorch.store_id, string.Empty);

        rentCooldownText.text = string.Empty;

        UpdateStoreUI(DataIndex(scrollSnap.GetCurrentIndex()));
      }
    }
  }

  public void BuySubscripton()
  {
    // Subscribers get no popup. For others, the action passed with the subscription popup turns
    // off the 3D camera.
    if (GameManager.IsSubscriptionActive)
      return;

    PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Subscription, null, () => { UIManager.Instance.Toggle3DCamera(false); }, null);
    AudioController.Play("UI_FPP");
    PopupWindowUI.instance.PopupOrQueue(popupInfo);
  }

  /// <summary>
  /// Returns the carousel position, not a data index; DataIndex converts between the two.
  /// </summary>
  public int GetStoreIndex()
  {
    return scrollSnap.GetCurrentIndex();
  }

  /// <summary>
  /// The data index (characterStrings / torchStrings) of the item at carousel position
  /// _position. The carousel skips some items, so the two differ after the first skipped one.
  /// Before the store is first built (a rental checked at start) the position is taken as is.
  /// </summary>
  private int DataIndex(int _position)
  {
    if (_position >= activeObjects.Count)
    {
      return _position;
    }
    GameObject item = activeObjects[_position];
    return currentStoreState == StoreState.Characters ? item.GetComponent<CharacterStoreItem>().storeIndex : item.GetComponent<TorchStoreItem>().storeIndex;
  }

  /// <summary>
  /// The carousel position of the item with data index _index; 0 (the first item) for an item
  /// the carousel does not list.
  /// </summary>
  private int CarouselIndex(int _index)
  {
    for (int i = 0; i < activeObjects.Count; i++)
    {
      if (DataIndex(i) == _index)
      {
        return i;
      }
    }
    return 0;
  }

    private void Start()
    {
        // GetComponentsInChildren includes the button's own transform and, by default, skips
        // inactive children.
        Transform[] iapButtonChildren = buyButtonIAP.transform.GetComponentsInChildren<UnityEngine.Transform>();

        for (int j = 0; j < iapButtonChildren.Length; j++)
        {

            Debug.Log("购买按钮=" + iapButtonChildren[j].name + "=i=" + j);
            // Children are matched by name to show the coin panel and game center button and to
            // hide the cost text.
            if (iapButtonChildren[j].name == "Panel_Coins" || iapButtonChildren[j].name == "GameCenterButton")
            {
                iapButtonChildren[j].gameObject.SetActive(true);
            }
            if (iapButtonChildren[j].name == "Txt BuyCost")
            {
                iapButtonChildren[j].gameObject.SetActive(false);
            }
        }
        // Indices 6 and 7 are fixed positions in the list of active transforms, so they depend on
        // the button's hierarchy and on which children were active when it was collected.
        Debug.Log("购买按钮名字" + iapButtonChildren[6].GetComponent<Text>().text);
        iapButtonChildren[7].GetComponent<Text>().text = "不可用";

        Debug.Log("购买按钮名字" + iapButtonChildren[7].GetComponent<Text>().text);

        // The transforms are collected again so the children activated above, and their
        // descendants, are now included. Image_PlusCoins is hidden in this second pass.
        Transform[] activeIapButtonChildren = buyButtonIAP.transform.GetComponentsInChildren<UnityEngine.Transform>();
        for (int k = 0; k < activeIapButtonChildren.Length; k++)
        {

            Debug.Log("购买商店==" + activeIapButtonChildren[k].name + "=i=" + k);
            if (activeIapButtonChildren[k].name == "Panel_Coins" || activeIapButtonChildren[k].name == "GameCenterButton")
            {
                activeIapButtonChildren[k].gameObject.SetActive(true);
            }
            if (activeIapButtonChildren[k].name == "Image_PlusCoins")
            {
                activeIapButtonChildren[k].gameObject.SetActive(false);
            }
        }



    }

}
