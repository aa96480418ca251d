using System.Windows;
using DotNetFramework.Extension.Events;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Core.Bussiness;
using Teleprompter.Core.Common;
using Teleprompter.Models;

namespace TeleprompterView
{
    /// <summary>
    /// The program's start: logging, the modules, the licence check, then the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// "en-US" or "zh-CN"; it follows the main window's language command.
        /// </summary>
        public static string Language { get; private set; } = "en-US";

        public static ResourceDictionary LanguageResources => (ResourceDictionary)Current.Resources[Language];

        /// <summary>
        /// The days left of the licence's service, shown in the main window's title.
        /// </summary>
        public static string RemainingDays { get; private set; }

        /// <summary>
        /// True when the mouse has rested long enough for the menus to hide, false when it moves.
        /// </summary>
        public static FrameworkEvent<bool> MouseStandbyEvent { get; } = new FrameworkEvent<bool>();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LogManager.Instance.Init(new NLogger());
            GlobalEvents.LanguageChanged.AddListener(language => Language = language);

            var modules = ModuleManager.Instance;
            modules.Register(new DocumentModule());
            modules.Register(new ControllerModule());
            modules.Register(new VerificationModule());

            string failure = CheckLicence(e.Args);
            if (failure != null)
            {
                LogManager.Instance.Error("Licence check failed: " + failure);
                MessageBox.Show(failure);
                Shutdown();
                return;
            }
            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        /// <summary>
        /// A code given as the first argument is activated, else the stored code is verified, and
        /// where none is stored the USB dongle is asked. Returns why the licence fails, or null.
        /// </summary>
        private static string CheckLicence(string[] args)
        {
            var modules = ModuleManager.Instance;
            var result = (args.Length > 0
                ? modules.HandleMessage(ModuleDef.VerificationModule, "Activate", args[0])
                : modules.HandleMessage(ModuleDef.VerificationModule, "Verify")) as ModuleEventArgs<string>;
            if (result == null)
            {
                var dongle = (ModuleEventArgs<bool>)modules.HandleMessage(ModuleDef.VerificationModule, "VerifyBySoftDog");
                return dongle.Result ? null : dongle.Exception?.Message ?? "No licence";
            }
            if (result.Exception != null)
                return result.Exception.Message;
            RemainingDays = result.Result;
            return null;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ModuleManager.Instance.Release();
            base.OnExit(e);
        }
    }
}
