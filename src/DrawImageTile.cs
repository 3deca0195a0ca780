/*
 * A video effect that fills the whole frame with a tiled, transformed frame taken from another
 * timeline. ProcessingImage looks up its settings by property name and fetches one source frame.
 * It copies that frame into a tile with the opacity applied to its alpha, then wraps the tile in a
 * TextureBrush and moves the brush by anchor, scale, rotation and position. It paints that brush
 * over the input bitmap in place and can draw an anchor marker on top. Initialize must run before
 * GetDefaultProperty and ProcessingImage, because it fills the name lists both of them use.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using nicoAE.Plugin;
using nicoAE.Plugin.Utils;
using nicoAE.Plugin.Package;
using nicoAE.Plugin.Interface;
using nicoAE.Plugin.Utils.Tween;
using nicoAE.Plugin.Controls;
using nicoAE.Plugin.Property;
using nicoAE._3DUtils;
using NumDictionary = System.Collections.Generic.SortedDictionary<double, string[]>;

namespace Eltenix.SimpleDraw {
	[UseTimeline]
	public class DrawImageTile : IEffect {
		
		/// <summary>
		/// Host handed to the timeline property in GetDefaultProperty.
		/// </summary>
		IHost myHost;
		
		/// <summary>
		/// Names of WrapMode in enum order. The stored "並べ方" value is an index into this array, and
		/// ProcessingImage parses the chosen name back into a WrapMode.
		/// </summary>
		string[] wrapModeNameList;
		/// <summary>
		/// Names of CompositingQuality. The "品質" index selects one of these, and index 0 is the
		/// default.
		/// </summary>
		string[] compQualityNameList;
		
		protected Form form;
		
		public void Initialize(IHost host, MediaInfo info) {
			this.myHost = host;
			wrapModeNameList = Enum.GetNames(typeof(WrapMode));
			compQualityNameList = Enum.GetNames(typeof(CompositingQuality));
		}
		
		public string Category {
			get { return "マルチ"; }
		}

		public string PluginName {
			get { return "イメージタイル"; }
		}

		public MediaType CorrespondingType {
			get { return MediaType.Video; }
		}

		/// <summary>
		/// Each control name matches a property name in GetDefaultProperty, and ProcessingImage
		/// reads values by these names.
		/// </summary>
		public IPropertyEditControl[] GetControls() {
			return new IPropertyEditControl[]{
				new BooleanEditControl("有効"),
				new TimelineEditControl("イメージ", MediaType.Video),
				new BooleanEditControl("エフェクト"),
				new Int32EditControl("指定フレーム"),
				new SingleEditControl("不透明度"),
				new SelectableEditControl("並べ方"),
				new SizeFOrPointFEditControl("アンカーポイント", SoPEditType.Point),
				new SizeFOrPointFEditControl("位置", SoPEditType.Point),
				new SizeFOrPointFEditControl("スケール", SoPEditType.Size),
				new RadianFEditControl("回転"),
				new ReverseEditControl("アンカーマーカー表示"),
				new SelectableEditControl("品質")
			};
		}

		/// <summary>
		/// "指定フレーム" defaults to 0, which means following the timeline's own frame. Opacity is
		/// limited to 0 to 100, and scale defaults to 100 percent on both axes.
		/// </summary>
		public IEffectProperty[] GetDefaultProperty() {
			return new IEffectProperty[]{
				new BooleanProperty("有効", true),
				new TimelineProperty("イメージ", myHost),
				new BooleanProperty("エフェクト", true),
				new Int32Property("指定フレーム", 0, int.MaxValue, 0),
				new SingleProperty("不透明度", 100, 100, 0),
				new SelectableProperty("並べ方", wrapModeNameList, 0),
				new PointFProperty("アンカーポイント", new PointF(0, 0), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
				new PointFProperty("位置", new PointF(0, 0), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
				new SizeFProperty("スケール", new SizeF(100, 100), float.MaxValue, float.MinValue, float.MaxValue, float.MinValue),
				new RadianFProperty("回転", 0, 0.0f),
				new BooleanProperty("アンカーマーカー表示", false),
				new SelectableProperty("品質", compQualityNameList, 0)
			};
		}

		public KeyFrame[] GetPresetProperty(int index, string propertyName) {
			return null;
		}

		public bool PresetProperty {
			get { return false; }
		}

		public byte[] ProcessingAudio(byte[] audio, IEffectProperty[] property) {
			return audio;
		}

		public Bitmap ProcessingImage(Bitmap image, IEffectProperty[] property) {
			// プロパティの整数テーブル Dictionary<string, int>
			Dictionary<string, int> propertyTable = new Dictionary<string, int>();
			// Maps each property name to its position. With duplicate names the last one wins, and
			// a name that is missing makes the lookups below throw KeyNotFoundException.
			for(int i = 0; i < property.Length; i++) {
				propertyTable[property[i].PropertyName] = i;
			}
			
			bool Enable = ((BooleanProperty)property[propertyTable["有効"]]).TypeSafeValue;
			ITimeline Image = ((TimelineProperty)property[propertyTable["イメージ"]]).Timeline;
			int ImageFrame = ((TimelineProperty)property[propertyTable["イメージ"]]).Index;
			bool UseEffect = ((BooleanProperty)property[propertyTable["エフェクト"]]).TypeSafeValue;
			int SpecifyFrame = ((Int32Property)property[propertyTable["指定フレーム"]]).TypeSafeValue;
			float Opacity = ((SingleProperty)property[propertyTable["不透明度"]]).TypeSafeValue;
			int Wrap = ((SelectableProperty)property[propertyTable["並べ方"]]).TypeSafeValue;
			float AnchorX = ((PointFProperty)property[propertyTable["アンカーポイント"]]).X;
			float AnchorY = ((PointFProperty)property[propertyTable["アンカーポイント"]]).Y;
			float PositionX = ((PointFProperty)property[propertyTable["位置"]]).X;
			float PositionY = ((PointFProperty)property[propertyTable["位置"]]).Y;
			float ScaleX = ((SizeFProperty)property[propertyTable["スケール"]]).Width;
			float ScaleY = ((SizeFProperty)property[propertyTable["スケール"]]).Height;
			float Angle = ((RadianFProperty)property[propertyTable["回転"]]).Angle;
			bool AnchorMarkerDraw = ((BooleanProperty)property[propertyTable["アンカーマーカー表示"]]).TypeSafeValue;
			int CompQuality = ((SelectableProperty)property[propertyTable["品質"]]).TypeSafeValue;
			
			
			// When the effect is disabled or no timeline is chosen, the input frame is returned
			// unchanged.
			if(Enable && Image != null){
				Bitmap imageB = null;
				
				// A value of 0 follows the timeline property's Index. Any other value is 1-based,
				// so 1 fetches frame 0.
				if(SpecifyFrame == 0){
					imageB = Image.GetImage(ImageFrame, UseEffect).Image;
				} else {
					imageB = Image.GetImage(SpecifyFrame - 1, UseEffect).Image;
				}
				// The tile is exactly the size of the fetched source frame.
				int tileWidth = imageB.Width;	int tileHeight = imageB.Height;
				
				Bitmap tileBitmap = new Bitmap(tileWidth, tileHeight);
				Graphics gt = Graphics.FromImage(tileBitmap);
				
				/// 不透明度(読み込み時にアルファチャンネルを設定)
				ColorMatrix cm = new ColorMatrix();
				cm.Matrix00 = 1f;
				cm.Matrix11 = 1f;
				cm.Matrix22 = 1f;
				// Only the alpha row is scaled. For example, Opacity 50 multiplies every pixel's
				// alpha by 0.5, and the colour channels keep their values.
				cm.Matrix33 = Opacity / 100;
				cm.Matrix44 = 1f;
				ImageAttributes ia = new ImageAttributes();
				ia.SetColorMatrix(cm);
				// SourceCopy writes the scaled alpha straight into the blank tile instead of
				// blending it.
				gt.CompositingMode = CompositingMode.SourceCopy;
				gt.DrawImage(imageB, new Rectangle(0, 0, imageB.Width, imageB.Height), 0, 0, imageB.Width, imageB.Height, GraphicsUnit.Pixel, ia);
				
				/// ブラシ作成
				WrapMode wrap = (WrapMode)Enum.Parse(typeof(WrapMode), wrapModeNameList[Wrap]);
				TextureBrush brush = new TextureBrush(tileBitmap, wrap);
				
				/// 位置指定
				brush.TranslateTransform(-AnchorX, -AnchorY, MatrixOrder.Append);	// アンカーポイント
				// The transforms are appended, so they apply in order: anchor, then scale, then
				// rotation, then position. With anchor (10,0) and scale 200, tile point (10,0)
				// moves to the origin, stays there when scaled and rotated, and ends at Position.
				// The anchor therefore always lands on Position.
				brush.ScaleTransform(ScaleX / 100, ScaleY / 100, MatrixOrder.Append);	// スケール
				brush.RotateTransform(Angle, MatrixOrder.Append);		// 回転
				brush.TranslateTransform(PositionX, PositionY, MatrixOrder.Append);	// 位置
				
				Graphics g = Graphics.FromImage(image);
				// When the Invalid entry is chosen, the Graphics keeps its default compositing
				// quality.
				if(!compQualityNameList[CompQuality].Equals(CompositingQuality.Invalid.ToString())){g.CompositingQuality = (CompositingQuality)Enum.Parse(typeof(CompositingQuality), compQualityNameList[CompQuality]);}
				
				// Paints the target bitmap itself, so the caller's image is changed in place.
				g.FillRectangle(brush, 0, 0, image.Width, image.Height);// 格子状に塗りつぶし
				
				// Tile resources are released here, but g is still needed for the marker.
				gt.Dispose();
				brush.Dispose();
				tileBitmap.Dispose(); ia.Dispose();
				
				/// アンカーマーカー表示
				if(AnchorMarkerDraw){
					// A 50x50 crosshair with two rings, centred at (25,25).
					Bitmap anchorMarker = new Bitmap(50, 50);
					Graphics gm = Graphics.FromImage(anchorMarker);
					Pen pen = new Pen(Color.Yellow, 5);	Pen pen2 = new Pen(Color.Blue, 1);
					gm.DrawEllipse(Pens.White, new RectangleF(16, 16, 18, 18));
					gm.DrawEllipse(Pens.Black, new RectangleF(18, 18, 14, 14));
					gm.DrawLine(pen, 0, 25, 50, 25);	gm.DrawLine(pen, 25, 0, 25, 50);
					gm.DrawLine(pen2, 0, 25, 50, 25);	gm.DrawLine(pen2, 25, 0, 25, 50);
					
					// The marker is drawn centred at Position+Anchor. It is shifted by
					// -(Position+Anchor), rotated, then shifted by +Position, so its centre ends
					// on Position and turns with Angle.
					g.ResetTransform();
					g.TranslateTransform(-PositionX-AnchorX, -PositionY-AnchorY);
					g.RotateTransform(Angle, MatrixOrder.Append);
					g.TranslateTransform(PositionX, PositionY, MatrixOrder.Append);
					g.DrawImage(anchorMarker, PositionX+AnchorX-anchorMarker.Width/2, PositionY+AnchorY-anchorMarker.Height/2, anchorMarker.Width, anchorMarker.Height);
					anchorMarker.Dispose(); pen.Dispose(); pen2.Dispose(); gm.Dispose();
				}
				
				g.Dispose();
			}
			// Returns the same bitmap object that was passed in.
			return image;
		}

		public void Dispose() {
		}

	}	
}
