/*
 * Holds one fill setting: a mode, a hatch-pattern index, foreground and background colors with
 * opacities on a 0–100 scale, and an index into the FillMode names. The constructor gives solid
 * white at full opacity over black, and callers then change fields through the properties. The
 * class is marked serializable, as is its wrapper property.
 */
using System;
using System.Drawing;

namespace Eltenix.SimpleDraw
{
    [Serializable()]
    public class ColorPatternOption
    {
        private int mode;//0=なし,1=単色,2=パターン
        private int patternNo;//0全パターンから例えばDot
        private Color foreColor;//塗りつぶし色
        /// <summary>
        /// Despite the name, this is opacity in 0–100, scaled to alpha by × 255 / 100.
        /// </summary>
        private float foreTransparency;//色の不透明度
        private Color backColor;//背景色
        /// <summary>
        /// Same 0–100 opacity scale as the foreground; DrawArc uses it as the alpha of the hatch
        /// background color.
        /// </summary>
        private float backTransparency;//背景色の不透明度
        private int fillMode;//充填方法、おまけで入れておこう

        public ColorPatternOption()
        {
            this.mode = 1;
            this.patternNo = 0;
            this.foreColor = Color.White;
            this.foreTransparency = 100;
            this.backColor = Color.Black;
            this.backTransparency = 100;
            // GetNames returns names ordered by value, so the position of "Winding" is its index.
            // The scan leaves 0 if the name is absent. With FillMode's two names, Alternate then
            // Winding, the result is 1.
            String[] str = Enum.GetNames(typeof(System.Drawing.Drawing2D.FillMode));
            this.fillMode = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i].Equals("Winding"))
                {
                    this.fillMode = i;
                }
            }
        }
        /// <summary>
        /// Writes one "name = value" line per field, each ending in a newline; the wrapper property
        /// returns this text from GetString.
        /// </summary>
        public override string ToString()
        {
            return ("mode = " + mode + "\nPatternNo = " + patternNo + "\nForeColor = " + foreColor + "\nForeTransparency = " + foreTransparency + "\nBackColor = " + backColor + "\nBackTransparency = " + backTransparency + "\nFillMode = "+fillMode+"\n");
        }
        public int Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }
        public int PatternNo
        {
            get { return this.patternNo; }
            set { this.patternNo = value; }
        }
        public Color ForeColor
        {
            get { return this.foreColor; }
            set { this.foreColor = value; }
        }
        public float ForeTransparency
        {
            get { return this.foreTransparency; }
            set { this.foreTransparency = value; }
        }
        public Color BackColor
        {
            get { return this.backColor; }
            set { this.backColor = value; }
        }
        public float BackTransparency
        {
            get { return this.backTransparency; }
            set { this.backTransparency = value; }
        }
        public int FillMode
        {
            get { return this.fillMode; }
            set { this.fillMode = value; }
        }
    }
}
