/*
 * Scroll container whose children can be long-pressed and dragged to swap places with another
 * child. The constructor builds a MyUIScrolView, attaches a long-press recognizer and reports
 * scroll offsets through ScrolledEventHandler. AddChidren grows the content height to fit the
 * children. The gesture handler lifts the pressed subview, swaps slots with any subview under its
 * centre, reports each swap through ReplaceChanged, and on release settles the view.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
    public class LongPressMoveVerticalScrolViewLayout : ViewGroup
    {
        public event EventHandler<MouseEventArgs> ScrolledEventHandler;

        /// <summary>
        /// Called after each swap animation with the dragged View first and the displaced View
        /// second. Either can be null if no View in viewList wraps that subview.
        /// </summary>
        public Action<View, View> ReplaceChanged;

        /// <summary>
        /// The slot the dragged view returns to on release. It is updated to the dragged view's new
        /// position after each swap.
        /// </summary>
        CGPoint originPoint;

        /// <summary>
        /// True when the latest drag step ended over another subview and swapped with it. If false
        /// on release, the dragged view snaps back to originPoint.
        /// </summary>
        bool contain = false;
        public LongPressMoveVerticalScrolViewLayout()
        {
            viewGroup = new MyUIScrolView(this);
            viewGroup.AddGestureRecognizer(new UILongPressGestureRecognizer(sender =>
            {
                uiViewLongPressed(sender);
            }));
            realViewGroup = viewGroup;

            (viewGroup as MyUIScrolView).Scrolled += (sender, e) =>
            {
                if (ScrolledEventHandler != null)
                {
                    // Reports the scroll view's content offset as X and Y.
                    ScrolledEventHandler(this, new MouseEventArgs
                    {
                        X = (float)(sender as MyUIScrolView).ContentOffset.X,
                        Y = (float)(sender as MyUIScrolView).ContentOffset.Y

                    });
                }
            };
        }

        public bool ScrollEnabled
        {
            get
            {
                return (viewGroup as MyUIScrolView).ScrollEnabled;
            }
            set
            {
                (viewGroup as MyUIScrolView).ScrollEnabled = value;
            }
        }

        public bool Decelerating
        {
            get
            {
                return (viewGroup as MyUIScrolView).Decelerating;
            }
        }

        public override void AddChidren(View view)
        {
            base.AddChidren(view);

            // Content height is the lowest child Bottom, e.g. children ending at 120 and 340 give
            // a height of 340. The width stays the layout's own width.
            int maxContentSize = 0;
            foreach (View view1 in viewList)
            {
                if (maxContentSize < view1.Bottom)
                {
                    maxContentSize = view1.Bottom;
                }
            }
            (realViewGroup as MyUIScrolView).ContentSize = new CGSize(Width, maxContentSize);
        }

        //长按的UIView
        UIView selectedUIView;

        private UIView replaceUIViewOfPoint(CGPoint point, UIView uiview)
        {
            // Searching starts at index 1, so the first subview is never a swap target, and
            // neither is the dragged view itself.
            for (int i = 1; i < realViewGroup.Subviews.Length; i++)
            {
                UIView uIView = realViewGroup.Subviews[i];
                if (uIView != uiview)
                {
                    if (uIView.Frame.Contains(point))
                    {
                        return uIView;
                    }
                }
            }

            return null;
        }

        private UIView selectedUIViewOfPoint(CGPoint point)
        {
            foreach (UIView uIView in realViewGroup.Subviews)
            {
                // Subviews whose exact type is UIImageView can't be picked up. Because GetType is
                // compared exactly, subclasses of UIImageView can still be picked.
                if (uIView.GetType() != typeof(UIImageView))
                {
                    if (uIView.Frame.Contains(point))
                    {

                        return uIView;
                    }
                }

            }

            return null;
        }

        private void uiViewLongPressed(UILongPressGestureRecognizer sender)
        {
            if (sender.State == UIGestureRecognizerState.Began)
            {

                // Hit-testing uses the press location in the scroll view's own coordinates, the
                // same space the subviews' frames use.
                selectedUIView = selectedUIViewOfPoint(sender.LocationInView(sender.View));
                if (selectedUIView == null)
                {
                    return;
                }
                // The starting centre is kept so the view can go back to it if the drag ends
                // without a swap.
                originPoint = selectedUIView.Center;

                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeScale(1.1f, 1.1f);
                    selectedUIView.Alpha = 0.7f;

                });
            }
            else if (sender.State == UIGestureRecognizerState.Changed)
            {
                if (selectedUIView == null)
                {
                    return;
                }
                // The dragged view's centre follows the finger on every change.
                selectedUIView.Center = sender.LocationInView(sender.View);
                UIView replaceUIView = replaceUIViewOfPoint(selectedUIView.Center, selectedUIView);
                if (replaceUIView == null)
                {
                    contain = false;
                    return;
                }
                // The target moves into the dragged view's slot, and that slot becomes the
                // target's old position. For example, with the dragged view from (50,50) over a
                // target at (50,150), the target goes to (50,50) and originPoint becomes (50,150).
                UIView.Animate(1, () =>
                 {
                     var tem = replaceUIView.Center;
                     replaceUIView.Center = originPoint;
                     selectedUIView.Center = tem;
                     originPoint = selectedUIView.Center;

                     contain = true;
                 }, () =>
                 {
                     // After the animation, the UIKit views are matched back to their View
                     // wrappers by RealView so the callback receives layout-level objects.
                     View viewSelected = null;
                     foreach (View v in viewList)
                     {
                         if (v.RealView == selectedUIView)
                         {
                             viewSelected = v;
                             break;
                         }
                     }
                     View viewReplace = null;
                     foreach (View v in viewList)
                     {
                         if (v.RealView == replaceUIView)
                         {
                             viewReplace = v;
                             break;
                         }
                     }
                     if (ReplaceChanged != null)
                     {
                         ReplaceChanged(viewSelected, viewReplace);
                     }
                 });
            }
            else if (sender.State == UIGestureRecognizerState.Ended)
            {
                if (selectedUIView == null)
                {
                    return;
                }
                // On release the lift effect is undone, and a view that is not over a swap target
                // goes back to its last slot.
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeIdentity();
                    selectedUIView.Alpha = 1f;

                    if (!contain)
                    {
                        selectedUIView.Center = originPoint;
                    }
                });
            }
        }
    }
}
