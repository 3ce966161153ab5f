using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace JalvoRia.ExcelCreator.Tests
{
    /// <summary>
    /// Workbooks made in code for the tests, saved to a temporary file.
    /// </summary>
    internal static class Books
    {
        public static IWorkbook Create(bool xlsx)
        {
            return xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        }

        public static string Save(IWorkbook book)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (book is XSSFWorkbook ? ".xlsx" : ".xls"));
            using (FileStream stream = File.Create(path))
            {
                book.Write(stream);
            }
            return path;
        }

        public static ICell Set(ISheet sheet, int row, int column, object value)
        {
            IRow r = sheet.GetRow(row) ?? sheet.CreateRow(row);
            ICell cell = r.CreateCell(column);
            if (value is double)
            {
                cell.SetCellValue((double)value);
            }
            else if (value is DateTime)
            {
                cell.SetCellValue((DateTime)value);
            }
            else if (value is bool)
            {
                cell.SetCellValue((bool)value);
            }
            else
            {
                cell.SetCellValue((string)value);
            }
            return cell;
        }

        public static ICellStyle Style(IWorkbook book, string format)
        {
            ICellStyle style = book.CreateCellStyle();
            style.DataFormat = book.CreateDataFormat().GetFormat(format);
            return style;
        }
    }
}
