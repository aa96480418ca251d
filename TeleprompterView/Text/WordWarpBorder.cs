using System.Windows.Controls;

namespace Teleprompter.View.Text
{
    /// <summary>
    /// Measurement settings shared by the wrap handlers. DocumentWidth is the maximum row width, in
    /// the same units as FormattedText.Width.
    /// </summary>
    public class WordWarpBorder
    {
        /// <summary>
        /// 图像的像素密度值
        /// </summary>
        public double PixelsPerDip { get; set; }


        /// <summary>
        /// 文本的字体类型
        ///
        /// <para>
        ///     目前支持英文类型,中文类型
        /// </para>
        /// </summary>
        public string FontFamily { get; set; }


        /// <summary>
        /// 文本的字体大小
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// 文档整体宽度
        /// </summary>
        public double DocumentWidth { get; set; }
    }


}
