/*
 * Keeps the home page's list of recent files in step with the document module. The constructor
 * fills the list once from the module's history items. It then listens for the module's remove,
 * add and open events: added or opened files go to the front and removed ones leave the list. The
 * commands only send messages to the module, so the list changes only through these callbacks.
 */
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Teleprompter.Models.ViewModels
{
    public class HomePageViewModel : BindableBase
    {
        private ObservableCollection<FileItem> _historyFiles = new ObservableCollection<FileItem>();
        public ObservableCollection<FileItem> HistoryFiles
        {
            get { return _historyFiles; }
            set
            {
                _historyFiles = value;
                RaisePropertyChanged();
            }
        }
        public DelegateCommand<FileItem> OpenFileCommand { get; set; }

        public DelegateCommand AddFileCommand { get; set; }
        public HomePageViewModel()
        {
            AddFileCommand = new DelegateCommand(ExecuteAddFileCommand);
            OpenFileCommand = new DelegateCommand<FileItem>(ExecuteOpenFileCommand);

            // The reply is cast with as, so anything other than a List<FileItem> arrives as null.
            List<FileItem> files = ServicesModule.Instance.HandleMessage("DocumentModule", "GetHistoryItems") as List<FileItem>;
            HistoryFiles = new ObservableCollection<FileItem>(files);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRemoveHistoryFileItem")).AddListener(OnRemoveHistoryFileCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnAddHistoryFileItem")).AddListener(OnHistoryFileCallback);

            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnOpenFile")).AddListener(OnHistoryFileCallback);

        }
        private void ExecuteOpenFileCommand(FileItem item)
        {
            ServicesModule.Instance.HandleMessage("DocumentModule", "OpenFile", item);
        }
        /// <summary>
        /// Removes by the FileItem's equality, not by full path as the add and open callback
        /// matches.
        /// </summary>
        private void OnRemoveHistoryFileCallback(object obj)
        {
            FileItem item = obj as FileItem;
            HistoryFiles.Remove(item);
        }
        /// <summary>
        /// Moves a file to the front, matched by full path with an ordinal, case-sensitive
        /// comparison, so each path appears once. With [a, b, c], opening b gives [b, a, c], and a
        /// new d gives [d, a, b, c].
        /// </summary>
        private void OnHistoryFileCallback(object obj)
        {
            FileItem item = obj as FileItem;
            FileItem sameItem = null;
            for (int i = 0; i < HistoryFiles.Count; i++)
            {
                if (HistoryFiles[i].FileInfo.FullName.Equals(item.FileInfo.FullName))
                {
                    sameItem = HistoryFiles[i];
                    break;
                }
            }
            if (sameItem == null)
            {
                HistoryFiles.Insert(0, item);
            }
            else
            {
                // The incoming instance takes the old entry's place, so the list keeps the latest
                // FileItem for that path.
                HistoryFiles.Remove(sameItem);
                HistoryFiles.Insert(0, item);
            }
        }
        /// <summary>
        /// A cancelled dialog, or a reply that isn't a FileItem, stops here; the picked file is
        /// only added to history, not opened.
        /// </summary>
        private void ExecuteAddFileCommand()
        {
            //menu:Open
            FileItem item = ServicesModule.Instance.HandleMessage("DocumentModule", "OpenFileDailog") as FileItem;
            if (item == null)
            {
                return;
            }
            //Add historyItem List
            ServicesModule.Instance.HandleMessage("DocumentModule", "AddHistoryItem", item);
        }
    }
}
