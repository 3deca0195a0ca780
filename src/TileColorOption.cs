/*
 * Serializable holder for a tile fill: a switch for pattern filling, a pattern index, and fore and
 * back colors, each with a transparency on a 0..100 scale. TileColorOptionProperty wraps an
 * instance and exposes these fields.
 */
namespace Eltenix.SimpleDraw {
    using System;

    using System.Drawing;

    [Serializable]
    public class TileColorOption {

        #region field

        private bool patternSw;
        private int patternNo;

        private Color foreColor;
        private float foreTransparency;
        private Color backColor;
        private float backTransparency;
        #endregion

        /// <summary>
        /// Defaults are pattern off at index 0, a white foreground and a black background, both at
        /// 100, meaning fully opaque.
        /// </summary>
        public TileColorOption() {
            this.patternSw = false;
            this.patternNo = 0;

            this.foreColor = Color.White;
            this.foreTransparency = 100;

            this.backColor = Color.Black;
            this.backTransparency = 100;
        }

        #region override Methods

        /// <summary>
        /// Puts one "Name = value" pair on each line, and TileColorOptionProperty.GetString returns
        /// this text.
        /// </summary>
        public override string ToString() {
            return "PatternSw = " + patternSw + "\n"
                + "PatternNo = " + patternNo + "\n"
                + "ForeColor = " + foreColor + "\n"
                + "ForeTransparency = " + foreTransparency + "\n"
                + "BackColor = " + backColor + "\n"
                + "BackTransparency = " + backTransparency + "\n";
        }

        #endregion

        #region Property Accessors

        public bool PatternSw {
            get { return patternSw; }
            set { patternSw = value; }
        }
        public int PatternNo {
            get { return patternNo; }
            set { patternNo = value; }
        }
        public Color ForeColor {
            get { return foreColor; }
            set { foreColor = value; }
        }
        public float ForeTransparency {
            get { return foreTransparency; }
            set { foreTransparency = value; }
        }
        public Color BackColor {
            get { return backColor; }
            set { backColor = value; }
        }
        public float BackTransparency {
            get { return backTransparency; }
            set { backTransparency = value; }
        }

        #endregion
    }


    
}
