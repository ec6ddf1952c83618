// Stands in for Unity IAP (UnityEngine.Purchasing), the billing service PurchaseManager talks to.
// It answers unpaid: every purchase fails as cancelled by the user and a restore finds nothing.
// Only a test's own call makes a purchase complete (StandInStore.CompleteNextPurchase) or gives a
// restore something to find (a completed non-consumable, or StandInStore.Own); no key, flag,
// setting or start option does. The store answers at once, on the caller's thread.
// ProductType is in stubs/Unity/UI.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum PurchaseFailureReason { ProductUnavailable, UserCancelled }
    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition {
        public string id;
        public ProductType type;
    }

    public class Product {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct;
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController {
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension {
        // Sends every owned non-consumable of the catalogue to ProcessPurchase, then callback(true).
        void RestoreTransactions(Action<bool> callback);
    }

    // The catalogue the game sells: product id and type.
    public class ConfigurationBuilder {
        internal readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();

        public static ConfigurationBuilder Instance() {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            products[id] = type;
            return this;
        }
    }

    public static class UnityPurchasing {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            StandInStore store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions {
        static bool payNext;
        static readonly HashSet<string> owned = new HashSet<string>();

        readonly IStoreListener listener;
        readonly Dictionary<string, ProductType> products;

        internal StandInStore(IStoreListener listener, Dictionary<string, ProductType> products) {
            this.listener = listener;
            this.products = new Dictionary<string, ProductType>(products);
        }

        // For tests only: the next purchase completes, as if paid.
        public static void CompleteNextPurchase() {
            payNext = true;
        }

        // For tests only: the account owns this non-consumable (a restore reports it). Null forgets all.
        public static void Own(string productId) {
            if (productId == null) owned.Clear();
            else owned.Add(productId);
        }

        public void InitiatePurchase(string productId) {
            Product product = new Product { definition = new ProductDefinition { id = productId } };
            if (!products.TryGetValue(productId, out product.definition.type)) {
                Console.WriteLine("[IAP] " + productId + ": no such product");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!payNext) {
                Console.WriteLine("[IAP] " + productId + ": not paid, cancelled");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            payNext = false;
            if (product.definition.type == ProductType.NonConsumable) owned.Add(productId);
            Console.WriteLine("[IAP] " + productId + ": purchased");
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback) {
            int n = 0;
            foreach (KeyValuePair<string, ProductType> p in products) {
                if (p.Value != ProductType.NonConsumable || !owned.Contains(p.Key)) continue;
                n++;
                listener.ProcessPurchase(new PurchaseEventArgs {
                    purchasedProduct = new Product { definition = new ProductDefinition { id = p.Key, type = p.Value } } });
            }
            Console.WriteLine("[IAP] restore: " + n + " product(s)");
            callback(true);
        }
    }
}
