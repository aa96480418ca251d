/*
 * Backs the main window. Its menu and player commands turn the string parameters bound in the view
 * into typed values and forward them as messages to the controller or document module. Tab
 * switching is raised as a local event for the view instead. A parameter that fails to parse drops
 * the command without any message. Operation and error text are bindable properties set through
 * two private callbacks, and a language switch changes the current thread's UI culture and then
 * announces the new name through the global language event.
 */
using DotNetFramework.Extension.MVCFramework;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Globalization;
using System.Threading;

namespace Teleprompter.Models.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        #region binding fields
        private string _operationMessage;
        public string OperationMessage
        {
            get { return _operationMessage; }
            set
            {
                _operationMessage = value;
                RaisePropertyChanged();
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region DelgateCommands
        /// <summary>
        /// Command of Menu-Item 'File-Open'
        /// </summary>
        public DelegateCommand MenuFileOpenCommand { get; set; }

        public DelegateCommand MenuFileExitCommand { get; set; }

        public DelegateCommand<string> MenuSwitchLanguageCommand { get; set; }

        public string DefaultLanguage { get; set; } = "en-US";



        /// <summary>
        /// Raised with the parsed tab index; a missing handler or an unparsable parameter raises
        /// nothing.
        /// </summary>
        public event Action<int> OnSwicthTabItemEvent;
        public DelegateCommand<string> SwitchTabItemCommand { get; set; }
        public DelegateCommand<string> SetPlaySpeedCommand { get; set; }
        public DelegateCommand<string> ToBookmarkLineCommand { get; set; }
        public DelegateCommand SetPlayStateCommand { get; set; }
        public DelegateCommand StopCommand { get; set; }
        public DelegateCommand PauseCommand { get; set; }
        public DelegateCommand PlayCommand { get; set; }

        #endregion
        public MainWindowViewModel()
        {
            SetPlaySpeedCommand = new DelegateCommand<string>(ExecuteSetPlaySpeedCommand);
            SwitchTabItemCommand = new DelegateCommand<string>(ExecuteSwitchTabItemCommand);
            ToBookmarkLineCommand = new DelegateCommand<string>(ExecuteToBookmarkLineCommand);
            PlayCommand = new DelegateCommand(ExecutePlayCommand);
            StopCommand = new DelegateCommand(ExecuteStopCommand);
            PauseCommand = new DelegateCommand(ExecutePauseCommand);
            MenuFileOpenCommand = new DelegateCommand(OnFileOpenCommandExecuted);
            MenuSwitchLanguageCommand = new DelegateCommand<string>(OnSwitchLanguageCommandExecuted);
            SetPlayStateCommand = new DelegateCommand(ExecuteSetPlayStateCommand);
        }

        /// <summary>
        /// Only an integer string reaches the controller, so "12" sends 12 while "12a" or an empty
        /// string sends nothing.
        /// </summary>
        private void ExecuteToBookmarkLineCommand(string str)
        {
            if (int.TryParse(str,out int index))
            {
                ServicesModule.Instance.HandleMessage("ControllerModule", "ToBookmarkLine", index);
            }

        }

        private void ExecutePauseCommand()
        {
            ServicesModule.Instance.HandleMessage("ControllerModule", "Pause");
        }

        private void ExecuteStopCommand()
        {
            ServicesModule.Instance.HandleMessage("ControllerModule", "Stop");
        }

        private void ExecutePlayCommand()
        {
            // The play takes a speed; like a controller's play, the window's passes 0.
            ServicesModule.Instance.HandleMessage("ControllerModule", "Play", 0d);
        }

        private void ExecuteSetPlayStateCommand()
        {
        }

        private void ExecuteSwitchTabItemCommand(string str)
        {
            if (int.TryParse(str, out int index))
            {
                OnSwicthTabItemEvent?.Invoke(index);
            }
        }

        /// <summary>
        /// Parsing follows the thread's CurrentCulture, which the language command leaves alone
        /// because it sets only CurrentUICulture.
        /// </summary>
        private void ExecuteSetPlaySpeedCommand(string obj)
        {
            if (double.TryParse(obj,out double speed))
            {
                ServicesModule.Instance.HandleMessage("ControllerModule", "SetPlaySpeed",speed);
            }
        }

        private void OnErrorCallback(string msg)
        {
            ErrorMessage = msg;
        }

        private void OnMessageCallback(string msg)
        {
            OperationMessage = msg;
        }

        /// <summary>
        /// The culture is set before the global event fires, so its handlers already see the new UI
        /// culture. An unknown culture name makes the CultureInfo constructor throw, and the event
        /// is then not raised. Only the calling thread's culture changes.
        /// </summary>
        private void OnSwitchLanguageCommandExecuted(string languages)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(languages);
             GlobalEvents.LanguageChanged?.Invoke(languages);
        }

        /// <summary>
        /// Menu command,open files
        /// </summary>
        private  void OnFileOpenCommandExecuted()
        {
            //menu:Open
            FileItem item = ServicesModule.Instance.HandleMessage("DocumentModule", "OpenFileDailog") as FileItem;
            // A cancelled dialog, or a reply that isn't a FileItem, ends the command before
            // anything else is sent.
            if (item == null)
            {
                return;
            }
            //Add historyItem List
            ServicesModule.Instance.HandleMessage("DocumentModule", "AddHistoryItem", item);
            // History is updated first and the file opened second; both messages carry the same
            // FileItem instance.
            ServicesModule.Instance.HandleMessage("DocumentModule", "OpenFile", item);
        }
    }
}
