/*
 * Provides a lazily found and cached scene instance of this component and a static LogEvent entry
 * point that takes an event and an optional win or lose amount, which defaults to 0.
 */
using UnityEngine;

public class FireBaseAnalyticsIntegration : MonoBehaviour
{
    #region Singleton
    static FireBaseAnalyticsIntegration _instance;
    public static FireBaseAnalyticsIntegration SharedInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FireBaseAnalyticsIntegration)) as FireBaseAnalyticsIntegration;
            }
            return _instance;
        }
    }
    #endregion

    static bool isFirebaseReadyToUse;

    public static void LogEvent(FireBaseEvents eventName, float winOrLoseAmount = 0)
    {        
    }
}
