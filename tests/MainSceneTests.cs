/*
 * Drives the characters that MainScene places on the desktop, each in its own window, through
 * summoning, random actions, dragging, throwing, stacking, hunger and clean-up, and then clearing.
 * The constructor logs in, puts the cursor at the origin so no window is hovered, loads MainScene
 * and sets both idle-time bounds on the shared GameParameter row to 100. Tests change that row
 * directly to force one behaviour, then step the engine frame by frame and compare world positions
 * with window positions. Limits and Follows hold the world-to-window rules, in which world y
 * points up while window Top counts down from the top of the screen.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DesktopMascotMaker;
using NORNERIO.Table;
using UnityEngine;
using Xunit;
using Forms = System.Windows.Forms;
using Random = UnityEngine.Random;
using static Tests.TestHost;

namespace Tests
{
    /// <summary>Issue 7: the characters on the desktop, in MainScene behind the login.</summary>
    public class MainSceneTests
    {
        const Forms.MouseButtons Left = Forms.MouseButtons.Left, Right = Forms.MouseButtons.Right;
        /// <summary>
        /// The tests write to this first gameparameter row and read from it, so values they set
        /// apply to every character in the scene.
        /// </summary>
        static GameParameter P { get { return TableManager.Instance.gameparameterTable[0]; } }
        static GenerateCapooController Generate { get { return GenerateCapooController.Instance; } }

        public MainSceneTests()
        {
            TestHost.EnsureServer();
            TestHost.LoadTables();
            TestHost.LoggedIn();
            // The cursor starts at the origin, away from any character window, so nothing begins a
            // pet until a test hovers.
            Forms.Cursor.Position = new Point(0, 0);
            TestHost.Account();
            TestHost.LoadScene("MainScene");
            P.idleTimeMin = P.idleTimeMax = 100;
        }

        static void Run(float seconds) { EngineLoop.RunFor(seconds, 0.02f); }

        /// <summary>
        /// Puts the cursor 100 pixels right of and below the window's corner, the same point the
        /// Mouse events in these tests use.
        /// </summary>
        static void Hover(CharacterCameraController window) { Forms.Cursor.Position = new Point(window.Left + 100, window.Top + 100); }

        /// <summary>
        /// Records each status change, after the starting one, until idle or 250 steps of 0.02; for
        /// example drag, fall, roll, fall, idle gives "fall roll fall idle".
        /// </summary>
        static string StatusesUntilIdle(CapooController c)
        {
            var seen = new List<CapooStatus> { c.status };
            for (int i = 0; i < 250 && seen.Last() != CapooStatus.idle; i++)
            {
                EngineLoop.Step(0.02f);
                if (seen.Last() != c.status) seen.Add(c.status);
            }
            return string.Join(" ", seen.Skip(1));
        }

        /// <summary>The window's limits as the controller computes them: left, right, top and bottom in world y (up).</summary>
        static (int, int, int, int) Limits(CharacterCameraController w, int setting)
        {
            // With a 1920-wide screen, setting 2 gives left -1020 and right 820, while setting 1
            // gives right 1780.
            int left = setting == 2 ? -w.ScreenWidth / 2 - 60 : -60;
            int right = (setting == 1 ? w.ScreenWidth : setting == 2 ? w.ScreenWidth / 2 : w.WorkingAreaWidth) - 140;
            // Top is ScreenHeight plus 60, and bottom is ScreenHeight minus the working-area
            // height less 140; with 1080 and 1040 that makes 1140 and 180.
            return (left, right, w.ScreenHeight + 60, w.ScreenHeight - (w.WorkingAreaHeight - 140));
        }

        /// <summary>
        /// Window Left equals the truncated world x, and Top is ScreenHeight minus world y, which
        /// turns world-up into screen-down.
        /// </summary>
        static void Follows(CapooController c)
        {
            Assert.Equal((int)c.transform.position.x, c.cameraController.Left);
            Assert.Equal(c.cameraController.ScreenHeight - (int)c.transform.position.y, c.cameraController.Top);
        }

        [Fact]
        public void Job1_SummonedAppearsAtTheSummonPointInItsWindowThenIdles()
        {
            Generate.OnGenerateCapoo("capoo_002");
            var c = Generate.capooParent.GetComponentInChildren<CapooController>();
            Assert.True(EngineLoop.RunUntil(() => c.status == CapooStatus.appears, 0.02f, 5000));
            var (x, y) = Generate.GetSummonPosition();
            // The window sits 100 pixels left of and above the summon point, so that point falls
            // at (100, 100) inside it.
            Assert.Equal(new Point(x - 100, y - 100), c.cameraController.Location);
            Assert.True(c.cameraController.IsRender());
            Assert.False(c.UIcameraController.IsRender());
            Assert.Equal("appears", c.capooView.specialEffectAnimation.AnimationName);
            Assert.True(Generate.GetCharacterExist("capoo_002"));
            Run(0.5f);
            Assert.Equal(CapooStatus.idle, c.status);
            Assert.Equal("idle_basic", c.capooView.body.AnimationName);
            Follows(c);
            var to = c.transform.position + new Vector3(-300, 0, 0);
            // TestHost.Run drives the MoveTo routine, which moves 300 units left at speed 2 and
            // must end within dis2dest of the target.
            Assert.True(TestHost.Run(c.capooMove.MoveTo(new CapooMove.MoveInfo { to = to, speed = 2, target = c.transform })));
            Assert.InRange(Vector3.Distance(to, c.transform.position), 0, c.capooMove.dis2dest);

            // The table's collider scale reads the same whatever the machine's number format.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so this checks that capoo_003's collider width
            // still comes out as 120.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Assert.Equal(120.0, Summon("capoo_003").characterCollider.size.x, 3); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        /// <summary>
        /// Each case sets only one of walk, run and wild to a nonzero chance, so leaving idle must
        /// lead to that status.
        /// </summary>
        [Theory]
        [InlineData(1000, 0, 0, CapooStatus.walk)]
        [InlineData(0, 1000, 0, CapooStatus.run)]
        [InlineData(0, 0, 1000, CapooStatus.wild)]
        public void Job1_LivesByTheGameParameters(int walk, int run, int wild, CapooStatus expected)
        {
            var c = Summon();
            P.idleProbability = 0; P.walkProbability = walk; P.runProbability = run; P.wildProbability = wild;
            // A zero idle time and no hungry or poo chance let the character leave idle within the
            // first frames.
            P.idleTimeMin = P.idleTimeMax = 0;
            P.hungryProbability = P.pooProbability = 0;
            // A fixed seed makes the random choice of target the same on every run.
            Random.InitState(7);
            c.Stop();
            Vector3 start = c.transform.position, last = start;
            Run(0.1f);
            Assert.Equal(expected, c.status);
            float speed = expected == CapooStatus.walk ? P.walkSpeed : expected == CapooStatus.run ? P.runSpeed : P.wildSpeed;
            int radius = expected == CapooStatus.walk ? P.walkRadius : expected == CapooStatus.run ? P.runRadius : P.wildRadius;
            var (left, right, top, bottom) = Limits(c.cameraController, 0);
            last = c.transform.position;
            var steps = new List<float>();
            // Up to 3000 frames while the status holds: each frame's distance is recorded, the
            // window follows, the position stays within the limits, and the horizontal offset from
            // start stays at most radius plus speed.
            for (int i = 0; i < 3000 && c.status == expected; i++)
            {
                EngineLoop.Step(0.02f);
                if (c.status == expected) steps.Add(Vector3.Distance(last, c.transform.position));
                last = c.transform.position;
                Follows(c);
                Assert.InRange(last.x, left, right);
                Assert.InRange(last.y, bottom, top);
                Assert.InRange(Mathf.Abs(last.x - start.x), 0, radius + speed);
            }
            // Speed is per frame: at least one step equals it and none goes past it.
            Assert.Contains(steps, s => Mathf.Abs(s - speed) < 0.01f);
            Assert.True(steps.Max() <= speed + 0.01f);
            if (expected == CapooStatus.wild)
            {
                // A wild run ends in swoop with the fall animation and then returns to idle.
                Assert.Equal(CapooStatus.swoop, c.status);
                Assert.Equal("fall", c.capooView.body.AnimationName);
                Assert.True(EngineLoop.RunUntil(() => c.status == CapooStatus.idle, 0.02f, 5000));
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void BorderCheckKeepsTheCharacterAndItsDraggedWindowWithinTheScreenSetting(int setting)
        {
            MainSystemController.Instance.localSystemSetting.extendedScreenSetting = setting;
            var c = Summon();
            var (left, right, top, bottom) = Limits(c.cameraController, setting);
            // The check returns false for a position already inside, and true together with the
            // clamped point for one outside.
            Assert.False(c.CharacterTransformBorderCheck(c.transform.position, out var inside));
            Assert.True(c.CharacterTransformBorderCheck(new Vector3(-1e5f, -1e5f, 0), out var low));
            Assert.Equal(new Vector3(left, bottom, 0), low);
            Assert.True(c.CharacterTransformBorderCheck(new Vector3(1e5f, 1e5f, 0), out var high));
            Assert.Equal(new Vector3(right, top, 0), high);
            Mouse(c.cameraController, "MouseDown", Left, 100, 100);
            Mouse(c.cameraController, "MouseMove", Left, -5000, -5000);
            // Dragging the window far up and left stops it at Left equal to left and Top -60,
            // which is ScreenHeight minus top.
            Assert.Equal(new Point(left, -60), c.cameraController.Location);
            Mouse(c.cameraController, "MouseMove", Left, 5000, 5000);
            // Dragging far down and right stops it at right and at ScreenHeight minus bottom,
            // matching Follows.
            Assert.Equal(new Point(right, c.cameraController.ScreenHeight - bottom), c.cameraController.Location);
        }

        /// <summary>
        /// A negative lift moves the window up by 300 before the throw and a positive one moves it
        /// down.
        /// </summary>
        [Theory]
        [InlineData(-300, true)]
        [InlineData(300, false)]
        public void Job2_DraggedThenThrownRollsFallsAndLands(int lift, bool byFallDistance)
        {
            var c = Summon();
            var w = c.cameraController;
            Mouse(w, "MouseDown", Left, 100, 100);
            Run(0.06f);
            Assert.Equal(CapooStatus.drag, c.status);
            var before = w.Top;
            Mouse(w, "MouseMove", Left, 100, 100 + lift);
            Run(0.06f);
            // The window's Top moves by exactly the lift, and the world position follows it.
            Assert.Equal(before + lift, w.Top);
            Follows(c);
            // A last small move right and up just before release gives the throw its direction.
            Mouse(w, "MouseMove", Left, 110, 80);
            Run(0.04f);
            Vector3 release = c.transform.position;
            Mouse(w, "MouseUp", Left, 100, 100);
            Assert.Equal("fall roll fall idle", StatusesUntilIdle(c));
            // The character lands to the right of where it was released.
            Assert.True(c.transform.position.x > release.x);
            var (left, right, top, bottom) = Limits(w, 0);
            // Lifted, it lands between 500 and 520 below the release height; lowered, it lands on
            // the bottom limit.
            if (byFallDistance)
                Assert.InRange(c.transform.position.y, release.y - 520, release.y - 500);
            else
                Assert.Equal(bottom, c.transform.position.y);
            Follows(c);
            // A quick press and release afterwards drops it with none of the throw's speed.
            Mouse(w, "MouseDown", Left, 100, 100);
            EngineLoop.Step(0.02f);
            Mouse(w, "MouseUp", Left, 100, 100);
            EngineLoop.Step(0.02f);
            // A press and release one frame apart leaves the character falling with no horizontal
            // velocity.
            Assert.Equal((CapooStatus.fall, 0f), (c.status, c.characterRigidbody.velocity.x));
        }

        [Fact]
        public void Job2_RestingTheMouseOneSecondPets()
        {
            var c = Summon();
            Hover(c.cameraController);
            // After 0.9 seconds of hovering it is still idle; by 1.1 seconds it pets.
            Run(0.9f);
            Assert.Equal(CapooStatus.idle, c.status);
            Run(0.2f);
            Assert.Equal(CapooStatus.pet, c.status);
            Assert.Equal("pet", c.capooView.body.AnimationName);
            Forms.Cursor.Position = new Point(0, 0);
            // With the cursor back at the origin, the character returns to idle within 2.1
            // seconds.
            Run(2.1f);
            Assert.Equal(CapooStatus.idle, c.status);
        }

        [Fact]
        public void Job2_RightClickPlaysAHitActionFromTheTableThenIdles()
        {
            var c = Summon();
            Hover(c.cameraController);
            // A right click pauses the character and plays the table action named by hitAnimation.
            Mouse(c.cameraController, "MouseClick", Right, 100, 100);
            Assert.Equal(CapooStatus.pause, c.status);
            var hit = CapooActionHelper.GetByID(c.hitAnimation);
            Assert.StartsWith("hit", hit.action_name);
            Assert.Equal(hit.body, c.capooView.body.AnimationName);
            // Skeleton animation 0 shows the action's face and animation 4 its talk.
            Assert.Equal(hit.face, c.capooView.skeletonAnimations[0].AnimationName);
            Assert.Equal(hit.talk, c.capooView.skeletonAnimations[4].AnimationName);
            Run(1.02f);
            Assert.Equal(CapooStatus.idle, c.status);
        }

        /// <summary>
        /// Columns give, for each status, whether it is interactable, collidable and stackable and
        /// whether a right click leads to a hit.
        /// </summary>
        [Theory]
        [InlineData(CapooStatus.idle, true, true, true, true)]
        [InlineData(CapooStatus.walk, true, false, false, true)]
        [InlineData(CapooStatus.wild, true, false, false, true)]
        [InlineData(CapooStatus.swoop, false, false, false, false)]
        [InlineData(CapooStatus.drag, false, false, false, false)]
        [InlineData(CapooStatus.fall, false, false, true, false)]
        [InlineData(CapooStatus.stack, true, false, true, false)]
        [InlineData(CapooStatus.pet, false, false, false, true)]
        [InlineData(CapooStatus.hungry, false, false, false, false)]
        [InlineData(CapooStatus.poo, false, false, false, false)]
        [InlineData(CapooStatus.dizzy, false, false, false, false)]
        public void StatusRulesSayWhatEachStatusAllows(CapooStatus status, bool interactable, bool collidable, bool stackable, bool hit)
        {
            var c = Summon();
            // Stop comes before the status is set by hand so nothing already running replaces it.
            c.Stop();
            c.status = status;
            Assert.Equal((interactable, collidable, stackable), (c.Interactable, c.Collidable, c.Stackable));
            // The window can be dragged when the status is interactable, and also during drag
            // itself.
            Assert.Equal(interactable || status == CapooStatus.drag, c.cameraController.DragMove);
            Hover(c.cameraController);
            Mouse(c.cameraController, "MouseClick", Right, 100, 100);
            Assert.Equal(hit, c.status == CapooStatus.pause);
        }

        /// <summary>Drags b's window by (dx, dy) in one move and holds it still for a few frames.</summary>
        static void DragBy(CapooController b, int dx, int dy)
        {
            Mouse(b.cameraController, "MouseDown", Left, 100, 100);
            Run(0.04f);
            Mouse(b.cameraController, "MouseMove", Left, 100 + dx, 100 + dy);
            Run(0.1f);
        }

        [Fact]
        public void Job2_DroppedOnTopOfAnotherStacksFor30Seconds()
        {
            var a = Summon();
            var b = Summon("capoo_002");
            // Lifting b 200 pixels straight up over a and releasing lets it fall onto a.
            DragBy(b, 0, -200);
            Mouse(b.cameraController, "MouseUp", Left, 100, 100);
            Assert.True(EngineLoop.RunUntil(() => b.status == CapooStatus.stack, 0.02f, 3000));
            Assert.True(b.IsStackUp && a.IsStacked);
            Assert.Equal(CapooStatus.stack, a.status);
            Assert.Same(a.transform, b.transform.parent);
            // b sits on level 2 with a below it and is parented to a's transform.
            Assert.Equal(2, b.GetStackParent());
            // At 29.5 seconds the stack holds; by 30.1 both are idle and b is back under
            // capooParent.
            Run(29.5f);
            Assert.True(b.IsStackUp);
            Run(0.6f);
            Assert.False(b.IsStackUp || a.IsStacked);
            Assert.Equal((CapooStatus.idle, CapooStatus.idle), (a.status, b.status));
            Assert.Same(Generate.capooParent, b.transform.parent);
        }

        [Fact]
        public void StackCountsLevelsAndEndingOneLinkFreesTheOneAbove()
        {
            var a = Summon();
            var b = Summon("capoo_002");
            var c = Summon("capoo_003");
            // Builds a three-high stack by hand, calling OnStackUp and OnStacked for each link.
            b.OnStackUp(a);
            a.OnStacked(b);
            c.OnStackUp(b);
            b.OnStacked(c);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { a, b, c }.Select(x => x.GetStackParent()));
            // Only the bottom character is interactable and only the top one can take another on
            // top.
            Assert.Equal((true, false, false), (a.Interactable, b.Interactable, c.Interactable));
            Assert.Equal((false, false, true), (a.Stackable, b.Stackable, c.Stackable));
            // Ending b's link with the character above frees c to idle, while b stays stacked on a
            // at level 2.
            b.OnStackedEnd();
            Assert.False(c.IsStackUp);
            Assert.Equal(CapooStatus.idle, c.status);
            Assert.Equal(CapooStatus.stack, b.status);
            Assert.Equal(2, b.GetStackParent());
        }

        [Fact]
        public void Job2_DraggedIntoAnotherMakesItDizzy()
        {
            var info = WebApiManager.Instance.appInfo;
            var before = info.appUserInfo;
            var a = Summon();
            var b = Summon("capoo_002");
            // No coupon to draw with, once the scene has read the user's info.
            Assert.True(EngineLoop.RunUntil(() => info.appUserInfo != before, 0.02f, 10000));
            info.appUserInfo.gacha_count = 0;
            // Moving b out 400 and back past its start by 400 runs its window into a.
            DragBy(b, 400, 0);
            Mouse(b.cameraController, "MouseMove", Left, 100 - 400, 100);
            Run(0.04f);
            Assert.Equal(CapooStatus.dizzy, a.status);
            var face = a.capooView.skeletonAnimations[0].AnimationName;
            // a's face must match the face of one of the actions found under the dizzy key.
            Assert.Contains(CapooActionHelper.GetByKey("dizzy"), n => CapooActionHelper.GetByID(n).face == face);
            Assert.True(a.capooView.originalCapooDizzyObject.activeSelf);
            Assert.Equal(CapooStatus.drag, b.status);
            Run(1.02f);
            Assert.Equal(CapooStatus.idle, a.status);
        }

        /// <summary>
        /// Sets every chance so the character stays idle and then turns hungry or poo, waits for
        /// that status and checks that the stay-action counter is 1.
        /// </summary>
        static CapooController Stay(bool hungry)
        {
            P.idleTimeMin = P.idleTimeMax = 0;
            P.idleProbability = 100; P.walkProbability = P.runProbability = P.wildProbability = 0;
            P.hungryProbability = hungry ? 10 : 0;
            P.pooProbability = hungry ? 0 : 10;
            P.stayActionDuration = 3;
            var c = Summon();
            Assert.True(EngineLoop.RunUntil(() => c.status == (hungry ? CapooStatus.hungry : CapooStatus.poo), 0.02f, 3000));
            Assert.Equal(1, MainSystemController.Instance.currStayActionCapooNumber);
            return c;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Job3_FeedAndCleanButtonsPlayTheirSequences(bool hungry)
        {
            var c = Stay(hungry);
            var view = c.capooView;
            var button = hungry ? view.feedButtonImage : view.cleanPooImage;
            if (!hungry)
            {
                // A poo starts with the poo body and the start animation; the button stays hidden
                // at 0.9 seconds, and at 1.1 seconds the poo object stands.
                Assert.Equal(("poo", "start"), (view.body.AnimationName, view.pooObjectAnimation.AnimationName));
                Run(0.9f);
                Assert.False(button.gameObject.activeSelf);
                Run(0.2f);
                Assert.Equal("stand", view.pooObjectAnimation.AnimationName);
            }
            Run(0.04f);
            Assert.True(button.gameObject.activeSelf && c.UIcameraController.IsRender());
            // Moving the character 40 units right keeps the button window at the character
            // window's corner plus (100, 100).
            c.transform.position += new Vector3(40, 0, 0);
            Run(0.04f);
            Assert.Equal(Point.Add(c.cameraController.Location, new Size(100, 100)), c.UIcameraController.Location);
            var row = hungry ? "Feed" : "Clean_poo";
            // Clicking adds exactly one to the Feed or Clean_poo achievement count.
            var done = AchievementRecord.Instance.localAchievement.achievements[row];
            Click(button);
            Assert.Equal(done + 1, AchievementRecord.Instance.localAchievement.achievements[row]);
            // The chances go back to zero after the click so the character does not turn hungry or
            // poo again before it reaches idle.
            P.hungryProbability = P.pooProbability = 0;
            Assert.Equal(hungry ? CapooStatus.eat : CapooStatus.cleanPoo, c.status);
            Run(0.04f);
            // The button and its window hide at once, and the food starts falling or the poo plays
            // its end animation.
            Assert.False(button.gameObject.activeSelf || c.UIcameraController.IsRender());
            Assert.Equal(hungry ? "fall_01" : "end", (hungry ? view.foodObjectAnimation : view.pooObjectAnimation).AnimationName);
            Run(1.0f);
            Assert.Equal(hungry ? "chew" : "blissful", hungry ? view.body.AnimationName : view.skeletonAnimations[0].AnimationName);
            // Eating ends within 3 more seconds and cleaning within 1.5, and the stay-action
            // counter goes back to 0.
            Run(hungry ? 3.0f : 1.5f);
            Assert.Equal(CapooStatus.idle, c.status);
            Assert.Equal(0, MainSystemController.Instance.currStayActionCapooNumber);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Job3_GivesUpAfterTheStayActionDuration(bool hungry)
        {
            var c = Stay(hungry);
            P.hungryProbability = P.pooProbability = 0;
            // For poo the wait adds the start animation's length; with a 1-second start, checks
            // run at 3.9 and 4.1 seconds.
            float wait = P.stayActionDuration + (hungry ? 0 : c.capooView.pooObjectAnimation.Skeleton.Data.FindAnimation("start").Duration);
            Run(wait - 0.1f);
            Assert.True(c.UIcameraController.IsRender());
            Run(0.2f);
            Assert.Equal(CapooStatus.idle, c.status);
            Assert.False(c.UIcameraController.IsRender() || c.capooView.feedButtonImage.gameObject.activeSelf || c.capooView.cleanPooImage.gameObject.activeSelf);
            Assert.Equal(0, MainSystemController.Instance.currStayActionCapooNumber);
            if (!hungry) Assert.Equal("hide_all", c.capooView.pooObjectAnimation.AnimationName);
        }

        [Fact]
        public void Job3_NoMoreThanStayActionNumberMaxAtOnce()
        {
            // With a maximum of 1, the second character is never made hungry while the first one
            // still is, though the chances from Stay remain.
            P.stayActionNumberMax = 1;
            var a = Stay(true);
            var b = Summon("capoo_002");
            Run(1);
            Assert.Equal(CapooStatus.hungry, a.status);
            Assert.NotEqual(CapooStatus.hungry, b.status);
            Assert.Equal(1, MainSystemController.Instance.currStayActionCapooNumber);
        }

        [Fact]
        public void Job4_StatusViewShowsStatusAndWorkingAreaAndTogglesDebugTexts()
        {
            var c = Summon();
            var view = c.GetComponentInChildren<SimpleCapooStatusView>();
            Run(0.04f);
            Assert.Equal("Status: idle", view.statusText.text);
            // The debug text lists the working-area width and height on two lines and starts
            // hidden along with the animation debug text.
            Assert.Equal($"WorkingAreaWidth: {c.cameraController.WorkingAreaWidth}\nWorkingAreaHeight: {c.cameraController.WorkingAreaHeight}", view.debugText.text);
            Assert.False(view.debugText.gameObject.activeSelf || view.animationDebugText.gameObject.activeSelf);
            // Invoking the switch button shows both debug texts.
            view.debugMessageSwitchButton.onClick.Invoke();
            Assert.True(view.debugText.gameObject.activeSelf && view.animationDebugText.gameObject.activeSelf);
            c.Stop();
            c.status = CapooStatus.dizzy;
            Run(0.04f);
            Assert.Equal("Status: dizzy", view.statusText.text);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ClearedCharactersPlayTheirRecycleThenGo(bool one)
        {
            var a = Summon();
            var b = Summon("capoo_002");
            // Clearing one id removes only capoo_001; clearing with no id removes both.
            if (one) Generate.OnClearCapoo("capoo_001"); else Generate.OnClearCapoo();
            Run(0.04f);
            Assert.Equal(CapooStatus.recyle, a.status);
            Assert.Equal("recycle", a.capooView.specialEffectAnimation.AnimationName);
            // The character counts as gone at once, while its recycle animation is still playing.
            Assert.False(Generate.GetCharacterExist("capoo_001"));
            Assert.Equal(one, Generate.GetCharacterExist("capoo_002"));
            Run(a.capooRecycleAnimationDuration + 0.04f);
            // After the recycle animation's duration the object is destroyed, and Unity's equality
            // operator makes it compare equal to null.
            Assert.True(a == null);
            Assert.Equal(one, b != null);
        }
    }
}
