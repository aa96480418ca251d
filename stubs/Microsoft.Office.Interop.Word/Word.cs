// Plain stand-in for Word, a host program reached through COM that this machine does not have.
// It keeps a document's paragraphs and stores them as UTF-8 text, one paragraph a line: enough for
// DocumentReader and DocumentModule to write and read paragraphs. It is not the .doc format.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class ApplicationClass
    {
        public bool Visible { get; set; }

        public Documents Documents { get; } = new Documents();

        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }

        public void Quit(object saveChanges, object originalFormat, object routeDocument)
        {
        }
    }

    public class Documents
    {
        public Document Add(ref object template, ref object newTemplate, ref object documentType, ref object visible)
        {
            return new Document(new string[0]);
        }

        /// <summary>
        /// Reads the paragraphs of the file; the options are not used.
        /// </summary>
        public Document Open(ref object fileName, ref object option2, ref object option3, ref object option4,
            ref object option5, ref object option6, ref object option7, ref object option8, ref object option9,
            ref object option10, ref object option11, ref object option12, ref object option13,
            ref object option14, ref object option15, ref object option16)
        {
            return new Document(File.ReadAllLines((string)fileName));
        }
    }

    public class Document
    {
        public Document(IEnumerable<string> lines)
        {
            Paragraphs = new Paragraphs(lines);
        }

        public Paragraphs Paragraphs { get; }

        /// <summary>
        /// Writes the paragraphs to the file; the options are not used.
        /// </summary>
        public void SaveAs2(object fileName, params object[] options)
        {
            File.WriteAllLines((string)fileName, Paragraphs.Cast<Paragraph>().Select(p => p.Range.Text));
        }

        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }

        public void Close(object saveChanges, object originalFormat, object routeDocument)
        {
        }
    }

    public class Paragraphs : IEnumerable
    {
        private readonly List<Paragraph> items;

        internal Paragraphs(IEnumerable<string> lines)
        {
            items = lines.Select(line => new Paragraph { Range = { Text = line } }).ToList();
        }

        public Paragraph Last => items[items.Count - 1];

        /// <summary>
        /// Adds an empty paragraph at the end; the range is not used.
        /// </summary>
        public Paragraph Add(ref object range)
        {
            var paragraph = new Paragraph();
            items.Add(paragraph);
            return paragraph;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Paragraph
    {
        public Range Range { get; } = new Range();
    }

    public class Range
    {
        public string Text { get; set; } = string.Empty;
    }
}
