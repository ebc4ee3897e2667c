/*
 * Drives the AI character that AIScene.Build places in the scene, plus extra action players built
 * per test, by stepping the engine loop and reading private fields through reflection. Everything
 * in made is destroyed in Dispose, and xUnit builds a new instance per test, so each test starts
 * from a freshly built scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using AK.AI;
using Spine.Unity;
using Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>Issue 4: the earlier AI character (CharController), its action player and actions, on the AIScene of the start.</summary>
    public class AITests : IDisposable
    {
        readonly List<GameObject> made = new List<GameObject>();
        readonly CharController cc;
        readonly ActionPlayer player;
        readonly Movement move;
        readonly GameObject target;

        public AITests()
        {
            // The character and target are looked up by type and by name after the build;
            // FindObjectOfType could return a character left by an earlier test if that one were
            // not destroyed.
            AIScene.Build();
            cc = Object.FindObjectOfType<CharController>();
            player = cc.GetComponent<ActionPlayer>();
            move = cc.GetComponent<Movement>();
            target = GameObject.Find("Target");
            made.Add(cc.gameObject);
            made.Add(target);
        }

        public void Dispose() { foreach (var go in made) Object.DestroyImmediate(go); }

        /// <summary>
        /// Each frame is one EngineLoop.Step(0.1f), and the step counts in the tests below are in
        /// these units.
        /// </summary>
        static void Step(int frames = 1) { for (int i = 0; i < frames; i++) EngineLoop.Step(0.1f); }

        /// <summary>
        /// Get finds only non-public instance fields, while Set also finds public ones; a name that
        /// is not on the runtime type makes GetField return null, and the test fails with a
        /// NullReferenceException.
        /// </summary>
        static T Get<T>(object o, string field) { return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }
        static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value); }

        /// <summary>
        /// The increment sits in an iterator body, so it happens when the player first advances the
        /// enumerator, not when Run() is called.
        /// </summary>
        class Mark : BaseAction
        {
            public int runs;
            public override IEnumerator Run() { runs++; yield break; }
        }

        ActionPlayer NewPlayer(params BaseAction[] actions)
        {
            var go = new GameObject("player");
            made.Add(go);
            var p = go.AddComponent<ActionPlayer>();
            p.actions.AddRange(actions);
            return p;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Job1_MovingPlaysWalkAndTurnsByAngle(bool prototypeLeft)
        {
            // Stop keeps the action player from moving the character while the test drives moveOp
            // itself. The expected rotations for targets at x = -10 and x = 10 swap with
            // isPrototypeLeft: identity versus a half turn about Y (quaternion 0, 1, 0, 0), within
            // 1 degree.
            Set(cc, "isPrototypeLeft", prototypeLeft);
            Step();
            player.Stop();
            cc.capStatus = CharController.CapStatus.Hot;
            var body = cc.skeletonAnimation;
            move.moveOp.Move(new Vector3(-10, 1, 0), 0.1f);
            Step();
            Assert.Equal("walk_hot", body.AnimationName);
            Assert.True(Quaternion.Angle(body.transform.localRotation, prototypeLeft ? Quaternion.identity : new Quaternion(0, 1, 0, 0)) < 1f);
            move.moveOp.Move(new Vector3(10, 1, 0), 0.1f);
            Step();
            Assert.True(Quaternion.Angle(body.transform.localRotation, prototypeLeft ? new Quaternion(0, 1, 0, 0) : Quaternion.identity) < 1f);
        }

        [Theory]
        [InlineData(CharController.CapStatus.Normal, "idle_basic", "hide_all", "hide_all", false, false)]
        [InlineData(CharController.CapStatus.Happy, "idle_refreshing", "hide_all", "flower_refreshing", false, true)]
        [InlineData(CharController.CapStatus.Hot, "idle_hot", "sweat_hot", "fumes_hot", true, false)]
        public void Job1_IdleShowsTheMood(CharController.CapStatus status, string body, string mood, string efx, bool hot, bool love)
        {
            // Each row gives a mood, then the body, mood and top effect animations and whether the
            // hot and love dialogs show; the player is stopped so that idle is what plays on the
            // next step.
            Step();
            player.Stop();
            cc.capStatus = status;
            Step();
            Assert.Equal(body, cc.skeletonAnimation.AnimationName);
            Assert.Equal(mood, Get<SkeletonAnimation>(cc, "moodSkeletonAnimation").AnimationName);
            Assert.Equal(efx, cc.efxTopSkeletonAnimation.AnimationName);
            Assert.Equal(hot, Get<GameObject>(cc, "hotDialogObj").activeSelf);
            Assert.Equal(love, Get<GameObject>(cc, "loveDialogObj").activeSelf);
        }

        [Fact]
        public void Job1_DressUpPutsOnThenTakesOff()
        {
            Step();
            // After one step the hat slot holds an attachment named hat, and DressUp empties it
            // with no step between.
            var slot = cc.skeletonAnimation.skeleton.FindSlot("hat");
            Assert.Equal("hat", slot.Attachment?.Name);
            cc.DressUp();
            Assert.Null(slot.Attachment);
        }

        [Fact]
        public void Job2_ChaseReachesTargetThenRandomMoveRuns()
        {
            Step();
            Assert.True(player.isRunning && move.moveOp.isMoving);
            Assert.False(Get<GameObject>(cc, "hotDialogObj").activeSelf || Get<GameObject>(cc, "loveDialogObj").activeSelf);
            Assert.Equal(target.transform.position, move.agent.destination);
            // The chase gets up to 40 steps and must end within 0.1 of the target; two steps later
            // the character moves again at speed 1 toward a point at most 150.2 from the target.
            for (int i = 0; i < 40 && move.moveOp.isMoving; i++) Step();
            Assert.InRange(Vector3.Distance(cc.transform.position, target.transform.position), 0f, 0.1f);
            Step(2);
            Assert.Equal(1f, move.agent.speed);
            Assert.True(move.moveOp.isMoving);
            Assert.InRange(Vector3.Distance(move.agent.destination, target.transform.position), 0f, 150.2f);
        }

        [Fact]
        public void Job2_StopHaltsTheMove()
        {
            Step();
            player.Stop();
            var at = cc.transform.position;
            Step(5);
            Assert.False(player.isRunning);
            Assert.False(move.moveOp.isMoving);
            Assert.Equal(at, cc.transform.position);
        }

        [Fact]
        public void Job2_PlayerRunsWaitsInTurn()
        {
            var mark = new Mark();
            // Mark must not have run after 9 or 41 steps and must have run exactly once after 56,
            // so the two waits before it must end somewhere in steps 42 to 56.
            NewPlayer(new RandomWaitAction { range = new Vector2(1, 1) }, new RandomWait_Test(), mark);
            Step(9);
            Assert.Equal(0, mark.runs);
            Step(32);
            Assert.Equal(0, mark.runs);
            Step(15);
            Assert.Equal(1, mark.runs);
        }

        [Fact]
        public void Job3_InspectorButtonsStartAndStop()
        {
            var p = NewPlayer(new Mark());
            p.enabled = false;
            var ai = p.gameObject.AddComponent<AIControlTest>();
            ai.ap = p;
            var t = p.gameObject.AddComponent<test>();
            t.actionPlayer = p;
            // Calls a parameterless instance method by its exact, case-sensitive name, public or
            // not; the names differ in case between AIControlTest and test.
            Action<object, string> press = (o, m) => o.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, null);
            press(ai, "run");
            Assert.True(p.isRunning);
            press(ai, "stop");
            Assert.False(p.isRunning);
            press(t, "start");
            Assert.True(p.isRunning);
            press(t, "Stop");
            Assert.False(p.isRunning);
        }

        [Theory]
        [InlineData(false, true, true)]
        [InlineData(true, false, true)]
        [InlineData(true, true, false)]
        public void ChaseWithoutControllerMovementOrTargetDoesNothing(bool controller, bool movement, bool hasTarget)
        {
            // Each row leaves out one of the CharController, the Movement or the target, and the
            // chase's Run must then end on its first MoveNext without starting a move.
            var go = new GameObject("chaser");
            made.Add(go);
            var m = go.AddComponent<Movement>();
            m.agent = go.AddComponent<UnityEngine.AI.NavMeshAgent>();
            if (!movement) Object.DestroyImmediate(m);
            if (controller)
                Set(go.AddComponent<CharController>(), "_Target", hasTarget ? target.GetComponent<PosProvider>() : null);
            var chase = new ChaseAction();
            chase.Initial(go);
            Assert.False(chase.Run().MoveNext());
            Assert.False(m.moveOp.isMoving);
        }
    }
}
