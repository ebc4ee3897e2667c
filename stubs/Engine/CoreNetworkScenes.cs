// Stand-in for the game engine's UnityWebRequest (real HTTP through HttpWebRequest, run in the
// background and waited on as an async operation) and its SceneManager (the host builds each scene in code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        internal byte[] bytes;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool finished;
        public string url;
        public string method = kHttpVerbGET;
        /// <summary>Seconds; 0 is no limit.</summary>
        public int timeout;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get { return finished; } }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        public string GetRequestHeader(string name) { return headers.TryGetValue(name, out var v) ? v : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            // A thread of its own: a blocking send on the thread pool can starve the pool of the threads its own I/O needs.
            new Thread(() => { Send(); finished = true; EngineLoop.Post(op.Finish); }) { IsBackground = true }.Start();
            return op;
        }

        void Send()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Proxy = null;
                if (timeout > 0) request.Timeout = request.ReadWriteTimeout = timeout * 1000;
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                    else request.Headers[h.Key] = h.Value;
                }
                if (uploadHandler?.bytes != null)
                {
                    request.ContentLength = uploadHandler.bytes.Length;
                    using (var s = request.GetRequestStream()) s.Write(uploadHandler.bytes, 0, uploadHandler.bytes.Length);
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { response = r; }
                using (response)
                {
                    responseCode = (long)response.StatusCode;
                    Read(response.GetResponseStream());
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.StatusDescription;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                // Every failure other than a timeout gets this one message in this stub, whereas
                // Unity reports the cause, such as a host name that cannot be resolved.
                error = e is WebException we && we.Status == WebExceptionStatus.Timeout ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        void Read(Stream stream)
        {
            if (downloadHandler == null) return;
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                downloadHandler.bytes = ms.ToArray();
            }
        }

        /// <summary>
        /// Does nothing in this stub. Unity's Dispose releases the request and aborts it if it is
        /// still running, while here the send thread runs on and still posts its finish.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;

        /// <summary>The host registers the code that builds a scene (a stand-in for the scene files).</summary>
        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // An unregistered name throws here, whereas Unity logs an error and, for
            // LoadSceneAsync, returns null.
            if (!builders.TryGetValue(sceneName, out var build)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded.");
            var op = new AsyncOperation();
            EngineLoop.AtEndOfFrame(() =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (var g in EngineLoop.AllObjects().Where(g => g.transform.parent == null && !g.keepOnLoad)) Object.DestroyImmediate(g);
                active = new Scene { name = sceneName };
                build();
                op.Finish();
            });
            return op;
        }
    }
}
