/*
 * Declares a static impression listener with an empty body that ignores callbacks.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class GAMaxIntegration
{
    public static void ListenForImpressions(System.Action<string> callback)
    {
    }
}
