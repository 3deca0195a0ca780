/*
 * Edit control for a TileColorOption, made of six child controls, one per option field.
 * GetKeyFrames packs every child's key frames into one KeyFrameContainer keyed by child name and
 * wraps it in a single KeyFrame. SetKeyFrames unpacks that container back into the children.
 * GetProperty samples each child at an index and assembles a TileColorOptionProperty, while
 * SetDefaultProperty pushes a property's fields down into the children's defaults.
 */
namespace Eltenix.SimpleDraw {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using nicoAE._3DUtils;
    using nicoAE.Plugin.Controls;
    using nicoAE.Plugin.Interface;
    using nicoAE.Plugin.Property;
    using nicoAE.Plugin.Utils;

    public class TileColorOptionEditControl : ExtendableEditControl, IPropertyEditControl, IExtendEvent, IScalingTimeline, ISynchronizeKeyFrame {
        BooleanEditControl patternSw;
        SelectableEditControl patternNo;
        ColorEditControl foreColor;
        SingleEditControl foreTransparency;
        ColorEditControl backColor;
        SingleEditControl backTransparency;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Name of this control, kept here and also forwarded to the base class.
        /// </summary>
        string n = "";

        public TileColorOptionEditControl(string name) {
            InitializeComponent();

            this.PropertyName = name;

            patternSw = new BooleanEditControl("パターンで塗る");
            patternNo = new SelectableEditControl("パターン");
            foreColor = new ColorEditControl("前景色");
            foreTransparency = new SingleEditControl("前景色不透明度");
            backColor = new ColorEditControl("背景色");
            backTransparency = new SingleEditControl("背景色不透明度");


            AddControl(patternSw);
            AddControl(patternNo);
            AddControl(foreColor);
            AddControl(foreTransparency);
            AddControl(backColor);
            AddControl(backTransparency);
        }
        /// <summary>
        /// The setter stores the name locally and passes it to the base, so GetKeyFrames and
        /// GetProperty tag their results with the same name.
        /// </summary>
        public override string PropertyName {
            get {
                return n;
            }
            set {
                n = value;
                base.PropertyName = value;
            }
        }
        /// <summary>
        /// The child names become the container keys, so they must stay distinct and unchanged for
        /// SetKeyFrames to find them again.
        /// </summary>
        public KeyFrame[] GetKeyFrames() {
            KeyFrameContainer container = new KeyFrameContainer(n);

            container.AddKeyFrames(patternSw.PropertyName, patternSw.GetKeyFrames());
            container.AddKeyFrames(patternNo.PropertyName, patternNo.GetKeyFrames());
            container.AddKeyFrames(foreColor.PropertyName, foreColor.GetKeyFrames());
            container.AddKeyFrames(foreTransparency.PropertyName, foreTransparency.GetKeyFrames());
            container.AddKeyFrames(backColor.PropertyName, backColor.GetKeyFrames());
            container.AddKeyFrames(backTransparency.PropertyName, backTransparency.GetKeyFrames());

            KeyFrame frame = new KeyFrame();
            frame.Property = container;
            return new KeyFrame[] { frame };
        }
        /// <summary>
        /// Reads every child at the same index and copies the typed values into a new option, so
        /// the result is one consistent snapshot at that point.
        /// </summary>
        public IEffectProperty GetProperty(int index) {
            TileColorOption tileOpt = new TileColorOption();

            tileOpt.PatternSw = ((BooleanProperty)patternSw.GetProperty(index)).TypeSafeValue;
            tileOpt.PatternNo = ((SelectableProperty)patternNo.GetProperty(index)).TypeSafeValue;
            tileOpt.ForeColor = ((ColorProperty)foreColor.GetProperty(index)).TypeSafeValue;
            tileOpt.ForeTransparency = ((SingleProperty)foreTransparency.GetProperty(index)).TypeSafeValue;
            tileOpt.BackColor = ((ColorProperty)backColor.GetProperty(index)).TypeSafeValue;
            tileOpt.BackTransparency = ((SingleProperty)backTransparency.GetProperty(index)).TypeSafeValue;

            return new TileColorOptionProperty(n, tileOpt);
        }

        /// <summary>
        /// The argument must be a TileColorOptionProperty; the cast throws InvalidCastException for
        /// any other type.
        /// </summary>
        public void SetDefaultProperty(nicoAE.Plugin.Interface.IEffectProperty property) {

            TileColorOptionProperty tileOptProp = (TileColorOptionProperty)property;

            patternSw.SetDefaultProperty(new BooleanProperty(patternSw.PropertyName, tileOptProp.PatternSw));
            // The choices are the HatchStyle names, so PatternNo is an index into that list, just
            // as DrawLine's pattern index is into its own HatchStyle name list.
            patternNo.SetDefaultProperty(
                new SelectableProperty(
                    patternNo.PropertyName,
                    Enum.GetNames(typeof(System.Drawing.Drawing2D.HatchStyle)),
                    tileOptProp.PatternNo
                )
            );
            foreColor.SetDefaultProperty(new ColorProperty(
                foreColor.PropertyName, tileOptProp.ForeColor
            ));
            // Both transparency values are bounded to 0..100.
            foreTransparency.SetDefaultProperty(new SingleProperty(
                foreTransparency.PropertyName, tileOptProp.ForeTransparency,
                100, 0
            ));
            backColor.SetDefaultProperty(new ColorProperty(
                backColor.PropertyName, tileOptProp.BackColor
            ));
            backTransparency.SetDefaultProperty(new SingleProperty(
                backTransparency.PropertyName, tileOptProp.BackTransparency,
                100, 0
            ));

        }

        /// <summary>
        /// An empty array changes nothing. Only the first frame is read, and a child whose name is
        /// missing from the container keeps its current key frames.
        /// </summary>
        public void SetKeyFrames(KeyFrame[] frames) {

            if (frames.Length > 0) {

                KeyFrameContainer container = (KeyFrameContainer)frames[0].Property;

                if (container.ContainsKey(patternSw.PropertyName))
                    patternSw.SetKeyFrames(container.GetKeyFrames(patternSw.PropertyName));
                if (container.ContainsKey(patternNo.PropertyName))
                    patternNo.SetKeyFrames(container.GetKeyFrames(patternNo.PropertyName));
                if (container.ContainsKey(foreColor.PropertyName))
                    foreColor.SetKeyFrames(container.GetKeyFrames(foreColor.PropertyName));
                if (container.ContainsKey(foreTransparency.PropertyName))
                    foreTransparency.SetKeyFrames(container.GetKeyFrames(foreTransparency.PropertyName));
                if (container.ContainsKey(backColor.PropertyName))
                    backColor.SetKeyFrames(container.GetKeyFrames(backColor.PropertyName));
                if (container.ContainsKey(backTransparency.PropertyName))
                    backTransparency.SetKeyFrames(container.GetKeyFrames(backTransparency.PropertyName));
            }
        }

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion 
    }
}
