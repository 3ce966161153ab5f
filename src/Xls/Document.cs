/*
 * Reads a .xls or .xlsx workbook through NPOI into one ViewData per sheet, covering fonts, cell
 * styles, page setup, merged ranges, cell values and column and row sizes. Cell text is not held
 * in CellData: ReadCell appends each cell's style index and formatted text runs to one in-memory
 * binary store and records the offset in CellData.pos, and readers later Seek there and call Read,
 * GetTextInfoCount and ReadTextInfo in write order. Settings such as ApplyFormula,
 * LimitCellPosition and PdfQuality take effect while sheets are read, so they must be set before
 * SetViewData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using ImageType = JalvoRia.PDF.Objects.StreamObject.ImageObject.ImageType;
using PdfEncryptionType = JalvoRia.PDF.PdfEncryptionType;
using PdfPermit = JalvoRia.PDF.PdfPermit;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// ブック（.xls, .xlsx）を読み込み、シートごとの ViewData とセルの文字の格納領域を持つクラスです。
	/// </summary>
	public partial class Document : IDisposable
	{
		private string name;
		private StreamMode streamMode;
		private Stream fileStream;
		private IWorkbook workbook;
		/// <summary>
		/// Holds every cell's entry; writer and reader share this one stream and its position, so
		/// writes seek to the end first and reads must be preceded by Seek.
		/// </summary>
		private MemoryStream store = new MemoryStream();
		private BinaryWriter writer;
		private BinaryReader reader;
		private List<ViewData> viewData = new List<ViewData>();
		private DataFormatter formatter = new DataFormatter();
		/// <summary>
		/// Created by ReadSheets only when ApplyFormula is on; null means formula cells use their
		/// cached results.
		/// </summary>
		private IFormulaEvaluator evaluator;

		/// <summary>
		/// 作業ファイルを置くフォルダーです。
		/// </summary>
		public static string TemporaryPath { get; set; }

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="name">呼び出し元の名前です。</param>
		public Document(string name) : this(name, StreamMode.Typical)
		{
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="name">呼び出し元の名前です。</param>
		/// <param name="streamMode">ストリームを開く方法です。</param>
		public Document(string name, StreamMode streamMode)
		{
			this.name = name;
			this.streamMode = streamMode;
			// Both use UTF-8, so strings written here read back unchanged through ReadTextInfo.
			writer = new BinaryWriter(store, Encoding.UTF8);
			reader = new BinaryReader(store, Encoding.UTF8);
			// (-1, -1) means no limit on either axis; ReadSheet turns a negative coordinate into
			// int.MaxValue.
			LimitCellPosition = new Point(-1, -1);
		}

		#region 設定
		/// <summary>ブックの形式です。</summary>
		public ExcelFileType ExcelFileType { get; set; }
		/// <summary>シートごとのデータです。</summary>
		public List<ViewData> ViewData { get { return viewData; } }
		/// <summary>データが読み込まれているかどうかです。</summary>
		public bool IsValid { get { return viewData.Count > 0; } }
		/// <summary>2 バイト文字の扱いです。</summary>
		public bool DoubleMode { get; set; }
		/// <summary>数式を再計算してから値を読むかどうかです。</summary>
		public bool ApplyFormula { get; set; }
		/// <summary>印刷タイトルを使うかどうかです。</summary>
		public bool ApplyPrintTitle { get; set; }
		/// <summary>読み込むセルの最終位置（-1 は制限なし）です。</summary>
		public Point LimitCellPosition { get; set; }
		/// <summary>印刷範囲を使うかどうかです。</summary>
		public bool PdfApplyPrintArea { get; set; }
		/// <summary>PDF のタイトルです。</summary>
		public string PdfTitle { get; set; }
		/// <summary>PDF の作成者です。</summary>
		public string PdfAuthor { get; set; }
		/// <summary>PDF のサブタイトルです。</summary>
		public string PdfSubject { get; set; }
		/// <summary>PDF のアプリケーション名です。</summary>
		public string PdfApplication { get; set; }
		/// <summary>PDF の作成ツールです。</summary>
		public string PdfProducer { get; set; }
		/// <summary>PDF の画像の形式です。</summary>
		public ImageType PdfImageType { get; set; }
		/// <summary>PDF に埋め込むフォントです。</summary>
		public string[] PdfEmbedFonts { get; set; }
		/// <summary>PDF の解像度（dpi）です。</summary>
		public int PdfQuality { get; set; }
		/// <summary>網掛けの解像度（dpi）です。</summary>
		public int PdfPatternQuality { get; set; }
		/// <summary>所有者パスワードです。</summary>
		public string PdfOwnerPassword { get; set; }
		/// <summary>ユーザーパスワードです。</summary>
		public string PdfUserPassword { get; set; }
		/// <summary>暗号化の方式です。</summary>
		public PdfEncryptionType PdfEncryptionType { get; set; }
		/// <summary>許可する操作です。</summary>
		public PdfPermit PdfPermit { get; set; }
		/// <summary>外字ファイルです。</summary>
		public string[][] PdfEUDCFiles { get; set; }
		/// <summary>\ を ¥ で出力するかどうかです。</summary>
		public bool PdfIsReplaceYenSign { get; set; }
		/// <summary>以前のフォントスタイルで出力するかどうかです。</summary>
		public bool PdfIsRegacyFontStyle { get; set; }
		#endregion

		#region 読み込み
		/// <summary>
		/// ブックを開き、すべてのシートを ViewData に読み込みます。
		/// </summary>
		/// <param name="fileName">ブックのファイル名です。</param>
		/// <returns>シートの数です。読み込めないときは 0 です。</returns>
		public int SetViewData(string fileName)
		{
			// Clear drops earlier sheets and empties the store, so a repeated or failed call does
			// not mix data from two workbooks.
			Clear();
			try
			{
				// FileShare.ReadWrite lets the book be opened even while another process holds it
				// open for writing.
				fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				// WorkbookFactory chooses the .xls or .xlsx model from the file content, so both
				// formats share the reading code below.
				workbook = WorkbookFactory.Create(fileStream);
			}
			catch
			{
				// On any failure the stream is closed and 0 is returned with ViewData empty, so
				// IsValid stays false.
				Close();
				return 0;
			}
			return ReadSheets(0, workbook.NumberOfSheets);
		}

		private void Clear()
		{
			Close();
			viewData.Clear();
			store.SetLength(0);
		}

		private int ReadSheets(int first, int count)
		{
			// The evaluator is built once per read and shared by every cell of every sheet read in
			// this pass.
			evaluator = ApplyFormula ? workbook.GetCreationHelper().CreateFormulaEvaluator() : null;
			// The check against NumberOfSheets stops a count that runs past the last sheet.
			for (int i = first; i < first + count && i < workbook.NumberOfSheets; i++)
			{
				viewData.Add(ReadSheet(i));
			}
			return viewData.Count;
		}

		private ViewData ReadSheet(int index)
		{
			ISheet sheet = workbook.GetSheetAt(index);
			ViewData vd = new ViewData();
			// sheetNo is the sheet's position in viewData at the moment it is added.
			vd.sheetNo = viewData.Count;
			vd.sheetName = sheet.SheetName;
			// Hidden and very hidden sheets are still read; only isVisible records their state.
			vd.isVisible = !workbook.IsSheetHidden(index) && !workbook.IsSheetVeryHidden(index);

			IFont defFont = workbook.GetFontAt(0);
			vd.defFontName = defFont.FontName;
			vd.defFontPoint = defFont.FontHeightInPoints;
			vd.defFontStyle = GetFontStyle(defFont);
			vd.defFontULine = GetUnderline(defFont);

			// An entry is added for each font index up to NumberOfFonts; an index GetFont cannot
			// read falls back to the default font, so positions in fontInfo still match font
			// indices.
			for (int i = 0; i < workbook.NumberOfFonts + 1; i++)
			{
				vd.fontInfo.Add(ReadFont(GetFont(i) ?? defFont));
			}
			for (int i = 0; i < workbook.NumCellStyles; i++)
			{
				// attrInfo is indexed by cell style index, the same number ReadCell writes at the
				// start of each store entry.
				vd.attrInfo.Add(ReadCellStyle(workbook.GetCellStyleAt(i)));
			}

			// Page setup is read before the cells because FitScale, at the end, lays out the sheet
			// with the print areas and breaks set there.
			ReadPageSetup(sheet, index, vd);

			// 結合セル
			vd.mergeRectArray = new Rectangle[sheet.NumMergedRegions];
			// Each cell covered by a merged range is keyed as row << 16 | column, so row 2, column
			// 3 becomes 0x20003; the top-left cell maps to the range and every other covered cell
			// to Rectangle.Empty.
			Dictionary<long, Rectangle> merged = new Dictionary<long, Rectangle>();
			for (int i = 0; i < sheet.NumMergedRegions; i++)
			{
				CellRangeAddress range = sheet.GetMergedRegion(i);
				// Width and Height of this Rectangle hold the last column and last row, not a
				// size, which is why the counts below add 1 to them.
				Rectangle rect = new Rectangle(range.FirstColumn, range.FirstRow, range.LastColumn, range.LastRow);
				vd.mergeRectArray[i] = rect;
				for (int r = range.FirstRow; r <= range.LastRow; r++)
				{
					for (int c = range.FirstColumn; c <= range.LastColumn; c++)
					{
						merged[((long)r << 16) | (long)c] = (r == range.FirstRow && c == range.FirstColumn) ? rect : Rectangle.Empty;
					}
				}
			}

			// セル
			int columnCount = 0;
			int rowCount = 0;
			// A negative limit means no limit; int.MaxValue lets the loops run to the sheet's own
			// end.
			int limitX = LimitCellPosition.X < 0 ? int.MaxValue : LimitCellPosition.X;
			int limitY = LimitCellPosition.Y < 0 ? int.MaxValue : LimitCellPosition.Y;
			for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum && r <= limitY; r++)
			{
				IRow row = sheet.GetRow(r);
				if (row == null)
				{
					continue;
				}
				// NPOI gives FirstCellNum -1 for a row without cells, hence the Max with 0, and
				// LastCellNum is one past the last cell.
				for (int c = Math.Max((int)row.FirstCellNum, 0); c < row.LastCellNum && c <= limitX; c++)
				{
					ICell cell = row.GetCell(c);
					// A blank cell with the default style 0 has nothing to draw and is skipped; a
					// blank cell with its own style is kept, so its borders and fill can still
					// appear.
					if (cell == null || (cell.CellType == CellType.Blank && cell.CellStyle.Index == 0))
					{
						continue;
					}
					Rectangle rect = new Rectangle(c, r, c, r);
					Rectangle mergeRect;
					// Covered cells of a merge are skipped and the top-left cell is stored with
					// the whole range as its rectangle.
					if (merged.TryGetValue(((long)r << 16) | (long)c, out mergeRect))
					{
						if (mergeRect.IsEmpty)
						{
							continue;
						}
						rect = mergeRect;
					}
					vd.cellData.Add(ReadCell(cell, rect));
					// A merged range A1:C2, stored as (0, 0, 2, 1), raises the counts to at least
					// 3 columns and 2 rows.
					columnCount = Math.Max(columnCount, rect.Width + 1);
					rowCount = Math.Max(rowCount, rect.Height + 1);
				}
			}
			// dataCount is taken before ReadShapes, so it counts only the cell entries added
			// above.
			vd.dataCount = vd.cellData.Count;

			// ReadShapes can enlarge the column and row counts through the ref arguments.
			ReadShapes(sheet, vd, ref columnCount, ref rowCount);

			foreach (Rectangle rect in vd.mergeRectArray)
			{
				// Merged ranges that start inside the limits extend the counts even when their
				// cells were blank and skipped.
				if (rect.X <= limitX && rect.Y <= limitY)
				{
					columnCount = Math.Max(columnCount, rect.Width + 1);
					rowCount = Math.Max(rowCount, rect.Height + 1);
				}
			}
			// limit + 1L is computed as long so that an int.MaxValue limit does not overflow; with
			// limitX 4, at most 5 columns are kept.
			columnCount = (int)Math.Min(columnCount, limitX + 1L);
			rowCount = (int)Math.Min(rowCount, limitY + 1L);

			vd.widthOrg = new int[columnCount];
			for (int c = 0; c < columnCount; c++)
			{
				// Hidden columns get width 0; the others keep NPOI's column width units.
				vd.widthOrg[c] = sheet.IsColumnHidden(c) ? 0 : (int)sheet.GetColumnWidth(c);
			}
			vd.heightOrg = new int[rowCount];
			for (int r = 0; r < rowCount; r++)
			{
				IRow row = sheet.GetRow(r);
				// Missing rows take the sheet's default height and hidden rows 0; heights are
				// stored in hundredths of a point, so 15 pt becomes 1500.
				float height = row == null ? sheet.DefaultRowHeightInPoints : (row.ZeroHeight ? 0 : row.HeightInPoints);
				vd.heightOrg[r] = (int)Math.Round(height * 100);
			}
			// The fit scale replaces the scale set by ReadPageSetup and is computed last because
			// it lays out the finished ViewData.
			if (sheet.FitToPage)
			{
				vd.scale = FitScale(vd, sheet.PrintSetup.FitWidth, sheet.PrintSetup.FitHeight);
			}
			return vd;
		}

		/// <summary>
		/// Any exception while reading a font index gives null, so the caller can substitute the
		/// default font.
		/// </summary>
		private IFont GetFont(int index)
		{
			try
			{
				return workbook.GetFontAt((short)index);
			}
			catch
			{
				return null;
			}
		}

		private FontInfo ReadFont(IFont font)
		{
			FontInfo info = new FontInfo();
			info.fontName = font.FontName;
			info.fontPoint = font.FontHeightInPoints;
			info.fontStyle = GetFontStyle(font);
			info.fontULine = GetUnderline(font);
			info.fontColor = GetFontColor(font);
			return info;
		}

		/// <summary>
		/// Style bits are 1 bold, 2 italic, 4 strikeout, 8 superscript and 16 subscript, so bold
		/// italic gives 3; Format.FormatHeaderFooterString toggles the same bits.
		/// </summary>
		private static int GetFontStyle(IFont font)
		{
			int style = (font.IsBold ? 1 : 0) | (font.IsItalic ? 2 : 0) | (font.IsStrikeout ? 4 : 0);
			if (font.TypeOffset == FontSuperScript.Super)
			{
				style |= 8;
			}
			else if (font.TypeOffset == FontSuperScript.Sub)
			{
				style |= 16;
			}
			return style;
		}

		/// <summary>
		/// Returns 1 for single, 2 for double and 0 for anything else; accounting underlines count
		/// as their plain forms.
		/// </summary>
		private static int GetUnderline(IFont font)
		{
			switch (font.Underline)
			{
				case FontUnderlineType.Single:
				case FontUnderlineType.SingleAccounting:
					return 1;
				case FontUnderlineType.Double:
				case FontUnderlineType.DoubleAccounting:
					return 2;
			}
			return 0;
		}

		/// <summary>
		/// フォントの色（.xls はパレット番号、.xlsx は BGR）を返します。
		/// </summary>
		private int GetFontColor(IFont font)
		{
			// .xlsx fonts yield a BGR value while .xls fonts yield a palette index, so callers
			// must know which kind of workbook is loaded.
			XSSFFont xfont = font as XSSFFont;
			if (xfont != null)
			{
				return ToBgr(xfont.GetXSSFColor(), 0);
			}
			return font.Color;
		}

		/// <summary>
		/// .xlsx の色を BGR の値にします。
		/// </summary>
		private static int ToBgr(XSSFColor color, int auto)
		{
			// Null and automatic colors return the caller's default, 0 for borders and fonts or
			// 0xFFFFFF for the fill background.
			if (color == null || color.IsAuto)
			{
				return auto;
			}
			byte[] rgb = color.RGBWithTint ?? color.RGB;
			if (rgb == null)
			{
				if (!color.IsIndexed)
				{
					return auto;
				}
				// An indexed color without RGB bytes is looked up in the default palette and then
				// packed as BGR.
				Color c = DefaultPalette(color.Indexed);
				return c.R | (c.G << 8) | (c.B << 16);
			}
			int n = rgb.Length;
			// Only the last three bytes are used, so both 3-byte RGB and 4-byte ARGB arrays work;
			// RGB FF 80 00 becomes 0x0080FF.
			return rgb[n - 3] | (rgb[n - 2] << 8) | (rgb[n - 1] << 16);
		}

		private CellAttrInfo ReadCellStyle(ICellStyle style)
		{
			CellAttrInfo attr = new CellAttrInfo();
			attr.ifnt = style.FontIndex;
			attr.ifmt = style.DataFormat;
			attr.fLocked = (short)(style.IsLocked ? 1 : 0);
			attr.alc = (int)style.Alignment;
			attr.alcV = (int)style.VerticalAlignment;
			attr.fWrap = (short)(style.WrapText ? 1 : 0);
			attr.fShrinkToFit = style.ShrinkToFit ? 1 : 0;
			attr.cIndent = style.Indention;
			// Negative rotations are moved above 90, so -45 becomes 135, while 0 to 90 stay as
			// they are.
			attr.trot = style.Rotation < 0 ? 90 - style.Rotation : style.Rotation;
			attr.dgLeft = (short)style.BorderLeft;
			attr.dgRight = (short)style.BorderRight;
			attr.dgTop = (short)style.BorderTop;
			attr.dgBottom = (short)style.BorderBottom;
			attr.dgDiag = (short)style.BorderDiagonalLineStyle;
			attr.grbitDiag = (int)style.BorderDiagonal;
			attr.fls = (short)style.FillPattern;

			XSSFCellStyle xstyle = style as XSSFCellStyle;
			// .xlsx colors become BGR values; .xls colors stay palette indices, matching what
			// GetFontColor returns for each format.
			if (xstyle != null)
			{
				attr.icvLeft = ToBgr(xstyle.LeftBorderXSSFColor, 0);
				attr.icvRight = ToBgr(xstyle.RightBorderXSSFColor, 0);
				attr.icvTop = ToBgr(xstyle.TopBorderXSSFColor, 0);
				attr.icvBottom = ToBgr(xstyle.BottomBorderXSSFColor, 0);
				attr.icvDiag = ToBgr(xstyle.DiagonalBorderXSSFColor, 0);
				attr.icvFore = ToBgr((XSSFColor)xstyle.FillForegroundColorColor, 0);
				// The automatic fill background falls back to white (0xFFFFFF) rather than 0.
				attr.icvBack = ToBgr((XSSFColor)xstyle.FillBackgroundColorColor, 0xFFFFFF);
			}
			else
			{
				attr.icvLeft = style.LeftBorderColor;
				attr.icvRight = style.RightBorderColor;
				attr.icvTop = style.TopBorderColor;
				attr.icvBottom = style.BottomBorderColor;
				attr.icvDiag = style.BorderDiagonalColor;
				attr.icvFore = style.FillForegroundColor;
				attr.icvBack = style.FillBackgroundColor;
			}
			// 単色の塗りつぶしは背景色で描かれる
			if (attr.fls == 1)
			{
				attr.icvBack = attr.icvFore;
			}
			return attr;
		}

		private CellData ReadCell(ICell cell, Rectangle rect)
		{
			CellData data = new CellData();
			data.start = rect;
			data.end = rect;
			// pos is the store length before this cell's entry; the entry is the style index, then
			// 0 when there is no text, or 1 followed by the runs from WriteTextInfo.
			data.pos = (int)store.Length;
			ICellStyle style = cell.CellStyle;
			data.fmt = style.GetDataFormatString();

			// The shared stream may have been left anywhere by a read, so the position is moved to
			// the end before writing.
			store.Seek(0, SeekOrigin.End);
			writer.Write((int)style.Index);

			CellType type = cell.CellType;
			if (type == CellType.Formula)
			{
				// Type codes: 3 formula, 2 number, 4 date, 5 boolean, 0 otherwise; a formula keeps
				// 3 because later branches set the type only while it is still 0.
				data.type = 3;
				data.formula = cell.CellFormula;
				// Without an evaluator, the cached result type decides which value branch runs.
				type = cell.CachedFormulaResultType;
			}
			double number = 0;
			string text = null;
			bool isNumber = false;
			IRichTextString richText = null;
			CellValue value = null;
			int colorIndex = 0;
			bool isDate = false;
			if (evaluator != null && cell.CellType == CellType.Formula)
			{
				try
				{
					// If evaluation throws, value goes back to null and the cached result type set
					// above is used.
					value = evaluator.Evaluate(cell);
					type = value.CellType;
				}
				catch
				{
					value = null;
				}
			}
			switch (type)
			{
				case CellType.Numeric:
					number = value != null ? value.NumberValue : cell.NumericCellValue;
					isNumber = true;
					text = Format.FormatString("\u0001", number, data.fmt, style.DataFormat, ref colorIndex, ref isDate, false);
					// sign is -1, 0 or 1.
					data.sign = Math.Sign(number);
					if (data.type == 0)
					{
						data.type = isDate ? 4 : 2;
					}
					break;
				case CellType.String:
					if (value != null)
					{
						text = value.StringValue;
					}
					else
					{
						richText = cell.RichStringCellValue;
						text = richText.String;
					}
					// Rich text with formatting runs is not reformatted, so run offsets still line
					// up with its characters; plain and evaluated strings go through the format's
					// text section.
					if (richText == null || richText.NumFormattingRuns == 0)
					{
						text = Format.FormatString(text, 0, data.fmt, style.DataFormat, ref colorIndex, ref isDate, false);
					}
					break;
				case CellType.Boolean:
					text = (value != null ? value.BooleanValue : cell.BooleanCellValue) ? "TRUE" : "FALSE";
					if (data.type == 0)
					{
						data.type = 5;
					}
					break;
				case CellType.Error:
					// The error code is turned into its display text, such as #DIV/0!.
					text = FormulaError.ForInt(value != null ? (int)value.ErrorValue : (int)cell.ErrorCellValue).String;
					break;
			}

			if (string.IsNullOrEmpty(text))
			{
				// An empty result leaves an entry of just the style index and the flag 0.
				writer.Write(0);
				return data;
			}

			IFont cellFont = workbook.GetFontAt(style.FontIndex);
			List<TextInfo> runs = MakeRuns(text, richText, cellFont, isNumber);

			// 表示形式の色
			if (colorIndex > 0)
			{
				// A color from the number format overrides the color of every run; GetPalette
				// resolves the index.
				foreach (TextInfo run in runs)
				{
					run.textColor = GetPalette(colorIndex);
				}
			}

			// Flag 1 tells readers that a run count and runs follow.
			writer.Write(1);
			WriteTextInfo(runs);
			return data;
		}

		/// <summary>
		/// 文字列を書式の区間に分けます（区間のないときは 1 つの区間です）。
		/// </summary>
		private List<TextInfo> MakeRuns(string text, IRichTextString richText, IFont cellFont, bool isNumber)
		{
			List<TextInfo> runs = new List<TextInfo>();
			if (richText != null && richText.NumFormattingRuns > 0)
			{
				List<int> starts = new List<int>();
				List<IFont> fonts = new List<IFont>();
				// The first run always starts at 0 with the cell font; a formatting run at index 0
				// replaces that font instead of adding a second run at the same place.
				starts.Add(0);
				fonts.Add(cellFont);
				for (int i = 0; i < richText.NumFormattingRuns; i++)
				{
					int index = richText.GetIndexOfFormattingRun(i);
					IFont font = null;
					if (richText is HSSFRichTextString)
					{
						font = workbook.GetFontAt(((HSSFRichTextString)richText).GetFontOfFormattingRun(i));
					}
					else
					{
						font = ((XSSFRichTextString)richText).GetFontOfFormattingRun(i);
					}
					if (index <= 0)
					{
						fonts[0] = font ?? cellFont;
					}
					else
					{
						starts.Add(index);
						fonts.Add(font ?? cellFont);
					}
				}
				for (int i = 0; i < starts.Count; i++)
				{
					// For "abcdef" with runs at 0 and 3 this gives "abc" and "def"; starts at or
					// past the text length produce no run.
					int end = i + 1 < starts.Count ? starts[i + 1] : text.Length;
					if (end > starts[i] && starts[i] < text.Length)
					{
						runs.Add(MakeTextInfo(text.Substring(starts[i], Math.Min(end, text.Length) - starts[i]), fonts[i], false));
					}
				}
			}
			// With no usable runs the whole text becomes one run in the cell font.
			if (runs.Count == 0)
			{
				runs.Add(MakeTextInfo(text, cellFont, isNumber));
			}
			return runs;
		}

		private TextInfo MakeTextInfo(string text, IFont font, bool isNumber)
		{
			TextInfo info = new TextInfo();
			info.text = text;
			// type is 1 for a number and 0 for text.
			info.type = isNumber ? 1 : 0;
			info.fontName = font.FontName;
			info.fontPoint = font.FontHeightInPoints;
			info.fontStyle = GetFontStyle(font);
			info.fontULine = GetUnderline(font);
			info.fontColor = GetFontColor(font);
			// .xlsx fonts carry real colors, so textColor is filled; .xls fonts leave it empty and
			// fontColor holds a palette index.
			if (font is XSSFFont)
			{
				info.textColor = FromBgr(info.fontColor);
			}
			return info;
		}

		/// <summary>
		/// 文字の区間を格納領域の末尾に書き込み、その位置を返します。
		/// </summary>
		internal int WriteTextInfo(List<TextInfo> runs)
		{
			// Writes the run count and then each run's fields in exactly the order ReadTextInfo
			// reads them, so any change must be made in both places.
			store.Seek(0, SeekOrigin.End);
			int pos = (int)store.Position;
			writer.Write(runs.Count);
			foreach (TextInfo run in runs)
			{
				writer.Write(run.text ?? "");
				writer.Write(run.type);
				writer.Write(run.fontName ?? "");
				writer.Write(run.fontPoint);
				writer.Write(run.fontStyle);
				writer.Write(run.fontULine);
				writer.Write(run.fontColor);
				// A presence flag precedes the ARGB value, so Color.Empty reads back as empty
				// rather than as a transparent black color.
				writer.Write(run.textColor.IsEmpty ? 0 : 1);
				writer.Write(run.textColor.ToArgb());
			}
			return pos;
		}
		#endregion

		#region ページ設定
		/// <summary>
		/// Each row holds a paper code, width and height; rows line up with paperNames by position.
		/// </summary>
		private static readonly int[,] paperSizes = {
			{ 1, 2159, 2794 }, { 2, 2159, 2794 }, { 3, 2794, 4318 }, { 4, 4318, 2794 }, { 5, 2159, 3556 },
			{ 6, 1397, 2159 }, { 7, 1842, 2667 }, { 8, 2970, 4200 }, { 9, 2100, 2970 }, { 10, 2100, 2970 },
			{ 11, 1480, 2100 }, { 12, 2570, 3640 }, { 13, 1820, 2570 }, { 14, 2159, 3302 }, { 70, 1050, 1480 },
		};
		private static readonly string[] paperNames = {
			"Letter", "Letter Small", "Tabloid", "Ledger", "Legal", "Statement", "Executive", "A3", "A4", "A4 Small",
			"A5", "B4", "B5", "Folio", "A6",
		};

		private void ReadPageSetup(ISheet sheet, int index, ViewData vd)
		{
			IPrintSetup setup = sheet.PrintSetup;
			// Row 8 (paperNames "A4") is used when the sheet's paper code is not in the table.
			int paper = 8;
			for (int i = 0; i < paperNames.Length; i++)
			{
				if (paperSizes[i, 0] == setup.PaperSize)
				{
					paper = i;
				}
			}
			vd.paperName = paperNames[paper];
			vd.paperWidthOrg = paperSizes[paper, 1];
			vd.paperHeightOrg = paperSizes[paper, 2];
			vd.paperInfo = new Size(vd.paperWidthOrg, vd.paperHeightOrg);
			// orientation is 0 for landscape and 1 for portrait; order is 1 for left to right.
			vd.orientation = setup.Landscape ? 0 : 1;
			vd.scale = setup.Scale > 0 ? setup.Scale : 100;
			vd.order = setup.LeftToRight ? 1 : 0;
			// Bit 1 means centered horizontally, bit 2 vertically.
			vd.center = (sheet.HorizontallyCenter ? 1 : 0) | (sheet.VerticallyCenter ? 2 : 0);
			// NPOI margins are in inches; multiplying by 25.4 gives millimetres, and the header
			// and footer margins use 254, ten times finer.
			vd.marginOrg = new Rectangle(
				(int)Math.Round(sheet.GetMargin(MarginType.LeftMargin) * 25.4),
				(int)Math.Round(sheet.GetMargin(MarginType.TopMargin) * 25.4),
				(int)Math.Round(sheet.GetMargin(MarginType.RightMargin) * 25.4),
				(int)Math.Round(sheet.GetMargin(MarginType.BottomMargin) * 25.4));
			vd.headerOrg = (int)Math.Round(setup.HeaderMargin * 254);
			vd.footerOrg = (int)Math.Round(setup.FooterMargin * 254);
			// The three parts are joined into one "&L...&C...&R..." string that
			// Format.FormatHeaderFooterString later splits again.
			vd.headerString = JoinHeaderFooter(sheet.Header);
			vd.footerString = JoinHeaderFooter(sheet.Footer);

			// 「次のページ数に合わせて印刷」のシートは、Excel と同じく改ページを無視する
			vd.breakH = MakeBreaks(sheet.FitToPage ? null : sheet.RowBreaks);
			vd.breakV = MakeBreaks(sheet.FitToPage ? null : sheet.ColumnBreaks);

			List<Rectangle> areas = new List<Rectangle>();
			// A print area may list several comma-separated ranges; each becomes one Rectangle.
			string printArea = workbook.GetPrintArea(index);
			if (!string.IsNullOrEmpty(printArea))
			{
				foreach (string part in printArea.Split(','))
				{
					areas.Add(ParseArea(part));
				}
			}
			vd.printAreas = areas.ToArray();

			for (int i = 0; i < workbook.NumberOfNames; i++)
			{
				IName name = workbook.GetNameAt(i);
				// A column range in the sheet's Print_Titles name sets printTitle X and Width, a
				// row range Y and Height; "$1:$2" gives Y 0 and Height 1, the last row as
				// elsewhere.
				if (name.SheetIndex == index && name.NameName.EndsWith("Print_Titles") && !string.IsNullOrEmpty(name.RefersToFormula))
				{
					foreach (string part in name.RefersToFormula.Split(','))
					{
						Rectangle title = ParseArea(part);
						if (title.X >= 0 && title.Y < 0)
						{
							vd.printTitle.X = title.X;
							vd.printTitle.Width = title.Width;
						}
						if (title.Y >= 0 && title.X < 0)
						{
							vd.printTitle.Y = title.Y;
							vd.printTitle.Height = title.Height;
						}
					}
				}
			}
		}

		/// <summary>
		/// 「次のページ数に合わせて印刷」のシートの倍率を返します。印刷範囲（PdfApplyPrintArea のときは印刷範囲ごと、ほかは使用範囲）が
		/// 横 fitWidth ページ、縦 fitHeight ページ（0 は制限なし）に収まる 10～100 の最大の倍率です。
		/// ページは View.MakeItem で割り付けて数えます（解像度は PdfQuality、0 のときは 96 dpi。改ページは ReadPageSetup が外してある）。
		/// </summary>
		private int FitScale(ViewData vd, int fitWidth, int fitHeight)
		{
			// Scales from 100 downward are tried one by one and the first that fits is returned;
			// 10 is returned without being tested when nothing above fits. Because Fits overwrites
			// printAreas and the page lists, they are restored and cleared afterwards.
			View view = new View();
			int dpi = PdfQuality > 0 ? PdfQuality : 96;
			view.SetDpi(dpi, dpi);
			// View needs the Document to read cell text from the store while laying out pages.
			view.Document = this;
			Rectangle[] printAreas = vd.printAreas;
			int scale = 100;
			while (scale > 10 && !Fits(view, vd, scale, fitWidth, fitHeight, printAreas))
			{
				scale--;
			}
			vd.printAreas = printAreas;
			vd.pageRect.Clear();
			vd.pagePrintTitle.Clear();
			vd.pageRectCount = 0;
			return scale;
		}

		/// <summary>
		/// シートを倍率 scale で割り付け、印刷範囲ごとに横 fitWidth ページ、縦 fitHeight ページ（0 は制限なし）に収まるかどうかを返します。
		/// </summary>
		private bool Fits(View view, ViewData vd, int scale, int fitWidth, int fitHeight, Rectangle[] printAreas)
		{
			vd.scale = scale;
			bool fits = true;
			// With print areas in use, each area is laid out alone and all must fit; otherwise the
			// loop runs once with a placeholder and the original printAreas.
			bool byArea = PdfApplyPrintArea && printAreas.Length > 0;
			foreach (Rectangle area in byArea ? printAreas : new Rectangle[1])
			{
				vd.printAreas = byArea ? new[] { area } : printAreas;
				vd.pageRect.Clear();
				vd.pagePrintTitle.Clear();
				vd.pageRectCount = 0;
				List<PageData> pages = null;
				view.MakeItem(vd, vd.sheetNo, ref pages);
				// Pages are counted as distinct X positions across and distinct Y positions down;
				// page rectangles at X 0, 0, 40 and 40 count as 2 pages across.
				fits &= (fitWidth <= 0 || vd.pageRect.ConvertAll(r => r.X).Distinct().Count() <= fitWidth)
					&& (fitHeight <= 0 || vd.pageRect.ConvertAll(r => r.Y).Distinct().Count() <= fitHeight);
			}
			return fits;
		}

		private static string JoinHeaderFooter(IHeaderFooter hf)
		{
			// Returns null when all three parts are empty, so an empty header or footer is stored
			// as null.
			if (hf == null || (string.IsNullOrEmpty(hf.Left) && string.IsNullOrEmpty(hf.Center) && string.IsNullOrEmpty(hf.Right)))
			{
				return null;
			}
			return "&L" + hf.Left + "&C" + hf.Center + "&R" + hf.Right;
		}

		private static List<int> MakeBreaks(int[] breaks)
		{
			// Each break is moved one row or column forward and the list is sorted and ended with
			// int.MaxValue, so {9, 4} becomes {5, 10, int.MaxValue} and null gives just
			// int.MaxValue.
			List<int> list = new List<int>();
			if (breaks != null)
			{
				foreach (int b in breaks)
				{
					list.Add(b + 1);
				}
			}
			list.Sort();
			list.Add(int.MaxValue);
			return list;
		}

		/// <summary>
		/// "Sheet1!$A$1:$C$5"、"$A:$B"、"$1:$2" を、先頭と最終の列・行（ないものは -1）にします。
		/// </summary>
		private static Rectangle ParseArea(string reference)
		{
			// The sheet name and $ signs are removed first, so "Sheet1!$A$1:$C$5" becomes "A1:C5"
			// and yields Rectangle(0, 0, 2, 4).
			string text = reference.Substring(reference.LastIndexOf('!') + 1).Replace("$", "").Trim();
			string[] ends = text.Split(':');
			Point first = ParseCell(ends[0]);
			Point last = ParseCell(ends[ends.Length - 1]);
			// 行全体（$A$1:$IV$2）・列全体（$A$1:$B$65536）は列・行の指定なしとする
			if (first.X == 0 && (last.X == 255 || last.X == 16383))
			{
				first.X = last.X = -1;
			}
			if (first.Y == 0 && (last.Y == 65535 || last.Y == 1048575))
			{
				first.Y = last.Y = -1;
			}
			return new Rectangle(first.X, first.Y, last.X, last.Y);
		}

		private static Point ParseCell(string cell)
		{
			int col = -1;
			int i = 0;
			for (; i < cell.Length && char.IsLetter(cell[i]); i++)
			{
				// Letters are read as a base-26 column starting at 0, so "A" gives 0 and "AB"
				// gives (0 + 1) * 26 + 1 = 27.
				col = (col + 1) * 26 + char.ToUpperInvariant(cell[i]) - 'A';
			}
			int row;
			// A part with no row digits gives row -1, so "$A" gives (0, -1) and "1" gives (-1, 0).
			return new Point(col, int.TryParse(cell.Substring(i), out row) ? row - 1 : -1);
		}
		#endregion

		#region 格納領域
		/// <summary>
		/// 格納領域の読み込み位置を設定します。
		/// </summary>
		public long Seek(int offset, SeekOrigin origin)
		{
			// Readers Seek to a CellData.pos before reading that cell's entry.
			return store.Seek(offset, origin);
		}

		/// <summary>
		/// 格納領域から整数を 1 つ読みます。
		/// </summary>
		public void Read(ref int value)
		{
			// Reads the next Int32; the first two calls on an entry give the style index and the
			// text flag.
			value = reader.ReadInt32();
		}

		/// <summary>
		/// 格納領域から文字の区間の数を読みます。
		/// </summary>
		public int GetTextInfoCount()
		{
			// Call only after reading flag 1; the count tells how large to make the TextInfo
			// array.
			return reader.ReadInt32();
		}

		/// <summary>
		/// 格納領域から文字の区間を配列の数だけ読みます。
		/// </summary>
		public void ReadTextInfo(TextInfo[] textInfo)
		{
			// Each element must already be a TextInfo object, since fields are written into the
			// existing objects.
			for (int i = 0; i < textInfo.Length; i++)
			{
				TextInfo info = textInfo[i];
				info.text = reader.ReadString();
				info.type = reader.ReadInt32();
				info.fontName = reader.ReadString();
				info.fontPoint = reader.ReadDouble();
				info.fontStyle = reader.ReadInt32();
				info.fontULine = reader.ReadInt32();
				info.fontColor = reader.ReadInt32();
				bool hasColor = reader.ReadInt32() != 0;
				int argb = reader.ReadInt32();
				info.textColor = hasColor ? Color.FromArgb(argb) : Color.Empty;
			}
		}
		#endregion

		#region 色
		/// <summary>
		/// パレット番号の色を返します（RgbColorFlag の印の付いた値は BGR の色です）。
		/// </summary>
		public Color GetPalette(int index)
		{
			// A value with 1 in its top byte is a BGR color, so 0x010000FF gives red.
			if ((index >> 24) == 1)
			{
				return FromBgr(index);
			}
			HSSFWorkbook hssf = workbook as HSSFWorkbook;
			if (hssf != null)
			{
				// .xls workbooks use their own custom palette for indices below 64.
				HSSFColor color = hssf.GetCustomPalette().GetColor((short)index);
				if (color != null && index < 64)
				{
					byte[] rgb = color.RGB;
					return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
				}
			}
			return DefaultPalette(index);
		}

		/// <summary>
		/// BGR の値（0x00BBGGRR）の色を返します。
		/// </summary>
		private static Color FromBgr(int bgr)
		{
			// 0x0080FF gives red FF, green 80 and blue 00.
			return Color.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
		}

		private static Color DefaultPalette(int index)
		{
			// Index 65 and index 9 return white.
			if (index == 65 || index == 9)
			{
				return Color.White;
			}
			HSSFColor color;
			// Other indices below 64 use NPOI's standard palette; anything else returns black.
			if (index < 64 && HSSFColor.GetIndexHash().TryGetValue(index, out color))
			{
				byte[] rgb = color.RGB;
				return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
			}
			return Color.Black;
		}
		#endregion

		/// <summary>
		/// ブックのファイルを閉じます（読み込んだデータは残ります）。
		/// </summary>
		public void Close()
		{
			// Exceptions from closing the workbook are ignored so that the file stream below is
			// still closed.
			if (workbook != null)
			{
				try
				{
					workbook.Close();
				}
				catch
				{
				}
			}
			if (fileStream != null)
			{
				fileStream.Close();
				fileStream = null;
			}
		}

		/// <summary>
		/// 格納領域を解放します。
		/// </summary>
		public void Dispose()
		{
			// reader.Close also closes the shared store, after which no further cell text can be
			// read.
			Close();
			workbook = null;
			viewData.Clear();
			reader.Close();
		}
	}
}
