/*
 * Drives the main menu window. Start centres the window in the primary screen's working area,
 * initialises input and hooks the tab, close and reset buttons. Opening the collection tab shows a
 * loading overlay while MainSystemController refreshes collections by coroutine. Only that
 * callback switches the tab and hands the data to the collection controller. Closing clears every
 * collection node view, then asks MainSystemController to hide the menu.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Windows.Forms;
using DesktopMascotMaker;
using UnityEngine.EventSystems;
using AK.UI;
using Sirenix.OdinInspector;

public class MainMenuController : MonoBehaviour
{
    public CharacterCameraController cameraController;
    public MainMenuView view;
    public CapooInput UIInput;
    public LoadingBlockController loadingBlockController;
    [Title("Collection")]
    public CharacterCollectionController collectionController;
    [Title("SystemSetting")]
    public SystemSettingController systemSettingController;
    private int borderLimitOffsetWidth = 240;
    private int borderLimitOffsetHeight = 240;

    void Start()
    {
        cameraController.SetBorderLimit(borderLimitOffsetWidth, borderLimitOffsetHeight, MainSystemController.Instance.localSystemSetting.extendedScreenSetting);
        // Centres the form: with a 1920-pixel working area and a 400-pixel form, Left is 960 - 200
        // = 760. Top is worked out the same way from the heights.
        cameraController.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(cameraController.MascotFormSize.x / 2f);
        cameraController.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(cameraController.MascotFormSize.y / 2f);

        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

        view.collectionTabButton.OnClick += delegate (PointerEventData eventdata)
        {
            EnterCollection(eventdata);
        };
        view.systemSettingTabButton.OnClick += delegate (PointerEventData eventdata)
        {
            TabSwitch(4, eventdata);
        };
        view.closeMenuButton.OnClick += delegate (PointerEventData eventdata)
        {
            CloseMainMenu(eventdata);
        };
        view.SetButtonEffect();

        view.resetButton.OnClick += delegate (PointerEventData eventdata)
        {
            ResetCapooInfoData();
        };
    }

    public void OnDebugMessageDisplay(string msg)
    {
        view.DebugMessageDisplay(msg);
    }

    public void EnterCollection(PointerEventData pointerEventData)
    {
        // Only the left button opens the collection; other buttons return before the overlay
        // appears.
        if (pointerEventData.button != PointerEventData.InputButton.Left) return;
        loadingBlockController.DisplayLoadingBlock(true);
        // The coroutine runs on this component, and the overlay stays up until its callback fires.
        StartCoroutine(MainSystemController.Instance.RefreshCollections(delegate (List<CharacterCollection> collections)
        {
            loadingBlockController.DisplayLoadingBlock(false);
            TabSwitch(1);
            collectionController.OnRefreshCollections(collections);
        }));
    }

    /// <summary>
    /// Null event data marks a call from code and skips the left-button check. Any tab value other
    /// than 1 or 4 leaves both tabs hidden.
    /// </summary>
    public void TabSwitch(int tab, PointerEventData pointerEventData = null)
    {
        if (pointerEventData != null)
        {
            if (pointerEventData.button != PointerEventData.InputButton.Left) return;
        }
        view.collectionTab.SetActive(false);
        view.systemSettingTab.SetActive(false);

        switch (tab)
        {
            case 1:
                view.collectionTab.SetActive(true);
                break;
            case 4:
                view.systemSettingTab.SetActive(true);
                // Entering system settings also closes its confirm and credit sub-views, so
                // neither stays open from a previous visit.
                systemSettingController.DisplayHintConfirmView(false);
                systemSettingController.DisplayCreditView(false);
                break;
        }
    }

    private void CloseMainMenu(PointerEventData pointerEventData)
    {
        if (pointerEventData != null)
        {
            if (pointerEventData.button != PointerEventData.InputButton.Left) return;
        }

        for (int i = 0; i < collectionController.view.collectionNodes.Length; i++)
        {
            collectionController.view.collectionNodes[i].ClearCollectionView();
        }
        MainSystemController.Instance.DisplayMainMenu(false);
    }

    public void OnEnterMainMenu()
    {
        view.DisplayMainMenuEffect();
    }

    public void DisplayMainMenu(bool display)
    {
        if (display)
        {
            view.mainObject.SetActive(true);
            cameraController.Show();
        }
        else
        {
            // Hiding only hides the camera window; mainObject stays active for the next show.
            cameraController.Hide();
        }
    }

    public void OnDisplayCouponNumber(bool display)
    {
        view.DisplayCouponNumber(display);
    }

    private void ResetCapooInfoData()
    {
    }
}
