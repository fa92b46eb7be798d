using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases, over the store's billing service (here the billing stand-in,
/// UnityEngine.Purchasing.StandInStore, which charges nothing and answers "unpaid" unless a test
/// has said the purchase is paid). Lists the game's products with the store, buys and restores
/// them, and on a paid purchase grants what was bought and hands the product to UAManager's
/// receipt helpers.
/// </summary>
public class IAPManager : MonoBehaviour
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

    private const string FPPPrice = "$1.99";
    private const string SubscriptionPrice = "$4.99";
    private const string NoAdsPrice = "$2.99";
    private const string StoreItemPrice = "$0.99";
    #endregion

    private bool initialized = false;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        ListProducts();
        initialized = true;
    }

    #region Static API
    /// <summary>
    /// Buys a product. _onSuccess gets the product id once the purchase is paid and granted;
    /// _onFailure gets the store's reason otherwise ("unpaid", "product unavailable", ...).
    /// </summary>
    public static void BuyProduct(string _productId, Action<string> _onSuccess, Action<string> _onFailure)
    {
        if (!IsInitialized())
        {
            _onFailure?.Invoke("store not initialized");
            return;
        }

        StandInStore.Purchase(_productId,
            (_product) =>
            {
                instance.ProcessPurchase(_product, false);
                _onSuccess?.Invoke(_product.definition.id);
            },
            (_reason) =>
            {
                Debug.Log("IAP: " + _productId + " not bought: " + _reason);
                _onFailure?.Invoke(_reason);
            });
    }

    /// <summary>
    /// The product's price as the store shows it (e.g. "$0.99"); empty for a product the store
    /// does not list.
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
        return GetProduct(_productId) != null ? 1 : 0;
    }

    public static bool IsInitialized()
    {
        return instance != null && instance.initialized;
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

        int restored = 0;
        StandInStore.Restore(
            (_success) => { Debug.Log("IAP: restore finished, " + restored + " product(s) restored"); },
            (_product) =>
            {
                restored++;
                instance.ProcessPurchase(_product, true);
            });
    }

    private static Product GetProduct(string _productId)
    {
        if (!IsInitialized())
        {
            return null;
        }

        return StandInStore.GetProduct(_productId);
    }
    #endregion

    /// <summary>
    /// True while the store reports the subscription as bought and not cancelled.
    /// </summary>
    public bool IsSubscriptionActive(string _productId)
    {
        return StandInStore.IsSubscribed(_productId);
    }

    #region Catalogue
    /// <summary>
    /// Lists with the store every product the game sells that it does not list yet: the offer,
    /// the subscription, no-ads, and each character and torch bought by IAP.
    /// </summary>
    private void ListProducts()
    {
        ListProduct(FPPProductID, ProductType.NonConsumable, FPPPrice);
        ListProduct(SubscriptionProductID, ProductType.Subscription, SubscriptionPrice);
        ListProduct(NoAdsProductID, ProductType.NonConsumable, NoAdsPrice);

        if (DataManager.characterData != null)
        {
            foreach (var item in DataManager.characterData)
            {
                if (item.Value.purchaseType == PurchaseType.IAP)
                {
                    ListProduct(ProductPrefix + item.Value.store_id, ProductType.NonConsumable, StoreItemPrice);
                }
            }
        }

        if (DataManager.torchData != null)
        {
            foreach (var item in DataManager.torchData)
            {
                if (item.Value.purchaseType == PurchaseType.IAP)
                {
                    ListProduct(ProductPrefix + item.Value.store_id, ProductType.NonConsumable, StoreItemPrice);
                }
            }
        }
    }

    private void ListProduct(string _productId, ProductType _type, string _price)
    {
        if (StandInStore.GetProduct(_productId) == null)
        {
            StandInStore.AddProduct(_productId, _type, _price);
        }
    }
    #endregion

    #region Granting
    /// <summary>
    /// Grants what the product stands for and passes its receipt on. _restored: given back by a
    /// restore. The first-purchase package grants its purchase record ("FppPurchased", which ends
    /// the offer): the game names nothing else in it.
    /// </summary>
    private void ProcessPurchase(Product _product, bool _restored)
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
