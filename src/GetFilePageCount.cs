/*
 * Reports document page counts and a drive's volume serial for the command-line tasks that OperPdf
 * dispatches, writing results to the console rather than returning them. GetFilePages walks a
 * '|'-separated list of "path,password" entries and opens each file as a read-only stream. It
 * picks an Aspose loader by extension and counts PDF pages, Word pages, presentation slides or
 * workbook sheets. Each accepted entry yields one number: 0 when a format loader could not open
 * the file, and -1 when the file could not be read at all. Get_Disk_code finds a logical disk
 * through WMI by its caption and returns that disk's serial as a decimal string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using Aspose.Pdf.Facades;
using Aspose.Pdf;
using Aspose.Words;
using Aspose.Slides;
using Aspose.Cells;
namespace PubOperate
{
    /// <summary>
    /// Holds only static helpers and no fields, so no state is kept between calls.
    /// </summary>
    class GetFilePageCount
    {


        /// <summary>
        /// 得到硬盘的序列号
        /// </summary>
        /// <returns></returns>
        public static string Get_Disk_code(string caption)
        {
            string sHardDiskSerialNumber = null;
            try
            {
                // Win32_LogicalDisk lists every logical drive. The loop does not stop at the first
                // match, so if several instances matched, the last one would win.
                ManagementClass m_objMngClass = new ManagementClass("Win32_LogicalDisk");
                ManagementObjectCollection m_objMngObjC = m_objMngClass.GetInstances();
                foreach (ManagementObject m_objMngObj in m_objMngObjC)
                {
                    // Caption is compared case-insensitively, so "c:" matches "C:"; a drive letter
                    // that matches nothing leaves the serial null.
                    if ((((string)m_objMngObj["Caption"]).ToUpper()) == caption.ToUpper())
                    {
                        // Convert.ToInt32 reads eight hex digits as a signed value, so a serial
                        // such as "FFFFFFFF" comes out as "-1".
                        sHardDiskSerialNumber = ((string)m_objMngObj["VolumeSerialNumber"]);
                    }
                }
            }
            catch
            {
                // Any exception in the query or the comparison falls back to this fixed hex
                // string, so the method still returns a number. Examples are a null caption
                // compared against existing drives, or a drive with no Caption value.
                sHardDiskSerialNumber = "12D85F3";
            }
            // The serial is parsed as base 16 and returned in decimal, e.g. "1A" becomes "26"; a null
            // serial, from an unmatched drive or one without a serial, becomes "0".
            return Convert.ToInt32(sHardDiskSerialNumber, 16).ToString();
        }
        /// <summary>
        /// 获取文档页数
        /// </summary>
        /// <param name="filesPath"></param>
        /// <returns></returns>
        public static int GetFilePages(string filesPath)
        {
            // Collects one string per accepted entry, in input order, for the single console line
            // written at the end.
            List<string> LstResult = new List<string>();
            // Example: "a.pdf,|b.docx,secret|c.txt,x" gives three entries. An entry without a
            // comma, such as "d.pdf", is skipped and adds nothing to the output.
            foreach (string entry in filesPath.Split('|'))
            {

                string[] parts = entry.Split(',');
                if (parts.Length < 2) continue;
                string filename = parts[0];
                string password = string.Empty;
                try { password = parts[1]; }
                catch { }
                
                // Starts at 1, so an existing file whose extension matches no case below, such as
                // c.txt above, reports 1 without being parsed.
                int PageCount = 1;

                try
                {
                    // A missing file sets -1 here. The FileStream open on the next line then
                    // throws, and the outer catch also records -1.
                    if (!File.Exists(filename))
                    { Console.Write("!File.Exists\n"); PageCount = -1; }
                    FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    switch (Path.GetExtension(filename).ToLower())
                    {
                        case ".pdf":
                        case ".caj":
                            PdfFileInfo pdfInfo = new PdfFileInfo();
                            pdfInfo.BindPdf(fs);
                            // Encrypted PDFs are opened again from the same stream with the
                            // entry's password. A wrong or empty password lands in the catch and
                            // reports 0 rather than -1.
                            if (pdfInfo.IsEncrypted)
                            {
                                try
                                {
                                    Aspose.Pdf.Document doc = new Aspose.Pdf.Document(fs, password);
                                    PageCount = doc.Pages.Count;
                                    doc.FreeMemory();
                                    doc.Dispose();
                                }
                                catch
                                {

                                    PageCount = 0;
                                };
                            }
                            else
                            {
                                // Unencrypted PDFs are opened again by path rather than from the
                                // stream. A failure here is not caught locally, so it reports -1
                                // through the outer catch.
                                Aspose.Pdf.Document doc = new Aspose.Pdf.Document(filename, password);
                                PageCount = doc.Pages.Count;
                                doc.FreeMemory();
                                doc.Dispose();
                            }
                            break;
                        case ".doc":
                        case ".docx":                           
                            try
                            {
                                // An empty password string is still passed to LoadOptions. A wrong
                                // password and an unreadable document both report 0.
                                Aspose.Words.LoadOptions lo = new Aspose.Words.LoadOptions(password);
                                Aspose.Words.Document doc = new Aspose.Words.Document(fs, lo);
                                PageCount = doc.PageCount;
                            }
                            catch
                            {
                                PageCount = 0;
                            }
                            break;
                        case ".ppt":
                        case ".pptx":
                            try
                            {
                                Aspose.Slides.LoadOptions loadOptions = new Aspose.Slides.LoadOptions();
                                // The password is set only when one was given, so plain
                                // presentations load with default options.
                                if (string.Empty != password)
                                {
                                    loadOptions.Password = password;
                                }
                                Presentation pre = new Presentation(fs, loadOptions);
                                PageCount = pre.Slides.Count;
                                pre.Dispose();
                            }
                            catch
                            {
                                PageCount = 0;
                            }
                            break;
                        case ".xls":
                        case ".xlsx":
                            try
                            {
                                Aspose.Cells.LoadOptions loadOptions = new Aspose.Cells.LoadOptions() { Password = password };
                                Workbook excel = new Workbook(fs, loadOptions);
                                // For workbooks the count is the number of worksheets, not printed
                                // pages.
                                PageCount = excel.Worksheets.Count;
                                excel.Dispose();
                            }
                            catch
                            {
                                PageCount = 0;
                            }
                            break;

                    }
                    // Reached only when nothing escaped the switch. The per-format catches keep
                    // most loader failures from skipping this close.
                    fs.Close();
                    fs.Dispose();
                }
                catch (Exception e3)
                {
                    string Error = e3.Message;
                    PageCount = -1;
                    Console.Write(Error + "-xxx\n");
                }
                LstResult.Add(PageCount.ToString());
            }
            // Results are joined with '|' in entry order, for example "3|0|1", with no trailing
            // newline.
            Console.Write(string.Join("|", LstResult.ToArray()));

            // The return value is always 1; callers read the counts from the console output.
            return 1;
        }



    }
}
