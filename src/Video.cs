using Foundation;
using UIKit;

namespace Shared
{
	public class Video : View
	{
		string url;

		UIView playUIView {
			get {
				return uiView;
			}
			set {
				uiView = value;
			}
		}

		public Video()
		{
			playUIView = new UIView ();
			// A fixed 1024×1024 frame until Width and Height are applied.
			playUIView.Frame=new CoreGraphics.CGRect (0, 0, 1024, 1024);
		}
		public void init(){
		}
		public void Start(){
		}
		public string URL {
			get {
				return url;
			}

			set {
				url = value;
			}
		}

		public void Stop(){

		}

	}
}
