/*
 * Builds a pop-up from two views added to Application.MainPage as soon as it is constructed: a
 * full-page tinted Button as backdrop and a FrameLayout that holds the content. Both start hidden,
 * and Show makes them visible. Size, position, colour, radius, border and background image all
 * forward to the FrameLayout, as does AddChidren. Close removes both views from their parent.
 */
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 弹出框
    /// </summary>
    public class Dialog
    {
        FrameLayout mainFrameLayout;
        Button tempButton;

        public Dialog()
        {
            // Backdrop covering the page through MatchParent in both directions; 0x88323232 is a
            // dark grey with alpha 0x88, about half transparent.
            tempButton = new Button
            {
                Visible = false,
                Width = LayoutParams.MatchParent,
                Height = LayoutParams.MatchParent,
                BackgroundColor = 0x88323232,
             };
            // Added in the constructor, so a Dialog places its hidden views on the main page even
            // if Show is never called.
            Application.MainPage.AddChidren(tempButton);
            mainFrameLayout = new FrameLayout { Visible = false };
            Application.MainPage.AddChidren(mainFrameLayout);
        }
        public uint BackgroundColor
        {
            get { return mainFrameLayout.BackgroundColor; }
            set
            {
                mainFrameLayout.BackgroundColor = value;
            }
        }
        public uint Radius
        {
            get { return mainFrameLayout.Radius; }
            set
            {
                mainFrameLayout.Radius = value;
            }
        }
        public uint BorderWidth
        {
            get { return mainFrameLayout.BorderWidth; }
            set
            {
                mainFrameLayout.BorderWidth = value;
            }
        }
        public void AddChidren(View view)
        {
            mainFrameLayout.AddChidren(view);
        }
        /// <summary>
        /// 背景图片.
        /// </summary>
        /// <value>The background image path.</value>
        public string BackgroundImagePath
        {
            get { return mainFrameLayout.BackgroundImagePath; }
            set
            {
                mainFrameLayout.BackgroundImagePath = value;
            }
        }
        public int Width
        {
            get { return mainFrameLayout.Width; }
            set
            {
                mainFrameLayout.Width = value;
            }
        }
        public int Height
        {
            get { return mainFrameLayout.Height; }
            set
            {
                mainFrameLayout.Height = value;
            }
        }
        public int X
        {
            get { return mainFrameLayout.X; }
            set
            {
                mainFrameLayout.X = value;
            }
        }
        public int Y
        {
            get { return mainFrameLayout.Y; }
            set
            {
                mainFrameLayout.Y = value;
            }
        }
        public void Show()
        {
            tempButton.Visible = true;
            mainFrameLayout.Visible = true;

            mainFrameLayout.Gravity = Gravity.Center;
            // Backdrop is raised first and the content frame second, which leaves the frame above
            // the backdrop.
            tempButton.BringToFront();
            mainFrameLayout.BringToFront();
        }
        public void Close()
        {
            // Both views are detached; the Dialog object still references them.
            tempButton.RemoveFromParent();
            mainFrameLayout.RemoveFromParent();
        }
    }
}
