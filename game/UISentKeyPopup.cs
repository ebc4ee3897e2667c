/*
 * Shows the sent-SMS popup with a 60-second countdown, after which the send-again button appears.
 * Initial stores the resend action when one is given and restarts the countdown; the send-again
 * button restarts it, runs the stored action and hides itself, while the return button hides the
 * popup and stops the countdown.
 */
using Alien;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Button = UnityEngine.UI.Button;

public class UISentKeyPopup : MonoBehaviour
{
    public Button sendAgainButton;

    public Button returnButton;

    public TMP_Text sendRemainingTime;

    public TMP_Text sendButtonText;
    public TMP_Text MessageText;

    public LoadingBlockController loadingBlockController;

    public Action sendAgain;

    private void Start()
    {
        // Initial gets no action here, so the action stored earlier is kept and invoked.
        sendAgainButton.onClick.AddListener(() => { Initial(); sendAgain?.Invoke(); sendAgainButton.gameObject.SetActive(false); });
        returnButton.onClick.AddListener(() => { gameObject.SetActive(false); StopAllCoroutines(); sendAgainButton.gameObject.SetActive(false); });
        MessageText.text = CommonUtility.GetDisplayText("SMSSentHint");
        sendButtonText.text = CommonUtility.GetDisplayText("SendKeyAgainHint");
    }

    private int currRemainingTime = 60;
    public void Initial(Action action = null)
    {
        if (action != null)
        {
            sendAgain = action;
        }
        MessageText.text = CommonUtility.GetDisplayText("SMSSentHint");
        currRemainingTime = 60;
        // Each call restarts the countdown, so only one runs at a time.
        StopAllCoroutines();
        StartCoroutine(DisplayRemainingTime());
    }
    IEnumerator DisplayRemainingTime()
    {
        do
        {
            // Text is set before each one-second wait and decrement, so it shows 60 down to 1 and
            // the button appears after about 60 seconds.
            sendRemainingTime.text = RemainingTimeText(currRemainingTime) + "S" + CommonUtility.GetDisplayText("SendKeyAgainHint");
            yield return new WaitForSeconds(1f);
            currRemainingTime--;
        } while (currRemainingTime > 0);
        sendAgainButton.gameObject.SetActive(true);

    }

    /// <summary>
    /// Returns the whole count of seconds of the TimeSpan.
    /// </summary>
    string RemainingTimeText(int time)
    {
        var timeSpan = new TimeSpan(0, 0, time);

        return ((int)timeSpan.TotalSeconds).ToString();
    }
}
