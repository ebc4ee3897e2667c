/*
 * Shows one page of the tutorial collection. DisplayCollection fills the fixed array of node views
 * from the entries of a 1-based page and clears the nodes left over. SetButtonEffect attaches
 * press and release scaling feedback to the previous, next and all-clear buttons.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using AK.UI;

public class CharacterCollectionViewTutorial : MonoBehaviour
{
	[TitleAttribute("CollectionNodes")]
	public CharacterCollectionNodeViewTutorial[] collectionNodes;
	[TitleAttribute("Texts")]
	public Text currPage;
	public Text maxPage;
	[TitleAttribute("Buttons")]
	public UIPointerEventHandler previousButton;
	public UIPointerEventHandler nextButton;
	public UIPointerEventHandler allClearButton;
	public ButtonEffectController previousButtonEffectController;
	public ButtonEffectController nextButtonEffectController;
	public ButtonEffectController allClearButtonEffectController;
	public Button allClearUIButton;

	public void DisplayCollection(List<CollectionPageDisplay> data, int page)
	{
		// page is 1-based and read as data[page - 1]. Page 2 of 3 shows "2" and "3"; a page
		// outside 1..data.Count throws.
		currPage.text = page.ToString();
		maxPage.text = data.Count.ToString();
		for (int j = 0; j < collectionNodes.Length; j++)
		{
			// Nodes past the page's entry count are cleared. With 6 nodes and 4 entries, nodes 0–3
			// are initialised and nodes 4–5 are cleared.
			if (j <= data[page - 1].pageCollections.Count - 1)
			{
				collectionNodes[j].Initial(data[page - 1].pageCollections[j]);
			}
			else
			{
				collectionNodes[j].Clear();
			}
		}
	}

	/// <summary>
	/// Handlers are added with += and never removed here, so calling this twice makes each press
	/// run twice.
	/// </summary>
	public void SetButtonEffect()
	{
		previousButton.OnPress += delegate (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// The negative x keeps the previous button mirrored while it scales; on release it
			// returns to -1, not 1.
			previousButtonEffectController.DoScale(new Vector3(-1.1f, 1.1f, 1));
		};
		previousButton.OnRelease += delegate (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			previousButtonEffectController.DoScale(new Vector3(-1f, 1f, 1));
		};
		nextButton.OnPress += delegate (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			nextButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1));
		};
		nextButton.OnRelease += delegate (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			nextButtonEffectController.DoScale(new Vector3(1f, 1f, 1));
		};
		allClearButton.OnPress += delegate (PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// While the underlying Button is not interactable, no scale effect or click sound is
			// played.
			if (!allClearUIButton.interactable) return;
			allClearButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1));
			SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[(int)SoundRef.ClickButton]);
		};
		allClearButton.OnRelease += (eventData) => {
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!allClearUIButton.interactable) return;
			allClearButtonEffectController.DoScale(new Vector3(1f, 1f, 1));
		};
	}
}
