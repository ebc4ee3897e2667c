/*
 * Keeps one account's achievement counters keyed by id; SetAchievementData adds a count to an
 * existing counter and reports the new total to analytics, ignoring empty or unknown ids.
 */
using AK.Analytics;
using NORNERIO.Table;
using System.Numerics;
using System.Collections.Generic;
using Alien;
using static AK.Analytics.AnalyticsUtility;

public class Achievement
{
    public string account;
    public Dictionary<string, BigInteger> achievements;

    public void SetAchievementData(string id, uint count)
    {
        if (!string.IsNullOrEmpty(id))
            if (achievements.ContainsKey(id))
            {
                achievements[id] += count;

                //Analytics
                AnalyticsUtility.SendEvent(WebApiManager.Instance.appInfo.appUserInfo, id, achievements[id]);
            }
    }
}
