// The app shell launched once for all tests, as example/ starts it, with two songs on the stand-in phone.
using System;
using System.IO;
using System.Threading;
using CoreGraphics;
using MediaPlayer;
using Shared;
using UIKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class App
{
    public static readonly byte[] SongBytes = { 1, 2, 3, 4 };
    public static readonly string CachesPath = Path.Combine(Path.GetTempPath(), "ios-sandbox", "Library", "Caches");

    static App()
    {
        if (Directory.Exists(CachesPath))
            Directory.Delete(CachesPath, true);
        MPMediaLibrary.Songs.Add(new MPMediaItem("<Rock & Roll>", "Band", null, 215.5, "ipod-library://item/item.mp3?id=1001", SongBytes));
        MPMediaLibrary.Songs.Add(new MPMediaItem("Quiet", null, "Album", 60, "ipod-library://item/item.mp3?id=1002", SongBytes));
        MPMediaLibrary.Songs.Add(new MPMediaItem("No asset", "Band", "Album", 30, null, null));
        MPMediaLibrary.PromptAnswer = MPMediaLibraryAuthorizationStatus.Authorized;
        BaseApplicationDelegate.FinishedLaunchingAction = (application, launchOptions) =>
        {
            var window = new UIWindow(UIScreen.MainScreen.Bounds) { RootViewController = new BaseViewController() };
            window.MakeKeyAndVisible();
        };
        UIApplication.Main(new string[0], null, typeof(BaseApplicationDelegate));
    }

    public static UIApplication Shell => UIApplication.SharedApplication;

    /// <summary>Waits up to five seconds for condition.</summary>
    public static bool WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(50);
        return condition();
    }

    public static void Touch(View view, UITouchPhase phase, float x, float y) => view.RealView.Touch(phase, new CGPoint(x, y));
}

/// <summary>Each test starts from the launched app with an empty main page.</summary>
public abstract class AppTest
{
    protected AppTest()
    {
        Assert.NotNull(App.Shell);
        Application.MainPage.RemoveAll();
    }
}
