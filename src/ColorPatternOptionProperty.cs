/*
 * Wraps a ColorPatternOption under a name so it can be passed around as an effect property. Each
 * typed property reads or writes straight through to the wrapped object. The constructor keeps the
 * reference it is given, so changes made here are seen by anything else holding that same option.
 * Value hands back the object itself, and GetString returns its multi-line ToString text.
 */
using System;
using nicoAE.Plugin.Interface;
using System.Drawing;

namespace Eltenix.SimpleDraw
{
    [Serializable()]
    public class ColorPatternOptionProperty : IEffectProperty, IGetString
    {
        private ColorPatternOption colorPatternOption;
        /// <summary>
        /// Name returned by PropertyName; it is empty only until the constructor sets it.
        /// </summary>
        string n = "";


        public ColorPatternOptionProperty(string name, ColorPatternOption colorPatOpt)
        {
            this.n = name;
            this.colorPatternOption = colorPatOpt;
        }

        public string PropertyName
        {
            get { return n; }
        }
        public object Value
        {
            get
            {
                return this.colorPatternOption;
            }
            set
            {
                // The cast throws InvalidCastException for any other type. Null is accepted, after
                // which the forwarding properties and GetString throw NullReferenceException.
                this.colorPatternOption = (ColorPatternOption)value;
            }
        }
        /// <summary>
        /// Mode, PatternNo and FillMode are plain integers with no range check; DrawArc reads a
        /// mode of 1 as solid and 2 as hatch.
        /// </summary>
        public int Mode
        {
            get
            {
                return this.colorPatternOption.Mode;
            }
            set
            {
                this.colorPatternOption.Mode = value;
            }
        }
        public int PatternNo
        {
            get
            {
                return this.colorPatternOption.PatternNo;
            }
            set
            {
                this.colorPatternOption.PatternNo = value;
            }
        }
        public Color ForeColor
        {
            get
            {
                return this.colorPatternOption.ForeColor;
            }
            set
            {
                this.colorPatternOption.ForeColor = value;
            }
        }
        public float ForeTransparency
        {
            get
            {
                return this.colorPatternOption.ForeTransparency;
            }
            set
            {
                this.colorPatternOption.ForeTransparency = value;
            }
        }
        public Color BackColor
        {
            get
            {
                return this.colorPatternOption.BackColor;
            }
            set
            {
                this.colorPatternOption.BackColor = value;
            }
        }
        public float BackTransparency
        {
            get
            {
                return this.colorPatternOption.BackTransparency;
            }
            set
            {
                this.colorPatternOption.BackTransparency = value;
            }
        }
        public int FillMode
        {
            get
            {
                return this.colorPatternOption.FillMode;
            }
            set
            {
                this.colorPatternOption.FillMode = value;
            }
        }
        
        public string GetString()
        {
            return(this.colorPatternOption.ToString());
        }
    }
}
