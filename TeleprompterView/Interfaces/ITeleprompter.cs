namespace Teleprompter.View.Interfaces
{
    /// <summary>
    /// A teleprompter surface: it plays the script, edits its display, reports what it does and
    /// can be flipped.
    /// </summary>
    public interface ITeleprompter<TBookmark> : ISpeechable, IDocumentEditable<TBookmark>, ISpeechEvent, ITransformable
    {
    }
}
