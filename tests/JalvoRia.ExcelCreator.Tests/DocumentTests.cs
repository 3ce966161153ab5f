/*
 * Builds small NPOI workbooks as .xls and .xlsx, reads them through Document the way PdfCreator
 * does, and checks the first sheet's displayed text, text runs, cell attributes, and row and
 * column sizes. Text reads a cell's record back from the document's stream, so it relies on Seek
 * followed by reads in stored order. Cell finds a cell by the top-left corner of its range.
 */
using System;
using System.Drawing;
using System.IO;
using JalvoRia.ExcelCreator.Xls;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Reads the attribute index and then a has-text flag at the cell's position, in that
        /// order; the attribute comes from sheet 0's table. Without text the array is empty, so
        /// callers that read [0] must pass a cell that has text.
        /// </summary>
        private static TextInfo[] Text(Document document, CellData cell, out CellAttrInfo attr)
        {
            int index = 0, hasText = 0;
            document.Seek(cell.pos, SeekOrigin.Begin);
            document.Read(ref index);
            document.Read(ref hasText);
            attr = document.ViewData[0].attrInfo[index];
            if (hasText == 0)
            {
                return new TextInfo[0];
            }
            TextInfo[] runs = new TextInfo[document.GetTextInfoCount()];
            for (int i = 0; i < runs.Length; i++)
            {
                runs[i] = new TextInfo();
            }
            document.ReadTextInfo(runs);
            return runs;
        }

        private static CellData Cell(Document document, int column, int row)
        {
            // Matches on start's X and Y, which are the first column and row. Only the top-left
            // cell of a merged range is listed, so any other cell of it gives null.
            return document.ViewData[0].cellData.Find(c => c.start.X == column && c.start.Y == row);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CellsAreShownAsExcelShowsThem(bool xlsx)
        {
            IWorkbook book = Books.Create(xlsx);
            ISheet sheet = book.CreateSheet("Data");
            // -1234.5 takes the format's negative section, so it should read "-1,234.50" in red.
            Books.Set(sheet, 0, 0, -1234.5).CellStyle = Books.Style(book, "#,##0.00;[Red]-#,##0.00");
            Books.Set(sheet, 0, 1, new DateTime(2024, 3, 9)).CellStyle = Books.Style(book, "yyyy\"年\"m\"月\"d\"日\"");
            Books.Set(sheet, 0, 2, 0.25).CellStyle = Books.Style(book, "0%");
            Books.Set(sheet, 0, 3, true);
            ICell rich = Books.Set(sheet, 1, 0, "plain bold");
            IFont bold = book.CreateFont();
            bold.IsBold = true;
            IRichTextString text = rich.RichStringCellValue;
            text.ApplyFont(6, 10, bold);
            rich.SetCellValue(text);
            ICellStyle boxed = book.CreateCellStyle();
            boxed.BorderTop = NPOI.SS.UserModel.BorderStyle.Double;
            boxed.FillPattern = FillPattern.SolidForeground;
            boxed.FillForegroundColor = IndexedColors.Yellow.Index;
            boxed.Alignment = HorizontalAlignment.Center;
            Books.Set(sheet, 2, 1, "merged").CellStyle = boxed;
            sheet.AddMergedRegion(new CellRangeAddress(2, 3, 1, 2));
            sheet.SetColumnWidth(1, 20 * 256);
            sheet.SetColumnHidden(3, true);
            sheet.GetRow(1).HeightInPoints = 30;
            // Font 0 is the workbook default: it is made italic with a double underline, and both
            // are expected back as defFontStyle 2 and defFontULine 2.
            book.GetFontAt(0).IsItalic = true;
            book.GetFontAt(0).Underline = FontUnderlineType.Double;

            Document document = Books.Read(book);
            ViewData vd = document.ViewData[0];
            CellAttrInfo attr;

            TextInfo[] number = Text(document, Cell(document, 0, 0), out attr);
            Assert.Equal("-1,234.50", number[0].text);
            Assert.Equal(1, number[0].type);
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), number[0].textColor.ToArgb());
            Assert.Equal("2024年3月9日", Text(document, Cell(document, 1, 0), out attr)[0].text);
            Assert.Equal("25%", Text(document, Cell(document, 2, 0), out attr)[0].text);
            Assert.Equal("TRUE", Text(document, Cell(document, 3, 0), out attr)[0].text);

            TextInfo[] runs = Text(document, Cell(document, 0, 1), out attr);
            Assert.Equal(2, runs.Length);
            Assert.Equal("plain ", runs[0].text);
            Assert.Equal("bold", runs[1].text);
            Assert.Equal(1, runs[1].fontStyle & 1);

            CellData merged = Cell(document, 1, 2);
            // Rows 2-3 and columns 1-2 give Rectangle(1, 2, 2, 3). Here Width and Height hold the
            // last column and the last row, not sizes.
            Assert.Equal(new Rectangle(1, 2, 2, 3), merged.start);
            Assert.Null(Cell(document, 2, 2));
            Text(document, merged, out attr);
            Assert.Equal(6, attr.dgTop);
            Assert.Equal(1, attr.fls);
            Assert.Equal((int)Halign.hlcCenter, attr.alc);
            // For .xlsx icvBack is an RGB value, compared with its alpha byte forced to FF. For
            // .xls it indexes the document's palette.
            Assert.Equal(Color.FromArgb(255, 255, 0).ToArgb(), xlsx
                ? Color.FromArgb(Tools.GetColorRGB(attr.icvBack)).ToArgb() | unchecked((int)0xFF000000)
                : document.GetPalette(attr.icvBack).ToArgb());

            // Four columns, A to D, are counted. Widths stay in 1/256-character units, so column 1
            // is 20 * 256, and the hidden D reads 0. The 30pt row reads 3000.
            Assert.Equal(4, vd.widthOrg.Length);
            Assert.Equal(20 * 256, vd.widthOrg[1]);
            Assert.Equal(0, vd.widthOrg[3]);
            Assert.Equal(3000, vd.heightOrg[1]);
            Assert.Equal(4, vd.heightOrg.Length);
            Assert.Equal(2, vd.defFontStyle);
            Assert.Equal(2, vd.defFontULine);
        }

        [Fact]
        public void ApplyFormulaRecalculatesBeforeReading()
        {
            IWorkbook book = Books.Create(true);
            ISheet sheet = book.CreateSheet("Sum");
            Books.Set(sheet, 0, 0, 2.0);
            Books.Set(sheet, 1, 0, 3.0);
            sheet.CreateRow(2).CreateCell(0).SetCellFormula("SUM(A1:A2)");

            CellAttrInfo attr;
            Document cached = Books.Read(book);
            // The new formula cell holds no computed result, so it shows 0. With ApplyFormula the
            // sum 2 + 3 = 5 is shown and the formula text is kept.
            Assert.Equal("0", Text(cached, Cell(cached, 0, 2), out attr)[0].text);
            Document recalculated = Books.Read(book, true);
            Assert.Equal("5", Text(recalculated, Cell(recalculated, 0, 2), out attr)[0].text);
            Assert.Equal("SUM(A1:A2)", Cell(recalculated, 0, 2).formula);
        }

        [Fact]
        public void LimitCellPositionCutsTheCellsRead()
        {
            IWorkbook book = Books.Create(true);
            ISheet sheet = book.CreateSheet("Big");
            for (int i = 0; i < 5; i++)
            {
                Books.Set(sheet, i, i, "x");
            }
            Document document = new Document("test");
            // This is set before SetViewData, which does the reading. With (2, 1) only two of the
            // five diagonal cells remain, with two columns and two rows.
            document.LimitCellPosition = new Point(2, 1);
            document.SetViewData(Books.Save(book));

            Assert.Equal(2, document.ViewData[0].dataCount);
            Assert.Equal(2, document.ViewData[0].widthOrg.Length);
            Assert.Equal(2, document.ViewData[0].heightOrg.Length);
        }
    }
}
