namespace Shared
{
    /// <summary>
    /// Where View.Gravity places a view in its superview; Frame keeps X and Y.
    /// </summary>
    public enum Gravity
    {
        Frame,
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        CenterVertical,
        CenterHorizontal,
    }

    public enum EventActions
    {
        Down,
        Move,
        Up,
        Cancel,
    }

    /// <summary>
    /// None comes first: View.Refresh applies the default value again, and that must do nothing.
    /// </summary>
    public enum Animate
    {
        None,
        DownToUp,
        UpToDown,
        LeftToRight,
        RightToLeft,
        Rotation,
    }

    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
