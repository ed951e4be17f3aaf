/*
 * Wraps a native UIButton subclass, kept in the base View's uiView field, and exposes text, font,
 * alignment, padding and a selected or unselected look as plain properties. Colours are packed
 * ARGB uint values, split into bytes by shifting. The IsSelected setter does the central work. It
 * paints either the selected or the unselected background colour or image, then re-runs the
 * matching text-colour setter, which writes the title colour only when the state matches. The
 * image-path setters and Refresh re-run IsSelected, so stored values reach the native button
 * again. Touches on the native button go to the owning View's TouchEvent.
 */
using System.Web;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Shared
{
    public class Button : View
    {
        private int textID;
        /// <summary>
        /// 文本ID
        /// 给这个赋值可以实现国际化
        /// </summary>
        public int TextID 
        {
            get { return textID; }
            set
            {
                textID = value;
                // Replaces whatever Text held with the string Language returns for this ID, so a
                // later Text assignment overrides the localized value.
                Text = Language.StringByID(TextID);
            }
        }
        /// <summary>
        /// 字符串内容
        /// </summary>
        public string Text
        {
            get
            {
                // Only the Normal-state title is read or written, so any title set for other
                // control states is ignored here.
                return iosButton.Title(UIControlState.Normal);

            }
            set
            {
                iosButton.SetTitle(value, UIControlState.Normal);

            }
        }
        /// <summary>
        /// 字体
        /// </summary>
        public string FontName 
        {
            get
            {
                return iosButton.TitleLabel.Font.Name;
            }
            set
            {
                // Keeps the current point size, read from the button's Font, and swaps only the
                // family.
                iosButton.TitleLabel.Font = UIFont.FromName(value, iosButton.Font.PointSize);
            }
        }
        /// <summary>
        /// 控制是否多行显示
        /// </summary>
        public bool IsMoreLines
        {
            get
            {
                // UILabel uses 0 for unlimited lines, so any count other than exactly 1 reads as
                // multi-line.
                return iosButton.TitleLabel.Lines == 1 ? false : true;
            }
            set
            {
                iosButton.TitleLabel.Lines = value ? 0 : 1;
            }
        }

        /// <summary>
        /// Holds the requested state even while IsCanRefresh is false, so Refresh can apply it
        /// later.
        /// </summary>
        private bool isSelected;
        public override void Refresh()
        {
            base.Refresh();
            // Re-running the setter with its own value repaints the background and the title
            // colour after the base refresh.
            IsSelected = isSelected;
        }
        /// <summary>
        /// 文字大小
        /// </summary>
        public float TextSize 
        {
            get
            {
                return (float)iosButton.TitleLabel.Font.PointSize;
            }
            set
            {
                // Reuses the current family through FontName, so only the size changes.
                iosButton.TitleLabel.Font = UIFont.FromName(FontName, value);
            }
        }
        /// <summary>
        /// Opaque white by default; the top byte is alpha.
        /// </summary>
        private uint textColor = 0xFFFFFFFF;
        /// <summary>
        /// 文字颜色
        /// </summary>
        public uint TextColor 
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                // While selected, the new colour is only stored; deselecting runs TextColor =
                // textColor, which shows it then.
                if (IsSelected)
                    return;
                // Example: 0x80FF0000 gives a = 128, r = 255, g = 0, b = 0, a half-transparent
                // red.
                var a = (byte)((textColor >> 24) & 0xFF);
                var r = (byte)((textColor >> 16) & 0xFF);
                var g = (byte)((textColor >> 8) & 0xFF);
                var b = (byte)((textColor >> 0) & 0xFF);
                // Both text colours are written to the Normal state, so switching state replaces
                // the one colour instead of using UIKit's Selected state.
                iosButton.SetTitleColor(UIColor.FromRGBA(r, g, b, a), UIControlState.Normal);
            }
        }
        private uint selecteTextColor = 0xFFFFFFFF;
        /// <summary>
        /// 选中时的文字颜色
        /// </summary>
        public uint SelectedTextColor
        {
            get
            {
                return selecteTextColor;
            }
            set
            {
                selecteTextColor = value;
                // Mirror of TextColor: the colour is shown only while selected and is otherwise
                // stored for the next switch.
                if (!IsSelected)
                    return;
                var a = (byte)((selecteTextColor >> 24) & 0xFF);
                var r = (byte)((selecteTextColor >> 16) & 0xFF);
                var g = (byte)((selecteTextColor >> 8) & 0xFF);
                var b = (byte)((selecteTextColor >> 0) & 0xFF);
                iosButton.SetTitleColor(UIColor.FromRGBA(r, g, b, a), UIControlState.Normal);
            }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Any exception while loading an image or setting colours is caught and dropped;
                // the new state is already stored by then.
                try
                {
                    // Stored before the IsCanRefresh check, so a value set while refresh is
                    // blocked still takes effect on Refresh.
                    isSelected = value;
                    if (IsCanRefresh == false)
                        return;
                    if (isSelected)
                    {
                        // With no selected image path, SelectedBackgroundColor is painted;
                        // otherwise the image file found by IO.FileUtils becomes the background.
                        if (this.SelectedImagePath == null)
                        {
                            var a = (byte)((SelectedBackgroundColor >> 24) & 0xFF);
                            var r = (byte)((SelectedBackgroundColor >> 16) & 0xFF);
                            var g = (byte)((SelectedBackgroundColor >> 8) & 0xFF);
                            var b = (byte)((SelectedBackgroundColor >> 0) & 0xFF);
                            iosButton.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                        }
                        else
                        {
                            iosButton.SetBackgroundImage(UIImage.FromFile(IO.FileUtils.GetImageFilePath(this.SelectedImagePath)), UIControlState.Normal);
                        }
                        // Self-assignment runs the SelectedTextColor setter, whose guard now
                        // passes because isSelected is already true.
                        SelectedTextColor = selecteTextColor;
                    }
                    else
                    {
                        if (this.UnSelectedImagePath == null)
                        {
                            var a = (byte)((BackgroundColor >> 24) & 0xFF);
                            var r = (byte)((BackgroundColor >> 16) & 0xFF);
                            var g = (byte)((BackgroundColor >> 8) & 0xFF);
                            var b = (byte)((BackgroundColor >> 0) & 0xFF);
                            iosButton.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                            // Removes any image left by the selected state so the plain colour is
                            // visible.
                            iosButton.SetBackgroundImage(null, UIControlState.Normal);
                        }
                        else
                        {
                            iosButton.SetBackgroundImage(UIImage.LoadFromData(NSData.FromFile(IO.FileUtils.GetImageFilePath(this.UnSelectedImagePath))), UIControlState.Normal);
                        }
                        // Runs the TextColor setter so the unselected title colour is applied now
                        // that IsSelected is false.
                        TextColor = textColor;
                    }
                }
                catch
                {

                }
            }
        }

        private TextAlignment textAlignment = TextAlignment.Center;
        /// <summary>
        /// 文本加载的位置
        /// </summary>
        public TextAlignment TextAlignment 
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
                // Splits the nine-cell grid into a vertical and a horizontal content alignment;
                // any other value updates the field but leaves the native button unchanged.
                switch (value)
                {
                    case TextAlignment.TopLeft:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Top;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Left;
                        break;
                    case TextAlignment.TopCenter:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Top;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
                        break;
                    case TextAlignment.TopRight:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Top;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Right;
                        break;
                    case TextAlignment.CenterLeft:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Left;
                        break;
                    case TextAlignment.Center:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
                        break;
                    case TextAlignment.CenterRight:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Center;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Right;
                        break;
                    case TextAlignment.BottomLeft:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Bottom;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Left;
                        break;
                    case TextAlignment.BottomCenter:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Bottom;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Center;
                        break;
                    case TextAlignment.BottomRight:
                        iosButton.VerticalAlignment = UIControlContentVerticalAlignment.Bottom;
                        iosButton.HorizontalAlignment = UIControlContentHorizontalAlignment.Right;
                        break;
                    
                }
            }
        }
        private string selectedImagePath;
        /// <summary>
        /// 选中时图片的路径
        /// </summary>
        public string SelectedImagePath
        {
            get
            {
                return selectedImagePath;
            }
            set
            {
                selectedImagePath = value;
                // Re-applies the current state so a new image shows at once.
                IsSelected = IsSelected;
            }
        }
        private string unSelectedImagePath;
        /// <summary>
        /// 未选中时图片的路径
        /// </summary>
        public string UnSelectedImagePath
        {
            get
            {
                return unSelectedImagePath;
            }
            set
            {
                unSelectedImagePath = value;
                // Same re-apply as SelectedImagePath, for the unselected image.
                IsSelected = IsSelected;
            }
        }
        /// <summary>
        /// 选中时背景颜色
        /// </summary>
        public uint SelectedBackgroundColor { get; set; }
        /// <summary>
        /// Maps onto ContentEdgeInsets; the int casts drop fractions, so an inset of 3.7 reads back
        /// as 3.
        /// </summary>
        public override Padding Padding
        {
            get
            {
                return new Padding(
                    (int)this.iosButton.ContentEdgeInsets.Top,
                    (int)this.iosButton.ContentEdgeInsets.Left,
                    (int)this.iosButton.ContentEdgeInsets.Bottom,
                    (int)this.iosButton.ContentEdgeInsets.Right);
            }
            set
            {
                iosButton.ContentEdgeInsets = new UIEdgeInsets((float)value.Top, (float)value.Left, (float)value.Bottom, (float)value.Right);
            }
        }
        public override bool Enable
        {
            get
            {
                return iosButton.Enabled;
            }
            set
            {
                this.iosButton.Enabled = value;
            }
        }
        /// <summary>
        /// The native button lives in the base uiView field; the as-cast gives null if uiView holds
        /// something other than a MyButton.
        /// </summary>
        private MyButton iosButton
        {
            get
            {
                return this.uiView as MyButton;
            }
            set
            {
                this.uiView = value;
            }
        }
        public Button()
        {
            // Must come first, since every property below reads iosButton.
            this.iosButton = new MyButton(this);
            // FontName reads the label's current family, so this only resizes the title to
            // Application.FontSize.
            iosButton.TitleLabel.Font = UIFont.FromName(FontName, Application.FontSize);
        }

        private class MyButton : UIButton
        {
            View _view;
            public MyButton(View view)
            {
                // Starting insets of 3 points on each side, which Padding reports until it is set.
                this.ContentEdgeInsets = new UIEdgeInsets(3, 3, 3, 3);
                // Single-line titles that do not fit are cut at the end.
                TitleLabel.LineBreakMode = UILineBreakMode.TailTruncation;
                this._view = view;
            }

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
                // AnyObject picks one touch from the set, so with several fingers only one point
                // is reported, in the button's own coordinates.
                var touchEvent = touches.AnyObject as UITouch;
                _view.TouchEvent(EventActions.Down, touchEvent.LocationInView(this));
            }
            public override void TouchesMoved(NSSet touches, UIEvent evt)
            {
                var touchEvent = touches.AnyObject as UITouch;
                _view.TouchEvent(EventActions.Move, touchEvent.LocationInView(this));
            }
            public override void TouchesEnded(NSSet touches, UIEvent evt)
            {

                var touchEvent = touches.AnyObject as UITouch;
                _view.TouchEvent(EventActions.Up, touchEvent.LocationInView(this));

            }

            public override UILineBreakMode LineBreakMode
            {
                get
                {
                    return base.LineBreakMode;
                }
                set
                {
                    base.LineBreakMode = value;
                }
            }

            public override UILabel TitleLabel
            {
                get
                {
                    return base.TitleLabel;
                }
            }
        }
    }
}
