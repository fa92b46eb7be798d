// Stand-in for Unity IAP's product types (Product, ProductDefinition, ProductType, ProductMetadata) (third-party),
// written for this project. Products come from the billing stand-in, StandInStore.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class ProductDefinition
    {
        public ProductDefinition(string _id, string _storeSpecificId, ProductType _type)
        {
            id = _id;
            storeSpecificId = _storeSpecificId ?? _id;
            type = _type;
        }

        public ProductDefinition(string _id, ProductType _type) : this(_id, _id, _type) { }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string _priceString, string _title, string _description, string _currencyCode, decimal _localizedPrice)
        {
            localizedPriceString = _priceString;
            localizedTitle = _title;
            localizedDescription = _description;
            isoCurrencyCode = _currencyCode;
            localizedPrice = _localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        public Product(ProductDefinition _definition, ProductMetadata _metadata)
        {
            definition = _definition;
            metadata = _metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; internal set; }
        /// <summary>The store's receipt of the last purchase (Unity IAP's JSON wrapper), null before any.</summary>
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }
}
