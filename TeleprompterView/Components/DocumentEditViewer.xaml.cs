/*
 * Hosts a RichTextBox editor that shows text lines as one margin-free paragraph each and reports
 * the result through two bubbling routed events, Cancel and Apply. The SetTextContent overloads
 * append paragraphs and then reset the change flag, so only later edits made in the box count as
 * changes. On Apply, that flag decides whether handlers receive the paragraphs' text or null.
 * ClearContent empties the blocks, which SetTextContent never does itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Teleprompter.Models.ViewModels;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// DocumentEditViewer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DocumentEditViewer : UserControl
    {
        public static readonly RoutedEvent CancelEvent = EventManager.RegisterRoutedEvent("Cancel", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DocumentEditViewer));
        /// <summary>
        /// Apply passes the edited lines as both the old and the new value of its event args.
        /// </summary>
        public static readonly RoutedEvent ApplyEvent = EventManager.RegisterRoutedEvent("Apply", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<IEnumerable<string>>), typeof(DocumentEditViewer));

        public event RoutedEventHandler Cancel
        {
            add { AddHandler(DocumentEditViewer.CancelEvent, value); }
            remove { RemoveHandler(DocumentEditViewer.CancelEvent, value); }
        }
        public event RoutedPropertyChangedEventHandler<IEnumerable<string>> Apply
        {
            add { AddHandler(DocumentEditViewer.ApplyEvent, value); }
            remove { RemoveHandler(DocumentEditViewer.ApplyEvent, value); }
        }
        
        /// <summary>
        /// Every TextChanged of the box sets this flag, including the ones raised while
        /// SetTextContent adds paragraphs, so those methods reset it at the end.
        /// </summary>
        private bool _isChanged = false;

        public DocumentEditViewer()
        {
            InitializeComponent();

            this._contentRTB.TextChanged += OnTextChangedCallback;
        }

        private void OnTextChangedCallback(object sender, TextChangedEventArgs e)
        {
            this._isChanged = true;
        }

        public void SetTextContent(IEnumerable<TextLineItemViewModel> content, double fontSize = 16f)
        {
            // Null or empty input returns before anything changes, so the font size and the flag
            // are left untouched.
            if (content == null || content.Count() <= 0 )
            {
                return;
            }

            // The font size applies to the whole document, and zero margins keep the lines packed
            // together. For example, the items "A" and "B" become two paragraphs that read back as
            // ["A","B"].
            this._contentRTB.Document.FontSize = fontSize;
            foreach (var textLineItemViewModel in content)
            {
                var paragraph = new Paragraph(new Run(textLineItemViewModel.Content));
                paragraph.Margin = new Thickness(0f);
                this._contentRTB.Document.Blocks.Add(paragraph);
            }

            // This reset comes after the adds so that their TextChanged events are not counted as
            // edits.
            this._isChanged = false;
        }

        public void SetTextContent(IEnumerable<string> content, double fontSize = 16f)
        {
            if (content == null || content.Count() <= 0)
            {
                return;
            }

            this._contentRTB.Document.FontSize = fontSize;
            foreach (var textLineItemViewModel in content)
            {
                var paragraph = new Paragraph(new Run(textLineItemViewModel));
                paragraph.Margin = new Thickness(0f);
                this._contentRTB.Document.Blocks.Add(paragraph);
            }

            this._isChanged = false;
        }


        private void OnClickCancelBtn(object sender, RoutedEventArgs e)
        {
            // The click's own args are reused with the routed event swapped, so Cancel bubbles out
            // from this control.
            e.RoutedEvent = DocumentEditViewer.CancelEvent;
            this.RaiseEvent(e);
        }

        private IEnumerable<string> GetDocumentContent()
        {
            var paragraphs = new List<string>();
            // Each block yields one string, and TextRange.Text drops its formatting.
            foreach (Block item in this._contentRTB.Document.Blocks)
            {
                var paragraphStart = item.ContentStart;
                var paragraphEnd = item.ContentEnd;
                var paragraphRange = new TextRange(paragraphStart, paragraphEnd);
                paragraphs.Add(paragraphRange.Text);
            }
            return paragraphs;
            
        }

        private void OnClickApplyBtn(object sender, RoutedEventArgs e)
        {
            RoutedPropertyChangedEventArgs<IEnumerable<string>> args = null;

            if (_isChanged == true)
            {
                var content = GetDocumentContent();
                args = new RoutedPropertyChangedEventArgs<IEnumerable<string>>(content, content, DocumentEditViewer.ApplyEvent);
            }
            else
            {
                // Null values tell handlers that nothing was edited since the content was last
                // set.
                args = new RoutedPropertyChangedEventArgs<IEnumerable<string>>(null, null, DocumentEditViewer.ApplyEvent);
            }
            this.RaiseEvent(args);
        }

        private bool isClearing = false;

        public void ClearContent()
        {
            if (isClearing == true)
            {
                return;
            }
            // The null-conditional chain makes clearing do nothing when the box or its document is
            // missing.
            this._contentRTB?.Document?.Blocks?.Clear();
            this.isClearing = false;
        }
    }
}
