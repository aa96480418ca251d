/*
 * Implements a teleprompter toolbar that turns clicks and other control changes into bubbling
 * routed events for an ancestor to handle. It also mirrors playback and device state that arrive
 * through the "ControllerModule" events of the module manager. The constructor subscribes eight
 * module listeners and Release removes them, so every toolbar must be released before it is
 * discarded. Module callbacks are queued onto the dispatcher and mostly replay the same click
 * handlers a user triggers, so the button swaps and raised events are identical either way. IsEdit
 * blocks most playback, color, bookmark and font size actions, and two connection-state properties
 * drive three-state toggle buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Models;
using Teleprompter.View.Commons;

namespace Teleprompter.View.Components
{
    /// <summary>
    /// SpeechToolbar.xaml 的交互逻辑
    /// </summary>
    public partial class SpeechToolbar
    {
        /// <summary>
        /// Defaults to false. While true, the play, pause, stop, bookmark, color and font size
        /// handlers return without raising anything. The edit button and the line spacing, view
        /// position, width and play speed relays are not gated by it.
        /// </summary>
        public static readonly DependencyProperty IsEditProperty = DependencyProperty.Register("IsEdit", typeof(bool), typeof(SpeechToolbar), new PropertyMetadata(false));

        /// <summary>
        /// Every toolbar event uses Bubble routing, so it travels from the toolbar up through its
        /// ancestors and a containing view can handle it without a direct reference. The two color
        /// events carry the RoutedPropertyChangedEventArgs&lt;Color&gt; that
        /// OnSelectedColorCallback receives.
        /// </summary>
        public static readonly RoutedEvent FontColorSelectedEvent = EventManager.RegisterRoutedEvent("FontColorSelected", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(SpeechToolbar));


        public static readonly RoutedEvent DocumentColorSelectedEvent = EventManager.RegisterRoutedEvent("DocumentColorSelected", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(SpeechToolbar));

        public static readonly RoutedEvent BookmarkClickedEvent = EventManager.RegisterRoutedEvent("BookmarkClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpeechToolbar));

        public static readonly RoutedEvent PlayClickedEvent = EventManager.RegisterRoutedEvent("PlayClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpeechToolbar));

        public static readonly RoutedEvent PauseClickedEvent = EventManager.RegisterRoutedEvent("PauseClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpeechToolbar));

        public static readonly RoutedEvent StopClickedEvent = EventManager.RegisterRoutedEvent("StopClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpeechToolbar));

        public static readonly RoutedEvent EditClickedEvent = EventManager.RegisterRoutedEvent("EditClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpeechToolbar));

        /// <summary>
        /// Raised with a FontSize whose old and new values are both the newly selected item, so
        /// handlers can only rely on NewValue.
        /// </summary>
        public static readonly RoutedEvent FontSizeSelectedEvent = EventManager.RegisterRoutedEvent("FontSizeSelected", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<FontSize>), typeof(SpeechToolbar));

        /// <summary>
        /// This and the other three double events pass on the args from their source controls
        /// unchanged, with only RoutedEvent swapped.
        /// </summary>
        public static readonly RoutedEvent LineSpacingChangedEvent = EventManager.RegisterRoutedEvent("LineSpacingChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SpeechToolbar));

        public static readonly RoutedEvent PlaySpeedChangedEvent = EventManager.RegisterRoutedEvent("PlaySpeedChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SpeechToolbar));

        public static readonly RoutedEvent ViewPositionChangedEvent = EventManager.RegisterRoutedEvent("ViewPositionChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SpeechToolbar));

        public static readonly RoutedEvent DocumentWidthSpacingChangedEvent = EventManager.RegisterRoutedEvent("DocumentWidthSpacingChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SpeechToolbar));

        /// <summary>
        /// The default is None and change callbacks run only when the value actually changes, so
        /// the toggle keeps its initial look until some other state is set.
        /// </summary>
        public static readonly DependencyProperty BluetoothStateProperty = DependencyProperty.Register("BluetoothState", typeof(ConnectionState), typeof(SpeechToolbar), new PropertyMetadata(ConnectionState.None, SpeechToolbar.OnBluetoothStatePropertyChangedCallback));

        public static readonly DependencyProperty FootSwitchStateProperty = DependencyProperty.Register("FootSwitchState", typeof(ConnectionState), typeof(SpeechToolbar), new PropertyMetadata(ConnectionState.None, SpeechToolbar.OnFootSwitchStatePropertyChangedCallback));

        /// <summary>
        /// This is the CLR wrapper only; bindings and styles go through IsEditProperty directly, so
        /// logic added here would be bypassed.
        /// </summary>
        public bool IsEdit
        {
            get
            {
                return (bool)GetValue(IsEditProperty);
            }
            set
            {
                SetValue(IsEditProperty, value);
            }
        }

        /// <summary>
        /// Each event accessor forwards to AddHandler and RemoveHandler with the matching routed
        /// event, so subscribing here is the same as attaching a handler for that routed event on
        /// the toolbar itself.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Color> FontColorSelected
        {
            add
            {
                this.AddHandler(SpeechToolbar.FontColorSelectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.FontColorSelectedEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<Color> DocumentColorSelected
        {
            add
            {
                this.AddHandler(SpeechToolbar.DocumentColorSelectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.DocumentColorSelectedEvent, value);
            }
        }

        public event RoutedEventHandler BookmarkClicked
        {
            add
            {
                this.AddHandler(SpeechToolbar.BookmarkClickedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.BookmarkClickedEvent, value);
            }
        }

        public event RoutedEventHandler PlayClicked
        {
            add
            {
                this.AddHandler(SpeechToolbar.PlayClickedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.PlayClickedEvent, value);
            }
        }

        public event RoutedEventHandler PauseClicked
        {
            add
            {
                this.AddHandler(SpeechToolbar.PauseClickedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.PauseClickedEvent, value);
            }
        }

        public event RoutedEventHandler StopClicked
        {
            add
            {
                this.AddHandler(SpeechToolbar.StopClickedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.StopClickedEvent, value);
            }
        }

        public event RoutedEventHandler EditClicked
        {
            add
            {
                this.AddHandler(SpeechToolbar.EditClickedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.EditClickedEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<FontSize> FontSizeSelected
        {
            add
            {
                this.AddHandler(SpeechToolbar.FontSizeSelectedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.FontSizeSelectedEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<double> LineSpacingChanged
        {
            add
            {
                this.AddHandler(SpeechToolbar.LineSpacingChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.LineSpacingChangedEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<double> PlaySpeedChanged
        {
            add
            {
                this.AddHandler(SpeechToolbar.PlaySpeedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.PlaySpeedChangedEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ViewPositionChanged
        {
            add
            {
                this.AddHandler(SpeechToolbar.ViewPositionChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.ViewPositionChangedEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<double> DocumentWidthSpacingChanged
        {
            add
            {
                this.AddHandler(SpeechToolbar.DocumentWidthSpacingChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpeechToolbar.DocumentWidthSpacingChangedEvent, value);
            }
        }

        /// <summary>
        /// Setting this, either from code or from ControllerModule_OnBluetoothStateChangedCallback,
        /// updates bluetoothToggleButton through OnBluetoothStatePropertyChangedCallback.
        /// </summary>
        public ConnectionState BluetoothState
        {
            get 
            {
                return (ConnectionState)GetValue(BluetoothStateProperty);
            }
            set 
            {
                SetValue(BluetoothStateProperty, value); 
            }
        }

        /// <summary>
        /// Maps the three ConnectionState values onto the toggle: None sets IsChecked to null
        /// (indeterminate), Connected sets it to true and Disconnected sets it to false. Any other
        /// value leaves the toggle as it is.
        /// </summary>
        private static void OnBluetoothStatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var speechToolbar = d as SpeechToolbar;
            if (speechToolbar == null)
            {
                return;
            }
            var newValue = e.NewValue;
            // NewValue is typed object; this check guards the unboxing cast in the switch below.
            if (!(newValue is ConnectionState))
            {
                return;
            }
            switch ((ConnectionState)newValue)
            {
                case ConnectionState.None:
                    {
                        speechToolbar.bluetoothToggleButton.IsChecked = null;
                    }
                    break;
                case ConnectionState.Connected:
                    {
                        speechToolbar.bluetoothToggleButton.IsChecked = true;
                    }
                    break;
                case ConnectionState.Disconnected:
                    {
                        speechToolbar.bluetoothToggleButton.IsChecked = false;
                    }
                    break;
            }
        }

        public ConnectionState FootSwitchState
        {
            get
            {
                return (ConnectionState)GetValue(FootSwitchStateProperty);
            }
            set 
            {
                SetValue(FootSwitchStateProperty, value);
            }
        }

        /// <summary>
        /// Uses the same three-way mapping as the Bluetooth callback, applied to
        /// footerSwitchToggleButton.
        /// </summary>
        private static void OnFootSwitchStatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var speechToolbar = d as SpeechToolbar;
            if(speechToolbar == null)
            {
                return;
            }
            var newValue = e.NewValue;
            if(!(newValue is ConnectionState))
            {
                return;
            }
            switch((ConnectionState)newValue)
            {
                case ConnectionState.None:
                    {
                        speechToolbar.footerSwitchToggleButton.IsChecked = null;
                    }
                    break;
                case ConnectionState.Connected:
                    {
                        speechToolbar.footerSwitchToggleButton.IsChecked = true;
                    }
                    break;
                case ConnectionState.Disconnected:
                    {
                        speechToolbar.footerSwitchToggleButton.IsChecked = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Subscribes to the module events right after building the visual tree, so the toolbar
        /// reacts to controller commands from construction on. Each instance must later be paired
        /// with a call to Release.
        /// </summary>
        public SpeechToolbar()
        {
            InitializeComponent();

            ListenerControllerModuleEvents();
        }


        /// <summary>
        /// Removes the same eight listeners the constructor added. Without it, the module events
        /// keep delegates bound to this instance, and its callbacks go on being queued whenever
        /// those events fire.
        /// </summary>
        public void Release()
        {
            RemoveControllerModuleEvents();
        }

        /// <summary>
        /// Each event is looked up by module name and event name and cast to
        /// FrameworkEvent&lt;object&gt;, so every payload arrives as object and is type-checked in
        /// its callback. Names and method groups here must match RemoveControllerModuleEvents
        /// exactly, because removal relies on equal delegates built from the same method on the
        /// same instance.
        /// </summary>
        private void ListenerControllerModuleEvents()
        {
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnPlayStateChanged")).AddListener(ControllerModule_OnPlayStateChangedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnBluetoothStateChanged")).AddListener(ControllerModule_OnBluetoothStateChangedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnFootSwitchStateChanged")).AddListener(ControllerModule_OnFootSwitchStateChangedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnPlay")).AddListener(ControllerModule_OnPlayCallabck);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnPause")).AddListener(ControllerModule_OnPauseCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnStop")).AddListener(ControllerModule_OnStopCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnSetPlaySpeed")).AddListener(ControllerModule_OnSetPlaySpeedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnRestart")).AddListener(ControllerModule_OnRestartCallback);
        }

        /// <summary>
        /// Translates a PlayerState payload into the matching toolbar action. A payload that is not
        /// a PlayerState is ignored, and so is any state without a case.
        /// </summary>
        private void ControllerModule_OnPlayStateChangedCallback(object value)
        {
            // BeginInvoke queues the work on the toolbar's dispatcher and returns at once. UI
            // elements are therefore touched only on that thread, whichever thread raised the
            // module event, and the payload is inspected only when the queued work runs.
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                if (value is PlayerState)
                {
                    var playerState = (PlayerState)value;
                    switch (playerState)
                    {
                        // PlayerState.Stop is treated as a stop, so the toolbar goes back to
                        // showing the play button.
                        case PlayerState.Stop:
                            // The nested callbacks queue their own dispatcher work, so the button
                            // swap happens in a later dispatcher pass than this one.
                            ControllerModule_OnStopCallback(value);
                            break;
                        case PlayerState.Playing:
                            // Playing forwards the view model's SpeechSpeed, a double, because
                            // ControllerModule_OnPlayCallabck acts only on double payloads.
                            // Without a view model the play state is not reflected.
                            if (!TrgGetDataSource(out Teleprompter.Models.ViewModels.SpeechToolbarViewModel viewModel))
                            {
                                break;
                            }
                            ControllerModule_OnPlayCallabck(viewModel.SpeechSpeed);
                            break;
                        case PlayerState.Pause:
                            ControllerModule_OnPauseCallback(value);
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// Mirrors ListenerControllerModuleEvents; keep both lists to the same set of events when
        /// adding or removing one.
        /// </summary>
        private void RemoveControllerModuleEvents()
        {
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnPlayStateChanged")).RemoveListener(ControllerModule_OnPlayStateChangedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnBluetoothStateChanged")).RemoveListener(ControllerModule_OnBluetoothStateChangedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnFootSwitchStateChanged")).RemoveListener(ControllerModule_OnFootSwitchStateChangedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnPlay")).RemoveListener(ControllerModule_OnPlayCallabck);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnPause")).RemoveListener(ControllerModule_OnPauseCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnStop")).RemoveListener(ControllerModule_OnStopCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnSetPlaySpeed")).RemoveListener(ControllerModule_OnSetPlaySpeedCallback);
            ((FrameworkEvent<object>)ServicesModule<ModuleManager>.Instance.Event("ControllerModule", "OnRestart")).RemoveListener(ControllerModule_OnRestartCallback);
        }

        /// <summary>
        /// Restart is a stop followed by a play, in that order. StopClicked handlers therefore run
        /// before PlayClicked handlers, and the buttons end up showing pause. Unlike the other
        /// playback callbacks it does not check IsVisible, but IsEdit still turns both calls into
        /// no-ops.
        /// </summary>
        private void ControllerModule_OnRestartCallback(object value)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            { 
                OnClickStopBtn(this, new RoutedEventArgs());
                OnClickPlayBtn(this, new RoutedEventArgs());
            })); 
        }

        private Teleprompter.Models.ViewModels.SpeechToolbarViewModel currentViewModel;
        /// <summary>
        /// Returns true with currentViewModel when that field holds a value. Otherwise it falls
        /// back to DataContext and returns false when DataContext is not a SpeechToolbarViewModel,
        /// including when it is null.
        /// </summary>
        private bool TrgGetDataSource(out Teleprompter.Models.ViewModels.SpeechToolbarViewModel viewModel)
        {
            bool suc = false;
            viewModel = null;
            if (currentViewModel == null)
            {
                if (this.DataContext is Teleprompter.Models.ViewModels.SpeechToolbarViewModel speechViewModel)
                {
                    viewModel = speechViewModel;
                    suc = viewModel != null;
                }
            }
            else
            {
                viewModel = currentViewModel;
                suc = true;
            }
            return suc;
        }

        /// <summary>
        /// Treats the payload as an increment added to the current SpeechSpeed, not as an absolute
        /// speed. A hidden toolbar, a non-double payload or a missing view model leaves the speed
        /// unchanged.
        /// </summary>
        private void ControllerModule_OnSetPlaySpeedCallback(object value)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (!this.IsVisible)
                {
                    return;
                }
                if (value is double)
                {
                    var speedIncrement = (double)value;
                    if (TrgGetDataSource(out Teleprompter.Models.ViewModels.SpeechToolbarViewModel viewModel))
                    {
                        // The result is clamped to the range (0, 3.5]. For example, 1.0 + 0.5
                        // gives 1.5; 3.2 + 0.5 gives 3.7, which becomes 3.5; and 0.1 - 0.2 gives
                        // -0.1, which becomes 0.01, as does an exact 0.
                        var speechSpeed = viewModel.SpeechSpeed + speedIncrement;
                        if (speechSpeed <= 0)
                        {
                            speechSpeed = 0.01;
                        }
                        if (speechSpeed >= 3.5)
                        {
                            speechSpeed = 3.5;
                        }
                        viewModel.SpeechSpeed = speechSpeed;
                    }
                }
            })); 
        }

        /// <summary>
        /// A hidden toolbar ignores controller stop commands. A visible one runs the same path as
        /// clicking the stop button, including its IsEdit check.
        /// </summary>
        private void ControllerModule_OnStopCallback(object value)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (!this.IsVisible)
                {
                    return;
                }
                OnClickStopBtn(this, new RoutedEventArgs());
            })); 
        }

        /// <summary>
        /// Same pattern as the stop callback, replaying a pause click.
        /// </summary>
        private void ControllerModule_OnPauseCallback(object value)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (!this.IsVisible)
                {
                    return;
                }
                OnClickPauseBtn(this, new RoutedEventArgs());
            })); 
        }

        /// <summary>
        /// The payload value itself is not used; it only has to be a double, otherwise the play
        /// command is dropped.
        /// </summary>
        private void ControllerModule_OnPlayCallabck(object value)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (!this.IsVisible)
                {
                    return;
                }
                if (value is double)
                {
                    OnClickPlayBtn(this, new RoutedEventArgs());
                }
            })); 
        }

        private void ControllerModule_OnFootSwitchStateChangedCallback(object value)
        {
            // Taken even while the toolbar is hidden, so it shows the current state when shown.
            this.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (value is DeviceState)
                {
                    var footswitchState = (DeviceState)value;
                    // The cast from DeviceState to ConnectionState converts by underlying numeric
                    // value, so both enums must give None, Connected and Disconnected the same
                    // numbers for the toggle to show the right state. Payloads that are not
                    // DeviceState are ignored.
                    this.FootSwitchState = (ConnectionState)footswitchState;
                }
            })); 
        }

        private void ControllerModule_OnBluetoothStateChangedCallback(object value)
        {
            // Taken even while the toolbar is hidden, so it shows the current state when shown.
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                if (value is DeviceState)
                {
                    var bluetoothState = (DeviceState)value;
                    // Uses the same numeric conversion as for the foot switch. A number with no
                    // matching ConnectionState case leaves bluetoothToggleButton unchanged through
                    // the property callback.
                    this.BluetoothState = (ConnectionState)bluetoothState;
                }
            })); 
        }

        /// <summary>
        /// ToolbarStyle.Normal shows the full toolbar. Any other value shows the sub toolbar
        /// instead. The two are never visible at the same time.
        /// </summary>
        public void ShowStyle(int style)
        {
            if (style == ToolbarStyle.Normal)
            {
                this.allToolbar.Visibility = Visibility.Visible;
                this.subToobar.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.allToolbar.Visibility = Visibility.Collapsed;
                this.subToobar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Records which target the next color pick applies to, then opens the shared colorPopup.
        /// OnSelectedColorCallback reads this mode and then clears it.
        /// </summary>
        private void OnClickBackgroundBtn(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            selectedColorMode = ColorMode.Document;
            colorPopup.IsOpen = true;
        }

        /// <summary>
        /// Opens the same popup as the background button, but tags the pick for the font color.
        /// </summary>
        private void OnClickSelectedFontColorBtn(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            selectedColorMode = ColorMode.Font;
            colorPopup.IsOpen = true;
        }

        /// <summary>
        /// Holds which button opened colorPopup. None means no pick is pending; a selection
        /// arriving in that state closes the popup without raising anything.
        /// </summary>
        private ColorMode selectedColorMode = ColorMode.None;
        /// <summary>
        /// Re-raises the incoming color args as either DocumentColorSelected or FontColorSelected
        /// by swapping their RoutedEvent, so the picked Color values reach the toolbar's listeners
        /// unchanged.
        /// </summary>
        private void OnSelectedColorCallback(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            // In edit mode this returns before the reset below, so the popup stays open and the
            // pending mode is kept.
            if (IsEdit)
            {
                return;
            }
            switch (selectedColorMode)
            {
                case ColorMode.Document:
                    e.RoutedEvent = SpeechToolbar.DocumentColorSelectedEvent;
                    RaiseEvent(e);
                    break;
                case ColorMode.Font:
                    e.RoutedEvent = SpeechToolbar.FontColorSelectedEvent;
                    RaiseEvent(e);
                    break;
                default:
                    break;
            }
            // The reset runs for every mode, so each opening of the popup produces at most one
            // color event.
            selectedColorMode = ColorMode.None;
            colorPopup.IsOpen = false;
        }

        /// <summary>
        /// Not gated by IsEdit, so this event is raised in either mode.
        /// </summary>
        private void OnClickEditBtn(object sender, RoutedEventArgs e)
        {
            e.RoutedEvent = SpeechToolbar.EditClickedEvent;
            RaiseEvent(e);
        }

        private void OnClickBookmarkBtn(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            e.RoutedEvent = SpeechToolbar.BookmarkClickedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Pause and stop both show the play button and hide pause, and play does the opposite.
        /// After any of the three runs outside edit mode, exactly one of the two buttons is
        /// visible.
        /// </summary>
        private void OnClickPauseBtn(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            // The buttons are swapped before the event is raised, so handlers already see the new
            // visibility.
            this.playBtn.Visibility = Visibility.Visible;
            this.pauseBtn.Visibility = Visibility.Collapsed;
            e.RoutedEvent = SpeechToolbar.PauseClickedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Called by user clicks, by ControllerModule_OnPlayCallabck and by the restart callback. A
        /// play while already playing still raises PlayClicked again.
        /// </summary>
        private void OnClickPlayBtn(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            this.playBtn.Visibility = Visibility.Collapsed;
            this.pauseBtn.Visibility = Visibility.Visible;
            e.RoutedEvent = SpeechToolbar.PlayClickedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// A cleared selection gives a null SelectedItem, and an item of another type fails the
        /// as-cast; in both cases nothing is raised.
        /// </summary>
        private void OnSelectedFontSizeChangedCallback(object sender, SelectionChangedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            var newFontSize = fontSizeCommboBox.SelectedItem as FontSize;
            if (newFontSize != null)
            {
                var fontSizeEvent = new RoutedPropertyChangedEventArgs<FontSize>(newFontSize, newFontSize, SpeechToolbar.FontSizeSelectedEvent);
                this.RaiseEvent(fontSizeEvent);
            }
        }

        /// <summary>
        /// Being public, this can be called from outside with a new RoutedEventArgs. It overwrites
        /// RoutedEvent on whatever args it is given, so passing a shared args object would alter
        /// that object.
        /// </summary>
        public void OnClickStopBtn(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                return;
            }
            this.playBtn.Visibility = Visibility.Visible;
            this.pauseBtn.Visibility = Visibility.Collapsed;
            e.RoutedEvent = SpeechToolbar.StopClickedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// This relay and the three below pass the source control's args on unchanged except for
        /// RoutedEvent. None of them checks IsEdit, so their old and new values come straight from
        /// that control.
        /// </summary>
        private void OnLineSpacingChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            e.RoutedEvent = SpeechToolbar.LineSpacingChangedEvent;
            RaiseEvent(e);
        }

        private void OnViewPosingChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            e.RoutedEvent = SpeechToolbar.ViewPositionChangedEvent;
            RaiseEvent(e);
        }

        private void OnDocWidthSpacingChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            e.RoutedEvent = SpeechToolbar.DocumentWidthSpacingChangedEvent;
            RaiseEvent(e);
        }

        /// <summary>
        /// Speed changes from the control wired to this handler are raised as PlaySpeedChanged.
        /// Controller speed steps do not pass through here; they go through
        /// ControllerModule_OnSetPlaySpeedCallback directly into the view model.
        /// </summary>
        private void OnPlaySpeedChangedCallback(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            e.RoutedEvent = SpeechToolbar.PlaySpeedChangedEvent;
            RaiseEvent(e);
        }
    }
}
