/*
 * Wraps a date-only UIDatePicker as a View, forwarding its touches to the owning View's TouchEvent
 * and reading Year, Month and Day from the picker's current date.
 */
using Foundation;
using UIKit;

namespace Shared
{
	public class DateView : View
	{
		MyUIDatePicker myUIDatePicker {
			get {
				return uiView as MyUIDatePicker;
			}

			set {
				uiView = value;
			}
		}

		public int Year {
			get {
				return  (int)myUIDatePicker.current.Year;
			}
		}

		public int Month {
			get {
				return  (int)myUIDatePicker.current.Month;
			}
		}

		public int Day {
			get {
				return  (int)myUIDatePicker.current.Day;
			}
		}

		public DateView ()
		{
			myUIDatePicker = new MyUIDatePicker (this);
		}

		class MyUIDatePicker:UIDatePicker
		{
			View _view;
			public MyUIDatePicker (View view)
			{
				// Date mode shows only day, month and year columns; the time part of Date is not
				// exposed.
				Mode = UIDatePickerMode.Date;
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
			/// Splits the picker's Date with NSCalendar.CurrentCalendar, so the numbers follow the
			/// user's current calendar and are read fresh on each property access.
			/// </summary>
			public new NSDateComponents current {
				get {
					var calendar = NSCalendar.CurrentCalendar;
					var unit= NSCalendarUnit.Day|NSCalendarUnit.Month|NSCalendarUnit.Year;
					var dateCompents=calendar.Components (unit,Date);
					return dateCompents;
				}
			}
		}

	}
}
