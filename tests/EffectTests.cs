/*
 * A smoke test for each effect. Each renders with a few settings through the example host's
 * session and checks a pixel the effect must colour and one it must leave alone, or, for
 * AlphaChannel, three grey levels.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using static Tests.Pixels;

namespace Tests
{
    // Each effect run through the example host's wiring.
    public class EffectTests
    {
        [Fact]
        public void AlphaChannelShowsAlphaAsGrey()
        {
            // Alpha is shown as grey, so the three sampled points come out black, grey 100 and
            // white.
            Bitmap result = Session("AlphaChannel", 100, 100).Render(AlphaSteps(), 0);
            AssertNear(Color.Black, result.GetPixel(20, 50));
            AssertNear(Color.FromArgb(100, 100, 100), result.GetPixel(55, 50));
            AssertNear(Color.White, result.GetPixel(85, 50));
        }

        [Fact]
        public void DrawArcFillsTheRightHalf()
        {
            Bitmap result = Draw("DrawArc", "サイズ=60,60", "線の塗りつぶし/塗りつぶし=0", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red");
            AssertNear(Color.Red, result.GetPixel(65, 50));
            AssertUntouched(result.GetPixel(35, 50));
        }

        [Fact]
        public void DrawColorTileFillsTileOneCells()
        {
            // Tile two's fill is off, so its cells stay untouched while tile one's cells are red.
            Bitmap result = Draw("DrawColorTile", "タイルサイズ=40,40", "タイル１の設定/前景色=Red", "タイル２の設定/塗りつぶし=0");
            AssertNear(Color.Red, result.GetPixel(10, 10));
            AssertUntouched(result.GetPixel(50, 10));
        }

        [Fact]
        public void DrawCrossDrawsTwoLinesThroughThePosition()
        {
            Bitmap result = Draw("DrawCross", "線の塗りつぶし/前景色=Red");
            AssertNear(Color.Red, result.GetPixel(70, 50));
            AssertNear(Color.Red, result.GetPixel(50, 30));
            AssertUntouched(result.GetPixel(60, 60));
        }

        [Fact]
        public void DrawEllipseFillsItsInside()
        {
            // (50,20) is the top of the 60x60 ellipse, where the blue stroke runs. (25,25) is
            // about 35.4 from the centre, beyond the radius of 30, so it lies outside the curve in
            // a corner of the bounding square.
            Bitmap result = Draw("DrawEllipse", "サイズ=60,60", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red", "線の塗りつぶし/前景色=Blue");
            AssertNear(Color.Red, result.GetPixel(50, 50));
            AssertNear(Color.Blue, result.GetPixel(50, 20));
            AssertUntouched(result.GetPixel(25, 25));
        }

        [Fact]
        public void DrawHexagramFillsItsStar()
        {
            Bitmap result = Draw("DrawHexagram", "半径=40", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red", "線の塗りつぶし/塗りつぶし=0");
            AssertNear(Color.Red, result.GetPixel(50, 50));
            AssertNear(Color.Red, result.GetPixel(50, 15));
            AssertUntouched(result.GetPixel(30, 15));
        }

        [Fact]
        public void DrawImageTileTilesTheImageFile()
        {
            // The tile is a 10x10 PNG whose left five columns are red, saved under a random
            // temporary name. The setting passes its path to Apply, and the file is deleted only
            // after Draw has rendered.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            using (Bitmap tile = new Bitmap(10, 10))
            {
                using (Graphics graphics = Graphics.FromImage(tile))
                {
                    graphics.FillRectangle(Brushes.Red, 0, 0, 5, 10);
                }
                tile.Save(file, ImageFormat.Png);
            }
            Bitmap result = Draw("DrawImageTile", "イメージ=" + file);
            File.Delete(file);
            AssertNear(Color.Red, result.GetPixel(32, 55));
            AssertUntouched(result.GetPixel(37, 55));
        }

        [Fact]
        public void DrawLineRunsAlongItsVector()
        {
            // The 30,0 vector runs along y=50, so (65,50), right of the centre, is on the line and
            // (35,50) on the other side is not.
            Bitmap result = Draw("DrawLine", "ベクトル=30,0", "線の塗りつぶし/前景色=Red");
            AssertNear(Color.Red, result.GetPixel(65, 50));
            AssertUntouched(result.GetPixel(35, 50));
        }

        [Fact]
        public void DrawMeshDrawsLinesAtItsSpacing()
        {
            Bitmap result = Draw("DrawMesh", "線の色=Red", "線の太さ=2");
            AssertNear(Color.Red, result.GetPixel(50, 10));
            AssertUntouched(result.GetPixel(25, 10));
        }

        [Fact]
        public void DrawPolygonFillsItsInside()
        {
            Bitmap result = Draw("DrawPolygon", "半径=40", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red");
            AssertNear(Color.Red, result.GetPixel(50, 50));
            AssertUntouched(result.GetPixel(10, 10));
        }

        [Fact]
        public void DrawRectangleFillsItsInside()
        {
            Bitmap result = Draw("DrawRectangle", "サイズ=60,40", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red");
            AssertNear(Color.Red, result.GetPixel(75, 50));
            AssertUntouched(result.GetPixel(50, 25));
        }

        [Fact]
        public void DrawPentagramFillsItsStar()
        {
            Bitmap result = Draw("DrawPentagram", "半径=40", "図形の塗りつぶし/前景色=Red", "線の塗りつぶし/塗りつぶし=0");
            AssertNear(Color.Red, result.GetPixel(50, 50));
            AssertNear(Color.Red, result.GetPixel(50, 15));
            AssertUntouched(result.GetPixel(35, 15));
        }
    }
}
