/*
 * Holds the collection panel's scene references and carries out the display steps the controller
 * asks for. DisplayCollection writes the current and total page numbers into text fields, which
 * the controller later parses back as its paging state. It then clears every node and binds as
 * many nodes as the chosen page has entries. SetButtonEffect adds press and release scale effects
 * to the paging and clear-all buttons. Two overloads drive the minute countdown display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using UnityEngine.Events;
using TMPro;
using AK.UI;
using UnityEngine.UI;

public class CharacterCollectionView : MonoBehaviour
{
    [Title("CollectionNodes")]
    public CharacterCollectionNodeView[] collectionNodes;

    [Title("CountBackwardsDisplay")]
    public GameObject countBackwardsDisplayObject;
    public TextMeshProUGUI CountBackwardsTime;
    public Image CountBackwardsMins;
    public Image CountBackwardsMin;

    public SpriteAnimPlayer couponCountAnimPlayer;

    [Title("Texts")]
    public TextMeshProUGUI currPage;
    public TextMeshProUGUI maxPage;

    [Title("Buttons")]
    public UIPointerEventHandler previousButton;
    public UIPointerEventHandler nextButton;
    public UIPointerEventHandler allClearButton;
    public ButtonEffectController previousButtonEffectController;
    public ButtonEffectController nextButtonEffectController;
    public ButtonEffectController allClearButtonEffectController;
    public Button allClearUIButton;

    /// <summary>
    /// The page argument is 1-based and read as data[page - 1]. With 6 nodes and a page of 2
    /// entries, nodes 0 and 1 are bound and nodes 2 to 5 stay cleared.
    /// </summary>
    public void DisplayCollection(List<CollectionPageDisplay> data,int page)
    {
        currPage.text = page.ToString();
        maxPage.text = data.Count.ToString();

        // Clearing every node first keeps nodes that are not rebound on a shorter page from
        // showing old models.
        RemoveCapooCollectionView();

        for (int i = 0; i < collectionNodes.Length; i++)
        {
            if (i <= data[page - 1].pageCollections.Count - 1)
            {
                collectionNodes[i].Initial(data[page - 1].pageCollections[i]);
            }
        }


    }

    public void RemoveCapooCollectionView()
    {
        for (int i = 0; i < collectionNodes.Length; i++)
        {
            collectionNodes[i].ClearCollectionView();
        }
    }

    public void SetButtonEffect()
    {
        previousButton.OnPress += eventData =>
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            // Keeps x negative, as in the previous button's resting scale of (-1, 1, 1), so the
            // press enlarges the button without flipping it.
            previousButtonEffectController.DoScale(new Vector3(-1.1f, 1.1f, 1));
        };
        previousButton.OnRelease += eventData =>
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            previousButtonEffectController.DoScale(new Vector3(-1, 1, 1));
        };

        nextButton.OnPress += eventData =>
        {
            // Only keep left click
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            nextButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1));
        };
        nextButton.OnRelease += eventData =>
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            nextButtonEffectController.DoScale(new Vector3(1, 1, 1));
        };

        allClearButton.OnPress += eventData =>
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            // When there is nothing to clear, pressing gives no scale effect or sound.
            if (!allClearUIButton.interactable)
                return;

            allClearButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1));
            SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[(int)SoundRef.ClickButton]);

        };
        allClearButton.OnRelease += eventData =>
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (!allClearUIButton.interactable)
                return;
            allClearButtonEffectController.DoScale(new Vector3(1, 1, 1));
        };
    }

    public void DisplayCountBackwardsTime(int time)
    {
        CountBackwardsTime.text = time.ToString();
        // Shows the Mins image above 1 and the Min image at 1 or below. For example, 2 shows Mins
        // and 1 shows Min.
        CountBackwardsMins.gameObject.SetActive(time > 1);
        CountBackwardsMin.gameObject.SetActive(time <= 1);
    }

    public void DisplayCountBackwardsTime(bool display)
    {
        countBackwardsDisplayObject.SetActive(display);
    }
}
