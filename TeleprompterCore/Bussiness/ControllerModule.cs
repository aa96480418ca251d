/*
 * Connects external controllers and a separate Bluetooth listener process to the player, and turns
 * their input into named module events. Create assigns the callback delegates and restarts the
 * listener process. Three seconds later, on a background task, it loads every controller DLL from
 * the Controllers folder and hands each controller this module as its event handler. The callbacks
 * update the shared play, Bluetooth and foot-switch state, then forward through
 * Event(name).Invoke. Release disposes the loaded controllers and kills the listener process.
 */
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Teleprompter.Interfaces;
using Teleprompter.Models;
using System.Diagnostics;

namespace Teleprompter.Core.Bussiness
{
    public class ControllerModule : BusinessModule, IDeviceEventHandler
    {
        /// <summary>
        /// Both device states start Disconnected and are later set only to Connected or OnError: a
        /// lost connection and an exited listener both report OnError.
        /// </summary>
        private DeviceState _bluetoothState = DeviceState.Disconnected;
        private DeviceState _footSwitchState = DeviceState.Disconnected;
        /// <summary>
        /// Keyed by each controller's Name. It is filled on a background task by
        /// LoadExternalController and trimmed by OnDisconectedCallback.
        /// </summary>
        private Dictionary<string, IController> loadedControllers = new Dictionary<string, IController>();
        private string externalControllerDirectory = "";
        /// <summary>
        /// Toggled by Edit; it starts false, so the first Edit call sends true.
        /// </summary>
        private bool isEdit = false;
        /// <summary>
        /// Started from the current directory by OpenBLEProcess; because the field is public, it
        /// can be changed before Create runs.
        /// </summary>
        public string BLEProcressName = "BluetoothLinstener.exe";
        /// <summary>
        /// The play state as this module last set it; the toggling methods read it to pick the next
        /// state.
        /// </summary>
        private PlayerState currentState = PlayerState.Stop;
        /// <summary>
        /// Matched with Contains against controller names in ControllerConectStateChanged, so any
        /// name containing this text counts as the Bluetooth device.
        /// </summary>
        public const string BLUETOOTH_FLAGE = "BESTVIEW";
        public const string FOOTSWITCH_FLAGE = "FootSwitch";
        public const string BluetoothStateChangedEventFlag = "OnBluetoothStateChanged";
        public const string FootSwitchStateChangedEventFlag = "OnFootSwitchStateChanged";

        /// <summary>
        /// These delegates are set in Create and stay null before it; each one forwards to one
        /// private callback below.
        /// </summary>
        public EventHandler<bool> OnConnected { get; private set; }
        public EventHandler OnDisconnected { get; private set; }
        public EventHandler OnPlayed { get; private set; }
        public EventHandler OnPaused { get; private set; }
        public EventHandler OnStoped { get; private set; }
        public EventHandler OnRestarted { get; private set; }
        public EventHandler<double> OnPlaySpeedChanged { get; private set; }
        public EventHandler OnPlayStateChanged { get; private set; }
        public EventHandler<string> OnMessage { get; private set; }
        public EventHandler<int> OnSkip { get; private set; }

        public DeviceState BluetoothState()
        {
            return _bluetoothState;
        }
        public DeviceState FootSwitchState()
        {
            return _footSwitchState;
        }

        private string GetExternalControllerDirectory()
        {
            // Relative to the process's current directory, not the executable's folder; it is
            // created when missing so the later scan finds it.
            string dir = Path.Combine(Environment.CurrentDirectory, "Controllers");
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            return dir;
        }

        public override void Create(object arg = null)
        {
            base.Create(arg);
            //创建事件监听
            OnMessage = new EventHandler<string>(OnMessageCallback);
            OnPlayStateChanged = new EventHandler(OnPlayStateChangedCallback);
            OnPlaySpeedChanged = new EventHandler<double>(OnPlaySpeedCallback);
            OnRestarted = new EventHandler(OnRestartedCallback);
            OnStoped = new EventHandler(OnStopedCallback);
            OnPaused = new EventHandler(OnPausedCallback);
            OnPlayed = new EventHandler(OnPlayedCallback);
            OnDisconnected = new EventHandler(OnDisconectedCallback);
            OnConnected = new EventHandler<bool>(OnConnectedCallback);
            OnSkip = new EventHandler<int>(OnSkipCallback);

            // The folder is fixed before the listener starts; a failed listener start is only
            // logged, and controller loading still goes ahead.
            externalControllerDirectory = GetExternalControllerDirectory();
            //开启蓝牙进程
            try
            {
                OpenBLEProcess(BLEProcressName);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error("BLE Process Startup Failed!!" + ex.Message);
            }
            // Returns at once; loading happens after a three-second delay on a thread-pool task,
            // so callers of Create cannot assume any controller is loaded yet.
            LoadExternalControllerAsync(externalControllerDirectory);
        }

        #region Public Method
        private void KillProcess(string procressName)
        {
            // GetProcessesByName takes a name without the .exe extension; every matching process
            // is killed, and one that cannot be killed is skipped.
            var services = Process.GetProcessesByName(procressName);
            if (services != null && services.Length != 0)
            {
                for (int i = 0; i < services.Length; i++)
                {
                    try
                    {
                        services[i].Kill();
                    }
                    catch (Exception)
                    {
                    }

                }
            }
        }
        private void OpenBLEProcess(string processName)
        {
            // Any listener still running is killed first, so only the instance started here is
            // attached to the Exited handler.
            KillProcess("BluetoothLinstener");
            //参数设置
            ProcessStartInfo start = new ProcessStartInfo();
            start.WindowStyle = ProcessWindowStyle.Hidden;
            start.CreateNoWindow = true;
            // The runas verb requests an elevated start; a refused or failed start lands in the
            // catch below and is only logged.
            start.Verb = "runas";
            start.FileName = processName; //调用的程式
            start.WorkingDirectory = Environment.CurrentDirectory; //启动路径
            //启动进程
            try
            {
                // Exited is raised only when EnableRaisingEvents is true on the process object,
                // so it is set before the handler is attached.
                bleProcess = System.Diagnostics.Process.Start(start);
                bleProcess.EnableRaisingEvents = true;
                bleProcess.Exited += BleProcess_Exited;
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error("Open BluetoothLinstener Failed" + ex.Message);
            }
        }

        private void BleProcess_Exited(object sender, EventArgs e)
        {
            // An exit of the listener for any reason, including the kill in StopBLEProcess, is
            // reported as OnError to subscribers of the Bluetooth state event.
            _bluetoothState = DeviceState.OnError;
            Event(BluetoothStateChangedEventFlag).Invoke(_bluetoothState);
        }

        private void StopBLEProcess()
        {
            try
            {
                // Null when the start failed or Create never ran; errors from Kill, such as on an
                // already exited process, are ignored.
                bleProcess?.Kill();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 释放并清空已加载的控制器
        /// </summary>
        private void ClearLoadedControllers()
        {
            if (loadedControllers != null && loadedControllers.Count > 0)
            {
                foreach (var item in loadedControllers)
                {
                    // Each controller is disposed before the dictionary is cleared; a null entry
                    // is skipped by the null-conditional call.
                    item.Value?.Dispose();
                }
                loadedControllers.Clear();
            }
        }

        public override void Release(object arg)
        {
            // Controllers are released before the listener process is killed, and the base release
            // runs last.
            ClearLoadedControllers();
            StopBLEProcess();
            base.Release(arg);
        }
        private System.Diagnostics.Process bleProcess;
        #endregion

        #region Enternal Controller Controll

        /// <summary>
        /// 以异步形式加载外部控制器
        /// </summary>
        /// <param name="directory"></param>
        private void LoadExternalControllerAsync(string directory)
        {
            Task.Run(async () =>
            {
                // The three-second wait runs off the caller's thread; only after it is the folder
                // scanned.
                await Task.Delay(3000);
                LoadExternalController(directory);
            });
        }

        /// <summary>
        /// 加载外部控制器
        /// </summary>
        /// <param name="directory"></param>
        private void LoadExternalController(string directory)
        {
            var items = Directory.GetFiles(directory);
            if (items == null || items.Length == 0)
                return;
            for (int i = 0; i < items.Length; i++)
            {
                string file = items[i];
                // Only files whose extension is .dll, in any letter case, are loaded; subfolders
                // are not searched.
                if (!Path.GetExtension(file).ToLower().Equals(".dll"))
                    continue;
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    // Any exception from loading the assembly or creating one of its types is
                    // caught below and logged at Debug level, which skips the remaining types of
                    // that DLL.
                    var types = FindTypesByAssembly<IController>(assembly);
                    foreach (var type in types)
                    {
                        // Each type found gets a new instance through its parameterless
                        // constructor, and its event handler is set before Connect is called.
                        if (Activator.CreateInstance(type) is IController BLEController)
                        {
                            BLEController.EventHandler = this;
                            try
                            {
                                BLEController.Connect(null);
                                // Reached only when Connect does not throw. A second controller
                                // with an existing Name makes Add throw; that is logged as a
                                // warning and the first controller keeps its entry.
                                loadedControllers.Add(BLEController.Name, BLEController);
                            }
                            catch (Exception ex)
                            {
                                LogManager.Instance.Warn(ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Instance.Debug(ex.Message);
                }
            }
        }
        #endregion

        #region Callback
        private void OnMessageCallback(object sender, string message)
        {
            LogManager.Instance.Warn(sender.GetType().Name + ":>>" + message);
        }
        /// <summary>
        /// Trace: Playing becomes Pause, and Stop or Pause becomes Playing. Any other state is left
        /// as is, and the resulting state is broadcast either way.
        /// </summary>
        private void OnPlayStateChangedCallback(object sender, EventArgs e)
        {
            switch (currentState)
            {
                case PlayerState.Playing:
                    currentState = PlayerState.Pause;
                    break;
                case PlayerState.Stop:
                case PlayerState.Pause:
                    currentState = PlayerState.Playing;
                    break;
                default:
                    break;
            }
            Console.WriteLine($"按下 {currentState}");
            SwitchPlayState(currentState);
        }

        /// <summary>
        /// 检查控制器的连接状态
        /// 如果是蓝牙连接 发起连接通知
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="isConected"></param>
        private void ControllerConectStateChanged(IController controller, bool isConected)
        {
            //BLE
            if (controller.Name.Contains(BLUETOOTH_FLAGE))
            {
                // The Bluetooth test comes first, so a name containing both flags is treated as
                // Bluetooth. A disconnect is reported as OnError, not Disconnected, and names with
                // neither flag raise no event.
                _bluetoothState = isConected ? DeviceState.Connected : DeviceState.OnError;
                Event(BluetoothStateChangedEventFlag).Invoke(_bluetoothState);
            }
            //脚踏开关
            else if (controller.Name.Contains(FOOTSWITCH_FLAGE))
            {
                _footSwitchState = isConected ? DeviceState.Connected : DeviceState.OnError;
                Event(FootSwitchStateChangedEventFlag).Invoke(_footSwitchState);
            }
        }
        private void OnConnectedCallback(object sender, bool isConected)
        {
            // Reports from senders that are not IController are ignored.
            if (sender is IController controller)
            {
                ControllerConectStateChanged(controller, isConected);
            }
        }
        private void OnRestartedCallback(object sender, EventArgs e)
        {
            Restart();
        }
        private void OnPlaySpeedCallback(object sender, double e)
        {
            Console.WriteLine("OnPlaySpeedCallback");
            SetPlaySpeed(e);
        }
        private void OnStopedCallback(object sender, EventArgs e)
        {
            Console.WriteLine("OnStopedCallback");
            Stop();
        }
        private void OnSkipCallback(object sender, int skipNum)
        {
            // Forwards the skip count unchanged under the OnSkip event name.
            Event("OnSkip").Invoke(skipNum);
        }
        private void OnPausedCallback(object sender, EventArgs e)
        {
            Console.WriteLine("OnPausedCallback");
            Pause();
        }
        private void OnPlayedCallback(object sender, EventArgs e)
        {
            Console.WriteLine("OnPlayedCallback");
            // A play request from a controller always passes a speed of 0 to Play.
            Play(0);
        }
        private void OnDisconectedCallback(object sender, EventArgs e)
        {
            if (sender is IController controller)
            {
                //关闭连接
                ControllerConectStateChanged(controller, false);
                // The state event is raised regardless of this check. The entry is removed by Name
                // only if this very instance is stored, so a different controller registered under
                // the same Name keeps its entry.
                if (loadedControllers.ContainsValue(controller))
                {
                    loadedControllers.Remove(controller.Name);
                }
            }
        }
        #endregion

        #region Public Method
        public void Play(double speed)
        {
            // The state is set before OnPlay is raised, so a toggle triggered afterwards starts
            // from Playing.
            currentState = PlayerState.Playing;
            Event("OnPlay").Invoke(speed);
        }
        public void Pause()
        {
            currentState = PlayerState.Pause;
            Event("OnPause").Invoke(null);
        }
        public void Stop()
        {
            currentState = PlayerState.Stop;
            Event("OnStop").Invoke(null);
        }
        public void SetPlaySpeed(double speed)
        {
            Event("OnSetPlaySpeed").Invoke(speed);
        }
        public void Restart()
        {
            Event("OnRestart").Invoke(null);
        }
        public void Edit()
        {
            // Flips and broadcasts the edit flag, so successive calls alternate between true and
            // false.
            isEdit = !isEdit;
            Event("OnEdit").Invoke(isEdit);
        }
        public void SwitchPlayState()
        {
            // Playing becomes Pause; Stop or Pause becomes Playing.
            currentState = currentState == PlayerState.Playing ? PlayerState.Pause : PlayerState.Playing;
            SwitchPlayState(currentState);
        }

        /// <summary>
        /// Only broadcasts and does not update currentState; callers passing a state must set it
        /// themselves, as the two toggles do.
        /// </summary>
        public void SwitchPlayState(PlayerState playerState)
        {
            Event("OnPlayStateChanged").Invoke(playerState);
        }
        #region Controller ServiceA

        /// <summary>
        /// 选中tab项
        /// </summary>
        /// <param name="index"></param>
        public void SelectTabItem(int index)
        {
            Event("OnSelectedTabItem").Invoke(index);
        }

        /// <summary>
        /// 跳转内容
        /// </summary>
        /// <param name="index"></param>
        public void ToBookmarkLine(int index)
        {
            Event("OnToBookmarkLine").Invoke(index);
        }

        #endregion
        #endregion

        #region Getter Setter

        /// <summary>
        /// 查找程序集中实现了指定接口类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static List<Type> FindTypesByAssembly<T>(Assembly assembly) where T : class, IController
        {
            // Matching is by full type name: an interface counts when its ToString equals T's
            // FullName. The result therefore lists every type in the assembly with an interface of
            // that name, including interfaces and abstract classes.
            List<Type> list = new List<Type>();
            var types = assembly.GetTypes();
            TypeFilter myFilter = new TypeFilter(
              delegate (Type type, System.Object obj)
              { return type.ToString() == obj.ToString(); });
            for (int i = 0; i < types.Length; i++)
            {
                var res = types[i].FindInterfaces(myFilter, typeof(T).FullName);
                if (res != null && res.Length > 0)
                {
                    // The inner loop adds the type and stops, so each type is listed once however
                    // many matches it has. A class implementing the interface directly gets one
                    // match and is added once.
                    for (int j = 0; j < res.Length; j++)
                    {
                        list.Add(types[i]);
                        break;
                    }
                }
            }
            return list;
        }
        #endregion
    }
}
