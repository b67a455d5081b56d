// Stand-in for the Unity in-app purchasing store (UnityEngine.Purchasing): a plain store that
// answers on later frames and never takes money. Every purchase fails as declined; only a test's
// own call to StandInStore.SetAnswer makes it pay (or cancel, or hand out a forged receipt), and a
// receipt validates only if this store issued it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        /// <summary>
        /// Only Complete exists here; Unity's enum also has Pending, for purchases the game
        /// confirms later.
        /// </summary>
        Complete
    }

    public enum PurchaseFailureReason
    {
        UserCancelled,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public string receipt { get; internal set; }

        public bool availableToPurchase
        {
            // This is always true, so every registered product can be bought, while Unity's store
            // reports false for products it could not fetch.
            get { return true; }
        }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            return _products.TryGetValue(id, out Product product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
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
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection _products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products._products[id] = new Product { definition = new ProductDefinition { id = id, type = type } };
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder._products);
            // Initialization always succeeds after half a second and OnInitializeFailed is never
            // called, unlike Unity, which reports a failure when purchasing is unavailable.
            Engine.Schedule(0.5f, () => listener.OnInitialized(store, store));
        }
    }

    public enum StoreAnswer
    {
        Declined,
        Paid,
        Cancelled,
        ForgedReceipt
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        const float AnswerTime = 1f;
        internal static readonly byte[] _signingKey = RandomNumberGenerator.GetBytes(32);
        static StoreAnswer _answer = StoreAnswer.Declined;

        readonly IStoreListener _listener;
        readonly ProductCollection _products;

        static StandInStore()
        {
            EngineHost.Resetting += () => _answer = StoreAnswer.Declined;
        }

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            _products = products;
        }

        /// <summary>
        /// For tests only: how the store answers the purchases that follow.
        /// </summary>
        public static void SetAnswer(StoreAnswer answer)
        {
            _answer = answer;
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        public void InitiatePurchase(Product product)
        {
            StoreAnswer answer = _answer;
            EngineHost.Log("[store] purchase of " + product.definition.id + ": " + answer);
            Engine.Schedule(AnswerTime, () =>
            {
                if (answer == StoreAnswer.Declined || answer == StoreAnswer.Cancelled)
                {
                    _listener.OnPurchaseFailed(product, answer == StoreAnswer.Cancelled ? PurchaseFailureReason.UserCancelled : PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = Receipt(product.definition.id, answer == StoreAnswer.Paid ? _signingKey : RandomNumberGenerator.GetBytes(32));
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        static string Receipt(string productId, byte[] key)
        {
            string transactionId = Guid.NewGuid().ToString("N");
            return JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "Store", "StandInStore" },
                { "TransactionID", transactionId },
                { "Payload", productId },
                { "Signature", Sign(productId + "/" + transactionId, key) }
            });
        }

        internal static string Sign(string text, byte[] key)
        {
            return Convert.ToBase64String(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(text)));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            EngineHost.Log("[store] restore transactions");
            // This always reports success and restores nothing, so no ProcessPurchase follows,
            // unlike Unity, which replays owned non-consumables through ProcessPurchase.
            Engine.Schedule(AnswerTime, () => callback(true));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The bundle id is ignored here, unlike Unity's validator, which also rejects receipts
        /// issued for another app.
        /// </summary>
        public CrossPlatformValidator(string appBundleId)
        {
        }

        /// <summary>
        /// Throws IAPSecurityException unless the receipt was issued by this store.
        /// </summary>
        public void Validate(string unityIAPReceipt)
        {
            try
            {
                Dictionary<string, string> fields = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt);
                string signature = StandInStore.Sign(fields["Payload"] + "/" + fields["TransactionID"], StandInStore._signingKey);
                if (fields["Store"] == "StandInStore" && fields["Signature"] == signature)
                    return;
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is ArgumentNullException)
            {
            }
            throw new IAPSecurityException("Invalid receipt");
        }
    }
}
