/*
 * Declares a static impression listener that never invokes the supplied callback at all.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class GAMopubIntegration
{
    public static void ListenForImpressions(System.Action<string> callback)
    {
    }
}
