using System;
using System.Drawing;
using Eltenix.SimpleDraw;
using Example;
using Xunit;

// WinForms and libgdiplus are not safe to use from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Pixels
    {
        // An effect wired by the example host to its defaults, with the settings applied.
        public static EffectSession Session(string effect, int width, int height, params string[] settings)
        {
            EffectSession session = new EffectSession(EffectSession.CreateEffect(typeof(DrawArc).Assembly, effect), new Size(width, height));
            foreach (string setting in settings)
            {
                session.Apply(setting);
            }
            return session;
        }

        // Frame 0 of a new transparent 100x100 frame, drawn by the effect.
        public static Bitmap Draw(string effect, params string[] settings) => Session(effect, 100, 100, settings).Render(new Bitmap(100, 100), 0);

        // A frame with three columns of red: alpha 0 up to x 40, alpha 100 up to x 70, then opaque.
        public static Bitmap AlphaSteps()
        {
            Bitmap frame = new Bitmap(100, 100);
            using (Graphics graphics = Graphics.FromImage(frame))
            {
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(100, Color.Red)), 40, 0, 30, 100);
                graphics.FillRectangle(Brushes.Red, 70, 0, 30, 100);
            }
            return frame;
        }

        public static void AssertUntouched(Color actual) => Assert.Equal(0, actual.A);

        // Compositing through a colour matrix may round a channel by a step or two.
        public static bool Near(Color expected, Color actual) =>
            Math.Abs(expected.A - actual.A) <= 3 && Math.Abs(expected.R - actual.R) <= 3 && Math.Abs(expected.G - actual.G) <= 3 && Math.Abs(expected.B - actual.B) <= 3;

        public static void AssertNear(Color expected, Color actual) => Assert.True(Near(expected, actual), "expected " + expected + ", found " + actual);
    }
}
