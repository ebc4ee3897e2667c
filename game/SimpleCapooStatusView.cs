/*
 * Debug overlay for a CapooController. Start and every Update write its status to statusText, and
 * Update also writes the camera controller's working area width and height to debugText. One
 * button flips the visibility of both debug texts, and three buttons pass the names idle, walk and
 * fall to PlayAnimation.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class SimpleCapooStatusView : MonoBehaviour
{
    [Title("Capoo")]
    public CapooController capoo;

    [Title("UI")]
    public Text statusText;
    public Text debugText;
    public Text animationDebugText;
    public Button debugMessageSwitchButton;
    public Button Button1;
    public Button Button2;
    public Text colText;
    public Button Button3;

    void Start()
    {
        // Filled once at start so the status is set before the first Update.
        RefreshStatus();

        debugMessageSwitchButton.onClick.AddListener(()=> { SwitchDebugMessage(); });
        Button1.onClick.AddListener(() => { PlayAnimation("idle"); });
        Button2.onClick.AddListener(() => { PlayAnimation("walk"); });
        Button3.onClick.AddListener(() => { PlayAnimation("fall"); });
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame, so a status change shows within one frame without any event.
        RefreshStatus();

        int offsetX = capoo.cameraController.offsetX;
        int offsetY = capoo.cameraController.offsetY;
        int mwidth = capoo.cameraController.MascotFormSize.Width;
        int mheight = capoo.cameraController.MascotFormSize.Height;
        // Example: a working area of 1920 by 1040 shows as two lines, WorkingAreaWidth: 1920 and
        // WorkingAreaHeight: 1040.
        string text = $"WorkingAreaWidth: {capoo.cameraController.WorkingAreaWidth}\nWorkingAreaHeight: {capoo.cameraController.WorkingAreaHeight}";
        debugText.text = text;
    }

    private void SwitchDebugMessage()
    {
        // Each text flips its own active state, so texts that start out of step stay out of step.
        debugText.gameObject.SetActive(!debugText.gameObject.activeSelf);
        animationDebugText.gameObject.SetActive(!animationDebugText.gameObject.activeSelf);
    }

    private void SetGravity()
    {
        if (capoo.characterRigidbody.gravityScale > 0) {
            capoo.characterRigidbody.gravityScale = 0;
            capoo.characterRigidbody.velocity = Vector2.zero;
        } else {
            capoo.characterRigidbody.gravityScale = 1;
        }

        RefreshStatus();
    }

    private void SetTrigger()
    {
        capoo.characterCollider.isTrigger = !capoo.characterCollider.isTrigger;
        RefreshStatus();
    }

    private void RefreshStatus()
    {
        statusText.text = $"Status: {capoo.status}";
    }

    private void PlayAnimation(string animationName)
    {

    }
}
