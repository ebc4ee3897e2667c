/*
 * Lets the user pick a default language from the two entries built from the LanguageName row's en
 * and zh_tw fields. In each field, the first comma-separated part is the saved setting value and
 * the second is the display name. The arrows step an index through the list and show or hide
 * themselves at the ends. Confirm saves the selected value, hides the panel and then runs the
 * caller's action.
 */
using NORNERIO.Table;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DefaultLanguageSelectController : MonoBehaviour
{
    public TextMeshProUGUI languageNameText;
    public Button languagePreviousButton;
    public Button languageNextButton;
    public Button confirmButton;

    private List<string> languagesSetting;
    private List<string> languagesName;

    private int currLanguageNum;


    public void Initial(UnityAction confirmAction)
    {
        // 上一個按鈕
        languagePreviousButton.onClick.RemoveAllListeners();
        // Listeners are cleared first so repeated Initial calls do not stack them.
        languagePreviousButton.onClick.AddListener(PreviousLanguage);

        // 下一個按鈕
        languageNextButton.onClick.RemoveAllListeners();
        languageNextButton.onClick.AddListener(NextLanguage);

        // 確認按鈕
        confirmButton.onClick.RemoveAllListeners();
        // Listeners run in the order they are added: record the choice, hide the panel, then run
        // confirmAction.
        confirmButton.onClick.AddListener(()=> 
        {
            RecordLanguageSetting(currLanguageNum);
        });
        confirmButton.onClick.AddListener(() => 
        {
            gameObject.SetActive(false);
        });
        confirmButton.onClick.AddListener(confirmAction);



        // 初始化語系清單
        InitialLanguageList();

    }

    #region Setup LanguageSetting 初始化
    void InitialLanguageList()
    {
        ConstString languageType = ConstStringHelper.GetByID("LanguageName");
        languagesSetting = new List<string>();
        // Index i of languagesSetting and languagesName refer to the same language.
        languagesSetting.Add(languageType.en.Split(',')[0]);
        languagesSetting.Add(languageType.zh_tw.Split(',')[0]);

        languagesName = new List<string>();
        languagesName.Add(languageType.en.Split(',')[1]);
        languagesName.Add(languageType.zh_tw.Split(',')[1]);

        currLanguageNum = 0;
        languageNameText.text = languagesName[0];
        // Starting at 0 hides the previous arrow. With two entries, the next arrow stays visible.
        if (currLanguageNum == 0)
            languagePreviousButton.gameObject.SetActive(false);
        if (currLanguageNum >= languagesSetting.Count - 1 )
            languageNextButton.gameObject.SetActive(false);
    }

    void PreviousLanguage()
    {
        currLanguageNum--;

        if (currLanguageNum < 0 || currLanguageNum > languagesSetting.Count - 1)
            return;

        SwitchLanguageCommon(currLanguageNum);


    }

    void NextLanguage()
    {
        currLanguageNum++;

        if (currLanguageNum < 0 || currLanguageNum > languagesSetting.Count - 1)
            return;

        SwitchLanguageCommon(currLanguageNum);
    }

    void SwitchLanguageCommon(int num)
    {
        // With two entries, num 1 shows the previous arrow and hides the next one.
        languagePreviousButton.gameObject.SetActive( num > 0 );
        languageNextButton.gameObject.SetActive( num < languagesSetting.Count - 1 );

        languageNameText.text = languagesName[num];
    }

    void RecordLanguageSetting(int num)
    {      
        LocalDataRecord.SetLanguageSetting(languagesSetting[num]);
    }
    #endregion

}
