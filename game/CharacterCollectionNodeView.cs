/*
 * Binds one cell of the collection grid to a collection entry. Initial marks the cell as summoned
 * if GenerateCapooController already has that character and rewires the main and recycle buttons.
 * Unless the entry is locked, it also instantiates a model and finishes the model's pose and
 * placement in Build's callback. A left click places the character on the desktop and drops its
 * new-gain mark, a right click toggles the name label, and the recycle button removes that one
 * character. ClearCollectionView undoes a binding so the same cell can be rebound on the next
 * page. In debug mode, right clicks cycle the cell through debug displays.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using NORNERIO.Table;
using AK.UI;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;
using Spine.Unity;

public class CharacterCollectionNodeView : MonoBehaviour
{
    public GameObject lockIcon;
    public GameObject summonedBackground;
    public UIPointerEventHandler mainButton;
    public UIPointerEventHandler recycleButton;
    public ButtonEffectController recycleButtonEffectController;
    public Text collectID;
    public GameObject bugcatName;
    public TextMeshProUGUI bugcatNameText;
    public Transform capooParent;
    public GameObject questionIconObject;
    /// <summary>
    /// Tint applied through CapooCollectionView.FillColor to models of characters not yet acquired.
    /// AfterBuild uses it, and so does the black debug display.
    /// </summary>
    public Color notCollectCapoo = new Color(0.2734f, 0.2734f, 0.2734f, 1);

    [Title("Click Effect")]
    public SkeletonAnimation clickEffect;

    /// <summary>
    /// Model created by Initial or DebugCapoo. Clear destroys it and sets this back to null.
    /// </summary>
    private GameObject capooGO;
    [SerializeField]
    private GameObject capooPrefab;
    /// <summary>
    /// Assigned only when Initial reaches the model-building step. The left-click handler checks it
    /// for null before use.
    /// </summary>
    private ResourceController resourceController;

    /// <summary>
    /// Right-click counter for debug mode. It is post-incremented, so clicks pass 0, 1, 2 and then
    /// 3. The value 3 hits the default case and resets the counter to 0, so the next click passes 0
    /// again.
    /// </summary>
    private int debugCollectionCapoo;

    public void Initial(CharacterCollection data)
    {
        // 已生成
        var alreadyGenerated = false;
        // Asking GenerateCapooController, rather than remembering locally, keeps the summoned
        // state correct after page changes.
        alreadyGenerated = GenerateCapooController.Instance.GetCharacterExist(data.collect_id);
        summonedBackground.SetActive(alreadyGenerated);
        recycleButton.gameObject.SetActive(alreadyGenerated);

        #region Left Click
        // The same node is rebound on every page display, so old handlers are removed first.
        // Otherwise clicks would also fire for entries shown earlier.
        mainButton.RemoveAllOnClickEvents();
        mainButton.OnClick += (eventdata) =>
        {
            // Right click is handled before the acquisition check, so names of unacquired entries
            // can be shown too.
            if (eventdata.button == PointerEventData.InputButton.Right)
            {
                if (!bugcatName.activeSelf)
                    MainSystemController.Instance.collectionController.HideAllBugcatsName();
                bugcatName.SetActive(!bugcatName.activeSelf);

                if (MainSystemController.Instance.debugMode)
                    CollectionDebugSwitch(data, debugCollectionCapoo++);

                return;
            }

            // Outside debug mode, unacquired entries ignore every non-right click.
            if (!MainSystemController.Instance.debugMode)
                if (!data.acquired)
                    return;

            // Left Click
            if (eventdata.button == PointerEventData.InputButton.Left)
            {
                // 生成
                clickEffect.state.SetAnimation(0,"start", false);
                summonedBackground.SetActive(true);

                GenerateCapooController.Instance.OnGenerateCapoo(data.collect_id);
                recycleButton.gameObject.SetActive(true);

                // A character now exists, so the clear-all button can be enabled.
                MainSystemController.Instance.collectionController.SetAllClearUIButton();

                // isNewGain cancel
                if (data.isNewGain)
                {
                    // May be null when no model was built for this cell.
                    if (resourceController != null)
                        resourceController.capooView.skeletonAnimations[4].AnimationName = "hide_all";

                    data.isNewGain = false;

                    // Also removes the saved record so the entry is not marked new next time.
                    LocalDataRecord.RemoveNewCapooRecord(data.collect_id);
                }
            }
        };
        #endregion

        debugCollectionCapoo = 0;
        // The lock icon appears only for unacquired entries that are not locked. Locked entries
        // get the question icon below instead.
        lockIcon.SetActive(!data.acquired && !data.isLocked);
        bugcatNameText.text = GetCapooNameText(data.collect_id);

        #region  Recycle Click
        recycleButton.RemoveAllOnClickEvents();
        recycleButton.OnClick += (eventdata) =>
        {
            // Only keep left click
            if (eventdata.button != PointerEventData.InputButton.Left)
                return;

            MainSystemController.Instance.collectionController.SetEachCharacterClearUIButton(data.collect_id);
            recycleButton.gameObject.SetActive(false);
            // Undoes the 1.1 scale that OnPress applied.
            recycleButtonEffectController.DoScale(new Vector3(1, 1, 1));
            summonedBackground.SetActive(false);

            MainSystemController.Instance.collectionController.SetAllClearUIButton();
            SoundManager.Instance.SystemSound.PlayOneShot(SoundManager.Instance.sounds[(int)SoundRef.ClickButton]);
        };

        recycleButton.RemoveAllOnPressEvents();
        recycleButton.OnPress += eventData =>
        {
            // Only keep left click
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            recycleButtonEffectController.DoScale(new Vector3(1.1f, 1.1f, 1));

        };
        #endregion

        // Question Icon Display
        if (data.isLocked)
        {
            // Locked entries build no model. The buttons are already wired at this point.
            questionIconObject.SetActive(true);
            return;
        }
    
        var _capooGO = Instantiate(capooPrefab, gameObject.transform);
        _capooGO.name = data.collect_id;
        capooGO = _capooGO;

        resourceController = _capooGO.GetComponent<ResourceController>();
        // Freezes the body and animation 0 with timeScale 0 once resources are ready, and then
        // finishes placement in AfterBuild.
        resourceController.Build(CapooInfoHelper.GetByID(data.collect_id), true, delegate ()
        {
            resourceController.capooView.body.AnimationName = "idle_basic";
            resourceController.capooView.body.timeScale = 0;
            resourceController.capooView.skeletonAnimations[0].AnimationName = "basic";
            resourceController.capooView.skeletonAnimations[0].timeScale = 0;
            resourceController.capooView.DisplayCapooView(data.collect_id);
            AfterBuild(resourceController, data);
        });
    }

    private  void AfterBuild(ResourceController _resourceController, CharacterCollection data)
    {
        // Places the model at a fixed local scale and position under this cell. It then tints
        // unacquired models and switches animation 4 to talk_new for new gains.
        GameObject modelGO = capooGO;
        modelGO.transform.parent = gameObject.transform;
        modelGO.transform.localScale = new Vector3(16, 16, 16);
        modelGO.transform.localPosition = new Vector3(0.19f, -25.9f, 0);
        questionIconObject.SetActive(false);

        if (!data.acquired)
           CapooCollectionView.FillColor(modelGO.transform.GetComponentsInChildren<Renderer>(), notCollectCapoo);

        if (data.isNewGain)
            _resourceController.capooView.skeletonAnimations[4].AnimationName = "talk_new";

    }

    public void ResetToUnSummoned()
    {
        recycleButton.gameObject.SetActive(false);
        summonedBackground.SetActive(false);
    }

    public void Clear()
    {
        // Returns early when there is no model, so the ID text is left untouched in that case.
        if (capooGO == null)
            return;
        Destroy(capooGO);
        capooGO = null;
        collectID.text = "";
    }

    public void ClearCollectionView()
    {
        questionIconObject.SetActive(false);
        lockIcon.SetActive(false);
        ResetToUnSummoned();
        bugcatName.SetActive(false);


        // Only the main button is cleared here. Initial removes the recycle button's handlers
        // itself.
        mainButton.RemoveAllOnClickEvents();

        Clear();
    }

    public void HideBugcatName()
    {
        bugcatName.SetActive(false);
    }

    public string GetCapooNameText(string key)
    {
        string result = "";
        // Matches the saved language against the first comma-separated field of the LanguageName
        // row. The zh_tw name is used only on a zh_tw match; any other language gets the en name.
        // If there is no names row, the result is an empty string.
        var lang = LocalDataRecord.RefreshLocalSystemSetting().languageSetting;
        var languageType = ConstStringHelper.GetByID("LanguageName");
        var names = CapooNameHelper.GetByID(key);
        if (names == null)
            return result;

        if (languageType.en.Split(',')[0].Equals(lang))
        {
            result = names.en;
        }
        else if(languageType.zh_tw.Split(',')[0].Equals(lang))
        {
            result = names.zh_tw;
        }
        else
        {
            result = names.en;
        }

        return result;
    }

    #region DebugMode
    private void CollectionDebugSwitch(CharacterCollection data,int type)
    {
        // Clear current display
        if (capooGO != null)
        {
            Destroy(capooGO);
        }

        switch (type)
        {
            // No capoo
            case 0:
                questionIconObject.SetActive(true);
                break;
            // Black Capoo
            case 1:
                questionIconObject.SetActive(false);
                DebugCapoo(data, black:true);
                break;

            // Origin Capoo
            case 2:
                questionIconObject.SetActive(false);
                DebugCapoo(data);    
                break;

            // Reset
            default:
                debugCollectionCapoo = 0;
                break;
        }
    }

    private void DebugCapoo(CharacterCollection data, bool black = false)
    {
        var _capooGO = Instantiate(capooPrefab, gameObject.transform);
        _capooGO.name = data.collect_id;
        capooGO = _capooGO;


        // Uses a local ResourceController, so the field read by the left-click handler is not
        // changed.
        ResourceController resourceController = _capooGO.GetComponent<ResourceController>();
        resourceController.Build(CapooInfoHelper.GetByID(data.collect_id), true, delegate ()
        {
            resourceController.capooView.body.AnimationName = "idle_basic";
            resourceController.capooView.body.timeScale = 0;
            resourceController.capooView.skeletonAnimations[0].AnimationName = "basic";
            resourceController.capooView.skeletonAnimations[0].timeScale = 0;
            resourceController.capooView.DisplayCapooView(data.collect_id);

            if (black)
            {
                // 顏色變黑
                CapooCollectionView.FillColor(capooGO.transform.GetComponentsInChildren<Renderer>(), notCollectCapoo);
                
            }

        });

        // Unlike Initial, placement is applied right after Build is called rather than inside its
        // callback.
        GameObject modelGO = capooGO;
        modelGO.transform.parent = gameObject.transform;
        modelGO.transform.localScale = new Vector3(16, 16, 16);
        modelGO.transform.localPosition = new Vector3(0.19f, -25.9f, 0);
    }
    #endregion

}
