/*
 * Turns a colour image into a touch colour picker: each touch down, move and up goes to the owning
 * View's TouchEvent, then the pixel under the finger is sampled and ColorChaged is raised with its
 * RGB bytes, except when all three are zero.
 */
using System;
using UIKit;
using Foundation;
using CoreGraphics;
using CoreImage;

namespace Shared
{
	public class ColorPicker : View
	{
		MyUIImageView myUIImageView {
			get {
				return uiView as MyUIImageView;
			}

			set {
				uiView = value;
			}
		}

		public ColorPicker ()
		{
			myUIImageView = new MyUIImageView (this);
		}

		public override void Refresh ()
		{
			base.Refresh ();
		}

		string colorImagePath;
		public string ColorImagePath {
			get {
				return colorImagePath;
			}
			set {
				colorImagePath = value;
				myUIImageView.Image =UIImage.FromFile(Shared.IO.FileUtils.GetImageFilePath(colorImagePath));
			}
		}

		/// <summary>
		/// Receives three bytes, red, green and blue, each 0–255; alpha is not passed.
		/// </summary>
		public event EventHandler<byte[]> ColorChaged;

		class MyUIImageView:UIImageView
		{
			View _view;
			public MyUIImageView (View view)
			{
				_view = view;
				this.UserInteractionEnabled = true;
			}

			public override void TouchesBegan (Foundation.NSSet touches, UIKit.UIEvent evt)
			{
				var thumb = touches.AnyObject as UITouch;
				_view.TouchEvent (EventActions.Down, thumb.LocationInView (this));
				colorChaged (colorAtPixel (thumb.LocationInView (this)));
			}

			public override void TouchesMoved (Foundation.NSSet touches, UIKit.UIEvent evt)
			{
				var thumb = touches.AnyObject as UITouch;
				_view.TouchEvent (EventActions.Move, thumb.LocationInView (this));
				colorChaged (colorAtPixel (thumb.LocationInView (this)));
			}

			void colorChaged (UIColor uiColor)
			{
				nfloat r, g, b, a;
				uiColor.GetRGBA (out r, out g, out b, out a);
				// Because the bitmap is premultiplied, fully transparent pixels also read as 0,0,0
				// and are skipped here.
				if (r == 0 && g == 0 && b == 0) {
					return;
				}
				if (_view != null && ((ColorPicker)_view).ColorChaged != null) {
					(_view as ColorPicker).ColorChaged (_view, new byte[]{ (byte)(r * 255), (byte)(g * 255), (byte)(b * 255), });
				}
			}

			public override void TouchesEnded (Foundation.NSSet touches, UIKit.UIEvent evt)
			{
				var thumb = touches.AnyObject as UITouch;
				_view.TouchEvent (EventActions.Up, thumb.LocationInView (this));
				colorChaged (colorAtPixel (thumb.LocationInView (this)));
			}

			private UIColor colorAtPixel (CGPoint point)
			{
				// Maps the touch from view points to image coordinates, e.g. a 300-wide image in a
				// 150-wide frame turns x = 50 into column 100.
				var x = (int)(point.X * Image.Size.Width / Frame.Width);
				var y = (int)(point.Y * Image.Size.Height / Frame.Height);
				using (var cgImage = Image.CGImage) {
					using (var colorSpace = CGColorSpace.CreateDeviceRGB ()) {
						var bytesPerPixel = 4;
						var bitsPerComponent = 8;
						var pixelData = new byte[bytesPerPixel];
						// A 1×1 RGBA canvas: drawing the whole image into it with Copy blending
						// leaves only the pixel under the translation in pixelData.
						using (var context = new CGBitmapContext (pixelData, 1, 1, bitsPerComponent, bytesPerPixel, colorSpace, CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big)) {
							context.SetBlendMode (CGBlendMode.Copy);
							// Core Graphics counts y from the bottom, so for a 300-high image and
							// y = 100 the shift is 101 − 300 = −199, moving that row onto the
							// single pixel row.
							context.TranslateCTM (-x, (nfloat)(y + 1 - Image.Size.Height));
							context.DrawImage (new CGRect (0, 0, Image.Size.Width, Image.Size.Height), cgImage);
							var red = (pixelData [0]) / 255f;
							var green = (pixelData [1]) / 255f;
							var blue = (pixelData [2]) / 255f;
							var alpha = (pixelData [3]) / 255f;
							return UIColor.FromRGBA ((nfloat)red, (nfloat)green, (nfloat)blue, (nfloat)alpha);
						}
					}
				}
			}
		}
	}
}
