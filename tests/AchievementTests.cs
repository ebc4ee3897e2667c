/*
 * Checks achievement counting and analytics in MainScene. The constructor starts the test server,
 * loads the tables, logs in, parks the cursor at (0, 0) and loads the scene under a random
 * account. Because xUnit builds a new instance per test, each test starts from zero counts. Do
 * makes a summoned character act through mouse events, cursor moves, direct calls or a coroutine.
 * The tests then compare the count in AchievementRecord with the last GameAnalytics design event
 * and with the data read back from LocalDataRecord, and also cover the unlock icon, its hint, the
 * share link and the pages logged on load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Text;
using GameAnalyticsSDK;
using Newtonsoft.Json.Linq;
using NORNERIO.Table;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Forms = System.Windows.Forms;
using Random = UnityEngine.Random;

namespace Tests
{
    /// <summary>Issue 9: achievements and analytics, in MainScene behind the login.</summary>
    public class AchievementTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly string account = Guid.NewGuid().ToString("N");
        static AchievementRecord Record { get { return AchievementRecord.Instance; } }
        static GenerateCapooController Generate { get { return GenerateCapooController.Instance; } }
        static CapooController Template { get { return Generate.capooPrefab.GetComponent<CapooController>(); } }
        /// <summary>
        /// This is the achievement site's address, from the first Dev row of the app settings
        /// table; the copied share link must start with it.
        /// </summary>
        static string Url { get { return TableManager.Instance.appsettingsTable.Dev[0].ArchieveUrl; } }

        public AchievementTests()
        {
            TestHost.EnsureServer();
            TestHost.LoadTables();
            TestHost.LoggedIn();
            Forms.Cursor.Position = new Point(0, 0);
            Load(account);
        }

        static void Load(string id, string type = null, long saved = 0)
        {
            // A seeded count is written before LoadScene, as the default set with one type
            // replaced. The unlock test expects saved + add afterwards, so the scene reads this
            // count in. Design events are cleared after the load, so that a test sees only the
            // events it causes.
            TestHost.Account(id);
            if (type != null)
            {
                var counts = LocalDataRecord.ReturnDefaultAchievement().achievements;
                counts[type] = saved;
                LocalDataRecord.SetAchievementData(counts);
            }
            TestHost.LoadScene("MainScene");
            GameAnalytics.DesignEvents.Clear();
        }

        static long Count(string type) { return (long)Record.localAchievement.achievements[type]; }
        static void Run(float seconds) { EngineLoop.RunFor(seconds, 0.02f); }

        static PointerEventData LeftClick { get { return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }; } }

        static void Do(string action)
        {
            var c = TestHost.Summon();
            switch (action)
            {
                case "throw":
                    // This is a drag: press, move by (100, -200) then by (110, 80), and release,
                    // with short runs between so the motion spans time. The wait for idle lets the
                    // throw finish before the counts are read.
                    TestHost.Mouse(c.cameraController, "MouseDown", Forms.MouseButtons.Left);
                    Run(0.06f);
                    TestHost.Mouse(c.cameraController, "MouseMove", Forms.MouseButtons.Left, 100, -200);
                    Run(0.06f);
                    TestHost.Mouse(c.cameraController, "MouseMove", Forms.MouseButtons.Left, 110, 80);
                    Run(0.04f);
                    TestHost.Mouse(c.cameraController, "MouseUp", Forms.MouseButtons.Left);
                    Assert.True(EngineLoop.RunUntil(() => c.status == CapooStatus.idle, 0.02f, 5000));
                    break;
                case "touch":
                    // The cursor rests 100 pixels right of and below the character window's Left
                    // and Top for 1.1 seconds, then goes back to (0, 0), so the touch is counted
                    // once.
                    Forms.Cursor.Position = new Point(c.cameraController.Left + 100, c.cameraController.Top + 100);
                    Run(1.1f);
                    Forms.Cursor.Position = new Point(0, 0);
                    break;
                case "feed": c.OnFeed(LeftClick); break;
                case "clean": c.OnCleanPoo(LeftClick); break;
                case "swoop": c.StartCoroutine(c.StartJump()); break;
                case "walk":
                    // Moving by (30, 40) covers a distance of 50 (a 3-4-5 triangle), which is the
                    // WalkDistance the test expects.
                    c.StartRecordDistance(0);
                    c.transform.position += new UnityEngine.Vector3(30, 40, 0);
                    c.capooMove.DistanceUpdate();
                    c.capooMove.EndRecord();
                    break;
                case "stack":
                    // A second character is dragged by (100, -100) and let go, and the wait ends
                    // once it reaches the stack state.
                    var b = TestHost.Summon("capoo_002");
                    TestHost.Mouse(b.cameraController, "MouseDown", Forms.MouseButtons.Left);
                    Run(0.04f);
                    TestHost.Mouse(b.cameraController, "MouseMove", Forms.MouseButtons.Left, 100, -100);
                    Run(0.1f);
                    TestHost.Mouse(b.cameraController, "MouseUp", Forms.MouseButtons.Left);
                    Assert.True(EngineLoop.RunUntil(() => b.status == CapooStatus.stack, 0.02f, 3000));
                    break;
                default:
                    // Seeds from 1 up are tried until Random.Range picks the requested dizzy name.
                    // The same seed is then set again just before DoDizzy, so a first draw made
                    // the same way picks that name. action must be one of those names, or the
                    // search never ends.
                    var names = CapooActionHelper.GetByKey("dizzy");
                    int seed = 0;
                    do Random.InitState(++seed); while (names[Random.Range(0, names.Count)] != action);
                    c.Stop();
                    c.status = CapooStatus.dizzy;
                    Random.InitState(seed);
                    Assert.True(TestHost.Run(c.DoDizzy()));
                    break;
            }
        }

        [Theory]
        [InlineData("throw", "Drag Roll FlyDistance")]
        [InlineData("touch", "Touch")]
        [InlineData("feed", "Feed")]
        [InlineData("clean", "Clean_poo")]
        [InlineData("swoop", "Swoop")]
        [InlineData("walk", "WalkDistance")]
        [InlineData("dizzy_dizzy", "Collision Dizzy")]
        [InlineData("dizzy_soul", "Collision Ghost")]
        [InlineData("stack", "Drag FlyDistance Stack Capoo_stack")]
        public void Job1_WhatACharacterDoesAddsToItsTypeAndSendsTheTotal(string action, string types)
        {
            Do(action);
            // Every distinct achievement type is checked. A type not listed for the action must
            // stay 0. WalkDistance must be 50, FlyDistance must be above 0 and any other listed
            // type must be 1, and the last design event and the saved data must hold the same
            // total.
            var counted = types.Split(' ');
            foreach (var row in TableManager.Instance.achievementnamesTable.Select(r => r.type).Distinct())
            {
                if (!counted.Contains(row)) { Assert.Equal(0, Count(row)); continue; }
                if (row == "WalkDistance") Assert.Equal(50, Count(row));
                else if (row == "FlyDistance") Assert.True(Count(row) > 0);
                else Assert.Equal(1, Count(row));
                Assert.Equal((float)Count(row), GameAnalytics.DesignEvents.Last(e => e.Key == "Achievement:" + row).Value);
                Assert.Equal(Count(row), (long)LocalDataRecord.RefreshAchievementData().achievements[row]);
            }
        }

        [Fact]
        public void Job1_OnlyAHigherStackAddsToTheHighestStack()
        {
            var a = TestHost.Summon();
            var b = TestHost.Summon("capoo_002");
            var c = TestHost.Summon("capoo_003");
            // Stacking b on a counts 1, and stacking c on a adds nothing. Only c on b, which sits
            // on a, raises the count.
            b.OnStackUp(a);
            a.OnStacked(b);
            Assert.Equal(1, Count("Capoo_stack"));
            c.OnStackUp(a);
            Assert.Equal(1, Count("Capoo_stack"));
            c.OnStackUp(b);
            Assert.True(Count("Capoo_stack") > 1);
        }

        [Fact]
        public void Job1_AnAnimationsFirstPlaySeedsItsOwnEntry()
        {
            var c = TestHost.Summon();
            Forms.Cursor.Position = new Point(c.cameraController.Left + 100, c.cameraController.Top + 100);
            // The first hit animation sets its count to 1 without sending a design event. The
            // second, after the character is idle again, sends a single event holding 2.
            TestHost.Mouse(c.cameraController, "MouseClick", Forms.MouseButtons.Right);
            Assert.Equal(1, Count(c.hitAnimation));
            Assert.DoesNotContain(GameAnalytics.DesignEvents, e => e.Key == "Achievement:" + c.hitAnimation);
            Assert.True(EngineLoop.RunUntil(() => c.status == CapooStatus.idle, 0.02f, 3000));
            TestHost.Mouse(c.cameraController, "MouseClick", Forms.MouseButtons.Right);
            Forms.Cursor.Position = new Point(0, 0);
            Assert.Equal(2, Count(c.hitAnimation));
            Assert.Equal(2f, GameAnalytics.DesignEvents.Single(e => e.Key == "Achievement:" + c.hitAnimation).Value);
        }

        [Fact]
        public void Job1_CountsAreKeptPerAccountAcrossARestart()
        {
            // SetAchievement goes through the prefab's CapooController. Counts for the other
            // account start at 0, and adding to them leaves the first account's 3 unchanged. After
            // four loads there must still be exactly one AnalyticsController.
            Template.SetAchievement("Feed", 3);
            Load(account);
            Assert.Equal(3, Count("Feed"));
            Load("another " + account);
            Assert.Equal(0, Count("Feed"));
            Template.SetAchievement("Feed", 1);
            Load(account);
            Assert.Equal(3, Count("Feed"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AnalyticsController>());
            Assert.True(GameAnalytics.Initialized);
        }

        [Theory]
        [InlineData(0, 999, false)]
        [InlineData(0, 1000, true)]
        [InlineData(0, 1500, true)]
        [InlineData(999, 1, true)]
        [InlineData(1000, 500, false)]
        [InlineData(1500, 10000, true)]
        public void UnlockShowsTheIconOnlyWhenACountNewlyReachesAnUnlockNumber(long saved, int add, bool shown)
        {
            // The rows put an unlock number at 1000: a count of 999 stays short, 999 + 1 reaches
            // it, and 1000 + 500 reaches no new one, while 1500 + 10000 passes at least one more.
            Load(account, "WalkDistance", saved);
            Template.SetAchievement("WalkDistance", add);
            Assert.Equal(saved + add, (long)LocalDataRecord.RefreshAchievementData().achievements["WalkDistance"]);
            Assert.Equal(shown, Record.achievementIcon.cameraController.IsRender());
        }

        [Fact]
        public void Job2_UnlockShowsTheIconThenItsHintWithShareLinks()
        {
            LocalDataRecord.SetLanguageSetting("zh_tw");
            MainSystemController.Instance.DisplayMainMenu(true);
            var icon = Record.achievementIcon;
            var hint = Record.achievementHint;
            Template.SetAchievement("Drag", 1);
            // The icon plays its start animation, then within the wait shows its stand animation
            // and the hint button. A right click on that button is ignored, while a left click
            // hides the icon and the main menu and opens the hint.
            Assert.True(icon.cameraController.IsRender());
            Assert.True(icon.startAnim.gameObject.activeSelf && icon.startAnim.renderer.enabled);
            Assert.True(EngineLoop.RunUntil(() => icon.openAchievementHintButton.gameObject.activeSelf, 0.02f, 3000));
            Assert.False(icon.startAnim.gameObject.activeSelf);
            Assert.True(icon.standAnim.renderer.enabled);
            TestHost.Click(icon.openAchievementHintButton, Forms.MouseButtons.Right);
            Assert.True(icon.cameraController.IsRender());
            TestHost.Click(icon.openAchievementHintButton);
            Assert.False(icon.cameraController.IsRender() || MainSystemController.Instance.mainMenuController.cameraController.IsRender());
            Assert.True(hint.cameraController.IsRender());
            Assert.Equal("start", hint.emblemAnimation.AnimationName);
            Run(1.04f);
            Assert.Equal("stand", hint.emblemAnimation.AnimationName);
            Assert.True(hint.background.activeSelf);
            Assert.Equal(ConstStringHelper.GetByID("NewAchievementCongratulations").zh_tw, hint.view.messageText.text);
            Assert.Equal(ConstStringHelper.GetByID("AchievementCopyURL").zh_tw, hint.view.copyLinkText.text);

            TestHost.Click(hint.view.copyLinkButton);
            var link = GUIUtility.systemCopyBuffer;
            Assert.StartsWith(Url + "?lang=tw&jwt=", link);
            // The payload of the JWT at the link's end is the second dot-separated part from the
            // end, since the URL before it may hold dots. The base64url text is turned back into
            // base64 and padded with '=' to a multiple of 4, so a 10-character part becomes 12
            // with two '='.
            var part = link.Split('.').Reverse().ElementAt(1).Replace('-', '+').Replace('_', '/');
            var payload = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(part.PadRight((part.Length + 3) / 4 * 4, '='))));
            Assert.Equal(account, (string)payload["account"]);
            Assert.Equal(1, (int)payload["achievements"]["Drag"]);
            var opened = new List<string>();
            // OpenURL is seen through the log: the hint's direct button and the settings website
            // button must each open the copied link, two opens in all.
            Application.LogCallback log = (m, s, t) => opened.Add(m);
            Application.logMessageReceived += log;
            TestHost.Click(hint.view.achievementDirectButton);
            var menu = MainSystemController.Instance.mainMenuController;
            ExecuteEvents.Execute(menu.view.systemSettingTabButton.gameObject, LeftClick, ExecuteEvents.pointerClickHandler);
            Run(0.04f);
            ExecuteEvents.Execute(menu.systemSettingController.view.achievementWebsiteButton.gameObject, LeftClick, ExecuteEvents.pointerClickHandler);
            Application.logMessageReceived -= log;
            Assert.Equal(new[] { "OpenURL: " + link, "OpenURL: " + link }, opened.Where(m => m.StartsWith("OpenURL")));
            TestHost.Click(hint.view.closeButton);
            Assert.False(hint.cameraController.IsRender() || hint.background.activeSelf);
        }

        [Fact]
        public void Job3_AchievementWebBuilds13PagesFromItsTextAssetsAndLogsThem()
        {
            var logs = new List<string>();
            Application.LogCallback log = (m, s, t) => logs.Add(m);
            Application.logMessageReceived += log;
            Load(account);
            Application.logMessageReceived -= log;
            // Loading logs the page data once, as the only message starting with [{"desc". It must
            // hold 13 pages whose emblems are numbered 1 to 65 in order, with unlock numbers in
            // the table's order.
            var pages = JArray.Parse(logs.Single(m => m.StartsWith("[{\"desc\"")));
            Assert.Equal(13, pages.Count);
            Assert.Equal("Dragger", (string)pages[2]["desc"]["en"]);
            Assert.Equal("拖曳角色", (string)pages[2]["method"]["tw"]);
            var emblems = pages.SelectMany(p => p["emblem_data"]).ToList();
            Assert.Equal(Enumerable.Range(1, 65), emblems.Select(e => (int)e["id"]));
            Assert.Equal(TableManager.Instance.achievementnamesTable.Select(r => (int)r.unlock_number), emblems.Select(e => (int)e["unlock_number"]));
            Assert.Equal("emblem_03_1", (string)emblems[10]["icon"]);
            Assert.Equal("font_emblem_13_5_tw", (string)emblems[64]["font"]["tw"]);
        }
    }
}
