// Replacement for DOTween (DG.Tweening): tweens that really interpolate, advanced by the stand-in's
// frame loop. Eases, delays, loops (Restart, Yoyo, -1 forever), From, sequences, callbacks,
// unscaled updates and waiting on completion; only the shortcuts that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only five eases exist in this stub, while DOTween's Ease has many more. The default each
    /// tween starts with, OutQuad, is DOTween's default too.
    /// </summary>
    public enum Ease { OutQuad, OutCubic, InOutSine, OutBack, InBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, started, completed, killed, nested;
        internal TweenCallback onComplete;

        internal bool Active => !killed && !completed;
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>A tween inside a sequence is controlled by the sequence only.</summary>
        public void Kill(bool complete = false)
        {
            if (!nested) KillNow(complete);
        }

        internal void KillNow(bool complete)
        {
            if (!Active) return;
            if (complete && loops >= 0) Goto(FullDuration);
            killed = true;
            OnKill();
        }

        internal virtual void OnKill() { }

        public YieldInstruction WaitForCompletion() => new TweenWait(this);

        // Moves the tween to time t (delay included), applying its value and firing OnComplete at the end.
        internal virtual void Goto(float t)
        {
            if (!Active) return;
            if (target is UnityEngine.Object o && !o) { killed = true; return; }
            elapsed = t;
            if (t < delay) return;
            if (!started) { started = true; Startup(); }
            float p = t - delay, f;
            bool done = loops >= 0 && p >= duration * loops;
            if (done) f = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f;
            else
            {
                int loop = duration > 0f ? (int)(p / duration) : 0;
                f = duration > 0f ? (p - loop * duration) / duration : 1f;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            }
            Apply(Evaluate(ease, f));
            if (done)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void Startup() { }
        internal virtual void Apply(float eased) { }

        internal static float Evaluate(Ease ease, float f)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.OutCubic: return 1f - (1f - f) * (1f - f) * (1f - f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * f) - 1f) / 2f;
                case Ease.OutBack: return 1f + c3 * MathF.Pow(f - 1f, 3f) + c1 * MathF.Pow(f - 1f, 2f);
                case Ease.InBack: return c3 * f * f * f - c1 * f * f;
                default: return f * (2f - f);
            }
        }
    }

    sealed class TweenWait : YieldInstruction, IEnumerator
    {
        readonly Tween tween;
        public TweenWait(Tween tween) { this.tween = tween; }
        public bool MoveNext() => tween.Active;
        public object Current => null;
        public void Reset() { }
    }

    /// <summary>A tween of one value, read and written through a getter and a setter.</summary>
    public sealed class Tweener<T> : Tween
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        internal Func<T, T, T> fixEnd;   // adjusts the end to the start, e.g. the shortest rotation
        T startValue, endValue;
        bool fromSet;

        internal Tweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.Add(this);
        }

        /// <summary>Starts the tween from the given value (set at once) instead of the current one.</summary>
        public Tweener<T> From(T fromValue)
        {
            startValue = fromValue;
            fromSet = true;
            setter(fromValue);
            return this;
        }

        internal override void Startup()
        {
            if (!fromSet) startValue = getter();
            if (fixEnd != null) endValue = fixEnd(startValue, endValue);
        }

        internal override void Apply(float eased) => setter(lerp(startValue, endValue, eased));
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastStart;

        internal Sequence() { DOTween.Add(this); }

        Sequence Put(float time, Tween t)
        {
            if (t == null) return this;
            DOTween.Remove(t);
            t.nested = true;
            items.Add(new Item { time = time, tween = t });
            duration = Mathf.Max(duration, time + t.FullDuration);
            return this;
        }

        public Sequence Append(Tween t)
        {
            lastStart = duration;
            return Put(duration, t);
        }

        public Sequence Join(Tween t) => Put(lastStart, t);
        public Sequence Insert(float atPosition, Tween t) => Put(atPosition, t);

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { time = duration, callback = callback });
            return this;
        }

        /// <summary>
        /// A sequence's own ease and loops are never read here, so SetEase and SetLoops on a
        /// Sequence have no effect in this stub, unlike DOTween, where a whole sequence can be
        /// eased and looped.
        /// </summary>
        internal override void Goto(float t)
        {
            if (!Active) return;
            elapsed = t;
            float p = t - delay;
            if (p < 0f) return;
            foreach (var item in items)
            {
                if (p < item.time) continue;
                if (item.tween != null) item.tween.Goto(p - item.time);
                else if (!item.fired) { item.fired = true; item.callback(); }
                if (!Active) return;
            }
            if (p >= duration)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal override void OnKill()
        {
            foreach (var item in items) item.tween?.KillNow(false);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.TweenUpdate += Update;
            Engine.OnReset += () => tweens.Clear();
        }

        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t) => tweens.Remove(t);

        public static Sequence Sequence() => new Sequence();

        static void Update(float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
                t.Goto(t.elapsed + (t.unscaled ? unscaledDt : dt));
            tweens.RemoveAll(t => !t.Active);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.Active && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            tweens.RemoveAll(t => !t.Active);
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tweener<float>(null, () => 0f, _ => { }, 0f, delay, (a, b, f) => a);
            t.unscaled = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
