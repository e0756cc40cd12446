// Stand-in for DOTween (not available for this build): the chained settings and controls of a tween (ease is not used: tweens jump to their end).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { return t; }
        public static T SetEase<T>(this T t, UnityEngine.AnimationCurve animCurve) where T : Tween { return t; }
        /// <summary>
        /// SetDelay and SetUpdate return the tween unchanged, so a delay is never waited for and
        /// the update type has no effect, unlike in DOTween.
        /// </summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween { return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T From<T>(this T t, bool isRelative = false) where T : Tweener { t.SetFrom(isRelative); return t; }

        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.killed)
            {
                t.playing = true;
                TweenManager.Awaken();
            }
            return t;
        }
    }
}
