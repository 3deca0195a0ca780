using System;
using System.Collections.Generic;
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
    // The rules the effects rest on, each case on one path.
    public class DrawingRuleTests
    {
        // A red 100x100 rectangle with the anchor marker on, on a 200x200 frame.
        static Bitmap MarkedRectangle(params string[] settings) =>
            Session("DrawRectangle", 200, 200, new[] { "アンカーマーカー表示=true", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色=Red" }.Concat(settings).ToArray())
                .Render(new Bitmap(200, 200), 0);

        [Fact]
        public void DisabledLeavesTheFrameUntouched()
        {
            Bitmap result = MarkedRectangle("有効=false");
            Assert.All(Enumerable.Range(0, 200).SelectMany(x => Enumerable.Range(0, 200).Select(y => result.GetPixel(x, y))), AssertUntouched);
        }

        [Theory]
        [InlineData("サイズ=0,0")]
        [InlineData("スケール=0,0")]
        [InlineData("不透明度=0")]
        public void ZeroSizeScaleOrOpacitySkipsTheShapeButNotTheMarker(string setting)
        {
            AssertNear(Color.Red, MarkedRectangle().GetPixel(70, 130));
            Bitmap result = MarkedRectangle(setting);
            AssertUntouched(result.GetPixel(70, 130));
            AssertNear(Color.Yellow, result.GetPixel(120, 99));
        }

        // What a 60x60 rectangle with a 10 wide stroke shows in a region: its part drawn red on blue
        // by the given mode, the other part drawn green.
        static string[] Kinds(string part, int mode, Rectangle region)
        {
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
            Assert.Equal(kinds, string.Join(",", Kinds(part, mode, region)));
        }
    }
}
