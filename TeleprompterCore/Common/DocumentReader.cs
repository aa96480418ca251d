/*
 * Turns a document file into a sequence of text strings, choosing a reader by file extension. PDF
 * yields one string per page, .doc goes through a hidden Word instance, .docx through NPOI, and
 * .txt through a UTF-8 line read. The .doc, .docx and PDF readers are lazy iterators that keep
 * their file or Word instance open until enumeration ends; the async wrappers enumerate fully on a
 * thread-pool task. NLogger forwards to an NLog logger behind three on/off flags, and deletes
 * expired date-named log files when constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NPOI.XWPF.UserModel;
using Application = Microsoft.Office.Interop.Word.ApplicationClass;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using iText = iTextSharp;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;

namespace Teleprompter.Core.Common
{
    public static class DocumentReader
    {
        /// <summary>
        /// The token is only checked before the task starts; once ReadFile is running it is not
        /// cancelled. The file is read in full on the task, so the result is a list.
        /// </summary>
        public static Task<IEnumerable<string>> ReadFileAsync(string file, CancellationToken token)
        {
            return Task.Run<IEnumerable<string>>(() =>
            {
                return ReadFile(file)?.ToList();
            }, token);
        }

        /// <summary>
        /// Same as the overload above but without a cancellation token; a null from ReadFile stays
        /// null rather than becoming an empty list.
        /// </summary>
        public static Task<IEnumerable<string>> ReadFileAsync(string file)
        {
            return Task.Run<IEnumerable<string>>(() =>
            {
                return ReadFile(file)?.ToList();
            });
        }

        public static IEnumerable<string> ReadFile(string fileItem)
        {
            IEnumerable<string> result = null;
            // Lower-casing sends .PDF and .pdf the same way; any other extension, including none,
            // returns null rather than an empty sequence.
            string extension = Path.GetExtension(fileItem).ToLower();
            switch (extension)
            {
                case ".pdf":
                    result = ReadPdf(fileItem);
                    break;
                case ".doc":
                    result = ReadWordFromDoc(fileItem);
                    break;
                case ".docx":
                    result = ReadWordFromDocx(fileItem);
                    break;
                case ".txt":
                    result = ReadTxt(fileItem);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// This is an iterator, so Word starts only when enumeration begins; Close and Quit run
        /// when it ends, is stopped early or throws.
        /// </summary>
        public static IEnumerable<string> ReadWordFromDoc(string file)
        {
            var result = new List<string>();
            // 创建Word应用，由于调用了外部应用程序，会有一个后台进程一直在运行，所以使用完之后要关闭它。
            Application word = new Application();
            // Type.Missing passed by reference stands for each optional COM argument left at
            // Word's default, and isReadOnly opens the file read-only.
            object nothing = System.Type.Missing;
            object isReadOnly = true;
            object fileName = file;
            word.Visible = false;
            Microsoft.Office.Interop.Word.Document doc = null;
            try
            {
                doc = word.Documents.Open(ref fileName,
                               ref nothing, ref isReadOnly, ref nothing, ref nothing,
                               ref nothing, ref nothing, ref nothing, ref nothing,
                               ref nothing, ref nothing, ref nothing, ref nothing,
                               ref nothing, ref nothing, ref nothing);
            }
            catch (Exception ex)
            {
                //关闭当前文件
                doc?.Close(ref nothing, ref nothing, ref nothing);
                // 关闭后台进程
                word?.Quit(ref nothing, ref nothing, ref nothing);
                // When Open fails, the sequence ends empty instead of throwing, and the Word
                // instance is quit first.
                yield break;
            }

            try
            {
                foreach (Microsoft.Office.Interop.Word.Paragraph paragraph in doc.Paragraphs)
                {
                    // Trim removes the paragraph mark Word appends to each range's text;
                    // paragraphs that are empty after trimming are skipped.
                    var lines = paragraph.Range.Text.Trim();
                    if (string.IsNullOrEmpty(lines))
                        continue;
                    yield return lines;
                }
            }
            finally
            {
                doc?.Close(ref nothing, ref nothing, ref nothing);
                word?.Quit(ref nothing, ref nothing, ref nothing);
            }
        }

        static IEnumerable<string> ReadWordFromDocx(string file)
        {
            // The stream stays open while the caller enumerates and is disposed when enumeration
            // ends. Unlike the .doc reader, empty paragraphs come through as empty strings.
            using (Stream stream = File.OpenRead(file))
            {
                XWPFDocument doc = new XWPFDocument(stream);
                foreach (XWPFParagraph para in doc.Paragraphs)
                {
                    yield return para.ParagraphText.Trim();
                }
            }
        }

        static IEnumerable<string> ReadTxt(string file)
        {
            // Reads eagerly, so a missing file throws at the call to ReadFile rather than during
            // enumeration; blank lines are kept.
            return File.ReadAllLines(file, Encoding.UTF8).ToList();
        }

        /// <summary>
        /// Yields one string per page, not per line; pages with no text are skipped and page
        /// numbers start at 1. The reader is closed however the enumeration ends.
        /// </summary>
        static IEnumerable<string> ReadPdf(string file)
        {
            iText.text.pdf.PdfReader reader = new iText.text.pdf.PdfReader(file);
            try
            {
                int num = reader.NumberOfPages;
                for (int i = 1; i <= num; i++)
                {
                    string content = PdfTextExtractor.GetTextFromPage(reader, i);
                    if (!string.IsNullOrEmpty(content))
                    {
                        yield return content;
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }
    }

    /// <summary>
    /// 文件方式保存日志
    /// </summary>
    public class NLogger : DotNetFramework.Extension.MVCFramework.ILogger
    {
        public string LogsDirPath { get; private set; }
        /// <summary>
        /// Days a dated log file is kept. ClearLogFiles reads it inside the constructor, so a value
        /// set after construction, even through an object initializer, does not affect that
        /// cleanup.
        /// </summary>
        public double LogSaveDay { get; set; } = 7;
        /// <summary>
        /// These flags filter messages before NLog sees them; NLog's own configured levels still
        /// apply to whatever gets through.
        /// </summary>
        public bool Debugable { get; set; } = true;
        public bool Warnable { get; set; } = true;
        public bool Errorable { get; set; } = true;

        public NLogger()
        {
            LogsDirPath = Path.Combine(System.Environment.CurrentDirectory, "Logs");
            _logger = NLog.LogManager.GetCurrentClassLogger();
            // Cleanup runs once, at construction; files that expire later in the same run are not
            // removed.
            ClearLogFiles(LogsDirPath);
        }

        /// <summary>
        /// The params overloads hand the message and args to NLog as a format string with
        /// arguments.
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            if (Debugable)
                _logger.Debug(message, args);
        }

        public void Warn(string message, params object[] args)
        {
            if (Warnable)
                _logger.Warn(message, args);
        }

        public void Error(string message, params object[] args)
        {
            if (Errorable)
                _logger.Error(message, args);
        }

        public void Debug(string message)
        {
            if (Debugable)
                _logger.Debug(message);
        }

        public void Error(string message)
        {
            if (Errorable)
                _logger.Error(message);
        }

        public void Warn(string message)
        {
            if (Warnable)
                _logger.Warn(message);
        }

        private void ClearLogFiles(string dirRoot)
        {
            // Only this folder's top level is checked, and the constructor does not create it.
            if (!Directory.Exists(dirRoot))
                return;
            var items = Directory.GetFiles(dirRoot);
            if (items == null || items.Length == 0)
                return;
            for (int i = 0; i < items.Length; i++)
            {
                string file = items[i];
                var dateStr = Path.GetFileNameWithoutExtension(file);
                // Only files whose name without extension parses as a date are considered; others
                // are left alone. Example: with LogSaveDay 7, a file named for a day at midnight
                // is deleted once the current time is later than midnight seven days on.
                if (DateTime.TryParse(dateStr, out var date))
                {
                    if (DateTime.Now.CompareTo(date.AddDays(LogSaveDay)) > 0)//已过期
                    {
                        try
                        {
                            // A file that cannot be deleted, for example one still in use, is
                            // skipped silently.
                            File.Delete(file);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        private NLog.ILogger _logger;
    }
}
