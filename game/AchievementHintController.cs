/*
 * Shows a centred popup announcing a new achievement, with a close button and two buttons that
 * build a link to an achievement page. Start clears the three button handlers, sets up input and
 * centres the mascot window on the primary screen. Initial picks the display texts and a language
 * code from the user's saved language. It then registers handlers that capture that code and the
 * given token. DisplayAchievementHint is a coroutine that plays a sound and the emblem's intro
 * animation, then loops the idle animation and shows the background, which the close button hides
 * again.
 */
using NORNERIO.Table;
using AK.UI;
using DesktopMascotMaker;
using Sirenix.OdinInspector;
using Spine.Unity;
using System.Collections;
using TMPro;
using UnityEngine;

public class AchievementHintController : MonoBehaviour
{
    public CharacterCameraController cameraController;
    public CapooInput UIInput;

    public AchievementHintView view;

    public GameObject background;


    [Title("Spine")]

    public SkeletonAnimation emblemAnimation;

    /// <summary>
    /// The intro animation plays once before the looping one; both names must exist in the emblem's
    /// skeleton data, because the intro's duration is looked up by name.
    /// </summary>
    string stage1BGAnimationName = "start";
    string stage2BGAnimationName = "stand";

    private void Start()
    {
        view.closeButton.RemoveAllOnClickEvents();
        view.achievementDirectButton.RemoveAllOnClickEvents();
        view.copyLinkButton.RemoveAllOnClickEvents();

        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);
        // Centres the window in the working area; for example, a width of 1920 and a form width of
        // 400 give Left = 960 - 200 = 760.
        cameraController.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(cameraController.MascotFormSize.x / 2f);
        cameraController.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(cameraController.MascotFormSize.y / 2f);
    }

    /// <summary>
    /// Must run after Start, because Start removes every click handler on these buttons, including
    /// any added here. Clearing first also keeps repeated calls from stacking handlers.
    /// </summary>
    public void Initial(string jwtString)
    {
        view.closeButton.RemoveAllOnClickEvents();
        view.achievementDirectButton.RemoveAllOnClickEvents();
        view.copyLinkButton.RemoveAllOnClickEvents();

        string userSelectedLanguage = LocalDataRecord.RefreshLocalSystemSetting().languageSetting;

        string jwt_lang = "";

        //讀取常在文字表中的語系字串
        ConstString tempConstStringLanguageName = ConstStringHelper.GetByID("LanguageName");
        // Only the first comma-separated entry of each language-name string is compared with the
        // saved setting. Any other setting falls through to English.
        if (tempConstStringLanguageName.en.Split(',')[0].Equals(userSelectedLanguage))
        {
            view.messageText.text = ConstStringHelper.GetByID("NewAchievementCongratulations").en;
            view.copyLinkText.text = ConstStringHelper.GetByID("AchievementCopyURL").en;
            view.achievementDirectText.text = ConstStringHelper.GetByID("DirectAchievementPage").en;
            jwt_lang = "en";
        }
        else if (tempConstStringLanguageName.zh_tw.Split(',')[0].Equals(userSelectedLanguage))
        {
            view.messageText.text = ConstStringHelper.GetByID("NewAchievementCongratulations").zh_tw;
            view.copyLinkText.text = ConstStringHelper.GetByID("AchievementCopyURL").zh_tw;
            view.achievementDirectText.text = ConstStringHelper.GetByID("DirectAchievementPage").zh_tw;
            jwt_lang = "tw";
        }
        else
        {
            view.messageText.text = ConstStringHelper.GetByID("NewAchievementCongratulations").en;
            view.copyLinkText.text = ConstStringHelper.GetByID("AchievementCopyURL").en;
            view.achievementDirectText.text = ConstStringHelper.GetByID("DirectAchievementPage").en;
            jwt_lang = "en";
        }


        // A null event counts as a left click, so these handlers also run when the click is raised
        // without pointer data.
        view.closeButton.OnClick += new UIPointerEventHandler.PointerEventDel((eventData) =>
        {
            if (eventData != null && eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                return;
            }

            cameraController.Hide();
            background.SetActive(false);
        });

        view.copyLinkButton.OnClick += new UIPointerEventHandler.PointerEventDel((eventData) =>
        {
            if (eventData != null && eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                return;
            }

            // Uses the first Dev row of the settings table. jwt_lang is the value captured when
            // Initial ran, not when the button is clicked.
            GUIUtility.systemCopyBuffer = TableManager.Instance.appsettingsTable.Dev[0].ArchieveUrl + "?lang=" + jwt_lang + "&jwt=" + jwtString;
        });

        view.achievementDirectButton.OnClick += new UIPointerEventHandler.PointerEventDel((eventData) =>
        {
            if (eventData != null && eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                return;
            }

            Application.OpenURL(TableManager.Instance.appsettingsTable.Dev[0].ArchieveUrl + "?lang=" + jwt_lang + "&jwt=" + jwtString);
        });
    }

    public IEnumerator DisplayAchievementHint()
    {
        SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[26]);

        // The wait length comes from the intro animation itself, so a longer animation delays the
        // idle loop and the background by the same amount.
        float emblemStartAnimationLen = emblemAnimation.skeleton.Data.FindAnimation(stage1BGAnimationName).Duration;
        emblemAnimation.state.SetAnimation(0, stage1BGAnimationName, false);
        yield return new WaitForSeconds(emblemStartAnimationLen);

        emblemAnimation.state.SetAnimation(0, stage2BGAnimationName, true);
        // The background only appears after the intro ends.
        background.SetActive(true);
    }
}
