/*
 * Converts a PDF, optionally password-protected and limited to a page range, into Word, Excel,
 * HTML, plain text or per-page image files using the Aspose libraries. Each public method follows
 * the same path: it opens the source, turns pageRange into start and end page numbers clamped to
 * the page count, writes "max" and "min" to the progress section of the ini file at iniPath,
 * processes the pages while writing "now" as it goes, and then saves. Results reach the caller
 * only through standard output: the source page count on success, or -1 when an exception ends the
 * main try block. The taskType argument is accepted by every method but read by none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Text;
using Aspose.Words;
using System.Drawing;
using Aspose.Cells;

namespace PubOperate
{
    /// <summary>
    /// pdf转换其他格式
    /// </summary>
    public class Pdf2Other
    {
        #region 转换

        #region pdf  to  word
        /// <summary>
        /// Builds one Word document by converting each selected page to DOCX on its own and
        /// appending the results, so one bad page does not stop the run. Output goes to outPath +
        /// source name + "." + fileExt; outPath is joined by plain concatenation, so it must end
        /// with a separator.
        /// </summary>
        public static void PdfToWord(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt,string filePwd)
        {
            int pdfPageCount = -1;
            try
            {
                // Flow mode asks the converter for editable flowing text rather than fixed layout;
                // images in the output are held at 300 dpi in both directions.
                Aspose.Pdf.DocSaveOptions opt = new Aspose.Pdf.DocSaveOptions()
                {
                    Format = Aspose.Pdf.DocSaveOptions.DocFormat.DocX,
                    RecognizeBullets = false,
                    AddReturnToLineEnd = true,
                    TryMergeAdjacentSameBackgroundImages = false,
                    Mode = Aspose.Pdf.DocSaveOptions.RecognitionMode.Flow,
                    ImageResolutionX = 300,
                    ImageResolutionY = 300
                };

                string fileName = Path.GetFileNameWithoutExtension(filesPath);
                // The output file is created or truncated before any page is read, so a failure
                // later leaves an empty or partial file at this path.
                FileStream fs1 = new FileStream(string.Format("{0}{1}.{2}", outPath, fileName, fileExt), FileMode.Create, FileAccess.ReadWrite);
                Aspose.Words.Document wordDoc = new Aspose.Words.Document();
                // A new Aspose.Words document starts with a default section; removing it leaves
                // nothing ahead of the first appended page.
                foreach (Aspose.Words.Node node in wordDoc.ChildNodes)
                {
                    node.Remove();
                }
                // filePwd is used as the open password; a wrong password throws and the method
                // prints -1.
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(filesPath, filePwd);
                int startPageNumber = 0;
                int endPageNumber = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    startPageNumber = 1;
                    endPageNumber = pdfDoc.Pages.Count;
                }
                else
                {
                    // pageRange is read as "start-end", for example "3-7". Each bound is clamped
                    // to the page count, so with 5 pages "3-7" becomes pages 3 to 5. Text without
                    // a hyphen or with a non-number throws and ends in -1. A start greater than
                    // the end runs the loop zero times.
                    string[] pageArr = pageRange.Split('-');
                    startPageNumber = (int.Parse(pageArr[0]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[0]));
                    endPageNumber = (int.Parse(pageArr[1]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[1]));
                }

                // The "max" and "min" values are written before conversion starts so that a reader
                // of the ini file can scale each "now" value written after a page.
                InIHelper.WriteConfig(iniPath, "progress", "max", endPageNumber.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", startPageNumber.ToString());
                for (int currentIndex = startPageNumber; currentIndex <= endPageNumber; currentIndex++)
                {
                    // Each page is copied into a fresh single-page PDF so it can be converted and
                    // its failure caught on its own.
                    Aspose.Pdf.Document sonPdfDoc = new Aspose.Pdf.Document();
                    // Pages.Delete() with no argument removes every page of the new document,
                    // leaving room only for the copied page.
                    sonPdfDoc.Pages.Delete();
                    Aspose.Pdf.Page currentPage = pdfDoc.Pages[currentIndex];
                    sonPdfDoc.Pages.Add(currentPage);
                    // The stream starts with 8 MiB of capacity and grows if a page needs more.
                    MemoryStream sonFile = new MemoryStream(8388608);
                    try
                    {
                        sonPdfDoc.Save(sonFile, opt);
                        sonPdfDoc.FreeMemory();
                    }
                    catch
                    {
                        // A page that fails to convert becomes a blank page.
                        new Aspose.Words.Document().Save(sonFile, Aspose.Words.SaveFormat.Docx);
                    }
                    // The per-page DOCX, converted or blank, is loaded back and appended with its
                    // source formatting kept, so each page keeps the styles the converter gave it.
                    Aspose.Words.Document sonWordDoc = new Aspose.Words.Document(sonFile);
                    wordDoc.AppendDocument(sonWordDoc, ImportFormatMode.KeepSourceFormatting);
                    sonFile.Close();
                    sonFile.Dispose();
                    // The page belongs to the source document; later iterations only read higher
                    // page numbers, so it is released right after copying.
                    currentPage.FreeMemory();
                    currentPage.Dispose();
                    InIHelper.WriteConfig(iniPath, "progress", "now", currentIndex.ToString());
                }
                // Only the exact string "doc" selects the binary Word format; any other fileExt,
                // "DOC" included, is saved as DOCX while the file name still carries fileExt.
                if (fileExt == "doc")
                {
                    wordDoc.Save(fs1, Aspose.Words.SaveFormat.Doc);
                }
                else
                {
                    wordDoc.Save(fs1, Aspose.Words.SaveFormat.Docx);
                }
                fs1.Flush();
                fs1.Close();
                fs1.Dispose();
                // The printed number is the whole source document's page count, not the number of
                // pages converted.
                pdfPageCount = pdfDoc.Pages.Count;
                pdfDoc.Dispose();
            }
            catch
            {
                pdfPageCount = -1;
            }
            Console.Write(pdfPageCount.ToString());
        }
        #endregion

        #region pdf to excel
        /// <summary>
        /// Converts each selected page into its own worksheet named after the page number, writes
        /// the workbook, then rebuilds it from the saved file in a second pass.
        /// </summary>
        public static void PdfToExcel(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt,string filePwd)
        {
            int pdfPageCount = -1;
            try
            {
                // Every page is saved as a separate small spreadsheet, and only the first
                // worksheet of each is kept below.
                Aspose.Pdf.ExcelSaveOptions opt = new Aspose.Pdf.ExcelSaveOptions()
                {
                    UniformWorksheets = true,
                    MinimizeTheNumberOfWorksheets = false
                };
                // Only "xls" is kept as the extension; every other fileExt is written as .xlsx.
                string fileNewExt = "xlsx";
                if (fileExt == "xls")
                {
                    fileNewExt = fileExt;
                }
                string fileName = Path.GetFileNameWithoutExtension(filesPath);
                string newFileName = string.Format("{0}{1}.{2}", outPath, fileName, fileNewExt);
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(filesPath, filePwd);
                int startPageNumber = 0;
                int endPageNumber = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    startPageNumber = 1;
                    endPageNumber = pdfDoc.Pages.Count;
                }
                else
                {
                    string[] pageArr = pageRange.Split('-');
                    startPageNumber = (int.Parse(pageArr[0]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[0]));
                    endPageNumber = (int.Parse(pageArr[1]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[1]));
                }

                InIHelper.WriteConfig(iniPath, "progress", "max", endPageNumber.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", startPageNumber.ToString());

                Aspose.Cells.Workbook excelBook = new Aspose.Cells.Workbook();
                // The default worksheet is removed so that the sheet count reflects only the pages
                // added, which the catch block below relies on.
                excelBook.Worksheets.Clear();
                FileStream fs1 = new FileStream(newFileName, FileMode.Create, FileAccess.ReadWrite);
                for (int currentIndex = startPageNumber; currentIndex <= endPageNumber; currentIndex++)
                {
                    Aspose.Pdf.Document sonPdfDoc = new Aspose.Pdf.Document();
                    MemoryStream ms = new MemoryStream();
                    try
                    {
                        Aspose.Pdf.Page currentPage = pdfDoc.Pages[currentIndex];
                        sonPdfDoc.Pages.Add(currentPage);
                        sonPdfDoc.Save(ms, opt);
                        // The single-page spreadsheet is read from ms, and its first sheet is
                        // copied into a new sheet named after the page, for example "4" for page
                        // 4.
                        Workbook newExcelBook = new Aspose.Cells.Workbook(ms);
                        Aspose.Cells.Worksheet newSheet = excelBook.Worksheets.Add(currentIndex.ToString());
                        newSheet.Copy(newExcelBook.Worksheets[0]);
                        newExcelBook.Dispose();
                        currentPage.FreeMemory();
                        currentPage.Dispose();
                    }
                    catch
                    {
                        // A failed page gets an empty placeholder sheet only when the sheet count
                        // is below the page number. For a range starting at 1 where page 3 fails,
                        // 2 < 3, so sheet "3" is added. If sheet "3" was already added before the
                        // exception, the count is 3 and no second sheet is made. For range "5-6"
                        // with page 5 failing, 0 < 5, so "5" is added.
                        if (excelBook.Worksheets.Count < currentIndex)
                        {
                            excelBook.Worksheets.Add(currentIndex.ToString());
                        }
                    }
                    sonPdfDoc.FreeMemory();
                    sonPdfDoc.Dispose();
                    ms.Close();
                    ms.Dispose();
                    InIHelper.WriteConfig(iniPath, "progress", "now", currentIndex.ToString());
                }
                // The workbook is written once to newFileName and then read back for the second
                // pass below.
                excelBook.Save(fs1, Aspose.Cells.SaveFormat.Auto);
                fs1.Close();
                fs1.Dispose();

                // Second pass: each sheet of the saved file is copied by name into a fresh
                // workbook, the file is deleted, and the fresh workbook is saved under the same
                // name. Save(string) picks the format from the .xls or .xlsx extension.
                Aspose.Cells.Workbook newBook = new Aspose.Cells.Workbook();
                newBook.Worksheets.Clear();
                FileStream fileStream = new FileStream(newFileName, FileMode.Open, FileAccess.Read);
                Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(fileStream);
                for (int i = 0; i < workbook.Worksheets.Count; i++)
                {
                    string sheetName = workbook.Worksheets[i].Name;
                    newBook.Worksheets.Add(sheetName);
                    newBook.Worksheets[sheetName].Copy(workbook.Worksheets[i]);

                }
                // The read stream must be closed before the same file can be deleted and
                // rewritten.
                fileStream.Close();
                fileStream.Dispose();
                workbook.Dispose();
                if (File.Exists(newFileName))
                {
                    File.Delete(newFileName);
                }

                newBook.Save(newFileName);
                pdfPageCount = pdfDoc.Pages.Count;
                pdfDoc.Dispose();
            }
            catch
            {
            }
            Console.Write(pdfPageCount.ToString());
        }
        #endregion

        #region pdf to html
        /// <summary>
        /// Copies the selected pages into one new PDF and saves it as HTML in one step. No page has
        /// its own error handling, so any failure stops the whole conversion and prints -1.
        /// </summary>
        public static void PdfToHtml(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt,string filePwd)
        {
            int pdfPageCount = -1;
            try
            {
                string fileName = Path.GetFileNameWithoutExtension(filesPath);
                string newFileName = string.Format("{0}{1}.{2}", outPath, fileName, fileExt);
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(filesPath, filePwd);
                int startPageNumber = 0;
                int endPageNumber = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    startPageNumber = 1;
                    endPageNumber = pdfDoc.Pages.Count;
                }
                else
                {
                    string[] pageArr = pageRange.Split('-');
                    startPageNumber = (int.Parse(pageArr[0]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[0]));
                    endPageNumber = (int.Parse(pageArr[1]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[1]));
                }

                InIHelper.WriteConfig(iniPath, "progress", "max", endPageNumber.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", startPageNumber.ToString());
                Aspose.Pdf.Document newPdfDoc = new Aspose.Pdf.Document();
                for (int currentIndex = startPageNumber; currentIndex <= endPageNumber; currentIndex++)
                {
                    // Pages are added in order, so the HTML keeps the source page order within the
                    // range.
                    Aspose.Pdf.Page currentPage = pdfDoc.Pages[currentIndex];
                    newPdfDoc.Pages.Add(currentPage);
                    currentPage.FreeMemory();
                    currentPage.Dispose();
                    InIHelper.WriteConfig(iniPath, "progress", "now", currentIndex.ToString());
                }
                // fileExt only names the output; the format is always HTML.
                newPdfDoc.Save(newFileName, Aspose.Pdf.SaveFormat.Html);
                newPdfDoc.Dispose();

                pdfPageCount = pdfDoc.Pages.Count;
                pdfDoc.Dispose();
            }
            catch
            {
            }
            Console.Write(pdfPageCount.ToString());
        }
        #endregion

        #region pdf to Txt
        /// <summary>
        /// Extracts text page by page with TextAbsorber and writes each page's text followed by a
        /// line break.
        /// </summary>
        public static void PdfToTxt(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt,string filePwd)
        {
            int pdfPageCount = -1;
            string fileName = Path.GetFileNameWithoutExtension(filesPath);
            string newFileName = string.Format("{0}{1}.{2}", outPath, fileName, fileExt);
            try
            {
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(filesPath, filePwd);
                // The count is taken right after opening, so it is still printed when some pages
                // fail to extract.
                pdfPageCount = pdfDoc.Pages.Count;

                int startPageNumber = 0;
                int endPageNumber = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    startPageNumber = 1;
                    // Here endPageNumber is an exclusive bound: with 5 pages it becomes 6 and the
                    // loop visits pages 1 to 5. The ranged branch adds one for the same reason, so
                    // "2-4" visits 2, 3 and 4. The "max" written to the ini file is this bound,
                    // one above the last page.
                    endPageNumber = pdfDoc.Pages.Count + startPageNumber;
                }
                else
                {
                    string[] pageArr = pageRange.Split('-');
                    startPageNumber = (int.Parse(pageArr[0]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[0]));
                    endPageNumber = (int.Parse(pageArr[1]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[1]));
                    endPageNumber++;
                }

                InIHelper.WriteConfig(iniPath, "progress", "max", endPageNumber.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", startPageNumber.ToString());

                // StreamWriter overwrites any existing file and writes UTF-8 by default.
                TextWriter writer = new StreamWriter(newFileName);
                for (int pageNumber = startPageNumber; pageNumber < endPageNumber; pageNumber++)
                {
                    try
                    {
                        TextAbsorber absorber1 = new TextAbsorber();
                        // A page whose text cannot be extracted is skipped by the continue: no
                        // text is written for it and its progress value is not updated.
                        pdfDoc.Pages[pageNumber].Accept(absorber1);
                        writer.WriteLine(absorber1.Text);
                    }
                    catch
                    {
                        continue;
                    }
                    // Progress reports pageNumber + 1, so after the last page "now" equals the
                    // exclusive end written as "max".
                    InIHelper.WriteConfig(iniPath, "progress", "now", (pageNumber + 1).ToString());
                }

                writer.Close();
                writer.Dispose();
                pdfDoc.Dispose();
            }
            catch
            {
                // A malformed range or an output file that can't be written prints -1.
                pdfPageCount = -1;
            }
            Console.Write(pdfPageCount.ToString());
        }
        #endregion

        #region pdf  to  img
        /// <summary>
        /// Renders each selected page to a separate image file inside a folder named after the
        /// source file and extension, for example outPath + "report_png".
        /// </summary>
        public static void PdfToImg(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt,string filePwd)
        {
            // All devices render at 300 dpi, and the JPEG device uses quality 100. They are built
            // once so the chosen branch reuses one device for every page.
            Resolution resolution = new Resolution(300); //分辨率
            BmpDevice bmpDevice = new BmpDevice(resolution);
            EmfDevice emfDevice = new EmfDevice(resolution);
            GifDevice gifDevice = new GifDevice(resolution);
            JpegDevice jpegDevice = new JpegDevice(resolution, 100);
            PngDevice pngDevice = new PngDevice(resolution);

            string filename = Path.GetFileNameWithoutExtension(filesPath);
            string outfold = string.Format("{0}{1}_{2}", outPath, filename, fileExt);
            // When the folder path reaches 255 characters, the base name is cut to half its length
            // minus 4, with at least 1 character kept. A 40-character name keeps 16 (40/2 = 20,
            // minus 4), while a 9-character name keeps 1 (9/2 = 4, not above 4). The shortened
            // name is also used in the image file names.
            if (outfold.Length >= 255)
            {
                int half = Path.GetFileNameWithoutExtension(filesPath).Length / 2;
                half = half > 4 ? half - 4 : 1;
                filename = Path.GetFileNameWithoutExtension(filesPath).Substring(0, half);
                outfold = string.Format("{0}{1}_{2}", outPath, filename, fileExt);
            }
            // Folder creation sits outside the try block, so an exception here is not caught and
            // nothing is printed.
            if (!Directory.Exists(outfold))
            {
                Directory.CreateDirectory(outfold);
            }
            try
            {
                Aspose.Pdf.Document pdfDoc = new Aspose.Pdf.Document(filesPath, filePwd);

                int startPageNumber = 0;
                int endPageNumber = 0;
                if (string.IsNullOrEmpty(pageRange))
                {
                    startPageNumber = 1;
                    endPageNumber = pdfDoc.Pages.Count;
                }
                else
                {
                    string[] pageArr = pageRange.Split('-');
                    startPageNumber = (int.Parse(pageArr[0]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[0]));
                    endPageNumber = (int.Parse(pageArr[1]) > pdfDoc.Pages.Count ? pdfDoc.Pages.Count : int.Parse(pageArr[1]));
                }

                InIHelper.WriteConfig(iniPath, "progress", "max", endPageNumber.ToString());
                InIHelper.WriteConfig(iniPath, "progress", "min", startPageNumber.ToString());
                // The source page count is captured before the loop and printed when every page
                // succeeds.
                int pageCount = pdfDoc.Pages.Count;
                for (int pageind = startPageNumber; pageind <= endPageNumber; pageind++)
                {
                    // Files are named name_page.ext inside the folder, for example "doc_3.png" for page 3.
                    string newFileName = Path.Combine(outfold, string.Format("{0}_{1}", filename, pageind));
                    string imgName = "";
                    // WMF and TIF have no Aspose device here. The page is first rendered to a
                    // temporary BMP, the Bitmap is saved in the target format through
                    // System.Drawing, and it is disposed so the file is released before the BMP is
                    // deleted. A failed delete is ignored and leaves the BMP in the folder.
                    if (fileExt == "wmf")
                    {
                        imgName = newFileName + ".wmf";
                        bmpDevice.Process(pdfDoc.Pages[pageind], newFileName + ".bmp");
                        Bitmap bitmap = new Bitmap(newFileName + ".bmp");
                        bitmap.Save(imgName, System.Drawing.Imaging.ImageFormat.Wmf);
                        bitmap.Dispose();
                        try
                        {
                            File.Delete(newFileName + ".bmp");
                        }
                        catch
                        {
                        }
                    }
                    else if (fileExt == "gif")
                    {
                        imgName = newFileName + ".gif";
                        gifDevice.Process(pdfDoc.Pages[pageind], imgName);
                    }
                    else if (fileExt == "png")
                    {
                        imgName = newFileName + ".png";
                        pngDevice.Process(pdfDoc.Pages[pageind], imgName);
                    }
                    else if (fileExt == "tif")
                    {
                        imgName = newFileName + ".tif";
                        bmpDevice.Process(pdfDoc.Pages[pageind], newFileName + ".bmp");
                        Bitmap bitmap = new Bitmap(newFileName + ".bmp");
                        bitmap.Save(imgName, System.Drawing.Imaging.ImageFormat.Tiff);
                        bitmap.Dispose();
                        try
                        {
                            File.Delete(newFileName + ".bmp");
                        }
                        catch
                        {
                        }
                    }
                    else if (fileExt == "jpg")
                    {
                        imgName = newFileName + ".jpg";
                        jpegDevice.Process(pdfDoc.Pages[pageind], imgName);
                    }
                    else if (fileExt == "bmp")
                    {
                        imgName = newFileName + ".bmp";
                        bmpDevice.Process(pdfDoc.Pages[pageind], imgName);
                    }
                    else if (fileExt == "emf")
                    {
                        imgName = newFileName + ".emf";
                        emfDevice.Process(pdfDoc.Pages[pageind], imgName);
                    }
                    else
                    {
                        imgName = newFileName + ".jpg";
                        jpegDevice.Process(pdfDoc.Pages[pageind], imgName);
                    }
                    // No page has its own catch: a failing page stops the remaining pages and
                    // prints -1, and images already written stay in the folder.
                    InIHelper.WriteConfig(iniPath, "progress", "now", pageind.ToString());
                }
                pdfDoc.Dispose();
                Console.Write(pageCount.ToString());
            }
            catch
            {
                Console.Write("-1");
            }
        }
        #endregion



        #endregion
    }
}
