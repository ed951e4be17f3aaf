/*
 * Covers image loading and capture: image views, group backgrounds, colour sampling from a
 * picture, and photo picking with upright turning, 16:9 cropping and JPEG sizing. It also covers
 * picking through a popover on a pad, a camera snapshot URL polled from a local HttpListener, and
 * the drawn seek bar thumbs. Images are made with SkiaSharp and written by App.WriteImage, whose
 * result becomes a full path when combined with AppContext.BaseDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CoreGraphics;
using Shared;
using SkiaSharp;
using UIKit;
using Xunit;

public class ImageTests : AppTest
{
    [Fact]
    public void ImageViewShowsABundleOrFullPathAndNothingForAMissingFile()
    {
        // The image is loaded only once the view is attached. A full path works as well as a bare
        // name, and a missing file clears the image.
        var view = new ImageView { ImagePath = App.WriteImage("photo.png", 8, 6, SKColors.Red) };
        var native = (UIButton)view.RealView;
        Assert.Null(native.BackgroundImageForState(UIControlState.Normal));
        App.Attach(view);
        Assert.Equal(new CGSize(8, 6), native.BackgroundImageForState(UIControlState.Normal).Size);
        view.ImagePath = Path.Combine(AppContext.BaseDirectory, App.WriteImage("full.png", 3, 2, SKColors.Blue));
        Assert.Equal(new CGSize(3, 2), native.BackgroundImageForState(UIControlState.Normal).Size);
        view.ImagePath = "missing.png";
        Assert.Null(native.BackgroundImageForState(UIControlState.Normal));
    }

    [Fact]
    public void GroupBackgroundImageLoadsAlsoWithRoundedCorners()
    {
        // The background image fills the 100 x 50 group even with rounded corners, and keeps its
        // own 10 x 5 size.
        var group = App.Attach(new FrameLayout { Width = 100, Height = 50, Radius = 8, BackgroundImagePath = App.WriteImage("back.png", 10, 5, SKColors.Green) });
        var background = group.RealView.Subviews.OfType<UIImageView>().Single();
        Assert.Equal(new CGSize(10, 5), background.Image.Size);
        Assert.Equal(new CGRect(0, 0, 100, 50), background.Frame);
    }

    [Fact]
    public void ColorPickerReportsThePixelUnderTheFingerButNotBlack()
    {
        // The 30 x 10 picture is red at x 0-9, blue at x 10-19 and black at x 20-29.
        using (var bitmap = new SKBitmap(30, 10))
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Black);
            canvas.DrawRect(0, 0, 10, 10, new SKPaint { Color = SKColors.Red });
            canvas.DrawRect(10, 0, 10, 10, new SKPaint { Color = SKColors.Blue });
            File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "colors.png"), bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }
        // The 60 x 20 view shows the picture at twice its size. Touches at x 10, 30 and 50
        // therefore sample image x 5, 15 and 25: red, blue, then black, which is not reported.
        var picker = App.Attach(new ColorPicker { Width = 60, Height = 20, ColorImagePath = "colors.png" });
        var colors = new List<string>();
        picker.ColorChaged += (sender, rgb) => colors.Add(string.Join(",", rgb));
        App.Touch(picker, UITouchPhase.Began, 10, 10);
        App.Touch(picker, UITouchPhase.Moved, 30, 10);
        App.Touch(picker, UITouchPhase.Ended, 50, 10);
        Assert.Equal(new[] { "255,0,0", "0,0,255" }, colors);
    }

    /// <summary>
    /// Returns the controller presented on the root view controller, and fails if it is not an
    /// image picker.
    /// </summary>
    static UIImagePickerController presentedPicker() => Assert.IsType<UIImagePickerController>(BaseViewController.Instance.PresentedViewController);

    /// <summary>
    /// Builds a blue photo with a red top-left quarter and tags it with the given orientation at
    /// scale 1. Where the red ends up shows which turn was applied on pick.
    /// </summary>
    static UIImage photo(int width, int height, UIImageOrientation orientation)
    {
        using (var bitmap = new SKBitmap(width, height))
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Blue);
            canvas.DrawRect(0, 0, width / 2, height / 2, new SKPaint { Color = SKColors.Red });
            var image = UIImage.LoadFromData(Foundation.NSData.FromArray(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray()));
            return UIImage.FromImage(image.CGImage, 1, orientation);
        }
    }

    [Fact]
    public void PickedPhotoIsTurnedUprightCroppedTo16By9AndSavedAsJpeg()
    {
        var paths = new List<string>();
        // A 320 x 240 photo tagged Right is turned upright to 240 x 320. It is then cropped to
        // 16:9 at full width, expected as 240 x 136, and the red quarter ends up at the top right.
        Camera.TakePicture(paths.Add, "shot.jpg");
        Assert.Equal(UIImagePickerControllerSourceType.Camera, presentedPicker().SourceType);
        presentedPicker().Pick(photo(320, 240, UIImageOrientation.Right));
        Assert.Null(BaseViewController.Instance.PresentedViewController);
        Assert.Equal(new[] { Path.Combine(Application.RootPath, "shot.jpg") }, paths);
        using (var saved = SKBitmap.Decode(paths[0]))
        {
            Assert.Equal(new SKSizeI(240, 136), saved.Info.Size);
            Assert.True(saved.GetPixel(200, 20).Red > 200 && saved.GetPixel(200, 20).Blue < 50);
            Assert.True(saved.GetPixel(40, 20).Blue > 200 && saved.GetPixel(40, 20).Red < 50);
        }

        // A 400 x 100 photo keeps its height and is cropped to about 100 * 16 / 9, expected as 178
        // wide.
        Camera.SelectPicture(paths.Add, "wide.jpg");
        Assert.Equal(UIImagePickerControllerSourceType.PhotoLibrary, presentedPicker().SourceType);
        presentedPicker().Pick(photo(400, 100, UIImageOrientation.Up));
        using (var saved = SKBitmap.Decode(paths[1]))
            Assert.Equal(new SKSizeI(178, 100), saved.Info.Size);

        // LeftMirrored turns 400 x 160 into 160 x 400, which is cropped to 160 x 90. Red is at the
        // top left, with blue to its right and below it.
        Camera.SelectPicture(paths.Add, "mirrored.jpg");
        presentedPicker().Pick(photo(400, 160, UIImageOrientation.LeftMirrored));
        using (var saved = SKBitmap.Decode(paths[2]))
        {
            Assert.Equal(new SKSizeI(160, 90), saved.Info.Size);
            Assert.True(saved.GetPixel(40, 20).Red > 200 && saved.GetPixel(40, 20).Blue < 50);
            Assert.True(saved.GetPixel(120, 20).Blue > 200 && saved.GetPixel(40, 70).Blue > 200);
        }

        // Cancelling hands the callback null and dismisses the picker.
        Camera.SelectPicture(paths.Add, "cancel.jpg");
        presentedPicker().Cancel();
        Assert.Null(paths[3]);
        Assert.Null(BaseViewController.Instance.PresentedViewController);
    }

    [Fact]
    public void JpegQualityRisesUntilTheFilePasses200KB()
    {
        // Seeded random noise with opaque alpha compresses badly, so the JPEG is large. The saved
        // file is expected to be above 200 KB yet smaller than the same image encoded at quality
        // 1.
        var random = new Random(1);
        var noise = new byte[640 * 360 * 4];
        random.NextBytes(noise);
        for (int i = 3; i < noise.Length; i += 4)
            noise[i] = 255;
        UIImage image;
        using (var bitmap = new SKBitmap(new SKImageInfo(640, 360, SKColorType.Rgba8888, SKAlphaType.Premul)))
        {
            System.Runtime.InteropServices.Marshal.Copy(noise, 0, bitmap.GetPixels(), noise.Length);
            image = UIImage.LoadFromData(Foundation.NSData.FromArray(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray()));
        }
        string path = null;
        Camera.TakePicture(p => path = p, "noise.jpg");
        presentedPicker().Pick(image);
        var length = new FileInfo(path).Length;
        Assert.True(length > 200 * 1024);
        Assert.True(length < (long)image.AsJPEG(1).Length);
    }

    [Fact]
    public void OnAPadPhotosArePickedThroughAPopover()
    {
        // On a pad the picker opens in a popover instead of being presented. Cancelling passes
        // null and closes the popover, and the idiom is put back in finally.
        string path = "none";
        UIDevice.CurrentDevice.UserInterfaceIdiom = UIUserInterfaceIdiom.Pad;
        try
        {
            Camera.SelectPicture(p => path = p, "pad.jpg");
        }
        finally
        {
            UIDevice.CurrentDevice.UserInterfaceIdiom = UIUserInterfaceIdiom.Phone;
        }
        Assert.Null(BaseViewController.Instance.PresentedViewController);
        var picker = Assert.IsType<UIImagePickerController>(UIPopoverController.Presented.ContentViewController);
        picker.Cancel();
        Assert.Null(path);
        Assert.Null(UIPopoverController.Presented);
    }

    [Fact]
    public void CameraStreamFetchesFramesWithBasicAuthAndTurnsThemOnAPhone()
    {
        // Binding a listener to port 0 and stopping it yields a free local port for the
        // HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var frame = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, App.WriteImage("frame.jpg", 64, 48, SKColors.Green, SKEncodedImageFormat.Jpeg)));
        var auths = new List<string>();
        // The server records each Authorization header. It fails the first request with 500 and
        // returns the JPEG frame after that, so the monitor has to keep polling past an error.
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                lock (auths)
                    auths.Add(context.Request.Headers["Authorization"]);
                context.Response.StatusCode = auths.Count == 1 ? 500 : 200;
                if (auths.Count > 1)
                    context.Response.OutputStream.Write(frame);
                context.Response.Close();
            }
        });
        var monitor = App.Attach(new UrlMonitor { URL = $"http://127.0.0.1:{port}/snapshot", UserName = "user", Password = "pass" });
        var shown = (UIImageView)monitor.RealView;
        try
        {
            monitor.Start();
            // On a phone, the 64 x 48 frame is shown turned to 48 x 64. After switching to a pad
            // and waiting for two more requests, the frame is shown unturned.
            Assert.True(App.WaitFor(() => shown.Image != null));
            Assert.Equal(new CGSize(48, 64), shown.Image.Size);
            UIDevice.CurrentDevice.UserInterfaceIdiom = UIUserInterfaceIdiom.Pad;
            var count = auths.Count;
            Assert.True(App.WaitFor(() => auths.Count > count + 1));
            Assert.Equal(new CGSize(64, 48), shown.Image.Size);
        }
        finally
        {
            UIDevice.CurrentDevice.UserInterfaceIdiom = UIUserInterfaceIdiom.Phone;
            monitor.Stop();
        }
        // Two 300 ms windows with no new requests show that Stop ends the polling. Every request
        // carried the same Basic credentials.
        System.Threading.Thread.Sleep(300);
        var stopped = auths.Count;
        System.Threading.Thread.Sleep(300);
        Assert.Equal(stopped, auths.Count);
        Assert.All(auths, a => Assert.Equal("Basic dXNlcjpwYXNz", a));
        listener.Stop();
    }

    [Fact]
    public void SeekBarThumbsAreDrawnInTheirColourAtTheirSize()
    {
        // The horizontal thumb is drawn 18 x 18 in ThumbColor with a transparent corner. The
        // vertical bar's thumb button is 24 x 24 and uses its disabled-state background image.
        var horizontal = App.Attach(new HorizontalSeekBar { Width = 200, Height = 30, ThumbColor = 0xFFFF0000 });
        var thumb = ((UISlider)horizontal.RealView).ThumbImage(UIControlState.Normal);
        Assert.Equal(new CGSize(18, 18), thumb.Size);
        Assert.Equal(SKColors.Red, App.Pixel(thumb.CGImage, 18, 18));
        Assert.Equal(0, App.Pixel(thumb.CGImage, 0, 0).Alpha);

        var vertical = App.Attach(new VerticalSeekBar { Width = 60, Height = 224, ThumbColor = 0xFF0000FF });
        var image = ((UIButton)vertical.RealView.Subviews[2]).BackgroundImageForState(UIControlState.Disabled);
        Assert.Equal(new CGSize(24, 24), image.Size);
        Assert.Equal(SKColors.Blue, App.Pixel(image.CGImage, 24, 24));
    }
}
