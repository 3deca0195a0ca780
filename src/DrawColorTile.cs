/*
 * Paints a two-tile checkerboard over the incoming image. ProcessingImage builds a 2x2 source
 * bitmap from two ColorPatternOption settings, each a solid or hatch fill. It wraps that bitmap in
 * a TextureBrush using the chosen WrapMode, moves the brush by anchor, scale, rotation and
 * position, fills the whole frame, and can draw an anchor marker on top. Initialize must run
 * before GetDefaultProperty and ProcessingImage, because it fills the enum name lists both of them
 * index. Properties are found by name, so the names in GetControls, GetDefaultProperty and
 * ProcessingImage must match.
 */
using System;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Utils;
using System.Drawing;
using System.Collections.Generic;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Eltenix.SimpleDraw
{
    public class DrawColorTile : IEffect, IDisposable
    {
        /// <summary>
        /// These are the HatchStyle names in the same order ColorPatternOptionEditControl offers
        /// them, so PatternNo indexes this array. It stays null until Initialize runs.
        /// </summary>
        private string[] patterns;
        private string[] wrapModeNameList;
        private string[] compQualityNameList;

        protected Form form;

        #region プロパティ初期化
        public void Initialize(IHost host, MediaInfo info)
        {
            // A selection index is later mapped to a name in these arrays and then parsed back to
            // the enum value.
            patterns = Enum.GetNames(typeof(HatchStyle));
            wrapModeNameList = Enum.GetNames(typeof(WrapMode));
            compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
        }
        #endregion

        #region Pluginname

        public string Category
        {
            get { return "描画"; }
        }

        public string PluginName
        {
            get { return "カラータイル"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.Any; }
        }
        #endregion

        #region GetControls
        /// <summary>
        /// Each editor's name must equal a property name in GetDefaultProperty, since
        /// ProcessingImage looks values up by these strings.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[]
            {
                new BooleanEditControl("有効"),
                new SizeFOrPointFEditControl("タイルサイズ", SoPEditType.TypeSize),
                new ColorPatternOptionEditControl("タイル１の設定"),
                new ColorPatternOptionEditControl("タイル２の設定"),
                new SelectableEditControl("並べ方"),
                
                new SizeFOrPointFEditControl("アンカーポイント",SoPEditType.TypePoint),
                new SizeFOrPointFEditControl("位置",SoPEditType.TypePoint),
                new SizeFOrPointFEditControl("スケール",SoPEditType.TypeSize),
                new RadianFEditControl("回転"),
                new ReverseEditControl("アンカーマーカー表示"),
                new SelectableEditControl("品質")
            };
        }
        #endregion

        #region GetDefaultProperty
        public IEffectProperty[] GetDefaultProperty()
        {
            // Tile 1 defaults to white on blue and tile 2 to black on lime; their other fields
            // keep ColorPatternOption's own defaults.
            ColorPatternOption pattern1 = new ColorPatternOption();
            pattern1.ForeColor = Color.White;
            pattern1.BackColor = Color.Blue;

            ColorPatternOption pattern2 = new ColorPatternOption();
            pattern2.ForeColor = Color.Black;
            pattern2.BackColor = Color.Lime;
            return new IEffectProperty[]
            {
                new BooleanProperty("有効", true),
                new SizeFProperty("タイルサイズ", new SizeF(64,48), 2000, 0, 2000 , 0),
                new ColorPatternOptionProperty("タイル１の設定", pattern1),
                new ColorPatternOptionProperty("タイル２の設定", pattern2),
                new SelectableProperty("並べ方", wrapModeNameList, 0),
                
                new PointFProperty("アンカーポイント", new PointF(0,0) , float.MaxValue , float.MinValue , float.MaxValue , float.MinValue),
                new PointFProperty("位置", new PointF(0,0) , float.MaxValue , float.MinValue , float.MaxValue , float.MinValue),
                new SizeFProperty("スケール", new SizeF(100,100) , float.MaxValue , float.MinValue , float.MaxValue , float.MinValue),
                new RadianFProperty("回転", 0,0),
                new BooleanProperty("アンカーマーカー表示", false),
                new SelectableProperty("品質", compQualityNameList, 0)
            };
        }
        #endregion

        #region プリセット関係
        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException("//GetPresetProperty");
        }

        public bool PresetProperty
        {
            get { return false; }
        }
        #endregion

        #region 音声関係
        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException("//ProcessingAudio");
        }
        #endregion

        #region 処理本体
        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            // This maps name to position so lookups do not depend on property order. If a name
            // appears twice, the last one wins; a missing name throws KeyNotFoundException.
            Dictionary<string, int> nametable = new Dictionary<string, int>();
            for (int i = 0; i < property.Length; i++)
            {
                nametable[property[i].PropertyName] = i;
            }
            // Every value is read before the exec check, so the lookups and casts run even when
            // the effect is disabled.
            bool exec = ((BooleanProperty)property[nametable["有効"]]).TypeSafeValue;
            float tileWidth = ((SizeFProperty)property[nametable["タイルサイズ"]]).Width;
            float tileHeight = ((SizeFProperty)property[nametable["タイルサイズ"]]).Height;

            int mode1 = ((ColorPatternOptionProperty)property[nametable["タイル１の設定"]]).Mode;
            int pat1 = ((ColorPatternOptionProperty)property[nametable["タイル１の設定"]]).PatternNo;
            Color front1 = ((ColorPatternOptionProperty)property[nametable["タイル１の設定"]]).ForeColor;
            float fore1per = ((ColorPatternOptionProperty)property[nametable["タイル１の設定"]]).ForeTransparency;
            Color back1 = ((ColorPatternOptionProperty)property[nametable["タイル１の設定"]]).BackColor;
            float back1per = ((ColorPatternOptionProperty)property[nametable["タイル１の設定"]]).BackTransparency;

            int mode2 = ((ColorPatternOptionProperty)property[nametable["タイル２の設定"]]).Mode;
            int pat2 = ((ColorPatternOptionProperty)property[nametable["タイル２の設定"]]).PatternNo;
            Color front2 = ((ColorPatternOptionProperty)property[nametable["タイル２の設定"]]).ForeColor;
            float fore2per = ((ColorPatternOptionProperty)property[nametable["タイル２の設定"]]).ForeTransparency;
            Color back2 = ((ColorPatternOptionProperty)property[nametable["タイル２の設定"]]).BackColor;
            float back2per = ((ColorPatternOptionProperty)property[nametable["タイル２の設定"]]).BackTransparency;

            // This is an index into wrapModeNameList.
            int wrapMode = ((SelectableProperty)property[nametable["並べ方"]]).TypeSafeValue;

            float ap_x = ((PointFProperty)property[nametable["アンカーポイント"]]).X;
            float ap_y = ((PointFProperty)property[nametable["アンカーポイント"]]).Y;

            float pos_x = ((PointFProperty)property[nametable["位置"]]).X;
            float pos_y = ((PointFProperty)property[nametable["位置"]]).Y;

            float scale_x = ((SizeFProperty)property[nametable["スケール"]]).Width;
            float scale_y = ((SizeFProperty)property[nametable["スケール"]]).Height;

            // RotateTransform below reads this value as degrees.
            float rot_angle = ((RadianFProperty)property[nametable["回転"]]).Angle;

            bool anchormarker = ((BooleanProperty)property[nametable["アンカーマーカー表示"]]).TypeSafeValue;

            int quality = ((SelectableProperty)property[nametable["品質"]]).TypeSafeValue;

            // When the effect is disabled, the image comes back untouched.
            if (exec)
            {
                // The source bitmap is a 2x2 block of tiles: tile 1 on the top-left and
                // bottom-right cells, tile 2 on the other two, so wrapping it yields the
                // checkerboard. Sizes are truncated to int but kept to at least one pixel, since
                // the Bitmap constructor rejects a zero width (a tile size of 0 or below 0.5).
                Bitmap patternSrc = new Bitmap(Math.Max(1, (int)(tileWidth * 2)), Math.Max(1, (int)(tileHeight * 2)));
                {
                    // SourceCopy writes translucent fills as they are instead of blending them. A
                    // cell whose mode is neither 1 nor 2 stays fully transparent.
                    Graphics g = Graphics.FromImage(patternSrc);
                    g.CompositingMode = CompositingMode.SourceCopy;
                    // Mode 1 fills with the foreground color only, so the background color and its
                    // opacity are ignored.
                    if (mode1 == 1)
                    {
                        // Opacity is a percentage 0..100 scaled to alpha 0..255, e.g. 50 * 255 / 100 =
                        // 127.5, truncated to 127. Values above 100 would exceed 255 and make
                        // FromArgb throw.
                        SolidBrush sb = new SolidBrush(Color.FromArgb((int)(fore1per * 255 / 100), front1.R, front1.G, front1.B));
                        // Coordinates stay float while the bitmap size was truncated. For a width
                        // of 10.7 the bitmap is 21 wide, so the second cell, which spans 10.7 to
                        // 21.4, is clipped.
                        g.FillRectangle(sb, 0,0,tileWidth,tileHeight);
                        g.FillRectangle(sb, tileWidth, tileHeight, tileWidth, tileHeight);

                        sb.Dispose();
                    }
                    else if (mode1 == 2)
                    {
                        // A pat1 outside the list throws IndexOutOfRangeException before any hatch
                        // is drawn.
                        HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patterns[pat1]);

                        HatchBrush hb = new HatchBrush(hs
                            ,Color.FromArgb((int)(fore1per * 255 / 100), front1.R, front1.G, front1.B)
                            ,Color.FromArgb((int)(back1per * 255 / 100), back1.R, back1.G, back1.B)
                            );

                        g.FillRectangle(hb, 0,0,tileWidth,tileHeight);
                        g.FillRectangle(hb, tileWidth, tileHeight, tileWidth, tileHeight);
                        hb.Dispose();
                    }

                    // Tile 2 takes the top-right and bottom-left cells, the complement of tile 1.
                    if (mode2 == 1)
                    {

                        SolidBrush sb = new SolidBrush(Color.FromArgb((int)(fore2per * 255 / 100), front2.R, front2.G, front2.B));
                        g.FillRectangle(sb, tileWidth, 0, tileWidth, tileHeight);
                        g.FillRectangle(sb, 0, tileHeight, tileWidth, tileHeight);

                        sb.Dispose();
                    }
                    else if (mode2 == 2)
                    {
                        HatchStyle hs = (HatchStyle)Enum.Parse(typeof(HatchStyle), patterns[pat2]);

                        HatchBrush hb = new HatchBrush(hs
                            , Color.FromArgb((int)(fore2per * 255 / 100), front2.R, front2.G, front2.B)
                            , Color.FromArgb((int)(back2per * 255 / 100), back2.R, back2.G, back2.B)
                            );
                        g.FillRectangle(hb, tileWidth, 0, tileWidth, tileHeight);
                        g.FillRectangle(hb, 0, tileHeight, tileWidth, tileHeight);
                        hb.Dispose();
                    }
                    g.Dispose();
                }

                // The selected index becomes a name, and the name becomes a WrapMode.
                WrapMode wm = (WrapMode)Enum.Parse(typeof(WrapMode), wrapModeNameList[wrapMode]);

                TextureBrush txtbrush = new TextureBrush(patternSrc, wm);

                //パターンブラシ用マトリックスの作成
                txtbrush.TranslateTransform(-ap_x, -ap_y, MatrixOrder.Append);
                // Percent becomes a factor, so 100 becomes 1 and 50 becomes 0.5.
                txtbrush.ScaleTransform(scale_x / 100, scale_y / 100, MatrixOrder.Append);
                txtbrush.RotateTransform(rot_angle, MatrixOrder.Append);
                txtbrush.TranslateTransform(pos_x, pos_y, MatrixOrder.Append);

                //塗りつぶし
                Graphics imageG = Graphics.FromImage(image);
                // Assigning CompositingQuality.Invalid would throw, so that choice keeps the
                // default.
                if (!compQualityNameList[quality].Equals("Invalid")) {
                    imageG.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[quality]);
                }
                // The brush covers the whole frame and, under the default SourceOver mode, blends
                // over the existing pixels; transparent cells show the image through.
                imageG.FillRectangle(txtbrush, 0, 0, image.Width, image.Height);

                // These are disposed only after FillRectangle has finished with them.
                patternSrc.Dispose();
                txtbrush.Dispose();

                //アンカーマーカー
                if (anchormarker)
                {
                    // The marker is a 50 by 50 crosshair with a ring centered at (25,25); a
                    // 1-pixel blue line is drawn over a 5-pixel yellow one.
                    Bitmap am = new Bitmap(50, 50);
                    Graphics amg = Graphics.FromImage(am);
                    Pen yPen = new Pen(Color.Yellow, 5);
                    Pen bPen = new Pen(Color.Blue, 1);
                    amg.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
                    amg.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
                    amg.DrawLine(yPen, 0, 25, 50, 25);
                    amg.DrawLine(yPen, 25, 0, 25, 50);
                    amg.DrawLine(bPen, 0, 25, 50, 25);
                    amg.DrawLine(bPen, 25, 0, 25, 50);

                    // This transform rotates the marker about the point where it lands. With pos
                    // (100,50) and anchor (10,0), the marker is drawn at (85,25), so its center
                    // (110,50) shifts to the origin, rotates, and lands at (100,50). That is where
                    // the brush places the anchor.
                    imageG.ResetTransform();
                    imageG.TranslateTransform(-pos_x-ap_x, -pos_y-ap_y);
                    imageG.RotateTransform(rot_angle, MatrixOrder.Append);
                    imageG.TranslateTransform(pos_x, pos_y, MatrixOrder.Append);

                    // am.Width / 2 is integer division, giving 25, so the marker's center sits on
                    // pos + anchor before the transform.
                    imageG.DrawImage(am, pos_x + ap_x - am.Width / 2, pos_y + ap_y - am.Height / 2, am.Width, am.Height);

                    am.Dispose();
                    yPen.Dispose();
                    bPen.Dispose();
                    amg.Dispose();

                }

                // This is released last because the marker is drawn through it.
                imageG.Dispose();

            }
            
            // The input bitmap is drawn on in place and the same instance is returned.
            return image;
            
        }
        #endregion

        #region Dispose
        /// <summary>
        /// No resources are held between calls; ProcessingImage disposes its own bitmaps, brushes,
        /// pens and Graphics.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
