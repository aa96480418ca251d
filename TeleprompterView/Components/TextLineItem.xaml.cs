/*
 * Line item control that binds to its TextLineItemViewModel and reports changes of its checked
 * state to a callback from the owner, passing true when checked, false when unchecked, and the
 * line's bookmark each time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Teleprompter.Models.ViewModels;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// TextLineItem.xaml 的交互逻辑
    /// </summary>
    public partial class TextLineItem : UserControl
    {
        Action<bool, BookmarkItemViewModel> onCheckedStateChanged;
        TextLineItemViewModel viewModel;

        public TextLineItem(TextLineItemViewModel viewModel , Action<bool,BookmarkItemViewModel> onCheckedStateChanged)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            this.DataContext = viewModel;
            // The callback may be null; the handlers check for it.
            this.onCheckedStateChanged = onCheckedStateChanged;
        }

        private void OnUnchecked(object sender, RoutedEventArgs e)
        {
            // The bookmark is read from the view model when the event fires, so a bookmark
            // replaced after construction is the one reported.
            onCheckedStateChanged?.Invoke(false, viewModel.Bookmark);
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            onCheckedStateChanged?.Invoke(true, viewModel.Bookmark);
        }
    }
}
