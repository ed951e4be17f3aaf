/*
 * Turns a UISlider subclass into a progress bar driven by its own touch handling. MySlide passes
 * down, move, up and cancel touches to TouchEvent, which maps the touch X to a value in setValue.
 * ProgressChanged is raised when the value differs from the last reported one and the SleepTime
 * throttle allows it. Max, IsCanScrolled and Progress store their values and reach the native
 * slider only when IsCanRefresh is true. Refresh pushes them again. After any touch, Progress
 * assignments are ignored for DelayTime milliseconds. The thumb is a generated image of
 * ThumbColor, 2 × ThumbRadius points across.
 */
using CoreGraphics;
using Foundation;
using Shared.IO;
using System;
using System.Web;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 水平进度条
    /// </summary>
    public class HorizontalSeekBar : View
    {
        public HorizontalSeekBar()
        {
            currentRealView = new MySlide(this);
            this.uiView = currentRealView;
        }
        /// <summary>
        /// 进度发生了变化
        /// </summary>
        public event EventHandler<int> ProgressChanged;

        private MySlide currentRealView;
        int max = 100;
        /// <summary>
        /// 拖动条的最大值
        /// </summary>
        public int Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
                if (IsCanRefresh == false)
                    return;
                currentRealView.MaxValue = value;
            }
        }
        bool isCanScrolled = true;
        /// <summary>
        /// 是否可以手动滑动
        /// </summary>
        public bool IsCanScrolled
        {
            get
            {
                return isCanScrolled;
            }
            set
            {
                isCanScrolled = value;
                if (IsCanRefresh == false)
                    return;
                currentRealView.UserInteractionEnabled = value;
            }
        }
        int progress;

        /// <summary>
        /// 当前位置
        /// </summary>
        public int Progress
        {
            get
            {
                // Reads the native slider and truncates it, so it can differ from the last value
                // assigned while refresh was blocked or a delay was active.
                return (int)currentRealView.Value;
            }
            set
            {
                progress = value;
                if (IsCanRefresh == false)
                    return;
                // Example with DelayTime 1000: a touch at time t makes an assignment at t + 400 ms
                // do nothing to the slider, though the value is kept for Refresh.
                if ((DateTime.Now - delayDateTime).TotalMilliseconds < DelayTime)
                    return;
                currentRealView.Value = value;
            }
        }
        /// <summary>
        /// Minimum milliseconds, counted from the first move of a burst, before a move may raise
        /// ProgressChanged; it defaults to 0.
        /// </summary>
        public int SleepTime;
        public int DelayTime = 1000;
        /// <summary>
        /// MinValue makes the first Progress assignment always pass the delay check.
        /// </summary>
        DateTime delayDateTime = DateTime.MinValue;

        uint progressColor = 0xFFEB642C;
        /// <summary>
        /// 进度颜色
        /// </summary>
        public uint ProgressColor
        {
            get
            {
                return progressColor;
            }
            set
            {
                progressColor = value;
                // Default 0xFFEB642C splits into a = 255, r = 235, g = 100, b = 44.
                var r = (Int32)((progressColor >> 16) & 0xFF);
                var g = (Int32)((progressColor >> 8) & 0xFF);
                var b = (Int32)((progressColor >> 0) & 0xFF);
                var a = (Int32)((progressColor >> 24) & 0xFF);

                // Tints the filled part of the track, left of the thumb.
                currentRealView.MinimumTrackTintColor = UIColor.FromRGBA(r, g, b, a);
            }
        }
        uint backgroundColor = 0xFFFFFFFF;
        /// <summary>
        /// 整个背景的颜色
        /// </summary>
        public uint BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
                var r = (Int32)((backgroundColor >> 16) & 0xFF);
                var g = (Int32)((backgroundColor >> 8) & 0xFF);
                var b = (Int32)((backgroundColor >> 0) & 0xFF);
                var a = (Int32)((backgroundColor >> 24) & 0xFF);
                // Tints the unfilled part of the track, right of the thumb.
                currentRealView.MaximumTrackTintColor = UIColor.FromRGBA(r, g, b, a);
            }
        }
        UInt32 thumbColor = 0xFFFFFFFF;
        /// <summary>
        /// 拖动条的颜色
        /// </summary>
        public UInt32 ThumbColor
        {
            get
            {
                return thumbColor;
            }
            set
            {
                thumbColor = value;
                var r = (Int32)((thumbColor >> 16) & 0xFF);
                var g = (Int32)((thumbColor >> 8) & 0xFF);
                var b = (Int32)((thumbColor >> 0) & 0xFF);
                var a = (Int32)((thumbColor >> 24) & 0xFF);
                currentRealView.SetThumbImage(createImageWithColor(UIColor.FromRGBA(r, g, b, a)), UIControlState.Normal);
            }
        }
        public bool IsCanMove = true;

        /// <summary>
        /// Start of the current move burst; MinValue means no burst is running.
        /// </summary>
        public DateTime dateTime = DateTime.MinValue;
        /// <summary>
        /// Starts at -1 so the first computed value, which is never negative, counts as a change.
        /// </summary>
        float beforeValue = -1;
        internal override bool TouchEvent(EventActions eventAction, CGPoint point)
        {
            // When moves are off, the touch is consumed without moving the slider or calling the
            // base handler.
            if (IsCanMove == false)
                return true;
            // Each touch restarts the DelayTime window that blocks Progress assignments.
            this.delayDateTime = DateTime.Now;
            switch (eventAction)
            {
                case EventActions.Down:
                    // Resetting to MinValue makes the elapsed time huge, so a press reports its
                    // value at once if it changed.
                    dateTime = DateTime.MinValue;
                    setValue((float)point.X);
                    break;
                case EventActions.Move:
                    // The first move starts the burst clock; once an event fires, setValue clears
                    // it and the next move starts a new burst.
                    if (dateTime == DateTime.MinValue)
                    {
                        dateTime = DateTime.Now;
                    }
                    setValue((float)point.X);
                    break;
                case EventActions.Up:
                    // Up and cancel also clear the clock, so the final position is reported even
                    // within SleepTime.
                    dateTime = DateTime.MinValue;
                    setValue((float)point.X);
                    break;
                case EventActions.Cancel:
                    dateTime = DateTime.MinValue;
                    setValue((float)point.X);
                    break;
            }

            return base.TouchEvent(eventAction, point);

        }
        private void setValue(float x)
        {
            // Clamps x to the range from 0 to Width - ThumbRadius, then scales it to max. Example:
            // Width 209 and radius 9 give a span of 200; x = 50 gives 25 and x = 250 is clamped to
            // 200, giving 100.
            if (x < 0)
                x = 0;
            if (Width - ThumbRadius < x)
                x = Width - ThumbRadius;
            // Writes the native value directly, so the Progress setter's delay check does not
            // apply and the progress field is not updated.
            this.currentRealView.Value = (x / (Width - ThumbRadius)) * max;
            if (beforeValue != currentRealView.Value)
            {
                if (this.ProgressChanged != null)
                {
                    // Throttle check; beforeValue advances only when the event fires, so skipped
                    // values are compared against the last reported one.
                    if (SleepTime < (DateTime.Now - dateTime).TotalMilliseconds)
                    {
                        this.beforeValue = currentRealView.Value;
                        this.dateTime = DateTime.MinValue;
                        this.delayDateTime = DateTime.Now;
                        // Handlers receive the slider value truncated to int.
                        this.ProgressChanged(this, (int)currentRealView.Value);
                    }

                }
            }
        }
        int thumbRadius = 9;
        public int ThumbRadius
        {
            get
            {
                return thumbRadius;
            }
            set
            {
                thumbRadius = value;
                var r = (Int32)((thumbColor >> 16) & 0xFF);
                var g = (Int32)((thumbColor >> 8) & 0xFF);
                var b = (Int32)((thumbColor >> 0) & 0xFF);
                var a = (Int32)((thumbColor >> 24) & 0xFF);
                // The thumb image is rebuilt because its size depends on the radius.
                currentRealView.SetThumbImage(createImageWithColor(UIColor.FromRGBA(r, g, b, a)), UIControlState.Normal);
            }
        }
        public override void Refresh()
        {
            base.Refresh();
            // Max is restored before Progress so the value is not limited by an older slider
            // maximum.
            this.Max = max;
            this.ProgressColor = progressColor;
            // Goes through the setter, so it is still skipped inside the DelayTime window after a
            // touch.
            this.Progress = progress;
            this.IsCanScrolled = isCanScrolled;
            this.ThumbRadius = thumbRadius;
        }
        private UIImage createImageWithColor(UIColor color)
        {
            // Square with side 2 × ThumbRadius; the default 9 gives 18 × 18 points.
            var rect = new CGRect(0.0f, 0.0f, ThumbRadius * 2, ThumbRadius * 2);
            UIGraphics.BeginImageContext(rect.Size);
            var context = UIGraphics.GetCurrentContext();
            context.SetFillColor(color.CGColor);
            context.FillRect(rect);
            UIImage imgs = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();

            // Second pass at device scale (0f) with a transparent background, clipped to a rounded
            // rect whose corner radius is half the side, which leaves a circle.
            UIGraphics.BeginImageContextWithOptions(imgs.Size, false, 0f);
            UIBezierPath.FromRoundedRect(rect, ThumbRadius).AddClip();
            imgs.Draw(rect);
            UIImage image = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            return image;
        }

        private class MySlide : UISlider
        {
            View view;

            public MySlide(View view)
            {
                this.view = view;
            }
            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                var touchEvent = touches.AnyObject as UITouch;
                // A null owner turns touches into no-ops.
                if (view == null)
                    return;
                view.TouchEvent(EventActions.Down, touchEvent.LocationInView(this));

            }
            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                var touchEvent = touches.AnyObject as UITouch;
                if (view == null)
                    return;
                view.TouchEvent(EventActions.Move, touchEvent.LocationInView(this));
            }
            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {

                var touchEvent = touches.AnyObject as UITouch;
                if (view == null)
                    return;
                view.TouchEvent(EventActions.Up, touchEvent.LocationInView(this));

            }
            public override void TouchesCancelled(NSSet touches, UIEvent evt)
            {
                var touchEvent = touches.AnyObject as UITouch;
                if (view == null)
                    return;
                view.TouchEvent(EventActions.Cancel, touchEvent.LocationInView(this));
            }

        }
    }
}
