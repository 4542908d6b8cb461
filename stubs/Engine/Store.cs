// Stand-in for Unity IAP (UnityEngine.Purchasing): the products are those given to the ConfigurationBuilder,
// their prices come from a catalogue file of id;price lines named by the setting GAME_CATALOGUE. A purchase
// answers unpaid; only a test's own call (StandInStore.paysForTests) makes it pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IStoreExtension { }
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class FacebookStore { public const string Name = "FacebookStore"; }
    public static class WinRT { public const string Name = "WinRT"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }
    public static class TizenStore { public const string Name = "TizenStore"; }
    public static class SamsungApps { public const string Name = "SamsungApps"; }
    public static class XiaomiMiPay { public const string Name = "XiaomiMiPay"; }
    public static class MoolahAppStore { public const string Name = "MoolahAppStore"; }
    public static class MacAppStore { public const string Name = "MacAppStore"; }

    public class IDs : IEnumerable
    {
        List<string> ids = new List<string>();
        /// <summary>
        /// Store names are dropped, so storeSpecificId is always the product id, whereas in Unity
        /// IAP these ids can differ per store.
        /// </summary>
        public void Add(string id, params string[] stores) => ids.Add(id);
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId => id;
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here, whereas Unity IAP reports whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        public T Configure<T>() where T : IStoreConfiguration => (T)(object)new StandInStore(null);
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            string path = Environment.GetEnvironmentVariable("GAME_CATALOGUE") ?? Path.Combine(AppContext.BaseDirectory, "catalogue.txt");
            // Prices come from the catalogue rather than a store, so "coins;1.99" gives "1.99". A
            // line that does not split into exactly two fields is skipped, an unlisted id gets "",
            // and a repeated id makes ToDictionary throw.
            Dictionary<string, string> prices = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Select(l => l.Split(';')).Where(f => f.Length == 2).ToDictionary(f => f[0], f => f[1]);
            foreach (ProductDefinition definition in builder.products)
                store.products.all.Add(new Product
                {
                    definition = definition,
                    metadata = new ProductMetadata { localizedPriceString = prices.GetValueOrDefault(definition.id, "") },
                    hasReceipt = StandInStore.paid.Contains(definition.id),
                });
            EngineHost.Later(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store's answers: unpaid, unless a test set paysForTests.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
    {
        public static bool paysForTests;
        internal static HashSet<string> paid = new HashSet<string>();
        IStoreListener listener;

        internal StandInStore(IStoreListener listener) { this.listener = listener; }

        public ProductCollection products { get; } = new ProductCollection();
        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
        public void SetPublicKey(string key) { }

        /// <summary>
        /// The answer comes on the next frame and ProcessPurchase's result is ignored, so Pending
        /// never keeps the transaction open as it does in Unity IAP.
        /// </summary>
        public void InitiatePurchase(Product product) => EngineHost.Later(() =>
        {
            if (!paysForTests)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            paid.Add(product.definition.id);
            product.hasReceipt = true;
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        });

        /// <summary>
        /// Answers true without sending restored purchases to ProcessPurchase, which the Apple
        /// store does in Unity IAP before the callback.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => EngineHost.Later(() => callback(true));
    }
}
