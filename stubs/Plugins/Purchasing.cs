// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): the app store.
// It answers UNPAID: initialization succeeds with the configured products, and every purchase
// fails (OnPurchaseFailed, PaymentDeclined) unless a test's own call sets
// UnityPurchasing.standInPays to true, when it is paid (ProcessPurchase). The switch is off by
// default and nothing else (no setting, no environment variable) turns it on. Answers come on the
// next frame, as the store's do. Unity IAP itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToList(); }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The billing switch: false (the default) means every purchase fails; only a
        /// test's own code sets it.</summary>
        public static bool standInPays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products.Select(d => new Product(d)));
            Loop.Post(() => listener.OnInitialized(store, store));
        }
    }

    sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, IEnumerable<Product> list)
        {
            this.listener = listener;
            products = new ProductCollection(list);
        }

        public void InitiatePurchase(Product product)
        {
            bool pays = UnityPurchasing.standInPays;
            Debug.Log("Store: purchase of " + product.definition.id + (pays ? " paid" : " declined (unpaid)"));
            Loop.Post(() =>
            {
                if (pays)
                {
                    product.transactionID = Guid.NewGuid().ToString("N");
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

        /// <summary>Nothing was bought before, so nothing is restored.</summary>
        public void RestoreTransactions(Action<bool> callback) { Loop.Post(() => callback?.Invoke(true)); }
    }
}

// Imported by the game's store code without naming a type from it.
namespace UnityEngine.Purchasing.Security { static class Placeholder { } }
