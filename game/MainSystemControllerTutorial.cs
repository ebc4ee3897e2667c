using System.Collections;
using System.Collections.Generic;
using Alien;
using AK.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Screen = System.Windows.Forms.Screen;

/// <summary>
/// Walks the tutorial's phases on a local user and collection. Each phase shows its dialog
/// ("TutorialDialog{phase}" of the conststring table); a phase that waits for the player also shows the
/// hint ("TutorialHint{phase}") and goes on when the code calls TutorialGo with it; the others go on after
/// dialogSeconds. After the last the tutorial is recorded as done and MainScene is loaded.
/// </summary>
public class MainSystemControllerTutorial : MonoBehaviour
{
    public static MainSystemControllerTutorial Instance;

    public MainMenuControllerTutorial mainMenuController;
    public MainMenuEntranceControllerTutorial mainMenuEntranceController;
    public CharacterReceiveHintControllerTutorial receiveHintController;
    public CapooTutorialDialogController dialogController;
    public CapooUIHintController hintController;
    public float dialogSeconds = 3f;

    public int tutorialPhase;
    public CapooAppUserInfo tutorialAppUserInfo = new CapooAppUserInfo { gacha_count = 1 };
    /// <summary>The first character acquired; the one the merge grants (index 1) not yet.</summary>
    public List<CharacterCollection> tutorialCollectionData = new List<CharacterCollection>
    {
        new CharacterCollection { collect_id = "capoo_001", acquired = true },
        new CharacterCollection { collect_id = "capoo_002" }
    };

    /// <summary>Placed one, placed a second, merged, confirmed the receive window, cleared all, opened settings, opened the manual, closed.</summary>
    private static readonly int[] waitingPhases = { 2, 3, 4, 5, 7, 9, 12, 13 };
    private const int lastPhase = 14;

    public CharacterCollectionControllerTutorial collectionController { get { return mainMenuController.collectionController; } }

    void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        // The windows set themselves up in their own Start first.
        yield return null;
        DisplayMainMenu(false);
        receiveHintController.thisCamera.Hide();
        mainMenuController.tutorialDoneView.SetActive(false);
        mainMenuEntranceController.DisplayCouponNumber(true);
        hintController.confirmButton.OnClick += eventData => hintController.cameraController.Hide();
        mainMenuController.tutorialDoneConfirmButton.OnClick += eventData =>
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            LocalDataRecord.SetTutorialDoneInfo(true);
            LoadScenesManager.Instance.LoadScene("MainScene");
        };
        StartCoroutine(RunPhase(tutorialPhase));
    }

    /// <summary>The player has done what the phase asked: goes on to the next. Any other phase is ignored.</summary>
    public void TutorialGo(int phase)
    {
        if (phase != tutorialPhase || phase >= lastPhase)
            return;
        tutorialPhase = phase + 1;
        StartCoroutine(RunPhase(tutorialPhase));
    }

    private IEnumerator RunPhase(int phase)
    {
        hintController.cameraController.Hide();
        switch (phase)
        {
            case 1:
                DisplayMainMenu(true);
                break;
            case 4:
                MouseTutorialPlay(true);
                break;
            case 5:
                MouseTutorialPlay(false);
                break;
            case 6:
                mainMenuController.RefreshCollectionData();
                break;
            case 10:
                // Once in the settings the menu stays there, and quitting waits for the end. The
                // settings tab adds its handlers in its Start, a frame after it is first shown.
                yield return null;
                mainMenuController.RemoveButtonEventsTutorial();
                mainMenuController.systemSettingController.RemoveButtonEventsTutorial();
                break;
            case lastPhase:
                mainMenuController.tutorialDoneView.SetActive(true);
                break;
        }

        var formSize = dialogController.cameraController.MascotFormSize;
        dialogController.Initial(new Vector2(0, Screen.PrimaryScreen.WorkingArea.Height - formSize.y), CommonUtility.GetDisplayText("TutorialDialog" + phase));
        if (System.Array.IndexOf(waitingPhases, phase) >= 0)
        {
            hintController.Initial(CommonUtility.GetDisplayText("TutorialHint" + phase));
        }
        else if (phase < lastPhase)
        {
            yield return new WaitForSeconds(dialogSeconds);
            TutorialGo(phase);
        }
    }

    /// <summary>Shows the menu on its collection tab with its enter effect and hides the entrance, or the reverse.</summary>
    public void DisplayMainMenu(bool display)
    {
        mainMenuController.DisplayMainMenu(display);
        mainMenuEntranceController.DisplayMainEntranceMenu(!display);
        if (display)
        {
            mainMenuController.TabSwitch(1);
            mainMenuController.OnEnterMainMenu();
        }
    }

    /// <summary>The merge's draw, kept locally: uses the coupon, acquires the character as new and shows the receive window.</summary>
    public void JoinCapooToPreCollection(string collectID)
    {
        tutorialAppUserInfo.gacha_count--;
        var collection = tutorialCollectionData.Find(c => c.collect_id == collectID);
        collection.acquired = true;
        collection.isNewGain = true;
        mainMenuEntranceController.DisplayCouponNumber(false);
        mainMenuEntranceController.SetMainButtonInteractable(false);
        receiveHintController.thisCamera.Show();
        receiveHintController.Initial(new CharacterPreCollection { collectID = collectID });
    }

    private void MouseTutorialPlay(bool play)
    {
        foreach (var capoo in GenerateCapooControllerTutorial.Instance.capooParent.GetComponentsInChildren<CapooControllerTutorial>())
            capoo.MouseTutorialPlay(play);
    }
}
