/*
 * Draws an ellipse onto a video frame, with optional outline, fill, dash pattern, rotation, scale
 * and opacity, and optionally an anchor crosshair on top. Initialize stores the frame size and
 * caches enum name arrays. GetControls and GetDefaultProperty describe the same fourteen named
 * settings. ProcessingImage reads those settings by name and renders the ellipse into a temporary
 * bitmap padded by the line thickness. It then composites that bitmap onto the frame through a
 * pivot transform and an alpha color matrix. Initialize must run before ProcessingImage, because
 * the cached name arrays turn stored indices back into enum values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;

namespace Eltenix.SimpleDraw
{
	public class DrawEllipse:IEffect
	{
		/// <summary>
		/// Frame size from Initialize, used only to place the default position at the frame centre.
		/// </summary>
		Size mediaSize;
		/// <summary>
		/// Each list holds Enum.GetNames order, so stored indices are positions in that order;
		/// ProcessingImage parses the name at that position back into the enum value.
		/// </summary>
		string[] patternNameList;//パターン名リスト
		string[] dashCapNameList;
		string[] penAlignNameList;
		string[] interModeNameList;
		string[] smoothingModeNameList;
		string[] pixelOffsetNameList;
		string[] compQualityNameList;
		protected Form form;

		//初期化
		public void Initialize(IHost host, nicoAE.Plugin.Utils.MediaInfo info)//プロパティリストを作成
		{
			// Must be set before GetDefaultProperty reads it.
			this.mediaSize = info.Size;
			patternNameList = Enum.GetNames(typeof(HatchStyle));
			dashCapNameList = Enum.GetNames(typeof(DashCap));
			penAlignNameList = Enum.GetNames(typeof(PenAlignment));
			interModeNameList = Enum.GetNames(typeof(InterpolationMode));
			smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
			pixelOffsetNameList = Enum.GetNames(typeof(PixelOffsetMode));
			compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
		}

		//プラグイン名返還
		public string Category
		{
			get
			{
				return "描画";
			}
		}
		public string PluginName
		{
			get
			{
				return "円＆楕円";
			}
		}
		public nicoAE.Plugin.Utils.MediaType CorrespondingType
		{
			get
			{
				// Only video frames are handled; ProcessingAudio throws.
				return nicoAE.Plugin.Utils.MediaType.Video;
			}
		}

		//プラグイン取得
		public IPropertyEditControl[] GetControls()
		{
			// Display names here must match GetDefaultProperty and the string keys in
			// ProcessingImage exactly, since settings are looked up by name and not by position.
			return new IPropertyEditControl[]{
				new BooleanEditControl("有効"),
				new SizeFOrPointFEditControl("サイズ",SoPEditType.Size),
				new SingleEditControl("線の太さ"),
				new SingleEditControl("不透明度"),
				new SizeFOrPointFEditControl("アンカーポイント",SoPEditType.Point),
				new SizeFOrPointFEditControl("位置",SoPEditType.Point),
				new SizeFOrPointFEditControl("スケール",SoPEditType.Size),
				new RadianFEditControl("回転"),
				new ReverseEditControl("アンカーマーカー表示"),
				new LineOptionEditControl("線の形"),
				new ColorPatternOptionEditControl("線の塗りつぶし"),
				new ColorPatternOptionEditControl("図形の塗りつぶし"),
				new BooleanEditControl("線を下にする"),
				new GraphicsQualityOptionEditControl("品質")
			};
		}

		//初期プロパティ取得
		public IEffectProperty[] GetDefaultProperty()
		{
			LineOption lineOption = new LineOption();
			ColorPatternOption pictureFillMethod = new ColorPatternOption();
			// Fill mode 0 means no fill, because ProcessingImage only fills for modes 1 and 2.
			pictureFillMethod.Mode = 0;
			GraphicsQualityOption qualityOption = new GraphicsQualityOption();

			// The default position uses integer division, so a 1920×1080 frame gives (960, 540)
			// and an odd width such as 1279 gives 639.
			return new IEffectProperty[]{
				new BooleanProperty("有効",true),
				new SizeFProperty("サイズ",new SizeF(100,100),4000,0,4000,0),
				new SingleProperty("線の太さ",5,2000,0),
				new SingleProperty("不透明度",100,100,0),
				new PointFProperty("アンカーポイント",new PointF(0,0)),
				new PointFProperty("位置",new PointF(mediaSize.Width/2,mediaSize.Height/2)),
				new SizeFProperty("スケール",new SizeF(100,100)),
				new RadianFProperty("回転",0,0),
				new BooleanProperty("アンカーマーカー表示",false),
				new LineOptionProperty("線の形",lineOption),
				new ColorPatternOptionProperty("線の塗りつぶし",new ColorPatternOption()),
				new ColorPatternOptionProperty("図形の塗りつぶし",pictureFillMethod),
				new BooleanProperty("線を下にする",false),
				new GraphicsQualityOptionProperty("品質",qualityOption)
			};
		}

		//プリセットプロパティ取得
		public nicoAE.Plugin.Utils.KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			throw new NotImplementedException("//GetPresetProperty");
		}
		/// <summary>
		/// Always false, so GetPresetProperty, which throws, is not expected to be called.
		/// </summary>
		public bool PresetProperty
		{
			get
			{
				return false;
			}
		}

		//処理音声
		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			throw new NotImplementedException("//ProcessingAudio");
		}

		//処理画像
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			// Maps each property name to its index; a repeated name keeps its last index, and a
			// missing name makes the lookups below throw KeyNotFoundException.
			Dictionary<string, int> dic = new Dictionary<string, int>();

			for (int i = 0; i < property.Length; i++)
			{
				dic[property[i].PropertyName] = i;
			}

			// Each cast assumes the property type given for that name in GetDefaultProperty; a
			// different type throws InvalidCastException.
			bool propEnabled = ((BooleanProperty)property[dic["有効"]]).TypeSafeValue;
			float propWidth = ((SizeFProperty)property[dic["サイズ"]]).Width;
			float propHeight = ((SizeFProperty)property[dic["サイズ"]]).Height;
			float propLineThickness = ((SingleProperty)property[dic["線の太さ"]]).TypeSafeValue;
			float propOpacity = ((SingleProperty)property[dic["不透明度"]]).TypeSafeValue;
			float propAnchorX = ((PointFProperty)property[dic["アンカーポイント"]]).X;
			float propAnchorY = ((PointFProperty)property[dic["アンカーポイント"]]).Y;
			float propPosX = ((PointFProperty)property[dic["位置"]]).X;
			float propPosY = ((PointFProperty)property[dic["位置"]]).Y;
			float propScaleW = ((SizeFProperty)property[dic["スケール"]]).Width;
			float propScaleH = ((SizeFProperty)property[dic["スケール"]]).Height;
			// RotateTransform takes degrees, and this value is passed to it unchanged.
			float propAngle = ((RadianFProperty)property[dic["回転"]]).Angle;
			bool propShowMarker = ((BooleanProperty)property[dic["アンカーマーカー表示"]]).TypeSafeValue;
			int propDashStyle = ((LineOptionProperty)property[dic["線の形"]]).DashStyle;
			int propDashCap = ((LineOptionProperty)property[dic["線の形"]]).DashCap;
			float propDashOffset = ((LineOptionProperty)property[dic["線の形"]]).DashOffset;
			int propDashNum = ((LineOptionProperty)property[dic["線の形"]]).AvgDashNum;
			int propDashLine = ((LineOptionProperty)property[dic["線の形"]]).AvgDashLine;
			int propDashSpace = ((LineOptionProperty)property[dic["線の形"]]).AvgDashSpace;
			int propPenAlign = ((LineOptionProperty)property[dic["線の形"]]).PenAlignmentMode;
			int propLinePattern = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).Mode;
			int propLinePatternNo = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).PatternNo;
			Color propLineForeColor = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).ForeColor;
			// Transparency values are treated as 0–100 and turned into alpha further down.
			float propLineForeOpacity = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).ForeTransparency;
			Color propLineBackColor = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).BackColor;
			float propLineBackOpacity = ((ColorPatternOptionProperty)property[dic["線の塗りつぶし"]]).BackTransparency;
			int propFillPattern = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).Mode;
			int propFillPatternNo = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).PatternNo;
			Color propFillForeColor = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).ForeColor;
			float propFillForeOpacity = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).ForeTransparency;
			Color propFillBackColor = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).BackColor;
			float propFillBackOpacity = ((ColorPatternOptionProperty)property[dic["図形の塗りつぶし"]]).BackTransparency;
			// When this is true, the fill is painted after the outline and covers its inner half.
			bool propLineUnder = ((BooleanProperty)property[dic["線を下にする"]]).TypeSafeValue;
			int propInterMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).InterpolationMode;
			int propSmoothMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).SmoothingMode;
			int propPixelMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).PixelOffsetMode;
			int propQualityMode = ((GraphicsQualityOptionProperty)property[dic["品質"]]).QualityMode;

			// Draws straight onto the incoming frame, which is modified in place and returned.
			Graphics graph = Graphics.FromImage(image);
			// Entries named Invalid are skipped, so the Graphics keeps its current setting for
			// that mode.
			if (!(interModeNameList[propInterMode].Equals("Invalid")))
				graph.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[propInterMode]);
			if (!(smoothingModeNameList[propSmoothMode].Equals("Invalid")))
				graph.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[propSmoothMode]);
			if (!(pixelOffsetNameList[propPixelMode].Equals("Invalid")))
				graph.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[propPixelMode]);
			if (!(compQualityNameList[propQualityMode].Equals("Invalid")))
				graph.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[propQualityMode]);

			// When disabled, nothing is drawn and the frame comes back with its pixels unchanged.
			if (propEnabled)
			{
				// A zero size, scale or opacity skips the ellipse, but the marker below can still
				// be drawn.
				if (propWidth != 0 && propHeight != 0 && propScaleW != 0 && propScaleH != 0 && propOpacity != 0)
				{
					// Pads by the thickness on every side so the stroke fits around the ellipse at
					// offset (thickness, thickness); 100×100 with thickness 5 gives 110×110, and
					// Math.Max keeps at least 1 pixel after truncation.
					Bitmap drawImage = new Bitmap(Math.Max(1, (int)(propWidth + propLineThickness * 2)), Math.Max(1, (int)(propHeight + propLineThickness * 2)));//円を描画するためのBitmap作成
					Graphics drawGraph = Graphics.FromImage(drawImage);
					// Quality modes are per Graphics object, so the temporary surface needs its
					// own copy.
					if (!(interModeNameList[propInterMode].Equals("Invalid")))
						drawGraph.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[propInterMode]);
					if (!(smoothingModeNameList[propSmoothMode].Equals("Invalid")))
						drawGraph.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[propSmoothMode]);
					if (!(pixelOffsetNameList[propPixelMode].Equals("Invalid")))
						drawGraph.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[propPixelMode]);
					if (!(compQualityNameList[propQualityMode].Equals("Invalid")))
						drawGraph.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[propQualityMode]);

					//塗りつぶし
					if (!propLineUnder)
					{
						// Mode 1 is a solid brush, mode 2 a hatch brush, and any other value draws
						// no fill.
						if (propFillPattern == 1)
						{
							// Opacity is 0–100 and is scaled to an alpha of 0–255 by multiplying
							// by 255 / 100. For example, 100 becomes 255 and 50 becomes 127 after
							// truncation.
							var fillBrush = new SolidBrush(Color.FromArgb((int)(propFillForeOpacity * 255 / 100), propFillForeColor.R, propFillForeColor.G, propFillForeColor.B));
							drawGraph.FillEllipse(fillBrush, propLineThickness, propLineThickness, propWidth, propHeight);
							fillBrush.Dispose();
						}
						else if (propFillPattern == 2)
						{
							// PatternNo indexes the HatchStyle name list from Initialize.
							var patternStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[propFillPatternNo]);
							var fillBrush = new HatchBrush(patternStyle, Color.FromArgb((int)(propFillForeOpacity * 255 / 100), propFillForeColor.R, propFillForeColor.G, propFillForeColor.B), Color.FromArgb((int)(propFillBackOpacity * 255 / 100), propFillBackColor.R, propFillBackColor.G, propFillBackColor.B));
							drawGraph.FillEllipse(fillBrush, propLineThickness, propLineThickness, propWidth, propHeight);
							fillBrush.Dispose();
						}
					}

					//線を引く
					if (propLineThickness != 0 && propLinePattern != 0)
					{
						Pen outlinePen;
						if (propLinePattern == 1)
						{
							outlinePen = new Pen(Color.FromArgb((int)(propLineForeOpacity * 255 / 100), propLineForeColor.R, propLineForeColor.G, propLineForeColor.B), propLineThickness);
						}
						else
						{
							var patternStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[propLinePatternNo]);
							var drawBrush = new HatchBrush(patternStyle, Color.FromArgb((int)(propLineForeOpacity * 255 / 100), propLineForeColor.R, propLineForeColor.G, propLineForeColor.B), Color.FromArgb((int)(propLineBackOpacity * 255 / 100), propLineBackColor.R, propLineBackColor.G, propLineBackColor.B));
							outlinePen = new Pen(drawBrush, propLineThickness);
							drawBrush.Dispose();
						}

						// Values outside 0–5 leave the pen's default solid style.
						switch (propDashStyle)
						{
							case 0://線
								outlinePen.DashStyle = DashStyle.Solid;
								break;
							case 1://破線
								outlinePen.DashStyle = DashStyle.Dash;
								break;
							case 2://点線
								outlinePen.DashStyle = DashStyle.Dot;
								break;
							case 3://一点鎖線
								outlinePen.DashStyle = DashStyle.DashDot;
								break;
							case 4://二点鎖線
								outlinePen.DashStyle = DashStyle.DashDotDot;
								break;
							case 5://カスタム
								outlinePen.DashStyle = DashStyle.Custom;
								//周囲長近似計算
								double round = Math.PI * ((propWidth / 2) + (propHeight / 2));
								double arg = (propWidth / 2 - propHeight / 2) / (propWidth / 2 + propHeight / 2);
								double arg2, arg4, arg6, arg8, arg10;
								arg2 = Math.Pow(arg, 2) / 4;
								arg4 = Math.Pow(arg, 4) / 64;
								arg6 = Math.Pow(arg, 6) / 256;
								arg8 = Math.Pow(arg, 8) / 1024;
								arg10 = Math.Pow(arg, 10) / 4096;
								var ellipseRound = round * (1 + arg2 + arg4 + arg6 + arg8 + arg10);
								var oneDash = ellipseRound / propDashNum / (propDashLine + propDashSpace);
								// GDI+ dash lengths are multiples of pen width, hence the division
								// by thickness; with thickness 5 the pattern is about {4.71,
								// 1.57}.
								outlinePen.DashPattern = new float[] { (float)(oneDash * propDashLine / propLineThickness), (float)(oneDash * propDashSpace / propLineThickness) };
								break;
						}
						outlinePen.DashCap = (DashCap)Enum.Parse(typeof(DashCap), dashCapNameList[propDashCap]);
						// Also in pen-width units and negated; an offset of 10 with thickness 5
						// becomes −2.
						outlinePen.DashOffset = -propDashOffset / propLineThickness;
						outlinePen.Alignment = (PenAlignment)Enum.Parse(typeof(PenAlignment), penAlignNameList[propPenAlign]);

						// Uses the same rectangle as the fill, so a centred stroke straddles the
						// fill edge.
						drawGraph.DrawEllipse(outlinePen, propLineThickness, propLineThickness, propWidth, propHeight);
						outlinePen.Dispose();
					}

					//線を下にする
					if (propLineUnder)
					{
						// This repeats the fill logic from before the outline, so a change to
						// filling must be made in both branches.
						if (propFillPattern == 1)
						{
							var fillBrush = new SolidBrush(Color.FromArgb((int)(propFillForeOpacity * 255 / 100), propFillForeColor.R, propFillForeColor.G, propFillForeColor.B));
							drawGraph.FillEllipse(fillBrush, propLineThickness, propLineThickness, propWidth, propHeight);
							fillBrush.Dispose();
						}
						else if (propFillPattern == 2)
						{
							var patternStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[propFillPatternNo]);
							var fillBrush = new HatchBrush(patternStyle, Color.FromArgb((int)(propFillForeOpacity * 255 / 100), propFillForeColor.R, propFillForeColor.G, propFillForeColor.B), Color.FromArgb((int)(propFillBackOpacity * 255 / 100), propFillBackColor.R, propFillBackColor.G, propFillBackColor.B));
							drawGraph.FillEllipse(fillBrush, propLineThickness, propLineThickness, propWidth, propHeight);
							fillBrush.Dispose();
						}
					}

					// Builds a pivot transform: move pos+anchor to the origin, scale, rotate, then
					// move to pos, so the point offset by the anchor from the ellipse centre lands
					// on pos; with anchor (0,0) the ellipse turns about its own centre.
					graph.ResetTransform();
					graph.TranslateTransform(-propPosX - propAnchorX, -propPosY - propAnchorY);//アンカー分反対方向へ移動
					// Scale is a percentage, so 100 keeps the size and 50 halves it.
					graph.ScaleTransform(propScaleW / 100, propScaleH / 100, MatrixOrder.Append);//スケールの計算
					graph.RotateTransform(propAngle, MatrixOrder.Append);//回転計算
					graph.TranslateTransform(propPosX, propPosY, MatrixOrder.Append);//位置計算

					//ドロー
					var colorMat = new ColorMatrix();
					colorMat.Matrix00 = 1;
					colorMat.Matrix11 = 1;
					colorMat.Matrix22 = 1;
					colorMat.Matrix33 = propOpacity / 100;
					colorMat.Matrix44 = 1;
					var atr = new ImageAttributes();
					atr.SetColorMatrix(colorMat);

					// Centres the padded bitmap on pos with truncation; a 110-pixel width puts its
					// left edge at pos − 55.
					graph.DrawImage(drawImage, new Rectangle((int)(propPosX - (drawImage.Width / 2)), (int)(propPosY - (drawImage.Height / 2)), drawImage.Width, drawImage.Height), 0, 0, drawImage.Width, drawImage.Height, GraphicsUnit.Pixel, atr);
					drawImage.Dispose();
					drawGraph.Dispose();
					atr.Dispose();
				}
			}

			//マーカーの表示
			if (propEnabled)
			{
				if (propShowMarker)
				{
					// A 50×50 crosshair centred at (25, 25): two rings, and yellow 5-pixel lines
					// under blue 1-pixel lines.
					Bitmap markerImage = new Bitmap(50, 50);
					Graphics mGraph = Graphics.FromImage(markerImage);
					Pen mPen1 = new Pen(Color.Yellow, 5), mPen2 = new Pen(Color.Blue, 1);

					mGraph.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
					mGraph.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
					mGraph.DrawLine(mPen1, new Point(0, 25), new Point(50, 25));
					mGraph.DrawLine(mPen1, new Point(25, 0), new Point(25, 50));
					mGraph.DrawLine(mPen2, new Point(0, 25), new Point(50, 25));
					mGraph.DrawLine(mPen2, new Point(25, 0), new Point(25, 50));

					// Same pivot transform without scaling, so the marker keeps a fixed size while
					// still following rotation.
					graph.ResetTransform();
					graph.TranslateTransform(-propPosX - propAnchorX, -propPosY - propAnchorY);//アンカー分反対方向へ移動
					graph.RotateTransform(propAngle, MatrixOrder.Append);//回転計算
					graph.TranslateTransform(propPosX, propPosY, MatrixOrder.Append);//位置計算

					// Centring the marker on pos+anchor makes the transform place it on pos, the
					// pivot point.
					graph.DrawImage(markerImage, propPosX + propAnchorX - markerImage.Width / 2, propPosY + propAnchorY - markerImage.Height / 2, markerImage.Width, markerImage.Height);
					markerImage.Dispose();
					mPen1.Dispose();
					mPen2.Dispose();
					mGraph.Dispose();
				}
			}

			// Only the Graphics is released; the caller receives the same Bitmap object it passed
			// in.
			graph.Dispose();

			return image;
		}

		//Dispose管理
		public void Dispose()
		{
		}
	}
}
