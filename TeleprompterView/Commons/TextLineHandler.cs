/*
 * Splits text into display lines by character count and measures strings with WPF text formatting.
 * BuildLinesTaskAsync runs the wrapping on a pool thread and flattens the lines that WordWrap
 * yields for each input paragraph into one list. WordWrap breaks at the last space that fits and
 * forces a break where a run of characters has none. listBoxWordWrap2 is a separate wrapper that
 * works on space-separated words. The GetFontWidthHeight overloads return the rendered width and
 * height of a string for a given font.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Teleprompter.View.Components.DocumentTextViewer;

namespace Teleprompter.View.Commons
{
    class TextLineHandleInfo
    {
        public IEnumerable<string> Texts { get; set; }

        public IEnumerable<string> OverflowTexts { get; set; }
    }

    internal static class TextLineHandler
    {
        /// <summary>
        /// The width is truncated to an int and counted in characters, not pixels: 40.9 allows 40
        /// characters per line. The work runs through Task.Factory.StartNew so the calling thread
        /// is not blocked while wrapping.
        /// </summary>
        public static async Task<IEnumerable<string>> BuildLinesTaskAsync(double lineMaxWidth,
            IEnumerable<string> lines)
        {
            return await Task.Factory.StartNew(() =>
            {
                return BuildLines(lineMaxWidth, lines);
            }).ConfigureAwait(false);
        }

        private static IEnumerable<string> BuildLines(DocumentTextParams documentTextParams,double lineMaxWidth, IEnumerable<string> lines)
        {
            List<string> array = new List<string>();

            foreach (var line in lines)
            {
                array.AddRange(WordWrap(line, (int)lineMaxWidth, DocumentLineHandler.TabSize));
            }
            return array;
           
        }

        private static IEnumerable<string> BuildLines(double lineMaxWidth, IEnumerable<string> lines)
        {
            List<string> array = new List<string>();

            foreach (var line in lines)
            {
                array.AddRange(WordWrap(line, (int)lineMaxWidth, DocumentLineHandler.TabSize));
            }
            return array;

        }

        /// <summary>
        /// Returns an empty list for null, empty or input no longer than textWidth. Otherwise a
        /// word is added while the joined line is shorter than textWidth, and the line is emitted
        /// once the next word would push it past textWidth. Trace for aa bb cc at width 4: aa plus
        /// bb gives length 5, so aa is emitted, then likewise bb, and cc, being the last word, is
        /// emitted trimmed.
        /// </summary>
        public static List<string> listBoxWordWrap2(string inputStr, int textWidth)
        {
            List<string> finalStringText = new List<string>();
            List<string> wordBankList = new List<string>();
            string str = inputStr;
            if (str != "" && str != null)
            {
                if (str.Length > textWidth)
                {
                    string[] wordBankStr = str.Split(' ');
                    string listItemStr = "";

                    for (int i = 0; i < wordBankStr.Length; i++)
                    {
                        wordBankList.Add(wordBankStr[i]);
                        listItemStr = String.Join(" ", wordBankList.ToArray());

                        if (listItemStr.Length < textWidth && i < wordBankStr.Length - 1)
                        {
                            wordBankList.Add(wordBankStr[i + 1]);

                            if (String.Join(" ", wordBankList.ToArray()).Length > textWidth)
                            {
                                finalStringText.Add(listItemStr);
                                wordBankList.Clear();
                            }
                            else
                            {
                                // The word just added is the last one; Remove would take an
                                // earlier copy of the same word.
                                wordBankList.RemoveAt(wordBankList.Count - 1);
                            }

                        }
                        else if (i == wordBankStr.Length - 1)
                        {
                            finalStringText.Add(listItemStr.Trim());
                            wordBankList.Clear();
                        }
                    }
                }
            }

            return finalStringText;
        }

        public static IEnumerable<string> WordWrap(string paragraph, int MaxWidth, int tabSize = DocumentLineHandler.TabSize)
        {
            // A non-positive width yields no lines at all, not even the unwrapped text. As this is
            // an iterator, this check and the exception for a null paragraph happen only when
            // enumeration starts.
            if (MaxWidth <= 0) yield break;
            // Tabs become tabSize spaces before the length is measured, and only the exact
            // Environment.NewLine sequence separates lines.
            var lines = paragraph.Replace("\t", new string(' ', tabSize))
                             .Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                string process = lines[i];
                List<string> wrapped = new List<string>();

                // Example at width 8: hello world finds the space at 5, yields hello and continues
                // with world. At width 3, abcdefgh has no space, so one is inserted at 3, giving
                // abc, then def, then gh.
                while (process.Length > MaxWidth)
                {
                    int index = Math.Min(MaxWidth, process.Length);

                    // add a space if none exists before the cut
                    int spaceIndex = process.LastIndexOf(' ', index);
                    // A space at position 0 also counts as none, so a leading space cannot produce
                    // an empty line. The inserted space forces a hard cut at MaxWidth.
                    if (spaceIndex <= 0)
                        process = process.Insert(index, " ");

                    spaceIndex = process.LastIndexOf(' ', index);
                    wrapped.Add(process.Substring(0, spaceIndex));
                    process = process.Remove(0, spaceIndex + 1);
                }

                foreach (string wrap in wrapped)
                {
                    yield return wrap;
                }

               // The remainder is always yielded, so an empty input line produces one empty output
               // line.
               yield return process;
            }
        }

        /// <summary>
        /// 获取指定字符宽高
        /// </summary>
        public static (double,double) GetFontWidthHeight(DocumentTextParams document,string text)
        {
            // Measures in device-independent units at the given pixelsPerDip; the brush is
            // required by the constructor but does not affect the size.
            var formatText = new System.Windows.Media.FormattedText(
                    text,
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new System.Windows.Media.Typeface(document.fontFamily),
                    document.fontSize,
                    System.Windows.Media.Brushes.Black,document.pixelsPerDip);
            return (formatText.Width, formatText.Height);
        }

        public static (double,double) GetFontWidthHeight(double pixelsPerDip,string text, double fontSize, string fontFamily)
        {
            var formatText = new System.Windows.Media.FormattedText(
                  text,
                  System.Globalization.CultureInfo.CurrentCulture,
                  System.Windows.FlowDirection.LeftToRight,
                  new System.Windows.Media.Typeface(fontFamily),
                  fontSize,
                  System.Windows.Media.Brushes.Black,
                  pixelsPerDip);
            return (formatText.Width,formatText.Height);
        }
    }
}
