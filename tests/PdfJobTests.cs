/*
 * Drives each PDF job of OperPdf on small generated files and checks the files it writes and what
 * it prints. Printed values are expected to be the input's page count, an empty string for merge,
 * decode and image-to-PDF, or "-1" on a failure such as a wrong password, a merge of one file or
 * an output folder that does not exist. Outputs go to the test's own folder, named from the input
 * with a suffix, or with a prefix such as PDF合并_ or PDF压缩_.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using Xunit;

namespace PubOperate.Tests
{
    public class PdfJobTests
    {
        private readonly string dir = Inputs.Folder();

        [Fact]
        public void SplitWritesOnePdfAPageAndItsProgress()
        {
            string pdf = Inputs.Pdf(dir, "doc.pdf", 3);
            string ini = dir + "p.ini";

            // The progress section of the ini is expected to hold max and now; after all three
            // pages both read 3.
            Assert.Equal("3", Inputs.Run("Pdf_split", pdf, dir, ini, "", "pdf"));
            // Each page is written to name_N.pdf, so doc_3.pdf holds page 3 alone.
            Assert.Equal(new[] { "Page 3" }, Inputs.PdfText(dir + "doc_3.pdf"));
            Assert.Equal(3, InIHelper.ReadConfig<int>(ini, "progress", "max"));
            Assert.Equal(3, InIHelper.ReadConfig<int>(ini, "progress", "now"));
        }

        [Fact]
        public void SplitWithItsStartPastItsEndWritesNothing()
        {
            // In 3-2 the start is past the end: the page count still prints, but no page file
            // appears.
            Assert.Equal("3", Inputs.Run("Pdf_split", Inputs.Pdf(dir, "doc.pdf", 3), dir, "", "3-2", "pdf"));
            Assert.False(File.Exists(dir + "doc_2.pdf") || File.Exists(dir + "doc_3.pdf"));
        }

        [Fact]
        public void MergeTakesEachFilesRangeAndPassword()
        {
            string plain = Inputs.Pdf(dir, "a.pdf", 3);
            string locked = Inputs.Encrypted(Inputs.Pdf(dir, "b.pdf", 3), "pw");

            // Ranges and passwords are "|"-separated in the order of the files: a.pdf pages 1-2
            // with no password, then page 3 of the encrypted b.pdf with pw; the output is named
            // after the first file.
            Assert.Equal("", Inputs.Run("Pdf_merge", plain + "|" + locked, dir, "", "1-2|3-3", "pdf", "|pw"));
            Assert.Equal(new[] { "Page 1", "Page 2", "Page 3" }, Inputs.PdfText(dir + "PDF合并_a.pdf"));
        }

        [Fact]
        public void MergeOfOneFilePrintsMinusOne()
        {
            // Merging needs at least two files; one file prints -1 and writes nothing.
            Assert.Equal("-1", Inputs.Run("Pdf_merge", Inputs.Pdf(dir, "a.pdf", 1), dir, "", "", "pdf"));
            Assert.False(File.Exists(dir + "PDF合并_a.pdf"));
        }

        [Fact]
        public void CompressKeepsTheRangeAndIsNoLargerThanAPlainCopy()
        {
            string pdf = Inputs.Pdf(dir, "doc.pdf", 3);
            // A baseline from Aspose: the same document without page 1, saved with default
            // options, whose size the compressed output must not exceed.
            var plain = new Aspose.Pdf.Document(pdf, "");
            plain.Pages.Delete(new[] { 1 });
            plain.Save(dir + "plain.pdf");

            Assert.Equal("3", Inputs.Run("Pdf_compress", pdf, dir, "", "2-3", "pdf"));
            Assert.Equal(new[] { "Page 2", "Page 3" }, Inputs.PdfText(dir + "PDF压缩_doc.pdf"));
            Assert.True(new FileInfo(dir + "PDF压缩_doc.pdf").Length <= new FileInfo(dir + "plain.pdf").Length);
        }

        [Fact]
        public void DecodeSavesWithoutThePasswordAndAWrongOnePrintsMinusOne()
        {
            string locked = Inputs.Encrypted(Inputs.Pdf(dir, "doc.pdf", 2), "pw");

            // A wrong password prints -1; the right one prints nothing and writes a decrypted copy
            // under the input's own name in the same folder, replacing the encrypted file.
            Assert.Equal("-1", Inputs.Run("Pdf_decode", locked, dir, "", "", "pdf", "wrong"));
            Assert.Equal("", Inputs.Run("Pdf_decode", locked, dir, "", "", "pdf", "pw"));
            using (var document = PdfDocument.Open(dir + "doc_enc.pdf"))
            {
                Assert.False(document.IsEncrypted);
                Assert.Equal("Page 2", document.GetPage(2).Text);
            }
        }

        [Fact]
        public void GetimgSavesTheJpegAndPngImagesOfEachPageAndAWrongPasswordPrintsMinusOne()
        {
            string pdf = Inputs.Pdf(dir, "doc.pdf", 3);

            // The output path is a folder plus a name prefix: dir/img/ with doc gives
            // doc{page}_{image}.png, e.g. doc1_1.png for the first image on page 1.
            Assert.Equal("-1", Inputs.Run("Pdf_getimg", Inputs.Encrypted(pdf, "pw"), dir + "img/enc", "", "", "png", "wrong"));
            Assert.Equal("3", Inputs.Run("Pdf_getimg", pdf, dir + "img/doc", "", "", "png"));

            using (var jpeg = System.Drawing.Image.FromFile(dir + "img/doc1_1.png"))
            using (var png = System.Drawing.Image.FromFile(dir + "img/doc2_1.png"))
            {
                // The JPEG from page 1 comes back as PNG, the requested extension, at its embedded
                // 40 x 20 size.
                Assert.Equal(ImageFormat.Png, jpeg.RawFormat);
                Assert.Equal(new[] { 40, 20, 30, 10 }, new[] { jpeg.Width, jpeg.Height, png.Width, png.Height });
            }
        }

        [Fact]
        public void TxtAndHtmlHoldTheTextOfTheKeptPages()
        {
            string pdf = Inputs.Pdf(dir, "doc.pdf", 3);

            // Text of pages 2 and 3 goes to doc.txt, one line each; an output folder that does not
            // exist prints -1.
            Assert.Equal("3", Inputs.Run("PdfToTxt", pdf, dir, "", "2-3", "txt"));
            Assert.Equal("-1", Inputs.Run("PdfToTxt", pdf, dir + "missing/", "", "", "txt"));
            // The html keeps pages 1-2, each page's text in a <p>, so Page 2 appears and Page 3
            // does not.
            Assert.Equal("3", Inputs.Run("PdfToHtml", pdf, dir, "", "1-2", "html"));
            Assert.Equal(new[] { "Page 2", "Page 3" }, File.ReadAllLines(dir + "doc.txt"));
            string html = File.ReadAllText(dir + "doc.html");
            Assert.Contains("<p>Page 2</p>", html);
            Assert.DoesNotContain("Page 3", html);
        }

        [Fact]
        public void ImgPutsEachPageInTheFolderAtTheResolution()
        {
            // Pages go into a folder named from the input and extension, doc_tif, as doc_N.tif.
            Assert.Equal("3", Inputs.Run("PdfToImg", Inputs.Pdf(dir, "doc.pdf", 3), dir, "", "2-3", "tif"));

            Assert.Equal(new[] { "doc_2.tif", "doc_3.tif" }, Directory.GetFiles(dir + "doc_tif").Select(Path.GetFileName).OrderBy(n => n));
            using (var page = System.Drawing.Image.FromFile(dir + "doc_tif/doc_2.tif"))
            {
                // These are the sizes at 300 dpi: a 300 x 200 point page gives 300 / 72 * 300 =
                // 1250 and 200 / 72 * 300 ≈ 833 pixels.
                Assert.Equal(new[] { 1250, 833 }, new[] { page.Width, page.Height });
            }
        }

        [Fact]
        public void ImagesToPdfStartAtTheRangeAndSizeEachPageToItsImage()
        {
            File.WriteAllBytes(dir + "a.png", Inputs.Picture(ImageFormat.Png, 10, 10));
            File.WriteAllBytes(dir + "b.jpg", Inputs.Picture(ImageFormat.Jpeg, 40, 20));
            File.WriteAllBytes(dir + "c.bmp", Inputs.Picture(ImageFormat.Bmp, 30, 60));

            // Range 2-3 keeps the second and third images, b.jpg and c.bmp; the output is named
            // after the first file, a.png.
            Assert.Equal("", Inputs.Run("ImgToPdf", dir + "a.png|" + dir + "b.jpg|" + dir + "c.bmp", dir, "", "2-3", "pdf"));
            using (var document = PdfDocument.Open(dir + "图片转pdf_a.pdf"))
            {
                // Each page takes its image's pixel size in points: 40 x 20, then 30 x 60.
                Assert.Equal(new[] { 40.0, 20, 30, 60 }, document.GetPages().SelectMany(p => new[] { p.Width, p.Height }));
                Assert.Equal(2, document.GetPages().Count(p => p.GetImages().Count() == 1));
            }
        }
    }
}
