/*
 * Shows the achievement icon in its own mascot window and hands over to the achievement hint when
 * it is clicked. Start sets up input and places the window near the bottom-right of the primary
 * screen's work area. Initial must then be called to hook the button and begin the animations. The
 * start animation plays once with a sound, and then the stand animation and the hint button take
 * over.
 */
using AK.UI;
using DesktopMascotMaker;
using UnityEngine;
using System.Collections;
using System.Windows.Forms;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AchievementIconController : MonoBehaviour
{
    public CharacterCameraController cameraController;

    public CapooInput UIInput;

    public UIPointerEventHandler openAchievementHintButton;
    public AchievementHintController achievementHint;

    public SpriteAnimPlayer startAnim;
    public SpriteAnimPlayer standAnim;

    private void Start()
    {
        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

        // 調整成人物相機所在位置
        cameraController.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - (int)(cameraController.MascotFormSize.x / 1.5);
        cameraController.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - (int)(cameraController.MascotFormSize.y / 1.8);
    }

    public void Initial()
    {
        // Clearing the handlers first stops repeated Initial calls from stacking click handlers.
        openAchievementHintButton.RemoveAllOnClickEvents();
        openAchievementHintButton.OnClick += (pointerEventData) =>
        {
            OpenAchievementHint(pointerEventData);
        };
        StartCoroutine(PlayStartAnimation());
    }

    private IEnumerator PlayStartAnimation()
    {
        startAnim.gameObject.SetActive(true);
        startAnim.Initial();
        SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[24]);
        yield return startAnim.Play();
        startAnim.gameObject.SetActive(false);
        PlayStandAnimation();
    }

    private void PlayStandAnimation()
    {
        openAchievementHintButton.gameObject.SetActive(true);
        standAnim.Initial();
        SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[25]);
        StartCoroutine(standAnim.Play(3f));
    }

    public void OpenAchievementHint(PointerEventData pointerEventData)
    {
        // A null event counts as a click, so code can call this directly.
        if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Left) return;

        // Stopping the animation coroutines first keeps the start sequence from showing the button
        // again after it is hidden.
        StopAllCoroutines();

        MainSystemController.Instance.DisplayMainMenu(false);
        cameraController.Hide();
        openAchievementHintButton.gameObject.SetActive(false);
        achievementHint.cameraController.Show();

        StartCoroutine(achievementHint.DisplayAchievementHint());
    }
}
