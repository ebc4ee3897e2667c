using System;
using System.Collections;
using System.Collections.Generic;
using Alien;
using NORNERIO.Table;
using UnityEngine;

/// <summary>
/// The main scene's hub: the settings and game parameters the characters read, the menu and entrance
/// windows, the collection refresh, the merge draw with its receive window, and the counted game time
/// with the coupon count and the countdown to the next coupon.
/// </summary>
public class MainSystemController : MonoBehaviour
{
    public static MainSystemController Instance;

    public bool debugMode;
    public MainMenuController mainMenuController;
    public MainMenuEntranceController mainMenuEntranceController;
    public CharacterReceiveHintController receiveHintController;
    public ErrorHandleHintController errorHandleHintController;

    public LocalSystemSetting localSystemSetting;
    public int currStayActionCapooNumber;
    public bool isGameTimeDisplayCounting;
    /// <summary>Gained characters not yet confirmed; the first is the one in the receive window.</summary>
    public List<CharacterPreCollection> characterPreCollections = new List<CharacterPreCollection>();
    public bool IsCapooGaining { get; private set; }
    private bool? couponDisplayed;

    public GameParameter gameParameters { get { return TableManager.Instance.gameparameterTable[0]; } }
    public CharacterCollectionController collectionController { get { return mainMenuController.collectionController; } }

    /// <summary>True while the last listed collection still holds a character that a draw can give.</summary>
    public bool IsCharacterCollectionsUnlock
    {
        get
        {
            var collections = WebApiManager.Instance.collection.characterCollections;
            return collections != null && collections.Exists(c => !c.acquired && !c.isLocked);
        }
    }

    void Awake()
    {
        Instance = this;
        localSystemSetting = LocalDataRecord.RefreshLocalSystemSetting();
        mainMenuEntranceController.cameraController.TopMost = localSystemSetting.displayMenuEntranceLayerSetting;
    }

    IEnumerator Start()
    {
        // The windows set themselves up in their own Start first.
        yield return null;
        DisplayMainMenu(false);
        receiveHintController.thisCamera.Hide();
        errorHandleHintController.cameraController.Hide();

        yield return RefreshCollections(null);
        while (true)
        {
            yield return WebApiManager.Instance.CountGameTime();
            yield return RefreshUserInfo();
            yield return new WaitForSeconds(gameParameters.countGameTimeInterval);
        }
    }

    /// <summary>Shows the menu on its collection tab with its enter effect and hides the entrance, or the reverse.</summary>
    public void DisplayMainMenu(bool display)
    {
        mainMenuController.DisplayMainMenu(display);
        mainMenuEntranceController.DisplayMainEntranceMenu(!display);
        if (display)
        {
            mainMenuController.TabSwitch(1);
            mainMenuController.OnEnterMainMenu();
        }
    }

    /// <summary>Lists the collection from the game server, marks the characters gained and not yet placed, and hands the list on.</summary>
    public IEnumerator RefreshCollections(Action<List<CharacterCollection>> callback)
    {
        yield return WebApiManager.Instance.RefreshCapooCollection();
        var collections = WebApiManager.Instance.collection.characterCollections;
        if (collections == null)
            yield break;
        var newCapoos = LocalDataRecord.GetNewCapooRecord().newCapoos;
        foreach (var collection in collections)
            collection.isNewGain = newCapoos != null && newCapoos.Contains(collection.collect_id);
        callback?.Invoke(collections);
    }

    /// <summary>One draw at a time: a granted character is recorded as new, queued and shown in the receive window.</summary>
    public IEnumerator GainNewCapoo(Action onMerged)
    {
        if (IsCapooGaining)
            yield break;
        IsCapooGaining = true;

        var request = WebApiManager.Instance.GainNewCapoo();
        yield return request;
        var result = request.GetResult<NormalResponse<string>>();
        if (result && result.data != null && result.data.success)
        {
            string collectID = result.data.data;
            onMerged?.Invoke();
            LocalDataRecord.AddNewCapooRecord(collectID);
            characterPreCollections.Add(new CharacterPreCollection { collectID = collectID });
            // With others queued, the receive window shows this one after their confirms.
            if (characterPreCollections.Count == 1)
                StartCoroutine(DisplayReceiveHint());
            yield return WebApiManager.Instance.RefreshCapooCollection();
            yield return RefreshUserInfo();
        }
        IsCapooGaining = false;
    }

    /// <summary>Shows the first queued character in the receive window; the entrance is disabled until it is confirmed.</summary>
    public IEnumerator DisplayReceiveHint()
    {
        // A confirm starts this before its other listener takes the confirmed one off the queue.
        yield return null;
        if (characterPreCollections.Count == 0)
            yield break;
        mainMenuEntranceController.SetMainButtonInteractable(false);
        receiveHintController.thisCamera.Show();
        receiveHintController.Initial(characterPreCollections[0]);
    }

    /// <summary>Reads the user info; shows the coupon count while the user holds coupons, and the countdown unless it is running.</summary>
    private IEnumerator RefreshUserInfo()
    {
        yield return WebApiManager.Instance.RefreshAppUserInfo();
        var userInfo = WebApiManager.Instance.appInfo.appUserInfo;
        if (userInfo == null)
            yield break;

        bool hasCoupon = userInfo.gacha_count > 0;
        if (couponDisplayed != hasCoupon)
        {
            couponDisplayed = hasCoupon;
            mainMenuEntranceController.DisplayCouponNumber(hasCoupon);
            mainMenuController.OnDisplayCouponNumber(hasCoupon);
        }
        if (!isGameTimeDisplayCounting)
            StartCoroutine(collectionController.CountBackwards(int.Parse(TableManager.Instance.gametimeTable[0].GameTime)));
    }
}
