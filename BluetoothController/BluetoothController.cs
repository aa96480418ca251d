/*
 * Connects a TCP client to a loopback port, then reads newline-separated key names on a background
 * task and turns each into a callback on the event handler. The callbacks are toggle play, stop,
 * restart, skip back or forward by one, and change speed by a tenth. OnConnected fires with true
 * as soon as the socket connects. When the read loop ends, by end of stream or by an error,
 * OnDisconnected fires unless Dispose has run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Teleprompter.Core.Bussiness;
using Teleprompter.Interfaces;

namespace Teleprompter.Controllers
{
    /// <summary>
    /// The remote's controller: reads the keys that BluetoothLinstener hands on over the loopback
    /// port, one name a line, and turns them into the handler's callbacks.
    /// </summary>
    public class BluetoothController : IController
    {
        private TcpClient client;
        /// <summary>
        /// Set by Dispose before it closes the client, because that close ends the read loop too
        /// and must not be reported as a lost connection.
        /// </summary>
        private bool disposed;

        public string Name => ControllerModule.BLUETOOTH_FLAGE + " Bluetooth";

        public IDeviceEventHandler EventHandler { get; set; }

        /// <summary>
        /// The listener's port on this machine.
        /// </summary>
        public int Port { get; set; } = 65231;

        /// <summary>
        /// arg is not read. EventHandler must be set first, since OnConnected is read from it
        /// unguarded. If nothing listens on Port, TcpClient.Connect throws here and no callback
        /// fires.
        /// </summary>
        public void Connect(object arg)
        {
            client = new TcpClient();
            client.Connect(IPAddress.Loopback, Port);
            EventHandler.OnConnected?.Invoke(this, true);
            var reader = new StreamReader(client.GetStream());
            // Reading runs on a thread-pool task, so Connect returns at once.
            Task.Run(() => Listen(reader));
        }

        private void Listen(StreamReader reader)
        {
            try
            {
                string key;
                // ReadLine gives null when the peer closes the connection, which ends the loop. A
                // broken connection throws instead and ends in the catch. Both paths reach the
                // disconnect report below.
                while ((key = reader.ReadLine()) != null)
                {
                    OnKey(key);
                }
            }
            catch (Exception)
            {
                // The connection broke.
            }
            if (!disposed)
            {
                EventHandler.OnDisconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnKey(string key)
        {
            // Names with no case are ignored. For example, "Left" calls OnPlaySpeedChanged with
            // -0.1 and "Up" calls OnSkip with -1.
            switch (key)
            {
                case "O":
                    EventHandler.OnPlayStateChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case "P":
                    EventHandler.OnStoped?.Invoke(this, EventArgs.Empty);
                    break;
                case "Menu":
                    EventHandler.OnRestarted?.Invoke(this, EventArgs.Empty);
                    break;
                case "Up":
                    EventHandler.OnSkip?.Invoke(this, -1);
                    break;
                case "Down":
                    EventHandler.OnSkip?.Invoke(this, 1);
                    break;
                case "Left":
                    EventHandler.OnPlaySpeedChanged?.Invoke(this, -0.1);
                    break;
                case "Right":
                    EventHandler.OnPlaySpeedChanged?.Invoke(this, 0.1);
                    break;
            }
        }

        public void Dispose()
        {
            disposed = true;
            client?.Close();
        }
    }
}
