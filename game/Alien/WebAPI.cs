/*
 * Sends HTTP requests with UnityWebRequest under a swappable provider that supplies the timeout,
 * the retry count and wait, auth, and start, end and error hooks. A Request is an enumerator that
 * a coroutine yields; its Send loop builds a new UnityWebRequest for each try and finally sets
 * response. Network errors and 5xx statuses are tried again up to Retry extra times, and other
 * failures end at once. GetResponse then finds the Response in a finished Request or in a
 * coroutine whose last yield leads to one.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Alien
{
    /// <summary>
    /// HTTP calls through UnityWebRequest. A request is a coroutine: yield it, then read GetResponse.
    /// </summary>
    public static class WebAPI
    {
        /// <summary>
        /// Shared by every request; SetProvider replaces it with a new instance of a subclass.
        /// </summary>
        static DefaultProvider provider = new DefaultProvider();

        public class DefaultProvider
        {
            public virtual string Uri { get { return ""; } }
            public virtual string AppUri { get { return ""; } }
            /// <summary>Extra tries after a request that got no answer or a server fault.</summary>
            public virtual int Retry { get { return 0; } }
            public virtual int RetryWait { get { return 0; } }
            /// <summary>Seconds; 0 waits without limit.</summary>
            public virtual int Timeout { get { return 0; } }
            public virtual void Auth(UnityWebRequest www) { }
            public virtual void OnError(Error error, long respCode, string respText) { }
            public virtual void OnRequestStart(UnityWebRequest request) { }
            public virtual void OnRequestEnd(UnityWebRequest request) { }
        }

        public class Error : Exception
        {
            public Error(string message) : base(message) { }
        }

        public class Response
        {
            public readonly bool success;
            public readonly string text;
            public readonly Error error;

            public Response(bool success, string text, Error error)
            {
                this.success = success;
                this.text = text;
                this.error = error;
            }

            /// <summary>
            /// Lets callers write if (response): a null or failed response counts as false.
            /// </summary>
            public static implicit operator bool(Response response)
            {
                return response != null && response.success;
            }
        }

        public class Request : IEnumerator
        {
            public Response response;
            readonly IEnumerator routine;

            public Request(string method, string url, string body)
            {
                routine = Send(method, url, body);
            }

            public object Current { get { return routine.Current; } }
            public bool MoveNext() { return routine.MoveNext(); }
            public void Reset() { routine.Reset(); }

            IEnumerator Send(string method, string url, string body)
            {
                // Read on the first step, so a SetProvider call after a request has started does
                // not change that request's settings.
                var p = provider;
                for (int attempt = 0; ; attempt++)
                {
                    // A new request for each try, since a UnityWebRequest can be sent only once.
                    var www = new UnityWebRequest(url, method);
                    www.downloadHandler = new DownloadHandlerBuffer();
                    // GET passes a null body, so it gets no upload handler and no JSON
                    // Content-Type.
                    if (body != null)
                    {
                        www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
                        www.SetRequestHeader("Content-Type", "application/json");
                    }
                    www.timeout = p.Timeout;
                    p.Auth(www);
                    p.OnRequestStart(www);
                    yield return www.SendWebRequest();
                    p.OnRequestEnd(www);

                    string text = www.downloadHandler.text;
                    if (!www.isNetworkError && !www.isHttpError)
                    {
                        response = new Response(true, text, null);
                        yield break;
                    }
                    // A request with no answer or a server fault is tried again; any other error status is final.
                    if ((www.isNetworkError || www.responseCode >= 500) && attempt < p.Retry)
                    {
                        // With Retry 2, a request failing with status 503 is sent at attempts 0, 1
                        // and 2, waiting RetryWait seconds between tries, and the third failure is
                        // final.
                        yield return new WaitForSeconds(p.RetryWait);
                        continue;
                    }
                    var error = new Error(www.error);
                    response = new Response(false, text, error);
                    // OnError runs only on the final failure, after response is already stored.
                    p.OnError(error, www.responseCode, text);
                    yield break;
                }
            }
        }

        public static void SetProvider<T>() where T : DefaultProvider, new()
        {
            provider = new T();
        }

        public static Request Get(string url)
        {
            return new Request("GET", url, null);
        }

        public static Request Post(string url, string body)
        {
            return new Request("POST", url, body);
        }

        /// <summary>
        /// The response of a finished request, or of a finished coroutine whose last yield leads to one.
        /// </summary>
        public static Response GetResponse(IEnumerator request)
        {
            // A Request is itself an IEnumerator, so it is tested first; otherwise the walk
            // follows Current down nested coroutines. For Login's Call the last Current is a
            // Response, which is not an enumerator, so the loop stops and returns it; an
            // unfinished Request gives null.
            object op = request;
            while (!(op is Request) && op is IEnumerator)
                op = (op as IEnumerator).Current;
            return op is Request ? (op as Request).response : op as Response;
        }
    }
}
