namespace Teleprompter.View.Commons
{
    /// <summary>
    /// 语言类型
    /// </summary>
    public enum TextLanguage
    {
        /// <summary>
        /// Language choices for the interface text.
        /// </summary>
        zh_CN,
        US,
        ES
    }

    /// <summary>
    /// 连接状态
    /// </summary>
    public enum ConnectionState
    {
        None,
        Connected,
        Disconnected
    }

    /// <summary>
    /// Mirror and Reverse choose how the text is flipped on the display screens.
    /// </summary>
    public enum DocumentTransformMode
    {
        Normal,
        Reverse,
        Mirror
    }

    /// <summary>
    /// Selects how scrolling is driven: a WPF storyboard or a timer on the dispatcher.
    /// </summary>
    public enum AnimationMode
    {
        Storyboard,
        DispatcherTimer
    }

    /// <summary>
    /// Styles for SpeechToolbar.ShowStyle: 0 shows the full toolbar, any other value the sub
    /// toolbar.
    /// </summary>
    public static class ToolbarStyle
    {
        public const int Normal = 0;
        public const int Standby = 1;
    }

    public enum ColorMode
    {
        None,
        Document,
        Font
    }
}
