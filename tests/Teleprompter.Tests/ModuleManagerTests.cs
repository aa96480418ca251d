using System.Collections.Generic;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Core.Bussiness;
using Teleprompter.Models.ViewModels;
using Xunit;

namespace Teleprompter.Tests
{
    public class ModuleManagerTests
    {
        [Fact]
        public void MessageReachesDocumentModuleAndItsEventReachesAListener()
        {
            var home = TestHome.Create();
            ModuleManager.Instance.Register(new DocumentModule());
            object heard = null;
            ServicesModule.Instance.Event("DocumentModule", "OnAddHistoryFileItem").AddListener(value => heard = value);
            var item = new FileItem(System.IO.Path.Combine(home, "script.txt"));

            ServicesModule<ModuleManager>.Instance.HandleMessage("DocumentModule", "AddHistoryItem", item);

            Assert.Same(item, heard);
            var history = (List<FileItem>)ModuleManager.Instance.HandleMessage("DocumentModule", "GetHistoryItems");
            Assert.Contains(item, history);
        }
    }
}
