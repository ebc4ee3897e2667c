/*
 * Runs the tutorial's small entrance window: it centres the window, initialises input, and opens
 * the main menu on a right click. It also toggles the window, sets whether its main button can be
 * used, and plays the coupon-number animation when the tutorial user has gacha draws.
 */
using AK.UI;
using Newtonsoft.Json;
using Screen = System.Windows.Forms.Screen;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuEntranceControllerTutorial : MonoBehaviour
{
	//設定MainMenu在桌面上的位置
	public DesktopMascotMaker.CharacterCameraController cameraController;
	public CapooInput UIInput;
	public UIPointerEventHandler mainButton;
	public Button mainUIButton;
	public SpriteAnimPlayer couponNumberAnimPlayer;

	/// <summary>
	/// Border offsets passed to SetBorderLimit in Start; they are smaller than the main menu's
	/// 240/240.
	/// </summary>
	int borderLimitOffsetWidth = 40;
	int borderLimitOffsetHeight = 160;

	private void Start()
	{
		cameraController.SetBorderLimit(borderLimitOffsetWidth, borderLimitOffsetHeight, 0);
		cameraController.Left = Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(cameraController.MascotFormSize.x / 2);
		cameraController.Top = Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(cameraController.MascotFormSize.y / 2);
		UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

		mainButton.OnClick += delegate (PointerEventData eventdata)
		{
			ShowMainMenu(eventdata);
		};
	}

	private void ShowMainMenu(PointerEventData pointerEventData)
	{
		// Only the right button opens the menu here, unlike the left-button checks elsewhere; a
		// null event opens it too.
		if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Right)
			return;
		MainSystemControllerTutorial.Instance.DisplayMainMenu(true);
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
			// With a gacha_count of 0 or less, a show request returns early and leaves the
			// animation object as it was, rather than hiding it.
			if (MainSystemControllerTutorial.Instance.tutorialAppUserInfo.gacha_count <= 0)
			{
				return;
			}
			couponNumberAnimPlayer.gameObject.SetActive(true);
			// The animation is reset to frame 0 before the Play coroutine starts, so each show
			// plays from the start.
			couponNumberAnimPlayer.Initial(0);
			StartCoroutine(couponNumberAnimPlayer.Play());
		}
		else
		{
			couponNumberAnimPlayer.gameObject.SetActive(false);
		}
	}
}
