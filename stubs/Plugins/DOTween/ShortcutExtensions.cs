// Stand-in for DOTween (not available for this build): the shortcut tweens on Transform and the kill/rewind shortcuts on components.
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360 }

    public static class ShortcutExtensions
    {
        static Tweener Make<T>(Transform target, System.Func<T> getter, System.Action<T> setter, T endValue, float duration, System.Func<T, T, T> plus = null)
        {
            return TweenManager.Add(new ValueTweener<T>(target, getter, setter, endValue, duration, plus));
        }

        static float Plus(float a, float b) { return a + b; }
        static Vector3 Plus(Vector3 a, Vector3 b) { return a + b; }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Plus);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration, Plus);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration, Plus);
        }

        /// <summary>
        /// snapping is ignored in these move shortcuts; DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Plus);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration, Plus);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, Plus);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration, Plus);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, duration, Plus);
        }

        /// <summary>
        /// mode is ignored and the Euler angles are set directly to endValue; in DOTween the mode
        /// chooses the path the rotation takes.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Plus);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Plus);
        }

        /// <summary>
        /// strength, vibrato and randomness are ignored, so no shaking happens. endAtStart makes
        /// the end value the rotation read on the first run, so the tween only sets back the
        /// rotation the transform already had.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f)
        {
            return TweenManager.Add(new ValueTweener<Quaternion>(target, () => target.localRotation, v => target.localRotation = v, Quaternion.identity, duration, null, true));
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DORewind(this Component target, bool includeDelay = true) { return DOTween.Rewind(target, includeDelay); }
    }
}
