// Stand-in for the store behind Unity IAP: answers unpaid unless a test marks a product paid (test hooks here).
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The stand-in store. Every purchase fails with UserCancelled (unpaid) unless the product id is in
    /// <see cref="Paid"/>; then the listener's ProcessPurchase gets the product with a Google Play style receipt.
    /// Tests: <c>StoreStandIn.Paid.Add("lih_premium")</c> before the purchase; read the recording lists after;
    /// <c>StoreStandIn.Reset()</c> between tests.
    /// </summary>
    public static class StoreStandIn
    {
        /// <summary>Product ids (or store-specific ids) the test has paid for.</summary>
        public static readonly HashSet<string> Paid = new HashSet<string>();

        /// <summary>When set, Initialize answers OnInitializeFailed with this reason.</summary>
        public static InitializationFailureReason? FailInitialization;

        /// <summary>Ids of the products whose purchase was asked, in order.</summary>
        public static readonly List<string> PurchaseRequests = new List<string>();

        /// <summary>Number of IAppleExtensions.RestoreTransactions calls.</summary>
        public static int RestoreRequests;

        public static void Reset()
        {
            Paid.Clear();
            FailInitialization = null;
            PurchaseRequests.Clear();
            RestoreRequests = 0;
        }

        /// <summary>
        /// The receipt of a paid product, in the layout IAPManager parses:
        /// {"Store":"GooglePlay","TransactionID":…,"Payload":"{\"json\":\"{…\\\"purchaseState\\\":0…}\",\"signature\":…}"}.
        /// </summary>
        public static string Receipt(string id)
        {
            string token = "standin-" + id;
            var purchase = new Dictionary<string, object>
            {
                { "orderId", "GPA.0000-0000-0000-00000" },
                { "packageName", "com.example.rhythmrunner" },
                { "productId", id },
                { "purchaseTime", 1500000000000L },
                { "purchaseState", 0 },
                { "purchaseToken", token }
            };
            string json = Serialize(purchase);
            string signature = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("standin-signature:" + id));
            string payload = Serialize(new Dictionary<string, object> { { "json", json }, { "signature", signature } });
            return Serialize(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", token },
                { "Payload", payload }
            });
        }

        private static string Serialize(Dictionary<string, object> value)
        {
            return JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (FailInitialization.HasValue)
            {
                listener.OnInitializeFailed(FailInitialization.Value);
                return;
            }
            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata("$0.99")));
            }
            var controller = new StoreController(listener, new ProductCollection(products));
            listener.OnInitialized(controller, new Extensions());
        }

        private static bool IsPaid(Product product)
        {
            return Paid.Contains(product.definition.id) || Paid.Contains(product.definition.storeSpecificId);
        }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                PurchaseRequests.Add(product.definition.id);
                if (!IsPaid(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                product.receipt = Receipt(product.definition.storeSpecificId);
                product.hasReceipt = true;
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }

        internal sealed class Configuration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key)
            {
            }
        }

        private sealed class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T)
                {
                    return (T)(object)this;
                }
                throw new NotSupportedException("The store stand-in has no extension " + typeof(T).Name);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                RestoreRequests++;
                // Nothing was bought before, so nothing is restored; the call itself succeeds.
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
