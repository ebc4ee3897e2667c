/*
 * Drives the character collection panel: it splits the collection list into pages sized to the
 * view's node count, shows one page at a time, and keeps the previous/next arrows and the
 * clear-all button in step with the screen. The current page number is not stored here; it is
 * parsed back from the view's page text, so paging depends on DisplayCollection having written it.
 * Placed characters belong to GenerateCapooController, and the clear-all button is enabled only
 * while its parent transform has children. A coroutine also counts down a minute-based game timer
 * unless the gacha limit is reached or collections are locked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using NORNERIO.Table;
using AK.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using DesktopMascotMaker;

public class CharacterCollectionController : MonoBehaviour
{
    public CharacterCollectionView view;

    /// <summary>
    /// Built by SetCurrPageDatas. Paging, the range check in OnPageModify and the arrow visibility
    /// all read its Count.
    /// </summary>
    private List<CollectionPageDisplay> currPageDatas;
    public List<CharacterCollection> currCapooList;
    private Dictionary<string, CharacterCollection> capooCollectionDic = new Dictionary<string, CharacterCollection>();

    void Start()
    {
        // Runs first so the clear-all button matches any characters already on the desktop.
        SetAllClearUIButton();

        // 上一頁
        view.previousButton.OnClick += eventData => OnPageModify(eventData, -1);
        // 下一頁
        view.nextButton.OnClick += eventData => OnPageModify(eventData, 1);


        view.allClearButton.OnClick += eventData =>
        {
            // Only keep left click
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            // Clears every placed character first, then resets each node's summoned marker so the
            // page and the clear-all button match the empty desktop.
            GenerateCapooController.Instance.OnClearCapoo();
            ResetEachCharacterToUnSummoned();
            SetAllClearUIButton();
        };

        view.SetButtonEffect();
    }

    public void OnRefreshCollections(List<CharacterCollection> list)
    {
        OnDisplayCurrPageCollections(list);

        view.couponCountAnimPlayer.Initial(0);
        StartCoroutine(view.couponCountAnimPlayer.Play(0));
    }

    //==============================================================

    public void OnDisplayCurrPageCollections(List<CharacterCollection> data)
    {
        SetCurrPageDatas(data);
        // Falls back to page 1 when the page text does not parse as a number.
        if (int.TryParse(view.currPage.text, out int currPage))
        {
            view.DisplayCollection(currPageDatas, currPage);
            PageModifyButtonHide(currPage);
        }
        else
        {
            view.DisplayCollection(currPageDatas, 1);
            PageModifyButtonHide(1);
        }
    }

    /// <summary>
    /// Chunks the list into pages of at most capacity entries. For example, with 6 nodes and 14
    /// entries this gives pages of 6, 6 and 2. The last partial page is flushed by the i + 1 ==
    /// data.Count test, and an empty list yields no pages. Each flush starts a new list, so no two
    /// pages share one.
    /// </summary>
    private void SetCurrPageDatas(List<CharacterCollection> data)
    {
        currPageDatas = new List<CollectionPageDisplay>();
        var capacity = view.collectionNodes.Length;
        var pageItemCount = 0;
        var pageItems = new List<CharacterCollection>();
        for (int i = 0; i < data.Count; i++)
        {
            pageItems.Add(data[i]);
            pageItemCount++;
            if (pageItemCount == capacity || i + 1 == data.Count)
            {
                currPageDatas.Add(new CollectionPageDisplay
                {
                    pageCollections = pageItems

                });
                pageItems = new List<CharacterCollection>();
                pageItemCount = 0;
            }
        }
    }

    public void OnPageModify(PointerEventData pointerEventData, int value)
    {
        // A null event skips the button check, so code can page without a click.
        if (pointerEventData != null && pointerEventData.button != PointerEventData.InputButton.Left)
            return;
        if (int.TryParse(view.currPage.text, out var result))
        {
            var moveToPage = result + value;
            // Steps past either end are ignored. On page 1, a step of -1 gives 0 and the method
            // returns.
            if (moveToPage < 1 || moveToPage > currPageDatas.Count)
                return;

            view.DisplayCollection(currPageDatas, moveToPage);
            PageModifyButtonHide(moveToPage);
        }
    }

    void PageModifyButtonHide (int page)
    {
        // The single-page case is checked first, so page 1 of 1 hides both arrows. With 3 pages,
        // page 1 shows only next, page 3 shows only previous, and page 2 shows both.
        if (currPageDatas.Count <= 1)
        {
            view.previousButton.gameObject.SetActive(false);
            view.nextButton.gameObject.SetActive(false);
        }
        else if(page.Equals(1))
        {
            view.previousButton.gameObject.SetActive(false);
            view.nextButton.gameObject.SetActive(true);
        }
        else if(page.Equals(currPageDatas.Count))
        {
            view.previousButton.gameObject.SetActive(true);
            view.nextButton.gameObject.SetActive(false);
        }
        else
        {
            view.previousButton.gameObject.SetActive(true);
            view.nextButton.gameObject.SetActive(true);
        }
            
    }

    // Set AllClearUI Button
    public void SetAllClearUIButton()
    {
        if(GenerateCapooController.Instance.capooParent.childCount > 0)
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
        // Removes only the placed character with this ID. The node updates its own buttons.
        GenerateCapooController.Instance.OnClearCapoo(collectID);
    }

    // Character Setting SummoIcon False After Clear All Button Pressed
    public void ResetEachCharacterToUnSummoned()
    {
        foreach (var node in view.collectionNodes)
        {
            node.ResetToUnSummoned();
        }
    }

    /// <summary>
    /// A node calls this before showing its own name, so only one name label is visible at a time.
    /// </summary>
    public void HideAllBugcatsName()
    {
        foreach (var node in view.collectionNodes)
        {
            node.HideBugcatName();
        }
    }

    //===================================================================

    // 呼叫GameTime
    public IEnumerator CountBackwards(int countBackwardTime)
    {
        MainSystemController.Instance.isGameTimeDisplayCounting = true;

        // At the gacha limit, or while collections are locked, the countdown is hidden and the
        // flag is cleared without counting.
        if ((WebApiManager.Instance.appInfo.appUserInfo.gacha_count >= MainSystemController.Instance.gameParameters.maxGachaCount) ||
            !MainSystemController.Instance.IsCharacterCollectionsUnlock) // To maximum gachaCount, stop GameTime count down
        {
            view.DisplayCountBackwardsTime(false);
            MainSystemController.Instance.isGameTimeDisplayCounting = false;
            yield break;
        }

        view.DisplayCountBackwardsTime(true);

        view.DisplayCountBackwardsTime(countBackwardTime);

        while (countBackwardTime >= 1)
        {
            // Each pass waits 60 seconds, so the value counts minutes. Starting at 3, the display
            // shows 2, 1 and 0 over three minutes, and then the flag is cleared.
            yield return new WaitForSeconds(1f * 60);

            countBackwardTime--;
            view.DisplayCountBackwardsTime(countBackwardTime);

            if (countBackwardTime <= 0)
            {
                MainSystemController.Instance.isGameTimeDisplayCounting = false;
                yield break;
            }
        }
    }
}
