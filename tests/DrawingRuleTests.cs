/*
 * Tests the behaviour the drawing effects share: disabling, zero sizes, fill modes, stroke order,
 * evenly spread dashes, sub-pixel sizes and invalid quality settings, plus details of single
 * effects. Each test builds an effect session from NAME=VALUE settings through the example host's
 * editor wiring and renders a frame. It then checks chosen pixels, or counts the starts of drawn
 * runs along a sampled path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Example;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using Xunit;
using static Tests.Pixels;

namespace Tests
{
    // The rules the effects rest on.
    public class DrawingRuleTests
    {
        // A red 100x100 rectangle with the anchor marker on, on a 200x200 frame.
        static Bitmap MarkedRectangle(params string[] settings) =>
            Session("DrawRectangle", 200, 200, new[] { "アンカーマーカー表示=true", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red" }.Concat(settings).ToArray())
                .Render(new Bitmap(200, 200), 0);

        [Fact]
        public void DisabledLeavesTheFrameUntouched()
        {
            // Every one of the 40,000 pixels of the 200x200 frame must be untouched when the
            // effect is off, the marker included.
            Bitmap result = MarkedRectangle("有効=false");
            Assert.All(Enumerable.Range(0, 200).SelectMany(x => Enumerable.Range(0, 200).Select(y => result.GetPixel(x, y))), AssertUntouched);
        }

        [Theory]
        [InlineData("サイズ=0,0")]
        [InlineData("スケール=0,0")]
        [InlineData("不透明度=0")]
        public void ZeroSizeScaleOrOpacitySkipsTheShapeButNotTheMarker(string setting)
        {
            // This baseline check first shows that (70,130) is red with the shape drawn, so the
            // untouched result below comes from the setting. (120,99) must still be yellow, so the
            // marker is drawn regardless.
            AssertNear(Color.Red, MarkedRectangle().GetPixel(70, 130));
            Bitmap result = MarkedRectangle(setting);
            AssertUntouched(result.GetPixel(70, 130));
            AssertNear(Color.Yellow, result.GetPixel(120, 99));
        }

        // What a 60x60 rectangle with a 10 wide stroke shows in a region: its part drawn red on blue
        // by the given mode, the other part drawn green.
        static string[] Kinds(string part, int mode, Rectangle region)
        {
            // The other part is filled lime, so it never counts as fore or back. Each sampled
            // pixel is classed as none (alpha 0), fore (near red), back (near blue) or other, and
            // the distinct classes are sorted so that mode 2 yields 'back,fore'.
            string other = part == "線の塗りつぶし" ? "図形の塗りつぶし" : "線の塗りつぶし";
            Bitmap result = Draw("DrawRectangle", "サイズ=60,60", "線の太さ=10", part + "/塗りつぶし=" + mode, part + "/前景色=Red", part + "/背景色=Blue",
                other + "/塗りつぶし=1", other + "/前景色=Lime");
            return Enumerable.Range(region.Left, region.Width).SelectMany(x => Enumerable.Range(region.Top, region.Height).Select(y => result.GetPixel(x, y)))
                .Select(colour => colour.A == 0 ? "none" : Near(Color.Red, colour) ? "fore" : Near(Color.Blue, colour) ? "back" : "other")
                .Distinct().OrderBy(kind => kind).ToArray();
        }

        [Theory]
        [InlineData("図形の塗りつぶし", 0, "none")]
        [InlineData("図形の塗りつぶし", 1, "fore")]
        [InlineData("図形の塗りつぶし", 2, "back,fore")]
        [InlineData("線の塗りつぶし", 0, "none")]
        [InlineData("線の塗りつぶし", 1, "fore")]
        [InlineData("線の塗りつぶし", 2, "back,fore")]
        public void FillModesDrawNothingAColourOrAHatch(string part, int mode, string kinds)
        {
            // The inside, clear of the stroke; or the stroke's outer half on the left edge.
            Rectangle region = part == "図形の塗りつぶし" ? new Rectangle(30, 30, 40, 40) : new Rectangle(16, 30, 3, 40);
            // For the fill, the 40x40 square from (30,30) lies inside the stroke. For the stroke,
            // x 16 to 18 lies in the outer half of the left edge: that edge is at x=20 and the 10
            // wide stroke spans about 15 to 25.
            Assert.Equal(kinds, string.Join(",", Kinds(part, mode, region)));
        }

        [Theory]
        [InlineData("false", "Blue")]
        [InlineData("true", "Red")]
        public void StrokeUnderneathHasItsInnerHalfCoveredByTheFill(string under, string inner)
        {
            Bitmap result = Draw("DrawRectangle", "サイズ=60,60", "線の太さ=10", "線を下にする=" + under, "線の塗りつぶし/前景色=Blue", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red");
            // x=23 is in the stroke's inner half: it is blue with the stroke on top and red when
            // the fill covers it. x=17, in the outer half, is blue either way.
            AssertNear(Color.FromName(inner), result.GetPixel(23, 50));
            AssertNear(Color.Blue, result.GetPixel(17, 50));
        }

        [Fact]
        public void EvenDashSpreadsTheDashCountOverTheOutline()
        {
            Bitmap result = Draw("DrawRectangle", "サイズ=60,60", "線の太さ=4", "線の形/線の形=5", "線の形/均等破線数=4", "線の形/線の比率=1", "線の形/空白の比率=1");
            // The outline runs clockwise from the top-left corner (20, 20) to (79, 79).
            Point[] outline = Enumerable.Range(20, 59).Select(x => new Point(x, 20))
                .Concat(Enumerable.Range(20, 59).Select(y => new Point(79, y)))
                .Concat(Enumerable.Range(21, 59).Reverse().Select(x => new Point(x, 79)))
                .Concat(Enumerable.Range(21, 59).Reverse().Select(y => new Point(20, y))).ToArray();
            // The outline is 4 x 59 = 236 pixels, and a pixel counts as drawn above alpha 128. The
            // count is of dash starts, meaning drawn pixels whose predecessor (wrapping from the
            // last pixel to the first) is not drawn, and it must equal the four requested dashes.
            bool[] drawn = outline.Select(point => result.GetPixel(point.X, point.Y).A > 128).ToArray();
            Assert.Equal(4, Enumerable.Range(0, drawn.Length).Count(i => drawn[i] && !drawn[(i + drawn.Length - 1) % drawn.Length]));
        }

        [Theory]
        [InlineData("360")]
        [InlineData("-360")]
        public void ArcEvenDashCountsWholeTurnsEitherWay(string sweep)
        {
            Bitmap result = Draw("DrawArc", "サイズ=60,60", "描画角度=" + sweep, "円弧のみ=true", "線の太さ=4", "線の形/線の形=5", "線の形/均等破線数=4", "線の形/線の比率=1", "線の形/空白の比率=1");
            // Takes one sample per degree on the radius-30 circle around (50,50) and counts dash
            // starts cyclically, as the rectangle test does. A full clockwise sweep and a full
            // anticlockwise sweep must both give exactly four.
            bool[] drawn = Enumerable.Range(0, 360).Select(degree => result.GetPixel(50 + (int)Math.Round(30 * Math.Cos(degree * Math.PI / 180)), 50 + (int)Math.Round(30 * Math.Sin(degree * Math.PI / 180))).A > 128).ToArray();
            Assert.Equal(4, Enumerable.Range(0, drawn.Length).Count(i => drawn[i] && !drawn[(i + drawn.Length - 1) % drawn.Length]));
        }

        // Sizes that truncate to a zero-pixel work bitmap.
        [Theory]
        [InlineData("DrawArc", "サイズ=0.5,0.5 線の太さ=0")]
        [InlineData("DrawColorTile", "タイルサイズ=0,48")]
        [InlineData("DrawEllipse", "サイズ=0.5,0.5 線の太さ=0")]
        [InlineData("DrawHexagram", "半径=0.2 線の太さ=0")]
        [InlineData("DrawLine", "ベクトル=0.1,0.1 太さ=0.1")]
        [InlineData("DrawMesh", "メッシュ間隔=0,0")]
        [InlineData("DrawPolygon", "半径=0.2 線の太さ=0")]
        [InlineData("DrawRectangle", "サイズ=0.5,0.5 線の太さ=0")]
        [InlineData("DrawPentagram", "半径=0.3 線の太さ=0")]
        public void SizesUnderOnePixelStillRenderTheFrame(string effect, string settings)
        {
            // Each space-separated pair becomes two settings. Pixel (0,0) lies outside these tiny
            // shapes and must stay untouched, which shows the render completes and returns the
            // frame.
            AssertUntouched(Draw(effect, settings.Split(' ')).GetPixel(0, 0));
        }

        [Fact]
        public void InvalidQualityKeepsTheGraphicsDefault()
        {
            // For each quality setting, the value given is the position of the name 'Invalid'
            // among that enum's names. The polygon must still be drawn red at its centre.
            string[] invalid = new[] { ("補間方法", typeof(InterpolationMode)), ("スムージング", typeof(SmoothingMode)), ("PixelOffset", typeof(PixelOffsetMode)), ("品質", typeof(CompositingQuality)) }
                .Select(quality => "品質/" + quality.Item1 + "=" + Array.IndexOf(Enum.GetNames(quality.Item2), "Invalid")).ToArray();
            Bitmap result = Draw("DrawPolygon", invalid.Concat(new[] { "半径=40", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red" }).ToArray());
            AssertNear(Color.Red, result.GetPixel(50, 50));
            // Smoothing stays off, as a new Graphics has it, so no edge pixel is part-covered.
            Assert.DoesNotContain(Enumerable.Range(0, 100).SelectMany(x => Enumerable.Range(0, 100).Select(y => result.GetPixel(x, y).A)), alpha => alpha > 8 && alpha < 247);
        }

        [Fact]
        public void AlphaChannelInvertedShowsAlphaAsInverseGrey()
        {
            // Inversion complements the grey. The plain test expects black, grey 100 and white at
            // these points, so here they are white, 255 - 100 = 155, and black.
            Bitmap result = Session("AlphaChannel", 100, 100, "反転=true").Render(AlphaSteps(), 0);
            AssertNear(Color.White, result.GetPixel(20, 50));
            AssertNear(Color.FromArgb(155, 155, 155), result.GetPixel(55, 50));
            AssertNear(Color.Black, result.GetPixel(85, 50));
        }

        [Fact]
        public void ColorTilePutsTileOneTopLeftAndBottomRight()
        {
            // With 40-pixel tiles, (10,10) and (50,50) fall in cells where the tile index is the
            // same on both axes, which hold tile one; (50,10) and (10,50) fall in the mixed cells,
            // which hold tile two.
            Bitmap result = Draw("DrawColorTile", "タイルサイズ=40,40", "タイル１の設定/前景色=Red", "タイル２の設定/前景色=Blue");
            AssertNear(Color.Red, result.GetPixel(10, 10));
            AssertNear(Color.Red, result.GetPixel(50, 50));
            AssertNear(Color.Blue, result.GetPixel(50, 10));
            AssertNear(Color.Blue, result.GetPixel(10, 50));
        }

        // A timeline whose frame N is a shade of red, 40 x N.
        class ShadedTimeline : ITimeline
        {
            /// <summary>
            /// The index is not checked: 40 x index exceeds 255 from index 7 on, where
            /// Color.FromArgb throws, so only frames 0 to 6 can be read. useEffect is ignored.
            /// </summary>
            public TimelineFrame GetImage(int index, bool useEffect)
            {
                Bitmap image = new Bitmap(4, 4);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.FromArgb(40 * index, 0, 0));
                }
                return new TimelineFrame(image);
            }
        }

        [Theory]
        [InlineData(0, 3)]
        [InlineData(2, 1)]
        public void ImageTileReadsTheTimelinesFrameOrTheOneBeforeTheSpecified(int specified, int read)
        {
            EffectSession session = Session("DrawImageTile", 100, 100, "指定フレーム=" + specified);
            // The keyframe is set directly on the editor rather than through Apply, whose deep
            // copy by serialization cannot take this non-serializable timeline. The keyframe's
            // Frame is left at 0.
            session.FindEditor("イメージ").SetKeyFrames(new[] { new KeyFrame { Property = new TimelineProperty("イメージ", session) { Timeline = new ShadedTimeline() } } });
            // The frame is rendered at 3. With 指定フレーム=0 the tile shows timeline frame 3, red 120;
            // with 2 it shows frame 1, red 40.
            AssertNear(Color.FromArgb(40 * read, 0, 0), session.Render(new Bitmap(100, 100), 3).GetPixel(50, 50));
        }

        [Theory]
        [InlineData("4,0", 40, 25)]
        [InlineData("4,2", 25, 40)]
        public void MeshDividesTheFrameOnlyWhenBothCountsAreSet(string division, int lineX, int clearX)
        {
            Bitmap result = Draw("DrawMesh", "メッシュ間隔=40,40", "アイテム分割=" + division, "線の色=Red", "線の太さ=2");
            // With 40-pixel spacing a line falls at x=40. Dividing by 4,2 instead splits the
            // 100-pixel frame into quarters, so a line falls at x=25 and none at x=40.
            AssertNear(Color.Red, result.GetPixel(lineX, 10));
            AssertUntouched(result.GetPixel(clearX, 10));
        }

        /// <summary>
        /// Returns the pixel at that angle and radius around (50,50), rounded. y grows downward, so
        /// -90 degrees is straight up.
        /// </summary>
        static Color At(Bitmap image, double degrees, double radius) =>
            image.GetPixel((int)Math.Round(50 + radius * Math.Cos(degrees * Math.PI / 180)), (int)Math.Round(50 + radius * Math.Sin(degrees * Math.PI / 180)));

        [Fact]
        public void PolygonCornerCountGivesItsCorners()
        {
            Bitmap result = Draw("DrawPolygon", "角数=5", "半径=40", "線の塗りつぶし/塗りつぶし=0", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red");
            for (int corner = 0; corner < 5; corner++)
            {
                // Corners lie at -90 + 72k degrees. The edge between two corners at radius 40
                // passes 40 x cos 36° ≈ 32.4 from the centre, so radius 36 is inside the shape at
                // a corner and outside it halfway between corners.
                AssertNear(Color.Red, At(result, -90 + 72 * corner, 36));
                AssertUntouched(At(result, -90 + 72 * corner + 36, 36));
            }
        }

        [Theory]
        [InlineData("false", true)]
        [InlineData("true", false)]
        public void ArcOnlyLeavesOutTheRadii(string arcOnly, bool radii)
        {
            Bitmap result = Draw("DrawArc", "サイズ=60,60", "円弧のみ=" + arcOnly, "線の塗りつぶし/前景色=Red");
            // (80,50) lies on the arc in both cases, while (50,35) and (50,65) are red only when
            // the radii are drawn.
            AssertNear(Color.Red, result.GetPixel(80, 50));
            Assert.Equal(radii, Near(Color.Red, result.GetPixel(50, 35)));
            Assert.Equal(radii, Near(Color.Red, result.GetPixel(50, 65)));
        }

        [Fact]
        public void CrossOffsetsMoveTheLines()
        {
            Bitmap result = Draw("DrawCross", "線の太さ=4", "縦線オフセット(%)=50", "横線オフセット(%)=-50", "線の塗りつぶし/前景色=Red");
            // The vertical line is found at x=62 rather than the centre x=50, and the horizontal
            // line at y=37 rather than y=50, so each offset moves its line away from the centre.
            AssertNear(Color.Red, result.GetPixel(62, 70));
            AssertUntouched(result.GetPixel(50, 70));
            AssertNear(Color.Red, result.GetPixel(30, 37));
            AssertUntouched(result.GetPixel(30, 50));
        }
    }
}
