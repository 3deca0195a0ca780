/*
 * Holds outline-pen settings as plain ints and floats and wraps them as an effect property: caps,
 * dash style and offset, an even-dash layout, line join, miter limit and pen alignment.
 * LineOptionProperty keeps a reference to one LineOption, exposes it as Value, and forwards each
 * named property to it, so edits through the wrapper change that same instance. Both classes are
 * marked Serializable because serializing the wrapper also serializes the LineOption it
 * references, and formatters that honour the attribute need it on every type in that graph.
 */
using System;
using System.Drawing.Drawing2D;
using nicoAE.Plugin.Interface;

namespace Eltenix.SimpleDraw
{
    [Serializable]
    public class LineOption {

        private int startCap;
        private int endCap;
        private int startCap2;
        private int endCap2;
        private int dashStyle;
		private int dashCap;
		private float dashOffset;
		/// <summary>
		/// The even dash: the outline is split into avgDashNum repeats of avgDashLine parts line
		/// and avgDashSpace parts gap.
		/// </summary>
		private int avgDashNum, avgDashLine, avgDashSpace;
        private int lineJoin;
        private float miterLimit;
        private int penAlignmentMode;

        /// <summary>
        /// Every mode value starts at 0 and the miter limit at 10. The even-dash counts start at
        /// 10, 2 and 1 and are kept separately from dashStyle.
        /// </summary>
        public LineOption() {
            startCap = 0;
            endCap = 0;
            startCap2 = 0;
            endCap2 = 0;
            dashStyle = 0;
			dashCap = 0;
			dashOffset = 0;
			avgDashNum = 10;
			avgDashLine = 2;
			avgDashSpace = 1;
            lineJoin = 0;
            miterLimit = 10;
            penAlignmentMode = 0;
        }

        /// <summary>
        /// Produces one "Name = value" line per field in declaration order, each line ending in a
        /// newline, and LineOptionProperty.GetString returns this text. Float fields are formatted
        /// with the current culture, so the decimal separator can differ between machines.
        /// </summary>
        public override string ToString() {
            return "StartCap = " + startCap 
                + "\nEndCap = " + endCap 
                + "\nStartCap2 = " + startCap2 
                + "\nEndCap2 = " + endCap2 
                + "\nDashStyle = " + dashStyle 
                + "\nDashCap = " + dashCap 
                + "\nDashOffset = " + dashOffset 
				+ "\nAvgDashNum = " + avgDashNum
				+ "\nAvgDashLine = " + avgDashLine
				+ "\nAvgDashSpace = " + avgDashSpace
                + "\nLineJoin = " + lineJoin 
                + "\nMiterLimit = " + miterLimit 
                + "\nPenAlignmentMode = " + penAlignmentMode 
                + "\n";
        }

        /// <summary>
        /// Plain pass-through accessors with no range checks, so any int or float, including
        /// negatives, is stored as given.
        /// </summary>
        public int StartCap { get { return startCap; } set { startCap = value; } }
		public int EndCap { get { return endCap; } set { endCap = value; } }
		public int StartCap2 { get { return startCap2; } set { startCap2 = value; } }
		public int EndCap2 { get { return endCap2; } set { endCap2 = value; } }
		public int DashStyle { get { return dashStyle; } set { dashStyle = value; } }
		public int DashCap { get { return dashCap; } set { dashCap = value; } }
		public float DashOffset { get { return dashOffset; } set { dashOffset = value; } }
		public int AvgDashNum { get { return avgDashNum; } set { avgDashNum = value; } }
		public int AvgDashLine { get { return avgDashLine; } set { avgDashLine = value; } }
		public int AvgDashSpace { get { return avgDashSpace; } set { avgDashSpace = value; } }
		public int LineJoin { get { return lineJoin; } set { lineJoin = value; } }
		public float MiterLimit { get { return miterLimit; } set { miterLimit = value; } }
		public int PenAlignmentMode { get { return penAlignmentMode; } set { penAlignmentMode = value; } }
    }

    [Serializable]
    public class LineOptionProperty : IEffectProperty, IGetString {
        /// <summary>
        /// This is the very instance passed to the constructor, not a copy, so the forwarding
        /// setters below change it for every other holder of that reference.
        /// </summary>
        private LineOption lineOption;

        private string n = "";

        /// <summary>
        /// The name is fixed here, because PropertyName has no setter. A null LineOption is stored
        /// as given, and GetString and the forwarding accessors would then throw
        /// NullReferenceException.
        /// </summary>
        public LineOptionProperty(string name, LineOption lineOpt) {
            n = name;
            lineOption = lineOpt;
        }

        public string PropertyName {
            get { return n; }
        }

        /// <summary>
        /// Setting a value that is not a LineOption throws InvalidCastException. Replacing the
        /// value points all the forwarding accessors at the new instance.
        /// </summary>
        public object Value {
            get { return lineOption; }
            set { lineOption = (LineOption)value; }
        }

        public string GetString() {
            return lineOption.ToString();
        }

		/// <summary>
		/// Each accessor reads or writes the wrapped LineOption directly, and the wrapper keeps no
		/// state of its own besides the name.
		/// </summary>
		public int StartCap { get { return lineOption.StartCap; } set { lineOption.StartCap = value; } }
		public int EndCap { get { return lineOption.EndCap; } set { lineOption.EndCap = value; } }
		public int StartCap2 { get { return lineOption.StartCap2; } set { lineOption.StartCap2 = value; } }
		public int EndCap2 { get { return lineOption.EndCap2; } set { lineOption.EndCap2 = value; } }
		public int DashStyle { get { return lineOption.DashStyle; } set { lineOption.DashStyle = value; } }
		public int DashCap { get { return lineOption.DashCap; } set { lineOption.DashCap = value; } }
		public float DashOffset { get { return lineOption.DashOffset; } set { lineOption.DashOffset = value; } }
		public int AvgDashNum { get { return lineOption.AvgDashNum; } set { lineOption.AvgDashNum = value; } }
		public int AvgDashLine { get { return lineOption.AvgDashLine; } set { lineOption.AvgDashLine = value; } }
		public int AvgDashSpace { get { return lineOption.AvgDashSpace; } set { lineOption.AvgDashSpace = value; } }
		public int LineJoin { get { return lineOption.LineJoin; } set { lineOption.LineJoin = value; } }
		public float MiterLimit { get { return lineOption.MiterLimit; } set { lineOption.MiterLimit = value; } }
		public int PenAlignmentMode { get { return lineOption.PenAlignmentMode; } set { lineOption.PenAlignmentMode = value; } }
    }
}
