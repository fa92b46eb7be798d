using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases, over Unity IAP. Lists the game's products with the store, buys and restores
/// them, and on a paid purchase grants what was bought and hands the product to UAManager's
/// receipt helpers. Prices and the subscription's state are what the store reports.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager instance;

    #region Products
    /// <summary>
    /// Every product id starts with this; store items are it + their store_id
    /// (UI_Store.PurchaseIAP).
    /// </summary>
    public const string ProductPrefix = "ghostpop_";

    /// <summary>
    /// The first-purchase offer (FirstPurchasePackage.PurchaseIAP).
    /// </summary>
    public const string FPPProductID = "ghostpop_fpp";

    /// <summary>
    /// The VIP subscription (GameManager.CheckIfSubscriptionActive): doubled coins, half battery
    /// drain, the subscription characters and torches.
    /// </summary>
    public const string SubscriptionProductID = "ghostpop_subscription";

    /// <summary>
    /// Removes the interstitial ads and the cross-promo panel.
    /// </summary>
    public const string NoAdsProductID = "ghostpop_noads";
    #endregion

    /// <summary>
    /// Set once the store has answered (OnInitialized); null until then.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensions;

    /// <summary>
    /// The purchase in progress and its callers' callbacks.
    /// </summary>
    private string pendingProductId;
    private Action<string> onPurchaseSuccess;
    private Action<string> onPurchaseFailure;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        InitializePurchasing();
    }

    #region Static API
    /// <summary>
    /// Buys a product. _onSuccess gets the product id once the purchase is paid and granted;
    /// _onFailure gets the store's reason otherwise ("PaymentDeclined", "ProductUnavailable", ...).
    /// </summary>
    public static void BuyProduct(string _productId, Action<string> _onSuccess, Action<string> _onFailure)
    {
        if (!IsInitialized())
        {
            _onFailure?.Invoke("store not initialized");
            return;
        }

        instance.pendingProductId = _productId;
        instance.onPurchaseSuccess = _onSuccess;
        instance.onPurchaseFailure = _onFailure;
        instance.storeController.InitiatePurchase(_productId);
    }

    /// <summary>
    /// The product's price as the store shows it (e.g. "$0.99"); empty for a product the store
    /// does not list, or before the store has answered.
    /// </summary>
    public static string GetCostText(string _productId)
    {
        Product product = GetProduct(_productId);
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    /// <summary>
    /// 1 for a listed product, 0 for one the store does not list.
    /// </summary>
    public static int GetProductQuantity(string _productId)
    {
        Product product = GetProduct(_productId);
        return product != null && product.availableToPurchase ? 1 : 0;
    }

    public static bool IsInitialized()
    {
        return instance != null && instance.storeController != null;
    }

    /// <summary>
    /// Asks the store for the products already bought and grants them again (items, no-ads, the
    /// subscription, the first-purchase record).
    /// </summary>
    public static void RestoreTransactions()
    {
        if (!IsInitialized())
        {
            Debug.Log("IAP: restore skipped, store not initialized");
            return;
        }

        instance.storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(
            (_success) => { Debug.Log("IAP: restore finished: " + _success); });
    }

    private static Product GetProduct(string _productId)
    {
        if (!IsInitialized())
        {
            return null;
        }

        return instance.storeController.products.WithID(_productId);
    }
    #endregion

    /// <summary>
    /// True while the store holds a receipt for the subscription (bought and not lapsed); false
    /// before the store has answered.
    /// </summary>
    public bool IsSubscriptionActive(string _productId)
    {
        Product product = GetProduct(_productId);
        return product != null && product.hasReceipt;
    }

    #region Catalogue
    /// <summary>
    /// Lists every product the game sells with Unity IAP and starts its initialisation, which
    /// answers in OnInitialized or OnInitializeFailed: the offer, the subscription, no-ads, and
    /// each character and torch bought by IAP.
    /// </summary>
    private void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(FPPProductID, ProductType.NonConsumable);
        builder.AddProduct(SubscriptionProductID, ProductType.Subscription);
        builder.AddProduct(NoAdsProductID, ProductType.NonConsumable);

        if (DataManager.characterData != null)
        {
            foreach (var item in DataManager.characterData)
            {
                if (item.Value.purchaseType == PurchaseType.IAP)
                {
                    builder.AddProduct(ProductPrefix + item.Value.store_id, ProductType.NonConsumable);
                }
            }
        }

        if (DataManager.torchData != null)
        {
            foreach (var item in DataManager.torchData)
            {
                if (item.Value.purchaseType == PurchaseType.IAP)
                {
                    builder.AddProduct(ProductPrefix + item.Value.store_id, ProductType.NonConsumable);
                }
            }
        }

        UnityPurchasing.Initialize(this, builder);
    }
    #endregion

    #region IStoreListener
    public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
    {
        storeController = _controller;
        storeExtensions = _extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason _error)
    {
        Debug.Log("IAP: store not initialized: " + _error);
    }

    /// <summary>
    /// A paid purchase, or a product the store hands back (a restore): grants it; the purchase in
    /// progress then reports success.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args)
    {
        Product product = _args.purchasedProduct;
        bool restored = product.definition.id != pendingProductId;
        GrantPurchase(product, restored);
        if (!restored)
        {
            EndPurchase(onPurchaseSuccess)?.Invoke(product.definition.id);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason)
    {
        Debug.Log("IAP: " + pendingProductId + " not bought: " + _reason);
        EndPurchase(onPurchaseFailure)?.Invoke(_reason.ToString());
    }

    /// <summary>
    /// Clears the purchase in progress and returns _callback, its caller's callback to call.
    /// </summary>
    private Action<string> EndPurchase(Action<string> _callback)
    {
        pendingProductId = null;
        onPurchaseSuccess = null;
        onPurchaseFailure = null;
        return _callback;
    }
    #endregion

    #region Granting
    /// <summary>
    /// Grants what the product stands for and passes its receipt on. _restored: given back by a
    /// restore. The first-purchase package grants its purchase record ("FppPurchased", which ends
    /// the offer): the game names nothing else in it.
    /// </summary>
    private void GrantPurchase(Product _product, bool _restored)
    {
        string productId = _product.definition.id;
        Debug.Log("IAP: " + (_restored ? "restored " : "bought ") + productId);

        if (productId == FPPProductID)
        {
            SaveData.SetFPPPurchased();
        }
        else if (productId == NoAdsProductID)
        {
            GrantNoAds();
        }
        else if (productId == SubscriptionProductID)
        {
            GrantSubscription(_product);
        }
        else if (productId.StartsWith(ProductPrefix, StringComparison.Ordinal))
        {
            GrantStoreItem(productId.Substring(ProductPrefix.Length), _restored);
        }

        UAManager.ValidateRecipt(_product);
    }

    private void GrantNoAds()
    {
        SaveData.SetNoAds();
        CrossPromoBundleLoader.NoAdsPurchased();
    }

    /// <summary>
    /// Saves the subscription's receipt strings and state, then lets the game pick it up: the coin
    /// and battery bonuses (GameManager) and the subscription items (UI_Store).
    /// </summary>
    private void GrantSubscription(Product _product)
    {
        string productId = _product.definition.id;

        UAManager.SaveSubscriptionProduct(_product);
        UAManager.SendSubscriptionEvent(productId);

        SaveData.SetSubscription(1);

        if (GameManager.Instance != null)
        {
            GameManager.Instance.CheckForSubscription();
        }

        if (UIManager.Instance != null && UIManager.UI_Store != null)
        {
            UIManager.UI_Store.CheckForSubscriptions();
        }
    }

    /// <summary>
    /// Unlocks the character or torch with this store_id. A new purchase goes through the store's
    /// unlock (achievement and analytics included); a restore only unlocks it again.
    /// </summary>
    private void GrantStoreItem(string _storeId, bool _restored)
    {
        if (DataManager.characterData != null && DataManager.characterData.ContainsKey(_storeId))
        {
            if (_restored)
            {
                SaveData.UnlockCharacter(_storeId);
            }
            else
            {
                UI_Store.UnlockCharacter(DataManager.characterData[_storeId]);
            }
        }
        else if (DataManager.torchData != null && DataManager.torchData.ContainsKey(_storeId))
        {
            if (_restored)
            {
                SaveData.UnlockTorch(_storeId);
            }
            else
            {
                UI_Store.UnlockTorch(DataManager.torchData[_storeId]);
            }
        }
        else
        {
            Debug.LogWarning("IAP: no character or torch for product " + ProductPrefix + _storeId);
        }
    }
    #endregion
}
