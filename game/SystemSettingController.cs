using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using NORNERIO.Table;
using static AK.UI.UIPointerEventHandler;

/// <summary>
/// Runs the system settings panel. Start first hooks pointer-click handlers onto the view's
/// controls, then copies volume, screen and layer values from MainSystemController's stored setting
/// into fields and shows them as check marks, button visibility and labels. Volume changes apply at
/// once to SoundManager. Screen and layer toggles wait for a confirm dialog, then reload
/// "MainScene". These three kinds of change save a snapshot from GetCurrLocalSystemSetting through
/// LocalDataRecord. Language changes are saved through SetLanguageSetting instead, and they refresh
/// the localized titles.
/// </summary>
public class SystemSettingController : MonoBehaviour
{
    /// <summary>
    /// Optional controls are null-checked and skipped when absent. The volume texts, language
    /// label, title texts, credit view and hint confirm view are used directly.
    /// </summary>
    public SystemSettingView view;

    /// <summary>
    /// Percent values that the buttons move in steps of 10 between 0 and 100. They start from the
    /// stored setting.
    /// </summary>
    int BgmVolume;
    int SystemVolume;
    /// <summary>
    /// Index-aligned with languagesName: index 0 is the English entry and index 1 the Traditional
    /// Chinese entry, both built by LanguageNameInitialSetting.
    /// </summary>
    List<string> languagesSetting; // 語系代碼
    List<string> languagesName; // 語系顯示名稱
    /// <summary>
    /// Index into languagesSetting and languagesName that the previous and next buttons move.
    /// </summary>
    int currLanguageNum; // 語系編號
    /// <summary>
    /// Value 0 shows neither screen check mark.
    /// </summary>
    int extendedScreenSetting; // 0:關閉，1:左主螢幕，2:右主螢幕
    bool displayLayerSetting; // true:開啟，false:關閉
    bool displayMenuEntranceLayerSetting; // true:開啟，false:關閉

    // Start is called before the first frame update
    void Start()
    {
        // Handlers are attached before the view is filled. Each call to InitialButtonEffect adds
        // another delegate, so calling it twice would run every action twice per click.
        InitialButtonEffect();
        InitialSettingView();
    }

    public void InitialButtonEffect()
    {
        if (view.tutorialButton != null) { // 教學
            view.tutorialButton.OnClick += delegate (PointerEventData eventdata) { EnterUserManualView(eventdata); };
        }
        if (view.officialWebsiteButton != null) 
        { // 官網
            view.officialWebsiteButton.OnClick += delegate (PointerEventData eventdata) { DirectOfficialWebsite(eventdata); };
        }
        if (view.creditButton != null) 
        { // 製作人員資訊
            view.creditButton.OnClick += delegate (PointerEventData eventdata) { DisplayCreditView(eventdata); };
        }
        if (view.colseCreditViewButton != null) // 製作人員資訊頁面關閉
        {
            // Unlike the other handlers, this close action ignores which pointer button was used.
            view.colseCreditViewButton.OnClick += delegate (PointerEventData eventData) { DisplayCreditView(false); };
        }
        if (view.shutdownButton != null) 
        { // 退出遊戲
            view.shutdownButton.OnClick += delegate (PointerEventData eventdata) { Shutdown(eventdata); };
        }
        if (view.screenSetLeftMainToggle != null) 
        { // 螢幕設置 - 左主螢幕
            view.screenSetLeftMainToggle.OnClick += delegate (PointerEventData eventdata) { ScreenSettingLeftMain(eventdata); };
        }
        if (view.screenSetRightMainToggle != null) 
        { // 螢幕設置 - 右主螢幕
            view.screenSetRightMainToggle.OnClick += delegate (PointerEventData eventdata) { ScreenSettingRightMain(eventdata); };
        }
        if (view.BgmHigherButton != null) 
        { // 增加 背景音樂 音量
            // The strings "Bgm" and "SystemSound" must match the case labels in IncreaseVolume and
            // DecreaseVolume. Any other string changes no volume, but the snapshot is still saved.
            view.BgmHigherButton.OnClick += delegate (PointerEventData eventdata) { IncreaseVolume(eventdata, "Bgm"); };
        }
        if (view.BgmLowerButton != null) 
        { // 減少 背景音樂 音量
            view.BgmLowerButton.OnClick += delegate (PointerEventData eventdata) { DecreaseVolume(eventdata, "Bgm"); };
        }
        if (view.SoundHigherButton != null)
        { // 增加 音效 音量
            view.SoundHigherButton.OnClick += delegate (PointerEventData eventdata) { IncreaseVolume(eventdata, "SystemSound"); };
        }
        if (view.SoundLowerButton != null)
        { // 減少 音效 音量
            view.SoundLowerButton.OnClick += delegate (PointerEventData eventdata) { DecreaseVolume(eventdata, "SystemSound"); };
        }
        if (view.languagePreviousButton != null) // 往前選取語言
        {
            view.languagePreviousButton.OnClick += delegate (PointerEventData eventdata) { PreviousLanguage(eventdata); };
        }
        if (view.languageNextButton != null) // 往後選取語言
        {
            view.languageNextButton.OnClick += delegate (PointerEventData eventdata) { NextLanguage(eventdata); };
        }
        if (view.achievementWebsiteButton != null)
        { // 以瀏覽器開啟成就內容頁面
            view.achievementWebsiteButton.OnClick += delegate (PointerEventData eventdata) { DirectToAchievementWebsite(eventdata); };
        }
        if (view.displayLayerSetToggle != null) // 顯示層次設定 - 開啟/關閉
        {
            view.displayLayerSetToggle.OnClick += delegate (PointerEventData eventdata) { DisplayLaySetting(eventdata); };
        }
        if (view.displayMenuEntranceLayerSetToggle != null) // 顯示畫面上方遊戲說明按鈕設定 - 開啟/關閉
        {
            view.displayMenuEntranceLayerSetToggle.OnClick += delegate (PointerEventData eventdata) { DisplayMenuEntranceLaySetting(eventdata); };
        }
    }

    /*******************/
    /***** 初始化 *****/
    /*******************/
    public void InitialSettingView()
    {
        // Reads the setting cached on MainSystemController.Instance rather than asking
        // LocalDataRecord again.
        BgmVolume = MainSystemController.Instance.localSystemSetting.BgmVolumeSetting;
        SystemVolume = MainSystemController.Instance.localSystemSetting.SoundEffectVolumeSetting;
        extendedScreenSetting = MainSystemController.Instance.localSystemSetting.extendedScreenSetting;
        displayLayerSetting = MainSystemController.Instance.localSystemSetting.displayLayerSetting;
        displayMenuEntranceLayerSetting = MainSystemController.Instance.localSystemSetting.displayMenuEntranceLayerSetting;

        // 設置螢幕選項
        if (view.leftMainCheckMark != null)
        {
            view.leftMainCheckMark.SetActive(extendedScreenSetting == 1 ? true : false);
        }
        if (view.rightMainCheckMark != null)
        {
            view.rightMainCheckMark.SetActive(extendedScreenSetting == 2 ? true : false);
        }

        // 顯示層次設定
        if (view.displayLayerCheckMark != null)
        {
            view.displayLayerCheckMark.SetActive(displayLayerSetting);
        }

        // 如果 背景音樂 大於100，則不顯示往上增加按鈕
        if (view.BgmHigherButton != null && BgmVolume >= 100)
        {
            // Initialization only hides the arrow buttons. IncreaseVolume and DecreaseVolume show
            // them again once the value moves off the limit.
            view.BgmHigherButton.gameObject.SetActive(false);
        }

        // 如果 系統音效 大於100，則不顯示往上增加按鈕
        if (view.SoundHigherButton != null && SystemVolume >= 100)
        {
            view.SoundHigherButton.gameObject.SetActive(false);
        }

        // 如果 背景音樂 小於0，則不顯示往下減少按鈕
        if (view.BgmLowerButton != null && BgmVolume <= 0)
        {
            view.BgmLowerButton.gameObject.SetActive(false);
        }

        // 如果 系統音效 小於0，則不顯示往下減少按鈕
        if (view.SoundLowerButton != null && SystemVolume <= 0)
        {
            view.SoundLowerButton.gameObject.SetActive(false);
        }

        // 顯示畫面上方遊戲說明按鈕設定
        if (view.displayMenuEntranceLayerCheckMark != null)
        {
            view.displayMenuEntranceLayerCheckMark.SetActive(displayMenuEntranceLayerSetting);
        }


        // 根據 Bgm 和 SystemSound 的參數數量來顯示文字
        view.bgmVolumeText.text = BgmVolume.ToString() + "%";
        // Shows the raw percentage, for example 70 becomes "70%".
        view.soundVolumeText.text = SystemVolume.ToString() + "%";

        // Must run before SetScreenAndLayerTitleText only in the sense that both read the stored
        // language; the titles are re-read after every language change.
        LanguageNameInitialSetting();
        SetScreenAndLayerTitleText();
    }

    private LocalSystemSetting GetCurrLocalSystemSetting()
    {
        // The snapshot holds five values and no language. The language is stored separately
        // through LocalDataRecord.SetLanguageSetting in SwitchLanguageCommon.
        return new LocalSystemSetting
        {
            extendedScreenSetting = extendedScreenSetting,
            BgmVolumeSetting = BgmVolume,
            SoundEffectVolumeSetting = SystemVolume,
            displayLayerSetting = displayLayerSetting,
            displayMenuEntranceLayerSetting = displayMenuEntranceLayerSetting
        };
    }


    /*********************/
    /***** 音量相關設定 *****/
    /*********************/
    public void IncreaseVolume(PointerEventData pointerEventData, string AudiosourceName)
    {
        // Only a left click changes a value. Other pointer buttons return before anything is
        // saved.
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // A name that matches no case falls through and still saves the unchanged snapshot.
        switch (AudiosourceName)
        {
            case "Bgm":
                // For example, 90 becomes 100, which hides the raise button and keeps the lower
                // button shown. At 100 the value stays put, but the UI and the save still run.
                if (BgmVolume < 100) { BgmVolume += 10; }
                view.BgmLowerButton.gameObject.SetActive(BgmVolume > 0); // 如果 背景音樂 大於0，則顯示往下減少按鈕
                view.BgmHigherButton.gameObject.SetActive(BgmVolume < 100); // 如果 背景音樂 小於100，則顯示往上增加按鈕
                // Maps the 0–100 percent to the audio source's 0–1 volume, for example 70 becomes
                // 0.7.
                SoundManager.Instance.Bgm.volume = BgmVolume * 0.01f; // 調整背景音樂的音量
                view.bgmVolumeText.text = BgmVolume.ToString() + "%"; // 顯示現在音量
                break;
            case "SystemSound":
                if (SystemVolume < 100) { SystemVolume += 10; }
                view.SoundLowerButton.gameObject.SetActive(SystemVolume > 0); // 如果 系統音效 大於0，則顯示往下減少按鈕
                view.SoundHigherButton.gameObject.SetActive(SystemVolume < 100); // 如果 系統音效 小於100，則顯示往上增加按鈕
                SoundManager.Instance.SetCapooSoundVolume(SystemVolume * 0.01f); // 調整系統音效的音量
                view.soundVolumeText.text = SystemVolume.ToString() + "%"; // 顯示現在音量
                break;
        }

        // 修改 localSystemSetting
        LocalDataRecord.SetLocalSystemSetting(GetCurrLocalSystemSetting());
    }

    public void DecreaseVolume(PointerEventData pointerEventData, string AudiosourceName)
    {
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        switch (AudiosourceName)
        {
            case "Bgm":
                // For example, 10 becomes 0, which hides the lower button and shows the raise
                // button.
                if (BgmVolume > 0) { BgmVolume -= 10; }
                view.BgmLowerButton.gameObject.SetActive(BgmVolume > 0); // 如果 背景音樂 大於0，則顯示往下減少按鈕
                view.BgmHigherButton.gameObject.SetActive(BgmVolume < 100); // 如果 背景音樂 小於100，則顯示往上增加按鈕
                SoundManager.Instance.Bgm.volume = BgmVolume * 0.01f; // 調整背景音樂的音量
                view.bgmVolumeText.text = BgmVolume.ToString() + "%"; // 顯示現在音量
                break;
            case "SystemSound":
                if (SystemVolume > 0) { SystemVolume -= 10; }
                view.SoundLowerButton.gameObject.SetActive(SystemVolume > 0); // 如果 系統音效 大於0，則顯示往下減少按鈕
                view.SoundHigherButton.gameObject.SetActive(SystemVolume < 100); // 如果 系統音效 小於100，則顯示往上增加按鈕
                SoundManager.Instance.SetCapooSoundVolume(SystemVolume * 0.01f); // 調整系統音效的音量
                view.soundVolumeText.text = SystemVolume.ToString() + "%"; // 顯示現在音量
                break;
        }

        // 修改 localSystemSetting
        LocalDataRecord.SetLocalSystemSetting(GetCurrLocalSystemSetting());
    }


    /*********************/
    /***** 螢幕相關設定 *****/
    /*********************/

    public void ScreenSettingLeftMain(PointerEventData pointerEventData) // 螢幕設置 - 左主
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // 調整螢幕訊息提示
        string hintMsg = CommonUtility.GetDisplayText("AdjustMonitorDisplayHint");
        // The field changes only inside the confirm callback. The dialog gets no cancel action, so
        // dismissing it leaves the setting and the scene untouched.
        DisplayHintConfirmView(hintMsg, delegate {
            // The same toggle switches the left-main mode off when it is already on. For example,
            // 1 becomes 0, while 0 or 2 becomes 1.
            if (extendedScreenSetting == 1)
            {
                extendedScreenSetting = 0;
            }
            else
            {
                extendedScreenSetting = 1;
            }

            // 修改 localSystemSetting
            LocalDataRecord.SetLocalSystemSetting(GetCurrLocalSystemSetting());
            // The setting is saved before the reload so the reloaded menu scene reads the new
            // layout.
            LoadScenesManager.Instance.LoadScene("MainScene"); // 重新讀取選單場景
        });
        
    }

    public void ScreenSettingRightMain(PointerEventData pointerEventData) // 螢幕設置 - 右主
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // 調整螢幕訊息提示
        string hintMsg = CommonUtility.GetDisplayText("AdjustMonitorDisplayHint");
        DisplayHintConfirmView(hintMsg, delegate {
            // Mirrors the left-main case: 2 becomes 0, while 0 or 1 becomes 2.
            if (extendedScreenSetting == 2)
            {
                extendedScreenSetting = 0;
            }
            else
            {
                extendedScreenSetting = 2;
            }

            // 修改 localSystemSetting
            LocalDataRecord.SetLocalSystemSetting(GetCurrLocalSystemSetting());
            LoadScenesManager.Instance.LoadScene("MainScene"); // 重新讀取選單場景
        });
    }

    private void LanguageNameInitialSetting()
    {
        // Each language column of this row holds "code,name". Part 0 becomes the stored code and
        // part 1 the label, so every entry needs a comma.
        ConstString tableData = ConstStringHelper.GetByID("LanguageName");

        languagesSetting = new List<string>(); 
        languagesSetting.Add(tableData.en.Split(',')[0]); // 語系代碼
        languagesSetting.Add(tableData.zh_tw.Split(',')[0]);

        languagesName = new List<string>();
        languagesName.Add(tableData.en.Split(',')[1]); // 語系名稱
        languagesName.Add(tableData.zh_tw.Split(',')[1]);

        string currlanguageSetting = MainSystemController.Instance.localSystemSetting.languageSetting;
        string dispName;
        // A stored code that matches neither entry is shown as index 0, the same English fallback
        // that GetDisplayText uses.
        if (currlanguageSetting.Equals(languagesSetting[0]))
        {
            dispName = languagesName[0];
            currLanguageNum = 0;
        }
        else if (currlanguageSetting.Equals(languagesSetting[1]))
        {
            dispName = languagesName[1];
            currLanguageNum = 1;
        }
        else
        {
            dispName = languagesName[0];
            currLanguageNum = 0;
        }

        view.languageSettingText.text = dispName;

        // With two languages, index 0 hides only the previous button and index 1 hides only the
        // next button.
        if (view.languagePreviousButton != null && currLanguageNum == 0)
        { // 如果是選擇第一個，隱藏往前鈕
            view.languagePreviousButton.gameObject.SetActive(false);
        }
        if (view.languageNextButton != null && currLanguageNum >= (languagesSetting.Count - 1))
        { // 如果是選擇最後一個，隱藏往後鈕
            view.languageNextButton.gameObject.SetActive(false);
        }
    }

    private void PreviousLanguage(PointerEventData pointerEventData) // 往前選取語言
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // The index moves before the range check. Because the arrow at each end is hidden, the
        // check normally passes and the new index is applied.
        currLanguageNum--;
        if (currLanguageNum < 0 || currLanguageNum > (languagesSetting.Count - 1))
        {
            return;
        }
        SwitchLanguageCommon(currLanguageNum);
    }

    private void NextLanguage(PointerEventData pointerEventData) // 往後選取語言
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        currLanguageNum++;
        if (currLanguageNum < 0 || currLanguageNum > (languagesSetting.Count - 1))
        {
            return;
        }
        SwitchLanguageCommon(currLanguageNum);
    }

    /// <summary>
    /// Recomputes both arrows from the new index. For example, num 1 of 2 entries shows previous
    /// and hides next.
    /// </summary>
    private void SwitchLanguageCommon(int num)
    {
        if (view.languagePreviousButton != null)
        { // 控制往前鈕
            view.languagePreviousButton.gameObject.SetActive(num > 0);
        }
        if (view.languageNextButton != null)
        { // 控制往後鈕
            view.languageNextButton.gameObject.SetActive(num < (languagesSetting.Count - 1));
        }

        // The code is stored before SetScreenAndLayerTitleText runs, because GetDisplayText reads
        // the language back from LocalDataRecord.
        LocalDataRecord.SetLanguageSetting(languagesSetting[num]); // 設定新語系
        view.languageSettingText.text = languagesName[num]; // 變更顯示語系
        SetScreenAndLayerTitleText(); // 生成螢幕與顯示層次相關文字
    }


    /**********************/
    /***** 顯示層次設定 ****/
    /**********************/

    private void DisplayLaySetting(PointerEventData pointerEventData) // 顯示層次設定 - 開啟/關閉
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // 調整螢幕訊息提示
        string hintMsg = CommonUtility.GetDisplayText("AdjustMonitorDisplayHint");
        DisplayHintConfirmView(hintMsg, delegate {

            // The flip happens only after confirmation. The scene reload then rebuilds the layers
            // with the saved value.
            displayLayerSetting = !displayLayerSetting;

            // 修改 localSystemSetting
            LocalDataRecord.SetLocalSystemSetting(GetCurrLocalSystemSetting());
            LoadScenesManager.Instance.LoadScene("MainScene"); // 重新讀取選單場景
        });
    }

    private void DisplayMenuEntranceLaySetting(PointerEventData pointerEventData) // 顯示畫面上方遊戲說明按鈕設定 - 開啟/關閉
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // 調整螢幕訊息提示
        string hintMsg = CommonUtility.GetDisplayText("AdjustMonitorDisplayHint");
        DisplayHintConfirmView(hintMsg, delegate {

            displayMenuEntranceLayerSetting = !displayMenuEntranceLayerSetting;

            // 修改 localSystemSetting
            LocalDataRecord.SetLocalSystemSetting(GetCurrLocalSystemSetting());
            LoadScenesManager.Instance.LoadScene("MainScene"); // 重新讀取選單場景
        });
    }


    // 顯示 螢幕設定標題 與 顯示層次設定標題 文字
    private void SetScreenAndLayerTitleText()
    {
        // Each lookup re-reads the stored language, so calling this after a language switch
        // relabels the four texts.
        view.screenSetTitleText.text = CommonUtility.GetDisplayText("ScreenSetTitle");
        view.layerSetTitleText.text = CommonUtility.GetDisplayText("LayerSetTitle");
        view.displayLayerContentText.text = CommonUtility.GetDisplayText("DisplayLayerContent");
        view.displayMenuEntranceLayerContentText.text = CommonUtility.GetDisplayText("DisplayMenuEntranceLayerContent");
    }


    // 退出遊戲
    private void Shutdown(PointerEventData pointerEventData)
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // 退出遊戲訊息提示
        string hintMsg = CommonUtility.GetDisplayText("QuitApplicationConfirmHint");
        // The dialog is shown first and filled afterwards. Confirming quits the application, and
        // the second action passed is null.
        DisplayHintConfirmView(true);
        view.hintConfirmView.Initial(hintMsg, delegate {
            Application.Quit();
        }, null);
    }


    // 前往官方網站
    private void DirectOfficialWebsite(PointerEventData pointerEventData)
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // 以網頁瀏覽器開啟官方網站連結
        Application.OpenURL("https://www.gamestudio.example");
    }


    // 顯示 製作人員資訊
    private void DisplayCreditView(PointerEventData pointerEventData) 
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // The pointer overload checks for a left click. The bool overload is also used directly by
        // the close button.
        DisplayCreditView(true);
    }
    public void DisplayCreditView(bool active)
    {
        view.creditView.gameObject.SetActive(active);
    }


    // 進入操作說明 view
    private void EnterUserManualView(PointerEventData pointerEventData)
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        // Resets the manual to the page set of the current language and to page 0 before showing
        // it.
        view.userManualController.InitialUserManualView();
        view.userManualController.DisplayUserManual(true);
    }


    // 顯示 成就論壇網站
    private void DirectToAchievementWebsite(PointerEventData pointerEventData)
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        AchievementRecord.Instance.ShowWebsite();
    }


    // 顯示 HintConfirmView
    public void DisplayHintConfirmView(bool active)
    {
        view.hintConfirmView.gameObject.SetActive(active);
    }

    /// <summary>
    /// Fills the dialog before showing it. Confirming runs confirmAction, and no cancel action is
    /// given.
    /// </summary>
    public void DisplayHintConfirmView(string msg, UnityEngine.Events.UnityAction confirmAction)
    {
        view.hintConfirmView.Initial(msg, confirmAction, null);
        view.hintConfirmView.gameObject.SetActive(true);
    }
}
