/*
 * Hosts each opened document as a tab holding a SpeechViewer, and keeps a map from each FileItem's
 * hash code to its tab. It opens, replaces and removes tabs in response to document and controller
 * module events. For the selected tab it drives the teleprompter windows through observer:
 * showing, hiding, transforming and pushing content. A timer hides the menu and tab headers once
 * the mouse has been still for MouseStandbyInterval, and mouse movement brings them back. File
 * commands go either to the selected SpeechViewer or, as ModuleManager messages, to the document
 * module. Closing the window disposes the timer, closes the teleprompter windows and removes the
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Models;
using Teleprompter.Models.ViewModels;
using Teleprompter.View;
using Teleprompter.View.Interfaces;
using Teleprompter.View.Pages;
using Teleprompter.View.Components;
using Teleprompter.View.Commons;

namespace TeleprompterView
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, IFileOperatable<FileItem>
    {
        /// <summary>
        /// Milliseconds without mouse movement before the standby layout is applied. It is used as
        /// both the timer's due time and its period, so the callback repeats every 10000 ms while
        /// the mouse stays still.
        /// </summary>
        public const int MouseStandbyInterval = 10000;

        private static readonly GridLength HeaderGridRowHeightZero = new GridLength(0);
        private static readonly GridLength DefaultHeaderGridRowHeight = new GridLength(40, GridUnitType.Pixel);
        private static readonly double TabItemHeight = 36;
        /// <summary>
        /// Extra height given to the tab control in standby, on top of the window's ActualHeight.
        /// </summary>
        private static readonly double TabControlHeightOffset = 40;

        /// <summary>
        /// In standby, shifts each viewer up by one tab header's height (36 px), so the zero-height
        /// headers leave no gap above the content.
        /// </summary>
        private static readonly TranslateTransform SetUITranslateTransform = new TranslateTransform(0, -1 * TabItemHeight);
        private static readonly TranslateTransform ResetUITranslateTransform = new TranslateTransform(0, 0);

        public static readonly SolidColorBrush TabPanelBackground = new SolidColorBrush(Color.FromArgb(250, 233, 233, 233));
        public static readonly SolidColorBrush TabPanelWhiteBackground = new SolidColorBrush(Colors.White);


        private TeleprompterObserver observer;
        private MainWindowViewModel viewModel;
        private Timer mouseStandbyTimer;

        /// <summary>
        /// Keys are FileItem.GetHashCode(). A later FileItem finds an existing tab only if it
        /// produces the same hash code, and Add throws if the key is already present.
        /// </summary>
        private Dictionary<int, TabItem> loadedItems;
        /// <summary>
        /// The user's teleprompter on/off choice. It persists across tab switches, so selecting a
        /// document tab restores the windows only when this is true.
        /// </summary>
        private bool isShowTelepromWin;
        /// <summary>
        /// Last mouse position seen, so that a MouseMove at an unchanged point does not count as
        /// activity.
        /// </summary>
        private Point lastPoint;
        /// <summary>
        /// True while the standby layout is applied. ResetUILayout restores sizes only when this is
        /// set.
        /// </summary>
        private bool isFull;
        #region 构造函数

        public MainWindow()
        {
            InitializeComponent();
            observer = new TeleprompterObserver(this);
            this.Closed += OnWindowClosedCallback;
            Loaded += OnLoadedCallback;
            viewModel = new MainWindowViewModel();
            // Created stopped (due time Infinite); the first real mouse move starts it. Timer
            // callbacks run on a thread-pool thread, which is why the callback goes through
            // Dispatcher.Invoke.
            mouseStandbyTimer = new Timer(OnMouseStandbyCallback, mouseStandbyTimer, Timeout.Infinite, MouseStandbyInterval);
            // The view model can switch tabs by index; out-of-range indexes are ignored by
            // SelectedTabItemByIndex.
            viewModel.OnSwicthTabItemEvent += SelectedTabItemByIndex;
            this.DataContext = viewModel;
            ListenerEvents();
        }
        #endregion

        /// <summary>
        /// Registers the module and language listeners; RemoveListenerEvents takes off the same
        /// four handlers when the window closes.
        /// </summary>
        private void ListenerEvents()
        {
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnOpenFile")).AddListener(OnOpenFileCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnCloseFile")).AddListener(RemoveTabItem);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnSelectedTabItem")).AddListener(OnSelectedTabItemChangedCallback);
            GlobalEvents.LanguageChanged.AddListener(OnLanguageChangedCallback);
        }

        private void RemoveListenerEvents()
        {
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnOpenFile")).RemoveListener(OnOpenFileCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("DocumentModule", "OnCloseFile")).RemoveListener(RemoveTabItem);

            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnSelectedTabItem")).RemoveListener(OnSelectedTabItemChangedCallback);
            GlobalEvents.LanguageChanged.RemoveListener(OnLanguageChangedCallback);
        }

        private void OnLoadedCallback(object sender, RoutedEventArgs e)
        {
            // The title needs App.LanguageResources and App.RemainingDays, so it is filled once
            // the window has loaded.
            titleTb.Text = GetRemainingServicedaysString();
        }

        /// <summary>
        /// App's listener, added at start before this one, has already taken the new language.
        /// </summary>
        private void OnLanguageChangedCallback(string language)
        {
            titleTb.Text = GetRemainingServicedaysString();
        }

        private string GetRemainingServicedaysString()
        {
            // The localized text takes the remaining days as its {0} argument. If the resource is
            // missing, the format string is null and string.Format throws ArgumentNullException.
            return string.Format(App.LanguageResources["RemainingServicedays"]?.ToString(), App.RemainingDays);
        }

        private void OnSelectedTabItemChangedCallback(object value)
        {
            // The controller module sends a tab index.
            if (value is int index)
            {
                SelectedTabItemByIndex(index);
            }
        }

        private void OnWindowClosedCallback(object sender, EventArgs e)
        {
            // Order on close: stop the standby timer, close the teleprompter windows, then
            // unsubscribe from the module and language events.
            this.mouseStandbyTimer?.Dispose();
            this.observer?.CloseWindows();
            RemoveListenerEvents();
        }

        /// <summary>
        /// Creates the map lazily, so every caller sees a non-null dictionary.
        /// </summary>
        private Dictionary<int, TabItem> GetLoadItems()
        {
            if (loadedItems == null)
            {
                loadedItems = new Dictionary<int, TabItem>();
            }

            return loadedItems;
        }

        private void AddNewTabItem(FileItem fileItem)
        {
            var item = BuildDocumentTabItem(fileItem);
            // Dictionary.Add throws on a duplicate key, so callers check ContainsKey or remove the
            // old entry first.
            this.GetLoadItems().Add(fileItem.GetHashCode(), item);
            _tabControl.Items.Add(item);
        }

        private void OpenExistedFile(FileItem fileItem)
        {
            int hash_code = fileItem.GetHashCode();

            // An already-open file gets a new tab only when Modified is set; otherwise the
            // existing tab is just selected again.
            if (GetLoadItems().ContainsKey(hash_code))
            {
                if (fileItem.Modified)
                {
                    // The old tab is removed first, which releases its viewer and frees the key
                    // that AddNewTabItem's Add would otherwise reject.
                    RemoveTabItem(fileItem);
                    AddNewTabItem(fileItem);
                }
            }
            else
            {
                AddNewTabItem(fileItem);
            }

            SetTabControlSelectedItemByHashCode(hash_code);
        }

        private void OpenNotExistedFile(FileItem item)
        {
            // When the file is gone from disk, a dialog offers to drop it from history. Accepting
            // calls Delete, which sends RemoveHistoryItem to the document module.
            DialogFactory.OpenRemoveHostoryItemByFileNotExistDialog(item, (o) =>
            {
                this.Delete(o);
            });
        }

        /// <summary>
        /// 文件打开消息回调
        /// </summary>
        private void OnOpenFileCallback(object value)
        {
            // Called only to make sure the map exists; the return value is not needed here.
            GetLoadItems();
            if (value is FileItem fileItem)
            {
                // Existence is checked on disk at the moment of opening, using the file's full
                // path.
                if (File.Exists(fileItem.FileInfo.FullName))
                {
                    OpenExistedFile(fileItem);
                }
                else
                {
                    OpenNotExistedFile(fileItem);
                }
            }
        }

        #region Open and Remove TabItem Functions

        /// <summary>
        /// GetTabItemByHashCode throws KeyNotFoundException when no tab has the key. The catch then
        /// picks index 1 if there are at least two tabs, else index 0. For example, with three tabs
        /// the second one is selected.
        /// </summary>
        private void SetTabControlSelectedItemByHashCode(int hashCode)
        {
            try
            {
                _tabControl.SelectedItem = GetTabItemByHashCode(hashCode);
            }
            catch (Exception e)
            {
                var default_select_index = _tabControl.Items.Count > 1 ? 1 : 0;
                _tabControl.SelectedItem = _tabControl.Items[default_select_index];
            }


        }

        private TabItem GetTabItemByHashCode(int hashCode)
        {
            return GetLoadItems()[hashCode];
        }

        /// <summary>
        /// Takes object because it is also the OnCloseFile listener; a value that is not a FileItem
        /// is ignored.
        /// </summary>
        private void RemoveTabItem(object value)
        {
            if (value is FileItem fileItem)
            {
                int hash_code = fileItem.GetHashCode();
                TabItem tabItem = null;
                try
                {
                    tabItem = GetTabItemByHashCode(hash_code);

                }
                catch (Exception e)
                {
                    // A missing key leaves tabItem null, so only the dictionary removal below
                    // runs, and Dictionary.Remove of an absent key is a no-op.
                    tabItem = null;
                }

                if (tabItem != null)
                {
                    if (tabItem.Content is SpeechViewer view)
                    {
                        // The viewer is released before its tab leaves the control.
                        view?.Release();
                    }

                    _tabControl.Items.Remove(tabItem);
                }
                GetLoadItems().Remove(hash_code);

            }
        }
        #endregion


        /// <summary>
        /// The header carries the FileItem both in Tag and in its view model, so it can act on the
        /// file without a lookup.
        /// </summary>
        public TabItemHeaderComponent BuildTabItemHeader(FileItem fileItem)
        {
            var header = new TabItemHeaderComponent
            {
                MinWidth = 20,
                Tag = fileItem,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                DataContext = new TabItemHeaderComponentViewModel(fileItem)
            };

            return header;
        }

        public TabItem BuildDocumentTabItem(FileItem fileItem)
        {
            if (fileItem == null) return null;
            TabItem tabItem = new TabItem()
            {
                Tag = fileItem,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            var header = BuildTabItemHeader(fileItem);

            var view = BuildTabItemView(fileItem);
            // Dispatcher.Invoke runs the header's changed-mark update on the window's UI thread,
            // whichever thread raises ContentChanged.
            view.ContentChanged += (bool isChanged) =>
            {
                this.Dispatcher.Invoke(() => header.IsContentChanged = isChanged);
            };
            tabItem.Header = header;
            tabItem.Content = view;
            return tabItem;
        }



        private SpeechViewer BuildTabItemView(FileItem fileItem)
        {
            var view = new SpeechViewer(fileItem);
            // Every open document is subscribed, not just the selected one, so an update from any
            // of them is pushed to the teleprompter windows.
            view.Document.ContentUpdated += OnDocumentContentUpdated;
            return view;
        }

        private void OnDocumentContentUpdated(IEnumerable<string> contents)
            => UpdateTeleprompterContent(contents);


        #region Button Event

        private void OnMouseLeftButtonDownByHeader(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, which this handler's event guarantees.
            this.DragMove();
        }

        private void OnClickCloseWindowBtn(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not only this window.
            System.Windows.Application.Current.Shutdown();
        }

        private void OnClickMinWindowBtn(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle: a minimized window is restored to Normal, while a Normal or
            // Maximized window is minimized.
            switch (this.WindowState)
            {
                case WindowState.Minimized:
                    this.WindowState = WindowState.Normal;
                    break;
                case WindowState.Normal:
                    this.WindowState = WindowState.Minimized;
                    break;
                case WindowState.Maximized:
                    this.WindowState = WindowState.Minimized;
                    break;
            }
        }

        private void OnClickMaxWindowBtn(object sender, RoutedEventArgs e)
        {
            // A minimized window goes straight to Maximized; a maximized one returns to Normal.
            switch (this.WindowState)
            {
                case WindowState.Minimized:
                    this.WindowState = WindowState.Maximized;
                    break;
                case WindowState.Normal:
                    this.WindowState = WindowState.Maximized;
                    break;
                case WindowState.Maximized:
                    this.WindowState = WindowState.Normal;
                    break;
            }
        }

        private void SaveButtonsEnable(bool enable)
        {
            saveasMenuItem.IsEnabled = enable;
            saveMenuItem.IsEnabled = enable;
        }

        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Disabled first so that any selection other than a document tab leaves both Save and
            // Save As off.
            SaveButtonsEnable(false);
            if (TryFindSpeechViewerBySelectedTabItem(out var viewer))
            {
                string extension = Path.GetExtension(viewer.FileName).ToLower();
                this.observer.SetListener(viewer.documentTextViewer);
                SaveButtonsEnable(true);
                // After lower-casing, only .txt, .doc and .docx keep Save enabled; ".PDF" becomes
                // ".pdf" and disables it. Save As stays enabled for any document tab.
                if (extension == @".txt" || extension == @".doc" || extension == @".docx")
                {
                    this.saveMenuItem.IsEnabled = true;
                }
                else
                {
                    this.saveMenuItem.IsEnabled = false;
                }

                // Switching to a document tab brings back the teleprompter window only if the user
                // had it turned on; a non-document selection always hides it. The windows are
                // hidden first, so that showing them again gives them this tab's config and text.
                HidenTeleprompterWindow();
                SetTeleprompterWindowVisibility(this.isShowTelepromWin);
            }
            else
            {
                SetTeleprompterWindowVisibility(false);
            }
        }
        #endregion


        #region 主窗体显示翻转
        /// <summary>
        /// 主窗口显示模式变更
        /// </summary>
        private void PrimaryWindowDisplayMode(DocumentTransformMode mode)
        {
            // Only the selected viewer is changed; with no document tab selected nothing happens.
            if (TryFindSpeechViewerBySelectedTabItem(out var viewer))
            {
                viewer.SetTextViewDisplayMode(mode);
            }
        }

        /// <summary>
        /// 镜像主窗口
        /// </summary>
        private void OnClickMirrorPrimaryWindowBtn(object sender, RoutedEventArgs e)
        {
            // Status text shown through the view model.
            viewModel.OperationMessage = "Mirror The Primary Window";
            PrimaryWindowDisplayMode(DocumentTransformMode.Mirror);
        }
        /// <summary>
        /// 翻转主窗口
        /// </summary>
        private void OnReversePrimaryWindowBtn(object sender, RoutedEventArgs e)
        {
            viewModel.OperationMessage = "Reverse PrimaryWindow";
            PrimaryWindowDisplayMode(DocumentTransformMode.Reverse);
        }
        #endregion

        #region 提词窗体
        private void HidenTeleprompterWindow()
        {
            this.observer?.HidenWindows();
        }
        /// <summary>
        /// 设置提词窗口显示
        /// </summary>
        private void SetTeleprompterWindowVisibility(bool Visibility)
        {
            if (Visibility)
            {
                ShowTeleprompterWindow();
            }
            else
            {
                HidenTeleprompterWindow();
            }
        }
        /// <summary>
        /// 显示提词窗口
        /// </summary>
        private void ShowTeleprompterWindow()
        {
            if (TryFindSpeechViewerBySelectedTabItem(out var viewer))
            {
                // The windows are shown with the selected viewer's config and contents; with no
                // document tab selected they are left as they are.
                observer?.ShowWindows(viewer.Config, viewer.Document.Contents);
            }
        }

        /// <summary>
        /// 刷新提词窗口内容
        /// </summary>
        public void UpdateTeleprompterContent(IEnumerable<string> contents)
        {
            // Pushes the given contents whatever tab is selected.
            this.observer?.UpdateWindowsContent(contents);
        }

        /// <summary>
        /// 点击显示提词窗口
        /// </summary>
        private void OnShowTeleprompterWindowBtn(object sender, RoutedEventArgs e)
        {
            // Flips the stored choice, so TabControlSelectionChanged can reapply it later.
            isShowTelepromWin = !isShowTelepromWin;
            SetTeleprompterWindowVisibility(this.isShowTelepromWin);
        }
        /// <summary>
        /// 全屏模式显示提词窗口
        /// </summary>
        private void OnFullScreenTeleprompterWindowBtn(object sender, RoutedEventArgs e)
        {
            observer?.FullScreenWindows();
        }
        /// <summary>
        /// 镜像提词窗口
        /// </summary>
        private void OnMirrorTeleprompterWindowBtn(object sender, RoutedEventArgs e)
        {
            viewModel.OperationMessage = "Mirror the Teleprompter Window";
            observer?.Transform(DocumentTransformMode.Mirror);
        }
        /// <summary>
        /// 翻转提词窗口
        /// </summary>
        private void OnReverseTeleprompterWindowBtn(object sender, RoutedEventArgs e)
        {
            viewModel.OperationMessage = "Reverse the Teleprompter Window";
            observer?.Transform(DocumentTransformMode.Reverse);
        }

        #endregion

        #region 文件操作

        /// <summary>
        /// Returns true only when the selected item is a TabItem whose Content is a SpeechViewer;
        /// otherwise viwer stays null.
        /// </summary>
        private bool TryFindSpeechViewerBySelectedTabItem(out SpeechViewer viwer)
        {
            viwer = null;
            bool ret = false;
            if (_tabControl.SelectedItem is TabItem item)
            {
                if (item.Content is SpeechViewer v)
                {
                    viwer = v;
                    ret = viwer != null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads the FileItem from the tab's Tag, which BuildDocumentTabItem sets.
        /// </summary>
        private bool TryFindFileItemBySelectedTabItem(out FileItem fileItem)
        {
            fileItem = null;
            bool ret = false;
            if (_tabControl.SelectedItem is TabItem item)
            {
                if (item.Tag is FileItem fi)
                {
                    fileItem = fi;
                    ret = fileItem != null;
                }
            }
            return ret;
        }

        /// <summary>
        /// 编辑当前选中文件
        /// </summary>
        private void OnClickEditFileBtn(object sender, RoutedEventArgs e)
        {
            if (TryFindFileItemBySelectedTabItem(out var item))
            {
                // An unsupported extension only sets an error message. A supported one only
                // records an operation message here.
                if (!TeleprompterUtils.DocumentUtil.IsSupportEdit(item.FileInfo.Extension))
                {
                    viewModel.ErrorMessage = "file type not supported";
                    return;
                }

                viewModel.OperationMessage = "edit：" + item.FileInfo.FullName;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void OnClickSaveMenuItemBtn(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the selected content is not a SpeechViewer the cast throws, and the catch
                // below drops the exception without showing any dialog.
                string contentStr = string.Format(App.LanguageResources["IsSaveFile"]?.ToString(), ((SpeechViewer)this._tabControl.SelectedContent).FileName);

                Dictionary<string, Action<object>> vs = new Dictionary<string, Action<object>>();
                // Buttons are keyed by localized label. A missing label gives a null key, and Add
                // throws, which is caught below. The Save action starts SaveTaskAsync without the
                // dialog waiting for it.
                vs.Add(App.LanguageResources["Save"]?.ToString(), async o => await SaveTaskAsync());
                vs.Add(App.LanguageResources["Cancel"]?.ToString(), o => { });
                var window = new CommonDialog("", contentStr, vs);

                window.ShowDialog();
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// 对当前文件另存为
        /// </summary>
        public async Task<bool> OpenSaveAsDialog()
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            // A single filter entry that matches both .txt and .docx files.
            dialog.Filter = "All|*.txt;*.docx";
            bool result = false;
            // Cancelling the dialog returns false without saving.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var path = dialog.FileName;

                result = await this.SaveAsTaskAsync(path);
            }

            return result;

        }

        private async void OnClickSaveasMenuItemBtn(object sender, RoutedEventArgs e)
        {
            await OpenSaveAsDialog();
        }
        #endregion

        /// <summary>
        /// Indexes outside 0..Count-1 are ignored; with three tabs, index 3 does nothing.
        /// </summary>
        public void SelectedTabItemByIndex(int index)
        {
            if (index < 0 || index >= _tabControl.Items.Count) return;
            _tabControl.SelectedIndex = index;
        }

        private void OnClickNewConstructionBtn(object sender, RoutedEventArgs e)
        {
            this.New();
        }

        private void OnMouseStandbyCallback(object state)
        {
            // Marshals to the UI thread because Timer callbacks arrive on a thread-pool thread.
            // Standby applies only while the selected tab carries a FileItem.
            this.Dispatcher.Invoke(() =>
            {
                if (TryFindFileItemBySelectedTabItem(out var item))
                {
                    // Announces standby (true) to App listeners before the layout is hidden.
                    App.MouseStandbyEvent.Invoke(true);
                    SetUILayout();
                }
            });
        }


        private void SetUILayout()
        {
            // Hidden, not Collapsed, so the menu keeps its layout space.
            _menuGrid.Visibility = Visibility.Hidden;

            headerGridRow.Height = HeaderGridRowHeightZero;

            // Example: with an ActualHeight of 800 the tab control becomes 840, which offsets the
            // 36 px upward shift of each viewer.
            _tabControl.Height = this.ActualHeight + TabControlHeightOffset;

            foreach (TabItem item in _tabControl.Items)
            {
                item.Height = 0;

                SpeechViewer view = item.Content as SpeechViewer;
                if (view != null)
                {
                    view.RenderTransform = SetUITranslateTransform;
                }
            }

            this.isFull = true;
        }

        private void ResetUILayout()
        {
            // The menu is always shown again. The rest is restored only when a document tab is
            // selected and the standby layout had been applied.
            _menuGrid.Visibility = Visibility.Visible;

            if (TryFindFileItemBySelectedTabItem(out var item) && isFull)
            {
                headerGridRow.Height = DefaultHeaderGridRowHeight;

                // Returns the tab control to the window's current height, which also picks up any
                // change in window size.
                _tabControl.Height = this.ActualHeight;

                foreach (TabItem i in _tabControl.Items)
                {
                    i.Height = TabItemHeight;

                    FrameworkElement view = i.Content as FrameworkElement;

                    if (view != null)
                    {
                        view.RenderTransform = ResetUITranslateTransform;
                    }
                }

                this.isFull = false;
            }
        }


        private void OnMouseMoveCallback(object sender, MouseEventArgs e)
        {
            if (e.Device is MouseDevice)
            {
                Point p = e.GetPosition(this);

                // A move event at the same position neither ends standby nor restarts the
                // countdown.
                if (lastPoint.Equals(p)) return;

                lastPoint = p;

                // Announces activity (false) to App listeners.
                App.MouseStandbyEvent.Invoke(false);

                ResetUILayout();

                // Stopping and then rearming makes the 10000 ms countdown start fresh from this
                // movement.
                mouseStandbyTimer.Change(Timeout.Infinite, Timeout.Infinite);
                mouseStandbyTimer.Change(MouseStandbyInterval, MouseStandbyInterval);
            }
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Setting isFull forces ResetUILayout to recompute sizes from the new window height,
            // provided a document tab is selected.
            isFull = true;
            this.ResetUILayout();
        }
        /// <summary>
        /// 保存
        /// </summary>
        public async Task<bool> SaveTaskAsync()
        {
            bool ret = false;
            // Returns false when the selected content is not a SpeechViewer.
            if (this._tabControl.SelectedContent is SpeechViewer viewer)
            {
                ret = await viewer.SaveAsync();

            }

            return ret;
        }

        public void New()
        {
            // The title text comes from the FileNotExist resource.
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Title = App.LanguageResources["FileNotExist"]?.ToString();
            dialog.Filter = "All|*.txt;*.docx";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var file_path = dialog.FileName;
                try
                {
                    // A new .docx is an empty Word document, written by the document module; any
                    // other file is created empty and its handle closed right away, so the file
                    // exists and is not locked when the document module opens it.
                    if (Path.GetExtension(file_path).ToLower() == ".docx")
                        ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "SaveDocxFile", new DocumentSaveSetting { SavePath = file_path });
                    else
                        File.Create(file_path).Close();
                    // The new file is added to history first, then opened through the document
                    // module.
                    var fileItem = new FileItem(file_path);
                    ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "AddHistoryItem", fileItem);
                    ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "OpenFile", fileItem);
                }
                catch (Exception e)
                {
                    // Any failure while creating, registering or opening the file is reported in a
                    // message box.
                    MessageBox.Show(e.Message);
                }
            }
        }

        public bool Delete(FileItem item)
        {
            // Returns true whatever the document module does with the message.
            ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "RemoveHistoryItem", item);
            return true;
        }

        public bool Save()
        {
            // The synchronous Save and SaveAs always throw NotSupportedException; saving goes
            // through SaveTaskAsync and SaveAsTaskAsync instead.
            throw new NotSupportedException();
        }

        public bool SaveAs(string savePath)
        {
            throw new NotSupportedException();
        }

        public async Task<bool> SaveAsTaskAsync(string savePath)
        {
            bool ret = false;
            if (this._tabControl.SelectedContent is SpeechViewer viewer)
            {
                // Saves the selected viewer to the chosen path; false when no document tab is
                // selected.
                ret = await viewer.SaveAsAsync(savePath);
            }

            return ret;
        }
    }
}
