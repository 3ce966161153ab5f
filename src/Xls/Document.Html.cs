/*
 * Loads one or more sheets of the workbook held by an XlsCore into ViewData entries for HTML
 * output. All SetViewData overloads end in the four-argument one, which sets the shared workbook
 * field, picks the sheet range and, for each sheet it keeps, calls ReadSheets and then
 * ReadHtmlData on the entry just added. ReadHtmlData adds what the HTML view needs beyond cell
 * values: formula validity, named cells, data validation rules, conditional formatting results per
 * cell, hyperlinks, and .xlsx colours tagged with RgbColorFlag. Conditional formatting goes
 * through Holds, which uses Operand to shift and evaluate rule formulas and CompareValue to
 * compare cell values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.Formula;
using NPOI.SS.Formula.Eval;
using NPOI.SS.Formula.PTG;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace JalvoRia.ExcelCreator.Xls
{
	public partial class Document
	{
		/// <summary>
		/// .xlsx の色（BGR）をパレット番号の代わりに表す印です。GetPalette はこの印の付いた値を BGR の色として返します。
		/// </summary>
		private const int RgbColorFlag = 0x1000000;

		#region HTML 用の読み込み
		/// <summary>
		/// XlsCore のブックの現在のシートを、HTML 用に ViewData に読み込みます（Excel97 モード: 色はパレット番号）。
		/// </summary>
		/// <param name="xlsCore">ブックです。</param>
		/// <returns>読み込んだシートの数です。読み込めないときは 0 です。</returns>
		public int SetViewData(XlsCore xlsCore)
		{
			// An offset of -1 selects the current sheet, and allSheets false limits the loop to
			// that sheet, so at most one sheet is read.
			return SetViewData(xlsCore, false, -1, null);
		}

		/// <summary>
		/// XlsCore のブックのシートを、HTML 用に ViewData に読み込みます。
		/// </summary>
		/// <param name="xlsCore">ブックです。</param>
		/// <param name="allSheets">true は offset から最後までのシート、false は offset のシートだけです。</param>
		/// <param name="offset">最初のシートの番号です（負の値は現在のシート）。</param>
		/// <returns>読み込んだシートの数です。</returns>
		public int SetViewData(XlsCore xlsCore, bool allSheets, int offset)
		{
			return SetViewData(xlsCore, allSheets, offset, null);
		}

		/// <summary>
		/// XlsCore のブックのシートのうち、現在のシートと名前を指定したシートを、HTML 用に ViewData に読み込みます。
		/// </summary>
		/// <param name="xlsCore">ブックです。</param>
		/// <param name="allSheets">true は offset から最後までのシート、false は offset のシートだけです。</param>
		/// <param name="offset">最初のシートの番号です（負の値は現在のシート）。</param>
		/// <param name="sheetNames">現在のシートのほかに読み込むシートの名前です（null はすべて）。</param>
		/// <returns>読み込んだシートの数です。</returns>
		public int SetViewData(XlsCore xlsCore, bool allSheets, int offset, string[] sheetNames)
		{
			// Clear is called before the null check, so a call that returns 0 still goes through
			// Clear.
			Clear();
			workbook = xlsCore == null ? null : xlsCore.Workbook;
			if (workbook == null)
			{
				return 0;
			}
			// A null SheetName becomes "", which matches no sheet, so the index is -1 and the
			// active sheet is used instead.
			int current = workbook.GetSheetIndex(xlsCore.SheetName ?? "");
			if (current < 0)
			{
				current = workbook.ActiveSheetIndex;
			}
			int first = offset < 0 ? current : offset;
			// The end index is clamped to the last sheet. Example with 5 sheets: offset 2 and
			// allSheets false reads sheet 2 only, allSheets true reads sheets 2 to 4, and offset 9
			// gives first 9 > last 4, so nothing is read and 0 is returned.
			int last = allSheets ? workbook.NumberOfSheets - 1 : Math.Min(first, workbook.NumberOfSheets - 1);
			for (int i = first; i <= last; i++)
			{
				string name = workbook.GetSheetName(i);
				// The current sheet is always read when it falls in the range. Other sheets are
				// read only if their name matches an entry in sheetNames, ignoring case.
				if (sheetNames != null && i != current && Array.FindIndex(sheetNames, n => string.Compare(n, name, true) == 0) < 0)
				{
					continue;
				}
				ReadSheets(i, 1);
				// ReadSheets is expected to have appended the entry for sheet i, so the last
				// element of viewData is the one that receives the HTML data.
				ReadHtmlData(workbook.GetSheetAt(i), viewData[viewData.Count - 1]);
			}
			// The count of ViewData entries is returned, not the number of loop passes.
			return viewData.Count;
		}

		/// <summary>
		/// セルのほかに HTML が使うもの（数式の検査、名前定義、入力規則、条件付き書式、ハイパーリンク）を読み、
		/// .xlsx の色をパレット番号の代わりの値にします。
		/// </summary>
		private void ReadHtmlData(ISheet sheet, ViewData vd)
		{
			// This one evaluator checks formulas here and, through its WorkbookEvaluator, also
			// evaluates the conditional formatting rules further down.
			IFormulaEvaluator cellEvaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
			Dictionary<long, CellData> cells = new Dictionary<long, CellData>();
			foreach (CellData data in vd.cellData)
			{
				// The key packs the row into the bits above 16 and the column into the low 16
				// bits. Example: row 3, column 5 gives 0x30005. The same key is used to find cells
				// by named range.
				cells[((long)data.start.Y << 16) | (long)data.start.X] = data;
				if (data.formula != null)
				{
					try
					{
						// A formula counts as valid when evaluation returns a CellValue. Any
						// exception during lookup or evaluation marks it invalid.
						data.isValidFormula = cellEvaluator.Evaluate(sheet.GetRow(data.start.Y).GetCell(data.start.X)) != null;
					}
					catch
					{
						data.isValidFormula = false;
					}
				}
			}
			// maxX and maxY are the last column and row indexes of the sheet's range. Named
			// ranges, validation ranges and conditional formatting ranges are clipped to these
			// values.
			int maxX = vd.widthOrg.Length - 1;
			int maxY = vd.heightOrg.Length - 1;
			// MakeItem を通らない参照シートも、値の範囲（列と行の数）を持つ
			vd.cellWidth = new int[vd.widthOrg.Length];
			vd.cellHeight = new int[vd.heightOrg.Length];

			// 名前定義のセル（値のないセルは格納位置 -1 で加える）
			for (int n = 0; n < workbook.NumberOfNames; n++)
			{
				IName name = workbook.GetNameAt(n);
				// The "_xlnm." prefix of built-in names is removed so they compare by their bare
				// name. Function names, print area, print titles, filter database names and names
				// with no reference are skipped.
				string nameName = name.NameName.Replace("_xlnm.", "");
				if (name.IsFunctionName || nameName == "Print_Area" || nameName == "Print_Titles" || nameName == "_FilterDatabase" || string.IsNullOrEmpty(name.RefersToFormula))
				{
					continue;
				}
				// A reference can list several comma-separated areas. Only areas whose sheet
				// prefix, with quotes trimmed, matches this sheet ignoring case are used. Parts
				// without '!' are skipped.
				foreach (string part in name.RefersToFormula.Split(','))
				{
					int bang = part.LastIndexOf('!');
					if (bang < 0 || string.Compare(part.Substring(0, bang).Trim('\''), sheet.SheetName, true) != 0)
					{
						continue;
					}
					// As the loops use it, the area holds its first column and row in X and Y and
					// its last column and row in Width and Height. A negative X or Y ends the loop
					// at once, so such a part marks nothing.
					Rectangle area = ParseArea(part);
					for (int y = area.Y; area.X >= 0 && y >= 0 && y <= Math.Min(area.Height, maxY); y++)
					{
						for (int x = area.X; x <= Math.Min(area.Width, maxX); x++)
						{
							CellData data;
							// A cell with no CellData gets a new one-cell entry, unless it is a
							// covered part of a merged area. In that case data stays null and the
							// cell is not marked.
							if (!cells.TryGetValue(((long)y << 16) | (long)x, out data) && !IsMergedPart(vd, x, y))
							{
								data = new CellData();
								data.start = data.end = new Rectangle(x, y, x, y);
								cells[((long)y << 16) | (long)x] = data;
								vd.cellData.Add(data);
							}
							if (data != null)
							{
								data.isNamedCell = true;
							}
						}
					}
				}
			}

			// 入力規則（整数、小数点数、リスト）
			List<DataValidation> validations = new List<DataValidation>();
			foreach (IDataValidation dv in sheet.GetDataValidations())
			{
				IDataValidationConstraint constraint = dv.ValidationConstraint;
				DataValidation validation = new DataValidation();
				validation.type = (DataValidationType)constraint.GetValidationType();
				validation._operator = (DataValidationOperator)constraint.Operator;
				validation.error = dv.ErrorBoxText;
				if (validation.type == DataValidationType.List)
				{
					// Explicit list values are used when present. Otherwise the list is read from
					// the range or name in Formula1.
					validation.data = constraint.ExplicitListValues ?? ReadListValues(constraint.Formula1, sheet);
				}
				else
				{
					// .xls の数値の条件は Formula ではなく Value に入る
					DVConstraint hssf = constraint as DVConstraint;
					// For .xls constraints the numeric bounds come from Value1 and Value2 when the
					// formula text is empty. Other constraints pass NaN, which is returned when
					// there is no formula.
					validation.min = ValidationValue(constraint.Formula1, hssf != null ? hssf.Value1 : double.NaN);
					validation.max = ValidationValue(constraint.Formula2, hssf != null ? hssf.Value2 : double.NaN);
					// A rule is dropped if its type is Any or above List, or if it has no usable
					// minimum. Between also needs a maximum; other operators need only the
					// minimum. List rules never reach this check.
					if (validation.type == DataValidationType.Any || validation.type > DataValidationType.List || double.IsNaN(validation.min)
						|| (validation._operator == DataValidationOperator.Between && double.IsNaN(validation.max)))
					{
						continue;
					}
				}
				foreach (CellRangeAddress range in dv.Regions.CellRangeAddresses)
				{
					CellRange cellRange = new CellRange();
					cellRange.sx = range.FirstColumn;
					cellRange.sy = range.FirstRow;
					// Only the end of each region is clipped to the sheet range; the start is kept
					// as stored.
					cellRange.ex = Math.Min(range.LastColumn, maxX);
					cellRange.ey = Math.Min(range.LastRow, maxY);
					validation.cellPositions.Add(cellRange);
				}
				validations.Add(validation);
			}
			vd.dataValidations = validations.ToArray();

			// 条件付き書式（セルの値の比較と数式の規則を評価し、成り立つセルを集める）
			ISheetConditionalFormatting sheetFormatting = sheet.SheetConditionalFormatting;
			WorkbookEvaluator cfEvaluator = ((IWorkbookEvaluatorProvider)cellEvaluator).GetWorkbookEvaluator();
			// The parsing workbook matches the file format; Operand uses it both to parse rule
			// formulas and to render them back to text.
			IFormulaParsingWorkbook parsing = workbook is XSSFWorkbook ? (IFormulaParsingWorkbook)XSSFEvaluationWorkbook.Create(workbook) : HSSFEvaluationWorkbook.Create(workbook);
			vd.conditionalFormattings = new ConditionalFormatting[sheetFormatting.NumConditionalFormattings];
			for (int i = 0; i < vd.conditionalFormattings.Length; i++)
			{
				IConditionalFormatting cf = sheetFormatting.GetConditionalFormattingAt(i);
				ConditionalFormatting formatting = new ConditionalFormatting();
				// Each rule is tested on every cell of every range of its formatting, and the
				// cells where it holds go into that rule's fitPosition.
				for (int r = 0; r < cf.NumberOfRules; r++)
				{
					IConditionalFormattingRule cfRule = cf.GetRule(r);
					List<Point> fit = new List<Point>();
					foreach (CellRangeAddress range in cf.GetFormattingRanges())
					{
						for (int y = range.FirstRow; y <= Math.Min(range.LastRow, maxY); y++)
						{
							for (int x = range.FirstColumn; x <= Math.Min(range.LastColumn, maxX); x++)
							{
								// An exception on one cell only skips that cell; the other cells
								// are still tested.
								try
								{
									IRow row = sheet.GetRow(y);
									if (Holds(cfEvaluator, cellEvaluator, parsing, cfRule, row == null ? null : row.GetCell(x), new CellReference(sheet.SheetName, y, x, false, false), range))
									{
										fit.Add(new Point(x, y));
									}
								}
								catch
								{
								}
							}
						}
					}
					ConditionalFormattingRule rule = new ConditionalFormattingRule();
					// The formatting and rule indexes are passed so that for .xlsx ReadDxf can
					// find the matching rule in the worksheet XML.
					rule.dxf = ReadDxf(sheet, i, r, cfRule);
					rule.fitPosition = fit.ToArray();
					formatting.cfRules.Add(rule);
				}
				vd.conditionalFormattings[i] = formatting;
			}

			// ハイパーリンク
			List<Hyperlink> links = new List<Hyperlink>();
			foreach (IHyperlink link in sheet.GetHyperlinkList())
			{
				Hyperlink hyperlink = new Hyperlink();
				hyperlink.cellPosition = new CellRange();
				hyperlink.cellPosition.sx = link.FirstColumn;
				hyperlink.cellPosition.sy = link.FirstRow;
				hyperlink.cellPosition.ex = link.LastColumn;
				hyperlink.cellPosition.ey = link.LastRow;
				// Links inside the workbook get a "#" prefix; other addresses are kept unchanged.
				hyperlink.hyperlink = link.Type == HyperlinkType.Document ? "#" + link.Address : link.Address;
				links.Add(hyperlink);
			}
			vd.hyperlinks = links.ToArray();

			// .xlsx の色（BGR）に印を付けて GetPalette でパレット番号と同じに読めるようにし、
			// 塗りつぶしのないセルは背景色を 0 にする（HtmlCreator は背景色のあるセルを単色の塗りつぶしとみなす）
			int flag = workbook is XSSFWorkbook ? RgbColorFlag : 0;
			foreach (CellAttrInfo attr in vd.attrInfo)
			{
				attr.icvLeft |= flag;
				attr.icvRight |= flag;
				attr.icvTop |= flag;
				attr.icvBottom |= flag;
				attr.icvDiag |= flag;
				attr.icvFore |= flag;
				// A fill pattern of 0 forces the background to 0 even for .xlsx, so unfilled cells
				// carry no tagged colour.
				attr.icvBack = attr.fls == 0 ? 0 : attr.icvBack | flag;
			}
			foreach (FontInfo font in vd.fontInfo)
			{
				font.fontColor |= flag;
			}
			// .xlsx の図形のセル内の位置（ピクセル）を .xls と同じ単位（列幅の 1/1024、行の高さの 1/255）にする
			for (int i = 0; flag != 0 && i < vd.shapeInfo.Count; i++)
			{
				Rectangle rect = vd.shapeInfo[i].rect;
				Rectangle pixels = vd.shapeInfo[i].rectRelative;
				vd.shapeInfo[i].rectRelative = new Rectangle(Fraction(pixels.X, sheet.GetColumnWidthInPixels(rect.X), 1024), Fraction(pixels.Y, vd.heightOrg[rect.Y] * 96 / 7200.0, 255),
					Fraction(pixels.Width, sheet.GetColumnWidthInPixels(rect.Width), 1024), Fraction(pixels.Height, vd.heightOrg[rect.Height] * 96 / 7200.0, 255));
			}
		}

		/// <summary>
		/// セル内の位置（ピクセル）をセルの幅または高さの 1/unit の単位にします。
		/// </summary>
		private static int Fraction(int pixels, double cellPixels, int unit)
		{
			// A cell size of zero or less gives 0. Example: 10 px in a 20 px row with unit 255
			// gives 127.5, which Math.Round rounds to 128.
			return cellPixels > 0 ? (int)Math.Round(pixels * unit / cellPixels) : 0;
		}

		/// <summary>
		/// 条件付き書式の規則（セルの値の比較、数式）がセルで成り立つかどうかを返します。ほかの種類は成り立ちません。
		/// </summary>
		private static bool Holds(WorkbookEvaluator evaluator, IFormulaEvaluator cellEvaluator, IFormulaParsingWorkbook parsing, IConditionalFormattingRule rule, ICell cell, CellReference at, CellRangeAddress range)
		{
			// A formula rule holds when its result is TRUE or a non-zero number. Strings, errors
			// and blanks do not hold.
			if (rule.ConditionType == ConditionType.Formula)
			{
				ValueEval result = Operand(evaluator, parsing, rule.Formula1, at, range);
				return result is BoolEval ? ((BoolEval)result).BooleanValue : (result is NumberEval && ((NumberEval)result).NumberValue != 0);
			}
			// Only CellValueIs rules on an existing cell are evaluated. Every other rule type, and
			// every missing cell, returns false.
			CellValue value = rule.ConditionType == ConditionType.CellValueIs && cell != null ? cellEvaluator.Evaluate(cell) : null;
			if (value == null)
			{
				return false;
			}
			int? first = CompareValue(value, Operand(evaluator, parsing, rule.Formula1, at, range));
			// When the values cannot be compared, first or second is null. Lifted comparisons on
			// null are false, so then only NotEqual holds (null != 0). NotBetween with both values
			// null is false.
			int? second = string.IsNullOrEmpty(rule.Formula2) ? null : CompareValue(value, Operand(evaluator, parsing, rule.Formula2, at, range));
			switch (rule.ComparisonOperation)
			{
				case ComparisonOperator.Between: return first >= 0 && second <= 0;
				case ComparisonOperator.NotBetween: return first < 0 || second > 0;
				case ComparisonOperator.Equal: return first == 0;
				case ComparisonOperator.NotEqual: return first != 0;
				case ComparisonOperator.GreaterThan: return first > 0;
				case ComparisonOperator.LessThan: return first < 0;
				case ComparisonOperator.GreaterThanOrEqual: return first >= 0;
				case ComparisonOperator.LessThanOrEqual: return first <= 0;
			}
			return false;
		}

		/// <summary>
		/// 規則の数式をセルで評価します。数式の相対参照は範囲の左上のセルからの位置なので、セルまでずらします
		/// （NPOI 2.7.2 の範囲付きの Evaluate はセルの位置そのものだけずらすため使わない）。
		/// </summary>
		private static ValueEval Operand(WorkbookEvaluator evaluator, IFormulaParsingWorkbook parsing, string formula, CellReference at, CellRangeAddress range)
		{
			// dx and dy are the cell's offset from the top-left of the range. Example: in range
			// B2:D5, cell C4 gives dy = 2 and dx = 1, so "$A1>0" becomes "$A3>0": the row moves
			// and the absolute column stays.
			int dy = at.Row - range.FirstRow;
			int dx = at.Col - range.FirstColumn;
			Ptg[] ptgs = FormulaParser.Parse(formula, parsing, FormulaType.Cell, evaluator.GetSheetIndex(at.SheetName));
			foreach (Ptg ptg in ptgs)
			{
				RefPtgBase cell = ptg as RefPtgBase;
				AreaPtgBase area = ptg as AreaPtgBase;
				if (cell != null)
				{
					// Only parts marked relative are moved, and the tokens are changed in place
					// before they are rendered.
					cell.Row += cell.IsRowRelative ? dy : 0;
					cell.Column += cell.IsColRelative ? dx : 0;
				}
				else if (area != null)
				{
					area.FirstRow += area.IsFirstRowRelative ? dy : 0;
					area.LastRow += area.IsLastRowRelative ? dy : 0;
					area.FirstColumn += area.IsFirstColRelative ? dx : 0;
					area.LastColumn += area.IsLastColRelative ? dx : 0;
				}
			}
			string shifted = FormulaRenderer.ToFormulaString((IFormulaRenderingWorkbook)parsing, ptgs);
			// The shifted formula is evaluated as if it were in the target cell. GetSingleValue
			// reduces an area result to one value using the cell's row and column.
			return OperandResolver.GetSingleValue(evaluator.Evaluate(shifted, at), at.Row, at.Col);
		}

		/// <summary>
		/// セルの値と値を比べます（数値どうし、文字列どうし以外は null）。
		/// </summary>
		private static int? CompareValue(CellValue value, ValueEval operand)
		{
			// Numbers compare numerically and strings compare ordinally, ignoring case. Booleans,
			// errors and mixed types return null.
			if (value.CellType == CellType.Numeric && operand is NumberEval)
			{
				return value.NumberValue.CompareTo(((NumberEval)operand).NumberValue);
			}
			if (value.CellType == CellType.String && operand is StringEval)
			{
				return string.Compare(value.StringValue, ((StringEval)operand).StringValue, StringComparison.OrdinalIgnoreCase);
			}
			return null;
		}

		/// <summary>
		/// Parses the formula text as a number using invariant culture. Empty text returns the
		/// given value, and text that is not a number, such as a cell reference, returns NaN.
		/// Example: "10" gives 10, and an empty Formula1 with an .xls Value1 of 5 gives 5.
		/// </summary>
		private static double ValidationValue(string formula, double value)
		{
			double number;
			return string.IsNullOrEmpty(formula) ? value : (double.TryParse(formula, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : double.NaN);
		}

		/// <summary>
		/// Merge rectangles keep their last column and row in Width and Height. The first rectangle
		/// that contains the cell decides the result: every cell in it except the top-left counts
		/// as a covered part.
		/// </summary>
		private static bool IsMergedPart(ViewData vd, int x, int y)
		{
			foreach (Rectangle rect in vd.mergeRectArray)
			{
				if (x >= rect.X && x <= rect.Width && y >= rect.Y && y <= rect.Height)
				{
					return x != rect.X || y != rect.Y;
				}
			}
			return false;
		}

		/// <summary>
		/// リストの入力規則の元の範囲（"$E$1:$E$3"、"Sheet2!$A$1:$A$5"、名前）の値を返します。
		/// </summary>
		private string[] ReadListValues(string formula, ISheet sheet)
		{
			List<string> values = new List<string>();
			// A formula that is a defined name is replaced by the name's reference before it is
			// parsed.
			IName name = string.IsNullOrEmpty(formula) ? null : workbook.GetName(formula);
			formula = name != null ? name.RefersToFormula : (formula ?? "");
			int bang = formula.LastIndexOf('!');
			// A sheet prefix selects that sheet by name with quotes trimmed. An unknown sheet
			// leaves source null, and an empty array is returned.
			ISheet source = bang < 0 ? sheet : workbook.GetSheet(formula.Substring(0, bang).Trim('\''));
			Rectangle area = ParseArea(formula);
			for (int y = area.Y; source != null && area.X >= 0 && y >= 0 && y <= area.Height; y++)
			{
				IRow row = source.GetRow(y);
				for (int x = area.X; x <= area.Width; x++)
				{
					ICell cell = row == null ? null : row.GetCell(x);
					// Missing rows and cells add "" so that list positions stay aligned with the
					// range. Other cells use the shared formatter's display text.
					values.Add(cell == null ? "" : formatter.FormatCellValue(cell));
				}
			}
			return values.ToArray();
		}

		/// <summary>
		/// 条件付き書式の規則の書式を読みます（指定のない値は -1）。
		/// </summary>
		private Formatting ReadDxf(ISheet sheet, int formattingIndex, int ruleIndex, IConditionalFormattingRule rule)
		{
			Formatting format = new Formatting();
			bool xlsx = workbook is XSSFWorkbook;
			IFontFormatting font = rule.FontFormatting;
			if (font != null)
			{
				// Flags use 1 for set and -1 for not given. A rule that turns bold off is
				// therefore read the same as one that says nothing about bold.
				format.b = font.IsBold ? 1 : -1;
				format.i = font.IsItalic ? 1 : -1;
				format.u = font.UnderlineType != FontUnderlineType.None ? 1 : -1;
				XSSFSheet xsheet = sheet as XSSFSheet;
				// For .xls the strikeout comes from the HSSF font. For .xlsx it is read from the
				// differential format in the worksheet XML and is true only when the first strike
				// element has val true.
				bool strike = font is HSSFFontFormatting && ((HSSFFontFormatting)font).IsStrikeout;
				if (xsheet != null)
				{
					CT_CfRule ct = xsheet.GetCTWorksheet().GetConditionalFormattingArray(formattingIndex).cfRule[ruleIndex];
					CT_Dxf dxf = ct.dxfIdSpecified ? ((XSSFWorkbook)workbook).GetStylesSource().GetDxfAt((int)ct.dxfId) : null;
					strike = dxf != null && dxf.font != null && dxf.font.sizeOfStrikeArray() > 0 && dxf.font.GetStrikeArray(0).val;
				}
				format.strike = strike ? 1 : -1;
				// .xlsx font colours become tagged BGR values with 0 as the auto value. .xls
				// colours keep the palette index only when it is positive.
				if (xlsx && font.FontColor != null)
				{
					format.rgb = DxfColor(font.FontColor, 0);
				}
				else if (!xlsx && font.FontColorIndex > 0)
				{
					format.indexed = font.FontColorIndex;
				}
			}
			IPatternFormatting fill = rule.PatternFormatting;
			if (fill != null)
			{
				format.fls = (short)fill.FillPattern;
				// The auto value -1 stays -1 after DxfColor ORs in the flag, so the checks against
				// -1 below also work for .xlsx.
				format.icvFore = xlsx ? DxfColor(fill.FillForegroundColorColor, -1) : fill.FillForegroundColor;
				format.icvBack = xlsx ? DxfColor(fill.FillBackgroundColorColor, -1) : fill.FillBackgroundColor;
				// .xlsx の条件付き書式の単色は、種類を書かずに背景色だけで表されることがある
				if (format.fls == 0 && xlsx && format.icvBack != -1)
				{
					format.fls = 1;
				}
				// A solid fill with no background colour uses the foreground colour. Example:
				// foreground tag|0x0000FF with background -1 gives background tag|0x0000FF.
				if (format.fls == 1 && format.icvBack == -1)
				{
					format.icvBack = format.icvFore;
				}
			}
			IBorderFormatting border = rule.BorderFormatting;
			if (border != null)
			{
				format.dgTop = BorderLine((int)border.BorderTop);
				format.dgBottom = BorderLine((int)border.BorderBottom);
				format.dgLeft = BorderLine((int)border.BorderLeft);
				format.dgRight = BorderLine((int)border.BorderRight);
				format.icvTop = xlsx ? DxfColor(border.TopBorderColorColor, 0) : border.TopBorderColor;
				format.icvBottom = xlsx ? DxfColor(border.BottomBorderColorColor, 0) : border.BottomBorderColor;
				format.icvLeft = xlsx ? DxfColor(border.LeftBorderColorColor, 0) : border.LeftBorderColor;
				format.icvRight = xlsx ? DxfColor(border.RightBorderColorColor, 0) : border.RightBorderColor;
			}
			ExcelNumberFormat number = rule.NumberFormat;
			if (number != null)
			{
				format.formatCode = number.Format;
				format.ifmt = number.Idx;
			}
			return format;
		}

		/// <summary>
		/// Style 0 means no border and becomes -1, which stands for not given. Every other style is
		/// kept.
		/// </summary>
		private static short BorderLine(int style)
		{
			return (short)(style == 0 ? -1 : style);
		}

		/// <summary>
		/// 条件付き書式の .xlsx の色を印の付いた BGR にします（色がないときは auto。NPOI は色のない書式にも中身のない XSSFColor を返す）。
		/// </summary>
		private static int DxfColor(IColor color, int auto)
		{
			try
			{
				return ToBgr(color as XSSFColor, auto) | RgbColorFlag;
			}
			catch (NullReferenceException)
			{
				return auto | RgbColorFlag;
			}
		}
		#endregion
	}
}
