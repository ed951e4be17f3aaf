/*
 * Wraps a UITextField subclass, kept in the base View's uiView field, as an editable text view.
 * The constructor relays native editing events: text edits raise TextChangeEventHandler with the
 * current text, and beginning an edit records this control in the static Instance and raises
 * FoucsChanged with true. Ending an edit raises FoucsChanged with false. The native field is its
 * own delegate, so the return key resigns focus and then calls EditorEnterAction. Selected state
 * picks a background colour or image as Button does, and touches go on to the owning View's
 * TouchEvent.
 */
using CoreGraphics;
using Foundation;
using System;
using System.Web;
using UIKit;

namespace Shared
{
    public class EditText : View
    {
        /// <summary>
        /// Called from ShouldReturn with this EditText as argument, after the keyboard focus is
        /// given up.
        /// </summary>
        public Action<View> EditorEnterAction;



        private int textID;
        private uint placeholderTextColor;
        /// <summary>
        /// The EditText that most recently began editing; it is set in EditingDidBegin and never
        /// cleared here.
        /// </summary>
        public static EditText Instance;
        /// <summary>
        /// Starts white, matching the native field's initial TextColor.
        /// </summary>
        private uint textColor = 0xFFFFFFFF;
        /// <summary>
        /// 字体大小
        /// </summary>
        public float TextSize
        {
            get
            {
                return (float)iosUITextView.Font.PointSize;
            }
            set
            {
                // Sets the system font at the given size, so any other font family on the field is
                // replaced.
                iosUITextView.Font = UIFont.SystemFontOfSize(value);
            }
        }
        /// <summary>
        /// 输入焦点
        /// </summary>
        public bool IsFirstResponder
        {
            get
            {
                return iosUITextView.IsFirstResponder;
            }
            // True asks the field to take keyboard focus and false gives it up; Foucs below does
            // the same.
            set
            {
                if (value)
                    iosUITextView.BecomeFirstResponder();
                else
                    iosUITextView.ResignFirstResponder();
            }
        }
        /// <summary>
        /// 文本内容
        /// </summary>
        public event EventHandler<string> TextChangeEventHandler;
        /// <summary>
        /// A public field rather than an event, so assigning to it replaces any earlier handler.
        /// </summary>
        public EventHandler<FocusEventArgs> FoucsChanged;
        public int TextID
        {
            get { return textID; }
            set
            {
                textID = value;
                this.Text = Language.StringByID(this.TextID);
            }
        }
        public override bool Enable
        {
            get
            {
                return iosUITextView.Enabled;
            }
            set
            {
                this.iosUITextView.Enabled = value;
            }
        }
        public string PlaceholderText
        {
            get
            {
                return iosUITextView.Placeholder;
            }
            set
            {
                iosUITextView.Placeholder = value;
            }
        }
        public uint PlaceholderTextColor
        {
            get
            {
                return placeholderTextColor;
            }
            set
            {
                // Example: 0xFF808080 gives a = 255, r = g = b = 128, an opaque mid grey.
                placeholderTextColor = value;
                var a = (byte)((placeholderTextColor >> 24) & 0xFF);
                var r = (byte)((placeholderTextColor >> 16) & 0xFF);
                var g = (byte)((placeholderTextColor >> 8) & 0xFF);
                var b = (byte)((placeholderTextColor >> 0) & 0xFF);
                // The colour is bound to the placeholder text present at this moment, with an
                // empty string standing in for null.
                iosUITextView.AttributedPlaceholder = new NSAttributedString(iosUITextView.Placeholder ?? "", new UIStringAttributes { ForegroundColor = UIColor.FromRGBA(r, g, b, a) });
            }
        }
        /// <summary>
        /// 密码形式
        /// </summary>
        public bool SecureTextEntry
        {
            get
            {
                return iosUITextView.SecureTextEntry;
            }
            set
            {
                iosUITextView.SecureTextEntry = value;
            }
        }
        /// <summary>
        /// Requested selected state, kept so Refresh can apply it.
        /// </summary>
        private bool isSelected;

        private TextAlignment textAlignment = TextAlignment.Center;
        public EditText()
        {
            this.iosUITextView = new IosTextField(this);
            iosUITextView.EditingChanged += (sender, e) =>
            {

                // Fires on each edit with the field's full current text, not only the change.
                this.TextChangeEventHandler?.Invoke(this, this.Text);

            };
            iosUITextView.EditingDidBegin += (sender, e) =>
            {
                // Recorded before the focus handler runs, so the handler already sees this control
                // in Instance.
                Instance = this;
                this.FoucsChanged?.Invoke(this, new FocusEventArgs { Focus = true });
            };
            iosUITextView.EditingDidEnd += (sender, e) =>
            {
                this.FoucsChanged?.Invoke(this, new FocusEventArgs { Focus = false });
            };
        }
        public override void Refresh()
        {
            base.Refresh();
            // Re-runs the IsSelected setter so the background matches the stored state after the
            // base refresh.
            IsSelected = isSelected;
        }
        /// <summary>
        /// 文本信息
        /// </summary>
        public string Text
        {
            get
            {
                return iosUITextView.Text;
            }
            set
            {
                iosUITextView.Text = value;
            }
        }
        /// <summary>
        /// 文本颜色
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
                // Split as in Button: bits 24–31 alpha, then red, green and blue.
                var a = (byte)((textColor >> 24) & 0xFF);
                var r = (byte)((textColor >> 16) & 0xFF);
                var g = (byte)((textColor >> 8) & 0xFF);
                var b = (byte)((textColor >> 0) & 0xFF);
                iosUITextView.TextColor = UIColor.FromRGBA(r, g, b, a);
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
                isSelected = value;
                // IsCanRefresh comes from the base View; when false only the field above is
                // updated.
                if (IsCanRefresh == false)
                    return;
                if (isSelected)
                {
                    // A null path means a plain SelectedBackgroundColor; otherwise the image file
                    // found by IO.FileUtils becomes the field's Background image.
                    if (this.SelectedImagePath == null)
                    {
                        var a = (byte)((SelectedBackgroundColor >> 24) & 0xFF);
                        var r = (byte)((SelectedBackgroundColor >> 16) & 0xFF);
                        var g = (byte)((SelectedBackgroundColor >> 8) & 0xFF);
                        var b = (byte)((SelectedBackgroundColor >> 0) & 0xFF);
                        iosUITextView.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                    }
                    else
                    {
                        iosUITextView.Background = UIImage.FromFile(IO.FileUtils.GetImageFilePath(this.SelectedImagePath));
                    }
                }
                else
                {
                    if (this.UnSelectedImagePath == null)
                    {
                        var a = (byte)((BackgroundColor >> 24) & 0xFF);
                        var r = (byte)((BackgroundColor >> 16) & 0xFF);
                        var g = (byte)((BackgroundColor >> 8) & 0xFF);
                        var b = (byte)((BackgroundColor >> 0) & 0xFF);
                        iosUITextView.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
                        // Clears any selected image so the unselected colour shows.
                        iosUITextView.Background = null;
                    }
                    else
                    {
                        iosUITextView.Background = UIImage.FromFile(IO.FileUtils.GetImageFilePath(this.UnSelectedImagePath));
                    }
                }
            }
        }
        /// <summary>
        /// 选中背景颜色
        /// </summary>
        public uint SelectedBackgroundColor { get; set; }

        public TextAlignment TextAlignment
        {
            get
            {
                return textAlignment;
            }
            set
            {
                textAlignment = value;
                // Only the three centre-row values map to UITextAlignment; any other value updates
                // the field but leaves the native alignment as it was.
                switch (value)
                {
                    case TextAlignment.CenterLeft:
                        iosUITextView.TextAlignment = UITextAlignment.Left;
                        break;
                    case TextAlignment.Center:
                        iosUITextView.TextAlignment = UITextAlignment.Center;
                        break;
                    case TextAlignment.CenterRight:
                        iosUITextView.TextAlignment = UITextAlignment.Right;
                        break;
                }
            }
        }
        /// <summary>
        /// 选中时图片路径
        /// </summary>
        public string SelectedImagePath { get; set; }
        /// <summary>
        /// 未选中时图片路径
        /// </summary>
        public string UnSelectedImagePath { get; set; }
        public bool Foucs
        {
            get
            {
                return iosUITextView.IsFirstResponder;
            }
            set
            {
                if (value)
                    iosUITextView.BecomeFirstResponder();
                else
                    iosUITextView.ResignFirstResponder();
            }
        }
        private IosTextField iosUITextView
        {
            get
            {
                return this.uiView as IosTextField;
            }
            set
            {
                this.uiView = value;
            }
        }
        private class IosTextField : UITextField, IUITextFieldDelegate
        {
            View _view;
            public IosTextField(View view)
            {
                this._view = view;
                // Text starts white, as EditText's textColor field does.
                this.TextColor = UIColor.White;
                // Making the field its own delegate is what lets UIKit call the exported
                // ShouldReturn; replacing Delegate elsewhere would stop it.
                base.Delegate = this;
            }

            [Export("textFieldShouldReturn:")]
            public bool ShouldReturn(UITextField textField)
            {
                // Focus is given up before EditorEnterAction runs.
                this.ResignFirstResponder();
                (_view as EditText)?.EditorEnterAction?.Invoke(_view);
                // Returning true lets the field apply its normal return-key behaviour.
                return true;
            }
            nfloat x;

            public override void TouchesBegan(NSSet touches, UIEvent evt)
            {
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
        }
    }
    /// <summary>
    /// Carries Focus = true when editing begins and false when it ends.
    /// </summary>
    public class FocusEventArgs : EventArgs
    {
        public bool Focus;

    }
}
