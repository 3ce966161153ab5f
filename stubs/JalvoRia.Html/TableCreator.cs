// Replacement of the JalvoRia.Html library, written for this project: TableCreator with only the
// members that src/Xls/HtmlCreator.cs calls, worked out from those calls.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace JalvoRia.Html
{
    /// <summary>
    /// Holds a grid of cells with their values, styles, classes and input settings, and writes it as one HTML table.
    /// </summary>
    /// <remarks>
    /// Every Set.../Delete... call picks its cells by <see cref="SelectMethod"/>; a later call wins over an earlier one.
    /// Cells outside the grid are ignored. The table reads and displays correctly without any script: inputs are
    /// form controls, and formats, formulas and validations go with the cells as data- attributes.
    /// </remarks>
    public class TableCreator
    {
        private class Cell
        {
            public string Value;
            public readonly List<KeyValuePair<string, string>> Style = new List<KeyValuePair<string, string>>();
            public readonly List<string> Classes = new List<string>();
            public ValueType? Type;
            public string Format, Formula, Verify;
            public int ColSpan = 1, RowSpan = 1;
            public bool Covered;
        }

        private class Image
        {
            public int Column, Row, X, Y;
            public string Width, Height, Source, Id;
        }

        private const string CellBase = "padding:0 2px;overflow:hidden;white-space:nowrap";
        private const string InputBase = "box-sizing:border-box;width:100%;height:100%;margin:0;padding:0;border:0;"
            + "background:transparent;font:inherit;color:inherit;text-align:inherit;resize:none";

        private readonly string id;
        private readonly int columns, rows, headerRows, footerRows, headerColumns, footerColumns;
        private readonly Cell[,] cells;
        private readonly string[] widths;
        private readonly string[] heights;
        private readonly List<KeyValuePair<string, string>> area = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sheet = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
        private readonly List<Image> images = new List<Image>();
        private readonly List<KeyValuePair<string, string>> variables = new List<KeyValuePair<string, string>>();

        /// <summary>Creates a table of <paramref name="columns"/> × <paramref name="rows"/> empty cells.</summary>
        /// <param name="id">The table's id attribute (also scopes its style rules).</param>
        /// <param name="columns">Number of columns.</param>
        /// <param name="rows">Number of rows.</param>
        /// <param name="headerRows">Leading rows that are headings (written in thead, as th cells).</param>
        /// <param name="footerRows">Trailing rows that are footers (written in tfoot, as th cells).</param>
        /// <param name="headerColumns">Leading columns whose cells are headings (th).</param>
        /// <param name="footerColumns">Trailing columns whose cells are headings (th).</param>
        public TableCreator(string id, int columns, int rows, int headerRows, int footerRows, int headerColumns, int footerColumns)
        {
            if (columns < 0) throw new ArgumentOutOfRangeException("columns");
            if (rows < 0) throw new ArgumentOutOfRangeException("rows");
            this.id = id ?? "";
            this.columns = columns;
            this.rows = rows;
            this.headerRows = Math.Max(0, headerRows);
            this.footerRows = Math.Max(0, footerRows);
            this.headerColumns = Math.Max(0, headerColumns);
            this.footerColumns = Math.Max(0, footerColumns);
            cells = new Cell[rows, columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    cells[r, c] = new Cell();
            widths = new string[columns];
            heights = new string[rows];
        }

        #region cell values and settings

        /// <summary>Sets the cells' content. It is HTML as given (HtmlCreator encodes the text itself, with &amp;nbsp;,
        /// &lt;BR&gt; and links); line breaks left in it are written as &lt;br&gt;.</summary>
        public void SetCellValue(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string value)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row)) cell.Value = value;
        }

        /// <summary>Makes the cells inputs of the given kind (<see cref="ValueType.NoInput"/>: plain text).</summary>
        public void SetValueType(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, ValueType type)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row)) cell.Type = type;
        }

        /// <summary>Removes the input kind <paramref name="type"/> from the cells that have it.</summary>
        public void DeleteValueType(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, ValueType type)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row))
                if (cell.Type == type) cell.Type = null;
        }

        /// <summary>Sets the cells' number or date format, or a list's items (";a;b;c"); written as data-format.</summary>
        public void SetFormat(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string format)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row)) cell.Format = format;
        }

        /// <summary>Sets the cells' formula, already HTML-encoded (as HtmlCreator passes it); written as data-formula.</summary>
        public void SetFormula(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string formula)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row)) cell.Formula = formula;
        }

        /// <summary>Sets the cells' validation ("min/max(error)", "min/", "/max"); written as data-verify.</summary>
        public void SetVerify(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string verify)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row)) cell.Verify = verify;
        }

        /// <summary>Adds class(es) to the cells; with <paramref name="keepOthers"/> false they replace the cells' classes.</summary>
        public void SetClass(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string className, bool keepOthers)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row))
            {
                if (!keepOthers) cell.Classes.Clear();
                foreach (string name in (className ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    if (!cell.Classes.Contains(name)) cell.Classes.Add(name);
            }
        }

        /// <summary>Removes class(es) from the cells; with <paramref name="keepOthers"/> false all their classes go.</summary>
        public void DeleteClass(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string className, bool keepOthers)
        {
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row))
            {
                if (!keepOthers) cell.Classes.Clear();
                foreach (string name in (className ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    cell.Classes.Remove(name);
            }
        }

        /// <summary>Merges the cells of a rectangle into one (colspan/rowspan at its top left; the rest are not written).</summary>
        /// <param name="column">First column.</param>
        /// <param name="row">First row.</param>
        /// <param name="columnSpan">Number of columns merged.</param>
        /// <param name="rowSpan">Number of rows merged.</param>
        /// <exception cref="ArgumentOutOfRangeException">The rectangle is empty or leaves the grid.</exception>
        /// <exception cref="ArgumentException">It overlaps a merge made before.</exception>
        public void ConbineCell(int column, int row, int columnSpan, int rowSpan)
        {
            if (column < 0 || row < 0 || columnSpan < 1 || rowSpan < 1 || column + columnSpan > columns || row + rowSpan > rows)
                throw new ArgumentOutOfRangeException("columnSpan", "The merged cells leave the table.");
            for (int r = row; r < row + rowSpan; r++)
                for (int c = column; c < column + columnSpan; c++)
                    if (cells[r, c].Covered || cells[r, c].ColSpan > 1 || cells[r, c].RowSpan > 1)
                        throw new ArgumentException("The merged cells overlap another merge.");
            for (int r = row; r < row + rowSpan; r++)
                for (int c = column; c < column + columnSpan; c++)
                    cells[r, c].Covered = true;
            cells[row, column].Covered = false;
            cells[row, column].ColSpan = columnSpan;
            cells[row, column].RowSpan = rowSpan;
        }

        #endregion

        #region sizes and styles

        /// <summary>Sets the width (CSS length) of column <paramref name="column"/> (Column, StandardWrite) or of every column.</summary>
        public void SetColWidth(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string width)
        {
            CheckZone(zone, zoneIndex);
            bool one = method == SelectMethod.Column || method == SelectMethod.StandardWrite;
            for (int c = 0; c < columns; c++)
                if (!one || c == column) widths[c] = width;
        }

        /// <summary>Sets the height (CSS length) of row <paramref name="row"/> (Row, StandardWrite) or of every row.</summary>
        public void SetRowHeight(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string height)
        {
            CheckZone(zone, zoneIndex);
            bool one = method == SelectMethod.Row || method == SelectMethod.StandardWrite;
            for (int r = 0; r < rows; r++)
                if (!one || r == row) heights[r] = height;
        }

        /// <summary>Sets a free CSS property (e.g. "margin", "display", "white-space"), optionally !important.</summary>
        public void SetStyle(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string property, string value, bool important)
        {
            Style(method, zone, zoneIndex, column, row, property, important ? value + " !important" : value);
        }

        /// <summary>Sets background-color.</summary>
        public void SetBackGroundColor(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string color)
        {
            Style(method, zone, zoneIndex, column, row, "background-color", color);
        }

        /// <summary>Removes background-color. <paramref name="color"/> is the colour being removed; whatever colour the
        /// cells have goes (HtmlCreator passes colour 0, not the one it set).</summary>
        public void DeleteBackGroundColor(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string color)
        {
            Style(method, zone, zoneIndex, column, row, "background-color", null);
        }

        /// <summary>Sets the text colour.</summary>
        public void SetColor(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string color)
        {
            Style(method, zone, zoneIndex, column, row, "color", color);
        }

        /// <summary>Sets the font. <paramref name="lineHeight"/> (the part after "size/" of CSS font) and
        /// <paramref name="family"/> may be null (not set).</summary>
        public void SetFont(SelectMethod method, TableZone zone, int zoneIndex, int column, int row,
            FontStyle style, FontVariant variant, FontWeight weight, string size, string lineHeight, string family)
        {
            Style(method, zone, zoneIndex, column, row, "font-style", style == FontStyle.Italic ? "italic" : "normal");
            Style(method, zone, zoneIndex, column, row, "font-variant", Css(variant));
            Style(method, zone, zoneIndex, column, row, "font-weight", Css(weight));
            if (size != null) Style(method, zone, zoneIndex, column, row, "font-size", size);
            if (lineHeight != null) Style(method, zone, zoneIndex, column, row, "line-height", lineHeight);
            if (family != null) Style(method, zone, zoneIndex, column, row, "font-family",
                family.IndexOf(',') >= 0 || family.StartsWith("'") || family.StartsWith("\"") ? family : "'" + family.Replace("'", "\\'") + "'");
        }

        /// <summary>Sets text-align.</summary>
        public void SetTextAlign(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, TextAlign align)
        {
            Style(method, zone, zoneIndex, column, row, "text-align", Css(align));
        }

        /// <summary>Sets vertical-align.</summary>
        public void SetVerticalAlign(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, VerticalAlign align)
        {
            Style(method, zone, zoneIndex, column, row, "vertical-align", Css(align));
        }

        /// <summary>Sets all four borders: width (CSS length), colour and style.</summary>
        public void SetBorder(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string width, string color, BorderStyle style)
        {
            foreach (string side in new[] { "top", "right", "bottom", "left" })
                Border(method, zone, zoneIndex, column, row, side, width, color, style);
        }

        /// <summary>Sets the top border.</summary>
        public void SetBorderTop(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string width, string color, BorderStyle style)
        {
            Border(method, zone, zoneIndex, column, row, "top", width, color, style);
        }

        /// <summary>Sets the bottom border.</summary>
        public void SetBorderBottom(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string width, string color, BorderStyle style)
        {
            Border(method, zone, zoneIndex, column, row, "bottom", width, color, style);
        }

        /// <summary>Sets the left border.</summary>
        public void SetBorderLeft(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string width, string color, BorderStyle style)
        {
            Border(method, zone, zoneIndex, column, row, "left", width, color, style);
        }

        /// <summary>Sets the right border.</summary>
        public void SetBorderRight(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string width, string color, BorderStyle style)
        {
            Border(method, zone, zoneIndex, column, row, "right", width, color, style);
        }

        /// <summary>Removes the top border set before.</summary>
        public void DeleteBorderTop(SelectMethod method, TableZone zone, int zoneIndex, int column, int row)
        {
            Style(method, zone, zoneIndex, column, row, "border-top", null);
        }

        /// <summary>Removes the bottom border set before.</summary>
        public void DeleteBorderBottom(SelectMethod method, TableZone zone, int zoneIndex, int column, int row)
        {
            Style(method, zone, zoneIndex, column, row, "border-bottom", null);
        }

        /// <summary>Removes the left border set before.</summary>
        public void DeleteBorderLeft(SelectMethod method, TableZone zone, int zoneIndex, int column, int row)
        {
            Style(method, zone, zoneIndex, column, row, "border-left", null);
        }

        /// <summary>Removes the right border set before.</summary>
        public void DeleteBorderRight(SelectMethod method, TableZone zone, int zoneIndex, int column, int row)
        {
            Style(method, zone, zoneIndex, column, row, "border-right", null);
        }

        /// <summary>Adds a property to a rule of the table's &lt;style&gt; block (the same rule and property once).</summary>
        /// <param name="selector">CSS selector, e.g. ".underline".</param>
        /// <param name="property">CSS property.</param>
        /// <param name="value">Its value.</param>
        public void AddStyleSheet(string selector, string property, string value)
        {
            int i = sheet.FindIndex(p => p.Key == selector);
            if (i < 0)
            {
                sheet.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(selector, new List<KeyValuePair<string, string>>()));
                i = sheet.Count - 1;
            }
            Put(sheet[i].Value, property, value);
        }

        #endregion

        #region images and page data

        /// <summary>Places an image at a cell: absolutely positioned over the table, <paramref name="offsetX"/>/<paramref name="offsetY"/>
        /// pixels from the cell's top left (counted from the table's margin box, so a caller adds the table's margin).</summary>
        /// <param name="column">Column of the cell.</param>
        /// <param name="row">Row of the cell.</param>
        /// <param name="offsetX">Pixels to the right.</param>
        /// <param name="offsetY">Pixels down.</param>
        /// <param name="width">Width (pixels as a number, or a CSS length).</param>
        /// <param name="height">Height (pixels as a number, or a CSS length).</param>
        /// <param name="source">Image URL or path, or a data: URI with base64 data.</param>
        /// <param name="imageId">The img element's id.</param>
        public void AddImage(int column, int row, int offsetX, int offsetY, string width, string height, string source, string imageId)
        {
            images.Add(new Image { Column = column, Row = row, X = offsetX, Y = offsetY, Width = width, Height = height, Source = source, Id = imageId });
        }

        /// <summary>Writes, after the table, a script that declares the variable <paramref name="name"/> holding
        /// <paramref name="json"/> (another sheet's values; "&amp;#39;" in it stands for an apostrophe).</summary>
        public void AddReferenceVariable(string name, string json)
        {
            variables.Add(new KeyValuePair<string, string>(name ?? "", json));
        }

        #endregion

        /// <summary>Writes the table: a &lt;style&gt; block, the &lt;table&gt; (with images, a positioned div around it),
        /// and the scripts of <see cref="AddReferenceVariable"/>.</summary>
        /// <param name="left">Left of the table in pixels, when <paramref name="absolute"/>.</param>
        /// <param name="top">Top of the table in pixels, when <paramref name="absolute"/>.</param>
        /// <param name="absolute">Position the table absolutely at (left, top); false: where it stands in the page.</param>
        /// <param name="withStyleSheet">Write the &lt;style&gt; block (the table's defaults and AddStyleSheet's rules);
        /// false: the defaults go on each cell and AddStyleSheet's rules are left out.</param>
        /// <returns>The HTML.</returns>
        public string GetHTML(int left, int top, bool absolute, bool withStyleSheet)
        {
            StringBuilder sb = new StringBuilder();
            string sel = "#" + id;
            if (withStyleSheet)
            {
                sb.Append("<style type=\"text/css\">\n");
                sb.Append(sel).Append(" td,").Append(sel).Append(" th{").Append(Join(CellBase, area)).Append("}\n");
                sb.Append(sel).Append(" input,").Append(sel).Append(" textarea,").Append(sel).Append(" select{").Append(InputBase).Append("}\n");
                foreach (var rule in sheet) sb.Append(rule.Key).Append('{').Append(Join(null, rule.Value)).Append("}\n");
                sb.Append("</style>\n");
            }
            bool wrap = absolute || images.Count > 0;
            if (wrap)
                sb.Append("<div style=\"display:inline-block;vertical-align:top;position:")
                  .Append(absolute ? "absolute;left:" + left + "px;top:" + top + "px" : "relative").Append("\">\n");

            double total = 0;
            for (int c = 0; c < columns; c++) total = total < 0 || widths[c] == null || Px(widths[c]) < 0 ? -1 : total + Px(widths[c]);
            string tableStyle = "border-collapse:collapse;table-layout:fixed" + (total > 0 ? ";width:" + Num(total) + "px" : "");
            sb.Append("<table id=\"").Append(Enc(id)).Append("\" style=\"").Append(Enc(Join(tableStyle, area))).Append("\">\n<colgroup>");
            for (int c = 0; c < columns; c++)
                sb.Append(widths[c] == null ? "<col>" : "<col style=\"width:" + Enc(widths[c]) + "\">");
            sb.Append("</colgroup>\n");

            string section = null;
            for (int r = 0; r < rows; r++)
            {
                string s = r < headerRows ? "thead" : r >= rows - footerRows ? "tfoot" : "tbody";
                if (s != section)
                {
                    if (section != null) sb.Append("</").Append(section).Append(">\n");
                    sb.Append('<').Append(s).Append(">\n");
                    section = s;
                }
                sb.Append(heights[r] == null ? "<tr>" : "<tr style=\"height:" + Enc(heights[r]) + "\">");
                for (int c = 0; c < columns; c++)
                    if (!cells[r, c].Covered) WriteCell(sb, r, c, withStyleSheet);
                sb.Append("</tr>\n");
            }
            if (section != null) sb.Append("</").Append(section).Append(">\n");
            sb.Append("</table>\n");

            foreach (Image image in images)
            {
                double x = image.X, y = image.Y;
                for (int c = 0; c < image.Column && c < columns; c++) x += Math.Max(0, Px(widths[c]));
                for (int r = 0; r < image.Row && r < rows; r++) y += Math.Max(0, Px(heights[r]));
                sb.Append("<img").Append(image.Id != null ? " id=\"" + Enc(image.Id) + "\"" : "")
                  .Append(" src=\"").Append(Enc(image.Source)).Append("\" alt=\"\" style=\"position:absolute;left:")
                  .Append(Num(x)).Append("px;top:").Append(Num(y)).Append("px;width:").Append(Enc(Length(image.Width)))
                  .Append(";height:").Append(Enc(Length(image.Height))).Append("\">\n");
            }
            if (wrap) sb.Append("</div>\n");

            foreach (var v in variables)
            {
                string json = (v.Value ?? "null").Replace("&#39;", "\\u0027").Replace("</", "<\\/");
                sb.Append("<script type=\"text/javascript\">\n")
                  .Append(IsIdentifier(v.Key) ? "var " + v.Key : "window[\"" + v.Key.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("<", "\\u003c") + "\"]")
                  .Append(" = ").Append(json).Append(";\n</script>\n");
            }
            return sb.ToString();
        }

        #region helpers

        private void WriteCell(StringBuilder sb, int r, int c, bool withStyleSheet)
        {
            Cell cell = cells[r, c];
            bool heading = r < headerRows || r >= rows - footerRows || c < headerColumns || c >= columns - footerColumns;
            string tag = heading ? "th" : "td";
            sb.Append('<').Append(tag);
            if (cell.ColSpan > 1) sb.Append(" colspan=\"").Append(cell.ColSpan).Append('"');
            if (cell.RowSpan > 1) sb.Append(" rowspan=\"").Append(cell.RowSpan).Append('"');
            if (cell.Classes.Count > 0) sb.Append(" class=\"").Append(Enc(string.Join(" ", cell.Classes))).Append('"');
            List<KeyValuePair<string, string>> style = cell.Style;
            if (!withStyleSheet)
            {
                style = new List<KeyValuePair<string, string>>(area);
                foreach (var p in cell.Style) Put(style, p.Key, p.Value);
            }
            string css = Join(withStyleSheet ? null : CellBase, style);
            if (css.Length > 0) sb.Append(" style=\"").Append(Enc(css)).Append('"');
            if (cell.Type != null) sb.Append(" data-valuetype=\"").Append(cell.Type.Value.ToString()).Append('"');
            if (cell.Format != null) sb.Append(" data-format=\"").Append(Enc(cell.Format)).Append('"');
            if (cell.Formula != null) sb.Append(" data-formula=\"").Append(cell.Formula.Replace("\"", "&quot;").Replace("<", "&lt;")).Append('"');
            if (cell.Verify != null) sb.Append(" data-verify=\"").Append(Enc(cell.Verify)).Append('"');
            sb.Append('>');

            string value = cell.Value ?? "";
            string name = Enc(id + "_r" + r + "c" + c);
            string input = withStyleSheet ? "" : " style=\"" + InputBase + "\"";
            string ro = cell.Formula != null ? " readonly" : "";
            switch (cell.Type)
            {
                case ValueType.EmptyInput:
                case ValueType.TextInput:
                case ValueType.Number:
                case ValueType.Date:
                    sb.Append("<input type=\"text\" name=\"").Append(name).Append("\" value=\"").Append(Enc(PlainText(value)))
                      .Append('"').Append(ro).Append(input).Append('>');
                    break;
                case ValueType.LongText:
                    sb.Append("<textarea name=\"").Append(name).Append('"').Append(ro).Append(input).Append(">\n")
                      .Append(Enc(PlainText(value))).Append("</textarea>");
                    break;
                case ValueType.List:
                    string text = PlainText(value);
                    List<string> items = new List<string>((cell.Format ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                    if (!items.Contains(text)) items.Insert(0, text);
                    sb.Append("<select name=\"").Append(name).Append('"').Append(input).Append('>');
                    foreach (string item in items)
                        sb.Append("<option").Append(item == text ? " selected" : "").Append('>').Append(Enc(item)).Append("</option>");
                    sb.Append("</select>");
                    break;
                default:
                    sb.Append(Regex.Replace(value, "\r\n|\n|\r", "<br>"));
                    break;
            }
            sb.Append("</").Append(tag).Append('>');
        }

        /// <summary>The cells a call addresses (none outside the grid).</summary>
        private List<Cell> Select(SelectMethod method, TableZone zone, int zoneIndex, int column, int row)
        {
            CheckZone(zone, zoneIndex);
            int r0 = 0, r1 = rows - 1, c0 = 0, c1 = columns - 1;
            if (method == SelectMethod.Row || method == SelectMethod.StandardWrite) r0 = r1 = row;
            if (method == SelectMethod.Column || method == SelectMethod.StandardWrite) c0 = c1 = column;
            List<Cell> list = new List<Cell>();
            for (int r = Math.Max(0, r0); r <= Math.Min(rows - 1, r1); r++)
                for (int c = Math.Max(0, c0); c <= Math.Min(columns - 1, c1); c++)
                    list.Add(cells[r, c]);
            return list;
        }

        /// <summary>Sets (or with null removes) a CSS property. CreateArea makes it the table's own and every cell's
        /// default (and takes it off the cells, so that the later call wins); the others set it on each cell.</summary>
        private void Style(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string property, string value)
        {
            if (string.IsNullOrEmpty(property)) throw new ArgumentNullException("property");
            if (method == SelectMethod.CreateArea) Put(area, property, value);
            foreach (Cell cell in Select(method, zone, zoneIndex, column, row))
                Put(cell.Style, property, method == SelectMethod.CreateArea ? null : value);
        }

        private void Border(SelectMethod method, TableZone zone, int zoneIndex, int column, int row, string side, string width, string color, BorderStyle style)
        {
            string value = ((width ?? "") + " " + Css(style) + " " + (color ?? "")).Trim();
            Style(method, zone, zoneIndex, column, row, "border-" + side, value);
        }

        private static void CheckZone(TableZone zone, int zoneIndex)
        {
            if (zone != TableZone.Body) throw new ArgumentOutOfRangeException("zone");
            if (zoneIndex != 0) throw new ArgumentOutOfRangeException("zoneIndex", "This table has one body (index 0).");
        }

        private static void Put(List<KeyValuePair<string, string>> list, string key, string value)
        {
            list.RemoveAll(p => p.Key == key);
            if (value != null) list.Add(new KeyValuePair<string, string>(key, value));
        }

        private static string Join(string first, List<KeyValuePair<string, string>> list)
        {
            StringBuilder sb = new StringBuilder(first ?? "");
            foreach (var p in list) sb.Append(sb.Length > 0 ? ";" : "").Append(p.Key).Append(':').Append(p.Value);
            return sb.ToString();
        }

        private static string Css(Enum value)
        {
            return value.ToString().ToLowerInvariant();
        }

        /// <summary>Escapes text for HTML content and double-quoted attributes (other characters stay as they are).</summary>
        private static string Enc(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in s ?? "")
            {
                switch (ch)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Text of cell HTML, for a form control: &lt;br&gt; to line breaks, tags dropped, entities decoded.</summary>
        private static string PlainText(string html)
        {
            string s = Regex.Replace(html, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, "<[^>]*>", "");
            return WebUtility.HtmlDecode(s).Replace('\u00A0', ' ');
        }

        /// <summary>Pixels of a "12px" or "12" length; 0 for none, -1 for another unit.</summary>
        private static double Px(string length)
        {
            if (string.IsNullOrEmpty(length)) return 0;
            string s = length.Trim();
            if (s.EndsWith("px", StringComparison.OrdinalIgnoreCase)) s = s.Substring(0, s.Length - 2);
            double v;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : -1;
        }

        private static string Length(string s)
        {
            double v;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? Num(v) + "px" : s;
        }

        private static string Num(double v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static bool IsIdentifier(string name)
        {
            if (name.Length == 0 || char.IsDigit(name[0])) return false;
            foreach (char ch in name)
                if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$') return false;
            return true;
        }

        #endregion
    }
}
