/*
 * Controls the small entrance window that opens the main menu. Start centres the window in the
 * primary working area, sets a 20-pixel width border offset and a zero height offset, then wires
 * the main button. A right click shows a loading overlay while collections refresh. When the
 * refresh finishes, it asks MainSystemController to show the main menu and feeds the collections
 * to the main menu's collection controller. The class also toggles the window, its UI button's
 * interactable state and a coupon number animation.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Windows.Forms;
using DesktopMascotMaker;
using AK.UI;
using UnityEngine.UI;

public class MainMenuEntranceController : MonoBehaviour
{
    
    public CharacterCameraController cameraController;
    public CapooInput UIInput;

    public UIPointerEventHandler mainButton;
    public UnityEngine.UI.Button mainUIButton;
    public SpriteAnimPlayer couponNumberAnimPlayer;
    public LoadingBlockController loadingBlockController;

    private int borderLimitOffsetWidth = 20;
    /// <summary>
    /// Left at the default 0.
    /// </summary>
    private int borderLimitOffsetHeight;

    void Start()
    {
        cameraController.SetBorderLimit(borderLimitOffsetWidth, borderLimitOffsetHeight, MainSystemController.Instance.localSystemSetting.extendedScreenSetting);
        cameraController.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(cameraController.MascotFormSize.x / 2f);
        cameraController.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(cameraController.MascotFormSize.y / 2f);

        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

        mainButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventdata)
        {
            ShowMainMenu(eventdata);
        };
    }

    private void ShowMainMenu(UnityEngine.EventSystems.PointerEventData pointerEventData)
    {
        if (pointerEventData != null)
        {
            // Unlike the main menu's tabs, only the right button opens the menu; null event data
            // skips the check.
            if (pointerEventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Right) return;
        }
        loadingBlockController.DisplayLoadingBlock(true);
        StartCoroutine(MainSystemController.Instance.RefreshCollections(delegate (List<CharacterCollection> collections)
        {
            loadingBlockController.DisplayLoadingBlock(false);
            MainSystemController.Instance.DisplayMainMenu(true);
            MainSystemController.Instance.mainMenuController.collectionController.OnRefreshCollections(collections);
        }));
    }

    public void DisplayMainEntranceMenu(bool display)
    {
        if (display)
        {
            cameraController.Show();
        }
        else
        {
            cameraController.Hide();
        }
    }

    public void SetMainButtonInteractable(bool Interactable)
    {
        mainUIButton.interactable = Interactable;
    }

    public void DisplayCouponNumber(bool display)
    {
        if (display)
        {
            couponNumberAnimPlayer.gameObject.SetActive(true);
            // The Play coroutine is started on this controller, not on the player, so it is tied
            // to this object's lifetime.
            couponNumberAnimPlayer.Initial(0);
            StartCoroutine(couponNumberAnimPlayer.Play());
        }
        else
        {
            couponNumberAnimPlayer.gameObject.SetActive(false);
        }
    }
}
