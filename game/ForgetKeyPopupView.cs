/*
 * Holds references to the forgot-key popup's texts, input fields, buttons and country selection
 * objects, and exposes the account and phone fields as strings; it has no behaviour beyond these
 * getters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alien;

public class ForgetKeyPopupView : MonoBehaviour
{
    public TMP_Text CountryCodeText ;
    public TMP_InputField accountInputText;
    public TMP_InputField phoneInputText;
    public TMP_InputField searchCountryCodeInputText;
    public TMP_Text TitleText;
    public TMP_Text HintText;
    public TMP_Text SendButtonText;
    public TMP_Text DefaultButtonText;
    public TMP_Text ConfirmButtonText;
    public Button SendButton;
    public Button ReturnButton;
    public Button WebsiteButton;
    public GameObject WebsiteButtonLayout;
    public TMP_Text countryCodeText;
    public GameObject selectCountryPopupView ;
    public CountryListAdapter countryListAdapter;

    #region for inherited
    /// <summary>
    /// Returns the field's raw text, untrimmed; empty when nothing has been typed.
    /// </summary>
    public string GetAccountInput()
    {
        return accountInputText.text;
    }

    public string GetPhoneInput()
    {
        return phoneInputText.text;
    }
    #endregion
}
