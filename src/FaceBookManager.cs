/*
 * Starts the Facebook SDK once, keeps this object across scene loads and exposes the instance
 * through the static Instance for logging revenue as app events. Initialization is asynchronous:
 * InitCallback runs later and records app activation. OnHideUnity pauses game time whenever the
 * SDK covers the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FaceBookManager : MonoBehaviour
{
    public static FaceBookManager Instance;

    private void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }

        DontDestroyOnLoad(gameObject);

        Instance = this;
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Scaled time stops, which also halts anything timed with Time.deltaTime, such as the
            // receipt-request timeout in IapManager.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public void LogEvent(string eventName, double revenue)
    {
        var param = new Dictionary<string, object>();
        // The currency is always USD, whatever the store's local currency.
        param[AppEventParameterName.Currency] = "USD";

        // The double revenue is narrowed to float for the SDK call.
        FB.LogAppEvent(eventName, (float)revenue, param);
    }
}
