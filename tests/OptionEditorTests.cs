/*
 * For every option editor in the table, the tests give the editor its default property and add a
 * keyframe with value 3 at frame 5 on one named sub-editor. They then read the editor's whole
 * property as text. That text must hold the expected line at frame 5 but not at frame 4, also
 * after the keyframes are copied into a fresh editor. SetKeyFrames with an empty array, or with a
 * keyframe holding only a bare container, must keep the frame 5 value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltenix.SimpleDraw;
using Example;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;
using Xunit;

namespace Tests
{
    public class OptionEditorTests
    {
        // Each option editor, its default property, a choice editor on its panel and the line
        // that choice 3 gives in the editor's own property.
        static readonly Dictionary<string, (Func<IPropertyEditControl> editor, Func<IEffectProperty> property, string sub, string text)> Editors =
            new Dictionary<string, (Func<IPropertyEditControl>, Func<IEffectProperty>, string, string)>
            {
                // Several entries share one property type but drive different sub-editors, so each
                // checks a different line of the same text.
                ["ColorPatternOption"] = (() => new ColorPatternOptionEditControl("o"), () => new ColorPatternOptionProperty("o", new ColorPatternOption()), "パターン", "PatternNo = 3"),
                ["ColorPatternModeOption"] = (() => new ColorPatternModeOptionEditControl("o"), () => new ColorPatternOptionProperty("o", new ColorPatternOption()), "パターン", "PatternNo = 3"),
                ["FillOption"] = (() => new FillOptionEditControl("o"), () => new FillOptionProperty("o", new EltenixFillOption()), "モード", "FillPattern = 3"),
                ["FillPolOption"] = (() => new FillPolOptionEditControl("o"), () => new FillOptionProperty("o", new EltenixFillOption()), "パターン", "PatternNo = 3"),
                ["GraphicsQualityOption"] = (() => new GraphicsQualityOptionEditControl("o"), () => new GraphicsQualityOptionProperty("o", new GraphicsQualityOption()), "品質", "QualityMode = 3"),
                ["LineOption"] = (() => new LineOptionEditControl("o"), () => new LineOptionProperty("o", new LineOption()), "ペン配置", "PenAlignmentMode = 3"),
                ["LineCapOption"] = (() => new LineCapOptionEditControl("o"), () => new LineOptionProperty("o", new LineOption()), "終点形状", "EndCap = 3"),
                ["LineCap2Option"] = (() => new LineCap2OptionEditControl("o"), () => new LineOptionProperty("o", new LineOption()), "下キャップ", "EndCap2 = 3"),
                ["LineMiterOption"] = (() => new LineMiterOptionEditControl("o"), () => new LineOptionProperty("o", new LineOption()), "角の丸め", "LineJoin = 3"),
                ["LineCapMiterOption"] = (() => new LineCapMiterOptionEditControl("o"), () => new LineOptionProperty("o", new LineOption()), "始点形状", "StartCap = 3"),
                ["TileColorOption"] = (() => new TileColorOptionEditControl("o"), () => new TileColorOptionProperty("o", new TileColorOption()), "パターン", "PatternNo = 3"),
            };

        /// <summary>
        /// Yields one single-argument row per key, so each theory runs once per editor.
        /// </summary>
        public static IEnumerable<object[]> Names => Editors.Keys.Select(name => new object[] { name });

        static IPropertyEditControl WithDefault(string name)
        {
            // The name "o" given to every editor and property is the one checked as PropertyName
            // at frame 5.
            IPropertyEditControl editor = Editors[name].editor();
            editor.SetDefaultProperty(Editors[name].property());
            return editor;
        }

        // Choice 3 set as a keyframe at frame 5 on the named sub-editor.
        static void SetChoiceAtFrame5(IPropertyEditControl editor, string sub)
        {
            IPropertyEditControl subEditor = EffectSession.FindOnPanel(editor, sub);
            // The value is set on what EffectSession.Copy returns, not on the object
            // GetProperty(0) returned.
            SelectableProperty choice = EffectSession.Copy((SelectableProperty)subEditor.GetProperty(0));
            choice.TypeSafeValue = 3;
            // The new keyframe is appended to the existing ones rather than replacing them, so
            // frames before 5 keep the default.
            subEditor.SetKeyFrames(subEditor.GetKeyFrames().Concat(new[] { new KeyFrame { Frame = 5, Property = choice } }).ToArray());
        }

        /// <summary>
        /// Renders the editor's combined property at a frame as one multi-line string.
        /// </summary>
        static string Text(IPropertyEditControl editor, int frame) => editor.GetProperty(frame).Value.ToString();

        [Theory]
        [MemberData(nameof(Names))]
        public void SubEditorKeyframeComesBackAndSurvivesSaving(string name)
        {
            IPropertyEditControl editor = WithDefault(name);
            SetChoiceAtFrame5(editor, Editors[name].sub);

            // Even with only a sub-editor keyed, the property read at frame 5 carries the parent
            // editor's name.
            Assert.Equal("o", editor.GetProperty(5).PropertyName);
            // The trailing newline keeps "= 3" from matching a value such as 30.
            Assert.Contains(Editors[name].text + "\n", Text(editor, 5));
            Assert.DoesNotContain(Editors[name].text + "\n", Text(editor, 4));

            IPropertyEditControl loaded = WithDefault(name);
            // Copying the keyframes into a second editor built the same way stands in for saving
            // and loading.
            loaded.SetKeyFrames(EffectSession.Copy(editor.GetKeyFrames()));
            Assert.Contains(Editors[name].text + "\n", Text(loaded, 5));
            Assert.DoesNotContain(Editors[name].text + "\n", Text(loaded, 4));
        }

        [Theory]
        [MemberData(nameof(Names))]
        public void SetKeyFramesKeepsFramesOnEmptyArrayAndMissingKey(string name)
        {
            IPropertyEditControl editor = WithDefault(name);
            SetChoiceAtFrame5(editor, Editors[name].sub);

            editor.SetKeyFrames(new KeyFrame[0]);
            Assert.Contains(Editors[name].text + "\n", Text(editor, 5));

            // This keyframe sets no frame and holds a container with nothing in it besides the
            // name.
            editor.SetKeyFrames(new[] { new KeyFrame { Property = new KeyFrameContainer("o") } });
            Assert.Contains(Editors[name].text + "\n", Text(editor, 5));
        }
    }
}
