// Stand-in for Unity IAP (UnityEngine.Purchasing), not rebuilt: a billing stand-in that never takes
// payment by itself. UnityPurchasing.Initialize reports the products added to the
// ConfigurationBuilder through IStoreListener.OnInitialized on a later frame. Every InitiatePurchase
// answers unpaid on a later frame (OnPurchaseFailed with UserCancelled), and logs it.
// The one way to a paid purchase is a test's own call to StandInStore.PayNextPurchaseForTest():
// the next InitiatePurchase then gives the product a Google Play shaped receipt and calls
// ProcessPurchase. That switch is a private field set only by that method; no setting,
// environment variable, start option or other class sets it.
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }
    public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    /// <summary>Store-specific ids of one product: store name to the id in that store.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string store in stores) byStore[store] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        internal string For(string store, string fallback) { string id; return byStore.TryGetValue(store, out id) ? id : fallback; }
    }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly ProductType type;
        internal readonly string storeSpecificId;
        internal ProductDefinition(string id, ProductType type, string storeSpecificId) { this.id = id; this.type = type; this.storeSpecificId = storeSpecificId; }
    }

    public class ProductMetadata
    {
        // The stand-in knows no prices, so the shown price is a plain placeholder.
        public readonly string localizedPriceString = "-";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get { return true; } }
        /// <summary>Null until a (test-paid) purchase gives it a receipt.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(List<Product> all) { this.all = all; }
        /// <summary>The product with this id, or null when the store has none.</summary>
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type, storeIDs == null ? id : storeIDs.For(GooglePlay.Name, id)));
            return this;
        }

        public T Configure<T>()
        {
            if (googlePlay is T config) return config;
            throw new NotSupportedException("The stand-in store has no " + typeof(T).Name);
        }

        sealed class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key) { Debug.Log("[Purchasing] SetPublicKey (" + (key ?? "").Length + " chars)"); }
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandInStore.Controller(listener, builder.products.ConvertAll(d => new Product(d)));
            Debug.Log("[Purchasing] Initialize: " + builder.products.Count + " products");
            StandInStore.Later(() => listener.OnInitialized(controller, controller));
        }

        public static void ClearTransactionLog() { Debug.Log("[Purchasing] ClearTransactionLog"); }
    }

    public static class StandInStore
    {
        static bool payNextPurchase;
        static int orders;

        /// <summary>FOR TESTS ONLY: the next InitiatePurchase is paid (receipt and ProcessPurchase)
        /// instead of answered unpaid. Nothing else sets this.</summary>
        public static void PayNextPurchaseForTest()
        {
            payNextPurchase = true;
            Debug.Log("[Purchasing] test: the next purchase will be paid");
        }

        internal sealed class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            internal Controller(IStoreListener listener, List<Product> all) { this.listener = listener; products = new ProductCollection(all); }
            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                bool paid = payNextPurchase;
                payNextPurchase = false;
                string id = product.definition.id;
                Debug.Log("[Purchasing] InitiatePurchase " + id);
                Later(() =>
                {
                    if (!paid)
                    {
                        Debug.Log("[Purchasing] " + id + " not paid (billing stand-in): " + PurchaseFailureReason.UserCancelled);
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                        return;
                    }
                    product.receipt = GooglePlayReceipt(product);
                    Debug.Log("[Purchasing] " + id + " paid (test): ProcessPurchase");
                    Debug.Log("[Purchasing] ProcessPurchase " + id + " -> " + listener.ProcessPurchase(new PurchaseEventArgs(product)));
                });
            }
        }

        // {"Store":"GooglePlay","TransactionID":token,"Payload":"{\"json\":\"{...}\",\"signature\":\"...\"}"}
        static string GooglePlayReceipt(Product product)
        {
            string token = Guid.NewGuid().ToString("N");
            var json = new JsonData();
            json["orderId"] = "STANDIN." + (++orders);
            json["productId"] = product.definition.storeSpecificId;
            json["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            json["purchaseState"] = 0;
            json["purchaseToken"] = token;
            var payload = new JsonData();
            payload["json"] = json.ToJson();
            payload["signature"] = "STANDIN-UNSIGNED";
            var receipt = new JsonData();
            receipt["Store"] = GooglePlay.Name;
            receipt["TransactionID"] = token;
            receipt["Payload"] = payload.ToJson();
            return receipt.ToJson();
        }

        // Runs an action on a later frame, from a coroutine on a hidden object kept across scenes.
        sealed class Runner : MonoBehaviour { }
        static Runner runner;

        internal static void Later(Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("[StandInStore]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(NextFrame(action));
        }

        static IEnumerator NextFrame(Action action) { yield return null; action(); }
    }
}
