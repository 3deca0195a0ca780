// The example host: it plays the part of the video editing host program, which can't be had
// here. It loads the plug-in assembly, wires one effect's editors to its defaults, applies the
// user's settings as keyframes and renders one frame to a PNG file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Property;
using nicoAE.Plugin.Utils;

namespace Example
{
    /// <summary>A message for the user: the run stops with it and a non-zero exit.</summary>
    public class HostException : Exception
    {
        /// <summary>
        /// Main catches only this exception type, printing its message and returning 1; every other
        /// exception escapes Main unhandled.
        /// </summary>
        public HostException(string message) : base(message) { }
    }

    /// <summary>A timeline that serves one still image for every frame.</summary>
    [Serializable]
    public class StillTimeline : ITimeline
    {
        /// <summary>
        /// Only this path is serialized, so copies and saved projects refer to the file rather than
        /// carrying its pixels.
        /// </summary>
        private readonly string path;

        public StillTimeline(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Every call rereads the file, whatever the index or useEffect. It returns a new Bitmap
        /// copied from the loaded image before that image is disposed, so the frame does not keep
        /// the file open, and the caller owns the returned frame.
        /// </summary>
        public TimelineFrame GetImage(int index, bool useEffect)
        {
            using (Image image = Image.FromFile(path))
            {
                return new TimelineFrame(new Bitmap(image));
            }
        }
    }

    /// <summary>One effect as the host holds it: the effect and its editors, wired to its defaults.</summary>
    public class EffectSession : IHost
    {
        /// <summary>
        /// Initialize runs before GetControls and GetDefaultProperty. Each editor then gets the
        /// default whose PropertyName equals its own. First throws if no default has that name, so
        /// every editor needs a matching default; a default with no editor goes unused.
        /// </summary>
        public EffectSession(IEffect effect, Size size)
        {
            Effect = effect;
            effect.Initialize(this, new MediaInfo(size));
            Editors = effect.GetControls();
            IEffectProperty[] defaults = effect.GetDefaultProperty();
            foreach (IPropertyEditControl editor in Editors)
            {
                editor.SetDefaultProperty(defaults.First(property => property.PropertyName == editor.PropertyName));
            }
        }

        public IEffect Effect { get; }

        public IPropertyEditControl[] Editors { get; }

        /// <summary>The IEffect class of the assembly named by its class name or its PluginName.</summary>
        public static IEffect CreateEffect(Assembly plugin, string name)
        {
            // Every concrete type assignable to IEffect is created through its parameterless
            // constructor, only so its PluginName can be read. A type without such a constructor
            // makes Activator throw before any name is compared.
            IEffect[] effects = plugin.GetTypes()
                .Where(type => typeof(IEffect).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (IEffect)Activator.CreateInstance(type))
                .ToArray();
            // The first match in GetTypes order wins, checked against the class name or the
            // PluginName. A name shared by two effects therefore picks whichever comes first.
            IEffect found = effects.FirstOrDefault(effect => effect.GetType().Name == name || effect.PluginName == name);
            if (found == null)
            {
                throw new HostException("unknown effect '" + name + "'; the effects are:\n" + string.Join("\n", effects.Select(effect => "  " + effect.GetType().Name + " (" + effect.PluginName + ")")));
            }
            return found;
        }

        /// <summary>The editor named NAME, or GROUP/LABEL for a sub-editor on an option editor's panel.</summary>
        public IPropertyEditControl FindEditor(string name)
        {
            // The name is split at the first slash only, giving at most two parts: 'A/B/C' looks
            // up group 'A' and then the label 'B/C' on its panel.
            string[] parts = name.Split(new[] { '/' }, 2);
            IPropertyEditControl editor = Find(Editors, parts[0]);
            return parts.Length == 1 ? editor : FindOnPanel(editor, parts[1]);
        }

        /// <summary>The sub-editor with that label on an option editor's panel.</summary>
        public static IPropertyEditControl FindOnPanel(IPropertyEditControl group, string label) =>
            Find(((Control)group).Controls.OfType<IPropertyEditControl>(), label);

        /// <summary>
        /// Matching is by exact PropertyName and the first match wins. When none matches, the
        /// HostException lists every name that was offered, so the user sees the valid choices.
        /// </summary>
        private static IPropertyEditControl Find(IEnumerable<IPropertyEditControl> editors, string name)
        {
            IPropertyEditControl found = editors.FirstOrDefault(editor => editor.PropertyName == name);
            if (found == null)
            {
                throw new HostException("unknown setting '" + name + "'; there are: " + string.Join(", ", editors.Select(editor => editor.PropertyName)));
            }
            return found;
        }

        /// <summary>A setting NAME[@FRAME]=VALUE, made a keyframe at FRAME (0 when left out) on that editor.</summary>
        public void Apply(string setting)
        {
            // The first '=' splits the name from the value, so a value may itself contain '=':
            // 'A=x=y' sets A to 'x=y'.
            int equals = setting.IndexOf('=');
            if (equals < 0)
            {
                throw new HostException("a setting is written NAME[@FRAME]=VALUE: '" + setting + "'");
            }
            string name = setting.Substring(0, equals), text = setting.Substring(equals + 1);
            // The last '@' marks the frame, so 'A@B@12' targets A@B at frame 12, and with no '@'
            // the frame stays 0. NumberStyles.None accepts digits only, so '-1', '+2', ' 3' and an
            // empty frame are all refused.
            int frame = 0, at = name.LastIndexOf('@');
            if (at >= 0)
            {
                if (!int.TryParse(name.Substring(at + 1), NumberStyles.None, CultureInfo.InvariantCulture, out frame))
                {
                    throw new HostException("not a frame number: '" + name.Substring(at + 1) + "'");
                }
                name = name.Substring(0, at);
            }
            IPropertyEditControl editor = FindEditor(name);
            // The editor's property at that frame is deep-copied before its Value is set. The new
            // keyframe therefore gets its own object rather than the instance GetProperty
            // returned, and every value set here must be serializable.
            IEffectProperty property = Copy(editor.GetProperty(frame));
            try
            {
                // Only these parse and file errors become a HostException that names the setting
                // and the property type; any other failure, such as a bad cast inside the Value
                // setter, escapes unchanged.
                property.Value = ReadValue(property, text);
            }
            catch (Exception error) when (error is FormatException || error is OverflowException || error is IOException || error is ArgumentException || error is OutOfMemoryException)
            {
                throw new HostException("cannot read '" + text + "' for " + name + " (" + property.GetType().Name + "): " + error.Message);
            }
            KeyFrame keyFrame = new KeyFrame { Frame = frame, Property = property };
            // Any keyframe already at this frame is dropped and the new one is appended last, so a
            // repeated setting keeps only its later value. For example, keyframes at 0 and 10 plus
            // 'A@10=…' leave the one at 0 and a new one at 10. The array is not re-sorted.
            editor.SetKeyFrames(editor.GetKeyFrames().Where(other => other.Frame != frame).Concat(new[] { keyFrame }).ToArray());
        }

        private object ReadValue(IEffectProperty property, string text)
        {
            // A timeline value is a file path. Reading frame 0 once and disposing it makes a
            // missing or unreadable image fail here, inside Apply's catch, rather than at render
            // time.
            if (property is TimelineProperty)
            {
                StillTimeline timeline = new StillTimeline(text);
                timeline.GetImage(0, false).Image.Dispose();
                return timeline;
            }
            // The runtime type of the current value picks the parser. A property whose Value is
            // null or of another type falls to default, and Apply reports it as a group whose
            // settings must be named as GROUP/LABEL.
            switch (property.Value)
            {
                case bool _: return bool.Parse(text);
                case float _: return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                case int _: return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                case Color _: return ReadColor(text);
                case PointF _: return ReadPair(text);
                case SizeF _: return new SizeF(ReadPair(text));
                // The size is read as floats and rounded to whole pixels: '2.6,3.4' gives 3x3.
                case Size _: return Size.Round(new SizeF(ReadPair(text)));
                default: throw new FormatException("this setting groups others; name one of them as GROUP/LABEL");
            }
        }

        private static Color ReadColor(string text)
        {
            // '#RRGGBB' parses to an int whose top byte is zero, which Color.FromArgb(int) reads
            // as alpha 0. The outer FromArgb sets alpha to 255, so '#FF0000' gives opaque red.
            // NumberStyles.HexNumber refuses a sign or a '0x' prefix.
            if (text.StartsWith("#") && text.Length == 7)
            {
                return Color.FromArgb(255, Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture)));
            }
            // Color.FromName returns a colour for any string, so the IsKnownColor check is what
            // rejects an unknown name.
            Color named = Color.FromName(text);
            if (!named.IsKnownColor)
            {
                throw new FormatException("not a colour name or #RRGGBB");
            }
            return named;
        }

        private static PointF ReadPair(string text)
        {
            // Exactly one comma is allowed. Because parsing uses the invariant culture, the
            // decimal mark must be '.', so '1.5,2' gives (1.5, 2) and '1,5,2' is refused.
            string[] parts = text.Split(',');
            if (parts.Length != 2)
            {
                throw new FormatException("write two numbers as x,y");
            }
            return new PointF(float.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture), float.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        /// <summary>Every editor's keyframes, by editor name, saved as the host saves a project.</summary>
        public void Save(string file)
        {
            using (FileStream stream = File.Create(file))
            {
                // Keys are the editors' PropertyName values, so ToDictionary throws if two
                // top-level editors share a name.
                new BinaryFormatter().Serialize(stream, Editors.ToDictionary(editor => editor.PropertyName, editor => editor.GetKeyFrames()));
            }
        }

        /// <summary>Keyframes saved by Save, read back into each editor.</summary>
        public void Load(string file)
        {
            Dictionary<string, KeyFrame[]> saved;
            using (FileStream stream = File.OpenRead(file))
            {
                saved = (Dictionary<string, KeyFrame[]>)new BinaryFormatter().Deserialize(stream);
            }
            // Only editors named in the file are overwritten. Editors the file lacks keep their
            // keyframes, and names in the file with no matching editor are ignored. A file holding
            // anything but this dictionary type fails the cast above.
            foreach (IPropertyEditControl editor in Editors.Where(editor => saved.ContainsKey(editor.PropertyName)))
            {
                editor.SetKeyFrames(saved[editor.PropertyName]);
            }
        }

        /// <summary>
        /// Returns one property per editor, in editor order, each as that editor gives it for the
        /// frame.
        /// </summary>
        public IEffectProperty[] PropertiesAt(int frame) => Editors.Select(editor => editor.GetProperty(frame)).ToArray();

        /// <summary>The frame drawn by the effect with its properties at that frame.</summary>
        public Bitmap Render(Bitmap image, int frame) => Effect.ProcessingImage(image, PropertiesAt(frame));

        /// <summary>A deep copy, made as the host saves and loads keyframes.</summary>
        public static T Copy<T>(T graph)
        {
            // This works only when the graph and everything it reaches are marked Serializable.
            // The stream must be rewound to 0 before it can read back what was just written.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, graph);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }

    public static class Program
    {
        private const string Usage = "usage: Host.exe EFFECT OUT.png [--size WxH] [--frame N] [--image FILE] [--save FILE] [--load FILE] [NAME[@FRAME]=VALUE ...]";

        public static int Main(string[] args)
        {
            try
            {
                Run(args, Console.Out);
                return 0;
            }
            catch (HostException error)
            {
                Console.Error.WriteLine(error.Message);
                return 1;
            }
        }

        /// <summary>Runs the command line: renders the effect's frame to OUT.png and prints its properties.</summary>
        public static void Run(string[] args, TextWriter output)
        {
            // An argument starting with '--' must be one of the five known options and takes the
            // next argument as its value. Any other argument containing '=' is a setting and the
            // rest are positional, so an output path containing '=' is taken as a setting.
            List<string> positional = new List<string>(), settings = new List<string>();
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--"))
                {
                    // The option must be known and must have a value after it.
                    if (i + 1 == args.Length || !new[] { "--size", "--frame", "--image", "--save", "--load" }.Contains(args[i]))
                    {
                        throw new HostException(Usage);
                    }
                    // A repeated option keeps its last value; ++i skips the value just consumed.
                    options[args[i]] = args[++i];
                }
                else
                {
                    (args[i].Contains("=") ? settings : positional).Add(args[i]);
                }
            }
            // Exactly two positional arguments must remain: the effect name and the output PNG.
            if (positional.Count != 2)
            {
                throw new HostException(Usage);
            }

            Bitmap image = options.ContainsKey("--image") ? ReadImage(options["--image"]) : null;
            // The size comes from --size if given, else from the --image, else 640x360.
            Size size = options.ContainsKey("--size") ? ReadSize(options["--size"]) : image?.Size ?? new Size(640, 360);
            int frame = 0;
            // Without --frame the frame stays 0. NumberStyles.None refuses a sign, so a negative
            // frame is rejected.
            if (options.ContainsKey("--frame") && !int.TryParse(options["--frame"], NumberStyles.None, CultureInfo.InvariantCulture, out frame))
            {
                throw new HostException("--frame takes a frame number");
            }

            // The plug-in is always Effects.dll beside the host executable, whatever the current
            // directory.
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Effects.dll"));
            EffectSession session = new EffectSession(EffectSession.CreateEffect(plugin, positional[0]), size);
            // Loaded keyframes come first, then the command-line settings replace any at the same
            // frames, and only then is the project saved. The saved file therefore includes this
            // run's settings.
            if (options.ContainsKey("--load"))
            {
                session.Load(options["--load"]);
            }
            settings.ForEach(session.Apply);
            if (options.ContainsKey("--save"))
            {
                session.Save(options["--save"]);
            }

            // The properties are read once and used both to render and to print, so the printed
            // values are the ones the frame was drawn with. Without --image, the effect draws on a
            // new blank bitmap of the chosen size.
            IEffectProperty[] properties = session.PropertiesAt(frame);
            using (Bitmap result = session.Effect.ProcessingImage(image ?? new Bitmap(size.Width, size.Height), properties))
            {
                result.Save(positional[1], ImageFormat.Png);
            }
            foreach (IEffectProperty property in properties)
            {
                // A property that implements IGetString describes itself; otherwise its Value is
                // printed with invariant formatting. Trailing newlines are trimmed and inner ones
                // become ', ', so 'a\nb\n' prints as 'a, b'.
                string text = property is IGetString shown ? shown.GetString() : Convert.ToString(property.Value, CultureInfo.InvariantCulture);
                output.WriteLine(property.PropertyName + ": " + text.TrimEnd('\n').Replace("\n", ", "));
            }
        }

        private static Size ReadSize(string text)
        {
            // Only a lower-case 'x' separates the parts, and both must be positive: '640x360'
            // passes, while '640X360' and '0x10' fail.
            string[] parts = text.Split('x');
            if (parts.Length != 2 || !int.TryParse(parts[0], out int width) || !int.TryParse(parts[1], out int height) || width <= 0 || height <= 0)
            {
                throw new HostException("--size takes WxH, e.g. 640x360");
            }
            return new Size(width, height);
        }

        private static Bitmap ReadImage(string file)
        {
            try
            {
                using (Image image = Image.FromFile(file))
                {
                    // Drawing into a new 32bpp ARGB bitmap with an explicit width and height gives
                    // one pixel format at the image's pixel size, whatever its resolution setting.
                    // It also lets the file be released when the loaded Image is disposed.
                    Bitmap frame = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
                    using (Graphics graphics = Graphics.FromImage(frame))
                    {
                        graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                    }
                    return frame;
                }
            }
            catch (Exception error) when (error is IOException || error is ArgumentException || error is OutOfMemoryException)
            {
                throw new HostException("cannot read the image '" + file + "': " + error.Message);
            }
        }
    }
}
