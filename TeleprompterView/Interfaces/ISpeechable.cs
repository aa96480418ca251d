/*
 * Playback contract for scrolling speech: a state, a settable speed, start and resume with an
 * optional speed, pause, stop, reset, line jumps, and the height and position of the view sign.
 */
namespace Teleprompter.View.Interfaces
{

    public enum SpeechState
    {
        None,
        Speeching,
        Paused,
        Stopped
    }

    public interface ISpeechable 
    {
        SpeechState State { get; }

        double SpeechSpeed { get; set; }

        void Reset();
        void ResumeSpeech();
        void ResumeSpeech(double speed);
        void StartSpeech();
        void StartSpeech(double speed);
        void JumpToLine(int lineNumber);
        void PauseSpeech();
        void StopSpeech();
        void SetViewSignHeight(double height);
        void SetViewSignPosition(double posScale);
        void SkipToLine(int value);
    }
}
