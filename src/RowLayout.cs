/*
 * Builds a horizontally scrolling row: a non-bouncing scroll view holds the content view,
 * fixed-width buttons on both sides of it and a one-point line along the bottom. Each left button
 * added shifts the content and right buttons one SubViewWidth right, then content size is
 * recomputed and the row scrolls back to the content, so side buttons appear by swiping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace Shared
{
	public class RowLayout : ViewGroup
	{
		public override void Refresh ()
		{
			base.Refresh ();
			// Re-applies the stored colour, which does nothing to the line while IsCanRefresh is
			// false.
			LineColor = _lineColor;
		}

		List<Button> _leftView = new List<Button> ();
		List<Button> _rigthView = new List<Button> ();
		UIView lineUIView = new UIView ();
		public int SubViewWidth = 70;
		/// <summary>
		/// AARRGGBB; the default decodes to grey 129 with alpha 128.
		/// </summary>
		uint _lineColor = 0x80818181;


		public override int Width {
			get {
				return base.Width;
			}

			set {
				base.Width = value;
				if (!IsCanRefresh)
					return;
				var frame = lineUIView.Frame;
				frame.Width = Width;
				lineUIView.Frame = frame;
			}
		}

		public override int Height {
			get {
				return base.Height;
			}

			set {
				base.Height = value;
				if (!IsCanRefresh)
					return;
				var frame = realViewGroup.Frame;
				frame.Height = Height;
				realViewGroup.Frame = frame;
				frame = lineUIView.Frame;
				// Keeps the line pinned to the bottom edge, e.g. height 44 puts its top at y = 43.
				frame.Y = Height - frame.Height;
				lineUIView.Frame = frame;
			}
		}

		public virtual uint LineColor {
			get {
				return _lineColor;
			}
			set {
				_lineColor = value;
				if (!IsCanRefresh)
					return;
				var r = (byte)((_lineColor / 256 / 256) % 256);
				var g = (byte)((_lineColor / 256) % 256);
				var b = (byte)(_lineColor % 256);
				var a = (byte)((_lineColor / 256 / 256 / 256) % 256);
				lineUIView.BackgroundColor = UIColor.FromRGBA (r, g, b, a);
			}
		}

		public RowLayout ()
		{
			viewGroup = new MyUIScrolView (null) { Bounces = false };
			realViewGroup = new MyUIView (this);
			viewGroup.AddSubview (realViewGroup);
			viewGroup.Layer.MasksToBounds = true;
			lineUIView.BackgroundColor = new UIColor (129.0f / 255.0f, 129.0f / 255.0f, 129.0f / 255.0f, 0.8f);
			var frame = lineUIView.Frame;
			frame.Height = 1f;
			lineUIView.Frame = frame;
			viewGroup.AddSubview (lineUIView);
		}
		/// <summary>
		/// 添加左左侧按钮
		/// </summary>
		/// <param name="view">左侧按钮</param>
		public void AddLeftView (Button view)
		{
			if (view == null)
				return;
			// Left buttons stack from x = 0, e.g. the third one (Count 2) goes to x = 140 with the
			// default width 70; they sit in the scroll view, outside realViewGroup.
			view.X = _leftView.Count * SubViewWidth;
			view.Y = 0;
			view.Width = SubViewWidth;
			view.Height = Height;
			viewGroup.AddSubview (view.RealView);
			view.Parent = this;
			view.Refresh ();
			_leftView.Add (view);
			var realViewGroupFrame = realViewGroup.Frame;
			realViewGroupFrame.X += SubViewWidth;
			realViewGroup.Frame = realViewGroupFrame;
			foreach (var item in _rigthView) {
				item.X += SubViewWidth;
			}
			((MyUIScrolView)viewGroup).ContentSize = new CoreGraphics.CGSize((_leftView.Count + _rigthView.Count) * SubViewWidth + realViewGroup.Frame.Width, 0);
			((MyUIScrolView)viewGroup).SetContentOffset (new CoreGraphics.CGPoint (realViewGroup.Frame.X, 0), true);
		}

		/// <summary>
		/// 添加右侧按钮
		/// </summary>
		/// <param name="view">右侧按钮</param>
		public void AddRightView (Button view)
		{
			if (view == null)
				return;
			// Right buttons start at the content view's right edge; later left additions push them
			// further right.
			view.X = (int)realViewGroup.Frame.Right + _rigthView.Count * SubViewWidth;
			view.Y = 0;
			view.Width = SubViewWidth;
			view.Height = Height;
			viewGroup.AddSubview (view.RealView);
			view.Parent = this;
			view.Refresh ();
			_rigthView.Add (view);
			((MyUIScrolView)viewGroup).ContentSize = new CoreGraphics.CGSize((_leftView.Count + _rigthView.Count) * SubViewWidth + realViewGroup.Frame.Width, 0);
			((MyUIScrolView)viewGroup).SetContentOffset (new CoreGraphics.CGPoint (realViewGroup.Frame.X, 0), true);
		}
	}
}
