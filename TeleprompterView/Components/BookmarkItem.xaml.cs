/*
 * A bookmark entry control that turns its button clicks into bubbling routed events and lets the
 * user rename the bookmark inline. The delete and location handlers each raise their own routed
 * event, passing this control as the payload so an ancestor can tell which item was used. The
 * rename handler unlocks the name text box, and the lost-focus handler locks it again, so editing
 * is only possible between those two calls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// 书签组件
    /// </summary>
    public partial class BookmarkItem : UserControl
    {
        public BookmarkItem()
        {
            InitializeComponent();
        }

        // 删除书签事件
        public static readonly RoutedEvent DeletedEvent = EventManager.RegisterRoutedEvent(
            nameof(Deleted),
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<BookmarkItem>),
            typeof(BookmarkItem));

        /// <summary>
        /// The accessors store handlers through the routed-event system, so a handler attached on
        /// an ancestor receives the bubbled event from any item.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<BookmarkItem> Deleted
        {
            add => AddHandler(DeletedEvent, value);
            remove => RemoveHandler(DeletedEvent, value);
        }
        // 删除按钮点击事件
        private void OnClickDeleteBtn(object sender, RoutedEventArgs e)
        {
            // Old and new values are both this item, because the argument type only serves to
            // carry the clicked item, and either property yields it.
            RoutedPropertyChangedEventArgs<BookmarkItem> data = new RoutedPropertyChangedEventArgs<BookmarkItem>(this, this, DeletedEvent);
            RaiseEvent(data);
        }
        // 当点击重命名按钮时，使控件可编辑
        private void OnClickRenameBtn(object sender, RoutedEventArgs e)
        {
            // The box must be enabled before Focus, since a disabled element cannot take focus.
            // Select then highlights the whole name, for example Select(0, 5) for "Intro", so
            // typing replaces it.
            nameTextbox.IsEnabled = true;
            nameTextbox.Focus();
            nameTextbox.Select(0, nameTextbox.Text.Length);
        }


        public static readonly RoutedEvent MouseLeftClickedEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseLeftClicked),
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<BookmarkItem>),
            typeof(BookmarkItem));

        public event RoutedPropertyChangedEventHandler<BookmarkItem> MouseLeftClicked
        {
            add => AddHandler(MouseLeftClickedEvent, value);
            remove => RemoveHandler(MouseLeftClickedEvent, value);
        }

        // 当失去鼠标焦点的回调，使控件再次锁定
        private void OnLostFocusCallback(object sender, RoutedEventArgs e)
        {
            // Disabling the box ends the edit, and it stays read-only until rename is clicked
            // again.
            nameTextbox.IsEnabled = false;
        }
        // 当点击书签按钮后触发传递点击书签事件
        private void OnClickLocationBtn(object sender, RoutedEventArgs e)
        {
            RoutedPropertyChangedEventArgs<BookmarkItem> data = new RoutedPropertyChangedEventArgs<BookmarkItem>(this, this, MouseLeftClickedEvent);
            RaiseEvent(data);
        }
    }
}
