/*
 * Draws a line mesh over each video frame as a host effect. ProcessingImage finds each edited
 * value by property name and draws one mesh tile into a temporary bitmap: either a single cross
 * sized by the spacing, or a whole-frame grid split into cells. It wraps the tile in a
 * TextureBrush, positions the brush with anchor, scale, rotation and position transforms, and
 * fills the frame with it. An optional anchor marker follows, and the same bitmap is returned with
 * the drawing applied in place.
 */
using System;
using System.Collections.Generic;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Eltenix.SimpleDraw
{
    public class DrawMesh : IEffect
    {

        protected Form form;

        public void Initialize(IHost host, MediaInfo info)
        {}

        public string Category
        {
            get { return "描画"; }
        }

        public string PluginName
        {
            get { return "メッシュ"; }
        }

        public MediaType CorrespondingType
        {
            get { return MediaType.SimpleVideo; }
        }
        
        /// <summary>
        /// Each of these 13 control names must equal a property name in GetDefaultProperty, because
        /// ProcessingImage looks values up by name, not by position.
        /// </summary>
        public IPropertyEditControl[] GetControls()
        {
            return new IPropertyEditControl[] {
                new ReverseEditControl( "表示"),
                new SizeFOrPointFEditControl("メッシュ間隔", SoPEditType.SizePoint),
                new SizeOrPointEditControl("アイテム分割",SoPEditType.SizePoint),
                new Int32EditControl("線の太さ"),
                new SelectableEditControl("線の形"),
                new ColorEditControl("線の色"),
                new SingleEditControl("線の不透明度"),
                new SingleEditControl("破線の単位長"),
                new SizeFOrPointFEditControl("アンカーポイント",SoPEditType.Point),
                new SizeFOrPointFEditControl("位置",SoPEditType.Point),
                new SizeFOrPointFEditControl("スケール",SoPEditType.SizePoint),
                new RadianFEditControl("回転"),
                new ReverseEditControl("アンカーマーカー表示")
            };
        }

        /// <summary>
        /// "アイテム分割" starts at 0×0, which selects the spacing mode in ProcessingImage. "スケール" starts
        /// at 100×100 because it is read as a percentage. The two "線の形" choices have indexes 0 and
        /// 1, matching the line-type switch.
        /// </summary>
        public IEffectProperty[] GetDefaultProperty()
        {
            return new IEffectProperty[]{
                new BooleanProperty("表示",true),
                new SizeFProperty("メッシュ間隔", new SizeF(50,50),2000,0,2000,0),
                new SizeProperty("アイテム分割",new Size(0,0),500,0,500,0),
                new Int32Property ("線の太さ",1,100,1),
                new SelectableProperty("線の形",new string[] { "実線", "破線" },0),
                new ColorProperty("線の色",Color.White),
                new SingleProperty ("線の不透明度",100,100,0),
                new SingleProperty ("破線の単位長",10,100,2),
                new PointFProperty ("アンカーポイント",new PointF(0,0),float.MaxValue,float.MinValue,float.MaxValue,float.MinValue),
                new PointFProperty ("位置",new PointF(0,0),float.MaxValue,float.MinValue,float.MaxValue,float.MinValue),
                new SizeFProperty ("スケール",new SizeF(100,100),float.MaxValue,float.MinValue,float.MaxValue,float.MinValue),
               new RadianFProperty ("回転",0,0),
                new BooleanProperty("アンカーマーカー表示",false)
            };
        }

        public KeyFrame[] GetPresetProperty(int index, string propertyName)
        {
            throw new NotImplementedException("//GetPresetProperty");
        }

        public bool PresetProperty
        {
            get { return false; }
        }

        public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property)
        {
            throw new NotImplementedException("//ProcessingAudio");
        }

        public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property)
        {
            //Propをそろえる
            Dictionary<String, int> prd = new Dictionary<string, int>();
            // With a duplicate name the last index wins. A name absent from the array makes the
            // lookups below throw KeyNotFoundException.
            for (int i = 0; i < property.Length; i++)
            {
                prd[property[i].PropertyName] = i;
            }

            //Prop読み取り
            bool Visible = ((BooleanProperty)property[prd["表示"]]).TypeSafeValue;
            float spW = ((SizeFProperty)property[prd["メッシュ間隔"]]).Width;
            float spH = ((SizeFProperty)property[prd["メッシュ間隔"]]).Height;
            int divW = ((SizeProperty)property[prd["アイテム分割"]]).Width;
            int divH = ((SizeProperty)property[prd["アイテム分割"]]).Height;
            int thick = ((Int32Property)property[prd["線の太さ"]]).TypeSafeValue;
            int linetype = ((SelectableProperty)property[prd["線の形"]]).TypeSafeValue;
            Color lineColor = ((ColorProperty)property[prd["線の色"]]).TypeSafeValue;
            Single lineOpacity = ((SingleProperty)property[prd["線の不透明度"]]).TypeSafeValue;
            Single dasLength = ((SingleProperty)property[prd["破線の単位長"]]).TypeSafeValue;
            Single anchorX = ((PointFProperty)property[prd["アンカーポイント"]]).X;
            Single anchorY = ((PointFProperty)property[prd["アンカーポイント"]]).Y;
            Single Xpos = ((PointFProperty)property[prd["位置"]]).X;
            Single Ypos = ((PointFProperty)property[prd["位置"]]).Y;
            Single scaleX = ((SizeFProperty)property[prd["スケール"]]).Width;
            Single scaleY = ((SizeFProperty)property[prd["スケール"]]).Height;
            Single rotation = ((RadianFProperty)property[prd["回転"]]).Angle;
            Boolean amVisible = ((BooleanProperty)property[prd["アンカーマーカー表示"]]).TypeSafeValue;

            //Graphics
            if (Visible)
            {
                Graphics GFX = Graphics.FromImage(image);
                // Opacity is a percentage turned into an alpha byte: 100 gives 255, and 50 gives
                // 127 after truncating 127.5.
                Pen pen = new Pen(
                    Color.FromArgb(
                            (int)(lineOpacity * 255 / 100),
                            lineColor.R, lineColor.G, lineColor.B),
                        thick);

                // Any index other than 0 or 1 leaves the pen's default solid style.
                switch (linetype)
                {
                    case 0:pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid; break;
                    // GDI+ dash entries are multiples of the pen width, so dividing by thick keeps
                    // lengths in pixels. Unit 10 at thickness 2 gives {2.5, 2.5}: a 5 px dash plus
                    // a 5 px gap, which together span the unit length.
                    case 1:pen.DashStyle = DashStyle.Custom;pen.DashPattern = new float[] { dasLength/2/thick, dasLength/2/thick }; break;
                }
                
                TextureBrush tb;
                // If either division count is zero, the per-cell spacing mode is used; the
                // division mode needs both counts non-zero.
                if (divW == 0 | divH == 0)
                {
                    //アイテムサイズ指定モード

                    Bitmap itemMesh = new Bitmap(Math.Max(1, (int)(spW)), Math.Max(1, (int)(spH)));
                    // The cell was sized from the spacing truncated to whole pixels, with a
                    // minimum of 1. Spacing 0 still gives a 1×1 tile, and 50.7 gives 50 px while
                    // the lines use the unrounded half spacing.
                    Graphics IG = Graphics.FromImage(itemMesh);

                    // The dash phase is measured from the crossing at the cell centre rather than
                    // from the cell edge. Spacing 50, unit 10 and thickness 1 give -22.5; the
                    // horizontal line gets its own offset from the width.
                    pen.DashOffset = ( - spH/2 + dasLength/4) / thick;
                    IG.DrawLine(pen, spW / 2, 0, spW / 2, spH);
                    pen.DashOffset = ( - spW/2 + dasLength/4) / thick;
                    IG.DrawLine(pen, 0, spH / 2, spW, spH / 2);
                    
                    tb = new TextureBrush(itemMesh);
                    itemMesh.Dispose();
                    IG.Dispose();

                    // Appended transforms apply in order: shift so the cell-centre crossing, moved
                    // by the anchor, sits on the origin; scale by percent/100; rotate; move to the
                    // position. With anchor 0, spacing 50 and position (100,100) at scale 100, a
                    // crossing lands on (100,100).
                    tb.TranslateTransform( -anchorX -spW/2, -anchorY -spH/2, MatrixOrder.Append);
                    tb.ScaleTransform(scaleX / 100, scaleY / 100, MatrixOrder.Append);
                    tb.RotateTransform(rotation, MatrixOrder.Append);
                    tb.TranslateTransform(Xpos, Ypos, MatrixOrder.Append);
                }
                else
                {
                    //アイテム分割指定モード
                    Bitmap itemMesh = new Bitmap(image.Width, image.Height);
                    Graphics IG = Graphics.FromImage(itemMesh);

                    // The border is inset by half the thickness so the whole stroke stays inside
                    // the bitmap; at thickness 2 the left edge spans x 0 to 2.
                    IG.DrawRectangle(pen, thick / 2f, thick / 2f, image.Width - thick, image.Height - thick);

                    // Draws divW − 1 inner lines, none when divW is 1. Width 640, thickness 2 and
                    // divW 4 give x = 1 + 159.5·i, that is 160.5, 320 and 479.5.
                    for (int i = 1; i < divW; i++)
                    {
                        float x = thick / 2f + (float)(image.Width - thick) / divW * i;
                        IG.DrawLine(pen, x, 0, x, image.Height);
                    }

                    for (int i = 1; i < divH; i++)
                    {
                        float y = thick / 2f + (float)(image.Height - thick) / divH * i;
                        IG.DrawLine(pen, 0, y, image.Width, y);
                    }

                    tb = new TextureBrush(itemMesh);
                    itemMesh.Dispose();
                    IG.Dispose();

                    // There is no half-cell shift here, so the tile's top-left corner, offset by
                    // the anchor, lands on the position.
                    tb.TranslateTransform( - anchorX, -anchorY, MatrixOrder.Append);
                    tb.ScaleTransform(scaleX / 100, scaleY / 100, MatrixOrder.Append);
                    tb.RotateTransform(rotation, MatrixOrder.Append);
                    tb.TranslateTransform(Xpos, Ypos, MatrixOrder.Append);
                }
                // The frame shows through wherever the tile has no lines.
                GFX.FillRectangle(tb, 0, 0, image.Width, image.Height);
                tb.Dispose();


                // The cross is drawn twice, a 1 px blue stroke over a 5 px yellow one, so it stays
                // visible on light or dark footage.
                if (amVisible)
                {
                    Bitmap aMarker = new Bitmap(50, 50);
                    Graphics markerG = Graphics.FromImage(aMarker);
                    Pen markerOuter = new Pen(Color.Yellow, 5f);
                    Pen markerInner = new Pen(Color.Blue, 1f);

                    markerG.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
                    markerG.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
                    markerG.DrawLine(markerOuter, 0, 25, 50, 25);
                    markerG.DrawLine(markerOuter, 25, 0, 25, 50);
                    markerG.DrawLine(markerInner, 0, 25, 50, 25);
                    markerG.DrawLine(markerInner, 25, 0, 25, 50);

                    // The marker is drawn centred at position plus anchor, and this translate,
                    // rotate, translate sequence maps that point to the position itself. Scale is
                    // not applied, so the marker stays 50 px.
                    GFX.ResetTransform();
                    GFX.TranslateTransform(-Xpos - anchorX, -Ypos - anchorY);
                    GFX.RotateTransform(rotation, MatrixOrder.Append);
                    GFX.TranslateTransform(Xpos, Ypos, MatrixOrder.Append);
                    GFX.DrawImage(aMarker, Xpos + anchorX - aMarker.Width / 2, Ypos + anchorY - aMarker.Height / 2, aMarker.Width, aMarker.Height);

                    aMarker.Dispose();
                    markerOuter.Dispose();
                    markerInner.Dispose();
                    markerG.Dispose();
                }
                pen.Dispose();
                GFX.Dispose();
            }

            // The input bitmap itself is returned, unchanged when "表示" is false.
            return image;

        }

        public void Dispose()
        {}
    }
}
