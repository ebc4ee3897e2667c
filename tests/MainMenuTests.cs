/*
 * Drives the main menu in MainScene through simulated clicks and engine steps, then asserts on the
 * menu's views, the saved local settings and the logs Unity reports. Each test instance logs in as
 * a freshly named account, clears two PlayerPrefs keys, loads MainScene and waits until the user
 * info has arrived and the entrance window renders. The static properties reach every view through
 * MainSystemController.Instance, so they always follow the current scene, including after a
 * reload. Open, Place and Until chain clicks with frame stepping, so a test reads state only after
 * the frames that produce it have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AK.UI;
using Alien;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Button = UnityEngine.EventSystems.PointerEventData.InputButton;

namespace Tests
{
    /// <summary>Issue 8: the main menu in MainScene, behind the login.</summary>
    public class MainMenuTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own instance and so its own lists: every log text goes to logs, and
        /// errors also keeps the stack of Error and Exception entries.
        /// </summary>
        readonly List<string> errors = new List<string>(), logs = new List<string>();
        /// <summary>
        /// Read on every access instead of cached, so after a scene reload the tests see the new
        /// controller; ScreenAndDisplayToggles relies on this when it waits for Instance to change.
        /// </summary>
        static MainSystemController S { get { return MainSystemController.Instance; } }
        static MainMenuController Menu { get { return S.mainMenuController; } }
        static MainMenuEntranceController Entrance { get { return S.mainMenuEntranceController; } }
        static CharacterCollectionView Collection { get { return S.collectionController.view; } }
        static CharacterCollectionNodeView[] Nodes { get { return Collection.collectionNodes; } }
        static SystemSettingView Settings { get { return Menu.systemSettingController.view; } }
        /// <summary>
        /// Re-reads the stored setting on each access, so asserts compare against what was
        /// persisted, not against an object held in memory.
        /// </summary>
        static LocalSystemSetting Saved { get { return LocalDataRecord.RefreshLocalSystemSetting(); } }

        public MainMenuTests()
        {
            TestHost.EnsureServer();
            TestHost.LoadTables();
            // A new token: a new player with one coupon and the first character.
            TestHost.LoggedIn("menu-" + Guid.NewGuid().ToString("N"));
            // Runs the cleanup before the first subscription, so the test starts without the two
            // PlayerPrefs keys and with OnLog attached only once.
            Dispose();
            TestHost.Account();
            Application.logMessageReceived += OnLog;
            // Load comes last, so logs and errors already capture anything the scene reports while
            // it loads.
            Load();
        }

        /// <summary>
        /// Called by xUnit after each test and by the constructor; removing a key that is not there
        /// does no harm, so calling it twice is fine.
        /// </summary>
        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            PlayerPrefs.DeleteKey("LocalSystemSetting");
            PlayerPrefs.DeleteKey("NewCapooRecord");
        }

        void OnLog(string text, string stack, LogType type)
        {
            logs.Add(text);
            if (type == LogType.Error || type == LogType.Exception) errors.Add(text + stack);
        }

        /// <summary>
        /// The failure message joins every captured error with its stack, so a failed check shows
        /// what the scene logged.
        /// </summary>
        void NoErrors() { Assert.True(errors.Count == 0, string.Join("\n", errors)); }
        static void Load()
        {
            // Clearing the user info first lets the wait below tell new info from the previous
            // test's info.
            WebApiManager.Instance.appInfo.appUserInfo = null;
            TestHost.LoadScene("MainScene");
            Until(() => WebApiManager.Instance.appInfo.appUserInfo != null && Entrance.cameraController.IsRender());
        }

        /// <summary>
        /// Fails the test when EngineLoop.RunUntil returns false for the condition, stepping by
        /// 0.02 with a limit of 10000.
        /// </summary>
        static void Until(Func<bool> condition) { Assert.True(EngineLoop.RunUntil(condition, 0.02f, 10000)); }
        static void Run(float seconds) { EngineLoop.RunFor(seconds, 0.02f); }
        static bool On(GameObject go) { return go.activeSelf; }
        static bool On(Component c) { return c.gameObject.activeSelf; }

        /// <summary>
        /// Any button other than Right, Middle included, is sent as a left click.
        /// </summary>
        static void Click(UIPointerEventHandler button, Button mouse = Button.Left) { TestHost.Click(button, mouse == Button.Right ? System.Windows.Forms.MouseButtons.Right : System.Windows.Forms.MouseButtons.Left); }

        static ResourceController Model(int node) { return Nodes[node].GetComponentInChildren<ResourceController>(); }
        /// <summary>
        /// Returns the node's ResourceController only when its view already has a body, so a model
        /// that is still loading counts as no preview.
        /// </summary>
        static ResourceController Preview(int node) { var p = Model(node); return p != null && p.capooView.body != null ? p : null; }

        /// <summary>
        /// True only when every renderer under the preview has _FillColor set to the node's
        /// notCollectCapoo colour; the node needs a preview, because Preview returns null
        /// otherwise.
        /// </summary>
        static bool Dark(int node)
        {
            var block = new MaterialPropertyBlock();
            return Preview(node).GetComponentsInChildren<Renderer>().All(r => { r.GetPropertyBlock(block); return block.GetColor(Shader.PropertyToID("_FillColor")) == Nodes[node].notCollectCapoo; });
        }

        static void Open(bool settings = false)
        {
            // A right click on the entrance opens the menu; Job1 shows that a left click does not.
            Click(Entrance.mainButton, Button.Right);
            // Waits for both first-page previews to have bodies, so helpers such as Dark and Talk
            // can use them right after Open.
            Until(() => Menu.cameraController.IsRender() && Preview(0) != null && Preview(1) != null);
            // A further 0.6 seconds of frames run before any caller reads the menu.
            Run(0.6f);
            if (settings) { Click(Menu.view.systemSettingTabButton); Run(0.02f); }
        }

        static bool Placed(string id) { return GenerateCapooController.Instance.GetCharacterExist(id); }
        static CapooController Place(int node)
        {
            Click(Nodes[node].mainButton);
            // Takes the last CapooController under capooParent as the new one, then waits until
            // its window renders and it has reached idle.
            var c = GenerateCapooController.Instance.capooParent.GetComponentsInChildren<CapooController>().Last();
            Until(() => c.cameraController.IsRender() && c.status == CapooStatus.idle);
            return c;
        }

        [Fact]
        public void Job1_EntranceRightClickOpensTheCollectionTabAndCloseReturns()
        {
            // The button's label passes the click on to the button; a click leaves no button held.
            var label = new GameObject("label").AddComponent<UnityEngine.UI.Image>();
            label.transform.SetParent(Entrance.mainButton.transform, false);
            ((RectTransform)label.transform).sizeDelta = new Vector2(50, 50);
            var loading = Entrance.loadingBlockController;
            // A left click on the entrance must neither raise the loading block nor leave
            // IsLeftMouseDown set.
            Click(Entrance.mainButton);
            Assert.False(On(loading) || Entrance.UIInput.IsLeftMouseDown);
            Click(Entrance.mainButton, Button.Right);
            // The loading block shows at once and is gone by the time the menu camera renders; the
            // entrance window stops rendering at that point.
            Assert.True(On(loading));
            Until(() => Menu.cameraController.IsRender());
            Assert.False(On(loading) || Entrance.cameraController.IsRender());
            Run(0.6f);
            // The menu opens on the collection tab; Model(0) is a Unity object, so it converts to
            // false when null or destroyed.
            Assert.True(On(Menu.view.collectionTab) && !On(Menu.view.systemSettingTab) && Model(0));
            // A press on a button stops the window's drag; a release anywhere ends the press and lets it drag again.
            TestHost.Click(Menu.view.closeMenuButton, System.Windows.Forms.MouseButtons.Left, "MouseDown");
            Assert.True(Menu.UIInput.IsLeftMouseDown && !Menu.cameraController.DragMove);
            TestHost.Mouse(Menu.cameraController, "MouseUp", System.Windows.Forms.MouseButtons.Left, -10, -10);
            // The release lands at (-10, -10) relative to the menu window, outside the button, and
            // still clears the held state and re-enables dragging.
            Assert.False(Menu.UIInput.IsLeftMouseDown || !Menu.cameraController.DragMove);
            Click(Menu.view.closeMenuButton);
            // Closing swaps the windows at once, and the node models are gone after one more 0.02
            // frame.
            Assert.Equal((false, true), (Menu.cameraController.IsRender(), Entrance.cameraController.IsRender()));
            Run(0.02f);
            Assert.False(Model(0) || Model(1));
            NoErrors();
        }

        [Fact]
        public void Job2_CollectionPagesPlacesRecyclesClearsAndNamesItsCharacters()
        {
            Open();
            // A new account sees page 1 of 2, only the next arrow, and a disabled clear-all button
            // because nothing is placed yet.
            Assert.Equal(("1", "2", false, true, false), (Collection.currPage.text, Collection.maxPage.text, On(Collection.previousButton), On(Collection.nextButton), Collection.allClearUIButton.interactable));
            // Node 0 holds the unlocked first character drawn normally; node 1 is locked and its
            // preview uses the dark fill.
            Assert.Equal((false, false, true, true), (On(Nodes[0].lockIcon), Dark(0), On(Nodes[1].lockIcon), Dark(1)));

            // Clicking a locked node places nothing.
            Click(Nodes[1].mainButton);
            Assert.False(Placed("capoo_002"));
            Place(0);
            Assert.True(Placed("capoo_001") && On(Nodes[0].summonedBackground) && On(Nodes[0].recycleButton));
            Assert.True(Collection.allClearUIButton.interactable);
            // Recycling removes the character and hides the node's summoned background and recycle
            // button again.
            Click(Nodes[0].recycleButton);
            Assert.False(Placed("capoo_001") || On(Nodes[0].summonedBackground) || On(Nodes[0].recycleButton));
            Place(0);
            Place(0);
            // Clear-all removes both copies placed from node 0 and disables itself again.
            Click(Collection.allClearButton);
            Assert.False(Placed("capoo_001") || On(Nodes[0].summonedBackground) || Collection.allClearUIButton.interactable);

            // Right clicks toggle a node's name label: on the locked node 1 it stays hidden, on
            // node 0 the first click shows it and the second hides it.
            Click(Nodes[1].mainButton, Button.Right);
            Click(Nodes[0].mainButton, Button.Right);
            Assert.Equal((true, false), (On(Nodes[0].bugcatName), On(Nodes[1].bugcatName)));
            Click(Nodes[0].mainButton, Button.Right);
            Assert.False(On(Nodes[0].bugcatName));

            Click(Collection.nextButton);
            Run(0.02f);
            // Page 2 holds one character in node 0, leaves node 1 empty and swaps which arrow
            // shows.
            Assert.Equal(("2", "Traveller Cat", true, false), (Collection.currPage.text, Nodes[0].bugcatNameText.text, On(Collection.previousButton), On(Collection.nextButton)));
            Assert.Null(Model(1));
            Click(Collection.previousButton);
            // Sending a list with only a locked capoo_003 refreshes page 1 so node 0 shows the
            // question icon, no lock and no model.
            S.collectionController.OnRefreshCollections(new List<CharacterCollection> { new CharacterCollection { collect_id = "capoo_003", isLocked = true } });
            Run(0.02f);
            Assert.True(On(Nodes[0].questionIconObject) && !On(Nodes[0].lockIcon) && !Model(0));
            NoErrors();
        }

        /// <summary>
        /// Each case gives the number of characters sent and how many models each page should show,
        /// two nodes per page.
        /// </summary>
        [Theory]
        [InlineData(1, new[] { 1 })]
        [InlineData(2, new[] { 2 })]
        [InlineData(3, new[] { 2, 1 })]
        [InlineData(6, new[] { 2, 2, 2 })]
        public void PagesHoldOneCharacterPerNodeAndArrowsHideAtTheEnds(int count, int[] pages)
        {
            Open();
            // Ids cycle through capoo_001 to capoo_003 by i % 3 + 1, so count 6 sends each id
            // twice.
            S.collectionController.OnRefreshCollections(Enumerable.Range(0, count).Select(i => new CharacterCollection { collect_id = "capoo_00" + (i % 3 + 1), acquired = true }).ToList());
            // Goes one page past the last; shown stays at the last page, so the extra next click
            // must leave the view unchanged. For count 3 the checks read "1/2" with 2 models, then
            // "2/2" with 1, then "2/2" again.
            for (int page = 1; page <= pages.Length + 1; page++)
            {
                if (page > 1) Click(Collection.nextButton);
                Run(0.02f);
                int shown = Math.Min(page, pages.Length);
                Assert.Equal((shown + "/" + pages.Length, pages[shown - 1], shown > 1, shown < pages.Length),
                    (Collection.currPage.text + "/" + Collection.maxPage.text, Nodes.Count(n => n.GetComponentInChildren<ResourceController>()), On(Collection.previousButton), On(Collection.nextButton)));
            }
        }

        /// <summary>
        /// Reads the animation name on the preview's fifth skeleton animation.
        /// </summary>
        static string Talk(int node) { return Preview(node).capooView.skeletonAnimations[4].AnimationName; }
        [Fact]
        public void NewMarkShowsUntilFirstPlacedAndStaysClearedAfterARestart()
        {
            // Marks capoo_001 as new before the menu opens; Dispose removes this record between
            // tests.
            LocalDataRecord.AddNewCapooRecord("capoo_001");
            Open();
            Until(() => Talk(0) == "talk_new");
            Place(0);
            // Placing the character clears the mark and empties the stored list of new characters.
            Assert.Equal("hide_all", Talk(0));
            Assert.Empty(LocalDataRecord.GetNewCapooRecord().newCapoos);
            // Reloading MainScene and reopening shows the mark stays cleared, because it is read
            // back from storage.
            Load();
            Open();
            Assert.Equal("hide_all", Talk(0));
        }

        [Fact]
        public void DebugModeRightClicksCycleThePreview()
        {
            S.debugMode = true;
            Open();
            var steps = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                Click(Nodes[1].mainButton, Button.Right);
                Run(0.1f);
                // Checks the question icon first, then a missing preview, then the dark fill, so
                // each step reads as exactly one of four states.
                steps.Add(On(Nodes[1].questionIconObject) ? "question" : Preview(1) == null ? "none" : Dark(1) ? "dark" : "normal");
            }
            // Five right clicks in debug mode go round a cycle of four and come back to the
            // question icon.
            Assert.Equal("question dark normal none question", string.Join(" ", steps));
        }

        /// <summary>
        /// Sends a left-button event to the character's window at (x, 100), then runs 0.06 seconds
        /// of frames.
        /// </summary>
        static void Drag(CapooController c, string e, int x) { TestHost.Mouse(c.cameraController, e, System.Windows.Forms.MouseButtons.Left, x, 100); Run(0.06f); }

        static void Receives(string id)
        {
            var receive = S.receiveHintController;
            Until(() => receive.thisCamera.IsRender() && On(receive.confirmButton));
            // While the drawn character shows, the entrance button is disabled and the first child
            // under charPos carries the drawn id as its name.
            Assert.Equal((false, id), (Entrance.mainUIButton.interactable, receive.charPos.GetChild(0).name));
        }

        [Fact]
        public void Job3_TwoCharactersDraggedTogetherWithACouponDrawANewOne()
        {
            var receive = S.receiveHintController;
            var coupons = new[] { Entrance.couponNumberAnimPlayer, Menu.view.couponNumberAnimPlayer };
            // Waits until both coupon counters and the countdown are on; the countdown text reads
            // "30".
            Until(() => coupons.All(On) && On(Collection.countBackwardsDisplayObject));
            Assert.Equal("30", Collection.CountBackwardsTime.text);
            Open();
            var a = Place(0);
            var b = Place(0);
            Click(Menu.view.closeMenuButton);
            // Pushes b's window out by 400 and back past its start by 400, which brings it onto a
            // and makes the pair a draw.
            Drag(b, "MouseDown", 100);
            Drag(b, "MouseMove", 500);
            Drag(b, "MouseMove", 100 - 400);
            // One pre-collection entry appears and both characters play the merge effect before
            // the button is released.
            Until(() => S.characterPreCollections.Count == 1);
            Assert.Equal(("merge", "merge"), (a.capooView.specialEffectAnimation.AnimationName, b.capooView.specialEffectAnimation.AnimationName));
            Drag(b, "MouseUp", 100);
            // Releasing draws capoo_002, which is also added to the list of new characters.
            Assert.Equal("capoo_002", S.characterPreCollections[0].collectID);
            Assert.Contains("capoo_002", LocalDataRecord.GetNewCapooRecord().newCapoos);
            Receives("capoo_002");
            // Both coupon counters hide after the draw, gacha_count drops to 0 and the countdown
            // shows again.
            Until(() => !coupons.Any(On));
            Assert.True(WebApiManager.Instance.appInfo.appUserInfo.gacha_count == 0 && On(Collection.countBackwardsDisplayObject));

            // A second draw while the first shows.
            S.characterPreCollections.Add(new CharacterPreCollection { collectID = "capoo_003" });
            // Confirming the first draw closes its window and re-enables the entrance button
            // before the queued second draw shows.
            Click(receive.confirmButton);
            Assert.Equal((false, true), (receive.thisCamera.IsRender(), Entrance.mainUIButton.interactable));
            Receives("capoo_003");
            Click(receive.confirmButton);
            Run(0.1f);
            // Once the last draw is confirmed the window stays closed and the pre-collection list
            // is empty.
            Assert.Equal((false, true, 0), (receive.thisCamera.IsRender(), Entrance.mainUIButton.interactable, S.characterPreCollections.Count));
            NoErrors();
        }

        /// <summary>
        /// Cases give the coupon count, whether a character remains to unlock, and whether the
        /// countdown should show.
        /// </summary>
        [Theory]
        [InlineData(0, true, true)]
        [InlineData(4, true, true)]
        [InlineData(5, true, false)]
        [InlineData(1, false, false)]
        public void CountdownShowsWhileACouponCanStillBeEarned(int coupons, bool unlocked, bool shown)
        {
            // Stopping every coroutine on the controller leaves the CountBackwards started below
            // as the only one running.
            S.StopAllCoroutines();
            WebApiManager.Instance.appInfo.appUserInfo.gacha_count = coupons;
            // Marking every character acquired leaves nothing to unlock, so even with 1 coupon the
            // countdown stays hidden.
            if (!unlocked) WebApiManager.Instance.collection.characterCollections.ForEach(c => c.acquired = true);
            S.StartCoroutine(S.collectionController.CountBackwards(2));
            Assert.Equal((shown, shown), (On(Collection.countBackwardsDisplayObject), S.isGameTimeDisplayCounting));
            if (!shown) return;
            // Starting from 2 minutes, each step checks the text and which label shows, plural for
            // 2 and singular for 1 and 0, then runs just over a minute.
            foreach (var (minutes, plural) in new[] { ("2", true), ("1", false), ("0", false) })
            {
                Assert.Equal((minutes, plural, !plural), (Collection.CountBackwardsTime.text, On(Collection.CountBackwardsMins), On(Collection.CountBackwardsMin)));
                Run(60.01f);
            }
            // After the third minute the controller reports that the countdown has stopped.
            Assert.False(S.isGameTimeDisplayCounting);
        }

        [Fact]
        public void Job4_SettingsVolumesLanguageWebsiteCreditsManualAndQuit()
        {
            Open(true);
            Assert.True(On(Menu.view.systemSettingTab) && !On(Menu.view.collectionTab));
            // One lower click on BGM and two on sound, from the 100 they start at, give 90% and
            // 80%.
            Click(Settings.BgmLowerButton);
            Click(Settings.SoundLowerButton);
            Click(Settings.SoundLowerButton);
            Assert.Equal(("90%", "80%"), (Settings.bgmVolumeText.text, Settings.soundVolumeText.text));
            // Both volumes become the percentage times 0.01, and the saved setting holds the same
            // numbers.
            Assert.Equal((90 * 0.01f, 80 * 0.01f), (SoundManager.Instance.Bgm.volume, SoundManager.Instance.SystemSound.volume));
            Assert.Equal((90, 80), (Saved.BgmVolumeSetting, Saved.SoundEffectVolumeSetting));

            var titles = new[] { Settings.screenSetTitleText, Settings.layerSetTitleText, Settings.displayLayerContentText, Settings.displayMenuEntranceLayerContentText };
            Assert.Equal(("English", "Screen", false, true), (Settings.languageSettingText.text, titles[0].text, On(Settings.languagePreviousButton), On(Settings.languageNextButton)));
            // Stepping from English to 繁體中文 stores zh_tw, hides the next arrow and shows the
            // previous one.
            Click(Settings.languageNextButton);
            Assert.Equal(("繁體中文", "zh_tw", true, false), (Settings.languageSettingText.text, Saved.languageSetting, On(Settings.languagePreviousButton), On(Settings.languageNextButton)));
            // The four setting titles switch language at once, without a reload.
            Assert.Equal(new[] { "螢幕設定", "顯示層次", "角色置頂", "選單按鈕置頂" }, titles.Select(t => t.text));

            Click(Settings.officialWebsiteButton);
            // Opening the website writes a log line that starts with "OpenURL: ", which the test
            // reads from logs.
            Assert.Contains(logs, l => l.StartsWith("OpenURL: "));
            Click(Settings.creditButton);
            Assert.True(On(Settings.creditView));
            Click(Settings.colseCreditViewButton);
            Assert.False(On(Settings.creditView));

            var manual = Settings.userManualController;
            Click(Settings.tutorialButton);
            Run(0.02f);
            Assert.True(On(manual));
            Assert.Equal("V." + Application.version, manual.view.clientVersionText.text);
            var pages = new List<int>();
            // Clicking next, next, previous, previous records which zh_tw page is active after
            // each click.
            foreach (var button in new[] { manual.view.nextButton, manual.view.nextButton, manual.view.previousButton, manual.view.previousButton })
            {
                Click(button);
                pages.Add(Array.FindIndex(manual.view.manualPages_zhtw, On));
            }
            // The repeated clicks leave the index at 1 and then at 0.
            Assert.Equal(new[] { 1, 1, 0, 0 }, pages);
            // With zh_tw chosen, no English manual page is active.
            Assert.DoesNotContain(manual.view.manualPages_en, On);
            Click(manual.view.closeButton);
            Assert.False(On(manual));

            var confirm = Settings.hintConfirmView;
            Click(Settings.shutdownButton);
            Run(0.02f);
            Assert.Equal(CommonUtility.GetDisplayText("QuitApplicationConfirmHint"), confirm.messageText.text);
            Click(confirm.cancelButton);
            // Cancel closes the confirm window without logging "Application.Quit"; confirm logs
            // it.
            Assert.False(On(confirm) || logs.Contains("Application.Quit"));
            Click(Settings.shutdownButton);
            Click(confirm.confirmButton);
            Assert.Contains("Application.Quit", logs);
            NoErrors();
        }

        /// <summary>
        /// Cases give the saved volume, the direction clicked, the expected result and which arrows
        /// stay shown.
        /// </summary>
        [Theory]
        [InlineData(100, true, 100, false, true)]
        [InlineData(90, true, 100, false, true)]
        [InlineData(50, true, 60, true, true)]
        [InlineData(10, false, 0, true, false)]
        [InlineData(0, false, 0, true, false)]
        public void VolumesStepBy10Within0To100AndArrowsHideAtTheEnds(int saved, bool up, int expected, bool higher, bool lower)
        {
            // Storing the volumes before Load makes the scene start from them; for example 90 up
            // gives 100, and 100 up stays 100.
            LocalDataRecord.SetLocalSystemSetting(new LocalSystemSetting { BgmVolumeSetting = saved, SoundEffectVolumeSetting = saved });
            Load();
            Open(true);
            Click(up ? Settings.BgmHigherButton : Settings.BgmLowerButton);
            Click(up ? Settings.SoundHigherButton : Settings.SoundLowerButton);
            // Both sliders move together, since every case clicks both buttons the same way.
            Assert.Equal((expected, expected), (Saved.BgmVolumeSetting, Saved.SoundEffectVolumeSetting));
            Assert.Equal((expected * 0.01f, expected * 0.01f), (SoundManager.Instance.Bgm.volume, SoundManager.Instance.CapooSoundVolume));
            // The higher arrow hides at 100 and the lower arrow hides at 0.
            Assert.Equal((higher, lower, higher, lower), (On(Settings.BgmHigherButton), On(Settings.BgmLowerButton), On(Settings.SoundHigherButton), On(Settings.SoundLowerButton)));
        }

        /// <summary>
        /// Cases give the toggle, the starting extendedScreenSetting, and the expected screen,
        /// layer and entrance settings after confirming.
        /// </summary>
        [Theory]
        [InlineData("left", 0, 1, false, false)]
        [InlineData("left", 1, 0, false, false)]
        [InlineData("right", 1, 2, false, false)]
        [InlineData("layer", 0, 0, true, false)]
        [InlineData("entrance", 0, 0, false, true)]
        public void ScreenAndDisplayTogglesAskThenSaveAndReloadMainScene(string toggle, int screen, int newScreen, bool layer, bool entrance)
        {
            LocalDataRecord.SetLocalSystemSetting(new LocalSystemSetting { extendedScreenSetting = screen, BgmVolumeSetting = 100, SoundEffectVolumeSetting = 100 });
            Load();
            Open(true);
            // Maps the case name to one of the four toggles; any other name picks the
            // entrance-layer toggle.
            var button = toggle == "left" ? Settings.screenSetLeftMainToggle : toggle == "right" ? Settings.screenSetRightMainToggle
                : toggle == "layer" ? Settings.displayLayerSetToggle : Settings.displayMenuEntranceLayerSetToggle;
            var confirm = Settings.hintConfirmView;
            Click(button);
            Run(0.02f);
            Assert.True(On(confirm));
            Assert.Equal(CommonUtility.GetDisplayText("AdjustMonitorDisplayHint"), confirm.messageText.text);
            Click(confirm.cancelButton);
            Assert.False(On(confirm));
            // Cancelling the confirm must leave the stored screen setting as it was.
            Assert.Equal(screen, Saved.extendedScreenSetting);
            Click(button);
            // Confirming reloads MainScene, which the test detects when
            // MainSystemController.Instance becomes a different object.
            var before = S;
            Click(confirm.confirmButton);
            Until(() => S != before);
            // From 0 the left toggle gives 1 and from 1 it gives 0; the right toggle gives 2 from
            // 1.
            Assert.Equal((newScreen, layer, entrance), (Saved.extendedScreenSetting, Saved.displayLayerSetting, Saved.displayMenuEntranceLayerSetting));
            Until(() => Entrance.cameraController.IsRender());
            // After the reload, a summoned character's window is TopMost only when the layer
            // setting is on, and the entrance window only when the entrance setting is on.
            Assert.Equal((layer, entrance), (TestHost.Form(TestHost.Summon().cameraController).TopMost, TestHost.Form(Entrance.cameraController).TopMost));
        }

        [Fact]
        public void Job5_ServerErrorInMainSceneShowsTheErrorWindowWhoseConfirmQuits()
        {
            var error = S.errorHandleHintController;
            // The error window is hidden before anything fails.
            Assert.False(error.cameraController.IsRender());
            // The game server refuses a blank token: 10006, "account auth fail".
            LocalDataRecord.SetLoginTokenRecordInfo(" ");
            Click(Entrance.mainButton, Button.Right);
            Until(() => error.cameraController.IsRender());
            Assert.Equal(CommonUtility.GetDisplayText("RepeatedlyLoggedInHint"), error.hintSimpleView.messageText.text);
            // Quit is logged only once the error window's confirm is clicked.
            Assert.DoesNotContain("Application.Quit", logs);
            Click(error.hintSimpleView.confirmButton);
            Assert.Contains("Application.Quit", logs);
        }

        /// <summary>
        /// Cases give the error body, the expected hint key and the suffix shown after it.
        /// </summary>
        [Theory]
        [InlineData(null, "NetworkAbnormalHint", "")]
        [InlineData("{\"error_code\":\"10006\"}", "RepeatedlyLoggedInHint", "\r\n[10006]")]
        [InlineData("{\"error_code\":\"10007\"}", "RepeatedlyLoggedInHint", "\r\n[10007]")]
        [InlineData("{\"error_code\":\"10006\",\"message\":\"account auth fail\"}", "RepeatedlyLoggedInHint", "")]
        [InlineData("{\"error_code\":\"404\"}", "AccountServerErrorCommonHint", "\r\n[404]")]
        public void ErrorWindowHintFollowsTheErrorCode(string body, string hint, string code)
        {
            // Reads the private static provider field of WebAPI by reflection so an error can be
            // fed straight to its OnError.
            var provider = (WebAPI.DefaultProvider)typeof(WebAPI).GetField("provider", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            provider.OnError(new WebAPI.Error("401"), 401, body);
            Assert.True(S.errorHandleHintController.cameraController.IsRender());
            // For body {"error_code":"10007"} the text must be the RepeatedlyLoggedInHint text
            // plus "\r\n[10007]"; with a message field or with no body, no suffix is added.
            Assert.Equal(CommonUtility.GetDisplayText(hint) + code, S.errorHandleHintController.hintSimpleView.messageText.text);
        }
    }
}
