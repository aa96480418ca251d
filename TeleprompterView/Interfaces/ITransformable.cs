/*
 * Lets a view receive a scale transform and switch its display mode.
 */
using Teleprompter.View.Commons;

namespace Teleprompter.View.Interfaces
{
    public interface ITransformable
    {
        System.Windows.Media.ScaleTransform Transfrom { set; }

        void Transform(DocumentTransformMode mode);
    }
}
