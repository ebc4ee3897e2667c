/*
 * Wraps Newtonsoft JSON conversion and looks up localized display text. GetDisplayText reads the
 * stored language code and compares it with the code before the first comma of the "LanguageName"
 * row's en and zh_tw entries. It returns the key's text from the matching column and falls back to
 * English for any other code.
 */
using UnityEngine;
using Newtonsoft.Json;
using NORNERIO.Table;

/// <summary>
/// 共用的方法類別
/// </summary>
public class CommonUtility : MonoBehaviour
{
    public static readonly JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
    {
        NullValueHandling = NullValueHandling.Ignore,
    };

    public static T FromJson<T>(string jsonStr)
    {
        // With NullValueHandling.Ignore, a null in the JSON leaves the target member at its
        // default value instead of assigning null.
        return JsonConvert.DeserializeObject<T>(jsonStr, jsonSerializerSettings);
    }

    public static string ToJson(object data)
    {
        return JsonConvert.SerializeObject(data);
    }

    public static string GetDisplayText(string key)
    {
        string returnVal = "";

        string currlanguageSetting = LocalDataRecord.RefreshLocalSystemSetting().languageSetting;
        ConstString langNameTableData = ConstStringHelper.GetByID("LanguageName"); // 語言代碼資訊
        if (langNameTableData.en.Split(',')[0].Equals(currlanguageSetting)) // 如果是英文
        {
            returnVal = ConstStringHelper.GetByID(key).en;
        }
        else if (langNameTableData.zh_tw.Split(',')[0].Equals(currlanguageSetting)) // 如果是繁體中文
        {
            returnVal = ConstStringHelper.GetByID(key).zh_tw;
        }
        else
        {
            returnVal = ConstStringHelper.GetByID(key).en;
        }

        return returnVal;
    }
}
