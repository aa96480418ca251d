/*
 * Per-file display and playback settings, shared by reference: DocumentToolbarViewModel reads them
 * when created and writes each changed value straight back into the same instance. The constructor
 * gives an opaque white background and opaque black text, while Marks stays null unless something
 * sets it.
 */
using System.Collections.Generic;
using Teleprompter.Models.ViewModels;

namespace Teleprompter.Models
{
    public class FileConfigInfo
    {
        public double PlaySpeed { get; set; }
        public double ViewPosition { get; set; } = 50;

        public double LineSpace { get; set; }

        public double DocWidth { get; set; }

        public FontSize FontSize { get; set; }

        public float Progress { get; set; }

        public string Time { get; set; }

        public TeleprompterColor FontColor { get; set; }

        public TeleprompterColor BackgroundColor { get; set; }

        public List<BookmarkItemViewModel> Marks { get; set; }

        public FileConfigInfo()
        {
            BackgroundColor = new TeleprompterColor
            {
                r = 255,
                b = 255,
                g = 255,
                a = 255
            };

            FontColor = new TeleprompterColor
            {
                r = 0,
                b = 0,
                g = 0,
                a = 255
            };
        }

        /// <summary>
        /// Builds a new instance on every read, so callers can change it freely: speed 5, font 20,
        /// progress 1, an empty bookmark list, and ViewPosition 50 from its initializer.
        /// </summary>
        public static FileConfigInfo Defualt =>
            new FileConfigInfo
            {
                PlaySpeed = 5,
                LineSpace = 0,
                DocWidth = 0, 
                FontSize = new FontSize {Size = 20,Name="20"},
                Progress = 1f,
                Time ="00:00:00",
                BackgroundColor = new TeleprompterColor
                {
                    r = 255,
                    b = 255,
                    g = 255,
                    a = 255
                },

                FontColor = new TeleprompterColor
                {
                    r = 0,
                    b = 0,
                    g = 0,
                    a = 255
                },
                Marks = new List<BookmarkItemViewModel>()
            };

        /// <summary>
        /// Seconds; the toolbar shows it as a time of day added to its FixedTime, so 90 reads as
        /// 00:01:30.
        /// </summary>
        public double RightTime { get; set; }
    }
}
