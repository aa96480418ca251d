/*
 * Hosts a document viewer that serves as both the speech source and the bookmark-editable
 * document. Until CanClose is set, a close request only hides the window. Whenever the window
 * becomes invisible, the viewer's content is released. FullScreen removes the window chrome and
 * maximizes the window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Teleprompter.Models;
using Teleprompter.Models.ViewModels;
using Teleprompter.View.Components;
using Teleprompter.View.Interfaces;
using Teleprompter.View.Utils;

namespace Teleprompter.View
{
    /// <summary>
    /// TeleprompterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TeleprompterWindow : Window
    {
        public int WindowFlag { get; set; }

        public ISpeechable Speecher;
        public IDocumentEditable<BookmarkItemViewModel> Document;
        public ISpeechEvent linstener { get; set; }

        /// <summary>
        /// False until the observer closes the window: before that a user's close only hides it,
        /// since a closed window cannot be shown again.
        /// </summary>
        public bool CanClose { get; set; }

        public TeleprompterWindow()
        {
            InitializeComponent();
            // Handles explicit Hide() calls and the hide done by OnClosing alike, so the viewer is
            // released whenever the window disappears.
            this.IsVisibleChanged += TeleprompterWindow_IsVisibleChanged;
            Speecher = this.documentTextViewer;
            // One control backs both interfaces, so speech and editing work on the same content.
            Document = this.documentTextViewer;
        }

        private void TeleprompterWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool isVisible)
            {
                if (!isVisible)
                {
                    Clear();
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!CanClose)
            {
                // Cancelling keeps the window reusable; the Hide then fires IsVisibleChanged,
                // which calls Clear.
                e.Cancel = true;
                Hide();
            }
            base.OnClosing(e);
        }

        public void Clear()
        {
            this.documentTextViewer.Release();
        }

        public void SetConfig(FileConfigInfo info)
        {
            this.documentTextViewer.Config = info;
        }

        internal void FullScreen()
        {
            // Setting the style to None before maximizing lets the maximized window fill the
            // screen without a title bar.
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
        }
    }
}
