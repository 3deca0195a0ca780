/*
 * Edits a set of line drawing options through nine child editors and moves values between them and
 * one combined line-option property. SetDefaultProperty splits a LineOptionProperty into per-child
 * properties with choice lists and limits, and GetProperty rebuilds one from the children's values
 * at a given index. GetKeyFrames packs all children's keyframes into a KeyFrameContainer keyed by
 * each child's PropertyName, and SetKeyFrames unpacks them the same way. The field n supplies the
 * name for both the container and the rebuilt property, and the constructor sets it before
 * anything else runs.
 */
using nicoAE._3DUtils;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Eltenix.SimpleDraw
{
  /// <summary>
  /// Meets each host editor interface by handing every value to one of the child editors held in
  /// the fields below.
  /// </summary>
  public class LineMiterOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
  {
    /// <summary>
    /// Created in InitializeComponent and released in Dispose.
    /// </summary>
    private IContainer components = null;
    private SelectableEditControl dashStyle;
    private SelectableEditControl dashCap;
    private SingleEditControl dashOffset;
    private Int32EditControl avgDashNum;
    private Int32EditControl avgDashLine;
    private Int32EditControl avgDashSpace;
    private SelectableEditControl lineJoin;
    private SingleEditControl miterLimit;
    private SelectableEditControl penAlignmentMode;

    /// <summary>
    /// The container is released only when disposing is true, and then the base class releases its
    /// own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      this.AutoScaleMode = AutoScaleMode.Font;
    }

    /// <summary>
    /// Backs PropertyName so the getter returns exactly the value last assigned; it also names the
    /// keyframe container and the property built by GetProperty.
    /// </summary>
    private string n = "";
    public LineMiterOptionEditControl(string name)
    {
      // Child editors are built with their display labels after InitializeComponent has set up the
      // container and scaling mode.
      this.InitializeComponent();
      this.PropertyName = name;
      this.dashStyle = new SelectableEditControl("線の形");
      this.dashCap = new SelectableEditControl("DashCap");
      this.dashOffset = new SingleEditControl("DashOffset");
      this.avgDashNum = new Int32EditControl("均等破線数");
      this.avgDashLine = new Int32EditControl("線の比率");
      this.avgDashSpace = new Int32EditControl("空白の比率");
      this.lineJoin = new SelectableEditControl("角の丸め");
      this.miterLimit = new SingleEditControl("マイター長");
      this.penAlignmentMode = new SelectableEditControl("ペン配置");
      // Children are added in this order: dash settings first, then join, miter and alignment.
      this.AddControl(this.dashStyle);
      this.AddControl(this.dashCap);
      this.AddControl(this.dashOffset);
      this.AddControl(this.avgDashNum);
      this.AddControl(this.avgDashLine);
      this.AddControl(this.avgDashSpace);
      this.AddControl(this.lineJoin);
      this.AddControl(this.miterLimit);
      this.AddControl(this.penAlignmentMode);
    }

    public override string PropertyName
    {
      get
      {
        return this.n;
      }
      set
      {
        this.n = value;
        base.PropertyName = value;
      }
    }

    /// <summary>
    /// Each child's keyframes are stored under that child's PropertyName, and the whole container
    /// goes into a single KeyFrame, so the result always has exactly one element.
    /// </summary>
    public KeyFrame[] GetKeyFrames()
    {
      KeyFrameContainer keyFrameContainer = new KeyFrameContainer(this.n);
      keyFrameContainer.AddKeyFrames(this.dashStyle.PropertyName, this.dashStyle.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.dashCap.PropertyName, this.dashCap.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.dashOffset.PropertyName, this.dashOffset.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.avgDashNum.PropertyName, this.avgDashNum.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.avgDashLine.PropertyName, this.avgDashLine.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.avgDashSpace.PropertyName, this.avgDashSpace.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.lineJoin.PropertyName, this.lineJoin.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.miterLimit.PropertyName, this.miterLimit.GetKeyFrames());
      keyFrameContainer.AddKeyFrames(this.penAlignmentMode.PropertyName, this.penAlignmentMode.GetKeyFrames());
      KeyFrame keyFrame = new KeyFrame();
      keyFrame.Property = keyFrameContainer;
      return new KeyFrame[] { keyFrame };
    }

    /// <summary>
    /// Reads every child at the same index and copies its typed value into a fresh LineOption; each
    /// cast throws InvalidCastException if a child returns a different property type.
    /// </summary>
    public IEffectProperty GetProperty(int index)
    {
      LineOption lineOption = new LineOption();
      lineOption.DashStyle = ((SelectableProperty)this.dashStyle.GetProperty(index)).TypeSafeValue;
      lineOption.DashCap = ((SelectableProperty)this.dashCap.GetProperty(index)).TypeSafeValue;
      lineOption.DashOffset = ((SingleProperty)this.dashOffset.GetProperty(index)).TypeSafeValue;
      lineOption.AvgDashNum = ((Int32Property)this.avgDashNum.GetProperty(index)).TypeSafeValue;
      lineOption.AvgDashLine = ((Int32Property)this.avgDashLine.GetProperty(index)).TypeSafeValue;
      lineOption.AvgDashSpace = ((Int32Property)this.avgDashSpace.GetProperty(index)).TypeSafeValue;
      lineOption.LineJoin = ((SelectableProperty)this.lineJoin.GetProperty(index)).TypeSafeValue;
      lineOption.MiterLimit = ((SingleProperty)this.miterLimit.GetProperty(index)).TypeSafeValue;
      lineOption.PenAlignmentMode = ((SelectableProperty)this.penAlignmentMode.GetProperty(index)).TypeSafeValue;

      // The rebuilt property carries this control's name, not any child's name.
      return new LineOptionProperty(this.n, lineOption);
    }

    /// <summary>
    /// The argument must be a LineOptionProperty, or the cast throws; each of its fields becomes
    /// the starting value of the matching child.
    /// </summary>
    public void SetDefaultProperty(IEffectProperty property)
    {
      LineOptionProperty lineOptionProperty = (LineOptionProperty) property;
      // The first five choices match the GDI+ DashStyle member names from Solid to DashDotDot, and
      // Custom is left out; the sixth entry is an extra choice with no DashStyle counterpart.
      this.dashStyle.SetDefaultProperty(new SelectableProperty(this.dashStyle.PropertyName, new string[6]
      {
        "Solid",
        "Dash",
        "Dot",
        "DashDot",
        "DashDotDot",
        "均等破線"
      }, lineOptionProperty.DashStyle));
      // Cap, join and alignment choices are the names of the GDI+ enums, in their declared order,
      // so they follow those enums if they change.
      this.dashCap.SetDefaultProperty(new SelectableProperty(this.dashCap.PropertyName, Enum.GetNames(typeof (DashCap)), lineOptionProperty.DashCap));
      // Dash offset is bounded only by the float range, so any finite value is allowed.
      this.dashOffset.SetDefaultProperty(new SingleProperty(this.dashOffset.PropertyName, lineOptionProperty.DashOffset, float.MaxValue, float.MinValue));
      // The dash count and both ratios share the limits 5000 and 1, so none of them can be zero.
      this.avgDashNum.SetDefaultProperty(new Int32Property(this.avgDashNum.PropertyName, lineOptionProperty.AvgDashNum, 5000, 1));
      this.avgDashLine.SetDefaultProperty(new Int32Property(this.avgDashLine.PropertyName, lineOptionProperty.AvgDashLine, 5000, 1));
      this.avgDashSpace.SetDefaultProperty(new Int32Property(this.avgDashSpace.PropertyName, lineOptionProperty.AvgDashSpace, 5000, 1));
      this.lineJoin.SetDefaultProperty(new SelectableProperty(this.lineJoin.PropertyName, Enum.GetNames(typeof (LineJoin)), lineOptionProperty.LineJoin));
      // The miter limit is kept within 0 and 20.
      this.miterLimit.SetDefaultProperty(new SingleProperty(this.miterLimit.PropertyName, lineOptionProperty.MiterLimit, 20f, 0.0f));
      this.penAlignmentMode.SetDefaultProperty(new SelectableProperty(this.penAlignmentMode.PropertyName, Enum.GetNames(typeof (PenAlignment)), lineOptionProperty.PenAlignmentMode));
    }

    /// <summary>
    /// An empty array returns at once and leaves all children as they were; only the first frame is
    /// read, matching the single frame GetKeyFrames produces.
    /// </summary>
    public void SetKeyFrames(KeyFrame[] frames)
    {
      if (frames.Length <= 0)
        return;
      // Throws InvalidCastException if the frame's Property is not a KeyFrameContainer.
      KeyFrameContainer keyFrameContainer = (KeyFrameContainer) frames[0].Property;
      // Each child is set only when its name is present, so a container that lacks an entry leaves
      // that child's current keyframes in place.
      if (keyFrameContainer.ContainsKey(this.dashStyle.PropertyName))
        this.dashStyle.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.dashStyle.PropertyName));
      if (keyFrameContainer.ContainsKey(this.dashCap.PropertyName))
        this.dashCap.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.dashCap.PropertyName));
      if (keyFrameContainer.ContainsKey(this.dashOffset.PropertyName))
        this.dashOffset.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.dashOffset.PropertyName));
      if (keyFrameContainer.ContainsKey(this.avgDashNum.PropertyName))
        this.avgDashNum.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.avgDashNum.PropertyName));
      if (keyFrameContainer.ContainsKey(this.avgDashLine.PropertyName))
        this.avgDashLine.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.avgDashLine.PropertyName));
      if (keyFrameContainer.ContainsKey(this.avgDashSpace.PropertyName))
        this.avgDashSpace.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.avgDashSpace.PropertyName));
      if (keyFrameContainer.ContainsKey(this.lineJoin.PropertyName))
        this.lineJoin.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.lineJoin.PropertyName));
      if (keyFrameContainer.ContainsKey(this.miterLimit.PropertyName))
        this.miterLimit.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.miterLimit.PropertyName));
      if (keyFrameContainer.ContainsKey(this.penAlignmentMode.PropertyName))
        this.penAlignmentMode.SetKeyFrames(keyFrameContainer.GetKeyFrames(this.penAlignmentMode.PropertyName));
    }
  }
}
