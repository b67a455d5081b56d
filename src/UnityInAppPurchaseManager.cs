/*
 * Lazily creates one persistent listener that registers fourteen products with Unity IAP and
 * relays store outcomes to the attached delegates. InitInAppPurchase only starts initialization;
 * the store calls OnInitialized later, and until then purchases and restores fail at once through
 * the callbacks. InitiatingPurchase asks the store, whose answer arrives later through
 * ProcessPurchase or OnPurchaseFailed; ProcessPurchase validates the receipt locally before
 * reporting success.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Store listener kept across scenes. It registers every product of Constants and turns each store
/// outcome into one of the five callbacks that GameManager attaches.
/// </summary>
public class UnityInAppPurchaseManager : MonoBehaviour, IStoreListener
{
    public delegate void VoidCallback();
    public delegate void StringCallback(string productId);
    public delegate void BoolCallback(bool result);

    static UnityInAppPurchaseManager _sharedInstance;

    /// <summary>
    /// These are single delegate fields: assigning one replaces the earlier handler, and each is
    /// null-checked before use, so any of them may be left unset.
    /// </summary>
    public StringCallback PurchaseSuccessCallback;
    public VoidCallback PurchaseFailedCallback;
    public VoidCallback PurchaseCanceledCallback;
    public VoidCallback VelificationFailedCallback;
    public BoolCallback RestoreCallback;

    /// <summary>
    /// Both stay null until OnInitialized; IsInitialized needs both, and that check gates purchases
    /// and restores.
    /// </summary>
    private IStoreController _storeController;
    private IExtensionProvider _storeExtensionProvider;

    public static UnityInAppPurchaseManager GetSharedInstance()
    {
        // Unity's == also treats a destroyed component as null, so a destroyed instance is
        // replaced by a new object here.
        if (_sharedInstance == null)
        {
            GameObject gameObject = new GameObject("UnityInAppPurchaseManager");
            _sharedInstance = gameObject.AddComponent<UnityInAppPurchaseManager>();
            // The listener survives scene loads, so store answers that arrive after a scene change
            // still reach it.
            DontDestroyOnLoad(gameObject);
        }

        return _sharedInstance;
    }

    private bool IsInitialized()
    {
        return _storeController != null && _storeExtensionProvider != null;
    }

    public void InitInAppPurchase()
    {
        // Only a finished initialization stops a repeat; a call made before OnInitialized arrives
        // starts another one.
        if (IsInitialized())
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(Constants._iap_productId_undo, ProductType.Consumable);
        builder.AddProduct(Constants._iap_productId_magicwand, ProductType.Consumable);
        builder.AddProduct(Constants._iap_productId_cleaner, ProductType.Consumable);
        builder.AddProduct(Constants._iap_productId_undoPack, ProductType.Consumable);
        builder.AddProduct(Constants._iap_productId_magicwandPack, ProductType.Consumable);
        builder.AddProduct(Constants._iap_productId_cleanerPack, ProductType.Consumable);
        builder.AddProduct(Constants._iap_productId_specialOffer, ProductType.Consumable);

        builder.AddProduct(Constants._iap_productId_noAd, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_unlockIndustrial, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_unlockClassical, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_unlockMedieval, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_unlockGlobal, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_space, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_egypt, ProductType.NonConsumable);
        builder.AddProduct(Constants._iap_productId_china, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Marks the purchase in progress in GameManager; a store that is not ready, or an unknown
    /// product, fails at once.
    /// </summary>
    public void InitiatingPurchase(string productId)
    {
        // The flag is set before any check, so even the immediate failure below leaves it set;
        // this class never clears it.
        GameManager.GetSharedInstance().SetIsPurchasing(true);

        // This is null when the store is not ready or the id was not registered in
        // InitInAppPurchase, and both cases go to PurchaseFailedCallback.
        Product product = IsInitialized() ? _storeController.products.WithID(productId) : null;
        if (product != null && product.availableToPurchase)
        {
            Debug.Log("Purchasing product : " + productId);
            _storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("Purchase failed : " + productId + " is not ready");
            if (PurchaseFailedCallback != null)
            {
                PurchaseFailedCallback();
            }
        }
    }

    public void ProcessAppleRestore()
    {
        if (!IsInitialized())
        {
            if (RestoreCallback != null)
            {
                RestoreCallback(false);
            }
            return;
        }

        // Restored non-consumables come back through ProcessPurchase; this callback only carries
        // the overall result.
        _storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            if (RestoreCallback != null)
            {
                RestoreCallback(result);
            }
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
        _storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The failure is only logged: no callback fires and the fields stay null, so purchases
        // fail at once and a later InitInAppPurchase call tries again.
        Debug.Log("Store initialization failed : " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool isValidPurchase = true;
        CrossPlatformValidator validator = new CrossPlatformValidator(Application.identifier);
        try
        {
            // Only IAPSecurityException is caught; any other exception from Validate leaves the
            // method without calling any callback.
            validator.Validate(args.purchasedProduct.receipt);
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt : " + args.purchasedProduct.definition.id);
            isValidPurchase = false;
        }

        if (isValidPurchase)
        {
            if (PurchaseSuccessCallback != null)
            {
                PurchaseSuccessCallback(args.purchasedProduct.definition.id);
            }
        }
        else if (VelificationFailedCallback != null)
        {
            VelificationFailedCallback();
        }

        // Complete is returned for valid and rejected receipts alike, so the store considers the
        // transaction finished either way.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed : " + failureReason);
        // Cancelling gets its own callback; any other reason goes to PurchaseFailedCallback, the
        // same one InitiatingPurchase uses when the store is not ready.
        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            if (PurchaseCanceledCallback != null)
            {
                PurchaseCanceledCallback();
            }
        }
        else if (PurchaseFailedCallback != null)
        {
            PurchaseFailedCallback();
        }
    }
}
