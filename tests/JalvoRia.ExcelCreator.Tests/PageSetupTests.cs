/*
 * Checks how sheet page setup becomes printed pages: print area and titles, fit-to-pages scaling,
 * manual breaks and page order. It also covers hidden and empty sheets, centring, and header and
 * footer codes. Grid fills a block of labelled cells. Layout saves the book and lays it out at 96
 * dpi after a callback has set document or view flags, so flags only count when set before layout.
 * Results are read from document.ViewData, one entry per sheet. Its pageRect Rectangles hold first
 * column, first row, last column and last row, not widths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using JalvoRia.ExcelCreator.Xls;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class PageSetupTests
    {
        /// <summary>
        /// Every cell in the rows by columns block gets its own text, so the whole block has
        /// content.
        /// </summary>
        private static void Grid(ISheet sheet, int rows, int columns)
        {
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    Books.Set(sheet, r, c, "R" + r + "C" + c);
                }
            }
        }

        /// <summary>
        /// Lays the book out at 96 dpi after the setup has set the document and the view.
        /// </summary>
        private static Document Layout(IWorkbook book, Action<Document, View> setup)
        {
            Document document = new Document("test");
            View view = new View();
            view.SetDpi(96, 96);
            // A null setup lays out with the document and view defaults, as the comparison call at
            // the end of the first test uses.
            if (setup != null)
            {
                setup(document, view);
            }
            Books.Layout(document, view, Books.Save(book));
            return document;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PrintAreaAndPrintTitles(bool xlsx)
        {
            IWorkbook book = Books.Create(xlsx);
            Grid(book.CreateSheet("Area"), 60, 30);
            book.SetPrintArea(0, "$B$2:$D$5");
            book.GetSheetAt(0).FitToPage = false; // NPOI makes .xls sheets that fit to one page
            ISheet titles = book.CreateSheet("Titles");
            titles.FitToPage = false;
            Grid(titles, 150, 2);
            titles.RepeatingRows = CellRangeAddress.ValueOf("1:2");

            Document document = Layout(book, (d, v) => { d.PdfApplyPrintArea = true; d.ApplyPrintTitle = true; });

            // $B$2:$D$5 is columns 1 to 3 and rows 1 to 4 counted from zero, and it fits on one
            // page.
            Assert.Equal(new Rectangle(1, 1, 3, 4), document.ViewData[0].pageRect[0]);
            Assert.Equal(1, document.ViewData[0].pageRectCount);
            ViewData vd = document.ViewData[1];
            // Rows 1:2 become rows 0 to 1, and -1 in the column slots means no repeated columns.
            Assert.Equal(new Rectangle(-1, 0, -1, 1), vd.printTitle);
            Assert.True(vd.pageRectCount > 1);
            // The second page repeats the title rows, starting at row 0 and running through row 1.
            Assert.Equal(0, vd.pagePrintTitle[1].Y);
            Assert.Equal(1, vd.pagePrintTitle[1].Height);
            // Without PdfApplyPrintArea the 60 by 30 grid prints in full over several pages, so
            // the print area only counts when the flag is set.
            Assert.True(Layout(book, null).ViewData[0].pageRectCount > 1);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FitToPagesPrintsAtTheLargestScaleThatFits(bool xlsx)
        {
            IWorkbook book = Books.Create(xlsx);
            ISheet one = book.CreateSheet("One");
            Grid(one, 100, 30);
            one.FitToPage = true;
            one.PrintSetup.FitWidth = 1;
            one.PrintSetup.FitHeight = 1;
            // The row break after row 49 adds no page once the sheet is fitted to one page, as the
            // first assert below shows.
            one.SetRowBreak(49);
            ISheet tall = book.CreateSheet("Tall");
            Grid(tall, 400, 30);
            tall.FitToPage = true;
            tall.PrintSetup.FitWidth = 1;
            // FitHeight 0 leaves the height unbounded: the sheet is scaled to one page wide and
            // split downward over as many pages as needed.
            tall.PrintSetup.FitHeight = 0;
            ISheet own = book.CreateSheet("Own");
            Grid(own, 100, 30);
            own.FitToPage = false;
            own.PrintSetup.Scale = 80;

            string path = Books.Save(book);
            Document document = new Document("test");
            View view = new View();
            view.SetDpi(96, 96);
            Books.Layout(document, view, path);

            Assert.Equal(1, document.ViewData[0].pageRectCount);
            Assert.True(document.ViewData[1].pageRectCount > 1);
            // Every page of the tall sheet spans columns 0 to 29, the whole width.
            Assert.All(document.ViewData[1].pageRect, page => Assert.Equal(new[] { 0, 29 }, new[] { page.X, page.Width }));
            // A sheet that is not fitted keeps its own scale of 80.
            Assert.Equal(80, document.ViewData[2].scale);
            // one percent more no longer fits on one page
            Document larger = new Document("test");
            // A second document is read from the same file and its first sheet's scale is raised
            // by one. view.Document must point at it before MakeItem, whose result is the page
            // count compared here.
            larger.SetViewData(path);
            larger.ViewData[0].scale++;
            view.Document = larger;
            List<PageData> pages = null;
            Assert.True(view.MakeItem(larger.ViewData[0], 0, ref pages) > 1);
        }

        [Fact]
        public void ManualBreaksScaleAndPageOrder()
        {
            IWorkbook book = Books.Create(true);
            ISheet breaks = book.CreateSheet("Breaks");
            Grid(breaks, 20, 4);
            // A row break after row 4 and a column break after column 1 split the 20 by 4 grid
            // into four pages.
            breaks.SetRowBreak(4);
            breaks.SetColumnBreak(1);
            ISheet over = book.CreateSheet("Over");
            Grid(over, 100, 30);
            over.PrintSetup.LeftToRight = true;
            ISheet scaled = book.CreateSheet("Scaled");
            Grid(scaled, 100, 30);
            scaled.PrintSetup.Scale = 50;

            Document document = Layout(book, null);

            // Pages go down before across: both row blocks of columns 0 to 1 come before those of
            // columns 2 to 3.
            Assert.Equal(new[] { new Rectangle(0, 0, 1, 4), new Rectangle(0, 5, 1, 19), new Rectangle(2, 0, 3, 4), new Rectangle(2, 5, 3, 19) },
                document.ViewData[0].pageRect.ToArray());
            // With LeftToRight set, the second page starts again at row 0 but further right, so
            // pages go across first.
            Assert.Equal(0, document.ViewData[1].pageRect[1].Y);
            Assert.True(document.ViewData[1].pageRect[1].X > 0);
            // At 50 % the same 100 by 30 grid needs fewer pages than it does unscaled.
            Assert.True(document.ViewData[2].pageRectCount < document.ViewData[1].pageRectCount);

            // OverFit on the view puts the whole "Over" sheet onto a single page.
            Document fitted = Layout(book, (d, v) => v.OverFit = true);
            Assert.Equal(1, fitted.ViewData[1].pageRectCount);
        }

        [Fact]
        public void HiddenAndEmptySheetsPrintNoPageButABookOfThemGivesOneBlankPage()
        {
            IWorkbook book = Books.Create(true);
            Grid(book.CreateSheet("Shown"), 2, 2);
            Grid(book.CreateSheet("Hidden"), 2, 2);
            book.SetSheetHidden(1, SheetState.Hidden);
            book.CreateSheet("Empty");
            // The hidden sheet and the empty sheet add no page, which leaves only the page of the
            // shown sheet.
            Assert.Equal(1, Books.Pdf(book).PageCount);

            IWorkbook empty = Books.Create(false);
            // A book with nothing to print still gives one blank page, and that page follows the
            // sheet's landscape setting.
            empty.CreateSheet("Nothing").PrintSetup.Landscape = true;
            PdfSharp.Pdf.PdfDocument blank = Books.Pdf(empty);
            Assert.Equal(1, blank.PageCount);
            Assert.True(blank.Pages[0].Width.Point > blank.Pages[0].Height.Point);
        }

        [Fact]
        public void CenteredSheetIsMovedToTheMiddleOfThePaper()
        {
            IWorkbook book = Books.Create(true);
            ISheet sheet = book.CreateSheet("Center");
            Grid(sheet, 3, 2);
            sheet.HorizontallyCenter = true;
            sheet.VerticallyCenter = true;
            Document document = Layout(book, null);
            ViewData vd = document.ViewData[0];
            View view = new View();
            view.SetDpi(96, 96);
            view.Document = document;
            // CalcDraw needs view.Document set first; it fills the offset, marginArea and
            // cellWidth values used below.
            view.CalcDraw(vd);
            // The printed block is the two columns of the 3 by 2 grid; centring must put its
            // middle within half its width of the paper's middle.
            int blockWidth = vd.cellWidth[0] + vd.cellWidth[1];
            int left = vd.marginArea.X + vd.offset.X;
            Assert.InRange(left + blockWidth / 2, vd.paperWidth / 2 - blockWidth / 2, vd.paperWidth / 2 + blockWidth / 2);
            // Vertical centring pushes the top of three short rows down past a quarter of the
            // paper.
            Assert.True(vd.offset.Y > vd.paperHeight / 4);

            // a preview at 50 % stays at 50 % when the centring falls back to measuring (no display here)
            view.SetZoom(50, vd.scale);
            Bitmap screen = new Bitmap(vd.paperWidth, vd.paperHeight);
            using (Graphics g = Graphics.FromImage(screen))
            {
                g.Clear(Color.White);
                view.ViewBounds = new Rectangle(0, 0, screen.Width, screen.Height);
                view.OnPaint(new ViewGraphics(g, GraphicsMode.Graphics), vd, 0, 0, 1, 1);
            }
            int right = 0;
            for (int y = 0; y < screen.Height; y += 2)
            {
                for (int x = 0; x < screen.Width; x++)
                {
                    if (screen.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                    {
                        right = Math.Max(right, x);
                    }
                }
            }
            // The rightmost non-white pixel must lie in the left half of the bitmap, where a
            // half-size page ends.
            Assert.InRange(right, 1, vd.paperWidth / 2);

            // the measured bounds hold text set right in a rectangle
            ViewGraphics calc = new ViewGraphics(Graphics.FromImage(new Bitmap(10, 10)), GraphicsMode.Calc);
            calc.DrawString("Total", new Font("DejaVu Sans", 10), Brushes.Black, new RectangleF(0, 0, 200, 20), new StringFormat { Alignment = StringAlignment.Far });
            // Right-aligned text must end at the rectangle's right edge of 200, within one pixel.
            Assert.InRange(calc.Bounds.Right, 199, 201);
            Assert.True(calc.Bounds.Width > 10);
        }

        [Fact]
        public void HeaderAndFooterCodesAreExpanded()
        {
            string header = "&L&A&C&\"Arial,Bold\"&14Page &P of &N&R&&x";
            // Section 0 is the left part, where &A becomes the sheet name passed as the last
            // argument.
            Assert.Equal("Sales", Format.FormatHeaderFooterString(header, 0, 2, 5, "Sales")[0].text);
            // In the centre part, the font code and the size apply to the text that follows, and
            // &P and &N take the page 2 and total 5 arguments.
            TextInfo[] center = Format.FormatHeaderFooterString(header, 1, 2, 5, "Sales");
            Assert.Single(center);
            Assert.Equal("Page 2 of 5", center[0].text);
            Assert.Equal("Arial", center[0].fontName);
            Assert.Equal(14, center[0].fontPoint);
            // "Bold" in the font code reads as style 1.
            Assert.Equal(1, center[0].fontStyle);
            // && is a literal ampersand, so the right part reads "&x".
            Assert.Equal("&x", Format.FormatHeaderFooterString(header, 2, 2, 5, "Sales")[0].text);
            // A section with no text gives null rather than an empty array.
            Assert.Null(Format.FormatHeaderFooterString("&Conly centre", 0, 1, 1, "S"));
        }
    }
}
