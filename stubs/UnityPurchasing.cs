// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): a billing stand-in. It initializes with
// the products the game adds and, on a later frame, answers every purchase as unpaid
// (PaymentDeclined; ProductUnavailable for an id never added) and every restore as nothing restored.
// Only a test's own call, in the test's process, makes it answer paid: no setting or typed command of
// the start reaches it (the commands reach the game's own classes only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        internal static bool answerPaid;
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();

        /// <summary>ONLY TESTS CALL THIS. It makes the store answer purchases and restores as paid.
        /// Nothing in host/ or src/ may call it, and no typed command reaches it: the purchase check
        /// stays in force.</summary>
        public static void AnswerPaidForTest(bool paid) => answerPaid = paid;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.definition.id != id)) products.Add(new Product(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string localizedPriceString { get; }
        public ProductMetadata(string title, string description, string price) { localizedTitle = title; localizedDescription = description; localizedPriceString = price; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        /// <summary>No store lists titles or prices here: the title is the id, the rest is empty.</summary>
        public ProductMetadata metadata { get; }
        public string transactionID { get; internal set; }
        public Product(string id, ProductType type) { definition = new ProductDefinition(id, type); metadata = new ProductMetadata(id, "", ""); }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        public ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Calls back OnInitialized with the builder's products on a later frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products));
            Engine.RunLater(() => listener.OnInitialized(store, store), 0);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            int transactions;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(string productId) => Engine.RunLater(() =>
            {
                var product = products.WithID(productId);
                if (product == null) listener.OnPurchaseFailed(new Product(productId, ProductType.NonConsumable), PurchaseFailureReason.ProductUnavailable);
                else if (!StandardPurchasingModule.answerPaid) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else { product.transactionID = "test-" + ++transactions; listener.ProcessPurchase(new PurchaseEventArgs(product)); }
            }, 0);

            public void RestoreTransactions(Action<bool> callback) => Engine.RunLater(() =>
            {
                bool paid = StandardPurchasingModule.answerPaid;
                if (paid)
                    foreach (var p in products.all.Where(p => p.definition.type != ProductType.Consumable))
                    { p.transactionID = "test-" + ++transactions; listener.ProcessPurchase(new PurchaseEventArgs(p)); }
                callback(paid);
            }, 0);

            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Imported by Formremoveads.cs; nothing in it is used.
    internal static class Placeholder { }
}
