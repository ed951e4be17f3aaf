/*
 * Presents the system image picker, from the camera or the photo library, and hands a callback the
 * path of a saved JPEG. All calls share one static picker and delegate, and each call overwrites
 * the stored callback and file name, so only the latest request is answered. When picking ends,
 * the delegate dismisses the picker or popover, redraws the image by its orientation, centre-crops
 * it to 16:9, raises JPEG quality in 0.1 steps and saves under Application.RootPath before
 * invoking the callback.
 */
using System;
using System.IO;
using Foundation;
using UIKit;
using System.Drawing;
using CoreGraphics;

namespace Shared
{
	public static class Camera
	{
		/// <summary>
		/// Created once in the static constructor with a CameraDelegate attached; TakePicture and
		/// SelectPicture only change its source type before presenting it.
		/// </summary>
		private static readonly UIImagePickerController _picker;
		/// <summary>
		/// Set by each TakePicture or SelectPicture call and read by the delegate when picking
		/// finishes or is cancelled.
		/// </summary>
		private static Action<string> _callback;
		private static string _fileName;
		/// <summary>
		/// Assigned only on the iPad library path; the delegate dismisses it, when set, on both
		/// finish and cancel.
		/// </summary>
		private static UIPopoverController _popover;

		static Camera ()
		{
			_picker = new UIImagePickerController ();
			_picker.Delegate = new CameraDelegate ();
		}
			
		public static void TakePicture (Action<string> callback, string fileName)
		{
			_fileName = fileName;
			_callback = callback;
			_picker.SourceType = UIImagePickerControllerSourceType.Camera;
			if (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad) {
				// Without a front camera the method returns here, so nothing is shown and the
				// callback is never invoked, although the new callback and file name are already
				// stored.
				if (!UIImagePickerController.IsCameraDeviceAvailable (UIImagePickerControllerCameraDevice.Front)) {
					return;
				}
				_picker.ModalTransitionStyle = UIModalTransitionStyle.CrossDissolve;
				currentVC.PresentModalViewController (_picker, true);
			} else {
				currentVC.PresentModalViewController (_picker, true);
			}
		}

		public static void SelectPicture (Action<string> callback, string fileName)
		{
			_fileName = fileName;
			_callback = callback;
			_picker.SourceType = UIImagePickerControllerSourceType.PhotoLibrary;
			if (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad) {
				// On iPad the library picker is shown as a popover that is queued on the main
				// queue, with a fixed anchor rectangle. It is kept until picking ends dismisses it.
				NSOperationQueue.MainQueue.AddOperation (new Action (() => {
					_picker.ModalTransitionStyle = UIModalTransitionStyle.CoverVertical;
					_popover = new UIPopoverController (_picker) { PopoverContentSize = Application.RootFrameLayout.Frame.Size };
					_popover.PresentFromRect (new CGRect (95, 235, 300, 300), Application.RootFrameLayout, UIPopoverArrowDirection.Down | UIPopoverArrowDirection.Left, true);
				}));
			} else {
				currentVC.PresentModalViewController (_picker, true);
			}
		}

		/// <summary>
		/// Resolved on every use, starting from the key window's root controller, so the picker is
		/// presented from whatever controller is frontmost at call time.
		/// </summary>
		private static UIViewController currentVC {
			get {
				var rootController = UIApplication.SharedApplication.KeyWindow.RootViewController;
				return getCurrentVCFrom (rootController);
			}
		}

		private static UIViewController getCurrentVCFrom (UIViewController rootVC)
		{
			if (rootVC.PresentedViewController != null) {
				rootVC = rootVC.PresentedViewController;
			}
			UIViewController currentVC;
			// Types are compared exactly, so a subclass of UITabBarController or
			// UINavigationController is returned itself rather than descended into.
			if (rootVC.GetType () == typeof(UITabBarController)) {
				currentVC = getCurrentVCFrom (((UITabBarController)rootVC).SelectedViewController);
			} else if (rootVC.GetType () == typeof(UINavigationController)) {
				currentVC = getCurrentVCFrom (((UINavigationController)rootVC).VisibleViewController);
			} else {
				currentVC = rootVC;
			}
			return currentVC;
		}

		private class CameraDelegate : UIImagePickerControllerDelegate
		{
			public override void FinishedPickingMedia (UIImagePickerController picker, NSDictionary info)
			{
				picker.DismissModalViewController (true);
				_popover?.Dismiss (true);
				var image = info.ValueForKey (new NSString ("UIImagePickerControllerOriginalImage")) as UIImage;
				image = rotateImage (image);
				var imageWidth = image.CGImage.Width;
				var imageHeight = image.CGImage.Height;
				// Example: a 4000×3000 photo has ratio 1.33, below 16/9, so the width stays and h
				// = 2250, y = 375; a 1920×800 image (ratio 2.4) keeps its height, with w ≈ 1422
				// and x ≈ 249.
				var radio = (float)imageWidth / (float)imageHeight;
				var screenRadio = 16.0f / 9.0f;
				nfloat x = 0;
				nfloat y = 0;
				nfloat w = imageWidth;
				nfloat h = imageHeight;
				if (screenRadio < radio) {
					w = imageHeight * screenRadio;
					x = (imageWidth - w) / 2f;
				} else {
					h = imageWidth / screenRadio;
					y = (imageHeight - h) / 2f;
				}
				var image2 = UIImage.FromImage(image.CGImage.WithImageInRect(new CGRect(x, y, w, h)));
				var fileName = Path.Combine (Application.RootPath, _fileName);
				NSError error = null;
				// Quality rises by 0.1 while the encoded size is at most 204800 bytes, so the
				// saved data is the first encoding larger than 200 KB, or the last one tried near
				// quality 1 if none gets that large.
				var quality = 0.1f;
				var data =image2 .AsJPEG (quality);
				while (quality < 1 && 200*1024>=data.Length) {
					quality += 0.1f;
					data = image2.AsJPEG (quality);
				}
				// A failed save is only logged; the callback still receives the path.
				if (!data.Save (fileName, false, out error)) {
					Console.WriteLine ("保存图片失");
				}
				_callback.Invoke (fileName);
			}

			/// <summary>
			/// Cancelling passes null to the callback, so callers must handle a null path.
			/// </summary>
			public override void Canceled (UIImagePickerController picker)
			{
				picker.DismissModalViewController (true);
				_popover?.Dismiss (true);
				_callback.Invoke (null);
			}


			/// <summary>
			/// Each orientation case builds a drawing transform, and the four Left and Right cases
			/// swap canvas width and height, e.g. a 4000×3000 image tagged Right gives a 3000×4000
			/// result.
			/// </summary>
			private UIImage rotateImage (UIImage aImage)
			{
				CGImage imgRef = aImage.CGImage;
				nint width = imgRef.Width;
				nint height = imgRef.Height;
				CGAffineTransform transform = CGAffineTransform.MakeIdentity ();
				var bounds = new CGRect (0, 0, width, height);
				nfloat scaleRatio = 1;
				nfloat boundHeight;
				var orient = aImage.Orientation;
				nfloat PI = MathF.PI;
				switch (orient) {
				case UIImageOrientation.Up:
					transform = CGAffineTransform.MakeIdentity ();
					break;
				case UIImageOrientation.UpMirrored:
					transform = CGAffineTransform.MakeTranslation (width, 0.0f);
					transform = CGAffineTransform.Scale (transform, -1.0f, 1.0f);
					break;
				case UIImageOrientation.Down:
					transform = CGAffineTransform.MakeTranslation (width, height);
					transform = CGAffineTransform.Rotate (transform, PI);
					break;
				case UIImageOrientation.DownMirrored:
					transform = CGAffineTransform.MakeTranslation (0.0f, height);
					transform = CGAffineTransform.Scale (transform, 1.0f, -1.0f);
					break;
				case UIImageOrientation.LeftMirrored:
					boundHeight = bounds.Height;
					bounds.Height = bounds.Size.Width;
					bounds.Width = boundHeight;
					transform = CGAffineTransform.MakeTranslation (height, width);
					transform = CGAffineTransform.Scale (transform, -1.0f, 1.0f);
					transform = CGAffineTransform.Rotate (transform, 3.0f * PI / 2.0f);
					break;
				case UIImageOrientation.Left:
					boundHeight = bounds.Height;
					bounds.Height = bounds.Width;
					bounds.Width = boundHeight;
					transform = CGAffineTransform.MakeTranslation (0.0f, width);
					transform = CGAffineTransform.Rotate (transform, 3.0f * PI / 2.0f);
					break;
				case UIImageOrientation.RightMirrored:
					boundHeight = bounds.Height;
					bounds.Height = bounds.Width;
					bounds.Width = boundHeight;
					transform = CGAffineTransform.MakeScale (-1.0f, 1.0f);
					transform = CGAffineTransform.Rotate (transform, PI / 2.0f);
					break;
				case UIImageOrientation.Right:
					boundHeight = bounds.Height;
					bounds.Height = bounds.Width;
					bounds.Width = boundHeight;
					transform = CGAffineTransform.MakeTranslation (height, 0.0f);
					transform = CGAffineTransform.Rotate (transform, PI / 2.0f);
					break;
				}

				// BeginImageContext uses a scale of 1, so the canvas size in points equals the
				// output size in pixels.
				UIGraphics.BeginImageContext (bounds.Size);

				var context = UIGraphics.GetCurrentContext ();

				// The context is flipped by the canvas height before the orientation transform
				// because Core Graphics draws bottom-up. Left and Right flip horizontally and shift
				// by height instead.
				if ((orient == UIImageOrientation.Right) || (orient == UIImageOrientation.Left)) {
					context.ScaleCTM (-scaleRatio, scaleRatio);
					context.TranslateCTM (-height, 0);
				} else {
					context.ScaleCTM (scaleRatio, -scaleRatio);
					context.TranslateCTM (0, -bounds.Height);
				}
				context.ConcatCTM (transform);

				UIGraphics.GetCurrentContext ().DrawImage (new CGRect(0,0, width, height), imgRef);
				UIImage imageCopy = UIGraphics.GetImageFromCurrentImageContext ();
				UIGraphics.EndImageContext ();

				return imageCopy;
			}
		}
	}
}
