/*
 * Wraps text whose words are not split by spaces, such as Chinese, where a whole run reaches the
 * overflow step as one word. Instead of moving the entire word to the next line, it cuts
 * characters from the end of the current piece until the piece fits, and it returns only the cut
 * tail.
 */
using Teleprompter.View.Extension;
using System.Collections.Generic;
using System.Text;

namespace Teleprompter.View.Text
{
    internal class ChineseWordWarpHandler : WordWarpHandler
    {
        public const float FontScale = 1f;

        public ChineseWordWarpHandler(double pixelPerDip, string fontFamily, double fontSize, double docWidth) : base(pixelPerDip, fontFamily, fontSize, docWidth)
        {
        }


        protected override string HandleOverflow(StringBuilder stringBuilder, string content)
        {
            var sb = new StringBuilder(stringBuilder.ToString());
            var size = Border.FontSize;
            var len = stringBuilder.Length;
            var len2 = len - 1;

            for (int i = 0; i < len;i++)
            { 
                stringBuilder.RemoveLastChar();
                var width = GetTextBorder(stringBuilder.ToString()).Item1;
                if(width <= Border.DocumentWidth)
                {
                    // i + 1 characters have been cut by now, so sb keeps the last i + 1 characters
                    // of the original as the overflow.
                    sb.Remove(0, sb.Length-i-1);
                    break;
                }
                // The skip treats each character as one font size wide: with size 20 and an excess
                // of 70, three more characters go at once. i advances by the same count and is
                // clamped at len - 1.
                var number = (int)((width - Border.DocumentWidth)/size);

                if(number>0)
                {
                    var i2 = i + number;
                    if (i2 >= len2)
                    {
                        i2 = len2;
                        number = len2 - i;
                    }
                    i = i2;
                    stringBuilder.RemoveTail(number);
                }
            }

            return sb.ToString();
        }
    }
}
