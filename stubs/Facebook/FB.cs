// Stand-in for the Facebook SDK (Facebook.Unity), not rebuilt: logs what it is asked and calls back
// as the SDK would. Init succeeds at once (IsInitialized turns true, then the init callback runs);
// the game is never hidden, so the hide callback is not called. Nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class AppEventParameterName
    {
        public const string Currency = "fb_currency";
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[Facebook] Init");
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Debug.Log("[Facebook] ActivateApp"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Facebook] LogAppEvent " + logEvent + " " + valueToSum + " {" + values + "}");
        }
    }
}
