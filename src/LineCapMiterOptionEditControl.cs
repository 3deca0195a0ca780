/*
 * A composite editor that shows eleven child controls for line caps, dashes, joins, miter limit
 * and pen alignment as one property. The constructor creates the children and adds them to the
 * base container. SetDefaultProperty unpacks a LineOptionProperty into per-child defaults with
 * their choice lists and ranges. GetProperty samples every child at one frame index and packs the
 * values into a LineOption named after this control. GetKeyFrames and SetKeyFrames nest each
 * child's keyframes in one KeyFrameContainer, keyed by the child's name.
 */
using System;
using System.Drawing.Drawing2D;

using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;

using nicoAE.Plugin;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Package;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;
using nicoAE._3DUtils;

namespace Eltenix.SimpleDraw{
	public class LineCapMiterOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame {
		
		/// <summary>
		/// Container released in Dispose when disposing is true.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Each child's label is also its key in the KeyFrameContainer. Renaming a label means
		/// keyframes saved under the old name are skipped by SetKeyFrames.
		/// </summary>
		private SelectableEditControl startCap;
		private SelectableEditControl endCap;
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
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false。</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		
		/// <summary>
		/// Holds the name returned by PropertyName and used as the name of the container and the
		/// LineOptionProperty.
		/// </summary>
		private string n = "";
		
		/// <summary>
		/// InitializeComponent runs first, so components exists before any child is added.
		/// </summary>
		public LineCapMiterOptionEditControl(string name){
			InitializeComponent();
			
			PropertyName = name;
			
			startCap = new SelectableEditControl("始点形状");
			endCap = new SelectableEditControl("終点形状");
			dashStyle = new SelectableEditControl("線の形");
			dashCap = new SelectableEditControl("DashCap");
			dashOffset = new SingleEditControl("DashOffset");
			avgDashNum = new Int32EditControl("均等破線数");
			avgDashLine = new Int32EditControl("線の比率");
			avgDashSpace = new Int32EditControl("空白の比率");
			lineJoin = new SelectableEditControl("角の丸め");
			miterLimit = new SingleEditControl("マイター長");
			penAlignmentMode = new SelectableEditControl("ペン配置");
			
			base.AddControl(startCap);
			base.AddControl(endCap);
			base.AddControl(dashStyle);
			base.AddControl(dashCap);
			base.AddControl(dashOffset);
			base.AddControl(avgDashNum);
			base.AddControl(avgDashLine);
			base.AddControl(avgDashSpace);
			base.AddControl(lineJoin);
			base.AddControl(miterLimit);
			base.AddControl(penAlignmentMode);
		}
		
		/// <summary>
		/// The setter writes to both n and the base property so that both names stay in step.
		/// </summary>
		public override string PropertyName{
			get{
				return n;
			}
			set{
				n = value;
				base.PropertyName = value;
			}
		}
		
		/// <summary>
		/// Returns one KeyFrame whose Property holds every child's keyframes, which is the shape
		/// SetKeyFrames expects.
		/// </summary>
		public KeyFrame[] GetKeyFrames(){
			KeyFrameContainer c = new KeyFrameContainer(n);
			c.AddKeyFrames(startCap.PropertyName, startCap.GetKeyFrames());
			c.AddKeyFrames(endCap.PropertyName, endCap.GetKeyFrames());
			c.AddKeyFrames(dashStyle.PropertyName, dashStyle.GetKeyFrames());
			c.AddKeyFrames(dashCap.PropertyName, dashCap.GetKeyFrames());
			c.AddKeyFrames(dashOffset.PropertyName, dashOffset.GetKeyFrames());
			c.AddKeyFrames(avgDashNum.PropertyName, avgDashNum.GetKeyFrames());
			c.AddKeyFrames(avgDashLine.PropertyName, avgDashLine.GetKeyFrames());
			c.AddKeyFrames(avgDashSpace.PropertyName, avgDashSpace.GetKeyFrames());
			c.AddKeyFrames(lineJoin.PropertyName, lineJoin.GetKeyFrames());
			c.AddKeyFrames(miterLimit.PropertyName, miterLimit.GetKeyFrames());
			c.AddKeyFrames(penAlignmentMode.PropertyName, penAlignmentMode.GetKeyFrames());
			
			KeyFrame frame = new KeyFrame();
			frame.Property = c;
			return new KeyFrame[]{frame};
		}
		
		/// <summary>
		/// Each child is sampled at the same index. The casts match the property types that
		/// SetDefaultProperty gives each child, and a different type throws InvalidCastException.
		/// </summary>
		public IEffectProperty GetProperty(int index){
			LineOption lo = new LineOption();
			lo.StartCap = ((SelectableProperty)startCap.GetProperty(index)).TypeSafeValue;
			lo.EndCap = ((SelectableProperty)endCap.GetProperty(index)).TypeSafeValue;
			lo.DashStyle = ((SelectableProperty)dashStyle.GetProperty(index)).TypeSafeValue;
			lo.DashCap = ((SelectableProperty)dashCap.GetProperty(index)).TypeSafeValue;
			lo.DashOffset = ((SingleProperty)dashOffset.GetProperty(index)).TypeSafeValue;
			lo.AvgDashNum = ((Int32Property)avgDashNum.GetProperty(index)).TypeSafeValue;
			lo.AvgDashLine = ((Int32Property)avgDashLine.GetProperty(index)).TypeSafeValue;
			lo.AvgDashSpace = ((Int32Property)avgDashSpace.GetProperty(index)).TypeSafeValue;
			lo.LineJoin = ((SelectableProperty)lineJoin.GetProperty(index)).TypeSafeValue;
			lo.MiterLimit = ((SingleProperty)miterLimit.GetProperty(index)).TypeSafeValue;
			lo.PenAlignmentMode = ((SelectableProperty)penAlignmentMode.GetProperty(index)).TypeSafeValue;
			
			return new LineOptionProperty(n, lo);
		}
		
		/// <summary>
		/// Throws InvalidCastException if the argument is not a LineOptionProperty. The selectable
		/// fields are stored as indices into the name lists built here.
		/// </summary>
		public void SetDefaultProperty(IEffectProperty property){
			LineOptionProperty lo = (LineOptionProperty)property;
			
			// The index refers to Enum.GetNames(typeof(LineCap)), so it relies on that enum order.
			startCap.SetDefaultProperty(new SelectableProperty(startCap.PropertyName, Enum.GetNames(typeof(LineCap)), lo.StartCap));
			endCap.SetDefaultProperty(new SelectableProperty(endCap.PropertyName, Enum.GetNames(typeof(LineCap)), lo.EndCap));
			// A fixed list is used because its sixth entry is not a DashStyle name. The first five
			// entries follow the DashStyle names.
			dashStyle.SetDefaultProperty(new SelectableProperty(dashStyle.PropertyName, new string[]{"Solid", "Dash", "Dot", "DashDot", "DashDotDot", "均等破線"}, lo.DashStyle));
			dashCap.SetDefaultProperty(new SelectableProperty(dashCap.PropertyName, Enum.GetNames(typeof(DashCap)), lo.DashCap));
			dashOffset.SetDefaultProperty(new SingleProperty(dashOffset.PropertyName, lo.DashOffset, float.MaxValue, float.MinValue));
			// The arguments are value, maximum and minimum, so each of the three even-dash counts
			// is kept between 1 and 5000.
			avgDashNum.SetDefaultProperty(new Int32Property(avgDashNum.PropertyName, lo.AvgDashNum, 5000, 1));
			avgDashLine.SetDefaultProperty(new Int32Property(avgDashLine.PropertyName, lo.AvgDashLine, 5000, 1));
			avgDashSpace.SetDefaultProperty(new Int32Property(avgDashSpace.PropertyName, lo.AvgDashSpace, 5000, 1));
			lineJoin.SetDefaultProperty(new SelectableProperty(lineJoin.PropertyName, Enum.GetNames(typeof(LineJoin)), lo.LineJoin));
			// The miter length is limited to 0 to 20.
			miterLimit.SetDefaultProperty(new SingleProperty(miterLimit.PropertyName, lo.MiterLimit, 20, 0));
			penAlignmentMode.SetDefaultProperty(new SelectableProperty(penAlignmentMode.PropertyName, Enum.GetNames(typeof(PenAlignment)), lo.PenAlignmentMode));
		}
		
		public void SetKeyFrames(KeyFrame[] frames){
			// An empty array leaves every child unchanged. Only the first frame is read, and its
			// Property must be a KeyFrameContainer.
			if(frames.Length > 0){
				KeyFrameContainer c = (KeyFrameContainer)frames[0].Property;
				// A child whose name is missing from the container keeps its current keyframes.
				if(c.ContainsKey(startCap.PropertyName)) startCap.SetKeyFrames(c.GetKeyFrames(startCap.PropertyName));
				if(c.ContainsKey(endCap.PropertyName)) endCap.SetKeyFrames(c.GetKeyFrames(endCap.PropertyName));
				if(c.ContainsKey(dashStyle.PropertyName)) dashStyle.SetKeyFrames(c.GetKeyFrames(dashStyle.PropertyName));
				if(c.ContainsKey(dashCap.PropertyName)) dashCap.SetKeyFrames(c.GetKeyFrames(dashCap.PropertyName));
				if(c.ContainsKey(dashOffset.PropertyName)) dashOffset.SetKeyFrames(c.GetKeyFrames(dashOffset.PropertyName));
				if(c.ContainsKey(avgDashNum.PropertyName)) avgDashNum.SetKeyFrames(c.GetKeyFrames(avgDashNum.PropertyName));
				if(c.ContainsKey(avgDashLine.PropertyName)) avgDashLine.SetKeyFrames(c.GetKeyFrames(avgDashLine.PropertyName));
				if(c.ContainsKey(avgDashSpace.PropertyName)) avgDashSpace.SetKeyFrames(c.GetKeyFrames(avgDashSpace.PropertyName));
				if(c.ContainsKey(lineJoin.PropertyName)) lineJoin.SetKeyFrames(c.GetKeyFrames(lineJoin.PropertyName));
				if(c.ContainsKey(miterLimit.PropertyName)) miterLimit.SetKeyFrames(c.GetKeyFrames(miterLimit.PropertyName));
				if(c.ContainsKey(penAlignmentMode.PropertyName)) penAlignmentMode.SetKeyFrames(c.GetKeyFrames(penAlignmentMode.PropertyName));
			}
		}
	}
}
