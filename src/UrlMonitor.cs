/*
 * Shows a repeatedly fetched image: a background task downloads URL with HTTP Basic credentials
 * about every 100 ms plus download time, decodes the bytes, rotates them on phones and sets the
 * result on the image view from the main thread. Every download, decode or display error is
 * swallowed and the loop just tries again.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
	public class UrlMonitor : View
	{
		public UrlMonitor ()
		{
			// Tag int.MinValue is what MyUILable.AddSubview requires before accepting a plain
			// UIImageView.
			uiView = new UIImageView{ Tag = int.MinValue };
		}

		public bool isStarted;

		object currentLoop;

		public string URL;

		public string UserName="";
		public string Password="";

		public void Start ()
		{
			// A second Start while running does nothing. After Stop, the loop ends at its next
			// check, also when Start has begun a new loop since.
			if (isStarted)
				return;
			isStarted = true;
			var loop = currentLoop = new object ();
			Task.Run (() => {
				while (isStarted && currentLoop == loop) {
					Thread.Sleep (100);
					try {
						using var webClient = new System.Net.WebClient ();
						webClient.Headers.Add("Accept-Encoding","gzip, deflate");
						// Builds the header from UserName, a colon and Password in ASCII, Base64
						// encoded, on every request.
						webClient.Headers.Add("Authorization", "Basic "+Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(UserName +":"+ Password)));
						var data = webClient.DownloadData (URL);
						var uiImage = UIImage.LoadFromData (NSData.FromArray (data));
						Application.RunOnMainThread (() => {
							try {
								(uiView as UIImageView).Image = rotateImage (uiImage);
							} catch {
							}
						});
					} catch {
					}
				}
			});
		}


		public void Stop ()
		{
			isStarted = false;
		}

		private UIImage rotateImage (UIImage image)
		{
			if (Application.IsPad) {
				return image;
			}
			// On phones the frame is redrawn a quarter turn round onto a canvas with width and
			// height swapped, e.g. 640×480 becomes 480×640; pads get the image unchanged.
			double angle = Math.PI / 2 * 3;
			CGRect tmpRect = new CGRect (0, 0, image.Size.Height, image.Size.Width);

			var middleX = -tmpRect.Size.Height;
			var middleY = 0;

			var scaleY = tmpRect.Size.Height / tmpRect.Size.Width;
			var scaleX = tmpRect.Size.Width / tmpRect.Size.Height;

			UIGraphics.BeginImageContext (tmpRect.Size);

			CGContext ctx = UIGraphics.GetCurrentContext ();

			ctx.TranslateCTM (0, tmpRect.Size.Height);
			ctx.ScaleCTM (1, -1); //翻转图片

			ctx.RotateCTM ((nfloat)angle); //旋转至右方向

			ctx.TranslateCTM ((nfloat)middleX, (nfloat)middleY);
			ctx.ScaleCTM ((nfloat)scaleY, (nfloat)scaleX); //缩放图片，长宽互换

			//绘图
			ctx.DrawImage (new CGRect (0, 0, tmpRect.Size.Width, tmpRect.Size.Height), image.CGImage);
			var result = UIGraphics.GetImageFromCurrentImageContext ();
			UIGraphics.EndImageContext ();
			return result;
		}

	}
}
