// Stand-in for the game engine's services: Debug, Application, PlayerPrefs (saved to a file),
// JsonUtility (handed on to Newtonsoft.Json), TextAsset, Resources and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored here, while Unity uses it to pick the object that the
        /// console entry selects when clicked.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        /// <summary>
        /// Listeners always get an empty stack trace from this stub, whereas Unity passes the
        /// call's trace, at least for errors and exceptions by default.
        /// </summary>
        internal static void Raise(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        /// <summary>
        /// This is fixed to true, while in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This is a fixed value, whereas Unity gives the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        /// <summary>The folder of saved data: STANDIN_DATA_DIR, else a folder in the user's profile.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("STANDIN_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "desktop-pet");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// This raises quitting but leaves the process running, whereas Unity's player shuts down
        /// and the editor ignores the call.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }
    }

    /// <summary>Saved to playerprefs.json in Application.persistentDataPath on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> cache;
        static string cachePath;
        static DateTime cacheTime;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Data
        {
            get
            {
                var path = FilePath;
                var time = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (cache == null || path != cachePath || time != cacheTime)
                {
                    cache = time == DateTime.MinValue ? new Dictionary<string, object>()
                        : JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>();
                    cachePath = path;
                    cacheTime = time;
                }
                return cache;
            }
        }
        static void Set(string key, object value) { Data[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue)
        {
            return Data.TryGetValue(key, out var v) && v != null ? (T)Convert.ChangeType(v, typeof(T)) : defaultValue;
        }
        public static void SetString(string key, string value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void Save()
        {
            if (cache == null) return;
            File.WriteAllText(cachePath, JsonConvert.SerializeObject(cache));
            cacheTime = File.GetLastWriteTimeUtc(cachePath);
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>As the engine's: public or [SerializeField] fields, no properties, no dictionaries.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new ObjectReferenceConverter() },
        };
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        sealed class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// A field whose class type lacks [Serializable] is still written here, while Unity's
            /// JsonUtility skips such nested fields.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            && !typeof(IDictionary).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                return fields;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
            // A serializable class is written by its fields, also when it is a collection (as the engine does).
            protected override JsonContract CreateContract(Type objectType)
            {
                return typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        /// <summary>Engine objects are written by instance id, as the engine does.</summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var id = Newtonsoft.Json.Linq.JObject.Load(reader)["instanceID"]?.ToObject<int>() ?? 0;
                if (id == 0) return null;
                return EngineLoop.AllObjects().SelectMany(g => new Object[] { g }.Concat(g.components))
                    .FirstOrDefault(o => o.GetInstanceID() == id && objectType.IsInstanceOfType(o));
            }
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    /// <summary>Assets that a build would hold in its Resources folders; the host adds them by path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
        /// <summary>The host registers an asset under its path (a stand-in for the build's Resources folders).</summary>
        public static void Register(string path, Func<Object> asset) { assets[path] = asset; }
        public static Object Load(string path) { return assets.TryGetValue(path, out var a) ? a() : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}

namespace UnityEngine
{
    public static class GUIUtility
    {
        /// <summary>The system clipboard's text (the windows library's clipboard).</summary>
        public static string systemCopyBuffer
        {
            // Windows Forms clipboard calls need a thread in a single-threaded apartment, which
            // Unity's property does not ask of its caller.
            get { return System.Windows.Forms.Clipboard.GetText(); }
            // Clipboard.SetText throws on null or empty text, while Unity's setter accepts any
            // string.
            set { System.Windows.Forms.Clipboard.SetText(value); }
        }
    }
}
