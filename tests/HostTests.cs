/*
 * Draws a rectangle with settings given as path=value arguments and saves them to a project file,
 * then draws again under the command name 四角形 at frame 3 after loading that file. The test then
 * compares pixels of the two images.
 */
using System.Drawing;
using System.IO;
using Example;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void SettingsSavedByOneRunAreLoadedByTheNextAndDrawn()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string project = Path.Combine(folder, "project.bin"), first = Path.Combine(folder, "first.png"), second = Path.Combine(folder, "second.png");

            // The assertions below expect the @3 colour to be absent at the default frame and
            // present at frame 3.
            Program.Run(new[] { "DrawRectangle", first, "--size", "100x100", "サイズ=40,40", "図形の塗りつぶし/塗りつぶし=1", "図形の塗りつぶし/前景色@3=#FF0000", "--save", project }, TextWriter.Null);
            Program.Run(new[] { "四角形", second, "--size", "100x100", "--frame", "3", "--load", project }, TextWriter.Null);

            using (Bitmap before = new Bitmap(first))
            using (Bitmap after = new Bitmap(second))
            {
                Pixels.AssertNear(Color.White, before.GetPixel(50, 50));
                Pixels.AssertNear(Color.Red, after.GetPixel(50, 50));
                // Outside the 40 by 40 shape the canvas is expected to stay fully transparent.
                Assert.Equal(0, after.GetPixel(2, 2).A);
            }
            Directory.Delete(folder, true);
        }
    }
}
