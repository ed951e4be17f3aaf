/*
 * Exercises the platform controls through their native UIKit views. Each test builds a control,
 * usually passes it to App.Attach so it joins the root layout, then drives the native view or
 * simulated touches and checks what both the native view and the control report back. Colours are
 * compared as ARGB integers through App.Argb. Tests that change shared statics, such as the
 * current language, put them back in a finally block so later tests start from the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using Shared;
using SkiaSharp;
using UIKit;
using Xunit;

public class ControlTests : AppTest
{
    [Fact]
    public void ButtonShowsItsPropertiesAndSelectionSwapsColoursOrImages()
    {
        // Attaching comes first because the native properties asserted below are expected to be
        // set once the control is in the root layout. Padding(1, 2, 3, 4) reads back as Top, Left,
        // Bottom, Right, so the constructor takes its sides in that order.
        var button = App.Attach(new Button
        {
            Text = "Go", TextSize = 20, TextColor = 0xFF112233, SelectedTextColor = 0xFF445566, BackgroundColor = 0xFF0000FF,
            SelectedBackgroundColor = 0xFF00FF00, TextAlignment = TextAlignment.BottomRight, Padding = new Padding(1, 2, 3, 4), IsMoreLines = true,
        });
        var native = (UIButton)button.RealView;
        Assert.Equal("Go", native.Title(UIControlState.Normal));
        Assert.Equal(20, native.TitleLabel.Font.PointSize);
        Assert.Equal(0xFF112233u, App.Argb(native.TitleColor(UIControlState.Normal)));
        Assert.Equal(0xFF0000FFu, App.Argb(native.BackgroundColor));
        Assert.Equal(UIControlContentVerticalAlignment.Bottom, native.VerticalAlignment);
        Assert.Equal(UIControlContentHorizontalAlignment.Right, native.HorizontalAlignment);
        Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { button.Padding.Top, button.Padding.Left, button.Padding.Bottom, button.Padding.Right });
        // IsMoreLines maps to a line count of 0, which UIKit treats as no limit.
        Assert.Equal(0, native.TitleLabel.Lines);

        // Selection swaps the background and the Normal-state title colour to their selected
        // values, and deselecting restores the plain title colour.
        button.IsSelected = true;
        Assert.Equal(0xFF00FF00u, App.Argb(native.BackgroundColor));
        Assert.Equal(0xFF445566u, App.Argb(native.TitleColor(UIControlState.Normal)));
        button.IsSelected = false;
        Assert.Equal(0xFF112233u, App.Argb(native.TitleColor(UIControlState.Normal)));

        // Images follow the same rule. The unselected image (6 wide) shows while deselected and
        // the selected one (4 wide) shows while selected. Clearing the unselected path leaves no
        // background image once deselected.
        button.SelectedImagePath = App.WriteImage("selected.png", 4, 2, SKColors.Red);
        button.UnSelectedImagePath = App.WriteImage("unselected.png", 6, 2, SKColors.Blue);
        Assert.Equal(6, native.BackgroundImageForState(UIControlState.Normal).Size.Width);
        button.IsSelected = true;
        Assert.Equal(4, native.BackgroundImageForState(UIControlState.Normal).Size.Width);
        button.UnSelectedImagePath = null;
        button.IsSelected = false;
        Assert.Null(native.BackgroundImageForState(UIControlState.Normal));

        // Changing the font name keeps the 20-point size that was set earlier.
        button.FontName = "Courier";
        button.Enable = false;
        Assert.Equal("Courier", native.TitleLabel.Font.Name);
        Assert.Equal(20, native.TitleLabel.Font.PointSize);
        Assert.False(native.Enabled);
    }

    [Fact]
    public void LabelShowsTextOnceAttachedAndReadsBackItsColour()
    {
        // The native label is expected to stay empty until App.Attach, while the colour reads back
        // from the control itself.
        var label = new TextView { Text = "Hi", TextColor = 0xFF336699, TextSize = 18, IsMoreLines = true };
        var native = (UILabel)label.RealView;
        Assert.Null(native.Text);
        App.Attach(label);
        Assert.Equal("Hi", native.Text);
        Assert.Equal(0xFF336699u, label.TextColor);
        Assert.Equal(18, native.Font.PointSize);
        Assert.Equal(0, native.Lines);
    }

    [Fact]
    public void TextInputRaisesEditFocusAndReturnEvents()
    {
        // EditText defaults to white text. The handlers below record the order of the events.
        var edit = new EditText { PlaceholderText = "name", PlaceholderTextColor = 0xFF808080, SecureTextEntry = true, SelectedBackgroundColor = 0xFF00FF00 };
        Assert.Equal(0xFFFFFFFFu, edit.TextColor);
        App.Attach(edit);
        var field = (UITextField)edit.RealView;
        var seen = new List<string>();
        edit.TextChangeEventHandler += (sender, text) => seen.Add("text " + text);
        edit.FoucsChanged += (sender, e) => seen.Add("focus " + e.Focus);
        edit.EditorEnterAction = view => seen.Add("enter " + (view == edit));

        // The expected sequence is as follows. Setting Foucs raises a focus event, and the native
        // EditingChanged raises the text event with the field's text. Pressing return first drops
        // focus and then calls EditorEnterAction with this control. While the control is focused,
        // EditText.Instance points at it.
        edit.Foucs = true;
        field.Text = "abc";
        field.SendActionForControlEvents(UIControlEvent.EditingChanged);
        Assert.Same(edit, EditText.Instance);
        Assert.True(field.PressReturn());
        Assert.Equal(new[] { "focus True", "text abc", "focus False", "enter True" }, seen);
        Assert.False(edit.Foucs);

        // The text colour goes straight to the field, and SelectedBackgroundColor shows once the
        // control is selected.
        edit.TextColor = 0xFF010203;
        edit.IsSelected = true;
        Assert.Equal(0xFF010203u, App.Argb(field.TextColor));
        Assert.Equal(0xFF00FF00u, App.Argb(field.BackgroundColor));
        Assert.Equal(0xFF808080u, App.Argb(field.AttributedPlaceholder.Attributes.ForegroundColor));
        // With a selected image set, the field has a background image only while selected.
        edit.SelectedImagePath = App.WriteImage("field.png", 4, 2, SKColors.Red);
        edit.IsSelected = true;
        Assert.NotNull(field.Background);
        edit.IsSelected = false;
        Assert.Null(field.Background);
        Assert.True(field.SecureTextEntry);
        Assert.Equal("name", field.Placeholder);
    }

    [Fact]
    public void HorizontalSeekBarTakesTheValueFromTheTouchAndHoldsOffCodeValues()
    {
        // The bar is 209 wide. A touch at x 100 is expected to yield 50, and the repeated move to
        // the same x raises nothing. Ending far past the right edge clamps to 100, so changes is
        // [50, 100].
        var bar = App.Attach(new HorizontalSeekBar { Width = 209, Height = 30 });
        var changes = new List<int>();
        bar.ProgressChanged += (sender, value) => changes.Add(value);
        App.Touch(bar, UITouchPhase.Began, 100, 10);
        App.Touch(bar, UITouchPhase.Moved, 100, 10);
        App.Touch(bar, UITouchPhase.Ended, 500, 10);
        Assert.Equal(new[] { 50, 100 }, changes);

        // Right after a touch, code assignments are held off by DelayTime, so 10 is ignored. With
        // DelayTime 0 the assignment applies. With IsCanMove false, a touch at x 0 leaves the
        // value alone.
        bar.Progress = 10;
        Assert.Equal(100, bar.Progress);
        bar.DelayTime = 0;
        bar.Progress = 10;
        Assert.Equal(10, bar.Progress);
        bar.IsCanMove = false;
        App.Touch(bar, UITouchPhase.Began, 0, 10);
        Assert.Equal(10, bar.Progress);
    }

    [Fact]
    public void HorizontalSeekBarThrottlesDragEventsBySleepTime()
    {
        // SleepTime 300 throttles drags. Began at x 20 reports 10. The moves to 40 and 60 come
        // within 300 ms and are dropped. The move after the 350 ms sleep reports 40. Ended reports
        // 50 even though it follows at once, so the end of a drag is not throttled.
        var bar = App.Attach(new HorizontalSeekBar { Width = 209, Height = 30, SleepTime = 300 });
        var changes = new List<int>();
        bar.ProgressChanged += (sender, value) => changes.Add(value);
        App.Touch(bar, UITouchPhase.Began, 20, 10);
        App.Touch(bar, UITouchPhase.Moved, 40, 10);
        App.Touch(bar, UITouchPhase.Moved, 60, 10);
        System.Threading.Thread.Sleep(350);
        App.Touch(bar, UITouchPhase.Moved, 80, 10);
        App.Touch(bar, UITouchPhase.Ended, 100, 10);
        Assert.Equal(new[] { 10, 40, 50 }, changes);
    }

    [Fact]
    public void VerticalSeekBarThumbAndFillFollowTheTouch()
    {
        // A height of 224 with a 24-point thumb leaves 200 points of travel. At 25 the thumb Y is
        // 200 - 0.25 * 200 = 150, and X is (60 - 24) / 2 = 18. Subview 2 is the thumb and subview
        // 1 is the fill.
        var bar = App.Attach(new VerticalSeekBar { Width = 60, Height = 224, Progress = 25 });
        var thumb = bar.RealView.Subviews[2];
        var fill = bar.RealView.Subviews[1];
        Assert.Equal(new CGRect(18, 150, 24, 24), thumb.Frame);
        Assert.Equal(25, bar.Progress);
        bar.Progress = 7;
        Assert.Equal(7, bar.Progress);
        var changes = new List<int>();
        bar.ProgressChanged += (sender, value) => changes.Add(value);

        // A touch at y 50 puts the thumb there, which gives (200 - 50) / 200 = 75%. The fill
        // starts at the thumb's centre, 50 + 12 = 62, and runs to the bottom: 224 - 62 = 162.
        // Ending below the bar clamps the value to 0.
        App.Touch(bar, UITouchPhase.Began, 30, 50);
        Assert.Equal(50, thumb.Frame.Y);
        Assert.Equal(new[] { 62, 162 }, new[] { (int)fill.Frame.Y, (int)fill.Frame.Height });
        App.Touch(bar, UITouchPhase.Ended, 30, 300);
        Assert.Equal(new[] { 75, 0 }, changes);
        // As with the horizontal bar, a code value set right after a touch is held off, so 60 is
        // ignored.
        bar.Progress = 60;
        Assert.Equal(0, bar.Progress);
    }

    [Fact]
    public void DateAndTimeViewsReadThePickersDate()
    {
        // DateView starts at the current date. A date set on the native picker is read back
        // through the views' parts, and TimeView uses the Time picker mode.
        var date = new DateView();
        var time = new TimeView();
        Assert.Equal(DateTime.Now.Year, date.Year);
        var picked = (NSDate)new DateTime(2024, 2, 29, 13, 45, 0, DateTimeKind.Local);
        ((UIDatePicker)date.RealView).Date = picked;
        ((UIDatePicker)time.RealView).Date = picked;
        Assert.Equal(new[] { 2024, 2, 29, 13, 45 }, new[] { date.Year, date.Month, date.Day, time.Hour, time.Minute });
        Assert.Equal(UIDatePickerMode.Time, ((UIDatePicker)time.RealView).Mode);
    }

    [Fact]
    public void SpinnerListSlidesInAndChoosingSetsTheText()
    {
        // open() taps the spinner and expects a scroll view listing the choices to be added last
        // to the root layout.
        var spinner = App.Attach(new Spinner { AdapterStr = new[] { "a", "b", "c" }, Width = 100, Height = 40 });
        var chosen = new List<int>();
        spinner.SelectedItemChanged += (sender, index) => chosen.Add(index);
        UIScrollView open()
        {
            App.Touch(spinner, UITouchPhase.Ended, 5, 5);
            return Assert.IsType<UIScrollView>(Application.RootFrameLayout.Subviews.Last());
        }

        var list = open();
        Assert.Equal(0, list.Frame.Y);
        var rows = list.Subviews.OfType<UIButton>().ToArray();
        Assert.Equal(new[] { "a", "b", "c" }, rows.Select(r => r.Title(UIControlState.Normal)));
        // Rows are 40 high and stack upward from the bottom of the 667-point screen: 667 - 40 =
        // 627, then 587 and 547. The list itself sits at Y 0.
        Assert.Equal(new[] { 627, 587, 547 }, rows.Select(r => (int)r.Frame.Y));
        // Tapping row 1 sets the text and raises the index. The list is then removed
        // asynchronously, hence the wait.
        rows[1].SendActionForControlEvents(UIControlEvent.TouchUpInside);
        Assert.Equal("b", spinner.Text);
        Assert.Equal(new[] { 1 }, chosen);
        Assert.True(App.WaitFor(() => list.Superview == null));

        list = open();
        // A tap through the list's single gesture recognizer closes it without choosing a row.
        list.GestureRecognizers.Single().Fire(UIGestureRecognizerState.Ended, new CGPoint(5, 5));
        Assert.True(App.WaitFor(() => list.Superview == null));
        // Row 3 is out of range for three items and is ignored, so row 2 stays current.
        spinner.CurrentRow = 2;
        spinner.CurrentRow = 3;
        Assert.Equal(2, spinner.CurrentRow);
        Assert.Equal("c", spinner.Text);
    }

    [Fact]
    public void LoadingShowsAboveAndHidesBehind()
    {
        // The overlay is attached before a button, so Start must bring it to the front. Hide is
        // expected to send it to the back.
        var loading = App.Attach(new Loading());
        App.Attach(new Button());
        var overlay = loading.RealView;
        loading.Start();
        Assert.False(overlay.Hidden);
        Assert.Same(overlay, Application.RootFrameLayout.Subviews.Last());
        Assert.Equal("Please wait....", loading.Text);
        Assert.True(loading.CurStatus);
        // The activity indicator is the first subview of the overlay's first subview, and that
        // subview's background takes LodingBackgroundColor.
        Assert.True(((UIActivityIndicatorView)overlay.Subviews[0].Subviews[0]).IsAnimating);
        loading.Start("Saving");
        loading.LodingBackgroundColor = 0x80FF0000;
        Assert.Equal("Saving", loading.Text);
        Assert.Equal(0x80FF0000u, App.Argb(overlay.Subviews[0].BackgroundColor));

        loading.Hide();
        Assert.True(overlay.Hidden);
        Assert.Same(overlay, Application.RootFrameLayout.Subviews.First());
        Assert.False(loading.CurStatus);
    }

    [Fact]
    public void DialogShowsCentredAboveItsBackdropAndCloses()
    {
        // Creating the dialog alone adds two children to the main page. The first of them, the
        // backdrop, stays hidden until Show.
        var dialog = new Dialog { Width = 200, Height = 100, BackgroundColor = 0xFFFFFFFF };
        dialog.AddChidren(new Button { Text = "In" });
        Assert.Equal(2, Application.MainPage.ChildrenCount);
        var backdrop = Application.MainPage.GetChildren(0).RealView;
        Assert.True(backdrop.Hidden);

        dialog.Show();
        var views = Application.RootFrameLayout.Subviews;
        // Show puts the backdrop just under the dialog, covering the 375 x 667 screen. It also
        // centres the dialog: (375 - 200) / 2 = 87.5 and (667 - 100) / 2 = 283.5, expected as 87
        // and 283.
        Assert.Same(backdrop, views[views.Length - 2]);
        Assert.Equal(new CGRect(0, 0, 375, 667), backdrop.Frame);
        Assert.Equal(0x88323232u, App.Argb(backdrop.BackgroundColor));
        Assert.Equal(new CGRect(87, 283, 200, 100), views.Last().Frame);
        Assert.False(views.Last().Hidden);

        // Close removes both children from the main page.
        dialog.Close();
        Assert.Equal(0, Application.MainPage.ChildrenCount);
    }

    [Fact]
    public void LanguageStringsComeFromTheBundleFile()
    {
        // The bundle file is expected to hold English and Chinese strings, and an ID with no entry
        // yields an empty string. Button and EditText resolve TextID without being attached, while
        // the TextView is attached first.
        Assert.Equal("English", Language.CurrentLanguage);
        Assert.Equal(new[] { "English", "Chinese" }, Language.GetAllLanguage());
        Assert.Equal("Sure", Language.StringByID(1));
        Assert.Equal("", Language.StringByID(2));
        Assert.Equal("Sure", new Button { TextID = 1 }.Text);
        Assert.Equal("Sure", App.Attach(new TextView { TextID = 1 }).Text);
        Assert.Equal("Sure", new EditText { TextID = 1 }.Text);
        try
        {
            // The language is reset in finally so that other tests keep reading English.
            Language.CurrentLanguage = "Chinese";
            Language.UpdateLanguage();
            Assert.Equal("确定", Language.StringByID(1));
        }
        finally
        {
            Language.CurrentLanguage = "English";
        }
    }
}
