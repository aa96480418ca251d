/*
 * Shows a list of text lines as paragraphs in a rich text box and lets the user edit them. On
 * Apply, if the text was edited, it reads each block back as one string and passes the list to
 * OnApplyEvent subscribers before closing. LoadData fills the box with its change handler
 * detached, so loading alone never marks the text as edited. Cancel closes without raising the
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Teleprompter.View
{
    /// <summary>
    /// DocumentContentEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentContentEditWindow : Window
    {
        /// <summary>
        /// Set only by the TextChanged handler; Apply raises OnApplyEvent only while this is true.
        /// </summary>
        private bool isChanged;
        public event Action<List<string>> OnApplyEvent;

        public DocumentContentEditWindow(IEnumerable<string> content)
        {
            this.InitializeComponent();
            LoadData(content);
        }

        private void LoadData(IEnumerable<string> data)
        {
            // A null or empty sequence returns here, before this method attaches the change
            // handler.
            if (data == null || data.Count() <= 0) return;
            // Detaching first keeps the Adds below from setting isChanged. Removing a handler that
            // was never attached does nothing.
            _contentRTB.TextChanged -= OnTextChangedCallback;
            foreach (var item in data)
            {
                _contentRTB.Document.Blocks.Add(new Paragraph(new Run(item)));
            }
            _contentRTB.TextChanged += OnTextChangedCallback;
            isChanged = false;
        }

        private void OnCliclApplyBtn(object sender, RoutedEventArgs e)
        {
            if (isChanged)
            {
                List<string> strings = new List<string>();
                // Each top-level block yields one string, so three paragraphs come back as a list
                // of three.
                foreach (Block block in _contentRTB.Document.Blocks)
                {
                    TextPointer start = block.ContentStart;
                    TextPointer end = block.ContentEnd;

                    var range = new TextRange(start, end);

                    strings.Add(range.Text);
                }

                OnApplyEvent?.Invoke(strings);
            }

            // The window closes whether or not anything was applied.
            this.Close();
        }

        private void OnClickCancelBtn(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnTextChangedCallback(object sender, TextChangedEventArgs e)
        {
            isChanged = true;
        }
    }
}
