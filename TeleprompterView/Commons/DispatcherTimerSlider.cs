/*
 * Scrolls a ScrollViewer's content downward on a render-priority DispatcherTimer, adding
 * SlideSpeed to the offset on every tick until the end, then stopping and raising SlideCompleted.
 * StartSlide sets the padding and speed and starts the timer, while pause and stop only stop it,
 * so a restart continues from the current offset. Ticks and resets publish progress.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Teleprompter.View.Extension;
using Teleprompter.View.Interfaces;

namespace Teleprompter.View.Commons
{
    /// <summary>
    /// 使用<see cref="DispatcherTimer"/>实现逐行滚动
    /// </summary>
    internal class DispatcherTimerSlider<T> : ScrollViewSlider<T> where T : Visual
    {
        private DispatcherTimer dispatcher;

        /// <summary>
        /// 平均每次滚动距离
        /// </summary>
        public double AverageDistance
        {
            get
            {
                // Each tick moves the content by the speed, whatever the interval, and the
                // remaining-steps figure divides by this.
                return SlideSpeed;
            }
        }

        /// <summary>
        /// 计时器每次调用间隔时间
        /// </summary>
        public int TimerInterval { get; private set; } = 1;

        public DispatcherTimerSlider(int timerInterval = 3)
        {
            TimerInterval = timerInterval;
            dispatcher = CreateDispatcherAnimation(timerInterval);

        }

        /// <summary>
        /// 使用<see cref="DispatcherTimer"/>创建计时动画对象
        /// </summary>
        /// <param name="timerInterval">计时器调用间隔</param>
        /// <returns></returns>
        private DispatcherTimer CreateDispatcherAnimation(int timerInterval)
        {
            DispatcherTimer dispatcher = new DispatcherTimer(DispatcherPriority.Render);
            // The interval is in milliseconds, so the default timer ticks about every 3 ms, each
            // tick moving the content by SlideSpeed units.
            dispatcher.Interval = new TimeSpan(0, 0, 0, 0, timerInterval);
            dispatcher.Tick += OnScollerUpdated;
            return dispatcher;
        }

        /// <summary>
        /// 滚动进度更新
        ///  <br/>滚动到最末时自动停止滚动
        /// </summary>
        private void OnScollerUpdated(object sender, EventArgs e)
        {
            double offset = Viewer.ContentVerticalOffset + base.SlideSpeed;
            OnProgressChanged();

            if (Viewer.CanVerticalScroll())
            {
                Viewer.ScrollToVerticalOffset(offset);
            }
            else
            {
                // The end has been reached, so this reports the final progress, stops this timer
                // and signals completion.
                OnProgressChanged();
                (sender as DispatcherTimer)?.Stop();
                SlideCompleted?.Invoke(this, null);
            }
        }

        /// <summary>
        /// 进度改变
        /// </summary>
        protected virtual void OnProgressChanged()
        {
            try
            {
                var p1 = Viewer.VerticalScrolledProgress();
                if (p1 < 0 || double.IsInfinity(p1)) p1 = 0;
                // Remaining ticks are the remaining distance divided by the speed:
                // ScrollableHeight 1000, offset 400 and speed 2 give progress 0.4 and 300 ticks.
                // Negative or infinite values are reported as 0, and any exception ends the call
                // without an event.
                var p2 = Viewer.ResidualVerticalRollingDistance() / AverageDistance;
                if (p2 < 0 || double.IsInfinity(p2)) p2 = 0;
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(p1, p2));
            }
            catch(Exception)
            {

            }
        }

        public override void Reset()
        {
            base.Reset();
            OnProgressChanged();
        }

        public override void StartSlide(double distance)
        {
            // Top and bottom padding of one viewport height let the text enter from below the view
            // and leave it fully before the end.
            base.Control.Padding = new Thickness(0, base.Viewer.ActualHeight, 0, base.Viewer.ActualHeight);
            base.SlideSpeed = distance;
            dispatcher?.Start();
        }

        public override void PauseSlide()
        {
            StopSlide();
        }

        public override void StopSlide()
        {
            dispatcher?.Stop();
        }
    }
}
