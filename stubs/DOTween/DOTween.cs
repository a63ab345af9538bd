// Replacement for the DOTween library (DG.Tweening), on the engine stand-in: linear tweens that a
// hidden behaviour advances every frame, and sequences that play their tweens one after another.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal TweenCallback onComplete;

        // Returns true once finished.
        internal abstract bool Advance(float dt);

        internal bool Finish()
        {
            onComplete?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
        private readonly Action begin;
        private readonly Action<float> apply;
        private readonly float duration;
        private float elapsed;
        private bool started;

        internal Tweener(Action begin, Action<float> apply, float duration)
        {
            this.begin = begin;
            this.apply = apply;
            this.duration = duration;
            TweenRunner.Get().tweens.Add(this);
        }

        internal override bool Advance(float dt)
        {
            if (!started)
            {
                started = true;
                begin();
            }
            elapsed += dt;
            // Progress is linear here. DOTween tweens default to the OutQuad ease, so values part
            // way through differ from the library's.
            float t = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
            apply(t);
            return t >= 1 && Finish();
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> queue = new List<Tween>();

        // A tween put into the sequence no longer runs alone.
        public Sequence Append(Tween t)
        {
            TweenRunner.Get().tweens.Remove(t);
            queue.Add(t);
            return this;
        }

        internal override bool Advance(float dt)
        {
            if (queue.Count > 0 && queue[0].Advance(dt))
            {
                queue.RemoveAt(0);
            }
            return queue.Count == 0 && Finish();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            TweenRunner.Get().tweens.Add(s);
            return s;
        }
    }

    // The hidden behaviour that runs every tween each frame.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;
        internal readonly List<Tween> tweens = new List<Tween>();

        internal static TweenRunner Get()
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave }.AddComponent<TweenRunner>();
            }
            return instance;
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (tweens.Contains(t) && t.Advance(Time.deltaTime))
                {
                    tweens.Remove(t);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(() => from = target.position, t => target.position = Vector3.Lerp(from, endValue, t), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(() => from = target.localScale, t => target.localScale = Vector3.Lerp(from, endValue, t), duration);
        }

        // Adds the rotation bit by bit, so it blends with other rotations.
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            float done = 0;
            return new Tweener(() => { }, t =>
            {
                Quaternion step = Quaternion.Euler(byValue * (t - done));
                done = t;
                if (mode == RotateMode.WorldAxisAdd)
                {
                    target.rotation = step * target.rotation;
                }
                else
                {
                    target.localRotation = target.localRotation * step;
                }
            }, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            Color from = Color.white;
            return new Tweener(() => from = target.color, t => target.color = Color.Lerp(from, endValue, t), duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
