/*
 * Exercises the remote end to end: a BluetoothService whose watcher polls a pad state file, the
 * plug-in DLL, and a ControllerModule. The module is registered with ModuleManager, and its
 * Bluetooth-state and play-state events feed blocking queues. Next waits up to ten seconds on a
 * queue, so a missing event fails an assertion instead of hanging the run. Key mapping is checked
 * directly on Joystick.JoyInfoExToKey. The controller is also checked against a bare TcpListener,
 * to see connection and loss reported as module states.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Controllers;
using Teleprompter.Core.Bussiness;
using Teleprompter.Models;
using BluetoothService;
using Xunit;

namespace Teleprompter.Tests
{
    /// <summary>
    /// The remote: the pad, the listener, the controller plug-in and the controller module.
    /// </summary>
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// Same as the controller's default Port, so the plug-in loaded by the module connects to
        /// the service started on it.
        /// </summary>
        private const int ListenerPort = 65231;
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        private readonly string home = TestHome.Create();
        /// <summary>
        /// Blocking queues, because these events are raised from other threads.
        /// </summary>
        private readonly BlockingCollection<object> bluetoothStates = new BlockingCollection<object>();
        private readonly BlockingCollection<object> playStates = new BlockingCollection<object>();
        private readonly RecordingLogger logger = new RecordingLogger();
        private BluetoothService.BluetoothService service;

        public ControllerTests()
        {
            // The recording logger lets the test with an unreachable listener wait for the
            // module's warning.
            LogManager.Instance.Init(logger);
        }

        private ControllerModule RegisterControllerModule(bool withPlugin)
        {
            // Only with withPlugin is BluetoothController.dll, built beside the tests, copied into
            // the Controllers folder of this test's home.
            if (withPlugin)
            {
                var plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Controllers", "BluetoothController.dll");
                Directory.CreateDirectory(Path.Combine(home, "Controllers"));
                File.Copy(plugin, Path.Combine(home, "Controllers", "BluetoothController.dll"));
            }
            var module = new ControllerModule();
            ModuleManager.Instance.Register(module);
            module.Event(ControllerModule.BluetoothStateChangedEventFlag).AddListener(bluetoothStates.Add);
            module.Event("OnPlayStateChanged").AddListener(playStates.Add);
            return module;
        }

        private static object Next(BlockingCollection<object> events)
        {
            Assert.True(events.TryTake(out var value, Wait));
            return value;
        }

        public void Dispose()
        {
            // The controllers go first, so that the listener's end reaches none of them.
            ModuleManager.Instance.Release();
            service?.Dispose();
            LogManager.Instance.Init(null);
        }

        [Fact]
        public void PressOnThePadReachesTheModuleEvent()
        {
            var pad = Path.Combine(home, "pad");
            // The pad starts in the same state each press returns to, so every write of the
            // pressed state is a change.
            File.WriteAllText(pad, "0 0 65535");
            // The service finds the pad through this variable, which is set before the service and
            // its watcher are started.
            Environment.SetEnvironmentVariable("JOYSTICK_STATE_FILE", pad);
            service = new BluetoothService.BluetoothService(ListenerPort);
            service.StartWatcher();
            var module = RegisterControllerModule(withPlugin: true);
            // The plug-in reports Connected once its TCP connect to the service succeeds.
            Assert.Equal(DeviceState.Connected, Next(bluetoothStates));

            // The listener takes the connection a moment after the controller reports it, and a
            // press before that reaches nobody, so the button is pressed until one gets through.
            // The pad is polled only for changes, so each release is held for a few poll periods.
            object state = null;
            // At most 20 presses, each waiting up to 500 ms for a play state, so about 10 s of
            // waiting plus the sleeps before giving up.
            for (int press = 0; press < 20 && state == null; press++)
            {
                File.WriteAllText(pad, "1 1 65535");
                playStates.TryTake(out state, 500);
                File.WriteAllText(pad, "0 0 65535");
                Thread.Sleep(4 * BluetoothService.BluetoothService.PollPeriod);
            }

            // The pressed state maps to the O key, which the controller turns into a play-state
            // change, here to Playing.
            Assert.Equal(PlayerState.Playing, state);
            Assert.Equal(DeviceState.Connected, module.BluetoothState());
        }

        [Fact]
        public void HelperThatEndsIsReportedAsAFault()
        {
            // The helper's files are put in the home and no plug-in is copied.
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BluetoothLinstener")))
                File.Copy(file, Path.Combine(home, Path.GetFileName(file)));
            RegisterControllerModule(withPlugin: false);

            // The helper ends at the end of its input, or when the module is released.
            ModuleManager.Instance.Release();

            // The helper's end after release arrives as OnError, not as a plain disconnect.
            Assert.Equal(DeviceState.OnError, Next(bluetoothStates));
        }

        /// <summary>
        /// Buttons 1, 2 and 1024 give O, P and Menu, and 3, with both of the first two bits set,
        /// gives None. POV 0, 9000, 18000 and 27000 give Up, Right, Down and Left, and 4500 gives
        /// None. The last row shows that a direction wins over a held button.
        /// </summary>
        [Theory]
        [InlineData(1, 65535, Keys.O)]
        [InlineData(2, 65535, Keys.P)]
        [InlineData(1024, 65535, Keys.Menu)]
        [InlineData(3, 65535, Keys.None)]
        [InlineData(0, 0, Keys.Up)]
        [InlineData(0, 9000, Keys.Right)]
        [InlineData(0, 18000, Keys.Down)]
        [InlineData(0, 27000, Keys.Left)]
        [InlineData(0, 4500, Keys.None)]
        [InlineData(1, 27000, Keys.Left)]
        public void ButtonsAndPovBecomeKeys(int buttons, int pov, Keys key)
        {
            Assert.Equal(key, Joystick.JoyInfoExToKey(new JoyInfoEx { dwButtons = buttons, dwPOV = pov }));
        }

        [Fact]
        public void ControllerReportsConnectingAndLosingTheListener()
        {
            var module = RegisterControllerModule(withPlugin: false);
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint and
            // handed to the controller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var controller = new BluetoothController { Port = ((IPEndPoint)listener.LocalEndpoint).Port, EventHandler = module };

            controller.Connect(null);
            Assert.Equal(DeviceState.Connected, Next(bluetoothStates));
            // Accepting and closing at once ends the controller's stream. ReadLine then gives null
            // and, with Dispose not yet called, the controller reports a disconnect that the
            // module shows as OnError.
            listener.AcceptTcpClient().Close();
            listener.Stop();

            Assert.Equal(DeviceState.OnError, Next(bluetoothStates));
            // Disposing only after the loss was seen; disposing first would suppress the report.
            controller.Dispose();
        }

        [Fact]
        public void ControllerThatCannotConnectIsDropped()
        {
            // Nothing listens on ListenerPort here, so the plug-in's connect fails. The module
            // logs a warning, raises no state event and stays Disconnected.
            var module = RegisterControllerModule(withPlugin: true);

            Assert.True(logger.Warnings.TryTake(out _, Wait));

            Assert.Empty(bluetoothStates);
            Assert.Equal(DeviceState.Disconnected, module.BluetoothState());
        }

        /// <summary>
        /// Keeps only warnings, in a blocking queue, so a test can wait for one raised on another
        /// thread.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            public readonly BlockingCollection<string> Warnings = new BlockingCollection<string>();

            public void Debug(string message) { }

            public void Warn(string message) => Warnings.Add(message);

            public void Error(string message) { }
        }
    }
}
