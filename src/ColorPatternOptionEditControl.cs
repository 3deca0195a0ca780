/*
 * Edits one ColorPatternOption value (fill mode, hatch pattern, foreground and background colors
 * and opacities) through six child editors that the base control hosts. SetDefaultProperty splits
 * a ColorPatternOptionProperty into one default per child. GetKeyFrames packs every child's frames
 * into a single KeyFrameContainer, keyed by the child's property name, and SetKeyFrames unpacks
 * that same container. GetProperty(index) rebuilds a ColorPatternOption from each child's value at
 * one frame index. The child property names act as the keys, so they must stay distinct.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using nicoAE._3DUtils;
using System.Drawing.Drawing2D;

namespace Eltenix.SimpleDraw
{
    public class ColorPatternOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame
    {

        /// <summary>
        /// Created in InitializeComponent and released only through Dispose(true).
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {            
            // Managed children are released only when disposing is true, that is, from an explicit
            // Dispose rather than from finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();            
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #region 初期化・プロパティ

        //編集コントロール
        SelectableEditControl mode;

        /// <summary>
        /// Holds an index into the HatchStyle names; SetDefaultProperty supplies that list.
        /// </summary>
        SelectableEditControl patternNo;

        ColorEditControl foreColor;

        SingleEditControl foreTransparency;

        ColorEditControl backColor;

        SingleEditControl backTransparency;


        /// <summary>
        /// Backing value for PropertyName; GetKeyFrames uses it as the container name and
        /// GetProperty as the property name.
        /// </summary>
        string name = "";
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="name"></param>
        public ColorPatternOptionEditControl(string name)
        {
            

            InitializeComponent();
            // This goes through the override, so both the local name and the base see the value
            // before any child exists.
            PropertyName = name;


            mode = new SelectableEditControl("塗りつぶし");
            patternNo = new SelectableEditControl("パターン");
            foreColor = new ColorEditControl("前景色");
            foreTransparency = new SingleEditControl("前景色不透明度");
            backColor = new ColorEditControl("背景色");
            backTransparency = new SingleEditControl("背景色不透明度");

            // Every child is handed to the base. Key frames are matched by name, so the order here
            // does not affect saved data.
            base.AddControl(mode);
            base.AddControl(patternNo);
            base.AddControl(foreColor);
            base.AddControl(foreTransparency);
            base.AddControl(backColor);
            base.AddControl(backTransparency);
        }


        /// <summary>
        /// ラベルからも設定できるように
        /// </summary>
        public override string PropertyName {
            get { 
                return name; 
            }
            // The value is written to both copies so the getter and the base stay in step.
            set {
                name = value;
                base.PropertyName = value;
            }
        }

        #endregion

        #region 設定ダイアログ呼び出しのイベント

        /// <summary>
        /// キーフレーム取得
        /// </summary>
        /// <returns></returns>
        public KeyFrame[] GetKeyFrames()
        {
            // A single container named after this property collects every child's frames under
            // that child's name.
            KeyFrameContainer kfc = new KeyFrameContainer(name);

            kfc.AddKeyFrames(mode.PropertyName, mode.GetKeyFrames());
            kfc.AddKeyFrames(patternNo.PropertyName, patternNo.GetKeyFrames());
            kfc.AddKeyFrames(foreColor.PropertyName, foreColor.GetKeyFrames());
            kfc.AddKeyFrames(foreTransparency.PropertyName, foreTransparency.GetKeyFrames());
            kfc.AddKeyFrames(backColor.PropertyName, backColor.GetKeyFrames());
            kfc.AddKeyFrames(backTransparency.PropertyName, backTransparency.GetKeyFrames());


            // The composite comes back as one KeyFrame whose Property is the container;
            // SetKeyFrames relies on this shape.
            KeyFrame kf = new KeyFrame();
            kf.Property = kfc;

            return new KeyFrame[] { kf };

        }

        /// <summary>
        /// 各フレームのプロパティ取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IEffectProperty GetProperty(int index)
        {
            // Each child is evaluated at the same index. If a child returns a property of a
            // different type, the cast throws InvalidCastException.
            ColorPatternOption cpo = new ColorPatternOption();
            cpo.Mode = ((SelectableProperty)mode.GetProperty(index)).TypeSafeValue;
            cpo.PatternNo = ((SelectableProperty)patternNo.GetProperty(index)).TypeSafeValue;
            cpo.ForeColor = ((ColorProperty)foreColor.GetProperty(index)).TypeSafeValue;
            cpo.ForeTransparency = ((SingleProperty)foreTransparency.GetProperty(index)).TypeSafeValue;
            cpo.BackColor = ((ColorProperty)backColor.GetProperty(index)).TypeSafeValue;
            cpo.BackTransparency = ((SingleProperty)backTransparency.GetProperty(index)).TypeSafeValue;

            return new ColorPatternOptionProperty(name, cpo);
        }

        public void SetDefaultProperty(IEffectProperty property)
        {
            // Passing any other property type throws InvalidCastException here.
            ColorPatternOptionProperty prop = (ColorPatternOptionProperty)property;

            // The choices are the ColorPatternMode names, and prop.Mode is the selected index.
            // DrawColorTile draws a solid fill for 1, a hatch for 2, and leaves the cell empty for
            // anything else.
            mode.SetDefaultProperty(new SelectableProperty(mode.PropertyName, Enum.GetNames(typeof(ColorPatternMode)), prop.Mode));
            // DrawColorTile turns PatternNo back into a style through the same
            // Enum.GetNames(typeof(HatchStyle)) order, so both sides must keep this list.
            patternNo.SetDefaultProperty(new SelectableProperty(patternNo.PropertyName, Enum.GetNames(typeof(HatchStyle)), prop.PatternNo));
            foreColor.SetDefaultProperty(new ColorProperty(foreColor.PropertyName, prop.ForeColor));
            // Opacities are limited to 0..100, the range the effect converts to alpha by
            // multiplying by 255 / 100.
            foreTransparency.SetDefaultProperty(new SingleProperty(foreTransparency.PropertyName, prop.ForeTransparency, 100, 0));
            backColor.SetDefaultProperty(new ColorProperty(backColor.PropertyName, prop.BackColor));
            backTransparency.SetDefaultProperty(new SingleProperty(backTransparency.PropertyName, prop.BackTransparency, 100, 0));
        }

        public void SetKeyFrames(KeyFrame[] frames)
        {
            // An empty array leaves every child unchanged. Only the first frame is read, because
            // GetKeyFrames produces exactly one.
            if (frames.Length > 0)
            {
                KeyFrameContainer kfc = (KeyFrameContainer)frames[0].Property;
                // A name missing from the container is skipped, so data that lacks a field still
                // loads the rest.
                if (kfc.ContainsKey(mode.PropertyName))
                {
                    mode.SetKeyFrames(kfc.GetKeyFrames(mode.PropertyName));
                }
                if (kfc.ContainsKey(patternNo.PropertyName))
                {
                    patternNo.SetKeyFrames(kfc.GetKeyFrames(patternNo.PropertyName));
                }
                if (kfc.ContainsKey(foreColor.PropertyName))
                {
                    foreColor.SetKeyFrames(kfc.GetKeyFrames(foreColor.PropertyName));
                }
                if (kfc.ContainsKey(foreTransparency.PropertyName))
                {
                    foreTransparency.SetKeyFrames(kfc.GetKeyFrames(foreTransparency.PropertyName));
                }
                if (kfc.ContainsKey(backColor.PropertyName))
                {
                    backColor.SetKeyFrames(kfc.GetKeyFrames(backColor.PropertyName));
                }
                if (kfc.ContainsKey(backTransparency.PropertyName))
                {
                    backTransparency.SetKeyFrames(kfc.GetKeyFrames(backTransparency.PropertyName));
                }
            }
        }

        #endregion



    }
}
