// Stand-in for the Spine runtime (namespace Spine): skeleton data read from the skeleton JSON's slots, atlas regions
// read from the .atlas text, region attachments and animation tracks as plain holders; nothing is drawn or animated.
using System.Collections.Generic;
using System.Text.Json;

namespace Spine
{
    public class SkeletonData
    {
        public readonly List<string> Slots = new List<string>();

        // The "slots" array of a skeleton JSON: [{"name": "head", "bone": "root"}, …].
        public SkeletonData(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(json) ? "{}" : json))
            {
                JsonElement slots;
                if (doc.RootElement.TryGetProperty("slots", out slots))
                    foreach (JsonElement slot in slots.EnumerateArray()) Slots.Add(slot.GetProperty("name").GetString());
            }
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; private set; }

        public int FindSlotIndex(string slotName)
        {
            return Data.Slots.IndexOf(slotName);
        }

        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        public void SetSlotsToSetupPose()
        {
        }

        public void SetToSetupPose()
        {
        }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
        }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name)
        {
        }

        public object RendererObject { get; set; }
        public float R = 1, G = 1, B = 1, A = 1;
    }

    public class AtlasRegion
    {
        public string name;
    }

    public class Atlas
    {
        readonly List<AtlasRegion> regions = new List<AtlasRegion>();

        // A .atlas text: blocks of a page name, its "key: value" lines, then region names each followed by
        // indented "key: value" lines.
        public Atlas(string text)
        {
            string page = null;
            foreach (string line in (text ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
            {
                if (line.Trim().Length == 0) page = null;
                else if (page == null) page = line.Trim();
                else if (!char.IsWhiteSpace(line[0]) && !line.Contains(":")) regions.Add(new AtlasRegion { name = line.Trim() });
            }
        }

        public AtlasRegion FindRegion(string name)
        {
            return regions.Find(r => r.name == name);
        }
    }

    public class TrackEntry
    {
        public string animationName;
        public Animation animation;
    }

    public class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class EventData
    {
        public string Name { get; private set; }
    }

    public class Event
    {
        public EventData Data { get; private set; }
    }

    public class AnimationState
    {
        // Per track: the current entry first, then the queued ones.
        public readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();
        public float TimeScale = 1;

        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        // Start is raised when an animation is set on a track; nothing plays, so End and Event are never raised.
        public event StartEndDelegate Start, End;
        public event EventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            tracks[trackIndex] = new List<TrackEntry>();
            TrackEntry entry = AddAnimation(trackIndex, animationName, loop, 0);
            if (Start != null) Start(this, trackIndex);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            tracks.Remove(trackIndex);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            List<TrackEntry> track;
            return tracks.TryGetValue(trackIndex, out track) && track.Count > 0 ? track[0] : null;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry { animationName = animationName, animation = new Animation(animationName) };
            if (!tracks.ContainsKey(trackIndex)) tracks[trackIndex] = new List<TrackEntry>();
            tracks[trackIndex].Add(entry);
            return entry;
        }
    }
}
