/*
 * Checks how the Shared view wrappers store layout values and apply them to their RealView only
 * once attached, including placement by gravity and match-parent sizing. Further tests cover
 * colour and border unpacking, z-order, touch and long-press events, tag storage and animations.
 * Expected frames assume a 375 by 667 root, the size the match-parent test reads back.
 */
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using Shared;
using UIKit;
using Xunit;

public class ViewTests : AppTest
{
    [Fact]
    public void StoredLayoutIsAppliedWhenAttachedAndSizeChangesAreReportedOnce()
    {
        var view = new Button { Width = 100, Height = 50, X = 10, Y = 20, Gravity = Gravity.BottomRight };
        var sizes = new List<string>();
        view.SizeChangeEventHandler += (sender, size) => sizes.Add(size.Width + "x" + size.Height);
        // Before the view is attached, the stored height reads back but the real frame is still
        // empty.
        Assert.Equal(50, view.Height);
        Assert.Equal(0, (int)view.RealView.Frame.Width);

        App.Attach(view);
        // BottomRight puts the view in the root's far corner and ignores X and Y: 375-100 = 275
        // and 667-50 = 617. The size event fires once as the width is applied, giving 100x0, and
        // again for the height, giving 100x50.
        Assert.Equal(new CGRect(275, 617, 100, 50), view.RealView.Frame);
        Assert.Equal(new[] { "100x0", "100x50" }, sizes);
        Assert.Equal(667, view.Bottom);
        Assert.Equal(375, view.Right);

        // A new size plus Refresh reports exactly one new size, 100x60. Gravity keeps the bottom
        // at 667, so y becomes 667-60 = 607.
        view.Size = new Size(100, 60);
        view.Refresh();
        Assert.Equal(new[] { "100x0", "100x50", "100x60" }, sizes);
        Assert.Equal(new CGRect(275, 607, 100, 60), view.RealView.Frame);
    }

    [Theory]
    [InlineData(Gravity.TopCenter, 100, 0)]
    [InlineData(Gravity.CenterLeft, 0, 80)]
    [InlineData(Gravity.Center, 100, 80)]
    [InlineData(Gravity.CenterVertical, 7, 80)]
    [InlineData(Gravity.CenterHorizontal, 100, 7)]
    public void GravityPlacesByTheSuperview(Gravity gravity, int x, int y)
    {
        var parent = App.Attach(new FrameLayout { Width = 300, Height = 200 });
        var child = new FrameLayout { Width = 100, Height = 40, X = 7, Y = 7 };
        parent.AddChidren(child);
        child.Gravity = gravity;
        Assert.Equal(new CGRect(x, y, 100, 40), child.RealView.Frame);
    }

    [Fact]
    public void MatchParentTakesTheParentsSize()
    {
        var parent = new FrameLayout { Width = 200, Height = 120 };
        var child = new FrameLayout();
        parent.AddChidren(child);
        // A child with no width set defaults to MatchParent and takes the parent's 200x120 once
        // attached. A bare layout attached to the root fills the whole 375x667 root.
        Assert.Equal(LayoutParams.MatchParent, child.Width);
        App.Attach(parent);
        Assert.Equal(new CGRect(0, 0, 200, 120), child.RealView.Frame);
        Assert.Equal(new CGRect(0, 0, 375, 667), App.Attach(new FrameLayout()).RealView.Frame);
    }

    [Fact]
    public void LookIsUnpackedFromArgbAndTheBorderNeedsARadius()
    {
        var view = App.Attach(new FrameLayout { Width = 10, Height = 10, BackgroundColor = 0x80FF0000, BorderWidth = 2, BorderColor = 0xFF0000FF });
        var other = App.Attach(new FrameLayout { Width = 10, Height = 10 });
        var layer = view.RealView.Layer;
        Assert.Equal(0x80FF0000u, App.Argb(view.RealView.BackgroundColor));
        // Setting a border width alone does not apply it: the layer keeps width 0 until a radius
        // is set.
        Assert.Equal(0, layer.BorderWidth);

        view.Radius = 5;
        Assert.Equal(5, layer.CornerRadius);
        Assert.Equal(2, layer.BorderWidth);
        // 0xFF0000FF is unpacked as ARGB, so the border colour's components read red 0, green 0,
        // blue 1 and alpha 1.
        Assert.Equal(new nfloat[] { 0, 0, 1, 1 }, layer.BorderColor.Components);

        view.Alpha = 0.5f;
        view.Visible = false;
        Assert.Equal(0.5f, (float)view.RealView.Alpha);
        Assert.True(view.RealView.Hidden);

        // BringToFront and SendToBack reorder the real view among the root's subviews. After
        // sending it to the back, the other view is last.
        view.BringToFront();
        Assert.Same(view.RealView, Application.RootFrameLayout.Subviews.Last());
        view.SendToBack();
        Assert.Same(view.RealView, Application.RootFrameLayout.Subviews.First());
        Assert.Same(other.RealView, Application.RootFrameLayout.Subviews.Last());
    }

    [Fact]
    public void TouchesRaiseMouseEventsAndALongPressRaisesOneEvent()
    {
        var view = App.Attach(new FrameLayout { Width = 100, Height = 100 });
        var seen = new List<string>();
        view.MouseDownEventHandler += (sender, e) => seen.Add($"down {e.X},{e.Y}");
        view.MouseMoveEventHandler += (sender, e) => seen.Add($"move {e.X},{e.Y}");
        view.MouseUpEventHandler += (sender, e) => seen.Add($"up {e.X},{e.Y}");
        view.MouseLongEventHandler += (sender, e) => seen.Add("long");
        // A second long-press handler replaces the first rather than adding to it, so only the
        // second one records anything.
        view.MouseLongEventHandler += (sender, e) => seen.Add("long, replaced");

        App.Touch(view, UITouchPhase.Began, 5, 6);
        App.Touch(view, UITouchPhase.Moved, 7, 8);
        App.Touch(view, UITouchPhase.Ended, 9, 10);
        // Only one long-press recognizer is attached. It raises the event once for the whole
        // Began, Changed and Ended sequence, and its minimum press duration is half a second.
        var press = Assert.IsType<UILongPressGestureRecognizer>(Assert.Single(view.RealView.GestureRecognizers));
        press.Fire(UIGestureRecognizerState.Began, new CGPoint(1, 1));
        press.Fire(UIGestureRecognizerState.Changed, new CGPoint(2, 2));
        press.Fire(UIGestureRecognizerState.Ended, new CGPoint(2, 2));

        Assert.Equal(new[] { "down 5,6", "move 7,8", "up 9,10", "long, replaced" }, seen);
        Assert.Equal(0.5, press.MinimumPressDuration);
    }

    [Fact]
    public void TagsAreKeptReplacedAndRemoved()
    {
        var view = new Button();
        Assert.Null(view.GetTagByKey("a"));
        // Adding under an existing key replaces that key's value. Keys that are missing or removed
        // read back as null.
        view.AddTag("a", 1);
        view.AddTag("a", 2);
        view.AddTag("b", 3);
        Assert.Equal(2, view.GetTagByKey("a"));
        view.RemoveTag("a");
        Assert.Null(view.GetTagByKey("a"));
        view.ClearTag();
        Assert.Null(view.GetTagByKey("b"));
    }

    [Fact]
    public void AnimationsMoveBackFlipAndRotateWhileAttached()
    {
        var view = App.Attach(new FrameLayout { Width = 100, Height = 80, Y = 10 });
        // Both slide animations end with the view back at its set frame, 0,10,100,80.
        view.Animate = Animate.DownToUp;
        Assert.Equal(new CGRect(0, 10, 100, 80), view.RealView.Frame);
        view.Animate = Animate.UpToDown;
        Assert.Equal(new CGRect(0, 10, 100, 80), view.RealView.Frame);

        view.Animate = Animate.LeftToRight;
        // Left to right flips from the left and right to left flips from the right, and each
        // transition is polled with WaitFor rather than read at once.
        Assert.True(App.WaitFor(() => view.RealView.AnimationTransition == UIViewAnimationTransition.FlipFromLeft));
        view.Animate = Animate.RightToLeft;
        Assert.True(App.WaitFor(() => view.RealView.AnimationTransition == UIViewAnimationTransition.FlipFromRight));

        view.Animate = Animate.Rotation;
        // Just after the rotation starts, the transform maps (1,0) to (0,1), a quarter turn. After
        // the sleep, it maps (1,0) to (-1,0), a half turn.
        var quarter = view.RealView.Transform.TransformPoint(new CGPoint(1, 0));
        Assert.Equal(0, (double)quarter.X, 6);
        Assert.Equal(1, (double)quarter.Y, 6);
        System.Threading.Thread.Sleep(3500);
        Assert.True(App.WaitFor(() => System.Math.Abs((double)view.RealView.Transform.TransformPoint(new CGPoint(1, 0)).X + 1) < 1e-6));
        view.RemoveFromParent();
    }
}
