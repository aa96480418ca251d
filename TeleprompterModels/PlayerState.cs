namespace Teleprompter.Models
{
    /// <summary>
    /// Playback states of the player.
    /// </summary>
    public enum PlayerState
    {
        Stop,
        Playing,
        Pause,
    }

    public enum DeviceState
    {
        Off,
        Connected,
        Disconnected,
        /// <summary>
        /// A fault, such as a lost connection: it shares Off's number, so the toolbar, which casts
        /// these states to its ConnectionState, shows it as neither connected nor disconnected.
        /// </summary>
        OnError = Off,
    }
}
