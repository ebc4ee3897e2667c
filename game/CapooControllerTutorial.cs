/*
 * Drives one tutorial mascot window as a small state machine over CapooStatus: it appears, idles,
 * is dragged by the mouse, falls under 2D physics when released, lands and returns to idle. Every
 * status change goes through the status setter, which runs the enter hook and then asks the view
 * to play the matching animation. Update decides transitions, while LateUpdate syncs position.
 * During a drag the window position is copied into the transform; otherwise the transform is
 * clamped to the screen borders and copied out to the window. A two-sample position tracker turns
 * the last drag step into the push given at release, and dragging onto another tutorial mascot can
 * merge both and advance the tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Sirenix.OdinInspector;

using DesktopMascotMaker;

using UnityEngine;

public class CapooControllerTutorial : MonoBehaviour
{
    public CharacterCameraController cameraController;
    public Rigidbody2D characterRigidbody;
    public CapsuleCollider2D characterCollider;
    public CapooViewTutorial capooView;
    public CapooMove capooMove;
    public ActionPlayer actionPlayer;

    [Title("UI", null, TitleAlignments.Left, true, true)]
    public CharacterCameraController UIcameraController;
    public CapooInput UIInput;

    [Title("Mouse Tutorial", null, TitleAlignments.Left, true, true)]
    public Spine.Unity.SkeletonAnimation mouse;

    /// <summary>
    /// Reset on every left mouse press and fed once per frame while dragging, so its Velocity
    /// describes only the current drag.
    /// </summary>
    private MouseVelocityTracker mouseVTracker = new MouseVelocityTracker();
    private Collision2D curCollision;
    /// <summary>
    /// Let the window go up to 60 pixels past each edge of the working area before it is clamped.
    /// </summary>
    private int borderLimitOffsetWidth = 60;
    private int borderLimitOffsetHeight = 60;
    private int borderLimitTop, borderLimitBottom, borderLimitLeft, borderLimitRight;
    private int taskBarHeight;
    private float fallSpeedLimit = -500f;
    private float fallStartY;
    private float fallTime = 1f;
    /// <summary>
    /// A fall that drops more than this many units below fallStartY counts as landed, even without
    /// touching the bottom border.
    /// </summary>
    private float fallDistance = 500f;
    private float overlapTime = 5f;
    private float leftMouseDownDuration = 0.3f;
    private float mouseHoverCurrDuration, capooAppearAnimationDuration;
    private float capooInOutAnimationCurrDuration, capooHungryCurrDuration;
    private float capooPauseAnimationDuration = 2f;
    private float capooPetHoverDuration = 1f;
    private float capooPetAnimationDuration = 2f;
    private CapooStatus _status;
    private CapooController stackParent;
    /// <summary>
    /// HasPlayedFallSound keeps the fall sound to once per fall; isFallToGround stops a second
    /// landing coroutine while one is running.
    /// </summary>
    private bool HasPlayedFallSound, isFallToGround;

    /// <summary>
    /// Assigning the current value again still reruns the enter hook and replays the animation.
    /// </summary>
    public CapooStatus status
    {
        get
        {
            return _status;
        }
        set
        {
            OnStatusExit(_status, value);
            var from = _status;
            _status = value;
            OnStatusEnter(from, _status);
            capooView.PlayAnimation(status);
        }
    }
    public bool isGround { get; set; }
    public bool isDrag { get; set; }
    public bool viewSwitched { get; set; }
    public bool IsStacked { get; set; }
    public bool IsStackUp { get; set; }
    public float capooRecycleAnimationDuration { get; set; }
    void Start()
    {
        SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[2]);
        status = CapooStatus.appears;
        capooInOutAnimationCurrDuration = 0;
        // Only half of this length is waited in the appears state before switching to idle.
        capooAppearAnimationDuration = capooView.specialEffectAnimation.Skeleton.Data.FindAnimation("appears").Duration;
        capooRecycleAnimationDuration = capooView.specialEffectAnimation.Skeleton.Data.FindAnimation("recycle").Duration;
        characterRigidbody.bodyType = RigidbodyType2D.Dynamic;
        capooView.Initial();
        UIcameraController.Hide();
        UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);

        // Seeds the transform from the window's Left and Top as they stand; UpdateTransformToForm
        // at the end of Start clamps it and writes it back to the window.
        transform.position = new UnityEngine.Vector2(cameraController.Left, cameraController.Top);
        taskBarHeight = 40;
        borderLimitTop = 0 - borderLimitOffsetHeight;
        borderLimitLeft = 0 - borderLimitOffsetWidth;
        // Limits are in window coordinates with y growing downward. Example: a working area 1040
        // high, a window 200 high, taskbar 40 and offset 60 give a bottom limit of 1040 - 200 - 40
        // + 60 = 860.
        borderLimitBottom = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - (int)cameraController.MascotFormSize.y - taskBarHeight + borderLimitOffsetHeight;
        borderLimitRight = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - (int)cameraController.MascotFormSize.x + borderLimitOffsetWidth;

        cameraController.SetBorderLimit(borderLimitOffsetWidth, borderLimitOffsetHeight);
        
        // Each new press clears old drag samples, so a release velocity never mixes two drags.
        cameraController.OnLeftMouseDown += onLeftMouseDown;
        UpdateTransformToForm();
    }

    /// <summary>
    /// Shows the hint mouse looping the left drag clip, or hides it.
    /// </summary>
    public void MouseTutorialPlay(bool play)
    {
        if (play)
        {
            mouse.gameObject.SetActive(true);
            mouse.state.SetAnimation(0, "dragging_L", true);
        }
        else
        {
            mouse.gameObject.SetActive(false);
        }
    }

    private void onLeftMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        mouseVTracker.Reset();
    }

    private void OnStatusEnter(CapooStatus from, CapooStatus to)
    {
        switch (to)
        {
            case CapooStatus.idle:
                // Idle re-enables dragging and freezes the body: no gravity, no velocity, solid
                // collider.
                cameraController.DragMove = true;
                isGround = true;
                isDrag = false;
                characterCollider.isTrigger = false;
                characterRigidbody.gravityScale = 0;
                characterRigidbody.velocity = Vector3.zero;
                break;
            case CapooStatus.drag:
                // Stops any fall physics so the body no longer moves on its own while the window
                // follows the cursor.
                EndFall();
                break;
            default:
                break;
        }
    }
    private void OnStatusExit(CapooStatus from, CapooStatus to)
    {

    }
    void Update()
    {
        // Starts a drag on the first frame the button is held; isDrag is set in the drag case
        // below, so this does not refire while the drag lasts. A stacked-up mascot cannot be
        // picked up.
        if (cameraController.isLeftMouseDown && !isDrag && cameraController.DragMove && !IsStackUp)
        {
            status = CapooStatus.drag;
        }

        switch (status)
        {
            // Roll turns back into fall as soon as the body moves down again; fallStartY is not
            // reset, so the distance check still measures from the release point.
            case CapooStatus.roll:
                if (characterRigidbody.velocity.y < 0)
                {
                    status = CapooStatus.fall;
                }
                break;
            case CapooStatus.drag:
                // Each held frame samples the transform, which LateUpdate copied from the window
                // position, so the tracked velocity is the window's latest per-frame move.
                if (cameraController.isLeftMouseDown)
                {
                    isDrag = true;
                    mouseVTracker.Record(new UnityEngine.Vector2(transform.position.x, transform.position.y));
                    mouseVTracker.UpdateVelocity();
                }
                else
                {
                    isDrag = false;
                    // Releasing the button throws the mascot with the tracked velocity.
                    StartFall();
                }
                break;
            case CapooStatus.fall:
                // Upward motion switches to roll; otherwise landing is checked before the fall
                // sound, so a frame that lands does not also start the sound.
                if (characterRigidbody.velocity.y > 0)
                {
                    status = CapooStatus.roll;
                }
                else if (transform.position.y < fallStartY - fallDistance)
                {
                    // While the landing coroutine runs the status stays fall and this branch
                    // repeats every frame; the isFallToGround guard makes the repeated calls
                    // return at once.
                    StartCoroutine(fallToGround());
                    EndFall();
                }
                else if (!HasPlayedFallSound)
                {
                    PlayFallSound();
                }
                break;
            case CapooStatus.appears:
                capooInOutAnimationCurrDuration += Time.deltaTime;
                // Example: an appears clip of 2 seconds switches to idle after 1 second.
                if (capooInOutAnimationCurrDuration >= capooAppearAnimationDuration / 2)
                {
                    status = CapooStatus.idle;
                    capooInOutAnimationCurrDuration = 0;
                }
                break;
            case CapooStatus.recyle:
                // Re-applied every frame while recycling, keeping the UI, display items and feed
                // button hidden.
                capooView.HideAllDisplayItems();
                UIcameraController.Hide();
                capooView.feedButtonImage.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }
    private void LateUpdate()
    {
        switch (status)
        {
            // In these states the physics body leads and the window follows, clamped to the
            // borders.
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
                UpdateTransformToForm();
                break;
            case CapooStatus.drag:
                // During a drag the window, moved by the mouse, leads and the transform follows,
                // only while the button is held.
                if (cameraController.isLeftMouseDown)
                {
                    UpdateFormToTransform();
                }
                break;
            default:
                break;
        }
    }

    private void StartFall(bool isSlide = false)
    {
        status = CapooStatus.fall;
        isGround = false;
        // High gravity and a tiny mass make the body drop fast and react strongly to the drag
        // force: with mass 0.001 a force of 10 gives an acceleration of 10000.
        characterRigidbody.gravityScale = 50;
        characterRigidbody.velocity = Vector3.zero;
        characterRigidbody.mass = 0.001f;
        fallStartY = transform.position.y;
        characterRigidbody.AddForce(mouseVTracker.Velocity);
    }
    private void PlayFallSound()
    {
        capooView.PlayCapooSound(SoundRef.Fall, false);
        HasPlayedFallSound = true;
    }
    IEnumerator fallToGround()
    {
        // Only one landing sequence runs at a time; later calls during it end at once.
        if (isFallToGround)
        {
            yield break;
        }
        isFallToGround = true;

        capooView.PlayCapooSound(SoundRef.Land, false);
        yield return capooView.PlayBasicFall();
        isFallToGround = false;

        HasPlayedFallSound = false;
        // Reset after the landing animation so the next fall plays its sound again; idle restores
        // dragging.
        status = CapooStatus.idle;
    }
    private void EndFall()
    {
        characterRigidbody.mass = 10;
        characterRigidbody.velocity = Vector3.zero;
        characterRigidbody.gravityScale = 0;
    }
    /// <summary>
    /// Waits the given seconds, then returns to idle through the status setter.
    /// </summary>
    IEnumerator delayIdle(float secs)
    {
        yield return new WaitForSeconds(secs);
        status = CapooStatus.idle;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only collisions with another tutorial mascot matter; other bodies are ignored here.
        var otherCapoo = collision.gameObject.GetComponent<CapooControllerTutorial>();
        if (otherCapoo == null)
        {
            return;
        }
        // Dropping a dragged mascot onto another one merges them only in tutorial phase 4 once
        // gacha_count is at least 1; the current phase is then passed to TutorialGo.
        if (status == CapooStatus.drag && MainSystemControllerTutorial.Instance.tutorialAppUserInfo.gacha_count >= 1 && MainSystemControllerTutorial.Instance.tutorialPhase == 4)
        {
            MainSystemControllerTutorial.Instance.JoinCapooToPreCollection("capoo_002");
            capooView.Merge();
            if (otherCapoo != null)
            {
                otherCapoo.capooView.Merge();
            }
            MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
        }
        // A falling mascot hitting another one ends its fall just like reaching the ground.
        if (status == CapooStatus.fall)
        {
            StartCoroutine(fallToGround());
            EndFall();
        }
    }
    private void OnCollisionStay2D(Collision2D collision)
    {
    }
    private void OnCollisionExit2D(Collision2D collision)
    {
        curCollision = null;
    }

    /// <summary>
    /// Converts between window y, growing downward, and transform y, growing upward. Example: with
    /// ScreenHeight 1080, Top 200 maps to y 880 and 880 maps back to 200.
    /// </summary>
    private int PositionHeightSwitch(int posY)
    {
        return cameraController.ScreenHeight - posY;
    }

    /// <summary>
    /// Clamps the transform first, then writes the clamped position to the window, so the window
    /// stays within the border limits.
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
    /// Inverse of UpdateTransformToForm, without any clamping.
    /// </summary>
    public void UpdateFormToTransform()
    {
        transform.position = new UnityEngine.Vector2(cameraController.Left, PositionHeightSwitch(cameraController.Top));
    }
    public bool CharacterTransformBorderCheck(Vector3 pos, out Vector3 result)
    {
        // The limits are stored in window coordinates and flipped here, so newTop is the larger y
        // and newBottom the smaller.
        var newTop = PositionHeightSwitch(borderLimitTop);
        var newBottom = PositionHeightSwitch(borderLimitBottom);
        result = pos;
        // Returns false and leaves the position unchanged when it lies inside all four limits;
        // otherwise each axis out of range is clamped and true is returned.
        if (borderLimitLeft <= pos.x && borderLimitRight >= pos.x && newTop >= pos.y && newBottom <= pos.y)
        {
            return false;
        }
        if (borderLimitLeft > pos.x)
        {
            result.x = borderLimitLeft;
        }
        if (borderLimitRight < pos.x)
        {
            result.x = borderLimitRight;
        }
        if (newTop < pos.y)
        {
            result.y = newTop;
        }
        // Hitting the bottom limit while falling counts as a landing, the same as falling the full
        // distance or hitting another mascot.
        if (newBottom > pos.y)
        {
            result.y = newBottom;
            if (status == CapooStatus.fall)
            {
                StartCoroutine(fallToGround());
                EndFall();
            }
        }

        return true;
    }

    private class MouseVelocityTracker
    {
        public UnityEngine.Vector2 Velocity { get; private set; }
        /// <summary>
        /// Only the last two positions are kept, so Velocity is the single most recent step.
        /// </summary>
        private uint totalCount = 2;
        public Queue<UnityEngine.Vector2> recentPositions = new Queue<UnityEngine.Vector2>();

        public void Reset()
        {
            recentPositions.Clear();
            Velocity = UnityEngine.Vector2.zero;
        }

        public void Record(UnityEngine.Vector2 pos)
        {
            recentPositions.Enqueue(pos);
            if (recentPositions.Count > totalCount) 
            {
                recentPositions.Dequeue();
            }
        }

        public void UpdateVelocity()
        {
            // With fewer than two samples Velocity keeps its old value, which is zero right after
            // Reset.
            if (recentPositions.Count < totalCount)
            {
                return;
            }
            var posArray = recentPositions.ToArray();
            // Example: samples (100, 500) then (110, 490) give a Velocity of (10, -10).
            Velocity = posArray[totalCount - 1] - posArray[0];
        }
    }
}
