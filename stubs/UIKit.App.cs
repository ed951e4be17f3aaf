// Stand-in for the application side of iOS UIKit: screen, device, application and its delegate, windows
// and view controllers. Members marked "Host's part" do what the device or the user does on a phone.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public class UIScreen : NSObject
    {
        public static UIScreen MainScreen { get; } = new UIScreen();

        /// <summary>
        /// The bounds are fixed at 375 by 667 points and the scale at 2, whereas UIKit reports the
        /// device's own screen.
        /// </summary>
        public CGRect Bounds => new CGRect(0, 0, 375, 667);

        public nfloat Scale => 2;
    }

    public enum UIUserInterfaceIdiom
    {
        Unspecified = -1,
        Phone,
        Pad,
    }

    public class UIDevice : NSObject
    {
        public static UIDevice CurrentDevice { get; } = new UIDevice();

        /// <summary>Settable: host's part.</summary>
        public string SystemVersion { get; set; } = "12.4";

        /// <summary>Settable: host's part.</summary>
        public UIUserInterfaceIdiom UserInterfaceIdiom { get; set; } = UIUserInterfaceIdiom.Phone;
    }

    [Flags]
    public enum UIUserNotificationType : ulong
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    [Flags]
    public enum UIRemoteNotificationType : ulong
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    public class UIUserNotificationSettings : NSObject
    {
        /// <summary>
        /// categories is ignored and not kept, whereas UIKit stores them in the settings'
        /// Categories.
        /// </summary>
        public static UIUserNotificationSettings GetSettingsForTypes(UIUserNotificationType types, NSSet categories) =>
            new UIUserNotificationSettings { Types = types };

        public UIUserNotificationType Types { get; private set; }
    }

    public class UIApplicationDelegate : UIResponder
    {
        public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) => true;

        public virtual void OnResignActivation(UIApplication application)
        {
        }

        public virtual void DidEnterBackground(UIApplication application)
        {
        }

        public virtual void WillEnterForeground(UIApplication application)
        {
        }

        public virtual void OnActivated(UIApplication application)
        {
        }

        public virtual void WillTerminate(UIApplication application)
        {
        }

        public virtual void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
        }
    }

    public class UIApplication : UIResponder
    {
        public static UIApplication SharedApplication { get; private set; }

        public UIApplicationDelegate Delegate { get; private set; }

        public UIWindow KeyWindow { get; internal set; }

        public UIUserNotificationSettings CurrentUserNotificationSettings { get; private set; }

        public bool IsRegisteredForRemoteNotifications { get; private set; }

        public UIRemoteNotificationType EnabledRemoteNotificationTypes { get; private set; }

        /// <summary>Host's part: what the system was asked to open, in order.</summary>
        public List<NSUrl> OpenedUrls { get; } = new List<NSUrl>();

        /// <summary>
        /// The URL is only recorded, and the answer is always true, whereas UIKit returns false
        /// when nothing can open it.
        /// </summary>
        public bool OpenUrl(NSUrl url)
        {
            OpenedUrls.Add(url);
            return true;
        }

        public void RegisterUserNotificationSettings(UIUserNotificationSettings notificationSettings) => CurrentUserNotificationSettings = notificationSettings;

        /// <summary>
        /// Only the flag is set. The delegate's RegisteredForRemoteNotifications is never called
        /// with a device token, whereas iOS delivers one after registration succeeds.
        /// </summary>
        public void RegisterForRemoteNotifications() => IsRegisteredForRemoteNotifications = true;

        public void RegisterForRemoteNotificationTypes(UIRemoteNotificationType types) => EnabledRemoteNotificationTypes = types;

        /// <summary>Launches as iOS does: the application, its delegate, FinishedLaunching, then OnActivated.
        /// There is no run loop to wait in, so it returns.</summary>
        public static void Main(string[] args, Type principalClass, Type delegateClass)
        {
            SharedApplication = (UIApplication)Activator.CreateInstance(principalClass ?? typeof(UIApplication));
            SharedApplication.Delegate = (UIApplicationDelegate)Activator.CreateInstance(delegateClass);
            SharedApplication.Delegate.FinishedLaunching(SharedApplication, null);
            SharedApplication.Delegate.OnActivated(SharedApplication);
        }
    }

    public enum UIModalTransitionStyle
    {
        CoverVertical,
        FlipHorizontal,
        CrossDissolve,
    }

    public class UIViewController : UIResponder
    {
        UIView view;

        /// <summary>Made screen sized on first use; ViewDidLoad then runs once.</summary>
        public UIView View
        {
            get
            {
                if (view == null)
                {
                    view = new UIView(UIScreen.MainScreen.Bounds);
                    ViewDidLoad();
                }
                return view;
            }
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void DidReceiveMemoryWarning()
        {
        }

        public UIModalTransitionStyle ModalTransitionStyle { get; set; }

        public UIViewController PresentedViewController { get; private set; }

        public UIViewController PresentingViewController { get; private set; }

        public void PresentModalViewController(UIViewController modalViewController, bool animated)
        {
            PresentedViewController = modalViewController;
            modalViewController.PresentingViewController = this;
        }

        /// <summary>Called on the presented controller too, it dismisses through its presenter.</summary>
        public void DismissModalViewController(bool animated)
        {
            var presenter = PresentingViewController ?? this;
            if (presenter.PresentedViewController == null)
                return;
            presenter.PresentedViewController.PresentingViewController = null;
            presenter.PresentedViewController = null;
        }
    }

    public class UITabBarController : UIViewController
    {
        public UIViewController SelectedViewController { get; set; }
    }

    public class UINavigationController : UIViewController
    {
        public UIViewController VisibleViewController { get; set; }
    }

    public class UIWindow : UIView
    {
        public UIWindow(CGRect frame) : base(frame)
        {
        }

        public UIViewController RootViewController { get; set; }

        /// <summary>Becomes the key window and shows the root controller's view.</summary>
        public void MakeKeyAndVisible()
        {
            UIApplication.SharedApplication.KeyWindow = this;
            if (RootViewController != null)
                AddSubview(RootViewController.View);
        }
    }

    public enum UIImagePickerControllerSourceType
    {
        PhotoLibrary,
        Camera,
        SavedPhotosAlbum,
    }

    public enum UIImagePickerControllerCameraDevice
    {
        Rear,
        Front,
    }

    public class UIImagePickerControllerDelegate : NSObject
    {
        public virtual void FinishedPickingMedia(UIImagePickerController picker, NSDictionary info)
        {
        }

        public virtual void Canceled(UIImagePickerController picker)
        {
        }
    }

    public class UIImagePickerController : UINavigationController
    {
        /// <summary>Host's part: the cameras this device has.</summary>
        public static List<UIImagePickerControllerCameraDevice> CameraDevices { get; } = new List<UIImagePickerControllerCameraDevice>
        {
            UIImagePickerControllerCameraDevice.Rear, UIImagePickerControllerCameraDevice.Front,
        };

        public static bool IsCameraDeviceAvailable(UIImagePickerControllerCameraDevice cameraDevice) => CameraDevices.Contains(cameraDevice);

        public UIImagePickerControllerSourceType SourceType { get; set; }

        public UIImagePickerControllerDelegate Delegate { get; set; }

        /// <summary>Host's part: the user takes or chooses this photo.</summary>
        public void Pick(UIImage originalImage) =>
            Delegate?.FinishedPickingMedia(this, NSDictionary.FromObjectAndKey(originalImage, new NSString("UIImagePickerControllerOriginalImage")));

        /// <summary>Host's part: the user cancels.</summary>
        public void Cancel() => Delegate?.Canceled(this);
    }

    [Flags]
    public enum UIPopoverArrowDirection : ulong
    {
        Up = 1,
        Down = 2,
        Left = 4,
        Right = 8,
    }

    public class UIPopoverController : NSObject
    {
        public UIPopoverController(UIViewController viewController)
        {
            ContentViewController = viewController;
        }

        /// <summary>Host's part: the popover on screen, if any.</summary>
        public static UIPopoverController Presented { get; private set; }

        public UIViewController ContentViewController { get; }

        public CGSize PopoverContentSize { get; set; }

        public void PresentFromRect(CGRect rect, UIView view, UIPopoverArrowDirection arrowDirections, bool animated) => Presented = this;

        public void Dismiss(bool animated)
        {
            if (Presented == this)
                Presented = null;
        }
    }
}
