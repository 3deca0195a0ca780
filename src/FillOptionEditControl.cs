/*
 * Edits a fill setting as one composite property made of three child editors: fill mode, hatch
 * pattern and pattern background colour. GetKeyFrames packs each child's keyframes into a
 * KeyFrameContainer keyed by the child's name, and SetKeyFrames unpacks them by the same names, so
 * renaming a child leaves its saved keyframes unread. GetProperty samples every child at one frame
 * index and combines the results into a FillOptionProperty.
 */
using System;
using nicoAE.Plugin;
using nicoAE.Plugin.Interface;

namespace Eltenix.SimpleDraw {
	public partial class FillOptionEditControl : nicoAE._3DUtils.ExtendableEditControl, IPropertyEditControl {
		/// <summary>
		/// Backs PropertyName and stays empty only until the constructor assigns the name.
		/// </summary>
		private string n = "";
		nicoAE.Plugin.Controls.SelectableEditControl mode, pattern;
		nicoAE.Plugin.Controls.ColorEditControl color;
		public FillOptionEditControl(string name) {
			InitializeComponent();
			this.PropertyName = name;
			mode = new nicoAE.Plugin.Controls.SelectableEditControl("モード");
			pattern = new nicoAE.Plugin.Controls.SelectableEditControl("パターン");
			color = new nicoAE.Plugin.Controls.ColorEditControl("パターン背景色");

			AddControl(mode);
			AddControl(pattern);
			AddControl(color);
		}

		public override string PropertyName {
			get { return n; }
			set {
				n = value;
				base.PropertyName = value;
			}
		}

		/// <summary>
		/// Always returns exactly one KeyFrame whose Property is the container, even when the
		/// children hold no keyframes.
		/// </summary>
		public nicoAE.Plugin.Utils.KeyFrame[] GetKeyFrames() {
			KeyFrameContainer kfc = new KeyFrameContainer(n);
			kfc.AddKeyFrames(mode.PropertyName, mode.GetKeyFrames());
			kfc.AddKeyFrames(pattern.PropertyName, pattern.GetKeyFrames());
			kfc.AddKeyFrames(color.PropertyName, color.GetKeyFrames());
			nicoAE.Plugin.Utils.KeyFrame kf = new nicoAE.Plugin.Utils.KeyFrame();
			kf.Property = kfc;
			return new nicoAE.Plugin.Utils.KeyFrame[] { kf };
		}

		/// <summary>
		/// Reads mode, pattern and background colour at one frame index into a single
		/// EltenixFillOption.
		/// </summary>
		public IEffectProperty GetProperty(int index) {
			EltenixFillOption opt = new EltenixFillOption();

			opt.FillPatternMode = ((nicoAE.Plugin.Property.SelectableProperty)mode.GetProperty(index)).TypeSafeValue;
			opt.PatternNo = ((nicoAE.Plugin.Property.SelectableProperty)pattern.GetProperty(index)).TypeSafeValue;
			opt.BackColor = ((nicoAE.Plugin.Property.ColorProperty)color.GetProperty(index)).TypeSafeValue;

			return new FillOptionProperty(n, opt);
		}

		/// <summary>
		/// Pattern choices are the HatchStyle names and mode choices the EltenixFillPatternMode
		/// names, each in declared order.
		/// </summary>
		public void SetDefaultProperty(IEffectProperty property) {
			// Any property other than a FillOptionProperty throws InvalidCastException here.
			FillOptionProperty fo = (FillOptionProperty)property;
			mode.SetDefaultProperty(new nicoAE.Plugin.Property.SelectableProperty(mode.PropertyName, Enum.GetNames(typeof(EltenixFillPatternMode)), fo.FillPatternMode));
			pattern.SetDefaultProperty(new nicoAE.Plugin.Property.SelectableProperty(pattern.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.HatchStyle)), fo.PatternNo));
			color.SetDefaultProperty(new nicoAE.Plugin.Property.ColorProperty(color.PropertyName, fo.BackColor));
		}

		public void SetKeyFrames(nicoAE.Plugin.Utils.KeyFrame[] frames) {
			// An empty array changes nothing, only the first frame is read, and a child whose name
			// is absent from the container keeps its current keyframes.
			if (frames.Length > 0) {
				KeyFrameContainer kfc = (KeyFrameContainer)frames[0].Property;
				if (kfc.ContainsKey(mode.PropertyName)) mode.SetKeyFrames(kfc.GetKeyFrames(mode.PropertyName));
				if (kfc.ContainsKey(pattern.PropertyName)) pattern.SetKeyFrames(kfc.GetKeyFrames(pattern.PropertyName));
				if (kfc.ContainsKey(color.PropertyName)) color.SetKeyFrames(kfc.GetKeyFrames(color.PropertyName));
			}
		}
	}
}
