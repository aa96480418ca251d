using System;
using System.Runtime.CompilerServices;

namespace Teleprompter.View.Interfaces
{
    /// <summary>
    /// 播报滑动相关事件Args
    /// </summary>
    public struct ProgressChangedEventArgs
    {
        /// <summary>
        /// 标示当前的滚动进度，从0开始，到1结束。
        /// 1表示已经滚动至末尾。
        /// </summary>
        public double Progress { get; private set; }

        /// <summary>
        /// 剩余滚动距离按平均每次滚动距离折算的剩余量，
        /// 0表示已经滚动至末尾。
        /// </summary>
        public double RightTime { get; private set; }

        /// <summary>
        /// 创建滚动进度事件参数
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="rightTime"></param>
        public ProgressChangedEventArgs(double progress, double rightTime)
        {
            // Progress runs from 0 to 1 and RightTime is the remaining distance divided by the
            // average step, so it counts steps left and not seconds.
            this.Progress = progress;
            this.RightTime = rightTime;
        }
    }
}
