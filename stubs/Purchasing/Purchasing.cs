// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the game's products and answers unpaid.
// InitiatePurchase reports OnPurchaseFailed on a later frame and never ProcessPurchase.
// FOR TESTS ONLY: StandardPurchasingModule.TestAnswerPaid = true makes InitiatePurchase answer paid instead:
// ProcessPurchase on a later frame, with a receipt that this stand-in issued. Nothing else sets it.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    /// <summary>
    /// This enum has no members here, and Initialize always answers with OnInitialized, whereas
    /// Unity IAP calls OnInitializeFailed with a reason when the store cannot start.
    /// </summary>
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PurchasingUnavailable }
    public enum PurchaseProcessingResult { Complete }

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

    public class StandardPurchasingModule
    {
        // For tests only: when true, purchases are answered paid (see the top of this file).
        public static bool TestAnswerPaid;

        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; }
        public string storeSpecificId { get; }
    }

    // The stand-in store knows no prices: the strings stay empty, so the game shows its own.
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// This is always true here; in Unity IAP it depends on what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();
        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions) all.Add(new Product(d));
        }

        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // OnInitialized comes on the next frame, as the store answers asynchronously.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, new ProductCollection(builder.definitions));
            LaterRunner.Later(() => listener.OnInitialized(store, store));
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!StandardPurchasingModule.TestAnswerPaid)
            {
                LaterRunner.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
                return;
            }
            LaterRunner.Later(() =>
            {
                product.receipt = Security.StandInReceipts.Issue(product.definition.id);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        // Nothing was ever paid here, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) => LaterRunner.Later(() => callback(true));
    }

}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public static class Obfuscator
    {
        // Decodes nothing: the data stays as it is.
        public static byte[] DeObfuscate(byte[] data, int[] order, int key) => data;
    }

    public class CrossPlatformValidator
    {
        readonly string appBundleId;

        // The keys are not read: only receipts that the stand-in store issued are valid.
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            this.appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            StandInReceipts.Issued issued = StandInReceipts.Find(unityIAPReceipt)
                ?? throw new IAPSecurityException("The receipt was not issued by the store.");
            if (issued.bundleId != appBundleId)
                throw new IAPSecurityException("The receipt belongs to " + issued.bundleId + ", not " + appBundleId + ".");
            return new IPurchaseReceipt[] { issued };
        }
    }

    // The receipts the stand-in store issued, by transaction id.
    internal static class StandInReceipts
    {
        const string Store = "StandInStore";
        static readonly Dictionary<string, Issued> issued = new Dictionary<string, Issued>();
        static int lastTransaction;

        internal class Issued : IPurchaseReceipt
        {
            public string productID { get; set; }
            public DateTime purchaseDate { get; set; }
            public string transactionID { get; set; }
            public string bundleId;
        }

        internal static string Issue(string productId)
        {
            var r = new Issued
            {
                productID = productId,
                purchaseDate = DateTime.UtcNow,
                transactionID = "standin." + (++lastTransaction) + "." + Guid.NewGuid().ToString("N"),
                bundleId = Application.identifier,
            };
            issued[r.transactionID] = r;
            // The receipt has the Store, TransactionID and Payload fields of a Unity IAP receipt,
            // but its payload is only the product id, where Unity IAP puts the store's own receipt
            // data.
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["Store"] = Store, ["TransactionID"] = r.transactionID, ["Payload"] = productId,
            });
        }

        internal static Issued Find(string receipt)
        {
            if (string.IsNullOrEmpty(receipt)) return null;
            try
            {
                var fields = JsonSerializer.Deserialize<Dictionary<string, string>>(receipt);
                if (fields == null || !fields.TryGetValue("Store", out string store) || store != Store) return null;
                if (!fields.TryGetValue("TransactionID", out string id) || id == null) return null;
                if (!issued.TryGetValue(id, out Issued r)) return null;
                return fields.TryGetValue("Payload", out string product) && product == r.productID ? r : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
