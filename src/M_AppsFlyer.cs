/*
 * Starts the AppsFlyer SDK and reports Google Play purchases to it for receipt validation. Start
 * turns on debug logging, sets the device's unique identifier as the customer user id and the
 * locale's currency code, and requests conversion data. ValidateReceipt reads myArgs, which
 * IapManager.handlePurchaseResult fills before invoking a product's callback, so it must run after
 * a purchase has been handled. The remaining public methods only print callback results.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class M_AppsFlyer : MonoBehaviour
{
    public static M_AppsFlyer Instance;
    public PurchaseEventArgs myArgs;

    private bool tokenSent = false;
    private Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Keeps the app running while unfocused; DontDestroyOnLoad keeps this component's object
        // across scene loads.
        Application.runInBackground = true;
        DontDestroyOnLoad(this);

        AppsFlyer.setIsDebug(true);

        string myUniqueID = SystemInfo.deviceUniqueIdentifier;

        //Mandatory - set your AppsFlyer’s Developer key.
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY",
            "AppsFlyerTrackerCallbacks"); //to recieve callbacks make sure to include "AppsFlyerTrackerCallbacks" script as a component of a GameOobject on the first scene of your app

        //For OS ver > 13, Required - Set your iOS Application ID for tracking
        AppsFlyer.setAppID("YOUR_APP_ID");

        AppsFlyer.loadConversionData("Startup");

        AppsFlyer.setCurrencyCode(PreciseLocale.GetCurrencyCode());

        AppsFlyer.setCustomerUserID(myUniqueID);
    }

    void JsEval(ref string json)
    {
        // Strips backslash characters so strings left escaped by the receipt parsing become plain
        // JSON text.
        for (var i = 0; i < json.Length; i++)
        {
            if (string.Equals("\\", json[i].ToString()))
            {
                json = json.Remove(i, 1);
            }
        }
    }

    public void ValidateReceipt(string id, string price, string category)
    {
        // The dictionary is reused, so it is cleared on each call; price and id are passed as
        // given, and the currency is fixed to USD.
        purchaseEvent.Clear();
        purchaseEvent.Add("af_currency", "USD");
        purchaseEvent.Add("af_revenue", price);
        purchaseEvent.Add("af_quantity", "1");
        purchaseEvent.Add("af_content_id", id);
        purchaseEvent.Add("af_content_type", category);

        var gp = myArgs.purchasedProduct.receipt;
        var parsed_gp = Boomlagoon.JSON.JSONObject.Parse(gp);

        var payload_gp = parsed_gp.GetString("Payload");
        JsEval(ref payload_gp);

        var parsed_json = Boomlagoon.JSON.JSONObject.Parse(payload_gp);
        // The receipt's Payload holds a JSON object whose json and signature fields are passed to
        // the SDK after backslashes are removed.
        var json = parsed_json.GetString("json");
        var signature = parsed_json.GetString("signature");
        JsEval(ref json);
        JsEval(ref signature);

        AppsFlyer.validateReceipt(
                "YOUR_GOOGLE_PLAY_PUBLIC_KEY",
                json, signature, price, "USD", purchaseEvent);
    }

    public void didReceiveConversionData(string conversionData)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData);
    }

    public void didReceiveConversionDataWithError(string error)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
    }

    public void onAppOpenAttribution(string validateResult)
    {
        print("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
    }

    public void onAppOpenAttributionFailure(string error)
    {
        print("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
    }
 }
