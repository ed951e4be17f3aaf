// Replacement of the AMPopTip library, written from Tip's calls: a small view holding a label with the
// text, beside a rectangle, removed after a time. It renders nothing; text is measured roughly.
using System;
using System.Threading.Tasks;
using CoreGraphics;
using UIKit;

public enum AMPopTipDirection
{
    None,
    Up,
    Down,
    Left,
    Right,
}

public class AMPopTip : UIView
{
    // A 15-point line: about 8 points a character and 18 a line, with 6 points of padding.
    const int charWidth = 8, lineHeight = 18, padding = 6;

    public static AMPopTip PopTip() => new AMPopTip();

    public UIColor PopoverColor { get; set; }

    public UILabel Label { get; } = new UILabel { Lines = 0, TextColor = UIColor.White };

    /// <summary>Shows text in inView on the side of fromFrame that direction names, at most maxWidth wide
    /// (when positive); a positive duration removes it after that many seconds.</summary>
    public void ShowText(string text, AMPopTipDirection direction, nfloat maxWidth, UIView inView, CGRect fromFrame, double duration)
    {
        Label.Text = text;
        BackgroundColor = PopoverColor;
        nfloat textWidth = (text ?? "").Length * charWidth;
        var width = textWidth + 2 * padding;
        if (maxWidth > 0 && width > maxWidth)
            width = maxWidth;
        var lines = Math.Max(1, Math.Ceiling((double)(textWidth / (width - 2 * padding))));
        var height = (nfloat)(lines * lineHeight + 2 * padding);
        var x = fromFrame.X + (fromFrame.Width - width) / 2;
        var y = fromFrame.Y + (fromFrame.Height - height) / 2;
        switch (direction)
        {
            case AMPopTipDirection.Up: y = fromFrame.Y - height; break;
            case AMPopTipDirection.Down: y = fromFrame.Bottom; break;
            case AMPopTipDirection.Left: x = fromFrame.X - width; break;
            case AMPopTipDirection.Right: x = fromFrame.Right; break;
        }
        Frame = new CGRect(x, y, width, height);
        Label.Frame = new CGRect(padding, padding, width - 2 * padding, height - 2 * padding);
        AddSubview(Label);
        inView.AddSubview(this);
        if (duration > 0)
            Task.Delay(TimeSpan.FromSeconds(duration)).ContinueWith(t => RemoveFromSuperview());
    }
}
