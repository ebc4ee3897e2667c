/*
 * Walks the tutorial scene as a logged-in user who has not finished it, driving it through Windows
 * Forms mouse events raised on the character and menu windows. Each test waits for a numbered
 * phase with AtPhase, acts through Click or DragInto, and then checks windows, buttons, characters
 * and saved records. Every error or exception logged during a test is collected and must stay
 * empty. The tutorial-done record is set to false before the scene loads, so the scene starts from
 * phase 0 for each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AK.UI;
using DesktopMascotMaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Forms = System.Windows.Forms;

namespace Tests
{
    /// <summary>Issue 10: the tutorial scene, tried behind the login by a user who has not done it yet.</summary>
    public class TutorialTests : IDisposable
    {
        /// <summary>
        /// Filled by OnLog from the engine's static log event; the tests assert it is empty.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// Read through the singleton each time, so these always point at the scene that is
        /// currently loaded.
        /// </summary>
        static MainSystemControllerTutorial S { get { return MainSystemControllerTutorial.Instance; } }
        static MainMenuControllerTutorial Menu { get { return S.mainMenuController; } }
        static CharacterCollectionNodeViewTutorial[] Nodes { get { return S.collectionController.view.collectionNodes; } }

        public TutorialTests()
        {
            TestHost.EnsureServer();
            TestHost.LoadTables();
            TestHost.LoggedIn();
            // Must come after LoggedIn, which marks the tutorial as done.
            LocalDataRecord.SetTutorialDoneInfo(false);
            // Subscribed before the scene loads, so errors raised while the scene starts are
            // caught as well.
            Application.logMessageReceived += OnLog;
            TestHost.LoadScene("TutorialScene");
        }

        /// <summary>
        /// The log event is static; without unsubscribing, later tests would keep adding to this
        /// instance's list.
        /// </summary>
        public void Dispose() { Application.logMessageReceived -= OnLog; }

        void OnLog(string text, string stack, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) errors.Add(text + stack);
        }

        /// <summary>
        /// Only a right button maps to a right click; every other input button is sent as a left
        /// click.
        /// </summary>
        static void Click(UIPointerEventHandler button, PointerEventData.InputButton mouse = PointerEventData.InputButton.Left)
        {
            TestHost.Click(button, mouse == PointerEventData.InputButton.Right ? Forms.MouseButtons.Right : Forms.MouseButtons.Left);
        }

        static CapooControllerTutorial[] Capoos()
        {
            return GenerateCapooControllerTutorial.Instance.capooParent.GetComponentsInChildren<CapooControllerTutorial>();
        }

        /// <summary>Waits for the phase; a phase that waits for the player shows its dialog and its hint.</summary>
        static void AtPhase(int phase, bool waits = true)
        {
            // Steps 0.02 s frames for up to 15 s until the phase is reached and its dialog window
            // renders. On failure the message names the phase actually reached.
            Assert.True(EngineLoop.RunUntil(() => S.tutorialPhase == phase && S.dialogController.cameraController.IsRender(), 0.02f, 15000), "phase " + S.tutorialPhase);
            Assert.Equal(CommonUtility.GetDisplayText("TutorialDialog" + phase), S.dialogController.mainText.text);
            // The hint window must render only in phases that wait for the player, and it must be
            // hidden in the others.
            Assert.Equal(waits, S.hintController.cameraController.IsRender());
            if (waits) Assert.Equal(CommonUtility.GetDisplayText("TutorialHint" + phase), S.hintController.mainText.text);
        }

        /// <summary>Drags a's window off b, back onto it, and lets go.</summary>
        static void DragInto(CapooControllerTutorial a, CapooControllerTutorial b)
        {
            // Pressing at (50, 50) and moving 300 px right starts a drag. The second move then
            // puts the pressed point over b: if a.Left is 100 and b.Left is 400, x becomes 50 +
            // 300 = 350.
            var w = a.cameraController;
            TestHost.Mouse(w, "MouseDown", Forms.MouseButtons.Left, 50, 50);
            EngineLoop.RunFor(0.1f);
            TestHost.Mouse(w, "MouseMove", Forms.MouseButtons.Left, 350, 50);
            EngineLoop.RunFor(0.1f);
            Assert.Equal(CapooStatus.drag, a.status);
            TestHost.Mouse(w, "MouseMove", Forms.MouseButtons.Left, 50 + b.cameraController.Left - w.Left, 50 + b.cameraController.Top - w.Top);
            EngineLoop.RunFor(0.1f);
            TestHost.Mouse(w, "MouseUp", Forms.MouseButtons.Left, 50, 50);
            EngineLoop.RunFor(0.1f);
        }

        /// <summary>Two characters placed from the collection, each by a click on the first node (phases 2 and 3).</summary>
        static void PlaceTwo()
        {
            AtPhase(2);
            // The node's button becomes active only after a few frames, so clicking earlier would
            // miss it.
            Assert.True(EngineLoop.RunUntil(() => Nodes[0].mainButton.gameObject.activeInHierarchy, 0.02f, 5000));
            Click(Nodes[0].mainButton);
            Assert.Single(Capoos());
            AtPhase(3);
            Click(Nodes[0].mainButton);
            AtPhase(4);
            Assert.Equal(2, Capoos().Length);
            // Callers drag the characters, which needs both of them standing idle first.
            Assert.True(EngineLoop.RunUntil(() => Capoos().All(c => c.status == CapooStatus.idle), 0.02f, 5000));
        }

        [Fact]
        public void NewUserWalksTheTutorialIntoMainScene()
        {
            // Phases 0 and 1 advance on their own. In phase 0 only the menu entrance shows, and in
            // phase 1 the menu replaces it.
            AtPhase(0, false);
            Assert.False(Menu.cameraController.IsRender());
            Assert.True(S.mainMenuEntranceController.cameraController.IsRender());
            AtPhase(1, false);
            Assert.True(Menu.cameraController.IsRender());
            Assert.False(S.mainMenuEntranceController.cameraController.IsRender());
            PlaceTwo();
            var capoos = Capoos();
            var area = Forms.Screen.PrimaryScreen.WorkingArea;
            // Each window is centred vertically in the working area: with Y 0, height 1040 and a
            // 300 px form, Top is (1040 - 300) / 2 = 370.
            Assert.All(capoos, c => Assert.Equal(area.Y + (area.Height - c.cameraController.MascotFormSize.Height) / 2, c.cameraController.Top));
            Assert.All(capoos, c => Assert.True(c.mouse.gameObject.activeSelf));

            // Merging the two characters uses up the one gacha coupon, marks the second collection
            // entry as acquired, locks the entrance and hides both characters' mouse objects.
            DragInto(capoos[0], capoos[1]);
            AtPhase(5);
            var receive = S.receiveHintController;
            Assert.True(receive.thisCamera.IsRender());
            Assert.Equal(0, S.tutorialAppUserInfo.gacha_count);
            Assert.True(S.tutorialCollectionData[1].acquired);
            Assert.False(S.mainMenuEntranceController.mainUIButton.interactable);
            Assert.All(capoos, c => Assert.False(c.mouse.gameObject.activeSelf));
            // The confirm button shows only after the received character has been placed under
            // charPos.
            Assert.True(EngineLoop.RunUntil(() => receive.confirmButton.gameObject.activeInHierarchy, 0.02f, 5000));
            Assert.Equal(1, receive.charPos.childCount);
            Click(receive.confirmButton);
            Assert.False(receive.thisCamera.IsRender());
            Assert.True(S.mainMenuEntranceController.mainUIButton.interactable);

            AtPhase(6, false);
            // The talk renderer of the second node's character must be showing, and that entry is
            // no longer flagged as new.
            var bubble = Nodes[1].transform.Find("capoo_002(Clone)/Spine GameObject (char_talk)").GetComponent<MeshRenderer>();
            Assert.True(bubble.enabled);
            Assert.False(S.tutorialCollectionData[1].isNewGain);
            AtPhase(7);
            // Clearing all removes every character, disables the clear-all button and hides the
            // first node's summoned mark.
            Click(S.collectionController.view.allClearButton);
            Assert.Empty(Capoos());
            Assert.False(S.collectionController.view.allClearUIButton.interactable);
            Assert.False(Nodes[0].summonedBackground.activeSelf);

            // The test goes straight from phase 7 to 9 by waiting, with no action of its own in
            // between.
            AtPhase(9);
            Click(S.hintController.confirmButton);
            Assert.False(S.hintController.cameraController.IsRender());
            Click(Menu.view.systemSettingTabButton);
            Assert.True(Menu.view.systemSettingTab.activeSelf);
            AtPhase(12);
            var settings = Menu.systemSettingController.view;
            Click(settings.tutorialButton);
            Assert.True(settings.userManualController.gameObject.activeInHierarchy);
            AtPhase(13);
            Assert.False(Menu.tutorialDoneView.activeSelf);
            Click(Menu.tutorialCloseButton);
            AtPhase(14, false);
            Assert.True(Menu.tutorialDoneView.activeSelf);
            // Reaching the done view does not yet save the tutorial as done; only the confirm
            // click below saves it.
            Assert.False(LocalDataRecord.RefreshTutorialDoneInfo().tutorialIsDone);
            Assert.Empty(errors);

            Click(Menu.tutorialDoneConfirmButton);
            // One frame is enough for the scene switch to take effect.
            EngineLoop.Step(0.02f);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Assert.True(LocalDataRecord.RefreshTutorialDoneInfo().tutorialIsDone);
        }

        /// <summary>The closed menu opens again from its entrance by a right click only, on its collection tab.</summary>
        [Theory]
        [InlineData(PointerEventData.InputButton.Left, false)]
        [InlineData(PointerEventData.InputButton.Right, true)]
        public void EntranceOpensTheMenuOnRightClick(PointerEventData.InputButton mouse, bool opens)
        {
            // Switches to the settings tab before closing, so the tab the menu reopens on can be
            // told apart.
            AtPhase(2);
            Click(Menu.view.systemSettingTabButton);
            Click(Menu.view.closeMenuButton);
            Assert.False(Menu.cameraController.IsRender());
            Assert.True(S.mainMenuEntranceController.cameraController.IsRender());
            Click(S.mainMenuEntranceController.mainButton, mouse);
            // Runs 0.6 s so that any opening animation has time to finish before the window is
            // checked.
            EngineLoop.RunFor(0.6f);
            Assert.Equal(opens, Menu.cameraController.IsRender());
            Assert.Equal(opens, Menu.view.collectionTab.activeSelf);
            // When the menu stays closed, the settings tab chosen before closing is still the
            // active one.
            Assert.Equal(!opens, Menu.view.systemSettingTab.activeSelf);
            Assert.Equal(2, S.tutorialPhase);
        }

        /// <summary>After a throw, a quick press and release drops a character with none of the throw's speed.</summary>
        [Fact]
        public void QuickPressAfterAThrowDropsWithNoSpeed()
        {
            AtPhase(1, false);
            PlaceTwo();
            var c = Capoos()[0];
            var w = c.cameraController;
            // A move to (0, 0) within about 0.04 s after the press is released as a throw, which
            // leaves the character with sideways speed.
            TestHost.Mouse(w, "MouseDown", Forms.MouseButtons.Left, 50, 50);
            EngineLoop.RunFor(0.1f);
            TestHost.Mouse(w, "MouseMove", Forms.MouseButtons.Left, 0, 0);
            EngineLoop.RunFor(0.04f, 0.02f);
            TestHost.Mouse(w, "MouseUp", Forms.MouseButtons.Left, 0, 0);
            EngineLoop.Step(0.02f);
            Assert.NotEqual(0f, c.characterRigidbody.velocity.x);
            Assert.True(EngineLoop.RunUntil(() => c.status == CapooStatus.idle, 0.02f, 5000));
            // Press and release in consecutive frames. The character must fall with zero x
            // velocity, so nothing of the earlier throw carries over.
            TestHost.Mouse(w, "MouseDown", Forms.MouseButtons.Left, 50, 50);
            EngineLoop.Step(0.02f);
            TestHost.Mouse(w, "MouseUp", Forms.MouseButtons.Left, 50, 50);
            EngineLoop.Step(0.02f);
            Assert.Equal((CapooStatus.fall, 0f), (c.status, c.characterRigidbody.velocity.x));
        }

        /// <summary>From phase 4 with two characters placed, each click (or drag) in a phase that does not wait for it does nothing.</summary>
        [Theory]
        [InlineData("summon", 0)]
        [InlineData("summon", 4)]
        [InlineData("summon", 7)]
        [InlineData("clearAll", 4)]
        [InlineData("clearAll", 9)]
        [InlineData("settings", 4)]
        [InlineData("settings", 12)]
        [InlineData("manual", 9)]
        [InlineData("manual", 13)]
        [InlineData("close", 2)]
        [InlineData("close", 12)]
        [InlineData("merge", 3)]
        [InlineData("merge", 5)]
        [InlineData("done", 13)]
        public void ClickInAnotherPhaseDoesNothing(string what, int phase)
        {
            // Every case starts from phase 4 with two idle characters, which PlaceTwo asserts.
            AtPhase(1, false);
            PlaceTwo();
            // The manual's button is on the settings tab, whose buttons are wired when it first shows.
            if (what == "manual") { Click(Menu.view.systemSettingTabButton); EngineLoop.Step(0.02f); }
            // The settings tab click made for the manual case must not advance phase 4 either.
            Assert.Equal(4, S.tutorialPhase);
            // Forcing the phase directly puts each action in a phase that does not wait for it.
            S.tutorialPhase = phase;
            var settings = Menu.systemSettingController.view;
            switch (what)
            {
                case "summon": Click(Nodes[0].mainButton); break;
                case "clearAll": Click(S.collectionController.view.allClearButton); break;
                case "settings": Click(Menu.view.systemSettingTabButton); break;
                case "manual": Click(settings.tutorialButton); break;
                case "close": Click(Menu.tutorialCloseButton); break;
                case "merge": DragInto(Capoos()[0], Capoos()[1]); break;
                case "done": Click(Menu.tutorialDoneConfirmButton); break;
            }
            EngineLoop.RunFor(0.1f);
            Assert.Equal(phase, S.tutorialPhase);
            Assert.Equal(2, Capoos().Length);
            // A gacha count still at 1 shows that no merge reward was granted.
            Assert.Equal(1, S.tutorialAppUserInfo.gacha_count);
            Assert.False(S.receiveHintController.thisCamera.IsRender());
            Assert.False(Menu.tutorialDoneView.activeSelf);
            Assert.Equal("TutorialScene", SceneManager.GetActiveScene().name);
            Assert.False(LocalDataRecord.RefreshTutorialDoneInfo().tutorialIsDone);
            Assert.Empty(errors);
        }
    }
}
