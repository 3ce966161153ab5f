/*
 * Checks what PdfCreator and View produce from a workbook of three one-page sheets. The tests
 * cover the PDF's metadata, password and page count, and the per-page events that can stop a PDF
 * or image save. They also cover drawing a page onto a caller's Graphics for screen and for
 * printer. ThreePages builds and saves that book, and Pixels samples colours so a test can find
 * the red A1 fill in a rendered page. The View test calls SetDpi and Layout before drawing, and
 * sets zoom, bounds and page before OnPaint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using JalvoRia.ExcelCreator.Xls;
using NPOI.SS.UserModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using PdfPermit = JalvoRia.PDF.PdfPermit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class OutputTests
    {
        /// <summary>
        /// A book of three sheets, one printed page each; A1 of the first is filled red.
        /// </summary>
        private static string ThreePages()
        {
            // The book must be an XSSF one, because the red fill below is set through a cast to
            // XSSFCellStyle.
            IWorkbook book = Books.Create(true);
            for (int i = 0; i < 3; i++)
            {
                Books.Set(book.CreateSheet("S" + i), 0, 0, "page " + i);
            }
            ICellStyle red = book.CreateCellStyle();
            red.FillPattern = FillPattern.SolidForeground;
            ((NPOI.XSSF.UserModel.XSSFCellStyle)red).SetFillForegroundColor(new NPOI.XSSF.UserModel.XSSFColor(new byte[] { 255, 0, 0 }));
            // GetRow and GetCell find A1 only because Books.Set wrote it in the loop above.
            book.GetSheetAt(0).GetRow(0).GetCell(0).CellStyle = red;
            return Books.Save(book);
        }

        [Fact]
        public void PdfSettingsReachTheFile()
        {
            PdfCreator creator = new PdfCreator(ThreePages());
            creator.PdfTitle = "Quarter";
            creator.PdfAuthor = "Accounts";
            creator.PdfSubject = "Sales";
            creator.PdfOwnerPassword = "owner";
            creator.PdfUserPassword = "user";
            creator.PdfPermit = PdfPermit.Print;
            MemoryStream stream = new MemoryStream();
            Assert.Equal(ErrorNo.OK, creator.SaveAs(stream));

            byte[] bytes = stream.ToArray();
            // Opening without a password must fail, which shows the passwords encrypted the file;
            // the user password then opens it.
            Assert.ThrowsAny<Exception>(() => PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import));
            PdfDocument pdf = PdfReader.Open(new MemoryStream(bytes), "user", PdfDocumentOpenMode.Import);
            Assert.Equal("Quarter", pdf.Info.Title);
            Assert.Equal("Accounts", pdf.Info.Author);
            Assert.Equal("Sales", pdf.Info.Subject);
            // There is one page per sheet, since each sheet holds a single short cell.
            Assert.Equal(3, pdf.PageCount);
        }

        [Fact]
        public void ProgressEventsAndStopCancelTheSave()
        {
            PdfCreator creator = new PdfCreator(ThreePages());
            List<string> seen = new List<string>();
            creator.View.PDFPageSaved += (sender, e) =>
            {
                seen.Add(e.PageNumber + "/" + e.TotalPage);
                // The stop request on page 2 ends the save: page 3 is never reported, SaveAs
                // returns EOS_SAVE_CANCEL and IsPdfSaved stays false.
                e.Stop = e.PageNumber == 2;
            };
            Assert.Equal(ErrorNo.EOS_SAVE_CANCEL, creator.SaveAs(new MemoryStream()));
            Assert.Equal(new[] { "1/3", "2/3" }, seen.ToArray());
            Assert.False(creator.IsPdfSaved);
        }

        [Fact]
        public void SaveImageHandsEachPageAsABitmapUntilStopped()
        {
            PdfCreator creator = new PdfCreator(ThreePages());
            creator.PdfQuality = 96;
            List<Bitmap> images = new List<Bitmap>();
            creator.View.ImagePageSaved += (sender, e) =>
            {
                images.Add((Bitmap)e.Image);
                e.Stop = images.Count == 2;
            };
            // Unlike the PDF save, stopping the image save from the handler still returns OK, and
            // only the two pages seen up to the stop are handed out.
            Assert.Equal(ErrorNo.OK, creator.SaveImage());
            Assert.Equal(2, images.Count);
            Assert.True(images[0].Width > 700 && images[0].Height > 1000);
            Assert.Contains(Color.FromArgb(255, 0, 0).ToArgb(), Pixels(images[0]));
        }

        /// <summary>
        /// Collects the colours of every second pixel in every second row of the left half and top
        /// quarter, where A1 is drawn, to keep checks cheap; a fill narrower than two pixels could
        /// be missed.
        /// </summary>
        private static HashSet<int> Pixels(Bitmap bitmap)
        {
            HashSet<int> colors = new HashSet<int>();
            for (int y = 0; y < bitmap.Height / 4; y += 2)
            {
                for (int x = 0; x < bitmap.Width / 2; x += 2)
                {
                    colors.Add(bitmap.GetPixel(x, y).ToArgb());
                }
            }
            return colors;
        }

        [Fact]
        public void OnPaintAndOnPrintDrawThePageIntoAHostGraphics()
        {
            Document document = new Document("host");
            document.ExcelFileType = ExcelFileType.Xlsx;
            View view = new View();
            view.SetDpi(96, 96);
            // Layout fills document.ViewData, one entry per sheet, and returns the page list whose
            // Count is passed to OnPaint and OnPrint.
            List<PageData> pages = Books.Layout(document, view, ThreePages());
            ViewData vd = document.ViewData[0];

            Bitmap screen = new Bitmap(vd.paperWidth, vd.paperHeight);
            using (Graphics g = Graphics.FromImage(screen))
            {
                g.Clear(Color.White);
                // Zoom, bounds and page are set before OnPaint, which draws with them; the bitmap
                // is paper-sized, so at 100 % the whole page fits.
                view.SetZoom(100, vd.scale);
                view.ViewBounds = new Rectangle(0, 0, screen.Width, screen.Height);
                view.ViewPage = 0;
                view.OnPaint(new ViewGraphics(g, GraphicsMode.Graphics), vd, 0, 0, 1, pages.Count);
            }
            Assert.Contains(Color.FromArgb(255, 0, 0).ToArgb(), Pixels(screen));

            Bitmap printer = new Bitmap(vd.paperWidth, vd.paperHeight);
            using (Graphics g = Graphics.FromImage(printer))
            {
                g.Clear(Color.White);
                ViewGraphics pg = new ViewGraphics(g, GraphicsMode.Graphics);
                // OnPrint gets the graphics both through ViewGraphics and as the argument.
                // InvalidArea is set to a small square, and the red fill must still appear in the
                // sampled region.
                view.ViewGraphics = pg;
                view.InvalidArea = new Rectangle(10, 10, 10, 10);
                view.OnPrint(pg, vd, 1, pages.Count);
            }
            Assert.Contains(Color.FromArgb(255, 0, 0).ToArgb(), Pixels(printer));

            // GetPattern reads 0x0000FF with red in the low byte, so the pattern bitmap is
            // expected to come out red.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), view.GetPattern(1, 0, 0x0000FF).GetPixel(3, 3).ToArgb());

            MemoryStream one = new MemoryStream();
            // SavePDF2 writes a separate PDF straight from the view; this call must produce
            // exactly one page.
            Assert.Equal(ErrorNo.OK, view.SavePDF2(one, 1, 2));
            one.Position = 0;
            Assert.Equal(1, PdfReader.Open(one, PdfDocumentOpenMode.Import).PageCount);

            // two sheets from the second: "page 1" and "page 2", not the second sheet twice
            MemoryStream two = new MemoryStream();
            Assert.Equal(ErrorNo.OK, view.SavePDF2(two, 2, 1));
            two.Position = 0;
            PdfDocument pdf = PdfReader.Open(two, PdfDocumentOpenMode.Import);
            Assert.Equal(2, pdf.PageCount);
            // The first content stream of each page is compared as the evidence that two different
            // sheets were drawn.
            Assert.NotEqual(pdf.Pages[0].Contents.Elements.GetDictionary(0).Stream.Value, pdf.Pages[1].Contents.Elements.GetDictionary(0).Stream.Value);
        }
    }
}
