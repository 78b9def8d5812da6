// Stand-in for Aspose.Cells, a paid library that can't be had here: only the members that
// PubOperate calls, on NPOI (.xls and .xlsx). A sheet goes to PDF as its rows of cell values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Pdf;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    public enum SaveFormat { Auto, Pdf }

    public class LoadOptions
    {
        public string Password { get; set; }
    }

    public class PdfSaveOptions
    {
        public PdfSaveOptions(SaveFormat format) { }

        public bool OnePagePerSheet { get; set; }
        public bool AllColumnsInOnePagePerSheet { get; set; }
        public Rendering.PdfOptimizationType OptimizationType { get; set; }
    }

    public class Workbook : IDisposable
    {
        internal readonly IWorkbook Book;

        /// <summary>A new .xlsx workbook with one empty sheet.</summary>
        public Workbook()
        {
            Book = new XSSFWorkbook();
            Book.CreateSheet("Sheet1");
            Worksheets = new WorksheetCollection(Book);
        }

        public Workbook(string path) : this(File.ReadAllBytes(path)) { }

        public Workbook(Stream stream) : this(TextPdf.ReadAll(stream)) { }

        /// <summary>Opens a workbook that may be encrypted; a wrong password throws.</summary>
        public Workbook(Stream stream, LoadOptions options) : this(TextPdf.ReadAll(stream), options.Password) { }

        private Workbook(byte[] data, string password = null)
        {
            Book = WorkbookFactory.Create(new MemoryStream(data), password, false);
            Worksheets = new WorksheetCollection(Book);
        }

        public WorksheetCollection Worksheets { get; }

        /// <summary>The format follows the extension: .xls is the legacy format, else .xlsx.</summary>
        public void Save(string path)
        {
            IWorkbook target = path.EndsWith(".xls", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var sheets = new WorksheetCollection(target);
            for (int i = 0; i < Worksheets.Count; i++)
            {
                sheets.Add(Worksheets[i].Name).Copy(Worksheets[i]);
                target.SetSheetHidden(i, Book.IsSheetHidden(i) ? SheetState.Hidden : SheetState.Visible);
            }
            using (var file = File.Create(path))
            {
                target.Write(file, false);
            }
        }

        /// <summary>Writes the workbook in its own format.</summary>
        public void Save(Stream stream, SaveFormat format)
        {
            Book.Write(stream, true);
        }

        /// <summary>One A4 PDF page for each visible sheet, one text line a row.</summary>
        public void Save(Stream stream, PdfSaveOptions options)
        {
            var pages = new List<List<string>>();
            for (int i = 0; i < Book.NumberOfSheets; i++)
            {
                if (!Book.IsSheetHidden(i))
                {
                    pages.Add(Book.GetSheetAt(i).Cast<IRow>().Select(r => string.Join(" ", r.Cells.Select(c => c.ToString()))).ToList());
                }
            }
            TextPdf.Write(stream, pages, 595, 842);
        }

        public void Dispose()
        {
            Book.Close();
        }
    }

    public class WorksheetCollection
    {
        private readonly IWorkbook book;

        internal WorksheetCollection(IWorkbook book)
        {
            this.book = book;
        }

        public int Count => book.NumberOfSheets;

        /// <summary>0-based.</summary>
        public Worksheet this[int index] => new Worksheet(book, book.GetSheetAt(index));

        public Worksheet this[string name] => new Worksheet(book, book.GetSheet(name));

        public void Clear()
        {
            while (book.NumberOfSheets > 0)
            {
                book.RemoveSheetAt(0);
            }
        }

        public Worksheet Add(string name) => new Worksheet(book, book.CreateSheet(name));
    }

    public class Worksheet
    {
        private readonly IWorkbook book;
        private readonly ISheet sheet;

        internal Worksheet(IWorkbook book, ISheet sheet)
        {
            this.book = book;
            this.sheet = sheet;
        }

        public string Name => sheet.SheetName;

        /// <summary>Only set by callers.</summary>
        public bool IsVisible
        {
            set { book.SetSheetHidden(book.GetSheetIndex(sheet), value ? SheetState.Visible : SheetState.Hidden); }
        }

        /// <summary>Copies the other sheet's cell values into this one, across formats too.</summary>
        public void Copy(Worksheet source)
        {
            foreach (IRow row in source.sheet)
            {
                IRow target = sheet.CreateRow(row.RowNum);
                foreach (ICell cell in row.Cells)
                {
                    ICell copy = target.CreateCell(cell.ColumnIndex);
                    if (cell.CellType == CellType.Numeric) copy.SetCellValue(cell.NumericCellValue);
                    else if (cell.CellType == CellType.Boolean) copy.SetCellValue(cell.BooleanCellValue);
                    else copy.SetCellValue(cell.ToString());
                }
            }
        }
    }
}

namespace Aspose.Cells.Rendering
{
    public enum PdfOptimizationType { Standard }
}
