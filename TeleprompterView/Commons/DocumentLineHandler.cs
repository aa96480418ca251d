/*
 * Rewraps text lines to fit a document width, choosing the Chinese wrapping handler for zh_CN and
 * the English one for any other language, and passing the font and DPI data to it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace Teleprompter.View.Commons
{
    /// <summary>
    /// 处理文本内容，根据界面宽度(DocumentPanel.ActutalWidth)重新排版渲染
    /// </summary>
    internal class DocumentLineHandler
    {
        /// <summary>
        /// 一个Tab字符以4个空格处理
        /// </summary>
        public const int TabSize = 4;

        public Text.WordWarpHandler Handler { get;  set; }

        public DocumentLineHandler(double pixelPerDip, string fontFamily, double fontSize, double docWidth, TextLanguage language)
        {
            switch (language)
            {
                case TextLanguage.zh_CN:
                    Handler = new Text.ChineseWordWarpHandler(pixelPerDip, fontFamily, fontSize, docWidth);
                    break;
                default:
                    Handler = new Text.EnglishWordWarpHandler(pixelPerDip, fontFamily, fontSize, docWidth);
                    break;
            }
        }

        /// <summary>
        /// Runs the wrapping on a thread-pool task; ConfigureAwait(false) means the caller resumes
        /// off the UI thread.
        /// </summary>
        public async Task<IEnumerable<string>> HandleTaskAsync(IEnumerable<string> texts)
        {
            return await Task.Factory.StartNew(() => Handle(texts)).ConfigureAwait(false);
        }

        public IEnumerable<string> Handle(IEnumerable<string> texts)
        {
            var wordWarpObject = default(Text.WordWrapObject);
            var list = new List<string>();
            foreach (var text in texts)
            {
                var concatText = text;
                // Text left over from wrapping the previous line is prepended, so a line that did
                // not fit flows into the start of the next one.
                if (wordWarpObject != null && !string.IsNullOrEmpty(wordWarpObject.OverflowText))
                {
                    concatText = wordWarpObject.OverflowText + concatText;
                }
                wordWarpObject = Handler?.WordWrap(concatText);
                list.AddRange(wordWarpObject.Texts);
            }

            // After the last input line, the overflow is wrapped again and again until none
            // remains, so no text is dropped; empty input returns an empty list.
            while (wordWarpObject != null && !string.IsNullOrEmpty(wordWarpObject.OverflowText))
            {
                wordWarpObject = Handler?.WordWrap(wordWarpObject.OverflowText);
                list.AddRange(wordWarpObject.Texts);
            }

            return list;
        }
    }
}
