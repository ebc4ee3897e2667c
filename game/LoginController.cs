/*
 * Drives the login screen. Start wires both fields to InputValueVerify, which enables the confirm
 * button only when account and password are both non-empty, wires the confirm and forgot buttons,
 * sets localized texts and loads the country code table. OnLogin shows the loading block and
 * starts the Login coroutine unless one is already running, tracked by isLogining. Login waits for
 * the web request, hides the loading block and, on the success code, stores the token and loads
 * TutorialScene or MainScene from the local tutorial record; otherwise it shows a hint chosen by
 * error code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alien;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using NORNERIO.Table;

public class LoginController : MonoBehaviour
{
    public LoginView view;
    public LoadingBlockController loadingBlockController;
    public ForgetKeyPopupView forgetKeyView;

    /// <summary>
    /// Read once, in Start, by TableManager.ReadCountryCodeTable.
    /// </summary>
    public TextAsset countryCodeTable; // 國碼列表。

    /// <summary>
    /// True from the start of the Login coroutine until its request returns, so a second press does
    /// not send a duplicate request.
    /// </summary>
    private bool isLogining = false;

    private void Start()
    {
        // The typed value is ignored; InputValueVerify rereads both fields, so a change in either
        // field rechecks both.
        view.accountInputText.onValueChanged.AddListener((string x) => { InputValueVerify(x); });
        view.passwordInputText.onValueChanged.AddListener((string x) => { InputValueVerify(x); });
        // RemoveAllListeners drops listeners added in code, so only this controller's handler runs
        // from code on a press; listeners set in the Inspector stay.
        view.loginConfirmButton.onClick.RemoveAllListeners();
        view.loginConfirmButton.onClick.AddListener(() => { OnLogin(); });
        view.forgotPasswordButton.onClick.RemoveAllListeners();
        view.forgotPasswordButton.onClick.AddListener(() => { ForgetAppKeyButtonClick(); });

        view.forgotPasswordButtonText.text = CommonUtility.GetDisplayText("ForgetKeyTitle");

        SetDisplayText();

        #region Table <<
        // table資料處理 <<
        TableManager.ReadCountryCodeTable(countryCodeTable);

        // >> table資料處理

        #endregion

        Debug.Log("Login initial Done!");
    }

    // 訊息與按鈕顯示處理。
    private void DisplaySimpleHint(string msg, UnityEngine.Events.UnityAction action = null)
    {
        // The hint object is activated before Initial so it shows however it was left; the
        // optional action is passed on unchanged.
        view.hintSimpleView.gameObject.SetActive(true);
        view.DisplaySimpleHint(msg, action);
    }

    // User按下忘記密碼按鈕。
    public void ForgetAppKeyButtonClick()
    {
        // Only shows the popup; nothing here clears its fields.
        forgetKeyView.gameObject.SetActive(true);

    }

    // User按下登入按鈕。
    private void OnLogin()
    {
        string account = view.GetAccountInput();
        string password = view.GetPasswordInput();
        string app = "capoopals";

        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password)) // 防止意外觸發登入。
        {
            return;
        }
        // Reached only with both fields filled, because of the early return above.
        loadingBlockController.DisplayLoadingBlock(true);

        if (!isLogining)
        {
            isLogining = true;
            StartCoroutine(Login(account, password, app));

            Debug.Log("LoginController OnLogin Logining.");
        }
    }

    public void InputValueVerify(string value = null)
    {
        if (string.IsNullOrEmpty(view.GetAccountInput()) || string.IsNullOrEmpty(view.GetPasswordInput()))
        {
            view.loginConfirmButton.interactable = false;
        }
        else
        {
            view.loginConfirmButton.interactable = true;
        }
    }
    #region 文字顯示
    private void SetDisplayText()
    {
        // Each placeholder must carry a TextMeshProUGUI; otherwise GetComponent returns null and
        // this assignment throws.
        view.accountInputText.placeholder.GetComponent<TMPro.TextMeshProUGUI>().text = CommonUtility.GetDisplayText("AccountPlaceholder");
        view.passwordInputText.placeholder.GetComponent<TMPro.TextMeshProUGUI>().text = CommonUtility.GetDisplayText("ProductKeyPlaceholder");
    }
    #endregion


    #region 登入處理
    // 登入處理。
    private IEnumerator Login(string account, string password, string app)
    {
        IEnumerator loginRequest = WebApiManager.Instance.Login(account, password, app);
        yield return loginRequest;

        // Read after the yield, once the request enumerator has finished.
        WebApiManager.Result<LoginInfo> loginResult = loginRequest.GetResult<LoginInfo>();
        // Cleared before the result is examined, so a failed login lets the user press again.
        isLogining = false;
        Debug.Log("LoginController Login done.");

        string errorcode = ""; // API回傳的錯誤代碼。
        // With no message the code stays empty, which the branch below treats as a network
        // failure.
        if (!string.IsNullOrEmpty(loginResult.message))
        {
            errorcode = CommonUtility.FromJson<LoginInfo>(loginResult.message).error_code;
        }

        loadingBlockController.DisplayLoadingBlock(false);

        if (errorcode.Equals(WebApiManager.Instance.successCode))
        {
            // 存取Token。
            LocalDataRecord.SetLoginTokenRecordInfo(loginResult.data.token);

            // 確認TutorialDone再決定走哪個場景
            TutorialInfo theTutorialInfo = LocalDataRecord.RefreshTutorialDoneInfo();

            // A missing tutorial record is handled like an unfinished tutorial.
            if (theTutorialInfo == null)
            {
                LoadScenesManager.Instance.LoadScene("TutorialScene");
            }
            else
            {
                if (theTutorialInfo.tutorialIsDone)
                {
                    if (!string.IsNullOrEmpty(app))
                    {
                        LoadScenesManager.Instance.LoadScene("MainScene");
                    }
                }
                else
                {
                    LoadScenesManager.Instance.LoadScene("TutorialScene");
                }
            }

        }
        else
        {
            // An empty code means no message came back, shown as a fixed bilingual network hint
            // with no code appended.
            if (string.IsNullOrEmpty(errorcode))
            {
                string hint = "網路連線異常，請確認網路狀況。\r\nNetwork disconnect";
                DisplaySimpleHint(hint);
            }
            else if (errorcode.Equals("10002"))
            {
                // Each listed code picks a localized hint key and appends ErrorCodeCompose's text
                // for that same code.
                string hint = CommonUtility.GetDisplayText("LoginAccountIncorrect") + WebApiManager.Instance.ErrorCodeCompose(errorcode);
                DisplaySimpleHint(hint);
            }
            else if (errorcode.Equals("10003"))
            {
                string hint = CommonUtility.GetDisplayText("LoginPasswordIncorrect") + WebApiManager.Instance.ErrorCodeCompose(errorcode);
                DisplaySimpleHint(hint);
            }
            else if (errorcode.Equals("10008") || errorcode.Equals("10017") ||
                errorcode.Equals("10037") || errorcode.Equals("20002"))
            {
                string hint = CommonUtility.GetDisplayText("LoginInputIncorrect") + WebApiManager.Instance.ErrorCodeCompose(errorcode);
                DisplaySimpleHint(hint);
            }
            else if (errorcode.Equals("10009"))
            {
                string hint = CommonUtility.GetDisplayText("AccountDeactivatedHint") + WebApiManager.Instance.ErrorCodeCompose(errorcode);
                DisplaySimpleHint(hint);
            }
            else if (errorcode.Equals("10010"))
            {
                string hint = CommonUtility.GetDisplayText("RequestsOverloadHint") + WebApiManager.Instance.ErrorCodeCompose(errorcode);
                DisplaySimpleHint(hint);
            }
            else
            {
                // Any other non-empty code falls to the common server error hint.
                string hint = CommonUtility.GetDisplayText("AccountServerErrorCommonHint") + WebApiManager.Instance.ErrorCodeCompose(errorcode);
                DisplaySimpleHint(hint);
            }
        }


    }
    #endregion
}
