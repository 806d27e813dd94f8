/*
 * Wraps Unity IAP purchasing for the products listed in android: Start registers them under Google
 * Play ids, and OnInitialized stores the store controller in static fields. A buy call stores a
 * BoolEvent callback in the product's slot, records whether the receipt must be checked, and
 * starts the purchase. The store then calls ProcessPurchase or OnPurchaseFailed. Success goes to
 * handlePurchaseResult, either directly or after a server check in sendPostReceipt, and that
 * method hands the purchase to M_AppsFlyer and invokes the slot's callback with true. Failure
 * invokes the callback with false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using System.Linq;
using System;
using System.Text;
using Percent;
using UnityEngine.UI;
using System.Runtime.ExceptionServices;

public class IapManager : MonoBehaviour, IStoreListener
{
    public static IapManager Instance;
    /// <summary>
    /// Static, so the store connection outlives this component; Start skips initializing again
    /// while it is set, and OnApplicationQuit clears it.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public string publicKey;

    [System.Serializable]
    public struct IapItem
    {
        public string id;
        public ProductType productType;
        /// <summary>
        /// Invoked with true when a purchase of this product is granted and with false when the
        /// store reports failure. The buy overloads overwrite it, so the last callback set stays in
        /// place for later purchases of the same id.
        /// </summary>
        public BoolEvent onPurchaseProcessComplete;
    }
    public IapItem[] android;
    public IapItem[] ios;
    public BoolEvent OnPurchaseFail;

    /// <summary>
    /// When set, Awake replaces ios with a copy of android; the copies share the same BoolEvent
    /// objects.
    /// </summary>
    public bool copyAndroidToIos;
    public RestoreManager restoreManager;

    /// <summary>
    /// One flag for all products, set by each buy call and read later in ProcessPurchase, so a
    /// purchase uses the mode of the most recent buy call.
    /// </summary>
    private bool checkReceipt = false;
    private string receiptUrl = "https://api.selnolix.net/v3/receipt/validation";
    private string receiptDevUrl = "https://adev.selnolix.net/v3/receipt/validation";
    private string gameID = string.Empty;
    /// <summary>
    /// Sent to the validation server as is unless UUIDLoader reports a stored id, in which case it
    /// is replaced before buying and again before posting.
    /// </summary>
    private string uuid = "0000";

    private bool created = false;

    private bool isBuying;

    protected IapManager() { }

    private void Awake()
    {
        if (IapManager.Instance == null)
        {
            IapManager.Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(this.gameObject);

        if (copyAndroidToIos)
            copyAndroid();
    }

    void copyAndroid()
    {
        ios = new IapItem[android.Length];
        for (int i = 0; i < android.Length; i++)
        {
            ios[i].id = android[i].id;
            ios[i].productType = android[i].productType;
            ios[i].onPurchaseProcessComplete = android[i].onPurchaseProcessComplete;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (m_StoreController == null)
            InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            Debug.Log("Purchasing is alreay initialize");
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Only the android entries are registered, each using its own id as the Google Play store
        // id.
        for (int i = 0; i < android.Length; i++)
        {
            builder.AddProduct(android[i].id, android[i].productType, new IDs
            {
                {android[i].id, GooglePlay.Name },
            });
        }

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(publicKey);

        // Initialization completes asynchronously; the controller is usable only once
        // OnInitialized has run.
        UnityPurchasing.Initialize(this, builder);

        // Called right after Initialize starts, not after it finishes; any exception from clearing
        // the log is only logged.
        makeAndroidRestore();
    }

    void makeAndroidRestore()
    {
        try
        {
            UnityPurchasing.ClearTransactionLog();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    private bool IsInitialized()
    {
        // Both values are set only in OnInitialized, so this stays false after OnInitializeFailed.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void buy(int index)
    {
        // Uses whatever callback and receipt-check mode earlier calls left in place.
        BuyProductID(android[index].id);
    }

    void buyOncePerSec()
    {
        isBuying = false;
    }

    /// <summary>
    /// The callback is stored before the purchase starts because the store reports the result
    /// later, through ProcessPurchase or OnPurchaseFailed, which look it up by product id.
    /// </summary>
    public void buy(int index, BoolEvent onPurchaseProcessComplete, bool checkReceipt = false)
    {
        this.checkReceipt = checkReceipt;
        setPurchaseEvent(index, onPurchaseProcessComplete);
        BuyProductID(android[index].id);
    }

    public void buy(string id, BoolEvent onPurchaseProcessComplete, bool checkReceipt = false)
    {
        // Matching here is exact and case-sensitive, while the store callbacks later match
        // ignoring case.
        int index = 0;
        for (int i = 0; i < android.Length; i++)
        {
            if (id == android[i].id)
            {
                index = i;
                break;
            }
        }

        this.checkReceipt = checkReceipt;
        setPurchaseEvent(index, onPurchaseProcessComplete);
        BuyProductID(android[index].id);
    }

    void BuyProductID(string productId)
    {
        gameID = Config.GAME_ID.ToString();
        if (UUIDLoader.hasUUID())
        {
            uuid = UUIDLoader.tryGetUUID();
        }

        isBuying = true;
        Invoke("buyOncePerSec", 3.0f);

        if (IsInitialized())
        {
            // WithID returns null for an id not registered in InitializePurchasing. That case, and
            // a product that is not available, are only logged, and no callback fires.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        // Clears the receipt-check mode so purchases restored through the store go straight to
        // handlePurchaseResult.
        checkReceipt = false;
        makeAndroidRestore();
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (checkReceipt)
        {
            StartCoroutine(sendPostReceipt(args));
        }
        else
        {
            handlePurchaseResult(args);
        }

        // Complete is returned at once, even while the validation coroutine is still running, so
        // the store finishes the transaction whatever the server later replies.
        return PurchaseProcessingResult.Complete;
    }

    private void handlePurchaseResult(PurchaseEventArgs args)
    {
        // Stored before the callback runs so M_AppsFlyer.ValidateReceipt can read this purchase's
        // receipt.
        M_AppsFlyer.Instance.myArgs = args;
        for (int i = 0; i < android.Length; i++)
        {
            // Ids are compared ignoring case; the first matching entry wins, and the loop returns
            // whether or not a callback is set.
            if (isMyProductIdEqualsPurchaseProductDefId(android[i].id, args.purchasedProduct.definition.id))
            {
                if (android[i].onPurchaseProcessComplete != null)
                {
                    android[i].onPurchaseProcessComplete.Invoke(true);
                }
                return;
            }
        }
        // Reached only when no listed id matches the purchased product.
        Debug.Log("PURCHASE FAILED");
    }

    bool isMyProductIdEqualsPurchaseProductDefId(string myProductId, string id)
    {
        if (String.Equals(id, myProductId, StringComparison.OrdinalIgnoreCase))
        {

            return true;
        }
        return false;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed : " + failureReason.ToString());

        for (int i = 0; i < android.Length; i++)
        {
            // Same lookup as in handlePurchaseResult; a product that matches no entry gets only
            // the log line above.
            if (isMyProductIdEqualsPurchaseProductDefId(android[i].id, product.definition.id))
            {
                if (android[i].onPurchaseProcessComplete != null)
                {
                    android[i].onPurchaseProcessComplete.Invoke(false);
                }
                return;
            }
        }
    }

    void OnApplicationQuit()
    {
        m_StoreController = null;
        m_StoreExtensionProvider = null;
    }

    public void setPurchaseEvent(int index, BoolEvent callBack)
    {
        android[index].onPurchaseProcessComplete = callBack;
    }

    IEnumerator sendPostReceipt(PurchaseEventArgs args)
    {
        Debug.Log("Start receipt validation");

        string os = "android";
        // The payload is built before the request is made and before the first yield.
        string payload = buildAndroidPayload(args);
        Debug.Log("receipt payload length : " + payload.Length);

        gameID = Config.GAME_ID.ToString();
        if (UUIDLoader.hasUUID())
        {
            uuid = UUIDLoader.tryGetUUID();
        }

        WWWForm data = new WWWForm();
        data.AddField("os", os);
        data.AddField("gameId", gameID);
        data.AddField("uuid", uuid);
        data.AddField("payload", payload);

        string url = receiptUrl;
        Debug.Log("url : " + url + data.data.ToString());

        // Debug builds post to the development endpoint instead of the production one.
        if (Debug.isDebugBuild)
        {
            url = receiptDevUrl;
        }

        // Post a request to a another webserver because to be sure the receipt is authentic
        WWW www = new WWW(url, data);

        // Wait to be done
        float timer = 0;
        // The ten-second limit is counted in scaled Time.deltaTime, so the timeout does not
        // advance while Time.timeScale is 0. On expiry the purchase is granted without any reply.
        while (!www.isDone)
        {
            if (timer > 10.0f)
            {
                Debug.Log("Receipt request time expired");
                handlePurchaseResult(args);
                www.Dispose();
                yield break;
            }

            timer += Time.deltaTime;
            yield return null;
        }

        yield return www;

        // Error checking
        if (www.text.Equals("false"))
        {
            // A reply of exactly "false" ends here without calling handlePurchaseResult, so the
            // product's callback never fires.
            www.Dispose();
            yield break;
        }

        if (www.text.Equals("true"))
        {
            Debug.Log("Receipt validation SUCCESS. It's valid receipt.");


            // Valid receipt
            // Give the product to the customer or unlock the feature
            handlePurchaseResult(args);
        }
        else
        {
            // Any reply other than "true" or "false", including an empty body, also grants the
            // purchase.
            Debug.Log("Receipt validation No Response.");

            handlePurchaseResult(args);
        }


        www.Dispose();
    }

    string buildAndroidPayload(PurchaseEventArgs args)
    {
        // For Android, you have to send purchase token to the server

        StringBuilder sb = new StringBuilder();
        // Produces {"packageName":"…","productId":"…","token":"…"}; the values are inserted as
        // they are, without JSON escaping.
        sb.Append("{\"packageName\":\"");
        sb.Append(Application.identifier);
        sb.Append("\",\"productId\":\"");
        sb.Append(args.purchasedProduct.definition.id);
        sb.Append("\",\"token\":\"");

        const int floatBoundary1 = 7;
        const int floatBoundary2 = 3;

        // The receipt is JSON whose Payload string holds another JSON document with escaped
        // quotes; removing every backslash turns it into plain text.
        string gp = args.purchasedProduct.receipt;
        var parsed_gp = Boomlagoon.JSON.JSONObject.Parse(gp);

        string payload_gp = parsed_gp.GetString("Payload");
        payload_gp = payload_gp.Replace("\\", string.Empty);

        // The inner purchase data is cut out by position: it starts seven characters after the
        // first "json" and ends three characters before "signature". If "signature" is absent, the
        // index is negative and Remove throws, which ends the coroutine before any request is
        // sent.
        payload_gp = payload_gp.Substring(payload_gp.IndexOf("json") + floatBoundary1);
        payload_gp = payload_gp.Remove(payload_gp.IndexOf("signature") - floatBoundary2);

        var parsed_json = Boomlagoon.JSON.JSONObject.Parse(payload_gp);

        string purchaseToken = parsed_json.GetString("purchaseToken");

        sb.Append(purchaseToken);

        sb.Append("\"}");

        return sb.ToString();
    }

    public string GetProductPrice(string strProduct)
    {
        // Valid only after OnInitialized; before that, or for an unregistered id, this throws a
        // NullReferenceException.
        return m_StoreController.products.WithID(strProduct).metadata.localizedPriceString;
    }
}
