/*
 * Shows an error message in a window centered on the primary screen's working area, with its input
 * set up in Start. The one-argument Initial quits the application when the hint is confirmed,
 * while the two-argument form runs the caller's action instead.
 */
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.Events;

public class ErrorHandleHintController : MonoBehaviour
{
    public CharacterCameraController cameraController;
    public CapooInput UIInput;
    public HintSimpleView hintSimpleView;

    void Start()
    {
        cameraController.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(cameraController.MascotFormSize.x / 2);
        cameraController.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(cameraController.MascotFormSize.y / 2);

        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);
    }

    public void Initial(string msg)
    {
        hintSimpleView.Initial(msg, () =>
            {
                Application.Quit();
            });
    }

    public void Initial(string msg, UnityAction action)
    {
        hintSimpleView.Initial(msg, action);
    }
}
