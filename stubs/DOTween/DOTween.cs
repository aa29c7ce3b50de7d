// Stand-in of DOTween (DG.Tweening): tweens, the DOTween static class and the behaviour that updates them.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Enumerations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal TweenCallback onComplete;
        internal TweenState state;
        internal Action startup;        // reads the start values
        internal Action<float> apply;   // writes the value at an elapsed time below the duration
        internal Action applyEnd;       // writes the end value

        internal float Eased(float time, float length) { return EaseManager.Evaluate(ease, time, length, overshoot); }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Value(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Value(null, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Value(null, getter, setter, endValue, duration,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
        }

        // Kills (or completes) the live tweens whose target equals targetOrId; a To tween has one only from SetTarget.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.state == TweenState.Dead || t.target == null || !targetOrId.Equals(t.target)) continue;
                count++;
                if (complete) Complete(t);
                else Remove(t);
            }
            return count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            // The alsoCheckIfIsPlaying argument is ignored, so any live tween on the target
            // counts; in DOTween, passing true also requires that tween to be playing. Like Kill,
            // this matches only the target given at creation or by SetTarget, and never an id.
            return targetOrId != null && tweens.Exists(t => t.target != null && targetOrId.Equals(t.target));
        }

        internal static Tweener Value<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var t = new Tweener(target, duration);
            T start = default(T);
            t.startup = () => start = getter();
            t.apply = time => setter(lerp(start, endValue, t.Eased(time, t.duration)));
            t.applyEnd = () => setter(endValue);
            return Add(t);
        }

        internal static Tweener Add(Tweener t)
        {
            if (!runner)   // first use, or the host destroyed everything: a fresh start
            {
                foreach (Tween old in tweens) old.state = TweenState.Dead;
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        // One frame: the tweens alive when it begins, in creation order; a tween made meanwhile starts next frame.
        internal static void Step(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.state == TweenState.Dead) continue;
                if (t.target is Object o && !o) { Remove(t); continue; }
                try
                {
                    if (t.state == TweenState.Waiting) { t.startup(); t.state = TweenState.Running; }
                    t.elapsed += deltaTime;
                    if (t.elapsed < t.duration - 1e-5f) { t.apply(t.elapsed); continue; }
                    t.applyEnd();
                }
                catch (Exception) { Remove(t); continue; }
                Finish(t);
            }
        }

        internal static void Complete(Tween t)
        {
            try
            {
                if (t.state == TweenState.Waiting) t.startup();
                t.applyEnd();
            }
            catch (Exception) { Remove(t); return; }
            Finish(t);
        }

        static void Finish(Tween t)
        {
            Remove(t);
            if (t.onComplete == null) return;
            try { t.onComplete(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an OnComplete callback threw " + e); }
        }

        internal static void Remove(Tween t)
        {
            t.state = TweenState.Dead;
            tweens.Remove(t);
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime); }
    }
}
