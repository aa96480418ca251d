/*
 * Process-wide FrameworkEvent instances that any code can listen to or raise: loading start and
 * end carry nothing, while messages, errors and language changes carry a string. TeleprompterColor
 * stores a color as four plain bytes, as FileConfigInfo holds it, and converts to and from the WPF
 * Color channel by channel.
 */
using System;
using DotNetFramework.Extension.Events;

namespace Teleprompter.Models
{
    public static class GlobalEvents
    {
        public static FrameworkEvent BeginLoadingEvent = new FrameworkEvent();
        public static FrameworkEvent EndLoadingEvent = new FrameworkEvent();
        public static FrameworkEvent<string> SendMessage = new FrameworkEvent<string>();
        public static FrameworkEvent<string> ErrorMessage = new FrameworkEvent<string>();
        public static FrameworkEvent<string> LanguageChanged = new FrameworkEvent<string>();
    }

    public struct TeleprompterColor
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public static TeleprompterColor Parse(System.Windows.Media.Color color) =>
            new TeleprompterColor {a = color.A, b = color.B, g = color.G, r = color.R};

        public System.Windows.Media.Color Convert()
        {
            return Convert(this);
        }

        public static System.Windows.Media.Color Convert(TeleprompterColor color) =>
            new System.Windows.Media.Color {A = color.a, B = color.b, G = color.g, R = color.r};
    }
}
