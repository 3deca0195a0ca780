/*
 * Turns an image into an opaque greyscale picture of its own alpha channel, optionally inverted,
 * as a host image effect. GetControls and GetDefaultProperty declare the same two boolean
 * settings, and ProcessingImage looks them up again by those exact names, so all three must stay
 * in step. The bitmap is repainted in place, first through a colour matrix and then, when
 * inversion is on, through a remap table.
 */
using System;
using System.Collections.Generic;
using nicoAE.Plugin;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Interface;
using System.Drawing.Imaging;
using System.Drawing;
using nicoAE.Plugin.Property;
using System.Windows.Forms;
using nicoAE.Plugin.Controls;

namespace Eltenix.SimpleDraw {
	public class AlphaChannel : IEffect {
		protected Form form;

		public void Initialize(IHost host, MediaInfo info) { }

		public string Category { get { return "色調変換"; } }

		public string PluginName { get { return "アルファチャンネル"; } }

		public MediaType CorrespondingType { get { return MediaType.Image | MediaType.Frame; } }

		public IPropertyEditControl[] GetControls() {
			return new IPropertyEditControl[] {
				new BooleanEditControl("有効"),
				new BooleanEditControl("反転"),
			};
		}

		public IEffectProperty[] GetDefaultProperty() {
			IEffectProperty[] prop = { 
				new BooleanProperty("有効", true), 
				new BooleanProperty("反転", false), 
			};
			return prop;
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName) {
			throw new NotImplementedException("//GetPresetProperty");
		}

		public bool PresetProperty { get { return false; } }

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
			throw new NotImplementedException("//ProcessingAudio");
		}

		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
			// Maps each property name to its position so settings are found by name, not order. A
			// repeated name keeps its last index, and a missing name makes the lookups below throw
			// KeyNotFoundException.
			Dictionary<string, int> indDic = new Dictionary<string, int>();
			for (int i = 0; i < property.Length; i++)
				indDic[property[i].PropertyName] = i;

			bool enabled = ((BooleanProperty)property[indDic["有効"]]).TypeSafeValue;
			bool invert = ((BooleanProperty)property[indDic["反転"]]).TypeSafeValue;

			if (enabled) {
				// GDI+ multiplies the row vector (R, G, B, A, 1) by this matrix. The fourth row
				// copies alpha into red, green and blue, and the last row sets the output alpha to
				// 1, so a pixel with alpha 128 becomes opaque (128, 128, 128).
				float[][] matrixItems = 
				{ 
					new float[] {0, 0, 0, 0, 0},
					new float[] {0, 0, 0, 0, 0},
					new float[] {0, 0, 0, 0, 0},
					new float[] {1, 1, 1, 0, 0},
					new float[] {0, 0, 0, 1, 1} 
				};
				
				ColorMatrix colormatrix = new ColorMatrix(matrixItems);

				ImageAttributes imgattribute = new ImageAttributes();
				imgattribute.SetColorMatrix(colormatrix);

				Graphics g = Graphics.FromImage(image);
				g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgattribute);
				// Removes the matrix so that the second draw applies only the remap table.
				imgattribute.ClearColorMatrix();

				if (invert) {
					// After the first pass every pixel is an opaque grey, so these 256 entries
					// cover them all; grey i maps to 255 - i, so alpha 200 ends as grey 55.
					ColorMap[] colormap = new ColorMap[256];
					for (int i = 0; i < colormap.Length; i++) {
						colormap[i] = new ColorMap();
						colormap[i].OldColor = Color.FromArgb(255, i, i, i);
						colormap[i].NewColor = Color.FromArgb(255, 255 - i, 255 - i, 255 - i);
					}
					imgattribute.SetRemapTable(colormap);

					g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgattribute);
				}
				g.Dispose();
				imgattribute.Dispose();
			}
			return image;
		}

		public void Dispose() { }
	}
}
