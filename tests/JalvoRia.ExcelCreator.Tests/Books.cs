using System;
using System.Collections.Generic;
using System.IO;
using JalvoRia.ExcelCreator.Xls;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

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
            // A new file name on every call keeps tests apart; the extension follows the workbook
            // type, matching the format that Read declares.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + (book is XSSFWorkbook ? ".xlsx" : ".xls"));
            using (FileStream stream = File.Create(path))
            {
                book.Write(stream);
            }
            return path;
        }

        public static ICell Set(ISheet sheet, int row, int column, object value)
        {
            // Reuses a row that already exists, so values set earlier in the same row are kept.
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
                // Any other type is cast to string, so a value that is neither a string nor null
                // throws InvalidCastException.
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

        /// <summary>
        /// Reads every sheet of the book into a Document, as PdfCreator does, and closes the file.
        /// </summary>
        public static Document Read(IWorkbook book, bool applyFormula = false)
        {
            Document document = new Document("test");
            // Must agree with the file extension that Save picks for the same workbook.
            document.ExcelFileType = book is XSSFWorkbook ? ExcelFileType.Xlsx : ExcelFileType.Xls;
            document.ApplyFormula = applyFormula;
            // SetViewData returns the number of sheets it read, and every sheet must be read.
            Assert.Equal(book.NumberOfSheets, document.SetViewData(Save(book)));
            document.Close();
            return document;
        }

        /// <summary>
        /// Saves the book as PDF through PdfCreator and opens the result.
        /// </summary>
        public static PdfDocument Pdf(IWorkbook book)
        {
            using (PdfCreator creator = new PdfCreator(Save(book)))
            {
                MemoryStream pdf = new MemoryStream();
                Assert.Equal(ErrorNo.OK, creator.SaveAs(pdf));
                Assert.True(creator.IsPdfSaved);
                // SaveAs leaves the stream at its end, so it is rewound before reading.
                pdf.Position = 0;
                return PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
            }
        }

        /// <summary>
        /// Lays the book at the path out as PdfCreator does (Document.SetViewData, then View.MakeItem for each sheet)
        /// and returns its printed pages.
        /// </summary>
        public static List<PageData> Layout(Document document, View view, string path)
        {
            int count = document.SetViewData(path);
            view.Document = document;
            List<PageData> pages = new List<PageData>();
            // Pages of all sheets are collected in one list, in sheet order, through the ref
            // argument.
            for (int i = 0; i < count; i++)
            {
                view.MakeItem(document.ViewData[i], i, ref pages);
            }
            return pages;
        }
    }
}
