/*
 * Scroll container whose children can be long-pressed and dropped on another child or on empty
 * space. The gesture handler shrinks the pressed subview and makes it follow the finger, and
 * pulses the first swap target it passes over. On release it always sends the view back to its
 * starting slot. It then reports a drop on a target through ReplaceChanged or a drop elsewhere
 * through LongPressAction, leaving any reordering to the handlers.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
    public class MusicVerticalScrolViewLayout : ViewGroup
    {
        /// <summary>
        /// Called with the target View first and the dragged View second. Either can be null if no
        /// View in viewList wraps that subview.
        /// </summary>
        public Action<View, View> ReplaceChanged;

        /// <summary>
        /// Called with the dragged View when it is released away from its start and not over
        /// another subview.
        /// </summary>
        public Action<View> LongPressAction;

        CGPoint originPoint;

        //长按的UIView
        UIView selectedUIView;

        /// <summary>
        /// The subview under the dragged centre at the latest change, or null when there is none.
        /// It decides which callback runs on release.
        /// </summary>
        UIView replaceUIView;

        /// <summary>
        /// Makes the target pulse happen only once per press, on the first change that finds any
        /// target.
        /// </summary>
        bool isFirst = false;

        public MusicVerticalScrolViewLayout()
        {
            viewGroup = new MyUIScrolView(this);
            viewGroup.AddGestureRecognizer(new UILongPressGestureRecognizer(sender =>
            {
                uiViewLongPressed(sender);
            })
            {
                // The press must be held for one second before the gesture begins.
                MinimumPressDuration = 1
            });
            realViewGroup = viewGroup;
        }
        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            int maxContentSize = 0;
            foreach (View view1 in viewList)
            {
                if (maxContentSize < view1.Bottom)
                {
                    maxContentSize = view1.Bottom;
                }
            }
            (realViewGroup as MyUIScrolView).ContentSize = new CGSize(Width, maxContentSize < realViewGroup.Frame.Height ? realViewGroup.Frame.Height + 1 : maxContentSize);
        }

        private UIView replaceUIViewOfPoint(CGPoint point, UIView uiview)
        {
            // Searching starts at index 1, so the first subview is never a target, and neither is
            // the dragged view itself.
            for (int i = 1; i < realViewGroup.Subviews.Length; i++)
            {
                var uIView = realViewGroup.Subviews[i];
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
                // Subviews whose exact type is UIImageView can't be picked up. Subclasses of
                // UIImageView can still be picked.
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
                selectedUIView = selectedUIViewOfPoint(sender.LocationInView(sender.View));
                if (selectedUIView == null)
                {
                    return;
                }
                (realViewGroup as MyUIScrolView).BringSubviewToFront(selectedUIView);
                originPoint = selectedUIView.Center;
                isFirst = false;
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeScale(0.8f, 0.8f);
                    selectedUIView.Alpha = 0.7f;

                });
            }
            else if (sender.State == UIGestureRecognizerState.Changed)
            {
                if (selectedUIView == null)
                {
                    return;
                }
                selectedUIView.Center = sender.LocationInView(sender.View);
                var temReplaceUIView = replaceUIViewOfPoint(selectedUIView.Center, selectedUIView);
                // Overwritten on every change, so only the target under the finger at the last
                // change counts.
                replaceUIView = temReplaceUIView;
                if (temReplaceUIView != null)
                {
                    if (isFirst)
                    {
                        return;
                    }
                    isFirst = true;
                    // The target grows to 1.1 and returns to normal size when the animation
                    // finishes.
                    UIView.Animate(1, () =>
                    {
                        temReplaceUIView.Transform = CGAffineTransform.MakeScale(1.1f, 1.1f);
                    }, () =>
                    {
                        temReplaceUIView.Transform = CGAffineTransform.MakeScale(1f, 1f);
                    });
                }
            }
            else if (sender.State == UIGestureRecognizerState.Ended)
            {
                if (selectedUIView == null)
                {
                    return;
                }
                View viewSelected = null;
                foreach (View v in viewList)
                {
                    if (v.RealView == selectedUIView)
                    {
                        viewSelected = v;
                        break;
                    }
                }
                if (selectedUIView != null)
                {
                    // A release close enough that the view's frame still covers its start counts
                    // as no move. The view is settled and no callback runs.
                    if (selectedUIView.Frame.Contains(originPoint))
                    {
                        UIView.Animate(1, () =>
                        {
                            selectedUIView.Transform = CGAffineTransform.MakeIdentity();
                            selectedUIView.Alpha = 1f;
                            selectedUIView.Center = originPoint;

                        });
                        return;
                    }
                }
                // On every other release the view also goes back to its start, so the dragged
                // subview is never left at the drop point.
                UIView.Animate(1, () =>
                {
                    selectedUIView.Transform = CGAffineTransform.MakeIdentity();
                    selectedUIView.Alpha = 1f;
                    selectedUIView.Center = originPoint;

                });

                // Dropped on empty space: only LongPressAction runs.
                if (replaceUIView == null)
                {
                    if (LongPressAction != null)
                    {
                        LongPressAction(viewSelected);
                    }

                    return;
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
                    ReplaceChanged(viewReplace, viewSelected);
                }
            }
        }
    }
}
