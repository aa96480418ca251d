using System;

namespace Teleprompter.View.Commons
{
    /// <summary>
    /// 应用于特性化方法，标识方法相应的对象是否以被完整的实现
    /// </summary>
    public class CompleteAttribute : Attribute
    {
        /// <summary>
        /// 对象是否完成了实现 <br/>
        /// 设置为<see langword="false"/>指无法提供完整的方法实现
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        /// 设置方法是否完成了实现
        /// <br/>设置为'false', <see cref="Completed"/>
        /// </summary>
        /// <param name="isCompleted"></param>
        public CompleteAttribute(bool isCompleted)
        {
            // This only records a flag; nothing here reads it.
            Completed = isCompleted;
        }
    }
}
