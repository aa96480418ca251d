/*
 * Pairs a line number with a flag; BookmarkListViewModel.SetMarkState adds a mark when set and
 * removes it when clear.
 */
namespace Teleprompter.Models
{
    public struct Bookmark
    {
        public int LineNumber { get;   set; }
        public bool IsCheched { get;   set; }

        public Bookmark(int number,bool ischeched)
        {
            this.LineNumber = number;
            this.IsCheched = ischeched;
        }
    }
}
