// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): a store that initializes with
// the configured products and answers every purchase unpaid (UserCancelled), unless a test armed an approval with
// StandIn.Store.ApprovePurchases(true). Purchases are printed.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { UserCancelled, DuplicateTransaction }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_instance;
        public static StandardPurchasingModule Instance() { return s_instance ?? (s_instance = new StandardPurchasingModule()); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored and every call returns a new empty builder; the real builder
        /// takes its store from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public readonly string id;
        internal readonly string storeSpecificId;
        public readonly ProductType type;
        /// <summary>
        /// The store-specific id is always the same as the id here, whereas Unity IAP can give a
        /// product a different id per store.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }

    /// <summary>The stand-in store has no price list of its own: every product is offered at one test price.</summary>
    public class ProductMetadata
    {
        public readonly string localizedPriceString = "$0.99";
        public readonly decimal localizedPrice = 0.99m;
        public readonly string isoCurrencyCode = "USD";
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        public readonly ProductMetadata metadata = new ProductMetadata();
        public string transactionID { get; internal set; }
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        readonly Product[] m_all;
        internal ProductCollection(Product[] all) { m_all = all; }
        public Product[] all => m_all;
        public Product WithStoreSpecificID(string id) { return Array.Find(m_all, p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers on a later frame, as the real one answers from the device's store.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandIn.Store(listener, builder.m_products);
            StandIn.Later.Run(0f, () =>
            {
                if (controller.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, controller);
            });
        }
    }
}

namespace StandIn
{
    using UnityEngine.Purchasing;

    /// <summary>The store itself. Only a test's own call to ApprovePurchases(true) makes it take payment.</summary>
    public sealed class Store : IStoreController, IExtensionProvider
    {
        static bool s_approve;
        static int s_transactions;

        /// <summary>For tests: while true, purchases are paid (ProcessPurchase); while false (the default) they are cancelled.</summary>
        public static void ApprovePurchases(bool approve) { s_approve = approve; }

        readonly IStoreListener m_listener;
        readonly ProductCollection m_products;
        readonly HashSet<string> m_owned = new HashSet<string>();

        internal Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_listener = listener;
            m_products = new ProductCollection(definitions.ConvertAll(d => new Product(d)).ToArray());
        }

        public ProductCollection products => m_products;

        public void InitiatePurchase(Product product)
        {
            if (product == null) { UnityEngine.Debug.LogError("InitiatePurchase: unknown product"); return; }
            string id = product.definition.id;
            bool paid = s_approve;
            Later.Run(0f, () =>
            {
                if (product.definition.type == ProductType.NonConsumable && m_owned.Contains(id))
                {
                    Engine.Print("purchase " + id + ": already owned");
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                }
                else if (!paid)
                {
                    Engine.Print("purchase " + id + ": cancelled (unpaid)");
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
                else
                {
                    product.transactionID = "standin." + (++s_transactions);
                    if (product.definition.type == ProductType.NonConsumable) m_owned.Add(id);
                    Engine.Print("purchase " + id + ": paid " + product.metadata.localizedPriceString);
                    // The returned PurchaseProcessingResult is ignored, so a Pending answer is
                    // never delivered again; Unity IAP keeps a pending purchase and sends it to
                    // ProcessPurchase again until it is confirmed.
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }
    }
}
