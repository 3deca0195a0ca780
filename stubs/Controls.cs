// Stand-in for the host's plug-in SDK (nicoAE.Plugin.Controls and nicoAE._3DUtils), which can't
// be had here. The editors keep their keyframes; they draw no editing UI of their own.
using System.Collections.Generic;
using System.Windows.Forms;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Utils.Tween;

namespace nicoAE.Plugin.Controls
{
    /// <summary>How a size-or-point editor shows its two numbers; the stand-in shows none.</summary>
    public enum SoPEditType
    {
        Point,
        PointF,
        Size,
        SizeF,
        SizePoint,
        TypePoint,
        TypeSize,
    }

    /// <summary>The base of every editor: a list of keyframes, each holding a property.</summary>
    public class PropertyEditSkeleton : UserControl, IPropertyEditControl
    {
        private List<KeyFrame> keyFrames = new List<KeyFrame>();

        public PropertyEditSkeleton(string name)
        {
            PropertyName = name;
        }

        public string PropertyName { get; }

        public KeyFrame[] GetKeyFrames() => keyFrames.ToArray();

        /// <summary>The property of the keyframe in force at the frame, as it was given.</summary>
        public virtual IEffectProperty GetProperty(int index) => KeyFrameLookup.InForce(keyFrames, index).Property;

        public void SetDefaultProperty(IEffectProperty property)
        {
            keyFrames = new List<KeyFrame> { new KeyFrame { Frame = 0, Property = property } };
        }

        public void SetKeyFrames(KeyFrame[] frames)
        {
            keyFrames = new List<KeyFrame>(frames);
        }
    }

    public class BooleanEditControl : PropertyEditSkeleton
    {
        public BooleanEditControl(string name) : base(name) { }
    }

    /// <summary>An on/off switch, as BooleanEditControl.</summary>
    public class ReverseEditControl : PropertyEditSkeleton
    {
        public ReverseEditControl(string name) : base(name) { }
    }

    public class SingleEditControl : PropertyEditSkeleton
    {
        public SingleEditControl(string name) : base(name) { }
    }

    public class Int32EditControl : PropertyEditSkeleton
    {
        public Int32EditControl(string name) : base(name) { }
    }

    public class SelectableEditControl : PropertyEditSkeleton
    {
        public SelectableEditControl(string name) : base(name) { }
    }

    public class ColorEditControl : PropertyEditSkeleton
    {
        public ColorEditControl(string name) : base(name) { }
    }

    public class RadianFEditControl : PropertyEditSkeleton
    {
        public RadianFEditControl(string name) : base(name) { }
    }

    public class SizeFOrPointFEditControl : PropertyEditSkeleton
    {
        public SizeFOrPointFEditControl(string name) : base(name) { }

        public SizeFOrPointFEditControl(string name, SoPEditType type) : base(name) { }
    }

    public class SizeOrPointEditControl : PropertyEditSkeleton
    {
        public SizeOrPointEditControl(string name, SoPEditType type) : base(name) { }
    }

    /// <summary>Chooses a timeline; its property at a frame reads that frame of the timeline.</summary>
    public class TimelineEditControl : PropertyEditSkeleton
    {
        public TimelineEditControl(string name, MediaType type) : base(name) { }

        public override IEffectProperty GetProperty(int index)
        {
            TimelineProperty chosen = (TimelineProperty)base.GetProperty(index);
            return new TimelineProperty(chosen.PropertyName, null) { Timeline = chosen.Timeline, Index = index };
        }
    }
}

namespace nicoAE._3DUtils
{
    /// <summary>A panel of sub-editors; the host finds each on it (Controls) by its PropertyName.</summary>
    public class ExtendableEditControl : UserControl
    {
        public virtual string PropertyName { get; set; }

        public void AddControl(IPropertyEditControl control)
        {
            Controls.Add((Control)control);
        }
    }
}
