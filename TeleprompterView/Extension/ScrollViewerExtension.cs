/*
 * Scroll position helpers for ScrollViewer that the sliders use: scrolled fractions, remaining
 * distances and whether further scrolling is possible, each worked out from the current offset and
 * the scrollable extent in one direction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teleprompter.View.Extension
{
    public static class ScrollViewerExtension
    {
        /// <summary>
        /// 垂直已滚动的百分比
        /// </summary>
        /// <param name="scrollViewer"></param>
        /// <returns></returns>
        public static double VerticalScrolledProgress(this ScrollViewer scrollViewer)
        {
            double result = 0;
            // With nothing to scroll the content fits entirely, so progress counts as complete
            // (1); otherwise offset 250 of 1000 gives 0.25, capped at 1.
            if(scrollViewer.ScrollableHeight > 0)
            {
                result = scrollViewer.ContentVerticalOffset / scrollViewer.ScrollableHeight;
                if (result > 1) result = 1;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 垂直还需要滚动的距离
        /// </summary>
        public static double ResidualVerticalRollingDistance(this ScrollViewer scrollViewer)
        {
            // This can be negative if the offset is past the scrollable height; the sliders report
            // such values as 0.
            return scrollViewer.ScrollableHeight - scrollViewer.ContentVerticalOffset;
        }

        /// <summary>
        /// 水平还需要滚动的距离
        /// </summary>
        public static double ResidualHorizontalRollingDistance(this ScrollViewer scrollViewer)
        {
            return scrollViewer.ScrollableWidth - scrollViewer.ContentHorizontalOffset;
        }

        /// <summary>
        /// 水平已经滚动的百分比
        /// </summary>
        /// <param name="scrollViewer"></param>
        /// <returns></returns>
        public static double HorizontalScrolledProgress(this ScrollViewer scrollViewer)
        {
            double result = 0;
            // Same rule as the vertical case: no scrollable width reports 1.
            if (scrollViewer.ScrollableWidth > 0)
            {
                result = scrollViewer.ContentHorizontalOffset / scrollViewer.ScrollableWidth;
                if (result > 1) result = 1;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// 垂直方向是否可以滚动
        /// </summary>
        /// <param name="scrollViewer"></param>
        /// <returns></returns>
        public static bool CanVerticalScroll(this ScrollViewer scrollViewer)
        {
            // The comparison is strict, so once the offset reaches the end this returns false,
            // which is what makes the timer slider stop.
            return scrollViewer.ContentVerticalOffset < scrollViewer.ScrollableHeight;
        }

        /// <summary>
        /// 水平方向是否可以滚动
        /// </summary>
        public static bool CanHorizontalScroll(this ScrollViewer scrollViewer)
        {
            return scrollViewer.ContentHorizontalOffset < scrollViewer.ScrollableWidth;
        }
    }
}
