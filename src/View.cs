/*
 * Abstract base that wraps a UIKit UIView, assigned by subclasses, behind int-based layout
 * properties, colours, tags, touch events and animations. Most setters store the value and push it
 * to the native view only when IsCanRefresh finds a RootView ancestor; Refresh replays stored
 * size, gravity, animation and radius later. Width and Height accept LayoutParams.MatchParent,
 * raise SizeChangeEventHandler when the frame changes, and ask scroll layout parents to
 * ReLocation, which also own X or Y. Size, Padding and MouseEventArgs are small value holders.
 */
using CoreGraphics;
using Foundation;
using System;
using UIKit;


namespace Shared
{
	/// <summary>
	/// View元件
	/// </summary>
	public abstract class View
	{ 

		/// <summary>
		/// 上下層關係, 取得是否有頂端的為RootView
		/// </summary>
		protected bool IsCanRefresh
		{
			get
			{
				// Walks the Parent chain each call; only an ancestor of exactly type RootView
				// counts, and a null Parent gives false.
				View temp=Parent;
				while (temp != null)
				{
					if (temp.GetType() == typeof(RootView))
					{
						return true;
					}
					temp = temp.Parent;
				}
				return false;
			}
		}

		/// <summary>
		/// Subclasses must assign this before using members that dereference it without the
		/// IsCanRefresh check, such as Visible, Alpha, X, Y, Gravity and MouseLongEventHandler.
		/// </summary>
		UIView tempUIView;//有此元件裡都需要放UIView

		/// <summary>
		/// 註冊ID
		/// </summary>
		static int number=1;
		public View()
		{
			// IDs come from one static counter for all views, starting at 1 in construction order.
			ID = number++;
		}

		/// <summary>
		/// 依照加到邁加到哪遞增的編號
		/// </summary>
		public int ID { get; internal set; }


		public virtual Padding Padding { get ; set ; }

		public virtual bool Enable { get ; set ; }
		/// <summary>
		/// 真正的UIView
		/// </summary>
		protected UIView uiView
		{
			get
			{
				return tempUIView;
			}
			set
			{
				this.tempUIView = value;
			}
		}

		/// <summary>
		/// Holds the requested height, MatchParent by default; once attached, the getter returns
		/// the real frame height instead.
		/// </summary>
		int height= LayoutParams.MatchParent;
		public virtual int Height
		{
			get
			{
				if(IsCanRefresh==false){ return height; }
				return (int)uiView.Frame.Height;
			}

			set
			{
				height = value;
				if (IsCanRefresh==false) { return; }
				var frame= uiView.Frame ;
				// The old height is kept to decide whether the size event fires.
				var temp = frame.Height;
				if (value == LayoutParams.MatchParent)
				{
					// Parent cannot be null here, because IsCanRefresh found a RootView among the
					// ancestors.
					frame.Height = Parent.Height;
					uiView.Frame=frame;

				}
				else
				{
					frame.Height = value;
					uiView.Frame=frame;
				}
				// Fires only on a real change: setting 100 on a frame already 100 high raises
				// nothing.
				if(frame.Height!= temp && SizeChangeEventHandler!=null)
				{
					SizeChangeEventHandler(this, new Size((int)frame.Width, (int)frame.Height));
				}
				// A VerticalScrolViewLayout parent restacks its children after a height change;
				// only that exact type is matched.
				if(Parent.GetType() == typeof(VerticalScrolViewLayout))
				{
					((VerticalScrolViewLayout)Parent).ReLocation();
				}
			}
		}


		int width= LayoutParams.MatchParent;

		/// <summary>
		/// 寬度
		/// </summary>
		public virtual int Width
		{
			get
			{
				if(IsCanRefresh==false){ return width; }
				return (int)uiView.Frame.Width;
			}

			set
			{
				width = value;
				if (IsCanRefresh==false) { return; }
				var frame = uiView.Frame;
				var temp = frame.Width;
				if (value == LayoutParams.MatchParent)
				{
					// MatchParent copies the parent's current width.
					frame.Width = Parent.Width;
					uiView.Frame=frame;

				}
				else
				{
					frame.Width = value;
					uiView.Frame=frame;
				}
				if (frame.Width != temp && SizeChangeEventHandler != null)
				{
					SizeChangeEventHandler(this, new Size((int)frame.Width, (int)frame.Height));
				}
				// A HorizontalScrolViewLayout parent re-places its children after a width change.
				if(Parent.GetType() == typeof(HorizontalScrolViewLayout))
				{
					((HorizontalScrolViewLayout)Parent).ReLocation();
				}
			}
		}


		/// <summary>
		/// The default Gravity.Frame matches no case below, so X and Y are left as set.
		/// </summary>
		Gravity gravity=Gravity.Frame;

		/// <summary>
		/// 位置關係,一旦設置之後就不再有作用
		/// </summary>
		public Gravity Gravity
		{
			get
			{
				return gravity;
			}

			set
			{
				this.gravity = value;
				// Without a native superview the value is only stored; Refresh applies it later.
				if (uiView.Superview == null) { return; }
				switch (value) {
					case Gravity.TopLeft:
						this.X = 0;
						this.Y = 0;
						break;
					case Gravity.TopCenter:
						// Positions come from the native superview's frame: width 320 and view
						// width 100 give X 110.
						this.X = ((int)uiView.Superview.Frame.Width - this.Width) / 2;
						this.Y = 0;
						break;
					case Gravity.TopRight:
						this.X = (int)uiView.Superview.Frame.Width - this.Width;
						this.Y = 0;
						break;
					case Gravity.CenterLeft:
						this.X = 0;
						this.Y = ((int)uiView.Superview.Frame.Height - this.Height) / 2;
						break;
					case Gravity.Center:
						this.X = ((int)uiView.Superview.Frame.Width - this.Width) / 2;
						this.Y = ((int)uiView.Superview.Frame.Height - this.Height) / 2;
						break;
					case Gravity.CenterRight:
						this.X = (int)uiView.Superview.Frame.Width - this.Width;
						this.Y = ((int)uiView.Superview.Frame.Height - this.Height) / 2;
						break;
					case Gravity.BottomLeft:
						this.X = 0;
						this.Y = (int)uiView.Superview.Frame.Height - this.Height;
						break;
					case Gravity.BottomCenter:
						this.X = ((int)uiView.Superview.Frame.Width - this.Width) / 2;
						this.Y = (int)uiView.Superview.Frame.Height - this.Height;
						break;
					case Gravity.BottomRight:
						this.X = (int)uiView.Superview.Frame.Width - this.Width;
						this.Y = (int)uiView.Superview.Frame.Height - this.Height;
						break;
					case Gravity.CenterVertical:
						this.Y = ((int)uiView.Superview.Frame.Height - this.Height) / 2;
						break;
					case Gravity.CenterHorizontal:
						this.X = ((int)uiView.Superview.Frame.Width - this.Width) / 2;
						break;
				}
			}
		}

		/// <summary>
		/// 內部resizeSubView用的利於呼叫用的Resize
		/// </summary>
		public virtual void Refresh()
		{
			// Size comes before Gravity because centring reads Width and Height; Radius also
			// reapplies the background colour.
			this.Width=width;
			this.Height=height;
			this.Gravity=gravity;
			this.Animate=animate;
			this.Radius=radius;
		}
			
		/// <summary>
		/// 取得底部計算出來的值
		/// </summary>
		public int Bottom
		{
			get
			{
				// Computed, e.g. Y 40 and Height 60 give 100.
				return this.Height+this.Y;
			}
		}

		/// <summary>
		/// 取得右側計算出來的值
		/// </summary>
		public int  Right
		{
			get
			{
				return this.Width+this.X;
			}
		}

		/// <summary>
		/// 取得或設定命
		/// </summary>
		public string Name { get; set; }

		int x;

		/// <summary>
		/// 取得或設定水平座標
		/// </summary>
		public virtual int X
		{
			get
			{
				// Under a HorizontalScrolViewLayout the layout owns X: the getter reads the frame
				// and the setter only stores.
				if (Parent != null && Parent.GetType() == typeof(HorizontalScrolViewLayout))
				{
					return (int)uiView.Frame.X;
				}
				return x;
			}

			set
			{
				x = value;
				if (Parent != null && Parent.GetType() == typeof(HorizontalScrolViewLayout))
				{
					return;
				}
				// Writes the frame even when not attached.
				CGRect frame = uiView.Frame;
				frame.X = value;
				uiView.Frame = frame;
			}
		}

		int y;

		/// <summary>
		/// 取得或設定垂直座標
		/// </summary>
		public virtual int Y
		{
			get
			{
				// Under a VerticalScrolViewLayout the layout owns Y, mirroring X.
				if (Parent != null && Parent.GetType() == typeof(VerticalScrolViewLayout))
				{
					return (int)uiView.Frame.Y;
				}
				return y;
			}

			set
			{
				y = value;
				if (Parent != null && Parent.GetType() == typeof(VerticalScrolViewLayout))
				{
					return;
				}
				CGRect frame = uiView.Frame;
				frame.Y = value;
				uiView.Frame = frame;
			}
		}

		/// <summary>
		/// 取得或設定尺寸
		/// </summary>
		public virtual Size Size
		{
			get
			{
				return new Size(Width, Height);
			}
			set
			{
				// Width and Height are set one after the other, so each may raise
				// SizeChangeEventHandler separately.
				this.Width = value.Width; this.Height = value.Height;
			}
		}

		/// <summary>
		/// 取得或設定血源父類別
		/// </summary>
		public ViewGroup Parent { get; set; }

		/// <summary>
		/// 事件給父類別跑 之所以要跑父類別是因為發現原本View沈浸在ViewGroup裡的時候上面的父類別會呼叫它所以會變成父類別的TouchEvent
		/// </summary>
		/// <param name="eventAction">E.</param>
		/// <param name="point">Point.</param>
		internal virtual bool TouchEvent(EventActions eventAction, CGPoint point)
		{
			//自己做
			switch (eventAction) {
				// Cancel raises no mouse event here.
				case EventActions.Down:
					if (this.MouseDownEventHandler != null)
					{
						this.MouseDownEventHandler(this, new MouseEventArgs() {X=(int)point.X,Y=(int)point.Y });
					}
					break;
				case EventActions.Move:
					if (this.MouseMoveEventHandler != null)
					{
						this.MouseMoveEventHandler(this, new MouseEventArgs() { X = (int)point.X, Y = (int)point.Y });
					}
					break;
				case EventActions.Up:
					if (this.MouseUpEventHandler != null)
					{
						this.MouseUpEventHandler(this, new MouseEventArgs() { X = (int)point.X, Y = (int)point.Y });
					}
					break;
			}
			//這裡如果retun true上層父類別就不會處理這是第一個碰到的原則再來要處理
			return false;
		}

		/// <summary>
		/// 按下去
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseDownEventHandler;

		/// <summary>
		/// 移動中
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseMoveEventHandler;

		/// <summary>
		/// 放開
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseUpEventHandler;

		/// <summary>
		/// Created on the first add and reused for later adds.
		/// </summary>
		UILongPressGestureRecognizer uILongPressGestureRecognizer;
		EventHandler<MouseEventArgs> mouseLongEventHandler;

		/// <summary>
		/// 長按某個View
		/// </summary>
		public event EventHandler<MouseEventArgs> MouseLongEventHandler
		{
			add
			{
				if (uILongPressGestureRecognizer == null)
				{
					// Fires once per press, at Began, after 0.5 s.
					uILongPressGestureRecognizer = new UILongPressGestureRecognizer((obj) => {
						if (mouseLongEventHandler != null && obj.State == UIGestureRecognizerState.Began)
						{
							// Long-press arguments carry no position: X and Y stay 0.
							mouseLongEventHandler(this, new MouseEventArgs());
						}
					})
					{
						MinimumPressDuration = 0.5
					};
				}
				// Only one handler is kept: a new add replaces the previous one, and removing
				// before adding keeps the recogniser attached once.
				this.mouseLongEventHandler = value;
				uiView.RemoveGestureRecognizer(uILongPressGestureRecognizer);
				uiView.AddGestureRecognizer(uILongPressGestureRecognizer);
			}
			remove
			{
				// Remove clears the handler whichever one is passed.
				this.mouseLongEventHandler = null;
				uiView.RemoveGestureRecognizer(uILongPressGestureRecognizer);
			}
		}

		/// <summary>
		/// 尺寸改變
		/// </summary>
		public event EventHandler<Size> SizeChangeEventHandler;

		/// <summary>
		/// Default 0 unpacks to alpha 0, a transparent background.
		/// </summary>
		uint backgroundColor;

		/// <summary>
		/// 背景色碼（色碼,EX:#FFFF0000 --> 0xFFFF0000
		/// </summary>
		public virtual uint BackgroundColor
		{
			get
			{
				return backgroundColor;
			}

			set
			{
				this.backgroundColor = value;
				if (IsCanRefresh==false) { 
					return;
				}
				// Unpacks ARGB bytes: 0xFFFF0000 gives r 255, g 0, b 0, a 255.
				int r = (byte)((this.backgroundColor & 0xFF0000) >> 16);
				int g = (byte)((this.backgroundColor & 0x00FF00) >> 8);
				int b = (byte)((this.backgroundColor & 0x0000FF) >> 0);
				int a = (byte)((this.backgroundColor & 0xFF000000) >> 24);
				uiView.BackgroundColor =UIColor.FromRGBA(r,g,b,a);
			}
		}

		/// <summary>
		/// Internal access to the native view, e.g. for Tip's coordinate conversion.
		/// </summary>
		internal UIView RealView
		{
			get
			{
				return uiView;
			}
		}

		/// <summary>
		/// 將元件移動到最上層
		/// </summary>
		public virtual void BringToFront()
		{
			if(IsCanRefresh==false){ 
				return;
			}
			// Only reorders among the native superview's subviews.
			uiView.Superview.BringSubviewToFront(uiView);
		}

		/// <summary>
		/// 將元件移動到最下層
		/// </summary>
		public virtual void SendToBack()
		{
			if (IsCanRefresh==false) { 
				return;
			}
			uiView.Superview.SendSubviewToBack(uiView);
		}

		/// <summary>
		/// 標籤
		/// </summary>
		public object Tag;

		/// <summary>
		/// 儲存一堆標籤名稱用的
		/// </summary>
		System.Collections.Generic.Dictionary<string,object> tag;

		/// <summary>
		/// 新增標籤
		/// </summary>
		public void AddTag(string key,object value)
		{
			if (tag==null)
			{
				tag =new System.Collections.Generic.Dictionary<string,object>();
			}
			// Removing first makes AddTag overwrite an existing key instead of throwing.
			tag.Remove (key);
			tag.Add (key,value);

		}

		/// <summary>
		/// 移除某個key
		/// </summary>
		public void RemoveTag(string key)
		{
			if (tag==null)
			{
				return;
			}
			tag.Remove (key);
		}

		/// <summary>
		/// 用key從標籤取出值
		/// </summary>
		public object GetTagByKey(string key)
		{
			if (tag == null)
			{
				return null;
			}
			object value;
			// A missing key and a stored null both return null.
			tag.TryGetValue (key,out value);
			return value;
		}

		/// <summary>
		/// 清除所有標籤
		/// </summary>
		public void ClearTag()
		{
			if (tag != null)
			{
				tag.Clear ();
			}
		}

		/// <summary>
		/// 是否顯示
		/// </summary>
		public bool Visible
		{
			get
			{
				// Visible and Alpha act on the native view directly, attached or not.
				return !uiView.Hidden;
			}
			set
			{
				uiView.Hidden = !value;
			}
		}

		/// <summary>
		/// 從父類別移除
		/// </summary>
		public virtual void RemoveFromParent()
		{
			// Without a Parent this does nothing.
			if (Parent == null) {
				return;
			}
			Parent.Remove (this);
		}

		Animate animate;
		/// <summary>
		/// 動畫模式
		/// </summary>
		public Animate Animate
		{
			get
			{
				return animate;
			}

			set
			{
				this.animate = value;
				if (IsCanRefresh==false) { return; }
				// DownToUp moves the frame down by its own height, then animates back over 0.6 s:
				// Y 100 and height 50 start at 150.
				var frameBefore = RealView.Frame;
				var frame = frameBefore;
				switch (animate) {
					case Animate.DownToUp:
						frame.Y += RealView.Frame.Height;
						RealView.Frame = frame;
						UIView.AnimateNotify(0.6f, 0.001f, UIViewAnimationOptions.CurveLinear, () => {
							RealView.Frame = frameBefore;
						}, null);
						break;
					case Animate.UpToDown:
						// UpToDown mirrors this from above: Y 100 and height 50 start at 50.
						frame.Y -= RealView.Frame.Height;
						RealView.Frame = frame;
						UIView.AnimateNotify(0.6f, 0.001f, UIViewAnimationOptions.CurveLinear, () => {
							RealView.Frame = frameBefore;
						}, null);
						break;
					case Animate.LeftToRight:
						// The flip is posted to the main thread from a pool thread after 1 ms, so
						// it starts after this setter, not inside it, and lasts 1 s.
						System.Threading.Tasks.Task.Run(()=>{
							System.Threading.Thread.Sleep(1);
							Shared.Application.RunOnMainThread(()=>{
								UIView.BeginAnimations("");
								UIView.SetAnimationCurve(UIViewAnimationCurve.EaseInOut);
								UIView.SetAnimationDuration(1.0F);
								UIView.SetAnimationTransition(UIViewAnimationTransition.FlipFromLeft, RealView, true);
								UIView.CommitAnimations();
							});
						});
						break;
					case Animate.RightToLeft:
						System.Threading.Tasks.Task.Run(()=>{
							System.Threading.Thread.Sleep(1);
							Shared.Application.RunOnMainThread(()=>{
								UIView.BeginAnimations("");
								UIView.SetAnimationCurve(UIViewAnimationCurve.EaseInOut);
								UIView.SetAnimationDuration(1.0F);
								UIView.SetAnimationTransition(UIViewAnimationTransition.FlipFromRight, RealView, true);
								UIView.CommitAnimations();
							});
						});
						break;
					case Animate.Rotation:
						this.rotation();
						break;
				}
			}
		}
			
		/// <summary>
		/// 旋轉
		/// </summary>
		private void rotation()
		{
			// Each 4-second linear step turns 90°, so a full turn takes 16 s; the completion
			// restarts the step while the view is still attached.
			UIView.Animate(4, 0, UIViewAnimationOptions.CurveLinear, () =>
			{
				RealView.Transform = CoreGraphics.CGAffineTransform.Rotate(RealView.Transform, (nfloat)(Math.PI / 2));
			}, () => {
				if(IsCanRefresh==true)
					this.rotation();
			});
		}

		/// <summary>
		/// 透明度(0 ~ 1)
		/// </summary>
		public nfloat Alpha
		{
			get
			{
				return uiView.Alpha;
			}

			set
			{
				uiView.Alpha = value;
			}
		}

		/// <summary>
		/// 0 means no rounding or border is applied.
		/// </summary>
		uint radius;
		/// <summary>
		/// 圓角
		/// </summary>
		public uint Radius
		{
			get
			{
				return radius;
			}

			set
			{
				this.radius = value;
				if (IsCanRefresh==false) { return; }
				refreshCorner ();
			}
		}


		private void refreshCorner()
		{
			// Reapplies the background colour first; with Radius 0 it returns, so border width and
			// colour apply only with a nonzero radius.
			BackgroundColor = backgroundColor;
			if ( Radius == 0)
			{
				return;
			}
			uiView.Layer.MasksToBounds = true;
			uiView.Layer.CornerRadius = (nfloat)Radius;
			uiView.Layer.BorderWidth = (nfloat)this.BorderWidth;
			int r = (byte)((this.borderColor & 0xFF0000) >> 16);
			int g = (byte)((this.borderColor & 0x00FF00) >> 8);
			int b = (byte)((this.borderColor & 0x0000FF) >> 0);
			int a = (byte)((this.borderColor & 0xFF000000) >> 24);
			// Layer colours take 0–1 components: the default 0xFFCCCCCC gives 0.8, 0.8, 0.8 and
			// alpha 1.
			uiView.Layer.BorderColor = new CGColor(r / 255f, g / 255f, b / 255f, a / 255f);
		}


		uint borderWidth;

		/// <summary>
		/// 邊線寬度
		/// </summary>
		public uint BorderWidth
		{
			get
			{
				return borderWidth;
			}

			set
			{
				borderWidth = value;
				// Resetting Radius reapplies the border through refreshCorner, which only acts
				// when attached.
				this.Radius = radius;
			}
		}

		uint borderColor = 0xFFCCCCCC;

		/// <summary>
		/// 邊線顏色
		/// </summary>
		public uint BorderColor
		{
			get
			{
				return borderColor;
			}

			set
			{
				// Like BorderWidth, it takes effect through the Radius setter.
				borderColor = value;
				this.Radius = radius;
			}
		}
	}

	/// <summary>
	/// 尺寸大小
	/// </summary>
	public class Size
	{
		/// <summary>
		/// Width and height pair, also passed to SizeChangeEventHandler.
		/// </summary>
		public Size(int width, int height)
		{
			Width = width;
			Height = height;
		}
		/// <summary>
		/// 寬度
		/// </summary>
		public int Width { get; set; }
		/// <summary>
		/// 高度
		/// </summary>
		public int Height { get; set; }
	}

	public class Padding
	{
		/// <summary>
		/// Argument order is top, left, bottom, right.
		/// </summary>
		public Padding(int top, int left, int bottom, int right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		public int Top { get; set; }
		public int Left { get; set; }
		public int Bottom { get; set; }
		public int Right { get; set; }
	}

	/// <summary>
	/// 滑鼠事件
	/// </summary>
	public class MouseEventArgs : EventArgs
	{
		/// <summary>
		/// x位置
		/// </summary>
		public float X;
		/// <summary>
		/// y位置
		/// </summary>
		public float Y;
	}
}
