// Stand-in for the DOTween tween engine (DG.Tweening): tweens, sequences and shortcuts ticked each frame on scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>Ticks the root tweens each frame by Time.deltaTime.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> Tweens = new List<Tween>();

        private void Update()
        {
            float dt = Time.deltaTime;
            int n = Tweens.Count;
            for (int i = 0; i < n && i < Tweens.Count; i++)
            {
                Tween t = Tweens[i];
                if (!t.Root) continue;
                t.Elapsed += dt;
                if (!t.Goto(t.Elapsed)) t.Kill();
            }
            Tweens.RemoveAll(t => !t.Root);
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutCubic, OutBack }

    /// <summary>Global entry points: creates tweens and sequences and keeps the ticking object alive.</summary>
    public static class DOTween
    {
        private static DOTweenComponent _component;

        static DOTween()
        {
            UnityEngine.Engine.Restarted += () =>
            {
                if ((object)_component != null) _component.Tweens.Clear();
                _component = null;
            };
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (_component == null)
                _component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            _component.Tweens.Add(t);
            return t;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Make(getter, setter, endValue, duration, null, ShortcutExtensions.Lerp);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Tweener.Make(getter, setter, endValue, duration, null, ShortcutExtensions.Lerp);
    }

    /// <summary>Base of tweens and sequences: timing, completion, kill.</summary>
    public abstract class Tween
    {
        // Float sums of frame times fall just short of exact ends, so ends within this count as reached.
        internal const float Epsilon = 1e-5f;
        internal float Duration, Elapsed;
        internal bool Nested, Killed, Complete;
        internal UnityEngine.Object Target;
        internal TweenCallback OnCompleteCallback;

        internal bool Root => !Nested && !Killed && !Complete;
        internal bool TargetGone => (object)Target != null && Target == null;

        public bool IsPlaying() => !Killed && !Complete;

        public void Kill() => Killed = true;

        internal void Finish()
        {
            Complete = true;
            OnCompleteCallback?.Invoke();
        }

        // Moves to the given time since its own start; false if its target was destroyed.
        internal abstract bool Goto(float time);
    }

    /// <summary>A single value tween from the value read at its first run to an end value.</summary>
    public class Tweener : Tween
    {
        internal Ease Ease = Ease.OutQuad;
        private Action _startup;
        private Action<float> _apply;
        private bool _started;

        internal static Tweener Make<T>(DOGetter<T> get, DOSetter<T> set, T end, float duration, UnityEngine.Object target, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return DOTween.Add(new Tweener { Duration = duration, Target = target, _startup = () => start = get(), _apply = k => set(lerp(start, end, k)) });
        }

        internal override bool Goto(float time)
        {
            if (Killed || Complete) return true;
            if (TargetGone) return false;
            if (!_started) { _started = true; _startup(); }
            float k = time >= Duration - Epsilon ? 1f : Mathf.Clamp01(time / Duration);
            _apply(Evaluate(k));
            if (k >= 1f) Finish();
            return true;
        }

        private float Evaluate(float k)
        {
            switch (Ease)
            {
                case Ease.OutQuad: return Easing.Quadratic.Out(k);
                case Ease.OutCubic: return Easing.Cubic.Out(k);
                case Ease.OutBack: return Easing.Back.Out(k);
                default: return k;
            }
        }
    }

    /// <summary>A timeline of tweens: Append after the end, Join with the last appended, intervals to wait.</summary>
    public class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();
        private float _lastInsert;

        public Sequence Append(Tween t) { _lastInsert = Duration; return Insert(Duration, t); }

        public Sequence Join(Tween t) => Insert(_lastInsert, t);

        public Sequence AppendInterval(float interval)
        {
            _lastInsert = Duration;
            Duration += interval;
            return this;
        }

        private Sequence Insert(float at, Tween t)
        {
            t.Nested = true;
            _items.Add(new KeyValuePair<float, Tween>(at, t));
            Duration = Math.Max(Duration, at + t.Duration);
            return this;
        }

        internal override bool Goto(float time)
        {
            if (Killed || Complete) return true;
            bool end = time >= Duration - Epsilon;
            for (int i = 0; i < _items.Count && !Killed; i++)
            {
                float at = _items[i].Key;
                Tween t = _items[i].Value;
                if (time >= at && !t.Killed && !t.Complete && !t.Goto(end ? float.PositiveInfinity : time - at)) return false;
            }
            if (end && !Killed) Finish();
            return true;
        }
    }

    /// <summary>Chained settings shared by tweens and sequences.</summary>
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.Ease = ease;
            return t;
        }
    }

    /// <summary>DO* shortcuts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        internal static Color Lerp(Color a, Color b, float k) =>
            new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
        internal static float Lerp(float a, float b, float k) => a + (b - a) * k;

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Tweener.Make(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, target, Lerp);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Tweener.Make(() => target.volume, v => target.volume = v, endValue, duration, target, Lerp);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            Tweener.Make(() => target.color, c => target.color = c, endValue, duration, target, Lerp);

        public static Tweener DOColor(this Camera target, Color endValue, float duration) =>
            Tweener.Make(() => target.backgroundColor, c => target.backgroundColor = c, endValue, duration, target, Lerp);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) =>
            Tweener.Make(() => target.fieldOfView, v => target.fieldOfView = v, endValue, duration, target, Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(() => target.localScale, v => target.localScale = v, endValue, duration, target, Lerp);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(() => target.position, v => target.position = v, endValue, duration, target, Lerp);
    }
}
