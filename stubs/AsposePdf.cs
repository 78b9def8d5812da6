// Stand-in for Aspose.Pdf, a paid library that can't be had here: only the members that
// PubOperate calls, doing their work on PdfPig (reading, text, images, page copies and writing).
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using NPOI.XSSF.UserModel;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public enum SaveFormat { Html }

    public class Document : IDisposable
    {
        private readonly PdfDocument source;
        private PdfWriterType writerType = PdfWriterType.Default;

        public Document()
        {
            Pages = new PageCollection();
        }

        /// <summary>Opens a PDF; a wrong password throws.</summary>
        public Document(string path, string password) : this(File.ReadAllBytes(path), password) { }

        public Document(Stream stream) : this(stream, "") { }

        public Document(Stream stream, string password) : this(TextPdf.ReadAll(stream), password) { }

        private Document(byte[] data, string password) : this()
        {
            source = PdfDocument.Open(data, new ParsingOptions { Password = password });
            for (int i = 1; i <= source.NumberOfPages; i++)
            {
                Pages.Add(new Page(source, i));
            }
        }

        public PageCollection Pages { get; }

        /// <summary>Writes the pages as a new PDF, copying each opened page as it is.</summary>
        public void Save(string path)
        {
            using (var file = File.Create(path))
            using (var builder = new PdfDocumentBuilder(file, false, writerType, tokenWriter: new LengthWriter()))
            {
                foreach (Page page in Pages.List)
                {
                    page.WriteTo(builder);
                }
                builder.Build();
            }
        }

        /// <summary>Writes one HTML file with the text lines of each page.</summary>
        public void Save(string path, SaveFormat format)
        {
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
            foreach (Page page in Pages.List)
            {
                html.Append("<div class=\"page\">\n");
                foreach (string line in page.Lines())
                {
                    html.Append("<p>").Append(WebUtility.HtmlEncode(line)).Append("</p>\n");
                }
                html.Append("</div>\n");
            }
            File.WriteAllText(path, html.Append("</body></html>\n").ToString());
        }

        /// <summary>Writes a .docx with one paragraph a text line, a page break between pages.</summary>
        public void Save(Stream stream, DocSaveOptions options)
        {
            new Aspose.Words.Document(Pages.List.Select(p => p.Lines())).Save(stream, Aspose.Words.SaveFormat.Docx);
        }

        /// <summary>Writes an .xlsx with one sheet holding one row a text line.</summary>
        public void Save(Stream stream, ExcelSaveOptions options)
        {
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            int row = 0;
            foreach (string line in Pages.List.SelectMany(p => p.Lines()))
            {
                sheet.CreateRow(row++).CreateCell(0).SetCellValue(line);
            }
            book.Write(stream, true);
        }

        /// <summary>Saving never writes encryption, so nothing is left to remove here.</summary>
        public void Decrypt() { }

        /// <summary>The pages are always rewritten with only what they use; linking duplicate
        /// streams makes the writer store equal objects once.</summary>
        public void OptimizeResources(Optimization.OptimizationOptions options)
        {
            writerType = options.LinkDuplcateStreams ? PdfWriterType.ObjectInMemoryDedup : PdfWriterType.Default;
        }

        /// <summary>Holds no cache to free.</summary>
        public void FreeMemory() { }

        public void Dispose()
        {
            source?.Dispose();
        }
    }

    public class PageCollection
    {
        internal readonly List<Page> List = new List<Page>();

        public int Count => List.Count;

        /// <summary>1-based, like page numbers.</summary>
        public Page this[int number] => List[number - 1];

        public void Add(Page page) => List.Add(page);

        public void Add(PageCollection pages) => List.AddRange(pages.List);

        /// <summary>Adds a blank A4 page and returns it.</summary>
        public Page Add()
        {
            var page = new Page(null, 0);
            List.Add(page);
            return page;
        }

        public void Delete() => List.Clear();

        /// <summary>Deletes the pages with these 1-based numbers.</summary>
        public void Delete(int[] numbers)
        {
            foreach (int number in numbers.Distinct().OrderByDescending(n => n))
            {
                List.RemoveAt(number - 1);
            }
        }
    }

    /// <summary>A page of an opened PDF, or a new page that holds images.</summary>
    public class Page : IDisposable
    {
        private readonly PdfDocument source;
        private readonly int number;
        private double width = 595, height = 842;

        internal Page(PdfDocument source, int number)
        {
            this.source = source;
            this.number = number;
        }

        public PageInfo PageInfo { get; } = new PageInfo();

        public Rectangle CropBox { get; set; }

        public Paragraphs Paragraphs { get; } = new Paragraphs();

        public Resources Resources => new Resources(source == null ? new List<IPdfImage>() : Content.GetImages().ToList());

        internal UglyToad.PdfPig.Content.Page Content => source.GetPage(number);

        internal double Width => source == null ? width : Content.Width;

        internal double Height => source == null ? height : Content.Height;

        internal IEnumerable<Word> Words() => source == null ? new Word[0] : Content.GetWords();

        internal List<string> Lines() => TextPdf.Lines(Words());

        public void SetPageSize(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        public void Accept(Text.TextAbsorber absorber)
        {
            absorber.Text = string.Join(Environment.NewLine, Lines());
        }

        /// <summary>Holds no cache to free.</summary>
        public void FreeMemory() { }

        /// <summary>The page stays usable until the document that it was added to is saved.</summary>
        public void Dispose() { }

        internal void WriteTo(PdfDocumentBuilder builder)
        {
            if (source != null)
            {
                builder.AddPage(source, number);
                return;
            }
            PdfPageBuilder page = builder.AddPage(width, height);
            MarginInfo m = PageInfo.Margin;
            var box = new PdfRectangle(m.Left, m.Bottom, width - m.Right, height - m.Top);
            foreach (Image image in Paragraphs.Images)
            {
                byte[] data = TextPdf.ReadAll(image.ImageStream);
                if (data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8)
                {
                    page.AddJpeg(data, box);
                    continue;
                }
                using (var picture = System.Drawing.Image.FromStream(new MemoryStream(data)))
                using (var png = new MemoryStream())
                {
                    picture.Save(png, ImageFormat.Png);
                    page.AddPng(png.ToArray(), box);
                }
            }
        }
    }

    public class PageInfo
    {
        public MarginInfo Margin { get; } = new MarginInfo();
    }

    public class MarginInfo
    {
        public double Top { get; set; }
        public double Bottom { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
    }

    /// <summary>Only set by callers; a page's size comes from SetPageSize.</summary>
    public class Rectangle
    {
        public Rectangle(double llx, double lly, double urx, double ury) { }
    }

    public class Paragraphs
    {
        internal readonly List<Image> Images = new List<Image>();

        public void Add(Image image) => Images.Add(image);
    }

    /// <summary>An image paragraph; its stream is read when the document is saved.</summary>
    public class Image
    {
        public Stream ImageStream { get; set; }
    }

    public class Resources
    {
        internal Resources(List<IPdfImage> images)
        {
            Images = new XImageCollection(images);
        }

        public XImageCollection Images { get; }
    }

    public class XImageCollection
    {
        private readonly List<IPdfImage> images;

        internal XImageCollection(List<IPdfImage> images)
        {
            this.images = images;
        }

        public int Count => images.Count;

        /// <summary>1-based, like pages.</summary>
        public XImage this[int index] => new XImage(images[index - 1]);
    }

    public class XImage
    {
        private readonly IPdfImage image;

        internal XImage(IPdfImage image)
        {
            this.image = image;
        }

        /// <summary>Decodes the image (JPEG data as stored, else through PNG) and writes it in the format.</summary>
        public void Save(Stream stream, ImageFormat format)
        {
            byte[] data;
            if (!image.TryGetPng(out data))
            {
                data = image.RawBytes.ToArray();
            }
            using (var picture = System.Drawing.Image.FromStream(new MemoryStream(data)))
            {
                picture.Save(stream, format);
            }
        }
    }

    public class DocSaveOptions
    {
        public enum DocFormat { DocX }

        public enum RecognitionMode { Flow }

        public DocFormat Format { get; set; }
        public bool RecognizeBullets { get; set; }
        public bool AddReturnToLineEnd { get; set; }
        public bool TryMergeAdjacentSameBackgroundImages { get; set; }
        public RecognitionMode Mode { get; set; }
        public int ImageResolutionX { get; set; }
        public int ImageResolutionY { get; set; }
    }

    public class ExcelSaveOptions
    {
        public bool UniformWorksheets { get; set; }
        public bool MinimizeTheNumberOfWorksheets { get; set; }
    }

    /// <summary>Pages copied from an encrypted file keep the /Length of their encrypted streams;
    /// this writer gives each stream the length of the data that it writes.</summary>
    internal class LengthWriter : TokenWriter
    {
        protected override void WriteStream(StreamToken stream, Stream output)
        {
            base.WriteStream(new StreamToken(stream.StreamDictionary.With(NameToken.Length, new NumericToken(stream.Data.Length)), stream.Data), output);
        }
    }

    /// <summary>Shared by the stand-ins: text lines of a page, and pages of text lines written as a PDF.</summary>
    internal static class TextPdf
    {
        /// <summary>The whole stream from its start.</summary>
        internal static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        /// <summary>Words on the same baseline form a line, top to bottom, left to right.</summary>
        internal static List<string> Lines(IEnumerable<Word> words)
        {
            return words.GroupBy(w => Math.Round(w.Letters[0].StartBaseLine.Y))
                .OrderByDescending(g => g.Key)
                .Select(g => string.Join(" ", g.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)))
                .ToList();
        }

        /// <summary>One page of the given size for each list of lines, in Helvetica; characters
        /// that the font lacks become "?".</summary>
        internal static void Write(Stream stream, IEnumerable<List<string>> pages, double width, double height)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (List<string> lines in pages)
            {
                PdfPageBuilder page = builder.AddPage(width, height);
                double y = height - 36;
                foreach (string line in lines)
                {
                    string text = new string(line.Select(c => c >= ' ' && c <= '~' ? c : '?').ToArray());
                    if (text.Trim().Length > 0)
                    {
                        page.AddText(text, 10, new PdfPoint(36, y), font);
                    }
                    y -= 14;
                }
            }
            byte[] data = builder.Build();
            stream.Write(data, 0, data.Length);
        }
    }
}

namespace Aspose.Pdf.Text
{
    public class TextAbsorber
    {
        public string Text { get; internal set; }
    }
}

namespace Aspose.Pdf.Facades
{
    public class PdfFileInfo
    {
        public bool IsEncrypted { get; private set; }

        /// <summary>Reads the whole stream; a file that needs a password counts as encrypted.</summary>
        public void BindPdf(Stream stream)
        {
            try
            {
                using (var document = PdfDocument.Open(TextPdf.ReadAll(stream)))
                {
                    IsEncrypted = document.IsEncrypted;
                }
            }
            catch (PdfDocumentEncryptedException)
            {
                IsEncrypted = true;
            }
        }
    }
}

namespace Aspose.Pdf.Optimization
{
    public class OptimizationOptions
    {
        public bool LinkDuplcateStreams { get; set; }
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        public bool AllowReusePageContent { get; set; }
        public bool UnembedFonts { get; set; }
        public ImageCompressionOptions ImageCompressionOptions { get; } = new ImageCompressionOptions();
    }

    public class ImageCompressionOptions
    {
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; }
    }
}
