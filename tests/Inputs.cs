/*
 * Builds the input files the tests feed to OperPdf and runs each job the way the command line
 * does, capturing what it writes to standard output. Run swaps Console.Out for a StringWriter
 * around the OperPdf constructor and restores it even if the job throws, so a test can compare the
 * printed result as a string. Folder gives each test class a fresh temporary directory ending in a
 * separator, and the other helpers append file names to it directly. Pdf, Docx, Pptx and Workbook
 * write small documents whose page, slide or sheet N carries text naming N, so a test can tell
 * which ones a range kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using W = DocumentFormat.OpenXml.Wordprocessing;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PubOperate.Tests
{
    /// <summary>Runs jobs as Program does, and makes the input files that they read.</summary>
    internal static class Inputs
    {
        /// <summary>Runs the task through OperPdf and returns what it printed.</summary>
        internal static string Run(string task, string files, string outPath = "", string ini = "", string range = "", string ext = "", string pwd = "")
        {
            // Console output is process-wide, which is why the assembly turns off test
            // parallelization: two Run calls at once would capture each other's output.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                // The whole job runs inside the constructor; the empty sixth argument is never
                // varied by these tests.
                new OperPdf(task, files, outPath, ini, range, "", ext, pwd);
            }
            finally
            {
                // Restoring in finally keeps a throwing job from leaving later tests writing into
                // this writer.
                Console.SetOut(console);
            }
            // The output is returned untrimmed, so an expected "3" means exactly that text with no
            // newline.
            return printed.ToString();
        }

        /// <summary>A new empty folder, ending with a separator.</summary>
        internal static string Folder()
        {
            // A GUID in N format, 32 hex digits without dashes, keeps every test instance's folder
            // apart; the trailing separator lets callers write dir + name.
            string dir = Path.Combine(Path.GetTempPath(), "puboperate-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Encodes a bitmap of the given pixel size in the given format; the tests check the sizes
        /// and formats of images read back, not their pixels.
        /// </summary>
        internal static byte[] Picture(ImageFormat format, int width, int height)
        {
            using (var picture = new Bitmap(width, height))
            using (var data = new MemoryStream())
            {
                // Fills the whole bitmap with one colour so every format, JPEG included, encodes
                // defined pixels.
                using (Graphics graphics = Graphics.FromImage(picture)) graphics.Clear(Color.SteelBlue);
                picture.Save(data, format);
                return data.ToArray();
            }
        }

        /// <summary>A 300 x 200 PDF with "Page N" on page N; page 1 holds a JPEG, page 2 a PNG.</summary>
        internal static string Pdf(string dir, string name, int pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            for (int i = 1; i <= pages; i++)
            {
                // Sizes are in PDF points; the image test depends on this 300 x 200 page when it
                // checks the rendered size.
                PdfPageBuilder page = builder.AddPage(300, 200);
                page.AddText("Page " + i, 12, new PdfPoint(20, 150), font);
                // Page 1 gets a 40 x 20 JPEG and page 2 a 30 x 10 PNG, the sizes the Pdf_getimg
                // test expects on extraction; later pages carry text only.
                if (i == 1) page.AddJpeg(Picture(ImageFormat.Jpeg, 40, 20), new PdfRectangle(20, 20, 60, 40));
                if (i == 2) page.AddPng(Picture(ImageFormat.Png, 30, 10), new PdfRectangle(20, 20, 50, 30));
            }
            string path = dir + name;
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        /// <summary>An AES-256 copy of the PDF, made by qpdf, that opens with the password.</summary>
        internal static string Encrypted(string path, string password)
        {
            // doc.pdf becomes doc_enc.pdf in the same folder.
            string target = path.Replace(".pdf", "_enc.pdf");
            // After --encrypt come the user password (the one given), the owner password "owner"
            // and the 256-bit key length; paths are quoted so spaces survive, and qpdf is started
            // directly from PATH without a shell.
            var qpdf = Process.Start(new ProcessStartInfo("qpdf", string.Format("--encrypt {0} owner 256 -- \"{1}\" \"{2}\"", password, path, target)) { UseShellExecute = false });
            qpdf.WaitForExit();
            // A nonzero qpdf exit fails the calling test here instead of later on a missing file.
            Assert.Equal(0, qpdf.ExitCode);
            return target;
        }

        /// <summary>The text of each page of an unencrypted PDF.</summary>
        internal static List<string> PdfText(string path)
        {
            using (var document = PdfDocument.Open(path))
            {
                // Text of each page as PdfPig extracts it, in page order; tests compare whole
                // strings such as "Page 2".
                return document.GetPages().Select(p => p.Text).ToList();
            }
        }

        /// <summary>A .docx with "Word page N" on page N, explicit page breaks between pages.</summary>
        internal static string Docx(string dir, int pages)
        {
            // The name is fixed, so a second call in the same folder overwrites the first file.
            string path = dir + "word.docx";
            using (var word = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var body = new W.Body();
                for (int i = 1; i <= pages; i++)
                {
                    // Each break sits in its own paragraph before every page after the first, so N
                    // pages have N - 1 breaks and nothing trails the last page.
                    if (i > 1) body.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                    body.Append(new W.Paragraph(new W.Run(new W.Text("Word page " + i))));
                }
                word.AddMainDocumentPart().Document = new W.Document(body);
            }
            return path;
        }

        /// <summary>A 4:3 .pptx with "Slide N" on slide N.</summary>
        internal static string Pptx(string dir, int slides)
        {
            string path = dir + "deck.pptx";
            using (var deck = PresentationDocument.Create(path, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                PresentationPart part = deck.AddPresentationPart();
                // At 914400 EMU per inch this is 10 x 7.5 inches, 720 x 540 points, the page size
                // the PptToPdf test expects.
                part.Presentation = new P.Presentation(new P.SlideIdList(), new P.SlideSize { Cx = 9144000, Cy = 6858000 });
                for (uint i = 1; i <= slides; i++)
                {
                    var slide = part.AddNewPart<SlidePart>();
                    slide.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(new P.Shape(new P.TextBody(new A.BodyProperties(), new A.Paragraph(new A.Run(new A.Text("Slide " + i))))))));
                    // Slide ids must be at least 256 in the slide id list, so slide i gets 255 +
                    // i; the relationship id ties the list entry to its slide part.
                    part.Presentation.SlideIdList.Append(new P.SlideId { Id = 255 + i, RelationshipId = part.GetIdOfPart(slide) });
                }
            }
            return path;
        }

        /// <summary>A workbook (.xls or .xlsx by the name) whose sheet N holds "sheet N" and N * 10.</summary>
        internal static string Workbook(string dir, string name, int sheets)
        {
            // Only an .xls suffix picks the binary HSSF format; any other name, .xlsx included,
            // gets XSSF.
            IWorkbook book = name.EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            for (int i = 1; i <= sheets; i++)
            {
                // Sheet i is named S + i and holds "sheet i" and i * 10 in its first row, e.g.
                // sheet 2 holds "sheet 2" and 20.
                IRow row = book.CreateSheet("S" + i).CreateRow(0);
                row.CreateCell(0).SetCellValue("sheet " + i);
                row.CreateCell(1).SetCellValue(i * 10);
            }
            string path = dir + name;
            // The using closes the file once the workbook is written.
            using (var file = File.Create(path)) book.Write(file, false);
            return path;
        }
    }
}
