// Stand-in for the MoPub ads bridge (global MopubCommunicator), not rebuilt: logs each call and calls
// back as the SDK would, with no ad shown. An interstitial is ready only after loadInterstitial();
// showInterstitial uses it up and reports true. showVideo reports the (stand-in) video as watched at once.
using System;
using UnityEngine;

public delegate void MopubCallback();

public class MopubCommunicator
{
    public static MopubCommunicator Instance { get; } = new MopubCommunicator();

    bool interstitialLoaded;

    public bool hasInsterstital() { return interstitialLoaded; }

    public void loadInterstitial()
    {
        Debug.Log("[Mopub] loadInterstitial");
        interstitialLoaded = true;
    }

    public void showInterstitial(Action<bool> onClosed)
    {
        bool shown = interstitialLoaded;
        interstitialLoaded = false;
        Debug.Log("[Mopub] showInterstitial " + (shown ? "shown" : "none loaded"));
        if (onClosed != null) onClosed(shown);
    }

    public void showVideo(MopubCallback onWatched)
    {
        Debug.Log("[Mopub] showVideo");
        if (onWatched != null) onWatched();
    }
}
