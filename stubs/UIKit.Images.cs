// Stand-in for the drawing side of iOS UIKit: colours, fonts, images and image contexts. Images are
// decoded, drawn and encoded for real through SkiaSharp; image contexts are in UIKit space (y down).
using System;
using System.Collections.Generic;
using System.IO;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace UIKit
{
    public class UIColor : NSObject
    {
        readonly nfloat red, green, blue, alpha;

        public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }

        public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor(red, green, blue, alpha);

        /// <summary>Components from 0 to 255.</summary>
        public static UIColor FromRGBA(int red, int green, int blue, int alpha) => new UIColor(red / (nfloat)255, green / (nfloat)255, blue / (nfloat)255, alpha / (nfloat)255);

        public static UIColor White => new UIColor(1, 1, 1, 1);
        public static UIColor Black => new UIColor(0, 0, 0, 1);
        public static UIColor Clear => new UIColor(0, 0, 0, 0);

        public void GetRGBA(out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
        {
            red = this.red;
            green = this.green;
            blue = this.blue;
            alpha = this.alpha;
        }

        public CGColor CGColor => new CGColor(red, green, blue, alpha);

        public override string ToString() => $"UIColor({red}, {green}, {blue}, {alpha})";
    }

    public class UIFont : NSObject
    {
        UIFont(string name, nfloat size)
        {
            Name = name;
            PointSize = size;
        }

        public string Name { get; }
        public nfloat PointSize { get; }

        /// <summary>
        /// Any non-null name gives a font, whereas UIKit returns null when no font of that name is
        /// installed.
        /// </summary>
        public static UIFont FromName(string name, nfloat size) => name == null ? null : new UIFont(name, size);

        public static UIFont SystemFontOfSize(nfloat size) => new UIFont(".SFUI-Regular", size);
    }

    public enum UIImageOrientation
    {
        Up,
        Down,
        Left,
        Right,
        UpMirrored,
        DownMirrored,
        LeftMirrored,
        RightMirrored,
    }

    public class UIImage : NSObject
    {
        readonly SKBitmap bitmap;

        UIImage(SKBitmap bitmap, nfloat scale, UIImageOrientation orientation)
        {
            this.bitmap = bitmap;
            Scale = scale;
            Orientation = orientation;
        }

        /// <summary>Null for a null path, a missing file or data that is no image.</summary>
        public static UIImage FromFile(string filename) => filename == null ? null : LoadFromData(NSData.FromFile(filename));

        public static UIImage LoadFromData(NSData data)
        {
            var decoded = data == null ? null : SKBitmap.Decode(data.ToArray());
            return decoded == null ? null : new UIImage(decoded, 1, UIImageOrientation.Up);
        }

        public static UIImage FromImage(CGImage image) => FromImage(image, 1, UIImageOrientation.Up);

        /// <summary>As a camera hands a photo over: the stored pixels and how to turn them upright.</summary>
        public static UIImage FromImage(CGImage image, nfloat scale, UIImageOrientation orientation) => new UIImage(image.Bitmap, scale, orientation);

        public nfloat Scale { get; }

        public UIImageOrientation Orientation { get; }

        public CGImage CGImage => new CGImage(bitmap);

        /// <summary>In points, upright: a quarter-turned orientation swaps width and height.</summary>
        public CGSize Size
        {
            get
            {
                var turned = Orientation == UIImageOrientation.Left || Orientation == UIImageOrientation.Right
                    || Orientation == UIImageOrientation.LeftMirrored || Orientation == UIImageOrientation.RightMirrored;
                var width = bitmap.Width / Scale;
                var height = bitmap.Height / Scale;
                return turned ? new CGSize(height, width) : new CGSize(width, height);
            }
        }

        public NSData AsJPEG(nfloat compressionQuality)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, (int)Math.Round((double)compressionQuality * 100)))
                return NSData.FromArray(data.ToArray());
        }

        /// <summary>Draws into the current image context.</summary>
        public void Draw(CGRect rect) => UIGraphics.GetCurrentContext()?.DrawUpright(rect, bitmap);
    }

    public static class UIGraphics
    {
        [ThreadStatic]
        static Stack<(CGContext context, nfloat scale)> contexts;

        public static void BeginImageContext(CGSize size) => BeginImageContextWithOptions(size, false, 1);

        /// <summary>Scale 0 takes the screen's scale.</summary>
        public static void BeginImageContextWithOptions(CGSize size, bool opaque, nfloat scale)
        {
            if (scale == 0)
                scale = UIScreen.MainScreen.Scale;
            var bitmap = new SKBitmap((int)Math.Ceiling((double)(size.Width * scale)), (int)Math.Ceiling((double)(size.Height * scale)));
            // The bitmap keeps its alpha channel and starts transparent even when opaque is true,
            // whereas UIKit then makes a context without alpha.
            bitmap.Erase(SKColors.Transparent);
            contexts = contexts ?? new Stack<(CGContext, nfloat)>();
            contexts.Push((new CGContext(bitmap, CGAffineTransform.MakeScale(scale, scale)), scale));
        }

        public static CGContext GetCurrentContext() => contexts != null && contexts.Count > 0 ? contexts.Peek().context : null;

        public static UIImage GetImageFromCurrentImageContext()
        {
            if (GetCurrentContext() == null)
                return null;
            var (context, scale) = contexts.Peek();
            return UIImage.FromImage(new CGImage(context.Bitmap.Copy()), scale, UIImageOrientation.Up);
        }

        public static void EndImageContext()
        {
            if (GetCurrentContext() == null)
                return;
            var context = contexts.Pop().context;
            context.Dispose();
            context.Bitmap.Dispose();
        }
    }

    [Flags]
    public enum UIRectCorner : ulong
    {
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        AllCorners = 15,
    }

    public class UIBezierPath : NSObject
    {
        readonly SKPath path = new SKPath();

        public static UIBezierPath FromRoundedRect(CGRect rect, nfloat cornerRadius) => FromRoundedRect(rect, UIRectCorner.AllCorners, new CGSize(cornerRadius, cornerRadius));

        public static UIBezierPath FromRoundedRect(CGRect rect, UIRectCorner corners, CGSize cornerRadii)
        {
            var round = new SKRoundRect();
            var radius = new SKPoint((float)cornerRadii.Width, (float)cornerRadii.Height);
            SKPoint at(UIRectCorner corner) => corners.HasFlag(corner) ? radius : SKPoint.Empty;
            round.SetRectRadii(rect.ToSKRect(), new[] { at(UIRectCorner.TopLeft), at(UIRectCorner.TopRight), at(UIRectCorner.BottomRight), at(UIRectCorner.BottomLeft) });
            var bezierPath = new UIBezierPath();
            bezierPath.path.AddRoundRect(round);
            return bezierPath;
        }

        public CGPath CGPath => new CGPath(path);

        /// <summary>Clips the current image context to this path.</summary>
        public void AddClip() => UIGraphics.GetCurrentContext()?.Clip(path);
    }
}
