/*
 * A WPF user control that shows a document as a column of text line items and scrolls it
 * teleprompter-style during playback. UpdateContentTaskAsync applies the font, colours and width
 * from Config. It then wraps the raw lines to the measured width through DocumentLineHandler and
 * queues their replacement as TextLineItem controls on the dispatcher. Playback runs through a
 * ScrollViewSlider, whose progress and completion are re-raised as bubbling routed events, while
 * State moves between Stopped, Speeching and Paused. Most Set methods change a visual and then
 * fire a matching Action event so listeners can follow along. Config must be assigned before
 * content is loaded or the font size is set, because both paths read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Teleprompter.Models;
using Teleprompter.View.Commons;
using Teleprompter.View.Interfaces;
using Teleprompter.Models.ViewModels;

namespace Teleprompter.View.Components
{

    public partial class DocumentTextViewer : UserControl, 
        ITeleprompter<BookmarkItemViewModel>,
        ISpeechable,
        IDocumentEditable<BookmarkItemViewModel>,
        ISpeechEvent,
        ITransformable
    {
        /// <summary>
        /// Bubbling event that carries playback progress as the new value; the old value is always
        /// reported as 0.
        /// </summary>
        public static readonly RoutedEvent PlayProgressChangedEvent =
            EventManager.RegisterRoutedEvent("PlayProgressChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(DocumentTextViewer));

        public event RoutedPropertyChangedEventHandler<double> PlayProgressChanged
        {
            add { AddHandler(PlayProgressChangedEvent, value); }
            remove { RemoveHandler(PlayProgressChangedEvent, value); }
        }

        /// <summary>
        /// Raised right after each progress event with the slider's right-hand time value; it also
        /// bubbles.
        /// </summary>
        public static readonly RoutedEvent RightTimeChangedEvent =
            EventManager.RegisterRoutedEvent("RightTimeChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(DocumentTextViewer));

        public event RoutedPropertyChangedEventHandler<double> RightTimeChanged
        {
            add { AddHandler(RightTimeChangedEvent, value); }
            remove { RemoveHandler(RightTimeChangedEvent, value); }
        }

        /// <summary>
        /// Raised after the slider finishes, once the view has already been reset to Stopped.
        /// </summary>
        public static readonly RoutedEvent PlayCompletedEvent =
            EventManager.RegisterRoutedEvent("PlayCompleted", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DocumentTextViewer));

        public event RoutedEventHandler PlayCompleted
        {
            add { AddHandler(PlayCompletedEvent, value); }
            remove { RemoveHandler(PlayCompletedEvent, value); }
        }

        /// <summary>
        /// Setting this value scrolls the viewer to that vertical offset through the change
        /// callback; it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ContentVerticalValueProperty =
            DependencyProperty.Register(nameof(ContentVerticalValue),
                typeof(double),
                typeof(DocumentTextViewer),
                new PropertyMetadata(0.0, OnContentVerticalOffsetChanged));

        public double ContentVerticalValue
        {
            get => (double)GetValue(ContentVerticalValueProperty);
            set => SetValue(ContentVerticalValueProperty, value);
        }

        /// <summary>
        /// Scrolling happens only when the value changes, so setting the same offset twice does not
        /// scroll back after the user has moved the viewer.
        /// </summary>
        private static void OnContentVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DocumentTextViewer documentTextViewer)
            {
                documentTextViewer.textScrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        /// <summary>
        /// Raised about one second after a content update ends, whether or not any lines were
        /// loaded.
        /// </summary>
        public static readonly RoutedEvent LoadCompletedEvent =
            EventManager.RegisterRoutedEvent("LoadCompleted", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(DocumentTextViewer));

        public event RoutedEventHandler LoadCompleted
        {
            add { AddHandler(LoadCompletedEvent, value); }
            remove { RemoveHandler(LoadCompletedEvent, value); }
        }

        /// <summary>
        /// Raised when a line's bookmark checkbox changes; old and new value are the same bookmark
        /// object.
        /// </summary>
        public static readonly RoutedEvent BookmarkCheckedEvent = 
            EventManager.RegisterRoutedEvent("BookmarkChecked",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<BookmarkItemViewModel>), typeof(DocumentTextViewer));
         
        public event RoutedPropertyChangedEventHandler<BookmarkItemViewModel> BookmarkChecked
        {
            add { AddHandler(BookmarkCheckedEvent, value); }
            remove { RemoveHandler(BookmarkCheckedEvent, value); }
        }

        /// <summary>
        /// The distance the slider can travel, taken from the viewer's scrollable height; it is 0
        /// before the template part exists.
        /// </summary>
        public double TotalSlideDistance => textScrollViewer?.ScrollableHeight ?? 0;

        public double DocumentBorderHeight => textScrollViewer?.ActualHeight ?? 0;

        public DocumentTransformMode DisplayMode { get; private set; }

        public event Action<IEnumerable<string>> ContentUpdated;

        private const string ZH_CN = "zh-CN";

        public struct DocumentTextParams
        {
            public double pixelsPerDip;
            public string fontFamily;
            public double fontSize;
        }

        /// <summary>
        /// 0 when idle and -1 while HandleTextContents is wrapping lines; a call made while it is
        /// -1 returns null.
        /// </summary>
        private int handleState = 0;

        /// <summary>
        /// 0 when idle and 1 while an update runs. Besides blocking overlapping updates, it stops
        /// the SetFontSize → Refresh → UpdateContentTaskAsync loop from recursing.
        /// </summary>
        private int isUpdating = 0;

        /// <summary>
        /// Width factor for one character outside zh-CN, used in GetLineMaxFontCount.
        /// </summary>
        const double LanguageFontScale = 0.45;

        public readonly Thickness DefaultLineSpacing = new Thickness(0, 0, 0, 0);

        public readonly int ScrollInterval = 3;

        public event Action<double> OnStartSpeech;

        public event Action<int> OnJumpToLine;

        public event Action<int> OnSkipToLine;

        public event Action OnPauseSpeech;

        public event Action OnStopSpeech;

        public event Action<double> OnViewSignHeightChanged;

        public event Action<double> OnViewSignPositionChanged;

        public event Action<double> OnSpeechSpeedChanged;

        public event Action<SpeechState> OnSpeechStateChanged;

        public event Action OnReset;

        public event Action<double> OnResumeSpeech;

        public event Action<Color> OnFontColorChanged;

        public event Action<double> OnFontSizeChanged;

        public event Action<Color> OnDocumentColorChanged;

        public event Action<double> OnLineSpacingChanged;

        public event Action<double> OnDocumentWidthSpacingChanged;

        public FileConfigInfo Config { get; set; }

        public FileItem FileItem { get; set; }

        private SpeechState state;

        /// <summary>
        /// The setter fires OnSpeechStateChanged only on a real change, so repeated Reset calls
        /// stay silent.
        /// </summary>
        public SpeechState State
        {
            get => state;
            private set
            {
                if (state == value)
                {
                    return;
                }
                state = value;

                OnSpeechStateChanged?.Invoke(state);
            }
        }

        private double speechSpeed;

        /// <summary>
        /// Forwarded to the slider immediately, so a change during playback takes effect without a
        /// restart; equal values are ignored and raise no event.
        /// </summary>
        public double SpeechSpeed
        {
            get => speechSpeed;
            set
            {
                if (speechSpeed == value)
                {
                    return;
                }

                speechSpeed = value;

                if (scrollViewSlider != null)
                {
                    scrollViewSlider.SlideSpeed = speechSpeed;
                }

                OnSpeechSpeedChanged?.Invoke(speechSpeed);
            }
        }

        public IEnumerable<string> Contents { get; set; }

        /// <summary>
        /// Points to the XAML _scaleTransform after Init; Transform flips the document by changing
        /// its scales.
        /// </summary>
        public ScaleTransform Transfrom { get; set; }

        private ScrollViewSlider<TextLineItem> scrollViewSlider;

        public DocumentTextViewer()
        {
            InitializeComponent();
            Init();
        }

        public void Release()
        {
            StopSpeech();
        }

        /// <summary>
        /// Init must run after InitializeComponent, since the slider needs the items control and
        /// scroll viewer from the XAML.
        /// </summary>
        private void Init()
        {
            Transfrom = _scaleTransform;

            scrollViewSlider = new DispatcherTimerSlider<TextLineItem>(ScrollInterval)
            {
                Control = textItemsControl,
                Viewer = textScrollViewer
            };

            scrollViewSlider.SlideCompleted += DispatcherTimerSlider_SlideCompleted;
            scrollViewSlider.ProgressChanged += DispatcherTimerSlider_ProgressChanged;

        }

        private void DispatcherTimerSlider_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnPlayProgressChangedRaiseEvents(e.Progress, e.RightTime);
        }

        private void DispatcherTimerSlider_SlideCompleted(object sender, System.EventArgs e)
        {
            OnAnimationCompletedRaiseEvent();
        }

        public void SetDocumentBackgroundColor(Color color)
        {
            docBorder.Background = new SolidColorBrush(color);

            OnDocumentColorChanged?.Invoke(color);
        }

        public void SetDocumentBackgroundColor(TeleprompterColor color)
        {
            SetDocumentBackgroundColor(color.Convert());
        }

        public void SetFontColor(Color color)
        {
            textItemsControl.Foreground = new SolidColorBrush(color);

            OnFontColorChanged?.Invoke(color);
        }

        /// <summary>
        /// Refresh reloads Contents, and inside that reload the size is set again from
        /// Config.FontSize. The nested Refresh then returns at once because isUpdating is already
        /// 1. The marker height follows the font size.
        /// </summary>
        public void SetFontSize(double fontSize)
        {
            textItemsControl.FontSize = fontSize;

            Refresh();

            OnFontSizeChanged?.Invoke(fontSize);

            SetViewSignHeight(fontSize);
        }

        public void SetFontColor(TeleprompterColor color)
        {
            SetFontColor(color.Convert());
        }

        public bool TryFindTextLienItemByLineNumber(int number, out TextLineItem item)
        {
            item = null;
            return false;
        }

        /// <summary>
        /// Runs on the dispatcher later, so the items are rebuilt after the caller returns. The
        /// view models are enumerated there lazily, and line spacing is reapplied because fresh
        /// items carry no margin.
        /// </summary>
        private void OnRefreshedContentCallback(IEnumerable<TextLineItemViewModel> itemViewModles)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                textItemsControl.Items.Clear();

                foreach (var viewModel in itemViewModles)
                {
                    var textLineItem = new TextLineItem(viewModel, OnBookmarkCheckedChanged);
                    textItemsControl.Items.Add(textLineItem);
                }

                SetLineSpacing(Config.LineSpace);

                OnLoadCompleted();
            }));
        }

        /// <summary>
        /// Passed into each TextLineItem as its callback, turning a checkbox change into the routed
        /// BookmarkChecked event.
        /// </summary>
        private void OnBookmarkCheckedChanged(bool isChecked, BookmarkItemViewModel item)
        {
            var args = new RoutedPropertyChangedEventArgs<BookmarkItemViewModel>(item, item, BookmarkCheckedEvent);
            RaiseEvent(args);
        }

        private void OnPlayProgressChangedRaiseEvents(double progress, double rightTime)
        {
            var args = new RoutedPropertyChangedEventArgs<double>(0, progress, PlayProgressChangedEvent);
            RaiseEvent(args);

            var leftTimeArgs = new RoutedPropertyChangedEventArgs<double>(0, rightTime, RightTimeChangedEvent);
            RaiseEvent(leftTimeArgs);
        }

        /// <summary>
        /// Stops the slider before resetting it; Reset alone neither stops it nor raises
        /// OnStopSpeech.
        /// </summary>
        public void Close()
        {
            scrollViewSlider?.StopSlide();
            Reset();
        }

        /// <summary>
        /// Reset runs before the event, so handlers of PlayCompleted already see State as Stopped
        /// and the mask hidden.
        /// </summary>
        private void OnAnimationCompletedRaiseEvent()
        {
            Reset();

            var args = new RoutedEventArgs(PlayCompletedEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Hides the mask and sets Stopped without scrolling; StartSpeech scrolls to the top
        /// separately.
        /// </summary>
        public void Reset()
        {
            scrollViewSlider.Reset();
            State = SpeechState.Stopped;
            maskBorder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Example: with a content width of 600 and a font size of 20, zh-CN gives 600/20 = 30
        /// characters per line. Other languages give 600/(20*0.45) = 66.67, truncated to 66.
        /// </summary>
        public int GetLineMaxFontCount()
        {
            var fontCount = TeleprompterView.App.Language.Equals(ZH_CN) ? Config.FontSize.Size : 
                                                                           Config.FontSize.Size * LanguageFontScale;
            return (int)(GetTextLineContentMaxWidth() / fontCount);
        }

        /// <summary>
        /// Lazy and zero-based, so each enumeration restarts numbering at 0; line indexes match
        /// positions in textItemsControl.Items, which SetBookmark relies on.
        /// </summary>
        public static IEnumerable<TextLineItemViewModel> ContentsToItems(IEnumerable<string> contents)
        {
            int index = 0;

            foreach (var line in contents)
            {
                yield return new TextLineItemViewModel(index++, line);
            }
        }

        /// <summary>
        /// Example: ActualWidth 900, margins 10 and 10, padding 5 and 5 give 900 − 20 − 10 − 100 =
        /// 770. The width is 0 before layout, which makes the result negative.
        /// </summary>
        private double GetTextLineContentMaxWidth()
        {
            return textScrollViewer.ActualWidth
                        - textScrollViewer.Margin.Left - textScrollViewer.Margin.Right
                        - textScrollViewer.Padding.Left - textScrollViewer.Padding.Right - 100;
        }

        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            textScrollViewer?.ScrollToVerticalOffset(e.VerticalOffset);
        }

        /// <summary>
        /// The size comes from Config rather than the control, so wrapping measures with the
        /// configured size even if the control's FontSize differs.
        /// </summary>
        private (string name, double size, double dpi) GetDocumentTextParams()
        {
            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            var fontSize = Config.FontSize.Size;

            var fontFamily = FontFamily.Source;

            return (fontFamily, fontSize, dpi);
        }

        /// <summary>
        /// Returns null when a wrap is already running; the caller then treats the update as
        /// producing nothing and raises LoadCompleted without changing the lines.
        /// </summary>
        private async Task<IEnumerable<string>> HandleTextContents(IEnumerable<string> source)
        {
            IEnumerable<string> contents = null;

            if (handleState == 0)
            {
                _ = System.Threading.Interlocked.Exchange(ref handleState, -1);

                var (name, size, dpi) = GetDocumentTextParams();

                var contentMaxWidth = GetTextLineContentMaxWidth();

                var lang = TeleprompterView.App.Language.Equals(ZH_CN) ? TextLanguage.zh_CN : TextLanguage.US;

                var handler = new DocumentLineHandler(dpi, name, size, contentMaxWidth, lang);
                contents = await handler?.HandleTaskAsync(source);

                _ = System.Threading.Interlocked.Exchange(ref handleState, 0);
            }

            return contents;
        }

        /// <summary>
        /// Passes docMasker's current Y position along with the line number, so the slider can
        /// align that line with the marker.
        /// </summary>
        public void JumpToLine(int lineNumber)
        {
            var totalHeight = docMasker.GetViewYPosition();

            scrollViewSlider?.ScrollToVerticalLine(lineNumber, totalHeight);

            OnJumpToLine?.Invoke(lineNumber);
        }
        /// <summary>
        /// Marshals to the dispatcher so callers on other threads can use it; the OnSkipToLine
        /// event is therefore raised on the UI thread.
        /// </summary>
        public async void SkipToLine(int number)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                scrollViewSlider?.SkipToVerticalLine(number);

                OnSkipToLine?.Invoke(number);
            });
        }

        private void StartDispatcherTimer()
        {
            scrollViewSlider.StartSlide(SpeechSpeed);

            State = SpeechState.Speeching;
        }

        /// <summary>
        /// Acts as a toggle: Speeching pauses, Paused resumes through StartDispatcherTimer, and
        /// Stopped is left alone.
        /// </summary>
        private void PauseDispatcherTimer()
        {
            switch (State)
            {
                case SpeechState.Speeching:

                    scrollViewSlider?.PauseSlide();

                    State = SpeechState.Paused;
                    break;
                case SpeechState.Paused:
                    StartDispatcherTimer();
                    break;
                case SpeechState.Stopped:
                    break;
                default:
                    break;
            }
        }

        private void StopDispatcherTimer()
        {
            scrollViewSlider?.StopSlide();
        }

        public void StartSpeech() => StartSpeech(SpeechSpeed);
        /// <summary>
        /// From Paused this resumes in place. From any other state it restarts at offset 0, and the
        /// mask is shown again because Reset hides it. OnStartSpeech fires only if the state ends
        /// as Speeching.
        /// </summary>
        public void StartSpeech(double speed)
        {
            SpeechSpeed = speed;

            maskBorder.Visibility = Visibility.Visible;

            if (State == SpeechState.Paused)
            {
                PauseSpeech();
            }
            else
            {
                textScrollViewer.ScrollToVerticalOffset(0);

                Reset();

                maskBorder.Visibility = Visibility.Visible;

                StartDispatcherTimer();
            }

            if (State == SpeechState.Speeching)
            {
                OnStartSpeech?.Invoke(SpeechSpeed);
            }
        }

        /// <summary>
        /// Because the underlying call toggles, calling this while paused resumes playback, and
        /// OnPauseSpeech is not raised in that case.
        /// </summary>
        public void PauseSpeech()
        {
            PauseDispatcherTimer();

            if (State == SpeechState.Paused)
            {
                OnPauseSpeech?.Invoke();
            }
        }

        public void StopSpeech()
        {
            StopDispatcherTimer();
            Reset();

            OnStopSpeech?.Invoke();
        }

        /// <summary>
        /// Stop sets State to Stopped, so the following StartSpeech takes the restart branch and
        /// playback begins again from the top rather than where it was.
        /// </summary>
        public void ResumeSpeech()
        {
            StopSpeech();
            StartSpeech(SpeechSpeed);
        }

        public void ResumeSpeech(double speed)
        {
            StopSpeech();
            StartSpeech(speed);
        }

        public void SetLineSpacing(double lineSpacing)
        {
            // Only the bottom margin carries the spacing. It applies to the items present now;
            // a load applies Config.LineSpace to the lines it adds.
            var thickness = new Thickness(0, 0, 0, lineSpacing);

            foreach (TextLineItem item in textItemsControl.Items)
            {
                item.Margin = thickness;
            }

            OnLineSpacingChanged?.Invoke(lineSpacing);
        }

        /// <summary>
        /// Changes only the control's left and right margins and keeps top and bottom. Line
        /// wrapping is not redone here, so existing lines keep their current breaks until the next
        /// update.
        /// </summary>
        public void SetDocumentWidthSpacing(double widthSpacing)
        {
            Margin = new Thickness(widthSpacing, Margin.Top, widthSpacing, Margin.Bottom);

            OnDocumentWidthSpacingChanged?.Invoke(widthSpacing);

        }

        /// <summary>
        /// Out-of-range line numbers, including negatives, are ignored. Any exception while
        /// assigning is swallowed, so a bad bookmark never stops the caller.
        /// </summary>
        public void SetBookmark(BookmarkItemViewModel bookmark)
        {
            var lineNumber = bookmark.LineNumber;

            if (lineNumber < 0 || (textItemsControl.Items.Count <= lineNumber))
            {
                return;
            }

            try
            {
                if (textItemsControl.Items[lineNumber] is TextLineItem textLineItem)
                {
                    if (textLineItem.DataContext is TextLineItemViewModel viewModel)
                    {
                        viewModel.Bookmark = bookmark;
                    }
                }
            }
            catch (Exception)
            { }
        }

        public void UpdateContent(IEnumerable<string> contents)
        {
            
        }

        /// <summary>
        /// Async void that waits one second before raising a full progress of 1 with a right time
        /// of 0, followed by LoadCompleted.
        /// </summary>
        private async void OnLoadCompleted()
        {
            await Task.Delay(1000);

            OnPlayProgressChangedRaiseEvents(1, 0);

           var args = new RoutedEventArgs(LoadCompletedEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Overlapping calls return at once while isUpdating is 1, so the second content set is
        /// dropped rather than queued. Any speech in progress is stopped first.
        /// </summary>
        public async Task UpdateContentTaskAsync(IEnumerable<string> contents)
        {
            if (isUpdating == 0)
            {
                _ = System.Threading.Interlocked.Exchange(ref isUpdating, 1);

                Contents = contents;

                StopSpeech();

                SetFontSize(Config.FontSize.Size);
                SetFontColor(Config.FontColor);
                SetDocumentBackgroundColor(Config.BackgroundColor);
                SetDocumentWidthSpacing(Config.DocWidth);

                bool refreshed = false;
                if (contents != null && contents.Any())
                {
                    // Lines are rewrapped to the current width and font, so the resulting count
                    // can differ from the input count.
                    var newContents = await HandleTextContents(contents);

                    if (newContents != null && newContents.Any())
                    {
                        var itemViewModles = ContentsToItems(newContents);

                        OnRefreshedContentCallback(itemViewModles);
                        refreshed = true;

                        // Listeners get the wrapped lines, which can differ from the Contents
                        // stored above.
                        ContentUpdated?.Invoke(newContents);
                    }
                }

                // Raised here only when the contents are empty or processing produced nothing, so
                // listeners always get LoadCompleted once after an update; when lines were loaded,
                // the queued callback raises it after adding them.
                if (!refreshed)
                    Dispatcher.Invoke(new Action(OnLoadCompleted));

                _ = System.Threading.Interlocked.Exchange(ref isUpdating, 0);
            }
        }

        public void SetViewSignHeight(double height)
        {
            docMasker.SetViewHeight(height);

            OnViewSignHeightChanged?.Invoke(height);
        }

        public void SetViewSignPosition(double posScale)
        {
            docMasker.SetViewSignPosition(posScale);

            OnViewSignPositionChanged?.Invoke(posScale);
        }


        /// <summary>
        /// Toggles: asking for the current mode returns to Normal. For example, Mirror twice gives
        /// Normal, and Reverse then Mirror gives Mirror. Reverse flips horizontally; Mirror flips
        /// vertically.
        /// </summary>
        public void Transform(DocumentTransformMode mode)
        {
            DisplayMode = (DisplayMode == mode) ? DocumentTransformMode.Normal : mode;

            switch (DisplayMode)
            {
                case DocumentTransformMode.Reverse:
                    {
                        Transfrom.ScaleY = 1;
                        Transfrom.ScaleX = -1;
                    }
                    break;
                case DocumentTransformMode.Mirror:
                    {
                        Transfrom.ScaleY = -1;
                        Transfrom.ScaleX = 1;
                    }
                    break;
                case DocumentTransformMode.Normal:
                default:
                    {
                        Transfrom.ScaleY = Transfrom.ScaleX = 1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Not awaited, so it returns before the reload ends; during an update already in progress
        /// it does nothing.
        /// </summary>
        public void Refresh()
        {
            UpdateContentTaskAsync(Contents);
        }

        /// <summary>
        /// Removes the line controls only; Contents stays set, so a later Refresh restores them.
        /// </summary>
        public void Clear()
        {
            textItemsControl.Items.Clear();
        }
    }
}
