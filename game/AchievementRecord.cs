using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using NORNERIO.Table;
using UnityEngine;

/// <summary>
/// Holds the account's achievement counts, saves them on every check and shows the icon window when
/// a count newly reaches one of its type's unlock numbers.
/// </summary>
public class AchievementRecord : MonoBehaviour
{
    public static AchievementRecord Instance;

    public AchievementIconController achievementIcon;
    public AchievementHintController achievementHint;

    public Achievement localAchievement;
    /// <summary>Each type's count at its last check, to tell a newly reached unlock number.</summary>
    private Dictionary<string, BigInteger> checkedCounts;

    void Awake()
    {
        Instance = this;
        localAchievement = LocalDataRecord.RefreshAchievementData();
        checkedCounts = new Dictionary<string, BigInteger>(localAchievement.achievements);
    }

    public void CheckAchievement(string type)
    {
        if (!localAchievement.achievements.TryGetValue(type, out var count))
            return;
        checkedCounts.TryGetValue(type, out var before);
        checkedCounts[type] = count;
        LocalDataRecord.SetAchievementData(localAchievement.achievements);

        if (!TableManager.Instance.achievementnamesTable.Any(row => row.type == type && before < row.unlock_number && row.unlock_number <= count))
            return;
        achievementIcon.cameraController.Show();
        achievementIcon.Initial();
        achievementHint.Initial(ShareToken());
    }

    public void ShowWebsite()
    {
        Application.OpenURL(TableManager.Instance.appsettingsTable.Dev[0].ArchieveUrl + "?lang=" + WebsiteLanguage() + "&jwt=" + ShareToken());
    }

    /// <summary>"tw" for Traditional Chinese, else "en", as the hint's links use.</summary>
    private static string WebsiteLanguage()
    {
        string tw = ConstStringHelper.GetByID("LanguageName").zh_tw.Split(',')[0];
        return tw.Equals(LocalDataRecord.RefreshLocalSystemSetting().languageSetting) ? "tw" : "en";
    }

    /// <summary>An unsigned JWT (alg "none") carrying the account and its achievement counts.</summary>
    private string ShareToken()
    {
        var payload = new { account = localAchievement.account, achievements = localAchievement.achievements };
        return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(CommonUtility.ToJson(payload)) + ".";
    }

    private static string Base64Url(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
