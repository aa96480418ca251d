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
    }
}
