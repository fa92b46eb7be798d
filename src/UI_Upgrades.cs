/*
 * Runs the in-game upgrade panel for four attributes (damage, battery length, battery life,
 * critical hit). It opens and closes the panel, shows the selected attribute's title, colours,
 * description, next level and cost, and buys that level. Tab clicks go through SetTabActive to
 * AdjustUpgradeInfo, which stores currentAttribute, fetches its next cost and refreshes the
 * purchase button; PurchaseUpgrade then spends that stored cost. CheckIfAnythingAffordable sets
 * the per-tab badges through GetAffordableAmount, which counts how many consecutive levels the
 * current currency covers. It caches that count and its total cost in two arrays indexed by the
 * attribute's integer value.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine;
using UnityEngine.UI;
using Keiwando.BigInteger;

public class UI_Upgrades : MonoBehaviour
{
    /// <summary>
    /// Panel-level animator; ToggleUpgradeMenu plays its "Up" and "Down" states.
    /// </summary>
    [SerializeField]
    Animator upgradesAnim;


#region Serialized Fields

    /// <summary>
    /// Each tab animator is driven through two bools: "Selected" marks the shown attribute, and
    /// "Afford" marks that its next level can be bought and is not maxed out.
    /// </summary>
    [Header("Upgrade Tabs Animators")]
    [SerializeField] Animator strengthButtonAnimator;
    [SerializeField] Animator lengthButtonAnimator;
    [SerializeField] Animator lifeButtonAnimator;


    [SerializeField]
    Animator criticalButtonAnimator;


    /// <summary>
    /// Badge objects shown on a tab only when its next level is affordable and not maxed out.
    /// </summary>
    [Header("Counter Icons")]
    [SerializeField] GameObject strengthCounterIcon;
    [SerializeField] GameObject lengthCounterIcon;
    [SerializeField] GameObject lifeCounterIcon;
    [SerializeField]
    GameObject criticalCounterIcon;

    /// <summary>
    /// Badge labels holding how many levels in a row can be bought, or "!" when
    /// CurrencyManager.CanAfford(1000000000000) is true.
    /// </summary>
    [Header("Counter Text")]
    [SerializeField] Text strengthCounterText;
    [SerializeField] Text lengthCounterText;
    [SerializeField] Text lifeCounterText;
    [SerializeField]
    Text criticalCounterText;


    /// <summary>
    /// Both images are recoloured with the selected attribute's colour in AdjustUpgradeInfo.
    /// </summary>
    [Header("Tints")]
    [SerializeField]
    Image upgradeTopTrimImage;
    [SerializeField]
    Image upgradeBGTintImage;

    [Header("Upgrade Colours")]
    [SerializeField]
    Color upgStrengthColor;
    [SerializeField]
    Color upgLengthColor;
    [SerializeField]
    Color upgLifeolor;
    [SerializeField]
    Color upgCriticalColor;

    /// <summary>
    /// The purchase button's "Inactive" bool and interactable flag are always set together by
    /// UpdatePurchaseButton.
    /// </summary>
    [Header("Upgrade Info")]
    [SerializeField] Animator upgradeButtonAnim;
    [SerializeField] Button upgradeButton;
    [SerializeField] Text upgradeTitleText;
    [SerializeField] Text upgradeDescriptionText;
    [SerializeField] Text upgradeCostText;
    [SerializeField] Text upgradeAmountText;
#endregion

    //Integer Arrays
    private int[] upgradeCostArray = new int[4];

    //Enum Types
    internal AttributeType currentAttribute;

    //Bool Variables
    public bool menuActive = false;
    /// <summary>
    /// Lets the first CheckIfAnythingAffordable call write every counter label, including
    /// unaffordable ones. After that, labels change only for affordable attributes.
    /// </summary>
    private bool firstCheck = true;

    //BigInteger Variables
    BigInteger[] currentAffordability = new BigInteger[4];
    /// <summary>
    /// Next-level cost of currentAttribute. It stays null until CalculateCurrentUpgradeCost first
    /// runs, so UpdatePurchaseButton checks for null.
    /// </summary>
    BigInteger currentUpgradeCost;

    /// <summary>
    /// On each enable, refreshes the panel for the remembered attribute. It also fully recounts
    /// every badge, because Normal resets the cached counts.
    /// </summary>
    void OnEnable()
    {
        AdjustUpgradeInfo(currentAttribute);
        CheckIfAnythingAffordable(CurrencyCheckType.Normal);
    }



    /// <summary>
    /// Starts the game first, then swaps the main menu for the HUD.
    /// </summary>
    public void StartGame() {
        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.HUD);
    }


    /// <summary>
    /// Opens or closes the panel. The panel's animation restarts from the beginning of layer 0 on
    /// every call. Closing also clears "Selected" on all four tabs, so no tab stays highlighted
    /// while the panel is hidden.
    /// </summary>
    public void ToggleUpgradeMenu(bool _enabled)
    {



        if (!_enabled)
        {
            strengthButtonAnimator.SetBool("Selected", false);
            lengthButtonAnimator.SetBool("Selected", false);
            lifeButtonAnimator.SetBool("Selected", false);
            criticalButtonAnimator.SetBool("Selected", false);
        }

        upgradesAnim.Play((_enabled == true) ? "Up" : "Down", 0, 0f);

        menuActive = _enabled;
    }


    /// <summary>
    /// Entry point for the tab buttons. The int is cast straight to AttributeType, so button
    /// indexes must match the enum's values.
    /// </summary>
    public void SetTabActive(int _index)
    {
     
        AttributeType _type = (AttributeType)_index;
      
        // Outside InGame and MiniBoss the tab only refreshes the info. Inside them, a tab click
        // opens a closed panel, and clicking the already-selected tab of an open panel closes it.
        // The return on close skips the refresh.
        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
        {
           
            if (!menuActive)
            {
                
                ToggleUpgradeMenu(true);
              
            }
            else if (currentAttribute == _type)
            {
                ToggleUpgradeMenu(false);
                return;
            }
        }
        
        AdjustUpgradeInfo(_type);
    }



    /// <summary>
    /// Fills the info area for one attribute and makes it the current one.
    /// </summary>
    void AdjustUpgradeInfo(AttributeType _type)
    {
       
        // Stored first, because CalculateCurrentUpgradeCost and UpdatePurchaseButton both read
        // currentAttribute.
        currentAttribute = _type;
      
        // All tabs are deselected before the switch selects one, so exactly one of the four stays
        // highlighted.
        strengthButtonAnimator.SetBool("Selected", false);
        lengthButtonAnimator.SetBool("Selected", false);
        lifeButtonAnimator.SetBool("Selected", false);

        criticalButtonAnimator.SetBool("Selected", false);

        // The cost must be recalculated before UpdatePurchaseButton, which tests affordability
        // against it.
        CalculateCurrentUpgradeCost();
       
        upgradeCostText.text = GameManager.Instance.GetCurrencyForUI(currentUpgradeCost);

        
        Debug.Log("怪物死亡=upgradeCostText="+upgradeCostText.text);
        UpdatePurchaseButton();

        UpgradeSystem upgradeSystem = Player.Instance.upgradeSystem;

        switch (_type)
        {
            case AttributeType.Damage:
                strengthButtonAnimator.SetBool("Selected", true);
              

                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_Damage);
               
                Debug.Log("怪物死亡=upgradeTitleText="+upgradeTitleText.text);
                upgradeTopTrimImage.color = upgStrengthColor;
                upgradeBGTintImage.color = upgStrengthColor;
               

                // The multiplier is rounded to a whole percent before "F1" formatting. For
                // example, 1.25 gives 125 and shows as "125.0" in place of "#".
                float _damagePercent = (Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.Damage) * 100));
                
                upgradeDescriptionText.text = LocManager.instance.Get(LocIDs.Upgrade_Damage).Replace("#", _damagePercent.ToString("F1"));
                Debug.Log("怪物死亡=upgradeDescriptionText="+upgradeDescriptionText.text);
                // Shows the level the next purchase reaches. For example, DamageCounter 4 shows
                // "[5]", while a maxed attribute shows "[MAX]".
                upgradeAmountText.text = (!IsMaxedOut(AttributeType.Damage)) ? "[" + (upgradeSystem.DamageCounter + 1) + "]" : "[MAX]";

                Debug.Log("怪物死亡=upgradeAmountText="+upgradeAmountText.text);
                break;
            case AttributeType.BatteryLife:
              
                lifeButtonAnimator.SetBool("Selected", true);

                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_BatteryLife);
                Debug.Log("怪物死亡=upgradeTitleText="+upgradeTitleText.text);

                upgradeTopTrimImage.color = upgLifeolor;
                upgradeBGTintImage.color = upgLifeolor;

                float _batteryLifePercent = (Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.BatteryLife) * 100));
                upgradeDescriptionText.text = LocManager.instance.Get(LocIDs.Upgrade_Battery).Replace("#", _batteryLifePercent.ToString("F1"));
                Debug.Log("怪物死亡=upgradeDescriptionText="+upgradeDescriptionText.text);
                upgradeAmountText.text = (!IsMaxedOut(AttributeType.BatteryLife)) ? "[" + (upgradeSystem.BatteryLifeCounter + 1) + "]" : "[MAX]";

                Debug.Log("怪物死亡=upgradeAmountText="+upgradeAmountText.text);
                break;
            case AttributeType.BatteryLength:
              
                lengthButtonAnimator.SetBool("Selected", true);

                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_TorchLength);
                Debug.Log("怪物死亡=upgradeTitleText="+upgradeTitleText.text);

                upgradeTopTrimImage.color = upgLengthColor;
                upgradeBGTintImage.color = upgLengthColor;

                float _batteryLengthPercent = (Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.BatteryLength) * 100));
                upgradeDescriptionText.text = LocManager.instance.Get(LocIDs.Upgrade_Length).Replace("#", _batteryLengthPercent.ToString("F1"));
                Debug.Log("怪物死亡=upgradeDescriptionText="+upgradeDescriptionText.text);
                upgradeAmountText.text = (!IsMaxedOut(AttributeType.BatteryLength)) ? "[" + (upgradeSystem.BatteryLengthCounter + 1) + "]" : "[MAX]";

                Debug.Log("怪物死亡=upgradeAmountText="+upgradeAmountText.text);
                break;
            case AttributeType.CriticalHit:
                
                criticalButtonAnimator.SetBool("Selected", true);

                upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_CriticalHit);
                Debug.Log("怪物死亡=upgradeTitleText="+upgradeTitleText.text);

                upgradeTopTrimImage.color = upgCriticalColor;
                upgradeBGTintImage.color = upgCriticalColor;

                

                // Unlike the other three cases, this value is not rounded. For example, 0.125
                // becomes 12.5 and shows as "12.5".
                float _criticalPercent = Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.CriticalHit) * 100;
                
                upgradeDescriptionText.text = LocManager.instance.Get(LocIDs.Upgrade_Critical).Replace("#", _criticalPercent.ToString("F1"));
                Debug.Log("怪物死亡=upgradeDescriptionText="+upgradeDescriptionText.text);
                upgradeAmountText.text = (!IsMaxedOut(AttributeType.CriticalHit)) ? "[" + (upgradeSystem.CriticalCounter + 1) + "]" : "[MAX]";
                Debug.Log("怪物死亡=upgradeAmountText="+upgradeAmountText.text);
                break;
        }
    }


    /// <summary>
    /// Reports whether an attribute's current multiplier has reached its configured cap.
    /// </summary>
    bool IsMaxedOut(AttributeType _type)
    {
        float _maxAmount = 0;
        float _attributeMultiplier = 0;

        UpgradeSystem _upgSystem = Player.Instance.upgradeSystem;

        switch (_type)
        {
            case AttributeType.Damage:
                _maxAmount = Player.Instance.damageUpgradeIncrement.maxUpgradeAmount;
                _attributeMultiplier = _upgSystem.DamageMultiplier;
                break;
            case AttributeType.BatteryLength:
                _maxAmount = Player.Instance.batteryLengthUpgradeIncrement.maxUpgradeAmount;
                _attributeMultiplier = _upgSystem.BatteryLengthMultiplier;
                break;
            case AttributeType.BatteryLife:
                _maxAmount = Player.Instance.batteryLifeUpgradeIncrement.maxUpgradeAmount;
                _attributeMultiplier = _upgSystem.BatteryLifeMultiplier;
                break;
            case AttributeType.CriticalHit:
                _maxAmount = Player.Instance.criticalUpgradeIncrement.maxUpgradeAmount;
                _attributeMultiplier = _upgSystem.CriticalMultiplier;
                break;
        }

        // A cap of zero or less means no cap, so the attribute never counts as maxed out. A type
        // missing from the switch also lands here with both values at 0.
        if (_maxAmount <= 0)
            return false;


        // Reaching the cap exactly already counts as maxed out.
        if (_attributeMultiplier >= _maxAmount)
            return true;

        return false;
    }


    /// <summary>
    /// Enables the purchase button only when the current cost is affordable.
    /// </summary>
    public void UpdatePurchaseButton()
    {
        if (currentUpgradeCost == null)
        {
            CalculateCurrentUpgradeCost();
        }

        bool _affordable = CurrencyManager.CanAfford(currentUpgradeCost);

        upgradeButtonAnim.SetBool("Inactive", !_affordable);

        upgradeButton.interactable = _affordable;


        // Maxed out overrides affordability, so a capped attribute stays disabled even when the
        // player could pay.
        if (IsMaxedOut(currentAttribute))
        {
            upgradeButtonAnim.SetBool("Inactive", true);
            upgradeButton.interactable = false; 
        }
    }


    //Assigned to Button in Inspector
    public void PurchaseUpgrade()
    {
        // Affordability is checked again, so the cost is not spent if it became unaffordable after
        // the button was refreshed.
        if(!CurrencyManager.CanAfford(currentUpgradeCost))
            return;
       
   
        // The attribute is upgraded before the currency is removed. It uses currentUpgradeCost,
        // which was computed for the level being bought.
        Player.Instance.upgradeSystem.UpgradeAttribute(currentAttribute);


        // Below the 1000000000000 check, the cached badge count and total for this attribute are
        // reduced by the level just bought.
        if (!CurrencyManager.CanAfford(1000000000000))
        {
            AdjustAvailableUpgrades(currentAttribute, currentUpgradeCost);
        }

        CurrencyManager.RemoveCurrency(currentUpgradeCost);

        // Refreshing afterwards fetches the next level's cost and updates the text and button for
        // the new counter.
        AdjustUpgradeInfo(currentAttribute);

        AudioController.Play("UI_Purchase");
    }




    /// <summary>
    /// Asks the upgrade system for the next-level cost of whichever attribute is current.
    /// </summary>
    void CalculateCurrentUpgradeCost()
    {
        currentUpgradeCost = Player.Instance.upgradeSystem.GetCurrentCost(currentAttribute);
    }


    /// <summary>
    /// Updates all four tab badges and "Afford" bools. It returns true if any attribute's next
    /// level is affordable, even one that is maxed out, because the flag is set before the max
    /// check.
    /// </summary>
    public bool CheckIfAnythingAffordable(CurrencyCheckType _checkType = CurrencyCheckType.Normal)
    {
        bool _anythingAffordable = false;

        // All icons are hidden first; each case below turns its own icon back on only if
        // affordable and not maxed out.
        strengthCounterIcon.SetActive(false);
        lengthCounterIcon.SetActive(false);
        lifeCounterIcon.SetActive(false);
        criticalCounterIcon.SetActive(false);
     

        // Walks the indexes 0 to 3, which is the length of both cache arrays, and casts each one
        // to an AttributeType.
        for (int i = 0; i <= 3; i++)
        {
          
            AttributeType _type = (AttributeType)i;
            bool _affordable = CurrencyManager.CanAfford(Player.Instance.upgradeSystem.GetCurrentCost(_type));

            if (_affordable)
                _anythingAffordable = true;

            switch (_type)
            {
                case AttributeType.Damage:

                    // The animator is only touched while its tab object is active.
                    if (strengthButtonAnimator.gameObject.activeSelf)
                    {
                        strengthButtonAnimator.SetBool("Afford", (!IsMaxedOut(_type)) ? _affordable : false);
                    }

                    // On the first run the label is filled even when nothing is affordable, so it
                    // shows the real count (possibly 0).
                    if (firstCheck)
                    {
                        strengthCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                    }

                    // When the next level is affordable, the label gets the count from
                    // GetAffordableAmount with the passed check type. If CanAfford(1000000000000)
                    // holds, it shows "!" instead.
                    if (_affordable)
                    {
                      

                        if(!CurrencyManager.CanAfford(1000000000000))
                            strengthCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                        else
                            strengthCounterText.text = "!";
                    }
                    strengthCounterIcon.SetActive((!IsMaxedOut(AttributeType.Damage)) ? _affordable : false);

                

                    break;
                case AttributeType.BatteryLength:

                    if (lengthButtonAnimator.gameObject.activeSelf)
                    {
                        lengthButtonAnimator.SetBool("Afford", (!IsMaxedOut(_type)) ? _affordable : false);
                    }

                    if (firstCheck)
                    {
                        lengthCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                    }

                    if (_affordable)
                    {
                              
                        if(!CurrencyManager.CanAfford(1000000000000))
                            lengthCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                         else
                             lengthCounterText.text = "!";
                    }
                    lengthCounterIcon.SetActive((!IsMaxedOut(AttributeType.BatteryLength)) ? _affordable : false);


                 
                    break;
                case AttributeType.BatteryLife:

                    if (lifeButtonAnimator.gameObject.activeSelf)
                    {
                        lifeButtonAnimator.SetBool("Afford", (!IsMaxedOut(_type)) ? _affordable : false);
                    }

                    if (firstCheck)
                    {
                        lifeCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                    }

                    if (_affordable)
                    {

                        if(!CurrencyManager.CanAfford(1000000000000))
                            lifeCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                        else
                            lifeCounterText.text = "!";
                    }
                    lifeCounterIcon.SetActive((!IsMaxedOut(AttributeType.BatteryLife)) ? _affordable : false);

                   

                    break;
                case AttributeType.CriticalHit:

                    if (criticalButtonAnimator.gameObject.activeSelf)
                    {
                        criticalButtonAnimator.SetBool("Afford", (!IsMaxedOut(_type)) ? _affordable : false);
                    }

                    if (firstCheck)
                    {
                        criticalCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                    }

                    if (_affordable)
                    {

                        if(!CurrencyManager.CanAfford(1000000000000))
                            criticalCounterText.text = GetAffordableAmount(_type, _checkType).ToString();
                        else
                            criticalCounterText.text = "!";
                    }
                    criticalCounterIcon.SetActive((!IsMaxedOut(AttributeType.CriticalHit)) ? _affordable : false);

                 

                    break;
            }

           
        }

        
        // Cleared after all four attributes are processed, so the first call fills every label.
        firstCheck = false;
       
        return _anythingAffordable;
    }






    /// <summary>
    /// Counts how many levels in a row, from the attribute's current counter, the player can buy.
    /// It accumulates their cost in currentAffordability and the count in upgradeCostArray. Example
    /// with Normal, currency 100 and level costs 30, 40, 50: 30 fits (count 1, total 30), 70 fits
    /// (count 2, total 70), 120 does not, so it returns 2.
    /// </summary>
    int GetAffordableAmount(AttributeType _type, CurrencyCheckType _checkType = CurrencyCheckType.Normal)
    {
        //The Current AttributeType converted to an Integer
        int _attributeType = (int)_type;

        //Checks to see if currentAffordability is null
        //If it is NULL, it creates a new BigInteger for each value from 0 to 3
        if (currentAffordability[0] == null)
        {
            // Fills every slot at once when the first one is null, so all four attributes are
            // ready after the first call.
            for (int i = 0; i < currentAffordability.Length; i++)
                currentAffordability[i] = new BigInteger();
        }

        int _upgradeCounterAmount = 0;
        int _increment = 0;
        int _startReference = 0;
        // At most 1000 levels are checked counting up, which caps the returned count.
        int _endReference = 1000;
        int _incrementType = 1;


  

        //Conditions for the 3 different CurrencyCheckTypes
        switch (_checkType)
        {
            // Add carries on from the cached count and total, checking only levels above those
            // already counted.
            case CurrencyCheckType.Add:
                _startReference = upgradeCostArray[_attributeType];
                break;
            // Remove walks down from the last counted level (count - 1) to level 0, dropping
            // levels from the cached total.
            case CurrencyCheckType.Remove:
                _startReference = upgradeCostArray[_attributeType] - 1;
                _endReference = 0;
                _incrementType = -1;
                break;
            // Normal clears the cache for this attribute and recounts from the current counter.
            case CurrencyCheckType.Normal:
                //The Following Should Only Be Assigned if the CurrencyCheckType is Normal

                //1) CurrencyAmountToRemove <==  To Keep All of the Currency bought for ALL the upgrades
                currentAffordability[_attributeType] = 0;

                //2) UpgradeCostArray <== To Keep Track of Players Upgradeability
                upgradeCostArray[_attributeType] = 0;
                break;
        }


        //For Loop for _increment
        for (_increment = _startReference; (_checkType == CurrencyCheckType.Remove) ? _increment >= _endReference : _increment < _endReference; _increment += _incrementType)
        {




            //Switch Statement for _type
            switch (_type)
            {
                case AttributeType.Damage:
                    // Each step prices the level at counter + offset, so offset 0 is the next
                    // level to buy.
                    _upgradeCounterAmount = Player.Instance.upgradeSystem.DamageCounter + _increment;
                    break;
                case AttributeType.BatteryLength:
                    _upgradeCounterAmount = Player.Instance.upgradeSystem.BatteryLengthCounter + _increment;
                    break;
                case AttributeType.BatteryLife:
                    _upgradeCounterAmount = Player.Instance.upgradeSystem.BatteryLifeCounter + _increment;
                    break;
                case AttributeType.CriticalHit:
                    _upgradeCounterAmount = Player.Instance.upgradeSystem.CriticalCounter + _increment;
                    break;
            }

            BigInteger _upgradeCost = GameManager.Instance.GetUpgradeCost(_upgradeCounterAmount, _type);

            //Conditions for the 3 different CurrencyCheckTypes
            switch (_checkType)
            {
                case CurrencyCheckType.Add:
                    // A level is counted only if its cost plus all earlier counted costs is
                    // affordable. The first level that does not fit ends the count.
                    if (CurrencyManager.CanAfford(_upgradeCost + currentAffordability[_attributeType]))
                    {
                        currentAffordability[_attributeType] += _upgradeCost;
                        upgradeCostArray[_attributeType] += 1;
                    }
                    else
                    {
                      return upgradeCostArray[_attributeType];
                        
                    }
                    break;
                case CurrencyCheckType.Remove:
                    // While the whole cached total is unaffordable, the top level's cost is
                    // subtracted and the count goes down, never below 0. Once the remaining total
                    // is affordable, the count is returned.
                    if (!CurrencyManager.CanAfford(currentAffordability[_attributeType]))
                    {
                        currentAffordability[_attributeType] -= _upgradeCost;
                        upgradeCostArray[_attributeType]--;

                        if (upgradeCostArray[_attributeType] <= 0f)
                            upgradeCostArray[_attributeType] = 0;
                    }
                    else
                    {
                        return upgradeCostArray[_attributeType];
                    }
                    break;
                
                
                case CurrencyCheckType.Normal:
                
                    if (CurrencyManager.CanAfford(_upgradeCost + currentAffordability[_attributeType]))
                    {
                        currentAffordability[_attributeType] += _upgradeCost;
                        upgradeCostArray[_attributeType] += 1;
                    }
                    else
                    {
                        return upgradeCostArray[_attributeType];
                    }
                    break;
            }
        }
        // Reached when the loop runs out, for example after 1000 levels, or when Remove reaches
        // level 0.
        return upgradeCostArray[_attributeType];
    }




    /// <summary>
    /// Keeps the badge cache in step after a purchase: one level's cost leaves the cached total and
    /// one level leaves the count. Callers must pass the cost of the level just bought.
    /// </summary>
    public void AdjustAvailableUpgrades(AttributeType _type, BigInteger _cost)
    {

        int _attributeType = (int)_type;

        currentAffordability[_attributeType] -= _cost;
        upgradeCostArray[_attributeType]--;
    }
}
