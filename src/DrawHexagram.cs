/*
 * Draws a hexagram, two overlapping triangles, as an image effect for the nicoAE plugin host.
 * Initialize must run first: it records the media size used for the default position, and it fills
 * name arrays from the GDI+ enums. ProcessingImage turns each integer option into an enum member
 * by indexing those arrays and parsing the name. GetControls and GetDefaultProperty declare the
 * same named properties, and ProcessingImage reads them back by name. Each call renders the star
 * on its own square bitmap, composites it onto the incoming bitmap with translation, scale,
 * rotation and opacity, can add an anchor crosshair, and returns that same bitmap.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;

namespace Eltenix.SimpleDraw
{
    /// <summary>
    /// プラグイン本体管理クラス。
    /// </summary>
    public class DrawHexagram : IEffect, IDisposable
    {
        #region フィールド
        /// <summary>
        /// メディアサイズ
        /// </summary>
        private Size mediaSize;
        /// <summary>
        /// 線のパターンの名前のリスト
        /// </summary>
        private string[] patternNameList;
        /// <summary>
        /// 線の終端の名前のリスト
        /// </summary>
        private string[] dashCapNameList;
        /// <summary>
        /// 線の接合個所の形式の名前のリスト
        /// </summary>
        private string[] lineJoinNameList;
        /// <summary>
        /// 線の配置方法の名前のリスト
        /// </summary>
        private string[] penAlignNameList;
        /// <summary>
        /// 図形の塗りのモードの名前のリスト
        /// </summary>
        private string[] fillModeNameList;
        /// <summary>
        /// 補間モードの名前のリスト
        /// </summary>
        private string[] interModeNameList;
        /// <summary>
        /// スムージングモードの名前のリスト
        /// </summary>
        private string[] smoothingModeNameList;
        /// <summary>
        /// 画素オフセットモードの名前のリスト
        /// </summary>
        private string[] pixelOffsetNameList;
        /// <summary>
        /// 合成品質モードの名前のリスト
        /// </summary>
        private string[] compQualityNameList;
        /// <summary>
        /// フォーム
        /// </summary>
        protected Form form;

        #endregion

        #region IEffectメンバ

        /// <summary>
        /// プラグインの初期化
        /// </summary>
        /// <param name="host">ホストアプリケーション</param>
        /// <param name="info">プロパティを編集するメディア情報</param>
        public void Initialize(IHost host, MediaInfo info)
        {
            //プロジェクトのメディアサイズ情報を保持
            mediaSize = info.Size;

            //プロパティ内Enumの名前リストを取得
            patternNameList = Enum.GetNames(typeof(HatchStyle));
            // Every list below is read by position: an integer option from the host indexes the
            // array, and the name found there is parsed back into the enum. The mapping therefore
            // follows the order of Enum.GetNames, not the numeric enum values, and an out-of-range
            // integer throws IndexOutOfRangeException in ProcessingImage.
            dashCapNameList = Enum.GetNames(typeof(DashCap));
            lineJoinNameList = Enum.GetNames(typeof(LineJoin));
            penAlignNameList = Enum.GetNames(typeof(PenAlignment));
            fillModeNameList = Enum.GetNames(typeof(FillMode));
            interModeNameList = Enum.GetNames(typeof(InterpolationMode));
            smoothingModeNameList = Enum.GetNames(typeof(SmoothingMode));
            pixelOffsetNameList = Enum.GetNames(typeof(PixelOffsetMode));
            // Until this method has run, every name array is null and mediaSize is (0,0), so
            // ProcessingImage would throw and the default position would be the origin.
            compQualityNameList = Enum.GetNames(typeof(CompositingQuality));

        }

        #endregion

        #region プロパティ

        /// <summary>
        /// プラグインのカテゴリ名を取得します。
        /// </summary>
        public string Category
        {
            // Fixed category string shown by the host for this effect.
            get { return "描画"; }
        }

        /// <summary>
        /// プラグインの名前を取得します。
        /// </summary>
        public string PluginName
        {
            get { return "Hexagram"; }
        }

        /// <summary>
        /// プラグインが対応するメディアの種類を取得します。
        /// </summary>
        public MediaType CorrespondingType
        {
            // Declares image media, which matches ProcessingImage, where all of the drawing
            // happens.
            get { return MediaType.Image; }
        }

        /// <summary>
        /// プラグインに使用されるPropertyEditServiceコントロールのリストを取得します。
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            //プロパティ編集コントロールのリストを生成
            IPropertyEditControl[] editList = new IPropertyEditControl[]{
                new BooleanEditControl("有効"),//各プロパティの編集コントロールのクラス
                new SingleEditControl("半径"),
                new SingleEditControl("線の太さ"),
                new SingleEditControl("不透明度"),
                new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point),
                new SizeFOrPointFEditControl("位置", SoPEditType.Point),
                new SizeFOrPointFEditControl("スケール"),
                new RadianFEditControl("回転"),
                new ReverseEditControl("アンカーマーカー表示"),
                new LineMiterOptionEditControl("線の形"),
                new ColorPatternOptionEditControl("線の塗りつぶし"),
                new ColorPatternModeOptionEditControl("図形の塗りつぶし"),
                new BooleanEditControl("線を下にする"),
                new GraphicsQualityOptionEditControl("品質")
            };
            // Each control's label is the same string as a property name in GetDefaultProperty,
            // and ProcessingImage finds its values by those strings, so renaming one means
            // renaming all three places.
            return editList;//生成したリストを返す
        }

        /// <summary>
        /// プラグインで利用されるプロパティのデフォルト値のリストを取得します。
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            ColorPatternOption ColorNone = new ColorPatternOption();
            // Mode 0 is neither of the fill modes (1 solid, 2 hatch) that ProcessingImage handles,
            // so by default the star is outlined only.
            ColorNone.Mode = 0;
            //プロパティのリストを生成
            IEffectProperty[] propertyList = new IEffectProperty[]{
                new BooleanProperty("有効", true),//プロパティ内容
                new SingleProperty("半径", 50, 2000, 0),
                new SingleProperty("線の太さ", 5, 2000, 0),
                new SingleProperty("不透明度", 100, 100, 0),
                new PointFProperty("アンカーポイント", new PointF(0,0),float.MaxValue,float.MinValue,float.MaxValue,float.MinValue),//因みにfloat.MaxValue（および.MinValue）はfloatの最大値、最小値を読んでいます
                new PointFProperty("位置", new PointF(mediaSize.Width/2,mediaSize.Height/2),float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
                new SizeFProperty("スケール",new SizeF(100,100),float.MaxValue,float.MinValue,float.MaxValue,float.MinValue),
                new RadianFProperty("回転",0,0),
                new BooleanProperty("アンカーマーカー表示", false),
                new LineOptionProperty("線の形",new LineOption()),
                new ColorPatternOptionProperty("線の塗りつぶし",new ColorPatternOption()),
                new ColorPatternOptionProperty("図形の塗りつぶし",ColorNone),
                new BooleanProperty("線を下にする", false),
                new GraphicsQualityOptionProperty("品質",new GraphicsQualityOption())
            };
            // The position default is the media centre, using integer division: a 1280x720 project
            // gives (640, 360).
            return propertyList;//生成したリストを返す
        }

        /// <summary>
        /// プラグインで利用されるプリセットプロパティのキーフレームリストを取得します。
        /// </summary>
        /// <param name="index">プリセットプロパティのインデックス</param>
        /// <param name="propertyName">プリセットプロパティ名(プロパティ設定登録名ではありません)</param>
        /// <returns>キーフレームリスト</returns>
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException("//GetPresetProperty");
        }

        /// <summary>
        /// プラグインが「プリセットプロパティの編集」に対応しているかどうかを取得します。
        /// </summary>
        public bool PresetProperty
        {
            // Presets are not offered, so GetPresetProperty has nothing to return.
            get { return false; }
        }

        /// <summary>
        /// 音声処理を行います。
        /// </summary>
        /// <param name="audio">16bit:2ch 音声ストリーム</param>
        /// <param name="property">「GetDefaultProperty」を元に生成されたプロパティ</param>
        /// <returns>16bit:2ch 音声ストリーム</returns>
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException("//ProcessingAudio");
        }

        /// <summary>
        /// 画像処理を行います。
        /// </summary>
        /// <param name="image">処理前の画像</param>
        /// <param name="property">「GetDefaultProperty」を元に生成されたプロパティ</param>
        /// <returns>処理後の画像</returns>
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // Maps each property name to its index so the values below are found by name, whatever
            // the array order. A repeated name keeps its last index, and a missing name throws
            // KeyNotFoundException at lookup.
            Dictionary<string, int> list = new Dictionary<string, int>();
            // Each cast below assumes the property type given in GetDefaultProperty; a different
            // type under the same name throws InvalidCastException.
            for (int i = 0; i < property.Length; i++) list[property[i].PropertyName] = i;

            /*
             * ここでプロパティパラメータを受け取ります。
             */

            //各プロパティ記録用変数
            bool enabled = ((BooleanProperty)property[list["有効"]]).TypeSafeValue;
            float radius = ((SingleProperty)property[list["半径"]]).TypeSafeValue;
            float loWidth = ((SingleProperty)property[list["線の太さ"]]).TypeSafeValue;
            float opacity = ((SingleProperty)property[list["不透明度"]]).TypeSafeValue;
            float anchorX = ((PointFProperty)property[list["アンカーポイント"]]).X;
            float anchorY = ((PointFProperty)property[list["アンカーポイント"]]).Y;
            float moveX = ((PointFProperty)property[list["位置"]]).X;
            float moveY = ((PointFProperty)property[list["位置"]]).Y;
            float scaleX = ((SizeFProperty)property[list["スケール"]]).Width;
            float scaleY = ((SizeFProperty)property[list["スケール"]]).Height;
            float angle = ((RadianFProperty)property[list["回転"]]).Angle;
            bool anchorEnabled = ((BooleanProperty)property[list["アンカーマーカー表示"]]).TypeSafeValue;
            // dashStyle is a code from 0 to 5 that the switch below handles; the other integers in
            // these option groups are indexes into the name arrays filled by Initialize.
            int dashStyle = ((LineOptionProperty)property[list["線の形"]]).DashStyle;
            int dashCap = ((LineOptionProperty)property[list["線の形"]]).DashCap;
            float dashOffset = ((LineOptionProperty)property[list["線の形"]]).DashOffset;
            int avgdashNum = ((LineOptionProperty)property[list["線の形"]]).AvgDashNum;
            int avgdashLine = ((LineOptionProperty)property[list["線の形"]]).AvgDashLine;
            int avgdashSpace = ((LineOptionProperty)property[list["線の形"]]).AvgDashSpace;
            int lineJoin = ((LineOptionProperty)property[list["線の形"]]).LineJoin;
            float miterLimit = ((LineOptionProperty)property[list["線の形"]]).MiterLimit;
            int penAlignMode = ((LineOptionProperty)property[list["線の形"]]).PenAlignmentMode;
            // Line modes: 0 draws no line, 1 a solid colour, and any other value a hatch pattern
            // chosen by loPatternNo.
            int loPatternMode = ((ColorPatternOptionProperty)property[list["線の塗りつぶし"]]).Mode;
            int loPatternNo = ((ColorPatternOptionProperty)property[list["線の塗りつぶし"]]).PatternNo;
            Color loForeColor = ((ColorPatternOptionProperty)property[list["線の塗りつぶし"]]).ForeColor;
            float loForeTrans = ((ColorPatternOptionProperty)property[list["線の塗りつぶし"]]).ForeTransparency; 
            Color loBackColor = ((ColorPatternOptionProperty)property[list["線の塗りつぶし"]]).BackColor;
            float loBackTrans = ((ColorPatternOptionProperty)property[list["線の塗りつぶし"]]).BackTransparency;
            // Fill modes: 1 is solid and 2 is hatch; any other value draws no fill.
            int hlPatternMode = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).Mode;
            int hlPatternNo = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).PatternNo;
            Color hlForeColor = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).ForeColor;
            float hlForeTrans = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).ForeTransparency; 
            Color hlBackColor = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).BackColor;
            float hlBackTrans = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).BackTransparency;
            int fillMode = ((ColorPatternOptionProperty)property[list["図形の塗りつぶし"]]).FillMode;
            bool lineUnder = ((BooleanProperty)property[list["線を下にする"]]).TypeSafeValue;
            int interMode = ((GraphicsQualityOptionProperty)property[list["品質"]]).InterpolationMode;
            int smoothingMode = ((GraphicsQualityOptionProperty)property[list["品質"]]).SmoothingMode;
            int pixelOffsetMode = ((GraphicsQualityOptionProperty)property[list["品質"]]).PixelOffsetMode;
            int qualityMode = ((GraphicsQualityOptionProperty)property[list["品質"]]).QualityMode;

            //おまじない
            Graphics g = Graphics.FromImage(image);

            //プロパティの精度制御（伝統工芸）
            if (!interModeNameList[interMode].Equals("Invalid"))
            {
                // The name "Invalid" is skipped, so this Graphics keeps its current setting for
                // that mode. Any other name is parsed back to its enum value; for example, an
                // index that lands on "HighQualityBicubic" sets that interpolation.
                g.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[interMode]);
            }
            if (!smoothingModeNameList[smoothingMode].Equals("Invalid"))
            {
                // The four quality settings on g govern how the finished star bitmap is composited
                // onto the target image; they are set even when nothing is drawn.
                g.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[smoothingMode]);
            }
            if (!pixelOffsetNameList[pixelOffsetMode].Equals("Invalid"))
            {
                g.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pixelOffsetMode]);
            }
            if (!compQualityNameList[qualityMode].Equals("Invalid"))
            {
                g.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[qualityMode]);
            }

            //ここから六角形を書くのだじゃ
            if (enabled && radius!=0 && scaleX!=0 && scaleY!=0 && opacity!=0)
            {
                #region GTRO
                //六角形を書くキャンバスを作製
                Bitmap hexaImg = new Bitmap(Math.Max(1, (int)(radius * 2 + loWidth * 4)), Math.Max(1, (int)(radius * 2 + loWidth * 4)));
                // A new Graphics starts with its own defaults, so the same quality settings are
                // applied again here; these control the edges of the star itself.
                Graphics hexGr = Graphics.FromImage(hexaImg);
                if (!interModeNameList[interMode].Equals("Invalid"))
                {
                    hexGr.InterpolationMode = (InterpolationMode)Enum.Parse(typeof(InterpolationMode), interModeNameList[interMode]);
                }
                if (!smoothingModeNameList[smoothingMode].Equals("Invalid"))
                {
                    hexGr.SmoothingMode = (SmoothingMode)Enum.Parse(typeof(SmoothingMode), smoothingModeNameList[smoothingMode]);
                }
                if (!pixelOffsetNameList[pixelOffsetMode].Equals("Invalid"))
                {
                    hexGr.PixelOffsetMode = (PixelOffsetMode)Enum.Parse(typeof(PixelOffsetMode), pixelOffsetNameList[pixelOffsetMode]);
                }
                if (!compQualityNameList[qualityMode].Equals("Invalid"))
                {
                    hexGr.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[qualityMode]);
                }

                // The fill mode decides the overlap: Alternate leaves the central hexagon, where
                // the two triangles overlap, unfilled. Both triangles run in the same angular
                // direction, so Winding fills that hexagon too.
                FillMode fmode = (FillMode)Enum.Parse(typeof(FillMode), fillModeNameList[fillMode]);
                GraphicsPath hPath = new GraphicsPath(fmode);
                // Angles start at -90 degrees, which in screen coordinates (y down) points
                // straight up from the centre.
                hPath.StartFigure();
                //六角形の角度
                double sita = -90.0;
                //六角形の座標
                PointF[] hPoint1 = new PointF[]{
                    //半径とか角度とかで六角形の頂点求めるとかｒもうね……
                    new PointF((float)(loWidth * 2 + radius + radius * Math.Cos(Math.PI / 180 * (sita + 120))),
                               (float)(loWidth * 2 + radius + radius * Math.Sin(Math.PI / 180 * (sita + 120)))),
                    new PointF((float)(loWidth * 2 + radius + radius * Math.Cos(Math.PI / 180 * (sita + 240))),
                               (float)(loWidth * 2 + radius + radius * Math.Sin(Math.PI / 180 * (sita + 240)))),
                    new PointF((float)(loWidth * 2 + radius + radius * Math.Cos(Math.PI / 180 * sita)),
                                (float)(loWidth * 2 + radius + radius * Math.Sin(Math.PI / 180 * sita)))
                };
                // Vertices at 210, 330 and 90 degrees form the inverted triangle. With the same
                // numbers, they are (16.7, 35), (103.3, 35) and (60, 110).
                PointF[] hPoint2 = new PointF[]{
                    new PointF((float)(loWidth * 2 + radius + radius * Math.Cos(Math.PI / 180 * (sita + 300))),
                               (float)(loWidth * 2 + radius + radius * Math.Sin(Math.PI / 180 * (sita + 300)))),
                    new PointF((float)(loWidth * 2 + radius + radius * Math.Cos(Math.PI / 180 * (sita + 60))),
                               (float)(loWidth * 2 + radius + radius * Math.Sin(Math.PI / 180 * (sita + 60)))),
                    new PointF((float)(loWidth * 2 + radius + radius * Math.Cos(Math.PI / 180 * (sita + 180))),
                                (float)(loWidth * 2 + radius + radius * Math.Sin(Math.PI / 180 * (sita + 180))))
                };
                hPath.AddPolygon(hPoint1);
                // Starting a new figure keeps the second triangle a separate closed outline,
                // rather than joining it to the first.
                hPath.StartFigure();
                hPath.AddPolygon(hPoint2);

                //その４４塗りつぶしの色のプロパティ
                if (lineUnder!=true)
                {
                    // When lineUnder is false, the fill is painted before the stroke, so the
                    // stroke lies fully on top.
                    if (hlPatternMode==1)
                    {
                        // Transparency runs from 0 to 100, and multiplying by 255 / 100 maps it to an
                        // alpha from 0 to 255. Example: 50 gives (int)127.5 = 127.
                        SolidBrush brush = new SolidBrush(Color.FromArgb((int)(hlForeTrans * 255 / 100), hlForeColor.R, hlForeColor.G, hlForeColor.B));
                        hexGr.FillPath(brush, hPath);
                        brush.Dispose();
                    }
                    else if (hlPatternMode == 2)
                    {
                        HatchStyle patternHatch = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[hlPatternNo]);
                        HatchBrush brush = new HatchBrush(patternHatch, Color.FromArgb((int)(hlForeTrans * 255 / 100), hlForeColor.R, hlForeColor.G, hlForeColor.B),
                            Color.FromArgb((int)(hlBackTrans * 255 / 100), hlBackColor.R, hlBackColor.G, hlBackColor.B));
                        // Hatch fills use two colours: the fore colour for pattern lines and the
                        // back colour between them, each with its own transparency.
                        hexGr.FillPath(brush, hPath);
                        brush.Dispose();
                    }
                }
                //その３ろく．線を書こうヨ
                if (loWidth != 0 && loPatternMode!=0)
                {
                    Pen hPen;
                    if (loPatternMode == 1)
                    {
                        hPen = new Pen(Color.FromArgb((int)(loForeTrans * 255 / 100), loForeColor.R, loForeColor.G, loForeColor.B), loWidth);
                    }
                    else
                    {
                        HatchStyle patternHatch = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[loPatternNo]);
                        // The pen takes its own internal copy of the brush, so this HatchBrush is
                        // released as soon as the pen is made.
                        HatchBrush brush = new HatchBrush(patternHatch, Color.FromArgb((int)(loForeTrans * 255 / 100), loForeColor.R, loForeColor.G, loForeColor.B),
                            Color.FromArgb((int)(loBackTrans * 255 / 100), loBackColor.R, loBackColor.G, loBackColor.B));
                        // The hatch name comes from patternNameList by loPatternNo, so it follows
                        // the same positional mapping as the quality settings.
                        hPen = new Pen(brush, loWidth);
                        brush.Dispose();
                    }
                    // A dashStyle outside 0 to 5 matches no case and leaves the pen's default
                    // solid style.
                    switch (dashStyle)
                    {
                        case 0:
                            hPen.DashStyle = DashStyle.Solid;
                            break;
                        case 1:
                            hPen.DashStyle = DashStyle.Dash;
                            break;
                        case 2:
                            hPen.DashStyle = DashStyle.Dot;
                            break;
                        case 3:
                            hPen.DashStyle = DashStyle.DashDot;
                            break;
                        case 4:
                            hPen.DashStyle = DashStyle.DashDotDot;
                            break;
                        case 5:
                            hPen.DashStyle = DashStyle.Custom;
                            // rimLength is 6*r*cos(30°) = 3√3·r, the perimeter of one triangle,
                            // since each side is r√3. Radius 50 gives about 259.8.
                            double rimLength = 6 * radius * Math.Cos(Math.PI / 6);
                            //１つのバの対応する1周の長さ：１周の長さの数え方によってわずかな誤差が生じるために、１つのバの長さを求めておき、
                            //これを分割するように長さを求める
                            double oneLength = rimLength / (avgdashNum) / (avgdashLine + avgdashSpace);
                            //dashLength、spaceLengthともに、(長さ)/(線の太さ)で求まる。
                            hPen.DashPattern = new float[] {(float)(oneLength * avgdashLine / loWidth),
                                                                        (float)(oneLength * avgdashSpace / loWidth)};
                            break;
                    }
                    hPen.DashCap = (DashCap)Enum.Parse(typeof(DashCap), dashCapNameList[dashCap]);
                    // DashOffset is also in pen widths, so the pixel offset is divided by loWidth,
                    // and its sign is reversed.
                    hPen.DashOffset = -dashOffset / loWidth;
                    hPen.LineJoin = (LineJoin)Enum.Parse(typeof(LineJoin), lineJoinNameList[lineJoin]);
                    hPen.MiterLimit = miterLimit;
                    hPen.Alignment = (PenAlignment)Enum.Parse(typeof(PenAlignment), penAlignNameList[penAlignMode]);
                    // One pen strokes both triangle figures, so dashes, joins and caps apply to
                    // each outline in the same way.
                    hexGr.DrawPath(hPen, hPath);
                    hPen.Dispose();
                }

                //その３瓶ボディは線の後
                if (lineUnder == true)
                {
                    if (hlPatternMode == 1)
                    {
                        SolidBrush brush = new SolidBrush(Color.FromArgb((int)(hlForeTrans * 255 / 100), hlForeColor.R, hlForeColor.G, hlForeColor.B));
                        hexGr.FillPath(brush, hPath);
                        brush.Dispose();
                    }
                    else if (hlPatternMode == 2)
                    {
                        HatchStyle patternHatch = (HatchStyle)Enum.Parse(typeof(HatchStyle), patternNameList[hlPatternNo]);
                        HatchBrush brush = new HatchBrush(patternHatch, Color.FromArgb((int)(hlForeTrans * 255 / 100), hlForeColor.R, hlForeColor.G, hlForeColor.B),
                            Color.FromArgb((int)(hlBackTrans * 255 / 100), hlBackColor.R, hlBackColor.G, hlBackColor.B));
                        hexGr.FillPath(brush, hPath);
                        brush.Dispose();
                    }
                }
                #endregion
                // The composite transform moves the pivot point (position + anchor) to the origin,
                // scales, rotates, then moves it back to position. A point at move+anchor
                // therefore lands exactly on move.
                g.ResetTransform();

                // Example with anchor (20,0), scale 100 and angle 0: the star centre at move
                // shifts to move-(20,0) and the anchor point lands on the position.
                g.TranslateTransform(-moveX - anchorX, -moveY - anchorY);
                // Scale is in percent: 100 keeps the size, and 50 halves it.
                g.ScaleTransform(scaleX / 100f, scaleY / 100f, MatrixOrder.Append);
                // RotateTransform takes the angle in degrees.
                g.RotateTransform(angle, MatrixOrder.Append);
                g.TranslateTransform(moveX, moveY, MatrixOrder.Append);

                ColorMatrix clMx = new ColorMatrix();
                clMx.Matrix00 = 1;//R
                clMx.Matrix11 = 1;//G
                clMx.Matrix22 = 1;//B
                // Only the alpha column is scaled, from percent. Opacity 50 halves each pixel's
                // existing alpha, so hatch and fill transparency combine with it.
                clMx.Matrix33 = opacity / 100;//α
                clMx.Matrix44 = 1;

                ImageAttributes imgAtr = new ImageAttributes();
                imgAtr.SetColorMatrix(clMx);

                // The canvas is placed centred on the position before the transform applies. With
                // position (320,240) and a 120 px canvas, its corner is at (260,180), using
                // integer halving of the width.
                g.DrawImage(hexaImg, new Rectangle((int)(moveX - hexaImg.Width/2), (int)(moveY - hexaImg.Height/2),
                    hexaImg.Width, hexaImg.Height), 0, 0, hexaImg.Width, hexaImg.Height, GraphicsUnit.Pixel, imgAtr);
                hexaImg.Dispose();
                hexGr.Dispose();
                // hexGr is released after hexaImg here; neither is used after the DrawImage call.
                imgAtr.Dispose();

            }

            //AnchorMarker
            if (enabled)
            {
                //マーカーを書こｗ
                if (anchorEnabled)
                {
                    // A 50x50 crosshair: two concentric circles in white and black, with yellow 5
                    // px lines overlaid by blue 1 px lines through the centre.
                    Bitmap anchorMarker = new Bitmap(50, 50);
                    Graphics anchorGraph = Graphics.FromImage(anchorMarker);
                    Pen yellowLine = new Pen(Color.Yellow, 5.0f);
                    Pen blueLine = new Pen(Color.Blue, 1.0f);
                    anchorGraph.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
                    anchorGraph.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
                    anchorGraph.DrawLine(yellowLine, 0, 25, 50, 25);
                    anchorGraph.DrawLine(yellowLine, 25, 0, 25, 50);
                    anchorGraph.DrawLine(blueLine, 0, 25, 50, 25);
                    anchorGraph.DrawLine(blueLine, 25, 0, 25, 50);
                    // The star's transform is cleared because the marker uses the same pivot but
                    // no scale, so it keeps its 50 px size while following the rotation.
                    g.ResetTransform();
                    g.TranslateTransform(-moveX - anchorX, -moveY - anchorY);
                    g.RotateTransform(angle , MatrixOrder.Append);
                    g.TranslateTransform(moveX, moveY, MatrixOrder.Append);
                    // The marker is centred on move+anchor, which the transform maps onto the
                    // position, so it marks the point that rotation and scaling pivot around.
                    g.DrawImage(anchorMarker,
                        moveX + anchorX - anchorMarker.Width / 2,
                        moveY + anchorY - anchorMarker.Height / 2,
                        anchorMarker.Width, anchorMarker.Height);
                    anchorMarker.Dispose();
                    yellowLine.Dispose();
                    blueLine.Dispose();
                    anchorGraph.Dispose();
                }
            }

            // The incoming bitmap itself has been drawn on and is returned; no copy is made.
            g.Dispose();


            //処理後の画像を返す。
            return image;
        }

        #endregion

        /// <summary>
        /// Has nothing to release: between calls the class keeps only the media size and the enum
        /// name arrays.
        /// </summary>
        public void Dispose()
        {
            
        }


    }
}
