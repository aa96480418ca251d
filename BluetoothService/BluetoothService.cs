using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BluetoothService
{
    /// <summary>
    /// Polls the pad and hands each key on, as its name on a line of its own, to every controller
    /// connected to the port on this machine.
    /// </summary>
    public class BluetoothService : IDisposable
    {
        /// <summary>
        /// The pad polled, and how often in milliseconds.
        /// </summary>
        public const int JoystickId = 0;
        public const int PollPeriod = 50;

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public BluetoothService(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void StartWatcher()
        {
            listener.Start();
            listener.BeginAcceptTcpClient(OnAccepted, null);
            Joystick.ListenJoykey(JoystickId, PollPeriod, OnPressed, cancellation.Token);
        }

        private void OnAccepted(IAsyncResult result)
        {
            try
            {
                var client = listener.EndAcceptTcpClient(result);
                lock (clients)
                {
                    clients.Add(client);
                }
                listener.BeginAcceptTcpClient(OnAccepted, null);
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void OnPressed(Keys key)
        {
            var line = Encoding.ASCII.GetBytes(key + "\n");
            lock (clients)
            {
                foreach (var client in clients.ToArray())
                {
                    try
                    {
                        client.GetStream().Write(line, 0, line.Length);
                    }
                    catch (Exception)
                    {
                        // A controller that went away is dropped.
                        clients.Remove(client);
                        client.Close();
                    }
                }
            }
        }

        public void Dispose()
        {
            cancellation.Cancel();
            listener.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }
    }
}
