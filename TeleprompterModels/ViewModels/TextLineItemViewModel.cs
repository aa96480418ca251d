/*
 * Represents one line of displayed text paired with its own bookmark, whose line number serves as
 * the line's number. Setting the content or the bookmark raises change notification.
 */
using Prism.Mvvm;

namespace Teleprompter.Models.ViewModels
{
    public class TextLineItemViewModel : BindableBase
    {
        /// <summary>
        /// The constructor replaces this initial bookmark.
        /// </summary>
        private BookmarkItemViewModel bookmark = new BookmarkItemViewModel();
        public BookmarkItemViewModel Bookmark
        {
            get { return bookmark; }
            set
            {
                bookmark = value;
                RaisePropertyChanged();
            }
        }
        private string content;
        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Read through Bookmark, so replacing Bookmark changes the line number without raising a
        /// notification for LineNumber.
        /// </summary>
        public int LineNumber
        {
            get { return Bookmark.LineNumber; }
        }


        /// <summary>
        /// For lineNumber 7, the line gets bookmark B_7 with id 7 and line number 7, unchecked.
        /// </summary>
        public TextLineItemViewModel(int lineNumber, string content)
        {
            this.Bookmark = new BookmarkItemViewModel()
            {
                Name = $"B_{lineNumber}",
                Id = lineNumber,
                LineNumber = lineNumber,
                IsChecked = false,
            };
            Content = content;
        }

    }
}
