/*
 * Backs a speech viewer for one file. It loads the file's config through the document module and
 * copies its line spacing, view position, width, speed and font size into a new toolbar view
 * model. The load command reads the file's lines through the module and hands them to the callback
 * given at construction, even when the result is empty or null.
 */
using DotNetFramework.Extension.MVCFramework;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Teleprompter.Models.ViewModels
{
    public class SpeechViewerViewModel : BindableBase
    {
        /// <summary>
        /// Toolbar for this Speech Viewer, include StopPlay ,ToPostion etc. the button inToobar,this component's viewmodel
        /// </summary>
        private SpeechToolbarViewModel speechToolbarData;
        public SpeechToolbarViewModel SpeechToolbarData
        {
            get { return speechToolbarData; }
            set
            {
                speechToolbarData = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// File Info for open file
        /// </summary>
        public FileItem File { get; private set; }
        /// <summary>
        /// Config file for this tabItem,the info where save in File,when Speech viewer show or Close will use the File and call Save function
        /// </summary>
        public FileConfigInfo Config { get; private set; }
        private Action<IEnumerable<string>> onLoadFileCompleted;
        public DelegateCommand LoadFileContentCommand { get; set; }
        public SpeechViewerViewModel(FileItem file, Action<IEnumerable<string>> onloadCompleted)
        {
            File = file;
            Config = LoadConfig(File);
            SpeechToolbarData = new SpeechToolbarViewModel()
            {
                LineSpacing = Config.LineSpace,
                ViewPosition = (int)Config.ViewPosition,
                DocumentWidhtSpacing = Config.DocWidth,
                SpeechSpeed = Config.PlaySpeed
            };
            int index = FontSizeToIndex(Config.FontSize.Size);
            SpeechToolbarData.SelectedFontSize = SpeechToolbarData.FontSizes[index];
            // Binding the method group Invoke needs a non-null callback, so a null one throws here
            // at construction instead of being skipped later.
            onLoadFileCompleted = onloadCompleted.Invoke;
            LoadFileContentCommand = new DelegateCommand(ExecuteLoadFileContentCommand);
        }
        /// <summary>
        /// Maps a size to its FontSizes slot: 30 gives 30 / 10 - 1 = 2, and 35 also gives 2 because
        /// the cast truncates. Sizes below 20 clamp to 0. A size of 210 or more gives 20 or higher,
        /// past the last index, 19.
        /// </summary>
        private int FontSizeToIndex(double fontSize)
        {
            int index = (int)(fontSize / SpeechToolbarViewModel.FontSizeTransition) - 1;
            if (index < 0)
            {
                index = 0;
            }
            return index;
        }

        /// <summary>
        /// Sends the File property rather than item, so File must be assigned before this runs, as
        /// the constructor does.
        /// </summary>
        private FileConfigInfo LoadConfig(FileItem item)
        {
            var result = ServicesModule.Instance.HandleMessage("DocumentModule", "LoadConfig", File);
            if (result is ModuleEventArgs<FileConfigInfo> configArgs)
            {
                Config = configArgs.Result;
            }
            else
            {
                Config = FileConfigInfo.Defualt;
            }
            return Config;
        }
        /// <summary>
        /// Returns early when there is no file; otherwise the callback gets whatever the task
        /// yields.
        /// </summary>
        private async void ExecuteLoadFileContentCommand()
        {
            if (File == null)
            {
                return;
            }
            string file = File.FileInfo.FullName;

            IEnumerable<string> lines = await (Task<IEnumerable<string>>)ServicesModule.Instance.HandleMessage("DocumentModule", "ReadFileTaskAsync", file);
            onLoadFileCompleted?.Invoke(lines);
        }





    }
}
