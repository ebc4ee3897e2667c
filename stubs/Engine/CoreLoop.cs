// Stand-in for the game engine's player loop: the lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines and yield instructions, Time, delayed calls and destroys.
// A host drives it frame by frame with Step; a test can step it by hand with a fixed delta.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Step runs each frame in a fixed order: the BeforeFrame event, actions posted from other
    /// threads, Start for behaviours not yet started, Update, coroutines waiting on time, frames,
    /// operations or other coroutines, OnFrame, LateUpdate, coroutines waiting for the end of the
    /// frame, due delayed calls and queued destroys, then the one-shot EndOfFrame actions and a
    /// second flush of any destroys they queue. Messages go only to awake, enabled, undestroyed
    /// behaviours on active objects, and each message method is looked up by reflection once per
    /// type and name and then cached. A coroutine keeps a stack of nested enumerators and is
    /// resumed when the yield at its top is ready. It ends when its owner is destroyed or when it
    /// throws, and the exception is logged.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;
        public virtual bool isDone { get { return done; } }
        /// <summary>
        /// Progress is only 0 or 1 in this stub. Unity reports values in between while an operation
        /// runs, and a scene load holds at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        internal void Finish() { done = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int waitFrame;
        internal double resumeTime;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator root) { this.owner = owner; this.root = root; stack.Push(root); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        // Game time summed in double, so that waits stay exact however long the loop has run.
        internal static double clock;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float time, Action action, object owner)> delays = new List<(float, Action, object)>();
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs at the start of each frame (a host pumps its window events here).</summary>
        public static event Action BeforeFrame;
        /// <summary>Runs each frame after Update and the coroutines (tweens, physics, animation advance here).</summary>
        public static event Action OnFrame;
        /// <summary>Runs at the end of each frame (scene loads happen here).</summary>
        internal static event Action EndOfFrame;

        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToList(); }

        /// <summary>Advances one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.clock += Time.deltaTime;
            Time.time = (float)Time.clock;
            Time.frameCount++;
            BeforeFrame?.Invoke();
            while (posted.TryDequeue(out var action)) action();
            foreach (var b in Live()) if (!b.started) { b.started = true; var r = Call(b, "Start", null); if (r is IEnumerator e) b.StartCoroutine(e); }
            // This loop never sends FixedUpdate, unlike Unity, which calls it in steps of
            // fixedDeltaTime. Here fixedDeltaTime is only stored.
            foreach (var b in Live()) if (b.started) Call(b, "Update", null);
            RunCoroutines(false);
            OnFrame?.Invoke();
            foreach (var b in Live()) if (b.started) Call(b, "LateUpdate", null);
            RunCoroutines(true);
            foreach (var d in delays.Where(d => d.time <= Time.time).ToList()) { delays.Remove(d); d.action(); }
            FlushDestroys();
            EndOfFrame?.Invoke();
            EndOfFrame = null;
            FlushDestroys();
        }

        /// <summary>Steps frames of dt seconds until the condition holds or the real-time limit passes; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, float dt = 0.02f, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Step(dt);
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Steps frames of dt seconds covering the given game time.</summary>
        public static void RunFor(float seconds, float dt = 0.02f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        static List<MonoBehaviour> Live()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>())
                .Where(b => b.awoken && b.enabled && !b.destroyed).ToList();
        }

        internal static object Call(MonoBehaviour b, string name, object arg)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Register(GameObject go, bool live)
        {
            foreach (var g in go.Walk()) { if (!objects.Contains(g)) objects.Add(g); g.awoken = true; }
            if (live) Activate(go);
            else go.awoken = true;
        }

        internal static void Awaken(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (c is MonoBehaviour b)
            {
                Call(b, "Awake", null);
                if (b.enabled && !b.destroyed) Call(b, "OnEnable", null);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var g in go.Walk().ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components.ToList())
                {
                    if (!c.awoken) Awaken(c);
                    else if (c is MonoBehaviour b && b.enabled) Call(b, "OnEnable", null);
                }
            }
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken && b.enabled) Call(b, "OnDisable", null);
                StopCoroutines(b);
            }
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.Walk().ToList();
                foreach (var g in all) if (g.activeInHierarchy) Deactivate(g);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToList()) DestroyComponent(c, false);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b && b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
                DestroyComponent(c, true);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool remove)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutines(b);
                CancelDelays(b);
                if (b.awoken) Call(b, "OnDestroy", null);
            }
            c.destroyed = true;
            if (remove) c.gameObject.components.Remove(c);
        }

        internal static void Delay(float seconds, Action action, object owner = null) { delays.Add((Time.time + seconds, action, owner)); }
        internal static void CancelDelays(object owner) { delays.RemoveAll(d => d.owner == owner); }
        /// <summary>Runs an action on the frame loop's thread at the start of the next frame.</summary>
        internal static void Post(Action action) { posted.Enqueue(action); }
        internal static void AtEndOfFrame(Action action) { EndOfFrame += action; }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && (c == co || routine != null && c.root == routine)).ToList()) Finish(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner).ToList()) Finish(c);
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !Ready(co, endOfFrame)) continue;
                if (co.waitingOn is IEnumerator) co.waitingOn = null;
                Advance(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WaitForSeconds) return Time.clock >= co.resumeTime - 1e-5 && Time.frameCount > co.waitFrame;
            return Time.frameCount > co.waitFrame;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner == null || co.owner.destroyed) { Finish(co); return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var cur = top.Current;
                co.waitingOn = cur;
                co.waitFrame = Time.frameCount;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (cur is WaitForSeconds ws) co.resumeTime = Time.clock + ws.seconds;
                return;
            }
        }
    }
}
