// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton characters animated by Spine.
// Plain stand-in: a skeleton holds a list of named animations with their durations (the host
// adds them, as the skeleton data asset would hold them), SetAnimation starts a track entry whose
// time runs in the component's Update on the frame loop, and WaitForSpineAnimationComplete ends
// when the animation has played its duration. Nothing is drawn. Spine itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public float Duration { get; set; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();
        public Animation FindAnimation(string name) { return Animations.Find(a => a.Name == name); }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }
        public Skeleton(SkeletonData data) { Data = data; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; internal set; }
        internal bool replaced;
        internal Func<bool> ownerGone;
        /// <summary>True once the animation has played its duration (its first loop, when
        /// looping), or when another animation took its track or its skeleton is gone.</summary>
        internal bool Ended { get { return replaced || TrackTime >= Animation.Duration || ownerGone(); } }
    }

    public class AnimationState
    {
        /// <summary>Duration of an animation name the skeleton data doesn't list (the scene's
        /// skeleton would have had it).</summary>
        internal const float UnknownDuration = 1f;
        readonly SkeletonData data;
        readonly Func<bool> ownerGone;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(SkeletonData data, Func<bool> ownerGone) { this.data = data; this.ownerGone = ownerGone; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = data.FindAnimation(animationName) ?? new Animation(animationName, UnknownDuration);
            if (tracks.TryGetValue(trackIndex, out TrackEntry old)) old.replaced = true;
            var entry = new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop, ownerGone = ownerGone };
            tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry e in tracks.Values) e.TrackTime += delta;
        }
    }
}

namespace Spine.Unity
{
    /// <summary>What SkeletonGraphic and SkeletonAnimation share: the skeleton data (shared by
    /// clones, as the data asset is) and a state of their own, advanced in Update.</summary>
    public abstract class SkeletonRendererStandIn : MonoBehaviour
    {
        SkeletonData data;
        Skeleton skeleton;
        AnimationState state;
        object stateOwner;

        SkeletonData Data { get { return data ?? (data = new SkeletonData()); } }
        public Skeleton Skeleton
        {
            get { if (skeleton == null || skeleton.Data != Data) skeleton = new Skeleton(Data); return skeleton; }
        }
        public AnimationState AnimationState
        {
            get
            {
                if (state == null || !ReferenceEquals(stateOwner, this))
                {
                    state = new AnimationState(Data, () => this == null);
                    stateOwner = this;
                }
                return state;
            }
        }

        void Update()
        {
            if (state != null && ReferenceEquals(stateOwner, this)) state.Update(Time.deltaTime);
        }
    }

    public class SkeletonGraphic : SkeletonRendererStandIn { }
    public class SkeletonAnimation : SkeletonRendererStandIn { }

    /// <summary>Waits until the track entry's animation has completed.</summary>
    public class WaitForSpineAnimationComplete : CustomYieldInstruction
    {
        readonly TrackEntry entry;
        public WaitForSpineAnimationComplete(TrackEntry trackEntry) { entry = trackEntry; }
        public override bool keepWaiting { get { return entry != null && !entry.Ended; } }
    }
}
