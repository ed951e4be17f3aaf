using System;
using Foundation;
using UIKit;

namespace Shared
{
    /// <summary>
    /// The app's root: RootFrameLayout is set by BaseViewController.ViewDidLoad, and MainPage is the
    /// page over it that views are put on.
    /// </summary>
    public static class Application
    {
        static UIView rootFrameLayout;

        public static UIView RootFrameLayout
        {
            get
            {
                return rootFrameLayout;
            }
            set
            {
                rootFrameLayout = value;
                // Its Parent is a RootView, so IsCanRefresh holds for all that is put under it.
                MainPage = new FrameLayout(value) { Parent = new RootView() };
            }
        }

        public static FrameLayout MainPage { get; private set; }

        public static int CurrentWidth
        {
            get { return (int)RootFrameLayout.Frame.Width; }
        }

        public static int CurrentHeight
        {
            get { return (int)RootFrameLayout.Frame.Height; }
        }

        public static bool IsPad
        {
            get { return UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad; }
        }

        /// <summary>
        /// The title size of new buttons.
        /// </summary>
        public static float FontSize = 14;

        /// <summary>
        /// The app's Documents folder.
        /// </summary>
        public static string RootPath
        {
            get { return NSSearchPath.GetDirectories(NSSearchPathDirectory.DocumentDirectory, NSSearchPathDomain.User, true)[0]; }
        }

        /// <summary>
        /// Gets the longitude and latitude of each new location.
        /// </summary>
        public static Action<double, double> LocationAction;

        public static void RunOnMainThread(Action action)
        {
            NSOperationQueue.MainQueue.AddOperation(action);
        }
    }
}
