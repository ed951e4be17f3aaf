/*
 * Base for container views: the outer native view (viewGroup, stored as uiView) also hosts a
 * background image, children's native views go into realViewGroup, and viewList keeps the View
 * objects in insertion order. Subclasses must assign both viewGroup and realViewGroup before
 * Width, Height or AddChidren are used, since those dereference realViewGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace Shared
{
	public class ViewGroup : View
	{
		internal UIView viewGroup {
			get {
				return uiView;
			}

			set {
				uiView = value;
				// Every assignment adds the background image to the new outer view first, so it
				// sits beneath subviews added later.
				uiView.AddSubview (backgroundImage);
			}
		}

		internal UIView realViewGroup;

		private UIImageView backgroundImage = new UIImageView { Tag = int.MinValue };

		internal List<View> viewList = new List<View> ();

		public override int Width {
			get {
				return base.Width;
			}
			set {
				base.Width = value;
				if (!IsCanRefresh)
					return;
				var frame = backgroundImage.Frame;
				frame.Width = Width;
				backgroundImage.Frame = frame;
				frame = realViewGroup.Frame;
				frame.Width = Width;
				realViewGroup.Frame = frame;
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
				var frame = backgroundImage.Frame;
				frame.Height = Height;
				backgroundImage.Frame = frame;
				frame = realViewGroup.Frame;
				frame.Height = Height;
				realViewGroup.Frame = frame;
			}
		}

		/// <summary>
		/// 添加子View
		/// </summary>
		/// <param name="view">子View</param>
		public virtual void AddChidren (View view)
		{
			// Parent, list and native view are updated even when the group can't refresh; only the
			// Refresh calls are skipped then.
			view.Parent = this;
			viewList.Add (view);
			realViewGroup.AddSubview (view.RealView);
			if (!IsCanRefresh)
				return;
			view.Refresh ();
			// A child group's own direct children are refreshed once more here; views below them
			// are not.
			if (view is ViewGroup) {
				var viewGroup = (ViewGroup)view;
				for (int i = 0; i < viewGroup.ChildrenCount; i++) {
					viewGroup.GetChildren (i).Refresh ();
				}
			}
		}

		/// <summary>
		/// 获取子View的个数
		/// </summary>
		public virtual int ChildrenCount {
			get { return viewList.Count; }
		}

		string backgroundImagePath;
		/// <summary>
		/// 获取或者设置背景图的副本地址
		/// </summary>
		public virtual string BackgroundImagePath {
			get {
				return backgroundImagePath;
			}
			set {
				backgroundImagePath = value;
				// The path is always stored; the image loads once the group can refresh.
				if (!IsCanRefresh)
					return;
				backgroundImage.Image = UIImage.FromFile (Shared.IO.FileUtils.GetImageFilePath (backgroundImagePath));
			}
		}

		public override void Refresh ()
		{
			base.Refresh ();
			BackgroundImagePath = backgroundImagePath;
		}
		/// <summary>
		/// 移除view
		/// </summary>
		/// <param name="view">需要移除的view</param>
		public virtual void Remove (View view)
		{
			if (view == null)
				return;
			viewList.Remove (view);
			// Descendant native views are removed and disposed first; the child's own RealView is
			// only detached, not disposed.
			view.RealView.removeAllSubViews ();
			view.RealView.RemoveFromSuperview ();
			view.Parent = null;
		}

		/// <summary>
		/// 移除所有的子View
		/// </summary>
		public virtual void RemoveAll ()
		{
			// The loop ends only if each child's RemoveFromParent takes it out of viewList.
			while (0 < viewList.Count) {
				GetChildren (0)?.RemoveFromParent ();
			}
		}

		/// <summary>
		/// 按照索引移除子View
		/// </summary>
		/// <param name="index">子View的索引号</param>
		public virtual void RemoveAt (int index)
		{
			GetChildren (index)?.RemoveFromParent ();
		}

		/// <summary>
		/// 通过索引返回子View
		/// </summary>
		/// <param name="index">子View的索引号</param>
		/// <returns>子View</returns>
		public View GetChildren (int index)
		{
			// Out-of-range indices give null instead of throwing, e.g. index 3 with three
			// children.
			if (0 > index || viewList.Count - 1 < index)
				return null;
			return viewList [index];
		}

		/// <summary>
		/// 通过类型移除子View
		/// </summary>
		/// <param name="type">类型</param>
		public void RemoveViewByType (Type type)
		{
			for (int i = 0; i < viewList.Count; i++) {
				// Exact type match, so subclasses of type stay; i-- re-checks the slot the next
				// child moves into once the current one is removed.
				if (viewList [i].GetType () == type) {
					viewList [i].RemoveFromParent ();
					i--;
				}
			}
		}

		/// <summary>
		/// 通过Tag移除子View
		/// </summary>
		/// <param name="tag"></param>
		public void RemoveViewByTag (object tag)
		{
			for (int i = 0; i < viewList.Count; i++) {
				// Tag is object, so == compares references: two separately boxed equal numbers
				// don't match.
				if (viewList [i].Tag == tag) {
					viewList [i].RemoveFromParent ();
					i--;
				}
			}
		}
	}
}
