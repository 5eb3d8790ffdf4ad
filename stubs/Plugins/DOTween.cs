// Stand-in for the DOTween plug-in (DG.Tweening): a small working tween engine written from the
// game's calls. Tweens run on the engine's frame loop over simulated time (Time.deltaTime), take
// their start value when they start (after their delay), change the value by the eased progress,
// and fire OnComplete when they end; a tween whose target has been destroyed stops silently.
// Only the members the game calls are here. DOTween itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBounce, InOutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }

    /// <summary>A running tween. Its time counts from the end of its delay; one loop lasts
    /// duration seconds, loops = -1 repeats without end.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal bool active = true, started, complete;
        internal Sequence parent;

        internal Tween() { TweenRunner.Add(this); }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        public bool IsPlaying() { return active && !complete; }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !this.complete && FullDuration < float.PositiveInfinity)
            {
                if (!started) Start();
                position = FullDuration;
                Finish();
                return;
            }
            active = false;
        }

        /// <summary>A yield instruction that ends when the tween completes or is killed.</summary>
        public CustomYieldInstruction WaitForCompletion() { return new WaitWhile(() => active && !complete); }

        internal void Start()
        {
            started = true;
            if (duration <= 0 && loops < 0) loops = 1;
            Startup();
        }
        internal abstract void Startup();
        internal abstract void Evaluate(float time);

        /// <summary>Advances the tween by dt seconds; a tween inside a sequence is driven by it.</summary>
        internal void Advance(float dt)
        {
            if (!active || complete) return;
            if (TargetGone) { active = false; return; }
            if (!started)
            {
                if (delay > 0)
                {
                    delay -= dt;
                    if (delay > 0) return;
                    dt = -delay;
                    delay = 0;
                }
                Start();
                if (!active) return;
            }
            position += dt;
            if (position >= FullDuration) { position = FullDuration; Finish(); }
            else Safe(() => Evaluate(position));
        }

        /// <summary>Sets a tween inside a sequence to a time after its start.</summary>
        internal void DriveTo(float time)
        {
            if (!active || complete) return;
            if (TargetGone) { active = false; return; }
            if (!started) { Start(); if (!active) return; }
            position = Math.Min(time, FullDuration);
            if (position >= FullDuration) Finish();
            else Safe(() => Evaluate(position));
        }

        internal void Finish()
        {
            Safe(() => Evaluate(position));
            complete = true;
            active = false;
            if (onComplete != null) Safe(() => onComplete());
        }

        internal void Safe(Action a)
        {
            try { a(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        /// <summary>Progress for a time: 0 is the start value and 1 the end value; Yoyo plays
        /// odd loops backwards and Incremental adds one whole change per finished loop.</summary>
        internal float Progress(float time)
        {
            if (duration <= 0)
            {
                int n = Math.Max(1, loops);
                return loopType == LoopType.Incremental ? n : loopType == LoopType.Yoyo && n % 2 == 0 ? 0 : 1;
            }
            int k = (int)Math.Floor(time / duration);
            if (loops > 0 && k >= loops) k = loops - 1;
            float t = (time - k * duration) / duration;
            switch (loopType)
            {
                case LoopType.Yoyo: return k % 2 == 1 ? Eased(1 - t) : Eased(t);
                case LoopType.Incremental: return k + Eased(t);
                default: return Eased(t);
            }
        }

        float Eased(float t)
        {
            if (curve != null)
            {
                if (curve.keys == null || curve.keys.Length == 0) return t;
                return curve.Evaluate(t * curve.keys[curve.keys.Length - 1].time);
            }
            return EaseFunctions.Apply(ease, t);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tweener over one value: at start it reads the current value and returns the
    /// setter of the value for a progress.</summary>
    sealed class ValueTweener : Tweener
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        internal ValueTweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }
        internal override void Startup() { Safe(() => apply = setup()); if (apply == null) active = false; }
        internal override void Evaluate(float time) { apply?.Invoke(Progress(time)); }
    }

    /// <summary>Tweens played one after another; an appended tween is driven by the sequence.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            if (t == null || t.parent != null || t.started) return this;
            TweenRunner.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            items.Add((t, duration + t.delay));
            duration += t.delay + t.FullDuration;
            t.delay = 0;
            return this;
        }

        internal override void Startup() { }

        /// <summary>
        /// The sequence's time reaches its tweens unchanged, so its own ease, curve and Yoyo loop
        /// type are never applied, unlike DOTween, which eases and loops a sequence's whole
        /// timeline.
        /// </summary>
        internal override void Evaluate(float time)
        {
            float local = duration <= 0 || time >= FullDuration ? duration : time - (float)Math.Floor(time / duration) * duration;
            foreach (var (tween, at) in items.ToList())
                if (local >= at) tween.DriveTo(local - at);
        }
    }

    static class EaseFunctions
    {
        internal static float Apply(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) * 0.5f : OutBounce(2 * t - 1) * 0.5f + 0.5f;
                default: return t;
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>The running tweens, updated once a frame before the behaviours' Update.</summary>
    static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner() { Loop.beforeFrame += Update; }

        internal static void Add(Tween t) { tweens.Add(t); }
        internal static void Remove(Tween t) { tweens.Remove(t); }
        internal static IEnumerable<Tween> All { get { return tweens.ToList(); } }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToList()) t.Advance(dt);
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Kills the running tweens of a target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (Tween t in TweenRunner.All)
                if (t.active && ReferenceEquals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        /// <summary>Eases by the curve over its keys' time span (a curve without keys is linear).</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (animCurve == null) { t.ease = Ease.Linear; t.curve = null; }
            else t.curve = animCurve;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return SetLoops(t, loops, LoopType.Restart); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started) t.delay = Math.Max(0, delay);
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    /// <summary>The DO* shortcuts the game calls on engine components.</summary>
    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }
        static float Lerp(float a, float b, float p) { return a + (b - a) * p; }
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }
        static Color Lerp(Color a, Color b, float p) { return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p)); }
        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        static Tweener Make(object target, float duration, Func<Action<float>> setup) { return new ValueTweener(target, duration, setup); }

        // Transform
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () => { Vector3 from = target.position; return p => target.position = Snap(Lerp(from, endValue, p), snapping); });
        }
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.position.y;
                return p => { Vector3 v = target.position; v.y = Snap(Lerp(from, endValue, p), snapping); target.position = v; };
            });
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () => { Vector3 from = target.localPosition; return p => target.localPosition = Snap(Lerp(from, endValue, p), snapping); });
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.x;
                return p => { Vector3 v = target.localPosition; v.x = Snap(Lerp(from, endValue, p), snapping); target.localPosition = v; };
            });
        }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.y;
                return p => { Vector3 v = target.localPosition; v.y = Snap(Lerp(from, endValue, p), snapping); target.localPosition = v; };
            });
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => { Vector3 from = target.localScale; return p => target.localScale = Lerp(from, endValue, p); });
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.localScale.x;
                return p => { Vector3 v = target.localScale; v.x = Lerp(from, endValue, p); target.localScale = v; };
            });
        }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.localScale.y;
                return p => { Vector3 v = target.localScale; v.y = Lerp(from, endValue, p); target.localScale = v; };
            });
        }
        /// <summary>Rotates to the Euler angles by the shortest way on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.eulerAngles;
                var change = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                return p => target.eulerAngles = from + change * p;
            });
        }
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles;
                var change = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                return p => target.localEulerAngles = from + change * p;
            });
        }

        // UI (an Image covers ProceduralImage, which is one)
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Make(target, duration, () => { Color from = target.color; return p => target.color = Lerp(from, endValue, p); });
        }
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return p => { Color c = target.color; c.a = Lerp(from, endValue, p); target.color = c; };
            });
        }
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Make(target, duration, () => { float from = target.fillAmount; return p => target.fillAmount = Lerp(from, endValue, p); });
        }
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () => { float from = target.value; return p => target.value = Snap(Lerp(from, endValue, p), snapping); });
        }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () => { float from = target.alpha; return p => target.alpha = Lerp(from, endValue, p); });
        }

        // Sprite
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.color.a;
                return p => { Color c = target.color; c.a = Lerp(from, endValue, p); target.color = c; };
            });
        }

        /// <summary>Kills the running tweens of this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}

// Namespaces the game's files import without naming a type from them.
namespace DG.Tweening.Core { static class Placeholder { } }
namespace DG.Tweening.Plugins { static class Placeholder { } }
namespace DG.Tweening.Plugins.Options { static class Placeholder { } }
namespace DG.Tweening.Plugins.Core.PathCore { static class Placeholder { } }
