// The app shell launched once for all tests, as example/ starts it, with two songs on the stand-in phone.
using System;
using System.IO;
using System.Threading;
using CoreGraphics;
using MediaPlayer;
using Shared;
using SkiaSharp;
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

    public static T Attach<T>(T view) where T : View
    {
        Application.MainPage.AddChidren(view);
        return view;
    }

    /// <summary>Writes a picture of one colour into the app bundle's folder and gives its name there.</summary>
    public static string WriteImage(string name, int width, int height, SKColor color, SKEncodedImageFormat format = SKEncodedImageFormat.Png)
    {
        using (var bitmap = new SKBitmap(width, height))
        {
            bitmap.Erase(color);
            using (var data = bitmap.Encode(format, 90))
                File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, name), data.ToArray());
        }
        return name;
    }

    /// <summary>A pixel of an image, read back through a Core Graphics bitmap context (row 0 at the top).</summary>
    public static SKColor Pixel(CGImage image, int x, int y)
    {
        int width = (int)image.Width, height = (int)image.Height;
        var data = new byte[width * height * 4];
        using (var context = new CGBitmapContext(data, width, height, 8, width * 4, CGColorSpace.CreateDeviceRGB(), CGBitmapFlags.PremultipliedLast | CGBitmapFlags.ByteOrder32Big))
            context.DrawImage(new CGRect(0, 0, width, height), image);
        var i = (y * width + x) * 4;
        return new SKColor(data[i], data[i + 1], data[i + 2], data[i + 3]);
    }

    /// <summary>A colour as 0xAARRGGBB.</summary>
    public static uint Argb(UIColor color)
    {
        color.GetRGBA(out var r, out var g, out var b, out var a);
        uint at(nfloat c) => (uint)Math.Round((double)c * 255);
        return at(a) << 24 | at(r) << 16 | at(g) << 8 | at(b);
    }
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
