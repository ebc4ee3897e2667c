/*
 * Holds no logic, only widget references; the menu builder reaches creditView, hintConfirmView and
 * userManualController through the settings controller's view to hide them and to replace the
 * manual's view.
 */
using AK.UI;
using TMPro;
using UnityEngine;

/// <summary>The settings tab's widgets.</summary>
public class SystemSettingView : MonoBehaviour
{
    public UIPointerEventHandler tutorialButton, officialWebsiteButton, creditButton, colseCreditViewButton, shutdownButton, achievementWebsiteButton;
    public UIPointerEventHandler screenSetLeftMainToggle, screenSetRightMainToggle, displayLayerSetToggle, displayMenuEntranceLayerSetToggle;
    public UIPointerEventHandler BgmHigherButton, BgmLowerButton, SoundHigherButton, SoundLowerButton;
    public UIPointerEventHandler languagePreviousButton, languageNextButton;
    /// <summary>
    /// The check marks are separate objects from their toggles, listed in the same order as the
    /// four toggles above.
    /// </summary>
    public GameObject leftMainCheckMark, rightMainCheckMark, displayLayerCheckMark, displayMenuEntranceLayerCheckMark;
    public TextMeshProUGUI bgmVolumeText, soundVolumeText, languageSettingText;
    public TextMeshProUGUI screenSetTitleText, layerSetTitleText, displayLayerContentText, displayMenuEntranceLayerContentText;
    public GameObject creditView;
    public HintConfirmView hintConfirmView;
    public UserManualController userManualController;
}
