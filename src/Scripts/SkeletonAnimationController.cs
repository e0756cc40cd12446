/*
 * Extension methods for a Spine SkeletonAnimation. SetSkin switches the skin, then resets to the
 * setup pose. PlayeAnimation plays an animation on track 0, replacing whatever plays there, with
 * an optional callback on the entry's Complete event.
 */
using Spine;

/// <summary>
/// Skin and animation calls on a Spine skeleton animation.
/// </summary>
public static class SkeletonAnimationController
{
    public static void SetSkin(this SkeletonAnimation animation, string skinName)
    {
        animation.Skeleton.SetSkin(skinName);
        animation.Skeleton.SetToSetupPose();
    }

    public static void PlayeAnimation(this SkeletonAnimation animation, string animationName, bool loop, AnimationState.CompleteDelegate complete = null)
    {
        var entry = animation.state.SetAnimation(0, animationName, loop);
        if (complete != null)
        {
            entry.Complete += complete;
        }
    }
}
