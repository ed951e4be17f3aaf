/*
 * Wraps a UIWebView as this view's native view, scaled to fit pages and detecting all data types.
 * Load builds a request from a URL string and loads it.
 */
using Foundation;
using UIKit;

namespace Shared
{
	/// <summary>
	/// WebBrowser 內嵌網頁瀏覽器
	/// </summary>
	public class WebView : View
	{
		private UIWebView uiWebView {
			get {
				// The as cast yields null if the native view is not a UIWebView.
				return uiView as UIWebView;
				}
			set {
				uiView = value;  
			}
		}
		public WebView()
		{
			uiWebView = new UIWebView();
			uiWebView.ScalesPageToFit = true;
			uiWebView.DataDetectorTypes = UIDataDetectorType.All;
		}
		public void Load(string url)
		{
			uiWebView.LoadRequest(NSUrlRequest.FromUrl(NSUrl.FromString(url)));
		}
	}
}
