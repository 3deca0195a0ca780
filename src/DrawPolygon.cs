/*
 * Draws a regular polygon inscribed in a circle onto each video frame or image, as a host effect
 * plugin. Initialize stores the media size and the member-name lists of several GDI+ enums.
 * GetControls and GetDefaultProperty declare one editor and one property per setting under the
 * same names. ProcessingImage reads those properties back by name, renders the fill and outline
 * into an off-screen bitmap, and composites that bitmap onto the input with position, anchor,
 * scale, rotation and opacity applied. An optional crosshair marks where the anchor lands, and
 * Initialize must run first because the name lists are indexed during processing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;

namespace Eltenix.SimpleDraw
{
	/// <summary>
	/// Keeps no per-frame state: every setting arrives in the property array passed to
	/// ProcessingImage, and only the media size and enum name lists persist between calls.
	/// </summary>
	public class DrawPolygon : IEffect
	{
		//========================================
		#region IEffect メンバ
		private Size mediaSize;
		/// <summary>
		/// These lists hold Enum.GetNames results, so the integer option values read in
		/// ProcessingImage act as indexes into these name lists, not as enum values, and each name
		/// is turned back into an enum with Enum.Parse.
		/// </summary>
		private string[] patternNameList;
		private string[] dashCapNameList;
		private string[] lineJoinNameList;
		private string[] penAlignNameList;
		private string[] interModeNameList;
		private string[] smoothingModeNameList;
		private string[] pixelOffsetNameList;
		private string[] compQualityNameList;
		protected Form form;

		/// <summary>
		/// Runs before ProcessingImage; until it does, the name arrays are null and every lookup
		/// into them would fail.
		/// </summary>
		public void Initialize(IHost host, MediaInfo info)
		{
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
				return "内接多角形";
			}
		}

		public MediaType CorrespondingType
		{
			get
			{
				return MediaType.Video | MediaType.Image | MediaType.UnSepImage;
			}
		}

		/// <summary>
		/// Each label equals a property name in GetDefaultProperty, in the same order, so the host
		/// can pair each editor with its value.
		/// </summary>
		public IPropertyEditControl[] GetControls()
		{
			IPropertyEditControl[] ret = new IPropertyEditControl[]
			{
				new BooleanEditControl("有効")
				,new SingleEditControl("半径")
				,new Int32EditControl("角数")
				,new SingleEditControl("線の太さ")
				,new SingleEditControl("不透明度")
				,new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.PointF)
				,new SizeFOrPointFEditControl("位置", SoPEditType.PointF)
				,new SizeFOrPointFEditControl("スケール", SoPEditType.SizeF)
				,new RadianFEditControl("回転")
				,new ReverseEditControl("アンカーマーカー表示")

				,new LineMiterOptionEditControl("線の形")
				,new ColorPatternOptionEditControl("線の塗りつぶし")
				,new ColorPatternOptionEditControl("図形の塗りつぶし")

				,new BooleanEditControl("線を下にする")
				,new GraphicsQualityOptionEditControl("品質")
			};

			return ret;
		}

		/// <summary>
		/// Scale defaults to 100 by 100 because ProcessingImage divides it by 100, so 100 means
		/// unscaled.
		/// </summary>
		public IEffectProperty[] GetDefaultProperty()
		{
			ColorPatternOption shapeFill = new ColorPatternOption();
			// Mode 0 matches neither fill branch in ProcessingImage (1 is solid, 2 is hatch), so a
			// new polygon starts with an outline and no fill.
			shapeFill.Mode = 0;
			
			// The default position uses integer halves of the media size, so 1280 by 720 gives
			// (640, 360) and an odd width of 1281 also gives 640.
			IEffectProperty[] ret = new IEffectProperty[]
			{
				new BooleanProperty("有効", true)
				,new SingleProperty("半径", 50, 2000, 0)
				,new Int32Property("角数", 3, 30, 3)
				,new SingleProperty("線の太さ", 5, 2000, 0)
				,new SingleProperty("不透明度", 100, 100, 0)
				,new PointFProperty("アンカーポイント", new PointF(0, 0))
				,new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2))
				,new SizeFProperty("スケール", new SizeF(100, 100))
				,new RadianFProperty("回転", 0, 0)
				,new BooleanProperty("アンカーマーカー表示", false)

				,new LineOptionProperty("線の形", new LineOption())
				,new ColorPatternOptionProperty("線の塗りつぶし", new ColorPatternOption())
				,new ColorPatternOptionProperty("図形の塗りつぶし", shapeFill)

				,new BooleanProperty("線を下にする", false)
				,new GraphicsQualityOptionProperty("品質", new GraphicsQualityOption())
			};
			
			return ret;
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName)
		{
			throw new NotImplementedException("//GetPresetProperty");
		}

		public bool PresetProperty
		{
			get
			{
				// Tells the host that there are no presets; GetPresetProperty throws if called.
				return false;
			}
		}

		/// <summary>
		/// CorrespondingType lists no audio type, and this method throws if it is called.
		/// </summary>
		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
		{
			throw new NotImplementedException("//ProcessingAudio");
		}

		/// <summary>
		/// Draws in place on the given bitmap and returns that same object rather than a copy.
		/// </summary>
		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
		{
			// Maps each property name to its index so that lookups do not depend on array order; a
			// repeated name keeps its last index, and a missing name makes the Dictionary indexer
			// throw KeyNotFoundException.
			Dictionary<string, int> number = new Dictionary<string, int>();
			for (int i = 0; i < property.Length; i++)
			{
				number[property[i].PropertyName] = i;
			}

#region パラメータ取得
			#region 基本
			bool	bEnabled	        = ((BooleanProperty)property	[number["有効"				]]).TypeSafeValue;
			float	fRadius		        = ((SingleProperty)property		[number["半径"				]]).TypeSafeValue;
			int		nCorners	        = ((Int32Property)property	    [number["角数"				]]).TypeSafeValue;
			float	fLineThickness      = ((SingleProperty)property		[number["線の太さ"			]]).TypeSafeValue;
			float	fOpacity	        = ((SingleProperty)property		[number["不透明度"			]]).TypeSafeValue;
			float	fAnchorX	        = ((PointFProperty)property		[number["アンカーポイント"	]]).X;
			float	fAnchorY	        = ((PointFProperty)property		[number["アンカーポイント"	]]).Y;
			float	fPositionX	        = ((PointFProperty)property		[number["位置"				]]).X;
			float	fPositionY	        = ((PointFProperty)property		[number["位置"				]]).Y;
			// Scale is in percent and rotation is in degrees, as the ScaleTransform and
			// RotateTransform calls below use them.
			float	fScaleX             = ((SizeFProperty)property	    [number["スケール"			]]).Width;
			float	fScaleY             = ((SizeFProperty)property	    [number["スケール"			]]).Height;
			float	fRotation 	        = ((RadianFProperty)property	[number["回転"				]]).Angle;
			bool	bAnchorMarkerShow	= ((BooleanProperty)property	[number["アンカーマーカー表示"]]).TypeSafeValue;

			// All nine line options come from one compound property; style, cap, join and
			// alignment are integers interpreted later.
			int		nLineStyle		= ((LineOptionProperty)property			[number["線の形"		]]).DashStyle;
			int		nLineCap		= ((LineOptionProperty)property			[number["線の形"		]]).DashCap;
			float	fLineOffset		= ((LineOptionProperty)property			[number["線の形"		]]).DashOffset;
			int		nDashNum		= ((LineOptionProperty)property			[number["線の形"		]]).AvgDashNum;
			int		nDashLine		= ((LineOptionProperty)property			[number["線の形"		]]).AvgDashLine;
			int		nDashSpace		= ((LineOptionProperty)property			[number["線の形"		]]).AvgDashSpace;
			int		nLineJoin		= ((LineOptionProperty)property			[number["線の形"		]]).LineJoin;
			float	fMiterLimit		= ((LineOptionProperty)property			[number["線の形"		]]).MiterLimit;
			int		nAlign			= ((LineOptionProperty)property			[number["線の形"		]]).PenAlignmentMode;

			// A mode of 0 means no outline, 1 means a solid colour, and any other value means a
			// hatch pattern.
			int		nLineMode		= ((ColorPatternOptionProperty)property	[number["線の塗りつぶし"	]]).Mode;
			int		nLinePattern	= ((ColorPatternOptionProperty)property	[number["線の塗りつぶし"	]]).PatternNo;
			Color	cLineFore		= ((ColorPatternOptionProperty)property	[number["線の塗りつぶし"	]]).ForeColor;
			float	fLineForeT		= ((ColorPatternOptionProperty)property	[number["線の塗りつぶし"	]]).ForeTransparency;
			Color	cLineBack		= ((ColorPatternOptionProperty)property	[number["線の塗りつぶし"	]]).BackColor;
			float	fLineBackT		= ((ColorPatternOptionProperty)property	[number["線の塗りつぶし"	]]).BackTransparency;
			
			int		nFillingMode	= ((ColorPatternOptionProperty)property	[number["図形の塗りつぶし"	]]).Mode;
			int		nFillingPattern	= ((ColorPatternOptionProperty)property	[number["図形の塗りつぶし"	]]).PatternNo;
			Color	cFill		    = ((ColorPatternOptionProperty)property	[number["図形の塗りつぶし"	]]).ForeColor;
			float	fFillingT	    = ((ColorPatternOptionProperty)property	[number["図形の塗りつぶし"	]]).ForeTransparency;
			Color	cFillBack	    = ((ColorPatternOptionProperty)property	[number["図形の塗りつぶし"	]]).BackColor;
			float	fFillingBackT	= ((ColorPatternOptionProperty)property	[number["図形の塗りつぶし"	]]).BackTransparency;

			bool	bLineUnder	    = ((BooleanProperty)property		[number["線を下にする"	    ]]).TypeSafeValue;
			int		nInterMode		= ((GraphicsQualityOptionProperty)property	[number["品質"		]]).InterpolationMode;
			int		nSmoothingMode	= ((GraphicsQualityOptionProperty)property	[number["品質"		]]).SmoothingMode;
			int		nPixelMode		= ((GraphicsQualityOptionProperty)property	[number["品質"		]]).PixelOffsetMode;
			int		nCompMode		= ((GraphicsQualityOptionProperty)property	[number["品質"		]]).QualityMode;
			#endregion
#endregion

			//-------------------------------
			#region 初期設定
			Graphics g = Graphics.FromImage(image);
			// Each quality option is skipped when it names the Invalid member, so only real modes
			// are assigned to the Graphics object.
			if (!this.interModeNameList[nInterMode].Equals("Invalid"))
				g.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), this.interModeNameList[nInterMode]);
			if (!this.smoothingModeNameList[nSmoothingMode].Equals("Invalid"))
				g.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), this.smoothingModeNameList[nSmoothingMode]);
			if (!this.pixelOffsetNameList[nPixelMode].Equals("Invalid"))
				g.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), this.pixelOffsetNameList[nPixelMode]);
			if (!this.compQualityNameList[nCompMode].Equals("Invalid"))
				g.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), this.compQualityNameList[nCompMode]);
			#endregion

			//-------------------------------
			#region 描画
			if ( bEnabled && fRadius != 0 && fScaleX != 0 && fScaleY != 0 && fOpacity != 0 )
			{
				//---描画準備---
				Bitmap drawImage = new Bitmap(Math.Max(1, (int)(fRadius * 2 + fLineThickness * 4)), Math.Max(1, (int)(fRadius * 2 + fLineThickness * 4)));
				// The off-screen canvas gets the same quality settings as the target, so
				// antialiasing of the polygon edges follows the chosen smoothing mode.
				Graphics drawg = Graphics.FromImage(drawImage);
				if (!this.interModeNameList[nInterMode].Equals("Invalid"))
					drawg.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), this.interModeNameList[nInterMode]);
				if (!this.smoothingModeNameList[nSmoothingMode].Equals("Invalid"))
					drawg.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), this.smoothingModeNameList[nSmoothingMode]);
				if (!this.pixelOffsetNameList[nPixelMode].Equals("Invalid"))
					drawg.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), this.pixelOffsetNameList[nPixelMode]);
				if (!this.compQualityNameList[nCompMode].Equals("Invalid"))
					drawg.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), this.compQualityNameList[nCompMode]);
				// The start angle of -90 puts one corner at the top. stepAngle is the angle
				// between corners in degrees. nCorners has a default range of 3 to 30, and a
				// value of 0 would make stepAngle infinite.
				double startAngle = -90; float stepAngle = 360.0F / nCorners;

				//---多角形作成---
				PointF[] ps = new PointF[nCorners];
				//頂点計算
				for (int i = 0; i < ps.Length; i++)
				{
					// Converts degrees to radians. Vertex i sits at -90 + stepAngle*(i+1) degrees,
					// so the last vertex always lands at 270 degrees, the top. For example, with 4
					// corners stepAngle is 90, and the vertices fall at 0, 90, 180 and 270
					// degrees.
					double param = Math.PI / 180 * (startAngle + stepAngle * (i + 1));
					// Each vertex is offset by twice the line thickness plus the radius, which
					// centres the circle in the bitmap with a margin of two line widths per side.
					// For example, radius 50 and thickness 5 give a 120 by 120 bitmap centred at
					// 60, and the 0 degree vertex falls at (110, 60).
					ps[i] = new PointF(
						fLineThickness * 2 + fRadius + fRadius * (float)Math.Cos(param),
						fLineThickness * 2 + fRadius + fRadius * (float)Math.Sin(param)
					);
				}

				//---図形をビットマップへ転写---
				//前面に敷く
				if (bLineUnder == false)
				{
					//塗りつぶし
					if (nFillingMode == 1)
					{
						//単色
						SolidBrush brush = new SolidBrush(Color.FromArgb((int)(fFillingT * 255 / 100), cFill.R, cFill.G, cFill.B));
						// The stored percentage becomes an alpha byte: 100 gives 255 and 50 gives
						// 127 after truncation; the RGB of the chosen colour is kept.
						drawg.FillPolygon(brush, ps);
						brush.Dispose();
					}
					else if (nFillingMode == 2)
					{
						//パターン
						HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), this.patternNameList[nFillingPattern]);
						// The hatch index selects a name from the HatchStyle name list, with the
						// fore colour for the pattern lines and the back colour for the gaps, each
						// carrying its own percentage alpha.
						HatchBrush brush = new HatchBrush(
							hs,
							Color.FromArgb((int)(fFillingT * 255 / 100), cFill.R, cFill.G, cFill.B),
							Color.FromArgb((int)(fFillingBackT * 255 / 100), cFillBack.R, cFillBack.G, cFillBack.B)
						);
						drawg.FillPolygon(brush, ps);
						brush.Dispose();
					}
				}
				//線幅あり
				if ( fLineThickness != 0 && nLineMode != 0 )
				{
					Pen p;
					// Any nonzero mode other than 1 falls to the hatch branch, so the pen paints
					// with a pattern brush.
					if (nLineMode == 1)
						p = new Pen(Color.FromArgb((int)(fLineForeT * 255 / 100), cLineFore.R, cLineFore.G, cLineFore.B), fLineThickness);
					else
					{
						HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), this.patternNameList[nLinePattern]);
						HatchBrush brush = new HatchBrush(
							hs,
							Color.FromArgb((int)(fLineForeT * 255 / 100), cLineFore.R, cLineFore.G, cLineFore.B),
							Color.FromArgb((int)(fLineBackT * 255 / 100), cLineBack.R, cLineBack.G, cLineBack.B)
						);
						p = new Pen(brush, fLineThickness);					
						brush.Dispose();
					}

					//線の描き方
					switch (nLineStyle)
					{
						// Styles 0 to 4 map directly to the preset dash styles; any unknown value
						// leaves the pen at its default style.
						case 0: p.DashStyle = DashStyle.Solid; break;
						case 1: p.DashStyle = DashStyle.Dash; break;
						case 2: p.DashStyle = DashStyle.Dot; break;
						case 3: p.DashStyle = DashStyle.DashDot; break;
						case 4: p.DashStyle = DashStyle.DashDotDot; break;
						case 5: p.DashStyle = DashStyle.Custom;
							double length = 2.0F * fRadius * Math.Sin(Math.PI / nCorners) * nCorners;
							double dashWidth = length / nDashNum / (nDashLine + nDashSpace);
							p.DashPattern = new float[] {
								(float)(dashWidth * nDashLine / fLineThickness),
								(float)(dashWidth * nDashSpace / fLineThickness)
							}; break;
						default: break;
					}
					
					//dashcap
					p.DashCap = (DashCap)Enum.Parse(typeof(DashCap), this.dashCapNameList[nLineCap]);
					//line offset
					p.DashOffset = -fLineOffset / fLineThickness;
					//linejoin
					p.LineJoin = (LineJoin)Enum.Parse(typeof(LineJoin), this.lineJoinNameList[nLineJoin]);
					//miterlimit
					p.MiterLimit = fMiterLimit;
					//alignment
					p.Alignment = (PenAlignment)Enum.Parse(typeof(PenAlignment), this.penAlignNameList[nAlign]);
					
					// DashOffset is divided by the thickness for the same reason, so an offset of
					// 10 pixels at thickness 5 becomes -2 pen widths. The cap, join and alignment
					// are picked from their name lists in the same way as the quality options.
					drawg.DrawPolygon(p, ps);
					p.Dispose();
				}
				//裏面に敷く
				if (bLineUnder == true)
				{
					//塗りつぶし
					if (nFillingMode == 1)
					{
						//単色
						SolidBrush brush = new SolidBrush(Color.FromArgb((int)(fFillingT * 255 / 100), cFill.R, cFill.G, cFill.B));
						// When the line is set underneath, the fill is painted after the outline,
						// so it covers whatever part of the stroke lies inside the polygon's edge.
						drawg.FillPolygon(brush, ps);
						brush.Dispose();
					}
					else if (nFillingMode == 2)
					{
						//パターン
						HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), this.patternNameList[nFillingPattern]);
						HatchBrush brush = new HatchBrush(
							hs,
							Color.FromArgb((int)(fFillingT * 255 / 100), cFill.R, cFill.G, cFill.B),
							Color.FromArgb((int)(fFillingBackT * 255 / 100), cFillBack.R, cFillBack.G, cFillBack.B)
						);
						drawg.FillPolygon(brush, ps);
						brush.Dispose();
					}
				}

				//---対象画像に描画---
				g.ResetTransform();
				// With Append order the chain translates by -(position + anchor), scales, rotates,
				// then translates by position. The point at position + anchor therefore lands on
				// position, and it is the pivot for scale and rotation.
				g.TranslateTransform(-fPositionX -fAnchorX, -fPositionY -fAnchorY);
				g.ScaleTransform(fScaleX / 100, fScaleY / 100, MatrixOrder.Append);
				g.RotateTransform(fRotation, MatrixOrder.Append);
				g.TranslateTransform(fPositionX, fPositionY, MatrixOrder.Append);
				ColorMatrix scm = new ColorMatrix();
				// The identity colour matrix with only the alpha row scaled multiplies every
				// pixel's alpha by the opacity percentage, so 50 halves the alpha of the fill and
				// the outline together.
				scm.Matrix00 = 1; scm.Matrix11 = 1; scm.Matrix22 = 1; scm.Matrix33 = fOpacity / 100; scm.Matrix44 = 1;
				ImageAttributes attr = new ImageAttributes();
				attr.SetColorMatrix(scm);
				// The off-screen bitmap is placed so that its centre, which is the polygon centre,
				// sits at the position before the transform. A 120 pixel bitmap at (640, 360)
				// starts at (580, 300), so with a zero anchor the polygon stays centred on the
				// position.
				g.DrawImage(drawImage, new Rectangle((int)(fPositionX - drawImage.Width / 2), (int)(fPositionY - drawImage.Height / 2), drawImage.Width, drawImage.Height), 0, 0, drawImage.Width, drawImage.Height, GraphicsUnit.Pixel, attr);
				// The temporary bitmap, its Graphics and the attributes belong only to this call
				// and are released before the marker step.
				drawImage.Dispose();
				drawg.Dispose();
				attr.Dispose();
			}
			#endregion

			//-------------------------------
			#region アンカーマーカー表示
			if (bEnabled)
			{
				// The marker depends only on the enabled flag, so it still appears when a zero
				// radius, scale or opacity skipped the polygon.
				if (bAnchorMarkerShow)
				{
					//anchor marker
					Bitmap markerImage = new Bitmap(50, 50);
					Graphics markerGraphics = Graphics.FromImage(markerImage);
					Pen mPen = new Pen(Color.Yellow, 5);
					Pen mBluePen = new Pen(Color.Blue, 1);
					markerGraphics.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
					markerGraphics.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
					markerGraphics.DrawLine(mPen, 0, 25, 50, 25); markerGraphics.DrawLine(mPen, 25, 0, 25, 50);
					markerGraphics.DrawLine(mBluePen, 0, 25, 50, 25); markerGraphics.DrawLine(mBluePen, 25, 0, 25, 50);
					
					// The chain matches the polygon's but has no scale step, so the marker rotates
					// with the shape but keeps its size.
					g.ResetTransform();
					g.TranslateTransform(-fPositionX - fAnchorX, -fPositionY - fAnchorY);
					g.RotateTransform(fRotation, MatrixOrder.Append);
					g.TranslateTransform(fPositionX, fPositionY, MatrixOrder.Append);
					// The marker is centred on position + anchor, which the transform moves onto
					// the position, the same point the polygon pivots around.
					g.DrawImage(markerImage, fPositionX + fAnchorX - markerImage.Width / 2, fPositionY + fAnchorY - markerImage.Height / 2, markerImage.Width, markerImage.Height);
					markerImage.Dispose();
					mPen.Dispose();
					mBluePen.Dispose();
					markerGraphics.Dispose();
				}
			}
			#endregion

			//-------------------------------
			g.Dispose();
			// The input bitmap is returned after being drawn on; the Graphics used for it has
			// already been released.
			return image;
		}

		/// <summary>
		/// The class holds no unmanaged resources of its own, because every pen, brush and bitmap
		/// is disposed inside ProcessingImage.
		/// </summary>
		public void Dispose()
		{
		}
		#endregion
	}
}
