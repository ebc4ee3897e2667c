using System.Numerics;
using Alien;
using GameAnalyticsSDK;

namespace AK.Analytics
{
    public static class AnalyticsUtility
    {
        /// <summary>Sends an achievement's new total as a design event "Achievement:{id}".</summary>
        public static void SendEvent(CapooAppUserInfo userInfo, string id, BigInteger total)
        {
            GameAnalytics.NewDesignEvent("Achievement:" + id, (float)total);
        }
    }
}
