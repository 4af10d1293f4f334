// Stand-in for the Spine runtime (Spine, Spine.Unity): a renderer, so plain: named animations of a fixed length, End events, skins and slot colours kept; only the members the game calls.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Spine
{
    public delegate void StartEndDelegate(AnimationState state, int trackIndex);

    public class TrackEntry
    {
        internal readonly bool loop;
        internal float delay, time;
        internal bool ended;
        internal TrackEntry next;

        internal TrackEntry(bool loop, float delay)
        {
            this.loop = loop;
            this.delay = delay;
        }
    }

    // Every animation lasts Duration seconds (a looping one repeats it); entries queued with
    // AddAnimation start after the previous one, End is raised once for each entry that ends or is replaced.
    public class AnimationState
    {
        internal const float Duration = 1f;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event StartEndDelegate End;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            var entry = new TrackEntry(loop, 0f);
            tracks[trackIndex] = entry;
            if (old != null) Ended(old, trackIndex);
            return entry;
        }

        // A delay <= 0 counts from the end of the previous entry.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = trackIndex < tracks.Count ? tracks[trackIndex] : null;
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            var entry = new TrackEntry(loop, delay <= 0f ? Duration + delay : delay);
            last.next = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                current.time += delta;
                while (current.next != null && current.time >= current.next.delay)
                {
                    TrackEntry next = current.next;
                    next.time = current.time - next.delay;
                    tracks[i] = next;
                    Ended(current, i);
                    if (tracks[i] != next) break;
                    current = next;
                }
                current = tracks[i];
                if (current != null && !current.loop && current.next == null && current.time >= Duration) Ended(current, i);
            }
        }

        void Ended(TrackEntry entry, int trackIndex)
        {
            if (entry.ended) return;
            entry.ended = true;
            End?.Invoke(this, trackIndex);
        }
    }

    public class Skin
    {
        internal Skin(string name) { Name = name; }
        public string Name { get; }
    }

    public class Slot
    {
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
    }

    public class Skeleton
    {
        public List<Slot> slots { get; } = new List<Slot>();
        public Skin Skin { get; private set; }

        public void SetSkin(string skinName) { Skin = new Skin(skinName); }
    }
}

namespace Spine.Unity
{
    // Each component instance owns its skeleton and state (kept outside its fields, so a copy made by
    // Instantiate starts fresh, as Spine builds them when a component loads).
    internal static class Owned
    {
        static readonly ConditionalWeakTable<object, Skeleton> skeletons = new ConditionalWeakTable<object, Skeleton>();
        static readonly ConditionalWeakTable<object, Spine.AnimationState> states = new ConditionalWeakTable<object, Spine.AnimationState>();
        public static Skeleton SkeletonOf(object owner) => skeletons.GetValue(owner, _ => new Skeleton());
        public static Spine.AnimationState StateOf(object owner) => states.GetValue(owner, _ => new Spine.AnimationState());
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton => Owned.SkeletonOf(this);
    }

    public class SkeletonAnimator : MonoBehaviour
    {
        public Skeleton skeleton => Owned.SkeletonOf(this);
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public Skeleton Skeleton => Owned.SkeletonOf(this);
        public Spine.AnimationState AnimationState => Owned.StateOf(this);

        void Update() { AnimationState.Update(Time.deltaTime); }
    }
}
