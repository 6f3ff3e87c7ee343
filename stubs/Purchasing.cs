// Stand-in for Unity IAP's UnityEngine.Purchasing: takes no payment, refuses every purchase as unpaid, prints what it is asked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, Unknown }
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
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }
        internal Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        readonly Dictionary<string, Product> _byId = new Dictionary<string, Product>();
        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions)
            {
                _byId[d.id] = new Product(d);
            }
        }
        public Product WithID(string id) => id != null && _byId.TryGetValue(id, out Product p) ? p : null;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
        /// <summary>
        /// The product type is ignored, so consumables and non-consumables are treated alike.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only a test sets this: when on, purchases complete as if paid. Off, every purchase is refused.
        public static bool TestCompletesPurchases;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[Store] initialise with " + builder._products.Count + " product(s)");
            StandInStore store = new StandInStore(listener, new ProductCollection(builder._products));
            // Calls OnInitialized before returning and never OnInitializeFailed; Unity IAP
            // initialises asynchronously and can fail.
            listener.OnInitialized(store, store);
        }
    }

    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Purchases completed in this process; a restore hands back only these.
        static readonly HashSet<string> _completed = new HashSet<string>();
        readonly IStoreListener _listener;

        public ProductCollection products { get; }

        public StandInStore(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        public void InitiatePurchase(Product product)
        {
            string id = product?.definition.id;
            if (products.WithID(id) == null)
            {
                Debug.Log("[Store] purchase of " + id + " refused: unknown product");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!UnityPurchasing.TestCompletesPurchases)
            {
                Debug.Log("[Store] purchase of " + id + " refused: unpaid");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Debug.Log("[Store] purchase of " + id + " completed (test switch on)");
            _completed.Add(id);
            // The listener's return value is ignored, so a Pending result does not keep the
            // purchase pending as it does in Unity IAP.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Store] restore purchases");
            foreach (string id in new List<string>(_completed))
            {
                Product product = products.WithID(id);
                if (product != null)
                {
                    Debug.Log("[Store] restored " + id);
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            // Always reports success to the callback.
            callback(true);
        }
    }
}
