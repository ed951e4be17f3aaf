// Stand-in for iOS UIKit: views, controls, gestures, controllers and the application, with the members
// that src/ calls. It keeps what the project sets and renders nothing. Members marked "Host's part" do
// what the device or the user does on a phone, for the example and the tests to call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public delegate void UICompletionHandler(bool finished);

    public class UIEvent : NSObject
    {
    }

    public enum UITouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Cancelled,
    }

    public class UITouch : NSObject
    {
        readonly UIView view;
        readonly CGPoint location;

        /// <summary>Host's part: a finger on view at location, in the view's own coordinates.</summary>
        public UITouch(UIView view, CGPoint location)
        {
            this.view = view;
            this.location = location;
        }

        public CGPoint LocationInView(UIView inView) => view.ConvertPointToView(location, inView);
    }

    public class UIResponder : NSObject
    {
        static UIResponder firstResponder;

        public virtual bool IsFirstResponder => firstResponder == this;

        /// <summary>
        /// This stub always grants first responder and returns true, unlike UIKit, where a plain
        /// UIResponder cannot become first responder by default and the call returns false.
        /// </summary>
        public virtual bool BecomeFirstResponder()
        {
            if (firstResponder != this)
            {
                firstResponder?.ResignFirstResponder();
                firstResponder = this;
            }
            return true;
        }

        public virtual bool ResignFirstResponder()
        {
            if (firstResponder == this)
                firstResponder = null;
            return true;
        }

        public virtual void TouchesBegan(NSSet touches, UIEvent evt)
        {
        }

        public virtual void TouchesMoved(NSSet touches, UIEvent evt)
        {
        }

        public virtual void TouchesEnded(NSSet touches, UIEvent evt)
        {
        }

        public virtual void TouchesCancelled(NSSet touches, UIEvent evt)
        {
        }
    }

    [Flags]
    public enum UIViewAutoresizing : ulong
    {
        None = 0,
        All = 63,
    }

    [Flags]
    public enum UIViewAnimationOptions : ulong
    {
        CurveLinear = 3 << 16,
    }

    public enum UIViewAnimationCurve
    {
        EaseInOut,
        EaseIn,
        EaseOut,
        Linear,
    }

    public enum UIViewAnimationTransition
    {
        None,
        FlipFromLeft,
        FlipFromRight,
    }

    public class UIView : UIResponder
    {
        // One lock for every view tree: animation completions change trees from other threads.
        internal static readonly object Tree = new object();

        readonly List<UIView> subviews = new List<UIView>();
        readonly List<UIGestureRecognizer> gestureRecognizers = new List<UIGestureRecognizer>();
        CGRect frame;

        public UIView()
        {
        }

        public UIView(CGRect frame)
        {
            this.frame = frame;
        }

        public CGRect Frame
        {
            get => frame;
            set => frame = value;
        }

        internal virtual CGPoint BoundsOrigin => CGPoint.Empty;

        public CGRect Bounds => new CGRect(BoundsOrigin.X, BoundsOrigin.Y, frame.Width, frame.Height);

        public CGPoint Center
        {
            get => new CGPoint(frame.X + frame.Width / 2, frame.Y + frame.Height / 2);
            set => frame.Location = new CGPoint(value.X - frame.Width / 2, value.Y - frame.Height / 2);
        }

        public UIView Superview { get; private set; }

        public UIView[] Subviews
        {
            get
            {
                lock (Tree)
                    return subviews.ToArray();
            }
        }

        public bool Hidden { get; set; }
        public nfloat Alpha { get; set; } = 1;
        public UIColor BackgroundColor { get; set; }
        public nint Tag { get; set; }
        public bool UserInteractionEnabled { get; set; } = true;
        public UIViewAutoresizing AutoresizingMask { get; set; }
        public CGAffineTransform Transform { get; set; } = CGAffineTransform.MakeIdentity();
        public CALayer Layer { get; } = new CALayer();

        /// <summary>Host's part: the flip last committed for this view.</summary>
        public UIViewAnimationTransition AnimationTransition { get; private set; }

        public virtual void AddSubview(UIView view)
        {
            lock (Tree)
            {
                view.RemoveFromSuperview();
                subviews.Add(view);
                view.Superview = this;
            }
        }

        public void RemoveFromSuperview()
        {
            lock (Tree)
            {
                Superview?.subviews.Remove(this);
                Superview = null;
            }
        }

        public void BringSubviewToFront(UIView view)
        {
            lock (Tree)
                if (subviews.Remove(view))
                    subviews.Add(view);
        }

        public void SendSubviewToBack(UIView view)
        {
            lock (Tree)
                if (subviews.Remove(view))
                    subviews.Insert(0, view);
        }

        /// <summary>
        /// This conversion only adds frame origins and subtracts bounds origins, ignoring
        /// Transform, unlike UIKit, which applies each view's transform when converting points.
        /// </summary>
        CGPoint toWindow(CGPoint point)
        {
            for (var view = this; view != null; view = view.Superview)
                point = new CGPoint(point.X - view.BoundsOrigin.X + view.frame.X, point.Y - view.BoundsOrigin.Y + view.frame.Y);
            return point;
        }

        /// <summary>A point of this view in the coordinates of view (the window's when null).</summary>
        public CGPoint ConvertPointToView(CGPoint point, UIView view)
        {
            var inWindow = toWindow(point);
            var origin = view == null ? CGPoint.Empty : view.toWindow(CGPoint.Empty);
            return new CGPoint(inWindow.X - origin.X, inWindow.Y - origin.Y);
        }

        public CGRect ConvertRectToView(CGRect rect, UIView view)
        {
            rect.Location = ConvertPointToView(rect.Location, view);
            return rect;
        }

        public virtual bool PointInside(CGPoint point, UIEvent uievent) => Bounds.Contains(point);

        public virtual UIView HitTest(CGPoint point, UIEvent uievent)
        {
            if (Hidden || !UserInteractionEnabled || Alpha < 0.01f || !PointInside(point, uievent))
                return null;
            foreach (var view in Subviews.Reverse())
            {
                var hit = view.HitTest(ConvertPointToView(point, view), uievent);
                if (hit != null)
                    return hit;
            }
            return this;
        }

        public UIGestureRecognizer[] GestureRecognizers => gestureRecognizers.ToArray();

        public void AddGestureRecognizer(UIGestureRecognizer gestureRecognizer)
        {
            // A recognizer already on another view stays in that view's list here, unlike UIKit,
            // which removes it from its old view when it is added to a new one.
            if (!gestureRecognizers.Contains(gestureRecognizer))
                gestureRecognizers.Add(gestureRecognizer);
            gestureRecognizer.View = this;
        }

        public void RemoveGestureRecognizer(UIGestureRecognizer gestureRecognizer)
        {
            if (gestureRecognizers.Remove(gestureRecognizer))
                gestureRecognizer.View = null;
        }

        /// <summary>Host's part: a finger on this view at point (its own coordinates) in the given phase.</summary>
        public void Touch(UITouchPhase phase, CGPoint point)
        {
            var touches = new NSSet(new UITouch(this, point));
            switch (phase)
            {
                case UITouchPhase.Began: TouchesBegan(touches, new UIEvent()); break;
                case UITouchPhase.Moved: TouchesMoved(touches, new UIEvent()); break;
                case UITouchPhase.Ended: TouchesEnded(touches, new UIEvent()); break;
                case UITouchPhase.Cancelled: TouchesCancelled(touches, new UIEvent()); break;
            }
        }

        // Animations: the block runs at once, and the completion after the duration on another thread.
        public static void Animate(double duration, Action animation) => Animate(duration, 0, 0, animation, null);

        public static void Animate(double duration, Action animation, Action completion) => Animate(duration, 0, 0, animation, completion);

        public static void Animate(double duration, double delay, UIViewAnimationOptions options, Action animation, Action completion) =>
            AnimateNotify(duration, delay, options, animation, completion == null ? null : new UICompletionHandler(finished => completion()));

        /// <summary>
        /// The completion is always passed true, unlike UIKit, which passes false when the
        /// animation was interrupted; UIKit also calls it on the main thread.
        /// </summary>
        public static void AnimateNotify(double duration, double delay, UIViewAnimationOptions options, Action animation, UICompletionHandler completion)
        {
            lock (Tree)
                animation();
            if (completion != null)
                Task.Delay(TimeSpan.FromSeconds(duration + delay)).ContinueWith(t => completion(true));
        }

        [ThreadStatic]
        static UIView transitionView;
        [ThreadStatic]
        static UIViewAnimationTransition transition;

        public static void BeginAnimations(string animationID)
        {
            transitionView = null;
        }

        /// <summary>
        /// The curve is ignored here, as is the duration below; only the transition and its view
        /// are kept.
        /// </summary>
        public static void SetAnimationCurve(UIViewAnimationCurve curve)
        {
        }

        public static void SetAnimationDuration(double duration)
        {
        }

        public static void SetAnimationTransition(UIViewAnimationTransition transition, UIView forView, bool cache)
        {
            UIView.transition = transition;
            transitionView = forView;
        }

        /// <summary>
        /// Committing records the flip on the view and animates nothing; a block with no
        /// SetAnimationTransition call leaves every view's AnimationTransition as it was, because
        /// BeginAnimations cleared transitionView.
        /// </summary>
        public static void CommitAnimations()
        {
            if (transitionView != null)
                transitionView.AnimationTransition = transition;
        }
    }

    public enum UIGestureRecognizerState
    {
        Possible,
        Began,
        Changed,
        Ended,
        Cancelled,
        Failed,
    }

    public class UIGestureRecognizer : NSObject
    {
        readonly Action<UIGestureRecognizer> action;
        CGPoint location;

        protected UIGestureRecognizer(Action<UIGestureRecognizer> action)
        {
            this.action = action;
        }

        public UIView View { get; internal set; }

        public UIGestureRecognizerState State { get; set; }

        public CGPoint LocationInView(UIView view) => View.ConvertPointToView(location, view);

        /// <summary>Host's part: the user's gesture reaches state at point, in the recognizer's view.</summary>
        public void Fire(UIGestureRecognizerState state, CGPoint point)
        {
            State = state;
            location = point;
            action(this);
        }
    }

    public class UILongPressGestureRecognizer : UIGestureRecognizer
    {
        public UILongPressGestureRecognizer(Action<UILongPressGestureRecognizer> action)
            : base(recognizer => action((UILongPressGestureRecognizer)recognizer))
        {
        }

        public double MinimumPressDuration { get; set; } = 0.5;
    }

    public class UITapGestureRecognizer : UIGestureRecognizer
    {
        public UITapGestureRecognizer(Action action)
            : base(recognizer => action())
        {
        }
    }

    [Flags]
    public enum UIControlState : ulong
    {
        Normal = 0,
        Highlighted = 1,
        Disabled = 2,
        Selected = 4,
    }

    [Flags]
    public enum UIControlEvent : ulong
    {
        TouchUpInside = 1 << 6,
        EditingDidBegin = 1 << 16,
        EditingChanged = 1 << 17,
        EditingDidEnd = 1 << 18,
    }

    public enum UIControlContentVerticalAlignment
    {
        Center,
        Top,
        Bottom,
        Fill,
    }

    public enum UIControlContentHorizontalAlignment
    {
        Center,
        Left,
        Right,
        Fill,
    }

    public class UIControl : UIView
    {
        public UIControl()
        {
        }

        public UIControl(CGRect frame) : base(frame)
        {
        }

        public bool Enabled { get; set; } = true;
        public UIControlContentVerticalAlignment VerticalAlignment { get; set; }
        public UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }

        public event EventHandler TouchUpInside;
        public event EventHandler EditingDidBegin;
        public event EventHandler EditingChanged;
        public event EventHandler EditingDidEnd;

        public void SendActionForControlEvents(UIControlEvent events)
        {
            if (events.HasFlag(UIControlEvent.TouchUpInside)) TouchUpInside?.Invoke(this, EventArgs.Empty);
            if (events.HasFlag(UIControlEvent.EditingDidBegin)) EditingDidBegin?.Invoke(this, EventArgs.Empty);
            if (events.HasFlag(UIControlEvent.EditingChanged)) EditingChanged?.Invoke(this, EventArgs.Empty);
            if (events.HasFlag(UIControlEvent.EditingDidEnd)) EditingDidEnd?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A finger lifted inside an enabled control is a TouchUpInside.</summary>
        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            var touch = touches.AnyObject as UITouch;
            // A lift inside the control fires TouchUpInside here wherever the touch began, unlike
            // UIKit, which sends it only for a touch that also began in the control.
            if (Enabled && touch != null && PointInside(touch.LocationInView(this), evt))
                SendActionForControlEvents(UIControlEvent.TouchUpInside);
        }
    }

    public enum UITextAlignment
    {
        Left,
        Center,
        Right,
        Justified,
        Natural,
    }

    public enum UILineBreakMode
    {
        WordWrap,
        CharacterWrap,
        Clip,
        HeadTruncation,
        TailTruncation,
        MiddleTruncation,
    }

    public class UILabel : UIView
    {
        public string Text { get; set; }
        public UIColor TextColor { get; set; } = UIColor.Black;
        public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
        public nint Lines { get; set; } = 1;
        public UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;
        public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;
    }

    public struct UIEdgeInsets
    {
        public nfloat Top, Left, Bottom, Right;

        public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }
    }

    public class UIButton : UIControl
    {
        readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string>();
        readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor>();
        readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage>();
        readonly UILabel titleLabel = new UILabel { TextColor = UIColor.White, Font = UIFont.SystemFontOfSize(15) };

        public UIButton()
        {
        }

        public UIButton(CGRect frame) : base(frame)
        {
        }

        /// <summary>One line of text, showing the Normal state's title and colour.</summary>
        public virtual UILabel TitleLabel => titleLabel;

        public UIFont Font
        {
            get => TitleLabel.Font;
            set => TitleLabel.Font = value;
        }

        public virtual UILineBreakMode LineBreakMode
        {
            get => TitleLabel.LineBreakMode;
            set => TitleLabel.LineBreakMode = value;
        }

        public UIEdgeInsets ContentEdgeInsets { get; set; }

        // A state with nothing of its own shows the Normal state's value, as UIKit does.
        static T forState<T>(Dictionary<UIControlState, T> values, UIControlState state) =>
            values.TryGetValue(state, out var value) ? value : values.GetValueOrDefault(UIControlState.Normal);

        public string Title(UIControlState state) => forState(titles, state);

        public void SetTitle(string title, UIControlState state)
        {
            titles[state] = title;
            TitleLabel.Text = Title(UIControlState.Normal);
        }

        public UIColor TitleColor(UIControlState state) => forState(titleColors, state);

        public void SetTitleColor(UIColor color, UIControlState state)
        {
            titleColors[state] = color;
            TitleLabel.TextColor = TitleColor(UIControlState.Normal);
        }

        public UIImage BackgroundImageForState(UIControlState state) => forState(backgroundImages, state);

        public void SetBackgroundImage(UIImage image, UIControlState state) => backgroundImages[state] = image;
    }

    public class UIStringAttributes
    {
        public UIColor ForegroundColor { get; set; }
    }

    public interface IUITextFieldDelegate
    {
    }

    public class UITextField : UIControl
    {
        public string Text { get; set; } = "";
        public string Placeholder { get; set; }
        public NSAttributedString AttributedPlaceholder { get; set; }
        public bool SecureTextEntry { get; set; }
        public UIColor TextColor { get; set; } = UIColor.Black;
        public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
        public UITextAlignment TextAlignment { get; set; } = UITextAlignment.Natural;
        public UIImage Background { get; set; }
        public IUITextFieldDelegate Delegate { get; set; }

        public override bool BecomeFirstResponder()
        {
            var wasEditing = IsFirstResponder;
            base.BecomeFirstResponder();
            if (!wasEditing)
                SendActionForControlEvents(UIControlEvent.EditingDidBegin);
            return true;
        }

        public override bool ResignFirstResponder()
        {
            var wasEditing = IsFirstResponder;
            base.ResignFirstResponder();
            if (wasEditing)
                SendActionForControlEvents(UIControlEvent.EditingDidEnd);
            return true;
        }

        /// <summary>Host's part: the user presses Return; the runtime asks the delegate's textFieldShouldReturn:.</summary>
        public bool PressReturn()
        {
            var method = Delegate?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == "textFieldShouldReturn:");
            return method == null || (bool)method.Invoke(Delegate, new object[] { this });
        }
    }

    public class UIScrollView : UIView
    {
        CGPoint contentOffset;

        internal override CGPoint BoundsOrigin => contentOffset;

        public CGSize ContentSize { get; set; }

        public CGPoint ContentOffset
        {
            get => contentOffset;
            set
            {
                var changed = value.X != contentOffset.X || value.Y != contentOffset.Y;
                contentOffset = value;
                if (changed)
                    Scrolled?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ScrollEnabled { get; set; } = true;
        public bool PagingEnabled { get; set; }
        public bool Bounces { get; set; } = true;
        public bool ShowsHorizontalScrollIndicator { get; set; } = true;
        /// <summary>
        /// Nothing here ever sets this to true, so it always reads false, unlike UIKit, where it is
        /// true while a swipe decelerates; EndDeceleration only raises DecelerationEnded.
        /// </summary>
        public bool Decelerating { get; private set; }

        public event EventHandler Scrolled;
        public event EventHandler DecelerationEnded;

        /// <summary>
        /// The animated flag is ignored: the offset jumps at once and Scrolled fires at most once,
        /// unlike an animated scroll in UIKit, which reports scrolling repeatedly along the way.
        /// </summary>
        public void SetContentOffset(CGPoint contentOffset, bool animated) => ContentOffset = contentOffset;

        /// <summary>Scrolls the least that shows rect, within the content.</summary>
        public void ScrollRectToVisible(CGRect rect, bool animated)
        {
            nfloat along(nfloat offset, nfloat start, nfloat length, nfloat visible, nfloat content)
            {
                if (start < offset)
                    offset = start;
                else if (start + length > offset + visible)
                    offset = start + length - visible;
                return nfloat.Max(0, nfloat.Min(offset, content - visible));
            }
            ContentOffset = new CGPoint(along(contentOffset.X, rect.X, rect.Width, Frame.Width, ContentSize.Width),
                along(contentOffset.Y, rect.Y, rect.Height, Frame.Height, ContentSize.Height));
        }

        /// <summary>Host's part: a swipe's deceleration comes to rest.</summary>
        public void EndDeceleration() => DecelerationEnded?.Invoke(this, EventArgs.Empty);
    }

    public class UIPageControl : UIControl
    {
        public nint Pages { get; set; }
        public nint CurrentPage { get; set; }
    }

    public enum UIDatePickerMode
    {
        Time,
        Date,
        DateAndTime,
    }

    public class UIDatePicker : UIControl
    {
        public UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;
        public NSDate Date { get; set; } = NSDate.Now;
    }

    public class UISlider : UIControl
    {
        readonly Dictionary<UIControlState, UIImage> thumbImages = new Dictionary<UIControlState, UIImage>();
        float value, minValue, maxValue = 1;

        /// <summary>Always within MinValue..MaxValue.</summary>
        public float Value
        {
            get => value;
            set => this.value = Math.Clamp(value, minValue, Math.Max(minValue, maxValue));
        }

        public float MinValue
        {
            get => minValue;
            set { minValue = value; Value = this.value; }
        }

        public float MaxValue
        {
            get => maxValue;
            set { maxValue = value; Value = this.value; }
        }

        public UIColor MinimumTrackTintColor { get; set; }
        public UIColor MaximumTrackTintColor { get; set; }

        public UIImage ThumbImage(UIControlState state) => thumbImages.GetValueOrDefault(state);

        public void SetThumbImage(UIImage thumbImage, UIControlState forState) => thumbImages[forState] = thumbImage;
    }

    public class UIImageView : UIView
    {
        public UIImage Image { get; set; }
    }

    public enum UIActivityIndicatorViewStyle
    {
        WhiteLarge,
        White,
        Gray,
    }

    public class UIActivityIndicatorView : UIView
    {
        public UIActivityIndicatorView(UIActivityIndicatorViewStyle style)
            : base(style == UIActivityIndicatorViewStyle.WhiteLarge ? new CGRect(0, 0, 37, 37) : new CGRect(0, 0, 20, 20))
        {
        }

        public bool IsAnimating { get; private set; }

        public void StartAnimating() => IsAnimating = true;

        public void StopAnimating() => IsAnimating = false;
    }

    [Flags]
    public enum UIDataDetectorType : ulong
    {
        None = 0,
        All = ulong.MaxValue,
    }

    /// <summary>Keeps the page it is asked to load.</summary>
    public class UIWebView : UIView
    {
        public bool ScalesPageToFit { get; set; }
        public UIDataDetectorType DataDetectorTypes { get; set; }
        public NSUrlRequest Request { get; private set; }

        public void LoadRequest(NSUrlRequest r) => Request = r;
    }
}
