/*
 * Runs server calls as Unity coroutines through one singleton component. Each controller method
 * starts a request on the shared Login, CapooAppInfo or CapooCollection object, yields it, then
 * yields the WebAPI response. Last, it yields a Result holding success, a message and the data
 * that object now holds, and callers pull that last value out with the GetResult extensions. The
 * private MyProvider supplies base URLs from the settings table, retry and timeout values and the
 * bearer token, and it forwards errors and request start and end to the singleton's events. Awake
 * hooks two error handlers, one of which shows a hint on the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alien;
using frame8.Logic.Misc.Other.Extensions;
using System;
using UnityEngine.Networking;
using NORNERIO.Table;

public static class WebApiManagerExtension
{
    public static WebApiManager.Result GetResult(this IEnumerator op)
    {
        // Walks down while Current is itself an enumerator, so a coroutine whose last yield is
        // another coroutine still reaches the innermost value. If that value is not a Result, the
        // method returns null.
        while (op.Current is IEnumerator)
            op = op.Current as IEnumerator;
        return op.Current as WebApiManager.Result;
    }

    public static WebApiManager.Result<T> GetResult<T>(this IEnumerator op)
    {
        while (op.Current is IEnumerator)
            op = op.Current as IEnumerator;
        // An exact Result<T> is returned as is. Any other Result, such as Logout's plain one, is
        // copied into a Result<T> that keeps success and message but leaves data at its default.
        if (op.Current is WebApiManager.Result<T>)
            return op.Current as WebApiManager.Result<T>;
        else if (op.Current is WebApiManager.Result)
            return new WebApiManager.Result<T>(op.Current as WebApiManager.Result);
        else
            return null;
    }
}

public class WebApiManager : MonoBehaviour
{

    #region Variable Declarations
    private readonly MyProvider myProvider = new MyProvider();
    public static WebApiManager Instance = null;

    public readonly Login login = new Login();
    public readonly CapooAppInfo appInfo = new CapooAppInfo();
    public readonly CapooCollection collection = new CapooCollection();
    public readonly WebAPIErrorHandler errorHandler = new WebAPIErrorHandler();

    public delegate void OnErrorDel(ApiError error);
    public event OnErrorDel OnError;

    public delegate void OnRequestStartDel(UnityWebRequest request);
    public event OnRequestStartDel OnRequestStart;

    public delegate void OnRequestEndDel(UnityWebRequest request);
    public event OnRequestEndDel OnRequestEnd;

    string _successCode = "200";
    public string successCode
    {
        get{ return _successCode;}
        // Assignments are ignored, so successCode always reads "200".
        set{}
    }

    /// <summary>基本請求結果</summary>
    public class Result
    {
        public readonly bool success;
        public readonly string message;
        public static implicit operator bool(Result result)
        {
            // Lets callers write if (result); a null result and a failed one both count as false.
            return result != null && result.success;
        }
        public Result() { }
        public Result(Result result)
        {
            success = result.success;
            message = result.message;
        }
        public Result(bool success, string message)
        {
            this.success = success;
            this.message = message;
        }
    }

    /// <summary>附帶額外資料的結果</summary>
    public class Result<T> : Result
    {
        /// <summary>
        /// This stays at its default when the object is built from a plain Result.
        /// </summary>
        public readonly T data;
        public Result() { }
        public Result(Result result) : base(result) { }
        public Result(bool success, string message, T data) : base(success, message)
        {
            this.data = data;
        }
    }
    #endregion

    #region API Provider

    /// 基本網路API接口
    private class MyProvider : WebAPI.DefaultProvider
    {
        public List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();

        /// 伺服器網域位置
        public override string Uri
        {
            get {
                // Both base URLs are read from the first Public row of the settings table on each
                // access, so TableManager must have loaded that table before any URL is built.
                return TableManager.Instance.appsettingsTable.Public[0].accountServerUrl;
            }
        }

        public override string AppUri
        {
            get {
                return TableManager.Instance.appsettingsTable.Public[0].gameServerUrl;
            }
        }

        /// 重新請求次數
        public override int Retry
        {
            get { return 10; }
        }

        /// 每次重新請求時的等待秒數
        public override int RetryWait
        {
            get { return 1; }
        }

        /// Timeout(單位為秒)
        public override int Timeout
        {
            get { return 50; }
        }

        /// 每次呼叫請求時, 授權用的, 包含token驗證
        public override void Auth(UnityWebRequest www)
        {
            // The token is read through LocalDataRecord on every request, so a token saved after
            // login applies to the next call. An empty token still sends the header, with nothing
            // after "Bearer ".
            string chatKey = LocalDataRecord.GetLoginTokenRecordInfo();
            www.SetRequestHeader("Authorization", "Bearer " + chatKey);
        }

        /// 錯誤處理
        public override void OnError(WebAPI.Error error, long respCode, string respText)
        {
            // Only the response code and body text reach subscribers, not the WebAPI.Error value.
            // Instance must already be set by Awake before a request can fail here.
            if (Instance.OnError != null)
                Instance.OnError(new ApiError(respCode, respText));
        }

        public override void OnRequestStart(UnityWebRequest request)
        {
            if(Instance.OnRequestStart != null)
                Instance.OnRequestStart(request);
        }

        public override void OnRequestEnd(UnityWebRequest request)
        {
            if(Instance.OnRequestEnd != null)
                Instance.OnRequestEnd(request);
        }
    }

    /// API呼叫錯誤
    public class ApiError
    {
        public long respCode;
        public string msg;

        public ApiError(long code, string msg)
        {
            respCode = code;
            this.msg = msg;
        }
    }
    #endregion

    #region API Definition

    /// 登入用的API位址
    public string API_Login()
    {
        return myProvider.Uri + "/login/appkey";
    }

    /// 登出用的API位址
    public string API_Logout()
    {
        return myProvider.Uri + "/logout";
    }

    /// 驗證Token用的API位址
    public string API_VerifyToken()
    {
        return myProvider.Uri + "/verify/token";
    }

    /// 取得使用者資訊用的API位址
    public string API_UserInfo()
    {
        return myProvider.Uri + "/user/info";
    }

    /// 開放遊戲功能用的API位置
    public string API_AppActive()
    {
        return myProvider.Uri + "/app";
    }

    /// 顯示顧客訊息用的API位址
    public string API_AppUserInfo()
    {
        // Game-side paths are built on AppUri, while the login, logout, token, user, app and key
        // paths are built on Uri.
        return myProvider.AppUri + "/cppals/user/info";
    }

    /// 更新抽到的Capoo列表的API位址
    public string API_RefreshCapooCollection()
    {
        return myProvider.AppUri + "/cppals/user/collection";
    }

    ///APP遊戲時間計算API位址
    public string API_AppTimeCount()
    {
        return myProvider.AppUri + "/cppals/user/count";
    }

    /// 抽取新Capoo的API位址
    public string API_GainNewCapooGacha()
    {
        return myProvider.AppUri + "/cppals/user/collection/gacha";
    }

    /// 兌換代碼的API位址
    public string API_ExchangeCode()
    {
        return myProvider.AppUri + "/cppals/user/collection/code";
    }

    /// 領取獎勵的API位址
    public string API_Reward()
    {
        return myProvider.AppUri + "/cppals/dailyreward";
    }

    /// 發送AppKey的API位址
    public string API_SendAppKey()
    {
        return myProvider.Uri + "/account/sendappkey";
    }
    #endregion

    public WebApiManager()
    {
        // Registers MyProvider with WebAPI when the component is constructed, ahead of any
        // request.
        WebAPI.SetProvider<MyProvider>();
    }

    void Awake()
    {
        // Only the first instance becomes Instance. MyProvider raises events only on Instance, so
        // handlers that later instances add to their own events never fire.
        if(Instance == null)
            Instance = this;

        // Multicast handlers run in subscription order, so the shared error handler sees each
        // error before the main-scene hint is built.
        OnError += errorHandler.ErrorHandle;
        OnError += OnMainSceneWebAPIError;
    }

    #region Controller
    /// 登入
    /// <param name="account">帳號</param>
    /// <param name="password">密碼</param>
    public IEnumerator Login(string account, string password, string app = "")
    {
        var request = login.LoginExecute(account, password, app);
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        // Unlike the other calls, the message here is the raw response text rather than the error
        // message. The data is whatever the shared login object holds after the response.
        yield return new Result<LoginInfo>(response.success, response.text, login.loginInfo);
    }

    /// <summary>登出</summary>
    public IEnumerator Logout()
    {
        var request = login.LogOut();
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        // Logout yields a plain Result with no data, so calling GetResult<T> on it returns default
        // data.
        yield return new Result(response.success, response.error?.Message);
        yield break;
    }
    
    /// <summary>開啟APP功能(登入成功後)</summary>
    public IEnumerator ActiveApp(string app, bool enabled)
    {
        var request = login.ActiveApp(app, enabled);
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        yield return new Result<AppActive>(response.success, response.error?.Message, login.appActiveInfo);
        yield break;
    }

    /// <summary>驗證Token</summary>
    public IEnumerator VerifyToken()
    {
        // With no stored token, the coroutine ends without sending a request or yielding anything,
        // so no Result is produced. The same guard comes before the other token-based calls.
        if(TokenEmptyVerify())
            yield break;

        string chatKey = LocalDataRecord.GetLoginTokenRecordInfo();
        var request = login.VerifyToken(chatKey);
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        yield return new Result<LoginInfo>(response.success, response.error?.Message, login.loginInfo);
    }

    /// <summary>更新APP使用者資料</summary>
    public IEnumerator RefreshAppUserInfo()
    {
        if(TokenEmptyVerify())
            yield break;

        var request = appInfo.RefreshAppUserInfo();
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        // The data is read from the shared appInfo object after the response arrives, so it
        // reflects whatever that object last stored.
        yield return new Result<CapooAppUserInfo>(response.success, response.error?.Message, appInfo.appUserInfo);
    }

    /// <summary>遊戲時間計算</summary>
    public IEnumerator CountGameTime()
    {
        if(TokenEmptyVerify())
            yield break;

        var request = appInfo.CountGameTime();
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        yield return new Result<NormalResponse<string>>(response.success, response.error?.Message, appInfo.countGameTimeResponse);
    }

    /// <summary>刷新Capoo列表</summary>
    public IEnumerator RefreshCapooCollection()
    {
        if(TokenEmptyVerify())
            yield break;

        var request = collection.RefreshCapooCollection();
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        yield return new Result<List<CharacterCollection>>(response.success, response.error?.Message, collection.characterCollections);
    }

    /// <summary>抽取Capoo</summary>
    public IEnumerator GainNewCapoo()
    {
        if(TokenEmptyVerify())
            yield break;

        var request = collection.GainNewCapoo();
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        yield return new Result<NormalResponse<string>>(response.success, response.error?.Message, collection.gachaResponse);
    }

    /// <summary>重發APP Key</summary>
    public IEnumerator ForgetAppKey(string email, string phone)
    {
        // Like Login, Logout and ActiveApp, this call skips the stored-token check.
        var request = login.SendAppKey(email, phone);
        yield return request;

        var response = WebAPI.GetResponse(request);
        yield return response;
        yield return new Result<ForgetKeyResponse>(response.success, response.error?.Message, login.keyResponse);
    }

    private bool TokenEmptyVerify()
    {
        bool verifyNeed = false;
        // Returns true when the stored token is null or empty, which callers treat as a reason to
        // stop.
        if (string.IsNullOrEmpty(LocalDataRecord.GetLoginTokenRecordInfo()))
            verifyNeed = true;

        return verifyNeed;
    }

    public string ErrorCodeCompose(string code)
    {
        // For example, "10006" becomes a line break followed by "[10006]", appended under the hint
        // text.
        return "\r\n[" + code + "]";
    }

    private void OnMainSceneWebAPIError(ApiError error)
    {
        // Runs only while the active scene is named MainScene; in any other scene this handler
        // does nothing.
        if (LoadScenesManager.Instance.GetActiveSceneName().Equals("MainScene"))
        {
            string errorHint;
            LoginInfo errorInfo = null;
            string statusCode = string.Empty;
            if (!string.IsNullOrEmpty(error.msg))
            {
                // The error body is parsed as LoginInfo only to read its error_code, and an empty
                // body leaves statusCode empty.
                errorInfo = CommonUtility.FromJson<LoginInfo>(error.msg);
            }
            if (errorInfo != null)
            {
                statusCode = errorInfo.error_code;
            }

            // No code gives NetworkAbnormalHint, and codes 10006 and 10007 give
            // RepeatedlyLoggedInHint plus the code. Any other code, such as "123", gives
            // AccountServerErrorCommonHint followed by "\r\n[123]".
            if (string.IsNullOrEmpty(statusCode))
            {
                errorHint = CommonUtility.GetDisplayText("NetworkAbnormalHint");
            }
            else if (statusCode.Equals("10006") || statusCode.Equals("10007"))
            {
                errorHint = CommonUtility.GetDisplayText("RepeatedlyLoggedInHint") + WebApiManager.Instance.ErrorCodeCompose(statusCode);
            }
            else
            {
                errorHint = CommonUtility.GetDisplayText("AccountServerErrorCommonHint") + WebApiManager.Instance.ErrorCodeCompose(statusCode);
            }

            // A body containing "account auth fail" replaces whichever hint was chosen with
            // RepeatedlyLoggedInHint, without a code suffix.
            if (!string.IsNullOrEmpty(error.msg) && error.msg.Contains("account auth fail"))
                errorHint = CommonUtility.GetDisplayText("RepeatedlyLoggedInHint");
            // The hint text is set before the camera controller is shown.
            MainSystemController.Instance.errorHandleHintController.Initial(errorHint);
            MainSystemController.Instance.errorHandleHintController.cameraController.Show();
        }
    }
    #endregion
}
