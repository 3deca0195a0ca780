/*
 * Edits a polygon fill option by composing four child editors, for mode, hatch pattern, pattern
 * background colour and polygon fill mode. It converts between those editors and one
 * FillOptionProperty wrapping an EltenixFillOption. Defaults flow in through SetDefaultProperty
 * and values come out per index through GetProperty. Key frames round-trip as one
 * KeyFrameContainer keyed by each child's property name.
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
	public partial class FillPolOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame {
		/// <summary>
		/// The children's PropertyName values serve as the container keys, so they must differ from
		/// one another.
		/// </summary>
		SelectableEditControl mode;
		SelectableEditControl pattern;
		ColorEditControl color;
		SelectableEditControl fillMode;
		/// <summary>
		/// Backing value for the overridden PropertyName. It names the container and the
		/// FillOptionProperty this control produces.
		/// </summary>
		string propertyName = "";

		public FillPolOptionEditControl(string name) {
			InitializeComponent();
			this.PropertyName = name;
			this.mode = new SelectableEditControl("モード");
			this.pattern = new SelectableEditControl("パターン");
			this.color = new ColorEditControl("パターン背景色");
			this.fillMode = new SelectableEditControl("ポリゴン塗り");
			this.AddControl(this.mode);
			this.AddControl(this.pattern);
			this.AddControl(this.color);
			this.AddControl(this.fillMode);
		}

		public override string PropertyName {
			get {
				return this.propertyName;
			}
			set {
				// The value is written to both the field and the base so the two never disagree.
				this.propertyName = value;
				base.PropertyName = value;
			}
		}

		public KeyFrame[] GetKeyFrames() {
			// All four children's frame lists go into one container under a single KeyFrame. This
			// is the layout SetKeyFrames expects to find in frames[0].
			KeyFrameContainer container = new KeyFrameContainer(this.propertyName);
			container.AddKeyFrames(this.mode.PropertyName, this.mode.GetKeyFrames());
			container.AddKeyFrames(this.pattern.PropertyName, this.pattern.GetKeyFrames());
			container.AddKeyFrames(this.color.PropertyName, this.color.GetKeyFrames());
			container.AddKeyFrames(this.fillMode.PropertyName, this.fillMode.GetKeyFrames());
			KeyFrame frame = new KeyFrame();
			frame.Property = container;
			return new KeyFrame[]{frame};
		}

		/// <summary>
		/// Builds a EltenixFillOption from all four sub-editors sampled at the same index.
		/// </summary>
		public IEffectProperty GetProperty(int index) {
            // Each child is sampled at the same index, and its result is cast to the property type
            // it received in SetDefaultProperty.
            EltenixFillOption option = new EltenixFillOption();
			option.FillPatternMode = ((SelectableProperty)this.mode.GetProperty(index)).TypeSafeValue;
			option.PatternNo = ((SelectableProperty)this.pattern.GetProperty(index)).TypeSafeValue;
			option.BackColor = ((ColorProperty)this.color.GetProperty(index)).TypeSafeValue;
			option.FillMode = ((SelectableProperty)this.fillMode.GetProperty(index)).TypeSafeValue;
			return new FillOptionProperty(this.propertyName, option);
		}

		/// <summary>
		/// Mode choices come from EltenixFillPatternMode names and patterns from HatchStyle names,
		/// so the stored values select by position in those lists.
		/// </summary>
		public void SetDefaultProperty(IEffectProperty property) {
			// Any IEffectProperty other than FillOptionProperty makes this cast throw.
			FillOptionProperty option = (FillOptionProperty)property;
			this.mode.SetDefaultProperty(new SelectableProperty(this.mode.PropertyName, Enum.GetNames(typeof(EltenixFillPatternMode)), option.FillPatternMode));
			this.pattern.SetDefaultProperty(new SelectableProperty(this.pattern.PropertyName, Enum.GetNames(typeof(HatchStyle)), option.PatternNo));
			// The colour editor is seeded from the option's BackColor, and GetProperty writes the
			// sampled colour back to that same field.
			this.color.SetDefaultProperty(new ColorProperty(this.color.PropertyName, option.BackColor));
			this.fillMode.SetDefaultProperty(new SelectableProperty(this.fillMode.PropertyName, Enum.GetNames(typeof(FillMode)), option.FillMode));
		}

		public void SetKeyFrames(KeyFrame[] frames) {
			// An empty array changes nothing. Otherwise each child whose name is in the container
			// gets its list, and the rest keep their current frames.
			if(frames.Length > 0) {
				KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;
				if(container.ContainsKey(this.mode.PropertyName)) {
					this.mode.SetKeyFrames(container.GetKeyFrames(this.mode.PropertyName));
				}
				if(container.ContainsKey(this.pattern.PropertyName)) {
					this.pattern.SetKeyFrames(container.GetKeyFrames(this.pattern.PropertyName));
				}
				if(container.ContainsKey(this.color.PropertyName)) {
					this.color.SetKeyFrames(container.GetKeyFrames(this.color.PropertyName));
				}
				if(container.ContainsKey(this.fillMode.PropertyName)) {
					this.fillMode.SetKeyFrames(container.GetKeyFrames(this.fillMode.PropertyName));
				}
			}
		}
	}
}
