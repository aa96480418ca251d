/*
 * Scrolls content by animating a given property of a target object, using a Storyboard, from the
 * viewer's current offset to its scrollable height. Each time change of the storyboard publishes
 * progress, and its completion raises SlideCompleted. An isPause flag decides whether StartSlide
 * goes back to the top or continues from where a pause left off.
 */
using System;
using System.Windows.Media.Animation;
using Teleprompter.View.Extension;
using Teleprompter.View.Interfaces;

namespace Teleprompter.View.Commons
{
    /// <summary>
    /// 使用<see cref="Storyboard"/>时间线动画实现逐行滚动
    /// </summary>
    [Complete(false)]
    public class StoryboardSlider<T> : ScrollViewSlider<T> where T : System.Windows.Media.Visual
    {
        /// <summary>
        /// 动态属性
        /// </summary>
        public System.Windows.PropertyPath ContentValuePropertyPath { get; private set; }

        private bool isPause;
        private Storyboard storyboard;
        private System.Windows.DependencyObject dependencyObject;

        /// <summary>
        /// 每行平均停留时间
        /// </summary>
        private double AvgTime = 5;

        public StoryboardSlider(System.Windows.DependencyObject dependencyObject,  object valuePropertyPath)
        {
            this.dependencyObject = dependencyObject;
            ContentValuePropertyPath = new System.Windows.PropertyPath(valuePropertyPath);
            storyboard = CreateStoryboard();
        }

        /// <summary>
        /// 滚动进度更新
        /// </summary>
        protected virtual void OnProgressChanged()
        {
            var p1 = Viewer.VerticalScrolledProgress();
            if (p1 < 0 || double.IsInfinity(p1)) p1 = 0;
            // The remaining figure divides the remaining distance by SlideSpeed, and negative or
            // infinite values become 0.
            var p2 = Viewer.ResidualVerticalRollingDistance() / SlideSpeed;
            if (p2 < 0 || double.IsInfinity(p2)) p2 = 0;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(p1, p2));
        }


        /// <summary>
        /// 创建动画对象
        /// </summary>
        private Storyboard CreateStoryboard()
        {
            Storyboard storyboard = new Storyboard();
            storyboard.Completed += Storyboard_Completed;
            storyboard.CurrentTimeInvalidated += Storyboard_CurrentTimeInvalidated;
            return storyboard;
        }

        private void Storyboard_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            OnProgressChanged();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            SlideCompleted?.Invoke(this, e);
        }

        public override void PauseSlide()
        {
            storyboard?.Pause();
            isPause = true;
        }

        /// <summary>
        /// The duration in seconds grows with the speed argument: with AvgTime 5, a speed of 2
        /// gives a 10-second animation whatever the distance.
        /// </summary>
        private double TotalTime => SlideSpeed * AvgTime;

        public override void StartSlide(double speed)
        {
            SlideSpeed = speed;
            // After a pause the offset is kept, so From below resumes there and the rest is
            // covered in a full TotalTime; otherwise the viewer returns to the top with its
            // padding cleared.
            if (!isPause)
            {
                base.Reset();
            }

            // Clearing first keeps only one animation on the storyboard across repeated starts.
            storyboard.Children.Clear();

            var v = new DoubleAnimation()
            {
                Duration = new System.Windows.Duration(TimeSpan.FromSeconds(TotalTime)),
                From = Viewer.ContentVerticalOffset,
                To = Viewer.ScrollableHeight
            };

            Storyboard.SetTarget(v, dependencyObject);
            Storyboard.SetTargetProperty(v,ContentValuePropertyPath);

            storyboard.Children.Add(v);

            storyboard?.Begin();

            isPause = false;
        }

        public override void StopSlide()
        {
            storyboard?.Stop();
            // Clearing the flag makes the next StartSlide begin from the top.
            isPause = false;
        }
    }
}
