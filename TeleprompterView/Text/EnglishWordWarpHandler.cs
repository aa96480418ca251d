/*
 * Uses the base wrapping unchanged, so an overflowing word moves whole to the next line.
 */
namespace Teleprompter.View.Text
{
    public class EnglishWordWarpHandler : WordWarpHandler
    {
        public EnglishWordWarpHandler(double pixelPerDip, string fontFamily, double fontSize, double docWidth) : base(pixelPerDip, fontFamily, fontSize, docWidth)
        {
        }
    }
}
