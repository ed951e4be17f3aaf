/*
 * Exposes a UILabel subclass as a View: text, font size, colour and line mode map onto MyUILable,
 * and Text is also stored so Refresh can push it again once IsCanRefresh allows. MyUILable
 * forwards its touches to the owning View and refuses plain UIImageView subviews unless they carry
 * tag int.MinValue.
 */
using System;
using UIKit;
using CoreGraphics;

namespace Shared
{
	public class TextView : View
	{
		int textID;
		MyUILable uILable;
		public TextView ()
		{
			uiView = uILable = new MyUILable (this);
		}

		public float TextSize {
			get {
				return (float)uILable.TextSize.PointSize;
			}
			set {
				uILable.TextSize = UIKit.UIFont.SystemFontOfSize (value);
			}
		}

		public int TextID {
			get {
				return textID;
			}
			set {
				textID = value;
				// Looks the string up with Language.StringByID and assigns it through Text, so the
				// same refresh check applies.
				Text = Language.StringByID (TextID);
			}
		}

		string text = "";
		public string Text {
			get {
				return text;
			}
			set {
				text = value;
				// The value is kept even when the label can't refresh yet; Refresh re-assigns it
				// later.
				if (!IsCanRefresh)
					return;
				uILable.Text=value;
			}
		}

		public uint TextColor {
			get {
				nfloat red, green, blue, alpha;
				uILable.TextColor.GetRGBA (out red, out green, out blue, out alpha);
				red *= 255;
				green *= 255;
				blue *= 255;
				alpha *= 255;
				// Packs AARRGGBB, as the setter reads it, so 0xFF336699 reads back as set.
				return (uint)(alpha * 256 * 256 * 256 + red * 256 * 256 + green * 256 + blue);
			}
			set {
				// Decodes AARRGGBB, e.g. 0x80FF0000 gives red 255, green 0, blue 0, alpha 128.
				byte red = (byte)((value / 256 / 256) % 256);
				byte green = (byte)((value / 256) % 256);
				byte blue = (byte)(value % 256);
				byte alpha = (byte)((value / 256 / 256 / 256) % 256);
				uILable.TextColor = UIColor.FromRGBA (red, green, blue, alpha);
			}
		}

		public bool IsMoreLines{
			get{
				return uILable.IsMoreLines;
			}
			set{
				uILable.IsMoreLines = value;
			}
		}

		public override void Refresh ()
		{
			base.Refresh ();
			Text = Text;
		}
	}

	class MyUILable:UILabel
	{
		View view;
		bool isMoreLines;

		public MyUILable(View view){
			this.view = view;
			// Centred text; a line too long is shortened with an ellipsis in its middle.
			this.LineBreakMode = UILineBreakMode.MiddleTruncation;
			this.TextAlignment = UITextAlignment.Center;
		}

		public bool IsMoreLines{
			get{
				return isMoreLines;
			}
			set{
				isMoreLines = value;
				if (isMoreLines) {
					// Zero lines means no line limit, so the text wraps as far as the frame
					// allows.
					Lines = 0;
				} else {
					Lines = 1;
				}
			}
		}

		public override void TouchesBegan (Foundation.NSSet touches, UIEvent evt)
		{
			view.TouchEvent(Shared.EventActions.Down,(touches.AnyObject as UITouch).LocationInView(this));
		}

		public override void TouchesMoved (Foundation.NSSet touches, UIEvent evt)
		{
			view.TouchEvent(Shared.EventActions.Move,(touches.AnyObject as UITouch).LocationInView(this));
		}

		public override void TouchesEnded (Foundation.NSSet touches, UIEvent evt)
		{
			view.TouchEvent(Shared.EventActions.Up,(touches.AnyObject as UITouch).LocationInView(this));
		}

		public override void AddSubview (UIView view)
		{
			// Exact type match only: UIImageView subclasses pass, and a plain UIImageView is
			// accepted only with tag int.MinValue, the tag UrlMonitor and ViewGroup set on their
			// image views.
			if (view.GetType () == typeof(UIImageView)) {
				if (view.Tag != int.MinValue) {
					return;
				}
			}
			base.AddSubview (view);	
		}

		public new string Text{
			get{
				return base.Text;
			}
			set{
				base.Text = value;
			}
		}

		public new UIColor TextColor{
			get{
				return base.TextColor;
			}
			set{
				base.TextColor = value;
			}
		}


		public UIFont TextSize{
			get{
				return base.Font;
			}
			set{
				base.Font = value;
			}
		}
			
	}
}
