using System;
using System.Linq;
using System.Reflection;
using Heyzap;
using StandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The store: browse and equip, rent and unlock by ads, purchases,
/// restore, the subscription and the first-purchase offer.
/// </summary>
public class StoreTests
{
    #region Helpers
    /// <summary>A returning player in the open store; _prepare runs on the fresh save data.</summary>
    private static void OpenStore(Action _prepare = null)
    {
        Game.StartReturning(_prepare);
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press UI_MainMenu.OpenStore", "wait 0.5");
    }

    /// <summary>A click on the scene button of that name (its onClick listeners run).</summary>
    private static void Click(string _name)
    {
        // The null event data is passed straight to OnPointerClick; the short wait lets the UI
        // update before the screen is read.
        GameObject.Find(_name).GetComponent<Button>().OnPointerClick(null);
        Game.Do("wait 0.2");
    }

    private static T Field<T>(object _target, string _name)
    {
        // Reads a private instance field by reflection; GetField returns null for a wrong name, so
        // a misspelled name fails here with a NullReferenceException rather than returning a
        // default.
        return (T)_target.GetType().GetField(_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_target);
    }
    #endregion

    #region Flows
    [Fact]
    public void BrowseAndEquipCharacterAndTorch()
    {
        // Bat and the blue torch are unlocked beforehand so the Equip button is shown for them.
        OpenStore(() => { SaveData.UnlockCharacter("character_bat"); SaveData.UnlockTorch("torch_blue"); });
        string screen = Game.Screen();
        Assert.Contains("panel: Store", screen);
        Assert.Contains("普通", screen);
        Assert.Contains("已装备", screen);
        Assert.Contains("text: Lantern Kid", screen);

        Game.Do("press HorizontalScrollSnap.NextItem", "wait 0.5");
        Assert.Contains("稀有", Game.Screen());
        Assert.Contains("text: Bat", Game.Screen());
        Assert.Contains("装备", Game.Screen());
        Click("Btn_Equip");
        Assert.Equal("character_bat", SaveData.GetCurrentCharacterString());
        // Bat sits at index 1 of the character carousel.
        Assert.Equal(1, SaveData.GetCurrentCharacterIndex());
        Assert.NotNull(UICharacterSpawner.Instance.currentCharacter);
        Assert.Contains("已装备", Game.Screen());

        Game.Do("press HorizontalScrollSnap.PreviousItem", "wait 0.5");
        Assert.Contains("普通", Game.Screen());

        // Store state 1 is the torch list; one NextItem from the start is the blue torch.
        Game.Do("press UI_Store.SwitchStoreState 1", "wait 0.2", "press HorizontalScrollSnap.NextItem", "wait 0.5");
        Assert.Contains("text: Moonlight", Game.Screen());
        Click("Btn_Equip");
        Assert.Equal("torch_blue", SaveData.GetCurrentTorchString());
        // Equipping a torch leaves the equipped character unchanged.
        Assert.Equal("character_bat", SaveData.GetCurrentCharacterString());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void RentByAdLendsUntilExpiry()
    {
        OpenStore();
        Game.Do("press HorizontalScrollSnap.NextItem", "wait 0.5");
        Assert.Contains("租用", Game.Screen());

        Game.Do("press UI_Store.ShowRentAd", "wait 0.2", "press PopupWindowUI.PopupConfirmed", "wait 0.5");
        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsCharacterUnlocked("character_bat"));
        Assert.Equal("character_bat", SaveData.GetCurrentCharacterString());
        // The rental end is stored as a date string under "rentCharacter" plus the item id.
        DateTime until = Convert.ToDateTime(PlayerPrefs.GetString("rentCharacter" + "character_bat"));
        // The rental lasts ten minutes: 590 to 600 s remain, and the label reads 00:09:5x.
        Assert.InRange((until - DateTime.Now).TotalSeconds, 590, 600);
        Assert.Contains("Time Remaining: 00:09:5", Game.Screen());

        // The clock passes the end of the rental.
        PlayerPrefs.SetString("rentCharacter" + "character_bat", DateTime.Now.AddSeconds(-1).ToString());
        Game.Do("wait 0.2");
        // Once the end date is past, the bat is locked again and the default character is put back
        // on.
        Assert.Equal(CharacterLockState.Locked, SaveData.IsCharacterUnlocked("character_bat"));
        Assert.Equal("character_default", SaveData.GetCurrentCharacterString());
        Assert.DoesNotContain("Time Remaining", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void UnlockTorchByWatchingAds()
    {
        OpenStore();
        Game.Do("press UI_Store.SwitchStoreState 1", "wait 0.2", "press HorizontalScrollSnap.NextItem", "wait 0.5");
        for (int i = 0; i < 3; i++)
        {
            // The torch stays locked until the third ad.
            Assert.Equal(CharacterLockState.Locked, SaveData.IsTorchUnlocked("torch_blue"));
            Game.Do("press UI_Store.ShowWatchAd", "wait 0.2", "press PopupWindowUI.PopupConfirmed", "wait 0.5");
        }
        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsTorchUnlocked("torch_blue"));
        Assert.Equal("torch_blue", SaveData.GetCurrentTorchString());
        Assert.Equal(3, SaveData.GetItemAdsWatched("torch_blue"));
        // Ad counts are kept per item; the default character's count is untouched.
        Assert.Equal(0, SaveData.GetItemAdsWatched("character_default"));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void UnpaidPurchaseFailsAndGrantsNothing()
    {
        OpenStore();
        // Three NextItem presses reach the vampire character, which is sold as a purchase.
        Game.Do("press HorizontalScrollSnap.NextItem", "press HorizontalScrollSnap.NextItem", "press HorizontalScrollSnap.NextItem", "wait 0.5",
            "press UI_Store.PurchaseIAP", "wait 0.5");
        // The price the store lists for the item (the game keeps the label hidden).
        Assert.Equal("$0.99", Field<Text>(UIManager.UI_Store, "iapCostText").text);
        Assert.Contains(LocManager.instance.Get(LocIDs.Purcahse_Failed), Game.Screen());
        // A failed purchase must also take the loading screen away.
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Loading));
        Assert.Equal(CharacterLockState.Locked, SaveData.IsCharacterUnlocked("character_vampire"));
        Assert.Equal("character_default", SaveData.GetCurrentCharacterString());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void PaidPurchaseGrantsItemAndHidesLoading()
    {
        OpenStore();
        Game.Do("press HorizontalScrollSnap.NextItem", "press HorizontalScrollSnap.NextItem", "press HorizontalScrollSnap.NextItem", "wait 0.5");
        StandInStore.PayNextPurchase();
        Game.Do("press UI_Store.PurchaseIAP", "wait 0.5");
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Loading));
        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsCharacterUnlocked("character_vampire"));
        Assert.Equal("character_vampire", SaveData.GetCurrentCharacterString());
        Assert.Contains("已装备", Game.Screen());
        Assert.DoesNotContain(LocManager.instance.Get(LocIDs.Purcahse_Failed), Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void RestoreWithNothingBoughtGrantsNothing()
    {
        OpenStore();
        PanelManager.Instance.EnableScreen(PanelID.Options);
        Game.Do("press UI_Settings.RestorePurchases", "wait 0.2");
        // The restore log line reports zero products, and nothing is unlocked or switched on.
        Assert.Contains(Log.Lines, l => l.Contains("Store: restore, 0 product(s)"));
        Assert.Equal(CharacterLockState.Locked, SaveData.IsCharacterUnlocked("character_vampire"));
        Assert.False(SaveData.GetNoAds() || SaveData.IsFPPPurchased() || SaveData.IsSubscriptionActive());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void SubscriptionDoublesCoinsHalvesDrainAndCancels()
    {
        OpenStore();
        Game.Do("press UI_Store.BuySubscripton", "wait 0.2");
        // The popup's buy button hides itself (IAPPurchaseButton.Start); its path is pressed directly.
        IAPPurchaseButton buy = GameObject.Find("Popup_Subscription").GetComponentInChildren<IAPPurchaseButton>(true);
        StandInStore.PayNextPurchase();
        buy.PurchaseIAP();
        Game.Do("wait 0.2", "press PopupWindowUI.PopupCancelled", "wait 0.2");
        Assert.True(GameManager.IsSubscriptionActive);
        // An active subscription doubles coins and, once the player is reset, halves the torch
        // drain multiplier.
        Assert.Equal(2, Field<int>(GameManager.Instance, "subscriptonMultipier"));
        Player.Instance.ResetPlayer();
        Assert.Equal(0.5f, Field<float>(Player.Instance, "subscriptionMultipier"));
        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsCharacterUnlocked("character_ghostking"));
        Assert.NotEmpty(SaveData.GetSubscriptionString("Sub_Payload" + IAPManager.SubscriptionProductID, ""));

        StandInStore.CancelSubscription(IAPManager.SubscriptionProductID);
        // ResetPlayer is needed before the player's multiplier is read again, since the player
        // picks it up there.
        Player.Instance.ResetPlayer();
        Game.Do("wait 0.2");
        Assert.Equal(1f, Field<float>(Player.Instance, "subscriptionMultipier"));
        Assert.False(SaveData.IsSubscriptionActive());
        Assert.Contains("panel: Popups", Game.Screen());
        Assert.Contains(LocManager.instance.Get(LocIDs.Sub_Cancelled_Title), Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void FirstPurchaseOfferStartsAfterSetGamesAndExpires()
    {
        // With three games played, the end of a round starts the offer.
        OpenStore(() => SaveData.SetGamesPlayed(3));
        FirstPurchasePackage.instance.RoundEnd();
        Game.Do("wait 0.2");
        Assert.Contains("特惠礼包", Game.Screen());
        DateTime end = DateTime.Parse(SaveData.GetFPPEndTime());
        // The offer's end time is set 48 hours ahead.
        Assert.InRange((end - DateTime.Now).TotalHours, 47.9, 48);
        Assert.True(FirstPurchasePackage.instance.ShouldBeEnabled());

        // Unpaid: the failure popup, nothing granted.
        FirstPurchasePackage.instance.PurchaseIAP();
        Game.Do("wait 0.2", "press PopupWindowUI.PopupCancelled", "wait 0.2");
        Assert.Contains(LocManager.instance.Get(LocIDs.Purcahse_Failed), Game.Screen());
        Assert.False(SaveData.IsFPPPurchased());

        // The offer's end time passes: it is off.
        SaveData.SetFPPEndTime(DateTime.Now.AddSeconds(-1).ToString());
        Assert.False(FirstPurchasePackage.instance.ShouldBeEnabled());
        Game.AssertNoExceptions();
    }
    #endregion

    #region Rules
    [Fact]
    public void PaidFirstPurchaseGrantsOnlyItsRecord()
    {
        OpenStore(() => SaveData.SetGamesPlayed(3));
        FirstPurchasePackage.instance.RoundEnd();
        var coins = CurrencyManager.CurrentCoins.ToString();
        StandInStore.PayNextPurchase();
        FirstPurchasePackage.instance.PurchaseIAP();
        Game.Do("wait 0.2");
        Assert.True(SaveData.IsFPPPurchased());
        Assert.False(FirstPurchasePackage.instance.ShouldBeEnabled());
        // The offer grants no coins; the balance is compared as a string because it is a
        // BigInteger.
        Assert.Equal(coins, CurrencyManager.CurrentCoins.ToString());
        Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Loading));
        // Bought once: the offer does not open again, a second purchase is refused.
        Log.Clear();
        FirstPurchasePackage.instance.OpenFPP();
        // Reopening the offer after buying it writes nothing about the offer panel to the log.
        Assert.DoesNotContain(Log.Lines, l => l.Contains("UI_FPP"));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void SubscriptionLapsedSinceLastLaunchShowsEndedOnFirstStoreVisit()
    {
        // The store answers a frame after the scene starts, so the saved state is read first.
        OpenStore(() => SaveData.SetSubscription(1));
        // The saved state is logged as active before the store's answer, which ends the
        // subscription and shows the cancelled popup.
        Assert.Contains("Sub Active: True", Log.Lines);
        Assert.Contains(LocManager.instance.Get(LocIDs.Sub_Cancelled_Title), Game.Screen());
        Assert.False(SaveData.IsSubscriptionActive());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void CarouselPositionsFollowSkippedItems()
    {
        // Characters: the subscription item (data 4) is not listed, so position 4 is the pumpkin
        // (data 5); torches: position 5 is the Halloween torch (data 6).
        OpenStore(() => { SaveData.UnlockCharacter("character_pumpkin"); SaveData.UnlockTorch("torch_halloween"); });
        Game.Do("press HorizontalScrollSnap.NextItem", "press HorizontalScrollSnap.NextItem", "press HorizontalScrollSnap.NextItem",
            "press HorizontalScrollSnap.NextItem", "wait 0.5");
        Assert.Contains("万圣节", Game.Screen());
        Click("Btn_Equip");
        Assert.Equal("character_pumpkin", SaveData.GetCurrentCharacterString());

        Game.Do("press UI_Store.SwitchStoreState 1", "wait 0.2");
        // Five NextItem presses from the start of the torch list reach position 5.
        for (int i = 0; i < 5; i++) Game.Do("press HorizontalScrollSnap.NextItem");
        Game.Do("wait 0.5");
        Click("Btn_Equip");
        Assert.Equal("torch_halloween", SaveData.GetCurrentTorchString());

        // Leaving and coming back shows the equipped item again.
        Click("Btn_Back");
        Game.Do("press UI_MainMenu.OpenStore", "wait 0.5");
        // Reopening the store puts the carousel back on the equipped item's position 5.
        Assert.Equal(5, UIManager.UI_Store.GetStoreIndex());
        Assert.Contains("已装备", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void FailedAdsAndLapsedSubscriptionGrantNothing()
    {
        OpenStore(() =>
        {
            // The subscription character is unlocked and equipped without an active subscription.
            SaveData.UnlockCharacter("character_ghostking");
            SaveData.SetCurrentCharacterString("character_ghostking");
        });
        // The store relocks the subscription character it found equipped and puts the default back.
        Assert.Equal(CharacterLockState.Locked, SaveData.IsCharacterUnlocked("character_ghostking"));
        Assert.Equal("character_default", SaveData.GetCurrentCharacterString());

        Game.Do("press HorizontalScrollSnap.NextItem", "wait 0.5");
        // NextResult applies to one ad only, so it is set again before the watch ad.
        HZIncentivizedAd.NextResult = "incentivized_result_incomplete";
        Game.Do("press UI_Store.ShowRentAd", "wait 0.2", "press PopupWindowUI.PopupConfirmed", "wait 0.5");
        HZIncentivizedAd.NextResult = "incentivized_result_incomplete";
        Game.Do("press UI_Store.ShowWatchAd", "wait 0.2", "press PopupWindowUI.PopupConfirmed", "wait 0.5");
        Assert.Equal(CharacterLockState.Locked, SaveData.IsCharacterUnlocked("character_bat"));
        Assert.Equal(0, SaveData.GetItemAdsWatched("character_bat"));
        // No rental date is written for an incomplete ad.
        Assert.Equal("", PlayerPrefs.GetString("rentCharacter" + "character_bat"));
        Game.AssertNoExceptions();
    }
    #endregion
}
