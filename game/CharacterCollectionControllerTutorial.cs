/*
 * Splits the tutorial's character collection into pages for its view and wires the page and
 * all-clear buttons. OnDisplayCollections cuts the list into pages the size of the view's node
 * array and shows page 1. OnPageModify moves one page within those pages, reading the current page
 * from the view's label. The all-clear button acts only in tutorial phase 7.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class CharacterCollectionControllerTutorial : MonoBehaviour
{
    public CharacterCollectionViewTutorial view;
    List<CollectionPageDisplay> currPageDatas = null;

    void Start()
    {
        SetAllClearUIButton(); //套用按鈕狀態

        // Previous and next move by one page; the left-button check is in OnPageModify.
        view.previousButton.OnClick += (eventData) => { OnPageModify(eventData, -1); };
        view.nextButton.OnClick += (eventData) => { OnPageModify(eventData, 1); };

        view.allClearButton.OnClick += (eventData) =>
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            // Order matters: remove the summoned capoos, reset every node, recompute the button
            // from the emptied parent, then resume the tutorial at the current phase.
            if (MainSystemControllerTutorial.Instance.tutorialPhase == 7)
            {
                GenerateCapooControllerTutorial.Instance.OnClearCapoo();
                ResetEachCharacterToUnSummoned();
                SetAllClearUIButton();
                MainSystemControllerTutorial.Instance.TutorialGo(MainSystemControllerTutorial.Instance.tutorialPhase);
            }
        };
        view.SetButtonEffect();
    }

    public void RefreshCollection()
    {
        OnDisplayCollections(MainSystemControllerTutorial.Instance.tutorialCollectionData);
    }

    public void OnDisplayCollections(List<CharacterCollection> data)
    {
        // Example: 6 nodes and 14 entries give pages of 6, 6 and 2; the last page closes when i
        // reaches the final entry. Empty data gives no pages, though page 1 is still requested.
        // This must run before OnPageModify, which reads currPageDatas.
        currPageDatas = new List<CollectionPageDisplay>();
        int capacity = view.collectionNodes.Length;
        int pageItemCount = 0;
        List<CharacterCollection> pageItems = new List<CharacterCollection>();
        for (int i = 0; i < data.Count; i++)
        {
            pageItems.Add(data[i]);
            pageItemCount++;

            if (pageItemCount == capacity || i + 1 == data.Count)
            {
                currPageDatas.Add(new CollectionPageDisplay { pageCollections = pageItems });
                pageItems = new List<CharacterCollection>();
                pageItemCount = 0;
            }
        }

        view.DisplayCollection(currPageDatas, 1);
    }

    public void OnPageModify(PointerEventData pointerEventData, int value)
    {
        // A null event, as when called from code, passes; only clicks with other buttons are
        // dropped.
        if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Left)
            return;
        // A label that doesn't parse as a number, or a target outside 1 to the page count, leaves
        // the page unchanged.
        if (int.TryParse(view.currPage.text, out int currNumber))
        {
            int moveToPage = currNumber + value;
            if (moveToPage < 1 || moveToPage > currPageDatas.Count)
                return;

            view.DisplayCollection(currPageDatas, moveToPage);
        }

    }

    public void SetAllClearUIButton()
    {
        // Interactable only while capooParent holds at least one child.
        if (GenerateCapooControllerTutorial.Instance.capooParent.childCount > 0)
        {
            view.allClearUIButton.interactable = true;
        }
        else
        {
            view.allClearUIButton.interactable = false;
        }
    }

    public void SetEachCharacterClearUIButton(string collectID)
    {
        GenerateCapooControllerTutorial.Instance.OnClearCapoo(collectID);
    }

    public void ResetEachCharacterToUnSummoned()
    {
        foreach (var node in view.collectionNodes)
        {
            node.ResetToUnSummoned();
        }
    }
}
