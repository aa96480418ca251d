/*
 * Keeps a list of recently opened files and per-file display settings in the user's roaming
 * application-data folder, writes text lines out as .txt, .doc or .docx files, and turns UI
 * actions such as bookmark, font and colour changes into named module events. Create must run
 * first, because it builds the folder path, the history file path and both lists that every other
 * method relies on. OpenFileDailog reuses a matching history item, so the file keeps the Guid that
 * names the per-file config read by LoadConfig and written by SaveConfig. History is stored as
 * JSON by SaveHistoryItems, which SaveConfig and Release both call. File reading goes through
 * DocumentReader, and any failure is logged and becomes null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Threading.Tasks;
using Teleprompter.Core.Services;
using Teleprompter.Core.Common;
using Teleprompter.Models;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using Teleprompter.Models.ViewModels;
using DotNetFramework.Extension.MVCFramework;

namespace Teleprompter.Core.Bussiness
{
    public class DocumentModule : BusinessModule
    {
        /// <summary>
        /// Each value is the name passed to Event to raise that event, so a value has to stay as it
        /// is to keep reaching the handlers registered under it.
        /// </summary>
        public const string SetFontSizeEventFlag = "OnSetFontSizeEvent";
        public const string SetTextLineSpacingEventFlag = "OnSetTextLineSpacingEvent";
        public const string AddBookmarkEventFlag = "OnAddBookmarkEvent";
        public const string RenameBookmarkEventFlag = "OnRenameBookmarkEvent";
        public const string RemoveBookmarkEventFlag = "OnRemoveBookmarkEvent";
        public const string ClearBookmarkEventFlag = "OnClearBookmarkEvent";
        public const string SetDocumentBackgroundColorEventFlag = "OnSetDocBackgroundColorEvent";
        public const string SetDocumentWidthSpacingEventFlag = "OnSeDocumentWidthSpacingEvent";
        public const string SetFontColorEventFlag = "OnSetFontColorEvent";
        public const string SetViewPositionEventFlag = "OnSetViewPositionEvent";
        public const string OpenFileEventFlag = "OnOpenFile";
        public const string CloseFileEventFlag = "OnCloseFile";
        public const string RemoveHistoryFileItemEventFlag = "OnRemoveHistoryFileItem";
        public const string AddHistoryFileItemEventFlag = "OnAddHistoryFileItem";
        public const string SavedHistoryItemsEventFlag = "OnSavedHistoryItems";

        public const string RefreshFileContentEventFlag = "OnRefreshContentsEvent";
        public const string SavedConfigEventFlag = "OnSavedConfig";

        /// <summary>
        /// Combined with AppRoamingFolder in Create to give the path of the JSON history list.
        /// </summary>
        public const string HistroyFileName = ".historyfile";
        /// <summary>
        /// Names the folder under ApplicationData. It must be set before Create runs, because
        /// Create reads it once to build AppRoamingFolder.
        /// </summary>
        public string ApplicationName { get; set; } = "Desview";
        public string AppRoamingFolder { get; set; }

        private string historyFilePath;
        /// <summary>
        /// Files passed to OpenFile and not yet closed. Contains keeps a file from being listed
        /// twice.
        /// </summary>
        private List<FileItem> openedFileItems;
        /// <summary>
        /// The in-memory recent-files list. SaveHistoryItems writes it to disk, and Release and
        /// SaveConfig both call SaveHistoryItems.
        /// </summary>
        private List<FileItem> historyFileItems;

        /// <summary>
        /// Returns ApplicationData joined with appName and creates that folder when it is missing.
        /// SpecialFolderOption.Create also creates the ApplicationData folder itself if it does not
        /// exist.
        /// </summary>
        public static string GetProgramDataFolderFromRoaming(string appName)
        {
            string path = System.Environment.GetFolderPath(
             System.Environment.SpecialFolder.ApplicationData,
             System.Environment.SpecialFolderOption.Create);
            path = System.IO.Path.Combine(path, appName);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        #region Save File
        /// <summary>
        /// Writes each entry on its own line. With null or empty contents the file is still created
        /// or truncated and left empty. Any exception, such as a bad path, gives false.
        /// </summary>
        public bool SaveTxtFile(DocumentSaveSetting setting)
        {
            bool result = true;
            try
            {
                using (StreamWriter sw = File.CreateText(setting.SavePath))
                {
                    if (setting.Contents != null && setting.Contents.Any())
                    {
                        foreach (var c in setting.Contents)
                        {
                            sw.WriteLine(c);
                        }
                        sw.Flush();
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        public bool SaveDocFile(DocumentSaveSetting setting)
        {
            string path = setting.SavePath;
            bool result = true;
            try
            {
                // Creates or truncates the target file first. A failure here is ignored and then
                // surfaces when SaveAs2 runs.
                File.Create(path).Close();
            }
            catch (Exception)
            {
            }
            // Starts a hidden Word instance through COM, so Word has to be installed. The finally
            // block quits it on every path.
            Microsoft.Office.Interop.Word.ApplicationClass WordApp = new Microsoft.Office.Interop.Word.ApplicationClass();
            object nullobj = System.Reflection.Missing.Value;
            WordApp.Visible = false;

            Microsoft.Office.Interop.Word.Document WordDoc = null;
            try
            {
                WordDoc = WordApp.Documents.Add(ref nullobj, ref nullobj, ref nullobj, ref nullobj);
                if (setting.Contents != null && setting.Contents.Any())
                {
                    foreach (var item in setting.Contents)
                    {
                        // Adds an empty paragraph and then sets the text of the last one, so each
                        // entry goes into its own paragraph in input order.
                        WordDoc.Paragraphs.Add(ref nullobj);
                        WordDoc.Paragraphs.Last.Range.Text = item;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                try
                {
                    // Runs even after a failure above, so the content added up to that point is
                    // still saved. A null WordDoc makes this call throw, which is caught and gives
                    // false.
                    WordDoc.SaveAs2(path, nullobj, nullobj,
                                             nullobj, nullobj, nullobj, nullobj, nullobj,
                                             nullobj, nullobj, nullobj, nullobj, nullobj, nullobj, nullobj, nullobj);
                }
                catch (Exception)
                {
                    result = false;
                }
                // The document is null when Word could not make one.
                WordDoc?.Close(nullobj, nullobj, nullobj);
                WordApp.Quit(nullobj, nullobj, nullobj);
            }
            return result;
        }

        /// <summary>
        /// Builds the document with NPOI instead of Word. Every entry becomes one paragraph holding
        /// a single non-bold run.
        /// </summary>
        public bool SaveDocxFile(DocumentSaveSetting setting)
        {
            bool result = false;
            // Both values are cast to int, which truncates them: a LineSpacing of 1.5 becomes 1
            // and a FontSize of 12.7 becomes 12.
            int lineSpacing = (int)setting.LineSpacing;
            int fontSize = (int)setting.FontSize;
            try
            {
                NPOI.XWPF.UserModel.XWPFDocument word = new NPOI.XWPF.UserModel.XWPFDocument();
                if (setting.Contents != null && setting.Contents.Any())
                {
                    foreach (var item in setting.Contents)
                    {
                        var p = word.CreateParagraph();
                        var r = p.CreateRun();
                        r.SetText(item);
                        r.FontSize = fontSize;
                        r.IsBold = false;

                        p.SpacingBeforeLines = lineSpacing;
                        p.SpacingAfterLines = lineSpacing;
                    }
                }
                // FileMode.Create overwrites any existing file. result becomes true only when
                // Write returns without throwing.
                word.Write(new FileStream(setting.SavePath, FileMode.Create));
                result = true;
            }
            catch (Exception)
            {

            }
            return result;
        }
        #endregion

        /// <summary>
        /// The order of these steps matters, because LoadHistoryItems creates the missing file
        /// through the historyFilePath field, not its path argument, so that field has to be set
        /// first.
        /// </summary>
        public override void Create(object arg = null)
        {
            base.Create(arg);

            AppRoamingFolder = GetProgramDataFolderFromRoaming(ApplicationName);
            historyFilePath = Path.Combine(AppRoamingFolder, HistroyFileName);
            openedFileItems = new List<FileItem>();
            historyFileItems = LoadHistoryItems(historyFilePath);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes a caller makes show up in what
        /// SaveHistoryItems writes.
        /// </summary>
        public List<FileItem> GetHistoryItems() => historyFileItems;
        /// <summary>
        /// The first time it runs it creates an empty history file and returns an empty list. After
        /// that it reads a JSON list of FileItemHistory and converts each entry with
        /// FileItem.FileItemHistoryToItem.
        /// </summary>
        private List<FileItem> LoadHistoryItems(string path)
        {
            var root = new List<FileItem>();
            if (!File.Exists(path))
            {
                File.CreateText(historyFilePath).Close();
                return root;
            }
            string context = File.ReadAllText(path);
            List<FileItemHistory> history = null;
            try
            {
                history = JsonConvert.DeserializeObject<List<FileItemHistory>>(context);
            }
            catch (Exception)
            {
                // A corrupted or partly written history is read as an empty one.
            }
            if (history == null || history.Count <= 0)
                return root;
            for (int i = 0; i < history.Count; i++)
            {
                root.Add(FileItem.FileItemHistoryToItem(history[i]));
            }
            return root;
        }

        public void EditFile(FileItem file)
        {
        }
        /// <summary>
        /// Raises the open event before recording the file. If a handler throws, the file is not
        /// added and the exception is logged. Contains compares files with FileItem's own equality.
        /// </summary>
        public void OpenFile(FileItem file)
        {
            try
            {
                Event(OpenFileEventFlag).Invoke(file);
                if (!openedFileItems.Contains(file))
                {
                    openedFileItems.Add(file);
                }
            }
            catch (Exception e)
            {
                ServicesModule<LogManager>.Instance.Error("Open File Exception!(" + e.Message + ")");
            }
        }

        /// <summary>
        /// After every close attempt, whether it succeeded or not, this forces a full garbage
        /// collection and waits for pending finalizers.
        /// </summary>
        public void CloseFile(FileItem file)
        {
            try
            {
                Event(CloseFileEventFlag).Invoke(file);
                openedFileItems.Remove(file);
            }
            catch (Exception e)
            {
                ServicesModule<LogManager>.Instance.Error("Close File Failed!(" + e.Message + ")");
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Shows a single-selection dialog for txt, doc, docx and pdf files and returns null when
        /// the user cancels.
        /// </summary>
        public FileItem OpenFileDailog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            FileItem result = null;
            dialog.RestoreDirectory = true;
            dialog.Filter = @"所有文件|*.txt;*.doc;*.docx;*.pdf";
            dialog.Multiselect = false;
            if (dialog.ShowDialog().Value)
            {
                string path = dialog.FileName;
                result = new FileItem(path);

                var item = HistoryFileItemExists(result);
                if (item != null)
                {
                    // The matched item is removed from the history list, so it is not in the saved
                    // history unless AddHistoryItem puts it back.
                    historyFileItems.Remove(item);
                    // The file keeps its history item, and with its Guid its saved settings.
                    result = item;
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search using FileItem.Equals. Returns the first stored match, or null when there
        /// is none.
        /// </summary>
        private FileItem HistoryFileItemExists(FileItem item)
        {
            FileItem result = null;
            for (int i = 0; i < historyFileItems.Count; i++)
            {
                if (historyFileItems[i].Equals(item))
                {
                    result = historyFileItems[i];
                    break;
                }
            }
            return result;
        }

        public void RemoveHistoryItem(FileItem item)
        {
            var fItem = HistoryFileItemExists(item);
            if (fItem != null)
            {
                historyFileItems.Remove(fItem);
                // The event receives the caller's item rather than the stored match that was
                // removed.
                Event(RemoveHistoryFileItemEventFlag).Invoke(item);
            }
        }

        public void AddHistoryItem(FileItem item)
        {
            // Adds the item without checking for duplicates, so calling this twice lists the same
            // file twice.
            historyFileItems.Add(item);
            Event(AddHistoryFileItemEventFlag).Invoke(item);
        }

        public void SaveHistoryItems()
        {
            var list = new List<FileItemHistory>();
            if (historyFileItems != null && historyFileItems.Count > 0)
            {
                for (int i = 0; i < historyFileItems.Count; i++)
                {
                    list.Add(new FileItemHistory(historyFileItems[i]));
                }
            }
            // The history file is always overwritten. An empty or null list is written as the JSON
            // text "[]".
            string json = JsonConvert.SerializeObject(list);
            using (StreamWriter sw = File.CreateText(historyFilePath))
            {
                sw.Write(json);
                sw.Flush();
                sw.Close();
            }
            // The event argument is the module itself, not the list.
            Event(SavedHistoryItemsEventFlag).Invoke(this);
        }

        #region config
        public ModuleEventArgs<FileConfigInfo> LoadConfig(FileItem file)
        {
            var result = new ModuleEventArgs<FileConfigInfo>();
            result.Result = FileConfigInfo.Defualt;
            // The config file is named with a dot followed by the file's Guid, so it stays valid
            // only while that FileItem keeps the same Guid.
            string configPath = Path.Combine(AppRoamingFolder, $".{file.Guid}");
            if (File.Exists(configPath))
            {
                try
                {
                    result.Result = JsonConvert.DeserializeObject<FileConfigInfo>(File.ReadAllText(configPath));
                }
                catch (Exception)
                {
                    result.Result = FileConfigInfo.Defualt;
                }
            }
            return result;
        }

        public void SaveConfig(FileItem item, FileConfigInfo info)
        {
            // Saves the history first, then overwrites this file's config and raises the event.
            // Exceptions from either write are not caught here.
            SaveHistoryItems();
            string configPath = Path.Combine(AppRoamingFolder, $".{item.Guid}");
            using (StreamWriter sw = File.CreateText(configPath))
            {
                string json = JsonConvert.SerializeObject(info);
                sw.Write(json);
                sw.Flush();
                sw.Close();
            }
            Event(SavedConfigEventFlag).Invoke(item);
        }
        #endregion

        #region event handler

        /// <summary>
        /// A file that cannot be read, for example a missing or locked one, is logged and gives
        /// null, as a file of an unknown type does.
        /// </summary>
        public async Task<IEnumerable<string>> ReadFileTaskAsync(string filePath)
        {
            IEnumerable<string> content = null;
            try
            {
                content = await DocumentReader.ReadFileAsync(filePath);
            }
            catch (Exception e)
            {
                ServicesModule<LogManager>.Instance.Error("Read File Failed!(" + e.Message + ")");
            }
            return content;
        }
        /// <summary>
        /// The callback runs after the read finishes and receives null when reading failed.
        /// </summary>
        public async void ReadFileAsync(string filePath, Action<IEnumerable<string>> onCompleted)
        {
            var content = await ReadFileTaskAsync(filePath);
            onCompleted?.Invoke(content);
        }

        /// <summary>
        /// Raises the refresh event synchronously with the lines it is given.
        /// </summary>
        public void RefreshFileContentAsync(IEnumerable<string> contents)
        {
            Event(RefreshFileContentEventFlag).Invoke(contents);
        }

        public override void Release(object arg)
        {
            // History is saved before the lists are cleared. Clearing them first would write an
            // empty history.
            SaveHistoryItems();
            openedFileItems?.Clear();
            historyFileItems?.Clear();
            base.Release(arg);
        }
        public void RenameBookMark(int lineNumber, string name)
        {
            // Packs the line number and the new name into a single KeyValueEntity for the event.
            Event(RenameBookmarkEventFlag).Invoke(new KeyValueEntity<int, string>(lineNumber, name));
        }
        public void AddBookMark(int lineNumber)
        {
            // AddBookMarkItem raises the same event with a BookmarkItemViewModel, so its handlers
            // can receive either an int or a view model. RemoveBookmark works the same way.
            Event(AddBookmarkEventFlag).Invoke(lineNumber);
        }
        public void AddBookMarkItem(BookmarkItemViewModel item)
        {
            Event(AddBookmarkEventFlag).Invoke(item);
        }
        public void RemoveBookMarkItem(BookmarkItemViewModel item)
        {
            Event(RemoveBookmarkEventFlag).Invoke(item);
        }
        public void RemoveBookMark(int lineNumber)
        {
            Event(RemoveBookmarkEventFlag).Invoke(lineNumber);
        }
        public void ClearBookmark()
        {
            // Raised with a null argument.
            Event(ClearBookmarkEventFlag).Invoke(null);
        }
        /// <summary>
        /// These setters pass their values through unchanged and do no range checks.
        /// </summary>
        public void SetFontSize(double fontSize)
        {
            Event(SetFontSizeEventFlag).Invoke(fontSize);
        }
        public void SetTextLineSpacing(double space)
        {
            Event(SetTextLineSpacingEventFlag).Invoke(space);
        }
        public void SetFontColor(System.Windows.Media.Color value)
        {
            Event(SetFontColorEventFlag).Invoke(value);
        }
        public void SetDocumentBackgroundColor(System.Windows.Media.Color value)
        {
            Event(SetDocumentBackgroundColorEventFlag).Invoke(value);
        }
        public void SetDocumentWidthSpacing(double value)
        {
            Event(SetDocumentWidthSpacingEventFlag).Invoke(value);
        }
        public void SetViewPosition(double value)
        {
            Event(SetViewPositionEventFlag).Invoke(value);
        }
        #endregion
    }
}
