/*
 * Shows an image file as a button's background and forwards the button's touches to the owning
 * View. ImageView keeps the requested path pending while the view can't refresh, and Refresh
 * applies it later. MyImageView relays touch down, move and up events, with positions in its own
 * coordinates.
 */
using CoreGraphics;
using UIKit;
using IO = Shared.IO;

namespace Shared
{
    public class ImageView : View
    {
        internal string imagePath = null;

        /// <summary>
        /// Reads and writes the base view's uiView field typed as MyImageView.
        /// </summary>
        MyImageView myImageView
        {
            get { return uiView as MyImageView; }
            set { uiView = value; }
        }

        internal string tempImagePath = null;
        public ImageView()
        {
            myImageView = new MyImageView(this);
        }

        public string ImagePath
        {
            get
            {
                return imagePath;
            }
            set
            {
                // The latest requested path is always kept, so a value set while IsCanRefresh is
                // false is applied by the next Refresh.
                tempImagePath = value;
                if (!IsCanRefresh)
                {
                    return;
                }
                // Setting the same path again skips reloading the file.
                if (ImagePath==value)
                {
                    return;
                }
                imagePath = value;
                // The path is resolved through IO.FileUtils.GetImageFilePath and set as the
                // background for the normal state only.
                myImageView.SetBackgroundImage(UIImage.FromFile(IO.FileUtils.GetImageFilePath(imagePath)), UIControlState.Normal);
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            ImagePath = tempImagePath;
        }
    }

    internal class MyImageView : UIButton
    {
        View _view;
        public MyImageView(View view)
        {
            _view = view;
        }

        public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
        {
            // Only one touch from the set is reported, so extra fingers are ignored.
            var touch = touches.AnyObject as UITouch;
            
            _view.TouchEvent(EventActions.Down, touch.LocationInView(this));
        }

        public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
        {
            var touch = touches.AnyObject as UITouch;
            CGPoint pos = touch.LocationInView(this);
            
            _view.TouchEvent(EventActions.Move, pos);
        }

        public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
        {
           
            var touch = touches.AnyObject as UITouch;

            _view.TouchEvent(EventActions.Up, touch.LocationInView(this));

        }
    }
}
