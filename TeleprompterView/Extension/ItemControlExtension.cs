using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teleprompter.View.Extension
{
    public static class ItemControlExtension
    {
        /// <summary>
        /// 获取项集控件内某项在控件中的坐标
        /// </summary>
        public static Vector GetItemControlItemPositionByIndex<T>(this ItemsControl control,int index) where T: Visual
        {
            Vector positon = default(Vector);
            // An index past the end, or an item that is not a T, gives a zero vector.
            if(index < control.Items.Count && control.Items.GetItemAt(index) is T item)
            {
                positon = VisualTreeHelper.GetOffset(item);
            }
            return positon;
        }
    }
}
