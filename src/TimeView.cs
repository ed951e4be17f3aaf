/*
 * Wraps a time-only UIDatePicker as a View, forwarding touches to the owning View's TouchEvent and
 * reading Hour and Minute from the picker's current date.
 */
using System;
using UIKit;

namespace Shared
{
	public class TimeView : View
	{
		MyUITimePicker currentUITimePicker {
			get {
				return uiView as MyUITimePicker;
			}

			set {
				uiView = value;
			}
		}

		public int Hour{
			get{
				return  (int)currentUITimePicker.current.Hour;
			}
		}

		public int Minute{
			get{
				return  (int)currentUITimePicker.current.Minute;
			}
		}

		public TimeView ()
		{
			currentUITimePicker = new MyUITimePicker (this);
		}

		class MyUITimePicker : UIDatePicker
		{
			View _view;
			nfloat x;

			public MyUITimePicker (View view)
			{
				// Time mode hides the date; only Hour and Minute are exposed, though current also
				// extracts Second.
				Mode = UIDatePickerMode.Time;
				_view = view;
			}

			public override void TouchesBegan (Foundation.NSSet touches, UIKit.UIEvent evt)
			{

				var thumb = touches.AnyObject as UITouch;
				_view.TouchEvent (EventActions.Down, thumb.LocationInView (this));

			}

			public override void TouchesMoved (Foundation.NSSet touches, UIKit.UIEvent evt)
			{
				var thumb = touches.AnyObject as UITouch;
				_view.TouchEvent (EventActions.Move, thumb.LocationInView (this));
			}

			public override void TouchesEnded (Foundation.NSSet touches, UIKit.UIEvent evt)
			{
				var thumb = touches.AnyObject as UITouch;
				_view.TouchEvent (EventActions.Up, thumb.LocationInView (this));
			}

			/// <summary>
			/// Recomputed on each access from the picker's Date using NSCalendar.CurrentCalendar;
			/// Hour comes back as 0–23 even with a 12-hour display.
			/// </summary>
			public new Foundation.NSDateComponents current{
				get{
					var calendar = Foundation.NSCalendar.CurrentCalendar;
					var unit=Foundation.NSCalendarUnit.Hour|Foundation.NSCalendarUnit.Minute|Foundation.NSCalendarUnit.Second;
					var dateCompents=calendar.Components (unit,Date);
					return dateCompents;
				}
			}
		}
	}
}
