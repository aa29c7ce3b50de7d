// Stand-in of DOTween's shortcut extensions (DOMove, DOScale, DOFade, DOKill, ...) and its tween settings/control extensions.
using DG.Tweening.Core;
using DG.Tweening.Core.Enumerations;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.state == TweenState.Dead) return;
            if (complete) DOTween.Complete(t);
            else DOTween.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localScale.x, x => { Vector3 v = target.localScale; v.x = x; target.localScale = v; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localScale.y, x => { Vector3 v = target.localScale; v.y = x; target.localScale = v; }, endValue, duration);
        }

        /// <summary>
        /// The snapping argument is ignored here, as in DOMoveX, DOMoveY, DOLocalMove, DOLocalMoveY
        /// and DOSizeDelta. In DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, () => target.position.x, x => { Vector3 v = target.position; v.x = x; target.position = v; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, () => target.position.y, x => { Vector3 v = target.position; v.y = x; target.position = v; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return F(target, () => target.localPosition.y, x => { Vector3 v = target.localPosition; v.y = x; target.localPosition = v; }, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.rotation, x => target.rotation = x, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, mode);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Value(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration,
                (a, b, f) => new Vector2(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return F(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);
        }

        public static Tweener DOColor(this Camera target, Color endValue, float duration)
        {
            return C(target, () => target.backgroundColor, x => target.backgroundColor = x, endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return C(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return F(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return C(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return F(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        // Image and Text
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return C(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return F(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return F(target, () => target.fillAmount, x => target.fillAmount = x, Clamp01(endValue), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return F(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return F(target, () => target.volume, x => target.volume = x, Clamp01(endValue), duration);
        }

        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
        {
            return F(target, () => { float v; target.GetFloat(floatName, out v); return v; }, x => target.SetFloat(floatName, x), endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }

        static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }

        static Tweener F(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return DOTween.Value(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        static Tweener V3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.Value(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        }

        static Tweener C(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return DOTween.Value(target, getter, setter, endValue, duration,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
        }

        // Euler angles from the current rotation; Fast takes each axis the short way (ends above 360 reduced first).
        static Tweener Rotate(Transform target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var t = new Tweener(target, duration);
            Vector3 start = Vector3.zero, change = Vector3.zero;
            t.startup = () =>
            {
                start = getter().eulerAngles;
                change = endValue - start;
                // Every mode other than Fast tweens the Euler angles straight from the start to
                // endValue as an absolute end. So WorldAxisAdd and LocalAxisAdd end at endValue
                // here, whereas in DOTween they add endValue to the current rotation along world
                // or local axes.
                if (mode != RotateMode.Fast) return;
                Vector3 end = new Vector3(endValue.x > 360 ? endValue.x % 360 : endValue.x,
                    endValue.y > 360 ? endValue.y % 360 : endValue.y, endValue.z > 360 ? endValue.z % 360 : endValue.z);
                change = new Vector3(Shortest(end.x - start.x), Shortest(end.y - start.y), Shortest(end.z - start.z));
            };
            t.apply = time => setter(Quaternion.Euler(start + change * t.Eased(time, t.duration)));
            t.applyEnd = () => setter(Quaternion.Euler(start + change));
            return DOTween.Add(t);
        }

        static float Shortest(float delta)
        {
            if (delta > 180) return delta - 360;
            if (delta < -180) return delta + 360;
            return delta;
        }

        // DOTween.Punch: segments start+punch, start-punch·elasticity, ... with decaying strength, back to start.
        static Tweener Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            elasticity = Clamp01(elasticity);
            float strength = punch.magnitude;
            int n = (int)(vibrato * duration);
            if (n < 2) n = 2;
            float decay = strength / n, sum = 0;
            var durations = new float[n];
            for (int i = 0; i < n; i++) { durations[i] = duration * (i + 1) / n; sum += durations[i]; }
            for (int i = 0; i < n; i++) durations[i] *= duration / sum;
            var offsets = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                if (i == 0) offsets[i] = punch;
                else if (i % 2 != 0) offsets[i] = ClampMagnitude(punch, strength * elasticity) * -1;
                else offsets[i] = ClampMagnitude(punch, strength);
                strength -= decay;
            }
            offsets[n - 1] = Vector3.zero;

            var t = new Tweener(target, duration);
            Vector3 start = Vector3.zero;
            t.startup = () => start = getter();
            t.apply = time =>
            {
                int i = 0;
                while (i < n - 1 && time > durations[i]) time -= durations[i++];
                Vector3 from = i == 0 ? Vector3.zero : offsets[i - 1];
                setter(start + from + (offsets[i] - from) * t.Eased(time, durations[i]));
            };
            t.applyEnd = () => setter(start);
            return DOTween.Add(t);
        }

        static Vector3 ClampMagnitude(Vector3 v, float max)
        {
            float m = v.magnitude;
            return m > max ? v * (max / m) : v;
        }
    }
}
