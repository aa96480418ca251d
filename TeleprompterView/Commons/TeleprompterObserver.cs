/*
 * Drives a set of teleprompter windows, one per secondary display, from a single speech event
 * source. SetListener subscribes handlers that pass each speech and style event only to windows
 * that are currently visible, either to the window's Speecher or to its Document. ShowWindows
 * places and shows windows on the non-primary screens. Through a one-shot Activated handler, it
 * then hands focus back to the parent window. The isVisibilty flag makes ShowWindows a no-op until
 * the windows are hidden or closed, and makes hide, transform and full-screen no-ops while nothing
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Teleprompter.View.Commons
{
    public class TeleprompterObserver
    {
        /// <summary>
        /// Window pool. After ShowWindows, entry i sits on the i-th non-primary screen in
        /// Screen.AllScreens order, and entries beyond that count are not shown by that call.
        /// </summary>
        public List<TeleprompterWindow> Teleprompters { get; set; }

        private Interfaces.ISpeechEvent speechListener;

        /// <summary>
        /// Set by ShowWindows and cleared by HidenWindows and CloseWindows; checked by ShowWindows,
        /// Transform, FullScreenWindows and HidenWindows.
        /// </summary>
        private bool isVisibilty;

        /// <summary>
        /// Re-activated when the last placed teleprompter window is first activated; may be null,
        /// in which case nothing is activated.
        /// </summary>
        private Window parent;

        /// <summary>
        /// Detaching the previous listener before attaching keeps each handler subscribed once, so
        /// setting the same listener twice does not double every relayed call. The listener must
        /// not be null, since its events are dereferenced when subscribing.
        /// </summary>
        public void SetListener(Interfaces.ISpeechEvent listener)
        {
            if (speechListener != null)
            {
                ClearListenerEvents();
            }

            speechListener = listener;

            AddListenerEvents();
        }

        /// <summary>
        /// Each of the sixteen events gets its own relay handler, and ClearListenerEvents must
        /// remove exactly the same set.
        /// </summary>
        private void AddListenerEvents()
        {

            speechListener.OnStartSpeech += SpeechListener_OnStartSpeech;
            speechListener.OnJumpToLine += SpeechListener_OnJumpToLine;
            speechListener.OnSkipToLine += SpeechListener_OnSkipToLine;
            speechListener.OnPauseSpeech += SpeechListener_OnPauseSpeech;
            speechListener.OnStopSpeech += SpeechListener_OnStopSpeech;
            speechListener.OnViewSignHeightChanged += SpeechListener_OnViewSignHeightChanged;
            speechListener.OnViewSignPositionChanged += SpeechListener_OnViewSignPositionChanged;
            speechListener.OnSpeechSpeedChanged += SpeechListener_OnSpeechSpeedChanged;
            speechListener.OnSpeechStateChanged += SpeechListener_OnSpeechStateChanged;
            speechListener.OnReset += SpeechListener_OnReset;
            speechListener.OnResumeSpeech += SpeechListener_OnResumeSpeech;
            speechListener.OnFontColorChanged += SpeechListener_OnFontColorChanged;
            speechListener.OnFontSizeChanged += SpeechListener_OnFontSizeChanged;
            speechListener.OnDocumentColorChanged += SpeechListener_OnDocumentColorChanged;
            speechListener.OnLineSpacingChanged += SpeechListener_OnLineSpacingChanged;
            speechListener.OnDocumentWidthSpacingChanged += SpeechListener_OnDocumentWidthSpacingChanged;
        }

        /// <summary>
        /// Like every relay handler below, this skips hidden windows, so a window hidden by
        /// HidenWindows receives no calls for events raised while it is hidden.
        /// </summary>
        private void SpeechListener_OnSkipToLine(int value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.SkipToLine(value);
                }
            }
        }

        private void SpeechListener_OnDocumentWidthSpacingChanged(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Document.SetDocumentWidthSpacing(value);
                }
            }
        }

        private void SpeechListener_OnLineSpacingChanged(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Document.SetLineSpacing(value);
                }
            }
        }

        private void SpeechListener_OnDocumentColorChanged(System.Windows.Media.Color value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Document.SetDocumentBackgroundColor(value);
                }
            }
        }

        private void SpeechListener_OnFontSizeChanged(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Document.SetFontSize(value);
                }
            }
        }

        private void SpeechListener_OnFontColorChanged(System.Windows.Media.Color value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Document.SetFontColor(value);
                }
            }
        }

        /// <summary>
        /// Resume is carried out on each visible window as a stop followed by a parameterless
        /// StartSpeech.
        /// </summary>
        private void SpeechListener_OnResumeSpeech(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.StopSpeech();
                    window.Speecher.StartSpeech();
                }
            }
        }

        private void SpeechListener_OnReset()
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.Reset();
                }
            }
        }

        private void SpeechListener_OnSpeechStateChanged(Interfaces.SpeechState value)
        {
        }

        private void SpeechListener_OnSpeechSpeedChanged(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.SpeechSpeed = value;
                }
            }
        }

        private void SpeechListener_OnViewSignPositionChanged(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.SetViewSignPosition(value);
                }
            }
        }

        private void SpeechListener_OnViewSignHeightChanged(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.SetViewSignHeight(value);
                }
            }
        }

        private void SpeechListener_OnStopSpeech()
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.StopSpeech();
                }
            }
        }

        private void SpeechListener_OnPauseSpeech()
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.PauseSpeech();
                }
            }
        }

        private void SpeechListener_OnJumpToLine(int value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.JumpToLine(value);
                }
            }
        }

        private void SpeechListener_OnStartSpeech(double value)
        {
            foreach (TeleprompterWindow window in Teleprompters)
            {
                if (window.IsVisible)
                {
                    window.Speecher.StartSpeech(value);
                }
            }
        }

        /// <summary>
        /// Starts with an empty pool; windows are created on demand by ShowWindows or added through
        /// AddWindow.
        /// </summary>
        public TeleprompterObserver(Window parent)
        {
            Teleprompters = new List<TeleprompterWindow>();
            this.parent = parent;
        }

        /// <summary>
        /// Lazy iterator: the list is read as the caller enumerates, so adding or removing windows
        /// during that enumeration throws. Several windows can share one WindowFlag, and all of
        /// them are returned.
        /// </summary>
        public IEnumerable<TeleprompterWindow> FindWindowsByHashCode(int hashCode)
        {
            foreach (var teleprompter in Teleprompters)
            {
                if (teleprompter.WindowFlag == hashCode)
                {
                    yield return teleprompter;
                }
            }
        }

        /// <summary>
        /// 添加提词窗口
        /// </summary>
        public void AddWindow(TeleprompterWindow window)
        {
            Teleprompters.Add(window);
        }

        public void RemoveWindow(TeleprompterWindow window)
        {
            Teleprompters.Remove(window);
        }

        public void ClearWindows()
        { 
            CloseWindows();
            Teleprompters.Clear();
        }
        /// <summary>
        /// 更新所有窗口内容
        /// </summary>
        /// <param name="config"> 窗口配置</param>
        /// <param name="contents"> 提词内容</param>
        public void ShowWindows(Models.FileConfigInfo config,IEnumerable<string> contents)
        {
            // Already shown: a repeat call changes neither placement nor content, so new content
            // must go through UpdateWindowsContent.
            if (isVisibilty)
            {
                return;
            }
            // Example: screens [primary, A, B] with two pooled windows put window 0 on A and
            // window 1 on B. With only the primary screen no window is shown, yet the flag below
            // is still set.
            Screen[] displays = System.Windows.Forms.Screen.AllScreens;
            int index = 0;
            for (int i = 0; i < displays.Length; i++)
            {
                if (!displays[i].Primary)
                {
                    // The pool grows by one window whenever there are more secondary screens than
                    // pooled windows.
                    if (index >= Teleprompters.Count)
                    {
                        Teleprompters.Add(new TeleprompterWindow());
                    }

                    var window = Teleprompters[index];
                    ResetWindow(window, displays[i].Bounds);
                    window.SetConfig(config);
                    // The content update is started without being awaited, so this method returns
                    // before the document has finished loading it.
                    window.Document.UpdateContentTaskAsync(contents);
                    index += 1;
                }
            }

            if (index > 0)
            {
                // The one-shot activation handler goes on the last window placed on a screen, not
                // on a hidden surplus window that is never activated.
                Teleprompters[index - 1].Activated += OnLastWindowActivatedCallback;
            }
            isVisibilty = true;
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        /// <param name="config"> 窗口配置</param>
        public void ShowWindows(Models.FileConfigInfo config)
        {
            // Same placement as the overload above, but the documents keep whatever content they
            // already hold.
            if (isVisibilty)
            {
                return;
            }
            Screen[] displays = System.Windows.Forms.Screen.AllScreens;
            int index = 0;
            for (int i = 0; i < displays.Length; i++)
            {
                if (!displays[i].Primary)
                {
                    if (index >= Teleprompters.Count)
                    {
                        Teleprompters.Add(new TeleprompterWindow());
                    }

                    var window = Teleprompters[index];
                    ResetWindow(window, displays[i].Bounds);
                    window.SetConfig(config);
                    index += 1;
                }
            }

            if (index > 0)
            {
                Teleprompters[index - 1].Activated += OnLastWindowActivatedCallback;
            }
            isVisibilty = true;
        }

        /// <summary>
        /// Removes itself after the first activation, so later activations of that window no longer
        /// pull focus back to the parent.
        /// </summary>
        private void OnLastWindowActivatedCallback(object sender,EventArgs e)
        {
            parent?.Activate();
            if(sender is TeleprompterWindow window)
            {
                window.Activated -= OnLastWindowActivatedCallback;
            }
        }

        /// <summary>
        /// Stretches the window over the screen's bounds and shows it. It then stops any running
        /// speech, so a reused window starts from a stopped state, and returns the same window.
        /// </summary>
        private TeleprompterWindow ResetWindow(TeleprompterWindow window,System.Drawing.Rectangle bounds)
        {
            window.Left = bounds.X;
            window.Top = bounds.Y;
            window.Height = bounds.Height;
            window.Width = bounds.Width;
            window.Show();
            window.Speecher.StopSpeech();
            return window;
        }

        /// <summary>
        /// 更新指定窗口内容
        /// </summary>
        public void UpdateWindowsContent(int hashCode ,IEnumerable<string> contents)
        {
            // Every window whose WindowFlag equals hashCode is updated, visible or not, and the
            // updates are started without awaiting.
            var windows = FindWindowsByHashCode(hashCode);
            foreach (var window in windows)
            {
                window.Document.UpdateContentTaskAsync(contents);
            }
        }

        /// <summary>
        /// 更新所有窗口内容
        /// </summary>
        public void UpdateWindowsContent(IEnumerable<string> contents)
        {
            // Unlike the relay handlers, this reaches hidden windows and windows not placed by the
            // last ShowWindows as well.
            foreach (var window in Teleprompters)
            {
                window.Document.UpdateContentTaskAsync(contents);
            }
        }

        /// <summary>
        /// Applies the mode to every non-null pooled window's document, including ones not placed
        /// by the last ShowWindows. Does nothing while the windows are not shown.
        /// </summary>
        public void Transform(DocumentTransformMode mirror)
        {
            if (!isVisibilty)
            {
                return;
            }
            foreach (var window in Teleprompters)
            {
                if (window != null)
                {
                    window.Document.Transform(mirror);
                }
            }
        }

        public void FullScreenWindows()
        {
            if (!isVisibilty)
            {
                return;
            }
            foreach (var window in Teleprompters)
            {
                window.FullScreen();
            }
        }

        /// <summary>
        /// Hidden windows remain pooled, so the next ShowWindows reuses them instead of creating
        /// new ones.
        /// </summary>
        public void HidenWindows()
        {
            if (!isVisibilty)
            {
                return;
            }
            foreach (var window in Teleprompters)
            {
                window.Hide();
            }
            isVisibilty = false;
        }

        /// <summary>
        /// Closed windows leave the list, since a closed WPF window cannot be shown again; the next
        /// ShowWindows makes new ones. Only this close really closes a window; a user's close
        /// hides it.
        /// </summary>
        public void CloseWindows()
        {
            foreach (var window in Teleprompters)
            {
                // CanClose is set before Close so the window lets itself be closed instead of only
                // hiding.
                window.CanClose = true;
                window.Close();
            }
            Teleprompters.Clear();
            // Clearing the flag lets the next ShowWindows build a fresh pool.
            isVisibilty = false;
        }

        /// <summary>
        /// Must mirror AddListenerEvents one for one; any event left out here would keep the old
        /// listener driving the windows after SetListener replaces it.
        /// </summary>
        private void ClearListenerEvents()
        {
            speechListener.OnStartSpeech -= SpeechListener_OnStartSpeech;
            speechListener.OnJumpToLine -= SpeechListener_OnJumpToLine;
            speechListener.OnSkipToLine -= SpeechListener_OnSkipToLine;
            speechListener.OnPauseSpeech -= SpeechListener_OnPauseSpeech;
            speechListener.OnStopSpeech -= SpeechListener_OnStopSpeech;
            speechListener.OnViewSignHeightChanged -= SpeechListener_OnViewSignHeightChanged;
            speechListener.OnViewSignPositionChanged -= SpeechListener_OnViewSignPositionChanged;
            speechListener.OnSpeechSpeedChanged -= SpeechListener_OnSpeechSpeedChanged;
            speechListener.OnSpeechStateChanged -= SpeechListener_OnSpeechStateChanged;
            speechListener.OnReset -= SpeechListener_OnReset;
            speechListener.OnResumeSpeech -= SpeechListener_OnResumeSpeech;
            speechListener.OnFontColorChanged -= SpeechListener_OnFontColorChanged;
            speechListener.OnFontSizeChanged -= SpeechListener_OnFontSizeChanged;
            speechListener.OnDocumentColorChanged -= SpeechListener_OnDocumentColorChanged;
            speechListener.OnLineSpacingChanged -= SpeechListener_OnLineSpacingChanged;
            speechListener.OnDocumentWidthSpacingChanged -= SpeechListener_OnDocumentWidthSpacingChanged;
        }
    }
}
