/*
 * Groups nine child edit controls (line caps, dash style, dash cap and offset, three integer dash
 * settings, pen alignment) into one property edit control. SetDefaultProperty unpacks a
 * LineOptionProperty into each child's option list and default. GetProperty reads every child at
 * one index and packs the values back into a LineOption. GetKeyFrames bundles each child's
 * keyframes into a KeyFrameContainer keyed by the child's PropertyName, and SetKeyFrames restores
 * them by those names, so a child's name doubles as its storage key.
 */
using System;
using System.Windows.Forms;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Controls;
using nicoAE._3DUtils;

namespace Eltenix.SimpleDraw
{
    /// <summary>
    /// プロパティエディットコントロールは、こんな感じで使う。
    /// IPropertyEditControl
    /// </summary>
    public partial class LineCapOptionEditControl : ExtendableEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {
        /// <summary>
        /// Keeps a copy in n and forwards it to the base; n names both the keyframe container and
        /// the LineOptionProperty this control produces.
        /// </summary>
        public override string PropertyName
        {
            get { return n; }
            set { n = value; base.PropertyName = value; }
        }
        private string n = "";
        
        private nicoAE.Plugin.Controls.SelectableEditControl startCap;
        private nicoAE.Plugin.Controls.SelectableEditControl endCap;
        private nicoAE.Plugin.Controls.SelectableEditControl dashStyle;
        private nicoAE.Plugin.Controls.SelectableEditControl dashCap;
        private nicoAE.Plugin.Controls.SingleEditControl dashOffset;
        private nicoAE.Plugin.Controls.Int32EditControl avgDashNum;
        private nicoAE.Plugin.Controls.Int32EditControl avgDashLine;
        private nicoAE.Plugin.Controls.Int32EditControl avgDashSpace;
        private nicoAE.Plugin.Controls.SelectableEditControl penAlignmentMode;

        /// <summary>
        /// Children get only their names here; option lists and defaults come from
        /// SetDefaultProperty.
        /// </summary>
        public LineCapOptionEditControl(string name)
        {
            InitializeComponent();

            PropertyName = name;

            // These names are the keys in saved containers. If one is renamed, SetKeyFrames no
            // longer finds that child's stored keyframes and leaves the child as it was.
            startCap = new nicoAE.Plugin.Controls.SelectableEditControl("始点形状");
            endCap = new nicoAE.Plugin.Controls.SelectableEditControl("終点形状");
            dashStyle = new nicoAE.Plugin.Controls.SelectableEditControl("線の形");
            dashCap = new nicoAE.Plugin.Controls.SelectableEditControl("DashCap");
            dashOffset = new nicoAE.Plugin.Controls.SingleEditControl("DashOffset");
            avgDashNum = new nicoAE.Plugin.Controls.Int32EditControl("均等破線数");
            avgDashLine = new nicoAE.Plugin.Controls.Int32EditControl("線の比率");
            avgDashSpace = new nicoAE.Plugin.Controls.Int32EditControl("空白の比率");
            penAlignmentMode = new nicoAE.Plugin.Controls.SelectableEditControl("ペン配置");

            base.AddControl(startCap);
            base.AddControl(endCap);
            base.AddControl(dashStyle);
            base.AddControl(dashCap);
            base.AddControl(dashOffset);
            base.AddControl(avgDashNum);
            base.AddControl(avgDashLine);
            base.AddControl(avgDashSpace);
            base.AddControl(penAlignmentMode);
        }

        #region IExtendEvent メンバ

        /// <summary>
        /// Returns exactly one KeyFrame. Only its Property is set, and only Property is read back
        /// in SetKeyFrames.
        /// </summary>
        public KeyFrame[] GetKeyFrames()
        {
            KeyFrameContainer container = new KeyFrameContainer(n);

            container.AddKeyFrames(startCap.PropertyName, startCap.GetKeyFrames());
            container.AddKeyFrames(endCap.PropertyName, endCap.GetKeyFrames());
            container.AddKeyFrames(dashStyle.PropertyName, dashStyle.GetKeyFrames());
            container.AddKeyFrames(dashCap.PropertyName, dashCap.GetKeyFrames());
            container.AddKeyFrames(dashOffset.PropertyName, dashOffset.GetKeyFrames());
            container.AddKeyFrames(avgDashNum.PropertyName, avgDashNum.GetKeyFrames());
            container.AddKeyFrames(avgDashLine.PropertyName, avgDashLine.GetKeyFrames());
            container.AddKeyFrames(avgDashSpace.PropertyName, avgDashSpace.GetKeyFrames());
            container.AddKeyFrames(penAlignmentMode.PropertyName, penAlignmentMode.GetKeyFrames());

            KeyFrame frame = new KeyFrame();
            frame.Property = container;

            return new KeyFrame[] { frame };
        }

        /// <summary>
        /// Passes the same index to every child and casts each result to the property type
        /// SetDefaultProperty gave that child; a mismatch throws InvalidCastException.
        /// </summary>
        public IEffectProperty GetProperty(int index)
        {
            LineOption lo = new LineOption();
            lo.StartCap = ((SelectableProperty)startCap.GetProperty(index)).TypeSafeValue;
            lo.EndCap = ((SelectableProperty)endCap.GetProperty(index)).TypeSafeValue;
            lo.DashStyle = ((SelectableProperty)dashStyle.GetProperty(index)).TypeSafeValue;
            lo.DashCap = ((SelectableProperty)dashCap.GetProperty(index)).TypeSafeValue;
            lo.DashOffset = ((SingleProperty)dashOffset.GetProperty(index)).TypeSafeValue;
            lo.AvgDashNum = ((Int32Property)avgDashNum.GetProperty(index)).TypeSafeValue;
            lo.AvgDashLine = ((Int32Property)avgDashLine.GetProperty(index)).TypeSafeValue;
            lo.AvgDashSpace = ((Int32Property)avgDashSpace.GetProperty(index)).TypeSafeValue;
            lo.PenAlignmentMode = ((SelectableProperty)penAlignmentMode.GetProperty(index)).TypeSafeValue;

            return new LineOptionProperty(n, lo);
        }

        /// <summary>
        /// Throws InvalidCastException unless given a LineOptionProperty.
        /// </summary>
        public void SetDefaultProperty(IEffectProperty property)
        {
            LineOptionProperty lop = (LineOptionProperty)property;

            // Cap options are the names of LineCap in Enum.GetNames order, and the stored value is
            // an index into that list, so converting it to a LineCap goes through the same names
            // list rather than a numeric cast.
            startCap.SetDefaultProperty(new SelectableProperty(startCap.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.LineCap)), lop.StartCap));
            endCap.SetDefaultProperty(new SelectableProperty(endCap.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.LineCap)), lop.EndCap));
            // Six fixed choices: indexes 0 to 4 carry the names of the DashStyle members Solid
            // through DashDotDot, and index 5 is an extra entry with no DashStyle name of its own.
            dashStyle.SetDefaultProperty(new SelectableProperty(dashStyle.PropertyName, new String[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot", "均等破線"}, lop.DashStyle));
            dashCap.SetDefaultProperty(new SelectableProperty(dashCap.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.DashCap)), lop.DashCap));
            dashOffset.SetDefaultProperty(new SingleProperty(dashOffset.PropertyName, lop.DashOffset, Single.MaxValue, Single.MinValue));
            avgDashNum.SetDefaultProperty(new Int32Property(avgDashNum.PropertyName, lop.AvgDashNum, 5000, 1));
            avgDashLine.SetDefaultProperty(new Int32Property(avgDashLine.PropertyName, lop.AvgDashLine, 5000, 1));
            avgDashSpace.SetDefaultProperty(new Int32Property(avgDashSpace.PropertyName, lop.AvgDashSpace, 5000, 1));
            // Pen alignment follows the same index-into-enum-names rule as the caps.
            penAlignmentMode.SetDefaultProperty(new SelectableProperty(penAlignmentMode.PropertyName, Enum.GetNames(typeof(System.Drawing.Drawing2D.PenAlignment)), lop.PenAlignmentMode));
        }

        /// <summary>
        /// Expects the single frame made by GetKeyFrames. An empty array does nothing, a null array
        /// throws, and only frames[0] is read. Its Property must be a KeyFrameContainer or the cast
        /// throws.
        /// </summary>
        public void SetKeyFrames(KeyFrame[] frames)
        {
            if (frames.Length > 0)
            {
                KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;
                // A child is restored only if its name is in the container. A missing key leaves
                // that child's current keyframes untouched, and a stored null array is passed on
                // as is.
                if (container.ContainsKey(startCap.PropertyName))
                {
                    startCap.SetKeyFrames(container.GetKeyFrames(startCap.PropertyName));
                }
                if (container.ContainsKey(endCap.PropertyName))
                {
                    endCap.SetKeyFrames(container.GetKeyFrames(endCap.PropertyName));
                }
                if (container.ContainsKey(dashStyle.PropertyName))
                {
                    dashStyle.SetKeyFrames(container.GetKeyFrames(dashStyle.PropertyName));
                }
                if (container.ContainsKey(dashCap.PropertyName))
                {
                    dashCap.SetKeyFrames(container.GetKeyFrames(dashCap.PropertyName));
                }
                if (container.ContainsKey(dashOffset.PropertyName))
                {
                    dashOffset.SetKeyFrames(container.GetKeyFrames(dashOffset.PropertyName));
                }
                if (container.ContainsKey(avgDashNum.PropertyName))
                {
                    avgDashNum.SetKeyFrames(container.GetKeyFrames(avgDashNum.PropertyName));
                }
                if (container.ContainsKey(avgDashLine.PropertyName))
                {
                    avgDashLine.SetKeyFrames(container.GetKeyFrames(avgDashLine.PropertyName));
                }
                if (container.ContainsKey(avgDashSpace.PropertyName))
                {
                    avgDashSpace.SetKeyFrames(container.GetKeyFrames(avgDashSpace.PropertyName));
                }
                if (container.ContainsKey(penAlignmentMode.PropertyName))
                {
                    penAlignmentMode.SetKeyFrames(container.GetKeyFrames(penAlignmentMode.PropertyName));
                }
            }
        }

        #endregion
    }
}
