// Stand-in for the app store's billing service (Google Play billing behind Unity IAP) (third-party), written for
// this project. THIS IS THE BILLING STAND-IN: nothing is ever charged and no store is contacted.
// A purchase FAILS with "unpaid" unless a test's own call has said it is paid: PayNextPurchase() (one purchase)
// or SetPaying(true) (every purchase until SetPaying(false)). Nothing else sets them; by default all are unpaid.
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
        public const string Unpaid = "unpaid";
        public const string Unavailable = "product unavailable";
        public const string AlreadyOwned = "already owned";

        private static readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        // Non-consumables and subscriptions bought (and not cancelled) in this session.
        private static readonly HashSet<string> owned = new HashSet<string>();
        private static int paidAhead;
        private static bool paying;
        private static int orders;

        #region Catalogue
        /// <summary>Lists a product in the store, e.g. AddProduct("coins_small", ProductType.Consumable, "$0.99").</summary>
        public static Product AddProduct(string _id, ProductType _type, string _price, string _currency = "USD", string _title = null)
        {
            var product = new Product(new ProductDefinition(_id, _type), new ProductMetadata(_price, _title ?? _id, "", _currency, ParsePrice(_price)));
            products[_id] = product;
            return product;
        }

        /// <summary>The listed product with that id, or null.</summary>
        public static Product GetProduct(string _id)
        {
            Product product;
            return _id != null && products.TryGetValue(_id, out product) ? product : null;
        }
        #endregion

        #region Test-only switches
        /// <summary>Test-only: the next purchase is paid.</summary>
        public static void PayNextPurchase()
        {
            paidAhead++;
        }

        /// <summary>Test-only: the user cancels the subscription in the store; IsSubscribed turns false.</summary>
        public static void CancelSubscription(string _id)
        {
            owned.Remove(_id);
        }

        /// <summary>Empties the catalogue and ownership, and clears the paying switches.</summary>
        public static void Reset()
        {
            products.Clear();
            owned.Clear();
            paidAhead = 0;
            paying = false;
            orders = 0;
        }
        #endregion

        #region Store calls
        /// <summary>
        /// Buys a product. Calls _onPaid with the product (receipt and transactionID set) when paid, else _onFailed with
        /// "unpaid", "product unavailable" (not listed) or "already owned" (a non-consumable or subscription owned).
        /// </summary>
        public static void Purchase(string _id, Action<Product> _onPaid, Action<string> _onFailed)
        {
            Product product = GetProduct(_id);
            string failure = null;
            if (product == null || !product.availableToPurchase) failure = Unavailable;
            else if (owned.Contains(_id)) failure = AlreadyOwned;
            else if (paidAhead == 0 && !paying) failure = Unpaid;
            if (failure != null)
            {
                Debug.Log("Store: purchase " + _id + " failed: " + failure);
                _onFailed?.Invoke(failure);
                return;
            }

            if (paidAhead > 0) paidAhead--;
            orders++;
            product.transactionID = "GPA.3300-0000-0000-" + orders.ToString("00000", CultureInfo.InvariantCulture);
            product.receipt = Receipt(product);
            if (product.definition.type != ProductType.Consumable) owned.Add(_id);
            Debug.Log("Store: purchase " + _id + " paid " + product.metadata.localizedPriceString);
            _onPaid?.Invoke(product);
        }

        /// <summary>Hands back each owned non-consumable and subscription to _onRestored, then _onDone(true).</summary>
        public static void Restore(Action<bool> _onDone, Action<Product> _onRestored = null)
        {
            Product[] restored = owned.Select(GetProduct).Where(p => p != null).ToArray();
            Debug.Log("Store: restore, " + restored.Length + " product(s)");
            foreach (Product product in restored) _onRestored?.Invoke(product);
            _onDone?.Invoke(true);
        }

        public static bool IsSubscribed(string _id)
        {
            Product product = GetProduct(_id);
            return product != null && product.definition.type == ProductType.Subscription && owned.Contains(_id);
        }
        #endregion

        #region Helpers
        private static string Receipt(Product _product)
        {
            var purchase = new Dictionary<string, object>
            {
                { "orderId", _product.transactionID },
                { "packageName", Application.identifier },
                { "productId", _product.definition.storeSpecificId },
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

        /// <summary>"$4.99" -> 4.99, "4,99 €" -> 4.99; 0 when no number.</summary>
        private static decimal ParsePrice(string _price)
        {
            string digits = new string((_price ?? "").Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray());
            digits = digits.Contains('.') ? digits.Replace(",", "") : digits.Replace(',', '.');
            decimal value;
            return decimal.TryParse(digits, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0m;
        }
        #endregion
    }
}
