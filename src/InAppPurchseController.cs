/*
 * Wraps Unity IAP for a single non-consumable product, RemoveAds. GetAndInit creates the shared
 * instance and registers it as the store listener. Initialization finishes asynchronously in
 * OnInitialized, which fills the static controller and extension fields that IsInitialized,
 * GetPrice, purchases and restores all depend on. Buy and restore requests show the buy panel, and
 * outcomes come back through ProcessPurchase, OnPurchaseFailed or the Apple restore callback.
 * Every outcome, success or failure, is broadcast as a PurchaseResult on the UniRx MessageBroker,
 * so listeners subscribe to that type rather than calling back into this class.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UniRx;

public class InAppPurchseController : IStoreListener
{

    /// <summary>
    /// Static, so every instance sees the controller set by the OnInitialized callback; it stays
    /// null until initialization succeeds.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";


    public string RemoveAds = "sbwyx_removeads";
    public static InAppPurchseController instance;
    public static void GetAndInit()
    {
        instance = new InAppPurchseController();
        instance.InitializePurchasing();
    }
    public void InitializePurchasing()
    {
        // After a successful initialization a repeat call returns here, so the product is
        // registered only once; while the first Initialize is still pending, IsInitialized is
        // false and a new request is made.
        if (IsInitialized())
        {
            return;
        }
        Debug.Log("Start Initialize");
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        Debug.Log("Start add product");
        // The product is registered with RemoveAds as its id, and BuyRemoveAds and ProcessPurchase
        // both use that same string.
        builder.AddProduct(RemoveAds, ProductType.NonConsumable);
        Debug.Log("end add product");
        // Initialization is asynchronous: this returns before OnInitialized or OnInitializeFailed
        // runs, so IsInitialized can still be false right afterwards.
        UnityPurchasing.Initialize(this, builder);
        Debug.Log("end Initialize");
    }
    public string GetPrice(string id)
    {
        // Before initialization this returns an empty string instead of a price.
        if (m_StoreController != null && m_StoreController.products != null)
        {
            return m_StoreController.products.WithID(id).metadata.localizedPriceString;
        }
        return "";
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public class PurchaseResult
    {
        public string id;
        public bool result;
    }

    public void BuyTip()
    {
    }
    public void BuyRevival()
    {
    }
    public void BuyReducePotionTime()
    {
    }
    public void BuyRemoveAds()
    {
        BuyProductID(RemoveAds);
    }
    /// <summary>
    /// Failures detected here are published at once with result false, while a started purchase
    /// reports later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            GameSceneManager.instance.ShowBuyPanel();
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                MessageBroker.Default.Publish(new PurchaseResult { id = productId,result=false});
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            MessageBroker.Default.Publish(new PurchaseResult { id = productId, result = false });
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            MessageBroker.Default.Publish(new PurchaseResult { id = "", result = false });
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        GameSceneManager.instance.ShowBuyPanel();
        // Restoring is attempted only on iOS and macOS players through the Apple extension; every
        // other platform publishes a failure at once.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // The callback's bool says only whether the restore request succeeded, so the
                // published result carries an empty id.
                MessageBroker.Default.Publish(new PurchaseResult { id = "", result = result });
            });
        }
        else
        {
            MessageBroker.Default.Publish(new PurchaseResult { id = "", result = false });
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison means the id must match RemoveAds exactly, including case.
        if (string.Equals(args.purchasedProduct.definition.id, RemoveAds, System.StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MessageBroker.Default.Publish(new PurchaseResult { id = RemoveAds, result = true });
            // Ad removal is recorded both in ADManager and in PlayerPrefs under desAd, so it
            // persists across sessions.
            ADManager.instance.isDesAd = 1;
            PlayerPrefs.SetInt("desAd", 1);
            ADManager.instance.HideBanner();
            GameSceneManager.instance.HideBuyBtn();
        }
        else
        {
            MessageBroker.Default.Publish(new PurchaseResult { id = args.purchasedProduct.definition.id, result = false });
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Complete is returned for recognized and unrecognized products alike, so the store treats
        // every delivered transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		MessageBroker.Default.Publish(new PurchaseResult { id = product.definition.id, result = false });
	}
}
