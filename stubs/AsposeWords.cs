// Stand-in for Aspose.Words, a paid library that can't be had here: only the members that
// PubOperate calls, on DocumentFormat.OpenXml. A document is its paragraphs' text, split into pages
// at explicit page breaks. Binary .doc has no served reader or writer: loading one throws, and
// SaveFormat.Doc writes the same WordprocessingML package as Docx.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Pdf;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum SaveFormat { Docx, Doc, Pdf }

    public enum ImportFormatMode { KeepSourceFormatting }

    public class LoadOptions
    {
        /// <summary>The password is not used: a password-protected file has no served reader, and its load throws.</summary>
        public LoadOptions(string password) { }
    }

    /// <summary>A section: its pages of paragraph text.</summary>
    public class Node
    {
        internal Document Owner;
        internal List<List<string>> Pages = new List<List<string>> { new List<string>() };

        public void Remove() => Owner.Nodes.Remove(this);
    }

    public class Document
    {
        internal readonly List<Node> Nodes = new List<Node>();

        /// <summary>A new document holds one empty section.</summary>
        public Document()
        {
            Nodes.Add(new Node { Owner = this });
        }

        public Document(string path, LoadOptions options) : this(File.ReadAllBytes(path)) { }

        public Document(Stream stream) : this(TextPdf.ReadAll(stream)) { }

        public Document(Stream stream, LoadOptions options) : this(stream) { }

        internal Document(IEnumerable<List<string>> pages)
        {
            Nodes.Add(new Node { Owner = this, Pages = pages.ToList() });
        }

        private Document(byte[] data) : this()
        {
            List<List<string>> pages = Nodes[0].Pages;
            using (var word = WordprocessingDocument.Open(new MemoryStream(data), false))
            {
                foreach (W.Paragraph paragraph in word.MainDocumentPart.Document.Body.Descendants<W.Paragraph>())
                {
                    string text = "";
                    foreach (OpenXmlElement element in paragraph.Descendants())
                    {
                        if (element is W.Text)
                        {
                            text += element.InnerText;
                        }
                        else if (element is W.Break && ((W.Break)element).Type?.Value == W.BreakValues.Page)
                        {
                            if (text.Length > 0) pages[pages.Count - 1].Add(text);
                            text = "";
                            pages.Add(new List<string>());
                        }
                    }
                    if (text.Length > 0) pages[pages.Count - 1].Add(text);
                }
            }
        }

        /// <summary>The sections, copied so that a section can be removed while they are walked.</summary>
        public List<Node> ChildNodes => new List<Node>(Nodes);

        /// <summary>One page more than the explicit page breaks (the stand-in for layout).</summary>
        public int PageCount => AllPages().Count;

        /// <summary>Adds the other document's sections, so its content starts on a new page.</summary>
        public void AppendDocument(Document other, ImportFormatMode mode)
        {
            foreach (Node node in other.Nodes)
            {
                Nodes.Add(new Node { Owner = this, Pages = node.Pages.Select(p => p.ToList()).ToList() });
            }
        }

        /// <summary>Writes a .docx package (also for Doc): one paragraph a line, a page break between pages.</summary>
        public void Save(Stream stream, SaveFormat format)
        {
            var body = new W.Body();
            List<List<string>> pages = AllPages();
            for (int i = 0; i < pages.Count; i++)
            {
                if (i > 0) body.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                foreach (string line in pages[i])
                {
                    body.Append(new W.Paragraph(new W.Run(new W.Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                }
            }
            var package = new MemoryStream();
            using (var word = WordprocessingDocument.Create(package, WordprocessingDocumentType.Document))
            {
                word.AddMainDocumentPart().Document = new W.Document(body);
            }
            package.WriteTo(stream);
        }

        /// <summary>One A4 PDF page for each page that PageCount counts, with its paragraphs' text.</summary>
        public void Save(Stream stream, Saving.PdfSaveOptions options)
        {
            TextPdf.Write(stream, AllPages(), 595, 842);
        }

        private List<List<string>> AllPages() => Nodes.SelectMany(n => n.Pages).ToList();
    }
}

namespace Aspose.Words.Saving
{
    public enum PdfCompliance { Pdf15 }

    public enum PdfFontEmbeddingMode { EmbedAll }

    public enum PdfImageCompression { Jpeg }

    public enum PdfTextCompression { None }

    public class PdfSaveOptions
    {
        public SaveFormat SaveFormat { get; set; }
        public PdfCompliance Compliance { get; set; }
        public bool CreateNoteHyperlinks { get; set; }
        public bool ExportDocumentStructure { get; set; }
        public PdfFontEmbeddingMode FontEmbeddingMode { get; set; }
        public PdfImageCompression ImageCompression { get; set; }
        public PdfTextCompression TextCompression { get; set; }
        public int JpegQuality { get; set; }
    }
}
