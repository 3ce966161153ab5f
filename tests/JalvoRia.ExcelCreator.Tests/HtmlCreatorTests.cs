/*
 * Builds one workbook as .xls or .xlsx (see Book) and checks the HTML that HtmlCreator makes from
 * it. The checks cover the full page from SaveAs, single tables from GetHtml, per-sheet and
 * per-page lists from GetHtmlArray and GetHtmlPage, and the empty grid from GetDefaultHtml. The
 * Cell helper cuts one td out of a table by row and column; the tests use it to check inputs,
 * validations, conditional formats, styles and picture placement. EditMode is set before each read
 * because it decides which cells become inputs. Error codes and exceptions for bad paths and
 * streams are checked last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using JalvoRia.ExcelCreator.Xls;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Xunit;

namespace JalvoRia.ExcelCreator.Tests
{
    public class HtmlCreatorTests
    {
        /// <summary>
        /// Sheets "Ref" (values) and "Main" (current): a merged filled title, unlocked quantities 3, 6, 9 named "Qty"
        /// with a 1..100 validation, a sum, a formula NPOI cannot evaluate, a list validation, two conditional
        /// formats, a hyperlink, a header, a picture in C2 and rows enough for two printed pages, the second with an
        /// unlocked 7 in B61 under the same 1..100 validation and a picture over B61:B62, row 61 being 40pt high.
        /// </summary>
        private static string Book(bool xlsx)
        {
            IWorkbook book = Books.Create(xlsx);
            ISheet other = book.CreateSheet("Ref");
            Books.Set(other, 0, 0, 42.0);
            Books.Set(other, 1, 0, "it's");
            ISheet sheet = book.CreateSheet("Main");
            sheet.FitToPage = false; // NPOI makes .xls sheets that fit to one page
            // Makes Main, the second sheet, the current one; SaveAs and GetHtml show that sheet.
            book.SetActiveSheet(1);

            ICellStyle title = book.CreateCellStyle();
            title.FillForegroundColor = IndexedColors.Yellow.Index;
            title.FillPattern = FillPattern.SolidForeground;
            title.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            Books.Set(sheet, 0, 0, "Title").CellStyle = title;
            sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 1));
            ICellStyle open = book.CreateCellStyle();
            open.IsLocked = false;
            for (int r = 1; r <= 3; r++)
            {
                Books.Set(sheet, r, 0, "item" + r);
                Books.Set(sheet, r, 1, r * 3.0).CellStyle = open;
            }
            // Both formula cells start from 0. B5's sum reads 18 once ReCalcValue is set, while C5
            // gets the error formula colour in the EditMode test.
            Books.Set(sheet, 4, 1, 0.0).SetCellFormula("SUM(B2:B4)");
            Books.Set(sheet, 4, 2, 0.0).SetCellFormula("FOOBAR(1)");
            Books.Set(sheet, 5, 0, "Red");
            // The link is created with the cell and its address is then set through the cell. The
            // later test expects it on the first printed page only.
            Books.Set(sheet, 6, 0, "Site").Hyperlink = book.GetCreationHelper().CreateHyperlink(HyperlinkType.Url);
            sheet.GetRow(6).GetCell(0).Hyperlink.Address = "https://example.com/";
            // Each of rows 8 to 89 holds "row N" at index N, enough for Main to print as two
            // pages. Later asserts find rows by this text.
            for (int r = 8; r < 90; r++)
            {
                Books.Set(sheet, r, 0, "row " + r);
            }
            Books.Set(sheet, 60, 1, 7.0).CellStyle = open;
            // &A, &P and &N give the sheet name, page number and page count, so the second page's
            // header reads "Main 2/2".
            sheet.Header.Center = "&A &P/&N";
            // a picture from the middle of C2 (half the column's width right, half the row's height down)
            sheet.SetColumnWidth(2, 20 * 256);
            int picture = book.AddPicture(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg=="), PictureType.PNG);
            IDrawing drawing = sheet.CreateDrawingPatriarch();
            // Offsets are in each format's own units. For .xlsx, 70 * 9525 EMU is 70px right and
            // 10 * 9525 is 10px down. For .xls, 512 of 1024 is half the column and 128 of 256 is
            // half the row. The picture ends at column 4, row 3.
            drawing.CreatePicture(xlsx ? (IClientAnchor)new XSSFClientAnchor(70 * 9525, 10 * 9525, 0, 0, 2, 1, 4, 3) : new HSSFClientAnchor(512, 128, 0, 0, 2, 1, 4, 3), picture);
            // The second picture runs from the top of row 60 to the top of row 62, so it covers
            // rows 60 and 61. Its height must therefore equal the sum of the two rows' heights,
            // one of them 40pt.
            sheet.GetRow(60).HeightInPoints = 40;
            drawing.CreatePicture(xlsx ? (IClientAnchor)new XSSFClientAnchor(0, 0, 0, 0, 1, 60, 2, 62) : new HSSFClientAnchor(0, 0, 0, 0, 1, 60, 2, 62), picture);

            IName name = book.CreateName();
            name.NameName = "Qty";
            // Absolute references to B2:B4, the three unlocked quantities.
            name.RefersToFormula = "Main!$B$2:$B$4";

            IDataValidationHelper helper = sheet.GetDataValidationHelper();
            IDataValidation list = helper.CreateValidation(helper.CreateExplicitListConstraint(new[] { "Red", "Green", "Blue" }), new CellRangeAddressList(5, 5, 0, 0));
            sheet.AddValidationData(list);
            // The error text appears in data-verify after the bounds, as "1/100(1 to 100)".
            IDataValidation number = helper.CreateValidation(helper.CreateNumericConstraint(ValidationType.INTEGER, OperatorType.BETWEEN, "1", "100"), new CellRangeAddressList(1, 3, 1, 1));
            number.CreateErrorBox("Qty", "1 to 100");
            sheet.AddValidationData(number);
            // B61's validation has no error box. It is the only data-verify expected on the second
            // page.
            sheet.AddValidationData(helper.CreateValidation(helper.CreateNumericConstraint(ValidationType.INTEGER, OperatorType.BETWEEN, "1", "100"), new CellRangeAddressList(60, 60, 1, 1)));

            ISheetConditionalFormatting formatting = sheet.SheetConditionalFormatting;
            // Fills B2:B4 rose where the value exceeds 5, so B3 (6) and B4 (9) turn #FF99CC and B2
            // (3) does not.
            IConditionalFormattingRule large = formatting.CreateConditionalFormattingRule(ComparisonOperator.GreaterThan, "5");
            IPatternFormatting fill = large.CreatePatternFormatting();
            fill.FillBackgroundColor = IndexedColors.Rose.Index;
            fill.FillPattern = FillPattern.SolidForeground;
            formatting.AddConditionalFormatting(new[] { new CellRangeAddress(1, 3, 1, 1) }, large);
            // $B2 is relative in its row, so over A2:A4 it tests B2, B3 and B4 in turn. Only B4
            // (9) is over 8, so only A4 gets the thick bottom border.
            IConditionalFormattingRule nine = formatting.CreateConditionalFormattingRule("$B2>8");
            nine.CreateBorderFormatting().BorderBottom = NPOI.SS.UserModel.BorderStyle.Thick;
            formatting.AddConditionalFormatting(new[] { new CellRangeAddress(1, 3, 0, 0) }, nine);
            return Books.Save(book);
        }

        /// <summary>The td of a cell of the first table (rows after the first have no merged cells).</summary>
        private static string Cell(string html, int row, int column)
        {
            // The text before the first <tr and before the first <td is dropped, hence row + 1 and
            // column + 1. Column indices only line up where no colspan comes earlier in the row.
            string[] rows = Regex.Split(html.Substring(html.IndexOf("<tbody>")), "<tr");
            string cell = Regex.Split(rows[row + 1], "<td")[column + 1];
            return "<td" + cell.Substring(0, cell.IndexOf("</td>"));
        }

        /// <summary>
        /// EditMode is set before setup runs and before GetHtml reads the book. The table id is
        /// always "t", which also shows in input names such as t_r5c0.
        /// </summary>
        private static string GetHtml(string book, int editMode, Action<HtmlCreator> setup = null)
        {
            using (HtmlCreator creator = new HtmlCreator(book))
            {
                creator.EditMode = editMode;
                if (setup != null)
                {
                    setup(creator);
                }
                return creator.GetHtml("t");
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SaveAsWritesAPageWithTheCurrentSheetsTable(bool xlsx)
        {
            using (HtmlCreator creator = new HtmlCreator(new XlsCore(Book(xlsx))))
            {
                creator.DocType = DocType.Html4;
                creator.HtmlTitle = "Orders";
                // ScriptPath prefixes both the script and the stylesheet links, as the js/ asserts
                // show.
                creator.ScriptPath = "js";
                creator.AddHeader(new[] { "<meta name=\"x\" content=\"y\">" });
                MemoryStream stream = new MemoryStream();
                Assert.Equal(ErrorNo.Success, creator.SaveAs(stream));
                string page = System.Text.Encoding.UTF8.GetString(stream.ToArray());

                Assert.StartsWith("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01", page);
                Assert.Contains("<title>Orders</title>\n<meta name=\"x\" content=\"y\">\n", page);
                Assert.Contains("<script type=\"text/javascript\" src=\"js/tablecreator.js\"></script>", page);
                Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"js/ui/css/redmond/jquery-ui-1.10.0.custom.min.css\" />", page);
                Assert.Contains("</table>\n<img ", page);
                Assert.EndsWith("px\">\n</div>\n</body>\n</html>\n", page);
                // The merged title is one td with colspan 2 whose style starts with the yellow
                // fill and the thin bottom border. 79 is the length of that expected prefix.
                Assert.Equal("<td colspan=\"2\" style=\"background-color:#FFFF00;border-bottom:1px solid #000000", Cell(page, 0, 0).Substring(0, 79));
                Assert.Contains("<a href=\"https://example.com/\" target=\"_blank\">Site</a>", Cell(page, 6, 0));
                Assert.True(creator.TableSize.Width > 0 && creator.TableSize.Height > 0);
                // Column widths and row heights in px, in table order, for checking where the
                // picture is placed.
                int[] widths = Regex.Matches(page, "<col style=\"width:(\\d+)px").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                int[] heights = Regex.Matches(page, "<tr style=\"height:(\\d+)px").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
                Match image = Regex.Match(page, "<img [^>]*left:(\\d+)px;top:(\\d+)px");
                // The picture's left, less 1 and the widths of A and B, must be half of C's width
                // within 1px. Its top, less row 1's height, must be half of row 2's height.
                Assert.InRange(int.Parse(image.Groups[1].Value) - 1 - widths[0] - widths[1], widths[2] / 2 - 1, widths[2] / 2 + 1);
                Assert.InRange(int.Parse(image.Groups[2].Value) - heights[0], heights[1] / 2 - 1, heights[1] / 2 + 1);
            }
        }

        [Fact]
        public void GetHtmlGivesTheRefSheetsValuesAsVariables()
        {
            string html = GetHtml(Book(true), 0, c => c.RefSheets = new[] { "Ref" });

            Assert.Contains("<table id=\"t\"", html);
            Assert.Contains(">item1</td>", html);
            Assert.Contains("var Ref = [[\"42\"],[\"it\\u0027s\"]];", html);
        }

        [Fact]
        public void GetHtmlArrayGivesATablePerSheetOrPerPageWithHeaderAndFooter()
        {
            using (HtmlCreator creator = new HtmlCreator(Book(false)))
            {
                creator.EditMode = 1;
                // sheets holds one table per sheet from sheet 0 (2 in all). pages holds one per
                // printed page (Ref's one plus Main's two, 3 in all). fromSecond holds tables from
                // sheet 1 only (1).
                List<string> sheets = creator.GetHtmlArray("s", 0, false);
                List<string> pages = creator.GetHtmlArray("p");
                List<string> fromSecond = creator.GetHtmlArray("o", 1, false);
                // GetHtmlPage on the view data of the sheet just read
                ViewData main = ((Document)typeof(HtmlCreator).GetField("document", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(creator)).ViewData[0];
                // The private document field holds the sheet read last, Main, and its view data
                // goes to GetHtmlPage. That call runs with EditMode 99, and 1 is restored
                // afterwards.
                creator.EditMode = 99;
                List<string> pageList = creator.GetHtmlPage(main, "g", true, 1, 2);
                creator.EditMode = 1;

                Assert.Equal(2, sheets.Count);
                Assert.Contains("<table id=\"s_S1\"", sheets[1]);
                Assert.Single(fromSecond);
                Assert.Contains(">item1</td>", fromSecond[0]);
                // pages[1] and pages[2] are Main's two printed pages. The header text comes before
                // the table, and a footer table follows.
                Assert.Equal(3, pages.Count);
                Assert.Contains("<table id=\"p_S1_P1\"", pages[2]);
                Assert.Contains(">Main&nbsp;2/2</td>", pages[2].Substring(0, pages[2].IndexOf("<table id=\"p_S1_P1\"")));
                Assert.Contains("<table id=\"p_S1_P1_footer\"", pages[2]);
                // validations and conditional formats go on the page that has their cells
                Assert.Equal(3, Regex.Matches(pages[1], "data-verify").Count);
                // Page 1 carries B2:B4's three validations and the rose fill. Page 2 carries only
                // B61's validation, next to "row 60", and neither the fill nor the link.
                Assert.Contains("FF99CC", pages[1]);
                Assert.Single(Regex.Matches(pages[2], "data-verify"));
                Assert.Matches(">row&nbsp;60</td><td[^>]*data-verify", pages[2]);
                Assert.DoesNotContain("FF99CC", pages[2]);
                Assert.DoesNotContain("https://example.com/", pages[2]);
                // the second page's picture is as high as its two rows there
                int[] rows = new[] { 60, 61 }.Select(r => int.Parse(Regex.Match(pages[2], "<tr style=\"height:(\\d+)px\"><td[^>]*>row&nbsp;" + r + "</td>").Groups[1].Value)).ToArray();
                // The heights are those of the rows labelled 60 and 61 on page 2, and the second
                // picture's height must be their sum.
                Assert.Equal(rows[0] + rows[1], int.Parse(Regex.Match(pages[2], "<img [^>]*height:(\\d+)px").Groups[1].Value));
                Assert.Equal(2, pageList.Count);
                Assert.Contains("<table id=\"g_P2_header\"", pageList[1]);
                Assert.Contains("<table id=\"g_P2\"", pageList[1]);
                Assert.Contains(">Main&nbsp;2/2</td>", pageList[1]);
                // the book is read again for each call: the picture comes each time
                Assert.Contains("<img ", sheets[1]);
                // The book is read again for each call, so a second call gives the same list,
                // picture included.
                Assert.Equal(sheets, creator.GetHtmlArray("s", 0, false));
                // with recalculation the sum of 3, 6 and 9 is worked out
                creator.ReCalcValue = true;
                // With ReCalcValue set, Main's B5 (row 4, column 1) is an input holding 3 + 6 + 9
                // = 18.
                Assert.Contains("value=\"18\"", Cell(creator.GetHtmlArray("o", 1, false)[0], 4, 1));
            }
        }

        [Fact]
        public void GetDefaultHtmlIsAGridWithColumnLettersAndRowNumbers()
        {
            // A 3 by 3 grid with no book: a header row of column letters, a row-number header at
            // the start of each row, and empty cells.
            string html = new HtmlCreator().GetDefaultHtml(3, 3);

            Assert.Contains("<th style=\"background-color:#DFE3E8;border-top:1px solid #9EB6CE;border-right:1px solid #9EB6CE;border-bottom:1px solid #9EB6CE;border-left:1px solid #9EB6CE;text-align:center\">B</th></tr>", html);
            Assert.Contains("text-align:center\">2</th><td></td><td></td></tr>", html);
        }

        [Theory]
        [InlineData(0, "B5")]
        [InlineData(1, "B2 B3 B4 B5")]
        [InlineData(2, "B2 B3 B4 B5")]
        [InlineData(64, "A2 B2 B3 B4 B5 A9")]
        [InlineData(99, "A2 B2 B3 B4 B5 A9 A50")]
        public void EditModeDecidesWhichCellsAreInputs(int editMode, string inputs)
        {
            // Each InlineData row lists the cells expected to hold an input for that EditMode. B5
            // is always one, unlocked B2:B4 join from mode 1, A2 and A9 at 64, and A50 at 99.
            // ErrorFormulaCellColor paints C5, whose formula cannot be evaluated.
            string html = GetHtml(Book(true), editMode, c => c.ErrorFormulaCellColor = Color.Red);

            string[] cells = { "A2", "B2", "B3", "B4", "B5", "A9", "A50" };
            // A name such as "B5" becomes row 4 and column 1 for the Cell helper.
            Assert.Equal(inputs, string.Join(" ", cells.Where(a => Cell(html, int.Parse(a.Substring(1)) - 1, a[0] - 'A').Contains("<input"))));
            Assert.Contains("data-formula=\"SUM(B2:B4)\"", Cell(html, 4, 1));
            // C5 is coloured red and marked NoInput rather than given an input.
            Assert.Contains("background-color:#FF0000\" data-valuetype=\"NoInput\"", Cell(html, 4, 2));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ValidationsGoWithTheEditableCells(bool xlsx)
        {
            string book = Book(xlsx);
            // The same saved file is read under three edit modes: none, unlocked cells, and all
            // cells.
            string none = GetHtml(book, 0);
            string unlocked = GetHtml(book, 1);
            string all = GetHtml(book, 99);

            Assert.DoesNotContain("data-verify", none);
            // In mode 1 the unlocked B3 carries the 1..100 validation before its input. The list
            // on locked A6 only becomes a select in mode 99, with the current value Red selected;
            // the select is named from the table id, row and column.
            Assert.Contains("data-verify=\"1/100(1 to 100)\"><input", Cell(unlocked, 2, 1));
            Assert.DoesNotContain("<select", unlocked);
            Assert.Contains("<select name=\"t_r5c0\"><option selected>Red</option><option>Green</option><option>Blue</option></select>", Cell(all, 5, 0));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConditionalFormatsMarkTheCellsWhereTheirRuleHolds(bool xlsx)
        {
            string html = GetHtml(Book(xlsx), 0);

            Assert.Equal(new[] { false, true, true }, new[] { 1, 2, 3 }.Select(r => Cell(html, r, 1).Contains("background-color:#FF99CC")));
            Assert.Equal(new[] { false, false, true }, new[] { 1, 2, 3 }.Select(r => Cell(html, r, 0).Contains("border-bottom:3px solid")));
        }

        [Fact]
        public void AConditionalNumberFormatOverEmptyCellsFormatsTheOthers()
        {
            // The rule covers A1:B2, where A2 and B1 are empty. Its number format must still reach
            // A1.
            XSSFWorkbook book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("S");
            Books.Set(sheet, 0, 0, 1.5);
            Books.Set(sheet, 1, 1, "end");
            ISheetConditionalFormatting formatting = sheet.SheetConditionalFormatting;
            IConditionalFormattingRule rule = formatting.CreateConditionalFormattingRule("TRUE");
            rule.CreateFontFormatting().SetFontStyle(true, false);
            formatting.AddConditionalFormatting(new[] { new CellRangeAddress(0, 1, 0, 1) }, rule);
            // the rule's number format, as Excel writes it (NPOI has no call for it)
            book.GetStylesSource().GetDxfAt(0).numFmt = new NPOI.OpenXmlFormats.Spreadsheet.CT_NumFmt { numFmtId = 164, formatCode = "0.00" };

            // 1.5 under "0.00" must end the cell as 1.50.
            Assert.EndsWith(">1.50", Cell(GetHtml(Books.Save(book), 0), 0, 0));
        }

        [Fact]
        public void AMissingBookABadFileNameAndANullStreamAreReported()
        {
            // The constructor reads the book, so a missing file already throws there.
            Assert.Throws<FileNotFoundException>(() => new HtmlCreator(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx")));
            using (HtmlCreator creator = new HtmlCreator(Book(true)))
            {
                // An empty path is reported as not existing. A file in a missing folder and a null
                // stream are both reported as not creatable.
                Assert.Equal(ErrorNo.FileOpenErrorNotExist, creator.SaveAs(""));
                Assert.Equal(ErrorNo.FileOpenErrorNotCreate, creator.SaveAs(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "x.html")));
                Assert.Equal(ErrorNo.FileOpenErrorNotCreate, creator.SaveAs((Stream)null));
            }
        }
    }
}
