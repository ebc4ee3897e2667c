/*
 * Shows a window when a new character is received. Start centers the camera window on the primary
 * screen's working area and takes the longer of the background and effect durations for each
 * stage. Initial stores the entry, starts DisplayReceiveHint and wires the confirm button. The
 * coroutine plays both start animations and spawns a demo model two thirds of the way through the
 * start stage, then loops the stand animations and shows the confirm button. Confirm hides the
 * window, clears the animations, destroys the model, re-enables the main menu button and starts
 * MainSystemController.DisplayReceiveHint.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using AK.UI;
using NORNERIO.Table;
using Spine.Unity;
using DesktopMascotMaker;
using Sirenix.OdinInspector;

public class CharacterReceiveHintController : MonoBehaviour
{
    public CharacterCameraController thisCamera;
    public CapooInput UIInput;

    [Title("Spine")]
    public SkeletonAnimation backgroundAnimation;
    public SkeletonAnimation effectAnimation;

    [SerializeField]
    private GameObject capooPrefab;

    public Transform charPos;

    [Title("Button")]
    public UIPointerEventHandler confirmButton;

    private CharacterPreCollection currData;

    private string stage1BGAnimationName = "start";
    private string stage2BGAnimationName = "stand";
    private string stage3BGAnimationName = "end";

    private string stage1EffectAnimationName = "start";
    private string stage2EffectAnimationName = "stand";
    private string stage3EffectAnimationName = "end";

    private float stage1Duration;
    private float stage2Duration;
    private float stage3Duration;

    private float betweenStageWaitDuration;

    void Start()
    {
        InitialSetting();

        thisCamera.SetBorderLimit(0, 0, 0);
    }

    public void Initial(CharacterPreCollection data)
    {
        // DisplayReceiveHint reads this entry's collectID after its first wait.
        currData = data;

        StartCoroutine(DisplayReceiveHint());

        // Old handlers are removed so that reusing this controller does not stack handlers.
        confirmButton.RemoveAllOnClickEvents();
        confirmButton.OnClick += (eventdata) =>
        {
            Confirm();

        };

        // Subscribed after the Confirm handler, so the entry leaves MainSystemController's pending
        // list once Confirm has run.
        confirmButton.OnClick += (eventdata) =>
        {
            MainSystemController.Instance.characterPreCollections.Remove(data); 
        };
    }

    IEnumerator DisplayReceiveHint()
    {
        SetAnimation(backgroundAnimation,stage1BGAnimationName, false);
        SetAnimation(effectAnimation, stage1EffectAnimationName, false);

        betweenStageWaitDuration = stage1Duration;
        // The wait is split so the model appears before the stage ends. If stage 1 lasts 2.4 s,
        // the model spawns at 1.6 s and the stand animations start at 2.4 s.
        yield return new WaitForSeconds(betweenStageWaitDuration * (2f / 3f));

        GenerateCapooDemo(currData.collectID);

        yield return new WaitForSeconds(betweenStageWaitDuration * (1f / 3f));

        SetAnimation(backgroundAnimation, stage2BGAnimationName, true);
        SetAnimation(effectAnimation, stage2EffectAnimationName, true);

        confirmButton.gameObject.SetActive(true);
    }

    private void SetAnimation(SkeletonAnimation skeletonAnimation,string name, bool loop)
    {
        var trackEntry = skeletonAnimation.AnimationState.SetAnimation(0, name, loop);
        if (!loop)
        {
            // A one-shot animation clears track 0 when it completes, rather than holding its last
            // frame.
            trackEntry.Complete += x => { skeletonAnimation.AnimationState.SetEmptyAnimation(0, 0); };
        }
    }

    #region ReceiveCapooDemo

    /// <summary>
    /// Generate Capoo in Idle Mode display
    /// </summary>
    /// <param name="collectID"></param>
    private void GenerateCapooDemo(string collectID)
    {
        var _capooGO = Instantiate(capooPrefab, charPos);
        _capooGO.name = collectID;

        ResourceController resourceController = _capooGO.GetComponent<ResourceController>();
        resourceController.Build(CapooInfoHelper.GetByID(collectID), false, delegate ()
        {
            resourceController.capooView.body.AnimationName = "idle_basic";
            resourceController.capooView.body.timeScale = 0;
            resourceController.capooView.skeletonAnimations[0].AnimationName = "basic";
            resourceController.capooView.skeletonAnimations[0].timeScale = 0;
            resourceController.capooView.DisplayCapooView(collectID);
            // The scale is set inside the callback, after Build has finished.
            _capooGO.transform.localScale = new Vector3(40, 40, 40);
        });
    }

    #endregion

    void InitialSetting()
    {
        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);
        // Centers the window. A working area 1920 wide with a form 400 wide gives Left = 960 - 200
        // = 760.
        thisCamera.Left = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(thisCamera.MascotFormSize.x / 2);
        thisCamera.Top = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(thisCamera.MascotFormSize.y / 2);

        float backgroundAnimation_s1Dur = backgroundAnimation.Skeleton.Data.FindAnimation(stage1BGAnimationName).Duration;
        float backgroundAnimation_s2Dur = backgroundAnimation.Skeleton.Data.FindAnimation(stage2BGAnimationName).Duration;
        float backgroundAnimation_s3Dur = backgroundAnimation.Skeleton.Data.FindAnimation(stage3BGAnimationName).Duration;
        float effectAnimation_s1Dur = effectAnimation.Skeleton.Data.FindAnimation(stage1EffectAnimationName).Duration;
        float effectAnimation_s2Dur = effectAnimation.Skeleton.Data.FindAnimation(stage2EffectAnimationName).Duration;
        float effectAnimation_s3Dur = effectAnimation.Skeleton.Data.FindAnimation(stage3EffectAnimationName).Duration;

        // Each stage takes the longer of its background and effect animations, so the waits cover
        // both.
        stage1Duration = backgroundAnimation_s1Dur >= effectAnimation_s1Dur ? backgroundAnimation_s1Dur : effectAnimation_s1Dur;
        stage2Duration = backgroundAnimation_s2Dur >= effectAnimation_s2Dur ? backgroundAnimation_s2Dur : effectAnimation_s2Dur;
        stage3Duration = backgroundAnimation_s3Dur >= effectAnimation_s3Dur ? backgroundAnimation_s3Dur : effectAnimation_s3Dur;
    }

    public void Confirm()
    {
        thisCamera.Hide();

        backgroundAnimation.AnimationState.SetEmptyAnimation(0, 0);
        effectAnimation.AnimationState.SetEmptyAnimation(0, 0);
        confirmButton.gameObject.SetActive(false);

        // Removes the model that GenerateCapooDemo put under charPos. DestroyImmediate removes it
        // within this call rather than at the end of the frame.
        DestroyImmediate(charPos.GetChild(0).gameObject);

        MainSystemController.Instance.mainMenuEntranceController.SetMainButtonInteractable(true);

        StartCoroutine(MainSystemController.Instance.DisplayReceiveHint());
    }

}
