// Stand-in for the Unity IAP billing service. It answers unpaid: a purchase fails and a restore
// finds nothing, each a second after the call. Only a test's own call to PayForTests makes a
// purchase go through (the product is then owned and a restore finds it).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { productIds.Add(id); return this; }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static readonly HashSet<string> owned = new HashSet<string>();
        static bool pays;

        // For a test's own use only: the next purchases go through.
        public static void PayForTests(bool pay) { pays = pay; if (!pay) owned.Clear(); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (string id in builder.productIds)
                store.products.all.Add(new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPriceString = "$1.99" } });
            // OnInitialized is called at once, inside Initialize, whereas Unity IAP reports
            // initialization later, once the store has answered.
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener listener) { this.listener = listener; }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                Debug.Log("Store: purchase of " + productId + " started");
                Engine.After(1f, () =>
                {
                    if (pays && product != null)
                    {
                        owned.Add(productId);
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.After(1f, () =>
                {
                    foreach (Product product in products.all)
                        if (owned.Contains(product.definition.id)) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    // The restore always reports success here, whereas Unity IAP passes false to
                    // the callback when the restore fails.
                    callback(true);
                });
            }
        }
    }
}
