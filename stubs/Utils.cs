// Stand-in for the host's plug-in SDK (nicoAE.Plugin.Utils), which can't be had here.
using System;
using System.Collections.Generic;
using System.Drawing;
using nicoAE.Plugin.Interface;

namespace nicoAE.Plugin.Utils
{
    /// <summary>What the host tells an effect of the media it edits.</summary>
    public class MediaInfo
    {
        public MediaInfo(Size size)
        {
            Size = size;
        }

        public Size Size { get; }
    }

    [Flags]
    public enum MediaType
    {
        Video = 1,
        Image = 2,
        Frame = 4,
        SimpleVideo = 8,
        UnSepImage = 16,
        Any = Video | Image | Frame | SimpleVideo | UnSepImage,
    }

    /// <summary>A property in force from a frame on.</summary>
    [Serializable]
    public class KeyFrame
    {
        public int Frame { get; set; }
        public IEffectProperty Property { get; set; }
    }

    /// <summary>One frame of a timeline.</summary>
    public class TimelineFrame
    {
        public TimelineFrame(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; }
    }
}

namespace nicoAE.Plugin.Utils.Tween
{
    /// <summary>Which keyframe is in force at a frame.</summary>
    public static class KeyFrameLookup
    {
        /// <summary>The last keyframe at or before the frame; the first when the frame is before all.</summary>
        public static KeyFrame InForce(IEnumerable<KeyFrame> frames, int index)
        {
            KeyFrame inForce = null, first = null;
            foreach (KeyFrame frame in frames)
            {
                if (first == null || frame.Frame < first.Frame) first = frame;
                if (frame.Frame <= index && (inForce == null || frame.Frame >= inForce.Frame)) inForce = frame;
            }
            return inForce ?? first;
        }
    }
}

namespace nicoAE.Plugin.Package
{
    /// <summary>Marks an effect that reads other timelines.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UseTimelineAttribute : Attribute
    {
    }
}
