// Stand-in for Unity IAP (UnityEngine.Purchasing): no store. It answers unpaid: every purchase
// fails and a restore restores nothing, unless a test's own call (PayNextPurchase) makes the next
// purchase paid; a restore replays the non-consumables paid so far. Prices exist only when a test
// sets them (SetPrice).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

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
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> ids = new Dictionary<string, ProductType>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { ids[id] = type; return this; }
    }

    public class ProductDefinition { public string id; public ProductType type; }
    /// <summary>
    /// The currency here is always "USD" and localizedPrice stays 0, whereas the real store fills
    /// both from the player's storefront.
    /// </summary>
    public class ProductMetadata { public string localizedPriceString; public decimal localizedPrice; public string isoCurrencyCode = "USD"; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public string transactionID;
        public string receipt;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        static int paidPurchases;
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        /// <summary>The receipts of the non-consumables paid so far, by product id: the store's account.</summary>
        static readonly Dictionary<string, string> owned = new Dictionary<string, string>();

        /// <summary>A test's call: the next purchase is paid.</summary>
        public static void PayNextPurchase() { paidPurchases++; }
        /// <summary>A test's call: the store's localized price of a product.</summary>
        public static void SetPrice(string productId, string price) { prices[productId] = price; }
        public static void ResetStandIn() { paidPurchases = 0; prices.Clear(); owned.Clear(); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener };
            foreach (var id in builder.ids)
            {
                Product p = new Product { definition = new ProductDefinition { id = id.Key, type = id.Value } };
                prices.TryGetValue(id.Key, out p.metadata.localizedPriceString);
                store.products.all.Add(p);
            }
            // This stub calls OnInitialized synchronously inside Initialize, whereas Unity IAP
            // answers later. With the real store, IapControl's storeController stays null for a
            // while after Init, and Buy answers false during that time.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            int orders;

            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                if (p == null || paidPurchases == 0)
                {
                    Engine.Log("store: purchase of " + productId + " declined");
                    listener.OnPurchaseFailed(p, p == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                paidPurchases--;
                p.transactionID = "GPA.stand-in." + (++orders);
                JsonData signed = new JsonData();
                signed["orderId"] = p.transactionID;
                signed["productId"] = productId;
                JsonData payload = new JsonData();
                payload["json"] = signed.ToJson();
                payload["signature"] = "stand-in-signature";
                JsonData receipt = new JsonData();
                receipt["Store"] = "GooglePlay";
                receipt["TransactionID"] = p.transactionID;
                receipt["Payload"] = payload.ToJson();
                p.receipt = receipt.ToJson();
                if (p.definition.type == ProductType.NonConsumable) owned[productId] = p.receipt;
                Engine.Log("store: purchase of " + productId + " paid");
                listener.ProcessPurchase(new PurchaseEventArgs(p));
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>Replays each non-consumable paid so far through ProcessPurchase, then reports the end.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product p in products.all.Where(p => owned.ContainsKey(p.definition.id)))
                {
                    p.receipt = owned[p.definition.id];
                    Engine.Log("store: " + p.definition.id + " restored");
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
                callback(true);
            }
        }
    }
}
