/*
 * Backs a tab header for one file. Its close command only sends a CloseFile message carrying the
 * header's FileItem, and nothing here changes the tab itself.
 */
using DotNetFramework.Extension.MVCFramework;
using Prism.Commands;


namespace Teleprompter.Models.ViewModels
{
    public class TabItemHeaderComponentViewModel
    {
        public FileItem Item { get; set; }
        public DelegateCommand CloseCommand { get; set; }
        public TabItemHeaderComponentViewModel(FileItem item)
        {
            Item = item;
            CloseCommand = new DelegateCommand(ExecuteCloseTabItemCommand);
        }
        //Close the documentTextViwer,Close Form.
        public void ExecuteCloseTabItemCommand()
        {
            //Close This tablItemViewer by fileitem
            ServicesModule.Instance.HandleMessage("DocumentModule", "CloseFile", Item);
        }
    }
}
