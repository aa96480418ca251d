/*
 * Backs one opened document. It loads the file's saved config through the document module and
 * seeds its bookmark list, toolbar and text viewer from that config. When the load command runs,
 * it reads the file's lines and passes them to the callback its creator supplied. While alive it
 * listens to the module's add and remove bookmark events, and Release drops those listeners.
 * Saving copies the bookmarks into the config, then on a pool thread saves the config and writes
 * the text in a format picked by the path's extension, moving the file's path to the saved one on
 * success.
 */
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Teleprompter.Models.ViewModels
{
    public class SpeechViewViewModel : BindableBase
    {
        /// <summary>
        /// Toolbar for this Speech Viewer, include StopPlay ,ToPostion etc. the button inToobar,this component's viewmodel
        /// </summary>
        private DocumentToolbarViewModel documentToolbar;
        public DocumentToolbarViewModel DocumentToolbar
        {
            get { return documentToolbar; }
            set
            {
                documentToolbar = value;
                RaisePropertyChanged();
            }
        }
        private DocumentTextViwerViewModel documentTextViwer;
        public DocumentTextViwerViewModel DocumentTextViwer
        {
            get { return documentTextViwer; }
            set
            {
                documentTextViwer = value;
                RaisePropertyChanged();
            }
        }
        private ObservableCollection<BookmarkItemViewModel> marksTrack = new ObservableCollection<BookmarkItemViewModel>();
        public ObservableCollection<BookmarkItemViewModel> MarksTrack
        {
            get { return marksTrack; }
            set
            {
                marksTrack = value;
                RaisePropertyChanged();
            }
        }
        public DelegateCommand LoadFileCommand { get; set; }
        /// <summary>
        /// Config file for this tabItem,the info where save in File,when Speech viewer show or Close will use the File and call Save function
        /// </summary>
        public FileConfigInfo config { get; set; }
        /// <summary>
        /// File Info for open file
        /// </summary>
        private FileItem file;
        public string FileName { get; set; }
        /// <summary>
        /// Invoked with the file's lines only when the read yields at least one line.
        /// </summary>
        private Action<IEnumerable<string>> onLoadFileConntentCompleted;



        /// <summary>
        /// Undoes the listeners added in the constructor, then releases the text viewer if one
        /// exists and empties the bookmarks.
        /// </summary>
        public void Release()
        {
            RemoveListenerModuleEvents();
            DocumentTextViwer?.Release();
            MarksTrack.Clear();

        }
        /// <summary>
        /// Order matters: file must be set before LoadConfig reads it, and config must be loaded
        /// before the bookmarks and child view models are built from it.
        /// </summary>
        public SpeechViewViewModel(FileItem item,Action<IEnumerable<string>> onLoadedFileCompleted)
        {
            file = item;
            FileName = file.FileInfo.Name;
            // LoadConfig also assigns config itself; this assignment stores the same value.
            config = LoadConfig(file);
            ListenerModuleEvents();
            List<BookmarkItemViewModel> bookmarks = config.Marks;
            // The collection copies the saved list, so later changes to MarksTrack reach
            // config.Marks only when SaveAsync copies them back.
            MarksTrack = new ObservableCollection<BookmarkItemViewModel>(bookmarks);
            onLoadFileConntentCompleted = onLoadedFileCompleted;
            DocumentToolbar = new DocumentToolbarViewModel(config);
            DocumentTextViwer = new DocumentTextViwerViewModel(config);
            LoadFileCommand = new DelegateCommand(ExecuteLoadFileCommand);
        }

        private void ListenerModuleEvents()
        {
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnAddBookmarkEvent")).AddListener(OnAddBookmarkCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRemoveBookmarkEvent")).AddListener(OnRemoveBookmarkCallback);
        }
        private void RemoveListenerModuleEvents()
        {
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnAddBookmarkEvent")).RemoveListener(OnAddBookmarkCallback);
            ((FrameworkEvent<object>)ServicesModule.Instance.Event("DocumentModule", "OnRemoveBookmarkEvent")).RemoveListener(OnRemoveBookmarkCallback);
        }

        /// <summary>
        /// An int payload becomes a new bookmark whose id and line number both equal it, named for
        /// example Mark_12 for 12; a BookmarkItemViewModel payload is added as is. Nothing checks
        /// for a mark already on that line, and other payload types are ignored.
        /// </summary>
        private void OnAddBookmarkCallback(object value)
        {
            if (value is int lineNumber)
            {
                MarksTrack.Add(new BookmarkItemViewModel(lineNumber, lineNumber, $"Mark_{lineNumber}"));
            }
            else if (value is BookmarkItemViewModel bookmark)
            {
                MarksTrack.Add(bookmark);
            }
        }
        /// <summary>
        /// Returns the first mark whose line number matches, or null if there is none.
        /// </summary>
        public BookmarkItemViewModel FindMarkByLineNumber(int lineNumber)
        {
            BookmarkItemViewModel mark = null;
            foreach (var item in MarksTrack)
            {
                if (item.LineNumber.Equals(lineNumber))
                {
                    mark = item;
                    break;
                }
            }
            return mark;
        }
        /// <summary>
        /// An int payload removes only the first mark on that line; a bookmark payload is removed
        /// by the collection's equality for that object.
        /// </summary>
        private void OnRemoveBookmarkCallback(object value)
        {
            if (value is int lineNumber)
            {
                var mark = FindMarkByLineNumber(lineNumber);
                if (mark != null)
                {
                    MarksTrack.Remove(mark);
                }
            }
            else if (value is BookmarkItemViewModel bookmark)
            {
                MarksTrack.Remove(bookmark);
            }
        }
        private async void ExecuteLoadFileCommand()
        {
            // The module's reply must be a Task<IEnumerable<string>>; any other object makes this
            // cast throw.
            IEnumerable<string> lines = await (Task<IEnumerable<string>>)ServicesModule.Instance.HandleMessage("DocumentModule", "ReadFileTaskAsync", file.FileInfo.FullName);
            // An empty or unreadable file never invokes the callback, so the view keeps its
            // previous content.
            if (lines != null && lines.Any())
            {
                onLoadFileConntentCompleted?.Invoke(lines);
            }
        }
        /// <summary>
        /// Only a ModuleEventArgs&lt;FileConfigInfo&gt; reply is used; anything else, null
        /// included, falls back to FileConfigInfo.Defualt. The result is stored in config as well
        /// as returned.
        /// </summary>
        private FileConfigInfo LoadConfig(FileItem item)
        {
            var result = ServicesModule.Instance.HandleMessage("DocumentModule", "LoadConfig", item);
            if (result is ModuleEventArgs<FileConfigInfo> configArgs)
            {
                config = configArgs.Result;
            }
            else
            {
                config = FileConfigInfo.Defualt;
            }
            return config;
        }

        /// <summary>
        /// An empty savePath overwrites the opened file; any other path receives the text, and the
        /// file then points there if writing succeeded. The config is sent to the module before the
        /// text is written, whatever the text's result.
        /// </summary>
        public async Task<bool> SaveAsync(string savePath = "")
        {
            // The bookmarks are taken here, on the caller's thread that changes them; the save runs
            // on a pool thread, where the text viewer lines are read.
            config.Marks = MarksTrack?.ToList();
            return await Task.Factory.StartNew(() =>
            {
                ServicesModule.Instance.HandleMessage("DocumentModule", "SaveConfig", file, config);
                // For example, savePath "" resolves to the opened file's own full name.
                string fullName = string.IsNullOrEmpty(savePath) ? file.FileInfo.FullName : savePath;
                return SaveFile(fullName);
            });
        }

        /// <summary>
        /// Runs on the pool thread inside SaveAsync. On success the FileItem's info and name follow
        /// the new path, so a later save with an empty path writes there.
        /// </summary>
        public virtual void OnSaved(string savePath, bool sucess)
        {
            if (sucess)
            {
                file.FileInfo = new FileInfo(savePath);
                file.Name = Path.GetFileName(savePath);
            }
        }
        /// <summary>
        /// Sends the viewer's line texts with the config's font size and line spacing. The reply is
        /// unboxed to bool, so a reply that isn't a bool throws.
        /// </summary>
        protected virtual bool OnSaveDoc(string savePath)
        {
            List<string> lines = DocumentTextViwer.GetLineTexts();
            return (bool)ServicesModule.Instance.HandleMessage("DocumentModule", "SaveDocFile", new DocumentSaveSetting { SavePath = savePath, FontSize = config.FontSize.Size, LineSpacing = config.LineSpace, Contents = lines });
        }
        protected virtual bool OnSaveDocx(string savePath)
        {
            List<string> lines = DocumentTextViwer.GetLineTexts();
            return (bool)ServicesModule.Instance.HandleMessage("DocumentModule", "SaveDocxFile", new DocumentSaveSetting { SavePath = savePath, FontSize = config.FontSize.Size, LineSpacing = config.LineSpace, Contents = lines });
        }
        /// <summary>
        /// File.CreateText creates or overwrites the file, and each TextLines entry becomes one
        /// line. Any exception while creating or writing returns false instead of propagating.
        /// </summary>
        protected virtual bool OnSaveTxt(string savePath)
        {
            bool sucess = true;
            try
            {
                using (StreamWriter streamWriter = File.CreateText(savePath))
                {
                    foreach (var line in DocumentTextViwer.TextLines)
                    {
                        streamWriter.WriteLine(line.Content);
                    }
                    streamWriter.Flush();
                }
            }
            catch (Exception)
            {
                sucess = false;
            }
            return sucess;
        }
        private bool SaveFile(string savePath)
        {
            bool success = true;
            // Lower-casing lets ".TXT" or ".Docx" match. A path without an extension gives an
            // empty string and falls to the default branch.
            var extersionName = Path.GetExtension(savePath).ToLower();
            switch (extersionName)
            {
                case ".doc":
                    success = OnSaveDoc(savePath);
                    break;
                case ".docx":
                    success = OnSaveDocx(savePath);
                    break;
                case ".txt":
                    success = OnSaveTxt(savePath);
                    break;
                // A ".pdf" path is never written, so it fails and the file keeps its path.
                case ".pdf":
                    success = false;
                    break;
                // Any other extension, such as ".md", or none at all, is written as plain text.
                default:
                    success = OnSaveTxt(savePath);
                    break;
            }

            OnSaved(savePath, success);
            return success;
        }
    }
}
