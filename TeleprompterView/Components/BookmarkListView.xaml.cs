/*
 * Hosts a bookmark list backed by its own BookmarkListViewModel, which the constructor creates and
 * sets as the DataContext. The owning page adds, removes, looks up and reads bookmarks through the
 * public methods, and these forward to the view model's commands or lookups. A click on an item's
 * delete or locate button arrives as a BookmarkItem event. The handler runs the matching
 * view-model command first and then raises a bubbling routed event carrying the item's view model,
 * so parents hear of the change only after the list has acted on it.
 */
using Teleprompter.Models.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// BookmarkListView.xaml 的交互逻辑
    /// </summary>
    public partial class BookmarkListView : UserControl
    {
        /// <summary>
        /// 书签命令动作
        /// </summary>
        public static readonly RoutedEvent LocationClickedEvent  = EventManager.RegisterRoutedEvent("Location",RoutingStrategy.Bubble,typeof(RoutedPropertyChangedEventHandler<BookmarkItemViewModel>),typeof(BookmarkListView));
        /// <summary>
        /// Raised after a locate click, with OldValue null and NewValue the clicked bookmark.
        /// Because it bubbles, any ancestor element can handle it.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<BookmarkItemViewModel> Location
        {
            add { AddHandler(LocationClickedEvent, value); }
            remove { RemoveHandler(LocationClickedEvent, value); }
        }

        /// <summary>
        /// Raised after a delete click, once the item has already gone through the remove command;
        /// OldValue and NewValue are both the removed bookmark.
        /// </summary>
        public static readonly RoutedEvent BookmarkDelectedEvent = EventManager.RegisterRoutedEvent("BookmarkDelected", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<BookmarkItemViewModel>), typeof(BookmarkListView));
        public event RoutedPropertyChangedEventHandler<BookmarkItemViewModel> BookmarkDelected
        {
            add { AddHandler(BookmarkDelectedEvent, value); }
            remove { RemoveHandler(BookmarkDelectedEvent, value); }
        }
        /// <summary>
        /// 视图模型
        /// </summary>
        private BookmarkListViewModel viewModel;
        public BookmarkListView()
        {
            InitializeComponent();
            this.DataContext = viewModel = new BookmarkListViewModel();
        }

        /// <summary>
        /// 设置书签
        /// </summary>
        /// <param name="marks"></param>
        public void SetMarks(IEnumerable<BookmarkItemViewModel> marks)
        {
            // A null or empty sequence returns early, so passing one never clears marks already in
            // the list.
            if (marks == null || !marks.Any()) return;
            viewModel?.SetMarks(marks);
        }

        public BookmarkItemViewModel FindBookmarkByIndex(int index)
        {
            // Lookup is by position in the view model's list, not by line number; what an
            // out-of-range index gives back is decided by FindMark.
            return viewModel.FindMark(index);
        }

        /// <summary>
        /// 获取标签
        /// </summary>
        /// <returns></returns>
        public List<BookmarkItemViewModel> GetMarks()
        {
            // ToList builds a new list, so callers can keep or change it without touching
            // MarksTrack, though the bookmark objects inside are the same ones.
            return viewModel?.MarksTrack.ToList();
        }

        /// <summary>
        /// 添加书签
        /// </summary>
        /// <param name="lineNumber"></param>
        public void AddBookmark(int lineNumber)
        {
            // IsChecked is set here and again by the overload below, which forces it on for every
            // item it adds.
            AddBookmark(new BookmarkItemViewModel(lineNumber)
            {
                IsChecked = true
            });
        }

        /// <summary>
        /// 添加书签
        /// </summary>
        /// <param name="item"></param>
        public void AddBookmark(BookmarkItemViewModel item)
        {
            // The caller's item is changed in place: it is marked checked before the add command
            // runs.
            item.IsChecked = true;
            viewModel?.AddBookmarkCommand.Execute(item);
        }

        /// <summary>
        /// 删除书签
        /// </summary>
        /// <param name="item"></param>
        public void RemoveBookmark(BookmarkItemViewModel item)
        {
            viewModel?.RemoveBookmarkCommand.Execute(item);
        }

        /// <summary>
        /// 删除书签命令动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickDeletedBtn(object sender, RoutedPropertyChangedEventArgs<BookmarkItem> e)
        {
            // The button event carries the BookmarkItem control, and its DataContext identifies
            // the bookmark; a DataContext of any other type makes the click do nothing.
            if (e.NewValue.DataContext is BookmarkItemViewModel item)
            {
                viewModel?.RemoveBookmarkCommand.Execute(item);
                RoutedPropertyChangedEventArgs<BookmarkItemViewModel> args = new RoutedPropertyChangedEventArgs<BookmarkItemViewModel>(item, item,BookmarkDelectedEvent);
                RaiseEvent(args);
            }

        }

        /// <summary>
        /// 书签定位命令动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickLocationBookmarkBtn(object sender, RoutedPropertyChangedEventArgs<BookmarkItem> e)
        {
            if (e.NewValue.DataContext is BookmarkItemViewModel item)
            {
                // The locate command runs before the Location event is raised; handlers get the
                // bookmark as NewValue, while OldValue is always null here.
                viewModel?.LocationBookmarkCommand.Execute(item);
                RoutedPropertyChangedEventArgs<BookmarkItemViewModel> args = new RoutedPropertyChangedEventArgs<BookmarkItemViewModel>(null, item,LocationClickedEvent);
                RaiseEvent(args);
            }
        }
    }
}
