using System;

namespace Teleprompter.Interfaces
{
    /// <summary>
    /// An external controller loaded from a plug-in assembly in Controllers/: it reports its
    /// presses through the handler that the controller module hands it.
    /// </summary>
    public interface IController : IDisposable
    {
        /// <summary>
        /// Unique among loaded controllers; the controller module tells the device kind from it.
        /// </summary>
        string Name { get; }

        IDeviceEventHandler EventHandler { get; set; }

        void Connect(object arg);
    }

    /// <summary>
    /// The callbacks a controller raises, with itself as sender.
    /// </summary>
    public interface IDeviceEventHandler
    {
        EventHandler<bool> OnConnected { get; }
        EventHandler OnDisconnected { get; }
        EventHandler OnPlayed { get; }
        EventHandler OnPaused { get; }
        EventHandler OnStoped { get; }
        EventHandler OnRestarted { get; }
        EventHandler<double> OnPlaySpeedChanged { get; }
        EventHandler OnPlayStateChanged { get; }
        EventHandler<string> OnMessage { get; }
        EventHandler<int> OnSkip { get; }
    }
}
