/*
 * Holds the manual's localized page arrays, page-number markers and buttons, and shows one page at
 * a time. manualPages must point at one of the two language arrays before pages are shown or
 * counted. The current page is not stored but found from which page GameObject is active. Start
 * makes the close button hide the whole panel.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using AK.UI;
using static AK.UI.UIPointerEventHandler;
using UnityEngine.EventSystems;

public class UserManualView : MonoBehaviour
{
    [Title("Manual Page")]
    public GameObject[] manualPages_en;
    public GameObject[] manualPages_zhtw;
    public GameObject[] manualPages { get; set; }

    [Title("Page Number")]
    public GameObject[] pageNumberBackgrounds;
    public GameObject[] pageNumbers;

    [Title("Buttons")]
    public UIPointerEventHandler closeButton;
    public UIPointerEventHandler previousButton;
    public UIPointerEventHandler nextButton;

    public ButtonEffectController previousButtonEffectController;
    public ButtonEffectController nextButtonEffectController;

    [Title("Text")]
    public TMPro.TMP_Text clientVersionText;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.OnClick += delegate (PointerEventData eventData) { gameObject.SetActive(false); };
        
    }

    public void SetButtonEffect()
    {
        previousButton.OnPress += delegate (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            // The negative x keeps the previous arrow mirrored while it scales to 1.1 on press,
            // and release returns it to size 1.
            previousButtonEffectController.DoScale(new Vector3(-1.1f, 1.1f, 1.0f));
        };

        previousButton.OnRelease += delegate (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            previousButtonEffectController.DoScale(new Vector3(-1.0f, 1.0f, 1.0f));
        };

        nextButton.OnPress += delegate (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            nextButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1.0f));
        };

        nextButton.OnRelease += delegate (PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            nextButtonEffectController.DoScale(new Vector3(1.0f, 1.0f, 1.0f));
        };

    }

    public void DisplayManualPage(int number)
    {
        // Out-of-range numbers are ignored. For example, with 5 pages, number 5 fails because 5 <
        // 6, and so does -1.
        if (manualPages.Length < (number + 1) || number < 0)
            return;

        for (int i = 0; i < manualPages.Length; i++)
        {
            if (i == number)
                manualPages[i].SetActive(true);
            else
                manualPages[i].SetActive(false);
        }

        DisplayManualPageNumber(number);
    }

    private void DisplayManualPageNumber(int number)
    {
        if (pageNumbers.Length < number + 1)
            return;

        for (int i = 0; i < manualPages.Length; i++)
        {
            if (i == number)
                pageNumbers[i].SetActive(true);
            else
                pageNumbers[i].SetActive(false);
        }
    }

    public int GetCurrPageNumber()
    {
        // Returns 0 when no page is active, for example right after HideAllManualPages.
        int currPageNumber = 0;
        for (int i = 0; i < manualPages.Length; i++)
        {
            if (manualPages[i].activeSelf)
            {
                currPageNumber = i;
                break;
            }
        }

        return currPageNumber;
    }

    public void HideAllManualPages()
    {
        // Iterates by the English array's length and uses the same index in the Chinese array, so
        // manualPages_zhtw needs at least as many entries as manualPages_en.
        for (int i = 0; i < manualPages_en.Length; i++)
        {
            manualPages_en[i].SetActive(false);
            manualPages_zhtw[i].SetActive(false);
        }
    }
}
