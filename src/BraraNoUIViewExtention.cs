/*
 * Detaches, empties and disposes each subview depth-first, skipping nulls and ignoring exceptions
 * so one failing child won't stop the rest.
 */
using UIKit;

public static class BraraNoUIViewExtention
{
	public static void removeAllSubViews (this UIView view)
	{
		var views = view.Subviews;
		if (views == null)
			return;
		foreach (var item in views) {
			try {
				if (item == null)
					continue;
				item.RemoveFromSuperview ();
				item.removeAllSubViews ();
				item.Dispose ();
			} catch {
			}
		}
	}
}
