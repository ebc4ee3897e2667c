/*
 * Links a UI window to the shared input bridge and can make it follow another window. Start finds
 * an EventSystem when none is assigned and calls CapooInput.Init with this window and raycaster;
 * Update then moves this window each frame to the target window's location plus Offset.
 */
using DesktopMascotMaker;
using Sirenix.OdinInspector;
using System.Drawing;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public CharacterCameraController selfCameraController;
    public Canvas canvas;
    public GraphicRaycaster raycaster;
    public UnityEngine.EventSystems.EventSystem eventSystem;
    public CapooInput input;

    [Title("Follow Object")]
    public CharacterCameraController targetCameraController;
    /// <summary>
    /// Pixel offset from the target's location; the fractional part is dropped when applied.
    /// </summary>
    public Vector2 Offset = new Vector2(100, 100);

    [Title("UI")]
    public Text debugText;


    // Start is called before the first frame update
    void Start()
    {
        if(eventSystem == null)
        {
            eventSystem = FindObjectOfType(typeof(UnityEngine.EventSystems.EventSystem)) as UnityEngine.EventSystems.EventSystem;
        }

        // Routes this window's mouse events through the raycaster into its UI.
        input.Init(selfCameraController, raycaster);
    }

    // Update is called once per frame
    void Update()
    {
        if(targetCameraController != null)
        {
            // Example: a target at (500, 300) with Offset (100.7, 100) places this window at (600,
            // 400), since the cast truncates 100.7 to 100.
            selfCameraController.Location = Point.Add(targetCameraController.Location, new Size((int)Offset.x, (int)Offset.y));
        }
    }
}
