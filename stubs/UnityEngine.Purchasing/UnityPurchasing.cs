// Stand-in for Unity IAP's purchasing API (UnityPurchasing, ConfigurationBuilder, StandardPurchasingModule,
// IStoreListener, IStoreController, IExtensionProvider, the Google Play store extension, the purchase event and reasons)
// (third-party), written for this project. The store behind it is the billing stand-in, StandInStore.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { ProductUnavailable, DuplicateTransaction, PaymentDeclined }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product _product)
        {
            purchasedProduct = _product;
        }

        public Product purchasedProduct { get; }
    }

    /// <summary>The game's side of the store: told when initialisation ends and how each purchase ends.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
        void OnInitializeFailed(InitializationFailureReason _error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args);
        void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        /// <summary>Starts a purchase; the listener's ProcessPurchase or OnPurchaseFailed tells how it ended.</summary>
        void InitiatePurchase(string _productId);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        /// <summary>Hands each owned product to the listener's ProcessPurchase, then calls _callback.</summary>
        void RestoreTransactions(Action<bool> _callback);
    }

    /// <summary>The store module (here Google Play, the platform's store).</summary>
    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    /// <summary>The products the game sells, by id and type.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule _module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string _id, ProductType _type)
        {
            products.Add(new ProductDefinition(_id, _type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Asks the store for the builder's products; the listener hears the answer a frame or more later.</summary>
        public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
        {
            StandInStore.Initialize(_listener, _builder.products);
        }
    }
}
