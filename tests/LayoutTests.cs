/*
 * Checks how layout groups place and manage children: plain groups, vertical and horizontal
 * scrolling lists, paged layouts, rows with side views, and lists reordered by long-press drags.
 * Each test attaches the group first, adds children, then reads frames and content sizes from the
 * native views. The drag helper fires the list's single long-press recognizer at x 50 through a
 * series of states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Shared;
using UIKit;
using Xunit;

public class LayoutTests : AppTest
{
    [Fact]
    public void GroupsKeepChildrenInOrderAndRemovalDetaches()
    {
        // A nested child with no size set ends up 200 x 200, filling its attached parent.
        var group = App.Attach(new FrameLayout { Width = 200, Height = 200 });
        var a = new Button();
        var b = new TextView { Tag = "tagged" };
        var inner = new FrameLayout();
        var leaf = new Button();
        inner.AddChidren(leaf);
        group.AddChidren(a);
        group.AddChidren(b);
        group.AddChidren(inner);
        Assert.Equal(3, group.ChildrenCount);
        Assert.Equal(new View[] { a, b, inner }, Enumerable.Range(0, 3).Select(group.GetChildren));
        Assert.Equal(new CGRect(0, 0, 200, 200), leaf.RealView.Frame);

        // Out-of-range indexes are ignored by RemoveAt, and GetChildren returns null for them.
        group.RemoveAt(3);
        group.RemoveAt(-1);
        Assert.Null(group.GetChildren(3));
        Assert.Equal(3, group.ChildrenCount);

        // Removing a group detaches both it and its own children from the native tree.
        group.Remove(inner);
        Assert.Null(inner.Parent);
        Assert.Null(inner.RealView.Superview);
        Assert.Null(leaf.RealView.Superview);
        // An unknown tag removes nothing, and RemoveViewByType(typeof(View)) leaves the Button.
        // Type removal therefore matches the exact type, not base types.
        group.RemoveViewByTag("other");
        group.RemoveViewByTag(b.Tag);
        group.RemoveViewByType(typeof(View));
        Assert.Equal(new View[] { a }, new[] { group.GetChildren(0) });
        group.RemoveViewByType(typeof(Button));
        Assert.Equal(0, group.ChildrenCount);
        group.AddChidren(new Button());
        group.AddChidren(new Button());
        group.RemoveAll();
        Assert.Equal(0, group.ChildrenCount);
        Assert.DoesNotContain(group.RealView.Subviews, v => v is UIButton);
    }

    [Fact]
    public void VerticalListStacksChildrenFromTheTopAndReportsScrolling()
    {
        // Children stack from the top regardless of their own Y, at 0 then 100. The content is 100
        // + 120 = 220 tall, short of the 300-point list, yet the content height is 301.
        var list = App.Attach(new VerticalScrolViewLayout { Height = 300 });
        var first = new Button { Height = 100, Y = 50 };
        list.AddChidren(first);
        list.AddChidren(new Button { Height = 120 });
        var scroll = (UIScrollView)list.RealView;
        Assert.Equal(new[] { 0, 100 }, scroll.Subviews.OfType<UIButton>().Select(v => (int)v.Frame.Y));
        Assert.Equal(301, scroll.ContentSize.Height);

        // Resizing a child restacks the others at 0 and 200, and the content height grows to 200 +
        // 120 = 320.
        first.Height = 200;
        Assert.Equal(new[] { 0, 200 }, scroll.Subviews.OfType<UIButton>().Select(v => (int)v.Frame.Y));
        Assert.Equal(320, scroll.ContentSize.Height);

        var offsets = new List<float>();
        // Setting the content offset raises ScrolledEventHandler with the new Y.
        list.ScrolledEventHandler += (sender, e) => offsets.Add(e.Y);
        scroll.ContentOffset = new CGPoint(0, 40);
        Assert.Equal(new[] { 40f }, offsets);
    }

    [Fact]
    public void HorizontalListPlacesChildrenSideBySideFromTheFirst()
    {
        // The first child keeps its X of 10, and the rest follow it regardless of their own X: 10
        // + 50 = 60, then 60 + 100 = 160. With 160 short of the 300-point width the content width
        // is 301. After the third child it is 160 + 200 = 360.
        var list = App.Attach(new HorizontalScrolViewLayout { Width = 300, Height = 50 });
        list.AddChidren(new Button { Width = 50, X = 10 });
        list.AddChidren(new Button { Width = 100, X = 99 });
        var scroll = (UIScrollView)list.RealView;
        Assert.Equal(301, scroll.ContentSize.Width);
        list.AddChidren(new Button { Width = 200 });
        Assert.Equal(new[] { 10, 60, 160 }, scroll.Subviews.OfType<UIButton>().Select(v => (int)v.Frame.X));
        Assert.Equal(360, scroll.ContentSize.Width);
    }

    [Fact]
    public void PagesSitSideBySideAndChangeByIndexSwipeAndRemoval()
    {
        // Each page takes the 375-point screen width, giving X 0, 375 and 750 and a content width
        // of 1125.
        var pages = App.Attach(new PageLayout { Height = 200 });
        for (int i = 0; i < 3; i++)
            pages.AddChidren(new FrameLayout());
        var scroll = (UIScrollView)pages.realViewGroup;
        Assert.Equal(new[] { 0, 375, 750 }, scroll.Subviews.Select(v => (int)v.Frame.X));
        Assert.Equal(1125, scroll.ContentSize.Width);
        var changes = new List<int>();
        pages.PageChange += (sender, page) => changes.Add(page);

        // PageIndex 3 and -1 are out of range and are ignored, leaving 2.
        pages.PageIndex = 2;
        Assert.Equal(750, scroll.ContentOffset.X);
        pages.PageIndex = 3;
        pages.PageIndex = -1;
        Assert.Equal(2, pages.PageIndex);

        // Scrolling to 0 and ending deceleration raises page 0. Removing page 1 raises 1 and
        // leaves the offset at 375, and the remaining pages close up.
        scroll.ContentOffset = new CGPoint(0, 0);
        scroll.EndDeceleration();
        pages.Remove(pages.GetChildren(1));
        Assert.Equal(new[] { 2, 0, 1 }, changes);
        Assert.Equal(new[] { 0, 375 }, scroll.Subviews.Select(v => (int)v.Frame.X));
        Assert.Equal(375, scroll.ContentOffset.X);

        pages.AddChidren(new FrameLayout());
        pages.Remove(pages.GetChildren(0));
        Assert.Equal(new[] { 0, 375 }, scroll.Subviews.Select(v => (int)v.Frame.X));
        Assert.Equal(375, scroll.ContentOffset.X);
    }

    [Fact]
    public void RowPutsButtonsBesideTheContentWithALineAtTheBottom()
    {
        // Side views are 70 wide: left at 0, content at 70, and right at 70 + 375 = 445, for a
        // content width of 515. The offset starts at 70, so the content fills the screen, and a
        // null side view is ignored.
        var row = App.Attach(new RowLayout { Height = 60, LineColor = 0xFF102030 });
        var right = new Button();
        var left = new Button();
        row.AddRightView(right);
        row.AddLeftView(left);
        row.AddLeftView(null);
        var scroll = (UIScrollView)row.RealView;
        Assert.Equal(new CGRect(0, 0, 70, 60), left.RealView.Frame);
        Assert.Equal(new CGRect(445, 0, 70, 60), right.RealView.Frame);
        Assert.Equal(70, row.realViewGroup.Frame.X);
        Assert.Equal(515, scroll.ContentSize.Width);
        Assert.Equal(70, scroll.ContentOffset.X);

        // Subview 2 is the bottom line, 1 point high at Y 59 of the 60-point row, drawn in
        // LineColor.
        var line = scroll.Subviews[2];
        Assert.Equal(new CGRect(0, 59, 375, 1), line.Frame);
        Assert.Equal(0xFF102030u, App.Argb(line.BackgroundColor));
    }

    /// <summary>
    /// Fires the list's only gesture recognizer, a long press, through each state at x 50 and the
    /// given y, then returns it.
    /// </summary>
    static UILongPressGestureRecognizer drag(ViewGroup list, params (UIGestureRecognizerState state, float y)[] steps)
    {
        var press = (UILongPressGestureRecognizer)list.RealView.GestureRecognizers.Single();
        foreach (var step in steps)
            press.Fire(step.state, new CGPoint(50, step.y));
        return press;
    }

    [Fact]
    public void LongPressDragSwapsTwoChildren()
    {
        // Dragging a from y 50 into b at 150 swaps their frames. ReplaceChanged is raised with the
        // dragged view and then the target, and it may arrive later, hence the wait.
        var list = App.Attach(new LongPressMoveVerticalScrolViewLayout { Height = 400 });
        var a = new Button { Height = 100 };
        var b = new Button { Height = 100, Y = 100 };
        list.AddChidren(a);
        list.AddChidren(b);
        View[] replaced = null;
        list.ReplaceChanged = (dragged, target) => replaced = new[] { dragged, target };

        drag(list, (UIGestureRecognizerState.Began, 50), (UIGestureRecognizerState.Changed, 150), (UIGestureRecognizerState.Ended, 150));
        Assert.Equal(100, a.RealView.Frame.Y);
        Assert.Equal(0, b.RealView.Frame.Y);
        Assert.True(App.WaitFor(() => replaced != null));
        Assert.Equal(new View[] { a, b }, replaced);
    }

    /// <summary>
    /// Builds an attached music list with two 100-high buttons, a above b. It records replace
    /// events as target then dragged, and records long presses with the pressed view.
    /// </summary>
    MusicVerticalScrolViewLayout musicList(List<string> seen, out Button a, out Button b)
    {
        var list = App.Attach(new MusicVerticalScrolViewLayout { Height = 400 });
        var first = a = new Button { Height = 100, Text = "a" };
        var second = b = new Button { Height = 100, Y = 100, Text = "b" };
        list.AddChidren(a);
        list.AddChidren(b);
        list.ReplaceChanged = (target, dragged) => seen.Add("replace " + ((Button)target).Text + " " + ((Button)dragged).Text);
        list.LongPressAction = dragged => seen.Add("press " + ((Button)dragged).Text);
        return list;
    }

    [Fact]
    public void MusicDragReportsTheDropTargetOrALongPress()
    {
        var seen = new List<string>();
        var list = musicList(seen, out var a, out var b);
        // The music list needs a 1-second press. Dropping a on b reports replace b a and leaves a
        // at its own frame. Dropping b below the children at 350 reports only a long press on b.
        var press = drag(list, (UIGestureRecognizerState.Began, 50), (UIGestureRecognizerState.Changed, 150), (UIGestureRecognizerState.Ended, 150));
        Assert.Equal(1, press.MinimumPressDuration);
        Assert.Equal(new CGRect(0, 0, 375, 100), a.RealView.Frame);
        drag(list, (UIGestureRecognizerState.Began, 150), (UIGestureRecognizerState.Changed, 350), (UIGestureRecognizerState.Ended, 350));
        Assert.Equal(new[] { "replace b a", "press b" }, seen);
    }

    [Fact]
    public void MusicDragDroppedAtHomeRaisesNothing()
    {
        var seen = new List<string>();
        var list = musicList(seen, out var a, out var b);
        // Dragging a out and back into its own area before ending raises neither event.
        drag(list, (UIGestureRecognizerState.Began, 50), (UIGestureRecognizerState.Changed, 150), (UIGestureRecognizerState.Changed, 60), (UIGestureRecognizerState.Ended, 60));
        Assert.Empty(seen);
    }
}
