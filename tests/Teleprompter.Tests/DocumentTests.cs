/*
 * Drives DocumentModule by method name through ModuleManager.HandleMessage, as the program does.
 * It covers saving and reading scripts as txt, docx, doc and pdf, the recent-file history, and
 * per-file settings. Each test gets a fresh home from TestHome.Create and a newly registered
 * module. Some tests release and register again to see what survives on disk. Reads go through the
 * viewer view model as an opened tab does. Its callback completes a TaskCompletionSource that the
 * test waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DotNetFramework.Extension.MVCFramework;
using DotNetFramework.Extension.MVCFramework.Services;
using Teleprompter.Core.Bussiness;
using Teleprompter.Models;
using Teleprompter.Models.ViewModels;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Teleprompter.Tests
{
    /// <summary>
    /// Scripts and their history, through the document module as the program registers it.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>
        /// Each format's save must give back these three lines in this order.
        /// </summary>
        private static readonly string[] Script = { "First line", "Second line", "Third line" };

        private readonly string home = TestHome.Create();

        public DocumentTests()
        {
            ModuleManager.Instance.Register(new DocumentModule());
        }

        /// <summary>
        /// The named method gets args as its arguments, and callers cast its result.
        /// </summary>
        private static object Send(string method, params object[] args) =>
            ModuleManager.Instance.HandleMessage(ModuleDef.DocumentModule, method, args);

        /// <summary>
        /// Font size and line spacing are fixed; only Contents is compared after reading back.
        /// </summary>
        private static bool Save(string method, string path) =>
            (bool)Send(method, new DocumentSaveSetting { SavePath = path, FontSize = 20, LineSpacing = 1, Contents = Script });

        /// <summary>
        /// Opens the file as a tab does: its view model loads the content through the module. The
        /// file is gone before the lines are looked at, as the load has read it in full.
        /// </summary>
        private static List<string> ReadAsTab(string path)
        {
            var loaded = new TaskCompletionSource<IEnumerable<string>>();
            // The load hands its lines to this callback. A second call would throw in SetResult.
            var viewModel = new SpeechViewerViewModel(new FileItem(path), lines => loaded.SetResult(lines));
            viewModel.LoadFileContentCommand.Execute();
            // Wait gives false after ten seconds, failing the assertion instead of blocking.
            Assert.True(loaded.Task.Wait(10000));
            File.Delete(path);
            return loaded.Task.Result.ToList();
        }

        [Theory]
        [InlineData("SaveTxtFile", ".txt")]
        [InlineData("SaveDocxFile", ".docx")]
        [InlineData("SaveDocFile", ".doc")]
        public void SavedScriptReadsBackWithTheSameLines(string method, string extension)
        {
            // The extension chooses the format together with the save method.
            var path = Path.Combine(home, "script" + extension);

            Assert.True(Save(method, path));

            Assert.Equal(Script, ReadAsTab(path));
        }

        [Fact]
        public void NewDocxIsAWordDocumentWithNoLines()
        {
            var path = Path.Combine(home, "new.docx");

            // With only SavePath set, the new document reads back with no lines.
            Assert.True((bool)Send("SaveDocxFile", new DocumentSaveSetting { SavePath = path }));

            Assert.Empty(ReadAsTab(path));
        }

        [Fact]
        public void PdfIsReadOneStringAPage()
        {
            // Two A4 pages with one line each. The reader gives one string per page, and Trim
            // drops surrounding whitespace before comparing.
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            builder.AddPage(PageSize.A4).AddText("Page one", 12, new PdfPoint(50, 700), font);
            builder.AddPage(PageSize.A4).AddText("Page two", 12, new PdfPoint(50, 700), font);
            var path = Path.Combine(home, "script.pdf");
            File.WriteAllBytes(path, builder.Build());

            Assert.Equal(new[] { "Page one", "Page two" }, ReadAsTab(path).Select(page => page.Trim()));
        }

        [Fact]
        public async Task UnknownExtensionOrUnreadableFileReadsAsNull()
        {
            var path = Path.Combine(home, "script.rtf");
            File.WriteAllText(path, "text");
            var missing = Path.Combine(home, "missing.txt");

            // An unsupported extension and a missing file both give a null result instead of an
            // exception. ReadFileAsync passes null to its callback in the same case.
            Assert.Null(await (Task<IEnumerable<string>>)Send("ReadFileTaskAsync", path));
            Assert.Null(await (Task<IEnumerable<string>>)Send("ReadFileTaskAsync", missing));
            var read = new TaskCompletionSource<IEnumerable<string>>();
            Send("ReadFileAsync", missing, (Action<IEnumerable<string>>)read.SetResult);
            Assert.True(read.Task.Wait(10000));
            Assert.Null(read.Task.Result);
        }

        [Fact]
        public void FailedWordSaveIsReported()
        {
            // Saving into a folder that does not exist returns false.
            Assert.False(Save("SaveDocFile", Path.Combine(home, "missing folder", "script.doc")));
        }

        [Fact]
        public async Task TabModelSavesWordAndReportsPdfAsNotSaved()
        {
            var item = new FileItem(Path.Combine(home, "script.txt"));
            var tab = new SpeechViewViewModel(item, lines => { });
            tab.DocumentTextViwer.RefreshContents(Script);
            var docx = Path.Combine(home, "copy.docx");

            // A docx save succeeds and points the item at the new path. The pdf save returns false
            // and leaves the item on the docx, as the next assertion shows.
            Assert.True(await tab.SaveAsync(docx));
            Assert.False(await tab.SaveAsync(Path.Combine(home, "copy.pdf")));

            Assert.Equal(docx, item.FileInfo.FullName);
            Assert.Equal(Script, ReadAsTab(docx));
        }

        [Fact]
        public void NewOrOpenedFileIsAddedToHistoryThenOpened()
        {
            // Made before the item is added, yet its list holds the item afterwards, so it follows
            // the module's history.
            var homePage = new HomePageViewModel();
            var opened = new List<object>();
            ModuleManager.Instance.Event(ModuleDef.DocumentModule, DocumentModule.OpenFileEventFlag).AddListener(opened.Add);
            var path = Path.Combine(home, "new.txt");
            File.Create(path).Close();
            var item = new FileItem(path);

            Send("AddHistoryItem", item);
            Send("OpenFile", item);

            // The open event carried the item exactly once.
            Assert.Equal(new object[] { item }, opened);
            Assert.Same(item, homePage.HistoryFiles.Single());
        }

        [Fact]
        public void HistoryIsSavedOnReleaseAndLoadedOnCreate()
        {
            var item = new FileItem(Path.Combine(home, "script.txt"));
            Send("AddHistoryItem", item);

            // Release writes the history and a new module reads it. The Guid must survive too,
            // since settings files are named from it.
            ModuleManager.Instance.Release();
            ModuleManager.Instance.Register(new DocumentModule());

            var loaded = ((List<FileItem>)Send("GetHistoryItems")).Single();
            Assert.Equal(item, loaded);
            Assert.Equal(item.Guid, loaded.Guid);
        }

        [Fact]
        public void CorruptedHistoryIsReadAsEmpty()
        {
            // Truncated JSON in the history file, in the roaming program folder, before the module
            // is registered. The module reads it as an empty history instead of failing.
            File.WriteAllText(Path.Combine(DocumentModule.GetProgramDataFolderFromRoaming("Desview"), DocumentModule.HistroyFileName), "[{\"FileName\":");

            ModuleManager.Instance.Register(new DocumentModule());

            Assert.Empty((List<FileItem>)Send("GetHistoryItems"));
        }

        [Fact]
        public void FileThatNoLongerExistsStaysInHistoryUntilRemoved()
        {
            // The file is never created, yet the item survives saving and reloading the history.
            // It goes only on RemoveHistoryItem, which clears both the view model and the module.
            var item = new FileItem(Path.Combine(home, "gone.txt"));
            Send("AddHistoryItem", item);
            Send("SaveHistoryItems");
            ModuleManager.Instance.Register(new DocumentModule());
            var homePage = new HomePageViewModel();
            var listed = homePage.HistoryFiles.Single();
            Assert.False(listed.FileInfo.Exists);

            Send("RemoveHistoryItem", listed);

            Assert.Empty(homePage.HistoryFiles);
            Assert.Empty((List<FileItem>)Send("GetHistoryItems"));
        }

        [Fact]
        public void SavedSettingsComeBackForTheSameFile()
        {
            var item = new FileItem(Path.Combine(home, "script.txt"));
            var config = FileConfigInfo.Defualt;
            config.Marks.Add(new BookmarkItemViewModel(1, 2, "Intro"));
            config.FontSize = new FontSize(40, "40");
            config.FontColor = new TeleprompterColor { r = 10, g = 20, b = 30, a = 255 };
            config.BackgroundColor = new TeleprompterColor { r = 1, g = 2, b = 3, a = 4 };
            config.LineSpace = 6;
            config.DocWidth = 7;
            config.PlaySpeed = 1.5;
            config.Progress = 0.25f;
            config.ViewPosition = 70;

            // Every field was set away from its default, so each one's round trip through
            // SaveConfig and LoadConfig is visible.
            Send("SaveConfig", item, config);
            var loaded = ((ModuleEventArgs<FileConfigInfo>)Send("LoadConfig", item)).Result;

            var mark = loaded.Marks.Single();
            Assert.Equal((1, 2, "Intro"), (mark.Id, mark.LineNumber, mark.Name));
            Assert.Equal(40, loaded.FontSize.Size);
            Assert.Equal(config.FontColor, loaded.FontColor);
            Assert.Equal(config.BackgroundColor, loaded.BackgroundColor);
            Assert.Equal((6d, 7d, 1.5, 0.25f, 70d), (loaded.LineSpace, loaded.DocWidth, loaded.PlaySpeed, loaded.Progress, loaded.ViewPosition));
            // A new viewer for the same item shows the saved font size, line spacing and view
            // position in its toolbar.
            var toolbar = new SpeechViewerViewModel(item, lines => { }).SpeechToolbarData;
            Assert.Equal((40d, 6d, 70), (toolbar.SelectedFontSize.Size, toolbar.LineSpacing, toolbar.ViewPosition));
        }

        [Fact]
        public void MissingOrUnreadableSettingsGiveTheDefaults()
        {
            var missing = new FileItem(Path.Combine(home, "script.txt"));
            var unreadable = new FileItem(Path.Combine(home, "other.txt"));
            // A settings file is named by a dot and the item's Guid in the same folder. Unparsable
            // content gives the same defaults as no file at all.
            File.WriteAllText(Path.Combine(DocumentModule.GetProgramDataFolderFromRoaming("Desview"), "." + unreadable.Guid), "{not json");

            foreach (var item in new[] { missing, unreadable })
            {
                var loaded = ((ModuleEventArgs<FileConfigInfo>)Send("LoadConfig", item)).Result;
                Assert.Equal(FileConfigInfo.Defualt.FontSize.Size, loaded.FontSize.Size);
                Assert.Empty(loaded.Marks);
            }
        }
    }
}
