// Stand-in for DOTween (not available for this build): the DOTween entry points and the frame hook that finishes playing tweens on the next frame.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour { Default, Verbose }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        sealed class Settings : IDOTweenInit
        {
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) { return this; }
        }

        /// <summary>
        /// All three options are ignored here, and SetCapacity on the result reserves nothing.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            TweenManager.Awaken();
            return new Settings();
        }

        public static Sequence Sequence() { return TweenManager.Add(new Sequence()); }

        public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            return TweenManager.Add(new ValueTweener<T>(null, () => getter(), v => setter(v), endValue, duration));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = TweenManager.Find(targetOrId);
            found.ForEach(t => t.Kill(complete));
            return found.Count;
        }

        public static bool IsTweening(object targetOrId) { return TweenManager.Find(targetOrId).Any(t => t.playing); }

        public static int TogglePause(object targetOrId)
        {
            var found = TweenManager.Find(targetOrId);
            found.ForEach(t => t.playing = !t.playing);
            return found.Count;
        }

        public static int Rewind(object targetOrId, bool includeDelay = true)
        {
            var found = TweenManager.Find(targetOrId);
            found.ForEach(t => t.Rewind());
            return found.Count;
        }

        /// <summary>
        /// The destroy argument is ignored, so the [DOTween] object stays; DOTween also destroys
        /// that object and resets its initialization when it is true.
        /// </summary>
        public static void Clear(bool destroy = false)
        {
            foreach (var t in TweenManager.tweens) t.killed = true;
            TweenManager.tweens.Clear();
        }
    }

    static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        internal static void Awaken()
        {
            if (!component) component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            Awaken();
            tweens.Add(t);
            return t;
        }

        internal static List<Tween> Find(object targetOrId) { return tweens.Where(t => t.Has(targetOrId)).ToList(); }

        internal static void Update()
        {
            foreach (var t in tweens.ToList())
                if (t.playing && !t.started && !t.killed) t.Run();
        }

        internal static void Destroyed(DOTweenComponent c)
        {
            if (c != component) return;
            DOTween.Clear();
            component = null;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(); }
        void OnDestroy() { TweenManager.Destroyed(this); }
    }
}
