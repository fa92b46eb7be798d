// Stand-in for the app store's billing service (Google Play billing behind Unity IAP) (third-party), written for
// this project. THIS IS THE BILLING STAND-IN: nothing is ever charged and no store is contacted.
// The store lists its own products and prices (listing, below); UnityPurchasing.Initialize is answered a frame later.
// A purchase FAILS with PaymentDeclined ("unpaid") unless a test's own call has said it is paid: PayNextPurchase()
// (one purchase). Nothing else sets it; by default every purchase is unpaid.
// A paid purchase gets a Google-format receipt: {"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":..,\"signature\":..}"}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        // The products the store sells, with their prices, as set up in the store's console.
        private static readonly Dictionary<string, string> listing = new Dictionary<string, string>
        {
            { "ghostpop_fpp", "$1.99" },
            { "ghostpop_subscription", "$4.99" },
            { "ghostpop_noads", "$2.99" },
            { "ghostpop_character_vampire", "$0.99" },
            { "ghostpop_torch_uranium", "$0.99" },
        };

        private static Controller controller;
        private static int paidAhead;
        private static int orders;

        #region Test-only switches
        /// <summary>Test-only: the next purchase is paid.</summary>
        public static void PayNextPurchase()
        {
            paidAhead++;
        }

        /// <summary>Test-only: the user cancels the subscription in the store; the product loses its receipt.</summary>
        public static void CancelSubscription(string _id)
        {
            Product product = controller?.products.WithID(_id);
            if (product != null) product.receipt = null;
        }

        /// <summary>Forgets the game's products and the paying switch.</summary>
        public static void Reset()
        {
            controller = null;
            paidAhead = 0;
            orders = 0;
        }
        #endregion

        #region Store calls
        /// <summary>
        /// Answers for each product the game lists (unlisted ones are unavailable, with no price) and, in a later frame,
        /// hands the listener the controller, or NoProductsAvailable when the store sells none of them.
        /// </summary>
        internal static void Initialize(IStoreListener _listener, List<ProductDefinition> _definitions)
        {
            var products = _definitions.Select(d => listing.TryGetValue(d.id, out string price)
                ? new Product(d, new ProductMetadata(price, "USD"), true)
                : new Product(d, new ProductMetadata("", ""), false)).ToList();
            StandIn.Scheduler.NextFrame(() =>
            {
                int available = products.Count(p => p.availableToPurchase);
                Debug.Log("Store: initialised, " + available + " of " + products.Count + " product(s) available");
                if (available == 0)
                {
                    _listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                controller = new Controller(_listener, new ProductCollection(products));
                _listener.OnInitialized(controller, controller);
            });
        }

        private sealed class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            private readonly IStoreListener listener;

            public Controller(IStoreListener _listener, ProductCollection _products)
            {
                listener = _listener;
                products = _products;
            }

            public ProductCollection products { get; }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(IStoreExtension)this;
            }

            /// <summary>
            /// Fails with ProductUnavailable (not listed), DuplicateTransaction (owned: it has a receipt) or
            /// PaymentDeclined (unpaid); a paid purchase gets its receipt and goes to ProcessPurchase.
            /// </summary>
            public void InitiatePurchase(string _productId)
            {
                Product product = products.WithID(_productId);
                PurchaseFailureReason? failure = null;
                if (product == null || !product.availableToPurchase) failure = PurchaseFailureReason.ProductUnavailable;
                else if (product.hasReceipt) failure = PurchaseFailureReason.DuplicateTransaction;
                else if (paidAhead == 0) failure = PurchaseFailureReason.PaymentDeclined;
                if (failure != null)
                {
                    Debug.Log("Store: purchase " + _productId + " failed: " + failure);
                    listener.OnPurchaseFailed(product, failure.Value);
                    return;
                }

                paidAhead--;
                orders++;
                product.transactionID = "GPA.3300-0000-0000-" + orders.ToString("00000", CultureInfo.InvariantCulture);
                product.receipt = Receipt(product);
                Debug.Log("Store: purchase " + _productId + " paid " + product.metadata.localizedPriceString);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public void RestoreTransactions(Action<bool> _callback)
            {
                Product[] owned = products.all.Where(p => p.hasReceipt).ToArray();
                Debug.Log("Store: restore, " + owned.Length + " product(s)");
                foreach (Product product in owned) listener.ProcessPurchase(new PurchaseEventArgs(product));
                _callback?.Invoke(true);
            }
        }
        #endregion

        #region Helpers
        private static string Receipt(Product _product)
        {
            var purchase = new Dictionary<string, object>
            {
                { "orderId", _product.transactionID },
                { "packageName", Application.identifier },
                { "productId", _product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", "standin." + _product.transactionID },
                { "autoRenewing", _product.definition.type == ProductType.Subscription },
            };
            string json = MiniJson.JsonEncode(purchase);
            // Not Google's RSA signature: a digest of the purchase JSON, so the field is real data of the right shape.
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            string payload = MiniJson.JsonEncode(new Dictionary<string, object> { { "json", json }, { "signature", signature } });
            return MiniJson.JsonEncode(new Dictionary<string, object>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", _product.transactionID },
                { "Payload", payload },
            });
        }
        #endregion
    }
}
