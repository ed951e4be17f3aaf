/*
 * Tests for the app shell: launching through BaseApplicationDelegate, the lifecycle callbacks, and
 * the root screen it builds. The tests share static state: the delegate's action fields, the
 * AVAudioSession singleton and the CLLocationManager.Updating list. So each test saves and
 * restores that state, resets it, or measures it before acting, which keeps the outcome
 * independent of test order.
 */
using System.Collections.Generic;
using AVFoundation;
using CoreLocation;
using MediaPlayer;
using Shared;
using UIKit;
using Xunit;

public class AppShellTests : AppTest
{
    [Fact]
    public void LaunchRegistersNotificationsStartsServicesAndCallsTheAction()
    {
        var launched = new List<UIApplication>();
        // FinishedLaunchingAction is static and shared with every other test, so the old value is
        // put back in the finally block even if FinishedLaunching throws.
        var saved = BaseApplicationDelegate.FinishedLaunchingAction;
        BaseApplicationDelegate.FinishedLaunchingAction = (application, options) => launched.Add(application);
        // The session is switched off first, so the IsActive check below can only pass if
        // launching switched it on again.
        AVAudioSession.SharedInstance().SetActive(false);
        // Only the count from before launch is kept, so indexing Updating at that count later
        // picks the manager this launch started, not one left by an earlier test.
        var updatingBefore = CLLocationManager.Updating.Length;
        var app = new UIApplication();
        try
        {
            Assert.True(new BaseApplicationDelegate().FinishedLaunching(app, null));
        }
        finally
        {
            BaseApplicationDelegate.FinishedLaunchingAction = saved;
        }

        Assert.Equal(new[] { app }, launched);
        Assert.True(app.IsRegisteredForRemoteNotifications);
        Assert.Equal(UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound, app.CurrentUserNotificationSettings.Types);
        Assert.True(AVAudioSession.SharedInstance().IsActive);
        var manager = CLLocationManager.Updating[updatingBefore];
        Assert.Equal(100, manager.DesiredAccuracy);
        Assert.Equal(10, manager.DistanceFilter);
        Assert.True(manager.WhenInUseAuthorizationRequested);
        Assert.Equal(MPMediaLibraryAuthorizationStatus.Authorized, MPMediaLibrary.AuthorizationStatus);
        // The music list fills in asynchronously, so WaitFor keeps checking until it holds two
        // entries instead of asserting straight away.
        Assert.True(App.WaitFor(() => MusicInfo.MusicInfoList.Count == 2));
    }

    [Fact]
    public void LifecycleCallsReachTheirActionsAndNullActionsAreSkipped()
    {
        var calls = new List<string>();
        var app = App.Shell;
        var appDelegate = app.Delegate;
        BaseApplicationDelegate.OnResignActivationAction = a => calls.Add("resign");
        BaseApplicationDelegate.DidEnterBackgroundAction = a => calls.Add("background");
        BaseApplicationDelegate.WillEnterForegroundAction = a => calls.Add("foreground");
        BaseApplicationDelegate.OnActivatedAction = a => calls.Add("activated");
        BaseApplicationDelegate.WillTerminateAction = a => calls.Add("terminate");
        // The session is switched off so the IsActive check after the five calls shows that one of
        // them switched it back on.
        AVAudioSession.SharedInstance().SetActive(false);

        appDelegate.OnResignActivation(app);
        appDelegate.DidEnterBackground(app);
        appDelegate.WillEnterForeground(app);
        appDelegate.OnActivated(app);
        appDelegate.WillTerminate(app);

        Assert.Equal(new[] { "resign", "background", "foreground", "activated", "terminate" }, calls);
        Assert.True(AVAudioSession.SharedInstance().IsActive);

        // The second round runs with every action null: the calls must not throw, and the count
        // staying at 5 shows that nothing was recorded.
        BaseApplicationDelegate.OnResignActivationAction = null;
        BaseApplicationDelegate.DidEnterBackgroundAction = null;
        BaseApplicationDelegate.WillEnterForegroundAction = null;
        BaseApplicationDelegate.OnActivatedAction = null;
        BaseApplicationDelegate.WillTerminateAction = null;
        appDelegate.OnResignActivation(app);
        appDelegate.DidEnterBackground(app);
        appDelegate.WillEnterForeground(app);
        appDelegate.OnActivated(app);
        appDelegate.WillTerminate(app);
        Assert.Equal(5, calls.Count);
    }

    [Fact]
    public void RootScreenFillsTheWindowWithTheMainPageAndHidesTheVolumeView()
    {
        var controller = Assert.IsType<BaseViewController>(App.Shell.KeyWindow.RootViewController);
        Assert.Same(controller, BaseViewController.Instance);
        // The order matters: the root layout comes first and the volume view is added after it, on
        // top.
        Assert.Equal(new[] { Application.RootFrameLayout, BaseViewController.MPVolumeView }, controller.View.Subviews);
        Assert.Equal(UIScreen.MainScreen.Bounds, Application.RootFrameLayout.Frame);
        Assert.Same(Application.RootFrameLayout, Application.MainPage.RealView);
        Assert.Equal(375, Application.MainPage.Width);
        Assert.Equal(667, Application.CurrentHeight);
        // The volume view stays visible (Hidden is false) but sits off screen with zero size at
        // -100, -100.
        Assert.Equal(new CoreGraphics.CGRect(-100, -100, 0, 0), BaseViewController.MPVolumeView.Frame);
        Assert.False(BaseViewController.MPVolumeView.Hidden);
    }
}
