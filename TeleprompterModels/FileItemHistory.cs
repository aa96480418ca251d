/*
 * Flat snapshot of an opened file (name, full path, extension, Guid and last open time) taken from
 * a FileItem; FileItem.FileItemHistoryToItem rebuilds the item from FullFileName and restores the
 * Guid and Time.
 */
using System;



namespace Teleprompter.Models
{
    public class FileItemHistory
    {
        public FileItemHistory()
        {

        }

        public FileItemHistory(ViewModels.FileItem fileItem)
        {
            FileName = fileItem.FileInfo.Name;
            FullFileName = fileItem.FileInfo.FullName;
            Extension = fileItem.FileInfo.Extension;
            Guid = fileItem.Guid;
            LastOpenTime = fileItem.Time;
        }

        public string FileName { get; set;}
        public string FullFileName { get; set; }
        public string Extension { get; set; }
        public string LastOpenTime { get; set; }
        public string Guid { get; set; }//文件唯一标识
    }
}
