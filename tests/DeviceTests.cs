/*
 * Checks the app delegate, the push token, location updates, music import, speaker network set-up,
 * URL opening, the web view and video playback. The system classes here are test doubles that
 * expose what was registered, requested or opened. Tests that change the device's system version
 * or a static action restore it in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AVFoundation;
using CoreLocation;
using Foundation;
using SensingSmartLinkSDK;
using Shared;
using SystemConfiguration;
using UIKit;
using Xunit;

public class DeviceTests : AppTest
{
    [Fact]
    public void AnOldSystemRegistersNotificationTypesAndAsksNoLocationAccess()
    {
        // A fresh UIApplication with system version 7.1 and no launch action makes
        // FinishedLaunching take the old-system path. Both values are restored afterwards so other
        // tests see the default device.
        var app = new UIApplication();
        var saved = BaseApplicationDelegate.FinishedLaunchingAction;
        UIDevice.CurrentDevice.SystemVersion = "7.1";
        BaseApplicationDelegate.FinishedLaunchingAction = null;
        try
        {
            new BaseApplicationDelegate().FinishedLaunching(app, null);
        }
        finally
        {
            UIDevice.CurrentDevice.SystemVersion = "12.4";
            BaseApplicationDelegate.FinishedLaunchingAction = saved;
        }
        // On the old path, alert, badge and sound notification types are expected to be enabled.
        // Remote notifications are not registered, and no when-in-use location access is
        // requested.
        Assert.Equal(UIRemoteNotificationType.Alert | UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound, app.EnabledRemoteNotificationTypes);
        Assert.False(app.IsRegisteredForRemoteNotifications);
        Assert.False(CLLocationManager.Updating.Last().WhenInUseAuthorizationRequested);
    }

    [Fact]
    public void PushTokenIsCleanedStoredAndHandedOn()
    {
        var tokens = new List<string>();
        BaseApplicationDelegate.DeviceTokenAction = tokens.Add;
        // The token bytes are expected as lowercase hex with no separators. The string is both
        // passed to DeviceTokenAction and stored under PushDeviceToken, so a second token of 01 fe
        // gives 01fe.
        var token = NSData.FromArray(new byte[] { 0xab, 0x12, 0xcd, 0x34, 0xef, 0x56 });
        App.Shell.Delegate.RegisteredForRemoteNotifications(App.Shell, token);
        Assert.Equal(new[] { "ab12cd34ef56" }, tokens);
        Assert.Equal("ab12cd34ef56", NSUserDefaults.StandardUserDefaults.StringForKey("PushDeviceToken"));
        App.Shell.Delegate.RegisteredForRemoteNotifications(App.Shell, NSData.FromArray(new byte[] { 0x01, 0xfe }));
        Assert.Equal("01fe", tokens.Last());
    }

    [Fact]
    public void LocationsReachTheActionAsLongitudeThenLatitudeOfTheNewest()
    {
        var seen = new List<string>();
        Application.LocationAction = (longitude, latitude) => seen.Add(longitude + "," + latitude);
        // CLLocation takes latitude then longitude. The newest fix, latitude 3 and longitude 4,
        // therefore reaches the action as 4,3, and every call carries that newest fix.
        CLLocationManager.Deliver(new CLLocation(1, 2), new CLLocation(3, 4));
        Assert.NotEmpty(seen);
        Assert.All(seen, s => Assert.Equal("4,3", s));
    }

    [Fact]
    public void MusicLibrarySongsAreImportedAndCopiedIntoTheCaches()
    {
        // Import runs in the background, so the test waits for both songs. Missing artist or album
        // fields read back as Unkown. Each song is copied into the caches under its ID with
        // identical bytes.
        Assert.True(App.WaitFor(() => MusicInfo.MusicInfoList.Count == 2));
        var songs = MusicInfo.MusicInfoList.Select(m => string.Join("|", m.Title, m.Artist, m.Album, m.Duration, m.ID, m.SourceType));
        Assert.Equal(new[] { "Rock  Roll|Band|Unkown|215500|1001|Local", "Quiet|Unkown|Album|60000|1002|Local" }, songs);
        foreach (var id in new[] { "1001", "1002" })
        {
            var path = Path.Combine(App.CachesPath, id);
            Assert.True(App.WaitFor(() => File.Exists(path) && File.ReadAllBytes(path).Length == App.SongBytes.Length));
            Assert.Equal(App.SongBytes, File.ReadAllBytes(path));
        }
    }

    [Fact]
    public void SpeakerSetUpHandsTheAnswerOnOnce()
    {
        var answers = new List<string>();
        // With no network name, Start does not begin provisioning. With no supported interfaces,
        // the name reads as null even when one is set, and the interface list is restored in
        // finally.
        CaptiveNetwork.SSID = null;
        Assert.Null(WiimuUPnP.SSID);
        WiimuUPnP.Start("secret", answers.Add);
        Assert.False(WiimuSmartlink.SharedInstance.IsProvisioning);
        CaptiveNetwork.SSID = "Home";
        CaptiveNetwork.SupportedInterfaces = null;
        try
        {
            Assert.Null(WiimuUPnP.SSID);
        }
        finally
        {
            CaptiveNetwork.SupportedInterfaces = new[] { "en0" };
        }

        CaptiveNetwork.SSID = "Home";
        Assert.Equal("Home", WiimuUPnP.SSID);
        // Once provisioning starts, the network name and password reach the shared instance. Only
        // the first answer is handed on, and after Stop a late answer is dropped.
        WiimuUPnP.Start("secret", answers.Add);
        Assert.Equal(new[] { "Home", "secret" }, new[] { WiimuSmartlink.SharedInstance.Ssid, WiimuSmartlink.SharedInstance.Password });
        WiimuSmartlink.SharedInstance.AnswerAsSpeaker("ok");
        WiimuSmartlink.SharedInstance.AnswerAsSpeaker("again");
        Assert.Equal(new[] { "ok" }, answers);

        WiimuUPnP.Start("secret", answers.Add);
        WiimuUPnP.Stop();
        WiimuSmartlink.SharedInstance.AnswerAsSpeaker("late");
        Assert.Equal(new[] { "ok" }, answers);
    }

    [Fact]
    public void SpeakerSetUpWithoutAnAnswerTimesOutOnceAfterThirtySeconds()
    {
        // Without an answer, nothing arrives by 28 s. Exactly one TimeOut answer arrives by about
        // 30 s, and provisioning has ended. This test sleeps for about half a minute.
        var answers = new List<string>();
        CaptiveNetwork.SSID = "Home";
        WiimuUPnP.Start("secret", answers.Add);
        System.Threading.Thread.Sleep(28000);
        Assert.Empty(answers);
        Assert.True(App.WaitFor(() => answers.Count == 1));
        System.Threading.Thread.Sleep(2000);
        Assert.Equal(new[] { "TimeOut" }, answers);
        Assert.False(WiimuSmartlink.SharedInstance.IsProvisioning);
    }

    [Fact]
    public void OpeningAnotherAppAsksTheSystemToOpenTheUrl()
    {
        // Each helper is expected to pass its URL to the application's open call in turn, so the
        // last three opened URLs match in order.
        CommonClass.OpenApp("other://app");
        CommonClass.OpenAction("other://action");
        Ezviz.OpenEzviz("ezviz://live");
        Assert.Equal(new[] { "other://app", "other://action", "ezviz://live" }, App.Shell.OpenedUrls.TakeLast(3).Select(u => u.AbsoluteString));
    }

    [Fact]
    public void WebViewLoadsTheUrl()
    {
        // Load is expected to set the native web view's request to the given URL.
        var web = new WebView();
        web.Load("https://example.org/page");
        Assert.Equal("https://example.org/page", ((UIWebView)web.RealView).Request.Url.AbsoluteString);
    }

    [Fact]
    public void VideoPlaysItsUrlInTheViewThenStops()
    {
        // Stop before Start must not fail. Start adds a single player layer for the URL, playing
        // at rate 1, and Stop sets the rate to 0.
        var video = new Video { URL = "https://example.org/clip.mp4" };
        video.Stop();
        video.Start();
        var player = Assert.IsType<AVPlayerLayer>(Assert.Single(video.RealView.Layer.Sublayers)).Player;
        Assert.Equal("https://example.org/clip.mp4", player.Url.AbsoluteString);
        Assert.Equal(1, player.Rate);
        video.Stop();
        Assert.Equal(0, player.Rate);
    }
}
