// Replacement of the ZJPickerView library, written from PickerView's calls: on the key window, the tip
// label, a row button per item and a sure button; a touch on a row chooses it (the first at start), and
// sure hands the chosen content to the completion and removes the picker. It renders nothing.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using UIKit;

public static class Constants
{
    public static readonly NSString ZJPickerViewPropertyTipLabelTextKey = new NSString("ZJPickerViewPropertyTipLabelTextKey");
    public static readonly NSString ZJPickerViewPropertySureBtnTitleKey = new NSString("ZJPickerViewPropertySureBtnTitleKey");
}

public class ZJPickerView : UIView
{
    const int rowHeight = 40;

    ZJPickerView(CGRect frame) : base(frame)
    {
    }

    public UILabel TipLabel { get; } = new UILabel();

    public UIButton SureButton { get; } = new UIButton();

    public List<UIButton> Rows { get; } = new List<UIButton>();

    /// <summary>dataList holds strings, or dictionaries of a key to an array of values (a row per "key,value").</summary>
    public static void Zj_showWithDataList(NSArray dataList, NSDictionary propertyDict, Action<NSString> completion)
    {
        var window = UIApplication.SharedApplication.KeyWindow;
        var picker = new ZJPickerView(window.Bounds);
        var items = new List<string>();
        for (nuint i = 0; i < dataList.Count; i++)
        {
            var item = dataList.GetItem<NSObject>(i);
            if (item is NSDictionary dictionary)
            {
                foreach (var key in dictionary.Keys)
                {
                    var values = dictionary.ValueForKey((NSString)key) as NSArray;
                    for (nuint j = 0; j < values.Count; j++)
                        items.Add(key + "," + values.GetItem<NSObject>(j));
                }
            }
            else
            {
                items.Add(item.ToString());
            }
        }

        var width = window.Bounds.Width;
        picker.TipLabel.Text = propertyDict.ValueForKey(Constants.ZJPickerViewPropertyTipLabelTextKey)?.ToString();
        picker.TipLabel.Frame = new CGRect(0, 0, width - 80, rowHeight);
        picker.AddSubview(picker.TipLabel);
        picker.SureButton.SetTitle(propertyDict.ValueForKey(Constants.ZJPickerViewPropertySureBtnTitleKey)?.ToString(), UIControlState.Normal);
        picker.SureButton.Frame = new CGRect(width - 80, 0, 80, rowHeight);
        picker.AddSubview(picker.SureButton);

        var chosen = items.Count > 0 ? items[0] : null;
        for (int i = 0; i < items.Count; i++)
        {
            var row = new UIButton(new CGRect(0, rowHeight * (i + 1), width, rowHeight));
            var text = items[i];
            row.SetTitle(text, UIControlState.Normal);
            row.TouchUpInside += (sender, e) => chosen = text;
            picker.Rows.Add(row);
            picker.AddSubview(row);
        }
        picker.SureButton.TouchUpInside += (sender, e) =>
        {
            picker.RemoveFromSuperview();
            completion(chosen == null ? null : new NSString(chosen));
        };
        window.AddSubview(picker);
    }
}
