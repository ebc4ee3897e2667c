/*
 * Shows a centered hint window with a text and a confirm button. Start sets up input, centers the
 * window on the primary working area and hides it; Initial sets the text and shows it.
 */
using DesktopMascotMaker;


using Sirenix.OdinInspector;

using AK.UI;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CapooUIHintController : MonoBehaviour
{
    public CharacterCameraController cameraController;
    public CapooInput UIInput;

    [Title("UI", null, TitleAlignments.Left, true, true)]

    public TextMeshProUGUI mainText;
    public UIPointerEventHandler confirmButton;
    void Start()
    {
        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);
        cameraController.SetBorderLimit();
        // Example: a 1920 wide area and a 400 wide window give Left 760.
        cameraController.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - ((int)(cameraController.MascotFormSize.x / 2));
        cameraController.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - ((int)(cameraController.MascotFormSize.y / 2));
        cameraController.Hide();
    }
    public void Initial(string text)
    {
        mainText.text = text;
        cameraController.Show();
    }
    
}
