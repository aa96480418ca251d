/*
 * Kinds of document file, plus one value for files not matched.
 */
namespace Teleprompter.Models.ViewModels
{
    public enum FileType
    {
        txt,
        pdf,
        word,
        unidentifiedfile,
    }
}
