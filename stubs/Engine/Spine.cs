// Stand-in for the Spine runtime (Spine, Spine.Unity, Spine.Unity.AttachmentTools). Skeletons are blank
// placeholders: every animation asked for exists with one placeholder length, every slot asked for exists,
// and every bone sits at the skeleton's root. Animation tracks advance once per frame of the engine loop and
// fire Complete at the end of a play (each loop for a looping track). Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        public override string ToString() { return Name; }
    }

    public class SkeletonData
    {
        internal const float PlaceholderDuration = 1f;
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        // A placeholder: any named animation exists.
        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) return null;
            if (!animations.TryGetValue(animationName, out var a))
                animations[animationName] = a = new Animation(animationName, PlaceholderDuration);
            return a;
        }
    }

    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name) { }
    }

    public class Slot
    {
        internal Slot(string name) { this.name = name; }
        readonly string name;
        public Attachment Attachment { get; set; }
        public override string ToString() { return name; }
    }

    // A placeholder bone at the skeleton's root, untransformed.
    public class Bone
    {
        internal Bone() { }
        public void LocalToWorld(float localX, float localY, out float worldX, out float worldY)
        {
            worldX = localX;
            worldY = localY;
        }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        public Skeleton(SkeletonData data) { Data = data; }
        public SkeletonData Data { get; }

        // A placeholder: any named bone exists.
        public Bone FindBone(string boneName)
        {
            if (string.IsNullOrEmpty(boneName)) return null;
            if (!bones.TryGetValue(boneName, out var b)) bones[boneName] = b = new Bone();
            return b;
        }

        // A placeholder: any named slot exists.
        public Slot FindSlot(string slotName)
        {
            if (string.IsNullOrEmpty(slotName)) return null;
            if (!slots.TryGetValue(slotName, out var s)) slots[slotName] = s = new Slot(slotName);
            return s;
        }
    }

    public class TrackEntry
    {
        internal bool completedOnce;
        internal TrackEntry(Animation animation, bool loop) { Animation = animation; Loop = loop; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public event AnimationState.TrackEntryDelegate Complete;

        internal void Advance(float delta)
        {
            float last = TrackTime, d = Animation.Duration;
            TrackTime += delta;
            bool complete = Loop
                ? d > 0f && Math.Floor(TrackTime / d) > Math.Floor(last / d)
                : !completedOnce && TrackTime >= d;
            if (!complete) return;
            completedOnce = true;
            Complete?.Invoke(this);
        }
        public override string ToString() { return Animation.Name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        static readonly Animation emptyAnimation = new Animation("<empty>", 0f);
        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { this.data = data; }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = data.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry(animation, loop);
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration) { return SetAnimation(trackIndex, emptyAnimation, false); }

        public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

        // A Complete handler may replace its own or another track; a replaced entry is not advanced further.
        public void Update(float delta)
        {
            foreach (var entry in tracks.ToArray())
                if (entry != null && tracks.Contains(entry)) entry.Advance(delta);
        }
    }

    public class AtlasRegion
    {
        public string name;
        public override string ToString() { return name; }
    }

    public class Atlas
    {
        // Reads the region names of a Spine atlas file: after a blank line comes a page name, then the page's
        // and regions' "key: value" lines; any other line names a region (its properties are indented).
        internal Atlas(string atlasText)
        {
            bool expectPage = true;
            foreach (var line in (atlasText ?? "").Split('\n').Select(l => l.TrimEnd('\r')))
            {
                if (line.Trim().Length == 0) { expectPage = true; continue; }
                if (line.Contains(":") || char.IsWhiteSpace(line[0])) continue;
                if (expectPage) expectPage = false;
                else Regions.Add(new AtlasRegion { name = line.Trim() });
            }
        }
        public List<AtlasRegion> Regions { get; } = new List<AtlasRegion>();
        public AtlasRegion FindRegion(string name) { return Regions.FirstOrDefault(r => r.name == name); }
    }
}

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute { }

    public class SpineAtlasAsset : UnityEngine.Object
    {
        public TextAsset atlasFile;
        [NonSerialized] Atlas atlas;

        public Atlas GetAtlas(bool onlyMetaData = false)
        {
            if (atlasFile == null)
            {
                Debug.LogError("Atlas file not set for atlas asset: " + name);
                return null;
            }
            return atlas ?? (atlas = new Atlas(atlasFile.text));
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        [NonSerialized] Skeleton _skeleton;
        public Skeleton Skeleton { get { return _skeleton ?? (_skeleton = new Skeleton(new SkeletonData())); } }
        public Skeleton skeleton { get { return Skeleton; } }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [SerializeField] string _animationName;
        public bool loop;
        public float timeScale = 1f;
        [NonSerialized] Spine.AnimationState _state;

        static SkeletonAnimation() { EngineLoop.OnFrame += UpdateAll; }

        static void UpdateAll()
        {
            foreach (var s in FindObjectsOfType<SkeletonAnimation>())
                s.AnimationState.Update(Time.deltaTime * s.timeScale);
        }

        // The animation named in the scene starts playing when the state is first used.
        public Spine.AnimationState AnimationState
        {
            get
            {
                if (_state != null) return _state;
                _state = new Spine.AnimationState(Skeleton.Data);
                if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
                return _state;
            }
        }
        public Spine.AnimationState state { get { return AnimationState; } }

        // Setting the name already playing with the same loop setting keeps it running.
        public string AnimationName
        {
            get { return AnimationState.GetCurrent(0)?.Animation.Name; }
            set
            {
                if (_animationName == value)
                {
                    var entry = AnimationState.GetCurrent(0);
                    if (entry != null && entry.Loop == loop) return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value)) AnimationState.ClearTrack(0);
                else AnimationState.SetAnimation(0, value, loop);
            }
        }
    }

    // Every bone of a blank skeleton sits at its root, so a follower goes to the followed skeleton's position.
    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;

        void LateUpdate()
        {
            if (skeletonRenderer != null && !string.IsNullOrEmpty(boneName))
                transform.position = skeletonRenderer.transform.position;
        }
    }
}

namespace Spine.Unity.AttachmentTools
{
    public static class AttachmentRegionExtensions
    {
        public static RegionAttachment ToRegionAttachment(this AtlasRegion region, string newAttachmentName, float scale = 0.01f, float rotation = 0f)
        {
            if (region == null) throw new ArgumentNullException(nameof(region));
            return new RegionAttachment(newAttachmentName ?? region.name);
        }
    }
}
