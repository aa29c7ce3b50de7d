// Stand-in of DOTween's DG.Tweening.Core (getter/setter delegates, ease formulas) and DG.Tweening.Core.Enumerations.
using System;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // DOTween's EaseManager: Penner's equations on the normalised time; s is the overshoot (Back) or amplitude (Elastic).
    internal static class EaseManager
    {
        /// <summary>
        /// Unlike DOTween's EaseManager.Evaluate, this takes no custom ease function or period, so
        /// elastic eases here only ever use the fixed periods set below.
        /// </summary>
        internal static float Evaluate(Ease ease, float time, float duration, float s)
        {
            float t = time / duration;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InQuad: return In(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t == 0 ? 0 : Pow2(10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - Pow2(-10 * t);
                case Ease.InOutExpo:
                    if (t == 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5f ? 0.5f * Pow2(10 * (2 * t - 1)) : 0.5f * (2 - Pow2(-10 * (2 * t - 1)));
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1 - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
                case Ease.InElastic: return Elastic(t, s, 0.3f, true);
                case Ease.OutElastic: return Elastic(t, s, 0.3f, false);
                case Ease.InOutElastic:
                    if (t == 0) return 0;
                    if (t >= 1) return 1;
                    return t < 0.5f ? 0.5f * Elastic(2 * t, s, 0.45f, true) : 0.5f * Elastic(2 * t - 1, s, 0.45f, false) + 0.5f;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: return (t - 1) * (t - 1) * ((s + 1) * (t - 1) + s) + 1;
                case Ease.InOutBack:
                    s *= 1.525f;
                    if (t < 0.5f) return 0.5f * (4 * t * t * ((s + 1) * 2 * t - s));
                    float u = 2 * t - 2;
                    return 0.5f * (u * u * ((s + 1) * u + s) + 2);
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1 - Bounce(1 - 2 * t)) : 0.5f * Bounce(2 * t - 1) + 0.5f;
                default: return Out(t, 2);   // OutQuad, DOTween's default ease
            }
        }

        static float In(float t, int n) { return (float)Math.Pow(t, n); }

        static float Out(float t, int n) { return 1 - (float)Math.Pow(1 - t, n); }

        static float InOut(float t, int n) { return t < 0.5f ? 0.5f * (float)Math.Pow(2 * t, n) : 1 - 0.5f * (float)Math.Pow(2 - 2 * t, n); }

        static float Pow2(float x) { return (float)Math.Pow(2, x); }

        // Period p in units of the (half) duration, as DOTween's 0.3·d and 0.45·d.
        static float Elastic(float t, float a, float p, bool isIn)
        {
            if (t == 0) return 0;
            if (t >= 1) return 1;
            float s0;
            if (a < 1) { a = 1; s0 = p / 4; }
            else s0 = p / (2 * (float)Math.PI) * (float)Math.Asin(1 / a);
            if (isIn) return -(a * Pow2(10 * (t - 1)) * (float)Math.Sin((t - 1 - s0) * 2 * Math.PI / p));
            return a * Pow2(-10 * t) * (float)Math.Sin((t - s0) * 2 * Math.PI / p) + 1;
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core.Enumerations
{
    internal enum TweenState { Waiting, Running, Dead }
}
