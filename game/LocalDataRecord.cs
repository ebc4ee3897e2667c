/*
 * Persists client state in PlayerPrefs, each value written as JSON by SavePlayerPrefs under a
 * fixed key and read back with CommonUtility.FromJson. Getters return a default object when the
 * key is missing or empty, without saving it, except the new-Capoo records. New-Capoo and
 * achievement data are kept as one JSON list holding an entry per account, matched against
 * WebApiManager.Instance.login.loginInfo.id, so the login info must be set before those methods
 * run. Each change reads the whole list, edits it and writes the whole list back.
 */
using NORNERIO.Table;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class LocalDataRecord
{
    public static string GetLoginTokenRecordInfo()
    {
        string tokenInfo;
        // The token was saved through SavePlayerPrefs as a JSON string, so it is decoded with
        // FromJson; a missing key gives an empty string.
        string getInfoString = PlayerPrefs.GetString("LoginTokenRecord");
        if (!string.IsNullOrEmpty(getInfoString))
        {
            tokenInfo = CommonUtility.FromJson<string>(getInfoString);
        }
        else
        {
            tokenInfo = "";
        }
        return tokenInfo;
    }

    public static void RemoveLoginTokenRecordInfo()
    {
        PlayerPrefs.DeleteKey("LoginTokenRecord");
        Debug.Log($"LocalDataRecord RemoveLoginTokenRecordInfo.");
    }

    public static void SetLoginTokenRecordInfo(string token)
    {
        SavePlayerPrefs(token, "LoginTokenRecord");
        // Logs only whether a non-empty token can be read back, never the token itself.
        Debug.Log($"LocalDataRecord SetLoginTokenRecordInfo: token saved: {!string.IsNullOrEmpty(GetLoginTokenRecordInfo())}");
    }

    public static NewCapooRecord GetNewCapooRecord()
    {
        var allCapooRecord = GetAllNewCapooRecord();

        foreach (var record in allCapooRecord)
        {
            // Returns the first record for the current account; with none, a new empty record is
            // appended and the list saved.
            if (record.account.Equals(WebApiManager.Instance.login.loginInfo.id))
            {
                return record;
            }
        }

        // Reached only when no stored record has the current account id.
        return RestAccountNewCapooRecord(allCapooRecord);
    }



    /// <summary>
    /// An unparseable stored value yields an empty list that is not saved here; a missing key
    /// yields a list holding a new record for the current account, which is saved at once.
    /// </summary>
    static List<NewCapooRecord> GetAllNewCapooRecord()
    {
        var getInfoString = PlayerPrefs.GetString("NewCapooRecord");

        if (!string.IsNullOrEmpty(getInfoString))
        {
            List<NewCapooRecord> list;
            try
            {
                list = CommonUtility.FromJson<List<NewCapooRecord>>(getInfoString);
            }
            catch (Exception)
            {
                list = new List<NewCapooRecord>();
            }
            return list;
        }

        var newList = new List<NewCapooRecord>();
        RestAccountNewCapooRecord(newList);

        return newList;
    }

    public static void AddNewCapooRecord(string collectID)
    {
        var allCapooRecord = GetAllNewCapooRecord();

        foreach (var record in allCapooRecord)
        {
            if (record.account.Equals(WebApiManager.Instance.login.loginInfo.id))
            {
                // List.Add allows the same id twice; the list is saved even when no record matches
                // the account, in which case nothing is added.
                if (record.newCapoos != null)
                    record.newCapoos.Add(collectID);
            }
        }

        SavePlayerPrefs(allCapooRecord, "NewCapooRecord");
    }

    public static void RemoveNewCapooRecord(string collectID)
    {
        var allCapooRecord = GetAllNewCapooRecord();

        foreach (var record in allCapooRecord)
        {
            if (record.account.Equals(WebApiManager.Instance.login.loginInfo.id))
            {
                // List.Remove drops only the first occurrence of the id, and does nothing if it is
                // absent.
                if (record.newCapoos != null)
                    record.newCapoos.Remove(collectID);
            }
        }

        SavePlayerPrefs(allCapooRecord, "NewCapooRecord");
    }

    /// <summary>
    /// Mutates the list passed in and saves the whole list, so the caller's list and PlayerPrefs
    /// stay in step.
    /// </summary>
    static NewCapooRecord RestAccountNewCapooRecord(List<NewCapooRecord> oriList)
    {
        var newRecord = new NewCapooRecord()
        {
            account = WebApiManager.Instance.login.loginInfo.id,
            newCapoos = new List<string>()
        };

        oriList.Add(newRecord);
        SavePlayerPrefs(oriList, "NewCapooRecord");

        return newRecord;
    }

    public static TutorialInfo RefreshTutorialDoneInfo()
    {
        TutorialInfo tutorialInfo;
        var getInfoString = PlayerPrefs.GetString("CapooTutorialProcess");
        if (!string.IsNullOrEmpty(getInfoString))
        {
            tutorialInfo = CommonUtility.FromJson<TutorialInfo>(getInfoString);
        }
        else
        {
            // Without a saved value the tutorial counts as not done.
            tutorialInfo = new TutorialInfo() { tutorialIsDone = false };
        }
        return tutorialInfo;
    }

    public static void SetTutorialDoneInfo(bool isDone)
    {
        SavePlayerPrefs(new TutorialInfo() { tutorialIsDone = isDone }, "CapooTutorialProcess");
    }

    public static LocalSystemSetting RefreshLocalSystemSetting()
    {
        LocalSystemSetting localSystemSetting;
        var getInfoString = PlayerPrefs.GetString("LocalSystemSetting");
        if (!string.IsNullOrEmpty(getInfoString))
        {
            localSystemSetting = CommonUtility.FromJson<LocalSystemSetting>(getInfoString);
        }
        else
        {
            // Defaults when nothing is saved: volumes at 100, empty language, both layer flags
            // off; this default is not written back.
            localSystemSetting = new LocalSystemSetting()
            {
                extendedScreenSetting = 0,
                BgmVolumeSetting = 100,
                SoundEffectVolumeSetting = 100,
                languageSetting = "",
                displayLayerSetting = false,
                displayMenuEntranceLayerSetting = false
            };
        }
        return localSystemSetting;
    }

    public static void SetLocalSystemSetting(LocalSystemSetting setting)
    {
        // The stored language wins over setting.languageSetting, so this method never changes the
        // language; only SetLanguageSetting does. Example: stored "en", caller passes "tw", saved
        // value stays "en".
        var saveLanguage = RefreshLocalSystemSetting().languageSetting;

        SavePlayerPrefs(new LocalSystemSetting()
        {
            extendedScreenSetting = setting.extendedScreenSetting,
            BgmVolumeSetting = setting.BgmVolumeSetting,
            SoundEffectVolumeSetting = setting.SoundEffectVolumeSetting,
            languageSetting = saveLanguage,
            displayLayerSetting = setting.displayLayerSetting,
            displayMenuEntranceLayerSetting = setting.displayMenuEntranceLayerSetting
        },
        "LocalSystemSetting");
    }

    public static void SetLanguageSetting(string language)
    {
        // Reads the current settings so every field but the language is kept as stored.
        var saveinfo = RefreshLocalSystemSetting();
        saveinfo.languageSetting = language;
        SavePlayerPrefs(saveinfo,
        "LocalSystemSetting");
    }

    /// <summary>
    /// 刷新客戶端緩存清除紀錄
    /// </summary>
    /// <returns></returns>
    public static CacheClearRecord RefreshCacheClearRecord()
    {
        CacheClearRecord cacheClearRecord;
        var getInfoString = PlayerPrefs.GetString("CacheClearRecord");
        if (!string.IsNullOrEmpty(getInfoString))
        {
            cacheClearRecord = CommonUtility.FromJson<CacheClearRecord>(getInfoString);
        }
        else
        {
            // Without a saved record the cache counts as not cleared.
            cacheClearRecord = new CacheClearRecord() { isCacheClear = false, };
        }
        return cacheClearRecord;
    }

    /// <summary>
    /// 設定緩存清除紀錄
    /// </summary>
    public static void SetCacheClearRecord(bool isClear)
    {
        SavePlayerPrefs(new CacheClearRecord()
        {
            isCacheClear = isClear,
        },
           "CacheClearRecord");
    }

    public static void SavePlayerPrefs<T>(T json, string key)
    {
        string jsonString = CommonUtility.ToJson(json);

        PlayerPrefs.SetString(key, jsonString);
        // The login token is masked in the log; any other value is printed through its ToString.
        object logValue = key == "LoginTokenRecord" ? (object)"***" : json;
        Debug.Log($"LocalDataRecord SavePlayerPrefs: Key: {key} value: {logValue} HasKey: {PlayerPrefs.HasKey(key)}");
    }

    public static void SetAchievementData(Dictionary<string, BigInteger> data)
    {
        var newAch = new Achievement()
        {
            account = WebApiManager.Instance.login.loginInfo.id,
            achievements = data
        };
        //有存檔
        string getInfoString = PlayerPrefs.GetString("LocalAchievementData");
        if (!string.IsNullOrEmpty(getInfoString))
        {
            // Replaces the whole dictionary of the first record for this account and saves; with
            // no such record the new one is appended.
            List<Achievement> achList = CommonUtility.FromJson<List<Achievement>>(getInfoString);
            foreach (var ach in achList)
            {
                if (ach.account == WebApiManager.Instance.login.loginInfo.id)
                {
                    ach.achievements = data;
                    SavePlayerPrefs(achList, "LocalAchievementData");
                    return;
                }
            }
            achList.Add(newAch);
            SavePlayerPrefs(achList, "LocalAchievementData");
        }
        else
        {
            List<Achievement> newAchList = new List<Achievement>();
            newAchList.Add(newAch);

            SavePlayerPrefs(newAchList, "LocalAchievementData");
        }

    }

    public static Achievement RefreshAchievementData()
    {
        Achievement ach = null;
        string getInfoString = PlayerPrefs.GetString("LocalAchievementData");
        if (!string.IsNullOrEmpty(getInfoString))
        {
            List<Achievement> achList = CommonUtility.FromJson<List<Achievement>>(getInfoString);
            foreach (var item in achList)
            {
                if (item.account == WebApiManager.Instance.login.loginInfo.id)
                {
                    ach = item;
                    break;
                }
            }

            if (ach != null)
            {
                // Adds every table type missing from the stored dictionary with value 0; stored
                // keys not in the table are kept, and the filled result is not saved.
                for (int i = 0; i < TableManager.Instance.achievementnamesTable.Length; i++)
                {
                    //未有該成就項目
                    if (!ach.achievements.ContainsKey(TableManager.Instance.achievementnamesTable[i].type))
                    {
                        ach.achievements.Add(TableManager.Instance.achievementnamesTable[i].type, 0);
                    }

                }
            }
            else
            {
                // An account with no stored record gets the default, which is not saved until
                // SetAchievementData runs.
                ach = ReturnDefaultAchievement();
            }

        }
        else
        {
            ach = ReturnDefaultAchievement();
        }

        return ach;
    }

    public static Achievement ReturnDefaultAchievement()
    {
        var dict = new Dictionary<string, BigInteger>();
        for (int i = 0; i < TableManager.Instance.achievementnamesTable.Length; i++)
        {
            // The check keeps repeated table types from throwing in Add, so each type appears once
            // at 0.
            if (!dict.ContainsKey(TableManager.Instance.achievementnamesTable[i].type))
            {
                dict.Add(TableManager.Instance.achievementnamesTable[i].type, 0);
            }
        }

        return new Achievement()
        {
            account = WebApiManager.Instance.login.loginInfo.id,
            achievements = dict
        };
    }
}
