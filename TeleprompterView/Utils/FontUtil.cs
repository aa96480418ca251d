/*
 * Measures the rendered width and height of a string, in device-independent units, for a given
 * font family, size and DPI scale, laid out left to right in the current culture.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Teleprompter.View.Utils
{
    internal class FontUtil
    {
        public static (double width, double height) GetFontWidthHeight(double pixelsPerDip, string text, double fontSize, string fontFamily)
        {
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                   new Typeface(fontFamily), fontSize, Brushes.Black, pixelsPerDip);
            return (formattedText.Width, formattedText.Height);
        }
    }
}
