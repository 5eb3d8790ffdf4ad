using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SceneManagement;

/// <summary>
/// This persistent store listener sets up Unity IAP for the four package IDs, starts purchases and
/// reports completed ones to the server.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager instance;
    //Your product IDs. They should match the ids of your products in your store.
    private string package0 = "com.sollabex.babilala.1month";
    private string package1 = "com.sollabex.babilala.6month";
    private string package2 = "com.sollabex.babilala.1year";
    private string package3 = "com.sollabex.babilala.lifetime";

    /// <summary>
    /// Kept static so the store connection outlives any one instance. IsInitialized reads both
    /// fields.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public void InitializePurchasing()
    {
        //If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            //... we are done here.
            return;
        }

        //Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // These IDs must match the store products. ProcessPurchase compares against the same
        // fields.
        builder.AddProduct(package0, ProductType.Consumable);
        builder.AddProduct(package1, ProductType.Consumable);
        builder.AddProduct(package2, ProductType.Consumable);
        builder.AddProduct(package3, ProductType.Consumable);
        //Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        //and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are set together in OnInitialized, so a null means initialisation has not
    /// finished or has failed.
    /// </summary>
    private bool IsInitialized()
    {
        //Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // Chọn mua gói cước
    public void BuyPackage0()
    {
        BuyProductID(package0);
    }
    public void BuyPackage1()
    {
        BuyProductID(package1);
    }
    public void BuyPackage2()
    {
        BuyProductID(package2);
    }
    public void BuyPackage3()
    {
        BuyProductID(package3);
    }

    // Thanh toán thành công
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The comparison is ordinal, so IDs must match exactly, case included.
        if (String.Equals(args.purchasedProduct.definition.id, package0, StringComparison.Ordinal))
        {
            Debug.Log(args.purchasedProduct.transactionID);

            Debug.Log("Buy Package 1 Success");

            // The server is told which package was bought. Its reply goes to CallBackBuyPackage,
            // which does nothing with it.
            SendInfo(package0);
            // Popup
            PanelThanhToan.instance.ShowPopUpThanhToanThanhCong("Thanh toán thành công gói cước!");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, package1, StringComparison.Ordinal))
        {
            Debug.Log(args.purchasedProduct.transactionID);

            Debug.Log("Buy Package 1 Success");
            SendInfo(package1);
            // Popup
            PanelThanhToan.instance.ShowPopUpThanhToanThanhCong("Thanh toán thành công gói cước!");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, package2, StringComparison.Ordinal))
        {
            Debug.Log(args.purchasedProduct.transactionID);

            Debug.Log("Buy Package 2 Success");
            SendInfo(package2);
            // Popup
            PanelThanhToan.instance.ShowPopUpThanhToanThanhCong("Thanh toán thành công gói cước!");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, package3, StringComparison.Ordinal))
        {
            Debug.Log(args.purchasedProduct.transactionID);

            Debug.Log("Buy Package 3 Success");
            SendInfo(package3);
            // Popup
            PanelThanhToan.instance.ShowPopUpThanhToanThanhCong("Thanh toán thành công gói cước!");
        }
        else
        {
            Debug.Log("Purchase Failed");
        }
        // Complete is returned for matched and unmatched products alike, so the store treats every
        // delivered purchase as finished.
        return PurchaseProcessingResult.Complete;
    }

    public void SendInfo(string mPackageId)
    {
        // Without a stored login, these fall back to -1 and "".
        int userId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
        string mToken = PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
        string mbirthday = APIRequest.instance.userInfo.users[0].birthday;
        int mcompleted = APIRequest.instance.profileUser.data.profileStatistical.lessonFinished.Count;
        // This is the average stars per finished lesson, truncated to an int. For example, 14
        // points over 4 lessons gives 3.
        int mGiftStarAvg = (int)(HomeManager.instance.pointAvg / APIRequest.instance.profileUser.data.profileStatistical.lessonFinished.Count);
        StartCoroutine(APIRequest.instance.ApiBuyPackage("", "", "", mPackageId.ToString(), "3", userId.ToString(), mToken, mbirthday, mcompleted.ToString(), mGiftStarAvg.ToString(), "", CallBackBuyPackage));
    }

    private void CallBackBuyPackage(bool callback)
    {
    }

    private void Awake()
    {
        TestSingleton();
    }


    /// <summary>
    /// The store references are static, so setup is skipped when an earlier instance already
    /// connected.
    /// </summary>
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }




    /// <summary>
    /// The first instance wins and survives scene loads. Later ones destroy their own GameObject.
    /// </summary>
    void TestSingleton()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The outcome arrives later through ProcessPurchase or OnPurchaseFailed. Failures here are
    /// only logged.
    /// </summary>
    void BuyProductID(string productId)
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
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log(
                    "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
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
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Restored products come back through ProcessPurchase, which sends the package info to
            // the server again.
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
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // Cài đặt IAP thành công.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    // Cài đặt IAP thất bại.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. 
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    // Nếu thanh toán thất bại
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
