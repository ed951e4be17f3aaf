/*
 * A vertical slider for iOS, drawn with three disabled UIButtons (track, fill and thumb) on a
 * custom UIView. That UIView turns UIKit touches into TouchEvent calls, which move the thumb and
 * raise ProgressChanged, throttled by SleepTime while a drag lasts. Progress is read back from the
 * thumb's Y, with Max at the top and 0 at the bottom. Setters store their value and reach UIKit
 * only once IsCanRefresh is true, and Refresh replays them. A touch blocks writes to Progress for
 * 3000 ms after it.
 */
using CoreGraphics;
using System;
using UIKit;

namespace Shared
{
	/// <summary>
	/// [iOS] 垂直的進度條元件
	/// </summary>
	public class VerticalSeekBar : View
	{
		//利用按鈕，可以解決layout change的問題
		UIButton btnThum,btnProgressColor,btnBackgroundColor;
		/// <summary>
		/// Native view that receives touches and forwards them to this instance's TouchEvent.
		/// </summary>
		MyVerticalSeekBar currentRealView;
		/// <summary>
		/// Time of the last drag dispatch; DateTime.MinValue means a touch has ended, so the next
		/// position update raises ProgressChanged at once.
		/// </summary>
		DateTime dateTime;
		int max=100;
		bool isCanScrolled=true;
		/// <summary>
		/// Time of the last touch update or raised event; the Progress setter does nothing within
		/// 3000 ms of it. It starts at MinValue, so early writes apply.
		/// </summary>
		DateTime delayDateTime=DateTime.MinValue;

		/// <summary>
		/// 新的進度條
		/// </summary>
		public VerticalSeekBar()
		{
			//新增拖桿
			btnThum = new UIButton(new CoreGraphics.CGRect(0, 0, 24, 24));
			// The thumb stays disabled, so ThumbColor sets its image for the Disabled state.
			btnThum.Enabled = false;

			//新增進度條
			btnProgressColor = new UIButton(new CoreGraphics.CGRect(0, 0, 1, 0));
			// Track and fill are 1 point wide, with height 0 until Height or Progress sets it.
			btnProgressColor.Enabled = false;

			//新增背景條
			btnBackgroundColor = new UIButton(new CoreGraphics.CGRect(0, 0, 1, 0));
			btnBackgroundColor.Enabled = false;


			currentRealView = new MyVerticalSeekBar(this);
			uiView = currentRealView;
			// The order of adding sets the z order: track at the bottom, fill above it, thumb on
			// top.
			uiView.AddSubview(btnBackgroundColor);
			uiView.AddSubview(btnProgressColor);
			uiView.AddSubview(btnThum);

		}

		UIImage createImageWithColor(UIColor color)
		{
			// Draws a square as wide as the thumb and fills it with the colour. It then redraws it
			// clipped to a rounded rect with half that width as radius, giving a circle (24 wide,
			// radius 12).
			CGRect rect = new CGRect(0.0f, 0.0f, btnThum.Frame.Width, btnThum.Frame.Width);
			UIGraphics.BeginImageContext(rect.Size);
			var currentContext = UIGraphics.GetCurrentContext();
			currentContext.SetFillColor(color.CGColor);
			currentContext.FillRect(rect);
			UIImage image = UIKit.UIGraphics.GetImageFromCurrentImageContext();
			UIKit.UIGraphics.EndImageContext();

			// 設定圓角
			UIGraphics.BeginImageContextWithOptions(image.Size, false, 0);
			UIBezierPath.FromRoundedRect(rect, btnThum.Frame.Width / 2).AddClip();
			image.Draw(rect);
			var img = UIKit.UIGraphics.GetImageFromCurrentImageContext();
			UIKit.UIGraphics.EndImageContext();
			return img;
		}

		/// <summary>
		/// 重新整理介面
		/// </summary>
		public override void Refresh()
		{
			// Base first: it sets the frame height that validHeight, and so the Progress
			// placement, depend on.
			base.Refresh();
			ProgressColor = progressColor;
			BackgroundColor = backgroundColor;
			ThumbColor = thumbColor;
			Progress = progress;
		}

		/// <summary>
		/// 元件高度
		/// </summary>
		public override int Height
		{
			get
			{
				return base.Height;
			}

			set
			{
				base.Height = value;
				if (IsCanRefresh==false) { return; }
				// The track always spans the whole view height.
				var frame = btnBackgroundColor.Frame;
				frame.Height = Height;
				btnBackgroundColor.Frame = frame;
			}
		}



		/// <summary>
		/// 元件寬度
		/// </summary>
		public override int Width
		{
			get
			{
				return base.Width;
			}

			set
			{
				base.Width = value;
				if (IsCanRefresh==false) { return; }
				// Centres the thumb, track and fill horizontally: with Width 30, the thumb of 24
				// gets X 3 and the 1-point bars get X 14.5.
				var frame = btnThum.Frame;
				frame.X = (Width-btnThum.Frame.Width)/2;
				btnThum.Frame = frame;

				var frame2 = btnBackgroundColor.Frame;
				frame2.X = (Width-frame2.Width)/2;
				btnBackgroundColor.Frame = frame2;

				var frame3 = btnProgressColor.Frame;
				frame3.X = (Width-frame3.Width)/2;
				btnProgressColor.Frame = frame3;
			}
		}


		/// <summary>
		/// 進度條拖曳事件, 當顏色改變or放開拖曳裡會觸發
		/// </summary>
		public event EventHandler<int> ProgressChanged;

		/// <summary>
		/// 最大值
		/// </summary>
		public int Max
		{
			get
			{
				return max;
			}

			set
			{
				// Only stored; the thumb is not moved until Progress is set again.
				max = value;
			}
		}

		/// <summary>
		/// 是否可下拉
		/// </summary>
		public bool IsCanScrolled
		{
			get
			{
				return isCanScrolled;
			}

			set
			{
				// When false, setButtonLoaction returns at once, so touches neither move the thumb
				// nor raise ProgressChanged; the base mouse events still fire.
				isCanScrolled = value;
			}
		}

		/// <summary>
		/// 有效高度
		/// </summary>
		nfloat validHeight
		{
			get {
				// Travel range of the thumb's top edge, e.g. view height 224 minus thumb 24 gives
				// 200.
				return uiView.Frame.Height - btnThum.Frame.Height;
			}
		}

		/// <summary>
		/// Last requested value; the getter does not read it, but Refresh replays it.
		/// </summary>
		int progress;
		/// <summary>
		/// 當下數值, 0 ~ max
		/// </summary>
		public int Progress
		{
			get
			{
				// Read back from the thumb position, not from the stored field, rounded to the
				// nearest whole value. Y 0 gives Max and Y validHeight gives 0. For example, Max 100,
				// validHeight 200 and Y 50 give 75.
				return Convert.ToInt32(Max*(validHeight-btnThum.Frame.Y)/validHeight);
			}

			set
			{
				progress = value;
				if (IsCanRefresh == false) { return; }
				// Within 3000 ms of a touch the value is only stored, and a later set or Refresh
				// places it.
				if ((DateTime.Now-delayDateTime).TotalMilliseconds < 3000)
				{
					return;
				}
				// Values above Max are clamped to Max.
				if (Max < progress) { progress = Max; }
				var frame = btnThum.Frame; 
				// 1.0f forces float division: Max 100, progress 75 and validHeight 200 give Y 50.
				frame.Y=(nfloat)(1.0f*(Max-progress)/Max)*validHeight;
				btnThum.Frame=frame;
				var framePhotColor=btnProgressColor.Frame; 
				// The fill runs from the thumb's centre to the view's bottom: Y 50 with a thumb of
				// 24 gives fill Y 62 and height 224 − 62 = 162.
				framePhotColor.Y = frame.Y+frame.Height/2;
				framePhotColor.Height = uiView.Frame.Height-framePhotColor.Y;
				btnProgressColor.Frame = framePhotColor;
			}
		}
			
		/// <summary>
		/// 進度條填滿顏色（色碼,EX:#FFFF0000 --> 0xFFFF0000
		/// </summary>
		public uint ProgressColor
		{
			get
			{
				return progressColor;
			}

			set
			{
				this.progressColor = value;
				if (IsCanRefresh==false) { return; }
				// Unpacks ARGB bytes; the default 0x99000099 gives r 0, g 0, b 153, a 153.
				int r = (byte)((this.progressColor & 0xFF0000) >> 16);
				int g = (byte)((this.progressColor & 0x00FF00) >> 8);
				int b = (byte)((this.progressColor & 0x0000FF) >> 0);
				int a = (byte)((this.progressColor & 0xFF000000) >> 24);
				btnProgressColor.BackgroundColor = UIColor.FromRGBA(r, g, b, a);

			}
		}

		/// <summary>
		/// 進度條背景顏色（色碼
		/// </summary>
		public uint BackgroundColor
		{
			// Hides View.BackgroundColor rather than overriding it, so this colours only the track
			// button, while View's own code still calls its own setter for the whole native view.
			get
			{
				return backgroundColor;
			}

			set
			{
				this.backgroundColor = value;
				if (IsCanRefresh==false) { return; }
				int r = (byte)((this.backgroundColor & 0xFF0000) >> 16);
				int g = (byte)((this.backgroundColor & 0x00FF00) >> 8);
				int b = (byte)((this.backgroundColor & 0x0000FF) >> 0);
				int a = (byte)((this.backgroundColor & 0xFF000000) >> 24);
				btnBackgroundColor.BackgroundColor = UIColor.FromRGBA(r, g, b, a);
			}
		}

		/// <summary>
		/// thumb背景顏色（色碼
		/// </summary>
		public uint ThumbColor
		{
			get
			{
				return thumbColor;
			}

			set
			{
				this.thumbColor = value;
				if (IsCanRefresh==false) { return; }
				int r = (byte)((this.thumbColor & 0xFF0000) >> 16);
				int g = (byte)((this.thumbColor & 0x00FF00) >> 8);
				int b = (byte)((this.thumbColor & 0x0000FF) >> 0);
				int a = (byte)((this.thumbColor & 0xFF000000) >> 24);
				// The image is sized from the thumb's current frame width.
				btnThum.SetBackgroundImage(createImageWithColor(UIColor.FromRGBA(r, g, b, a)), UIControlState.Disabled);
			}
		}

		/// <summary>
		/// Minimum milliseconds between ProgressChanged raises while a finger is down; 0 lets
		/// nearly every changed move raise.
		/// </summary>
		public int SleepTime;
		/// <summary>
		/// Defaults: semi-transparent fill, opaque white track and thumb.
		/// </summary>
		uint progressColor=0x99000099;
		uint backgroundColor=0xFFFFFFFF;
		uint thumbColor = 0xFFFFFFFF;

		/// <summary>
		/// 事件給父類別跑 之所以要跑父類別是因為發現原本View沈浸在ViewGroup裡的時候上面的父類別會呼叫它所以會變成父類別的TouchEvent
		/// </summary>
		/// <param name="e">E.</param>
		/// <param name="point">Point.</param>
		internal override bool TouchEvent(EventActions e, CGPoint point)
		{
			switch (e) {
				case EventActions.Down:
					// Down starts the throttle clock, so the first raise while dragging waits more
					// than SleepTime.
					dateTime = DateTime.Now;
					this.setButtonLoaction(point.Y);
					break;
				case EventActions.Move:
					this.setButtonLoaction(point.Y);
					break;
				case EventActions.Up:
				case EventActions.Cancel:
					// Up or Cancel clears the clock, so the final position raises at once if the
					// value changed.
					dateTime = DateTime.MinValue;
					this.setButtonLoaction(point.Y);
					break;
			}
			// The base raises the Mouse*EventHandler events and returns false.
			return base.TouchEvent(e, point);

		}

		/// <summary>
		/// Last value sent through ProgressChanged; an equal value is not sent again. It starts at
		/// 0, so releasing at 0 raises nothing.
		/// </summary>
		int beforValue=0;

		/// <summary>
		/// 處理拖曳條移動時事件
		/// </summary>
		/// <param name="y">Y軸位置</param>
		void setButtonLoaction(nfloat y)
		{
			if (IsCanScrolled == false)
				return;
			// Each touch update refreshes this, blocking the Progress setter for the next 3000 ms.
			delayDateTime = DateTime.Now;
			// Clamps y to 0..validHeight and makes the thumb's top edge follow it; y 250 with
			// validHeight 200 becomes 200, giving Progress 0.
			if (y < 0)
			{
				y = 0;
			}
			if (validHeight < y)
			{
				y = validHeight;
			}
			//處理圖片拖動
			CGRect frame = btnThum.Frame;
			frame.Y = y;
			btnThum.Frame = frame;
			//處理進度條

			CGRect framePhotColor = btnProgressColor.Frame;
			framePhotColor.Y = frame.Y + frame.Height / 2;
			var frameTemp = uiView.Frame;
			framePhotColor.Height = frameTemp.Height - framePhotColor.Y;
			btnProgressColor.Frame = framePhotColor;
			// After release, an event is raised only if Progress differs from the last sent value.
			if (dateTime == DateTime.MinValue)
			{
				if (ProgressChanged != null && beforValue != Progress)
				{
					dateTime = DateTime.Now;
					delayDateTime = DateTime.Now;
					ProgressChanged(this, beforValue= Progress);
				}
			}
			else { 
				// Throttle while dragging: both clocks reset once SleepTime has passed, even when
				// the value is unchanged and no event is raised.
				if (SleepTime < (DateTime.Now - dateTime).TotalMilliseconds)
				{
					dateTime = DateTime.Now;
					delayDateTime = DateTime.Now;
					if (ProgressChanged != null && beforValue != Progress)
					{
						ProgressChanged(this, beforValue = Progress);
					}
				}
			}
		}

		/// <summary>
		/// Native view that claims touches inside its bounds, forwards them to the owning View, and
		/// switches scrolling of enclosing MyUIScrolView instances off and on around a drag.
		/// </summary>
		private class MyVerticalSeekBar : MyUIView
		{
			View _view;
			public MyVerticalSeekBar(View view) : base(view)
			{
				this._view = view;
			}

			nfloat startPointX;

			/// <summary>
			/// Returns itself for any point inside, so the child buttons never become the touch
			/// target.
			/// </summary>
			public override UIView HitTest(CGPoint point, UIEvent uievent)
			{
				if (PointInside(point, uievent))
				{
					return this;
				}
				return null;
			}

			//按下左鍵
			public override void TouchesBegan(Foundation.NSSet touches, UIEvent evt)
			{
				// Stops ancestor scroll views at touch start so vertical drags move the thumb.
				this.parentScrolled(false);
				var point = (touches.AnyObject as UITouch).LocationInView(this);
				startPointX = point.X;
				_view.TouchEvent(EventActions.Down, point);
			}
			//移動中
			public override void TouchesMoved(Foundation.NSSet touches, UIEvent evt)
			{
				var point = (touches.AnyObject as UITouch).LocationInView(this);
				// A horizontal shift of more than 20 points from the start, e.g. start X 10 and
				// now X 35, turns ancestor scrolling back on; the thumb still gets the move.
				if (20 < Math.Abs(point.X-startPointX))
				{
					this.parentScrolled(true);
				}
				_view.TouchEvent(EventActions.Move, point);
			}
			//放開左鍵
			public override void TouchesEnded(Foundation.NSSet touches, UIEvent evt)
			{
				this.parentScrolled(true);
				var point = (touches.AnyObject as UITouch).LocationInView(this);
				_view.TouchEvent(EventActions.Up, point);
			}
			public override void TouchesCancelled(Foundation.NSSet touches, UIEvent evt)
			{
				this.parentScrolled(true);
				var point = (touches.AnyObject as UITouch).LocationInView(this);
				_view.TouchEvent(EventActions.Cancel, point);
			}

			void parentScrolled(bool b)
			{
				// Walks every ancestor; only views of exactly type MyUIScrolView are changed, not
				// subclasses.
				var superview = Superview;
				while (superview != null)
				{
					if (superview.GetType() == typeof(MyUIScrolView))
					{
						((MyUIScrolView)superview).ScrollEnabled = b;
					}
					superview = superview.Superview;
				}
			}
		}
	}
}
