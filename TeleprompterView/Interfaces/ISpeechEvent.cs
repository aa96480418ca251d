/*
 * Events a control source raises to drive teleprompter displays: playback commands, line jumps,
 * speed and view sign changes, and font and document styling. TeleprompterObserver subscribes to
 * every one of them and relays each to its visible windows.
 */
using System.Windows.Media;
using static Teleprompter.View.Components.DocumentTextViewer;

namespace Teleprompter.View.Interfaces
{
    public interface ISpeechEvent
    {
        event System.Action<double> OnStartSpeech;
        event System.Action<int> OnJumpToLine;
        event System.Action<int> OnSkipToLine;
        event System.Action OnPauseSpeech;
        event System.Action OnStopSpeech;
        event System.Action<double> OnViewSignHeightChanged;
        event System.Action<double> OnViewSignPositionChanged;
        event System.Action<double> OnSpeechSpeedChanged;
        event System.Action<SpeechState> OnSpeechStateChanged;
        event System.Action OnReset;
        event System.Action<double> OnResumeSpeech;
        event System.Action<Color> OnFontColorChanged;
        event System.Action<double> OnFontSizeChanged;
        event System.Action<Color> OnDocumentColorChanged;
        event System.Action<double> OnLineSpacingChanged;
        event System.Action<double> OnDocumentWidthSpacingChanged;
    }
}
