/*
 * Plays the reveal for a newly received character in its own centred desktop window. Start sets up
 * input, centres the window on the primary screen's working area, and takes each stage's duration
 * as the longer of its background and effect animations. Initial stores the data and starts the
 * reveal coroutine. The coroutine plays the stage-1 animations, spawns the character model two
 * thirds of the way through, then switches both skeletons to the looping stage-2 animations and
 * shows the confirm button. Confirm hides the window, clears both skeletons, destroys the spawned
 * model, re-enables the main entrance button, and passes phase 5 to TutorialGo.
 */
using AK.UI;
using System.Collections;
using System.Collections.Generic;
using Screen = System.Windows.Forms.Screen;
using Sirenix.OdinInspector;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterReceiveHintControllerTutorial : MonoBehaviour
{
	public DesktopMascotMaker.CharacterCameraController thisCamera;
	public CapooInput UIInput;
	public Transform charPos;
	[TitleAttribute("Spine")]
	public SkeletonAnimation backgroundAnimation;
	public SkeletonAnimation effectAnimation;
	[TitleAttribute("Button")]
	public UIPointerEventHandler confirmButton;

	private string stage1BGAnimationName = "start";
	private string stage2BGAnimationName = "stand";
	private string stage3BGAnimationName = "end";
	private string stage1EffectAnimationName = "start";
	private string stage2EffectAnimationName = "stand";
	private string stage3EffectAnimationName = "end";
	
	private CharacterPreCollection currData;

	private float stage1Duration;
	private float stage2Duration;
	private float stage3Duration;
	private float betweenStageWaitDuration;

	private void Start()
	{
		InitialSetting();
		// Zero border offsets here, where the menu windows use 240/240 and 40/160.
		thisCamera.SetBorderLimit(0, 0, 0);
	}

	public void Initial(CharacterPreCollection data)
	{
		// The coroutine reads stage1Duration as soon as it starts. If Initial runs before Start,
		// the duration is still 0 and both waits end almost at once.
		currData = data;
		StartCoroutine(DisplayReceiveHint());
		// Clearing the handlers first stops repeated Initial calls from running Confirm more than
		// once per click.
		confirmButton.RemoveAllOnClickEvents();
		confirmButton.OnClick += delegate (PointerEventData eventdata) {
			Confirm();
		};
		confirmButton.OnClick += delegate (PointerEventData eventdata) {
		};
	}

	IEnumerator DisplayReceiveHint()
	{
		SetAnimation(backgroundAnimation, stage1BGAnimationName);
		SetAnimation(effectAnimation, stage1EffectAnimationName);
		betweenStageWaitDuration = stage1Duration;
		// The stage-1 time is split into 2/3 and 1/3. With a 1.5 s stage, the model appears at 1.0
		// s and the stage-2 loops begin at 1.5 s.
		yield return new WaitForSeconds(betweenStageWaitDuration * (2f / 3));
		GenerateCapooDemo(currData.collectID);
		yield return new WaitForSeconds(betweenStageWaitDuration * (1f / 3));
		SetAnimation(backgroundAnimation, stage2BGAnimationName, true);
		SetAnimation(effectAnimation, stage2EffectAnimationName, true);
		confirmButton.gameObject.SetActive(true);
	}

	

	/// <summary>
	/// Plays the animation on track 0. For one-shots, a Complete handler on this track entry clears
	/// the track with a zero-length mix, so the skeleton doesn't keep the last frame. Looping
	/// animations get no such handler.
	/// </summary>
	private void SetAnimation(SkeletonAnimation skeletonAnimation, string name, bool loop = false)
	{
		var track = skeletonAnimation.AnimationState.SetAnimation(0, name, loop);
		if (!loop)
		{
			track.Complete += delegate {
				skeletonAnimation.AnimationState.SetEmptyAnimation(0, 0);
			};
		}
	}

	private void GenerateCapooDemo(string collectID)
	{
		// collectID is the Resources path, and the model is parented under charPos at scale 40.
		// Every renderer under charPos gets an increasing sorting order: 5, 6, 7 and so on, in
		// hierarchy order.
		GameObject capoo = Instantiate(Resources.Load(collectID), charPos) as GameObject;
		capoo.transform.localScale = new Vector3(40f, 40f, 40f);
		Renderer[] renderers = charPos.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; ++i)
		{
			renderers[i].sortingOrder = 5 + i;
		}
	}

	private void InitialSetting()
	{
		UIInput.Init(UIInput.mascotmaker, UIInput.raycaster);
		// Centres the window. With a 1920-wide working area and a 400-wide form, Left = 960 − 200
		// = 760.
		thisCamera.Left = Screen.PrimaryScreen.WorkingArea.Width / 2 - (int)(thisCamera.MascotFormSize.x / 2);
		thisCamera.Top = Screen.PrimaryScreen.WorkingArea.Height / 2 - (int)(thisCamera.MascotFormSize.y / 2);

		float stage1BGAnimationDuration = backgroundAnimation.Skeleton.Data.FindAnimation(stage1BGAnimationName).Duration;
		float stage2BGAnimationDuration = backgroundAnimation.Skeleton.Data.FindAnimation(stage2BGAnimationName).Duration;
		float stage3BGAnimationDuration = backgroundAnimation.Skeleton.Data.FindAnimation(stage3BGAnimationName).Duration;
		float stage1EffectAnimationDuration = effectAnimation.Skeleton.Data.FindAnimation(stage1EffectAnimationName).Duration;
		float stage2EffectAnimationDuration = effectAnimation.Skeleton.Data.FindAnimation(stage2EffectAnimationName).Duration;
		float stage3EffectAnimationDuration = effectAnimation.Skeleton.Data.FindAnimation(stage3EffectAnimationName).Duration;

		// Each stage uses the longer of its two animations, so the waits cover both skeletons.
		stage1Duration = (stage1BGAnimationDuration >= stage1EffectAnimationDuration) ? stage1BGAnimationDuration : stage1EffectAnimationDuration;
		stage2Duration = (stage2BGAnimationDuration >= stage2EffectAnimationDuration) ? stage2BGAnimationDuration : stage2EffectAnimationDuration;
		stage3Duration = (stage3BGAnimationDuration >= stage3EffectAnimationDuration) ? stage3BGAnimationDuration : stage3EffectAnimationDuration;
	}

	public void Confirm()
	{
		thisCamera.Hide();
		backgroundAnimation.AnimationState.SetEmptyAnimation(0, 0);
		effectAnimation.AnimationState.SetEmptyAnimation(0, 0);
		confirmButton.gameObject.SetActive(false);
		// charPos must have a child at this point. This holds when Confirm comes from the button,
		// because the button only appears after the model is spawned.
		DestroyImmediate(charPos.GetChild(0).gameObject);
		
		MainSystemControllerTutorial.Instance.mainMenuEntranceController.SetMainButtonInteractable(true);

		// TutorialGo is only called here when the tutorial is in phase 5.
		if (MainSystemControllerTutorial.Instance.tutorialPhase == 5)
		{
			MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
		}
	}
}
