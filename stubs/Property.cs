// Stand-in for the host's plug-in SDK (nicoAE.Plugin.Property), which can't be had here.
// Bounds come as max then min; a value outside them is brought within them.
using System;
using System.Drawing;
using nicoAE.Plugin.Interface;

namespace nicoAE.Plugin.Property
{
    /// <summary>A named value of type T, kept within the bounds its subclass sets.</summary>
    [Serializable]
    public abstract class EffectProperty<T> : IEffectProperty
    {
        private readonly string name;
        private T value;

        protected EffectProperty(string name)
        {
            this.name = name;
        }

        public string PropertyName => name;

        public T TypeSafeValue
        {
            get { return value; }
            set { this.value = Bound(value); }
        }

        public object Value
        {
            get { return value; }
            set { TypeSafeValue = (T)value; }
        }

        protected virtual T Bound(T candidate) => candidate;

        protected static float Clamp(float candidate, float max, float min) => Math.Max(min, Math.Min(max, candidate));

        protected static int Clamp(int candidate, int max, int min) => Math.Max(min, Math.Min(max, candidate));
    }

    [Serializable]
    public class BooleanProperty : EffectProperty<bool>
    {
        public BooleanProperty(string name, bool value) : base(name)
        {
            TypeSafeValue = value;
        }
    }

    [Serializable]
    public class ColorProperty : EffectProperty<Color>
    {
        public ColorProperty(string name, Color value) : base(name)
        {
            TypeSafeValue = value;
        }
    }

    [Serializable]
    public class SingleProperty : EffectProperty<float>
    {
        private readonly float max, min;

        public SingleProperty(string name, float value, float max = float.MaxValue, float min = float.MinValue) : base(name)
        {
            this.max = max;
            this.min = min;
            TypeSafeValue = value;
        }

        protected override float Bound(float candidate) => Clamp(candidate, max, min);
    }

    [Serializable]
    public class Int32Property : EffectProperty<int>
    {
        private readonly int max, min;

        public Int32Property(string name, int value, int max, int min) : base(name)
        {
            this.max = max;
            this.min = min;
            TypeSafeValue = value;
        }

        protected override int Bound(int candidate) => Clamp(candidate, max, min);
    }

    /// <summary>The index of one of its choices.</summary>
    [Serializable]
    public class SelectableProperty : EffectProperty<int>
    {
        private readonly string[] choices;

        public SelectableProperty(string name, string[] choices, int index) : base(name)
        {
            this.choices = choices;
            TypeSafeValue = index;
        }

        protected override int Bound(int candidate) => Clamp(candidate, choices.Length - 1, 0);
    }

    [Serializable]
    public class PointFProperty : EffectProperty<PointF>
    {
        private readonly float maxX, minX, maxY, minY;

        public PointFProperty(string name, PointF value, float maxX = float.MaxValue, float minX = float.MinValue, float maxY = float.MaxValue, float minY = float.MinValue) : base(name)
        {
            this.maxX = maxX;
            this.minX = minX;
            this.maxY = maxY;
            this.minY = minY;
            TypeSafeValue = value;
        }

        public float X => TypeSafeValue.X;
        public float Y => TypeSafeValue.Y;

        protected override PointF Bound(PointF candidate) => new PointF(Clamp(candidate.X, maxX, minX), Clamp(candidate.Y, maxY, minY));
    }

    [Serializable]
    public class SizeFProperty : EffectProperty<SizeF>
    {
        private readonly float maxWidth, minWidth, maxHeight, minHeight;

        public SizeFProperty(string name, SizeF value, float maxWidth = float.MaxValue, float minWidth = float.MinValue, float maxHeight = float.MaxValue, float minHeight = float.MinValue) : base(name)
        {
            this.maxWidth = maxWidth;
            this.minWidth = minWidth;
            this.maxHeight = maxHeight;
            this.minHeight = minHeight;
            TypeSafeValue = value;
        }

        public float Width => TypeSafeValue.Width;
        public float Height => TypeSafeValue.Height;

        protected override SizeF Bound(SizeF candidate) => new SizeF(Clamp(candidate.Width, maxWidth, minWidth), Clamp(candidate.Height, maxHeight, minHeight));
    }

    [Serializable]
    public class SizeProperty : EffectProperty<Size>
    {
        private readonly int maxWidth, minWidth, maxHeight, minHeight;

        public SizeProperty(string name, Size value, int maxWidth, int minWidth, int maxHeight, int minHeight) : base(name)
        {
            this.maxWidth = maxWidth;
            this.minWidth = minWidth;
            this.maxHeight = maxHeight;
            this.minHeight = minHeight;
            TypeSafeValue = value;
        }

        public int Width => TypeSafeValue.Width;
        public int Height => TypeSafeValue.Height;

        protected override Size Bound(Size candidate) => new Size(Clamp(candidate.Width, maxWidth, minWidth), Clamp(candidate.Height, maxHeight, minHeight));
    }

    /// <summary>An angle in degrees, told as whole turns (Rotate) and the degrees left over (Angle).</summary>
    [Serializable]
    public class RadianFProperty : EffectProperty<float>
    {
        public RadianFProperty(string name, int rotate, float angle) : base(name)
        {
            TypeSafeValue = rotate * 360 + angle;
        }

        public int Rotate => (int)(TypeSafeValue / 360);
        public float Angle => TypeSafeValue - Rotate * 360;
    }

    /// <summary>A timeline of the project, null until one is chosen, and the frame of it to read.</summary>
    [Serializable]
    public class TimelineProperty : EffectProperty<ITimeline>
    {
        public TimelineProperty(string name, IHost host) : base(name)
        {
        }

        public ITimeline Timeline
        {
            get { return TypeSafeValue; }
            set { TypeSafeValue = value; }
        }

        public int Index { get; set; }
    }
}
