/*
 * Scrolling contract: start at a speed, pause or stop, reporting progress and completion through
 * exposed handlers.
 */
using System;
using System.ComponentModel;

namespace Teleprompter.View.Interfaces
{
    public interface ISlideable 
    {
        EventHandler<ProgressChangedEventArgs> ProgressChanged { get; }
        EventHandler SlideCompleted { get;  }

        void StartSlide(double speed);
        void PauseSlide();
        void StopSlide();
    }
}
