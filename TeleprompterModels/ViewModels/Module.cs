/*
 * View models for one open script. DocumentViewerViewModel asks the DocumentModule for the file's
 * FileConfigInfo, falling back to defaults, copies its bookmarks into an observable list and
 * builds a toolbar that writes every setting change back into that same config object.
 * DocumentTextViwerViewModel turns raw strings into line items numbered from 0 and hangs bookmarks
 * on them by LineNumber, reacting to DocumentModule events that uncheck marks.
 * BookmarkListViewModel keeps marks with ids that stay unique after removals, and FileItem wraps a
 * file path with a display name, icon and generated Guid.
 */
namespace Teleprompter.Models
{
    namespace ViewModels
    {
        using System;
        using System.Collections.Generic;
        using System.Collections.ObjectModel;
        using System.Linq;
        using System.Runtime.CompilerServices;
        using DotNetFramework.Extension.Events;
        using DotNetFramework.Extension.MVCFramework;
        using DotNetFramework.Extension.MVCFramework.Services;
        using Newtonsoft.Json;
        using Prism.Commands;
        using Prism.Mvvm;

        /// <summary>
        /// One bookmark on a script line. IsChecked is saved with it, since a reopened script's
        /// lines show their bookmarks by it; the Json-ignored members keep UI state out of saved
        /// configs.
        /// </summary>
        public class BookmarkItemViewModel:BindableBase
        {
            /// <summary>
            /// The attribute has no effect on a private field by default; the value is saved through
            /// IsChecked.
            /// </summary>
            [JsonIgnore] private bool? _isChecked = false;

            /// <summary>
            /// Id is the mark's number in BookmarkListViewModel; the one-argument constructor
            /// simply reuses the line number. LineNumber indexes TextLines, which count from 0.
            /// </summary>
            public int Id { get; set; }
            public int LineNumber { get; set; }

            private string _name;

            public string Name
            {
                get => _name;
                // The change hook sees the new name while _name still holds the old one; the
                // change notice is raised even when the name did not change.
                set
                {
                    if (_name != value)
                    {
                        OnNameChangedCallback(value);
                    }
                    _name = value;
                    RaisePropertyChanged();
                }
            }

            [JsonIgnore]
            private bool? _isEnabled = false;

            [JsonIgnore]
            public DelegateCommand ToggleCommand { get; private set; }


            public bool? IsChecked
            {
                get { return _isChecked; }
                // Raises a change notice on every assignment, equal or not; the text viewer's
                // clear and remove callbacks uncheck marks through this setter.
                set
                {
                    _isChecked = value; RaisePropertyChanged();
                }
            }

            [JsonIgnore]
            public bool? IsEnabled
            {
                get { return _isEnabled; }
                set
                {
                    _isEnabled = value; RaisePropertyChanged();
                }
            }


            public BookmarkItemViewModel(int lineNumber)
            {
                Id = lineNumber;
                LineNumber = lineNumber;
                Name = String.Format("B_{0}", lineNumber);
                ToggleCommand = new DelegateCommand(ExecuteToggleCommand);
            }

            /// <summary>
            /// Used by SetMarkState, which passes the next free id and a name such as "Bookmark_4".
            /// </summary>
            public BookmarkItemViewModel(int id, int lineNumber, string name)
            {
                Id = id;
                LineNumber = lineNumber;
                Name = name;
                ToggleCommand = new DelegateCommand(ExecuteToggleCommand);
            }

            private void ExecuteToggleCommand()
            {
            }

            private void OnNameChangedCallback(string name)
            {

            }
            /// <summary>
            /// Leaves Id and LineNumber at 0 and Name null; only the command is created here.
            /// </summary>
            public BookmarkItemViewModel()
            {
                ToggleCommand = new DelegateCommand(ExecuteToggleCommand);

            }
        }

        /// <summary>
        /// Holds bookmarks in the order they were added; FindMark looks them up by that position,
        /// not by Id or LineNumber.
        /// </summary>
        public class BookmarkListViewModel : BindableBase
        {
            private ObservableCollection<BookmarkItemViewModel> marksTrack = new ObservableCollection<BookmarkItemViewModel>();

            public ObservableCollection<BookmarkItemViewModel> MarksTrack
            {
                get => marksTrack;
                // Replacing the whole collection, as SetMarks does, needs this notice so bindings
                // move to the new instance; single adds and removes notify through the collection
                // itself.
                private set
                {
                    marksTrack = value;
                    RaisePropertyChanged();
                }
            }
            public DelegateCommand<BookmarkItemViewModel> LocationBookmarkCommand { get; set; }
            public DelegateCommand<BookmarkItemViewModel> RemoveBookmarkCommand { get; set; }
            public DelegateCommand<BookmarkItemViewModel> AddBookmarkCommand { get; set; }

            public BookmarkListViewModel()
            {
                RemoveBookmarkCommand = new DelegateCommand<BookmarkItemViewModel>(ExecuteRemoveBookmarkCommand);
                AddBookmarkCommand = new DelegateCommand<BookmarkItemViewModel>(ExecuteAddBookmarkCommand);
                LocationBookmarkCommand = new DelegateCommand<BookmarkItemViewModel>(ExecuteLocationBookmarkCommand);
            }

            private void ExecuteLocationBookmarkCommand(BookmarkItemViewModel value)
            {
            }

            /// <summary>
            /// Contains compares by reference, since BookmarkItemViewModel does not override
            /// Equals, so two distinct items for the same line can both be added.
            /// </summary>
            private void ExecuteAddBookmarkCommand(BookmarkItemViewModel value)
            {
                if (MarksTrack.Contains(value)) return;
                MarksTrack.Add(value);
            }

            /// <summary>
            /// Unchecks first, so a text line given this same instance by SetMarksTrack shows it
            /// cleared; removing an item not in the list changes nothing.
            /// </summary>
            private void ExecuteRemoveBookmarkCommand(BookmarkItemViewModel value)
            {
                value.IsChecked = false;
                MarksTrack.Remove(value);
            }


            /// <summary>
            /// Copies the items into a new collection, so later changes to the source sequence are
            /// not seen here; a null sequence makes the collection constructor throw.
            /// </summary>
            public void SetMarks(System.Collections.Generic.IEnumerable<BookmarkItemViewModel> items)
            {
                MarksTrack = new System.Collections.ObjectModel.ObservableCollection<BookmarkItemViewModel>(items);
            }

            /// <summary>
            /// 设置标记状态
            /// </summary>
            /// <param name="linNumber"></param>
            /// <param name="state"></param>
            internal void SetMarkState(int linNumber, bool state)
            {
                // Adding a mark numbers it one past the highest id, so ids stay unique after
                // removals, e.g. marks 1,2,3, remove 2, add gives 4.
                if (state)
                {
                    // DefaultIfEmpty yields 0 for an empty list, so the first mark gets id 1; this
                    // branch does not check whether the line already has a mark.
                    var id = MarksTrack.Select(mark => mark.Id).DefaultIfEmpty().Max() + 1;
                    MarksTrack.Add(new BookmarkItemViewModel(id, linNumber, string.Format("Bookmark_{0}", id)));
                }
                else
                {

                    BookmarkItemViewModel value = null;
                    // Only the first mark found for the line is removed; if no mark matches, the
                    // list is left as it is.
                    foreach (BookmarkItemViewModel item in MarksTrack)
                    {
                        if (item.LineNumber == linNumber)
                        {
                            value = item;
                            break;
                        }
                    }
                    if (value != null)
                        MarksTrack.Remove(value);
                }
            }

            /// <summary>
            /// Index is a position in MarksTrack: with three marks, 0 to 2 return items, while -1
            /// or 3 return null.
            /// </summary>
            public BookmarkItemViewModel FindMark(int index)
            {
                if (index<0)
                {
                    return null;
                }
                if (MarksTrack == null || MarksTrack.Count <= index)
                {
                    return null;
                }
                return MarksTrack[index];
            }

            public void SetMarkState(Bookmark newValue)
            {
                // A set flag adds a new mark for the line, and a clear flag removes the first mark
                // on that line.
                SetMarkState(newValue.LineNumber, newValue.IsCheched);
            }
        }

        public class DocumentTextViwerViewModel : BindableBase
        {
            /// <summary>
            /// Raised at the end of every RefreshContents call with the current lines, even when
            /// the new contents were empty and nothing was replaced.
            /// </summary>
            public event Action<ObservableCollection<TextLineItemViewModel>> RefreshedEvent;
            private ObservableCollection<TextLineItemViewModel> textLines = new ObservableCollection<TextLineItemViewModel>();

            public ObservableCollection<TextLineItemViewModel> TextLines
            {
                get => textLines;
                set { textLines = value; RaisePropertyChanged(); }
            }

            /// <summary>
            /// 文件设置信息
            /// </summary>
            public FileConfigInfo Config { get; private set; }


            ~DocumentTextViwerViewModel()
            {
                Release();
            }

            public DocumentTextViwerViewModel(FileConfigInfo config)
            {
                this.Config = config;
                LintenerEvents();
            }


            /// <summary>
            /// Events are looked up by module and event name and cast to
            /// FrameworkEvent&lt;object&gt;; the payload for a remove is the boxed line index.
            /// </summary>
            void LintenerEvents()
            {
                ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnRemoveBookmarkEvent")).AddListener(OnRemoveBookmarkEventCallback);
                ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnClearBookmarkEvent")).AddListener(OnClearBookmarkEventCallback);
            }

            /// <summary>
            /// Passes the same method groups as LintenerEvents; delegates built from the same
            /// method and target compare equal, which lets removal find them.
            /// </summary>
            void RemoveListenerEvents()
            {
                ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnRemoveBookmarkEvent")).RemoveListener(OnRemoveBookmarkEventCallback);
                ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnClearBookmarkEvent")).RemoveListener(OnClearBookmarkEventCallback);
            }

            /// <summary>
            /// Drops the listeners first so no later event touches the lines, then empties the
            /// collection, which bound views see as a reset.
            /// </summary>
            public void Release()
            {
                RemoveListenerEvents();
                TextLines.Clear();
            }

            public void SetMarksTrack(System.Collections.Generic.IEnumerable<BookmarkItemViewModel> marksTrack)
            {
                foreach (var mark in marksTrack)
                {
                    var index = mark.LineNumber;
                    try
                    {
                        TextLines[index].Bookmark = mark;
                    }
                    catch (Exception e)
                    {
                    }
                }
            }

            /// <summary>
            /// The payload is ignored; every line keeps its bookmark object, only unchecked.
            /// </summary>
            private void OnClearBookmarkEventCallback(object value)
            {
                foreach (var item in TextLines)
                {
                    item.Bookmark.IsChecked = false;
                }
            }


            /// <summary>
            /// Acts only on a boxed int line index; other payloads are ignored and an index outside
            /// TextLines is swallowed.
            /// </summary>
            private void OnAddBookmarkEventCallback(object value)
            {
                if (value is int)
                {
                    var index = (int)value;
                    try
                    {
                        TextLines[index].Bookmark.IsChecked = true;
                    }
                    catch (Exception e)
                    {

                    }

                }
            }

            /// <summary>
            /// Same rules as the add callback: only an int payload counts, and an out-of-range
            /// index leaves everything unchanged.
            /// </summary>
            private void OnRemoveBookmarkEventCallback(object value)
            {
                if (value is int)
                {
                    var index = (int)value;
                    try
                    {
                        TextLines[index].Bookmark.IsChecked = false;
                    }
                    catch (Exception e)
                    {

                    }

                }
            }


            private void OnRenameBookmarkEventCallback(object value)
            {
                // The payload is read by member name at run time, so any object with an int
                // LineNumber and a string Name works, such as a BookmarkItemViewModel.
                dynamic bookmark = value;
                if (bookmark != null)
                {
                    int index = bookmark.LineNumber;
                    string name = bookmark.Name;
                    try
                    {
                        TextLines[index].Bookmark.Name = name;
                    }
                    catch (Exception e)
                    {
                    }

                }
            }

            /// <summary>
            /// A null or empty sequence keeps the current lines. Otherwise contents is enumerated
            /// several times (Count, the lazy items, then the copy), so it must be a sequence that
            /// can be read again; the old collection is emptied before the new one replaces it.
            /// </summary>
            public void RefreshContents(System.Collections.Generic.IEnumerable<string> contents)
            {
                if (!(contents == null || contents.Count() == 0))
                {
                    var list = ContentsToItem(contents);
                    if (list != null && list.Count() > 0)
                    {
                        TextLines?.Clear();
                        TextLines = new ObservableCollection<TextLineItemViewModel>(list);
                    }
                }

                RefreshedEvent?.Invoke(TextLines);
            }

            /// <summary>
            /// Numbers lines from 0 in input order, so ["a", "b"] gives items (0, "a") and (1,
            /// "b").
            /// </summary>
            private IEnumerable<TextLineItemViewModel> ContentsToItem(IEnumerable<string> contents)
            {
                var index = 0;
                foreach (var content in contents)
                {
                    yield return new TextLineItemViewModel(index++, content);
                }
            }

            /// <summary>
            /// Entry point for untyped payloads: a List&lt;string&gt; or string array passes, while
            /// a single string does not, since it is a sequence of chars; ignored payloads do not
            /// raise RefreshedEvent.
            /// </summary>
            public void RefreshContents(object value)
            {
                if (value is IEnumerable<string> s)
                {
                    RefreshContents(s);
                }
            }

            /// <summary>
            /// Returns the lines' text in display order, or an empty list when there are no lines.
            /// </summary>
            internal System.Collections.Generic.List<string> GetLineTexts()
            {
                var result=new List<string>();
                foreach (var item in this.TextLines)
                {
                    result.Add(item.Content);
                }

                return result;
            }
        }

        /// <summary>
        /// Toolbar state for one file: the speed, width, spacing, view position and font setters
        /// push each new value into the shared FileConfigInfo, while PlayedProgress only changes
        /// what is shown and RightTime reaches the config through SetRightTime.
        /// </summary>
        public class DocumentToolbarViewModel : BindableBase
        {
            /// <summary>
            /// The combo box list runs from MinFontSize to MaxFontSize in steps of
            /// FontSizeTransition: 10, 20, up to 200, 20 entries, so an entry's index is size / 10
            /// - 1.
            /// </summary>
            public const int MinFontSize = 10;
            public const int MaxFontSize = 200;
            public const int FontSizeTransition = 10;
            /// <summary>
            /// Midnight of the day the type is first used, fixed for the whole process; seconds are
            /// added to it only so they can be shown as a time of day.
            /// </summary>
            public static readonly DateTime FixedTime = DateTime.Now.Date;



            private double playSpeed;
            private double docWidthSpacing;
            private double lineSpacing;
            private double viewPosition;
            private double playedProgress;
            private DateTime rightTime;

            private System.Collections.ObjectModel.ObservableCollection<FontSize> fontSizes;
            private FontSize selectedFontSize;
            private FileConfigInfo config;

            public double PlaySpeed
            {
                get => playSpeed;
                // The hook receives the new value before the field changes and runs only when the
                // value differs; the property notice is raised either way. The other settings
                // follow the same pattern.
                set
                {
                    if (value != playSpeed)
                    {
                        OnPlaySpeedChanged(value);
                    }

                    playSpeed = value;
                    RaisePropertyChanged();
                }
            }

            public double DocWidthSpacing
            {
                get => docWidthSpacing;
                set
                {
                    if (value != docWidthSpacing)
                    {
                        OnDocWidtSpacingChanged(value);
                    }

                    docWidthSpacing = value;
                    RaisePropertyChanged();
                }
            }

            public double LineSpacing
            {
                get => lineSpacing;
                set
                {
                    if (value != lineSpacing)
                    {
                        OnLineSpacingChanged(value);
                    }

                    lineSpacing = value;
                    RaisePropertyChanged();
                }
            }

            public double ViewPosition
            {
                get => viewPosition;
                set
                {
                    if (value != viewPosition)
                    {
                        OnViewPositionChanged(value);
                    }

                    viewPosition = value;
                    RaisePropertyChanged();

                }
            }

            public double PlayedProgress
            {
                get => playedProgress;
                set { playedProgress = value; RaisePropertyChanged(); }
            }

            public DateTime RightTime
            {
                get => rightTime;
                set { rightTime = value; RaisePropertyChanged(); }
            }


            /// <summary>
            /// Must run before SelectedFontSize is set in the constructor, because that step
            /// indexes into this list.
            /// </summary>
            private void InitFontSizeCommboBox()
            {
                FontSizes = new System.Collections.ObjectModel.ObservableCollection<FontSize>();
                for (var i = MinFontSize; i <= MaxFontSize; i += FontSizeTransition)
                {
                    FontSizes.Add(new FontSize { Name = i.ToString(), Size = i });
                }
            }
            public System.Collections.ObjectModel.ObservableCollection<FontSize> FontSizes
            {
                get => fontSizes;
                set { fontSizes = value; RaisePropertyChanged(); }
            }

            public FontSize SelectedFontSize
            {
                get => selectedFontSize;
                set
                {
                    if (selectedFontSize != value)
                    {
                        OnSelectedFontSizeChanged(value);
                    }

                    selectedFontSize = value;
                    RaisePropertyChanged();
                }
            }



            /// <summary>
            /// config is stored first because every property setter below writes back into it; each
            /// value differing from the field's default 0 is written back unchanged. RightTime 90
            /// in the config shows as FixedTime plus 00:01:30.
            /// </summary>
            public DocumentToolbarViewModel(FileConfigInfo config)
            {
                this.config = config;
                InitFontSizeCommboBox();
                PlaySpeed = config.PlaySpeed;
                DocWidthSpacing = config.DocWidth;
                ViewPosition = config.ViewPosition;
                var rt = FixedTime.AddSeconds(config.RightTime);
                RightTime = rt;
                PlayedProgress = config.Progress;
                LineSpacing = config.LineSpace;
                // A missing font size counts as size 20.
                var fontSize = config.FontSize ?? new FontSize { Size = 20, Name = "默认" };
                try
                {
                    // The double is cast to int before integer division: 20 gives index 1 (size
                    // 20), 25 gives 2 / ... 25 / 10 = 2, minus 1 = 1 (size 20), 10 gives 0. Sizes
                    // below 10 or above 200 index outside the list.
                    SelectedFontSize = FontSizes[(int)fontSize.Size / FontSizeTransition - 1];
                }
                catch (Exception e)
                {
                    // Any failed lookup falls back to index 1, which is size 20.
                    SelectedFontSize = FontSizes[1];
                }
            }

            private void OnSelectedFontSizeChanged(FontSize selectedFontSize)
            {
                // Stores the list's own entry in the config, so a saved size is always one of the
                // 10-step values named by its number.
                config.FontSize = selectedFontSize;
            }

            /// <summary>
            /// Overrides that skip the base call leave the config unchanged for that setting; the
            /// same holds for the three hooks below.
            /// </summary>
            public virtual void OnDocWidtSpacingChanged(double value)
            {
                config.DocWidth = value;
            }

            public virtual void OnLineSpacingChanged(double value)
            {
                config.LineSpace = value;
            }

            public virtual void OnViewPositionChanged(double value)
            {
                config.ViewPosition = value;
            }

            public virtual void OnPlaySpeedChanged(double value)
            {
                config.PlaySpeed = value;
            }

            /// <summary>
            /// Updates the stored seconds and the display together, e.g. 3725 seconds shows as
            /// 01:02:05.
            /// </summary>
            public void SetRightTime(double value)
            {
                config.RightTime = value;
                RightTime = FixedTime.AddSeconds(value);
            }
        }

        /// <summary>
        /// Builds the view models for one file; the constructor loads Config first because both the
        /// bookmark list and the toolbar read it.
        /// </summary>
        public class DocumentViewerViewModel : BindableBase
        {
            public readonly FileItem File;

            /// <summary>
            /// 文件设置信息
            /// </summary>
            public FileConfigInfo Config { get; private set; }

            public DocumentToolbarViewModel DocToolbarViewModel { get; set; }

            public DocumentTextViwerViewModel TextViewrViewModel { get; set; }

            public ObservableCollection<BookmarkItemViewModel> MarksTrack
            {
                get => marksTrack;
                private set
                {
                    marksTrack = value;
                    RaisePropertyChanged();
                }
            }

            public void Save()
            {
            }

            /// <summary>
            /// Sends the file to the DocumentModule's LoadConfig handler; any result other than a
            /// ModuleEventArgs&lt;FileConfigInfo&gt;, including null, falls back to a fresh default
            /// config. The result is both stored in Config and returned.
            /// </summary>
            private FileConfigInfo LoadConfig(FileItem item)
            {
                if (ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "LoadConfig", File) is
                    ModuleEventArgs<FileConfigInfo> config)
                {
                    Config = config.Result;
                }
                else
                {
                    Config = FileConfigInfo.Defualt;
                }

                return Config;
            }

            private System.Collections.ObjectModel.ObservableCollection<BookmarkItemViewModel> marksTrack = new System.Collections.ObjectModel.ObservableCollection<BookmarkItemViewModel>();

            public DocumentViewerViewModel(FileItem item)
            {
                File = item;
                Config = LoadConfig(File);
                // Copies the list, so adding or removing marks here does not change Config.Marks,
                // though the items are shared; a null Marks list makes this constructor throw.
                MarksTrack=new ObservableCollection<BookmarkItemViewModel>(Config.Marks);
                DocToolbarViewModel = new DocumentToolbarViewModel(Config);
            }
        }


        /// <summary>
        /// One file entry: Name follows FileInfo, and two items are equal when their full paths
        /// match.
        /// </summary>
        public class FileItem : BindableBase
        {
            public Uri IconUri { get; set; }
            private string _name;
            private string _time;

            public string Name
            {
                get => _name;
                set
                {
                    _name = value;
                    this.RaisePropertyChanged();
                }
            }

            public string Time
            {
                get => _time;
                set
                {
                    _time = value;
                    this.RaisePropertyChanged();
                }
            }

            public bool Modified { get; set; }

            public string Guid { get; set; }

            private System.IO.FileInfo fileInfo;
            public System.IO.FileInfo FileInfo
            {
                get => fileInfo;
                // Also refreshes Name, which raises that property's notice; FileInfo itself raises
                // none, and a null value throws when its name is read.
                set
                {
                    fileInfo = value;
                    Name = fileInfo.Name;
                }
            }

            /// <summary>
            /// The constructor creates a new Guid and the current time, then the initializer
            /// overwrites both with the history values; the icon is computed again from the
            /// extension.
            /// </summary>
            public static FileItem FileItemHistoryToItem(FileItemHistory history)
            {
                return new FileItem(history.FullFileName)
                {
                    Guid = history.Guid,
                    Time = history.LastOpenTime
                };
            }

            /// <summary>
            /// FileInfo only parses the path and does not require the file to exist. The icon path
            /// is "../Resources/" plus the type name DocumentUtil gives for the extension plus
            /// ".png"; Time is local time as "yyyy-MM-dd HH:mm:ss".
            /// </summary>
            public FileItem(string filePath)
            {
                Modified = false;
                FileInfo = new System.IO.FileInfo(filePath);
                Name = FileInfo.Name;
                IconUri = new Uri("../Resources/" + TeleprompterUtils.DocumentUtil.FileType(FileInfo.Extension) + ".png", UriKind.RelativeOrAbsolute);
                Time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Guid = System.Guid.NewGuid().ToString();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is FileItem file))
                {
                    return false;
                }

                // Full paths are compared with ordinal, case-sensitive string equality, so two
                // spellings of one path that differ only in letter case are not equal.
                return fileInfo.FullName.Equals(file.fileInfo.FullName);
            }
        }
    }
}
