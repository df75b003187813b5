// Stand-in for DOTween (DG.Tweening): linear tweens advanced by real time from the engine stand-in's frame loop (Host.AddTicker).
using System;
using System.Diagnostics;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Easing names; every ease runs as linear in this stand-in.</summary>
    public enum Ease { Unset, Linear }

    public abstract class Tween
    {
        internal float duration, delay;
        internal int loops = 1;
        internal Ease ease = Ease.Linear;
        internal TweenCallback onUpdate, onComplete;
        internal UnityEngine.Object target;
        internal bool hasTarget, started, killed;
        /// <summary>
        /// The clock runs on wall-clock time from the tween's creation, so Time.timeScale does not
        /// slow it, unlike DOTween's default update, which follows scaled frame time.
        /// </summary>
        readonly Stopwatch m_Clock = Stopwatch.StartNew();

        internal abstract void Startup();
        internal abstract void Apply(float t);

        /// <summary>One frame: false once the tween completed, was killed or lost its target.</summary>
        internal bool Tick()
        {
            if (killed) return false;
            if (hasTarget && target == null) { killed = true; return false; }
            double t = m_Clock.Elapsed.TotalSeconds - delay;
            if (t < 0) return true;
            if (!started) { started = true; Startup(); }
            long cycle = duration > 0 ? (long)(t / duration) : long.MaxValue;
            if (loops >= 0 && cycle >= Math.Max(1, loops))
            {
                Apply(1f);
                Call(onUpdate);
                killed = true;
                Call(onComplete);
                return false;
            }
            Apply((float)((t - cycle * duration) / duration));
            Call(onUpdate);
            return true;
        }

        static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { UnityEngine.Debug.LogWarning("DOTween callback: " + e); }
        }

        internal static T Start<T>(T tween, float duration, UnityEngine.Object target) where T : Tween
        {
            tween.duration = duration;
            tween.target = target;
            tween.hasTarget = !ReferenceEquals(target, null);
            Host.AddTicker(tween.Tick);
            return tween;
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Startup;
        readonly Action<float> m_Apply;
        internal Tweener(Action startup, Action<float> apply) { m_Startup = startup; m_Apply = apply; }
        internal override void Startup() { m_Startup(); }
        internal override void Apply(float t) { m_Apply(t); }
    }

    public static class DOTween
    {
        /// <summary>Tweens from the getter's value at the start (after the delay) to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(getter, setter, endValue, duration, null, Lerp);
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        internal static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, UnityEngine.Object target, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return Tween.Start(new Tweener(() => from = getter(), t => setter(lerp(from, endValue, t))), duration, target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>loops: how many times to play; -1 repeats forever, each cycle restarting from the start value.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is; it is not ticked again.</summary>
        public static void Kill(this Tween t) { t.killed = true; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration, target,
                (a, b, t) => new Vector3(DOTween.Lerp(a.x, b.x, t), DOTween.Lerp(a.y, b.y, t), DOTween.Lerp(a.z, b.z, t)));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, target, DOTween.Lerp);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration, target, DOTween.Lerp);
        }
    }
}
