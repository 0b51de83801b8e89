// Stand-in for the DOTween tweening library (DG.Tweening), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, OutQuad, OutExpo, OutCirc, InBack, OutBack, Flash }
    public enum RotateMode { Fast, LocalAxisAdd }

    /// <summary>A tween on a target: at its first update it reads its start value (startup gives the setter), then each
    /// frame of engine time it sets the eased position (0 = start, 1 = end value). It ends with its duration or
    /// with its target's destruction.</summary>
    public class Tweener
    {
        internal readonly Object target;
        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> setter;
        float elapsed, overshoot = 1.70158f;
        Ease ease = Ease.OutQuad;

        internal Tweener(Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target; this.duration = Math.Max(duration, 0); this.startup = startup;
            DOTween.tweens.Add(this);
        }

        public Tweener SetEase(Ease ease) => SetEase(ease, overshoot);
        /// <summary>overshoot: of a Back ease, or the number of flashes of Flash.</summary>
        public Tweener SetEase(Ease ease, float overshoot)
        {
            this.ease = ease;
            // Flash keeps only the whole number of flashes; DOTween's Flash also takes a period,
            // which this stub cannot set.
            this.overshoot = ease == Ease.Flash ? (int)overshoot : overshoot;
            return this;
        }

        /// <summary>Advances the tween; false when it has ended.</summary>
        internal bool Update(float deltaTime)
        {
            if (target == null) return false;
            setter ??= startup();
            elapsed = Math.Min(elapsed + deltaTime, duration);
            setter(duration == 0 ? 1 : Evaluate(elapsed / duration));
            return elapsed < duration;
        }

        float Evaluate(float t)
        {
            float s = overshoot, u = t - 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutExpo: return t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.OutCirc: return MathF.Sqrt(1 - u * u);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: return u * u * ((s + 1) * u + s) + 1;
                case Ease.Flash:
                    int step = Mathf.CeilToInt(t * s);
                    float length = 1 / s, x = t - length * (step - 1);
                    return step % 2 != 0 ? x / length : (length - x) / length;
                default: return -t * (t - 2); // OutQuad
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();
        static DOTween() => PlayerLoopStandIn.OnFrame += Update;

        static void Update()
        {
            foreach (Tweener t in tweens.ToArray())
            {
                bool running;
                try { running = t.Update(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); running = false; }
                if (!running) tweens.Remove(t);
            }
        }

        /// <summary>
        /// Matches only tweens whose target is this very object; DOTween also matches a tween by an
        /// id set with SetId.
        /// </summary>
        public static bool IsTweening(object targetOrId) => tweens.Exists(t => t.target != null && ReferenceEquals(t.target, targetOrId));
    }

    public static class ShortcutExtensions
    {
        static Tweener To(Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                Vector3 start = get();
                return e =>
                {
                    Vector3 v = Vector3.LerpUnclamped(start, end, e);
                    set(snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v);
                };
            });
        static Tweener To(Object target, float duration, Func<float> get, Action<float> set, float end) =>
            new Tweener(target, duration, () => { float start = get(); return e => set(start + (end - start) * e); });

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.position, v => target.position = v, endValue, snapping);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, snapping);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => DOScale(target, Vector3.one * endValue, duration);

        /// <summary>Fast: to the given world euler angles the shortest way; LocalAxisAdd: adds the angles about the local axes.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, () =>
            {
                Quaternion startRotation = target.rotation;
                if (mode == RotateMode.LocalAxisAdd) return e => target.rotation = startRotation * Quaternion.Euler(endValue * e);
                Vector3 start = startRotation.eulerAngles;
                var change = new Vector3(Shortest(endValue.x, start.x), Shortest(endValue.y, start.y), Shortest(endValue.z, start.z));
                return e => target.rotation = Quaternion.Euler(start + change * e);
            });
        static float Shortest(float end, float start)
        {
            if (end > 360) end %= 360;
            float change = end - start, size = Math.Abs(change);
            return size <= 180 ? change : change > 0 ? size - 360 : 360 - size;
        }
        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            new Tweener(target, duration, () => { Quaternion start = target.rotation; return e => target.rotation = Quaternion.Lerp(start, endValue, e); });

        /// <summary>Fades the alpha of an Image's or a Text's color.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, duration, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue));
    }
}
