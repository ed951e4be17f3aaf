/*
 * Defines the MatchParent size sentinel and a frame layout backed by MyUIView, a plain UIView that
 * clips its content and forwards touches. FrameLayout either builds its own MyUIView or, through
 * the internal constructor, wraps a UIView it is given. MyUIView relays down, move and up touches
 * to its owning View and turns away plain UIImageView subviews.
 */
using System.Web;
using Foundation;
using UIKit;

namespace Shared
{
    /// <summary>
    /// LayoutParams类 保存子视图的相关布局参数（宽度和高度等参数）
    /// </summary>
    public static class LayoutParams
    {
        /// <summary>
        /// 匹配布局类型属性，意思是视图的大小将设置为父容器的大小
        /// </summary>
        public static readonly int MatchParent = int.MinValue;
    }
    /// <summary>
    /// 帧布局.
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout()
        {
            viewGroup = new MyUIView(this);
            // The outer and inner native views are the same object for a frame layout.
            realViewGroup = viewGroup;
        }
        internal FrameLayout(UIView frameLayout)
        {
            // Wraps an existing native view; touch forwarding happens only if that view is itself
            // a MyUIView.
            viewGroup = frameLayout;
            realViewGroup = viewGroup;
        }
    }
    public class MyUIView : UIView
    {
        View _view;
        public MyUIView(View view)
        {
            // Subviews and sublayers are clipped to this view's bounds.
            this.Layer.MasksToBounds = true;
            this._view = view;
        }
        public override void TouchesBegan(NSSet touches, UIEvent evt)
        {
            if (this._view == null)
                return;
            var touchEvent = touches.AnyObject as UITouch;
            _view.TouchEvent(EventActions.Down, touchEvent.LocationInView(this));
        }
        public override void TouchesMoved(NSSet touches, UIEvent evt)
        {
            if (this._view == null)
                return;
            var touchEvent = touches.AnyObject as UITouch;
            _view.TouchEvent(EventActions.Move, touchEvent.LocationInView(this));
        }
        public override void TouchesEnded(NSSet touches, UIEvent evt)
        {
            if (this._view == null)
                return;
            var touchEvent = touches.AnyObject as UITouch;
            _view.TouchEvent(EventActions.Up, touchEvent.LocationInView(this));
        }
        public override void AddSubview(UIView view)
        {
            // Exact-type check: a plain UIImageView is dropped unless its Tag is int.MinValue,
            // while UIImageView subclasses always pass.
            if (view.GetType() == typeof(UIImageView) && view.Tag !=int.MinValue)
            {
                return;
            }
            base.AddSubview(view);
        }

    }
}
