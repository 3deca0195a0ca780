/*
 * Edits a line option by composing eleven child editors and converting between them and one
 * LineOptionProperty. The option covers four end caps, dash style, dash cap and offset, three dash
 * integers and pen alignment. SetDefaultProperty seeds every child with its choice list or numeric
 * bounds. GetProperty samples all children at a given index into a fresh LineOption. GetKeyFrames
 * and SetKeyFrames pack and unpack the children's key frames in one KeyFrameContainer keyed by
 * child property name. The constructor creates the children once, and the other methods use those
 * same instances.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using nicoAE._3DUtils;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;

namespace Eltenix.SimpleDraw {
	public partial class LineCap2OptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame {
		/// <summary>
		/// The four cap editors all draw their choices from the LineCap names and differ only in
		/// which LineOption field they fill.
		/// </summary>
		SelectableEditControl startCap;
		SelectableEditControl endCap;
		SelectableEditControl startCap2;
		SelectableEditControl endCap2;
		/// <summary>
		/// Its choice list is a fixed string array in SetDefaultProperty rather than enum names, so
		/// the stored DashStyle value selects by position in that array.
		/// </summary>
		SelectableEditControl dashStyle;
		SelectableEditControl dashCap;
		SingleEditControl dashOffset;
		/// <summary>
		/// These three integer editors are bounded by 5000 and 1 in SetDefaultProperty.
		/// </summary>
		Int32EditControl avgDashNum;
		Int32EditControl avgDashLine;
		Int32EditControl avgDashSpace;
		SelectableEditControl penAlignmentMode;
        /// <summary>
        /// Backing field for PropertyName. It names the container and the LineOptionProperty
        /// produced here.
        /// </summary>
        string propertyName = "";

		public LineCap2OptionEditControl(string name) {
			InitializeComponent();
			// The setter only writes this field and the base, so it is fine to call it before the
			// children are created.
			this.PropertyName = name;
			this.startCap = new SelectableEditControl("左キャップ");
			this.endCap = new SelectableEditControl("右キャップ");
			this.startCap2 = new SelectableEditControl("上キャップ");
			this.endCap2 = new SelectableEditControl("下キャップ");
			this.dashStyle = new SelectableEditControl("線の形");
			this.dashCap = new SelectableEditControl("DashCap");
			this.dashOffset = new SingleEditControl("DashOffset");
			this.avgDashNum = new Int32EditControl("均等破線数");
			this.avgDashLine = new Int32EditControl("線の比率");
			this.avgDashSpace = new Int32EditControl("空白の比率");
			this.penAlignmentMode = new SelectableEditControl("ペン配置");
			// Children are added in this order. GetKeyFrames and SetKeyFrames visit them in the
			// same order but match frames by name, not position.
			this.AddControl(this.startCap);
			this.AddControl(this.endCap);
			this.AddControl(this.startCap2);
			this.AddControl(this.endCap2);
			this.AddControl(this.dashStyle);
			this.AddControl(this.dashCap);
			this.AddControl(this.dashOffset);
			this.AddControl(this.avgDashNum);
			this.AddControl(this.avgDashLine);
			this.AddControl(this.avgDashSpace);
			this.AddControl(this.penAlignmentMode);
		}

		public override string PropertyName {
			get {
				return this.propertyName;
			}
			set {
				// The name is kept here and in the base so both report the same value.
				this.propertyName = value;
				base.PropertyName = value;
			}
		}

		public KeyFrame[] GetKeyFrames() {
			// Eleven frame lists, one per child, are stored under each child's PropertyName. The
			// result is always a one-element array whose single frame carries the whole container.
			KeyFrameContainer container = new KeyFrameContainer(this.propertyName);
			container.AddKeyFrames(this.startCap.PropertyName, this.startCap.GetKeyFrames());
			container.AddKeyFrames(this.endCap.PropertyName, this.endCap.GetKeyFrames());
			container.AddKeyFrames(this.startCap2.PropertyName, this.startCap2.GetKeyFrames());
			container.AddKeyFrames(this.endCap2.PropertyName, this.endCap2.GetKeyFrames());
			container.AddKeyFrames(this.dashStyle.PropertyName, this.dashStyle.GetKeyFrames());
			container.AddKeyFrames(this.dashCap.PropertyName, this.dashCap.GetKeyFrames());
			container.AddKeyFrames(this.dashOffset.PropertyName, this.dashOffset.GetKeyFrames());
			container.AddKeyFrames(this.avgDashNum.PropertyName, this.avgDashNum.GetKeyFrames());
			container.AddKeyFrames(this.avgDashLine.PropertyName, this.avgDashLine.GetKeyFrames());
			container.AddKeyFrames(this.avgDashSpace.PropertyName, this.avgDashSpace.GetKeyFrames());
			container.AddKeyFrames(this.penAlignmentMode.PropertyName, this.penAlignmentMode.GetKeyFrames());
			KeyFrame frame = new KeyFrame();
			frame.Property = container;
			return new KeyFrame[]{frame};
		}

		public IEffectProperty GetProperty(int index) {
			LineOption option = new LineOption();
			// All children are read at the same index, so caps, dash settings and alignment
			// describe one moment. Each cast relies on the property type set in
			// SetDefaultProperty.
			option.StartCap = ((SelectableProperty)this.startCap.GetProperty(index)).TypeSafeValue;
			option.EndCap = ((SelectableProperty)this.endCap.GetProperty(index)).TypeSafeValue;
			option.StartCap2 = ((SelectableProperty)this.startCap2.GetProperty(index)).TypeSafeValue;
			option.EndCap2 = ((SelectableProperty)this.endCap2.GetProperty(index)).TypeSafeValue;
			option.DashStyle = ((SelectableProperty)this.dashStyle.GetProperty(index)).TypeSafeValue;
			option.DashCap = ((SelectableProperty)this.dashCap.GetProperty(index)).TypeSafeValue;
			option.DashOffset = ((SingleProperty)this.dashOffset.GetProperty(index)).TypeSafeValue;
            // The three integer values are copied exactly as each child reports them at this
            // index.
            option.AvgDashNum = ((Int32Property)this.avgDashNum.GetProperty(index)).TypeSafeValue;
            option.AvgDashLine = ((Int32Property)this.avgDashLine.GetProperty(index)).TypeSafeValue;
            option.AvgDashSpace = ((Int32Property)this.avgDashSpace.GetProperty(index)).TypeSafeValue;
			option.PenAlignmentMode = ((SelectableProperty)this.penAlignmentMode.GetProperty(index)).TypeSafeValue;
			return new LineOptionProperty(this.propertyName, option);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			// Any property that is not a LineOptionProperty makes this cast throw.
			LineOptionProperty option = (LineOptionProperty)property;
			// One LineCap name list backs all four cap editors, so a given stored cap value
			// selects the same entry in each.
			this.startCap.SetDefaultProperty(new SelectableProperty(this.startCap.PropertyName, Enum.GetNames(typeof(LineCap)), option.StartCap));
			this.endCap.SetDefaultProperty(new SelectableProperty(this.endCap.PropertyName, Enum.GetNames(typeof(LineCap)), option.EndCap));
			this.startCap2.SetDefaultProperty(new SelectableProperty(this.startCap2.PropertyName, Enum.GetNames(typeof(LineCap)), option.StartCap2));
			this.endCap2.SetDefaultProperty(new SelectableProperty(this.endCap2.PropertyName, Enum.GetNames(typeof(LineCap)), option.EndCap2));
			// This list is five dash names plus a sixth entry. Because it is written out here,
			// reordering or inserting entries changes what existing stored DashStyle values
			// select.
			this.dashStyle.SetDefaultProperty(new SelectableProperty(this.dashStyle.PropertyName, new string[]{"Solid", "Dash", "Dot", "DashDot", "DashDotDot", "均等破線"}, option.DashStyle));
			this.dashCap.SetDefaultProperty(new SelectableProperty(this.dashCap.PropertyName, Enum.GetNames(typeof(DashCap)), option.DashCap));
			// Passing float.MaxValue and float.MinValue as the bounds leaves the offset limited
			// only by the float range.
			this.dashOffset.SetDefaultProperty(new SingleProperty(this.dashOffset.PropertyName, option.DashOffset, float.MaxValue, float.MinValue));
			// The three integer editors share the bounds 5000 and 1, in the same upper-then-lower
			// order as the float bounds above.
			this.avgDashNum.SetDefaultProperty(new Int32Property(this.avgDashNum.PropertyName, option.AvgDashNum,5000,1));
			this.avgDashLine.SetDefaultProperty(new Int32Property(this.avgDashLine.PropertyName, option.AvgDashLine,5000,1));
			this.avgDashSpace.SetDefaultProperty(new Int32Property(this.avgDashSpace.PropertyName, option.AvgDashSpace,5000,1));
            // Pen alignment choices come from the PenAlignment enum names, indexed by the stored
            // value.
            this.penAlignmentMode.SetDefaultProperty(new SelectableProperty(this.penAlignmentMode.PropertyName, Enum.GetNames(typeof(PenAlignment)), option.PenAlignmentMode));
		}

		public void SetKeyFrames(KeyFrame[] frames) {
			// Only frames[0] is read, and an empty array changes nothing.
			if(frames.Length > 0) {
				KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;
				// A child is restored only if its name is in the container. When the data lacks a
				// child's key, that child keeps its current frames.
				if(container.ContainsKey(this.startCap.PropertyName)) {
					this.startCap.SetKeyFrames(container.GetKeyFrames(this.startCap.PropertyName));
				}
				if(container.ContainsKey(this.endCap.PropertyName)) {
					this.endCap.SetKeyFrames(container.GetKeyFrames(this.endCap.PropertyName));
				}
				if(container.ContainsKey(this.startCap2.PropertyName)) {
					this.startCap2.SetKeyFrames(container.GetKeyFrames(this.startCap2.PropertyName));
				}
				if(container.ContainsKey(this.endCap2.PropertyName)) {
					this.endCap2.SetKeyFrames(container.GetKeyFrames(this.endCap2.PropertyName));
				}
				if(container.ContainsKey(this.dashStyle.PropertyName)) {
					this.dashStyle.SetKeyFrames(container.GetKeyFrames(this.dashStyle.PropertyName));
				}
				if(container.ContainsKey(this.dashCap.PropertyName)) {
					this.dashCap.SetKeyFrames(container.GetKeyFrames(this.dashCap.PropertyName));
				}
				if(container.ContainsKey(this.dashOffset.PropertyName)) {
					this.dashOffset.SetKeyFrames(container.GetKeyFrames(this.dashOffset.PropertyName));
				}
                // The integer editors follow the same rule: a missing key leaves that child's
                // frames untouched.
                if (container.ContainsKey(this.avgDashNum.PropertyName))
                {
                    this.avgDashNum.SetKeyFrames(container.GetKeyFrames(this.avgDashNum.PropertyName));
                }
                if (container.ContainsKey(this.avgDashLine.PropertyName))
                {
                    this.avgDashLine.SetKeyFrames(container.GetKeyFrames(this.avgDashLine.PropertyName));
                }
                if (container.ContainsKey(this.avgDashSpace.PropertyName))
                {
                    this.avgDashSpace.SetKeyFrames(container.GetKeyFrames(this.avgDashSpace.PropertyName));
                }
				if(container.ContainsKey(this.penAlignmentMode.PropertyName)) {
					this.penAlignmentMode.SetKeyFrames(container.GetKeyFrames(this.penAlignmentMode.PropertyName));
				}
			}
		}
	}
}
