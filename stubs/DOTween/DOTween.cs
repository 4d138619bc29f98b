// Stand-in for DOTween (DG.Tweening): tweens whose values are computed each frame of the engine
// stand-in from their elapsed time, with eases, loops and callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }

    public class Tweener
    {
        internal object target;
        internal Action<float> apply;
        float duration, elapsed;
        int loops = 1;
        LoopType loopType;
        Ease ease = Ease.OutQuad;
        Action onUpdate, onComplete;

        public Tweener OnUpdate(Action action) { onUpdate = action; return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }
        public Tweener SetEase(Ease value) { ease = value; return this; }
        public Tweener SetLoops(int count, LoopType type) { loops = count; loopType = type; return this; }
        /// <summary>
        /// The flag is ignored in this stub, whereas in DOTween true makes the tween run on
        /// unscaled time, unaffected by Time.timeScale.
        /// </summary>
        public Tweener SetUpdate(bool independentUpdate) { return this; }

        internal Tweener(object target, float duration, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.apply = apply;
            DOTween.tweens.Add(this);
        }

        static float Eased(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Advances by dt; true once the tween has ended.</summary>
        internal bool Step(float dt)
        {
            elapsed += dt;
            bool done = loops >= 0 && elapsed >= duration * loops;
            int loop = done ? loops - 1 : duration <= 0 ? 0 : (int)(elapsed / duration);
            float t = done || duration <= 0 ? 1 : (elapsed - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply(Eased(ease, t));
            onUpdate?.Invoke();
            if (done) onComplete?.Invoke();
            return done;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = getter();
            return new Tweener(null, duration, t => setter(from + (endValue - from) * t));
        }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToList())
                if (tweens.Contains(t) && t.Step(dt)) tweens.Remove(t);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Vector3.LerpUnclamped(from, endValue, t));
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(Vector3.one * endValue, duration); }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            float from = target.value;
            return new Tweener(target, duration, t => target.value = from + (endValue - from) * t);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = target.alpha;
            return new Tweener(target, duration, t => target.alpha = from + (endValue - from) * t);
        }

        public static int DOKill(this Component target) { return tweens.RemoveAll(t => t.target == target); }
    }
}
