/*
 * Edits a line's dash and pen options by hosting seven child editors, one per option, and passing
 * each operation on to them. SetDefaultProperty gives every child its choices, starting value and
 * range from a LineOptionProperty. GetProperty reads every child at one frame index and packs the
 * values into a LineOption. GetKeyFrames bundles all children's keyframes into one
 * KeyFrameContainer keyed by child property name, and SetKeyFrames unpacks that same layout, so
 * those names are the shared keys between saving and loading.
 */
using System;
using nicoAE._3DUtils;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;

namespace Eltenix.SimpleDraw
{
  public class LineOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
  {
    SelectableEditControl dashStyle;
    SelectableEditControl dashCap;
    SingleEditControl     dashOffset;
    Int32EditControl      avgDashNum;
    Int32EditControl      avgDashLine;
    Int32EditControl      avgDashSpace;
    SelectableEditControl penAlignmentMode;

    /// <summary>
    /// Holds the name set through PropertyName, which becomes the container name in GetKeyFrames
    /// and the name of the result in GetProperty.
    /// </summary>
    string n = ""; // プロパティ名

    public LineOptionEditControl(string name)
    {
      InitializeComponent();

      PropertyName = name;
      // These display names are also the keys in the keyframe container, so renaming one stops
      // SetKeyFrames from finding frames saved under the old name.
      dashStyle    = new SelectableEditControl("線の形");
      dashCap      = new SelectableEditControl("DashCap");
      dashOffset   = new SingleEditControl    ("DashOffset");
      avgDashNum   = new Int32EditControl     ("均等破線数");
      avgDashLine  = new Int32EditControl     ("線の比率");
      avgDashSpace = new Int32EditControl     ("空白の比率");
      penAlignmentMode = new SelectableEditControl("ペン配置");

      base.AddControl(dashStyle);
      base.AddControl(dashCap);
      base.AddControl(dashOffset);
      base.AddControl(avgDashNum);
      base.AddControl(avgDashLine);
      base.AddControl(avgDashSpace);
      base.AddControl(penAlignmentMode);
    }

    public override string PropertyName
    {
      get { return n; }
      // The name is kept locally and also passed to the base control.
      set { n = value; base.PropertyName = value; }
    }

    /// <summary>
    /// 全てのキーフレームを取得する
    /// </summary>
    /// <returns>キーフレームの配列</returns>
    public KeyFrame[] GetKeyFrames()
    {
      // Each child's frames go in under that child's PropertyName, so one container holds all
      // seven tracks.
      KeyFrameContainer container = new KeyFrameContainer(n);
      container.AddKeyFrames(dashStyle.PropertyName,        dashStyle.GetKeyFrames());
      container.AddKeyFrames(dashCap.PropertyName,          dashCap.GetKeyFrames());
      container.AddKeyFrames(dashOffset.PropertyName,       dashOffset.GetKeyFrames());
      container.AddKeyFrames(avgDashNum.PropertyName,       avgDashNum.GetKeyFrames());
      container.AddKeyFrames(avgDashLine.PropertyName,      avgDashLine.GetKeyFrames());
      container.AddKeyFrames(avgDashSpace.PropertyName,     avgDashSpace.GetKeyFrames());
      container.AddKeyFrames(penAlignmentMode.PropertyName, penAlignmentMode.GetKeyFrames());
      // The whole container rides in a single KeyFrame's Property, so the array returned always
      // has exactly one element.
      KeyFrame frame = new KeyFrame(); frame.Property = container;
      return new KeyFrame[] { frame };
    }

    /// <summary>
    /// フレーム番号に対応した処理の取得する。
    /// </summary>
    /// <param name="index">フレーム番号</param>
    public IEffectProperty GetProperty(int index)
    {
      LineOption op = new LineOption ();
      // Each child is evaluated at the same index, and the result is cast to its concrete property
      // type so the typed value can be copied into the LineOption.
      op.DashStyle        = (dashStyle.GetProperty(index) as SelectableProperty).TypeSafeValue;
      op.DashCap          = (dashCap.GetProperty(index) as SelectableProperty).TypeSafeValue;
      op.DashOffset       = (dashOffset.GetProperty(index) as SingleProperty).TypeSafeValue;
      op.AvgDashNum       = (avgDashNum.GetProperty(index) as Int32Property).TypeSafeValue;
      op.AvgDashLine      = (avgDashLine.GetProperty(index) as Int32Property).TypeSafeValue;
      op.AvgDashSpace     = (avgDashSpace.GetProperty(index) as Int32Property).TypeSafeValue;
      op.PenAlignmentMode = (penAlignmentMode.GetProperty(index) as SelectableProperty).TypeSafeValue;

      return new LineOptionProperty(n, op);
    }

    /// <summary>
    /// 操作の設定を行なう。
    /// </summary>
    /// <param name="property">取得したプロパティ</param>
    public void SetDefaultProperty(IEffectProperty property)
    {
      LineOptionProperty op = property as LineOptionProperty;

      // The dash style choices are a fixed list of six names, while the cap and alignment choices
      // below come from the System.Drawing.Drawing2D enum names. The value from the incoming
      // property decides which choice is set.
      dashStyle.SetDefaultProperty(new SelectableProperty(dashStyle.PropertyName,
        new string[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot", "均等破線" }, op.DashStyle));
      dashCap.SetDefaultProperty(new SelectableProperty(dashCap.PropertyName, Enum.GetNames (typeof (System.Drawing.Drawing2D.DashCap)), op.DashCap));
      // DashOffset may take any float, since its bounds are float.MaxValue and float.MinValue.
      dashOffset.SetDefaultProperty(new SingleProperty(dashOffset.PropertyName, op.DashOffset, float.MaxValue, float.MinValue));
      // The dash count and the line and space ratios are each kept between 1 and 5000.
      avgDashNum.SetDefaultProperty(new Int32Property(avgDashNum.PropertyName, op.AvgDashNum, 5000, 1));
      avgDashLine.SetDefaultProperty(new Int32Property(avgDashLine.PropertyName, op.AvgDashLine, 5000, 1));
      avgDashSpace.SetDefaultProperty(new Int32Property(avgDashSpace.PropertyName, op.AvgDashSpace, 5000, 1));
      penAlignmentMode.SetDefaultProperty(new SelectableProperty(penAlignmentMode.PropertyName, Enum.GetNames (typeof (System.Drawing.Drawing2D.PenAlignment)), op.PenAlignmentMode));
    }

    /// <summary>
    /// 全てのキーフレームの設定を行う。
    /// </summary>
    /// <param name="frames">キーフレーム</param>
    public void SetKeyFrames(KeyFrame[] frames)
    {
      // An empty array leaves every child unchanged, and only the first frame is read, which
      // matches the single frame GetKeyFrames produces.
      if (frames.Length > 0) {
        KeyFrameContainer property = (KeyFrameContainer) frames[0].Property;
        // A child whose name is missing from the container keeps its current keyframes, so
        // containers with only some of the seven entries still load.
        if (property.ContainsKey(dashStyle.PropertyName))        dashStyle.SetKeyFrames(property.GetKeyFrames(dashStyle.PropertyName));
        if (property.ContainsKey(dashCap.PropertyName))          dashCap.SetKeyFrames(property.GetKeyFrames(dashCap.PropertyName));
        if (property.ContainsKey(dashOffset.PropertyName))       dashOffset.SetKeyFrames(property.GetKeyFrames(dashOffset.PropertyName));
        if (property.ContainsKey(avgDashNum.PropertyName))       avgDashNum.SetKeyFrames(property.GetKeyFrames(avgDashNum.PropertyName));
        if (property.ContainsKey(avgDashLine.PropertyName))      avgDashLine.SetKeyFrames(property.GetKeyFrames(avgDashLine.PropertyName));
        if (property.ContainsKey(avgDashSpace.PropertyName))     avgDashSpace.SetKeyFrames(property.GetKeyFrames(avgDashSpace.PropertyName));
        if (property.ContainsKey(penAlignmentMode.PropertyName)) penAlignmentMode.SetKeyFrames(property.GetKeyFrames(penAlignmentMode.PropertyName));
      }
    }

    #region Component Designer generated code
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The designer container is released only on an explicit dispose, and the base class then
      // disposes the rest, including the added child controls.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// 設計器のサポートに必要なメソッドです。コンテンツをエディタで変更しないでください。
    /// </summary>
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
    #endregion
  }
}
