/*
 * Forwards the iOS app lifecycle to optional static hooks and starts the app's shared services at
 * launch. During launch it registers for push notifications, touches MusicInfo so the
 * media-library scan starts, calls Volume.Init and starts location updates, and only then calls
 * FinishedLaunchingAction. Each later lifecycle override calls its matching static action when one
 * is set. Location fixes go to Application.LocationAction and the push token goes to
 * DeviceTokenAction.
 */
using AVFoundation;
using System;
using CoreLocation;
using Foundation;
using UIKit;
using MediaPlayer;

namespace Shared
{
    public class BaseApplicationDelegate : UIApplicationDelegate
    {


        /// <summary>
        /// Kept in a field so the manager stays referenced for as long as the delegate lives and
        /// keeps delivering updates.
        /// </summary>
        CLLocationManager locationManager;
        public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
        {
            registerForRemoteNotification(application);
            // The instance is thrown away; creating it runs MusicInfo's static constructor, which
            // starts the background media-library scan.
            new MusicInfo();
            com.renveto.on.Volume.Init();
            locate();

            // The host hook runs after all built-in setup, so by then notification registration,
            // the music scan and location updates have all been started.
            if (FinishedLaunchingAction != null)
            {
                FinishedLaunchingAction(application, launchOptions);
            }
            return true;
        }

        private void registerForRemoteNotification(UIApplication application)
        {
            // Major system version, taken from the text before the first dot, e.g. "12.4.1" gives
            // 12.
            int SysVerison = Int32.Parse(UIDevice.CurrentDevice.SystemVersion.Split('.')[0]);

            //远程通知
            if (8 <= SysVerison)
            {
                // From version 8 on, alert, badge and sound permission is requested through
                // user-notification settings and remote registration is a separate call. Older
                // systems register the same three types in one call.
                var types = UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound;
                var settings = UIUserNotificationSettings.GetSettingsForTypes(types, null);
                application.RegisterUserNotificationSettings(settings);
                application.RegisterForRemoteNotifications();
            }
            else
            {
                application.RegisterForRemoteNotificationTypes(UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound |
                UIRemoteNotificationType.Alert);
            }
        }

        void locate()
        {
            locationManager = new CLLocationManager();
            // Accuracy is in metres (100 m), and the distance filter means a new fix is reported
            // only after about 10 m of movement.
            locationManager.DesiredAccuracy = 100;
            locationManager.PausesLocationUpdatesAutomatically = false;
            locationManager.DistanceFilter = 10;

            locationManager.LocationsUpdated += (object sender, CLLocationsUpdatedEventArgs e) =>
            {
                // Only the last, most recent location in the batch is reported, and it is passed
                // longitude first, then latitude.
                CLLocation newLocation = e.Locations[e.Locations.Length - 1];
                if (Application.LocationAction != null)
                {
                    Application.LocationAction(newLocation.Coordinate.Longitude, newLocation.Coordinate.Latitude);
                }
            };
            int SysVerison = Int32.Parse(UIDevice.CurrentDevice.SystemVersion.Split('.')[0]);
            // When-in-use authorization is requested only on version 8 or later; updates are
            // started in every case.
            if (8 <= SysVerison)
            {
                locationManager.RequestWhenInUseAuthorization();
            }
            locationManager.StartUpdatingLocation();
        }



        /// <summary>
        /// Each static hook may be null. Assigning a hook replaces any earlier one, and each
        /// override below calls it only when it is set.
        /// </summary>
        public static Action<UIApplication, NSDictionary> FinishedLaunchingAction;

        public static Action<UIApplication> OnResignActivationAction;

        public static Action<UIApplication> DidEnterBackgroundAction;

        public static Action<UIApplication> WillEnterForegroundAction;

        public static Action<UIApplication> OnActivatedAction;

        public static Action<UIApplication> WillTerminateAction;

        public static Action<string> DeviceTokenAction;



        public override void OnResignActivation(UIApplication application)
        {
            if (OnResignActivationAction != null)
            {
                OnResignActivationAction(application);
            }
        }

        public override void DidEnterBackground(UIApplication application)
        {
            if (DidEnterBackgroundAction != null)
            {
                DidEnterBackgroundAction(application);
            }
        }

        public override void WillEnterForeground(UIApplication application)
        {
            if (WillEnterForegroundAction != null)
            {
                WillEnterForegroundAction(application);
            }
        }

        public override void OnActivated(UIApplication application)
        {
            // The shared audio session is made active again before the host hook runs, each time
            // the app becomes active.
            AVAudioSession.SharedInstance().SetActive(true);

            if (OnActivatedAction != null)
            {
                OnActivatedAction(application);
            }

        }

        public override void WillTerminate(UIApplication application)
        {
            if (WillTerminateAction != null)
            {
                WillTerminateAction(application);
            }
        }



        public override void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken)
        {
            // The token's bytes in lower-case hex, e.g. "<ab12 cd34>" gives "ab12cd34", whatever form
            // the system's description takes.
            string DeviceTokenStr = BitConverter.ToString(deviceToken.ToArray()).Replace("-", "").ToLowerInvariant();
            // The token is logged only when it is not blank.
            if (!string.IsNullOrWhiteSpace(DeviceTokenStr))
            {
                Console.WriteLine(string.Format("DeviceToken:{0}", DeviceTokenStr));
            }

            // Save new device token  
            if (NSUserDefaults.StandardUserDefaults.StringForKey("PushDeviceToken") != DeviceTokenStr)
            {
                NSUserDefaults.StandardUserDefaults.SetString(DeviceTokenStr, "PushDeviceToken");
            }

            if (DeviceTokenAction != null)
            {
                DeviceTokenAction(DeviceTokenStr);
            }


        }



    }
}
