/*
 * Drives the tutorial's main menu window. Start sets the window's border limits, centres it, and
 * initialises input. It also wires the collection tab (tab 1), the system-setting tab (tab 4), the
 * close button, and a tutorial close button that reacts in phase 13. TabSwitch hides both tabs and
 * shows only the one chosen; opening system settings in phase 9 calls TutorialGo.
 * RemoveButtonEventsTutorial strips the collection and close handlers. DisplayMainMenu shows or
 * hides the window through the camera controller.
 */
using AK.UI;
using System.Security.Cryptography;
using Screen = System.Windows.Forms.Screen;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

public class MainMenuControllerTutorial : MonoBehaviour
{
	public DesktopMascotMaker.CharacterCameraController cameraController;
	public MainMenuView view;
	public CapooInput UIInput;
	[TitleAttribute("Collection")]
	public CharacterCollectionControllerTutorial collectionController;
	[TitleAttribute("SystemSetting")]
	public SystemSettingControllerTutorial systemSettingController;
	[TitleAttribute("Tutorial")]
	public UIPointerEventHandler tutorialCloseButton;
	public GameObject tutorialDoneView;
	public UIPointerEventHandler tutorialDoneConfirmButton;
	public ButtonEffectController tutorialDoneConfirmButtonEffectController;

	public HintMessageView hintMessageView;
	/// <summary>
	/// Border offsets passed to SetBorderLimit in Start; the entrance window uses 40/160 instead.
	/// </summary>
	private int borderLimitOffsetWidth = 240;
	private int borderLimitOffsetHeight = 240;

	private void Start()
	{
		cameraController.SetBorderLimit(borderLimitOffsetWidth, borderLimitOffsetHeight, 0);
		cameraController.Left = Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(cameraController.MascotFormSize.x / 2);
		cameraController.Top = Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(cameraController.MascotFormSize.y / 2);
		UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

		view.collectionTabButton.OnClick += delegate (PointerEventData eventdata)
		{
			TabSwitch(1, eventdata);
		};

		view.systemSettingTabButton.OnClick += delegate (PointerEventData eventdata)
		{
			TabSwitch(4, eventdata);
		};

		view.closeMenuButton.OnClick += delegate (PointerEventData eventdata)
		{
			CloseMainMenu(eventdata);
		};

		tutorialCloseButton.OnClick += delegate (PointerEventData eventdata)
		{
			// The tutorial close button only does something in phase 13.
			if (MainSystemControllerTutorial.Instance.tutorialPhase == 13)
			{
				MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
			}
		};
		view.SetButtonEffect();
	}

	public void OnDebugMessageDisplay(string msg)
	{
		view.DebugMessageDisplay(msg);
	}

	public void RemoveButtonEventsTutorial()
	{
		// Only these two buttons lose their handlers; the system-setting tab and the tutorial
		// close button keep theirs.
		view.collectionTabButton.RemoveAllOnClickEvents();
		view.closeMenuButton.RemoveAllOnClickEvents();
	}

	public void TabSwitch(int tab, PointerEventData pointerEventData = null)
    {
		// A null event allows calls from code. Pointer calls go through only for the left button.
		if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Left)
			return;
		view.collectionTab.SetActive(false);
		view.systemSettingTab.SetActive(false);

		// Only tabs 1 and 4 exist; any other value leaves both tabs hidden.
		switch (tab)
		{
			case 1:
				view.collectionTab.SetActive(true);
				RefreshCollectionData();
				break;
			case 4:
				view.systemSettingTab.SetActive(true);
				// The hint-confirm view is reset to hidden each time this tab opens.
				systemSettingController.DisplayHintConfirmView(false);
				if (MainSystemControllerTutorial.Instance.tutorialPhase == 9)
				{
					MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
				}
				break;
			default:
				break;
		}
	}


	private void CloseMainMenu(PointerEventData pointerEventData)
	{
		if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Left)
			return;
		// Closing goes through MainSystemControllerTutorial rather than calling this class's
		// DisplayMainMenu directly.
		MainSystemControllerTutorial.Instance.DisplayMainMenu(false);
	}

	public void OnEnterMainMenu()
	{
		view.DisplayMainMenuEffect();
	}

	public void DisplayMainMenu(bool display)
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

	public void RefreshCollectionData()
	{
		collectionController.RefreshCollection();
	}
}
