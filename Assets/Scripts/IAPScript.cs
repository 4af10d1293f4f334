using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine;
using System;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Unity IAP listener that sells seven consumable packs, validates each receipt and grants the
/// pack's content. The product ID strings must match the store's IDs and the productID values in
/// GameManager's IAP list.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{


    /// <summary>
    /// These are static, so a later Purchaser's Start sees them already set and does not initialize
    /// again.
    /// </summary>
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    // General product identifiers for the consumable products.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.

    public const string kProductIDPack1 = "pack1";
    public const string kProductIDPack2 = "pack2";
    public const string kProductIDPack3 = "pack3";
    public const string kProductIDPack4 = "pack4";
    public const string kProductIDPack5 = "pack5";
    public const string kProductIDPack6 = "pack6";
    public const string kProductIDStarterPack = "starterpack1";


    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    public static Purchaser Instance
    {
        get
        {
            return m_Instance;
        }
    }

    private static Purchaser m_Instance;

    private ProductMetadata m_ProductMetadata;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        m_Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {

        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Registered as Consumable, so each pack can be bought again and ProcessPurchase grants it
        // every time.
        builder.AddProduct(kProductIDPack1, ProductType.Consumable);
        builder.AddProduct(kProductIDPack2, ProductType.Consumable);
        builder.AddProduct(kProductIDPack3, ProductType.Consumable);
        builder.AddProduct(kProductIDPack4, ProductType.Consumable);
        builder.AddProduct(kProductIDPack5, ProductType.Consumable);
        builder.AddProduct(kProductIDPack6, ProductType.Consumable);

        builder.AddProduct(kProductIDStarterPack, ProductType.Consumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are set together, only in OnInitialized.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // Product ID need to be inserted here to implement
    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                EventManager.TriggerEvent("TurnOffLoading");

            });
        }
        // Otherwise ...
        else
        {
            // ... report the fact restore purchases isn't necessary.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);

            // Raised here too, so listeners get TurnOffLoading on every platform once a restore
            // has been attempted.
            EventManager.TriggerEvent("TurnOffLoading");
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Prices are cached right after the store controller is set, since LoadProductDetails
        // reads it.
        LoadProductDetails();
    }


    /// <summary>
    /// Leaves m_StoreController null, so BuyProductID and RestorePurchases only log until
    /// InitializePurchasing succeeds.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Grants content only when the receipt validates, but returns Complete either way. The store
    /// then marks the transaction finished and does not deliver it again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true; // Presume valid for platforms with no R.V.


                // Checks the receipt signature against the Google Play and Apple tangle data and
                // the app's bundle identifier. A mismatch throws IAPSecurityException and lands in
                // the catch.
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                    AppleTangle.Data(), Application.identifier);
                // On Google Play, result will have a single product Id.
                // On Apple stores, receipts contain multiple products.

                try

                {

            var result = validator.Validate(args.purchasedProduct.receipt);

            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt productReceipt in result) 
            {
                            Debug.Log(productReceipt.productID);

                            Debug.Log(productReceipt.purchaseDate);

                            Debug.Log(productReceipt.transactionID);

                        }

                    }
                catch (IAPSecurityException)
                {

                        Debug.Log("Invalid receipt, not unlocking content");

                        // Content is withheld, but loading is still turned off and the purchase is
                        // completed below.
                        validPurchase = false;

                }

        //  If the purchase is valid, add the product to player own

        if (validPurchase)
        {
            Debug.Log("Receipt " + args.purchasedProduct.receipt);
            // The general product ID is used, matching the constants checked in OnBuySuccessfull.
            string productId = args.purchasedProduct.definition.id;
            OnBuySuccessfull(productId);

        }

        // Raised for valid and invalid receipts alike. IAPBuySucess comes only from
        // OnBuySuccessfull.
        EventManager.TriggerEvent("TurnOffLoading");

        return PurchaseProcessingResult.Complete;

    }



    /// <summary>
    /// Grants the content matched by exact product ID, then raises IAPBuySucess.
    /// </summary>
    public void OnBuySuccessfull(string item_id)
    {
        Debug.Log("Item " + item_id);

        if (item_id.Equals(kProductIDPack1))
        {
            GameManager.Instance.AddCoin(GlobalConfig.IAP_Pack1);
        }
        else if (item_id.Equals(kProductIDPack2))
        {
            GameManager.Instance.AddUnlimitedLifeTime(6);
            GameManager.Instance.AddCoin(GlobalConfig.IAP_Pack2);
        }
        else if (item_id.Equals(kProductIDPack3))
        {
            GameManager.Instance.AddUnlimitedLifeTime(12);
            GameManager.Instance.AddCoin(GlobalConfig.IAP_Pack3);
        }
        else if (item_id.Equals(kProductIDPack4))
        {
            GameManager.Instance.AddUnlimitedLifeTime(48);
            GameManager.Instance.AddCoin(GlobalConfig.IAP_Pack4);
            GameManager.Instance.AddBoost(1, 10);
            GameManager.Instance.AddBoost(2, 10);
            GameManager.Instance.AddBoost(3, 10);
            GameManager.Instance.AddBoost(4, 10);
        }
        else if (item_id.Equals(kProductIDPack5))
        {
            GameManager.Instance.AddUnlimitedLifeTime(168);
            GameManager.Instance.AddCoin(GlobalConfig.IAP_Pack5);
            GameManager.Instance.AddStartBoost(1, 10);
            GameManager.Instance.AddStartBoost(2, 10);
            GameManager.Instance.AddStartBoost(3, 10);
        }
        else if (item_id.Equals(kProductIDStarterPack))
        {
            ProfileManager.Instance.GetLocalProfile().SetBoughtStarterPack(true);
            GameManager.Instance.AddUnlimitedLifeTime(24);
            GameManager.Instance.AddCoin(GlobalConfig.IAP_STARTERPACK);
            GameManager.Instance.AddStartBoost(1, 5);
            GameManager.Instance.AddStartBoost(2, 5);
            GameManager.Instance.AddStartBoost(3, 5);

            GameManager.Instance.AddBoost(1, 5);
            GameManager.Instance.AddBoost(2, 5);
            GameManager.Instance.AddBoost(3, 5);
            GameManager.Instance.AddBoost(4, 5);
        }
        EventManager.TriggerEvent("IAPBuySucess");
    }

    /// <summary>
    /// Raises TurnOffLoading before IAPBuyFail. The log shows the store-specific ID, not the
    /// general one.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        EventManager.TriggerEvent("TurnOffLoading");

        EventManager.TriggerEvent("IAPBuyFail");
    }

    /// <summary>
    /// Writes store prices into the IAPPackage objects of GameManager's IAP list in place. It needs
    /// m_StoreController, so call it only after OnInitialized has set it.
    /// </summary>
    public void LoadProductDetails()
    {
        // Cache iap product 
        List<IAPPackage> iapPackageList = GameManager.Instance.GetIAPList();

        for (int i = 0; i < iapPackageList.Count; i++)
        {
            IAPPackage iapPackage = iapPackageList[i];


            // Check product id
            string productID = iapPackage.productID;
            // Check product info to cout price
            Product product = m_StoreController.products.WithID(productID);

            if (product != null)
            {
                string localizedPriceString = product.metadata.localizedPriceString;

                // Packages without a store price keep isConnectedToStore false and show
                // defaultPriceString through GetPriceString.
                if (!string.IsNullOrEmpty(localizedPriceString))
                {
                    iapPackage.localizedPriceString = localizedPriceString;

                    iapPackage.localizedPrice = product.metadata.localizedPrice;

                    iapPackage.currencyCode = product.metadata.isoCurrencyCode;

                    iapPackage.isConnectedToStore = true;
                }
            }
        }

        Debug.Log("End load product detail.");
    }

}

/// <summary>
/// Serializable so Unity saves and shows its public fields.
/// </summary>
[Serializable]
public class IAPPackage
{
    public string productID;
    public string defaultPriceString;
    public string localizedPriceString = string.Empty;
    public decimal localizedPrice;
    public string currencyCode;

    /// <summary>
    /// Set to true only by LoadProductDetails, after a non-empty store price arrives.
    /// </summary>
    public bool isConnectedToStore = false;

    public void init(
		string _productID,
		string _defaultPriceString
	) {
        productID = _productID;
		defaultPriceString = _defaultPriceString;
    }

    // Get price string of Iap
    public string GetPriceString()
    {
        // Before store prices load, or when the store gives none, the default price string is
        // shown.
        if (!string.IsNullOrEmpty(localizedPriceString))
        {
            return localizedPriceString;
        }

        return defaultPriceString;
    }
}
