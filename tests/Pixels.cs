using System;
using System.Drawing;
using Xunit;

// WinForms and libgdiplus are not safe to use from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Pixels
    {
        // Compositing through a colour matrix may round a channel by a step or two.
        public static void AssertNear(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.A - actual.A) <= 3 && Math.Abs(expected.R - actual.R) <= 3 && Math.Abs(expected.G - actual.G) <= 3 && Math.Abs(expected.B - actual.B) <= 3,
                "expected " + expected + ", found " + actual);
        }
    }
}
