// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: a store holding the configured
// products that refuses every purchase as unpaid unless a test's own call has approved payment. Not a real store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { PaymentDeclined }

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

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal List<Product> all;

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        /// <summary>
        /// The module is ignored, and ConfigurationBuilder keeps only product ids, dropping the
        /// product type that Unity IAP records.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized is called at once, inside Initialize, whereas Unity IAP reports
            // initialization later and asynchronously.
            var store = new StandInStore(listener, builder.ids);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store that Initialize hands out. It sells only while paymentApproved, which only a test sets.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool paymentApproved;
        /// <summary>
        /// Every product gets this fixed price text, whereas Unity IAP fills in the localized price
        /// it fetches from the store.
        /// </summary>
        public const string Price = "$0.99";
        readonly IStoreListener listener;
        readonly List<Product> sold = new List<Product>();

        public StandInStore(IStoreListener listener, IEnumerable<string> ids)
        {
            this.listener = listener;
            products = new ProductCollection
            {
                all = ids.Select(id => new Product
                {
                    definition = new ProductDefinition { id = id, storeSpecificId = id },
                    metadata = new ProductMetadata { localizedPriceString = Price },
                    availableToPurchase = true
                }).ToList()
            };
        }

        public ProductCollection products { get; }

        /// <summary>
        /// Answers at once, within the call. Unless paymentApproved is set, every purchase fails as
        /// PaymentDeclined.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (!paymentApproved)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            sold.Add(product);
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        /// <summary>
        /// Returns the store itself for any extension type requested.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        /// <summary>Hands back what this store sold, then calls back.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (var p in sold.ToList())
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
            callback(true);
        }
    }
}
