/*
 * Wraps the account server's POST calls: each public method builds an anonymous body and hands it
 * to Call, which sends it through WebAPI, yields the request and then its Response, and then runs
 * a callback that stores the parsed reply. Callers run the returned enumerator as a coroutine and
 * then read loginInfo, appActiveInfo or keyResponse.
 */
using System;
using System.Collections;

namespace Alien
{
    /// <summary>
    /// The account server calls. Each is a coroutine whose last yield is its response.
    /// </summary>
    public class Login
    {
        /// <summary>
        /// Starts as an empty LoginInfo so it can be read before any call; a failed login or token
        /// check leaves the previous value in place.
        /// </summary>
        public LoginInfo loginInfo = new LoginInfo();
        public AppActive appActiveInfo;
        public ForgetKeyResponse keyResponse;

        public IEnumerator LoginExecute(string account, string password, string app)
        {
            // The URL is read now, but the body is serialized and sent only when the caller first
            // steps the enumerator.
            return Call(WebApiManager.Instance.API_Login(), new { account, password, app }, response =>
            {
                if (response)
                    loginInfo = CommonUtility.FromJson<LoginInfo>(response.text);
            });
        }

        /// <summary>A logout that the server accepts also forgets the stored token.</summary>
        public IEnumerator LogOut()
        {
            return Call(WebApiManager.Instance.API_Logout(), new { }, response =>
            {
                if (response)
                    LocalDataRecord.RemoveLoginTokenRecordInfo();
            });
        }

        public IEnumerator ActiveApp(string app, bool enabled)
        {
            return Call(WebApiManager.Instance.API_AppActive(), new { app, enabled }, response =>
            {
                if (response)
                    appActiveInfo = CommonUtility.FromJson<AppActive>(response.text);
            });
        }

        public IEnumerator VerifyToken(string token)
        {
            return Call(WebApiManager.Instance.API_VerifyToken(), new { token }, response =>
            {
                if (response)
                    loginInfo = CommonUtility.FromJson<LoginInfo>(response.text);
            });
        }

        /// <summary>
        /// The reply's error code is kept whether the call succeeded or not; with no reply body it is empty.
        /// </summary>
        public IEnumerator SendAppKey(string email, string phone)
        {
            return Call(WebApiManager.Instance.API_SendAppKey(), new { email, phone }, response =>
            {
                // Cleared first so a reply from an earlier call never survives; a null response or
                // unreadable text throws inside the try and leaves it null until the fallback
                // below.
                keyResponse = null;
                try
                {
                    keyResponse = CommonUtility.FromJson<ForgetKeyResponse>(response.text);
                }
                catch (Exception) { }
                if (keyResponse == null)
                    keyResponse = new ForgetKeyResponse();
            });
        }

        IEnumerator Call(string url, object body, Action<WebAPI.Response> onResponse)
        {
            var request = WebAPI.Post(url, CommonUtility.ToJson(body));
            yield return request;

            var response = WebAPI.GetResponse(request);
            // The Response is yielded last so WebAPI.GetResponse on this coroutine finds it;
            // onResponse runs only when the coroutine is stepped once more past that yield.
            yield return response;
            onResponse(response);
        }
    }
}
