// Stand-in for Unity IAP's product types (Product, ProductDefinition, ProductType, ProductMetadata, ProductCollection)
// (third-party), written for this project. Products come from the billing stand-in, StandInStore.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable, Subscription }

    public class ProductDefinition
    {
        internal ProductDefinition(string _id, ProductType _type)
        {
            id = _id;
            type = _type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string _priceString, string _currencyCode)
        {
            localizedPriceString = _priceString;
            isoCurrencyCode = _currencyCode;
        }

        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition _definition, ProductMetadata _metadata, bool _available)
        {
            definition = _definition;
            metadata = _metadata;
            availableToPurchase = _available;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>False for a product the store does not list.</summary>
        public bool availableToPurchase { get; }
        /// <summary>The store's receipt (Unity IAP's JSON wrapper) while the product is owned, else null.</summary>
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        public string transactionID { get; internal set; }
    }

    /// <summary>The products the game listed with its ConfigurationBuilder, as the store answered for them.</summary>
    public class ProductCollection
    {
        internal readonly List<Product> all;

        internal ProductCollection(List<Product> _all)
        {
            all = _all;
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string _id)
        {
            return all.FirstOrDefault(p => p.definition.id == _id);
        }
    }
}
