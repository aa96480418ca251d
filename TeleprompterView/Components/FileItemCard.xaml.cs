/*
 * A file card control that reports its two buttons to ancestors as bubbling routed events. The
 * main button raises Click and the delete button raises Delete. Both events carry the card's
 * DataContext rather than the control itself, so a list handler receives the bound file item
 * directly without walking the visual tree.
 */
using System.Windows;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// FileItemCard.xaml 的交互逻辑
    /// </summary>
    public partial class FileItemCard
    {
        public FileItemCard()
        {
            InitializeComponent();
        }

        // 点击事件，将点击情况传出
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            nameof(Click),
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>),
            typeof(FileItemCard));

        public event RoutedPropertyChangedEventHandler<object> Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        /// <summary>
        /// Both old and new values are the current DataContext. If no data is bound, a handler
        /// receives null in both.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RoutedPropertyChangedEventArgs<object> routedEventArgs = new RoutedPropertyChangedEventArgs<object>(
                this.DataContext,
                this.DataContext,
                ClickEvent);
            RaiseEvent(routedEventArgs);
        }

        // 删除事件，将点击情况传出
        public static readonly RoutedEvent DeleteEvent = EventManager.RegisterRoutedEvent(
            nameof(Delete),
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>),
            typeof(FileItemCard));

        /// <summary>
        /// The accessors use AddHandler and RemoveHandler, so handlers set on a parent element see
        /// every card's delete.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> Delete
        {
            add => AddHandler(DeleteEvent, value);
            remove => RemoveHandler(DeleteEvent, value);
        }

        private void OnClickDeleteBtn(object sender, RoutedEventArgs e)
        {
            RoutedPropertyChangedEventArgs<object> routedEventArgs = new RoutedPropertyChangedEventArgs<object>(
                this.DataContext,
                this.DataContext,
                DeleteEvent);
            RaiseEvent(routedEventArgs);
        }
    }
}
