/*
 * Bindable view model with no state or commands of its own.
 */
using Prism.Mvvm;

namespace Teleprompter.Models.ViewModels
{
    public class TeleprompterWindowViewModel : BindableBase
    {
        public TeleprompterWindowViewModel()
        {

        }

    }
}
