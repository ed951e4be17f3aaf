/*
 * Plays a video from URL in a plain UIView through AVPlayer. The first Start builds the player and
 * its layer from URL as it is then, and later changes to URL do not rebuild it. Stop pauses and
 * does nothing before the first Start.
 */
using AVFoundation;
using Foundation;
using UIKit;

namespace Shared
{
	public class Video : View
	{
		string url;

		AVPlayer player;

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
			playUIView.Frame=new CoreGraphics.CGRect (0, 0, 1024, 1024);
		}
		/// <summary>
		/// Makes a player for URL, shown through a player layer on the view's layer.
		/// </summary>
		public void init(){
			player = AVPlayer.FromUrl (NSUrl.FromString (url));
			var playerLayer = AVPlayerLayer.FromPlayer (player);
			playerLayer.Frame = playUIView.Bounds;
			playUIView.Layer.AddSublayer (playerLayer);
		}
		public void Start(){
			if (player == null) {
				init ();
			}
			player.Play ();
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
			if (player != null) {
				player.Pause ();
			}
		}

	}
}
