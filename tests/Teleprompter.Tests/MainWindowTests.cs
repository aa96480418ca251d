/*
 * Checks that MainWindowViewModel's commands, the home page's open and a tab header's close raise
 * the expected module events. DocumentModule and ControllerModule are registered per test and
 * released in Dispose. Listen attaches a list to a module event by name and returns it, so each
 * test compares everything heard with an exact list. Tab switching and the language switch are
 * checked through the view model's own event and the global one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Core.Bussiness;
using Teleprompter.Models;
using Teleprompter.Models.ViewModels;
using Xunit;

namespace Teleprompter.Tests
{
    /// <summary>
    /// What the main window's triggers reach: its view model's commands, the tab header's close and
    /// the home page's open, through the modules as the program registers them.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly string home = TestHome.Create();
        private readonly MainWindowViewModel viewModel = new MainWindowViewModel();

        public MainWindowTests()
        {
            ModuleManager.Instance.Register(new DocumentModule());
            ModuleManager.Instance.Register(new ControllerModule());
        }

        public void Dispose() => ModuleManager.Instance.Release();

        private static List<object> Listen(string module, string name)
        {
            var heard = new List<object>();
            ModuleManager.Instance.Event(module, name).AddListener(heard.Add);
            return heard;
        }

        /// <summary>
        /// Each row gives the command, the string the view passes, the event and the expected
        /// payload. Play sends 0d, pause and stop send null, "0.1" arrives as the double 0.1, and
        /// "2" as the int 2.
        /// </summary>
        [Theory]
        [InlineData(nameof(MainWindowViewModel.PlayCommand), null, "OnPlay", 0d)]
        [InlineData(nameof(MainWindowViewModel.PauseCommand), null, "OnPause", null)]
        [InlineData(nameof(MainWindowViewModel.StopCommand), null, "OnStop", null)]
        [InlineData(nameof(MainWindowViewModel.SetPlaySpeedCommand), "0.1", "OnSetPlaySpeed", 0.1)]
        [InlineData(nameof(MainWindowViewModel.ToBookmarkLineCommand), "2", "OnToBookmarkLine", 2)]
        public void PlaybackCommandReachesTheControllerModuleEvent(string command, string parameter, string eventName, object payload)
        {
            var heard = Listen(ModuleDef.ControllerModule, eventName);

            ((ICommand)typeof(MainWindowViewModel).GetProperty(command).GetValue(viewModel)).Execute(parameter);

            // Boxed payloads compare by value, so 2 must arrive as an int and 0.1 as a double.
            Assert.Equal(new[] { payload }, heard);
        }

        [Fact]
        public void TabSwitchTakesOnlyAnIndex()
        {
            var selected = new List<int>();
            viewModel.OnSwicthTabItemEvent += selected.Add;

            viewModel.SwitchTabItemCommand.Execute("1");
            // "home" is not an index, so no switch is raised for it.
            viewModel.SwitchTabItemCommand.Execute("home");

            Assert.Equal(new[] { 1 }, selected);
        }

        [Fact]
        public void LanguageSwitchIsAnnounced()
        {
            var announced = new List<string>();
            Action<string> listener = announced.Add;
            var thread = System.Threading.Thread.CurrentThread;
            var culture = thread.CurrentUICulture;
            // The listener is removed and the culture restored in finally, so a failed assertion
            // leaves neither behind on this thread.
            GlobalEvents.LanguageChanged.AddListener(listener);
            try
            {
                viewModel.MenuSwitchLanguageCommand.Execute("zh-CN");
                Assert.Equal("zh-CN", thread.CurrentUICulture.Name);
            }
            finally
            {
                GlobalEvents.LanguageChanged.RemoveListener(listener);
                thread.CurrentUICulture = culture;
            }

            Assert.Equal(new[] { "zh-CN" }, announced);
        }

        [Fact]
        public void HomeCardOpensTheFileAndTabHeaderClosesIt()
        {
            var opened = Listen(ModuleDef.DocumentModule, DocumentModule.OpenFileEventFlag);
            var closed = Listen(ModuleDef.DocumentModule, DocumentModule.CloseFileEventFlag);
            var item = new FileItem(Path.Combine(home, "script.txt"));

            // The file is never created; opening and closing only raise the events with the item.
            new HomePageViewModel().OpenFileCommand.Execute(item);
            new TabItemHeaderComponentViewModel(item).CloseCommand.Execute();

            Assert.Equal(new object[] { item }, opened);
            Assert.Equal(new object[] { item }, closed);
        }
    }
}
