// A small working replacement of the DOTween tweening library: tweens of a Transform, advanced
// each frame by game time from a hidden behaviour that the library makes for itself. Only the
// members that the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutBack, OutElastic }

    /// <summary>Rotations go by their Euler angles, past 360 when the end value is.</summary>
    public enum RotateMode { FastBeyond360 }

    /// <summary>
    /// Moves a value of its target from one vector to another over its duration, plus an offset
    /// (a hop, a punch or a shake) that is zero at both ends.
    /// </summary>
    public class Tween
    {
        internal readonly Transform target;
        readonly Action<Vector3> apply;
        readonly float duration;
        Vector3 from, to;
        internal Func<float, Vector3> offset = t => Vector3.zero;
        internal bool killed;
        float elapsed;
        int loops = 1, loop;
        Ease ease = Ease.OutQuad;
        Action onComplete, onStepComplete;

        internal Tween(Transform target, Vector3 from, Vector3 to, float duration, Action<Vector3> apply)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        public Tween SetEase(Ease ease) => Set(() => this.ease = ease);
        public Tween SetLoops(int loops) => Set(() => this.loops = loops);
        public Tween OnComplete(Action action) => Set(() => onComplete = action);
        public Tween OnStepComplete(Action action) => Set(() => onStepComplete = action);

        /// <summary>Starts from fromValue instead, set at once.</summary>
        public Tween From(Vector3 fromValue) => Set(() => apply(from = fromValue));

        Tween Set(Action change)
        {
            change();
            return this;
        }

        /// <summary>True once the tween is over: done, killed, or its target destroyed.</summary>
        internal bool Advance(float deltaTime)
        {
            if (killed || !target)
                return true;
            elapsed += deltaTime;
            float t = duration > 0 ? Math.Min(elapsed / duration, 1) : 1;
            apply(from + (to - from) * Eased(t) + offset(t));
            if (t < 1)
                return false;
            onStepComplete?.Invoke();
            if (++loop < loops)
            {
                elapsed -= duration;
                return false;
            }
            onComplete?.Invoke();
            return true;
        }

        float Eased(float t) => ease switch
        {
            Ease.Linear => t,
            Ease.OutBack => 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1),
            Ease.OutElastic => t >= 1 ? 1 : 1 + (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3)),
            _ => 1 - (1 - t) * (1 - t),
        };
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tween(target, target.localScale, endValue, duration, v => target.localScale = v);

        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            new Tween(target, target.localEulerAngles, endValue, duration, v => target.localEulerAngles = v);

        /// <summary>numJumps arcs of jumpPower on the way to endValue.</summary>
        public static Tween DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            new Tween(target, target.localPosition, endValue, duration, v => target.localPosition = v)
            {
                offset = t => Vector3.up * (jumpPower * (float)Math.Abs(Math.Sin(Math.PI * numJumps * t)))
            };

        /// <summary>Swings vibrato times toward punch and back, dying out; elasticity scales the swings back.</summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) =>
            new Tween(target, target.localScale, target.localScale, duration, v => target.localScale = v)
            {
                offset = t =>
                {
                    float swing = (float)Math.Sin(Math.PI * vibrato * t);
                    return punch * ((1 - t) * (swing < 0 ? swing * elasticity : swing));
                }
            };

        /// <summary>Shakes vibrato times by strength, each shake turned off the diagonal by up to randomness degrees.</summary>
        public static Tween DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
            new Tween(target, target.localScale, target.localScale, duration, v => target.localScale = v)
            {
                offset = t => (Vector3.one + UnityEngine.Random.insideUnitSphere * (randomness / 90)).normalized
                    * (strength * (float)Math.Sin(Math.PI * vibrato * t) * (fadeOut ? 1 - t : 1))
            };

        public static void DOKill(this Transform target) => TweenRunner.Kill(target);
    }

    /// <summary>The hidden behaviour that advances every tween once a frame by game time.</summary>
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (!instance)
                instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            instance.tweens.Add(tween);
        }

        internal static void Kill(Transform target)
        {
            if (instance)
                foreach (var tween in instance.tweens)
                    if (tween.target == target)
                        tween.killed = true;
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
                if (tween.Advance(Time.deltaTime))
                    tweens.Remove(tween);
        }
    }
}
