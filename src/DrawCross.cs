/*
 * Draws a configurable cross, one horizontal and one vertical line, onto each image frame as a
 * plugin effect. Initialize must run first: it stores the media size used for the default position
 * and caches the enum name lists that ProcessingImage indexes with integer settings, which would
 * otherwise be null. GetControls and GetDefaultProperty return parallel 14-entry arrays that share
 * the same property names. ProcessingImage finds each value by that name, renders the cross into a
 * padded offscreen bitmap, and composites it onto the frame with translation, scale, rotation and
 * opacity. It can then overlay an anchor marker at the pivot point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using System.Windows.Forms;

namespace Eltenix.SimpleDraw
{
	public class DrawCross : IEffect, IDisposable
	{
		/// <summary>
		/// Only read by GetDefaultProperty, to centre the default position in the frame.
		/// </summary>
		private Size mediaSize;

		/// <summary>
		/// The integer settings in the properties are positions in these arrays, not enum values.
		/// Each name is looked up by position and parsed back into the enum value, so the arrays
		/// must keep the order Enum.GetNames returns.
		/// </summary>
		private string[] patternNameList;

		private string[] lineCapNameList;

		private string[] dashCapNameList;

		private string[] penAlignNameList;

		private string[] interModeNameList;

		private string[] smoothingModeNameList;

		private string[] pixelOffsetNameList;

		private string[] compQualityNameList;

		protected Form form;

		/// <summary>
		/// Fills the cached name lists from the GDI+ enum types. Every later call that turns a
		/// numeric option into an enum value depends on these lists.
		/// </summary>
		public void Initialize (IHost host, MediaInfo info)
		{
			this.mediaSize = info.Size;
			this.patternNameList = Enum.GetNames (typeof(HatchStyle));
			this.lineCapNameList = Enum.GetNames (typeof(LineCap));
			this.dashCapNameList = Enum.GetNames (typeof(DashCap));
			this.penAlignNameList = Enum.GetNames (typeof(PenAlignment));
			this.interModeNameList = Enum.GetNames (typeof(InterpolationMode));
			this.smoothingModeNameList = Enum.GetNames (typeof(SmoothingMode));
			this.pixelOffsetNameList = Enum.GetNames (typeof(PixelOffsetMode));
			this.compQualityNameList = Enum.GetNames (typeof(CompositingQuality));
		}

		public string Category {
			get { return "描画"; }
		}

		public string PluginName {
			get { return "十字";}
		}

		public MediaType CorrespondingType {
			get { return MediaType.Image; }
		}

		/// <summary>
		/// Each control label matches the name of the property at the same index in
		/// GetDefaultProperty. ProcessingImage finds values by that name, so renaming one side
		/// alone breaks the lookup.
		/// </summary>
		public IPropertyEditControl[] GetControls ()
		{
			IPropertyEditControl[] array = new IPropertyEditControl[14];
			array [0] = new BooleanEditControl ("有効");
			array [1] = new SizeFOrPointFEditControl ("サイズ", SoPEditType.Size);
			array [2] = new SingleEditControl ("縦線オフセット(%)");
			array [3] = new SingleEditControl ("横線オフセット(%)");
			array [4] = new SingleEditControl ("線の太さ");
			array [5] = new SingleEditControl ("不透明度");
			array [6] = new SizeFOrPointFEditControl ("アンカーポイント", SoPEditType.Point);
			array [7] = new SizeFOrPointFEditControl ("位置", SoPEditType.Point);
			array [8] = new SizeFOrPointFEditControl ("スケール", SoPEditType.Size);
			array [9] = new RadianFEditControl ("回転");
			array [10] = new ReverseEditControl ("アンカーマーカー表示");
			array [11] = new LineCap2OptionEditControl ("線の形");
			array [12] = new ColorPatternOptionEditControl ("線の塗りつぶし");
			array [13] = new GraphicsQualityOptionEditControl ("品質");
			return array;
		}

		public IEffectProperty[] GetDefaultProperty ()
		{
			IEffectProperty[] array = new IEffectProperty[14];
			array [0] = new BooleanProperty ("有効", true);
			// The default cross is 50 by 50 pixels before scaling.
			array [1] = new SizeFProperty ("サイズ", new SizeF (50f, 50f), 4000f, 0f, 4000f, 0f);
			array [2] = new SingleProperty ("縦線オフセット(%)", 0f, 100f, -100f);
			array [3] = new SingleProperty ("横線オフセット(%)", 0f, 100f, -100f);
			array [4] = new SingleProperty ("線の太さ", 3f, 2000f, 0f);
			array [5] = new SingleProperty ("不透明度", 100f, 100f, 0.0f);
			array [6] = new PointFProperty ("アンカーポイント", new PointF (0f, 0f), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue);
			// The centre is computed with integer division before conversion to float, so an odd
			// width such as 1919 gives 959, not 959.5.
			array [7] = new PointFProperty ("位置", new PointF (this.mediaSize.Width / 2, this.mediaSize.Height / 2), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue);
			array [8] = new SizeFProperty ("スケール", new SizeF (100f, 100f), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue);
			array [9] = new RadianFProperty ("回転", 0, 0f);
			array [10] = new BooleanProperty ("アンカーマーカー表示", false);
			array [11] = new LineOptionProperty ("線の形", new LineOption ());
			array [12] = new ColorPatternOptionProperty ("線の塗りつぶし", new ColorPatternOption ());
			array [13] = new GraphicsQualityOptionProperty ("品質", new GraphicsQualityOption ());
			return array;
		}

		/// <summary>
		/// Presets are not offered (PresetProperty is false), so this and the audio path below just
		/// throw NotSupportedException.
		/// </summary>
		public KeyFrame[] GetPresetProperty (int index, string propertyName)
		{
			throw new NotSupportedException ();
		}

		public bool PresetProperty {
			get { return false; }
		}

		public byte[] ProcessingAudio (byte[] audio, IEffectProperty[] property)
		{
			throw new NotSupportedException ();
		}

		public Bitmap ProcessingImage (Bitmap image, IEffectProperty[] property)
		{
			// Maps each property name to its index, so values are found regardless of array order.
			// A repeated name keeps its last index, and a missing name makes the indexer below
			// throw KeyNotFoundException.
			Dictionary<string,int> dictionary = new Dictionary<string, int> ();
			for (int i = 0; i < property.Length; i++) {
				dictionary [property [i].PropertyName] = i;
			}
			bool enabled = ((BooleanProperty)property [dictionary ["有効"]]).TypeSafeValue;
			float width = ((SizeFProperty)property [dictionary ["サイズ"]]).Width;
			float height = ((SizeFProperty)property [dictionary ["サイズ"]]).Height;
			float verticalOffset = ((SingleProperty)property [dictionary ["縦線オフセット(%)"]]).TypeSafeValue;
			float horizontalOffset = ((SingleProperty)property [dictionary ["横線オフセット(%)"]]).TypeSafeValue;
			float lineWidth = ((SingleProperty)property [dictionary ["線の太さ"]]).TypeSafeValue;
			float opacity = ((SingleProperty)property [dictionary ["不透明度"]]).TypeSafeValue;
			float anchorX = ((PointFProperty)property [dictionary ["アンカーポイント"]]).X;
			float anchorY = ((PointFProperty)property [dictionary ["アンカーポイント"]]).Y;
			float positionX = ((PointFProperty)property [dictionary ["位置"]]).X;
			float positionY = ((PointFProperty)property [dictionary ["位置"]]).Y;
			float scaleX = ((SizeFProperty)property [dictionary ["スケール"]]).Width;
			float scaleY = ((SizeFProperty)property [dictionary ["スケール"]]).Height;
			float angle = ((RadianFProperty)property [dictionary ["回転"]]).Angle;
			bool showAnchorMarker = ((BooleanProperty)property [dictionary ["アンカーマーカー表示"]]).TypeSafeValue;
			int startCap = ((LineOptionProperty)property [dictionary ["線の形"]]).StartCap;
			int endCap = ((LineOptionProperty)property [dictionary ["線の形"]]).EndCap;
			int startCap2 = ((LineOptionProperty)property [dictionary ["線の形"]]).StartCap2;
			int endCap2 = ((LineOptionProperty)property [dictionary ["線の形"]]).EndCap2;
			int dashStyle = ((LineOptionProperty)property [dictionary ["線の形"]]).DashStyle;
			int dashCap = ((LineOptionProperty)property [dictionary ["線の形"]]).DashCap;
			float dashOffset = ((LineOptionProperty)property [dictionary ["線の形"]]).DashOffset;
			int avgDashNum = ((LineOptionProperty)property [dictionary ["線の形"]]).AvgDashNum;
			int avgDashLine = ((LineOptionProperty)property [dictionary ["線の形"]]).AvgDashLine;
			int avgDashSpace = ((LineOptionProperty)property [dictionary ["線の形"]]).AvgDashSpace;
			int penAlignmentMode = ((LineOptionProperty)property [dictionary ["線の形"]]).PenAlignmentMode;
			int mode = ((ColorPatternOptionProperty)property [dictionary ["線の塗りつぶし"]]).Mode;
			int patternNo = ((ColorPatternOptionProperty)property [dictionary ["線の塗りつぶし"]]).PatternNo;
			Color foreColor = ((ColorPatternOptionProperty)property [dictionary ["線の塗りつぶし"]]).ForeColor;
			float foreTransparency = ((ColorPatternOptionProperty)property [dictionary ["線の塗りつぶし"]]).ForeTransparency;
			Color backColor = ((ColorPatternOptionProperty)property [dictionary ["線の塗りつぶし"]]).BackColor;
			float backTransparency = ((ColorPatternOptionProperty)property [dictionary ["線の塗りつぶし"]]).BackTransparency;
			int interpolationMode = ((GraphicsQualityOptionProperty)property [dictionary ["品質"]]).InterpolationMode;
			int smoothingMode = ((GraphicsQualityOptionProperty)property [dictionary ["品質"]]).SmoothingMode;
			int pixelOffsetMode = ((GraphicsQualityOptionProperty)property [dictionary ["品質"]]).PixelOffsetMode;
			int qualityMode = ((GraphicsQualityOptionProperty)property [dictionary ["品質"]]).QualityMode;
			// Draws straight onto the incoming bitmap; the same instance is returned at the end.
			Graphics graphics = Graphics.FromImage (image);
			// An index whose name is "Invalid" is skipped, so the Graphics keeps its current
			// setting for that mode. The same four checks are repeated for the offscreen Graphics
			// below.
			if (!this.interModeNameList [interpolationMode].Equals ("Invalid")) {
				graphics.InterpolationMode = (InterpolationMode)Enum.Parse (typeof(InterpolationMode), this.interModeNameList [interpolationMode]);
			}
			if (!this.smoothingModeNameList [smoothingMode].Equals ("Invalid")) {
				graphics.SmoothingMode = (SmoothingMode)Enum.Parse (typeof(SmoothingMode), this.smoothingModeNameList [smoothingMode]);
			}
			if (!this.pixelOffsetNameList [pixelOffsetMode].Equals ("Invalid")) {
				graphics.PixelOffsetMode = (PixelOffsetMode)Enum.Parse (typeof(PixelOffsetMode), this.pixelOffsetNameList [pixelOffsetMode]);
			}
			if (!this.compQualityNameList [qualityMode].Equals ("Invalid")) {
				graphics.CompositingQuality = (CompositingQuality)Enum.Parse (typeof(CompositingQuality), this.compQualityNameList [qualityMode]);
			}
			// The cross is skipped whenever it would be invisible or degenerate: disabled, a zero
			// line width, size, scale or opacity, or fill mode 0. Mode 1 is a solid colour; any
			// other non-zero mode uses a hatch pattern.
			if (enabled && lineWidth != 0f && width != 0f && height != 0f && scaleX != 0f && scaleY != 0f && opacity != 0f && mode != 0) {
				// Pads each side by twice the line width so caps and thick strokes past the line
				// ends stay inside the bitmap. For example, size 50 and width 3 give a 62 by 62
				// bitmap, with the lines starting at offset 6. The casts truncate fractional
				// sizes.
				Bitmap crossBitmap = new Bitmap ((int)(width + lineWidth * 4f), (int)(height + lineWidth * 4f));
				Graphics crossGraphics = Graphics.FromImage (crossBitmap);
				if (!this.interModeNameList [interpolationMode].Equals ("Invalid")) {
					crossGraphics.InterpolationMode = (InterpolationMode)Enum.Parse (typeof(InterpolationMode), this.interModeNameList [interpolationMode]);
				}
				if (!this.smoothingModeNameList [smoothingMode].Equals ("Invalid")) {
					crossGraphics.SmoothingMode = (SmoothingMode)Enum.Parse (typeof(SmoothingMode), this.smoothingModeNameList [smoothingMode]);
				}
				if (!this.pixelOffsetNameList [pixelOffsetMode].Equals ("Invalid")) {
					crossGraphics.PixelOffsetMode = (PixelOffsetMode)Enum.Parse (typeof(PixelOffsetMode), this.pixelOffsetNameList [pixelOffsetMode]);
				}
				if (!this.compQualityNameList [qualityMode].Equals ("Invalid")) {
					crossGraphics.CompositingQuality = (CompositingQuality)Enum.Parse (typeof(CompositingQuality), this.compQualityNameList [qualityMode]);
				}
				Pen pen;
				if (mode == 1) {
					// The transparency percentage becomes an alpha value. For example, 50 gives 50
					// * 255 / 100 = 127.5, truncated to 127.
					pen = new Pen (Color.FromArgb ((int)(foreTransparency * 255 / 100), foreColor.R, foreColor.G, foreColor.B), lineWidth);
				} else {
					HatchStyle hatchStyle = (HatchStyle)Enum.Parse (typeof(HatchStyle), this.patternNameList [patternNo]);
					HatchBrush brush = new HatchBrush (hatchStyle, Color.FromArgb ((int)(foreTransparency * 255 / 100), foreColor.R, foreColor.G, foreColor.B), Color.FromArgb ((int)(backTransparency * 255 / 100), backColor.R, backColor.G, backColor.B));
					pen = new Pen (brush, lineWidth);
					brush.Dispose ();
				}
				switch (dashStyle) {
					case 0:
						pen.DashStyle = DashStyle.Solid;
						break;
					case 1:
						pen.DashStyle = DashStyle.Dash;
						break;
					case 2:
						pen.DashStyle = DashStyle.Dot;
						break;
					case 3:
						pen.DashStyle = DashStyle.DashDot;
						break;
					case 4:
						pen.DashStyle = DashStyle.DashDotDot;
						break;
					case 5:
						pen.DashStyle = DashStyle.Custom;
						// Custom dashes split the mean of width and height into avgDashNum repeats
						// of (line + space) units. For example, size 50 by 50, five repeats and a
						// 1:1 ratio give 50 / 5 / 2 = 5 pixels per unit.
						float dashUnit = (width + height) / 2f / avgDashNum / (avgDashLine + avgDashSpace);
						// GDI+ dash lengths are measured in multiples of the pen width, so pixels
						// are divided by lineWidth. With a 5-pixel unit and width 3, the pattern
						// is about {1.67, 1.67}.
						pen.DashPattern = new float[] { dashUnit * avgDashLine / lineWidth, dashUnit * avgDashSpace / lineWidth };
						break;
				}
				pen.DashCap = (DashCap)Enum.Parse (typeof(DashCap), this.dashCapNameList [dashCap]);
				// The dash offset is likewise converted from pixels to pen-width units and negated
				// before it is applied.
				pen.DashOffset = -dashOffset / lineWidth;
				pen.Alignment = (PenAlignment)Enum.Parse (typeof(PenAlignment), this.penAlignNameList [penAlignmentMode]);
				pen.StartCap = (LineCap)Enum.Parse (typeof(LineCap), this.lineCapNameList [startCap]);
				pen.EndCap = (LineCap)Enum.Parse (typeof(LineCap), this.lineCapNameList [endCap]);
				// This is the horizontal line. Its y is the padding plus half the height plus the
				// offset as a percentage of half the height, so ±100 puts it on the top or bottom
				// edge. For example, with height 50, width 3 and offset 100: 6 + 25 + 25 = 56.
				crossGraphics.DrawLine (pen, lineWidth * 2f, lineWidth * 2f + height / 2f + height / 2f * horizontalOffset / 100f, lineWidth * 2f + width, lineWidth * 2f + height / 2f + height / 2f * horizontalOffset / 100f);
				// The vertical line gets its own cap pair, so both lines share one pen with
				// different ends.
				pen.StartCap = (LineCap)Enum.Parse (typeof(LineCap), this.lineCapNameList [startCap2]);
				pen.EndCap = (LineCap)Enum.Parse (typeof(LineCap), this.lineCapNameList [endCap2]);
				crossGraphics.DrawLine (pen, lineWidth * 2f + width / 2f + width / 2f * verticalOffset / 100f, lineWidth * 2f, lineWidth * 2f + width / 2f + width / 2f * verticalOffset / 100f, lineWidth * 2f + height);
				pen.Dispose ();
				// Applied in order, these transforms move the point at position plus anchor to the
				// origin, scale and rotate about it, and move it back to position. With anchor
				// (10, 0) and no scale or rotation, the cross centre lands 10 pixels left of
				// position. The point offset by the anchor from the cross centre therefore becomes
				// the pivot and sits at position.
				graphics.ResetTransform ();
				graphics.TranslateTransform (-positionX - anchorX, -positionY - anchorY);
				graphics.ScaleTransform (scaleX / 100f, scaleY / 100f, MatrixOrder.Append);
				graphics.RotateTransform (angle, MatrixOrder.Append);
				graphics.TranslateTransform (positionX, positionY, MatrixOrder.Append);
				ColorMatrix colorMatrix = new ColorMatrix ();
				colorMatrix.Matrix00 = 1f;
				colorMatrix.Matrix11 = 1f;
				colorMatrix.Matrix22 = 1f;
				// Only the alpha row is scaled, so opacity 100 leaves the cross unchanged and 50
				// halves every pixel's alpha.
				colorMatrix.Matrix33 = opacity / 100f;
				colorMatrix.Matrix44 = 1f;
				ImageAttributes imageAttributes = new ImageAttributes ();
				imageAttributes.SetColorMatrix (colorMatrix);
				// Centres the offscreen bitmap on position before the transform applies. The half
				// sizes use integer division.
				graphics.DrawImage (crossBitmap, new Rectangle ((int)(positionX - crossBitmap.Width / 2), (int)(positionY - crossBitmap.Height / 2), crossBitmap.Width, crossBitmap.Height), 0, 0, crossBitmap.Width, crossBitmap.Height, GraphicsUnit.Pixel, imageAttributes);
				crossBitmap.Dispose ();
				crossGraphics.Dispose ();
				imageAttributes.Dispose ();
			}
			// The marker depends only on the enabled and marker settings, so it is still drawn
			// when the cross itself was skipped by the zero checks.
			if (enabled && showAnchorMarker) {
				Bitmap markerBitmap = new Bitmap (50, 50);
				Graphics markerGraphics = Graphics.FromImage (markerBitmap);
				Pen markerOuterPen = new Pen (Color.Yellow, 5f);
				Pen markerInnerPen = new Pen (Color.Blue, 1f);
				// The two rings are concentric about the centre (25, 25) of the 50 by 50 marker
				// bitmap.
				markerGraphics.DrawEllipse (Pens.White, new RectangleF (16f, 16f, 18f, 18f));
				markerGraphics.DrawEllipse (Pens.Black, new RectangleF (18f, 18f, 14f, 14f));
				// The thick yellow lines are drawn first so the thin blue lines stay visible on
				// top of them.
				markerGraphics.DrawLine (markerOuterPen, 0, 25, 50, 25);
				markerGraphics.DrawLine (markerOuterPen, 25, 0, 25, 50);
				markerGraphics.DrawLine (markerInnerPen, 0, 25, 50, 25);
				markerGraphics.DrawLine (markerInnerPen, 25, 0, 25, 50);
				// This transform matches the cross transform but omits scaling, so the marker
				// keeps a fixed 50-pixel size. Its centre is drawn at position plus anchor, which
				// the transform maps onto position, so it always sits on the pivot.
				graphics.ResetTransform ();
				graphics.TranslateTransform (-positionX - anchorX, -positionY - anchorY);
				graphics.RotateTransform (angle, MatrixOrder.Append);
				graphics.TranslateTransform (positionX, positionY, MatrixOrder.Append);
				graphics.DrawImage (markerBitmap, positionX + anchorX - markerBitmap.Width / 2, positionY + anchorY - markerBitmap.Height / 2, markerBitmap.Width, markerBitmap.Height);
				markerBitmap.Dispose ();
				markerOuterPen.Dispose ();
				markerInnerPen.Dispose ();
				markerGraphics.Dispose ();
			}
			// Only the Graphics wrapper is disposed here; the modified input bitmap stays alive
			// for the caller.
			graphics.Dispose ();
			return image;
		}

		/// <summary>
		/// Holds nothing to release, because every GDI+ object is created and disposed within
		/// ProcessingImage.
		/// </summary>
		public void Dispose ()
		{
		}
	}
}
