// Stand-in for the AppsFlyer SDK (global AppsFlyer), not rebuilt: logs each call with its arguments
// and sends nothing, so no conversion data or validation result ever comes back.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    static void Log(string text) { Debug.Log("[AppsFlyer] " + text); }

    static string Values(Dictionary<string, string> values)
    {
        return values == null || values.Count == 0 ? "" : " {" + string.Join(", ", values.Select(p => p.Key + "=" + p.Value)) + "}";
    }

    public static void setIsDebug(bool shouldEnable) { Log("setIsDebug " + shouldEnable); }
    public static void init(string devKey, string callbackObject) { Log("init " + devKey + " " + callbackObject); }
    public static void setAppID(string appleAppId) { Log("setAppID " + appleAppId); }
    public static void loadConversionData(string callbackObject) { Log("loadConversionData " + callbackObject); }
    public static void setCurrencyCode(string currencyCode) { Log("setCurrencyCode " + currencyCode); }
    public static void setCustomerUserID(string customerUserId) { Log("setCustomerUserID " + customerUserId); }

    /// <summary>
    /// Unlike the SDK, no receipt is checked, and publicKey is dropped from the log.
    /// </summary>
    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
    {
        Log("validateReceipt " + purchaseData + " signature=" + signature + " price=" + price + " " + currency + Values(extraParams));
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Log("trackRichEvent " + eventName + Values(eventValues));
    }
}
