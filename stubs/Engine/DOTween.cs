// Stand-in for DOTween (DG.Tweening): tweens of a float or of a transform's scale and local rotation, with
// their ease, advanced once per frame of the engine loop. A tween plays on creation, takes its start value at
// its first update, and is killed when it completes or when its target is destroyed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        public object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, killed;
        internal abstract void Update(float dt);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        // begin is called at the first update; it reads the start value and gives the setter of a progress 0..1.
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.tweens.Add(this);
        }

        internal override void Update(float dt)
        {
            if (apply == null) apply = begin();
            elapsed += dt;
            float p = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            apply(ease == Ease.Linear ? p : p * (2f - p));
            if (p >= 1f) killed = true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { EngineLoop.OnFrame += Update; }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.killed && t.playing)
                {
                    if (t.target is UnityEngine.Object o && o == null) t.killed = true;
                    else
                    {
                        try { t.Update(Time.deltaTime); }
                        catch (Exception e) { Debug.LogWarning("DOTween: a tween failed and is killed: " + e.Message); t.killed = true; }
                    }
                }
                if (t.killed) tweens.Remove(t);
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, () =>
            {
                float from = getter();
                return p => setter(from + (endValue - from) * p);
            });
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return p => target.localScale = Vector3.Lerp(from, endValue, p);
            });
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localRotation;
                return p => target.localRotation = Quaternion.Slerp(from, endValue, p);
            });
        }

        // Swings the scale by punch and back, vibrato times, each swing back scaled by elasticity, dying out
        // towards the end and finishing on the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return p =>
                {
                    float wave = Mathf.Sin(p * vibrato * Mathf.PI);
                    if (wave < 0f) wave *= Mathf.Clamp01(elasticity);
                    target.localScale = from + punch * (wave * (1f - p));
                };
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void PlayForward(this Tween t) { t.playing = true; }

        // Waits while the tween is alive and not complete.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForTween(t); }

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;
            public WaitForTween(Tween tween) { this.tween = tween; }
            public override bool keepWaiting { get { return !tween.killed; } }
        }
    }
}
