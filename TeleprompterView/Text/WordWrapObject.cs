/*
 * Result of wrapping one line: the fitted pieces and the carried-over text.
 */
using System;
using System.Collections.Generic;

namespace Teleprompter.View.Text
{
    public class WordWrapObject
    {
        public IEnumerable<String> Texts { get; set; }
        public String OverflowText { get; set; }
    }
}
