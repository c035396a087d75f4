// Stands in for Unity IAP (UnityEngine.Purchasing) and the store behind it: products priced by the host;
// purchases are declined unless a test pays, then delivered with a receipt this store issued.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            // The type is dropped, while Unity IAP's ProductDefinition keeps it.
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Only the price string is filled, from BillingHost, and it is empty when no price was
            // set for the id.
            metadata = new ProductMetadata { localizedPriceString = BillingHost.Price(definition.id) };
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> All = new List<Product>();

        public Product WithID(string id)
        {
            return All.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls OnInitialized before returning and never calls OnInitializeFailed, while Unity IAP
        /// initializes asynchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            BillingStore store = new BillingStore(listener);
            foreach (ProductDefinition definition in builder.Products)
            {
                store.products.All.Add(new Product(definition));
            }
            Debug.Log("IAP store: initialized with " + store.products.All.Count + " products");
            listener.OnInitialized(store, store);
        }
    }

    public static class BillingHost
    {
        internal sealed class Sale
        {
            public string ProductId, TransactionID, Receipt;
        }

        internal static readonly List<Sale> Sales = new List<Sale>();

        private static readonly Dictionary<string, string> _prices = new Dictionary<string, string>();

        public static bool Pays { get; set; }

        public static void SetPrice(string productId, string price)
        {
            _prices[productId] = price;
        }

        internal static string Price(string productId)
        {
            return _prices.TryGetValue(productId, out string price) ? price : string.Empty;
        }

        /// <summary>
        /// Builds Unity IAP's unified receipt JSON (Store, TransactionID, Payload) around a Google
        /// Play payload of json and signature. Sale 3, say, gets orderId GPA.3 and token.3, and its
        /// quotes are escaped twice by the nested Quote calls.
        /// </summary>
        internal static Sale Sell(string productId)
        {
            int n = Sales.Count + 1;
            string id = "GPA." + n;
            string json = "{\"orderId\":\"" + id + "\",\"packageName\":\"" + Application.identifier
                + "\",\"productId\":\"" + productId + "\",\"purchaseToken\":\"token." + n + "\"}";
            string payload = "{\"json\":" + Quote(json) + ",\"signature\":\"stand-in." + n + "\"}";
            Sale sale = new Sale
            {
                ProductId = productId,
                TransactionID = id,
                Receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + id + "\",\"Payload\":" + Quote(payload) + "}"
            };
            Sales.Add(sale);
            return sale;
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        [RuntimeInitializeOnLoadMethod]
        private static void ResetState()
        {
            Pays = false;
            Sales.Clear();
            _prices.Clear();
        }
    }

    internal class BillingStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;

        public BillingStore(IStoreListener listener)
        {
            _listener = listener;
            products = new ProductCollection();
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            // Declines every purchase while Pays is false; an unknown id fails with
            // ProductUnavailable.
            if (product == null || !BillingHost.Pays)
            {
                Debug.Log("IAP store: purchase of " + productId + (product == null ? " unavailable" : " declined"));
                _listener.OnPurchaseFailed(product ?? new Product(new ProductDefinition(productId, ProductType.Consumable)),
                    product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Deliver(product, BillingHost.Sell(productId));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("IAP store: confirmed " + product.definition.id);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Redelivers every recorded sale, consumables included, whereas Apple's restore
            // returns only non-consumables and subscriptions.
            foreach (BillingHost.Sale sale in BillingHost.Sales.ToArray())
            {
                Product product = products.WithID(sale.ProductId);
                if (product != null)
                {
                    Deliver(product, sale);
                }
            }
            callback(true);
        }

        private void Deliver(Product product, BillingHost.Sale sale)
        {
            Debug.Log("IAP store: delivering " + product.definition.id + " (" + sale.TransactionID + ")");
            product.receipt = sale.Receipt;
            product.transactionID = sale.TransactionID;
            // The returned Complete or Pending is ignored, and ConfirmPendingPurchase only logs,
            // so nothing stays pending.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
