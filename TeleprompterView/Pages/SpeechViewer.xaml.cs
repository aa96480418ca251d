/*
 * Shows one file in a teleprompter page made of a text viewer, a toolbar, a bookmark list and an
 * editor. The constructor wires controller-module and standby listeners and creates the view
 * model, handing it a callback for the loaded lines. On the first Loaded, a delayed background
 * task asks the view model to load the file, and the lines go to the text viewer on the UI thread.
 * The viewer's load-completed event then shows the toolbar and reapplies the bookmarks. Toolbar
 * handlers record each setting in Config and apply it live, and saving sends Config and the text
 * to DocumentModule on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.RightsManagement;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using TeleprompterView;
using Teleprompter.Models;
using Teleprompter.Models.ViewModels;
using Teleprompter.View.Commons;
using Teleprompter.View.Interfaces;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using DocumentTransformMode = Teleprompter.View.Commons.DocumentTransformMode;
using TabControl = System.Windows.Controls.TabControl;
using UserControl = System.Windows.Controls.UserControl;
using Encoding = System.Text.Encoding;
using Window = System.Windows.Window;

namespace Teleprompter.View.Pages
{
    /// <summary>
    /// SpeechViewer.xaml 的交互逻辑
    /// </summary>
    public partial class SpeechViewer:UserControl
    {
        /// <summary>
        /// 停顿时间基础时间
        /// </summary>
        private readonly DateTime FixedTime;

        /// <summary>
        /// 标题栏高度
        /// </summary>
        public const double HeaderHeight = 65;

        /// <summary>
        /// 内容变化
        /// </summary>
        public event Action<bool> ContentChanged;

        /// <summary>
        /// 是否加载
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Last standby state applied, so repeated notifications of the same state are ignored.
        /// </summary>
        private bool isStandby=false;
        
        /// <summary>
        /// 预览器配置信息
        ///
        /// <para>
        ///     可以通过此属性对字体的大小、颜色、间隔、滚动速度、滚动位置进行修改
        /// </para>
        /// </summary>
        public FileConfigInfo Config
        {
            get
            {
                // Null only while the view model is unset; after construction this is the settings
                // object that toolbar handlers write to and that saving sends to DocumentModule.
                return viewModel?.Config;
            }
        }

        /// <summary>
        /// 文档编辑器
        /// </summary>
        public IDocumentEditable<BookmarkItemViewModel> Document { get; private set; }

        /// <summary>
        /// 语音播放器
        /// </summary>
        public ISpeechable Speecher { get; private set; }

        /// <summary>
        /// 获取文件名称
        /// </summary>
        public string FileName => viewModel?.File?.Name;

        /// <summary>
        /// 视图模型
        /// </summary>
        private SpeechViewerViewModel viewModel;
        private FileItem fileItem;

        /// <summary>
        /// 预览器构造
        /// </summary>
        /// <param name="item">预览的项目:本地时代表本地文件,云端时代表云端文件</param>
        public SpeechViewer(FileItem item)
        {
            InitializeComponent();
            fileItem = item;
            
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnToBookmarkLine")).AddListener(OnToBookmarkLineCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnSkip")).AddListener(OnOnSkipLineCallback);

            this.IsVisibleChanged += OnIsVisibleChangedCallback;
            // InitUI only touches controls, so it can run before the view model exists; it leaves
            // just the text viewer visible and the toolbar hidden until content loads.
            InitUI();
            App.MouseStandbyEvent.AddListener(OnMouseStandbyCallback);
            // The view model receives OnLoadFileCompletedCallback, the route by which loaded lines
            // reach the text viewer.
            viewModel = new SpeechViewerViewModel(item, OnLoadFileCompletedCallback);
            documentTextViewer.Config = viewModel.Config;
            // Document and Speecher are the same documentTextViewer, seen through its editing and
            // its playback interface.
            Document = this.documentTextViewer;
            Speecher = this.documentTextViewer;
            // Set last: the toolbar's bindings raise its change events at once, and their handlers
            // use the viewer.
            this.DataContext = viewModel;
            this.Loaded += OnLoadedCallback;
        }

        private void OnOnSkipLineCallback(object value)
        {
            // Only an int payload acts, passed straight to SkipToLine as a line number; any other
            // payload is ignored. This callback calls the viewer directly, without the Dispatcher.
            if(value is int number)
            {
                Speecher?.SkipToLine(number);
            }
        }

        private void OnToBookmarkLineCallback(object value)
        {
            // This int is an index into the bookmark list, not a line number: it is first resolved
            // to a bookmark, and that bookmark's LineNumber is the jump target.
            if (value is int index)
            {
                // Dispatcher.Invoke runs the lookup and the jump synchronously on the UI thread
                // that owns the bookmark list and the viewer.
                this.Dispatcher.Invoke(() =>
                {
                    // An index with no bookmark gives null and returns; an exception from the
                    // lookup or the jump is caught and dropped, so it never reaches the caller of
                    // the event.
                    try
                    {
                        var bookmark = bookmarkListView.FindBookmarkByIndex(index);
                        if (bookmark == null) return;
                        Speecher?.JumpToLine(bookmark.LineNumber);
                    }
                    catch (Exception)
                    {

                    }
                    
                });
            }
        }

        /// <summary>
        /// 显示或者隐藏时调用
        ///
        /// <para>
        ///     隐藏时停止语音播放
        /// </para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIsVisibleChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to hidden acts, and it stops speech; becoming visible again does not
            // resume playback.
            if(e.NewValue is bool value)
            {
                if (!value)
                {
                    Speecher?.StopSpeech();
                }
            }
        }

        private void OnMouseStandbyCallback(bool value)
        {
            // Standby notifications before the first Loaded are ignored, and a repeat of the
            // current state does nothing.
            if (!isLoaded) return;
            if (isStandby == value) return;
            isStandby = value;

            if (isStandby)
            {
                // Standby drops the room kept for the header: with DocWidth 40 the margin becomes
                // (40, 5, 40, 0).
                documentTextViewer.Margin = new Thickness(Config.DocWidth, 5, Config.DocWidth, 0);
                toolbar.ShowStyle(ToolbarStyle.Standby);
            }
            else
            {
                // Leaving standby restores the header room, at the top normally and at the bottom
                // in Reverse mode: with DocWidth 40 that is (40, 65, 40, 0) or (40, 0, 40, 65).
                // RefreshUI uses the same rule.
                documentTextViewer.Margin = Document.DisplayMode == DocumentTransformMode.Reverse ? new Thickness(Config.DocWidth, 0, Config.DocWidth, HeaderHeight) : new Thickness(Config.DocWidth, HeaderHeight, Config.DocWidth, 0);
                toolbar.ShowStyle(ToolbarStyle.Normal);
            }


        }

        /// <summary>
        /// 显示完成后刷新界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoadedCallback(object sender, RoutedEventArgs e)
        {
            // The flag limits this block to the first Loaded, which also switches on standby
            // handling; later Loaded events leave the content alone.
            if (!isLoaded)
            {
                isLoaded = true;
                // Bookmarks stored in Config fill the list before any text exists; they are
                // applied to the rendered lines later, when the viewer reports that loading has
                // finished.
                bookmarkListView.SetMarks(Config.Marks);
                // The file read starts on a thread-pool task after a fixed 3-second wait, so
                // Loaded itself returns at once.
                Task.Run(async()=> {
                    await Task.Delay(3000);
                    viewModel?.LoadFileContentCommand.Execute();
                });
            }
        }

        private void OnLoadFileCompletedCallback(IEnumerable<String> contents)
        {
            // The load command is run from a thread-pool task, so the viewer update is sent
            // through the Dispatcher onto the UI thread that owns the viewer.
            this.Dispatcher.Invoke(async()=> { 
                await Document?.UpdateContentTaskAsync(contents); 
            });
        }

        /// <summary>
        /// 点击播放指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnPlayClickedCallback(object sender, RoutedEventArgs e)
        {
            Speecher?.StartSpeech();

        }

        /// <summary>
        /// 暂停命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnPauseClickedCallback(object sender, RoutedEventArgs e)
        {
            Speecher?.PauseSpeech();
        }

        /// <summary>
        /// 停止指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnStopClickedCallback(object sender, RoutedEventArgs e)
        {
            Speecher?.StopSpeech();
        }

        /// <summary>
        /// 编辑指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnEditClickedCallback(object sender, RoutedEventArgs e)
        {
            // The editor receives the viewer's current text, so earlier unsaved edits carry over;
            // the layout then switches to the editor alone.
            editViewer.SetTextContent(Document?.Contents, 16);
            ShowDocumentEditUI();
        }

        /// <summary>
        /// 书签指令处理
        ///
        ///
        /// <para>
        ///     对所有的书签显示进行处理
        /// </para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnBookmarkClikcedCallback(object sender, RoutedEventArgs e)
        {
            // A show/hide toggle; InitUI, RefreshUI and ShowDocumentEditUI all collapse the list
            // again.
            if(bookmarkListView.Visibility == Visibility.Visible)
            {
                bookmarkListView.Visibility = Visibility.Collapsed;
            }
            else
            {
                bookmarkListView.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 字体颜色选择指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnFontColorSelectedCallback(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // Like the other toolbar handlers, this records the value in Config, which
            // SaveTaskAsync sends with the save, and then applies it to the live viewer.
            Config.FontColor = TeleprompterColor.Parse(e.NewValue);
            Document.SetFontColor(e.NewValue);
        }

        /// <summary>
        /// 文档背景颜色选择指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnDocumentColorSelectedCallback(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Config.BackgroundColor = TeleprompterColor.Parse(e.NewValue);
            Document.SetDocumentBackgroundColor(e.NewValue);
        }

        /// <summary>
        /// Call this before discarding the page: it removes the listeners added in the
        /// constructor.
        /// </summary>
        internal void Release()
        {
            // The viewer's content is cleared and the toolbar released before the event listeners
            // are removed.
            Document.Clear();
            toolbar?.Release();
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnToBookmarkLine")).RemoveListener(OnToBookmarkLineCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnSkip")).RemoveListener(OnOnSkipLineCallback);
            App.MouseStandbyEvent.RemoveListener(OnMouseStandbyCallback);
        }

        internal void SetTextViewDisplayMode(DocumentTransformMode mode)
        {
            // Only the viewer is transformed here; the header margin, which depends on
            // DisplayMode, is recomputed on the next RefreshUI call or standby change.
            Document.Transform(mode);
        }

        private void SpeechToolbar_OnDocumentWidthSpacingChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Config.DocWidth = e.NewValue;
            Document.SetDocumentWidthSpacing(e.NewValue);
        }

        private void SpeechToolbar_OnLineSpacingChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Config.LineSpace = e.NewValue;
            Document.SetLineSpacing(e.NewValue);
        }

        private void SpeechToolbar_OnViewPositionChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Config.ViewPosition = e.NewValue;
            // The marker position goes to Speecher rather than Document, and it is applied again
            // from Config when loading completes.
            Speecher.SetViewSignPosition(e.NewValue);
        }

        private void SpeechToolbar_OnPlaySpeedChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Config.PlaySpeed = e.NewValue;
            Speecher.SpeechSpeed = e.NewValue;
        }

        private void DocumentTextViewer_OnPlayProgressChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Config.Progress is a float, so the value is narrowed there, while the toolbar keeps
            // the full double.
            Config.Progress = (float)e.NewValue;
            viewModel.SpeechToolbarData.CompletedProgress = e.NewValue;
        }

        private void DocumentTextViewer_OnRightTimeChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Config.RightTime = e.NewValue;
            // AddSeconds turns the reported seconds into a DateTime offset from FixedTime for the
            // toolbar to show: 90 seconds becomes FixedTime plus 1 minute 30 seconds.
            viewModel.SpeechToolbarData.RightTime = FixedTime.AddSeconds(e.NewValue);
        }

        private void DocumentTextViewer_BookmarkCheckedCallback(object sender, RoutedPropertyChangedEventArgs<BookmarkItemViewModel> e)
        {
            var item = e.NewValue;
            // Bookmarks toggled in the text viewer are mirrored into the list: a checked one is
            // added and an unchecked one removed.
            if (item.IsChecked.Value)
            {
                bookmarkListView.AddBookmark(item);
            }
            else
            {
                bookmarkListView.RemoveBookmark(item);
            }
        }
        /// <summary>
        /// 保存指令,不允许更改保存路径
        /// </summary>
        /// <returns></returns>
        public async Task<Boolean> SaveAsync()
        {
            bool value = await SaveTaskAsync();
            // ContentChanged receives the negated result: a successful save reports nothing
            // pending (false), and a failed one reports changes still pending (true).
            ContentChanged.Invoke(!value);
            return value;
        }


        /// <summary>
        /// 保存为指令,可以指定保存路径
        /// </summary>
        /// <returns></returns>
        public async Task<Boolean> SaveAsAsync(string savePath)
        {
            // Same as SaveAsync except that the path is passed on; on success OnSaved points the
            // file at it, so later SaveAsync calls write there.
            bool value = await SaveTaskAsync(savePath);
            ContentChanged.Invoke(!value);
            return value;
        }

        /// <summary>
        /// 保存任务
        ///
        /// <para>
        ///     未指定路径时使用原有路径
        /// </para>
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        private async Task<Boolean> SaveTaskAsync(string savePath="")
        {
            // Bookmarks and text are read here, on the UI thread that owns them; only the writing
            // runs on a worker thread.
            Config.Marks =  bookmarkListView.GetMarks();
            // ToList takes a snapshot now, so the worker thread writes this text even if the
            // viewer changes in the meantime.
            var contents = Document.Contents?.ToList();
            return await Task.Factory.StartNew<bool>(() =>
            {
                // The settings, including the marks just read, go to DocumentModule before the
                // path is chosen and the file written, whatever the outcome of the write.
                ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "SaveConfig", viewModel.File, Config);
                // An empty or null savePath means the file's current full path, so SaveAsync
                // overwrites the file in place.
                var path = string.IsNullOrEmpty(savePath) ? viewModel.File.FileInfo.FullName : savePath;
                return SaveFile(path, contents);
            });
        }

        /// <summary>
        /// Called from SaveFile on the worker thread after each write attempt; only success rebinds
        /// FileInfo, so after a successful save as notes.docx, later saves go to notes.docx.
        /// </summary>
        public virtual void OnSaved(string savePath, bool sucess)
        {
            if (sucess)
            {
                viewModel.File.FileInfo = new FileInfo(savePath);
            }
        }


        /// <summary>
        /// 另存为文档
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        protected virtual bool OnSaveDoc(string savePath, IEnumerable<string> contents)
        {
            // The three save methods differ only in the DocumentModule message name: each sends
            // the path, font size, line spacing and text, and casts the module's reply to bool.
            var setting = new DocumentSaveSetting()
            {
                SavePath = savePath,
                FontSize = Config.FontSize.Size,
                LineSpacing = Config.LineSpace,
                Contents = contents
            };

            return (bool)ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "SaveDocFile", setting);
        }

        /// <summary>
        /// 另存为新文档
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        protected virtual bool OnSaveDocx(string savePath, IEnumerable<string> contents)
        {
            var setting = new DocumentSaveSetting()
            {
                SavePath = savePath,
                FontSize = Config.FontSize.Size,
                LineSpacing = Config.LineSpace,
                Contents = contents
            };

            return (bool)ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "SaveDocxFile", setting);
        }

        protected virtual bool OnSaveTxt(string savePath, IEnumerable<string> contents)
        {
            var setting = new DocumentSaveSetting()
            {
                SavePath = savePath,
                FontSize = Config.FontSize.Size,
                LineSpacing = Config.LineSpace,
                Contents = contents
            };

            return (bool)ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "SaveTxtFile", setting);
        }

        private bool SaveFile(string savePath, IEnumerable<string> contents)
        {
            // The result is what the module's save reports; ".pdf" is never written, so it fails.
            bool value = false;
            // Path.GetExtension gives an empty string for a path without an extension, and that
            // case, like any unlisted extension, falls to the default text save. ToLower lets
            // "Script.DOCX" match ".docx".
            var extension = Path.GetExtension(savePath);
            switch (extension.ToLower())
                {

                    case ".doc":
                        value = OnSaveDoc(savePath, contents);
                        break;
                    case ".docx":
                        value = OnSaveDocx(savePath, contents);
                        break;
                    case ".txt":
                        value = OnSaveTxt(savePath, contents);
                        break;
                    case ".pdf":
                        break;
                    default:
                        value = OnSaveTxt(savePath, contents);
                        break;
                }
            OnSaved(savePath, value);
            return value;
        }


        /// <summary>
        /// 字体大小选择指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpeechToolbar_OnFontSizeSelectedCallback(object sender, RoutedPropertyChangedEventArgs<FontSize> e)
        {
            // Config keeps the whole FontSize value, while the viewer needs only its Size.
            Config.FontSize = e.NewValue;
            Document.SetFontSize(e.NewValue.Size);
        }

        /// <summary>
        /// 首次显示界面
        /// </summary>
        public void InitUI()
        {
            // The toolbar starts hidden; in this class only RefreshUI makes it visible, first when
            // the viewer reports that loading has finished.
            bookmarkListView.Visibility = Visibility.Collapsed;
            editViewer.Visibility = Visibility.Collapsed;
            documentTextViewer.Visibility = Visibility.Visible;
            toolbar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 编辑时显示界面
        /// </summary>
        private void ShowDocumentEditUI()
        {
            bookmarkListView.Visibility = Visibility.Collapsed;
            editViewer.Visibility = Visibility.Visible;
            documentTextViewer.Visibility = Visibility.Collapsed;
            toolbar.Visibility = Visibility.Collapsed;
        }

        private void OnCancelEditCallback(object sender, RoutedEventArgs e)
        {
            // Cancel throws away the editor text; the viewer keeps its previous content, and
            // RefreshUI brings back the viewer, the toolbar and the margins.
            editViewer?.ClearContent();
            RefreshUI();
        }

        private void OnApplyEditCallback(object sender, RoutedPropertyChangedEventArgs<IEnumerable<string>> e)
        {
            // The editor is emptied for the next edit; null means nothing was edited, and the page
            // goes back as on cancel.
            editViewer?.ClearContent();
            if (e.NewValue == null)
            {
                RefreshUI();
                return;
            }
            // The edited lines replace the viewer's text, and ContentChanged gets true, the same
            // value a failed save reports. InitUI hides the toolbar, and only a later RefreshUI
            // shows it again.
            Document?.UpdateContentTaskAsync(e.NewValue);
            InitUI();
            ContentChanged?.Invoke(true);
        }

        /// <summary>
        /// 书签定位命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLocationCallback(object sender, RoutedPropertyChangedEventArgs<BookmarkItemViewModel> e)
        {
            // Jumps to the line number carried in NewValue, as the list's Location event supplies
            // it.
            Speecher?.JumpToLine(e.NewValue.LineNumber);
        }

        private void OnBookmarkDelected(object sender, RoutedPropertyChangedEventArgs<BookmarkItemViewModel> e)
        {
        }

        private void GetDevicesState()
        {
            //获取蓝牙和脚踏开关状态
            var value = ServicesModule<ModuleManager>.Instance.HandleMessage("ControllerModule", "BluetoothState");
            // Only a DeviceState reply is applied, converted to the toolbar's ConnectionState; any
            // other reply leaves that indicator unchanged. The two devices are queried separately.
            if (value is DeviceState blueToothState)
            {
                toolbar.BluetoothState = (ConnectionState)blueToothState;
            }
            value = ServicesModule<ModuleManager>.Instance.HandleMessage("ControllerModule", "FootSwitchState");
            if (value is DeviceState footSwitchState)
            {
                toolbar.FootSwitchState = (ConnectionState)footSwitchState;
            }
        }

        /// <summary>
        /// Once the text viewer has content: show the toolbar and layout, place the view-position
        /// marker (the masker has its height only now), refresh the device states, and re-apply
        /// the stored bookmarks onto the rendered lines.
        /// </summary>
        private void DocumentTextViewer_OnLoadCompletedCallback(object sender, RoutedEventArgs e)
        {
            RefreshUI();
            Speecher.SetViewSignPosition(Config.ViewPosition);
            GetDevicesState();
            // GetMarks returns a new list, so the loop in UpdateBookmarks is unaffected if
            // applying a mark raises events that change the bookmark list.
            UpdateBookmarks(bookmarkListView.GetMarks());
        }

        private void RefreshUI()
        {
            bookmarkListView.Visibility = Visibility.Collapsed;
            editViewer.Visibility = Visibility.Collapsed;
            documentTextViewer.Visibility = Visibility.Visible;
            toolbar.Visibility = Visibility.Visible;
            // Same margin rule as leaving standby: header room at the top, or at the bottom in
            // Reverse mode.
            documentTextViewer.Margin = Document.DisplayMode == DocumentTransformMode.Reverse ? new Thickness(Config.DocWidth, 0, Config.DocWidth, HeaderHeight) : new Thickness(Config.DocWidth, HeaderHeight, Config.DocWidth, 0);
        }

        private void UpdateBookmarks(IEnumerable<BookmarkItemViewModel> marks)
        {
            foreach(var item in marks)
            {
                Document?.SetBookmark(item);
            }
        }

        private void DocumentTextViewer_OnPlayCompletedCallback(object sender, RoutedEventArgs e)
        {
            // The end of playback goes through the toolbar's own stop-button handler, the same
            // path as a manual stop click.
            toolbar.OnClickStopBtn(sender, e);
        }
    }
}
