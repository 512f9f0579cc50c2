// Stand-in for Unity IAP (UnityEngine.Purchasing, the IStoreListener API). The store answers unpaid: a purchase
// ends in OnPurchaseFailed, never in ProcessPurchase, and a restore hands back only what a test's paid purchase
// left owned, then reports done. Only a test's own call (StoreStandIn.AnswerPaid) makes it answer paid. Titles,
// descriptions and prices come from the files of store-catalogue/, as a real store holds them; a product missing
// from it is not available to purchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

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
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition { id = id, type = type }); return this; }
        /// <summary>
        /// The store-specific IDs are dropped, so the catalogue is searched by the product's own id
        /// only, where Unity IAP hands the store the mapped ID.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { return AddProduct(id, type); }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The listener is told it is initialized before this call returns, and
            // OnInitializeFailed is never called, even when no product is listed, where Unity IAP
            // answers later and fails with NoProductsAvailable in that case.
            StoreStandIn store = new StoreStandIn(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store itself: the controller and its extensions.</summary>
    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        class CatalogueEntry
        {
            public string title = "";
            public string description = "";
            public string price = "";
        }

        static bool paid;
        /// <summary>What the store has sold, by product ID; a restore hands these back.</summary>
        public static readonly HashSet<string> owned = new HashSet<string>();

        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();

        /// <summary>For a test's own use only: the store answers purchases as paid from now on.</summary>
        public static void AnswerPaid(bool answerPaid) { paid = answerPaid; }

        internal StoreStandIn(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            Dictionary<string, CatalogueEntry> catalogue = new Dictionary<string, CatalogueEntry>();
            string folder = Path.Combine(AppContext.BaseDirectory, "store-catalogue");
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.json"))
                    foreach (KeyValuePair<string, CatalogueEntry> entry in JsonConvert.DeserializeObject<Dictionary<string, CatalogueEntry>>(File.ReadAllText(file)))
                        catalogue[entry.Key] = entry.Value;
            foreach (ProductDefinition d in definitions)
            {
                CatalogueEntry entry;
                bool listed = catalogue.TryGetValue(d.id, out entry);
                if (!listed) entry = new CatalogueEntry();
                decimal price;
                decimal.TryParse(entry.price.TrimStart('$'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out price);
                collection.all.Add(new Product
                {
                    definition = d,
                    availableToPurchase = listed,
                    metadata = new ProductMetadata { localizedTitle = entry.title, localizedDescription = entry.description, localizedPrice = price }
                });
            }
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            // availableToPurchase is not checked, so once AnswerPaid(true) is set a product
            // missing from the catalogue is sold too, where Unity IAP fails it with
            // ProductUnavailable.
            if (!paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            owned.Add(product.definition.id);
            // The PurchaseProcessingResult is ignored, so a Pending answer is never sent again,
            // where Unity IAP keeps the transaction open and delivers it again later.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product p in collection.all.Where(p => owned.Contains(p.definition.id)).ToList())
                listener.ProcessPurchase(new PurchaseEventArgs(p));
            callback(true);
        }
    }
}
