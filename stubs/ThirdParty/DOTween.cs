// Stand-in for DOTween's tween API (DG.Tweening): tweens advanced by the engine's frame loop,
// linear interpolation (ease is ignored), the end value set exactly, then onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutExpo = 18,
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;

        // Advances by dt; true when finished.
        internal abstract bool Advance(float dt);

        internal abstract bool TargetAlive { get; }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tween of one value read and written through delegates.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly T endValue;
        private readonly float duration;
        private readonly T startValue;
        private float elapsed;

        /// <summary>
        /// The getter is called here, when the tween is made; real DOTween reads the start value
        /// when the tween starts up on its first update.
        /// </summary>
        public ValueTweener(UnityEngine.Object target, Func<T> getter, Action<T> setter,
            Func<T, T, float, T> lerp, T endValue, float duration)
        {
            this.target = target;
            this.setter = setter;
            this.lerp = lerp;
            this.endValue = endValue;
            this.duration = duration;
            // The start value is the value when the tween is made.
            startValue = getter();
        }

        internal override bool TargetAlive
        {
            get { return target; }
        }

        internal override bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed >= duration)
            {
                setter(endValue);
                return true;
            }
            setter(lerp(startValue, endValue, elapsed / duration));
            return false;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(Tweener tween)
        {
            tweens.Add(tween);
            return tween;
        }

        // One frame: tweens made during this step start on the next one.
        internal static void Step(float dt)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.TargetAlive)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (tween.Advance(dt))
                {
                    tweens.Remove(tween);
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
        }

        internal static void ResetAll()
        {
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// Returns the tween unchanged, so motion stays linear; real DOTween shapes the progress
        /// with the given ease and does not default to linear.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }
    }

    internal static class Lerp
    {
        public static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        public static Vector3 Vector(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        }

        public static Color Colour(Color a, Color b, float t)
        {
            return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(target, () => target.localScale,
                v => target.localScale = v, Lerp.Vector, endValue, duration));
        }

        /// <summary>
        /// snapping is ignored here; real DOTween rounds the tweened value to whole numbers when it
        /// is true.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new ValueTweener<float>(target, () => target.localPosition.y,
                y =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(p.x, y, p.z);
                },
                Lerp.Float, endValue, duration));
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(target, () => target.alpha,
                a => target.alpha = a, Lerp.Float, endValue, duration));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(target, () => target.color.a,
                a =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r, c.g, c.b, a);
                },
                Lerp.Float, endValue, duration));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Color>(target, () => target.color,
                c => target.color = c, Lerp.Colour, endValue, duration));
        }
    }
}
