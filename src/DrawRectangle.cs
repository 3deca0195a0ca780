/*
 * Draws a configurable rectangle, with optional fill, outline and anchor marker, onto each video
 * frame. Initialize must run first: it stores the frame size used for the default position and
 * fills the enum name arrays that ProcessingImage indexes. GetControls and GetDefaultProperty
 * return matching arrays that share the same property name strings. ProcessingImage looks those
 * properties up by name, renders fill and outline into an offscreen bitmap, then composites it
 * onto the frame with position, scale, rotation and opacity. The option classes hold plain
 * integers that index into the enum name arrays, and the property classes expose them through
 * IEffectProperty.
 */
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using nicoAE.Plugin.Property;

namespace Eltenix.SimpleDraw {
	/// <summary>
	/// Effect plugin whose settings arrive as an IEffectProperty array, matched to their meaning by
	/// PropertyName rather than by position.
	/// </summary>
	public class DrawRectangle : IEffect, IDisposable {

		/// <summary>
		/// Frame size from Initialize, used only to centre the default position.
		/// </summary>
		Size mediaSize;
		/// <summary>
		/// Results of Enum.GetNames, ordered by underlying value; the integer option fields hold
		/// indexes into these arrays, and each index is turned back into an enum value with
		/// Enum.Parse.
		/// </summary>
		string[] patternNameList,
				dashCapNameList,
				lineJoinNameList,
				penAlignNameList,
				interModeNameList,
				smoothingModeNameList,
				pixelOffsetNameList,
				compQualityNameList;
		protected Form form;

		#region 初期化処理
		/// <summary>
		/// Must run before GetDefaultProperty and ProcessingImage, both of which read the fields
		/// set here.
		/// </summary>
		public void Initialize(IHost host, MediaInfo info) {
			this.mediaSize = info.Size;
			this.patternNameList = Enum.GetNames(typeof(HatchStyle));
			this.dashCapNameList = Enum.GetNames(typeof(DashCap));
			this.lineJoinNameList = Enum.GetNames(typeof(LineJoin));
			this.penAlignNameList = Enum.GetNames(typeof(PenAlignment));
			this.interModeNameList = Enum.GetNames(typeof(InterpolationMode));
			this.smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
			this.pixelOffsetNameList = Enum.GetNames(typeof(PixelOffsetMode));
			this.compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
		}
		#endregion

		#region IEffect メンバ
		public string Category {
			get {
				return "描画";
			}
		}

		public string PluginName {
			get {
				return "四角形";
			}
		}

		public MediaType CorrespondingType => MediaType.Video;

		/// <summary>
		/// Each control label must equal a property name in GetDefaultProperty, because
		/// ProcessingImage resolves properties by these exact strings.
		/// </summary>
		public IPropertyEditControl[] GetControls()
		{
			IPropertyEditControl[] controls = new IPropertyEditControl[] {
				new BooleanEditControl("有効"),
				new SizeFOrPointFEditControl("サイズ",SoPEditType.Size),
				new SingleEditControl("線の太さ"),
				new SingleEditControl("不透明度"),

				new SizeFOrPointFEditControl("アンカーポイント",SoPEditType.Point),
				new SizeFOrPointFEditControl("位置",SoPEditType.Point),
				new SizeFOrPointFEditControl("スケール",SoPEditType.Size),
				new RadianFEditControl("回転"),

				new ReverseEditControl("アンカーマーカー表示"),

				new LineMiterOptionEditControl("線の形"),
				new ColorPatternOptionEditControl("線の塗りつぶし"),
				new ColorPatternOptionEditControl("図形の塗りつぶし"),
				new BooleanEditControl("線を下にする"),
				new GraphicsQualityOptionEditControl("品質")
			};
			return controls;
		}

		public IEffectProperty[] GetDefaultProperty()
		{
			// Mode 0 makes ProcessingImage skip the shape fill, since it only fills for modes 1
			// and 2; the default rectangle is therefore drawn as an outline only.
			ColorPatternOption colorFill = new ColorPatternOption();
			colorFill.Mode = 0;

			IEffectProperty[] effectProperty = new IEffectProperty[]
			{
			new BooleanProperty("有効", true),
			new SizeFProperty("サイズ", new SizeF(100, 100), 4000, 0, 4000, 0),
			new SingleProperty("線の太さ", 5, 2000, 0),
			new SingleProperty("不透明度", 100, 100, 0),

			new PointFProperty("アンカーポイント", new PointF(0, 0), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
			new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
			new SizeFProperty("スケール", new SizeF(100, 100), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
			new RadianFProperty("回転", 0, 0),

			new BooleanProperty("アンカーマーカー表示", false),

			new LineOptionProperty("線の形", new LineOption()),
			new ColorPatternOptionProperty("線の塗りつぶし", new ColorPatternOption()),
			new ColorPatternOptionProperty("図形の塗りつぶし", colorFill),
			new BooleanProperty("線を下にする", false),
			new GraphicsQualityOptionProperty("品質", new GraphicsQualityOption())
			};

			return effectProperty;
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName) { throw new NotImplementedException("//GetPresetProperty"); }
		public bool PresetProperty => false;

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) { throw new NotImplementedException("//ProcessingAudio"); }
		/// <summary>
		/// Draws onto the incoming bitmap in place and returns that same instance.
		/// </summary>
		public System.Drawing.Bitmap ProcessingImage(System.Drawing.Bitmap image, IEffectProperty[] property) {
			Dictionary<string, int> propertyDic = new Dictionary<string, int>();
			// Maps each name to its index so properties can come in any order; with duplicate
			// names the last one wins, and a missing name throws KeyNotFoundException at its
			// lookup below.
			for(int i = 0; i < property.Length; i++) { propertyDic[property[i].PropertyName] = i; }

			bool Enable = ((BooleanProperty)property[propertyDic["有効"]]).TypeSafeValue;
			float Width = ((SizeFProperty)property[propertyDic["サイズ"]]).Width;
			float Height = ((SizeFProperty)property[propertyDic["サイズ"]]).Height;
			float LineWidth = ((SingleProperty)property[propertyDic["線の太さ"]]).TypeSafeValue;
			float Opacity = ((SingleProperty)property[propertyDic["不透明度"]]).TypeSafeValue;

			float AnchorX = ((PointFProperty)property[propertyDic["アンカーポイント"]]).X;
			float AnchorY = ((PointFProperty)property[propertyDic["アンカーポイント"]]).Y;
			float X = ((PointFProperty)property[propertyDic["位置"]]).X;
			float Y = ((PointFProperty)property[propertyDic["位置"]]).Y;
			float ZoomX = ((SizeFProperty)property[propertyDic["スケール"]]).Width;
			float ZoomY = ((SizeFProperty)property[propertyDic["スケール"]]).Height;
			float Rotation = ((RadianFProperty)property[propertyDic["回転"]]).Angle;

			bool Marker = ((BooleanProperty)property[propertyDic["アンカーマーカー表示"]]).TypeSafeValue;

			int LineStyle = ((LineOptionProperty)property[propertyDic["線の形"]]).DashStyle;
			int DashCap = ((LineOptionProperty)property[propertyDic["線の形"]]).DashCap;
			float DashOffset = ((LineOptionProperty)property[propertyDic["線の形"]]).DashOffset;
			int AvgDashNum = ((LineOptionProperty)property[propertyDic["線の形"]]).AvgDashNum;
			int AvgDashLine = ((LineOptionProperty)property[propertyDic["線の形"]]).AvgDashLine;
			int AvgDashSpace = ((LineOptionProperty)property[propertyDic["線の形"]]).AvgDashSpace;
			int LineJoin = ((LineOptionProperty)property[propertyDic["線の形"]]).LineJoin;
			float MiterLimit = ((LineOptionProperty)property[propertyDic["線の形"]]).MiterLimit;
			int PenAlignMode = ((LineOptionProperty)property[propertyDic["線の形"]]).PenAlignmentMode;

			int LineFillMode = ((ColorPatternOptionProperty)property[propertyDic["線の塗りつぶし"]]).Mode;
			int LinePatternNo = ((ColorPatternOptionProperty)property[propertyDic["線の塗りつぶし"]]).PatternNo;
			Color LineForeColor = ((ColorPatternOptionProperty)property[propertyDic["線の塗りつぶし"]]).ForeColor;
			float LineForeTransparency = ((ColorPatternOptionProperty)property[propertyDic["線の塗りつぶし"]]).ForeTransparency;
			Color LineBackColor = ((ColorPatternOptionProperty)property[propertyDic["線の塗りつぶし"]]).BackColor;
			float LineBackTransparency = ((ColorPatternOptionProperty)property[propertyDic["線の塗りつぶし"]]).BackTransparency;

			int FillMode = ((ColorPatternOptionProperty)property[propertyDic["図形の塗りつぶし"]]).Mode;
			int PatternNo = ((ColorPatternOptionProperty)property[propertyDic["図形の塗りつぶし"]]).PatternNo;
			Color ForeColor = ((ColorPatternOptionProperty)property[propertyDic["図形の塗りつぶし"]]).ForeColor;
			float ForeTransparency = ((ColorPatternOptionProperty)property[propertyDic["図形の塗りつぶし"]]).ForeTransparency;
			Color BackColor = ((ColorPatternOptionProperty)property[propertyDic["図形の塗りつぶし"]]).BackColor;
			float BackTransparency = ((ColorPatternOptionProperty)property[propertyDic["図形の塗りつぶし"]]).BackTransparency;

			bool Under = ((BooleanProperty)property[propertyDic["線を下にする"]]).TypeSafeValue;

			int D_InterpolationMode = ((GraphicsQualityOptionProperty)property[propertyDic["品質"]]).InterpolationMode;
			int D_SmoothingMode = ((GraphicsQualityOptionProperty)property[propertyDic["品質"]]).SmoothingMode;
			int D_PixelOffsetMode = ((GraphicsQualityOptionProperty)property[propertyDic["品質"]]).PixelOffsetMode;
			int D_CompositingQuality = ((GraphicsQualityOptionProperty)property[propertyDic["品質"]]).QualityMode;

			// Target graphics for the frame; its transform is reset and rebuilt before each
			// drawing step below.
			Graphics g = Graphics.FromImage(image);

			// Each quality index picks a name from the matching list; the setting is applied only
			// when that name is not Invalid, otherwise the Graphics default stays. An index
			// outside the list throws IndexOutOfRangeException.
			if (!this.interModeNameList[D_InterpolationMode].Equals(InterpolationMode.Invalid.ToString()))
				g.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), this.interModeNameList[D_InterpolationMode]);
			if (!this.smoothingModeNameList[D_SmoothingMode].Equals(System.Drawing.Drawing2D.SmoothingMode.Invalid.ToString()))
				g.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), this.smoothingModeNameList[D_SmoothingMode]);
			if (!this.pixelOffsetNameList[D_PixelOffsetMode].Equals(System.Drawing.Drawing2D.PixelOffsetMode.Invalid.ToString()))
				g.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), this.pixelOffsetNameList[D_PixelOffsetMode]);
			if (!this.compQualityNameList[D_CompositingQuality].Equals(CompositingQuality.Invalid.ToString()))
				g.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[D_CompositingQuality]);


			// Only exact zeros suppress drawing; negative sizes, scales or opacity still pass this
			// check.
			if ((Enable)
				&& !(Width == 0)
				&& !(Height == 0)
				&& !(ZoomX == 0)
				&& !(ZoomY == 0)
				&& !(Opacity == 0)
			)
			{
				// Adds a margin of one line width on each side so the stroke is not clipped; for
				// example 100x100 with width 5 gives a 110x110 bitmap, and Math.Max keeps each
				// side at least 1.
				Bitmap DrawBitmap = new Bitmap(Math.Max(1, (int)(Width + LineWidth * 2)), Math.Max(1, (int)(Height + LineWidth * 2)));

				// Quality settings belong to each Graphics object, so the same four checks are
				// repeated for the offscreen surface.
				Graphics dG = Graphics.FromImage(DrawBitmap); 
				if (!this.interModeNameList[D_InterpolationMode].Equals(InterpolationMode.Invalid.ToString()))
					dG.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), this.interModeNameList[D_InterpolationMode]);
				if (!this.smoothingModeNameList[D_SmoothingMode].Equals(System.Drawing.Drawing2D.SmoothingMode.Invalid.ToString()))
					dG.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), this.smoothingModeNameList[D_SmoothingMode]);
				if (!this.pixelOffsetNameList[D_PixelOffsetMode].Equals(System.Drawing.Drawing2D.PixelOffsetMode.Invalid.ToString()))
					dG.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), this.pixelOffsetNameList[D_PixelOffsetMode]);
				if (!this.compQualityNameList[D_CompositingQuality].Equals(CompositingQuality.Invalid.ToString()))
					dG.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[D_CompositingQuality]);


				// Draw order sets which layer covers the other: here the fill goes first and the
				// outline is drawn over it, and the Under branch below reverses this.
				if (!Under)
				{
					//図形の塗りつぶし当たり判定
					if (FillMode == 1)
					{
						// Converts a 0–100 percentage to alpha by truncation, so 50 gives 127; a
						// result outside 0–255 makes Color.FromArgb throw ArgumentException.
						SolidBrush backBrush = new SolidBrush(System.Drawing.Color.FromArgb((int)(ForeTransparency * 255 / 100), ForeColor.R, ForeColor.G, ForeColor.B));
						// Starts at (LineWidth, LineWidth) inside the margin; with 100x100 and
						// width 5 it covers 5 to 104 of the 110-pixel bitmap.
						dG.FillRectangle(backBrush, LineWidth, LineWidth, Width - 1, Height - 1);
						backBrush.Dispose();
					}
					else if (FillMode == 2)
					{
						//パターン指定時
						HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[PatternNo]);
						// Foreground and background colours each get their own alpha from their
						// own percentage.
						HatchBrush backHatchBrush = new HatchBrush(hs, System.Drawing.Color.FromArgb((int)(ForeTransparency * 255 / 100), ForeColor.R, ForeColor.G, ForeColor.B), System.Drawing.Color.FromArgb((int)(BackTransparency * 255 / 100), BackColor.R, BackColor.G, BackColor.B));
						dG.FillRectangle(backHatchBrush, LineWidth, LineWidth, Width - 1, Height - 1);
						backHatchBrush.Dispose();
					}
				}


				//線の太さ ※先に太さが０ではないか判定
				if (LineWidth != 0 && LineFillMode != 0)
				{
					//線の塗りつぶし
					Pen pen;

					if (LineFillMode == 1)
					{
						// Alpha comes from LineForeTransparency in the same way as the fill, for
						// example 100 gives 255.
						pen = new Pen(System.Drawing.Color.FromArgb((int)(LineForeTransparency * 255 / 100), LineForeColor.R, LineForeColor.G, LineForeColor.B), LineWidth);
					}
					else
					{
						//パターン指定時
						HatchStyle line_hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[LinePatternNo]);
						HatchBrush line_backHatchBrush = new HatchBrush(line_hs, System.Drawing.Color.FromArgb((int)(LineForeTransparency * 255 / 100), LineForeColor.R, LineForeColor.G, LineForeColor.B), System.Drawing.Color.FromArgb((int)(LineBackTransparency * 255 / 100), LineBackColor.R, LineBackColor.G, LineBackColor.B));
						pen = new Pen(line_backHatchBrush, LineWidth);
						line_backHatchBrush.Dispose();
					}

					// Values outside 0–5 leave the pen's initial dash style unchanged.
					switch(LineStyle) {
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
							// Divides the perimeter into AvgDashNum repeats of AvgDashLine +
							// AvgDashSpace units; for example 100x100, 10 repeats, 3 + 1 gives 400
							// / 10 / 4 = 10 pixels per unit.
							float dashUnit = 2 * (Width + Height) / AvgDashNum / (AvgDashLine + AvgDashSpace);
							// GDI+ measures dash lengths in multiples of the pen width, so pixels
							// are divided by LineWidth; continuing the example with width 5, the
							// pattern is {6, 2}.
							pen.DashPattern = new float[] { dashUnit * AvgDashLine / LineWidth, dashUnit * AvgDashSpace / LineWidth };
							break;
					}
					pen.DashCap = (System.Drawing.Drawing2D.DashCap)Enum.Parse(typeof(System.Drawing.Drawing2D.DashCap), dashCapNameList[DashCap]);
					// DashOffset is also in pen widths: an offset of 10 with width 5 becomes -2,
					// and the sign is negated.
					pen.DashOffset = -1 * DashOffset / LineWidth;
					pen.LineJoin = (System.Drawing.Drawing2D.LineJoin)Enum.Parse(typeof(System.Drawing.Drawing2D.LineJoin), lineJoinNameList[LineJoin]);
					pen.MiterLimit = MiterLimit;
					pen.Alignment = (System.Drawing.Drawing2D.PenAlignment)Enum.Parse(typeof(System.Drawing.Drawing2D.PenAlignment), penAlignNameList[PenAlignMode]);

					// Same rectangle as the fill, so the stroke is centred on the fill edge unless
					// the pen alignment says otherwise.
					dG.DrawRectangle(pen, LineWidth, LineWidth, Width - 1, Height - 1);

					pen.Dispose();
				}
				// Line-under case: the fill is drawn after the outline and covers the inner half
				// of the stroke.
				if (Under)
				{
					//図形の塗りつぶし当たり判定
					if (FillMode == 1)
					{
						SolidBrush backBrush = new SolidBrush(System.Drawing.Color.FromArgb((int)(ForeTransparency * 255 / 100), ForeColor.R, ForeColor.G, ForeColor.B));
						dG.FillRectangle(backBrush, LineWidth, LineWidth, Width - 1, Height - 1);
						backBrush.Dispose();
					}
					else if (FillMode == 2)
					{
						//パターン指定時
						HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[PatternNo]);
						HatchBrush backHatchBrush = new HatchBrush(hs, System.Drawing.Color.FromArgb((int)(ForeTransparency * 255 / 100), ForeColor.R, ForeColor.G, ForeColor.B), System.Drawing.Color.FromArgb((int)(BackTransparency * 255 / 100), BackColor.R, BackColor.G, BackColor.B));
						dG.FillRectangle(backHatchBrush, LineWidth, LineWidth, Width - 1, Height - 1);
						backHatchBrush.Dispose();
					}
				}

				// Builds p → R·S·(p − (X+AnchorX, Y+AnchorY)) + (X, Y), so the image point
				// X+AnchorX, Y+AnchorY lands exactly on the position. Because the bitmap is drawn
				// centred on X, Y, the anchor is an offset from the rectangle centre: anchor (0,0)
				// scales and rotates about the centre.
				g.ResetTransform();
				g.TranslateTransform(-X - AnchorX, -Y - AnchorY);
				// The scale property is a percentage, so 100 means unchanged and 50 means half
				// size.
				g.ScaleTransform(ZoomX / 100, ZoomY / 100, MatrixOrder.Append);
				g.RotateTransform(Rotation, MatrixOrder.Append);
				g.TranslateTransform(X, Y, MatrixOrder.Append);

				//透明度変更用
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix00 = 1;
				matrix.Matrix11 = 1;
				matrix.Matrix22 = 1;
				matrix.Matrix33 = Opacity / 100;
				matrix.Matrix44 = 1;
				ImageAttributes att = new ImageAttributes();
				att.SetColorMatrix(matrix);

				// The bitmap is centred on the position before the transform applies; Width / 2 is
				// integer division, so a 110-wide bitmap at X = 960.5 starts at (int)905.5 = 905.
				g.DrawImage(
					DrawBitmap,
					//必要に応じて整数に丸める
					new Rectangle(
						(int)(X - DrawBitmap.Width / 2),
						(int)(Y - DrawBitmap.Height / 2),
						DrawBitmap.Width,
						DrawBitmap.Height
						),
					0,
					0,
					DrawBitmap.Width,
					DrawBitmap.Height,
					GraphicsUnit.Pixel,
					att
				);

				// The offscreen bitmap, its Graphics and the attributes are created anew on each
				// call and released here.
				DrawBitmap.Dispose();
				dG.Dispose();
				att.Dispose();
			}

			// The marker needs only Enable, so it still shows when the size, scale or opacity
			// check above skipped the rectangle.
			if (Enable)
			{
				if (Marker)
				{
					//マーカーを描く
					Bitmap markBitmap = new Bitmap(50, 50);
					Graphics mG = Graphics.FromImage(markBitmap);

					Pen YellowPen = new Pen(Color.Yellow, 5);
					Pen BluePen = new Pen(Color.Blue, 1);
					mG.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
					mG.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
					mG.DrawLine(YellowPen, 0, 25, 50, 25);
					mG.DrawLine(YellowPen, 25, 0, 25, 50);
					mG.DrawLine(BluePen, 0, 25, 50, 25);
					mG.DrawLine(BluePen, 25, 0, 25, 50);
					// Same pivot as the rectangle but without scaling, so the marker centre, drawn
					// at X+AnchorX, Y+AnchorY, lands on the position at a fixed size and turns
					// with the rotation.
					g.ResetTransform();
					g.TranslateTransform(-X - AnchorX, -Y - AnchorY);
					g.RotateTransform(Rotation, MatrixOrder.Append);
					g.TranslateTransform(X, Y, MatrixOrder.Append);
					g.DrawImage(markBitmap, X + AnchorX - markBitmap.Width / 2, Y + AnchorY - markBitmap.Height / 2, markBitmap.Width, markBitmap.Height);

					markBitmap.Dispose();
					YellowPen.Dispose();
					BluePen.Dispose();
					mG.Dispose();
				}
			}
			// Only the Graphics is released; the caller keeps ownership of the image returned.
			g.Dispose();

			return image;
		}

		/// <summary>
		/// Holds no resources across calls; every GDI+ object is disposed inside ProcessingImage.
		/// </summary>
		public void Dispose() { }
		#endregion
	}

	#region FillOptionクラス
	/// <summary>
	/// 塗りつぶしの設定を保持する
	/// </summary>
	[Serializable]
	public class EltenixFillOption {
		/// <summary>
		/// FillPatternMode uses 0 for none, 1 for fill and 2 for pattern; fillMode is an index into
		/// the FillMode name list.
		/// </summary>
		private int fillPatternMode; private int patternNo; private System.Drawing.Color backColor;
		private int fillMode;

		/// <summary>
		/// Looks fillMode up by name rather than hard-coding it; in FillMode's name order
		/// (Alternate, Winding) this gives 1, and if the name were absent the index would stay 0.
		/// </summary>
		public EltenixFillOption() {
			fillPatternMode = 0; patternNo = 0; backColor = System.Drawing.Color.Red;
			string[] fillModeNameList = Enum.GetNames(typeof(FillMode));
			fillMode = 0;
			for(int i = 0; i < fillModeNameList.Length; i++) {
				if(fillModeNameList[i].Equals("Winding")) fillMode = i;
			}
		}

		/// <summary>
		/// ToString()メソッドのオーバーライド
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			// One name = value pair per line, each ending with a newline.
			return "FillPattern = " + fillPatternMode +
				"\nPatternNo = " + patternNo +
				"\nBackColor = " + backColor +
				"\nFillMode = " + fillMode +
				"\n";
		}
		/// <summary>
		/// 塗りつぶしパターンを指定する
		/// </summary>
		/// <value>0…なし、1…塗りつぶし、2…パターン、</value>
		public int FillPatternMode { get { return this.fillPatternMode; } set { this.fillPatternMode = value; } }
		/// <summary>
		/// パターン番号
		/// </summary>
		/// <value>パターン番号</value>
		public int PatternNo { get { return this.patternNo; } set { this.patternNo = value; } }
		/// <summary>
		/// 背景色
		/// </summary>
		/// <value>背景色</value>
		public System.Drawing.Color BackColor { get { return this.backColor; } set { this.backColor = value; } }
		/// <summary>
		/// 塗りつぶしモード
		/// </summary>
		/// <value>塗りつぶしモード</value>
		public int FillMode { get { return this.fillMode; } set { this.fillMode = value; } }
	}
	/// <summary>
	/// EltenixFillOption Property 処理
	/// </summary>
	[Serializable]
	public class FillOptionProperty : IEffectProperty {
		/// <summary>
		/// Keeps a reference to the option passed in, not a copy, so setters below also change the
		/// caller's object.
		/// </summary>
		private EltenixFillOption fillOption;
		private string n = "";

		public FillOptionProperty(string name, EltenixFillOption fillOpt) {
			n = name;
			fillOption = fillOpt;
		}

		//IEffectProperty Method
		public string PropertyName => n;
		/// <summary>
		/// Assigning anything other than a EltenixFillOption throws InvalidCastException.
		/// </summary>
		public object Value { get { return this.fillOption; } set { this.fillOption = (EltenixFillOption)value; } }

		//EltenixFillOption にアクセス
		public int FillPatternMode { get { return this.fillOption.FillPatternMode; } set { this.fillOption.FillPatternMode = value; } }
		/// <summary>
		/// Pass-throughs read and write the wrapped option directly; a null option makes each of
		/// them throw NullReferenceException.
		/// </summary>
		public int PatternNo { get { return this.fillOption.PatternNo; } set { this.fillOption.PatternNo = value; } }
		public System.Drawing.Color BackColor { get { return fillOption.BackColor; } set { fillOption.BackColor = value; } }
		public int FillMode { get { return this.fillOption.FillMode; } set { this.fillOption.FillMode = value; } }
	}
	#endregion
	#region GraphicsQualityクラス
	/// <summary>
	/// 描画品質の設定を保持する
	/// </summary>
	[Serializable]
	public class GraphicsQualityOption {
		/// <summary>
		/// Each value is an index into a GDI+ enum's name list in GetNames order, matching the
		/// lists DrawRectangle builds in Initialize.
		/// </summary>
		private int interMode, smoothMode, pixOffsetMode, qualityMode;

		/// <summary>
		/// Smoothing defaults to the index of "AntiAlias" and stays 0 if that name is absent; the
		/// other three start at index 0.
		/// </summary>
		public GraphicsQualityOption() {
			interMode = 0;
			string[] smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
			smoothMode = 0;
			for(int i = 0; i < smoothingModeNameList.Length; i++) {
				if(smoothingModeNameList[i].Equals("AntiAlias")) smoothMode = i;
			}
			pixOffsetMode = 0; qualityMode = 0;
		}

		/// <summary>
		/// ToString()メソッドのオーバーライド
		/// 主にGetString()で使用
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			// Text for GetString in GraphicsQualityOptionProperty, one setting per line.
			return "InterpolationMode = " + interMode +
				"\nSmoothingMode = " + smoothMode +
				"\nPixelOffsetMode = " + pixOffsetMode +
				"\nQualityMode = " + qualityMode + "\n";
		}

		/// <summary>
		/// 補間モード
		/// </summary>
		/// <value>InterpolationMode の名前一覧の番号</value>
		public int InterpolationMode { get { return this.interMode; } set { this.interMode = value; } }
		/// <summary>
		/// スムージングモード
		/// </summary>
		/// <value>SmoothingMode の名前一覧の番号</value>
		public int SmoothingMode { get { return this.smoothMode; } set { this.smoothMode = value; } }
		/// <summary>
		/// Index into the PixelOffsetMode name list.
		/// </summary>
		public int PixelOffsetMode { get { return this.pixOffsetMode; } set { this.pixOffsetMode = value; } }
		/// <summary>
		/// Index into the CompositingQuality name list; ProcessingImage reads it as its compositing
		/// quality.
		/// </summary>
		public int QualityMode { get { return this.qualityMode; } set { this.qualityMode = value; } }
	}
	/// <summary>
	/// GraphicsQualityOption Property 処理
	/// </summary>
	[Serializable]
	public class GraphicsQualityOptionProperty : IEffectProperty, IGetString {
		/// <summary>
		/// The wrapped option is shared by reference with whoever constructed this property.
		/// </summary>
		private GraphicsQualityOption graphicsQualityOption;
		private string n = "";

		public GraphicsQualityOptionProperty(string name, GraphicsQualityOption gOpt) {
			n = name;
			graphicsQualityOption = gOpt;
		}

		//IEffectProperty Method
		public string PropertyName => n;
		/// <summary>
		/// Assigning anything other than a GraphicsQualityOption throws InvalidCastException.
		/// </summary>
		public object Value { get { return this.graphicsQualityOption; } set { this.graphicsQualityOption = (GraphicsQualityOption)value; } }

		/// <summary>
		/// Delegates to GraphicsQualityOption.ToString, giving the four indexes as name = value
		/// lines.
		/// </summary>
		public string GetString() { return graphicsQualityOption.ToString(); }

		//GraphicsQualityOption にアクセス
		public int InterpolationMode { get { return this.graphicsQualityOption.InterpolationMode; } set { this.graphicsQualityOption.InterpolationMode = value; } }
		/// <summary>
		/// Like the other accessors, this reads and writes the shared option object directly.
		/// </summary>
		public int SmoothingMode { get { return this.graphicsQualityOption.SmoothingMode; } set { this.graphicsQualityOption.SmoothingMode = value; } }
		public int PixelOffsetMode { get { return this.graphicsQualityOption.PixelOffsetMode; } set { this.graphicsQualityOption.PixelOffsetMode = value; } }
		public int QualityMode { get { return this.graphicsQualityOption.QualityMode; } set { this.graphicsQualityOption.QualityMode = value; } }
	}
	#endregion
}
