// Stand-in for the app store (Unity IAP, UnityEngine.Purchasing): every purchase is declined and a restore finds nothing, unless a test marked the product paid with StoreStandIn.MarkPaid(id); paid marks are cleared on each UnityEngine.Engine.Restarted.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(id));
            Debug.Log("[Store] product registered: " + id + " (" + type + ")");
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        internal ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        internal Product(string id) { definition = new ProductDefinition(id); }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;
        internal ProductCollection(List<Product> products) { _products = products; }

        public Product WithID(string id) { return _products.Find(p => p.definition.id == id); }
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
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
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

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[Store] initialized with " + builder.Products.Count + " product(s)");
            StandInStore store = new StandInStore(listener, builder.Products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// Test-only control of the stand-in store: which products count as paid.
    /// </summary>
    public static class StoreStandIn
    {
        private static readonly HashSet<string> _paid = new HashSet<string>();

        static StoreStandIn()
        {
            Engine.Restarted += () => _paid.Clear();
        }

        public static void MarkPaid(string productId)
        {
            _paid.Add(productId);
            Debug.Log("[Store] marked paid: " + productId);
        }

        internal static bool IsPaid(string productId) { return _paid.Contains(productId); }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;
        private readonly List<Product> _products;

        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, List<Product> products)
        {
            _listener = listener;
            _products = products;
            this.products = new ProductCollection(products);
        }

        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            if (StoreStandIn.IsPaid(id))
            {
                Debug.Log("[Store] purchase paid: " + id);
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                Debug.Log("[Store] purchase declined, not paid: " + id);
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            List<Product> paid = _products.FindAll(p => StoreStandIn.IsPaid(p.definition.id));
            Debug.Log("[Store] restore found " + paid.Count + " purchase(s)");
            foreach (Product product in paid)
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (callback != null)
                callback(true);
        }
    }
}
