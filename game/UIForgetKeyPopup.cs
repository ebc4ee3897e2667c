/*
 * Runs the forgot-key popup: Start registers input, search and button listeners and fills
 * localized texts, and InputValueVerify shows the send button only while both account and phone
 * are filled in. SetCountryListData opens the country picker and builds the country list once from
 * the table, and the search field filters it. OnSendButtonClick joins the country code and phone,
 * shows the loading block and starts ForgetAppKey, which hides it again and either opens
 * UISentKeyPopup or shows a hint chosen by the returned error code.
 */
using Alien;
using NORNERIO.Table;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class UIForgetKeyPopup : MonoBehaviour
{
    public LoadingBlockController loadingBlockController;

    public ForgetKeyPopupView view;

    //hintView
    public HintSimpleView hintView;

    public UISentKeyPopup sentKeyPopup;

    /// <summary>
    /// Built once by SetCountryListData and reused by the search filter; null until then.
    /// </summary>
    private List<MyListItemModel> models { get; set; }

    private void Start()
    {
        //search def
        view.accountInputText.onValueChanged.AddListener((string x) => { InputValueVerify(x); });
        view.phoneInputText.onValueChanged.AddListener((string x) => { InputValueVerify(x); });
        view.searchCountryCodeInputText.onValueChanged.AddListener((string x) => { OnSearchInputFieldValueChangeed(x); });

        view.SendButton.onClick.AddListener(() => { OnSendButtonClick(); });
        view.ReturnButton.onClick.AddListener(() => { view.gameObject.SetActive(false); });
        view.WebsiteButton.onClick.AddListener(() => { Application.OpenURL("https://www.developer.example"); });


        view.accountInputText.placeholder.GetComponent<TextMeshProUGUI>().text = CommonUtility.GetDisplayText("AccountPlaceholder");
        view.phoneInputText.placeholder.GetComponent<TextMeshProUGUI>().text = CommonUtility.GetDisplayText("UserPhonePlaceholder");
        view.HintText.text = CommonUtility.GetDisplayText("ForgetKeyHint");
        view.TitleText.text = CommonUtility.GetDisplayText("ForgetKeyTitle");
        view.DefaultButtonText.text = CommonUtility.GetDisplayText("SendButtonTexthodler");
        view.SendButtonText.text = CommonUtility.GetDisplayText("SendButtonTexthodler");
        view.ConfirmButtonText.text = CommonUtility.GetDisplayText("ConfirmButtonTextholder");

        if (!view.countryListAdapter.IsInitialized)
        {
            view.countryListAdapter.Init();
        }
        view.selectCountryPopupView.SetActive(false);
    }

    public void OnSearchInputFieldValueChangeed(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            view.countryListAdapter.GenerateMyGroupListNode(models);
        }
        else
        {
            var filteredModels = new List<MyListItemModel>();
            // Prefix match on the numeric code's string or the English name, case-sensitive;
            // typing "88" keeps 886, and an empty search restores the full list.
            filteredModels = models.Where(model => model.countryCode.code.ToString().StartsWith(value) || model.countryCode.Name_en.StartsWith(value)).ToList();
            view.countryListAdapter.GenerateMyGroupListNode(filteredModels);

        }
    }

    public void SetCountryListData()
    {
        view.selectCountryPopupView.SetActive(true);
        view.searchCountryCodeInputText.text = "";
        if (models == null)
        {
            // This local shadows the property until the assignment below; the call after the block
            // reads the property, which now holds the list either way.
            List<MyListItemModel> models = new List<MyListItemModel>();
            for (int i = 0; i < TableManager.Instance.countrycodesTable.Length; i++)
            {
                var data = new MyListItemModel()
                {
                    countryCode = TableManager.Instance.countrycodesTable[i]
                };
                models.Add(data);
            }
            this.models = models;
        }
        view.countryListAdapter.GenerateMyGroupListNode(models);
    }


    public void InputValueVerify(string value = null)
    {
        // With code 886, a phone starting with '0' clears the phone field.
        if (view.countryCodeText.text.Split('+')[1] == "886" && view.GetPhoneInput().StartsWith("0")) { view.phoneInputText.text = ""; }
        if (string.IsNullOrEmpty(view.GetAccountInput()) || string.IsNullOrEmpty(view.GetPhoneInput()))
        {
            view.SendButton.gameObject.SetActive(false);
            return;
        }
        view.SendButton.gameObject.SetActive(true);
    }

    public void OnSendButtonClick()
    {
        var accountInput = view.GetAccountInput();
        var phoneInput = view.GetPhoneInput();

        // Guards clicks as well as the resend path, which calls this method again with whatever
        // the fields hold then.
        if (string.IsNullOrEmpty(accountInput) || string.IsNullOrEmpty(phoneInput))
        {
            return;
        }

        var countryCode = view.countryCodeText.text.Split('+')[1];

        // Example: "+886" and "912345678" give "886912345678".
        var phone = countryCode + phoneInput;

        loadingBlockController.DisplayLoadingBlock(true);
        // This method itself is passed as the resend action, so a resend repeats the request with
        // the current inputs.
        StartCoroutine(ForgetAppKey(accountInput, phone, OnSendButtonClick));
    }

    IEnumerator ForgetAppKey(string account, string phone, Action action = null)
    {
        var request = WebApiManager.Instance.ForgetAppKey(account, phone);
        yield return request;
        // The error code drives every branch below; an empty or null code is treated as a network
        // failure.
        var respondCode = request.GetResult<ForgetKeyResponse>().data.error_code;

        // Hidden before branching so the loading block is removed on success and on every error.
        loadingBlockController.DisplayLoadingBlock(false);

        // On success the website button is hidden and the sent popup starts its countdown with the
        // resend action.
        if (respondCode == WebApiManager.Instance.successCode)
        {
            view.WebsiteButtonLayout.SetActive(false);
            sentKeyPopup.gameObject.SetActive(true);
            sentKeyPopup.Initial(action);
        }
        else
        {
            hintView.gameObject.SetActive(true);
            if (string.IsNullOrEmpty(respondCode))
            {
                // Fixed bilingual text, not taken from GetDisplayText.
                hintView.Initial("網路連線異常，請確認網路狀況。\r\nNetwork disconnect", null);
                view.WebsiteButtonLayout.SetActive(false);
            }
            else if (respondCode.Equals("10032"))
            {
                hintView.Initial(CommonUtility.GetDisplayText("SetPhoneNumberHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                view.WebsiteButtonLayout.SetActive(false);
            }
            else if (respondCode.Equals("10037"))
            {
                hintView.Initial(CommonUtility.GetDisplayText("AccountErrorHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                view.WebsiteButtonLayout.SetActive(false);
            }
            else if (respondCode.Equals("10035"))
            {
                hintView.Initial(CommonUtility.GetDisplayText("AppKeyNotExistHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                view.WebsiteButtonLayout.SetActive(false);
            }
            else if (respondCode.Equals("10034"))
            {
                hintView.Initial(CommonUtility.GetDisplayText("PhoneInconsistentHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                // 10034 is the only code that shows the website button; every other branch hides
                // it.
                view.WebsiteButtonLayout.SetActive(true);
            }
            else if (respondCode.Equals("20019") || respondCode.Equals("20020") || respondCode.Equals("20021"))
            {
                hintView.Initial(CommonUtility.GetDisplayText("SMSSentFailHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                view.WebsiteButtonLayout.SetActive(false);
            }
            else if (respondCode.Equals("10010"))
            {
                hintView.Initial(CommonUtility.GetDisplayText("RequestsOverloadHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                view.WebsiteButtonLayout.SetActive(false);
            }
            else
            {
                // Any other code gets the general hint with the code composed by ErrorCodeCompose.
                hintView.Initial(CommonUtility.GetDisplayText("AccountServerErrorCommonHint") + WebApiManager.Instance.ErrorCodeCompose(respondCode), null);
                view.WebsiteButtonLayout.SetActive(false);
            }
        }

        yield break;

    }
}
