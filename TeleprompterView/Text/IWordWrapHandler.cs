/*
 * Three word-wrap contracts: untyped result, typed result, and typed input with a typed result.
 */
namespace Teleprompter.View.Text
{
    public interface IWordWrapHandler
    {
        object WordWrap(string text);
    }

    public interface IWordWrapHandler<out T>
    {
        T WordWrap(string text);
    }

    public interface IWordWrapHandler<in T1, out T2>
    {
        T2 WordWrap(T1 text);
    }
}
