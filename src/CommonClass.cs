/*
 * Each method wraps the given string in an NSUrl and asks the shared application to open it, so
 * callers must pass a full URL with its scheme.
 */
using CoreGraphics;
using Foundation;
using UIKit;
using MediaPlayer;
using AVFoundation;


namespace Shared
{
    public static class CommonClass
    {
        public static void OpenApp(string packageName)
        {
            UIApplication.SharedApplication.OpenUrl(new NSUrl(packageName));
        }

        public static void OpenAction(string action)
        {
            UIApplication.SharedApplication.OpenUrl(new NSUrl(action));
        }
    }

    public class Ezviz
    {
        public static void OpenEzviz(string url)
        {
            UIApplication.SharedApplication.OpenUrl(new NSUrl(url));
        }
    }
}
