/*
 * A tab header control that shows a change marker while the bound document has unsaved edits.
 * Setting IsContentChanged, by binding or in code, runs the static callback. That callback shows
 * or collapses the ChangeFlag element.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// TabItemHeaderComponent.xaml 的交互逻辑
    /// </summary>
    public partial class TabItemHeaderComponent : UserControl
    {
        public TabItemHeaderComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 用于判断当前文档是否经过编辑
        /// </summary>
        public static readonly DependencyProperty IsContentChangedProperty = DependencyProperty.Register(
            "IsContentChanged",
            typeof(bool),
            typeof(TabItemHeaderComponent),
            new PropertyMetadata(default(bool), OnContentChangedCallback));
        public bool IsContentChanged { get => (bool)GetValue(IsContentChangedProperty); set => SetValue(IsContentChangedProperty, value); }

        /// <summary>
        /// WPF runs this callback only when the stored value actually changes, so setting true
        /// twice toggles nothing.
        /// </summary>
        private static void OnContentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The pattern check gives typed access to this instance's ChangeFlag from the static
            // callback.
            if (d is TabItemHeaderComponent res)
            {
                if ((bool)e.NewValue)
                {
                    res.ChangeFlag.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Collapsed rather than Hidden, so the marker also gives up its layout space
                    // when the document is unchanged.
                    res.ChangeFlag.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
    }
}
