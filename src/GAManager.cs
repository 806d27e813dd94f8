/*
 * Exposes a scene object holding a Google Analytics tracker through a static Instance and opens an
 * analytics session on Start.
 */
using UnityEngine;

public class GAManager : MonoBehaviour
{
    public static GAManager Instance { get; set; }
    public GoogleAnalyticsV3 analytics;

    private bool created = false;

    void Awake()
    {
        if (!created)
        {
            created = true;
        }
        else
        {
            Destroy(gameObject);
        }

        Instance = this;
    }

    void Start()
    {
        analytics.StartSession();
    }
}
