/*
 * Carries a save path, font size, line spacing and a sequence of text lines, with no behaviour.
 */
using System.Collections.Generic;

namespace Teleprompter.Models
{
    public class DocumentSaveSetting
    {
        public string SavePath { get; set; }

        public double FontSize { get; set; }

        public double LineSpacing { get; set; }

        public IEnumerable<string> Contents { get; set; }
    }
}
