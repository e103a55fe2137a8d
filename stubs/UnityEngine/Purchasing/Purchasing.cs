// Stand-in for Unity IAP (UnityEngine.Purchasing). There is no store on this machine and BILLING ANSWERS
// UNPAID: Initialize reports the configured products on a later frame (metadata as the engine's editor
// fake store gives it: "$0.01", "Fake title for <id>"), and every InitiatePurchase ends, on a later frame,
// in OnPurchaseFailed(product, PaymentDeclined), with no receipt. Only a test's own call to
// UnityPurchasing.StandIn.SetPaid(true) makes purchases succeed: the product then gets a Google Play
// style receipt ({"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":..,\"signature\":..}"})
// and goes to ProcessPurchase. Nothing in the game, the host or any setting calls SetPaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId ?? id; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, null, type) { }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled => true;
        public override bool Equals(object obj) => obj is ProductDefinition d && d.id == id;
        public override int GetHashCode() => id == null ? 0 : id.GetHashCode();
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        { localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice; }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        public override string ToString() => definition.id;
    }

    public class ProductCollection
    {
        private readonly List<Product> m_Products;
        internal ProductCollection(List<Product> products) { m_Products = products; }
        public Product WithID(string id) => m_Products.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => m_Products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        public Product[] all => m_Products.ToArray();
        public HashSet<Product> set => new HashSet<Product>(m_Products);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
    public interface IPurchasingModule { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RefreshAppReceipt(Action<string> successCallback, Action errorCallback);
    }
    public interface IGooglePlayStoreExtensions : IStoreExtension { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => s_Instance;
    }

    public class ConfigurationBuilder
    {
        private readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();
        private readonly Dictionary<Type, IStoreConfiguration> m_Configs = new Dictionary<Type, IStoreConfiguration>();
        private ConfigurationBuilder() { }
        /// <summary>
        /// The purchasing modules are ignored in this stub, so every builder leads to the same
        /// local store, whereas in Unity IAP the module decides which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public HashSet<ProductDefinition> products => m_Products;
        public ConfigurationBuilder AddProduct(string id, ProductType type) { m_Products.Add(new ProductDefinition(id, type)); return this; }
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products) { foreach (var p in products) m_Products.Add(p); return this; }
        public T Configure<T>() where T : IStoreConfiguration
        {
            if (!m_Configs.TryGetValue(typeof(T), out var c)) m_Configs[typeof(T)] = c = StandInStore.MakeConfig(typeof(T));
            return (T)c;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Stand-in only, for tests: the billing answer. Unpaid unless a test sets it.</summary>
        public static class StandIn
        {
            public static bool paid { get; private set; }
            public static void SetPaid(bool value) => paid = value;
            /// <summary>Purchases the store was asked for, in order (product ids).</summary>
            public static readonly List<string> requested = new List<string>();
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products.Select(d =>
                new Product(d, new ProductMetadata("$0.01", "Fake title for " + d.id, "Fake description", "USD", 0.01m))).ToList());
            StandInDispatch.Post(() =>
            {
                if (store.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        /// <summary>
        /// ClearTransactionLog does nothing in this stub, unlike Unity IAP, where it empties the
        /// local log of processed transactions.
        /// </summary>
        public static void ClearTransactionLog() { }
    }

    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        private sealed class GoogleConfig : IGooglePlayConfiguration { public string publicKey; public void SetPublicKey(string key) => publicKey = key; }
        internal static IStoreConfiguration MakeConfig(Type t) => t.IsAssignableFrom(typeof(GoogleConfig)) ? new GoogleConfig() : null;

        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;
        private readonly List<Product> m_Pending = new List<Product>();
        private Product m_InFlight;
        internal int Count => m_Products.all.Length;

        internal StandInStore(IStoreListener listener, List<Product> products) { m_Listener = listener; m_Products = new ProductCollection(products); }

        public ProductCollection products => m_Products;
        /// <summary>
        /// The payload string is dropped here before the purchase goes on, unlike Unity IAP, which
        /// hands it to the store along with the purchase.
        /// </summary>
        public void InitiatePurchase(Product product, string payload) => InitiatePurchase(product);
        public void InitiatePurchase(string productId, string payload) => InitiatePurchase(productId);
        public void InitiatePurchase(string productId)
        {
            var p = m_Products.WithID(productId);
            if (p == null) { StandInDispatch.Post(() => m_Listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), null) { availableToPurchase = false }, PurchaseFailureReason.ProductUnavailable)); return; }
            InitiatePurchase(p);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null) return;
            UnityPurchasing.StandIn.requested.Add(product.definition.id);
            if (m_InFlight != null) { StandInDispatch.Post(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
            m_InFlight = product;
            StandInDispatch.Post(() =>
            {
                m_InFlight = null;
                if (!product.availableToPurchase) { m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
                if (!UnityPurchasing.StandIn.paid) { m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                string order = "GPA.STANDIN-" + Guid.NewGuid().ToString("N").Substring(0, 16);
                string json = "{\"orderId\":\"" + order + "\",\"packageName\":\"local.standin\",\"productId\":\"" + product.definition.storeSpecificId
                    + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0,\"purchaseToken\":\"" + Guid.NewGuid().ToString("N") + "\"}";
                string payload = "{\"json\":" + Quote(json) + ",\"signature\":\"\"}";
                product.transactionID = order;
                product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + order + "\",\"Payload\":" + Quote(payload) + "}";
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending && !m_Pending.Contains(product))
                    m_Pending.Add(product);
            });
        }

        public void ConfirmPendingPurchase(Product product) => m_Pending.Remove(product);

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);
        // Nothing was ever bought on this machine: the restore finds nothing.
        public void RestoreTransactions(Action<bool> callback) { if (callback != null) StandInDispatch.Post(() => callback(true)); }
        /// <summary>
        /// RefreshAppReceipt always ends in errorCallback on a later frame and never gives a
        /// receipt, unlike Unity IAP on Apple platforms, which fetches the app receipt and passes
        /// it to successCallback.
        /// </summary>
        public void RefreshAppReceipt(Action<string> successCallback, Action errorCallback) { if (errorCallback != null) StandInDispatch.Post(errorCallback); }

        private static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
