/*
 * Shows a text popover pointing at a view, built with AMPopTip over the application's root frame
 * layout. The properties are read only when Show runs.
 */
namespace Shared
{
	public class Tip
	{
		public Tip()
		{
			BackgroundColor = 0xFF323232;
		}

		public int CloseTime { get; set; }
		public string Text { get; set; }
		public AMPopTipDirection Direction { get; set; }

		public int MaxWidth { get; set; }

		public uint BackgroundColor { get; set; }
		public void Show(View view)
		{
			var popTip = AMPopTip.PopTip();
			// Unpacks the ARGB value into 0–1 components; the default 0xFF323232 gives red, green
			// and blue of 0x32/255 and alpha 1.
			popTip.PopoverColor = new UIKit.UIColor((float)(BackgroundColor >> 16 & 0xFF) / 255, (float)(BackgroundColor >> 8 & 0xFF) / 255, (float)(BackgroundColor & 0xFF) / 255, (float)(BackgroundColor >> 24 & 0xFF) / 255);
			// The target's bounds are converted into root layout coordinates so the tip lines up
			// with the view.
			popTip.ShowText(Text, Direction, MaxWidth, Shared.Application.RootFrameLayout, view.RealView.ConvertRectToView(view.RealView.Bounds, Shared.Application.RootFrameLayout), (double)CloseTime);
		}
	}
}
