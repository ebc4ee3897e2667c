// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): sends nothing; it keeps the design events it is
// given once initialised, for a look by a test or a host.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static bool Initialized { get; private set; }

        /// <summary>The design events received after Initialize, oldest first.</summary>
        public static readonly List<KeyValuePair<string, float?>> DesignEvents = new List<KeyValuePair<string, float?>>();

        public static void Initialize() { Initialized = true; }

        public static void NewDesignEvent(string eventName) { AddDesignEvent(eventName, null); }
        public static void NewDesignEvent(string eventName, float eventValue) { AddDesignEvent(eventName, eventValue); }

        static void AddDesignEvent(string eventName, float? value)
        {
            if (!Initialized) { Debug.LogWarning("GameAnalytics: not initialised, event dropped: " + eventName); return; }
            DesignEvents.Add(new KeyValuePair<string, float?>(eventName, value));
        }
    }
}
