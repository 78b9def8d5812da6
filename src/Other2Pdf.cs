/*
 * Converts Word, Excel, PowerPoint and image files to PDF with the Aspose libraries, keeping only
 * a 1-based page, sheet, slide or image range given as "start-end". Each converter records
 * progress in the progress section of the INI file at iniPath through InIHelper.WriteConfig: max
 * and min before converting, then now during or after it. The three document converters build the
 * output path as outPath + file name + "." + fileExt, print the source page count to the console
 * on success and "-1" on any exception. ImgToPdf prints only on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Words.Saving;
using Image = Aspose.Pdf.Image;
using SaveFormat = Aspose.Words.SaveFormat;

namespace PubOperate
{
    public class Other2Pdf
    {
        public static void WordToPdf(string taskType, string filesPath, string outPath, string iniPath, String pageRange, string fileExt, string filePwd)
        {
            try
            {
                var filesName = Path.GetFileNameWithoutExtension(filesPath);
                var pdfPath = string.Format("{0}{1}.{2}", outPath, filesName, fileExt);
                Aspose.Words.Document doc = new Aspose.Words.Document(filesPath, new Aspose.Words.LoadOptions(filePwd));
                var pageCount = doc.PageCount;
                var start = 0;
                var to = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    start = 1;
                    to = pageCount;
                }
                else
                {
                    string[] pagerng = pageRange.Split(new char[] { '-' });
                    // Only the upper bound is clamped and start is not raised to 1: with 10 pages,
                    // "3-12" gives start 3 and to 10. A range without '-' or with non-numeric
                    // parts throws, which the catch reports as -1.
                    start = int.Parse(pagerng[0]) > pageCount ? pageCount : int.Parse(pagerng[0]);
                    to = int.Parse(pagerng[1]) > pageCount ? pageCount : int.Parse(pagerng[1]);
                }
                InIHelper.WriteConfig(iniPath, "progress", "max", to.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", start.ToString());
                // A zero-page document writes no PDF and no now value, but still prints 0.
                if (pageCount != 0)
                {
                    var pdfOptions = new PdfSaveOptions()
                    {
                        SaveFormat = SaveFormat.Pdf,
                        Compliance = PdfCompliance.Pdf15,  //兼容性
                        CreateNoteHyperlinks = true,  //是否建立批注的链接
                        ExportDocumentStructure = true, //是否导出文档结构
                        FontEmbeddingMode = PdfFontEmbeddingMode.EmbedAll,//字体嵌入
                        ImageCompression = PdfImageCompression.Jpeg, //对图片进行压缩
                        TextCompression = PdfTextCompression.None,  //文本压缩
                        JpegQuality = 100  //设置JPEG图像压缩的质量
                    };
                    MemoryStream wordStream = new MemoryStream();
                    // The whole document is rendered to PDF in memory first and pages outside the
                    // range are removed afterwards, which relies on PDF page i matching Word page
                    // i as counted by PageCount.
                    doc.Save(wordStream, pdfOptions);
                    var pdfdoc = new Aspose.Pdf.Document(wordStream);
                    wordStream.Flush();
                    var list = new List<int>();
                    // Collects every page number outside start..to: for 10 pages and range 3-10,
                    // the list holds 1 and 2.
                    for (int i = 1; i <= pageCount; i++)
                    {
                        if (i < start || i > to)
                        {
                            list.Add(i);
                        }
                    }
                    if (list != null && list.Count > 0)
                    {
                        pdfdoc.Pages.Delete(list.ToArray());
                    }
                    pdfdoc.Save(pdfPath);
                    pdfdoc.FreeMemory();
                    pdfdoc.Dispose();
                    wordStream.Close();
                    wordStream.Dispose();
                    // now is written only once the file is saved, so progress goes from min
                    // straight to the end of the range.
                    InIHelper.WriteConfig(iniPath, "progress", "now", to.ToString());
                }
                // This is the page count of the whole document, not the size of the kept range.
                Console.Write(pageCount.ToString());
            }
            catch
            {
                Console.Write("-1");
            }
        }

        public static void ExcelToPdf(string taskType, string filesPath, string outPath, string iniPath, String pageRange, string fileExt, string filePwd)
        {
            try
            {
                var filesName = System.IO.Path.GetFileNameWithoutExtension(filesPath);
                var pdfPath = string.Format("{0}{1}.{2}", outPath, filesName, fileExt);
                Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(filesPath);
                // Each worksheet counts as one page, since OnePagePerSheet puts every rendered
                // sheet on a single PDF page.
                var pageCount = workbook.Worksheets.Count;   //excel中sheet的数量
                Aspose.Cells.PdfSaveOptions pdfOptions = new Aspose.Cells.PdfSaveOptions(Aspose.Cells.SaveFormat.Pdf)
                {
                    OnePagePerSheet = true,
                    OptimizationType = Aspose.Cells.Rendering.PdfOptimizationType.Standard,
                    AllColumnsInOnePagePerSheet = true
                };
                MemoryStream workbookStream;
                var start = 0;
                var to = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    start = 1;
                    to = pageCount;
                }
                else
                {
                    string[] pagerng = pageRange.Split(new char[] { '-' });
                    start = int.Parse(pagerng[0]) > pageCount ? pageCount : int.Parse(pagerng[0]);
                    to = int.Parse(pagerng[1]) > pageCount ? pageCount : int.Parse(pagerng[1]);
                }
                InIHelper.WriteConfig(iniPath, "progress", "max", to.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", start.ToString());
                for (int i = 0; i < pageCount; i++)
                {
                    // i is zero-based while start and to are 1-based: with 5 sheets and range 2-3,
                    // sheets 0, 3 and 4 are hidden, leaving the second and third.
                    if (i < (start - 1) || i > (to - 1))
                    {
                        workbook.Worksheets[i].IsVisible = false;
                    }
                }
                workbookStream = new MemoryStream();
                // The range is applied only through the sheets hidden above; the workbook is
                // rendered in memory and reloaded as an Aspose.Pdf document before saving to
                // pdfPath.
                workbook.Save(workbookStream, pdfOptions);
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(workbookStream);
                workbookStream.Flush();
                pdfDoc.Save(pdfPath);
                pdfDoc.FreeMemory();
                pdfDoc.Dispose();
                workbookStream.Close();
                workbookStream.Dispose();
                InIHelper.WriteConfig(iniPath, "progress", "now", to.ToString());
                Console.Write(pageCount.ToString());
            }
            catch
            {
                Console.Write("-1");
            }
        }

        public static void PptToPdf(string taskType, string filesPath, string outPath, string iniPath, String pageRange, string fileExt, string filePwd)
        {
            try
            {
                var filesName = Path.GetFileNameWithoutExtension(filesPath);
                var pdfPath = string.Format("{0}{1}.{2}", outPath, filesName, fileExt);
                Aspose.Slides.Presentation pptx = new Aspose.Slides.Presentation(filesPath);
                var pageCount = pptx.Slides.Count;
                var start = 0;
                var to = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    start = 1;
                    to = pageCount;
                }
                else
                {
                    string[] pagerng = pageRange.Split(new char[] { '-' });
                    start = int.Parse(pagerng[0]) > pageCount ? pageCount : int.Parse(pagerng[0]);
                    to = int.Parse(pagerng[1]) > pageCount ? pageCount : int.Parse(pagerng[1]);
                }
                InIHelper.WriteConfig(iniPath, "progress", "max", to.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", start.ToString());
                var pdfDocument = new Aspose.Pdf.Document();
                // Each slide in the range is saved to its own in-memory PDF by passing its 1-based
                // number i, and its pages are appended to pdfDocument, so the output follows slide
                // order.
                for (int i = start; i <= to; i++)
                {
                    try
                    {
                        MemoryStream pptStream = new MemoryStream();
                        int[] slideNumbers = new int[1] { i };
                        pptx.Save(pptStream, slideNumbers, Aspose.Slides.Export.SaveFormat.Pdf);
                        var slidePdf = new Aspose.Pdf.Document(pptStream);
                        pdfDocument.Pages.Add(slidePdf.Pages);
                    }
                    catch
                    {
                        // A slide that fails to convert becomes one blank page, which keeps the
                        // output aligned with the range and lets the loop continue; only errors
                        // outside this per-slide step reach the outer catch.
                        pdfDocument.Pages.Add(new Aspose.Pdf.Document().Pages.Add());
                    }
                    // Progress advances per slide, failed ones included.
                    InIHelper.WriteConfig(iniPath, "progress", "now", i.ToString());
                }
                pdfDocument.Save(pdfPath);
                pdfDocument.FreeMemory();
                pdfDocument.Dispose();
                pptx.Dispose();
                Console.Write(pageCount.ToString());
            }
            catch
            {
                Console.Write("-1");
            }
        }

        public static void ImgToPdf(string taskType, string filesPath, string outPath, string iniPath, String pageRange, string fileExt, string filePwd)
        {
            // filesPath holds one or more image paths separated by '|'; empty entries, such as one
            // after a trailing '|', are skipped in the loop below.
            char[] delimiterChars = { '|' };
            var files = filesPath.Split(delimiterChars);
            var resultPath = "";
            // With several files the output is named after the first one with a fixed prefix and
            // joined to outPath by plain concatenation, so outPath needs a trailing separator
            // there; a single file uses Path.Combine instead.
            if (files.Length > 1)
            {
                var filesName = Path.GetFileNameWithoutExtension(files[0]);
                resultPath = string.Format("{0}图片转pdf_{1}.{2}", outPath, filesName, fileExt);
            }
            else
            {
                var filesName = Path.GetFileNameWithoutExtension(filesPath);
                resultPath = Path.Combine(outPath, filesName);
                resultPath += ".";
                resultPath += fileExt;
            }
            int start = 0;
            int end = 0;
            // start is taken as given while end is capped at the number of entries: with 4 files
            // and range 2-9, the loop runs k = 1 to 3. This parsing sits before the try, so a
            // malformed range throws to the caller instead of printing -1.
            if (string.IsNullOrEmpty(pageRange))
            {
                start = 1;
                end = files.Length;
            }
            else
            {
                string[] pagerng = pageRange.Split(new char[] { '-' });
                start = int.Parse(pagerng[0]);
                end = int.Parse(pagerng[1]);
            }
            end = end > files.Length ? files.Length : end;
            InIHelper.WriteConfig(iniPath, "progress", "max", end.ToString());
            InIHelper.WriteConfig(iniPath, "progress", "min", start.ToString());
            try
            {
                var pdfdocument = new Aspose.Pdf.Document();
                var imageStream = new MemoryStream();
                var imageCount = 0;
                for (int k = start - 1; k < end; k++)
                {
                    if (!string.IsNullOrEmpty(files[k]))
                    {
                        // The file is read twice from one stream: its bytes feed the PDF image,
                        // then the stream is rewound so Bitmap can read the pixel dimensions.
                        FileStream fs = new FileStream(files[k], FileMode.Open, FileAccess.Read);
                        byte[] imageBytes = new byte[fs.Length];
                        fs.Read(imageBytes, 0, (int)fs.Length);
                        imageStream = new MemoryStream(imageBytes);
                        fs.Position = 0;
                        var bitmap = new System.Drawing.Bitmap(fs);
                        fs.Flush();
                        fs.Close();
                        fs.Dispose();
                        // Zero margins and a page size and crop box equal to the bitmap's width
                        // and height make each image fill its own page, one unit per pixel.
                        Aspose.Pdf.Page page = pdfdocument.Pages.Add();
                        page.PageInfo.Margin.Bottom = 0;
                        page.PageInfo.Margin.Top = 0;
                        page.PageInfo.Margin.Left = 0;
                        page.PageInfo.Margin.Right = 0;
                        page.SetPageSize(bitmap.Width, bitmap.Height);
                        page.CropBox = new Aspose.Pdf.Rectangle(0, 0, bitmap.Width, bitmap.Height);
                        Image img = new Image();
                        page.Paragraphs.Add(img);
                        img.ImageStream = imageStream;
                        page.FreeMemory();
                        imageCount++;
                        // now is the 1-based position of the image just added.
                        InIHelper.WriteConfig(iniPath, "progress", "now", (k + 1).ToString());
                    }
                }
                // If no entry in the range was a non-empty path, no PDF is written; on success
                // nothing is printed.
                if (imageCount > 0)
                {
                    pdfdocument.Save(resultPath);
                    imageStream.Close();
                    imageStream.Dispose();
                    pdfdocument.FreeMemory();
                    pdfdocument.Dispose();
                }
            }
            catch
            {
                Console.Write("-1");
            }
        }

    }
}
