using System.Text;

namespace Teleprompter.View.Extension
{
    /// <summary>
    /// 提供<see cref="StringBuilder"/>对象的操作扩展方法
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 移除最后一个字符
        /// </summary>
        /// <param name="builder"></param>
        public static void RemoveLastChar(this StringBuilder builder)
        {
            // An empty builder makes the start index -1, which throws.
            builder.Remove(builder.Length - 1, 1);
        }

        /// <summary>
        /// 移除尾部连续字节
        /// </summary>
        /// <param name="builder">字符大对象</param>
        /// <param name="count">移除次数</param>
        public static void RemoveTail(this StringBuilder builder,int count)
        {
            // A count larger than Length throws; a count of 0 removes nothing.
            builder.Remove(builder.Length - count, count);
        }
    }
}
