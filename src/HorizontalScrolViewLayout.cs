/*
 * Lays out children in one row inside a MyUIScrolView. After every add and every remove,
 * ReLocation sets each child's X to the right edge of the child before it. It then sets the scroll
 * content width from the last child's right edge. The content height is 0.
 */
using CoreGraphics;
using System.Collections.Generic;
using System.Web;
using UIKit;

namespace Shared
{
    /// <summary>
    /// 水平滚动容器
    /// </summary>
    public class HorizontalScrolViewLayout : ViewGroup
    {
        /// <summary>
        /// 容器构造
        /// </summary>
        public HorizontalScrolViewLayout()
        {
            this.viewGroup = new MyUIScrolView(this);
            this.realViewGroup = this.viewGroup;
        }
        public override void AddChidren(View view)
        {
            base.AddChidren(view);
            this.ReLocation();
        }
        /// <summary>
        /// 重新排放子类的x坐标
        /// </summary>
        public virtual void ReLocation()
        {
            // With no children it returns early, leaving the previous ContentSize unchanged.
            if (viewList.Count == 0)
                return;
            // Starts at 1, so the first child keeps whatever X it already had.
            for (int i = 1; i < viewList.Count; i++)
            {
                var realView = viewList[i].RealView;
                var frame = realView.Frame;
                frame.X = viewList[i - 1].RealView.Frame.Right;
                viewList[i].RealView.Frame = frame;
            }
            (this.realViewGroup as MyUIScrolView).ContentSize = new CGSize((float)(viewList[viewList.Count - 1].Right <= this.Width ? this.Width + 1 : viewList[viewList.Count - 1].Right), 0f);
        }
        public override void RemoveAll()
        {
            base.RemoveAll();
            this.ReLocation();
        }
        public override void Remove(View view)
        {
            base.Remove(view);
            this.ReLocation();
        }
        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            this.ReLocation();
        }
        /// <summary>
        /// 是否可以滚动
        /// </summary>
        public bool ScrollEnabled
        {
            get
            {
                return (viewGroup as MyUIScrolView).ScrollEnabled;
            }
            set
            {
                (viewGroup as MyUIScrolView).ScrollEnabled = value;
            }
        }
        public bool Decelerating
        {
            get
            {
                return (viewGroup as MyUIScrolView).Decelerating;
            }
        }
    }
}
