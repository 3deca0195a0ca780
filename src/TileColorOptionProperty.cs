/*
 * Named effect property that wraps a TileColorOption and exposes its fields for reading and
 * writing. The option object given to the constructor is kept, not copied, so writes through this
 * property reach that same instance.
 */
namespace Eltenix.SimpleDraw {
    using System;
    
    using System.Drawing;
    using nicoAE.Plugin.Interface;
    using nicoAE.Plugin.Property;

    [Serializable]
    public class TileColorOptionProperty : IEffectProperty, IGetString {

        #region field

        private TileColorOption tileOption;

        string n = "";

        #endregion

        #region Constructor
        public TileColorOptionProperty(string name, TileColorOption tileOpt) {
            n = name;
            this.tileOption = tileOpt;
        }
        #endregion

        #region IEffectProperty members
        public string PropertyName {
            get { return n; }
        }

        /// <summary>
        /// The setter accepts only a TileColorOption, and the cast throws for any other type.
        /// </summary>
        public object Value {
            get { return tileOption; }
            set { tileOption = (TileColorOption)value; }
        }

        #endregion

        #region Property Accessors
        /// <summary>
        /// Every accessor delegates to the wrapped option, so a null option makes any of them throw
        /// NullReferenceException.
        /// </summary>
        public bool PatternSw {
            get { return tileOption.PatternSw; }
            set { tileOption.PatternSw = value; }
        }
        public int PatternNo {
            get { return tileOption.PatternNo; }
            set { tileOption.PatternNo = value; }
        }
        public Color ForeColor {
            get { return tileOption.ForeColor; }
            set { tileOption.ForeColor = value; }
        }
        public float ForeTransparency {
            get { return tileOption.ForeTransparency; }
            set { tileOption.ForeTransparency = value; }
        }
        public Color BackColor {
            get { return tileOption.BackColor; }
            set { tileOption.BackColor = value; }
        }
        public float BackTransparency {
            get { return tileOption.BackTransparency; }
            set { tileOption.BackTransparency = value; }
        }

        #endregion

        #region IGetString メンバ

        /// <summary>
        /// Returns the option's multi-line "Name = value" text.
        /// </summary>
        public string GetString() {
            return tileOption.ToString();
        }

        #endregion
    }
}
