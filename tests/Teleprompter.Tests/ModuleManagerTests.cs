/*
 * Checks routing through ModuleManager, reached also as ServicesModule and
 * ServicesModule<ModuleManager>: a message reaches DocumentModule, and its event reaches a
 * listener. It also checks that constructing NLogger deletes dated log files older than a week
 * from the Logs folder of a fresh home.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Core.Bussiness;
using Teleprompter.Core.Common;
using Teleprompter.Models.ViewModels;
using Xunit;

namespace Teleprompter.Tests
{
    /// <summary>
    /// What the program's start joins: the module manager and the logger.
    /// </summary>
    public class ModuleManagerTests
    {
        [Fact]
        public void MessageReachesDocumentModuleAndItsEventReachesAListener()
        {
            var home = TestHome.Create();
            ModuleManager.Instance.Register(new DocumentModule());
            object heard = null;
            // Listening by module and event name, and Same shows that the item itself is passed
            // on.
            ServicesModule.Instance.Event("DocumentModule", "OnAddHistoryFileItem").AddListener(value => heard = value);
            var item = new FileItem(System.IO.Path.Combine(home, "script.txt"));

            ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "AddHistoryItem", item);

            Assert.Same(item, heard);
            var history = (List<FileItem>)ModuleManager.Instance.HandleMessage("DocumentModule", "GetHistoryItems");
            Assert.Contains(item, history);
        }

        [Fact]
        public void LoggerClearsLogFilesOlderThanAWeek()
        {
            var logs = Directory.CreateDirectory(Path.Combine(TestHome.Create(), "Logs")).FullName;
            // Eight days old goes, six days old stays, and a name that is not a date is left
            // alone.
            var old = Path.Combine(logs, DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd") + ".log");
            var recent = Path.Combine(logs, DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd") + ".log");
            var other = Path.Combine(logs, "notes.log");
            foreach (var file in new[] { old, recent, other })
                File.WriteAllText(file, "log");

            // The constructor alone does the clearing.
            new NLogger();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Assert.True(File.Exists(other));
        }
    }
}
