// Stand-in for DOTween (not available for this build): tweens and sequences. A playing tween jumps to its end value on the next frame and runs its callbacks; in Unity it would move there over its duration (the chosen simplification).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, OutCubic, OutQuart, OutSine, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal object id, target;
        internal float duration;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal bool autoKill = true, playing = true, started, complete, killed;
        internal Sequence owner;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        internal Tween() { }

        internal float FullDuration { get { return loops < 0 ? duration : duration * Math.Max(loops, 1); } }

        internal bool Has(object targetOrId) { return Equals(id, targetOrId) || Equals(target, targetOrId); }

        internal bool TargetGone { get { return target is UnityEngine.Object o && !o; } }

        internal abstract void GotoEnd();
        internal abstract void GotoStart();

        internal void Run()
        {
            if (killed || complete) return;
            if (TargetGone) { Kill(); return; }
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            // With infinite loops (loops below zero), one pass runs and the tween is left started
            // but not complete, so TweenManager.Update never runs it again and OnComplete never
            // fires. In DOTween such a tween keeps cycling and calls OnStepComplete on every loop.
            int count = loops < 0 ? 1 : Math.Max(loops, 1);
            for (int i = 0; i < count; i++)
            {
                // Incremental behaves as Restart here: every pass lands on the same end value,
                // while DOTween adds the change again on each incremental loop.
                if (loopType == LoopType.Yoyo && i % 2 == 1) GotoStart();
                else GotoEnd();
                completedLoops++;
                onUpdate?.Invoke();
                onStepComplete?.Invoke();
            }
            if (loops < 0) return;
            complete = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill && owner == null) Kill();
        }

        internal void Rewind()
        {
            if (killed) return;
            GotoStart();
            started = complete = playing = false;
            completedLoops = 0;
        }

        public bool IsComplete() { return complete; }
        public int CompletedLoops() { return completedLoops; }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Run();
            killed = true;
            playing = false;
            TweenManager.tweens.Remove(this);
        }

        public void Restart(bool includeDelay = true)
        {
            if (killed) return;
            Rewind();
            playing = true;
            TweenManager.Awaken();
        }

        public void Goto(float to, bool andPlay = false)
        {
            if (killed) return;
            // Any positive time counts as the end, whatever the duration; DOTween moves to that
            // exact position instead.
            if (to <= 0f) Rewind();
            else Run();
            playing = andPlay && !complete;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
        internal abstract void SetFrom(bool isRelative);
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, T> plus;
        readonly bool endAtStart;
        T startValue, endValue;
        bool hasStart, from, fromRelative;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, T> plus = null, bool endAtStart = false)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.plus = plus;
            this.endAtStart = endAtStart;
        }

        internal override void SetFrom(bool isRelative)
        {
            from = true;
            fromRelative = isRelative;
            Capture();
        }

        void Capture()
        {
            if (hasStart) return;
            hasStart = true;
            startValue = getter();
            if (endAtStart) endValue = startValue;
            if (!from) return;
            var current = startValue;
            startValue = fromRelative ? plus(current, endValue) : endValue;
            endValue = current;
            setter(startValue);
        }

        internal override void GotoEnd()
        {
            Capture();
            if (!TargetGone) setter(endValue);
        }

        internal override void GotoStart()
        {
            if (hasStart && !TargetGone) setter(startValue);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, object>> items = new List<KeyValuePair<float, object>>();
        float lastStart;

        internal Sequence() { }

        // Items are kept by the time they end at, which is the order they finish in.
        Sequence Add(float at, object item)
        {
            float end = at;
            if (item is Tween t)
            {
                TweenManager.tweens.Remove(t);
                t.owner = this;
                end += t.FullDuration;
                duration = Math.Max(duration, end);
            }
            items.Add(new KeyValuePair<float, object>(end, item));
            lastStart = at;
            return this;
        }

        public Sequence Append(Tween t) { return Add(duration, t); }
        public Sequence Join(Tween t) { return Add(lastStart, t); }
        public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t); }
        public Sequence AppendCallback(TweenCallback callback) { return Add(duration, callback); }
        public Sequence InsertCallback(float atPosition, TweenCallback callback) { return Add(atPosition, callback); }
        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void GotoEnd()
        {
            foreach (var item in items.OrderBy(i => i.Key).ToList())
            {
                if (killed) return;
                if (item.Value is Tween t)
                {
                    t.started = t.complete = false;
                    t.Run();
                }
                else ((TweenCallback)item.Value)();
            }
        }

        internal override void GotoStart()
        {
            foreach (var item in items.OrderByDescending(i => i.Key))
                if (item.Value is Tween t) t.Rewind();
        }
    }
}
