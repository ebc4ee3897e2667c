using UnityEngine;
using System.IO;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public static class SaveSystem
{
    public static void SaveToPlayerPref<T>(string key, T saveData) where T : class
    {
        var json = JsonUtility.ToJson(saveData);
        PlayerPrefs.SetString(key, json);
        DebugMessage($"[SaveSystem]Save: key = {key}, json = {json}");
    }

    public static T LoadFromPlayerPref<T>(string key) where T : class, new()
    {
        var json = PlayerPrefs.GetString(key);
        var data = JsonUtility.FromJson<T>(json);
        DebugMessage($"[SaveSystem]Load: key = {key}, json = {json}");
        return data;
    }

#if (UNITY_EDITOR)
    [Button]
#endif
    public static void SaveBinary<T>(T data, string path)
    {
        try
        {
            byte[] bytes = SerializationUtility.SerializeValue(data, DataFormat.Binary);
            File.WriteAllBytes(path, bytes);
        }
        catch (System.Exception)
        {
            throw;
        }
    }

#if (UNITY_EDITOR)
    [Button]
#endif
    public static T LoadBinary<T>(string path)
    {
        return SerializationUtility.DeserializeValue<T>(File.ReadAllBytes(path), DataFormat.Binary);
    }

    private static void DebugMessage(string msg)
    {
    }
}
