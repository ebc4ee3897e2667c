/*
 * Wires the settings view's shutdown and tutorial buttons to left-click handlers on Start.
 * Shutdown shows the hint confirm view with a localized prompt and quits the application on
 * accept. The tutorial button may advance the tutorial and then opens the user manual.
 */
using AK.UI;
using UnityEngine;

public class SystemSettingControllerTutorial : MonoBehaviour
{
    public SystemSettingView view;

    void Start()
    {
        view.shutdownButton.OnClick += new UIPointerEventHandler.PointerEventDel((pointerEventData) => { Shutdown(pointerEventData); });
        view.tutorialButton.OnClick += new UIPointerEventHandler.PointerEventDel((pointerEventData) => { EnterUserManualView(pointerEventData); });
    }

    #region 離開系統
    void Shutdown(UnityEngine.EventSystems.PointerEventData pointerEventData)
    {
        if (pointerEventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            return;
        }

        string talkContent = CommonUtility.GetDisplayText("QuitApplicationConfirmHint");
        DisplayHintConfirmView(true);
        view.hintConfirmView.Initial(talkContent, () =>
        {
            Application.Quit();
        }, null);
    }

    public void DisplayHintConfirmView(bool active)
    {
        view.hintConfirmView.gameObject.SetActive(active);
    }
    #endregion
    #region 系統教學

    private void EnterUserManualView(UnityEngine.EventSystems.PointerEventData pointerEventData)
    {
        if (pointerEventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            return;
        }

        // Only at phase 12 does this click also advance the tutorial, by passing the current phase
        // to TutorialGo. The manual opens in every phase.
        if (MainSystemControllerTutorial.Instance.tutorialPhase == 12)
        {
            MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
        }

        view.userManualController.InitialUserManualView();
        view.userManualController.DisplayUserManual(true);
    }

    #endregion

    /// <summary>
    /// Clears only the shutdown button's handlers; the tutorial button keeps the handler added in
    /// Start.
    /// </summary>
    public void RemoveButtonEventsTutorial()
    {
        view.shutdownButton.RemoveAllOnClickEvents();
    }
}
