/*
 * Runs the user manual panel. Start hooks the previous and next buttons to move one page, adds the
 * buttons' press effects and initializes the panel. Initialization hides both page sets, points
 * the view at the page array for the stored language (English by default), shows the client
 * version and opens page 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NORNERIO.Table;
using static AK.UI.UIPointerEventHandler;

public class UserManualController : MonoBehaviour
{
    public UserManualView view;

    public ClientVersion clientVersion;

    // Start is called before the first frame update
    void Start()
    {

        view.previousButton.OnClick += delegate (PointerEventData eventData) { OnPageModify(eventData, -1); };
        view.nextButton.OnClick += delegate (PointerEventData eventData) { OnPageModify(eventData, 1); };

        view.SetButtonEffect();

        InitialUserManualView();
    }

    public void InitialUserManualView()
    {
        view.HideAllManualPages();

        // 根據當前語系和語系相符的來源來選項目
        string currlanguageSetting = LocalDataRecord.RefreshLocalSystemSetting().languageSetting;
        ConstString langNameTableData = ConstStringHelper.GetByID("LanguageName");
        if (langNameTableData.en.Split(',')[0].Equals(currlanguageSetting))
        {
            view.manualPages = view.manualPages_en;
        }
        else if (langNameTableData.zh_tw.Split(',')[0].Equals(currlanguageSetting)) 
        {
            view.manualPages = view.manualPages_zhtw;
        }
        else
        {
            view.manualPages = view.manualPages_en;
        }

        // 設定顯示客戶端版號
        view.clientVersionText.text = "V." + clientVersion.versionInfo.clientVersion.ToString();

        DisplaySpecifyManualPage(0);
    }

    public void DisplayUserManual(bool active)
    {
        gameObject.SetActive(active);
    }

    private void OnPageModify(PointerEventData pointerEventData, int value)
    {
        // 非左鍵點擊中斷函式
        if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Left)
            return;

        int currPageNumber = view.GetCurrPageNumber();
        // For example, on page 0 a previous click asks for page -1. The view rejects it, so the
        // page stays at 0.
        int nextPageNumber = currPageNumber + value;

        DisplaySpecifyManualPage(nextPageNumber);
    }

    public void DisplaySpecifyManualPage(int number)
    {
        view.DisplayManualPage(number);
    }
}
