using System.Collections;
using System.Linq;
using NORNERIO.Table;
using UnityEngine;

/// <summary>
/// Puts characters on the desktop and takes them off. Each character is a copy of capooPrefab under
/// capooParent, named by its collect id and built from that CapooInfo row.
/// </summary>
public class GenerateCapooController : MonoBehaviour
{
    public static GenerateCapooController Instance { get; private set; }

    public Transform capooParent;
    public GameObject capooPrefab;

    void Awake()
    {
        Instance = this;
    }

    public void OnGenerateCapoo(string collectID)
    {
        var capoo = Instantiate(capooPrefab, capooParent);
        capoo.name = collectID;
        var controller = capoo.GetComponent<CapooController>();
        controller.capooInfo = CapooInfoHelper.GetByID(collectID);
        // "Characters on top": the character's window and its UI window stay above other windows.
        controller.cameraController.TopMost = controller.UIcameraController.TopMost = MainSystemController.Instance.localSystemSetting.displayLayerSetting;
    }

    /// <summary>The screen point (top-down y) where a character appears: the middle of the primary working area.</summary>
    public (int, int) GetSummonPosition()
    {
        var area = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
        return (area.X + area.Width / 2, area.Y + area.Height / 2);
    }

    public bool GetCharacterExist(string collectID)
    {
        return capooParent.GetComponentsInChildren<CapooController>().Any(c => c.name == collectID);
    }

    public void OnClearCapoo()
    {
        foreach (var capoo in capooParent.GetComponentsInChildren<CapooController>())
            StartCoroutine(Recycle(capoo));
    }

    public void OnClearCapoo(string collectID)
    {
        foreach (var capoo in capooParent.GetComponentsInChildren<CapooController>().Where(c => c.name == collectID))
            StartCoroutine(Recycle(capoo));
    }

    /// <summary>
    /// The character leaves capooParent at once (so it no longer counts), gives back its place among the
    /// hungry or waiting ones, plays its recycle and goes when that has played.
    /// </summary>
    IEnumerator Recycle(CapooController capoo)
    {
        if (capoo.IsStacked)
            capoo.OnStackedEnd();
        if (capoo.IsStackUp)
            capoo.OnStackUpEnd();
        if (capoo.status == CapooStatus.hungry || capoo.status == CapooStatus.poo || capoo.status == CapooStatus.eat || capoo.status == CapooStatus.cleanPoo)
            MainSystemController.Instance.currStayActionCapooNumber -= 1;
        capoo.Stop();
        capoo.capooView.StopAllCoroutines();
        capoo.transform.SetParent(null);
        capoo.status = CapooStatus.recyle;
        yield return new WaitForSeconds(capoo.capooRecycleAnimationDuration);
        Destroy(capoo.gameObject);
    }
}
