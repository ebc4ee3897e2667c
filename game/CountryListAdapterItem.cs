/*
 * One row of the country list: its button writes the row's country code into the shared country
 * label and hides the selection popup. SetData must supply the CountryCode before a click.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NORNERIO.Table;

public class CountryListAdapterItem : MonoBehaviour
{
    public Button button;
    public TMP_Text countryText;
    public CountryCode countryCode;
    public GameObject selectCountryPopupView;
    
    // Start is called before the first frame update
    void Start()
    {
        if(button != null)
            button.onClick.AddListener(() => { SetCountry(); }) ;
    }

    public void SetCountry()
    {
        // Example: abbreviation "AB" and code "12" are shown as "AB+12".
        countryText.text = $"{countryCode.abbreviation}+{countryCode.code}";
        selectCountryPopupView.SetActive(false);
    }


    #region for inherited

    public void SetData(CountryCode countryCode)
    {
        this.countryCode = countryCode;
    }

    #endregion
}
