/*
 * Runs one cell of the tutorial's character collection grid. Initial rebuilds the cell from a
 * CharacterCollection entry. It loads the character model from Resources unless the entry is
 * locked, and greys out models that are not yet acquired. For acquired entries it wires the main
 * button so a left click summons the character according to the current tutorial phase. DoSummon
 * shows the summoned state, ResetToUnSummoned hides it again, and Clear destroys the model.
 * Initial calls Clear itself when a model is still present, so the same cell can be refilled page
 * after page.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using AK.UI;

public class CharacterCollectionNodeViewTutorial : MonoBehaviour
{
	public GameObject lockIcon;
	public GameObject summonedBackground;
	public UIPointerEventHandler mainButton;
	public UIPointerEventHandler recycleButton;
	public ButtonEffectController recycleButtonEffectController;
	public Text collectID;
	public Transform capooParent;
	public GameObject questionIconObject;
	[TitleAttribute("Click Effect")]
	public SkeletonAnimation clickEffect;

	private GameObject capooGO;
	public Color notCollectCapoo = new Color(0.2734f, 0.2734f, 0.2734f, 1f);


	public void Initial(CharacterCollection data)
	{
		// Refilling a cell destroys the old model first; without this a second model would be
		// created next to the old one.
		if (capooGO != null)
		{
			Clear();
		}
		// Old handlers are removed before new ones are added, so repeated Initial calls don't
		// stack clicks. An entry that is not acquired is left with no click handler at all.
		mainButton.RemoveAllOnClickEvents();
		if (data.acquired)
		{
			mainButton.OnClick += delegate (PointerEventData eventdata) {
				if (eventdata.button != PointerEventData.InputButton.Left) return;
				// In phase 2 a single click summons, plays the click effect and passes the current
				// phase to TutorialGo.
				if (MainSystemControllerTutorial.Instance.tutorialPhase == 2)
				{
					DoSummon(data.collect_id);
					clickEffect.state.SetAnimation(0, "start", false);
					MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
				}
				else if (MainSystemControllerTutorial.Instance.tutorialPhase == 3)
				{
					// The count is checked again after the possible summon. With one character
					// present, a click summons a second one, and if that raises the count to 2 the
					// same click also calls TutorialGo. Once two are present, clicks no longer
					// summon, but each click still calls TutorialGo.
					if (GenerateCapooControllerTutorial.Instance.CurrentCapoosCount() < 2)
					{
						DoSummon(data.collect_id);
						clickEffect.state.SetAnimation(0, "start", false);
					}
					if (GenerateCapooControllerTutorial.Instance.CurrentCapoosCount() == 2)
					{
						MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
					}
				}
			};
		}
		// The lock icon shows only for entries that are neither acquired nor locked. Locked
		// entries show the question icon instead, further down.
		lockIcon.SetActive(!data.acquired && !data.isLocked);

		recycleButton.RemoveAllOnClickEvents();
		recycleButton.OnClick += delegate (PointerEventData eventdata) {
			if (eventdata.button != PointerEventData.InputButton.Left) return;
		};
		recycleButton.RemoveAllOnPressEvents();
		// Pressing scales the recycle button to 1.1 as feedback, for the left button only.
		recycleButton.OnPress += delegate (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			recycleButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1));
		};

		if (data.isLocked)
		{
			questionIconObject.SetActive(true);
		}
		else
		{
			// collect_id is used as the Resources path. The model is reparented to this cell, then
			// given a fixed scale of 16 and a fixed local position inside it.
			capooGO = Instantiate(Resources.Load(data.collect_id), capooParent) as GameObject;
			capooGO.transform.parent = gameObject.transform;
			capooGO.transform.localScale = new Vector3(16f, 16f, 16f);
			capooGO.transform.localPosition = new Vector3(0.19f, -25.9f, 0f);

			questionIconObject.SetActive(false);

			if (!data.acquired)
			{
				// Unlocked entries that are not acquired get every child renderer filled with
				// notCollectCapoo, a dark grey, so they show as silhouettes.
				CapooCollectionView.FillColor(capooGO.transform.GetComponentsInChildren<Renderer>(), notCollectCapoo);
			}
		}
		if (data.isNewGain)
		{
			// Finds the named child under the model and enables its MeshRenderer. The code then
			// clears isNewGain on entry 1 of tutorialCollectionData, so the next refresh doesn't
			// show this again.
			newGainSpineRenderer = capooGO.transform.Find("Spine GameObject (char_talk)").GetComponent<MeshRenderer>();
			if (newGainSpineRenderer != null)
			{
				newGainSpineRenderer.enabled = true;
			}
			MainSystemControllerTutorial.Instance.tutorialCollectionData[1].isNewGain = false;
		}
	}

	/// <summary>
	/// Assigned only in the new-gain branch of Initial.
	/// </summary>
	private MeshRenderer newGainSpineRenderer;
	/// <summary>
	/// Shows the summoned background, asks the generator to spawn the character, reveals the
	/// recycle button, and updates the collection's all-clear button.
	/// </summary>
	private void DoSummon(string collectID)
	{
		summonedBackground.SetActive(true);
		GenerateCapooControllerTutorial.Instance.OnGenerateCapoo(collectID);
		recycleButton.gameObject.SetActive(true);
		MainSystemControllerTutorial.Instance.collectionController.SetAllClearUIButton();
	}

	public void ResetToUnSummoned()
	{
		recycleButton.gameObject.SetActive(false);
		summonedBackground.SetActive(false);
	}

	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so capooGO is set to null at once;
	/// Initial's null check then treats the cell as empty.
	/// </summary>
	public void Clear()
	{
		Destroy(capooGO);
		capooGO = null;
		collectID.text = "";
	}

}
