/*
 * Drives one desktop mascot character through a status state machine: each frame it idles, is
 * dragged, falls under physics, stacks on another character, or waits on a feed or clean-up
 * button. Start builds the resources, and Init then wires the view, the UI buttons, the screen
 * border limits and the mouse events before setting isInit, which lets Update and LateUpdate run.
 * Every status change goes through the status setter, which applies exit and enter rules for the
 * interaction flags and replays the view animation. LateUpdate keeps the world transform and the
 * on-screen form position in step, in a direction that depends on status. Collisions between
 * characters lead to stacking, dizziness, merging or landing, and many transitions report counts
 * to the achievement record.
 */
using AK.UI;
using DesktopMascotMaker;
using Sirenix.OdinInspector;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Screen = System.Windows.Forms.Screen;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class CapooController : MonoBehaviour
{
    public CharacterCameraController cameraController;
    public Rigidbody2D characterRigidbody;
    public CapsuleCollider2D characterCollider;
    public CapooView capooView;
    public CapooMove capooMove;
    public ActionPlayer actionPlayer;
    [TitleAttribute("ResourceController")]
    public NORNERIO.Table.CapooInfo capooInfo;
    public ResourceController resourceController;
    [SerializeField]
    bool isInit = false;

    [TitleAttribute("UI")]
    public CharacterCameraController UIcameraController;
    public CapooInput UIInput;

    /// <summary>
    /// Margin in pixels by which the form may pass outside the working area on each side; Init
    /// folds it into the four border limits below.
    /// </summary>
    int borderLimitOffsetWidth = 60;
    int borderLimitOffsetHeight = 60;

    /// <summary>
    /// Limits for the form's Left and Top in screen pixels, with Top growing downward;
    /// CharacterTransformBorderCheck converts the top and bottom limits to world Y before clamping.
    /// </summary>
    int borderLimitTop;
    int borderLimitBottom;
    int borderLimitLeft;
    int borderLimitRight;

    float fallSpeedLimit = -500;
    float fallStartY;
    float fallTime = 1;
    /// <summary>
    /// Drop in world units after which a fall counts as landed in Update: a fall starting at Y 800
    /// lands once Y goes below 300.
    /// </summary>
    float fallDistance = 500;
    float overlapTime = 5;

    float leftMouseDownDuration = 0.3f;
    float capooPauseAnimationDuration = 2;
    float dragAttributeDuration = 5;
    float capooPetHoverDuration = 1;
    float capooPetAnimationDuration = 2;

    /// <summary>
    /// Half-width in X and height in Y of the box above another character that counts as landing on
    /// it, used by stackHitCheck.
    /// </summary>
    Vector2 stackHitOffset = new Vector2(30, 250);

    Collision2D curCollision;

    /// <summary>
    /// Last sampled position, shared by the walk-distance delegate and by roll and fall tracking,
    /// so each delta is measured from the previous sample.
    /// </summary>
    Vector2 framePosition;
    Vector2 tempPosition;
    /// <summary>
    /// Summed each frame during roll and fall; each frame's step is cast to uint before adding, so
    /// a step of 0.9 adds nothing.
    /// </summary>
    float flyDistance = 0;
    /// <summary>
    /// Walking distance added by capooMove.DistanceUpdate, then reported and cleared by EndRecord.
    /// </summary>
    float moveDistance = 0;

    public float movedistance
    {
        get { return moveDistance; }
    }

    public string hitAnimation { get; set; }

    private CapooStatus _status;
    /// <summary>
    /// Every assignment, even of the same value, runs OnStatusExit, then OnStatusEnter, then
    /// restarts the view animation. Because the exit rules run first, the flags that OnStatusEnter
    /// sets are the ones that remain.
    /// </summary>
    public CapooStatus status
    {
        get => _status;
        set
        {
            OnStatusExit(_status, value);
            var before = _status;
            _status = value;
            OnStatusEnter(before, _status);
            capooView.PlayAnimation(status);
        }
    }

    public bool isDrag { get; set; }
    public bool viewSwitched { get; set; }
    public bool IsStacked { get; set; }
    public bool IsStackUp { get; set; }
    private bool _Interactable { get; set; }
    /// <summary>
    /// The setter also turns dragging of the form on or off in the camera controller, so any later
    /// write to DragMove in a status handler overrides it.
    /// </summary>
    public bool Interactable {
        get => _Interactable;
        set
        {
            _Interactable = value;
            cameraController.DragMove = value;
        }
    }
    public bool Collidable { get; set; }
    public bool Stackable { get; set; }

    /// <summary>
    /// Two-way links of a stack pair: this character sits on stackParent, and stackChild sits on
    /// this one. OnStackUpEnd and OnStackedEnd clear them.
    /// </summary>
    CapooController stackParent;
    CapooController stackChild;

    /// <summary>
    /// Seconds the pointer has hovered without a break while idle; Update resets it when either
    /// condition stops.
    /// </summary>
    float mouseHoverCurrDuration = 0;
    float capooAppearAnimationDuration;
    public float capooRecycleAnimationDuration { get; set; }
    float capooPooAnimationDuration;

    float capooInOutAnimationCurrDuration = 0;
    float capooStayActionCurrDuration = 0;
    float capooPooCurrDuration = 0;

    /// <summary>
    /// Makes the fall sound play once per fall; it is cleared on landing or stacking.
    /// isFallToGround keeps a second landing coroutine from running while one is active.
    /// </summary>
    bool HasPlayedFallSound = false;
    bool isFallToGround = false;

    /// <summary>
    /// Odin's Button attribute exposes these two methods as buttons in the inspector.
    /// </summary>
    [Button]
    public void Run()
    {
        actionPlayer.StartCoroutineRun();
    }

    [Button]
    public void Stop()
    {
        actionPlayer.End();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Init runs only from this callback after the resources are built, so isInit stays false
        // until then and the per-frame handlers do nothing.
        resourceController.Build(capooInfo, false, delegate {
            Init();
        });
        // Called by capooMove while walking; it adds the straight-line step since the last sample
        // to moveDistance.
        capooMove.DistanceUpdate = delegate () {
            tempPosition = new Vector2(transform.position.x, transform.position.y);
            moveDistance += Vector2.Distance(framePosition, tempPosition);
            framePosition = tempPosition;
        };
        // Reports the walk as a WalkDistance achievement, truncated to a whole number, and clears
        // the total so the next walk counts from zero.
        capooMove.EndRecord = delegate () {
            SetAchievement(AchievementType.WalkDistance.ToString(), moveDistance);
            moveDistance = 0;
        };

        // Every animation the view plays is forwarded with its name and count to
        // SetAnimationAchievement.
        capooView.OnAnimationPlay = (x, y) => SetAnimationAchievement(x, y);
    }

    void Init()
    {
        capooView.CapooSound = GetComponent<AudioSource>();
        // Child 0 of the UI raycaster is taken as the feed button and child 1 as the clean-up
        // button, so the order of those children must match.
        capooView.feedButtonImage = UIInput.raycaster.transform.GetChild(0).GetComponent<Image>();
        capooView.feedButton = UIInput.raycaster.transform.GetChild(0).GetComponent<UIPointerEventHandler>();
        capooView.cleanPooButton = UIInput.raycaster.transform.GetChild(1).GetComponent<UIPointerEventHandler>();
        capooView.cleanPooImage = UIInput.raycaster.transform.GetChild(1).GetComponent<Image>();

        // Each child of the view object becomes a render object of the camera controller, in child
        // order.
        cameraController.renderObjects = new GameObject[capooView.transform.childCount];
        for (var i = 0; i < cameraController.renderObjects.Length; i++)
        {
            cameraController.renderObjects[i] = capooView.transform.GetChild(i).gameObject;
        }

        var summonPosition = GenerateCapooController.Instance.GetSummonPosition();
        // Centres the form on the summon point: with a 200 by 200 form and a summon point of (960,
        // 540), Left is 860 and Top is 440.
        cameraController.Left = summonPosition.Item1 - (int)(cameraController.MascotFormSize.x / 2);
        cameraController.Top = summonPosition.Item2 - (int)(cameraController.MascotFormSize.y / 2);

        // The transform is placed from the form before the status is set, so the appear animation
        // starts at the summon point.
        UpdateFormToTransform();

        SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[2]);
        status = CapooStatus.appears;
        capooInOutAnimationCurrDuration = 0;

        // These durations drive the timers in Update: appears ends at half of its animation, and
        // the poo animation delays the clean-up button.
        capooAppearAnimationDuration = capooView.specialEffectAnimation.Skeleton.Data.FindAnimation("appears").Duration;
        capooRecycleAnimationDuration = capooView.specialEffectAnimation.Skeleton.Data.FindAnimation("recycle").Duration;
        capooPooAnimationDuration = capooView.pooObjectAnimation.Skeleton.Data.FindAnimation("start").Duration;
        characterRigidbody.bodyType = RigidbodyType2D.Dynamic;

        capooView.Initial();
        capooView.SetFeedFunction(OnFeed);
        capooView.SetCleanPooFunction(OnCleanPoo);

        UIcameraController.Hide();
        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

        cameraController.enabled = true;

        // Top may go 60 px above the screen. With a working height of 1040 and a form height of
        // 200, the bottom limit is 1040 - 200 + 60 = 900.
        borderLimitTop = 0 - borderLimitOffsetHeight;
        borderLimitBottom = cameraController.WorkingAreaHeight - (int)cameraController.MascotFormSize.y + borderLimitOffsetHeight;

        // Horizontal limits follow the extended-screen setting: 0 and unknown values use the
        // primary working area, 1 uses the full ScreenWidth, and 2 centres the range on 0. For
        // setting 2, a ScreenWidth of 3840 and a form width of 200 give left -1980 and right 1780.
        switch (MainSystemController.Instance.localSystemSetting.extendedScreenSetting)
        {
            case 0:
                borderLimitLeft = 0 - borderLimitOffsetWidth;
                borderLimitRight = Screen.PrimaryScreen.WorkingArea.Width - (int)cameraController.MascotFormSize.x + borderLimitOffsetWidth;
                break;
            case 1:
                borderLimitLeft = 0 - borderLimitOffsetWidth;
                borderLimitRight = cameraController.ScreenWidth - (int)cameraController.MascotFormSize.x + borderLimitOffsetWidth;
                break;
            case 2:
                borderLimitLeft = (cameraController.ScreenWidth / 2) * -1 - borderLimitOffsetWidth;
                borderLimitRight = cameraController.ScreenWidth / 2 - (int)cameraController.MascotFormSize.x + borderLimitOffsetWidth;
                break;
            default:
                borderLimitLeft = 0 - borderLimitOffsetWidth;
                borderLimitRight = Screen.PrimaryScreen.WorkingArea.Width - (int)cameraController.MascotFormSize.x + borderLimitOffsetWidth;
                break;
        }

        cameraController.SetBorderLimit(borderLimitOffsetWidth, borderLimitOffsetHeight, MainSystemController.Instance.localSystemSetting.extendedScreenSetting);
        cameraController.OnLeftMouseDown += onLeftMouseDown;
        cameraController.OnMouseClick += OnRightMouseClick;

        // Clamps the position once the limits are known, then writes it back to the form.
        UpdateTransformToForm();

        // Set last, so the per-frame handlers only run after every reference above is in place.
        isInit = true;
    }

    private void onLeftMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Clears the samples from the previous drag, so the throw velocity at release comes only
        // from the current drag.
        mouseVTracker.Reset();
    }

    /// <summary>
    /// Sets the interaction flags for the new status. Interactable lets a left press start a drag,
    /// and Stackable lets a fall onto another character become a stack. Only idle brings the body
    /// to rest and restarts the action player, while drag stops the action player and cancels any
    /// fall physics. In stack, a character resting on another cannot be grabbed, and one that
    /// already carries another cannot take a second.
    /// </summary>
    void OnStatusEnter(CapooStatus from, CapooStatus to)
    {
        switch (to)
        {
            case CapooStatus.idle:
                Interactable = true;
                Collidable = true;
                Stackable = true;
                cameraController.DragMove = true;
                isDrag = false;
                characterRigidbody.gravityScale = 0;
                characterRigidbody.velocity = Vector2.zero;
                if (!actionPlayer.isRunning)
                    actionPlayer.StartCoroutineRun();
                break;
            case CapooStatus.walk:
            case CapooStatus.run:
            case CapooStatus.wild:
                Interactable = true;
                Collidable = false;
                Stackable = false;
                break;
            case CapooStatus.swoop:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                break;
            case CapooStatus.roll:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                SetAchievement(AchievementType.Roll.ToString(), 1);
                break;
            case CapooStatus.drag:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                cameraController.DragMove = true;
                SetAchievement(AchievementType.Drag.ToString(), 1);
                EndFall();
                if (actionPlayer.isRunning)
                    actionPlayer.Stop();
                break;
            case CapooStatus.fall:
                Interactable = false;
                Collidable = false;
                Stackable = true;
                break;
            case CapooStatus.slide:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                break;
            case CapooStatus.stack:
                Interactable = !IsStackUp;
                Collidable = false;
                Stackable = !IsStacked;
                EndFall();
                break;
            case CapooStatus.pause:
            case CapooStatus.pet:
            case CapooStatus.appears:
            case CapooStatus.recyle:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                break;
            case CapooStatus.hungry:
            case CapooStatus.eat:
            case CapooStatus.dizzy:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                break;
            case CapooStatus.poo:
            case CapooStatus.cleanPoo:
                Interactable = false;
                Collidable = false;
                Stackable = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switches on the incoming status, as OnStatusEnter does. For the listed statuses it sets all
    /// three flags to true, and for the first group it also turns off form dragging, before
    /// OnStatusEnter applies its own values. poo, cleanPoo and dizzy are not listed, so this method
    /// leaves the flags unchanged for them.
    /// </summary>
    void OnStatusExit(CapooStatus from, CapooStatus to)
    {
        switch (to)
        {
            case CapooStatus.idle:
            case CapooStatus.walk:
            case CapooStatus.run:
            case CapooStatus.wild:
            case CapooStatus.swoop:
            case CapooStatus.roll:
            case CapooStatus.drag:
                Interactable = true;
                Collidable = true;
                Stackable = true;
                cameraController.DragMove = false;
                break;
            case CapooStatus.fall:
            case CapooStatus.slide:
            case CapooStatus.stack:
            case CapooStatus.pause:
            case CapooStatus.pet:
            case CapooStatus.appears:
            case CapooStatus.recyle:
            case CapooStatus.hungry:
            case CapooStatus.eat:
                Interactable = true;
                Collidable = true;
                Stackable = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A right click on the form plays a random hit reaction, unless the status is one of those in
    /// the list below.
    /// </summary>
    private void OnRightMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button != System.Windows.Forms.MouseButtons.Right)
            return;
        if (!cameraController.IsInCurrObject())
            return;
        if (status == CapooStatus.swoop ||
            status == CapooStatus.roll ||
            status == CapooStatus.drag ||
            status == CapooStatus.fall ||
            status == CapooStatus.slide ||
            status == CapooStatus.stack ||
            status == CapooStatus.pause ||
            status == CapooStatus.hungry ||
            status == CapooStatus.eat ||
            status == CapooStatus.poo ||
            status == CapooStatus.cleanPoo ||
            status == CapooStatus.dizzy)
            return;
        // The chosen name is looked up in the action table, and the length of its body animation
        // sets how long the pause lasts before delayIdle returns to idle.
        hitAnimation = capooView.GetRandomAnimation(CapooActionNameKey.hit);
        var actionData = NORNERIO.Table.CapooActionHelper.GetByID(hitAnimation);
        status = CapooStatus.pause;
        actionPlayer.Stop();
        StartCoroutine(delayIdle(capooView.body.Skeleton.Data.FindAnimation(actionData.body).Duration));
    }

    /// <summary>
    /// Only a left click feeds. The eat status then hides the button and stops the stay timer in
    /// Update.
    /// </summary>
    public void OnFeed(PointerEventData pointerEventData = null)
    {
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;
        status = CapooStatus.eat;
        SetAchievement(AchievementType.Feed.ToString(), 1);
    }

    public void OnCleanPoo(PointerEventData pointerEventData = null)
    {
        if (pointerEventData.button != PointerEventData.InputButton.Left)
            return;
        status = CapooStatus.cleanPoo;
        SetAchievement(AchievementType.Clean_poo.ToString(), 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isInit)
            return;
        // Hover counts only in idle. Staying over the form for more than one second switches to
        // pet and records a touch, and any other frame resets the counter.
        if (cameraController.IsMouseHover && status == CapooStatus.idle)
        {
            mouseHoverCurrDuration += Time.deltaTime;
            if (mouseHoverCurrDuration > capooPetHoverDuration)
            {
                status = CapooStatus.pet;
                mouseHoverCurrDuration = 0;
                SetAchievement(AchievementType.Touch.ToString(), 1);
            }
        }
        else
        {
            mouseHoverCurrDuration = 0;
        }
        // Runs before the switch, so the drag case below handles the press in the same frame.
        // Because drag sets Interactable to false, this fires once per press rather than every
        // frame. It also closes any open walk-distance record.
        if (cameraController.isLeftMouseDown && Interactable)
        {
            status = CapooStatus.drag;
            capooMove.EndRecord?.Invoke();
        }
        switch (status)
        {
            case CapooStatus.idle:
                if (!actionPlayer.isRunning)
                    actionPlayer.Restart();
                break;
            case CapooStatus.walk:
                break;
            case CapooStatus.run:
                break;
            case CapooStatus.wild:
                break;
            case CapooStatus.swoop:
                break;
            case CapooStatus.roll:
                // Roll and fall swap on the sign of vertical velocity, so an upward throw rolls
                // until it starts to drop.
                if (characterRigidbody.velocity.y < 0)
                {
                    status = CapooStatus.fall;
                }
                tempPosition = new Vector2(transform.position.x, transform.position.y);
                flyDistance += (uint)Vector2.Distance(framePosition, tempPosition);
                framePosition = tempPosition;
                break;
            case CapooStatus.drag:
                // While the button is held, the form leads (see LateUpdate) and the tracker
                // samples positions to measure throw velocity. On release, a character that
                // carries none falls, while one that carries another stops its physics and goes
                // back to stack.
                if (cameraController.isLeftMouseDown)
                {
                    isDrag = true;
                    mouseVTracker.Record(new Vector2(transform.position.x, transform.position.y));
                    mouseVTracker.UpdateVelocity();
                }
                else
                {
                    isDrag = false;
                    if (!IsStacked)
                        StartFall();
                    else
                    {
                        EndFall();
                        status = CapooStatus.stack;
                    }
                }
                break;
            case CapooStatus.fall:
                tempPosition = new Vector2(transform.position.x, transform.position.y);
                flyDistance += (uint)Vector2.Distance(framePosition, tempPosition);
                framePosition = tempPosition;
                // A rising body switches to roll. Dropping more than fallDistance below the start
                // lands it, and fallToGround's guard stops later frames from starting a second
                // landing. Otherwise the fall sound plays once.
                if (characterRigidbody.velocity.y > 0)
                {
                    status = CapooStatus.roll;
                }
                else
                {
                    if (transform.position.y < fallStartY - fallDistance)
                    {
                        StartCoroutine(fallToGround());
                        EndFall();
                    }
                    else
                    {
                        if (!HasPlayedFallSound)
                        {
                            PlayFallSound();
                        }
                    }
                }
                break;
            case CapooStatus.slide:
                break;
            case CapooStatus.appears:
                capooInOutAnimationCurrDuration += Time.deltaTime;
                // appears ends at half of its animation: a 1.6 s animation goes idle after 0.8 s,
                // facing a random direction.
                if (capooInOutAnimationCurrDuration >= capooAppearAnimationDuration / 2)
                {
                    status = CapooStatus.idle;
                    capooInOutAnimationCurrDuration = 0;

                    SetToward();
                    capooView.PlayAnimationObjects();
                }
                break;
            case CapooStatus.recyle:
                // Hides the display items and the UI every frame while recycling; this switch
                // never leaves the recyle status.
                capooView.HideAllDisplayItems();
                UIcameraController.Hide();
                capooView.feedButtonImage.gameObject.SetActive(false);
                break;
            case CapooStatus.pause:
                break;
            case CapooStatus.hungry:
                // While hungry, the action player is held and dragging is off. The feed button is
                // shown when the UI camera is not rendering, with the form hidden and shown again
                // before the UI camera appears. Without a feed within stayActionDuration, the
                // status returns to idle and the main controller's stay-action count drops by one.
                cameraController.DragMove = false;
                if (actionPlayer.isRunning)
                    actionPlayer.Stop();

                if (!UIcameraController.IsRender())
                {
                    capooView.feedButtonImage.gameObject.SetActive(true);
                    cameraController.Hide();
                    cameraController.Show();
                    UIcameraController.Show();
                }

                capooStayActionCurrDuration += Time.deltaTime;
                if (capooStayActionCurrDuration >= MainSystemController.Instance.gameParameters.stayActionDuration)
                {
                    UIcameraController.Hide();
                    capooView.feedButtonImage.gameObject.SetActive(false);
                    capooStayActionCurrDuration = 0;
                    cameraController.DragMove = true;
                    MainSystemController.Instance.currStayActionCapooNumber -= 1;
                    status = CapooStatus.idle;
                }
                break;
            // Clears the feed button and the stay timer each frame; leaving eat is not handled in
            // this switch.
            case CapooStatus.eat:
                UIcameraController.Hide();
                capooView.feedButtonImage.gameObject.SetActive(false);
                capooStayActionCurrDuration = 0;
                cameraController.DragMove = false;
                break;
            case CapooStatus.poo:
                cameraController.DragMove = false;
                if (actionPlayer.isRunning)
                    actionPlayer.Stop();
                if (!UIcameraController.IsRender())
                {
                    capooPooCurrDuration += Time.deltaTime;
                    if (capooPooCurrDuration >= capooPooAnimationDuration)
                    {
                        capooPooCurrDuration = 0;
                        capooView.cleanPooImage.gameObject.SetActive(true);
                        cameraController.Hide();
                        cameraController.Show();
                        UIcameraController.Show();
                    }
                }
                capooStayActionCurrDuration += Time.deltaTime;
                if (capooStayActionCurrDuration >= MainSystemController.Instance.gameParameters.stayActionDuration + capooPooAnimationDuration)
                {
                    UIcameraController.Hide();
                    capooView.cleanPooImage.gameObject.SetActive(false);
                    capooStayActionCurrDuration = 0;
                    cameraController.DragMove = true;
                    capooView.HidePoo();
                    MainSystemController.Instance.currStayActionCapooNumber -= 1;
                    status = CapooStatus.idle;
                }
                break;
            case CapooStatus.cleanPoo:
                // Clears the clean-up UI and the stay timer each frame while the clean-up status
                // lasts.
                cameraController.DragMove = false;
                UIcameraController.Hide();
                capooView.cleanPooImage.gameObject.SetActive(false);
                capooStayActionCurrDuration = 0;
                break;
            case CapooStatus.stack:
                break;
            case CapooStatus.dizzy:
                break;
            case CapooStatus.pet:
                // Stops the action player and schedules idle after two seconds, but only on a
                // frame when the action player is running.
                if (actionPlayer.isRunning)
                {
                    actionPlayer.Stop();
                    StartCoroutine(delayIdle(capooPetAnimationDuration));
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// After the frame's physics and animation, most statuses push the clamped transform to the
    /// form. During a held drag the form leads and the transform follows. run, wild, slide, appears
    /// and recyle sync in neither direction here.
    /// </summary>
    void LateUpdate()
    {
        if (!isInit)
            return;
        switch (status)
        {
            case CapooStatus.idle:
            case CapooStatus.walk:
            case CapooStatus.swoop:
            case CapooStatus.roll:
            case CapooStatus.fall:
            case CapooStatus.stack:
            case CapooStatus.pause:
            case CapooStatus.pet:
            case CapooStatus.hungry:
            case CapooStatus.eat:
            case CapooStatus.dizzy:
                UpdateTransformToForm();
                break;
            case CapooStatus.drag:
                if (cameraController.isLeftMouseDown)
                    UpdateFormToTransform();
                break;
            case CapooStatus.run:
                break;
            case CapooStatus.wild:
                break;
            case CapooStatus.slide:
                break;
            case CapooStatus.appears:
                break;
            case CapooStatus.recyle:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Picks left or right with equal chance by giving the view a point one unit to either side.
    /// </summary>
    void SetToward()
    {
        Vector2 v = gameObject.transform.position;

        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            var destination = new Vector2(v.x + 1, v.y);
            capooView.UpdateToward(v, destination);
        }
        else
        {
            var destination = new Vector2(v.x - 1, v.y);
            capooView.UpdateToward(v, destination);
        }
    }

    /// <summary>
    /// A very light body under strong gravity is pushed by the tracker velocity, so a fast flick at
    /// release throws it far. fallStartY keeps the start height for the landing threshold in
    /// Update.
    /// </summary>
    void StartFall(bool isSlide = false)
    {
        status = CapooStatus.fall;
        flyDistance = 0;
        framePosition = new Vector2(transform.position.x, transform.position.y);
        characterRigidbody.gravityScale = 50;
        characterRigidbody.velocity = Vector2.zero;
        characterRigidbody.mass = 0.001f;
        fallStartY = transform.position.y;
        characterRigidbody.AddForce(mouseVTracker.Velocity);
    }

    void PlayFallSound()
    {
        capooView.PlayCapooSound(SoundRef.Fall);
        HasPlayedFallSound = true;
    }

    /// <summary>
    /// Only one landing runs at a time, because later calls exit at once until this one finishes.
    /// After the animation it reports flyDistance, re-arms the fall sound and returns to idle.
    /// </summary>
    IEnumerator fallToGround(bool playLandSound = true)
    {
        if (isFallToGround)
            yield break;
        isFallToGround = true;
        
        if (playLandSound)
        {
            capooView.PlayCapooSound(SoundRef.Land);
        }
        
        yield return capooView.PlayBasicFall();
        SetAchievement(AchievementType.FlyDistance.ToString(), flyDistance);
        isFallToGround = false;

        HasPlayedFallSound = false;
        status = CapooStatus.idle;
    }

    /// <summary>
    /// The view counts as facing right when its Y rotation is exactly 180. The force is (10, 14) to
    /// the right or (-10, 14) to the left, on a mass of 0.001 with gravity 50. If the status is
    /// still swoop after one second, the physics stop and the fall animation plays, but the status
    /// is not reset here.
    /// </summary>
    public IEnumerator StartJump()
    {
        SetAchievement(AchievementType.Swoop.ToString(), 1);

        characterRigidbody.gravityScale = 50;
        characterRigidbody.velocity = Vector2.zero;
        characterRigidbody.mass = 0.001f;
        bool facingRight = capooView.transform.localEulerAngles.y == 180;
        Vector2 jumpF = new Vector2(facingRight ? 10 : -10, 14);
        characterRigidbody.AddForce(jumpF);

        capooView.BasicAir();

        yield return new WaitForSeconds(1f);
        if (status == CapooStatus.swoop)
        {
            EndFall();
            yield return capooView.PlayBasicFall();
        }
    }

    public void PlayStackDownReaction()
    {
        StartCoroutine(StackDownReaction());
    }

    IEnumerator StackDownReaction()
    {
        yield return capooView.PlayBasicStackDown();
    }

    /// <summary>
    /// A heavy body with no gravity and no velocity, so physics stops moving it and the transform
    /// is again set by the code.
    /// </summary>
    void EndFall()
    {
        characterRigidbody.mass = 10;
        characterRigidbody.velocity = Vector2.zero;
        characterRigidbody.gravityScale = 0;
    }

    /// <summary>
    /// Ends the action player, waits, then sets idle whatever the status became in the meantime.
    /// </summary>
    IEnumerator delayIdle(float secs)
    {
        actionPlayer.End();
        yield return new WaitForSeconds(secs);
        status = CapooStatus.idle;
    }

    /// <summary>
    /// Links both sides at once. After secs it unlinks whichever side is still linked, so a stack
    /// made by OnCollisionEnter2D lasts at most 30 s.
    /// </summary>
    IEnumerator stackIdle(float secs, CapooController parentCapoo)
    {
        actionPlayer.End();
        parentCapoo.actionPlayer.End();

        OnStackUp(parentCapoo);
        parentCapoo.OnStacked(this);

        yield return new WaitForSeconds(secs);
        if (IsStackUp)
            OnStackUpEnd();
        if (parentCapoo.IsStacked)
            parentCapoo.OnStackedEnd();
    }

    /// <summary>
    /// hitPos must be strictly above objPos and inside the offset box. For an object at (100, 200),
    /// a hit at (120, 300) passes, while (140, 300) fails because 140 is not below 130.
    /// </summary>
    bool stackHitCheck(Vector3 hitPos, Vector3 objPos)
    {
        if (hitPos.x < objPos.x + stackHitOffset.x && hitPos.x > objPos.x - stackHitOffset.x && hitPos.y > objPos.y && hitPos.y < objPos.y + stackHitOffset.y)
            return true;
        return false;
    }

    /// <summary>
    /// Plays a random dizzy animation, then records a collision, plus Dizzy or Ghost by animation
    /// name, and returns to idle.
    /// </summary>
    public IEnumerator DoDizzy()
    {
        if (actionPlayer.isRunning)
            actionPlayer.Stop();

        string dizzyAnimationName = capooView.GetRandomAnimation(CapooActionNameKey.dizzy);
        yield return capooView.BasicDizzy(dizzyAnimationName, this.gameObject.name.Contains("001"));

        SetAchievement(AchievementType.Collision.ToString(), 1);

        if (dizzyAnimationName.Contains("dizzy_dizzy"))
        {
            SetAchievement(AchievementType.Dizzy.ToString(), 1);
        }
        else if (dizzyAnimationName.Contains("dizzy_soul"))
        {
            SetAchievement(AchievementType.Ghost.ToString(), 1);
        }

        status = CapooStatus.idle;
    }

    /// <summary>
    /// Only a target in idle, walk, run, wild or swoop gets dizzy, and swoop physics is stopped
    /// first. The coroutine runs on this controller, so Unity stops it if this controller is
    /// disabled or destroyed.
    /// </summary>
    void DizzyCollision(CapooController target)
    {
        if (target.status == CapooStatus.idle ||
            target.status == CapooStatus.walk ||
            target.status == CapooStatus.run ||
            target.status == CapooStatus.wild ||
            target.status == CapooStatus.swoop)
        {
            if (target.status == CapooStatus.swoop)
            {
                target.EndFall();
            }
            target.status = CapooStatus.dizzy;
            capooMove.EndRecord?.Invoke();
            StartCoroutine(target.DoDizzy());
        }
    }

    /// <summary>
    /// Breaks every stack link on both characters. Each End call also clears the partner side, so
    /// the later checks find those flags already false.
    /// </summary>
    void UnStack(CapooController capooCtrl)
    {
        if (IsStackUp)
            OnStackUpEnd();
        if (IsStacked)
            OnStackedEnd();
        if (capooCtrl.IsStacked)
            capooCtrl.OnStackedEnd();
        if (capooCtrl.IsStackUp)
            capooCtrl.OnStackUpEnd();
    }

    /// <summary>
    /// Parenting to the lower character makes this one move with it. The lower character's
    /// GetStackParent gives its height from the bottom, which is recorded only when it beats the
    /// stored record.
    /// </summary>
    public void OnStackUp(CapooController capooCtrl)
    {
        IsStackUp = true;
        cameraController.DragMove = false;
        transform.parent = capooCtrl.transform;

        var stackNumber = capooCtrl.GetStackParent();
        if (stackNumber > (int) AchievementRecord.Instance.localAchievement.achievements[AchievementType.Capoo_stack.ToString()])
        {
            SetAchievement(AchievementType.Capoo_stack.ToString(), stackNumber);
        }

        stackParent = capooCtrl;
        status = CapooStatus.stack;
    }

    /// <summary>
    /// Clears the flag before calling the parent, so the parent's OnStackedEnd sees IsStackUp as
    /// false and does not call back. The transform returns to the shared character parent, and the
    /// status becomes idle if no link remains, otherwise stack.
    /// </summary>
    public void OnStackUpEnd()
    {
        IsStackUp = false;
        transform.parent = GenerateCapooController.Instance.capooParent;
        cameraController.DragMove = true;

        if (stackParent != null && stackParent.IsStacked)
            stackParent.OnStackedEnd();
        stackParent = null;

        if (!IsStacked && !IsStackUp)
            status = CapooStatus.idle;
        else
            status = CapooStatus.stack;
    }

    public void OnStacked(CapooController capooCtrl)
    {
        IsStacked = true;
        stackChild = capooCtrl;
        status = CapooStatus.stack;
    }

    /// <summary>
    /// Mirror of OnStackUpEnd for the carrying side: the flag is cleared before the child is
    /// released, which ends the mutual calls after one round.
    /// </summary>
    public void OnStackedEnd()
    {
        IsStacked = false;
        if (stackChild != null && stackChild.IsStackUp)
            stackChild.OnStackUpEnd();
        stackChild = null;

        if (!IsStacked && !IsStackUp)
            status = CapooStatus.idle;
        else
            status = CapooStatus.stack;
    }

    /// <summary>
    /// Climbs the transform parents while each one is stacked up: a bottom character gives 1 and
    /// the one on it gives 2. This relies on OnStackUp having set the parent to a CapooController.
    /// </summary>
    public int GetStackParent()
    {
        if (IsStackUp)
        {
            return transform.parent.gameObject.GetComponent<CapooController>().GetStackParent() + 1;
        }
        return 1;
    }

    /// <summary>
    /// Restarts walk measurement from the current position.
    /// </summary>
    public void StartRecordDistance(float value)
    {
        moveDistance = 0;
        framePosition = new Vector2(transform.position.x, transform.position.y);
    }

    /// <summary>
    /// Ignores contacts with anything that is not a character. Landing from fall or swoop is
    /// handled first, then contacts made during a drag, then the case of the character below being
    /// dragged.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        CapooController capooCtrl = collision.gameObject.GetComponent<CapooController>();
        if (capooCtrl == null)
            return;

        curCollision = collision;

        if (status == CapooStatus.fall)
        {
            // Stacking needs both characters stackable and a hit inside the box above the other
            // one, and it reports the fly distance; any other contact while falling lands.
            if (Stackable && capooCtrl.Stackable && stackHitCheck(transform.position, capooCtrl.transform.position))
            {
                SetAchievement(AchievementType.FlyDistance.ToString(), flyDistance);
                SetAchievement(AchievementType.Stack.ToString(), 1);
                HasPlayedFallSound = false;
                StartCoroutine(stackIdle(30, capooCtrl));
            }
            else
            {
                StartCoroutine(fallToGround());
                EndFall();
            }
        }
        else if (status == CapooStatus.swoop)
        {
            StartCoroutine(fallToGround(false));
            EndFall();
        }

        // This status is drag here, so the other character's status decides between merge or
        // dizziness and unstacking.
        if (status == CapooStatus.drag)
        {
            if (status != CapooStatus.stack && capooCtrl.status != CapooStatus.stack)
            {
                // A merge needs at least one gacha count, unlocked collections and no gain in
                // progress; its callback plays the merge on both characters and the combine sound.
                if (WebApiManager.Instance.appInfo.appUserInfo.gacha_count >= 1 &&
                    MainSystemController.Instance.IsCharacterCollectionsUnlock &&
                    !MainSystemController.Instance.IsCapooGaining)
                {
                    StartCoroutine(MainSystemController.Instance.GainNewCapoo(() =>
                    {
                        capooView.Merge();
                        if (capooCtrl != null)
                            capooCtrl.capooView.Merge();
                        capooView.PlayCapooSound(SoundRef.Combine);
                    }));
                }
                else
                {
                    DizzyCollision(capooCtrl);
                }
            }
            else
            {
                UnStack(capooCtrl);
            }
        }

        // A contact while the character below is being dragged breaks the stack.
        if (stackParent != null && stackParent.status == CapooStatus.drag)
        {
            UnStack(capooCtrl);
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
    }

    /// <summary>
    /// Clears the stored collision on any exit.
    /// </summary>
    void OnCollisionExit2D(Collision2D collision)
    {
        curCollision = null;
    }

    /// <summary>
    /// Flips between top-down screen pixels and bottom-up world Y: with a ScreenHeight of 1080, 100
    /// becomes 980, and applying it twice returns the input.
    /// </summary>
    int PositionHeightSwitch(int posY)
    {
        return cameraController.ScreenHeight - posY;
    }

    /// <summary>
    /// Form Left equals world X, so one world unit is treated as one screen pixel.
    /// </summary>
    public void UpdateTransformToForm()
    {
        Vector3 result = new Vector3();
        CharacterTransformBorderCheck(transform.position, out result);
        transform.position = result;


        cameraController.Left = (int)result.x;
        cameraController.Top = PositionHeightSwitch((int)result.y);
    }

    /// <summary>
    /// Copies the form position into the transform without clamping.
    /// </summary>
    public void UpdateFormToTransform()
    {
        transform.position = new Vector2(cameraController.Left, PositionHeightSwitch(cameraController.Top));
    }

    /// <summary>
    /// Returns false with result unchanged when inside, otherwise clamps each axis on its own and
    /// returns true. With a ScreenHeight of 1080, a top limit of -60 becomes world Y 1140 and a
    /// bottom limit of 900 becomes 180. Reaching the lower bound while falling also lands.
    /// </summary>
    public bool CharacterTransformBorderCheck(Vector3 pos, out Vector3 result)
    {
        int borderLimitTopToScreen = PositionHeightSwitch(borderLimitTop);
        int borderLimitBottomToScreen = PositionHeightSwitch(borderLimitBottom);

        result = pos;

        if (borderLimitLeft <= pos.x && borderLimitRight >= pos.x && borderLimitTopToScreen >= pos.y && borderLimitBottomToScreen <= pos.y)
            return false;

        if (borderLimitLeft > pos.x)
            result.x = borderLimitLeft;
        if (borderLimitRight < pos.x)
            result.x = borderLimitRight;
        if (borderLimitTopToScreen < pos.y)
            result.y = borderLimitTopToScreen;
        if (borderLimitBottomToScreen > pos.y)
        {
            result.y = borderLimitBottomToScreen;
            if (status == CapooStatus.fall)
            {
                StartCoroutine(fallToGround());
                EndFall();
            }
        }

        return true;
    }

    /// <summary>
    /// The float is cast to uint, so 123.7 is stored as 123 before the achievement is checked.
    /// </summary>
    public void SetAchievement(string type, float count)
    {
        AchievementRecord.Instance.localAchievement.SetAchievementData(type, (uint) count);
        AchievementRecord.Instance.CheckAchievement(type.ToString());
    }

    /// <summary>
    /// Empty names are ignored and known names are forwarded. An unknown name is added with the
    /// value 1, whatever count is passed.
    /// </summary>
    public void SetAnimationAchievement(string type, float count)
    {
        if (string.IsNullOrEmpty(type))
        {
            return;
        }
        else if (AchievementRecord.Instance.localAchievement.achievements.ContainsKey(type))
        {
            SetAchievement(type, count);
        }
        else
        {
            AchievementRecord.Instance.localAchievement.achievements.Add(type, 1);

        }    
    }

    /// <summary>
    /// Keeps the last two drag positions. Velocity is newest minus oldest, a one-frame displacement
    /// not divided by time, so a frame step of (15, -4) becomes a force of (15, -4).
    /// </summary>
    private class MouseVelocityTracker
    {
        public Vector2 Velocity { get; private set; }
        uint totalCount = 2;
        public Queue<Vector2> recentPositions = new Queue<Vector2>();

        public void Reset()
        {
            recentPositions.Clear();
            Velocity = Vector2.zero;
        }

        public void Record(Vector2 pos)
        {
            recentPositions.Enqueue(pos);
            if (recentPositions.Count > totalCount)
                recentPositions.Dequeue();
        }

        public void UpdateVelocity()
        {
            // Until two positions are recorded after a reset, Velocity stays zero, as Reset left it.
            if (recentPositions.Count < totalCount)
                return;
            var data = recentPositions.ToArray();
            Velocity = data[totalCount - 1] - data[0];
        }
    }
    /// <summary>
    /// Created once and reused across drags, and reset on each left press.
    /// </summary>
    MouseVelocityTracker mouseVTracker = new MouseVelocityTracker();
}
