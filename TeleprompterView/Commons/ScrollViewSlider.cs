using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Teleprompter.View.Extension;
using Teleprompter.View.Interfaces;

namespace Teleprompter.View.Commons
{
    /// <summary>
    /// 报读对象为内容控件和滚动控件组合
    /// </summary>
    public class ScrollViewSlider<TItem> : ISlideable where TItem : Visual
    {
        /// <summary>
        /// 每次滚动的距离
        /// </summary>
        public double SlideSpeed { get; set; }

        /// <summary>
        /// 内容滚动视图
        /// </summary>
        public ScrollViewer Viewer { get; set; }

        /// <summary>
        /// 内容项集
        /// </summary>
        public ItemsControl Control { get; set; }

        /// <summary>
        /// 滚动进度通知
        /// </summary>
        public virtual EventHandler<ProgressChangedEventArgs> ProgressChanged { get; set; }

        /// <summary>
        /// 滚动播报完毕后的通知
        /// </summary>
        public virtual EventHandler SlideCompleted { get; set; }

        /// <summary>
        /// 重置播报器和Viewer控件
        /// </summary>
        public virtual void Reset()
        {
            Viewer?.ScrollToVerticalOffset(0);
            if(Control != null)
            {
                // Clearing the padding undoes what StartSlide and the ScrollTo methods add.
                Control.Padding = ThicknessZero;
            }
        }

        /// <summary>
        /// 滚动到指定行
        /// </summary>
        /// <param name="index">滚动行号</param>
        /// <param name="vierticalOffset">偏移值</param>
        public virtual void ScrollToVerticalLine(int index, double vierticalOffset)
        {
            // Reset runs first so the padding and offset are rebuilt from zero.
            Reset();
            Control.Padding = new Thickness(0, Viewer.ActualHeight, 0, Viewer.ActualHeight);
            // The item's offset is measured from the padded content, so the top padding is added
            // to line up with the ScrollViewer's coordinates.
            double presetHeight = Control.GetItemControlItemPositionByIndex<TItem>(index).Y + Control.Padding.Top;
            presetHeight -= vierticalOffset;
            // Offsets larger than the target clamp to the top rather than going negative.
            if (presetHeight <= 0) presetHeight = 0;
            Viewer?.ScrollToVerticalOffset(presetHeight);
        }

        /// <summary>
        /// 按行数前进
        /// </summary>
        /// <param name="skipLine">偏移行数</param>
        public virtual void SkipToVerticalLine(int skipLine)
        {
            // One line is estimated as one font size in pixels; a negative skipLine moves back and
            // clamps at 0.
            var advenceHeight = Viewer.ContentVerticalOffset + skipLine * Control.FontSize;
            if (advenceHeight <= 0) advenceHeight = 0;
            Viewer?.ScrollToVerticalOffset(advenceHeight);
        }

        /// <summary>
        /// 滚动到指定行
        /// </summary>
        /// <param name="index">滚动行号</param>
        /// <param name="horizontalOffset">偏移值</param>
        public virtual void ScrollToHorizontalLine(int index, double horizontalOffset)
        {
            Reset();
            // The left and right padding use the viewer's width, and the position uses the item's X.
            Control.Padding = new Thickness(Viewer.ActualWidth, 0, Viewer.ActualWidth, 0);
            double presetHeight = Control.GetItemControlItemPositionByIndex<TItem>(index).X + Control.Padding.Left;
            presetHeight -= horizontalOffset;
            if (presetHeight <= 0) presetHeight = 0;
            Viewer?.ScrollToHorizontalOffset(presetHeight);
        }

        /// <summary>
        /// 暂停滚动
        /// </summary>
        public virtual void PauseSlide()
        {
            
        }

        /// <summary>
        /// 开始滚动
        /// </summary>
        /// <param name="speed">滚动速度</param>
        public virtual void StartSlide(double speed)
        {
            
        }

        /// <summary>
        /// 停止滚动
        /// </summary>
        public virtual void StopSlide()
        {
            
        }

        /// <summary>
        /// 设置Viewer控件的padding为0
        /// </summary>
        public readonly Thickness ThicknessZero = new Thickness(0, 0, 0, 0);
    }
}
