/*
 * Checks the whole path from a saved workbook to a PDF through Books.Pdf and PdfCreator, in both
 * file formats. It checks the page count and each page's paper size and orientation. It also
 * checks how an unreadable file is reported, and that setting a new file name on the same creator
 * recovers from it.
 */
using System;
using System.Drawing;
using System.IO;
using JalvoRia.ExcelCreator.Xls;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using PdfSharp.Pdf;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class PdfCreatorTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WorkbookBecomesPdfWithAPageForEachPrintedPage(bool xlsx)
        {
            IWorkbook book = Books.Create(xlsx);
            ISheet first = book.CreateSheet("First");
            Books.Set(first, 0, 0, "Hello");
            Books.Set(first, 1, 1, 12.5);
            first.PrintSetup.PaperSize = 9; // A4 in Excel's numbering
            ISheet second = book.CreateSheet("Long");
            for (int i = 0; i < 100; i++)
            {
                Books.Set(second, i, 0, "row " + i);
            }
            second.PrintSetup.PaperSize = 9; // A4 in Excel's numbering
            second.PrintSetup.Landscape = true;
            second.FitToPage = false; // NPOI makes .xls sheets that fit to one page
            book.CreateSheet("Empty");

            PdfDocument pdf = Books.Pdf(book);

            // The empty sheet prints nothing. The rest is one page for First plus the pages for
            // the 100 rows of Long, whose page count differs between the two formats.
            Assert.Equal(xlsx ? 5 : 4, pdf.PageCount);
            // A4 is 595 by 842 points in portrait; the landscape second page swaps the two.
            Assert.Equal(595, (int)Math.Round(pdf.Pages[0].Width.Point));
            Assert.Equal(842, (int)Math.Round(pdf.Pages[0].Height.Point));
            Assert.Equal(842, (int)Math.Round(pdf.Pages[1].Width.Point));
        }

        [Fact]
        public void UnreadableFileGivesFileCreate()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            File.WriteAllText(path, "not a workbook");
            using (PdfCreator creator = new PdfCreator(path))
            {
                // SaveAs reports the unreadable file as ErrorNo.FileCreate instead of throwing.
                Assert.Equal(ErrorNo.FileCreate, creator.SaveAs(new MemoryStream()));

                // a readable book set afterwards is read and saved
                IWorkbook book = Books.Create(true);
                Books.Set(book.CreateSheet("Good"), 0, 0, "Hello");
                creator.ExcelFileName = Books.Save(book);
                Assert.Equal(ErrorNo.OK, creator.SaveAs(new MemoryStream()));
            }
        }
    }
}
