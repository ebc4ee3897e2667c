using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The tutorial's desktop characters: a copy of the prefab named by the collect id, under capooParent, its
/// window in the middle of the primary working area.
/// </summary>
public class GenerateCapooControllerTutorial : MonoBehaviour
{
    public static GenerateCapooControllerTutorial Instance { get; private set; }

    public Transform capooParent;
    public List<GameObject> capooPrefabs;

    void Awake()
    {
        Instance = this;
    }

    public void OnGenerateCapoo(string collectID)
    {
        var capoo = Instantiate(capooPrefabs.First(p => p.name == collectID), capooParent).GetComponent<CapooControllerTutorial>();
        capoo.name = collectID;
        var area = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
        var window = capoo.cameraController;
        window.Left = area.X + (area.Width - window.MascotFormSize.Width) / 2;
        // The character's Start takes the window's Top as its world y (up), which the window then shows flipped.
        window.Top = window.ScreenHeight - (area.Y + (area.Height - window.MascotFormSize.Height) / 2);
    }

    public int CurrentCapoosCount()
    {
        return capooParent.childCount;
    }

    public void OnClearCapoo()
    {
        foreach (var capoo in capooParent.GetComponentsInChildren<CapooControllerTutorial>())
            StartCoroutine(Recycle(capoo));
    }

    public void OnClearCapoo(string collectID)
    {
        foreach (var capoo in capooParent.GetComponentsInChildren<CapooControllerTutorial>().Where(c => c.name == collectID))
            StartCoroutine(Recycle(capoo));
    }

    /// <summary>The character leaves capooParent at once, plays its recycle and goes when that has played.</summary>
    IEnumerator Recycle(CapooControllerTutorial capoo)
    {
        capoo.actionPlayer.End();
        capoo.transform.SetParent(null);
        capoo.status = CapooStatus.recyle;
        yield return new WaitForSeconds(capoo.capooRecycleAnimationDuration);
        Destroy(capoo.gameObject);
    }
}
