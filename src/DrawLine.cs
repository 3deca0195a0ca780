/*
 * Draws one straight line, with an optional anchor marker, onto each video frame. Initialize must
 * run before anything else: it stores the media size used for the default position and caches the
 * names of the GDI+ enums whose selection indices the properties carry. GetControls and
 * GetDefaultProperty list the same twelve property names in the same order, and ProcessingImage
 * finds every value by that name, so the three must change together. For each frame the line is
 * rendered onto a scratch bitmap that starts at its center. That bitmap is then composited onto
 * the frame through a translate, scale, rotate, translate transform and an alpha matrix.
 */
namespace Eltenix.SimpleDraw {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    using nicoAE.Plugin.Controls;
    using nicoAE.Plugin.Interface;
    using nicoAE.Plugin.Property;
    using nicoAE.Plugin.Utils;

    public partial class DrawLine : IEffect, IDisposable {
        /// <summary>
        /// Frame size captured in Initialize; it is read only to center the default position.
        /// </summary>
        private System.Drawing.Size mediaSize;
        /// <summary>
        /// Cached enum name lists, indexed by the selection numbers that the option properties
        /// hold.
        /// </summary>
        private string[] patternNameList;
        private string[] lineCapNameList;
        private string[] dashCapNameList;
        private string[] penAlignNameList;
        private string[] interModeNameList;
        private string[] smoothingModeNameList;
        private string[] pixelOffsetNameList;
        private string[] compQualityNameList;

        public void Dispose() {
        }

        public void Initialize(IHost host, MediaInfo info) {
            this.mediaSize = info.Size;

            // Enum.GetNames returns names ordered by value, and ProcessingImage turns an index
            // back into a member with Enum.Parse on the name rather than a cast. Index and value
            // can differ, for example LineCap.NoAnchor is 0x10 while its index is 4.
            patternNameList = Enum.GetNames(typeof(HatchStyle));
            lineCapNameList = Enum.GetNames(typeof(LineCap));
            dashCapNameList = Enum.GetNames(typeof(DashCap));
            penAlignNameList = Enum.GetNames(typeof(PenAlignment));
            interModeNameList = Enum.GetNames(typeof(InterpolationMode));
            smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
            pixelOffsetNameList = Enum.GetNames(typeof(PixelOffsetMode));
            compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
        }

        public string Category {
            get { return "描画"; }
        }

        public string PluginName {
            get { return "直線"; }
        }

        public MediaType CorrespondingType {
            get { return MediaType.Video; }
        }

        /// <summary>
        /// Uses the same names and order as GetDefaultProperty, and ProcessingImage looks every
        /// value up by these names.
        /// </summary>
        public IPropertyEditControl[] GetControls() {
            IPropertyEditControl[] result = {
                new BooleanEditControl("有効"),
                new SizeFOrPointFEditControl("ベクトル", SoPEditType.PointF),
                new SingleEditControl("太さ"),
                new SingleEditControl("不透明度"),
                new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.PointF),
                new SizeFOrPointFEditControl("位置", SoPEditType.PointF),
                new SizeFOrPointFEditControl("スケール", SoPEditType.SizeF),
                new RadianFEditControl("回転"),
                new ReverseEditControl("アンカーマーカー表示"),
                new LineCapOptionEditControl("線の形"),
                new ColorPatternOptionEditControl("線の塗りつぶし"),
                new GraphicsQualityOptionEditControl("品質")
            };

            return result;
        }

        /// <summary>
        /// Default position is the frame center by integer division, so 1920x1080 gives (960, 540).
        /// The vector is bounded to ±2000 on each axis, the width to 0..2000 and the opacity to
        /// 0..100.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty() {
            IEffectProperty[] result = {
                new BooleanProperty("有効", true),
                new PointFProperty("ベクトル", new PointF(100, 100), 2000f, -2000f, 2000f, -2000f),
                new SingleProperty("太さ", 5, 2000f, 0f),
                new SingleProperty("不透明度", 100, 100f, 0f),
                new PointFProperty("アンカーポイント", new PointF(0, 0), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
                new PointFProperty("位置", new PointF(mediaSize.Width / 2, mediaSize.Height / 2), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
                new SizeFProperty("スケール", new SizeF(100, 100), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
                new RadianFProperty("回転", 0, 0),
                new BooleanProperty("アンカーマーカー表示", false),
                new LineOptionProperty("線の形", new LineOption()),
                new ColorPatternOptionProperty("線の塗りつぶし", new ColorPatternOption()),
                new GraphicsQualityOptionProperty("品質", new GraphicsQualityOption())
            };
            return result;
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName) {
            throw new NotImplementedException("//GetPresetProperty");
        }

        public bool PresetProperty {
            get { return false; }
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
            throw new NotImplementedException("//ProcessingAudio");
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
            // Maps each property name to its array index so the lookups below don't depend on
            // order. A repeated name keeps its last index, and a name that is absent makes the
            // dictionary indexer throw KeyNotFoundException.
            Dictionary<string, int> m = new Dictionary<string, int>();

            for (int i = 0; i < property.Length; i++) {
                m[property[i].PropertyName] = i;
            }

            bool enable = ((BooleanProperty)property[m["有効"]]).TypeSafeValue;
            float vectorX = ((PointFProperty)property[m["ベクトル"]]).X;
            float vectorY = ((PointFProperty)property[m["ベクトル"]]).Y;
            float strokeWidth = ((SingleProperty)property[m["太さ"]]).TypeSafeValue;
            float opacity = ((SingleProperty)property[m["不透明度"]]).TypeSafeValue;

            float anchorX = ((PointFProperty)property[m["アンカーポイント"]]).X;
            float anchorY = ((PointFProperty)property[m["アンカーポイント"]]).Y;

            float positionX = ((PointFProperty)property[m["位置"]]).X;
            float positionY = ((PointFProperty)property[m["位置"]]).Y;

            float scaleX = ((SizeFProperty)property[m["スケール"]]).Width;
            float scaleY = ((SizeFProperty)property[m["スケール"]]).Height;

            float rotation = ((RadianFProperty)property[m["回転"]]).Angle;

            bool anchorMarker = ((BooleanProperty)property[m["アンカーマーカー表示"]]).TypeSafeValue;

            int startCap = ((LineOptionProperty)property[m["線の形"]]).StartCap;
            int endCap = ((LineOptionProperty)property[m["線の形"]]).EndCap;
            int dashStyle = ((LineOptionProperty)property[m["線の形"]]).DashStyle;
            int dashCap = ((LineOptionProperty)property[m["線の形"]]).DashCap;
            float dashOffset = ((LineOptionProperty)property[m["線の形"]]).DashOffset;
            int avgDashNum = ((LineOptionProperty)property[m["線の形"]]).AvgDashNum;
            int avgDashLine = ((LineOptionProperty)property[m["線の形"]]).AvgDashLine;
            int avgDashSpace = ((LineOptionProperty)property[m["線の形"]]).AvgDashSpace;
            int penAlignment = ((LineOptionProperty)property[m["線の形"]]).PenAlignmentMode;


            int colorMode = ((ColorPatternOptionProperty)property[m["線の塗りつぶし"]]).Mode;
            int patternNo = ((ColorPatternOptionProperty)property[m["線の塗りつぶし"]]).PatternNo;
            Color foreColor = ((ColorPatternOptionProperty)property[m["線の塗りつぶし"]]).ForeColor;
            float foreTransparency = ((ColorPatternOptionProperty)property[m["線の塗りつぶし"]]).ForeTransparency;
            Color backColor = ((ColorPatternOptionProperty)property[m["線の塗りつぶし"]]).BackColor;
            float backTransparency = ((ColorPatternOptionProperty)property[m["線の塗りつぶし"]]).BackTransparency;

            int interMode = ((GraphicsQualityOptionProperty)property[m["品質"]]).InterpolationMode;
            int smoothingMode = ((GraphicsQualityOptionProperty)property[m["品質"]]).SmoothingMode;
            int pixelOffsetMode = ((GraphicsQualityOptionProperty)property[m["品質"]]).PixelOffsetMode;
            int qualityMode = ((GraphicsQualityOptionProperty)property[m["品質"]]).QualityMode;

            // Draws straight onto the bitmap passed in, which is also the return value. Each
            // quality option is an index into its cached name list, and the entry named Invalid is
            // skipped so the Graphics default stays in place.
            Graphics imageGraphics = Graphics.FromImage(image);
            if (!interModeNameList[interMode].Equals("Invalid")) {
                imageGraphics.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[interMode]);
            }
            if (!smoothingModeNameList[smoothingMode].Equals("Invalid")) {
                imageGraphics.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[smoothingMode]);
            }
            if (!pixelOffsetNameList[pixelOffsetMode].Equals("Invalid")) {
                imageGraphics.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pixelOffsetMode]);
            }
            if (!compQualityNameList[qualityMode].Equals("Invalid")) {
                imageGraphics.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[qualityMode]);
            }

            // The vector length serves both as a skip test and as the total length that custom
            // dashes are spread over.
            double vLength = Math.Sqrt(Math.Pow(vectorX, 2) + Math.Pow(vectorY, 2));

            // Any zero here skips the line but not the marker below. colorMode 0 means no fill, 1
            // a solid color, and any other value a hatch pattern.
            if (enable
                && strokeWidth != 0
                && scaleX != 0
                && scaleY != 0
                && opacity != 0
                && vLength != 0
                && colorMode != 0) {
                // The line runs from the center, so half the size covers the vector and 2×width on
                // each side leaves room for caps. Vector (100, 100) at width 5 gives 220x220, with
                // the line drawn from (110, 110) to (210, 210).
                Bitmap tmpBitmap = new Bitmap(
                    Math.Max(1, (int)(Math.Abs(vectorX) * 2 + strokeWidth * 4)),
                    Math.Max(1, (int)(Math.Abs(vectorY) * 2 + strokeWidth * 4))
                );
                Graphics tmpGraphics = Graphics.FromImage(tmpBitmap);
                // The same quality settings are applied to the scratch surface, so the line itself
                // is rendered with them and not only the compositing step.
                if (!interModeNameList[interMode].Equals("Invalid")) {
                    tmpGraphics.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[interMode]);
                }
                if (!smoothingModeNameList[smoothingMode].Equals("Invalid")) {
                    tmpGraphics.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[smoothingMode]);
                }
                if (!pixelOffsetNameList[pixelOffsetMode].Equals("Invalid")) {
                    tmpGraphics.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pixelOffsetMode]);
                }
                if (!compQualityNameList[qualityMode].Equals("Invalid")) {
                    tmpGraphics.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[qualityMode]);
                }

                Pen tmpPen;
                // Transparency runs 0..100 and maps to alpha by *255/100 with truncation, so 100
                // gives 255 (opaque) and 50 gives 127.
                if (colorMode == 1) {
                    tmpPen = new Pen(
                        Color.FromArgb((int)(foreTransparency * 255 / 100), foreColor.R, foreColor.G, foreColor.B),
                        strokeWidth
                    );
                } else {
                    // The hatch style is looked up by name from the pattern index, with the fore
                    // color on the lines and the back color between them. The brush is disposed
                    // once the pen has been built from it.
                    HatchStyle tmpStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[patternNo]);
                    HatchBrush tmpBrush = new HatchBrush(
                        tmpStyle,
                        Color.FromArgb((int)(foreTransparency * 255 / 100), foreColor.R, foreColor.G, foreColor.B),
                        Color.FromArgb((int)(backTransparency * 255 / 100), backColor.R, backColor.G, backColor.B)
                    );
                    tmpPen = new Pen(tmpBrush, strokeWidth);
                    tmpBrush.Dispose();
                }
                // Indices 0 to 4 pick the named styles and 5 builds a custom pattern. Any other
                // value leaves the pen's default style.
                switch (dashStyle) {
                    case 0:
                        tmpPen.DashStyle = DashStyle.Solid;
                        break;
                    case 1:
                        tmpPen.DashStyle = DashStyle.Dash;
                        break;
                    case 2:
                        tmpPen.DashStyle = DashStyle.Dot;
                        break;
                    case 3:
                        tmpPen.DashStyle = DashStyle.DashDot;
                        break;
                    case 4:
                        tmpPen.DashStyle = DashStyle.DashDotDot;
                        break;
                    case 5:
                        if (vLength != 0) {
                            tmpPen.DashStyle = DashStyle.Custom;
                            float len = (float)vLength / avgDashNum / (avgDashLine + avgDashSpace);
                            tmpPen.DashPattern = new float[] { (len * avgDashLine) / strokeWidth, (len * avgDashSpace) / strokeWidth };
                        }
                        break;
                }
                tmpPen.StartCap = (LineCap)Enum.Parse(typeof(LineCap), lineCapNameList[startCap]);
                tmpPen.EndCap = (LineCap)Enum.Parse(typeof(LineCap), lineCapNameList[endCap]);
                tmpPen.DashCap = (DashCap)Enum.Parse(typeof(DashCap), dashCapNameList[dashCap]);
                // DashOffset is also in pen-width units, so the pixel offset is divided by the
                // width and negated: 10 px at width 5 becomes -2.
                tmpPen.DashOffset = -dashOffset / strokeWidth;
                tmpPen.Alignment = (PenAlignment)Enum.Parse(typeof(PenAlignment), penAlignNameList[penAlignment]);
                // Starting at the bitmap center makes the line's start point land wherever the
                // bitmap center is placed on the frame.
                tmpGraphics.DrawLine(
                    tmpPen, tmpBitmap.Width / 2, tmpBitmap.Height / 2,
                    tmpBitmap.Width / 2 + vectorX, tmpBitmap.Height / 2 + vectorY
                );
                tmpPen.Dispose();

                // The frame transform maps a point p to R(S(p − position − anchor)) + position.
                // The point position + anchor therefore stays fixed at position, and scale and
                // rotation pivot around it.
                imageGraphics.ResetTransform();
                imageGraphics.TranslateTransform(
                    -positionX - anchorX, -positionY - anchorY
                );
                imageGraphics.ScaleTransform(
                    scaleX / 100, scaleY / 100, MatrixOrder.Append
                );
                // Graphics.RotateTransform takes its angle in degrees.
                imageGraphics.RotateTransform(
                    rotation, MatrixOrder.Append
                );
                imageGraphics.TranslateTransform(
                    positionX, positionY, MatrixOrder.Append
                );
                // Identity color matrix except alpha, which is scaled by opacity/100, so 50 halves
                // every pixel's alpha.
                ColorMatrix cm = new ColorMatrix();
                cm.Matrix00 = 1;
                cm.Matrix11 = 1;
                cm.Matrix22 = 1;
                cm.Matrix33 = opacity / 100;
                cm.Matrix44 = 1;

                ImageAttributes ia = new ImageAttributes();
                ia.SetColorMatrix(cm);
                // The scratch bitmap is centered on position, so the line's start point sits at
                // position before the transform. With anchor (10, 0), scale 200% and no rotation,
                // the start ends at position.x − 20.
                imageGraphics.DrawImage(tmpBitmap, 
                    new Rectangle(
                        (int)(positionX - tmpBitmap.Width / 2),
                        (int)(positionY - tmpBitmap.Height / 2),
                        tmpBitmap.Width, tmpBitmap.Height
                    ),
                    0, 0
                    , tmpBitmap.Width, tmpBitmap.Height, 
                    GraphicsUnit.Pixel,
                    ia
                );
                tmpBitmap.Dispose();
                tmpGraphics.Dispose();
                ia.Dispose();
            }

            // The marker depends only on enable and its own switch, so it still shows when the
            // line is skipped.
            if (enable
                && anchorMarker) {
                //marker
                Bitmap markerBitmap = new Bitmap(50, 50);
                Graphics markerGraphics = Graphics.FromImage(markerBitmap);
                Pen markerPen1 = new Pen(Color.Yellow, 5);
                Pen markerPen2 = new Pen(Color.Blue, 1);
                // Two concentric rings around (25, 25), a white one of diameter 18 and a black one
                // of diameter 14, then a 5 px yellow cross overdrawn by a 1 px blue cross.
                markerGraphics.DrawEllipse(
                    Pens.White,
                    new RectangleF(
                        16, 16,
                        18, 18
                    )
                );
                markerGraphics.DrawEllipse(
                    Pens.Black,
                    new RectangleF(
                        18, 18,
                        14, 14
                    )
                );
                markerGraphics.DrawLine(markerPen1, 0, 25, 50, 25);
                markerGraphics.DrawLine(markerPen1, 25, 0, 25, 50);

                markerGraphics.DrawLine(markerPen2, 0, 25, 50, 25);
                markerGraphics.DrawLine(markerPen2, 25, 0, 25, 50);

                // Same chain as for the line but without scaling, so the marker keeps its 50 px
                // size. Its center, drawn at position + anchor, maps exactly to position, the
                // pivot.
                imageGraphics.ResetTransform();
                imageGraphics.TranslateTransform(
                    -positionX - anchorX, -positionY - anchorY
                );
                imageGraphics.RotateTransform(
                    rotation, MatrixOrder.Append
                );
                imageGraphics.TranslateTransform(
                    positionX, positionY, MatrixOrder.Append
                );
                imageGraphics.DrawImage(
                    markerBitmap,
                    (positionX + anchorX - markerBitmap.Width / 2),
                    (positionY + anchorY - markerBitmap.Height / 2),
                    markerBitmap.Width, markerBitmap.Height
                );
                markerBitmap.Dispose();
                markerPen1.Dispose();
                markerPen2.Dispose();
                markerGraphics.Dispose();
            }

            // The same bitmap object that came in is returned, now carrying the line and marker.
            imageGraphics.Dispose();
            return image;
        }

    }
}
