using Keiwando.BigInteger;
using System.Collections.Generic;
using UnityEngine;

// manages all the coins, big int arithmatic for max output cap and respective UI actions
public class CurrencyManager : MonoBehaviour
{
    private static CurrencyManager Instance;

    private BigInteger currentCoins; //BigInteger is like long, only limit is RAM

    public BigInteger tempNumber = 0; // debug testing num

    // getter for the current coins held in memory
    public static BigInteger CurrentCoins
    {
        get
        {
            if (Instance.currentCoins == null) //null in case internally not set
            {
                // Loads lazily from PlayerPrefs. This needs Instance to be set, which means the
                // Awake of this component must already have run.
                Instance.currentCoins = GetCurrentCoins();
            }

            return Instance.currentCoins;
        }
        set
        {
            Instance.currentCoins = value;
            // Every set writes to PlayerPrefs and calls Save, so each add or remove writes to
            // disk.
            SetCurrentCoins(Instance.currentCoins);
        }
    }

    // singlton
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        HandleExistingUser();
    }


    // if the user is on a legacy version of the game, saves it for them
    private void HandleExistingUser()
    {
        // got saves (a balance spent to zero is a save too)
        if(PlayerPrefs.HasKey("BigIntCoins"))
        {
            return;
        }

        // cant fetch due to corrupt save or old save
        //check old data
        long value = SaveData.GetCoins();

        //no save, make one
        if (value <= 0)
        {
            //truely new user
            if (value == 0)
            {
                SetCurrentCoins(0);
            }
            else if (value < 0) 
            {
                //overflowed
                // A negative long is read as an overflowed balance and is clamped to
                // long.MaxValue.
                SetCurrentCoins(long.MaxValue);
            }
        }
        else if (value > 0) // save corrupt, default to whatever the int held i guess
        {
            SetCurrentCoins(value);
        }
    }

    //adds value to the current currency and uptates all contextual ui and stores for respective milestone and currency visuals
    // this jolts the ui to if the player is on a clicker running, making it cool
    public static void AddCurrency(BigInteger _value)
    {
        CurrentCoins += _value;

        // update all stores data because they wont constantly be looking for currency
        UIManager.UI_Upgrades.UpdatePurchaseButton();

        string currency = GameManager.Instance.GetCurrencyForUI(CurrentCoins);

        // update main menu ui
        UIManager.UI_MainMenu.coinText.text = currency ;

        // jolt ingame
        UIManager.UI_Currency.SetCoinText(currency);
        UIManager.UI_Currency.PopText();


        GameManager.Instance.AddCoinsThisRound(_value);

        UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Add);
    }

    // same as before, checks if anythings afforable from removing currency, like after a signden or kit purchase
    public static void RemoveCurrency(BigInteger _value)
    {
        CurrentCoins -= _value;
        string currency = GameManager.Instance.GetCurrencyForUI(CurrentCoins);

        UIManager.UI_MainMenu.coinText.text = currency;

        UIManager.UI_Currency.SetCoinText(currency);
        UIManager.UI_Currency.PopText();

        UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Remove);

    }

    public static bool CanAfford(BigInteger _value)
    {
        return CurrentCoins >= _value;
    }

    // sets a new currency value
    // bigint has its own clamping so we dont need to check for negative numbers
    private static void SetCurrentCoins(BigInteger _value)
    {
        PlayerPrefs.SetString("BigIntCoins", _value.ToString());
        PlayerPrefs.Save();
    }

    // fetches the saved currency amount
    private static BigInteger GetCurrentCoins()
    {
        // Defaults to "0" when no key exists, so a new install parses to zero.
        string savedBigInt = PlayerPrefs.GetString("BigIntCoins", "0");

        return new BigInteger(savedBigInt);
    }
}
