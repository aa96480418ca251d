/*
 * Contract for an editable teleprompter document: style setters, whole-content replacement in sync
 * and task forms, display transforms, a bookmark of caller-chosen type, refresh and clear. The
 * ContentUpdated event reports the new lines, and the setters match the style events of
 * ISpeechEvent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Teleprompter.View.Commons;

namespace Teleprompter.View.Interfaces
{
    public interface IDocumentEditable<TBookmark>
    {
        event System.Action<IEnumerable<string>> ContentUpdated;

        IEnumerable<string> Contents { get; }

        DocumentTransformMode DisplayMode { get; }

        void SetFontColor(System.Windows.Media.Color color);

        void SetFontSize(double fontSize);

        void SetDocumentBackgroundColor(System.Windows.Media.Color color);

        void SetLineSpacing(double lineSpacing);

        void SetDocumentWidthSpacing(double widthSpacing);

        void SetBookmark(TBookmark bookmark);

        void UpdateContent(IEnumerable<string> contents);

        Task UpdateContentTaskAsync(IEnumerable<string> contents);

        void Transform(DocumentTransformMode mode);

        void Refresh();

        void Clear();
    }
}
