/*
 * Home page that binds to a new HomePageViewModel and turns file card events into actions: a click
 * opens the file through the view model's command, and a delete sends a RemoveHistoryItem message
 * to the DocumentModule through ModuleManager.
 */
using System.Windows.Controls;
using Teleprompter.Models.ViewModels;
using DotNetFramework.Extension.MVCFramework.Services;
using DotNetFramework.Extension.MVCFramework;
using System.Windows;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// HomePageView.xaml 的交互逻辑
    /// </summary>
    public partial class HomePageView : UserControl
    {
        HomePageViewModel _viewModel;

        public HomePageView()
        {
            InitializeComponent();
            _viewModel = new HomePageViewModel();
            DataContext = _viewModel;
        }

        private void FileItemCard_Click(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Events whose new value is not a FileItem are ignored, here and in the delete
            // handler.
            if(e.NewValue is FileItem item)
            {
                _viewModel?.OpenFileCommand.Execute(item);
            }
        }

        private void OnClickDeleteBtn(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if(e.NewValue is FileItem item)
            {
                ModuleManager.Instance.HandleMessage("DocumentModule", "RemoveHistoryItem", item);
            }
        }
    }
}
