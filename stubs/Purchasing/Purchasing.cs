// Stand-in for Unity IAP (UnityEngine.Purchasing), written for this project: no store or billing here.
// Initialize answers on a later frame with the configured products; the store answers unpaid
// (purchase -> OnPurchaseFailed, Apple restore -> false) unless a test makes it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    // The stand-in never fails to initialize, so it never picks a value of this type.
    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        DuplicateTransaction
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// The module argument is ignored and a fresh builder is returned, whereas in Unity IAP the
        /// modules decide which stores the configuration targets.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        internal ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> all) { this.all = all; }

        // null when no product has that id.
        public Product WithID(string id)
        {
            foreach (Product p in all)
            {
                if (p.definition.id == id) return p;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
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

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        // Set by the host: only a test's own call (Host.MakeStorePayForTest) makes the store pay.
        internal static bool hostPays;
        internal static Dictionary<string, string> hostPrices = new Dictionary<string, string>();

        internal const string DefaultPrice = "$0.99";

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> all = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                string price;
                if (!hostPrices.TryGetValue(definition.id, out price) || price == null) price = DefaultPrice;
                // Every product is marked available to purchase without any store being asked,
                // unlike Unity IAP, where the store reports which products it offers.
                all.Add(new Product(definition, new ProductMetadata(price), true));
            }
            Store store = new Store(listener, new ProductCollection(all));
            Engine.Later(() => listener.OnInitialized(store, store));
        }

        internal static void ResetForHost()
        {
            hostPays = false;
            hostPrices.Clear();
        }
    }

    // The controller, extension provider and Apple extensions handed to the listener.
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        /// <summary>
        /// This set is held per Store, so each Initialize starts with nothing owned, whereas a real
        /// store keeps what the user already bought across initializations.
        /// </summary>
        private readonly HashSet<string> ownedNonConsumables = new HashSet<string>();

        internal Store(IStoreListener listener, ProductCollection collection)
        {
            this.listener = listener;
            this.collection = collection;
        }

        public ProductCollection products { get { return collection; } }

        // Answers on a later frame: unpaid -> OnPurchaseFailed(PaymentDeclined); paid -> ProcessPurchase,
        // or OnPurchaseFailed(DuplicateTransaction) for a non-consumable this store already sold.
        public void InitiatePurchase(Product product)
        {
            bool pays = UnityPurchasing.hostPays;
            Engine.Later(() =>
            {
                if (!pays)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else if (product.definition.type == ProductType.NonConsumable && ownedNonConsumables.Contains(product.definition.id))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                }
                else
                {
                    if (product.definition.type == ProductType.NonConsumable) ownedNonConsumables.Add(product.definition.id);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }

        public T GetExtension<T>()
        {
            // The only extension here is Apple's (restore); any other reads as absent.
            if (typeof(T) == typeof(IAppleExtensions)) return (T)(object)this;
            return default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            bool pays = UnityPurchasing.hostPays;
            // Only the paid flag is passed back, whereas Unity IAP's Apple restore also sends each
            // restored purchase through ProcessPurchase, which never happens here.
            if (callback != null) Engine.Later(() => callback(pays));
        }
    }
}
