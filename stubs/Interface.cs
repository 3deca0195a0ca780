// Stand-in for the host's plug-in SDK (nicoAE.Plugin.Interface), which can't be had here.
// Only the members that the plug-in and the example host call.
using System;
using System.Drawing;
using nicoAE.Plugin.Utils;

namespace nicoAE.Plugin.Interface
{
    /// <summary>An effect plug-in: the host asks it for editors and defaults, then hands it every frame.</summary>
    public interface IEffect : IDisposable
    {
        void Initialize(IHost host, MediaInfo info);
        string Category { get; }
        string PluginName { get; }
        MediaType CorrespondingType { get; }
        IPropertyEditControl[] GetControls();
        IEffectProperty[] GetDefaultProperty();
        KeyFrame[] GetPresetProperty(int index, string propertyName);
        bool PresetProperty { get; }
        byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property);
        Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property);
    }

    /// <summary>The host program, as the plug-in sees it.</summary>
    public interface IHost
    {
    }

    /// <summary>One named setting.</summary>
    public interface IEffectProperty
    {
        string PropertyName { get; }
        object Value { get; set; }
    }

    /// <summary>A property that shows itself as text.</summary>
    public interface IGetString
    {
        string GetString();
    }

    /// <summary>An editor of one keyframed property.</summary>
    public interface IPropertyEditControl
    {
        string PropertyName { get; }
        KeyFrame[] GetKeyFrames();
        IEffectProperty GetProperty(int index);
        void SetDefaultProperty(IEffectProperty property);
        void SetKeyFrames(KeyFrame[] frames);
    }

    /// <summary>An editor that bundles other editors; it answers as one editor.</summary>
    public interface IExtendEvent : IPropertyEditControl
    {
    }

    /// <summary>Listed by the option editors; the stand-in asks nothing of it.</summary>
    public interface IScalingTimeline
    {
    }

    /// <summary>Listed by the option editors; the stand-in asks nothing of it.</summary>
    public interface ISynchronizeKeyFrame
    {
    }

    /// <summary>A timeline of the project, read frame by frame.</summary>
    public interface ITimeline
    {
        TimelineFrame GetImage(int index, bool useEffect);
    }
}
