/*
 * Reads the drawing objects of a sheet into ViewData.shapeInfo. ReadShapes uses the .xlsx path
 * (ReadXlsxShape with ReadXlsxText, ReadXlsxLine, ReadXlsxFill and ToColor) or the .xls path:
 * Escher option records are gathered per sheet by ReadOptions and FindOptions, cached in
 * xlsOptions, and passed to ReadXlsShape. Both paths fill the same ShapeInfo layout: a start and
 * end cell with offsets, a line style with the dash type in the low four bits and the compound
 * type above, fill styles from Gradient or pattern numbers, and image data from ReadPicture.
 * Shapes beyond LimitCellPosition are dropped, and the kept ones extend the column and row counts
 * passed by reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using NPOI.DDF;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Dml;
using NPOI.SS.UserModel;
using NPOI.XSSF.Model;
using NPOI.XSSF.UserModel;
using CT_ShapeStyle = NPOI.OpenXmlFormats.Dml.Spreadsheet.CT_ShapeStyle;
using CT_ShapeProperties = NPOI.OpenXmlFormats.Dml.Spreadsheet.CT_ShapeProperties;

namespace JalvoRia.ExcelCreator.Xls
{
	public partial class Document
	{
		/// <summary>96 dpi の 1 ピクセルの EMU です。</summary>
		private const int EmuPerPixel = 9525;
		/// <summary>画像の図形の種類（msosptPictureFrame）です。</summary>
		private const int PictureFrame = 0x4B2;
		/// <summary>塗りつぶしなしの形式です。</summary>
		private const uint NoFill = 0xFF;

		/// <summary>.xls の図形の種類（spt &lt;&lt; 4 | 2）と調整値の既定値（1/21600）の組です。</summary>
		private static readonly int[] xlsAdjusts = {
			0x22, 3600, 0x72, 5400, 0x82, 5400, 0x92, 5400, 0xA2, 6326, 0x52, 10800, 0xB2, 5400, 0x162, 5400,
			0x102, 5400, 0x542, 2700, 0x412, 18900, 0xB92, 3600, 0xBA2, 1800, 0x152, 3600, 0x552, 1800, 0x562, 1800,
		};
		/// <summary>.xlsx の図形の種類（ST_ShapeType）と調整値 adj の既定値（1/100000）の組です。</summary>
		private static readonly int[] xlsxAdjusts = {
			26, 16667, 7, 25000, 8, 25000, 11, 25000, 13, 29289, 3, 50000, 131, 25000, 74, 25000,
			73, 25000, 83, 12500, 82, 16667, 94, 16667, 95, 8333, 34, 16667, 90, 8333, 91, 8333,
		};
		/// <summary>ST_PresetLineDashVal、LineStyle の順の線種（Draw.PolylineEx の下位 4 ビット）です。</summary>
		private static readonly uint[] xlsxDashes = { 1, 3, 4, 6, 5, 7, 8, 14, 3, 5, 8 };
		/// <summary>
		/// Same encoding as xlsxDashes, indexed by the .xls line dashing property; ReadXlsShape
		/// caps that index at 10.
		/// </summary>
		private static readonly uint[] xlsDashes = { 1, 14, 3, 5, 8, 3, 4, 6, 5, 7, 8 };
		/// <summary>パターン番号（1 から）の順の ST_PresetPatternVal です。</summary>
		private static readonly string[] patterns = (
			"pct5 pct50 ltDnDiag ltVert dashDnDiag zigZag divot smGrid pct10 pct60 ltUpDiag ltHorz dashUpDiag wave dotGrid lgGrid " +
			"pct20 pct70 dkDnDiag narVert dashHorz diagBrick dotDmnd smCheck pct25 pct75 dkUpDiag narHorz dashVert horzBrick shingle lgCheck " +
			"pct30 pct80 wdDnDiag dkVert smConfetti weave trellis openDmnd pct40 pct90 wdUpDiag dkHorz lgConfetti plaid sphere solidDmnd").Split(' ');
		/// <summary>グラデーションの方向（角度 0, 45, 90, 135 度）です。</summary>
		private static readonly GradationType[] directions = { GradationType.Vertical, GradationType.NorthEast, GradationType.Horizontal, GradationType.NorthWest };
		/// <summary>テーマがないときの色（ThemesTable の番号の順: lt1, dk1, lt2, dk2, accent1～6, hlink, folHlink）です。</summary>
		private static readonly int[] themeColors = {
			0xFFFFFF, 0x000000, 0xE7E6E6, 0x44546A, 0x4472C4, 0xED7D31, 0xA5A5A5, 0xFFC000, 0x5B9BD5, 0x70AD47, 0x0563C1, 0x954F72,
		};

		/// <summary>.xls のシートの図形の形式（図形の番号ごと）です。</summary>
		private static readonly ConditionalWeakTable<HSSFSheet, Dictionary<int, EscherOptRecord>> xlsOptions = new ConditionalWeakTable<HSSFSheet, Dictionary<int, EscherOptRecord>>();

		/// <summary>
		/// シートの図形・画像を ViewData に読み込み、使用範囲を図形の位置まで広げます。
		/// </summary>
		private void ReadShapes(ISheet sheet, ViewData vd, ref int columnCount, ref int rowCount)
		{
			// The list can hold null for shapes that were skipped; the final loop ignores them.
			List<ShapeInfo> shapes = new List<ShapeInfo>();
			XSSFDrawing drawing = sheet is XSSFSheet ? ((XSSFSheet)sheet).GetDrawingPatriarch() : null;
			if (drawing != null)
			{
				foreach (XSSFShape shape in drawing.GetShapes())
				{
					shapes.Add(ReadXlsxShape(shape, vd));
				}
			}
			// NPOI は描画レコードを一度だけ返す（図形を組み立てる前に読み、同じブックを読み直すときのためにシートごとに覚える）
			HSSFSheet hsheet = sheet as HSSFSheet;
			// GetValue calls ReadOptions only on the first request for an HSSFSheet. The entry
			// lives only as long as that sheet object.
			Dictionary<int, EscherOptRecord> options = hsheet != null ? xlsOptions.GetValue(hsheet, ReadOptions) : null;
			if (options != null && options.Count > 0)
			{
				// Only the patriarch's direct children are visited. A child whose ShapeId has no
				// option record adds null.
				foreach (HSSFShape shape in ((HSSFPatriarch)hsheet.DrawingPatriarch).Children)
				{
					EscherOptRecord opt;
					shapes.Add(options.TryGetValue(shape.ShapeId, out opt) ? ReadXlsShape(shape, opt) : null);
				}
			}
			foreach (ShapeInfo info in shapes)
			{
				// Max is used because flipped .xls shapes swap their start and end cells. Example:
				// X = 5 and Width = 2 after a horizontal flip gives right = 5.
				int right = info == null ? 0 : Math.Max(info.rect.X, info.rect.Width);
				int bottom = info == null ? 0 : Math.Max(info.rect.Y, info.rect.Height);
				// A negative limit means no limit. A shape is kept only when its far corner lies
				// within the limit, and it then widens the range to right + 1 columns and bottom +
				// 1 rows.
				if (info != null && (LimitCellPosition.X < 0 || right <= LimitCellPosition.X) && (LimitCellPosition.Y < 0 || bottom <= LimitCellPosition.Y))
				{
					vd.shapeInfo.Add(info);
					columnCount = Math.Max(columnCount, right + 1);
					rowCount = Math.Max(rowCount, bottom + 1);
				}
			}
			vd.shapeCount = vd.shapeInfo.Count;
		}

		#region .xlsx
		/// <summary>
		/// .xlsx の図形を読みます。位置が 2 セルのアンカーでないもの（グループ内など）、グラフは null です。
		/// </summary>
		private ShapeInfo ReadXlsxShape(XSSFShape shape, ViewData vd)
		{
			// Only two-cell anchored simple shapes, connectors and pictures are read.
			XSSFClientAnchor anchor = shape.GetAnchor() as XSSFClientAnchor;
			XSSFSimpleShape simple = shape as XSSFSimpleShape;
			XSSFConnector connector = shape as XSSFConnector;
			XSSFPicture picture = shape as XSSFPicture;
			if (anchor == null || (simple == null && connector == null && picture == null))
			{
				return null;
			}
			ShapeInfo info = new ShapeInfo();
			info.rect = new Rectangle(anchor.Col1, anchor.Row1, anchor.Col2, anchor.Row2);
			// Offsets are stored in EMU and divided by 9525 to get 96 dpi pixels. Example: 190500
			// gives 20. ReadHtmlData later turns these pixels into fractions of the cell.
			info.rectRelative = new Rectangle(anchor.Dx1 / EmuPerPixel, anchor.Dy1 / EmuPerPixel, anchor.Dx2 / EmuPerPixel, anchor.Dy2 / EmuPerPixel);
			CT_ShapeProperties spPr;
			CT_ShapeStyle style;
			if (picture != null)
			{
				spPr = picture.GetCTPicture().spPr;
				style = null;
				// A picture whose data cannot be decoded drops the whole shape.
				if (!ReadPicture(picture, false, info))
				{
					return null;
				}
			}
			else if (connector != null)
			{
				spPr = connector.GetCTConnector().spPr;
				style = connector.GetCTConnector().style;
				info.drawType = 3;
			}
			else
			{
				spPr = simple.GetCTShape().spPr;
				style = simple.GetCTShape().style;
				ReadXlsxText(simple, style, vd, info);
			}
			if (spPr == null)
			{
				// Without shape properties, the ShapeInfo is returned with only its position, text
				// or picture set.
				return info;
			}
			if (spPr.xfrm != null)
			{
				// Rotation is in 60000ths of a degree. Example: 5400000 gives 90.
				info.angle = spPr.xfrm.rot / 60000;
				info.flipH = spPr.xfrm.flipH;
				info.flipV = spPr.xfrm.flipV;
			}
			if (picture == null && spPr.prstGeom != null)
			{
				// Pictures keep the PictureFrame type set by ReadPicture; other shapes take the
				// preset geometry value.
				info.shapeType = (int)spPr.prstGeom.prst;
				info.yellowPoint1 = XlsxAdjust(spPr.prstGeom, 0, info.shapeType);
				info.yellowPoint2 = XlsxAdjust(spPr.prstGeom, 1, info.shapeType);
			}
			ReadXlsxLine(spPr.ln, style, info.shapeLine);
			ReadXlsxFill(spPr, style, info.shapeFill);
			return info;
		}

		/// <summary>
		/// 調整値（adj、adj1 または adj2）を 1/21600 の値で返します。
		/// </summary>
		private static int XlsxAdjust(CT_PresetGeometry2D geometry, int index, int shapeType)
		{
			// -1 marks "not found". "adj" matches only index 0, and "adjN" matches index N-1. The
			// text "val 25000" parses to 25000.
			int value = -1;
			if (geometry.avLst != null && geometry.avLst.gd != null)
			{
				foreach (CT_GeomGuide guide in geometry.avLst.gd)
				{
					if (guide.fmla != null && ((guide.name == "adj" && index == 0) || guide.name == "adj" + (index + 1)))
					{
						int.TryParse(guide.fmla.Replace("val", "").Trim(), out value);
					}
				}
			}
			// The default from xlsxAdjusts applies only to the first adjust value.
			for (int i = 0; value < 0 && index == 0 && i < xlsxAdjusts.Length; i += 2)
			{
				if (xlsxAdjusts[i] == shapeType)
				{
					value = xlsxAdjusts[i + 1];
				}
			}
			// The value is scaled from 1/100000 to 1/21600, and a missing value becomes 0.
			// Example: 25000 gives 5400.
			value = (int)((long)Math.Max(value, 0) * 21600 / 100000);
			// 折り曲げの位置は .xls と同じく左上からにする
			return shapeType == (int)ST_ShapeType.foldedCorner && index == 0 ? 21600 - value : value;
		}

		private void ReadXlsxLine(CT_LineProperties ln, CT_ShapeStyle style, ShapeLine line)
		{
			// A missing or zero width defaults to 9525 EMU, which is one pixel. The width is set
			// even when the line has no fill.
			line.width = ln != null && ln.w > 0 ? ln.w : 9525;
			if (ln != null && ln.noFill != null)
			{
				return;
			}
			if (ln != null && ln.solidFill != null)
			{
				line.foreColor = ToColor(ln.solidFill.srgbClr, ln.solidFill.schemeClr, ln.solidFill.sysClr);
			}
			else if (style != null && style.lnRef != null && style.lnRef.idx > 0)
			{
				line.foreColor = ToColor(style.lnRef.srgbClr, style.lnRef.schemeClr, style.lnRef.sysClr);
			}
			// With no explicit or theme colour, the style and arrows are left unset.
			if (line.foreColor.IsEmpty)
			{
				return;
			}
			// Without a preset dash the dash code is 1. Compound values above single go into bits
			// 4 and up; single or missing gives 0x10.
			line.style = (ln != null && ln.prstDash != null ? xlsxDashes[(int)ln.prstDash.val] : 1u)
				| (ln != null && ln.cmpd > ST_CompoundLine.sng ? (uint)ln.cmpd << 4 : 0x10u);
			if (ln != null && ln.headEnd != null)
			{
				line.arrowStyleS = (byte)ln.headEnd.type;
				line.arrowSizeS = ArrowSize((int)ln.headEnd.len, (int)ln.headEnd.w);
			}
			if (ln != null && ln.tailEnd != null)
			{
				line.arrowStyleE = (byte)ln.tailEnd.type;
				line.arrowSizeE = ArrowSize((int)ln.tailEnd.len, (int)ln.tailEnd.w);
			}
		}

		/// <summary>
		/// 矢印のサイズ（長さを 0xC0、幅を 0x30 のビット、0 小 1 中 2 大）です。
		/// NPOI は省略された w、len を sm と読むので、Excel の既定の med にします。
		/// </summary>
		private static byte ArrowSize(int length, int width)
		{
			// Values below 1 become 1, so sm and omitted sizes both map to 1. Example: length med
			// (1) and width lg (2) give 0x40 | 0x20 = 0x60.
			return (byte)((Math.Max(length, 1) << 6) | (Math.Max(width, 1) << 4));
		}

		private void ReadXlsxFill(CT_ShapeProperties spPr, CT_ShapeStyle style, ShapeFill fill)
		{
			// Fills are checked in this order: solid, gradient, pattern, then the theme fill
			// reference. The first match wins, and NoFill remains when none applies.
			fill.style = NoFill;
			if (spPr.solidFill != null)
			{
				fill.style = 0;
				fill.foreColor = ToColor(spPr.solidFill.srgbClr, spPr.solidFill.schemeClr, spPr.solidFill.sysClr);
			}
			else if (spPr.gradFill != null && spPr.gradFill.gsLst != null && spPr.gradFill.gsLst.gs != null && spPr.gradFill.gsLst.gs.Count > 0)
			{
				List<CT_GradientStop> stops = spPr.gradFill.gsLst.gs;
				int last = stops.Count - 1;
				fill.foreColor = ToColor(stops[0].srgbClr, stops[0].schemeClr, stops[0].sysClr);
				fill.backColor = ToColor(stops[last].srgbClr, stops[last].schemeClr, stops[last].sysClr);
				int angle = spPr.gradFill.lin != null ? spPr.gradFill.lin.ang / 60000 : 0;
				// Only the first and last stops are read. A path gradient uses type 6 and a linear
				// one type 4, with the second colour at the end (focus 100).
				fill.style = Gradient(spPr.gradFill.path != null ? 6 : 4, angle, 100);
				// 両端が同じ色の 3 色は中央に 2 色目
				if (stops.Count == 3 && fill.foreColor == fill.backColor)
				{
					fill.backColor = ToColor(stops[1].srgbClr, stops[1].schemeClr, stops[1].sysClr);
					fill.style = Gradient(4, angle, 50);
				}
			}
			else if (spPr.pattFill != null)
			{
				// The pattern number is its position in patterns plus one, shifted into bits 8 and
				// up. An unknown preset gives 0, the solid style.
				fill.style = (uint)(Array.IndexOf(patterns, spPr.pattFill.prst.ToString()) + 1) << 8;
				fill.foreColor = spPr.pattFill.fgClr == null ? Color.Black : ToColor(spPr.pattFill.fgClr.srgbClr, spPr.pattFill.fgClr.schemeClr, spPr.pattFill.fgClr.sysClr);
				fill.backColor = spPr.pattFill.bgClr == null ? Color.White : ToColor(spPr.pattFill.bgClr.srgbClr, spPr.pattFill.bgClr.schemeClr, spPr.pattFill.bgClr.sysClr);
			}
			else if (spPr.noFill == null && spPr.blipFill == null && spPr.grpFill == null && style != null && style.fillRef != null && style.fillRef.idx > 0)
			{
				fill.style = 0;
				fill.foreColor = ToColor(style.fillRef.srgbClr, style.fillRef.schemeClr, style.fillRef.sysClr);
			}
			// A solid style without a colour falls back to NoFill.
			if (fill.style == 0 && fill.foreColor.IsEmpty)
			{
				fill.style = NoFill;
			}
		}

		/// <summary>
		/// .xlsx の色（RGB、テーマの色、システムの色）を返します。明るさなどの変換は読みません。
		/// </summary>
		private Color ToColor(CT_SRgbColor rgb, CT_SchemeColor scheme, CT_SystemColor system)
		{
			// An explicit RGB comes first, then the last colour of a system colour, then the theme
			// colour.
			byte[] value = rgb != null ? rgb.val : (system != null ? system.lastClr : null);
			if (value == null && scheme != null)
			{
				// bg1, tx1, bg2, tx2, accent1～6, hlink, folHlink, phClr, dk1, lt1, dk2, lt2 の順
				int[] slots = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, -1, 1, 0, 3, 2 };
				// slots maps the scheme colour order shown above onto theme indexes. phClr maps to
				// -1 and gives Color.Empty.
				int slot = slots[(int)scheme.val];
				if (slot < 0)
				{
					return Color.Empty;
				}
				ThemesTable theme = ((XSSFWorkbook)workbook).GetTheme();
				XSSFColor color = theme != null ? theme.GetThemeColor(slot) : null;
				value = color != null ? color.RGB : null;
				if (value == null)
				{
					// The fallback table has no alpha byte, so the colour is rebuilt with alpha
					// 255.
					return Color.FromArgb(255, Color.FromArgb(themeColors[slot]));
				}
			}
			if (value == null || value.Length < 3)
			{
				return Color.Empty;
			}
			int n = value.Length;
			// Only the last three bytes are read as red, green and blue, so a four-byte value
			// drops its first byte.
			return Color.FromArgb(value[n - 3], value[n - 2], value[n - 1]);
		}

		/// <summary>
		/// 図形の文字（段落、区間、配置、余白）を格納領域に書き込みます。
		/// </summary>
		private void ReadXlsxText(XSSFSimpleShape shape, CT_ShapeStyle style, ViewData vd, ShapeInfo info)
		{
			// Runs without their own colour use the style's font colour, and black if that is also
			// empty.
			Color defColor = style != null && style.fontRef != null ? ToColor(style.fontRef.srgbClr, style.fontRef.schemeClr, style.fontRef.sysClr) : Color.Empty;
			List<TextInfo> runs = new List<TextInfo>();
			List<XSSFTextParagraph> paragraphs = shape.TextParagraphs;
			for (int p = 0; p < paragraphs.Count; p++)
			{
				foreach (XSSFTextRun run in paragraphs[p].TextRuns)
				{
					CT_TextCharacterProperties rPr = run.GetXmlObject() != null ? run.GetXmlObject().rPr : null;
					TextInfo text = new TextInfo();
					text.text = run.Text;
					text.fontName = vd.defFontName;
					text.fontPoint = 11;
					Color color = defColor;
					if (rPr != null)
					{
						string face = rPr.latin != null ? rPr.latin.typeface : (rPr.ea != null ? rPr.ea.typeface : null);
						// Typefaces starting with "+" refer to theme fonts and keep the view's
						// default font name.
						text.fontName = string.IsNullOrEmpty(face) || face.StartsWith("+") ? text.fontName : face;
						text.fontPoint = rPr.sz > 0 ? rPr.sz / 100.0 : text.fontPoint;
						// sz is in hundredths of a point. The style bits are 1 for bold, 2 for
						// italic and 4 for strike.
						text.fontStyle = (rPr.b ? 1 : 0) | (rPr.i ? 2 : 0) | (rPr.strike != ST_TextStrikeType.noStrike ? 4 : 0);
						text.fontULine = rPr.u == ST_TextUnderlineType.none ? 0 : (rPr.u == ST_TextUnderlineType.dbl ? 2 : 1);
						if (rPr.solidFill != null)
						{
							color = ToColor(rPr.solidFill.srgbClr, rPr.solidFill.schemeClr, rPr.solidFill.sysClr);
						}
					}
					color = color.IsEmpty ? Color.Black : color;
					// The colour is packed as BGR in the int, with red in the low byte.
					text.fontColor = color.R | (color.G << 8) | (color.B << 16);
					text.textColor = color;
					runs.Add(text);
				}
				if (p + 1 < paragraphs.Count && runs.Count > 0)
				{
					// A line break is appended to the last run added so far, which may belong to
					// an earlier paragraph if this one had no runs.
					runs[runs.Count - 1].text += "\n";
				}
			}
			if (runs.Count == 0 || string.IsNullOrEmpty(shape.Text))
			{
				return;
			}
			int[] aligns = { 1, 1, 2, 3, 5, 5, 7, 7 };
			info.shapeText.alcH = aligns[(int)paragraphs[0].TextAlign];
			info.shapeText.alcV = Math.Max((int)shape.VerticalAlignment, 0);
			int[] orientations = { 0, 0, 3, 2, 1 };
			info.shapeText.alcO97 = orientations[(int)shape.TextDirection];
			// Insets in points are multiplied by 254/72. Example: 7.2 pt gives 25, the same value
			// the .xls path gets from its default 91440 / 3600.
			info.shapeText.margin = new Rectangle((int)(shape.LeftInset * 254 / 72), (int)(shape.TopInset * 254 / 72),
				(int)(shape.RightInset * 254 / 72), (int)(shape.BottomInset * 254 / 72));
			// The runs are stored by WriteTextInfo, and its result is kept as the text position.
			info.shapeText.pos = WriteTextInfo(runs);
		}
		#endregion

		#region .xls
		/// <summary>
		/// シートの描画レコードを読み、図形の番号ごとのプロパティを返します（描画のないシートは空です）。
		/// </summary>
		private static Dictionary<int, EscherOptRecord> ReadOptions(HSSFSheet sheet)
		{
			// A sheet without drawing records returns an empty dictionary; ReadShapes then reads
			// no .xls shapes.
			Dictionary<int, EscherOptRecord> options = new Dictionary<int, EscherOptRecord>();
			EscherAggregate aggregate = sheet.DrawingEscherAggregate;
			if (aggregate != null)
			{
				FindOptions(aggregate.EscherRecords, options);
			}
			return options;
		}

		/// <summary>
		/// シートの描画レコードから、図形の番号ごとのプロパティを集めます。
		/// </summary>
		private static void FindOptions(IList<EscherRecord> records, Dictionary<int, EscherOptRecord> options)
		{
			foreach (EscherRecord record in records)
			{
				EscherContainerRecord container = record as EscherContainerRecord;
				if (container == null)
				{
					continue;
				}
				// Only containers holding both a shape record and an option record are stored. A
				// later container with the same ShapeId replaces the earlier one.
				EscherSpRecord sp = container.GetChildById(EscherSpRecord.RECORD_ID) as EscherSpRecord;
				EscherOptRecord opt = container.GetChildById(EscherOptRecord.RECORD_ID) as EscherOptRecord;
				if (sp != null && opt != null)
				{
					options[sp.ShapeId] = opt;
				}
				// Recursion into child records reaches shapes nested in groups and in the sheet's
				// container tree.
				FindOptions(container.ChildRecords, options);
			}
		}

		/// <summary>
		/// .xls の図形を読みます。コメント、オートフィルターのボタン、グループ、多角形は null です。
		/// </summary>
		private ShapeInfo ReadXlsShape(HSSFShape shape, EscherOptRecord opt)
		{
			HSSFClientAnchor anchor = shape.Anchor as HSSFClientAnchor;
			HSSFSimpleShape simple = shape as HSSFSimpleShape;
			// Comments, combo boxes and polygons, as well as shapes without a client anchor or
			// that are not simple shapes, return null.
			if (anchor == null || simple == null || shape is HSSFComment || shape is HSSFCombobox || shape is HSSFPolygon)
			{
				return null;
			}
			ShapeInfo info = new ShapeInfo();
			// The type is encoded as spt << 4 | 2, the same key that xlsAdjusts uses.
			info.shapeType = (simple.ShapeType << 4) | 2;
			info.angle = shape.RotationDegree;
			info.flipH = shape.IsFlipHorizontal;
			info.flipV = shape.IsFlipVertical;
			info.rect = new Rectangle(anchor.Col1, anchor.Row1, anchor.Col2, anchor.Row2);
			info.rectRelative = new Rectangle(anchor.Dx1, anchor.Dy1, anchor.Dx2, anchor.Dy2);
			// 終点がセルの左上ちょうどのときは前のセルの右下にする（次のセルを使用範囲に入れない）
			if (anchor.Dx2 == 0 && anchor.Col2 > anchor.Col1)
			{
				// Example: Col1 2, Col2 5 and Dx2 0 become end column 4 with offset 1024, the full
				// width of that column.
				info.rect.Width--;
				info.rectRelative.Width = 1024;
			}
			if (anchor.Dy2 == 0 && anchor.Row2 > anchor.Row1)
			{
				info.rect.Height--;
				info.rectRelative.Height = 255;
			}
			// 線は始点から終点へ描かれるので、反転は位置の入れ替えで表す
			if (info.flipH)
			{
				// A horizontal flip swaps the start and end columns and their offsets; a vertical
				// flip swaps the rows in the same way.
				info.rect = new Rectangle(info.rect.Width, info.rect.Y, info.rect.X, info.rect.Height);
				info.rectRelative = new Rectangle(info.rectRelative.Width, info.rectRelative.Y, info.rectRelative.X, info.rectRelative.Height);
			}
			if (info.flipV)
			{
				info.rect = new Rectangle(info.rect.X, info.rect.Height, info.rect.Width, info.rect.Y);
				info.rectRelative = new Rectangle(info.rectRelative.X, info.rectRelative.Height, info.rectRelative.Width, info.rectRelative.Y);
			}
			HSSFPicture picture = shape as HSSFPicture;
			if (picture != null)
			{
				return ReadPicture(picture, shape is HSSFObjectData, info) ? info : null;
			}
			info.yellowPoint1 = Property(opt, EscherProperties.GEOMETRY__ADJUSTVALUE, -1);
			for (int i = 0; info.yellowPoint1 < 0 && i < xlsAdjusts.Length; i += 2)
			{
				// Non-matching entries set -1, so the loop keeps going until an entry matches. If
				// none matches, the value is raised to 0.
				info.yellowPoint1 = xlsAdjusts[i] == info.shapeType ? xlsAdjusts[i + 1] : -1;
			}
			info.yellowPoint1 = Math.Max(info.yellowPoint1, 0);
			info.yellowPoint2 = Property(opt, EscherProperties.GEOMETRY__ADJUST2VALUE, 0);

			ShapeLine line = info.shapeLine;
			line.width = Property(opt, EscherProperties.LINESTYLE__LINEWIDTH, 9525);
			int flags = Property(opt, EscherProperties.LINESTYLE__NOLINEDRAWDASH, 0x80008);
			// The default 0x80008 has both bits set. The line is skipped only when the record sets
			// bit 0x80000 and clears bit 8.
			if ((flags & 0x80000) == 0 || (flags & 8) != 0)
			{
				int compound = Property(opt, EscherProperties.LINESTYLE__LINESTYLE, 0);
				// The dash index is capped at 10 to stay inside xlsDashes. The compound style plus
				// one goes into bits 4 and up, so 0 gives 0x10, as in the .xlsx path.
				line.style = xlsDashes[Math.Min(Property(opt, EscherProperties.LINESTYLE__LINEDASHING, 0), 10)] | (uint)((compound + 1) << 4);
				line.foreColor = EscherColor(Property(opt, EscherProperties.LINESTYLE__COLOR, 0));
				line.arrowStyleS = (byte)Property(opt, EscherProperties.LINESTYLE__LINESTARTARROWHEAD, 0);
				line.arrowStyleE = (byte)Property(opt, EscherProperties.LINESTYLE__LINEENDARROWHEAD, 0);
				// The arrow size uses the same bit layout as ArrowSize: length in bits 6 and 7,
				// width in bits 4 and 5.
				line.arrowSizeS = (byte)((Property(opt, EscherProperties.LINESTYLE__LINESTARTARROWLENGTH, 1) << 6) | (Property(opt, EscherProperties.LINESTYLE__LINESTARTARROWWIDTH, 1) << 4));
				line.arrowSizeE = (byte)((Property(opt, EscherProperties.LINESTYLE__LINEENDARROWLength, 1) << 6) | (Property(opt, EscherProperties.LINESTYLE__LINEENDARROWWIDTH, 1) << 4));
			}

			ShapeFill fill = info.shapeFill;
			fill.style = NoFill;
			flags = Property(opt, EscherProperties.FILL__NOFILLHITTEST, 0x100010);
			// Fill uses the same scheme as the line, with 0x100000 and 0x10. Both default colours
			// are white.
			if ((flags & 0x100000) == 0 || (flags & 0x10) != 0)
			{
				int type = Property(opt, EscherProperties.FILL__FILLTYPE, 0);
				fill.foreColor = EscherColor(Property(opt, EscherProperties.FILL__FILLCOLOR, 0xFFFFFF));
				fill.backColor = EscherColor(Property(opt, EscherProperties.FILL__FILLBACKCOLOR, 0xFFFFFF));
				// 角度は下から上が 0 度で反時計回り、.xlsx の角度（左から右が 0 度で時計回り）にする
				int angle = 270 - (Property(opt, EscherProperties.FILL__ANGLE, 0) >> 16);
				// Types 4 to 7 become gradients; any other type is treated as solid (style 0).
				fill.style = type >= 4 && type <= 7 ? Gradient(type, angle, Property(opt, EscherProperties.FILL__FOCUS, 0)) : 0;
			}

			string text = simple.String != null ? simple.String.String : null;
			if (!string.IsNullOrEmpty(text))
			{
				HSSFTextbox textbox = shape as HSSFTextbox;
				info.shapeText.alcH = textbox != null ? (int)textbox.HorizontalAlignment : 1;
				// An alignment value of 4 is turned into Halign.hlcJustify. Shapes that are not
				// text boxes use 1 for horizontal and 0 for vertical.
				info.shapeText.alcH = info.shapeText.alcH == 4 ? (int)Halign.hlcJustify : info.shapeText.alcH;
				info.shapeText.alcV = textbox != null ? (int)textbox.VerticalAlignment - 1 : 0;
				info.shapeText.margin = new Rectangle(Property(opt, EscherProperties.TEXT__TEXTLEFT, 91440) / 3600,
					Property(opt, EscherProperties.TEXT__TEXTTOP, 45720) / 3600,
					Property(opt, EscherProperties.TEXT__TEXTRIGHT, 91440) / 3600,
					Property(opt, EscherProperties.TEXT__TEXTBOTTOM, 45720) / 3600);
				// The runs are built from the rich text with the workbook's first font as the
				// base.
				info.shapeText.pos = WriteTextInfo(MakeRuns(text, simple.String, workbook.GetFontAt(0), false));
			}
			return info;
		}

		private static int Property(EscherOptRecord opt, short id, int defaultValue)
		{
			// A missing property, or one that is not a simple property, returns the default.
			EscherSimpleProperty property = opt.Lookup(id) as EscherSimpleProperty;
			return property != null ? property.PropertyValue : defaultValue;
		}

		/// <summary>
		/// .xls の色（0x08 で始まるものはパレット番号、ほかは BGR）を返します。
		/// </summary>
		private Color EscherColor(int value)
		{
			// Values with bit 0x08000000 set use the low byte as a palette index; all others are
			// BGR.
			if ((value & 0x08000000) != 0)
			{
				return GetPalette(value & 0xFF);
			}
			return FromBgr(value);
		}
		#endregion

		/// <summary>
		/// 画像のデータと種類を読みます。GDI+ が読めない画像は false です。
		/// </summary>
		private static bool ReadPicture(IPicture picture, bool isOle, ShapeInfo info)
		{
			IPictureData data;
			try
			{
				data = picture.PictureData;
				// The image is decoded only as a test and then disposed. Any failure, including
				// reading the data, returns false.
				using (MemoryStream stream = new MemoryStream(data.Data))
				using (Image image = Image.FromStream(stream))
				{
				}
			}
			catch
			{
				return false;
			}
			info.shapeType = PictureFrame;
			info.shapeFill.style = NoFill;
			bool isMetafile = data.PictureType == PictureType.EMF || data.PictureType == PictureType.WMF;
			// An OLE object with an EMF image stores it only as oleImage and leaves image unset.
			if (isOle && data.PictureType == PictureType.EMF)
			{
				info.shapeObject.oleImage = data.Data;
				return true;
			}
			info.image = data.Data;
			info.imageType = isMetafile ? typeof(Metafile) : typeof(Bitmap);
			return true;
		}

		/// <summary>
		/// グラデーションの塗りつぶしの形式を返します（Draw.PolygonEx、Gradation の形式）。
		/// </summary>
		/// <param name="type">4, 7 は線形、5 は角から、6 は中央からです（.xls の塗りつぶしの種類）。</param>
		/// <param name="angle">線形の角度（左から右が 0 度、時計回り）です。</param>
		/// <param name="focus">2 色目の位置（100 は終点、0 は始点、50 は中央、-50 は両端）です。</param>
		private static uint Gradient(int type, int angle, int focus)
		{
			// The angle is normalised to 0–359, and the +22 rounds it to the nearest multiple of
			// 45. Example: 90 gives (90 + 360 + 22) / 45 = 10, then 10 % 8 = 2, which is
			// Horizontal. An angle of 270 gives octant 6, also Horizontal, with the direction
			// reversed.
			int octant = ((angle % 360 + 360 + 22) / 45) % 8;
			GradationType direction = type == 5 ? GradationType.HideHorizontal : (type == 6 ? GradationType.HideVertical : directions[octant % 4]);
			// The gradient runs backwards when exactly one of these holds: the angle is in the
			// lower four octants, or the focus lies strictly between -50 and 50.
			bool reversed = (octant >= 4) != (focus > -50 && focus < 50);
			GradationType variant = reversed ? GradationType.BottomRightCorner : GradationType.UpperleftCorner;
			// Corner and centre gradients always use UpperleftCorner. A focus of exactly 50 or -50
			// gives the Edge or Middle variant.
			if (type == 5 || type == 6)
			{
				variant = GradationType.UpperleftCorner;
			}
			else if (focus == 50 || focus == -50)
			{
				variant = focus == 50 ? GradationType.Edge : GradationType.Middle;
			}
			return 4u | 0x10u | (uint)direction | (uint)variant;
		}
	}
}
