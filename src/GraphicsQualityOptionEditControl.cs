/*
 * Edits drawing-quality settings as one composite property made of four selectable child editors:
 * interpolation, smoothing, pixel offset and compositing quality. Their keyframes travel together
 * in a single KeyFrame whose Property is a KeyFrameContainer keyed by child name, and SetKeyFrames
 * reads them back by the same names. GetProperty samples each child at one frame index into a
 * GraphicsQualityOption wrapped in a GraphicsQualityOptionProperty. SetDefaultProperty gives each
 * child its choice list from the matching System.Drawing.Drawing2D enum.
 */
using System;
using nicoAE.Plugin;
using nicoAE.Plugin.Interface;

namespace Eltenix.SimpleDraw {
	public partial class GraphicsQualityOptionEditControl : nicoAE._3DUtils.ExtendableEditControl, IPropertyEditControl {
		/// <summary>
		/// Backs PropertyName; the override keeps this copy and also passes the name on to the base
		/// class.
		/// </summary>
		private string n = "";
		nicoAE.Plugin.Controls.SelectableEditControl interMode, smoothMode, pixOffsetMode, qualityMode;
		public GraphicsQualityOptionEditControl(string name) {
			InitializeComponent();
			this.PropertyName = name;
			interMode = new nicoAE.Plugin.Controls.SelectableEditControl("補間方法");
			smoothMode = new nicoAE.Plugin.Controls.SelectableEditControl("スムージング");
			pixOffsetMode = new nicoAE.Plugin.Controls.SelectableEditControl("PixelOffset");
			qualityMode = new nicoAE.Plugin.Controls.SelectableEditControl("品質");

			AddControl(interMode);
			AddControl(smoothMode);
			AddControl(pixOffsetMode);
			AddControl(qualityMode);
		}

		public override string PropertyName {
			get { return n; }
			set {
				n = value;
				base.PropertyName = value;
			}
		}

		public nicoAE.Plugin.Utils.KeyFrame[] GetKeyFrames() {
			// The container is named after this editor and each entry after a child's
			// PropertyName, which are the keys SetKeyFrames looks for. The result always holds
			// exactly one KeyFrame.
			KeyFrameContainer kfc = new KeyFrameContainer(n);
			kfc.AddKeyFrames(interMode.PropertyName, interMode.GetKeyFrames());
			kfc.AddKeyFrames(smoothMode.PropertyName, smoothMode.GetKeyFrames());
			kfc.AddKeyFrames(pixOffsetMode.PropertyName, pixOffsetMode.GetKeyFrames());
			kfc.AddKeyFrames(qualityMode.PropertyName, qualityMode.GetKeyFrames());
			nicoAE.Plugin.Utils.KeyFrame kf = new nicoAE.Plugin.Utils.KeyFrame();
			kf.Property = kfc;
			return new nicoAE.Plugin.Utils.KeyFrame[] { kf };
		}

		/// <summary>
		/// Each child must return a SelectableProperty at the index, or the cast throws
		/// InvalidCastException.
		/// </summary>
		public IEffectProperty GetProperty(int index) {
			GraphicsQualityOption opt = new GraphicsQualityOption();

			opt.InterpolationMode = ((nicoAE.Plugin.Property.SelectableProperty)interMode.GetProperty(index)).TypeSafeValue;
			opt.SmoothingMode = ((nicoAE.Plugin.Property.SelectableProperty)smoothMode.GetProperty(index)).TypeSafeValue;
			opt.PixelOffsetMode = ((nicoAE.Plugin.Property.SelectableProperty)pixOffsetMode.GetProperty(index)).TypeSafeValue;
			// The child labelled 品質 feeds QualityMode, whose choices are the CompositingQuality
			// names set up in SetDefaultProperty.
			opt.QualityMode = ((nicoAE.Plugin.Property.SelectableProperty)qualityMode.GetProperty(index)).TypeSafeValue;

			return new GraphicsQualityOptionProperty(n, opt);
		}

		public void SetDefaultProperty(IEffectProperty property) {
			// Any other property type throws InvalidCastException here. Each stored value is
			// passed to its child together with that child's choice list.
			GraphicsQualityOptionProperty glo = (GraphicsQualityOptionProperty)property;
			interMode.SetDefaultProperty(new nicoAE.Plugin.Property.SelectableProperty(interMode.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.InterpolationMode)), glo.InterpolationMode));
			smoothMode.SetDefaultProperty(new nicoAE.Plugin.Property.SelectableProperty(smoothMode.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.SmoothingMode)), glo.SmoothingMode));
			pixOffsetMode.SetDefaultProperty(new nicoAE.Plugin.Property.SelectableProperty(pixOffsetMode.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.PixelOffsetMode)), glo.PixelOffsetMode));
			qualityMode.SetDefaultProperty(new nicoAE.Plugin.Property.SelectableProperty(qualityMode.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.CompositingQuality)), glo.QualityMode));
		}

		public void SetKeyFrames(nicoAE.Plugin.Utils.KeyFrame[] frames) {
			// An empty array changes nothing, only the first frame is read, and a child missing
			// from the container keeps its current keyframes.
			if (frames.Length > 0) {
				KeyFrameContainer kfc = (KeyFrameContainer)frames[0].Property;
				if (kfc.ContainsKey(interMode.PropertyName)) interMode.SetKeyFrames(kfc.GetKeyFrames(interMode.PropertyName));
				if (kfc.ContainsKey(smoothMode.PropertyName)) smoothMode.SetKeyFrames(kfc.GetKeyFrames(smoothMode.PropertyName));
				if (kfc.ContainsKey(pixOffsetMode.PropertyName)) pixOffsetMode.SetKeyFrames(kfc.GetKeyFrames(pixOffsetMode.PropertyName));
				if (kfc.ContainsKey(qualityMode.PropertyName)) qualityMode.SetKeyFrames(kfc.GetKeyFrames(qualityMode.PropertyName));
			}
		}
	}
}
