/*
 * Shows a full-screen loading overlay, a horizontal paging container with a page indicator, a
 * button that opens a bottom-anchored pick list, and a vertical stacking scroll layout, all as
 * UIKit views behind the shared View and ViewGroup API. Each public class creates its native views
 * in its constructor and stores them in the base class's uiView, viewGroup or realViewGroup
 * fields. The two layouts re-run ReLocation after every add or remove so child frames and the
 * scroll content size follow the child list. MyUIScrolView turns raw touches into TouchEvent calls
 * on its owning View.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Foundation;
using CoreAnimation;
using UIKit;

namespace Shared
{
    /// <summary>
    /// Keeps no state of its own except CurStatus; text, color and visibility are all passed
    /// through to the IosLoading stored as the native view.
    /// </summary>
    public class Loading : View
    {
        /// <summary>
        /// Reads the base uiView back as IosLoading, so it is null if uiView is later replaced by
        /// another view type.
        /// </summary>
        internal IosLoading iosLoading
        {
            get { return uiView as IosLoading; }
            set { uiView = value; }
        }

        public Loading()
        {
            // The overlay is sized to the whole main screen at construction time.
            CoreGraphics.CGRect frame = UIScreen.MainScreen.Bounds;
            iosLoading = new IosLoading(frame);
        }

        /// <summary>
        /// Start() sets this to true and Hide() sets it to false.
        /// </summary>
        public bool CurStatus = false;
        /// <summary>
        /// 设置加载条为可见状态
        /// </summary>
        public void Start()
        {
            iosLoading.uiLabel.Text = "Please wait....";
            iosLoading.Start();
            CurStatus = true;
        }

        /// <summary>
        /// Shows the overlay with the given message in place of the default text.
        /// </summary>
        public void Start(string s)
        {
            iosLoading.uiLabel.Text = s;
            iosLoading.Start();
        }

        /// <summary>
        /// 设置加载条为隐藏状态
        /// </summary>
        public void Hide()
        {
            iosLoading.Hide();
            CurStatus = false;
        }

        public string Text
        {
            get { return iosLoading.uiLabel.Text; }
            set { iosLoading.uiLabel.Text = value; }
        }

        /// <summary>
        /// Packed ARGB value; IosLoading splits it into channels for the inner box.
        /// </summary>
        public virtual uint LodingBackgroundColor
        {
            get { return iosLoading.LodingBackgroundColor; }
            set { iosLoading.LodingBackgroundColor = value; }
        }
    }

    /// <summary>
    /// Covers its frame with a dark layer that holds a box with a large white spinner above a
    /// centered white label; it only shows or hides once it has been added to a superview.
    /// </summary>
    internal class IosLoading : UIView
    {
        /// <summary>
        /// Keeps the last packed color so the getter returns exactly what was set.
        /// </summary>
        private uint loadingBackgroundColor;

        private UIActivityIndicatorView activitySpinner = new UIActivityIndicatorView(UIActivityIndicatorViewStyle.WhiteLarge);
        public UILabel uiLabel = new UILabel();
        /// <summary>
        /// The 160 by 100 size is only a starting frame; the constructor resizes it to the full
        /// overlay.
        /// </summary>
        private UIView backUIView = new UIView(new CoreGraphics.CGRect(0, 0, 160, 100));

        //初始化
        public IosLoading(CoreGraphics.CGRect frame)
        {
            this.Frame = frame;
            // Starts hidden, so the view can be added early and only appears on Start.
            this.Hidden = true;
            this.AutoresizingMask = UIViewAutoresizing.All;

            var _UIViewFrame = backUIView.Frame;
            // The inner box is stretched to the overlay's size and then centered, so it fills the
            // overlay rather than staying 160 by 100.
            _UIViewFrame.Width = frame.Width;
            _UIViewFrame.Height = frame.Height;
            backUIView.Frame = _UIViewFrame;
            var _UIViewCenter = backUIView.Center;
            _UIViewCenter.X = this.Frame.Width / 2;
            _UIViewCenter.Y = this.Frame.Height / 2;
            backUIView.Center = _UIViewCenter;
            this.AddSubview(backUIView);

            var _UIActivityIndicatorViewCenter = activitySpinner.Center;
            _UIActivityIndicatorViewCenter.X = backUIView.Frame.Width / 2;
            // Places the spinner 11 points above the box's vertical center, leaving room for the
            // label below it.
            _UIActivityIndicatorViewCenter.Y = (backUIView.Frame.Height - 22) / 2;
            activitySpinner.Center = _UIActivityIndicatorViewCenter;
            backUIView.AddSubview(activitySpinner);
            activitySpinner.BackgroundColor = UIColor.Clear;

            var _UILabelFrame = uiLabel.Frame;
            // The label sits 22 points under the spinner's bottom edge, spans the full box width
            // and is 22 points tall.
            _UILabelFrame.Y = activitySpinner.Frame.Bottom + 22;
            _UILabelFrame.Width = backUIView.Frame.Width;
            _UILabelFrame.Height = 22;
            uiLabel.Frame = _UILabelFrame;
            uiLabel.BackgroundColor = UIColor.Clear;
            uiLabel.TextColor = UIColor.White;
            uiLabel.TextAlignment = UITextAlignment.Center;
            backUIView.AddSubview(uiLabel);
        }

        //开启加载条
        public void Start()
        {
            // With no superview there is nothing to bring to front, so the call does nothing.
            if (Superview == null)
                return;
            // Dark grey at alpha 240 of 255, so the content behind stays faintly visible.
            this.BackgroundColor = UIColor.FromRGBA(50, 50, 50, 240);
            this.Hidden = false;
            activitySpinner.StartAnimating();
            // Raising the overlay above its siblings makes it cover and block the views it was
            // added next to.
            Superview.BringSubviewToFront(this);
        }

        //隐藏加载条
        public void Hide()
        {
            // Like Start, does nothing until the view has a superview.
            if (Superview == null)
                return;
            this.Hidden = true;
            activitySpinner.StopAnimating();
            // Sending the hidden overlay to the back keeps it under any views added later.
            Superview.SendSubviewToBack(this);
        }

        public virtual uint LodingBackgroundColor
        {
            get
            {
                return loadingBackgroundColor;
            }
            set
            {
                loadingBackgroundColor = value;
                // The box color and rounded corners are applied only when the runtime type is not
                // ImageView.
                if (GetType() != typeof(ImageView))
                {
                    // Channels come from the packed value as alpha, red, green, blue from the
                    // highest byte down: 0x80FF0000 gives a 128, r 255, g 0, b 0.
                    byte r = (byte)(loadingBackgroundColor / 256 / 256 % 256);
                    byte g = (byte)(loadingBackgroundColor / 256 % 256);
                    byte b = (byte)(loadingBackgroundColor % 256);
                    byte a = (byte)(loadingBackgroundColor / 256 / 256 / 256 % 256);

                    backUIView.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                    // Clipping to bounds makes the 6-point corner radius visible on the box.
                    backUIView.Layer.MasksToBounds = true;
                    backUIView.Layer.CornerRadius = 6.0f;
                    backUIView.Layer.BorderWidth = 0;
                }
            }
        }
    }

    /// <summary>
    /// Shows one child per page in a horizontally paging scroll view, with a 16-point page
    /// indicator along the bottom, and raises PageChange when the shown page changes.
    /// </summary>
    public class PageLayout : ViewGroup
    {
        private readonly MyUIScrolView iosUIScrolView;
        private readonly UIPageControl iosUIPageControl;

        public event EventHandler<int> PageChange;

        public PageLayout()
        {
            // The outer view holds both the scroll view and the indicator, while realViewGroup
            // points at the scroll view that holds the pages.
            viewGroup = new MyUIView(null);
            // The indicator is disabled, so tapping it does not change pages; it only mirrors
            // pageIndex.
            iosUIPageControl = new UIPageControl() { Enabled = false };
            iosUIScrolView = new MyUIScrolView(this);
            realViewGroup = iosUIScrolView;

            var rect = iosUIPageControl.Frame;
            rect.Height = 16;
            iosUIPageControl.Frame = rect;

            iosUIScrolView.PagingEnabled = true;
            // No bounce at the ends, so the first and last pages cannot be dragged past.
            iosUIScrolView.Bounces = false;
            iosUIScrolView.ShowsHorizontalScrollIndicator = false;

            viewGroup.AddSubview(iosUIScrolView);
            viewGroup.AddSubview(iosUIPageControl);

            iosUIScrolView.DecelerationEnded += delegate
            {
                // The page is the horizontal offset divided by the page width, rounded: offset 640
                // with width 320 gives page 2.
                int page = Convert.ToInt32(iosUIScrolView.ContentOffset.X / iosUIScrolView.Frame.Width);
                // PageChange fires only when the settled page differs from the stored one.
                if (pageIndex != page)
                {
                    pageIndex = page;
                    iosUIPageControl.CurrentPage = page;
                    if (PageChange != null)
                        PageChange(this, pageIndex);
                }
            };
        }

        public bool IsShowPoint
        {
            get { return !iosUIPageControl.Hidden; }
            set { iosUIPageControl.Hidden = !value; }
        }
        public bool ScrollEnabled
        {
            get { return iosUIScrolView.ScrollEnabled; }
            set { iosUIScrolView.ScrollEnabled = value; }
        }
        private int pageIndex = 0;
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                // Indexes below zero or at or beyond ChildrenCount are ignored and leave the
                // current page unchanged.
                if (value < 0 || ChildrenCount <= value)
                    return;
                var oldPageIndex = pageIndex;
                // The index is stored before the IsCanRefresh check, so it is kept even when no
                // scrolling happens yet.
                pageIndex = value;
                if (!IsCanRefresh)
                    return;
                var size = iosUIScrolView.Frame.Size;
                // Scrolls without animation to the rectangle one page width per index from the
                // left: index 2 at width 320 starts at X 640.
                var rect = new CoreGraphics.CGRect(pageIndex * size.Width, 0, size.Width, size.Height);
                iosUIScrolView.ScrollRectToVisible(rect, false);
                if (oldPageIndex != pageIndex)
                {
                    iosUIPageControl.CurrentPage = pageIndex;
                    if (PageChange != null)
                        PageChange(this, pageIndex);
                }
            }
        }
        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            // The indicator's page count follows ChildrenCount, and every add lays the pages out
            // again.
            iosUIPageControl.Pages = ChildrenCount;
            ReLocation();
        }
        public virtual void ReLocation()
        {
            if (iosUIScrolView.Subviews.Length == 0)
                return;
            // The first subview is placed at X 0 and each other at the right edge of the one
            // before it. Three 320-wide pages sit at 0, 320 and 640.
            for (int i = 0; i < iosUIScrolView.Subviews.Length; i++)
            {
                var rect = iosUIScrolView.Subviews[i].Frame;
                rect.X = i == 0 ? 0 : iosUIScrolView.Subviews[i - 1].Frame.Right;
                iosUIScrolView.Subviews[i].Frame = rect;
            }
            // The content is as wide as the right edge of the last page and as tall as the scroll
            // view, so vertical scrolling has no room.
            iosUIScrolView.ContentSize = new CoreGraphics.CGSize(iosUIScrolView.Subviews[iosUIScrolView.Subviews.Length - 1].Frame.Right, iosUIScrolView.Frame.Height);
        }
        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                if (!IsCanRefresh)
                    return;
                var rect = iosUIPageControl.Frame;
                // The indicator is stretched to the layout's full width.
                rect.Width = Width;
                iosUIPageControl.Frame = rect;
            }
        }
        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                if (!IsCanRefresh)
                    return;
                var rect = iosUIPageControl.Frame;
                // Keeps the indicator pinned to the bottom edge: at height 480 its Y is 464.
                rect.Y = Height - rect.Height;
                iosUIPageControl.Frame = rect;
            }
        }
        public override void Remove(View view)
        {
            base.Remove(view);
            ReLocation();
            // After a removal the layout jumps to the last remaining page.
            PageIndex = ChildrenCount - 1;
            iosUIPageControl.Pages = ChildrenCount;
            iosUIPageControl.CurrentPage = PageIndex;
        }
        public override void RemoveAll()
        {
            base.RemoveAll();
            ReLocation();
            iosUIPageControl.Pages = 0;
            // With no children the PageIndex setter rejects 0 as out of range, so only the
            // indicator is reset to page 0 here.
            PageIndex = 0;
            iosUIPageControl.CurrentPage = 0;
        }
        public override void RemoveAt(int index)
        {
            // Goes through Remove so the same relayout and page reset apply.
            Remove(viewList[index]);
        }
    }

    /// <summary>
    /// Opens a full-screen list of AdapterStr entries that slides up from below on each tap;
    /// picking an entry sets the button text and raises SelectedItemChanged with its index.
    /// </summary>
    public class Spinner : Button
    {
        public Spinner()
        {
            TextColor = 0xff007aff;
            BorderWidth = 1;
            Radius = 10;
            MouseUpEventHandler += delegate
            {
                // With no entries a tap does nothing.
                if (AdapterStr == null || AdapterStr.Length == 0)
                    return;
                var uCScrollView = new UIScrollView();
                uCScrollView.BackgroundColor = UIColor.Clear;
                var uCScrollViewRect = uCScrollView.Frame;
                uCScrollViewRect.Width = Application.CurrentWidth;
                uCScrollViewRect.Height = Application.CurrentHeight;
                uCScrollView.Frame = uCScrollViewRect;
                uCScrollView.Alpha = 0.94f;
                // Tapping anywhere on the overlay outside the buttons closes it without a
                // selection.
                var tap = new UITapGestureRecognizer(() =>
                {
                    remoteFromSuperview(uCScrollView);
                });
                uCScrollView.AddGestureRecognizer(tap);

                int itemHeight = 40;
                var cornerSize = uCScrollView.ContentSize;
                cornerSize.Width = Application.CurrentWidth;
                // The content height is 40 points per entry; cornerSize is then reused as the 20
                // by 20 corner radius for the masks.
                cornerSize.Height = itemHeight * AdapterStr.Length;
                uCScrollView.ContentSize = cornerSize;
                cornerSize.Width = 20;
                cornerSize.Height = 20;

                for (int i = 0; i < AdapterStr.Length; i++)
                {
                    UIButton button = new UIButton();
                    var rect = button.Frame;
                    // Entries stack upward from the bottom of whichever is taller, the screen or
                    // the content: on a 600-point screen with three entries, item 0 is at Y 560,
                    // item 1 at 520 and item 2 at 480.
                    rect.Y = (int)Math.Max(uCScrollView.Frame.Height, uCScrollView.ContentSize.Height) - itemHeight * (i + 1);
                    rect.Width = Application.CurrentWidth;
                    rect.Height = itemHeight;
                    button.Frame = rect;
                    button.SetTitle(AdapterStr[i], UIControlState.Normal);
                    button.SetTitleColor(new UIColor(0.42745098f, 0.42745098f, 0.44705883f, 1), UIControlState.Normal);
                    button.BackgroundColor = UIColor.White;
                    // The Tag holds the entry index so the handler can read the selected row.
                    button.Tag = i;
                    button.TouchUpInside += delegate
                    {
                        remoteFromSuperview(uCScrollView);
                        Text = AdapterStr[(int)button.Tag];
                        if (SelectedItemChanged != null)
                            SelectedItemChanged(this, (int)button.Tag);
                    };
                    uCScrollView.AddSubview(button);
                    // The last entry is the top of the stack and gets rounded top corners; with a
                    // single entry this branch wins, so only the top corners are rounded.
                    if (i == AdapterStr.Length - 1)
                    {
                        UIBezierPath maskPath = UIBezierPath.FromRoundedRect(button.Bounds, ((UIRectCorner.TopLeft | UIRectCorner.TopRight)), cornerSize);
                        CAShapeLayer maskLayer = new CAShapeLayer();
                        maskLayer.Frame = button.Bounds;
                        maskLayer.Path = maskPath.CGPath;
                        button.Layer.Mask = maskLayer;
                    }
                    else
                    {
                        UIView lineUIView = new UIView();
                        var lineUIViewRect = lineUIView.Frame;
                        // A one-point grey separator is drawn along the top edge of each entry
                        // below the topmost one.
                        lineUIViewRect.Y = button.Frame.Y;
                        lineUIViewRect.Width = Application.CurrentWidth;
                        lineUIViewRect.Height = 1;
                        lineUIView.Frame = lineUIViewRect;
                        lineUIView.BackgroundColor = new UIColor(0.866666687f, 0.866666687f, 0.866666687f, 1);
                        uCScrollView.AddSubview(lineUIView);
                        // Entry 0 is the bottom of the stack and gets rounded bottom corners.
                        if (i == 0)
                        {
                            UIBezierPath maskPath2 = UIBezierPath.FromRoundedRect(button.Bounds, ((UIRectCorner.BottomLeft | UIRectCorner.BottomRight)), cornerSize);
                            CAShapeLayer maskLayer2 = new CAShapeLayer();
                            maskLayer2.Frame = button.Bounds;
                            maskLayer2.Path = maskPath2.CGPath;
                            button.Layer.Mask = maskLayer2;
                        }
                    }
                }

                var uCScrollViewRect2 = uCScrollView.Frame;
                // The overlay starts just below the screen and is then animated up to Y 0 over 0.6
                // seconds.
                uCScrollViewRect2.Y = Application.CurrentHeight;
                uCScrollView.Frame = uCScrollViewRect2;
                Application.RootFrameLayout.AddSubview(uCScrollView);

                UIView.AnimateNotify(
                    0.6f,
                    0.01f,
                    UIViewAnimationOptions.CurveLinear,
                    () =>
                    {
                        uCScrollViewRect2.Y = 0;
                        uCScrollView.Frame = uCScrollViewRect2;
                    },
                    null);
            };
        }

        /// <summary>
        /// Slides the overlay back below the screen and removes it only if the animation ran to
        /// completion.
        /// </summary>
        private void remoteFromSuperview(UIScrollView uIScrollView)
        {
            UIView.AnimateNotify(
                0.6f,
                0.01f,
                UIViewAnimationOptions.CurveLinear,
                () =>
                {
                    var uCScrollViewRect = uIScrollView.Frame;
                    uCScrollViewRect.Y = Application.CurrentHeight;
                    uIScrollView.Frame = uCScrollViewRect;
                },
                (b) =>
                {
                    if (b)
                    {
                        uIScrollView.RemoveFromSuperview();
                    }
                });
        }

        private int currentRow = 0;
        public override void Refresh()
        {
            base.Refresh();
            // Reapplies the stored row so the text matches AdapterStr after a refresh.
            CurrentRow = currentRow;
        }
        public int CurrentRow
        {
            get { return currentRow; }
            set
            {
                // A null list or an index outside the list leaves both the row and the text
                // unchanged.
                if (AdapterStr == null || value < 0 || AdapterStr.Length <= value)
                    return;
                currentRow = value;
                Text = AdapterStr[value];
            }
        }
        public string[] AdapterStr { get; set; }
        public event EventHandler<int> SelectedItemChanged;
    }

    /// <summary>
    /// Stacks children top to bottom in a scroll view and reports the scroll offset through
    /// ScrolledEventHandler.
    /// </summary>
    public class VerticalScrolViewLayout : ViewGroup
    {
        public VerticalScrolViewLayout()
        {
            viewGroup = new MyUIScrolView(this);
            realViewGroup = viewGroup;

            MyUIScrolView uIScrollView = viewGroup as MyUIScrolView;
            // Each scroll is reported as MouseEventArgs carrying the content offset, not a touch
            // position.
            uIScrollView.Scrolled += (object sender, EventArgs e) =>
            {
                if (ScrolledEventHandler != null)
                {
                    ScrolledEventHandler(this, new MouseEventArgs()
                    {
                        X = (float)(sender as MyUIScrolView).ContentOffset.X,
                        Y = (float)(sender as MyUIScrolView).ContentOffset.Y,
                    });
                }
            };
        }
        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            ReLocation();
        }
        public virtual void ReLocation()
        {
            if (viewList.Count == 0)
                return;
            // The first child is moved to Y 0 and every other child to the bottom edge of the one
            // before it, keeping each child's X, width and height.
            var rect = viewList[0].RealView.Frame;
            rect.Y = 0;
            viewList[0].RealView.Frame = rect;
            for (int i = 1; i < viewList.Count; i++)
            {
                rect = viewList[i].RealView.Frame;
                rect.Y = viewList[i - 1].RealView.Frame.Bottom;
                viewList[i].RealView.Frame = rect;
            }
            var uIScrollView = realViewGroup as MyUIScrolView;
            // When the children fit inside the layout the content is made one point taller than
            // the layout; otherwise it ends at the last child's bottom.
            uIScrollView.ContentSize = new CoreGraphics.CGSize(0, (float)(viewList[viewList.Count - 1].Bottom <= Height ? Height + 1 : viewList[viewList.Count - 1].Bottom));
        }
        public override void RemoveAll()
        {
            base.RemoveAll();
            ReLocation();
        }
        public override void Remove(View view)
        {
            base.Remove(view);
            ReLocation();
        }
        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            ReLocation();
        }

        public bool ScrollEnabled
        {
            get { return (viewGroup as MyUIScrolView).ScrollEnabled; }
            set { (viewGroup as MyUIScrolView).ScrollEnabled = value; }
        }

        public bool Decelerating
        {
            get
            {
                return (viewGroup as MyUIScrolView).Decelerating;
            }
        }
        public event EventHandler<MouseEventArgs> ScrolledEventHandler;
    }

    /// <summary>
    /// Forwards touches to the owning View and filters which UIImageView subviews may be added.
    /// </summary>
    internal class MyUIScrolView : UIScrollView
    {
        private View _view;
        public MyUIScrolView(View view)
        {
            _view = view;
        }

        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            // Without an owning View, touches are dropped.
            if (_view == null)
                return;
            // Only one touch from the set is forwarded, with its location in this scroll view's
            // coordinates.
            var touch = (touches.AnyObject as UITouch);
            _view.TouchEvent(EventActions.Down, touch.LocationInView(this));
        }
        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            if (_view == null)
                return;
            var touch = (touches.AnyObject as UITouch);
            _view.TouchEvent(EventActions.Move, touch.LocationInView(this));
        }
        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            if (_view == null)
                return;
            var touch = (touches.AnyObject as UITouch);
            _view.TouchEvent(EventActions.Up, touch.LocationInView(this));
        }

        public override void AddSubview(UIView view)
        {
            // Plain UIImageView subviews are skipped unless their Tag is int.MinValue; all other
            // views are added.
            if (view.GetType() == typeof(UIImageView) && view.Tag != int.MinValue)
                return;
            base.AddSubview(view);
        }
    }
}
