// Stand-in for iOS Core Graphics: geometry as plain values, and images and drawing done for real through
// SkiaSharp. A bitmap context works over the caller's bytes in Core Graphics space (y up, RGBA); the
// transformation matrix follows Core Graphics' order (each CTM call applies before the current matrix).
using System;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace CoreGraphics
{
    public struct CGPoint
    {
        public CGPoint(nfloat x, nfloat y)
        {
            X = x;
            Y = y;
        }

        public nfloat X { get; set; }
        public nfloat Y { get; set; }

        public static readonly CGPoint Empty;

        public override string ToString() => $"{{X={X}, Y={Y}}}";
    }

    public struct CGSize
    {
        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public nfloat Width { get; set; }
        public nfloat Height { get; set; }

        public override string ToString() => $"{{Width={Width}, Height={Height}}}";
    }

    public struct CGRect
    {
        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public nfloat X { get; set; }
        public nfloat Y { get; set; }
        public nfloat Width { get; set; }
        public nfloat Height { get; set; }
        public nfloat Right => X + Width;
        public nfloat Bottom => Y + Height;

        public CGPoint Location
        {
            get => new CGPoint(X, Y);
            set { X = value.X; Y = value.Y; }
        }

        public CGSize Size
        {
            get => new CGSize(Width, Height);
            set { Width = value.Width; Height = value.Height; }
        }

        public bool Contains(CGPoint point) => point.X >= X && point.X < Right && point.Y >= Y && point.Y < Bottom;

        internal SKRect ToSKRect() => new SKRect((float)X, (float)Y, (float)Right, (float)Bottom);

        public override string ToString() => $"{{X={X},Y={Y},Width={Width},Height={Height}}}";
    }

    /// <summary>Points map as (x, y) -> (a x + c y + tx, b x + d y + ty).</summary>
    public struct CGAffineTransform
    {
        internal double a, b, c, d, tx, ty;

        CGAffineTransform(double a, double b, double c, double d, double tx, double ty)
        {
            this.a = a; this.b = b; this.c = c; this.d = d; this.tx = tx; this.ty = ty;
        }

        public static CGAffineTransform MakeIdentity() => new CGAffineTransform(1, 0, 0, 1, 0, 0);

        public static CGAffineTransform MakeTranslation(nfloat tx, nfloat ty) => new CGAffineTransform(1, 0, 0, 1, (double)tx, (double)ty);

        public static CGAffineTransform MakeScale(nfloat sx, nfloat sy) => new CGAffineTransform((double)sx, 0, 0, (double)sy, 0, 0);

        static CGAffineTransform makeRotation(double angle) => new CGAffineTransform(Math.Cos(angle), Math.Sin(angle), -Math.Sin(angle), Math.Cos(angle), 0, 0);

        /// <summary>The scale applies first, then the given transform.</summary>
        public static CGAffineTransform Scale(CGAffineTransform transform, nfloat sx, nfloat sy) => Multiply(MakeScale(sx, sy), transform);

        /// <summary>The rotation applies first, then the given transform.</summary>
        public static CGAffineTransform Rotate(CGAffineTransform transform, nfloat angle) => Multiply(makeRotation((double)angle), transform);

        /// <summary>first applies, then second.</summary>
        public static CGAffineTransform Multiply(CGAffineTransform first, CGAffineTransform second) => new CGAffineTransform(
            first.a * second.a + first.b * second.c, first.a * second.b + first.b * second.d,
            first.c * second.a + first.d * second.c, first.c * second.b + first.d * second.d,
            first.tx * second.a + first.ty * second.c + second.tx, first.tx * second.b + first.ty * second.d + second.ty);

        public CGPoint TransformPoint(CGPoint point) => new CGPoint((nfloat)(a * (double)point.X + c * (double)point.Y + tx), (nfloat)(b * (double)point.X + d * (double)point.Y + ty));

        internal SKMatrix ToSKMatrix() => new SKMatrix((float)a, (float)c, (float)tx, (float)b, (float)d, (float)ty, 0, 0, 1);
    }

    public class CGColor
    {
        public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
        {
            Components = new[] { red, green, blue, alpha };
        }

        public nfloat[] Components { get; }

        internal SKColor ToSKColor() => new SKColor(toByte(Components[0]), toByte(Components[1]), toByte(Components[2]), toByte(Components[3]));

        static byte toByte(nfloat value) => (byte)Math.Round(Math.Clamp((double)value, 0, 1) * 255);
    }

    public class CGColorSpace : IDisposable
    {
        public static CGColorSpace CreateDeviceRGB() => new CGColorSpace();

        /// <summary>
        /// The body is empty, so nothing is released here, unlike the Core Graphics colour space,
        /// which frees its native handle.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CGPath
    {
        internal readonly SKPath Path;

        internal CGPath(SKPath path)
        {
            Path = path;
        }
    }

    /// <summary>Pixels with row 0 at the top of the picture, as a decoded file has them.</summary>
    public class CGImage : IDisposable
    {
        internal readonly SKBitmap Bitmap;

        internal CGImage(SKBitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public nint Width => Bitmap.Width;
        public nint Height => Bitmap.Height;

        public CGImage WithImageInRect(CGRect rect)
        {
            // As Core Graphics does, the rect is widened to whole pixels.
            var area = SKRectI.Ceiling(rect.ToSKRect(), true);
            area.Intersect(new SKRectI(0, 0, Bitmap.Width, Bitmap.Height));
            var cropped = new SKBitmap(area.Width, area.Height);
            using (var canvas = new SKCanvas(cropped))
                canvas.DrawBitmap(Bitmap, area, new SKRect(0, 0, area.Width, area.Height));
            return new CGImage(cropped);
        }

        // The pixels are shared with the UIImage that handed out this wrapper, so they stay.
        public void Dispose()
        {
        }
    }

    [Flags]
    public enum CGBitmapFlags : uint
    {
        PremultipliedLast = 1,
        ByteOrder32Big = 4 << 12,
    }

    public enum CGBlendMode
    {
        Normal,
        Copy = 17,
    }

    public class CGContext : IDisposable
    {
        internal readonly SKBitmap Bitmap;
        readonly SKCanvas canvas;
        CGAffineTransform ctm;
        SKColor fillColor = SKColors.Black;
        SKBlendMode blendMode = SKBlendMode.SrcOver;

        internal CGContext(SKBitmap bitmap, CGAffineTransform baseTransform)
        {
            Bitmap = bitmap;
            canvas = new SKCanvas(bitmap);
            ctm = baseTransform;
        }

        public void TranslateCTM(nfloat tx, nfloat ty) => ConcatCTM(CGAffineTransform.MakeTranslation(tx, ty));

        public void ScaleCTM(nfloat sx, nfloat sy) => ConcatCTM(CGAffineTransform.MakeScale(sx, sy));

        public void RotateCTM(nfloat angle) => ConcatCTM(CGAffineTransform.Rotate(CGAffineTransform.MakeIdentity(), angle));

        public void ConcatCTM(CGAffineTransform transform) => ctm = CGAffineTransform.Multiply(transform, ctm);

        public void SetFillColor(CGColor color) => fillColor = color.ToSKColor();

        /// <summary>
        /// Only Copy gets a mode of its own. Any other CGBlendMode value draws as Normal, whereas
        /// Core Graphics applies each of its blend modes as named.
        /// </summary>
        public void SetBlendMode(CGBlendMode mode) => blendMode = mode == CGBlendMode.Copy ? SKBlendMode.Src : SKBlendMode.SrcOver;

        public void FillRect(CGRect rect)
        {
            using (var paint = new SKPaint { Color = fillColor, BlendMode = blendMode })
                draw(ctm, c => c.DrawRect(rect.ToSKRect(), paint));
        }

        /// <summary>Core Graphics puts the image's top row at the rect's top in its y-up space.</summary>
        public void DrawImage(CGRect rect, CGImage image)
        {
            var flip = CGAffineTransform.Multiply(CGAffineTransform.MakeScale(1, -1), CGAffineTransform.MakeTranslation(0, rect.Y + rect.Bottom));
            drawBitmap(CGAffineTransform.Multiply(flip, ctm), image.Bitmap, rect);
        }

        /// <summary>UIKit drawing: the picture upright in the rect, in the current space.</summary>
        internal void DrawUpright(CGRect rect, SKBitmap bitmap) => drawBitmap(ctm, bitmap, rect);

        internal void Clip(SKPath path) => draw(ctm, c => c.ClipPath(path, SKClipOperation.Intersect, true));

        void drawBitmap(CGAffineTransform transform, SKBitmap bitmap, CGRect rect)
        {
            using (var paint = new SKPaint { BlendMode = blendMode })
                draw(transform, c => c.DrawBitmap(bitmap, rect.ToSKRect(), paint));
        }

        void draw(CGAffineTransform transform, Action<SKCanvas> action)
        {
            canvas.SetMatrix(transform.ToSKMatrix());
            action(canvas);
            canvas.Flush();
        }

        public virtual void Dispose()
        {
            canvas.Dispose();
        }
    }

    public class CGBitmapContext : CGContext
    {
        GCHandle pinned;

        /// <summary>Draws straight into data: RGBA, premultiplied, row 0 at the top of the picture.</summary>
        public CGBitmapContext(byte[] data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo)
            : this(install(data, (int)width, (int)height, (int)bytesPerRow, out var handle), (int)height)
        {
            pinned = handle;
        }

        CGBitmapContext(SKBitmap bitmap, int height)
            : base(bitmap, CGAffineTransform.Multiply(CGAffineTransform.MakeScale(1, -1), CGAffineTransform.MakeTranslation(0, height)))
        {
        }

        static SKBitmap install(byte[] data, int width, int height, int bytesPerRow, out GCHandle handle)
        {
            handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            var bitmap = new SKBitmap();
            bitmap.InstallPixels(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul), handle.AddrOfPinnedObject(), bytesPerRow);
            return bitmap;
        }

        public override void Dispose()
        {
            base.Dispose();
            Bitmap.Dispose();
            if (pinned.IsAllocated)
                pinned.Free();
        }
    }
}
