/*
 * Shows a dialog window with text beside one of two avatars, after an optional delay. Initial
 * places the window, fills it and hides it, and a coroutine shows it once the delay passes; Start
 * hides the window at launch.
 */
using DesktopMascotMaker;

using System.Collections;
using System.Collections.Generic;

using Sirenix.OdinInspector;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CapooTutorialDialogController : MonoBehaviour
{
    public CharacterCameraController cameraController;

    [Title("UI", null, TitleAlignments.Left, true, true)]

    public Image capooAvatar01, capooAvatar02;
    public TextMeshProUGUI mainText;

    void Start()
    {
        cameraController.SetBorderLimit();
        OnDisplay(false);
    }

    /// <summary>
    /// Position is written to Left and Top as given, in window pixels with y growing downward.
    /// </summary>
    public void Initial(Vector2 position, string dialog, float delay = 0.0f)
    {
        SetPosition(position);
        SetUIDisplay(dialog);
        OnDisplay(false);
        StartCoroutine(WaitSeconds(delay, 
                                    new UnityAction(() =>
                                                    {
                                                        OnDisplay(true);
                                                    })));
    }

    public void OnDisplay(bool display)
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

    private void SetPosition(Vector2 position)
    {
        cameraController.Left = (int)position.x;
        cameraController.Top = (int)position.y;
    }
    private void SetUIDisplay(string dialog)
    {
        // Each call flips both avatars, so when exactly one is active the visible avatar
        // alternates between dialogs.
        capooAvatar01.gameObject.SetActive(!capooAvatar01.gameObject.activeSelf);
        capooAvatar02.gameObject.SetActive(!capooAvatar02.gameObject.activeSelf);
        mainText.text = dialog;
    }
    /// <summary>
    /// Runs the action after the wait; a null action just ends.
    /// </summary>
    IEnumerator WaitSeconds(float time, UnityAction action = null)
    {
        yield return new WaitForSeconds(time);
        action?.Invoke();
        yield break;
    }
}
