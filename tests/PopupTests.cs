/*
 * Exercises the tip and picker popups by building views, showing a popup, then reading back the
 * view it added to the root layout or to the key window. The picker tests simulate taps with a
 * Began and Ended touch pair. They rely on each picker closing after its sure button, because the
 * lookup helper expects exactly one picker.
 */
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Shared;
using UIKit;
using Xunit;

public class PopupTests : AppTest
{
    [Fact]
    public void TipShowsBesideANestedViewInRootCoordinatesAndCloses()
    {
        var outer = App.Attach(new FrameLayout { X = 10, Y = 20, Width = 300, Height = 300 });
        var inner = new FrameLayout { X = 5, Y = 30, Width = 200, Height = 200 };
        var target = new Button { X = 40, Y = 50, Width = 100, Height = 40 };
        outer.AddChidren(inner);
        inner.AddChidren(target);

        // The target's root position adds each ancestor's offset: x is 10+5+40 = 55 and y is
        // 20+30+50 = 100. Showing Down below the 40-high target puts the tip at y 140. Centred on
        // the 100-wide target, the tip's centre x is 55+50 = 105, and MaxWidth 60 caps its frame
        // width.
        new Tip { Text = "Hello there", Direction = AMPopTipDirection.Down, MaxWidth = 60, CloseTime = 1, BackgroundColor = 0xFF112233 }.Show(target);
        var tip = Assert.IsType<AMPopTip>(Application.RootFrameLayout.Subviews.Last());
        Assert.Equal("Hello there", tip.Label.Text);
        Assert.Equal(0xFF112233u, App.Argb(tip.BackgroundColor));
        Assert.Equal(60, tip.Frame.Width);
        Assert.Equal(140, tip.Frame.Y);
        Assert.Equal(105, tip.Center.X);

        // Up puts the tip's bottom at the target's top, y 100. With no BackgroundColor set, its
        // colour reads back as 0xFF323232.
        new Tip { Text = "Up", Direction = AMPopTipDirection.Up }.Show(target);
        var above = Assert.IsType<AMPopTip>(Application.RootFrameLayout.Subviews.Last());
        Assert.Equal(100, above.Frame.Bottom);
        Assert.Equal(0xFF323232u, App.Argb(above.BackgroundColor));
        // CloseTime 1 lets the first tip remove itself. The tip without a CloseTime stays attached
        // and is removed by hand.
        Assert.True(App.WaitFor(() => tip.Superview == null));
        Assert.Same(Application.RootFrameLayout, above.Superview);
        above.RemoveFromSuperview();
    }

    /// <summary>
    /// Single throws unless exactly one picker is in the key window, so each test must close its
    /// picker before showing another.
    /// </summary>
    static ZJPickerView picker() => App.Shell.KeyWindow.Subviews.OfType<ZJPickerView>().Single();

    static void touch(UIView view)
    {
        // A Began then Ended touch at (5,5) stands for a tap inside the view.
        view.Touch(UITouchPhase.Began, new CGPoint(5, 5));
        view.Touch(UITouchPhase.Ended, new CGPoint(5, 5));
    }

    [Fact]
    public void ListPickerHandsTheChosenRowToTheAction()
    {
        var chosen = new List<string>();
        PickerView.Show(new List<string> { "one", "two", "three" }, chosen.Add, "OK", "Pick one");
        var shown = picker();
        Assert.Equal("Pick one", shown.TipLabel.Text);
        Assert.Equal("OK", shown.SureButton.Title(UIControlState.Normal));
        Assert.Equal(new[] { "one", "two", "three" }, shown.Rows.Select(r => r.Title(UIControlState.Normal)));
        // Tapping the second row selects it. The sure button then passes that row's title to the
        // action and removes the picker.
        touch(shown.Rows[1]);
        touch(shown.SureButton);
        Assert.Equal(new[] { "two" }, chosen);
        Assert.Null(shown.Superview);

        // Without title arguments the button reads Sure. With no row tapped, the first row, one,
        // is handed to the action.
        PickerView.Show(new List<string> { "one", "two" }, chosen.Add);
        Assert.Equal("Sure", picker().SureButton.Title(UIControlState.Normal));
        touch(picker().SureButton);
        Assert.Equal(new[] { "two", "one" }, chosen);
    }

    [Fact]
    public void KeyToValuesPickerGivesKeyAndValueAndAllowsANullAction()
    {
        var chosen = new List<string>();
        var list = new List<KeyValuePair<string, string[]>> { new KeyValuePair<string, string[]>("fruit", new[] { "apple", "pear" }) };
        PickerView.Show(list, chosen.Add);
        // Each key is paired with each of its values, giving one row per pair titled key,value.
        Assert.Equal(new[] { "fruit,apple", "fruit,pear" }, picker().Rows.Select(r => r.Title(UIControlState.Normal)));
        touch(picker().Rows[1]);
        touch(picker().SureButton);
        Assert.Equal(new[] { "fruit,pear" }, chosen);

        // A null action is accepted, and the sure button still closes the picker.
        PickerView.Show(list, null);
        var shown = picker();
        touch(shown.SureButton);
        Assert.Null(shown.Superview);
    }
}
