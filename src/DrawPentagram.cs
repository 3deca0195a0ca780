/*
 * Draws a five-pointed star as a video effect. Initialize stores the media size and caches the
 * names of several GDI+ enums. GetControls and GetDefaultProperty describe the editable values by
 * display name, and ProcessingImage reads them back by the same names and paints onto the frame.
 * Initialize must run first, because the default position and every enum lookup in ProcessingImage
 * depend on the fields it sets. Each frame, the star is drawn into a temporary bitmap sized from
 * the radius and line width, then composited onto the frame through an anchor, scale and rotation
 * transform with an opacity color matrix, and an optional anchor marker is drawn on top.
 */
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace Eltenix.SimpleDraw
{
	/// <summary>
	/// Implements the host's effect interface; the only state kept between calls is the media size
	/// and the enum name arrays filled in Initialize.
	/// </summary>
	public class DrawPentagram : IEffect, IDisposable
	{
		//このプラグインを行う編集点の動画サイズ
		private Size mediaSize;

		//各種ユーザーフォームにおける一時情報を記録
		private string[] patternNameList;
		private string[] dashCapNameList;
		private string[] lineJoinNameList;
		private string[] penAlignNameList;
		private string[] fillModeNameList;
		private string[] interModeNameList;
		private string[] smoothingModeNameList;
		private string[] pixelOffsetNameList;
		private string[] compQualityNameList;

		//編集パネルとなるフォーム
		protected Form form;

		//コントロールやプロパティを読み込む時に呼び出される
		public void Initialize(IHost host, MediaInfo info)
		{
			//プラグインを実行する編集点の動画サイズを取得
			this.mediaSize = info.Size;
			// Each array holds the names of one GDI+ enum; ProcessingImage uses the integer
			// options stored in properties as indexes into these arrays and parses the name back
			// with Enum.Parse, so an index past the end throws IndexOutOfRangeException.
			patternNameList = Enum.GetNames(typeof(HatchStyle));
			dashCapNameList = Enum.GetNames(typeof(DashCap));
			lineJoinNameList = Enum.GetNames(typeof(LineJoin));
			penAlignNameList = Enum.GetNames(typeof(PenAlignment));
			fillModeNameList = Enum.GetNames(typeof(FillMode));
			interModeNameList = Enum.GetNames(typeof(InterpolationMode));
			smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
			pixelOffsetNameList = Enum.GetNames(typeof(PixelOffsetMode));
			compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
		}

		#region Property
		//カテゴリ
		public string Category { get { return "描画"; } }
		public string PluginName { get { return "Pentagram"; } }
		//編集ポインタのメディアタイプ
		public MediaType CorrespondingType { get { return MediaType.Video; } }
		#endregion

		//編集画面UI
		public IPropertyEditControl[] GetControls()
		{
			// Display names here must match those in GetDefaultProperty and the string keys in
			// ProcessingImage, since values are later found by name rather than by position.
			return new IPropertyEditControl[]
			{
				new BooleanEditControl("有効"),
				new SingleEditControl("半径"),
				new SingleEditControl("線の太さ"),
				new SingleEditControl("不透明度"),
				new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.SizeF),
				new SizeFOrPointFEditControl("位置", SoPEditType.SizeF),
				new SizeFOrPointFEditControl("スケール"),
				new RadianFEditControl("回転"),
				new ReverseEditControl("アンカーマーカー表示"),
				new LineMiterOptionEditControl("線の形"),
				new ColorPatternOptionEditControl("線の塗りつぶし"),
				new ColorPatternModeOptionEditControl("図形の塗りつぶし"),
				new BooleanEditControl("線を下にする"),
				new GraphicsQualityOptionEditControl("品質"),
			};
		}

		//デフォルト状態のコントロールのプロパティ
		//コントロールに対応する、プロパティと初期値を返します。
		public IEffectProperty[] GetDefaultProperty()
		{
			ColorPatternOption shapeFill = new ColorPatternOption();
			// The shape fill starts in solid color mode, while the line fill keeps
			// ColorPatternOption's own default.
			shapeFill.Mode = (int)ColorPatternMode.色;
			return new IEffectProperty[]
			{
				new BooleanProperty("有効",true),
				new SingleProperty("半径",50f,2000f, 0.0F/* 最小 */),
				new SingleProperty("線の太さ",5f,2000f, 0.0F/* 最小 */),
				new SingleProperty("不透明度",100,100),
				new PointFProperty("アンカーポイント", new PointF(0,0), float.MaxValue, float.MinValue/* 最小X */, float.MaxValue, float.MinValue/* 最小Y */),
				new PointFProperty("位置", new PointF( mediaSize.Width / 2, mediaSize.Height / 2 ), float.MaxValue, float.MinValue/* 最小X */, float.MaxValue, float.MinValue/* 最小Y */),
				new SizeFProperty("スケール",new SizeF(100,100),float.MaxValue, 0.0F/* 最小Width */, float.MaxValue, 0.0F/* 最小Height */),
				new RadianFProperty("回転",0, 0),
				new BooleanProperty("アンカーマーカー表示",false),
				new LineOptionProperty("線の形",new LineOption()),
				new ColorPatternOptionProperty("線の塗りつぶし",new ColorPatternOption()),
				new ColorPatternOptionProperty("図形の塗りつぶし",shapeFill),
				new BooleanProperty("線を下にする",false),
				new GraphicsQualityOptionProperty("品質", new GraphicsQualityOption()),
			};
		}

		//プリセットしようするためのか
		public KeyFrame[] GetPresetProperty(int index, string propertyName) { throw new NotImplementedException("//GetPresetProperty"); }
		public bool PresetProperty { get { return false; } }

		//フレーム処理
		//音声配列とプロパティ情報を受け取ります。
		//処理後の音声配列が返った値になります。
		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) { throw new NotImplementedException("//ProcessingAudio"); }

		//映像を得る
		//Bitmap型と好きなプロパティを受け取ります。
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			// Maps each property name to its index so values can be read regardless of array
			// order; a repeated name keeps the last index, and a missing name makes the lookups
			// below throw KeyNotFoundException.
			Dictionary<string, int> dic = new Dictionary<string, int>();
			for (int i = 0; i < property.Length; i++)
			{
				dic[property[i].PropertyName] = i;
			}
			bool Valid = ((BooleanProperty)property[dic["有効"]]).TypeSafeValue;
			float r = ((SingleProperty)property[dic["半径"]]).TypeSafeValue;
			float lth = ((SingleProperty)property[dic["線の太さ"]]).TypeSafeValue;
			float op = ((SingleProperty)property[dic["不透明度"]]).TypeSafeValue;
			float ax = ((PointFProperty)property[dic["アンカーポイント"]]).X;
			float ay = ((PointFProperty)property[dic["アンカーポイント"]]).Y;
			float x = ((PointFProperty)property[dic["位置"]]).X;
			float y = ((PointFProperty)property[dic["位置"]]).Y;
			float sx = ((SizeFProperty)property[dic["スケール"]]).Width;
			float sy = ((SizeFProperty)property[dic["スケール"]]).Height;
			float rot = ((RadianFProperty)property[dic["回転"]]).Angle;
			bool anc = ((BooleanProperty)property[dic["アンカーマーカー表示"]]).TypeSafeValue;
			int dashStyle = ((LineOptionProperty)property[dic["線の形"]]).DashStyle;
			int dashCap = ((LineOptionProperty)property[dic["線の形"]]).DashCap;
			float dashOffset = ((LineOptionProperty)property[dic["線の形"]]).DashOffset;
			int avgDashNum = ((LineOptionProperty)property[dic["線の形"]]).AvgDashNum;
			int avgDashLine = ((LineOptionProperty)property[dic["線の形"]]).AvgDashLine;
			int avgDashSpace = ((LineOptionProperty)property[dic["線の形"]]).AvgDashSpace;
			int lineJoin = ((LineOptionProperty)property[dic["線の形"]]).LineJoin;
			float miter = ((LineOptionProperty)property[dic["線の形"]]).MiterLimit;
			int penAlignMode = ((LineOptionProperty)property[dic["線の形"]]).PenAlignmentMode;
			int ltMode = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).Mode;
			int ltPtNo = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).PatternNo;
			Color ltFore = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).ForeColor;
			float ltFoTp = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).ForeTransparency;
			Color ltBack = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).BackColor;
			float ltBaTp = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).BackTransparency;
			int psMode = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).Mode;
			int psPtNo = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).PatternNo;
			Color psFore = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).ForeColor;
			float psFoTp = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).ForeTransparency;
			Color psBack = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).BackColor;
			float psBaTp = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).BackTransparency;
			int psType = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).FillMode;
			bool lineUnder = ((BooleanProperty)property[dic["線を下にする"]]).TypeSafeValue;
			int iMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).InterpolationMode;
			int sMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).SmoothingMode;
			int pMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).PixelOffsetMode;
			int cMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).QualityMode;
			Graphics gp = Graphics.FromImage(image);
			// A quality option whose name is Invalid leaves that setting of the frame's Graphics
			// unchanged; any other name is parsed back to the enum value of that name.
			if (!interModeNameList[iMode].Equals("Invalid")) { gp.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[iMode]); }
			if (!smoothingModeNameList[sMode].Equals("Invalid")) { gp.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[sMode]); }
			if (!pixelOffsetNameList[pMode].Equals("Invalid")) { gp.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pMode]); }
			if (!compQualityNameList[cMode].Equals("Invalid")) { gp.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[cMode]); }

			// Nothing is rendered when disabled or when radius, either scale axis or opacity is
			// zero; the anchor marker further down is still drawn when enabled.
			if (Valid && r != 0 && sx != 0 && sy != 0 && op != 0)
			{
				// The canvas is the diameter plus a margin of twice the line width on each side so
				// the stroke fits; r=50 and lth=5 give 120×120. Math.Max keeps each side at least
				// 1 pixel, since Bitmap rejects a zero size.
				Bitmap pic = new Bitmap(Math.Max(1, (int)(r * 2 + lth * 4)), Math.Max(1, (int)(r * 2 + lth * 4)));
				Graphics tGp = Graphics.FromImage(pic);
				// The offscreen Graphics gets the same quality settings as the frame's Graphics.
				if (!interModeNameList[iMode].Equals("Invalid")) { tGp.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[iMode]); }
				if (!smoothingModeNameList[sMode].Equals("Invalid")) { tGp.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[sMode]); }
				if (!pixelOffsetNameList[pMode].Equals("Invalid")) { tGp.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pMode]); }
				if (!compQualityNameList[cMode].Equals("Invalid")) { tGp.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[cMode]); }

				// Vertices lie on a circle of radius r around (2×lth + r, 2×lth + r), starting at
				// -90°, the top point. The angles used, 54°, 198°, 342°, 126° and -90°, each
				// advance 144°, so consecutive points skip one vertex of the regular pentagon and
				// the closed polygon traces the star. With r=50 and lth=5 the top point is (60,
				// 10).
				double deg = -90;
				PointF[] cnr = { new PointF((float)(lth * 2 + r + r * Math.Cos(Math.PI / 180 * (deg + 144))), (float)(lth * 2 + r + r * Math.Sin(Math.PI / 180 * (deg + 144)))),
								 new PointF((float)(lth * 2 + r + r * Math.Cos(Math.PI / 180 * (deg + 288))), (float)(lth * 2 + r + r * Math.Sin(Math.PI / 180 * (deg + 288)))),
								 new PointF((float)(lth * 2 + r + r * Math.Cos(Math.PI / 180 * (deg + 72))), (float)(lth * 2 + r + r * Math.Sin(Math.PI / 180 * (deg + 72)))),
								 new PointF((float)(lth * 2 + r + r * Math.Cos(Math.PI / 180 * (deg + 216))), (float)(lth * 2 + r + r * Math.Sin(Math.PI / 180 * (deg + 216)))),
								 new PointF((float)(lth * 2 + r + r * Math.Cos(Math.PI / 180 * (deg))), (float)(lth * 2 + r + r * Math.Sin(Math.PI / 180 * (deg)))) };
				// For this self-intersecting polygon, FillMode.Alternate leaves the inner pentagon
				// empty and FillMode.Winding fills it.
				FillMode fm = (FillMode)Enum.Parse(typeof(FillMode), fillModeNameList[psType]);
				// With lineUnder false the fill is painted first, and the outline drawn afterwards
				// covers it.
				if (!lineUnder)
				{
					// Mode 色 fills with a solid color and パターン with a hatch; any other mode leaves
					// the shape unfilled.
					if (psMode == (int)ColorPatternMode.色)
					{
						// Transparency runs 0–100 and is mapped to alpha 0–255. 100 × 255 / 100 gives
						// 255.
						var shapeBrush = new SolidBrush(Color.FromArgb((int)(psFoTp * 255 / 100), psFore.R, psFore.G, psFore.B));
						tGp.FillPolygon(shapeBrush, cnr, fm);
						shapeBrush.Dispose();
					}
					else if (psMode == (int)ColorPatternMode.パターン)
					{
						// PatternNo is an index into the HatchStyle names cached in Initialize.
						HatchStyle psStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[psPtNo]);
						var shapeBrush = new HatchBrush(psStyle, Color.FromArgb((int)(psFoTp * 255 / 100), psFore.R, psFore.G, psFore.B), Color.FromArgb((int)(psBaTp * 255 / 100), psBack.R, psBack.G, psBack.B));
						tGp.FillPolygon(shapeBrush, cnr, fm);
						shapeBrush.Dispose();
					}
				}
				// The outline is skipped for zero width or when the line fill mode is なし; any mode
				// other than solid color builds a pen from a hatch brush.
				if (lth != 0 && ltMode != (int)ColorPatternMode.なし)
				{
					Pen linePen;
					if (ltMode == (int)ColorPatternMode.色)
						linePen = new Pen(Color.FromArgb((int)(ltFoTp * 255 / 100), ltFore.R, ltFore.G, ltFore.B), lth);
					else
					{
						HatchStyle ltStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[ltPtNo]);
						var ltHatchBrush = new HatchBrush(ltStyle, Color.FromArgb((int)(ltFoTp * 255 / 100), ltFore.R, ltFore.G, ltFore.B), Color.FromArgb((int)(ltBaTp * 255 / 100), ltBack.R, ltBack.G, ltBack.B));
						linePen = new Pen(ltHatchBrush, lth);
						ltHatchBrush.Dispose();
					}
					switch (dashStyle)
					{
						case 0: linePen.DashStyle = DashStyle.Solid; break;
						case 1: linePen.DashStyle = DashStyle.Dash; break;
						case 2: linePen.DashStyle = DashStyle.Dot; break;
						case 3: linePen.DashStyle = DashStyle.DashDot; break;
						case 4: linePen.DashStyle = DashStyle.DashDotDot; break;
						// Custom spreads avgDashNum dash-and-gap repeats over the whole outline.
						// r×5×sin36°/sin18° equals five chords of 2r×sin72° each; r=50 gives about
						// 475.5. With avgDashNum=10 and a 1:1 line-to-space ratio, one unit is
						// 475.5/10/2 ≈ 23.8 pixels, and dividing by lth=5 gives about 4.76,
						// because GDI+ dash lengths are multiples of the pen width.
						case 5:
							linePen.DashStyle = DashStyle.Custom;
							double outlineLength = r * 5 * Math.Sin(Math.PI * 36 / 180) / Math.Sin(Math.PI * 18 / 180);
							double avgDash = outlineLength / avgDashNum / (avgDashLine + avgDashSpace);
							linePen.DashPattern = new[] { (float)(avgDash * avgDashLine / lth), (float)(avgDash * avgDashSpace / lth) };
							break;
					}
					linePen.DashCap = (DashCap)Enum.Parse(typeof(DashCap), dashCapNameList[dashCap]);
					// DashOffset is also measured in pen widths, so the pixel offset is divided by
					// lth, which is nonzero inside this branch.
					linePen.DashOffset = -dashOffset / lth;
					linePen.LineJoin = (LineJoin)Enum.Parse(typeof(LineJoin), lineJoinNameList[lineJoin]);
					linePen.MiterLimit = miter;
					linePen.Alignment = (PenAlignment)Enum.Parse(typeof(PenAlignment), penAlignNameList[penAlignMode]);
					tGp.DrawPolygon(linePen, cnr);
					linePen.Dispose();
				}
				// With lineUnder true the fill is painted after the outline, so it covers the inner
				// half of the stroke.
				if (lineUnder)
				{
					if (psMode == (int)ColorPatternMode.色)
					{
						var shapeBrush = new SolidBrush(Color.FromArgb((int)(psFoTp * 255 / 100), psFore.R, psFore.G, psFore.B));
						tGp.FillPolygon(shapeBrush, cnr, fm);
						shapeBrush.Dispose();
					}
					else if (psMode == (int)ColorPatternMode.パターン)
					{
						HatchStyle psStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[psPtNo]);
						var shapeBrush = new HatchBrush(psStyle, Color.FromArgb((int)(psFoTp * 255 / 100), psFore.R, psFore.G, psFore.B), Color.FromArgb((int)(psBaTp * 255 / 100), psBack.R, psBack.G, psBack.B));
						tGp.FillPolygon(shapeBrush, cnr, fm);
						shapeBrush.Dispose();
					}
				}

				// The transform moves the anchor point (x+ax, y+ay) to the origin, scales by
				// percent, rotates, then moves the origin to (x, y), so the anchor lands on the
				// position. With 100% scale, no rotation and ax=10, the star's center ends 10
				// pixels left of x.
				gp.ResetTransform();
				gp.TranslateTransform(-x - ax, -y - ay);
				gp.ScaleTransform(sx / 100, sy / 100, MatrixOrder.Append);
				gp.RotateTransform(rot, MatrixOrder.Append);
				gp.TranslateTransform(x, y, MatrixOrder.Append);

				// Only Matrix33 scales alpha, so opacity 50 halves every pixel's alpha while the
				// color channels pass unchanged.
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix00 = 1;
				matrix.Matrix11 = 1;
				matrix.Matrix22 = 1;
				matrix.Matrix33 = op / 100;
				matrix.Matrix44 = 1;

				ImageAttributes atts = new ImageAttributes();
				atts.SetColorMatrix(matrix);
				// Before the transform, pic is placed with its center at (x, y); the half-sizes
				// use integer division, so an odd size rounds the offset down.
				gp.DrawImage(pic, new Rectangle((int)(x - pic.Width / 2), (int)(y - pic.Height / 2), pic.Width, pic.Height), 0, 0, pic.Width, pic.Height, GraphicsUnit.Pixel, atts);
				pic.Dispose();
				tGp.Dispose();
				atts.Dispose();
			}


			if (Valid)
			{
				if (anc)
				{
					// The marker is a 50×50 image with two small circles and a wide yellow cross
					// overlaid by a thin blue cross, all centered at (25, 25).
					Bitmap ancPic = new Bitmap(50, 50);
					Graphics aGp = Graphics.FromImage(ancPic);
					Pen wPen = new Pen(Color.Yellow, 5);
					Pen bPen = new Pen(Color.Blue, 1);
					aGp.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
					aGp.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
					aGp.DrawLine(wPen, 0, 25, 50, 25);
					aGp.DrawLine(wPen, 25, 0, 25, 50);
					aGp.DrawLine(bPen, 0, 25, 50, 25);
					aGp.DrawLine(bPen, 25, 0, 25, 50);
					// This is the star's transform without the scale step, so the marker keeps its
					// pixel size but follows the rotation; since it is drawn centered on (x+ax,
					// y+ay), it ends at (x, y).
					gp.ResetTransform();
					gp.TranslateTransform(-x - ax, -y - ay);
					gp.RotateTransform(rot, MatrixOrder.Append);
					gp.TranslateTransform(x, y, MatrixOrder.Append);
					gp.DrawImage(ancPic, x + ax - ancPic.Width / 2, y + ay - ancPic.Height / 2, ancPic.Width, ancPic.Height);
					ancPic.Dispose();
					wPen.Dispose();
					bPen.Dispose();
					aGp.Dispose();
				}
			}
			// The frame's Graphics is released and the same Bitmap instance is returned, having
			// been drawn on in place.
			gp.Dispose();

			return image;
		}

		/// <summary>
		/// Nothing is held between calls to release here: on its normal path ProcessingImage
		/// disposes each GDI+ object it creates before returning.
		/// </summary>
		public void Dispose()
		{
			// 必要に応じてDisposeしてください
		}
	}
}
