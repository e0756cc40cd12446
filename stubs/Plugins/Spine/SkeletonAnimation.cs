// Stand-in for the Spine runtime (not available for this build): skeletons without data, whose animations have no length (a non-looping one completes on the next frame). spine-unity moved SkeletonAnimation from the global namespace to Spine.Unity and src names both: the newer name derives from the older.
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public Spine.AnimationState state { get; private set; } = new Spine.AnimationState();
    public Skeleton Skeleton { get; private set; } = new Skeleton();

    public void Reset()
    {
        state = new Spine.AnimationState();
        Skeleton = new Skeleton();
    }

    void Update() { state.Update(); }
}

public class SkeletonAnimator : MonoBehaviour { }

namespace Spine.Unity
{
    public class SkeletonAnimation : global::SkeletonAnimation { }
}

namespace Spine
{
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex) { tracks.Remove(trackIndex); }

        internal void Update()
        {
            foreach (var track in new List<KeyValuePair<int, TrackEntry>>(tracks))
                if (!track.Value.loop && !track.Value.completed)
                {
                    track.Value.completed = true;
                    track.Value.OnComplete(this, track.Key);
                }
        }
    }

    public class TrackEntry
    {
        internal bool loop, completed;

        public event AnimationState.CompleteDelegate Complete;

        internal void OnComplete(AnimationState state, int trackIndex) { Complete?.Invoke(state, trackIndex, 1); }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; } = new SkeletonData();
        public string Skin { get; private set; }

        public void SetSkin(string skinName) { Skin = skinName; }
        public void SetToSetupPose() { }
    }

    public class SkeletonData
    {
        /// <summary>
        /// Always null in this stub. Spine's FindSkin returns the skin of that name, and null only
        /// when there is none.
        /// </summary>
        public Skin FindSkin(string skinName) { return null; }
    }

    public class Skin { }
}
