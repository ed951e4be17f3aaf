using System;
using System.Collections.Generic;
using Foundation;

namespace Shared
{
	/// <summary>
	/// Shows a ZJPickerView picker and passes the chosen value to the caller as a string. The
	/// options dictionary pairs the tip label text with beforeValue and the confirm button title
	/// with sure.
	/// </summary>
	public static class PickerView
	{
		public static void Show(List<KeyValuePair<string, string[]>> list, Action<string> action, string sure = "Sure", string beforeValue = "")
		{
			List<NSDictionary> nSDictionaries = new List<NSDictionary>();
			// Each pair becomes a one-entry dictionary from its key to an array of its strings,
			// for grouped data.
			foreach (var L in list)
			{
                 nSDictionaries.Add(NSDictionary.FromObjectAndKey(NSArray.FromStrings(L.Value), new NSString(L.Key)));
			}
            var nsArray = NSArray.FromNSObjects(nSDictionaries.ToArray());
			ZJPickerView.Zj_showWithDataList(nsArray, NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(beforeValue), new NSString(sure) }, new NSString[] { Constants.ZJPickerViewPropertyTipLabelTextKey, Constants.ZJPickerViewPropertySureBtnTitleKey }), content =>
			{
				if (action != null)
				{
					action((string)content);
				}
			});
		}
		public static void Show(List<string> list, Action<string> action, string sure = "Sure", string beforeValue = "")
		{
			// The flat form passes the strings straight in as one array.
			var nsArray = NSArray.FromObjects(list.ToArray());
			// The caller's action is skipped when null. Otherwise it receives the callback content
			// cast to string.
			ZJPickerView.Zj_showWithDataList(nsArray, NSDictionary.FromObjectsAndKeys(new NSObject[] { new NSString(beforeValue), new NSString(sure) }, new NSString[] { Constants.ZJPickerViewPropertyTipLabelTextKey, Constants.ZJPickerViewPropertySureBtnTitleKey }), content =>
			{
				if (action != null)
				{
					action((string)content);
				}
			});
		}
	}
}
