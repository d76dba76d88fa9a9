// Stand-in for DOTween (DG.Tweening): tweens and sequences advanced by frame time. Not the real thing.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    /// <summary>
    /// Only two eases exist, and Tweener shapes only OutQuad, running any other ease linearly,
    /// whereas DOTween offers many more eases.
    /// </summary>
    public enum Ease { Linear, OutQuad }
    public enum ShakeRandomnessMode { Full, Harmonic }

    public abstract class Tween
    {
        internal float duration, delay;
        internal double position, delayLeft;
        internal bool playing = true, backwards, autoKill = true, active = true, started;
        internal Ease ease = Ease.OutQuad;
        internal Sequence owner;
        internal UnityEngine.Object target;

        internal bool TargetGone => target is not null && target == null;

        /// <summary>Moves to time t (0..duration, delay excluded) and applies it; forward fires sequence callbacks passed.</summary>
        internal abstract void GotoPos(double t, bool forward);

        internal void Update(float dt)
        {
            if (TargetGone) { Kill(false); return; }
            if (!playing) return;
            if (!backwards && delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return;
                dt = (float)-delayLeft;
                delayLeft = 0;
            }
            GotoPos(Math.Clamp(position + (backwards ? -dt : dt), 0, duration), !backwards);
            if (!active) return;
            if (backwards ? position <= 0 : position >= duration)
            {
                playing = false;
                if (!backwards && autoKill) Kill(false);
            }
        }

        internal virtual void Kill(bool complete)
        {
            if (!active) return;
            if (complete) GotoPos(duration, true);
            active = false;
            playing = false;
            DOTween.tweens.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> apply;
        readonly Action startup;

        internal Tweener(float duration, Action<float> apply, Action startup = null, UnityEngine.Object target = null)
        {
            this.duration = duration; this.apply = apply; this.startup = startup; this.target = target;
        }

        internal override void GotoPos(double t, bool forward)
        {
            if (TargetGone) { Kill(false); return; }
            if (!started) { started = true; startup?.Invoke(); }
            position = t;
            float p = duration <= 0 ? 1 : (float)(t / duration);
            apply(ease == Ease.OutQuad ? p * (2 - p) : p);
        }
    }

    public class Sequence : Tween
    {
        class Item { public double at; public Tween child; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new();

        internal Sequence() { ease = Ease.Linear; }

        internal void AddChild(Tween t)
        {
            DOTween.tweens.Remove(t);
            t.owner = this;
            items.Add(new Item { at = duration + t.delay, child = t });
            duration += t.delay + t.duration;
        }

        internal void AddCallback(TweenCallback cb) => items.Add(new Item { at = duration, callback = cb });
        internal void AddInterval(float interval) => duration += interval;

        internal override void GotoPos(double t, bool forward)
        {
            position = t;
            started = true;
            for (int k = 0; k < items.Count && active; k++)
            {
                var it = items[forward ? k : items.Count - 1 - k];
                if (it.callback != null)
                {
                    if (forward && !it.fired && it.at <= t)
                    {
                        it.fired = true;
                        try { it.callback(); }
                        catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                    }
                    else if (!forward && (it.at > t || t == 0)) it.fired = false;
                }
                else if (it.child.active && (t >= it.at || it.child.started))
                    it.child.GotoPos(Math.Clamp(t - it.at, 0, it.child.duration), forward);
            }
        }

        internal override void Kill(bool complete)
        {
            if (!active) return;
            base.Kill(complete);
            foreach (var it in items) it.child?.Kill(false);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new();

        static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Add(new Tweener(duration, p => setter(startValue + (endValue - startValue) * p)));

        internal static Tweener To(UnityEngine.Transform target, float duration, Action<float> apply, Action startup)
            => Add(new Tweener(duration, apply, startup, target));

        /// <summary>Stand-in only: advances every playing tween by deltaTime (called once a frame by the engine stand-in).</summary>
        internal static void StandInUpdate(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
                if (t.active && t.owner == null) t.Update(deltaTime);
        }
    }
}
