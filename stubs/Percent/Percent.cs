// Stand-in for the maker's ad and tracking SDK (namespace Percent), not rebuilt: logs what it is
// asked and sends nothing. BoolEvent is a plain UnityEvent<bool>. The device has no maker UUID here
// (hasUUID is false), so the game keeps its own default.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Percent
{
    [Serializable]
    public class BoolEvent : UnityEvent<bool> { }

    public static class CrossPromotion
    {
        public static void showAds() { Debug.Log("[Percent] CrossPromotion.showAds"); }
    }

    public static class Config
    {
        // The maker's id for this game is not known here.
        public const int GAME_ID = 0;
    }

    public static class UUIDLoader
    {
        public static bool hasUUID() { return false; }
        public static string tryGetUUID() { return string.Empty; }
    }
}

namespace Percent.Event
{
    public class PercentTracker : MonoBehaviour
    {
        public void triggerInAppPurchase(string productId) { Debug.Log("[Percent] triggerInAppPurchase " + productId); }
    }
}
