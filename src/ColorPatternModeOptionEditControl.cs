/*
 * Edits a colour-and-hatch-pattern fill option as one property by wrapping seven child editors,
 * each holding one field, and converting between them and a single ColorPatternOptionProperty.
 * SetDefaultProperty pushes the option's fields into the children along with their choice lists
 * and bounds. GetProperty samples every child at one index and packs the values into a new option.
 * GetKeyFrames and SetKeyFrames bundle and unbundle the children's key frames through a
 * KeyFrameContainer keyed by each child's property name. The constructor creates the children
 * once, and every method here works on those same instances.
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
	public partial class ColorPatternModeOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame {
		/// <summary>
		/// Each child's PropertyName is the key for its key frames in GetKeyFrames and
		/// SetKeyFrames. SetKeyFrames looks a child up by that name alone, so the seven names must
		/// stay distinct.
		/// </summary>
		SelectableEditControl mode;
		SelectableEditControl patternNo;
		ColorEditControl foreColor;
		SingleEditControl foreTransparency;
		ColorEditControl backColor;
		SingleEditControl backTransparency;
		SelectableEditControl fillMode;
		/// <summary>
		/// Backing value for the overridden PropertyName. It names both the KeyFrameContainer and
		/// the ColorPatternOptionProperty that this control returns.
		/// </summary>
		string propertyName = "";

		public ColorPatternModeOptionEditControl(string name) {
			InitializeComponent();
			// This runs before the children exist, which works because the setter touches only
			// this field and the base.
			this.PropertyName = name;
			this.mode = new SelectableEditControl("塗りつぶし");
			this.patternNo = new SelectableEditControl("パターン");
			this.foreColor = new ColorEditControl("前景色");
			this.foreTransparency = new SingleEditControl("前景色不透明度");
			this.backColor = new ColorEditControl("背景色");
			this.backTransparency = new SingleEditControl("背景色不透明度");
			this.fillMode = new SelectableEditControl("ポリゴン塗り");
			this.AddControl(this.mode);
			this.AddControl(this.patternNo);
			this.AddControl(this.foreColor);
			this.AddControl(this.foreTransparency);
			this.AddControl(this.backColor);
			this.AddControl(this.backTransparency);
			this.AddControl(this.fillMode);
		}

		public override string PropertyName {
			get {
				return this.propertyName;
			}
			set {
				// The name is stored locally and also forwarded to the base, so reads through this
				// override and the base's own PropertyName agree.
				this.propertyName = value;
				base.PropertyName = value;
			}
		}

		public KeyFrame[] GetKeyFrames() {
			// Every child's full key frame list goes into one container, wrapped in a single
			// KeyFrame. The caller therefore always gets a one-element array for this compound
			// property.
			KeyFrameContainer container = new KeyFrameContainer(this.propertyName);
			container.AddKeyFrames(this.mode.PropertyName, this.mode.GetKeyFrames());
			container.AddKeyFrames(this.patternNo.PropertyName, this.patternNo.GetKeyFrames());
			container.AddKeyFrames(this.foreColor.PropertyName, this.foreColor.GetKeyFrames());
			container.AddKeyFrames(this.foreTransparency.PropertyName, this.foreTransparency.GetKeyFrames());
			container.AddKeyFrames(this.backColor.PropertyName, this.backColor.GetKeyFrames());
			container.AddKeyFrames(this.backTransparency.PropertyName, this.backTransparency.GetKeyFrames());
			container.AddKeyFrames(this.fillMode.PropertyName, this.fillMode.GetKeyFrames());
			KeyFrame frame = new KeyFrame();
			frame.Property = container;
			return new KeyFrame[]{frame};
		}

		public IEffectProperty GetProperty(int index) {
			ColorPatternOption option = new ColorPatternOption();
			// All seven children are sampled at the same index, so the option is one consistent
			// snapshot. Each cast relies on the property type the child was given in
			// SetDefaultProperty.
			option.Mode = ((SelectableProperty)this.mode.GetProperty(index)).TypeSafeValue;
			option.PatternNo = ((SelectableProperty)this.patternNo.GetProperty(index)).TypeSafeValue;
			option.ForeColor = ((ColorProperty)this.foreColor.GetProperty(index)).TypeSafeValue;
			option.ForeTransparency = ((SingleProperty)this.foreTransparency.GetProperty(index)).TypeSafeValue;
			option.BackColor = ((ColorProperty)this.backColor.GetProperty(index)).TypeSafeValue;
			option.BackTransparency = ((SingleProperty)this.backTransparency.GetProperty(index)).TypeSafeValue;
			option.FillMode = ((SelectableProperty)this.fillMode.GetProperty(index)).TypeSafeValue;
			return new ColorPatternOptionProperty(this.propertyName, option);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			// The argument must be a ColorPatternOptionProperty; any other IEffectProperty makes
			// this cast throw InvalidCastException.
			ColorPatternOptionProperty option = (ColorPatternOptionProperty)property;
			// Choice lists come from enum names: ColorPatternMode for the mode, HatchStyle for the
			// pattern and FillMode for the polygon fill. The option's stored value picks the
			// initial entry.
			this.mode.SetDefaultProperty(new SelectableProperty(this.mode.PropertyName, Enum.GetNames(typeof(ColorPatternMode)), option.Mode));
			this.patternNo.SetDefaultProperty(new SelectableProperty(this.patternNo.PropertyName, Enum.GetNames(typeof(HatchStyle)), option.PatternNo));
			this.foreColor.SetDefaultProperty(new ColorProperty(this.foreColor.PropertyName, option.ForeColor));
			// Both opacity editors get the bounds 100 and 0. This is the same argument order the
			// dash offset uses with float.MaxValue and float.MinValue.
			this.foreTransparency.SetDefaultProperty(new SingleProperty(this.foreTransparency.PropertyName, option.ForeTransparency, 100, 0));
			this.backColor.SetDefaultProperty(new ColorProperty(this.backColor.PropertyName, option.BackColor));
			this.backTransparency.SetDefaultProperty(new SingleProperty(this.backTransparency.PropertyName, option.BackTransparency, 100, 0));
			this.fillMode.SetDefaultProperty(new SelectableProperty(this.fillMode.PropertyName, Enum.GetNames(typeof(FillMode)), option.FillMode));
		}

		public void SetKeyFrames(KeyFrame[] frames) {
			// An empty array leaves every child unchanged. Only the first frame is read, and its
			// Property must be the KeyFrameContainer that GetKeyFrames builds.
			if(frames.Length > 0) {
				KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;
				// A name missing from the container is skipped, so that child keeps its current
				// frames while the others are restored.
				if(container.ContainsKey(this.mode.PropertyName)) {
					this.mode.SetKeyFrames(container.GetKeyFrames(this.mode.PropertyName));
				}
				if(container.ContainsKey(this.patternNo.PropertyName)) {
					this.patternNo.SetKeyFrames(container.GetKeyFrames(this.patternNo.PropertyName));
				}
				if(container.ContainsKey(this.foreColor.PropertyName)) {
					this.foreColor.SetKeyFrames(container.GetKeyFrames(this.foreColor.PropertyName));
				}
				if(container.ContainsKey(this.foreTransparency.PropertyName)) {
					this.foreTransparency.SetKeyFrames(container.GetKeyFrames(this.foreTransparency.PropertyName));
				}
				if(container.ContainsKey(this.backColor.PropertyName)) {
					this.backColor.SetKeyFrames(container.GetKeyFrames(this.backColor.PropertyName));
				}
				if(container.ContainsKey(this.backTransparency.PropertyName)) {
					this.backTransparency.SetKeyFrames(container.GetKeyFrames(this.backTransparency.PropertyName));
				}
				if(container.ContainsKey(this.fillMode.PropertyName)) {
					this.fillMode.SetKeyFrames(container.GetKeyFrames(this.fillMode.PropertyName));
				}
			}
		}
	}
}
