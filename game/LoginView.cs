/*
 * Holds the login screen's UI references and gives LoginController the raw account and password
 * text and the two hint popups.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class LoginView : MonoBehaviour
{
    public TMP_InputField currInputText { get; set; }
    [Title("UI")]
    public TMP_InputField accountInputText;
    public TMP_InputField passwordInputText;
    public Button loginConfirmButton;
    public Button forgotPasswordButton;
    public TMP_Text forgotPasswordButtonText;
    public HintConfirmView hintConfirmView;
    public HintSimpleView hintSimpleView;

    #region for inherited

    /// <summary>
    /// Both getters return the raw field text, untrimmed; empty when nothing has been typed.
    /// </summary>
    public string GetAccountInput()
    {
        return accountInputText.text;
    }
    public string GetPasswordInput()
    {
        return passwordInputText.text;
    }

    // 顯示簡易的處理訊息。
    public void DisplaySimpleHint(string text, UnityEngine.Events.UnityAction action = null)
    {
        // Only initializes the simple hint; the caller in LoginController activates its GameObject
        // first.
        hintSimpleView.Initial(text, action);
    }

    // 顯示Button為action的處理訊息。
    public void DisplayConfirmHint(string text, UnityEngine.Events.UnityAction action)
    {
        // Unlike the simple hint, this activates the confirm view itself, after passing the action
        // and a null third argument.
        hintConfirmView.Initial(text, action, null);
        hintConfirmView.gameObject.SetActive(true);
    }
    #endregion
}
