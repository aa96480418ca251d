/*
 * A numeric size with its display name; the toolbar builds entries 10 to 200, each named by its
 * number.
 */
namespace Teleprompter.Models
{
    public class FontSize
    {
        public double Size { get; set; }
        public string Name { get; set; }

        public FontSize()
        {
        }

        public FontSize(double size, string name)
        {
            Size = size;
            Name = name;
        }
    }
}
