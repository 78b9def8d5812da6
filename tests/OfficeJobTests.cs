/*
 * Runs the Office conversions and page counting of OperPdf end to end and reads the results back
 * with Open XML, NPOI and PdfPig. Each test writes its inputs to its own temporary folder and
 * passes that folder as the output path, so outputs are named from the input with the requested
 * extension. A range such as "2-3" is expected to keep pages, sheets or slides 2 and 3, while the
 * printed number stays the count of the whole input.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using NPOI.SS.UserModel;
using UglyToad.PdfPig;
using Xunit;

namespace PubOperate.Tests
{
    public class OfficeJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string dir = Inputs.Folder();

        [Fact]
        public void PageCountsOfEachFormatAndTheirFailures()
        {
            string pdf = Inputs.Pdf(dir, "doc.pdf", 3);
            string locked = Inputs.Encrypted(pdf, "pw");
            File.WriteAllText(dir + "old.doc", "not a Word file");
            File.WriteAllText(dir + "old.ppt", "not a PowerPoint file");
            // Entries are separated by "|" and each is path,password; nothing after the comma
            // means no password.
            string files = string.Join("|", pdf + ",", locked + ",pw", locked + ",bad", Inputs.Docx(dir, 2) + ",", dir + "old.doc,",
                Inputs.Workbook(dir, "b.xls", 2) + ",", Inputs.Workbook(dir, "b.xlsx", 4) + ",", Inputs.Pptx(dir, 5) + ",", dir + "old.ppt,",
                Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "locked.xlsx") + ",pw");

            // One count per entry in input order; a wrong password or a file that is not the
            // format its extension names gives 0 without stopping the entries after it.
            Assert.Equal("3|3|0|2|0|2|4|5|0|2", Inputs.Run("GetFilePages", files));
        }

        [Fact]
        public void WordToPdfKeepsThePagesInTheRange()
        {
            string docx = Inputs.Docx(dir, 3);

            Assert.Equal("3", Inputs.Run("WordToPdf", docx, dir, "", "", "pdf"));
            Assert.Equal(new[] { "Word page 1", "Word page 2", "Word page 3" }, Inputs.PdfText(dir + "word.pdf"));
            Assert.Equal("3", Inputs.Run("WordToPdf", docx, dir, "", "2-3", "pdf"));
            Assert.Equal(new[] { "Word page 2", "Word page 3" }, Inputs.PdfText(dir + "word.pdf"));
        }

        [Fact]
        public void PdfToWordWritesAPackageWithTheTextOfEachPage()
        {
            // A 100000-byte file of zeros sits where the output will go; opening doc.doc as an
            // Open XML package afterwards shows the job replaced it.
            File.WriteAllBytes(dir + "doc.doc", new byte[100000]);
            Assert.Equal("3", Inputs.Run("PdfToWord", Inputs.Pdf(dir, "doc.pdf", 3), dir, "", "2-3", "doc"));

            using (var word = WordprocessingDocument.Open(dir + "doc.doc", false))
            {
                // The text of pages 2 and 3 in their own paragraphs, with an empty paragraph
                // between them.
                Assert.Equal(new[] { "Page 2", "", "Page 3" }, word.MainDocumentPart.Document.Body.Elements<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText));
            }
        }

        [Fact]
        public void ExcelToPdfLeavesOutTheSheetsOutsideTheRange()
        {
            Assert.Equal("3", Inputs.Run("ExcelToPdf", Inputs.Workbook(dir, "b.xls", 3), dir, "", "2-3", "pdf"));
            // Each kept sheet becomes one page whose text joins its two cells, e.g. "sheet 2" and
            // 20 as "sheet 2 20".
            Assert.Equal(new[] { "sheet 2 20", "sheet 3 30" }, Inputs.PdfText(dir + "b.pdf"));
        }

        [Fact]
        public void PdfToExcelWritesASheetAPageNamedByItsNumber()
        {
            Assert.Equal("3", Inputs.Run("PdfToExcel", Inputs.Pdf(dir, "doc.pdf", 3), dir, "", "", "xls"));

            using (var file = File.OpenRead(dir + "doc.xls"))
            {
                IWorkbook book = WorkbookFactory.Create(file);
                // The xls extension is expected to give the binary format; the type name is
                // checked because WorkbookFactory picks the class from the file's content.
                Assert.Equal("NPOI.HSSF.UserModel.HSSFWorkbook", book.GetType().FullName);
                // With no range every page is kept, and sheets are named by page number.
                Assert.Equal(new[] { "1", "2", "3" }, Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetName));
                Assert.Equal("Page 2", book.GetSheet("2").GetRow(0).GetCell(0).StringCellValue);
            }
        }

        [Fact]
        public void PptToPdfWritesEachSlideInTheRangeAtItsSize()
        {
            Assert.Equal("3", Inputs.Run("PptToPdf", Inputs.Pptx(dir, 3), dir, "", "2-3", "pdf"));

            using (var document = PdfDocument.Open(dir + "deck.pdf"))
            {
                Assert.Equal(new[] { "Slide 2", "Slide 3" }, document.GetPages().Select(p => p.Text));
                // The first page here is slide 2, at the 720 x 540 point slide size set by
                // Inputs.Pptx.
                Assert.Equal(new[] { 720.0, 540 }, new[] { document.GetPage(1).Width, document.GetPage(1).Height });
            }
        }
    }
}
