/*
 * Draws a pie slice or an arc onto each image frame, with optional solid or hatched fill and
 * outline, dashes, caps and quality settings. Initialize must run first: it stores the media size
 * used for the default position and caches the name lists that turn stored option indices back
 * into GDI+ enum values. GetControls and GetDefaultProperty return matching arrays in the same
 * order, and ProcessingImage finds each value by property name. It then renders the shape on an
 * offscreen bitmap, composites that onto the frame with scale, rotation about the anchor and
 * opacity, and can draw an anchor marker on top.
 */
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Eltenix.SimpleDraw
{
    public class DrawArc : IEffect, IDisposable
    {
        private Size mediaSize;
        /// <summary>
        /// Each option stores an enum as an index into one of these lists. The name at that index
        /// is passed to Enum.Parse to get the value back, so an index outside a list throws
        /// IndexOutOfRangeException during drawing.
        /// </summary>
        private string[] patternNameList, lineCapNameList, dashCapNameList, lineJoinNameList, penAlignNameList, interModeNameList, smoothingModeNameList, pixelOffsetNameList, compQualityNameList;
        protected Form form;
        
        /// <summary>
        /// The frame size feeds the default position in GetDefaultProperty, which puts the shape at
        /// the frame center.
        /// </summary>
        public void Initialize(IHost host, MediaInfo info)
        {
            mediaSize = info.Size;
            patternNameList = Enum.GetNames(typeof(HatchStyle));
            lineCapNameList = Enum.GetNames(typeof(LineCap));
            dashCapNameList = Enum.GetNames(typeof(DashCap));
            lineJoinNameList = Enum.GetNames(typeof(LineJoin));
            penAlignNameList = Enum.GetNames(typeof(PenAlignment));
            interModeNameList = Enum.GetNames(typeof(InterpolationMode));
            smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
            pixelOffsetNameList = Enum.GetNames(typeof(PixelOffsetMode));
            compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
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
                return "扇形＆円弧";
            }
        }
        public MediaType CorrespondingType
        {
            get
            {
                return MediaType.Image;
            }
        }
        /// <summary>
        /// Entries must stay in the same order as GetDefaultProperty, and their names must match
        /// exactly, because ProcessingImage looks values up by these names. The trailing numbers
        /// give each entry's position.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
           {
               new BooleanEditControl("有効"),//0
               new SizeFOrPointFEditControl("サイズ",SoPEditType.SizeF),//1
               new RadianFEditControl("開始角度"),//2
               new RadianFEditControl("描画角度"),//3
               new SingleEditControl("線の太さ"),//4
               new SingleEditControl("不透明度"),//5
               new BooleanEditControl("円弧のみ"),//6
               
               new SizeFOrPointFEditControl("アンカーポイント",SoPEditType.PointF),//7
               new SizeFOrPointFEditControl("位置",SoPEditType.PointF),//8
               new SizeFOrPointFEditControl("スケール",SoPEditType.SizeF),//9
               new RadianFEditControl("回転"),//10

               new ReverseEditControl("アンカーマーカー表示"),//11

               new LineCapMiterOptionEditControl("線の形"),//12
               new ColorPatternOptionEditControl("線の塗りつぶし"),//13
               new ColorPatternOptionEditControl("図形の塗りつぶし"),//14
               new BooleanEditControl("線を下にする"),//15
               new GraphicsQualityOptionEditControl("品質"),//16
           };
        }
        public IEffectProperty[] GetDefaultProperty()
        {
            // The shape fill starts with mode 0, so by default only the outline is drawn. The line
            // fill keeps the constructor default of solid white.
            ColorPatternOption shapeFill = new ColorPatternOption();
            shapeFill.Mode = 0;
            return new IEffectProperty[]
            {
                new BooleanProperty("有効",true),//0
                new SizeFProperty("サイズ",new SizeF(100f,100f)),//1
                new RadianFProperty("開始角度",0,-90.0f),//2
                new RadianFProperty("描画角度",0,180.0f),//3
                new SingleProperty("線の太さ",5.0f),//4
                new SingleProperty("不透明度",100.0f,100.0f),//5
                new BooleanProperty("円弧のみ",false),//6

                new PointFProperty("アンカーポイント",new PointF(0,0)),//7
                new PointFProperty("位置",new PointF(mediaSize.Width/2,mediaSize.Height/2)),//8
                new SizeFProperty("スケール",new SizeF(100f,100f)),//9
                new RadianFProperty("回転",0,0.0f),//10

                new BooleanProperty("アンカーマーカー表示",false),//11

                new LineOptionProperty("線の形",new LineOption()),//12
                new ColorPatternOptionProperty("線の塗りつぶし",new ColorPatternOption()),//13
                new ColorPatternOptionProperty("図形の塗りつぶし",shapeFill),//14
                new BooleanProperty("線を下にする",false),//15
                new GraphicsQualityOptionProperty("品質",new GraphicsQualityOption()),//16
            };
        }
        
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException("//GetPresetProperty");
        }
        public bool PresetProperty
        {
            get
            {
                return false;
            }
        }
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException("//ProcessingAudio");
        }
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Maps each property name to its position, so lookups do not depend on array order. A
            // repeated name keeps the last index, and a missing one makes the indexer below throw
            // KeyNotFoundException.
            Dictionary<string, int> pname = new Dictionary<string, int>();
            for (int i = 0; i < property.Length; i++)
            {
                pname[property[i].PropertyName] = i;
            }
            bool show = ((BooleanProperty)property[pname["有効"]]).TypeSafeValue;
            float sizeW = ((SizeFProperty)property[pname["サイズ"]]).Width;
            float sizeH = ((SizeFProperty)property[pname["サイズ"]]).Height;
            // Each angle property has a turn count and an angle, combined below as Rotate * 360 +
            // Angle degrees. For example, Rotate 1 with Angle -90 gives 270 degrees.
            float angleSA = ((RadianFProperty)property[pname["開始角度"]]).Angle;
            float rotateSA = ((RadianFProperty)property[pname["開始角度"]]).Rotate;
            float angleSW = ((RadianFProperty)property[pname["描画角度"]]).Angle;
            float rotateSW = ((RadianFProperty)property[pname["描画角度"]]).Rotate;
            float sLineW = ((SingleProperty)property[pname["線の太さ"]]).TypeSafeValue;
            float opacity = ((SingleProperty)property[pname["不透明度"]]).TypeSafeValue;
            bool arc = ((BooleanProperty)property[pname["円弧のみ"]]).TypeSafeValue;
            float anchorX = ((PointFProperty)property[pname["アンカーポイント"]]).X;
            float anchorY = ((PointFProperty)property[pname["アンカーポイント"]]).Y;
            float positionX = ((PointFProperty)property[pname["位置"]]).X;
            float positionY = ((PointFProperty)property[pname["位置"]]).Y;
            float scaleW = ((SizeFProperty)property[pname["スケール"]]).Width;
            float scaleH = ((SizeFProperty)property[pname["スケール"]]).Height;
            float angle = ((RadianFProperty)property[pname["回転"]]).Angle;
            bool markershow = ((BooleanProperty)property[pname["アンカーマーカー表示"]]).TypeSafeValue;
            int lineStCap = ((LineOptionProperty)property[pname["線の形"]]).StartCap;
            int lineEnCap = ((LineOptionProperty)property[pname["線の形"]]).EndCap;
            int dashStyle = ((LineOptionProperty)property[pname["線の形"]]).DashStyle;
            int dashCap = ((LineOptionProperty)property[pname["線の形"]]).DashCap;
            float dashOffset = ((LineOptionProperty)property[pname["線の形"]]).DashOffset;
            int avDashNum = ((LineOptionProperty)property[pname["線の形"]]).AvgDashNum;
            int avDashLine = ((LineOptionProperty)property[pname["線の形"]]).AvgDashLine;
            int avDashSp = ((LineOptionProperty)property[pname["線の形"]]).AvgDashSpace;
            int lineJoinM = ((LineOptionProperty)property[pname["線の形"]]).LineJoin;
            float miterL = ((LineOptionProperty)property[pname["線の形"]]).MiterLimit;
            int penAlignM = ((LineOptionProperty)property[pname["線の形"]]).PenAlignmentMode;
            int lineCoMode = ((ColorPatternOptionProperty)property[pname["線の塗りつぶし"]]).Mode;
            int lineCoPatNo = ((ColorPatternOptionProperty)property[pname["線の塗りつぶし"]]).PatternNo;
            Color lineCoFo = ((ColorPatternOptionProperty)property[pname["線の塗りつぶし"]]).ForeColor;
            float lineCoFTr = ((ColorPatternOptionProperty)property[pname["線の塗りつぶし"]]).ForeTransparency;
            Color lineCoBa = ((ColorPatternOptionProperty)property[pname["線の塗りつぶし"]]).BackColor;
            float lineCoBTr = ((ColorPatternOptionProperty)property[pname["線の塗りつぶし"]]).BackTransparency;
            int figCoMode = ((ColorPatternOptionProperty)property[pname["図形の塗りつぶし"]]).Mode;
            int figCoPatNo = ((ColorPatternOptionProperty)property[pname["図形の塗りつぶし"]]).PatternNo;
            Color figCoFo = ((ColorPatternOptionProperty)property[pname["図形の塗りつぶし"]]).ForeColor;
            float figCoFTr = ((ColorPatternOptionProperty)property[pname["図形の塗りつぶし"]]).ForeTransparency;
            Color figCoBa = ((ColorPatternOptionProperty)property[pname["図形の塗りつぶし"]]).BackColor;
            float figCoBTr = ((ColorPatternOptionProperty)property[pname["図形の塗りつぶし"]]).BackTransparency;
            bool lineUnder = ((BooleanProperty)property[pname["線を下にする"]]).TypeSafeValue;
            int interpM = ((GraphicsQualityOptionProperty)property[pname["品質"]]).InterpolationMode;
            int smoothM = ((GraphicsQualityOptionProperty)property[pname["品質"]]).SmoothingMode;
            int pixelOffsetM = ((GraphicsQualityOptionProperty)property[pname["品質"]]).PixelOffsetMode;
            int compQualityM = ((GraphicsQualityOptionProperty)property[pname["品質"]]).QualityMode;
            
            // Draws directly on the incoming frame, which is the same bitmap returned at the end.
            Graphics gr = Graphics.FromImage(image);
            // An index that names "Invalid" is skipped, so the Graphics keeps its existing value
            // for that setting.
            if (!interModeNameList[interpM].Equals("Invalid"))
            { gr.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[interpM]); }
            if (!smoothingModeNameList[smoothM].Equals("Invalid"))
            { gr.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[smoothM]); }
            if (!pixelOffsetNameList[pixelOffsetM].Equals("Invalid"))
            { gr.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pixelOffsetM]); }
            if (!compQualityNameList[compQualityM].Equals("Invalid"))
            { gr.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[compQualityM]); }
            // Any zero size, zero scale or zero opacity skips the shape entirely, but the marker
            // below can still be drawn while the effect is enabled.
            if (show && sizeW != 0 && sizeH != 0 && scaleW != 0 && scaleH != 0 && opacity != 0)
            {
                // Pads by four line widths in each direction and places the ellipse at an offset
                // of two widths, so the stroke and its caps have a margin on every side. For size
                // 100×100 and width 5, the bitmap is 120×120 with the ellipse at (10,10). Math.Max
                // keeps each side at least one pixel.
                Bitmap arcBitmap = new Bitmap(Math.Max(1, (int)(sizeW + sLineW * 4)), Math.Max(1, (int)(sizeH + sLineW * 4)));
                Graphics arcGraphics = Graphics.FromImage(arcBitmap);
                // The offscreen Graphics is separate, so it needs the same quality settings as the
                // frame.
                if (!interModeNameList[interpM].Equals("Invalid"))
                { arcGraphics.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[interpM]); }
                if (!smoothingModeNameList[smoothM].Equals("Invalid"))
                { arcGraphics.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[smoothM]); }
                if (!pixelOffsetNameList[pixelOffsetM].Equals("Invalid"))
                { arcGraphics.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pixelOffsetM]); }
                if (!compQualityNameList[compQualityM].Equals("Invalid"))
                { arcGraphics.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[compQualityM]); }//コンポジットクオリティ
                //図形の塗りつぶし手前
                if (!lineUnder)
                {
                    // With the line on top, the fill is painted first and the stroke covers its
                    // edge. Mode 1 is a solid brush, mode 2 a hatch, and any other mode paints no
                    // fill.
                    if (figCoMode == 1)
                    {
                        // Transparency is stored as 0–100; × 255 / 100 maps it to alpha 0–255, for
                        // example 100 gives 255.
                        SolidBrush brush = new SolidBrush(Color.FromArgb((int)(figCoFTr * 255 / 100), figCoFo.R, figCoFo.G, figCoFo.B));
                        // GDI+ measures angles clockwise from the positive x-axis. With the
                        // defaults, start -90 and sweep 180, the slice begins at twelve o'clock
                        // and covers the right half.
                        arcGraphics.FillPie(brush, sLineW * 2, sLineW * 2, sizeW, sizeH, rotateSA * 360 + angleSA, rotateSW * 360 + angleSW);
                        brush.Dispose();
                    }
                    else if (figCoMode == 2)
                    {
                        
                        // The pattern index picks a HatchStyle name. The foreground color and
                        // opacity draw the hatch lines, and the background color and opacity fill
                        // the gaps.
                        HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[figCoPatNo]);
                        HatchBrush brushPat = new HatchBrush(hs, Color.FromArgb((int)(figCoFTr * 255 / 100), figCoFo.R, figCoFo.G, figCoFo.B), Color.FromArgb((int)(figCoBTr * 255 / 100), figCoBa.R, figCoBa.G, figCoBa.B));
                        arcGraphics.FillPie(brushPat, sLineW * 2, sLineW * 2, sizeW, sizeH, rotateSA * 360 + angleSA, rotateSW * 360 + angleSW);
                        brushPat.Dispose();
                    }
                }
                // A zero width or a line mode of 0 skips the stroke. Any line mode other than 0 or
                // 1 takes the hatch branch.
                if (sLineW != 0 && lineCoMode != 0)
                {
                    Pen pen;
                    if (lineCoMode == 1)
                    {
                        pen = new Pen(Color.FromArgb((int)(lineCoFTr * 255 / 100), lineCoFo.R, lineCoFo.G, lineCoFo.B), sLineW);
                    }
                    else
                    {
                        HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[lineCoPatNo]);
                        HatchBrush brushPat = new HatchBrush(hs, Color.FromArgb((int)(lineCoFTr * 255 / 100), lineCoFo.R, lineCoFo.G, lineCoFo.B), Color.FromArgb((int)(lineCoBTr * 255 / 100), lineCoBa.R, lineCoBa.G, lineCoBa.B));
                        pen = new Pen(brushPat, sLineW);
                        brushPat.Dispose();
                    }
                    // Indices 0 to 5 map to dash styles. Any other value leaves the pen's default
                    // solid style.
                    switch (dashStyle)
                    {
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
                            {
                                // c approximates the ellipse perimeter with a series in k, the
                                // difference of the semi-axes over their sum. For a circle k is 0,
                                // so c is π × diameter; at 100×100, c ≈ 314.16.
                                double a1 = Math.PI * (sizeW / 2f + sizeH / 2f);
                                double k = (sizeW / 2f - sizeH / 2f) / (sizeW / 2f + sizeH / 2f);
                                double a2 = (Math.Pow(k, 2f) / 4);
                                double a3 = (Math.Pow(k, 4f) / 64f);
                                double a4 = (Math.Pow(k, 6f) / 256f);
                                double a5 = (Math.Pow(k, 8f) / 1024f);
                                double a6 = (Math.Pow(k, 10f) / 4096f);
                                double c = a1 * (1 + a2 + a3 + a4 + a5 + a6);
                                double Lsp;
                                if (arc)
                                {
                                    // The arc length covered by the sweep is split into avDashNum
                                    // repeats of (avDashLine + avDashSp) units. Lsp is the length
                                    // of one unit, so dashes come out evenly spaced along the
                                    // curve. The sweep counts whole turns as the drawing does, in
                                    // either direction.
                                    Lsp = c * (Math.Abs(rotateSW * 360 + angleSW) / 360) / avDashNum / (avDashLine + avDashSp);
                                }
                                else
                                {

                                    Lsp = ((sizeW + sizeH) / 2 + c * (Math.Abs(rotateSW * 360 + angleSW) / 360)) / avDashNum / (avDashLine + avDashSp);
                                }
                                // DashPattern lengths are in multiples of the pen width, hence the
                                // division by sLineW. Continuing the example with width 5: dash
                                // 16.07 × 3 / 5 ≈ 9.64 and space 16.07 / 5 ≈ 3.21.
                                pen.DashPattern = new float[] { (float)(Lsp * avDashLine / sLineW), (float)(Lsp * avDashSp / sLineW) };
                            }
                            break;
                    }
                    // Caps, dash cap, join and alignment come from the cached name lists, in the
                    // same way as the quality settings.
                    pen.StartCap = (LineCap)Enum.Parse(typeof(LineCap), lineCapNameList[lineStCap]);
                    pen.EndCap = (LineCap)Enum.Parse(typeof(LineCap), lineCapNameList[lineEnCap]);
                    pen.DashCap = (DashCap)Enum.Parse(typeof(DashCap), dashCapNameList[dashCap]);
                    // The offset is divided by the width to match the dash pattern units, and
                    // negated.
                    pen.DashOffset = -dashOffset / sLineW;
                    pen.LineJoin = (LineJoin)Enum.Parse(typeof(LineJoin), lineJoinNameList[lineJoinM]);
                    pen.MiterLimit = miterL;
                    pen.Alignment = (PenAlignment)Enum.Parse(typeof(PenAlignment), penAlignNameList[penAlignM]);
                    // DrawArc strokes only the curve. DrawPie also strokes both radii to the
                    // center, which is the extra length counted in Lsp for the non-arc case.
                    if (arc)
                    {
                        arcGraphics.DrawArc(pen, sLineW * 2, sLineW * 2, sizeW, sizeH, rotateSA * 360 + angleSA, rotateSW * 360 + angleSW);
                    }
                    else
                    {
                        arcGraphics.DrawPie(pen, sLineW * 2, sLineW * 2, sizeW, sizeH, rotateSA * 360 + angleSA, rotateSW * 360 + angleSW);
                    }
                    pen.Dispose();
                }
                //図形の塗りつぶし後
                if (lineUnder)
                {
                    // With the line underneath, the fill is painted after the stroke and covers
                    // the part of it lying inside the ellipse.
                    if (figCoMode == 1)
                    {
                        SolidBrush brush = new SolidBrush(Color.FromArgb((int)(figCoFTr * 255 / 100), figCoFo.R, figCoFo.G, figCoFo.B));
                        arcGraphics.FillPie(brush, sLineW * 2, sLineW * 2, sizeW, sizeH, rotateSA * 360 + angleSA, rotateSW * 360 + angleSW);
                        brush.Dispose();
                    }
                    else if (figCoMode == 2)
                    {

                        HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[figCoPatNo]);
                        HatchBrush brushPat = new HatchBrush(hs, Color.FromArgb((int)(figCoFTr * 255 / 100), figCoFo.R, figCoFo.G, figCoFo.B), Color.FromArgb((int)(figCoBTr * 255 / 100), figCoBa.R, figCoBa.G, figCoBa.B));
                        arcGraphics.FillPie(brushPat, sLineW * 2, sLineW * 2, sizeW, sizeH, rotateSA * 360 + angleSA, rotateSW * 360 + angleSW);
                        brushPat.Dispose();
                    }
                }
                // The transform moves the pivot (position + anchor) to the origin, scales it,
                // rotates it, and then moves it to position. With 100% scale and no rotation,
                // every point simply shifts by minus the anchor.
                gr.ResetTransform();
                gr.TranslateTransform(-positionX - anchorX, -positionY - anchorY);
                gr.ScaleTransform(scaleW / 100, scaleH / 100, MatrixOrder.Append);
                gr.RotateTransform(angle, MatrixOrder.Append);
                gr.TranslateTransform(positionX, positionY, MatrixOrder.Append);
                // All channels pass through unchanged except alpha, which is multiplied by opacity
                // / 100; for example, 50 halves each pixel's alpha.
                ColorMatrix matrix = new ColorMatrix();
                matrix.Matrix00 = 1;
                matrix.Matrix11 = 1;
                matrix.Matrix22 = 1;
                matrix.Matrix33 = opacity / 100;
                matrix.Matrix44 = 1;
                ImageAttributes imageAttr = new ImageAttributes();
                imageAttr.SetColorMatrix(matrix);
                // Centers the offscreen bitmap on position before the transform is applied. For a
                // 120×120 bitmap at position (320,240), the rectangle is (260,180,120,120).
                gr.DrawImage(arcBitmap, new Rectangle((int)(positionX - arcBitmap.Width / 2), (int)(positionY - arcBitmap.Height / 2), arcBitmap.Width, arcBitmap.Height), 0, 0, arcBitmap.Width, arcBitmap.Height, GraphicsUnit.Pixel, imageAttr);

                // Temporary GDI+ objects are released here; only the frame's Graphics outlives
                // this block.
                arcBitmap.Dispose();
                arcGraphics.Dispose();
                imageAttr.Dispose();
            }
            // The marker depends only on the enabled flag, not on size, scale or opacity.
            if (show)
            {
                if (markershow)
                {
                    // A 50×50 crosshair: blue 1-pixel lines over yellow 5-pixel lines, with a
                    // white and a black ring at the center.
                    Bitmap cp = new Bitmap(50, 50);
                    Graphics g = Graphics.FromImage(cp);
                    Pen myPen1 = new Pen(Color.Yellow, 5f);
                    Pen myPen2 = new Pen(Color.Blue, 1f);
                    g.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
                    g.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
                    g.DrawLine(myPen1, 0, 25, 50, 25);
                    g.DrawLine(myPen1, 25, 0, 25, 50);
                    g.DrawLine(myPen2, 0, 25, 50, 25);
                    g.DrawLine(myPen2, 25, 0, 25, 50);
                    // The same pivot transform as the shape but without scaling, so the marker
                    // keeps its size.
                    gr.ResetTransform();
                    gr.TranslateTransform(-positionX - anchorX, -positionY - anchorY);
                    gr.RotateTransform(angle, MatrixOrder.Append);
                    gr.TranslateTransform(positionX, positionY, MatrixOrder.Append);
                    // Centered on position + anchor, which the transform maps exactly to position,
                    // marking where the pivot lands.
                    gr.DrawImage(cp, positionX + anchorX - cp.Width / 2, positionY + anchorY - cp.Height / 2, cp.Width, cp.Height);

                    cp.Dispose();
                    myPen1.Dispose();
                    myPen2.Dispose();
                    g.Dispose();
                }
            }

            // The frame was changed in place, so the same bitmap object goes back to the caller.
            gr.Dispose();
            return image;
        }

        /// <summary>
        /// ProcessingImage disposes the GDI+ objects it creates before returning normally, so none
        /// are left for this method.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
