/*
 * Runs one PDF or document task, chosen by a task name, and reports through console output and an
 * INI progress file rather than through return values. The constructor maps the task name to a
 * static routine here or in Pdf2Other, Other2Pdf and GetFilePageCount. The routines here split a
 * PDF into single-page files, merge several PDFs, copy pages into an optimized smaller copy,
 * remove encryption, and export embedded images. Most of them write progress max and min through
 * InIHelper before working and progress now after each step. They usually print a page count on
 * success or -1 on failure.
 */
using System;
using Aspose.Pdf;
using Aspose.Pdf.Facades;
using Aspose.Pdf.Text;
using Aspose.Pdf.Optimization;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace PubOperate
{
    public class OperPdf
    {
        /// <summary>
        /// 反馈结果
        /// </summary>
        public int intResult;

        /// <summary>
        /// All work happens inside the constructor, so creating the object runs the task. intResult
        /// is set only for GetFilePages, where it is always 1, and stays 0 for every other task.
        /// </summary>
        public OperPdf(string taskType, string filesPath, string fileOutPath, string iniPath, string pageRange, string tempFolder, string fileExt, string filePwd)
        {
            //入参为
            //taskType--任务类型
            //filesPath--待处理文件路径 多个用|分割
            //fileOutPath--文件输出路径
            //iniPath--进度配置信息
            //pageRange--页码范围
            //tempFolder--临时文件存放文件夹
            //fileExt--文件格式
            //filePwd--文件密码 多个用|分割
            switch (taskType)
            {
                case "Pdf_split": Pdf_split(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "Pdf_merge": Pdf_merge(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "Pdf_compress": Pdf_compress(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "Pdf_decode": Pdf_decode(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "Pdf_getimg": Pdf_getimg(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "PdfToWord": Pdf2Other.PdfToWord(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "PdfToExcel": Pdf2Other.PdfToExcel(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "PdfToHtml": Pdf2Other.PdfToHtml(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "PdfToTxt": Pdf2Other.PdfToTxt(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "PdfToImg": Pdf2Other.PdfToImg(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "WordToPdf": Other2Pdf.WordToPdf(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "ExcelToPdf": Other2Pdf.ExcelToPdf(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "PptToPdf": Other2Pdf.PptToPdf(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "ImgToPdf": Other2Pdf.ImgToPdf(taskType, filesPath, fileOutPath, iniPath, pageRange, fileExt, filePwd); break;
                case "GetFilePages": intResult = GetFilePageCount.GetFilePages(filesPath); break;
                // For this task filesPath carries a drive caption such as "C:", not a file path.
                case "Get_Disk_code": Console.Write(GetFilePageCount.Get_Disk_code(filesPath)); break;
                // Unknown task names print -1, the same failure marker the routines print.
                default: Console.Write("-1"); break;
            }
        }
        /// <summary>
        /// PDF分拆
        /// </summary>
        public static void Pdf_split(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt, string filePwd)
        {
                     

            try
            {


                //获取文件名称
                string NameOnly = Path.GetFileNameWithoutExtension(filesPath);
                
                 // A wrong password or an unreadable file throws here, and the outer catch prints
                 // -1 before any progress is written.
                 Document pdfDocument= new Document(filesPath, filePwd);


                 //通过参数配置PDF起始页
                 int PageStart = 0;//页码起始
                 int PageEnd = 0;//页码截至

                 if (string.IsNullOrEmpty(pageRange))
                 {
                     PageStart = 1;
                     PageEnd = pdfDocument.Pages.Count;
                 }
                 else
                 {
                     // pageRange is "start-end", and both ends are only lowered to the page count,
                     // so "5-20" on a 10-page file becomes pages 5 to 10. A range with no '-'
                     // throws when its end is read, and -1 is printed.
                     string[] pageArr = pageRange.Split('-');

                     PageStart = int.Parse(pageArr[0]) > pdfDocument.Pages.Count ? pdfDocument.Pages.Count : int.Parse(pageArr[0]);

                     PageEnd = int.Parse(pageArr[1]) > pdfDocument.Pages.Count ? pdfDocument.Pages.Count : int.Parse(pageArr[1]);
                 }

                    //进度记录
                    InIHelper.WriteConfig(iniPath, "progress", "max", PageEnd.ToString());//进度条参数配置
                    InIHelper.WriteConfig(iniPath, "progress", "min", PageStart.ToString());
                    //文档分解保存
                    for (int i = PageStart; i <= PageEnd; i++)
                    {
                        //分解文件输出路径
                        string outSplitPath = string.Format("{0}{1}_{2}.{3}",outPath,NameOnly,i,fileExt);

                        //分解页面
                        //生成分解后的文件对象
                        Document newDocument = new Document();

                        //添加页面到新文档
                        newDocument.Pages.Add(pdfDocument.Pages[i]);


                        //保存文件
                        newDocument.Save(outSplitPath);

                        // Each single-page document is released inside the loop, before the next
                        // page is copied.
                        newDocument.FreeMemory();
                        newDocument.Dispose();

                        //更新进度参数
                        InIHelper.WriteConfig(iniPath, "progress", "now", i.ToString());
                    }
                
                  
                
                
                // Prints the page count of the whole source, not the number of files written; for
                // example, range "5-20" on a 10-page file still prints 10.
                Console.Write(pdfDocument.Pages.Count.ToString()); 
                pdfDocument.Dispose();
                
            }
            catch
            {
                Console.Write("-1");
            }
        }


        /// <summary>
        /// PDF合并
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="filesPath"></param>
        /// <param name="outPath"></param>
        public static void Pdf_merge(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt, string filePwd)
        {
            // Files, page ranges and passwords are matched by position. With filesPath
            // "a.pdf|b.pdf", pageRange "1-2|" and filePwd "|pw", the merge takes pages 1-2 of
            // a.pdf with no password and all of b.pdf with "pw".
            string[] filesP = filesPath.Split('|');//分割文件路径
            string[] pageP = pageRange.Split('|');
            string[] filesPwd = filePwd.Split('|');
            // Any of these falls through to the -1 at the end: fewer than two files, or a
            // non-empty range or password list whose count differs from the file count.
            if (filesP.Length > 1)
            {
                if (filesP.Length == pageP.Length || string.IsNullOrEmpty(pageRange))//如果页码范围和文件数量相等或页码范围为空
                {
                    if (filesP.Length == filesPwd.Length || string.IsNullOrEmpty(filePwd))//如果文件密码和文件数量相等或文件密码为空
                    {

                        //生成文档对象
                        Document pdfDocument = new Document();

                        //进度记录
                        InIHelper.WriteConfig(iniPath, "progress", "max", filesP.Length.ToString());//进度条参数配置
                        InIHelper.WriteConfig(iniPath, "progress", "min", "0");


                        for (int f = 0; f < filesP.Length; f++)
                        {
                            //循环每个pdf文件
                            try
                            {

                                Document fileDocument;
                                //生成文件对象
                                try
                                {
                                    // A missing or unopenable file is skipped without any output,
                                    // and its progress step is not written.
                                    if (!System.IO.File.Exists(filesP[f])) { continue; }
                                   

                                    fileDocument = new Document(filesP[f], filesPwd.Length>f? filesPwd[f]:"");
                                }
                                catch
                                {
                                    continue;//如果无法打开文件
                                };



                                //累加所有的文档                              
                                int allPageCount = fileDocument.Pages.Count;
                                int PageStart = 0;//页码起始
                                int PageEnd = 0;   // 页码结束
                                // An empty pageRange splits into one empty string, so every file,
                                // not only the first, is taken whole.
                                if (pageP.Length <= f || string.IsNullOrEmpty(pageP[f]))
                                {
                                    PageStart = 1;
                                    PageEnd = allPageCount;
                                }
                                else
                                {
                                    // Unlike split, these ranges are not clamped. A page number
                                    // past the end throws into the outer catch, which skips the
                                    // rest of that file but keeps the pages already added from it.
                                    string[] pageArr = pageP[f].Split('-');
                                    PageStart = int.Parse(pageArr[0]);
                                    PageEnd = int.Parse(pageArr[1]);
                                }
                                for (int p = PageStart; p <= PageEnd; p++)
                                {
                                    pdfDocument.Pages.Add(fileDocument.Pages[p]);
                                }
                            }
                            catch
                            {
                                continue;
                            }     
                            //更新进度条
                            InIHelper.WriteConfig(iniPath, "progress", "now", (f + 1).ToString());

                        }
                        // The merge is saved only if it collected at least one page. On success
                        // nothing is printed to the console.
                        if (pdfDocument.Pages.Count > 0)
                        {
                            //对生成文件对象进行保存
                            string firstFileName = Path.GetFileNameWithoutExtension(filesP[0]);
                            // The output is named after the first listed file even if that file
                            // was skipped; for example, a.pdf gives outPath + "PDF合并_a.pdf".
                            string outFilePath = string.Format("{0}PDF合并_{1}.{2}", outPath, firstFileName, fileExt); 
                            pdfDocument.Save(outFilePath);
                          

                            pdfDocument.FreeMemory();
                            pdfDocument.Dispose();                           

                           //更新进度条
                            InIHelper.WriteConfig(iniPath, "progress", "now", filesP.Length.ToString());

                        }
                        else
                        {
                            Console.Write("-1");
                        }
                        // Returns after either saving or printing -1, so the -1 at the end of the
                        // method is reached only when a count check fails.
                        return;
                    }
                    
                    
                }
            }
            Console.Write("-1");
        }

        /// <summary>
        /// PDF压缩
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="filesPath"></param>
        /// <param name="outPath"></param>
        public static void Pdf_compress(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt, string filePwd)
        {

            try
            {

                
                int PageStart = 0;//页码起始
                int PageEnd = 0;//页码截至
                //获取文件名称
                string NameOnly = Path.GetFileNameWithoutExtension(filesPath);
                 // The output is outPath plus a fixed prefix and the source name, and it needs the
                 // same trailing separator as split.
                 string outFilePath = string.Format("{0}PDF压缩_{1}.{2}", outPath, NameOnly, fileExt);
                
                //取得文档对象
                 Document inPdfDocument;
                
               
                

                try
                {
                    // Both branches open with a password argument; a null or empty filePwd is
                    // passed as "".
                    if (string.IsNullOrEmpty(filePwd))//空白口令
                    {
                        inPdfDocument = new Document(filesPath, "");
                    }
                    else
                    {
                        inPdfDocument = new Document(filesPath, filePwd);
                    }
                }
                catch
                {
                    // An open failure returns without printing anything, unlike the -1 the outer
                    // catch prints for later failures.
                    return;
                }

                //生成生成对象
                Document outPdfDocument = new Document();

                //获取页数
                int allPageCount = inPdfDocument.Pages.Count;
               

                //通过参数配置PDF起始页
                
                if (string.IsNullOrEmpty(pageRange))
                {
                    PageStart = 1;
                    PageEnd = allPageCount;
                }
                else
                {
                    // Clamped as in Pdf_split: only values above the page count are lowered, and a
                    // range without '-' prints -1.
                    string[] pageArr = pageRange.Split('-'); 
                    
                    PageStart = int.Parse(pageArr[0]) > allPageCount ? allPageCount : int.Parse(pageArr[0]);
                    PageEnd = int.Parse(pageArr[1]) > allPageCount ? allPageCount : int.Parse(pageArr[1]);
                }
                    
                    
                    //进度记录
                    InIHelper.WriteConfig(iniPath, "progress", "max", PageEnd.ToString());//进度条参数配置
                    InIHelper.WriteConfig(iniPath, "progress", "min", PageStart.ToString());


                    // A page that fails to copy is skipped, and its progress step is not written.
                    for (int i = PageStart; i <= PageEnd; i++)
                    {
                        try
                        {
                            outPdfDocument.Pages.Add(inPdfDocument.Pages[i]);
                        }
                        catch
                        {
                            continue;
                        }
                        //更新进度条
                        InIHelper.WriteConfig(iniPath, "progress", "now", i.ToString());


                    }
                    // These options link identical streams, drop unused objects and streams, reuse
                    // shared page content, and keep fonts embedded. They also recompress images at
                    // quality 30.
                    OptimizationOptions opts = new OptimizationOptions();
                    opts.LinkDuplcateStreams = true;
                    opts.RemoveUnusedObjects = true;
                    opts.RemoveUnusedStreams = true;
                    opts.AllowReusePageContent = true;
                    opts.UnembedFonts = false;
                    opts.ImageCompressionOptions.CompressImages = true;
                    opts.ImageCompressionOptions.ImageQuality = 30;
                    outPdfDocument.OptimizeResources(opts);

                    //保存生成对象
                    outPdfDocument.Save(outFilePath);
                    outPdfDocument.FreeMemory();
                    outPdfDocument.Dispose();
                    inPdfDocument.Dispose();
                 // Prints the source page count, not the number of pages copied.
                 Console.Write(allPageCount.ToString());
            }
            catch
            {
                Console.Write("-1");
            }
        }

        /// <summary>
        /// PDF解密
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="filesPath"></param>
        /// <param name="outPath"></param>
        public static void Pdf_decode(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt, string filePwd)
        {

            //获取文件名称
            string NameOnly = Path.GetFileNameWithoutExtension(filesPath);
            string outFilePath="";
            // Without an INI path the output keeps the source name. With outPath set to the source
            // folder and fileExt "pdf", that output path is the input's own path. With an INI
            // path, a fixed prefix is added.
            if (string.IsNullOrEmpty(iniPath))
            {
                outFilePath = string.Format("{0}{1}.{2}", outPath, NameOnly, fileExt);
            }
            else
            {
                outFilePath = string.Format("{0}PDF解除密码_{1}.{2}", outPath, NameOnly, fileExt);
            }

            
            try
            {
                //生成文档对象
                Document pdfDocument = new Document(filesPath, filePwd);


                //进度记录
                InIHelper.WriteConfig(iniPath, "progress", "max", pdfDocument.Pages.Count.ToString());//进度条参数配置
                InIHelper.WriteConfig(iniPath, "progress", "min", "0");

                
                //解密
                pdfDocument.Decrypt();                
                //将文件保存为pdf文件
                pdfDocument.Save(outFilePath);

                // Progress jumps straight from min to the full page count, since decryption is a
                // single step.
                InIHelper.WriteConfig(iniPath, "progress", "now", pdfDocument.Pages.Count.ToString());

                 //释放资源
                pdfDocument.FreeMemory();
                
                pdfDocument.Dispose();
                
            }
            catch(Exception ex)
            {
                string Error=ex.Message;
                // All three message checks print the same -1, so the console output does not tell
                // a wrong password from a damaged file. Nothing is printed on success.
                if(Error=="File is encrypted with the password provided.")
                {
                    Console.Write("-1");  
                }
                else if(Error=="Expected token not found in PDF file.")
                {
                    Console.Write("-1");  
                }
                else
                {
                    Console.Write("-1");  
                }
            }
        }
        
        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="filesPath"></param>
        /// <param name="outPath"></param>
        public static void Pdf_getimg(string taskType, string filesPath, string outPath, string iniPath, string pageRange, string fileExt, string filePwd)
        {
            // The folder comes from outPath: "D:\out\" creates D:\out, while "D:\out\img" also
            // creates D:\out and makes "img" a prefix of every image name.
            if (!Directory.Exists(Path.GetDirectoryName(outPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(outPath));
            }

            Document pdfDocument;

            // A wrong password or a missing file prints -1.
            try
            {
                if (string.IsNullOrEmpty(filePwd))//空白口令
                {
                    pdfDocument = new Document(filesPath, "");
                }
                else
                {
                    pdfDocument = new Document(filesPath, filePwd);
                }
            }
            catch
            {
                Console.Write("-1");
                return;
            }


          
            //获取页数
            int AllPageCount = pdfDocument.Pages.Count;
            // Defaults to jpg. A value that matches none of the formats below, such as "jpeg",
            // writes no files while progress still advances.
            if (string.IsNullOrEmpty(fileExt) || fileExt.Length < 1)
            {
                fileExt = "jpg";//如果没有定义文件后缀
            }


            int PageStart = 0;//页码起始
            int PageEnd = 0;//页码截至

            if (string.IsNullOrEmpty(pageRange))
            {
                PageStart = 1;
                PageEnd = AllPageCount;
            }
            else
            {
                string[] pageArr = pageRange.Split('-');

                // Clamped as in Pdf_split: only values above the page count are lowered.
                PageStart = int.Parse(pageArr[0]) > AllPageCount ? AllPageCount : int.Parse(pageArr[0]);

                PageEnd = int.Parse(pageArr[1]) > AllPageCount ? AllPageCount : int.Parse(pageArr[1]);
            }



             //配置进度条
            InIHelper.WriteConfig(iniPath, "progress", "max", PageEnd.ToString());//进度条参数配置
            InIHelper.WriteConfig(iniPath, "progress", "min", PageStart.ToString());

            try
            {
                //读取图片并保存
                for (int k = PageStart; k <= PageEnd; k++)
                {
                    //如果有图片
                    if (pdfDocument.Pages[k].Resources.Images != null && pdfDocument.Pages[k].Resources.Images.Count > 0)
                    {
                        XImageCollection images = pdfDocument.Pages[k].Resources.Images;
                        // The image collection is indexed from 1, so the loop runs from 1 to
                        // Count.
                        for (int i = 1; i <= images.Count; i++)
                        {
                            // A failure on one image is swallowed, so the remaining images and
                            // pages continue.
                            try
                            {
                                // Each image is first written as JPEG into memory, then loaded by
                                // System.Drawing and saved again in the requested format.
                                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                                //将图片保存到流
                                images[i].Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                //实例化图片
                                System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                                //保存图片
                                string outFile = string.Format("{0}{1}_{2}", outPath, k, i);

                                // Names are page number then image index: page 3, second image,
                                // with fileExt "png" gives outPath + "3_2.png".
                                if (fileExt == "wmf")
                                {
                                    img.Save(outFile + ".wmf", System.Drawing.Imaging.ImageFormat.Wmf);
                                }
                                else if (fileExt == "gif")
                                {
                                    img.Save(outFile + ".gif", System.Drawing.Imaging.ImageFormat.Gif);
                                }
                                else if (fileExt == "png")
                                {
                                    img.Save(outFile + ".png", System.Drawing.Imaging.ImageFormat.Png);
                                }
                                else if (fileExt == "tif")
                                {
                                    img.Save(outFile + ".tif", System.Drawing.Imaging.ImageFormat.Tiff);
                                }
                                else if (fileExt == "jpg")
                                {
                                    img.Save(outFile + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                                }
                                else if (fileExt == "bmp")
                                {
                                    img.Save(outFile + ".bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                                }
                                else if (fileExt == "emf")
                                {
                                    img.Save(outFile + ".emf", System.Drawing.Imaging.ImageFormat.Emf);
                                }
                                img.Dispose();
                                ms.Dispose();
                            }
                            catch { }
                        }


                    }
                    //更新进度条
                    InIHelper.WriteConfig(iniPath, "progress", "now", k.ToString());
                }

                // Prints the document's total page count, not the number of images saved. If a
                // page lookup fails instead, -1 is printed.
                pdfDocument.Dispose();
                //完成处理
                Console.Write(AllPageCount.ToString());
            }
            catch
            {
                Console.Write("-1");
            }
        }

    }
}
