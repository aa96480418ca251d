/*
 * Splits one source line into pieces that fit the document width, measuring text with WPF's
 * FormattedText and the settings in Border. Words are appended one at a time. When the accumulated
 * text becomes too wide, HandleOverflow trims the current piece and returns what must start the
 * next one. Text still pending after the last word comes back as OverflowText rather than as a
 * piece.
 */
using Teleprompter.View.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Teleprompter.View.Text
{
    /// <summary>
    /// 文字自动换行处理
    ///
    /// 这里考虑到需要和后续的新文本结合到一起,不是一次性处理,因此返回过长的文本
    /// </summary>
    public abstract class WordWarpHandler : IWordWrapHandler<WordWrapObject>
    {
        /// <summary>
        /// 一个制表符相当于四个空格
        /// </summary>
        public const int TabSize = 4;


        /// <summary>
        /// 边界
        /// </summary>
        public WordWarpBorder Border { get; set; }
        public virtual WordWrapObject WordWrap(String line)
        {
            var words = LineToWords(line);
            WordWrapObject warped = new WordWrapObject();

            StringBuilder sb = new StringBuilder();
            StringBuilder sbLine = new StringBuilder();
            List<string> list = new List<string>();
            for (var i = 0; i < words.Length; i++)
            {
                // Each word gets a trailing space back, so pieces keep their spacing; sbLine only
                // carries text returned by HandleOverflow into the next piece.
                var word = words[i] + " ";
                sbLine.Append(word);
                sb.Append(sbLine);
                sbLine.Clear();
                // For example, with width 100, if "aa bb " measures over 100, the base
                // HandleOverflow strips "bb " and "aa " is stored as a piece. If "bb" was the last
                // word, Texts is ["aa "] and OverflowText is "bb ".
                if (GetTextBorder(sb.ToString()).Item1 > Border.DocumentWidth)
                {
                    var overflowText = HandleOverflow(sb, word);

                    sbLine.Append(overflowText);
                    list.Add(sb.ToString());
                    sb.Clear();
                }
            }

            if (sb.Length > 0)
            {
                list.Add(sb.ToString());
            }

            warped.Texts = list;
            warped.OverflowText = sbLine.ToString();
            return warped;
        }

        protected virtual string[] LineToWords(String line)
        {
            // Tabs become four spaces before the split, and each extra space yields an empty entry
            // that comes back as a single space: "a\tb" gives the words "a ", " ", " ", " " and "b
            // ", which rebuild "a    b ".
            return line.Replace("\t", new String(' ', TabSize)).Replace(Environment.NewLine," ").Split(' ');
        }

        /// <summary>
        /// 正对中文、英文对当前文本块进行修整
        /// </summary>
        /// <param name="stringBuilder">当前文本块</param>
        /// <param name="content">新增文本内容</param>
        /// <returns>返回处理后的文本</returns>
        protected virtual string HandleOverflow(StringBuilder stringBuilder, string content)
        {
            //去掉word长度
            stringBuilder.Remove(stringBuilder.Length - content.Length, content.Length);
            //当前行文本结束,返回word
            return content;
        }

        public WordWarpHandler(double pixelPerDip, string fontFamily, double fontSize, double docWidth)
        {
            Border = new WordWarpBorder()
            {
                PixelsPerDip = pixelPerDip,
                FontFamily = fontFamily,
                FontSize = fontSize,
                DocumentWidth = docWidth
            };
        }

        public (double,double) GetTextBorder(String text)
        {
            return GetTextBorder(Border, text);
        }

        public static (double,double) GetTextBorder(WordWarpBorder document, string text)
        {
            var formattedText = new FormattedText(text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(document.FontFamily),
                document.FontSize,
                Brushes.Black,
                document.PixelsPerDip);

            // Returns the measured width and height; the callers shown use only the width (Item1).
            return (formattedText.Width, formattedText.Height);
        }
    }


}
