// Stand-in for Aspose.Slides, a paid library that can't be had here: only the members that
// PubOperate calls, on DocumentFormat.OpenXml (.pptx). Binary .ppt has no served reader: loading
// one throws. A slide goes to PDF as its text lines on a page of the slide's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Pdf;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Aspose.Slides
{
    public class LoadOptions
    {
        /// <summary>Kept only: a password-protected file has no served reader, and its load throws.</summary>
        public string Password { get; set; }
    }

    public class Presentation : IDisposable
    {
        // The slide size in points; 720 x 540 when the file names none.
        private readonly double width = 720, height = 540;

        public Presentation(string path) : this(File.ReadAllBytes(path)) { }

        public Presentation(Stream stream, LoadOptions options) : this(TextPdf.ReadAll(stream)) { }

        private Presentation(byte[] data)
        {
            using (var deck = PresentationDocument.Open(new MemoryStream(data), false))
            {
                PresentationPart part = deck.PresentationPart;
                P.SlideSize size = part.Presentation.SlideSize;
                if (size != null)
                {
                    width = size.Cx.Value / 12700.0;
                    height = size.Cy.Value / 12700.0;
                }
                foreach (P.SlideId id in part.Presentation.SlideIdList.Elements<P.SlideId>())
                {
                    var slide = (SlidePart)part.GetPartById(id.RelationshipId);
                    Slides.Add(slide.Slide.Descendants<A.Paragraph>().Select(p => string.Concat(p.Descendants<A.Text>().Select(t => t.Text))).ToList());
                }
            }
        }

        /// <summary>Each slide's text lines, in slide order.</summary>
        public List<List<string>> Slides { get; } = new List<List<string>>();

        /// <summary>One PDF page for each listed 1-based slide number.</summary>
        public void Save(Stream stream, int[] slideNumbers, Export.SaveFormat format)
        {
            TextPdf.Write(stream, slideNumbers.Select(n => Slides[n - 1]), width, height);
        }

        /// <summary>Holds no open file.</summary>
        public void Dispose() { }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat { Pdf }
}
