/*
 * Drives a character built from Spine skeletons: one body plus an ordered row of layer skeletons.
 * Each pose is a pair of six-entry arrays, one of names and one of loop flags; entry 0 goes to the
 * body and entries 1 to 5 go to the layers in order. PlayAnimation maps a CapooStatus to one of
 * the Basic methods, and each of those fills the arrays and hands them to SetAnimation. Timed
 * sequences such as eating and poo cleaning run as coroutines: they wait on animation lengths,
 * then set the controller back to idle. The class also plays sounds through one AudioSource,
 * pulses the feed and clean buttons, and flips the character left or right. Initial must run
 * before the pulse methods, because it creates the pulse coroutines.
 */
using Spine.Unity;
using Spine;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using System.Collections;


public class CapooViewTutorial : MonoBehaviour
{
    [TitleAttribute("SkeletonAnimation")]
    public CapooController controller;
    [TitleAttribute("SkeletonAnimation")]
    public SkeletonAnimation body;
    /// <summary>
    /// Layer skeletons fed by entries 1 to 5 of every name array, so index i here takes names[i +
    /// 1]. Index 0 is the eyes, index 2 is reset to hide_all by each SetAnimation, and index 4 is
    /// placed on the body's talk bone by Initial. The array may hold at most five entries, because
    /// every name array has six.
    /// </summary>
    public SkeletonAnimation[] skeletonAnimations;//Order matters
    public SkeletonAnimation hatAnimation;
    public SkeletonAnimation backAnimation;
    public SkeletonAnimation specialEffectAnimation;
    public SkeletonAnimation foodObjectAnimation;
    public SkeletonAnimation pooObjectAnimation;


    [TitleAttribute("Other display items")]
    public GameObject hatObject;
    public GameObject backObject;

    [TitleAttribute("Original capoo object(Dizzy)")]
    public GameObject originalCapooDizzyObject;
    public SkeletonAnimation originalCapooDizzyObjectAnimation;

    [TitleAttribute("UI")]
    public Image feedButtonImage;
    public AK.UI.UIPointerEventHandler feedButton;
    public Image cleanPooImage;
    public AK.UI.UIPointerEventHandler cleanPooButton;
    /// <summary>
    /// Read by UpdateToward to decide which of the two rotations stands for each heading.
    /// </summary>
    bool towardLeft;
    float angle;
    /// <summary>
    /// left is no rotation; right is a half turn about the y axis, which shows the character
    /// mirrored.
    /// </summary>
    private readonly Quaternion left = Quaternion.identity;
    private readonly Quaternion right = new Quaternion(0, 1, 0, 0);

    [TitleAttribute("Audio")]
    public AudioSource CapooSound;

    [TitleAttribute("Others")]
    public Text debugText;


    /// <summary>
    /// Animation names shared by the worn items: the looping display animation, and the one used to
    /// blank a skeleton when its item is put away.
    /// </summary>
    protected string displayAnimationName = "animation";
    protected string hideAllAnimationName = "hide_all";
    /// <summary>
    /// Created once by Initial and kept. Stopping and restarting the same enumerator resumes the
    /// pulse where it stood instead of beginning a new one.
    /// </summary>
    IEnumerator feedButtonImageScaleCoroutine;
    IEnumerator cleanPooButtonImageScaleCoroutine;
    /// <summary>
    /// Endless pulse, one cycle per second: the image grows to 110 percent over half a second, then
    /// shrinks back over the next half, until StopCoroutine ends it.
    /// </summary>
    IEnumerator FeedButtonImageScale(Image imageObject)
    {
        float interval = 0.5f;
        while (true)
        {
            imageObject.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), interval);
            yield return new WaitForSeconds(interval);
            imageObject.transform.DOScale(new Vector3(1f, 1f, 1f), interval);
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// The last arrays built by a Basic method. Each method assigns new arrays instead of editing
    /// these, so arrays already passed to a running coroutine keep their content.
    /// </summary>
    string[] animationNames;
    bool[] animationLoops;

    /// <summary>
    /// Must be called before any pulse or sound method. It builds both pulse coroutines and copies
    /// the volume from SoundManager once, so later changes there do not reach this source.
    /// </summary>
    public void Initial()
    {
        // Moves layer 4, which takes the talk entry of each name array, onto the body's talk bone.
        SetBonePosition("talk", skeletonAnimations[4]);

        feedButtonImageScaleCoroutine = FeedButtonImageScale(feedButtonImage);
        cleanPooButtonImageScaleCoroutine = FeedButtonImageScale(cleanPooImage);
        CapooSound.volume = SoundManager.Instance.CapooSoundVolume;
    }

    /// <summary>
    /// LocalToWorld gives the bone origin in skeleton space, which is written as target's local
    /// position; z keeps target's world z. A bone that isn't found leaves target where it is.
    /// </summary>
    void SetBonePosition(string boneName, SkeletonAnimation target)
    {
        Bone capooTalkBone = body.skeleton.FindBone(boneName);
        Vector2 newPosition;
        if (capooTalkBone != null)
        {
            capooTalkBone.LocalToWorld(0, 0, out newPosition.x, out newPosition.y);
            target.transform.localPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);
        }
    }

    /// <summary>
    /// Each call adds one more click handler and none is ever removed, so calling this twice runs
    /// function twice per click.
    /// </summary>
    public void SetFeedFunction(UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData> function)
    {
        feedButton.OnClick += (eventdata) =>
        {
            function(eventdata);
        };
    }

    /// <summary>
    /// Works as SetFeedFunction, for the clean button.
    /// </summary>
    public void SetCleanPooFunction(UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData> function)
    {
        cleanPooButton.OnClick += (eventdata) =>
        {
            function(eventdata);
        };
    }
    /// <summary>
    /// Picks the pose set for a status. swoop and dizzy play nothing here.
    /// </summary>
    public void PlayAnimation(CapooStatus status)
    {
        int randomnumber = 0;
        switch (status)
        {
            case CapooStatus.idle:
                BasicIdle();
                // Idle silences the source, which ends the looping roll sound started by
                // BasicRoll.
                CapooSound.Stop();
                break;
            case CapooStatus.walk:
                BasicWalk();
                break;
            case CapooStatus.run:
                BasicRun();
                break;
            case CapooStatus.wild:
                BasicWild();
                break;
            case CapooStatus.roll:
                BasicRoll();
                break;
            case CapooStatus.drag:
                // Integer Random.Range excludes its upper bound, so this yields 0 to 3, and each
                // of the four catch faces has an equal chance.
                randomnumber = UnityEngine.Random.Range(0, 4);
                switch (randomnumber)
                {
                    case 0:
                        BasicCatch1();
                        break;
                    case 1:
                        BasicCatch2();
                        break;
                    case 2:
                        BasicCatch3();
                        break;
                    case 3:
                        BasicCatch4();
                        break;
                    default:
                        BasicCatch1();
                        break;
                }
                break;
            case CapooStatus.fall:
                BasicAir();
                break;
            case CapooStatus.slide:
                BasicAir();
                break;
            case CapooStatus.stack:
                // Stacking up plays prone; when the body completes, BasicStack() checks IsStackUp
                // again, keeping prone if still up and going idle otherwise. Stacked plays the
                // stack-down pose, then the same check. When neither holds, nothing changes.
                if (controller.IsStackUp)
                {
                    BasicStack(x => { BasicStack(); });
                    break;
                }
                else if (controller.IsStacked)
                {
                    BasicStackDown(x => { BasicStack(); });
                    break;
                }
                else
                {
                    break;
                }
            case CapooStatus.pause:
                BasicHit();
                break;
            case CapooStatus.pet:
                BasicPet();
                break;
            case CapooStatus.appears:
                Appears();
                break;
            case CapooStatus.recyle:
                Recycle();
                break;
            case CapooStatus.hungry:
                BasicHungry();
                break;
            case CapooStatus.eat:
                BasicEat();
                break;
            case CapooStatus.poo:
                BasicPoo();
                break;
            case CapooStatus.cleanPoo:
                BasicCleanPoo();
                break;
            case CapooStatus.swoop:
                break;
            case CapooStatus.dizzy:
                break;
        }
    }

    public void BasicIdle()
    {
        animationNames = new string[] { "idle_basic", "basic", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        // Hat and back are set here because SetAnimation only touches the body and the layer
        // array.
        if (hatAnimation != null)
            hatAnimation.state.SetAnimation(0, displayAnimationName, true);
        if (backAnimation != null)
            backAnimation.state.SetAnimation(0, displayAnimationName, true);
    }
    public void BasicCollision()
    {
        animationNames = new string[] { "idle_basic", "basic", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        if (hatAnimation != null)
            hatAnimation.state.SetAnimation(0, displayAnimationName, true);
        if (backAnimation != null)
            backAnimation.state.SetAnimation(0, displayAnimationName, true);
    }

    public void BasicWalk()
    {
        animationNames = new string[] { "walk_basic", "basic", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicRun()
    {
        animationNames = new string[] { "run", "confidence", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicWild()
    {
        animationNames = new string[] { "sprint", "angry", "sweat_run", "speed", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicJump()
    {
        animationNames = new string[] { "jump_up", "kawaii", "", "", "", "" };
        // Body and face play once and hold their last frame. The later entries are empty, so their
        // loop flags have no effect.
        animationLoops = new bool[] { false, false, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicRoll()
    {
        animationNames = new string[] { "roll", "stunned", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        // This is the looping sound. It runs until idle stops the source, or until a later
        // one-shot call clears the loop flag and lets the clip end.
        PlayCapooSound(SoundRef.Roll, true);
    }

    public void BasicHungry()
    {
        // Stopping before starting keeps a single copy of the pulse running when hungry is entered
        // again.
        StopCoroutine(feedButtonImageScaleCoroutine);
        StartCoroutine(feedButtonImageScaleCoroutine);

        animationNames = new string[] { "idle_basic", "basic", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }
    public void BasicEat()
    {
        // The tween already started still finishes, so the image keeps whatever scale that last
        // tween reaches.
        StopCoroutine(feedButtonImageScaleCoroutine);
        StartCoroutine(DisplayEatCombination());
    }

    /// <summary>
    /// The eat sequence lasts the food's fall_01 length plus 3 seconds: the food falls while the
    /// face is thrilled, then chew, then enjoy. After that it lowers currStayActionCapooNumber on
    /// MainSystemController and sets the status to idle. The food skeleton must contain fall_01.
    /// </summary>
    IEnumerator DisplayEatCombination()
    {
        float waitBeforeChew = foodObjectAnimation.Skeleton.Data.FindAnimation("fall_01").Duration;
        float waitAfterChew = 1.5f;
        float waitAfterEnjoy = 1.5f;

        BasicFoodApear();
        yield return new WaitForSeconds(waitBeforeChew);
        BasicChew();
        yield return new WaitForSeconds(waitAfterChew);
        BasicEnjoy();
        yield return new WaitForSeconds(waitAfterEnjoy);
        MainSystemController.Instance.currStayActionCapooNumber--;
        controller.status = CapooStatus.idle;
    }

    public void BasicFoodApear()
    {
        animationNames = new string[] { "idle_basic", "thrilled", "", "", "", "" };
        animationLoops = new bool[] { false, false, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        // fall_01 is also the animation whose length times the first wait in
        // DisplayEatCombination.
        foodObjectAnimation.state.SetAnimation(0, "fall_01", false);
    }

    public void BasicChew()
    {
        animationNames = new string[] { "chew", "chew", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        PlayCapooSound(SoundRef.Feed, false);
    }

    public void BasicEnjoy()
    {
        animationNames = new string[] { "idle_basic", "delighted", "", "like_s", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicPoo()
    {
        animationNames = new string[] { "poo", "poo", "", "shake", "", "" };
        animationLoops = new bool[] { false, false, true, false, true, true };
        // Body and face play once. When the body finishes, the handler switches to the waiting
        // pose, starts the clean pulse and loops the poo's stand animation.
        SetAnimation(animationNames, animationLoops, x => { BasicWaitCleanPoo(); });
        pooObjectAnimation.state.SetAnimation(0, "start", false);
    }
    public void BasicWaitCleanPoo()
    {
        StopCoroutine(cleanPooButtonImageScaleCoroutine);
        StartCoroutine(cleanPooButtonImageScaleCoroutine);

        animationNames = new string[] { "idle_basic", "flushed", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        pooObjectAnimation.state.SetAnimation(0, "stand", true);
    }

    public void BasicPooRemove()
    {
        animationNames = new string[] { "idle_basic", "flushed", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        pooObjectAnimation.state.SetAnimation(0, "end", false);
        PlayCapooSound(SoundRef.CleanPoo, false);
    }
    public void BasicPooRemoveAfter()
    {
        animationNames = new string[] { "idle_basic", "blissful", "", "like_s", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        PlayCapooSound(SoundRef.Comfortable, false);
    }

    /// <summary>
    /// Blanks the poo skeleton by looping hide_all on it.
    /// </summary>
    public void HidePoo()
    {
        pooObjectAnimation.state.SetAnimation(0, hideAllAnimationName, true);
    }

    /// <summary>
    /// Stops the clean pulse, then runs the removal sequence.
    /// </summary>
    public void BasicCleanPoo()
    {
        StopCoroutine(cleanPooButtonImageScaleCoroutine);
        StartCoroutine(DisplayCleanPooCombination());
    }

    /// <summary>
    /// Removal lasts the poo's end animation plus 1.5 seconds. Then the poo is blanked, the
    /// MainSystemController count is lowered and the status returns to idle. The poo skeleton must
    /// hold an end animation.
    /// </summary>
    IEnumerator DisplayCleanPooCombination()
    {
        PlayCapooSound(SoundRef.ClickButton, false);

        float waitBeforeRemove = pooObjectAnimation.Skeleton.Data.FindAnimation("end").Duration;
        float waitAfterRemove = 1.5f;

        BasicPooRemove();
        yield return new WaitForSeconds(waitBeforeRemove);
        BasicPooRemoveAfter();
        yield return new WaitForSeconds(waitAfterRemove);
        HidePoo();
        MainSystemController.Instance.currStayActionCapooNumber--;
        controller.status = CapooStatus.idle;
    }

    public void BasicHit()
    {
        // The sixth entry goes to layer 4, so talk_question appears on the talk bone.
        animationNames = new string[] { "click", "happy", "", "", "", "talk_question" };
        animationLoops = new bool[] { false, false, true, false, true, true };
        SetAnimation(animationNames, animationLoops);
    }
    public void BasicPet()
    {
        animationNames = new string[] { "pet", "blissful", "", "like_b", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);

        PlayCapooSound(SoundRef.Touch, false);
    }

    public void BasicCatch1()
    {
        animationNames = new string[] { "grasp", "delighted", "sweat_sprint", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        PlayCapooSound(SoundRef.Drag, false);
    }

    public void BasicCatch2()
    {
        animationNames = new string[] { "grasp", "happy", "sweat_sprint", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        PlayCapooSound(SoundRef.Drag, false);
    }

    public void BasicCatch3()
    {
        animationNames = new string[] { "grasp", "pleased", "sweat_sprint", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        PlayCapooSound(SoundRef.Drag, false);
    }

    public void BasicCatch4()
    {
        animationNames = new string[] { "grasp", "shy", "sweat_sprint", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
        PlayCapooSound(SoundRef.Drag, false);
    }

    /// <summary>
    /// Body loops prone. In Spine a Complete handler on a looping entry fires at each loop end, so
    /// completeCallBack first runs after one pass; the handler used by PlayAnimation replaces the
    /// entry, which stops further calls.
    /// </summary>
    public void BasicStack(AnimationState.TrackEntryDelegate completeCallBack)
    {
        animationNames = new string[] { "prone", "pleased", "", "fog", "", "" };
        animationLoops = new bool[] { true, false, true, false, true, true };
        SetAnimation(animationNames, animationLoops, completeCallBack);
        PlayCapooSound(SoundRef.Stack, false);
    }
    public void BasicStackDown(AnimationState.TrackEntryDelegate completeCallBack)
    {
        animationNames = new string[] { "idle_basic", "stunned", "", "scare", "", "" };
        animationLoops = new bool[] { false, false, true, false, true, true };
        SetAnimation(animationNames, animationLoops, completeCallBack);
    }

    public void BasicSlide(AnimationState.TrackEntryDelegate completeCallBack)
    {
        animationNames = new string[] { "jump_down", "pleased", "", "", "", "" };
        animationLoops = new bool[] { false, false, true, true, true, true };
        SetAnimation(animationNames, animationLoops, completeCallBack);
    }

    /// <summary>
    /// Coroutine that returns after one pass of the body animation; the fourth entry lands on layer
    /// 2.
    /// </summary>
    public IEnumerator BasicDizzy01(bool isOriginal = false)
    {
        PlayCapooSound(SoundRef.Push, false);
        animationNames = new string[] { "idle_basic", "dizzy", "", "dizzy", "", "" };
        animationLoops = new bool[] { false, false, true, false, true, true };

        yield return BasicDizzyCommon(animationNames, animationLoops, isOriginal);
    }

    public IEnumerator BasicDizzy02(bool isOriginal = false)
    {
        PlayCapooSound(SoundRef.Push, false);
        animationNames = new string[] { "idle_basic", "die", "", "soul", "", "" };
        animationLoops = new bool[] { false, false, true, false, true, true };

        yield return BasicDizzyCommon(animationNames, animationLoops, isOriginal);
    }

    /// <summary>
    /// With isOriginal, the separate original dizzy object is shown and animated, and the body's
    /// Complete handler hides it again. Otherwise only the arrays are played. Both branches wait
    /// one body-animation length before returning.
    /// </summary>
    public IEnumerator BasicDizzyCommon(string[] names, bool[] loops, bool isOriginal)
    {
        if (isOriginal)
        {
            if (originalCapooDizzyObject != null)
                originalCapooDizzyObject.GetComponent<MeshRenderer>().enabled = true;
            if (originalCapooDizzyObject != null)
                originalCapooDizzyObject.SetActive(true);
            if (originalCapooDizzyObjectAnimation != null)
                originalCapooDizzyObjectAnimation.state.SetAnimation(0, displayAnimationName, true);
            yield return PlayAnimation(names, loops, x =>
            {
                if (originalCapooDizzyObject != null)
                    originalCapooDizzyObject.GetComponent<MeshRenderer>().enabled = false;
                if (originalCapooDizzyObject != null)
                    originalCapooDizzyObject.SetActive(false);
                if (originalCapooDizzyObjectAnimation != null)
                    originalCapooDizzyObjectAnimation.state.SetAnimation(0, hideAllAnimationName, true);
            });
        }
        else
        {
            yield return PlayAnimation(names, loops);
        }
    }

    public void BasicAir()
    {
        animationNames = new string[] { "fall", "blankly", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicProne()
    {
        animationNames = new string[] { "prone", "pleased", "", "", "", "" };
        animationLoops = new bool[] { true, true, true, true, true, true };
        SetAnimation(animationNames, animationLoops);
    }

    public void BasicFall(AnimationState.TrackEntryDelegate completeCallBack)
    {
        animationNames = new string[] { "jump_down", "pleased", "", "", "bump", "" };
        animationLoops = new bool[] { false, false, true, true, false, true };
        SetAnimation(animationNames, animationLoops, completeCallBack);
    }
    /// <summary>
    /// Chooses the pose after a stack step: prone while still stacking up, idle otherwise.
    /// </summary>
    public void BasicStack()
    {
        if (controller.IsStackUp)
        {
            BasicProne();
            return;
        }
        else
        {
            BasicIdle();
            return;
        }
    }
    /// <summary>
    /// Waits one pass of jump_down; completeCallBack, if given, runs when the body completes.
    /// </summary>
    public IEnumerator PlayBasicFall(AnimationState.TrackEntryDelegate completeCallBack = null)
    {
        animationNames = new string[] { "jump_down", "pleased", "", "", "bump", "" };
        animationLoops = new bool[] { false, false, true, true, false, true };
        yield return PlayAnimation(animationNames, animationLoops, completeCallBack);
    }
    public IEnumerator PlayBasicStackDown()
    {
        animationNames = new string[] { "idle_basic", "stunned", "", "scare", "", "" };
        animationLoops = new bool[] { false, false, true, false, true, true };
        yield return PlayAnimation(animationNames, animationLoops);
    }

    /// <summary>
    /// Returns at once with nothing played when the body skeleton lacks names[0]. Otherwise it
    /// plays every layer and waits one body-animation length, whether that animation loops or not.
    /// </summary>
    IEnumerator PlayAnimation(string[] names, bool[] loops, AnimationState.TrackEntryDelegate completeCallBack = null)
    {
        Animation baseAnimation = body.skeleton.Data.FindAnimation(names[0]);
        if (baseAnimation == null)
            yield break;
        SetAnimation(names, loops, completeCallBack);
        yield return new WaitForSeconds(baseAnimation.Duration);
    }

    /// <summary>
    /// Applies one pose: the body on track 0, then each layer in turn. A layer whose name is null
    /// or empty is deactivated; otherwise it is activated and given its name on track 0. names and
    /// loops need one more entry than the layer array.
    /// </summary>
    protected void SetAnimation(string[] names, bool[] loops, AnimationState.TrackEntryDelegate completeCallBack = null)
    {
        // Layer 2 gets hide_all before the loop. The loop then replaces it, or deactivates the
        // layer, which then holds hide_all instead of its previous effect.
        skeletonAnimations[2].state.SetAnimation(0, hideAllAnimationName, false);
        body.state.SetAnimation(0, names[0], loops[0]);
        for (int i = 0; i < skeletonAnimations.Length; i++)
        {
            string animationName = names[i + 1];
            if (string.IsNullOrEmpty(animationName))
            {
                skeletonAnimations[i].gameObject.SetActive(false);
            }
            else
            {
                skeletonAnimations[i].gameObject.SetActive(true);
                skeletonAnimations[i].state.SetAnimation(0, animationName, loops[i + 1]);
            }
        }

        // The handler is added to the body's new entry, so it fires only for this body animation,
        // and at each loop end when that animation loops.
        if (completeCallBack != null)
            body.state.GetCurrent(0).Complete += completeCallBack;
    }

    private void Appears()
    {
        // Starts the renderer coroutine, and plays the appear effect and sound in the same frame.
        StartCoroutine(HideCapooView());
        //撥放顯示特效與聲音
        PlayCapooSound(SoundRef.ShowCapoo, false);
        specialEffectAnimation.state.SetAnimation(0, "appears", false);
    }

    /// <summary>
    /// Turns on the renderers of the body, the eyes layer, the hat and the back at the next end of
    /// frame. The other layers keep their renderer state.
    /// </summary>
    IEnumerator HideCapooView()
    {
        yield return new WaitForEndOfFrame();   //為了解決閃爍用
        body.GetComponent<MeshRenderer>().enabled = true;   //本體身體
        skeletonAnimations[0].GetComponent<MeshRenderer>().enabled = true;  //眼睛
        if (hatObject != null)
            hatObject.GetComponent<MeshRenderer>().enabled = true;  //帽子
        if (backObject != null)
            backObject.GetComponent<MeshRenderer>().enabled = true;  //背後
    }

    private void Recycle()
    {
        PlayCapooSound(SoundRef.HideCapoo, false);
        specialEffectAnimation.state.SetAnimation(0, "recycle", false);
    }

    public void Merge()
    {
        specialEffectAnimation.state.SetAnimation(0, "merge", false);
    }

    /// <summary>
    /// sounds is indexed by the enum's numeric value, so its order must match SoundRef. A looping
    /// sound replaces the source's clip and restarts it. A one-shot plays over whatever is playing,
    /// but it also clears the loop flag, so a looping clip ends after its current pass.
    /// </summary>
    public void PlayCapooSound(SoundRef soundRef, bool loop = false)
    {
        if (loop)
        {
            CapooSound.loop = true;
            CapooSound.clip = SoundManager.Instance.sounds[(int)soundRef];
            CapooSound.Play(); //背景音效
        }
        else
        {
            CapooSound.loop = false;
            CapooSound.PlayOneShot(SoundManager.Instance.sounds[(int)soundRef]);//物理音效
        }

    }

    /// <summary>
    /// Deactivates the body, every layer, the hat and the back. The special effect, food and poo
    /// skeletons are left as they are.
    /// </summary>
    public void HideAllDisplayItems()
    {
        body.gameObject.SetActive(false);
        for (int i = 0; i < skeletonAnimations.Length; i++)
        {
            skeletonAnimations[i].gameObject.SetActive(false);
        }

        if (hatObject != null)
            hatObject.SetActive(false);
        if (backObject != null)
            backObject.SetActive(false);
    }

    /// <summary>
    /// Also stores its result in the angle field. With vec = from − to, a positive vec.x gives the
    /// unsigned angle between vec and the destination vector (0 to 180); otherwise the result is
    /// 360 minus that angle. Example: from (2,0,0) to (0,1,0) gives vec (2,−1,0), x is positive and
    /// the result is about 116.6, so UpdateToward takes its under-180 branch.
    /// </summary>
    float GetTargetAngle(Vector3 _from, Vector3 _to)
    {
        Vector3 vec = _from - _to;
        if (vec.x > 0)
        {
            angle = Vector3.Angle(vec, _to);
        }
        else
        {
            angle = 360 - Vector3.Angle(vec, _to);
        }

        return angle;
    }

    /// <summary>
    /// A zero-duration tween, so the turn is not animated.
    /// </summary>
    public Tween Turn(Quaternion q)
    {
        return transform.DOLocalRotateQuaternion(q, 0).SetEase(Ease.Linear);
    }
    /// <summary>
    /// Under 180 degrees, the character turns right when towardLeft is set and left otherwise; at
    /// 180 or more the choice is reversed. The local angle hides the field of the same name.
    /// </summary>
    public void UpdateToward(Vector3 start, Vector3 destination)
    {
        float angle = GetTargetAngle(start, destination);
        if (angle < 180)
        {

            if (towardLeft)
            {
                Turn(right);
            }
            else
            {
                Turn(left);
            }
        }
        else
        {
            if (towardLeft)
            {
                Turn(left);
            }
            else
            {
                Turn(right);
            }
        }
    }
}
