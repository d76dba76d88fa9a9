// Stand-in for DOTween (DG.Tweening): the extension methods the scripts call. Not the real thing.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active) return;
            t.delayLeft = 0;
            t.GotoPos(Math.Clamp(to, 0, t.duration), to >= t.position);
            t.playing = andPlay;
        }

        public static void PlayForward(this Tween t) { if (t != null) { t.backwards = false; t.playing = true; } }
        public static void PlayBackwards(this Tween t) { if (t != null) { t.backwards = true; t.playing = true; } }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active) return;
            t.GotoPos(0, false);
            t.playing = false;
            t.delayLeft = includeDelay ? t.delay : 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.AddChild(t); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.AddCallback(callback); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            if (!t.started) t.delayLeft = delay;
            return t;
        }
    }

    /// <summary>Transform shortcuts; start values are read when the tween first runs. Snapping is ignored.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return DOTween.To(target, duration, p => target.position = from + (endValue - from) * p, () => from = target.position);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.To(target, duration, p => target.localScale = from + (endValue - from) * p, () => from = target.localScale);
        }

        /// <summary>Random offsets within strength around the start position (fading out if asked), back to it at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness,
            bool snapping, bool fadeOut, ShakeRandomnessMode randomnessMode)
        {
            // vibrato, randomness, snapping and randomnessMode are ignored here. Every update
            // draws a fresh random offset, so the shake jitters once per frame instead of
            // following the path of shakes that DOTween builds from vibrato and randomness.
            Vector3 from = default;
            var rnd = new System.Random();
            float R() => (float)(rnd.NextDouble() * 2 - 1);
            return DOTween.To(target, duration, p =>
            {
                float k = p >= 1 ? 0 : fadeOut ? 1 - p : 1;
                target.position = from + new Vector3(R() * strength.x, R() * strength.y, R() * strength.z) * k;
            }, () => from = target.position).SetEase(Ease.Linear);
        }
    }
}
