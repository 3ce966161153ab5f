/*
 * Renders spreadsheet cell content onto a ViewGraphics surface: border lines, fill patterns and
 * hatches, rich text in horizontal, slanted, rotated or stacked vertical layout, patterned and
 * compound polylines, and polygons with bitmap, texture, gradient or hatch fills, plus geometry
 * helpers for arcs and rounded rectangles. Callers set Document, ViewGraphics, SetDpi,
 * SetDefaultFont and the zoom values before drawing, because the size conversions read dpiX, dpiY,
 * zoom and pageZoom and index colours come from the document palette. Rectangles here keep right
 * and bottom edges in Width and Height, so extents are Width - X and Height - Y. LineOut and
 * PatternOut funnel into LineOut2, TextOut hands stacked text to TextOutR, and PolylineEx recurses
 * to split styled lines into simple dashed strokes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xls.Properties;

namespace JalvoRia.ExcelCreator.Xls {

	/// <summary>
	/// Holds the device and zoom state that every drawing method reads; one instance is reused
	/// across calls, and text methods rebuild fonts from each TextInfo run, falling back to the
	/// values stored by SetDefaultFont whenever a run leaves a field zero or empty.
	/// </summary>
	public class Draw {
		/// <summary>
		/// Capacity of TextOut's per-line work arrays: at most this many lines, and with isComp
		/// this many glyph slots per line.
		/// </summary>
		private const int DRAW_TEXT_SIZE = 1024;

		/// <summary>
		/// Bit flags used in TextInfo.fontStyle and the default style; super and sub shrink glyphs
		/// to two thirds of the point size and enlarge the line box to make room for the shift.
		/// </summary>
		private const int FONT_BOLD = 1;
		private const int FONT_ITALIC = 2;
		private const int FONT_STRIKE = 4;
		private const int FONT_SUPER = 8;
		private const int FONT_SUB = 16;

		/// <summary>
		/// Line tables for LineOut2: element 0 holds flags (bit 1 draws a double line, bit 2
		/// offsets the stroke in the alternate direction), element 1 the stroke width, and from
		/// element 2 alternating dash and gap lengths ending with 0 to repeat, or -1 for an
		/// unbroken stroke. Widths and lengths are scaled by dpiX * zoom / 96 / 600, so 16 units at
		/// 600 dpi and zoom 100 give 16 px.
		/// </summary>
		private static int[] lineSlender = {
		0,-1,-1
	};
		private static int[] lineThick = {
		0,16,-1
	};
		private static int[] lineBroken = {
		0,7,24,8,0
	};
		private static int[] lineDot = {
		0,7,8,8,0
	};
		private static int[] lineThick2 = {
		0,24,-1
	};
		/// <summary>
		/// Flag 1 makes LineOut2 draw two parallel strokes of width 6 instead of one.
		/// </summary>
		private static int[] lineDouble = {
		1,6,-1
	};
		private static int[] lineNormal = {
		0,7,-1
	};
		private static int[] lineMidBroken = {
		0,16,72,24,0
	};
		private static int[] lineSlnChain1 = {
		0,8,24,24,72,24,0
	};
		private static int[] lineMidChain1 = {
		0,16,24,24,72,24,0
	};
		private static int[] lineSlnChain2 = {
		0,8,24,24,24,24,72,24,0
	};
		private static int[] lineMidChain2 = {
		0,16,24,24,24,24,72,24,0
	};
		/// <summary>
		/// Flag 2 makes LineOut2 offset the stroke using its alternate direction value rad270.
		/// </summary>
		private static int[] lineMidChains = {
		2,20,24,24,72,24,0
	};

		/// <summary>
		/// Solid hatch strokes for PatternOut: patterns 7 and 8 end up with line2, 11 and 12 with
		/// line3, 13 and 14 with line4.
		/// </summary>
		private static int[] line1 = {
		0,6,-1
	};
		private static int[] line2 = {
		0,3,-1
	};
		private static int[] line3 = {
		0,2,-1
	};
		private static int[] line4 = {
		0,1,-1
	};

		/// <summary>
		/// Supplies palette colours whenever a colour is an index (EXCEL97 files, run fontColor,
		/// code 11 in text); it has to be set before drawing anything that resolves an index.
		/// </summary>
		private Document document = null;
		private DrawShape drawShape;
		private int dpiX;
		private int dpiY;
		/// <summary>
		/// zoom is a percentage with 100 as actual size; pageZoom and dblPageZoom hold the page
		/// scale with 96 as the neutral value, so zoom * 96 / pageZoom is the effective zoom
		/// percentage used by PatternOut, PolylineEx and the pattern helpers.
		/// </summary>
		private int zoom;
		private int pageZoom;
		private double dblPageZoom;
		private ViewGraphics graphics;
		private bool display;
		/// <summary>
		/// When set, LineOut2 forces the slender line table, PolylineEx skips its bitmap overlay
		/// and PolygonEx skips pattern, gradient and hatch fills.
		/// </summary>
		private bool noDraw;
		private bool metaOut;

		/// <summary>
		/// Default font values used when a TextInfo run leaves the matching field zero or empty;
		/// fontStyle combines the FONT_ flags and fontULine 2 requests a double underline.
		/// </summary>
		private string fontName;
		private double fontPoint;
		private int fontStyle;
		private int fontULine;
		/// <summary>
		/// Added to text positions drawn under a rotation, after being rotated by the negative
		/// drawing angle, so rotated and unrotated text share the same displacement.
		/// </summary>
		private Point offset;
		private int charWidth;
		/// <summary>
		/// Decides how colour ints are read: for EXCEL97 they are palette indexes resolved through
		/// document, otherwise packed RGB with red in the low byte.
		/// </summary>
		private ExcelFileType excelFileType = ExcelFileType.EXCEL97;
		
		/// <summary>
		/// Approximation of pi; angles in degrees are converted with degrees * 2 * dblPai / 360,
		/// and 180 * dblPai / 360 is the quarter turn used throughout.
		/// </summary>
		private readonly double dblPai = 3.141592654;

		/// <summary>
		/// Defaults give zoom 100 and page zoom 96, so the effective zoom zoom * 96 / pageZoom
		/// evaluates to 100 until the caller changes either value.
		/// </summary>
		public Draw() {
			this.display = false;
			this.noDraw = false;
			this.metaOut = false;
			this.zoom = 100;
			this.pageZoom = 96;
			this.dblPageZoom = 96.0;
			this.drawShape = new DrawShape(this);
			this.offset = new Point(0, 0);
		}
		public Document Document {
			set {
				document = value;
			}
		}
		public ViewGraphics ViewGraphics {
			set {
				graphics = value;
			}
			get {
				return graphics;
			}
		}
		public Point Offset {
			get {
				return offset;
			}
			set {
				offset = value;
			}
		}
		public int Zoom {
			set {
				zoom = value;
			}
		}
		/// <summary>
		/// Stores both a truncated int, used in integer size formulas, and the exact double, which
		/// TextOut uses for its zoom percentage.
		/// </summary>
		public double PageZoom {
			set {
				pageZoom = (int)value;
				dblPageZoom = value;
			}
		}
		public bool Display {
			set {
				display = value;
			}
		}
		public bool NoDraw {
			set {
				noDraw = value;
			}
		}
		public bool MetaOut {
			set {
				metaOut = value;
			}
		}
		public int CharWidth {
			get {
				return charWidth;
			}
		}

		public ExcelFileType ExcelFileType {
			get {
				return excelFileType;
			}
			set {
				excelFileType = value;
			}
		}

		/// <summary>
		/// Device resolution used to turn points and pattern units into pixels; TextOut's
		/// single-string fast path also needs cxDpi equal to cyDpi.
		/// </summary>
		public void SetDpi(int cxDpi, int cyDpi) {
			dpiX = cxDpi;
			dpiY = cyDpi;
		}

		/// <summary>
		/// Fallback font for text runs; width is kept only to be read back through CharWidth.
		/// </summary>
		public void SetDefaultFont(string fontname, double fontpoint, int fontstyle, int underline, int width) {
			fontName = fontname;
			fontPoint = fontpoint;
			fontStyle = fontstyle;
			fontULine = underline;
			charWidth = width;
		}

		/// <summary>
		/// Fills rc (right and bottom in Width and Height). With flg set, the brush from GetPattern
		/// fills the whole area; otherwise only hatch patterns 7, 8 and 10 to 16 draw anything, as
		/// lines through LineOut2 in forecolor. Pattern 0 gives a null brush and returns before
		/// drawing, even when flg is false.
		/// </summary>
		public void PatternOut(Rectangle rc, short pattern, int forecolor, int backcolor, bool flg) {
			Brush brush = GetPattern(pattern, forecolor, backcolor);
			if (brush == null) {
				return;
			}

			if (flg) {
				graphics.FillRectangle(brush, rc.X, rc.Y, rc.Width - rc.X, rc.Height - rc.Y);
				return;
			}

			// Effective zoom percentage; zoom 100 with pageZoom 96 gives 100.
			int zm = (zoom * 96) / pageZoom;
			int left;
			int top;
			int pt;

			int[] line;
			switch (pattern) {
				// Pattern 11: horizontal hatch lines with a pitch of 16 units at 600 dpi, at least
				// 2 px. For dpiY 600 and zm 100 the pitch is 16*600*100/100/600 = 16 px; for dpiY
				// 96 it is 1536/600 = 2 px.
				case 11:
					line = line1;
					if (pattern == 11) {
						line = line3;
					}
					pt = 16 * dpiY * zm / 100 / 600;
					if (pt < 2) {
						pt = 2;
					}
					// Rounds the first line up to a multiple of the pitch so stripes in
					// neighbouring cells share one grid: Top 5 with pitch 16 starts at 16.
					top = (rc.Top + pt -1) / pt * pt;
					for ( ; top < rc.Height; top += pt) {
						LineOut2(rc.Left, top, rc.Width, top, forecolor, line, false);
					}
					break;
				// Pattern 12: vertical counterpart of 11, with the pitch from dpiX and the first
				// line at the next multiple of pt at or after Left.
				case 12:
					line = line1;
					if (pattern == 12) {
						line = line3;
					}
					pt = 16 * dpiX * zm / 100 / 600;
					if (pt < 2) {
						pt = 2;
					}
					left = (rc.Left + pt -1) / pt * pt;
					for ( ; left < rc.Width; left += pt) {
						LineOut2(left, rc.Top, left, rc.Height, forecolor, line, false);
					}
					break;
				// Patterns 7 and 13: 45-degree lines running down and to the right, drawn in two
				// sweeps, first from points on the left edge and then from points on the top edge,
				// each cut where it would leave the rectangle; 13 uses the thinner line4.
				case 7:
				case 13:
					line = line2;
					if (pattern == 13) {
						line = line4;
					}
					// Pitch of 15 units per 600 dpi passed through Tools.Round5, never below 3 px
					// so lines stay apart.
					pt = Tools.Round5(15 * dpiX * zm / 100, 600.0);
					if (pt < 3) {
						pt = 3;
					}
					// Start row on the pitch grid shifted by Left modulo the pitch, so the
					// diagonal phase depends on both coordinates and continues across adjacent
					// cells; a start above Top moves down one pitch.
					top = rc.Top / pt * pt + (rc.Left % pt);
					if (top < rc.Top) {
						top += pt;
					}
					for (; top < rc.Height; top += pt) {
						int iHeight = rc.Height;
						// End x of a slope-one line from (Left, top) to the bottom edge; if that
						// lies beyond the right edge the end is pulled back onto it and the end y
						// is raised by the overshoot.
						left = rc.Left + rc.Height - top;
						if (left > rc.Width) {
							iHeight = rc.Height - (left - rc.Width);
							left = rc.Width;
						}
						LineOut2(rc.Left, top, left, iHeight, forecolor, line, false);
					}
					left = rc.Left / pt * pt + (rc.Top % pt);
					if (left < rc.Left) {
						left += pt;
					}
					for (; left < rc.Width; left += pt) {
						int iWidth = rc.Width;
						// Same clipping for lines starting on the top edge: the end y of a
						// slope-one line to the right edge, pulled back to the bottom edge with
						// the end x reduced when it would pass below.
						top = rc.Top + rc.Width - left;
						if (top > rc.Height) {
							iWidth = rc.Width - (top - rc.Height);
							top = rc.Height;
						}
						LineOut2(left, rc.Top, iWidth, top, forecolor, line, false);
					}
					break;
				// Patterns 8 and 14: 45-degree lines running up and to the right, swept first
				// upward from the left edge and then rightward along the bottom edge; 14 uses
				// line4.
				case 8:
				case 14:
					line = line2;
					if (pattern == 14) {
						line = line4;
					}
					pt = Tools.Round5(15 * dpiX * zm / 100, 600.0);
					if (pt < 3) {
						pt = 3;
					}
					// Start near the bottom on a grid shifted by pt - 1 minus Left modulo pt,
					// stepping back one pitch when that lands below the bottom edge, so this
					// direction also lines up across cells.
					top = rc.Height / pt * pt + (pt - 1 - rc.Left % pt);
					if (top > rc.Height) {
						top -= pt;
					}
					for (; top > rc.Top; top -= pt) {
						int iTop = rc.Top;
						left = rc.Left + (top - rc.Top);
						if (left > rc.Width) {
							iTop = rc.Top + (left - rc.Width);
							left = rc.Width;
						}
						LineOut2(rc.Left, top, left, iTop, forecolor, line, false);
					}
					left = rc.Left / pt * pt + (pt - 1 - rc.Height % pt);
					if (left < rc.Left) {
						left += pt;
					}
					for (; left < rc.Width; left += pt) {
						int iWidth = rc.Width;
						top = rc.Height - (rc.Width - left);
						if (top < rc.Top) {
							iWidth = rc.Width - (rc.Top - top);
							top = rc.Top;
						}
						LineOut2(left, rc.Height, iWidth, top, forecolor, line, false);
					}
					break;
				// Cross hatches draw two single hatches by recursion: 10 combines 7 and 8, 15
				// combines 11 and 12, 16 combines 13 and 14.
				case 10:
					PatternOut(rc, 7, forecolor, backcolor, flg);
					PatternOut(rc, 8, forecolor, backcolor, flg);
					break;
				case 15:
					PatternOut(rc, 11, forecolor, backcolor, flg);
					PatternOut(rc, 12, forecolor, backcolor, flg);
					break;
				case 16:
					PatternOut(rc, 13, forecolor, backcolor, flg);
					PatternOut(rc, 14, forecolor, backcolor, flg);
					break;
			}
		}

		/// <summary>
		/// Draws a filled disc of radius width at (x, y) as a polygon whose angular step grows with
		/// smaller radii: radius up to 4 uses 90 degrees (4 points), up to 40 uses 30 degrees (12
		/// points), above 80 uses 10 degrees (36 points). Each step divides 360, so vpts is filled
		/// exactly; radius below 2 draws a half-pixel rectangle instead.
		/// </summary>
		private void Circle(int x, int y, int width, Color color) {
			int n;
			int vcnt = 0;

			if (width < 2) {
				graphics.DrawRectangle(new Pen(color), x, y, 0.5f, 0.5f);
				return;
			}

			if (width <= 4) {
				n = 90;
			} else if (width <= 10) {
				n = 60;
			} else if (width <= 20) {
				n = 40;
			} else if (width <= 40) {
				n = 30;
			} else if (width <= 60) {
				n = 20;
			} else if (width <= 80) {
				n = 15;
			} else {
				n = 10;
			}

			Point[] vpts = new Point[360 / n];
			for (int i = 0; i < 360; i += n) {
				vpts[vcnt].X = (int)(Math.Cos(i * 2 * dblPai / 360) * width) + x;
				vpts[vcnt].Y = (int)(Math.Sin(i * 2 * dblPai / 360) * width) + y;
				vcnt++;
			}

			graphics.DrawPolygon(new Pen(color), vpts);
			graphics.FillPolygon(new SolidBrush(color), vpts);
		}

		/// <summary>
		/// Maps a BOR_ border style to its line table and draws through LineOut2 with flg true,
		/// which extends horizontal strokes by half their width at each end so corners of adjacent
		/// borders meet; unknown style codes draw nothing.
		/// </summary>
		public void LineOut(int sx, int sy, int ex, int ey, int style, int color) {
			switch (style) {
				case BOR_THIN:
					LineOut2(sx, sy, ex, ey, color, lineNormal, true);
					break;
				case BOR_THICK:
					LineOut2(sx, sy, ex, ey, color, lineThick, true);
					break;
				case BOR_BROKEN:
					LineOut2(sx, sy, ex, ey, color, lineBroken, true);
					break;
				case BOR_DOT:
					LineOut2(sx, sy, ex, ey, color, lineDot, true);
					break;
				case BOR_THICK2:
					LineOut2(sx, sy, ex, ey, color, lineThick2, true);
					break;
				case BOR_DOUBLE:
					LineOut2(sx, sy, ex, ey, color, lineDouble, true);
					break;
				case BOR_SLENDER:
					LineOut2(sx, sy, ex, ey, color, lineSlender, true);
					break;
				case BOR_MID_BROKEN:
					LineOut2(sx, sy, ex, ey, color, lineMidBroken, true);
					break;
				case BOR_SLN_CHAIN1:
					LineOut2(sx, sy, ex, ey, color, lineSlnChain1, true);
					break;
				case BOR_MID_CHAIN1:
					LineOut2(sx, sy, ex, ey, color, lineMidChain1, true);
					break;
				case BOR_SLN_CHAIN2:
					LineOut2(sx, sy, ex, ey, color, lineSlnChain2, true);
					break;
				case BOR_MID_CHAIN2:
					LineOut2(sx, sy, ex, ey, color, lineMidChain2, true);
					break;
				case BOR_MID_CHAINS:
					LineOut2(sx, sy, ex, ey, color, lineMidChains, true);
					break;
			}
		}

		#region TextOut
		/// <summary>
		/// Same as the full overload with isMetaDraw false, so the single-string fast path stays
		/// available.
		/// </summary>
		public void TextOut(TextInfo[] textInfo, int count, Rectangle org, Rectangle rc, int alcO97 , int alcV , int alcK , int alcH , int fSFit , int sIdnt, Rectangle clip, int angle, bool isComp)
		{
			TextOut(textInfo, count, org, rc, alcO97, alcV, alcK, alcH, fSFit, sIdnt, clip, angle, isComp, false);
		}

		/// <summary>
		/// Lays out and draws one cell's text, made of count TextInfo runs joined by separator code
		/// 12. After early exits and the hand-off of stacked text to TextOutR, a layout pass splits
		/// lines at newlines or, when wrapping or justifying, at the width limit; a metrics pass
		/// totals line widths, heights and justification gaps; optional shrink-to-fit scales
		/// everything; then lines are placed vertically and horizontally and drawn glyph by glyph,
		/// clipped to clip and rotated for slanted or angled text. org is the unclipped cell, rc
		/// the drawing box.
		/// </summary>
		public void TextOut(TextInfo[] textInfo, int count, Rectangle org, Rectangle rc, int alcO97, int alcV, int alcK, int alcH, int fSFit, int sIdnt, Rectangle clip, int angle, bool isComp, bool isMetaDraw)
		{
			// A clip with no width or height can show nothing.
			if (clip.X == clip.Width || clip.Y == clip.Height)
			{
				return;
			}
			// A lone run with null or empty text is skipped; later steps read textInfo[0].text[0],
			// so the first run has to be non-empty past this point.
			if (count == 0 || (count == 1 && (textInfo[0].text == null || textInfo[0].text.Length == 0)))
			{
				return;
			}

			int n;
			// A run starting with fill code 4 cancels stacked layout (255), so fill-to-width text
			// is always laid out horizontally.
			for (n = 0; n < count; n++)
			{
				if (textInfo[n].text.Length != 0 && textInfo[n].text[0] == 4 && alcO97 == 255)
				{
					alcO97 = 0;
				}
			}
			// alcO97 255 means stacked vertical text, handled entirely by TextOutR with angle 0.
			if (alcO97 == 255)
			{
				TextOutR(textInfo, count, org, rc, alcO97, alcV, alcK, alcH, fSFit, sIdnt, clip, 0);
				return;
			}

			// bOnly selects a fast path that draws each line with one DrawString call instead of
			// glyph by glyph. It needs plain, unrotated, unwrapped, unindented single-run text on
			// square pixels, and is cleared again for metafile drawing, variation-selector
			// sequences and control code 3.
			bool bOnly = false;
			if (alcO97 == 0 && angle == 0 && alcK == 0 && alcH <= (int)Halign.hlcRight && alcV <= (int)Valign.vlcBottom && fSFit == 0 && sIdnt == 0 && count == 1 && !isComp && dpiX == dpiY)
			{
				bOnly = true;
			}
			if (isMetaDraw)
			{
				bOnly = false;
			}

			// First run's font values, each falling back to the default when zero or empty.
			string fontname = (!string.IsNullOrEmpty(textInfo[0].fontName) ? textInfo[0].fontName : fontName);
			double dpointD = textInfo[0].fontPoint != 0 ? textInfo[0].fontPoint : fontPoint;
			int fontstyle = textInfo[0].fontStyle != 0 ? textInfo[0].fontStyle : fontStyle;
			int fontuline = textInfo[0].fontULine != 0 ? textInfo[0].fontULine : fontULine;
			// fontstrike holds the strike bit; on PDF it is forced to 0 so the font style carries
			// Strikeout, while elsewhere the font omits Strikeout and the strike line is drawn
			// with PolylineEx, so it never appears twice.
			int fontstrike = textInfo[0].fontStyle != 0 ? (textInfo[0].fontStyle & FONT_STRIKE) : (fontStyle & FONT_STRIKE);

			if (graphics.GraphicsMode == GraphicsMode.Pdf)
			{
				fontstrike = 0;
			}

			// Characters at or above 256 and backslash (92) count as wide; the flag passes 128
			// instead of 0 as the charset byte to GetFontObject and is tracked character by
			// character later.
			uint c = textInfo[0].text[0];
			bool isMbcs = (((c < 256) && (c != 92)) ? false : true);

			bool isInfo = false;
			// Slants become rotation angles: 1 to 90 turns into the negative value, 91 to 180 into
			// alcO97 - 90, so 45 gives -45 and 135 gives 45.
			if (alcO97 > 0 && alcO97 <= 90)
			{
				angle = -alcO97;
			}
			if (alcO97 > 90 && alcO97 <= 180)
			{
				angle = alcO97 - 90;
			}

			FontStyle fs = FontStyle.Regular;
			if ((fontstyle & FONT_BOLD) != 0)
			{
				fs |= FontStyle.Bold;
			}
			if ((fontstyle & FONT_ITALIC) != 0)
			{
				fs |= FontStyle.Italic;
			}
			if (((fontstyle & FONT_STRIKE) != 0) && fontstrike == 0)
			{
				fs |= FontStyle.Strikeout;
			}

			// Pixel size from points: dpiX * pageZoom / 100 in integer arithmetic, then times
			// points over 72. For 96 dpi, pageZoom 96 and 11 points: 9216 / 100 = 92, 92 * 11 / 72
			// = 14 px; sizes below 1 are raised to 1.
			int size = (int)(dpiX * pageZoom / 100 * dpointD / 72);
			Font font = GetFontObject(fontname, (size > 0 ? size : 1), fs,
				GraphicsUnit.Pixel, (isMbcs ? (byte)128 : (byte)0));

			// Ten digits measured together give itSize, the average digit width, which is reused
			// for every digit instead of measuring each one.
			RectangleF fp = graphics.MeasureCharacterRanges("0123456789", font);

			Size charSize = new Size((int)fp.Width / 10, (int)fp.X);
			int itSize = charSize.Width;
			int ti_cy = charSize.Height;

			// Per-line arrays indexed by line number: ofsLine start offset in text, colLine
			// character count, szDraw summed glyph width, hSpace and szMBC measured width and X
			// offset (first per run, later per line), lnSizeH line height, justCount justification
			// gaps, sUline 1 when a newline ended the line, sUlKana super/sub flags, ptPos each
			// glyph's size.
			int lnCount = 0;
			int[] ofsLine = new int[DRAW_TEXT_SIZE];
			int[] colLine = new int[DRAW_TEXT_SIZE];
			int[] justCount = new int[DRAW_TEXT_SIZE];
			int[] szDraw = new int[DRAW_TEXT_SIZE];
			int[] hSpace = new int[DRAW_TEXT_SIZE];
			int[] szMBC = new int[DRAW_TEXT_SIZE];
			int[] lnSizeH = new int[DRAW_TEXT_SIZE];
			int[] sUline = new int[DRAW_TEXT_SIZE];
			int[] sUlKana = new int[DRAW_TEXT_SIZE];
			Size[][] ptPos = new Size[DRAW_TEXT_SIZE][];

			Color color = Color.Black;

			UVSString text = new UVSString();
			UVSString drawtext = new UVSString();

			// cellWidth sums glyph widths over the whole text and is what fill code 4 subtracts
			// from the line width; itOut sums widths on the current line only and resets at each
			// break.
			int cellWidth = 0;
			int tSpase = 0;
			int nCount = 0;
			int spaceCount = 0;
			int sIdntWidth = 0;
			int keepMbcs = 0;
			int save_i = 0;
			int iStop = 0;
			bool bWait = true;
			bool ULinColor = false;
			bool bStop;
			int len;
			int numHyp = 0;
			// Effective zoom percentage combining zoom and page zoom through Tools.Round9; it
			// scales the cell width and the indent.
			int zm = Tools.Round9(zoom * 100, Tools.Round9(dblPageZoom * 100.0, 96.0));
			// Indent in pixels, one em of the first run's size per level: 11 pt, 96 dpi, zm 100
			// and sIdnt 2 give 11*96*100/100/72*2 = 29.
			if (sIdnt != 0)
			{
				sIdntWidth = (int)(dpointD * dpiX * zm / 100.0 / 72.0 * sIdnt);
			}
			int itOut = 0;
			// Usable line width from the original cell width less the indent; distributed
			// alignment removes the indent a second time because it applies on both sides.
			int clWidth = org.Width - org.X;
			clWidth = clWidth * zm / 100 - sIdntWidth;
			if (alcH == (int)Halign.hlcDistributed)
			{
				clWidth -= sIdntWidth;
			}
			int len2 = 0;
			int info = 0;

			// UVSStringを作成
			text.Value = textInfo[len2].text;
			// Variation-selector sequences cannot go through the single DrawString fast path.
			if (text.IsContainedUVS()) {
				bOnly = false;
			}
			// Runs are concatenated with code 12 between them; each 12 met later advances len2 to
			// the next run, keeping run index and text position in step.
			for (len2 = 1; len2 < count; len2++)
			{
				text += 12;
				text += textInfo[len2].text;
			}

			ofsLine[0] = 0;
			lnSizeH[0] = 0;
			colLine[0] = 0;
			sUline[0] = 0;
			// Run type 1 turns General alignment into Right; an explicit alignment is left as it
			// is.
			if (textInfo[0].type == 1)
			{
				alcH = alcH != (int)Halign.hlcGeneral ? alcH : (int)Halign.hlcRight;
			}

			double dpoint = dpointD;
			// Super- and subscript are set at two thirds of the point size.
			if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
			{
				dpoint = (dpoint * 2.0) / 3.0;
			}

			fs = FontStyle.Regular;
			if ((fontstyle & FONT_BOLD) != 0)
			{
				fs |= FontStyle.Bold;
			}
			if ((fontstyle & FONT_ITALIC) != 0)
			{
				fs |= FontStyle.Italic;
			}
			if (((fontstyle & FONT_STRIKE) != 0) && fontstrike == 0)
			{
				fs |= FontStyle.Strikeout;
			}

			// The font is rebuilt at zoom rather than pageZoom for layout; the first font was only
			// used to measure itSize.
			font.Dispose();
			size = (int)(dpiX * zoom / 100 * dpoint / 72);
			font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel,
				(isMbcs ? (byte)128 : (byte)0));

			// Measures each run as a whole with its own font, storing width and X offset in hSpace
			// and szMBC by run index; PDF surfaces take the width from GetTextSize instead.
			for (n = 0; n < count; n++)
			{
				string fn = (!string.IsNullOrEmpty(textInfo[n].fontName) ? textInfo[n].fontName : fontName);
				double dp = textInfo[n].fontPoint != 0 ? textInfo[n].fontPoint : fontPoint;
				int fst = textInfo[n].fontStyle != 0 ? textInfo[n].fontStyle : fontStyle;

				FontStyle runStyle = FontStyle.Regular;
				if ((fst & FONT_BOLD) != 0)
				{
					runStyle |= FontStyle.Bold;
				}
				if ((fst & FONT_ITALIC) != 0)
				{
					runStyle |= FontStyle.Italic;
				}
				if ((fst & FONT_STRIKE) != 0)
				{
					runStyle |= FontStyle.Strikeout;
				}

				if (((fst & FONT_SUPER) != 0) || ((fst & FONT_SUB) != 0))
				{
					dp = (dp * 2.0) / 3.0;
				}

				int runSize = (int)(dpiX * zoom / 100 * dp / 72);
				Font runFont = GetFontObject(fn, (runSize > 0 ? runSize : 1), runStyle, GraphicsUnit.Pixel,
					(isMbcs ? (byte)128 : (byte)0));

				fp = graphics.MeasureCharacterRanges(textInfo[n].text, runFont);
				hSpace[n] = (int)fp.Width;
				szMBC[n] = (int)fp.X;

				if (graphics.GraphicsMode == GraphicsMode.Pdf)
				{
					hSpace[n] = (int)graphics.GetTextSize(textInfo[n].text, runFont);
				}
			}

			// isInfo forces a font rebuild and digit re-measure at the first printable character
			// of the layout pass.
			isInfo = true;
			len2 = 0;
			info = 0;

			// Layout pass: records each glyph's size in ptPos and ends a line at a newline or,
			// when wrapping, at the last break candidate save_i. A break rewinds tSpase to that
			// candidate, so the characters after it are measured again on the new line.
			for (tSpase = 0; tSpase < text.Length; tSpase++)
			{
				// Each line's glyph row is allocated on first use: DRAW_TEXT_SIZE slots with
				// isComp, otherwise the whole text length.
				if (ptPos[lnCount] == null)
				{
					ptPos[lnCount] = new Size[isComp ? DRAW_TEXT_SIZE : text.Length];
				}

				c = text[tSpase];
				switch ((int)c)
				{
				// Codes 1, 2 and 13 take no width; code 3 also turns off the fast path.
				case 1:
				case 2:
				case 13:
					continue;
				case 3:
					bOnly = false;
					continue;
				// Code 4 repeats the next character to fill the remaining width: the text before
				// it plus fillCount copies is drawn left-aligned by a recursive call, then layout
				// restarts on the text after the pair, right-aligned. A second 4 as fill character
				// means a space. With clWidth 100, cellWidth 40 and a 6 px fill glyph, fillCount
				// is 10; zero or fewer copies skips the fill.
				case 4:
					{
						if (text.Length <= tSpase + 2) {
							continue;
						}
						UVSString before = text.Substring(0, tSpase);
						UVSString after = text.Substring(tSpase + 2);
						uint fillChar = text[tSpase + 1];
						if (fillChar == 4) {
							fillChar = 32;
						}
						if ((fillChar >= 48) && (fillChar <= 57)) {
							charSize.Width = itSize;
						} else {
							UVSString cText = new UVSString(UVSString.ConvertFromUtf32(fillChar));
							fp = graphics.MeasureCharacterRanges(cText, font);
							charSize.Width = (int)fp.Width;
							charSize.Height = (int)fp.Height;
						}

						int fillCount = (clWidth - cellWidth) / (charSize.Width != 0 ? charSize.Width : 1);
						if (fillCount <= 0) {
							continue;
						}
						UVSString filled = before.Clone();
						for (int i2 = 0; i2 < fillCount; i2++) {
							filled += (int)fillChar;
						}
						// textInfo[0].text is overwritten with the filled string and then with the
						// remainder, so the caller's array is changed by this call.
						textInfo[0].text = filled.ToString();
						alcH = (int)Halign.hlcLeft;
						TextOut(textInfo, 1, org, rc, alcO97, alcV, alcK, alcH, fSFit, sIdnt, clip, angle, isComp);
						// Nothing after the fill pair means the recursive call already drew
						// everything.
						if (after.Length == 0) {
							return;
						}
						text.Value = textInfo[0].text = after.ToString();
						// tSpase -1 restarts the scan at index 0 after the loop increment; the
						// current line's counters are reset and the remainder is measured as one
						// piece.
						tSpase = -1;
						len2 = 0;
						info = 0;
						fp = graphics.MeasureCharacterRanges(text, font);
						hSpace[len2] = (int)fp.Width;
						szMBC[len2] = (int)fp.X;
						alcH = (int)Halign.hlcRight;
						nCount = 0;
						ofsLine[lnCount] = 0;
						colLine[lnCount] = 0;
						sUline[lnCount] = 0;
						lnSizeH[lnCount] = 0;
						continue;
					}
				// Code 11 is followed by a palette index that takes no width, so both characters
				// are skipped.
				case 11:
					tSpase++;
					continue;
				// Separator 12 moves to the next run, rebuilds the font from its values and adds
				// its measured width to hSpace[info]; info advances only when the previous run has
				// no newline or starts with one. A separator after the last run is ignored.
				case 12:
					if (textInfo.Length <= len2 + 1) {
						continue;
					}
					isInfo = true;
					len2++;
					if ((len2 > 0) && (textInfo[len2 - 1].text.IndexOf("\n") <= 0)) {
						info++;
					}

					if (!string.IsNullOrEmpty(textInfo[len2].fontName))
					{
						fontname = textInfo[len2].fontName;
					}
					dpointD = (textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint);
					fontstyle = (textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle);
					fontuline = (textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine);

					dpoint = dpointD;
					if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
					{
						dpoint = (dpoint * 2.0) / 3.0;
					}

					fs = FontStyle.Regular;
					if ((fontstyle & FONT_BOLD) != 0)
					{
						fs |= FontStyle.Bold;
					}
					if ((fontstyle & FONT_ITALIC) != 0)
					{
						fs |= FontStyle.Italic;
					}
					if (((fontstyle & FONT_STRIKE) != 0) && fontstrike == 0)
					{
						fs |= FontStyle.Strikeout;
					}

					font.Dispose();
					size = (int)(dpiX * zoom / 100 * dpoint / 72);
					font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel,
						(isMbcs ? (byte)128 : (byte)0));

					fp = graphics.MeasureCharacterRanges(textInfo[len2].text, font);
					hSpace[info] += (int)fp.Width;
					szMBC[info] = (int)fp.X;
					continue;
				}

				// Switching between wide and narrow characters forces a font rebuild because the
				// charset byte differs.
				if ((c >= 256) || (c == 92)) {
					if (!isMbcs)
					{
						isInfo = true;
					}
					isMbcs = true;
				} else {
					if (isMbcs) {
						isInfo = true;
					}
					isMbcs = false;
				}
				// Rebuilds the font for the current run and width class and re-measures the digit
				// width and height reused for digits.
				if (isInfo)
				{
					isInfo = false;
					dpoint = dpointD;
					if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
					{
						dpoint = (dpoint * 2.0) / 3.0;
					}

					fs = FontStyle.Regular;
					if ((fontstyle & FONT_BOLD) != 0)
					{
						fs |= FontStyle.Bold;
					}
					if ((fontstyle & FONT_ITALIC) != 0)
					{
						fs |= FontStyle.Italic;
					}
					if (((fontstyle & FONT_STRIKE) != 0) && fontstrike == 0)
					{
						fs |= FontStyle.Strikeout;
					}

					font.Dispose();
					size = (int)(dpiX * zoom / 100 * dpoint / 72);
					font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel,
						(isMbcs ? (byte)128 : (byte)0));

					fp = graphics.MeasureCharacterRanges("0123456789", font);
					itSize = (int)fp.Width / 10;
					ti_cy = (int)fp.Height;
				}
				// isWide marks characters at or above 256; backslash changes the charset but not
				// the break rules below.
				bool isWide = c >= 256;
				len = 1;
				// Digits reuse the digit metrics; other characters are measured one by one,
				// falling back to the digit metrics when a measured dimension comes out 0.
				if ((c >= 48) && (c <= 57)) {
					charSize.Width = itSize;
					charSize.Height = ti_cy;
				} else {
					UVSString cText = new UVSString(UVSString.ConvertFromUtf32(c));
					fp = graphics.MeasureCharacterRanges(cText, font);
					charSize.Width = ((int)fp.Width != 0) ? (int)fp.Width : itSize;
					charSize.Height = ((int)fp.Height != 0) ? (int)fp.Height : ti_cy;
				}
				cellWidth += charSize.Width;
				// Height is rescaled by dpiY / dpiX so vertical metrics match the device's
				// vertical resolution.
				charSize.Height = charSize.Height * dpiY / dpiX;

				// 改行文範囲取り
				bStop = false;
				// Width-based wrapping applies only to justified or distributed text or when alcK
				// is set; all other text breaks only at newlines.
				if (alcH == (int)Halign.hlcJustify || alcH == (int)Halign.hlcDistributed || alcV == (int)Valign.vlcJustify || alcV == (int)Valign.vlcDistributed || alcK != 0)
				{
					// On a possible overflow the current line is re-measured as one string, since
					// the sum of single-glyph widths can differ from the width of the whole
					// string.
					if (itOut + charSize.Width > clWidth || (c == 10 && lnCount == 0))
					{
						int iPos = (lnCount == 0) ? 0 : ofsLine[lnCount];
						UVSString s = text.Substring(iPos, tSpase + 1 - iPos);
						s = s.TrimEnd('\n');
						if (s.Length > 0) {
							fp = graphics.MeasureCharacterRanges(s, font);
							if (fp.Width >= clWidth || c == 10) {
								// A wide character or space at the overflow point is itself a
								// valid break position.
								if (isWide || c == 32)
								{
									save_i = tSpase;
								}
								// On a real overflow the line is cut back to save_i and
								// re-measured so hSpace and szMBC describe only what stays on it.
								if ((fp.Width >= clWidth) && (c != 10)) {
									s = text.Substring(iPos, save_i - iPos);
									if (s.Length > 0) {
										fp = graphics.MeasureCharacterRanges(s, font);
									}
								}
								hSpace[lnCount] = (int)fp.Width;
								szMBC[lnCount] = (int)fp.X;
								bStop = true;
							}
						}
					}
				}

				// 改行範囲
				if (c == 10) {
					bStop = true;
				}
				// A line breaks only after it holds at least one glyph (bWait false) and never on
				// a space or ideographic space (12288); those stay on the line and are dropped
				// from width totals later.
				if (!bWait && bStop && (c != 32) && (c != 12288)) {
					// A newline ends the line and is stepped over; sUline marks the line so
					// justification does not stretch it.
					if (c == 10) {
						sUline[lnCount] = 1;
						tSpase++;
						iStop = save_i = tSpase;
					} else if ((text[save_i] == 12) && (len2 > 0)) {
						len2--;
					}
					// After a wide character the break goes at the current position rather than
					// the last candidate.
					if (isWide && ULinColor) {
						iStop = save_i = tSpase;
					}
					// Glyph slots past the break are cleared because those characters are measured
					// again on the next line.
					colLine[lnCount] = save_i - ofsLine[lnCount];
					for (int k = colLine[lnCount]; k < nCount; k++) {
						ptPos[lnCount][k] = new Size();
					}
					tSpase = save_i;
					lnCount++;
					// Estimates the new line's width by measuring the rest of the text up to its
					// next newline.
					if ((text.Length - save_i) > 0) {
						UVSString s = text.Substring(save_i, text.Length - save_i);
						int wPtr = s.IndexOf('\n');
						if (wPtr > 0)
						{
							s = s.Substring(0, wPtr);
						}
						fp = graphics.MeasureCharacterRanges(s, font);
						hSpace[lnCount] = (int)fp.Width;
						szMBC[lnCount] = (int)fp.X;
					}

					ofsLine[lnCount] = tSpase;
					colLine[lnCount] = 0;
					sUline[lnCount] = 0;
					lnSizeH[lnCount] = 0;
					itOut = 0;
					// Stepping back one lets the loop increment land on the first character of the
					// new line.
					tSpase--;
					bWait = true;
					ULinColor = false;
					nCount = 0;
				} else {
					// Break candidates: after every narrow character until a space follows narrow
					// text or a wide character appears (ULinColor), then only after spaces and
					// wide characters. iStop follows the end of the last non-space glyph for alcK
					// wrapping.
					if ((c != 32) && (c != 12288)) {
						iStop = tSpase + len;
					}
					if (!isWide) {
						if (c == 32) {
							if (keepMbcs != 0) {
								ULinColor = true;
							}
							save_i = tSpase + len;
						} else {
							keepMbcs++;
						}
						if (ULinColor == false) {
							save_i = tSpase + len;
						}
					} else {
						ULinColor = true;
						save_i = tSpase + len;
					}
					// Line height follows the tallest glyph; super- and subscript glyphs count 1.5
					// times their height to leave room for the shift.
					int cellHeight = charSize.Height;
					if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
					{
						cellHeight = (cellHeight * 3) / 2;
					}

					// When the line grows on slanted text, the usable length along the slanted
					// baseline is recomputed from the cell height t as (t - h * cos a) / sin a; at
					// 90 degrees cos is 0 and sin 1, so clWidth becomes t.
					if (lnSizeH[lnCount] < cellHeight)
					{
						lnSizeH[lnCount] = cellHeight;
						int t = (org.Height - org.Y) * zm / 100;

						if (alcO97 > 0 && alcO97 <= 90)
						{
							clWidth = (int)((t - charSize.Height * Math.Cos(alcO97 * 2 * dblPai / 360)) / Math.Sin(alcO97 * 2 * dblPai / 360));
						}
						else if (alcO97 != 0)
						{
							clWidth = (int)((t - charSize.Height * Math.Cos((alcO97 - 90) * 2 * dblPai / 360)) / Math.Sin((alcO97 - 90) * 2 * dblPai / 360));
						}
					}

					ptPos[lnCount][nCount] = charSize;
					nCount++;
					// A newline met at the start of a line is recorded as a glyph and then
					// revisited; bWait is now false, so the next iteration ends the line.
					if (c == 10) {
						tSpase--;
					}

					itOut += charSize.Width;
					// len is always 1 in this pass, so tSpase moves only by the loop increment.
					tSpase += len - 1;
					bWait = false;
				}
			}

			// Length of the last line: with alcK it ends at the last non-space glyph (iStop),
			// dropping trailing spaces; otherwise it runs to the end of the text, capped at the
			// text length.
			if (alcK != 0) {
				colLine[lnCount] = Math.Min(text.Length, (iStop - ofsLine[lnCount]));
			} else {
				colLine[lnCount] = Math.Min(text.Length, (tSpase - ofsLine[lnCount]));
			}
			// An empty last line takes the previous line's height.
			if ((lnSizeH[lnCount] == 0) && (lnCount > 0)) {
				lnSizeH[lnCount] = lnSizeH[lnCount - 1];
			}
			lnCount++;
			// Bottom alignment becomes top when there are several lines and the first alone takes
			// at least three quarters of the cell height, so the start of the text stays visible.
			if ((lnCount > 1) && (alcV == (int)Valign.vlcBottom) && ((lnSizeH[0] * 4 / 3) >= (rc.Height - rc.Y))) {
				alcV = (int)Valign.vlcTop;
			}

			// Font state goes back to the first run for the metrics pass.
			isMbcs = true;
			isInfo = true;
			fontname = this.fontName;
			dpointD = this.fontPoint;
			fontstyle = this.fontStyle;
			fontuline = this.fontULine;
			len2 = 0;

			if (!string.IsNullOrEmpty(textInfo[len2].fontName))
			{
				fontname = textInfo[len2].fontName;
			}
			dpointD = (textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint);
			fontstyle = (textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle);
			fontuline = (textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine);

			// Metrics pass: per line sums glyph widths into szDraw, takes the tallest glyph for
			// lnSizeH and counts justCount, the gaps that justified text widens.
			for (nCount = 0; nCount < lnCount; nCount++) {
				bool bSuper = false;
				bool bSub = false;

				drawtext = text.Substring(ofsLine[nCount], colLine[nCount]);
				if (drawtext.Length == 0) {
					continue;
				}

				szDraw[nCount] = 0;
				lnSizeH[nCount] = 0;
				justCount[nCount] = 0;
				numHyp = 0;
				isInfo = true;
				spaceCount = 0;
				// Control codes and separators carry no glyph; fontstyle is not updated on
				// separators here, so super/sub detection in this pass uses the first run's style.
				for (tSpase = 0; tSpase < colLine[nCount]; tSpase++) {
					c = drawtext[tSpase];
					switch ((int)c)
					{
					case 1:
					case 2:
					case 3:
					case 12:
					case 13:
						continue;
					case 11:
						tSpase++;
						continue;
					}

					if ((fontstyle & FONT_SUPER) != 0)
					{
						bSuper = true;
					}

					if ((fontstyle & FONT_SUB) != 0)
					{
						bSub = true;
					}

					// A space or ideographic space that would push a wrapping line past clWidth is
					// not counted, so trailing spaces do not widen the line.
					int w = ptPos[nCount][spaceCount].Width;
					if (!((clWidth < (szDraw[nCount] + w)) && (alcK != 0) && (c == 32 || c == 12288))) {
						szDraw[nCount] += w;
					}

					int h = ptPos[nCount][spaceCount].Height;
					if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
					{
						h = (h * 3) / 2;
					}

					if (lnSizeH[nCount] < h) {
						lnSizeH[nCount] = h;
					}

					if (c >= 256) {
						len = 2;
					} else {
						len = 1;
					}

					// Gap counting: one gap before a wide character that follows any glyph, one
					// before a narrow character that follows a wide one, and one between narrow
					// characters when the current one has bit 0x80 set. "AB" followed by one wide
					// character gives 1.
					if (c != 10) {
						if (((numHyp == 1) && (len == 2)) ||
							((numHyp == 2) && (len == 2)) ||
							((numHyp == 2) && (len == 1))) {
							justCount[nCount] += 1;
						}
						if (((numHyp == 1) && (len == 1)) && ((c & 0x80) != 0)) {
							justCount[nCount] += 1;
						}
						numHyp = len;
					}
					spaceCount++;
				}

				// Lines holding super- or subscript glyphs grow by 20 percent of their height for
				// each kind, and sUlKana records which kinds occur for the baseline offset used
				// while drawing.
				int ni = lnSizeH[nCount] * 2 / 10;
				sUlKana[nCount] = 0;
				if (bSuper) {
					sUlKana[nCount] |= FONT_SUPER;
					lnSizeH[nCount] += ni;
				}
				if (bSub) {
					sUlKana[nCount] |= FONT_SUB;
					lnSizeH[nCount] += ni;
				}
			}

			int rotPos = 0;
			int ys = 0;

			// ys is the total text height: line heights plus a gap of Tools.Round9(6 * dpiY * zoom
			// / 100, 300.0) between consecutive lines.
			for (nCount = 0; nCount < lnCount; nCount++) {
				ys += lnSizeH[nCount];
			}
			if (lnCount > 1) {
				ys += (Tools.Round9(6 * dpiY * zoom / 100, 300.0) * (lnCount - 1));
			}
			
			// wh_percent is a per-mille scale, 1000 being full size. With shrink-to-fit and no
			// wrapping, the widest line is squeezed into clWidth: clWidth 80 against a widest line
			// of 100 gives 800, so sizes, widths and heights are drawn at 80 percent.
			int wh_percent = 1000;
			if ((alcK == 0) && (fSFit != 0)) {
				int ssMax = 0;
				for (nCount = 0; nCount < lnCount; nCount++)
				{
					int sz = 0;
					// Multi-run text uses the glyph sum; a single run uses the smaller of the
					// glyph sum and the whole-string measurement.
					if (count > 1)
					{
						sz = szDraw[nCount];
					}
					else
					{
						sz = Math.Min(szDraw[nCount], hSpace[nCount]);
					}
					if (ssMax < sz)
					{
						ssMax = sz;
					}
				}
				if (clWidth < ssMax)
				{
					isInfo = true;
					wh_percent = (clWidth * 1000 / ssMax);
				}
			}

			// Centred multi-line text taller than the cell falls back to top so its first line
			// stays visible.
			if (lnCount > 1 && alcV == (int)Valign.vlcCenter && ys > rc.Height - rc.Y)
			{
				alcV = (int)Valign.vlcTop;
			}

			int vSpase = 0;
			// Vertical placement applies only to unslanted text: centre puts the scaled block
			// mid-cell, bottom ends it at the bottom edge, distributed centres a single line.
			// vSpase becomes the top of the first line.
			if (alcO97 == 0)
			{
				switch (alcV)
				{
				case (int)Valign.vlcCenter:
					rc.Y = ((rc.Height - rc.Y - (ys * wh_percent / 1000)) / 2 + rc.Y);
					break;
				case (int)Valign.vlcBottom:
					rc.Y = (rc.Height - (ys * wh_percent / 1000));
					break;
				case (int)Valign.vlcDistributed:
					if (lnCount == 1)
					{
						rc.Y = ((rc.Height - rc.Y - (ys * wh_percent / 1000)) / 2 + rc.Y);
					}
					break;
				}
				vSpase = rc.Y;
			}

			// Font and colour go back to the first run for drawing; colour comes from textColor
			// when set, otherwise from the palette index in fontColor.
			bool pdfFontSyle = false;
			isMbcs = true;
			fontname = this.fontName;
			dpointD = this.fontPoint;
			fontstyle = this.fontStyle;
			fontuline = this.fontULine;

			len2 = 0;
			if (!string.IsNullOrEmpty(textInfo[len2].fontName))
			{
				fontname = textInfo[len2].fontName;
			}
			dpointD = (textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint);
			fontstyle = (textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle);
			fontuline = (textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine);
			if (textInfo[len2].textColor != Color.Empty)
			{
				color = textInfo[len2].textColor;
			}
			else
			{
				color = document.GetPalette((short)textInfo[len2].fontColor);
			}

			int x = 0;
			// Drawing pass: each line gets its top, a start x and, for 90 and 180 degree slants, a
			// cross-cell position rotPos, then its characters are drawn one by one, or in one call
			// on the fast path.
			for (nCount = 0; nCount < lnCount; nCount++) {
				drawtext = text.Substring(ofsLine[nCount], colLine[nCount]);
				isInfo = true;

				// Each later line moves down by the previous line's scaled height plus a fixed
				// gap; empty lines still take their place.
				if (nCount > 0) {
					vSpase += lnSizeH[nCount - 1] * wh_percent / 1000 + Tools.Round9(5 * dpiY * zoom / 100, 300.0);
				}

				if (drawtext.Length == 0) {
					continue;
				}

				// ofsVert is twice the first run's scaled X offset; half of it shifts lines left
				// so the measured leading offset does not push text off its anchor.
				int ofsVert = szMBC[0] * wh_percent / 1000 * 2;

				int width;
				// Width used for alignment: the whole-string width on the fast path, the glyph sum
				// for multi-run text, otherwise the smaller of the two.
				if (bOnly)
				{
					width = hSpace[nCount] * wh_percent / 1000;
				}
				else if (count > 1)
				{
					width = szDraw[nCount] * wh_percent / 1000;
				}
				else
				{
					width = (Math.Min(szDraw[nCount], hSpace[nCount]) * wh_percent / 1000);
				}

				// maxwidth2 is what the glyphs will actually advance by, each scaled separately
				// when shrinking so rounding matches the per-glyph advance; its difference from
				// width is spread over the glyphs while drawing.
				int maxwidth2 = 0;
				if (wh_percent != 1000)
				{
					for (int i = 0; i < colLine[nCount]; i++)
					{
						maxwidth2 += (ptPos[nCount][i].Width * wh_percent / 1000);
					}
				}
				else
				{
					maxwidth2 = szDraw[nCount];
				}

				if (alcO97 == 0)
				{
					// Justified or distributed vertical alignment spreads the free height evenly
					// between lines when the text fits.
					if (nCount != 0)
					{
						if ((alcV == (int)Valign.vlcJustify) || (alcV == (int)Valign.vlcDistributed))
						{
							if ((rc.Height - rc.Y) >= ys)
							{
								vSpase += ((rc.Height - rc.Y - (ys * wh_percent / 1000)) / (lnCount - 1));
							}
						}
					}

					// Start x is the left edge plus indent; centre, right and distributed starts
					// are clamped to the left edge when wrapping or shrinking is on and the text
					// would otherwise start left of it.
					x = (rc.X + sIdntWidth);

					switch (alcH)
					{
					case (int)Halign.hlcGeneral:
					case (int)Halign.hlcLeft:
						x -= ofsVert / 2;
						break;
					case (int)Halign.hlcCenter:
					case (int)Halign.hlcCenterContinuous:
						x += ((rc.Width - rc.X) - width - (ofsVert / 2)) / 2;
						if (!(alcK == 0 && fSFit == 0) && ((x + (ofsVert / 2)) < rc.X))
						{
							x = rc.X - ofsVert / 2;
						}
						break;
					case (int)Halign.hlcRight:
						x = (rc.Width - width - (ofsVert / 2) - sIdntWidth);
						if (!(alcK == 0 && fSFit == 0) && ((x + (ofsVert / 2)) < rc.X)) {
							x = rc.X - ofsVert / 2;
						}
						break;
					// Distributed text with no justification gaps, such as a run of narrow
					// characters, is centred instead.
					case (int)Halign.hlcDistributed:
						if (justCount[nCount] == 0) {
							x += ((rc.Width - rc.X) - width - (ofsVert / 2)) / 2 - sIdntWidth;
						}
						if (!(alcK == 0 && fSFit == 0) && ((x + (ofsVert / 2)) < rc.X)) {
							x = rc.X - ofsVert / 2;
						}
						break;
					}
				}
				else
				{
					// 縦方向左右中央設定
					x = 0;
					// Slanted text: x is the start along the slanted baseline within clWidth,
					// chosen from the vertical alignment because the cell's vertical axis now runs
					// along the text.
					if (alcO97 > 0 && alcO97 <= 90)
					{
						switch (alcV)
						{
						case (int)Valign.vlcTop:
							x = clWidth - width;
							break;
						case (int)Valign.vlcCenter:
						case (int)Valign.vlcDistributed:
							x = (clWidth - width) / 2;
							break;
						}
					}
					else
					{
						switch (alcV)
						{
						case (int)Valign.vlcCenter:
						case (int)Valign.vlcDistributed:
							x = (clWidth - width) / 2;
							break;
						case (int)Valign.vlcBottom:
							x = (clWidth - width);
							break;
						}
					}

					// At 90 degrees lines become columns across the cell; rotPos places line
					// nCount by horizontal alignment using the average line height ys / lnCount.
					// Single-line justify and distributed fall back to left and centre.
					if (alcO97 == 90)
					{
						if (alcH == (int)Halign.hlcJustify && lnCount <= 1)
						{
							alcH = (int)Halign.hlcLeft;
						}
						if (alcH == (int)Halign.hlcDistributed && lnCount <= 1)
						{
							alcH = (int)Halign.hlcCenter;
						}

						switch (alcH)
						{
						case (int)Halign.hlcGeneral:
						case (int)Halign.hlcRight:
							rotPos = ((rc.Width - rc.X) - ys) + nCount * (ys / lnCount);
							break;
						case (int)Halign.hlcLeft:
							rotPos = nCount * (ys / lnCount);
							break;
						case (int)Halign.hlcCenter:
							rotPos = (rc.Width - rc.X) / 2 - ys / 2 + nCount * (ys / lnCount);
							break;
						case (int)Halign.hlcJustify:
						case (int)Halign.hlcDistributed:
							if (lnCount > 1)
							{
								rotPos = ((rc.Width - rc.X) - (ys / lnCount)) / (lnCount - 1) * nCount;
							}
							break;
						}
					}
					else if (alcO97 == 180)
					{
						if (alcH == (int)Halign.hlcJustify && lnCount <= 1)
						{
							alcH = (int)Halign.hlcRight;
						}
						if (alcH == (int)Halign.hlcDistributed && lnCount <= 1)
						{
							alcH = (int)Halign.hlcCenter;
						}

						switch (alcH)
						{
						case (int)Halign.hlcGeneral:
						case (int)Halign.hlcLeft:
							rotPos = (lnCount - nCount) * (ys / lnCount);
							break;
						case (int)Halign.hlcCenter:
							rotPos = (rc.Width - rc.X) / 2 - ys / 2 + (lnCount - nCount) * (ys / lnCount);
							break;
						case (int)Halign.hlcRight:
							rotPos = ((rc.Width - rc.X) - ys) + (lnCount - nCount) * (ys / lnCount);
							break;
						case (int)Halign.hlcJustify:
						case (int)Halign.hlcDistributed:
							if (lnCount > 1) {
								rotPos = (rc.Width - rc.X) - ((rc.Width - rc.X) - (ys / lnCount)) / (lnCount - 1) * nCount;
							}
							break;
						}
					}
				}

				// bSpace, set by code 3, suppresses drawing of the next glyph while it still
				// advances; basePt holds underline or strike start and end, int.MaxValue meaning
				// not yet started.
				bool bSpace = false;
				int encPt = 0;
				Point[] basePt = new Point[2];

				basePt[0].X = basePt[0].Y = basePt[1].X = basePt[1].Y = int.MaxValue;
				// sizeLine begins from the line height but is replaced by a point-size weight
				// before any line is drawn.
				int sizeLine = lnSizeH[nCount] * 110;

				bool bCheck = true;
				double spDist = 0;

				spaceCount = 0;

				// Per-glyph loop: control codes change state, printable characters are positioned,
				// drawn, decorated and advanced.
				for (tSpase = 0; tSpase < colLine[nCount]; tSpase++) {
					c = drawtext[tSpase];
					switch ((int)c)
					{
					// Code 1 makes backslash count as wide for the rest of the call.
					case 1:
						pdfFontSyle = true;
						break;
					case 3:
						bSpace = true;
						break;
					// Code 11 switches colour to the palette index in the next character and steps
					// over it.
					case 11:
						if (drawtext.Length <= tSpase + 1) {
							break;
						}
						color = document.GetPalette((short)drawtext[tSpase + 1]);
						tSpase++;
						break;
					// Separator 12 takes the next run's font values and colour; the font object is
					// rebuilt at the next printable character.
					case 12:
						if (textInfo.Length <= len2 + 1) {
							break;
						}
						isInfo = true;
						len2++;
						if (!string.IsNullOrEmpty(textInfo[len2].fontName))
						{
							fontname = textInfo[len2].fontName;
						}
						dpointD = textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint;
						fontstyle = textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle;
						fontuline = textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine;

						if (textInfo[len2].textColor != Color.Empty)
						{
							color = textInfo[len2].textColor;
						}
						else
						{
							color = document.GetPalette((short)textInfo[len2].fontColor);
						}
						break;
					case 2:
					case 10:
						break;
					default:
						// A change between wide and narrow forces a font rebuild and restarts any
						// underline segment.
						if ((c >= 256) || (c == 92 && pdfFontSyle)) {
							if (!isMbcs) {
								isInfo = true;
							}
							isMbcs = true;
						} else {
							if (isMbcs) {
								isInfo = true;
							}
							isMbcs = false;
						}
						// The drawing font is scaled by wh_percent so shrunk text is drawn
						// smaller: 96 dpi, zoom 100 and 11 pt give 96*11/72 = 14.67, and 800 per
						// mille makes it 11 px.
						if (isInfo) {
							basePt[0].X = basePt[0].Y = basePt[1].X = basePt[1].Y = int.MaxValue;
							isInfo = false;
							dpoint = dpointD;
							if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
							{
								dpoint = (dpoint * 2.0) / 3.0;
							}

							fs = FontStyle.Regular;
							if ((fontstyle & FONT_BOLD) != 0)
							{
								fs |= FontStyle.Bold;
							}
							if ((fontstyle & FONT_ITALIC) != 0)
							{
								fs |= FontStyle.Italic;
							}
							if (((fontstyle & FONT_STRIKE) != 0) && fontstrike == 0)
							{
								fs |= FontStyle.Strikeout;
							}

							font.Dispose();
							size = (int)(dpiX * zoom / 100 * dpoint / 72 * wh_percent / 1000.0);
							font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel,
								(isMbcs ? (byte)128 : (byte)0));
						}

						// On the fast path charSize covers the whole line, summed width and
						// tallest height, because the line goes out in one call.
						if (bOnly && fontuline == 0)
						{
							charSize = new Size(0, 0);
							Size[] pPtr = ptPos[nCount];
							for (int i = 0; i < pPtr.Length; i++)
							{
								Size it_size = pPtr[i];
								charSize.Width += it_size.Width * wh_percent / 1000;
								charSize.Height = Math.Max(it_size.Height * wh_percent / 1000, charSize.Height);
							}
						}
						else
						{
							charSize.Width = ptPos[nCount][spaceCount].Width * wh_percent / 1000;
							charSize.Height = ptPos[nCount][spaceCount].Height * wh_percent / 1000;
						}
						// Sizes are kept at least 1 px so the advance never stalls.
						if (charSize.Width <= 0)
						{
							charSize.Width = 1;
						}
						if (charSize.Height <= 0)
						{
							charSize.Height = 1;
						}
						spaceCount++;

						// encPt is the offset inside the line box: glyphs sit at its bottom,
						// superscript at its top, and ordinary glyphs on a line that also holds
						// subscript rise by the extra 20 percent.
						if ((fontstyle & FONT_SUPER) != 0) {
							encPt = 0;
						} else {
							encPt = lnSizeH[nCount] * wh_percent / 1000 - charSize.Height;
							if (((fontstyle & FONT_SUB) == 0) && ((sUlKana[nCount] & FONT_SUB) != 0))
							{
								encPt -= (lnSizeH[nCount] * 2 / 10);
							}
						}

						if (!bSpace) {
							int ix;
							int iy;

							// Slant 1 to 90: the glyph point is projected from the bottom edge
							// along the slant, with exactly 90 using the column position rotPos;
							// underline and strike points are offset perpendicular to the baseline
							// by the line height.
							if (alcO97 > 0 && alcO97 <= 90)
							{
								if (alcO97 == 90)
								{
									ix = rc.X + rotPos;
								}
								else
								{
									ix = rc.X + (int)(vSpase / Math.Sin(alcO97 * 2 * dblPai / 360));
									ix += (int)(Math.Cos(alcO97 * 2 * dblPai / 360) * x);
								}
								iy = rc.Height - (int)(lnSizeH[nCount] * Math.Cos(alcO97 * 2 * dblPai / 360));
								iy -= (int)(Math.Sin(alcO97 * 2 * dblPai / 360) * x);

								if (fontuline != 0 || fontstrike != 0)
								{
									if (basePt[0].X == int.MaxValue)
									{
										basePt[0] = new Point(ix + (int)(Math.Cos((90 - alcO97) * 2 * dblPai / 360) * lnSizeH[nCount]), iy + (int)(Math.Sin((90 - alcO97) * 2 * dblPai / 360) * lnSizeH[nCount]));
									}
									basePt[1] = new Point(ix + (int)(Math.Cos((-alcO97) * 2 * dblPai / 360) * charSize.Width), iy + (int)(Math.Sin((-alcO97) * 2 * dblPai / 360) * charSize.Width));
									basePt[1] = new Point(basePt[1].X + (int)(Math.Cos((90 - alcO97) * 2 * dblPai / 360) * lnSizeH[nCount]), basePt[1].Y + (int)(Math.Sin((90 - alcO97) * 2 * dblPai / 360) * lnSizeH[nCount]));
								}
							}
							else if (alcO97 != 0)
							{
								// Slant 91 to 180: mirrored case measured from the right and
								// bottom edges, with exactly 180 using rotPos.
								if (alcO97 == 180)
								{
									ix = rc.X + rotPos;
								}
								else
								{
									ix = rc.Width - (int)(clWidth * Math.Sin((180 - alcO97) * 2 * dblPai / 360));
									ix -= (int)(vSpase * wh_percent / 1000 / Math.Cos((180 - alcO97) * 2 * dblPai / 360));
									ix += (int)(Math.Sin((180 - alcO97) * 2 * dblPai / 360) * x);
								}
								iy = rc.Height - (int)(clWidth * Math.Cos((180 - alcO97) * 2 * dblPai / 360));
								iy -= (int)(lnSizeH[nCount] * wh_percent / 1000 * Math.Sin((180 - alcO97) * 2 * dblPai / 360));
								iy += (int)(Math.Cos((180 - alcO97) * 2 * dblPai / 360) * x);

								if (fontuline != 0 || fontstrike != 0)
								{
									if (basePt[0].X == int.MaxValue)
									{
										basePt[0] = new Point(ix + (int)(Math.Cos(alcO97 * 2 * dblPai / 360) * lnSizeH[nCount]), iy + (int)(Math.Sin(alcO97 * 2 * dblPai / 360) * lnSizeH[nCount]));
									}
									basePt[1] = new Point(ix + (int)(Math.Cos((alcO97 - 90) * 2 * dblPai / 360) * charSize.Width), iy + (int)(Math.Sin((alcO97 - 90) * 2 * dblPai / 360) * charSize.Width));
									basePt[1] = new Point(basePt[1].X + (int)(Math.Cos(alcO97 * 2 * dblPai / 360) * lnSizeH[nCount]), basePt[1].Y + (int)(Math.Sin(alcO97 * 2 * dblPai / 360) * lnSizeH[nCount]));
								}
							}
							else if (angle != 0)
							{
								// Rotated text: the unrotated glyph point is turned around the
								// cell centre by angle, using GetRadian for its direction from the
								// centre and the straight-line distance to it.
								Point[] newPts = new Point[2];

								newPts[0].X = (rc.Width - rc.X) / 2;
								newPts[0].Y = (rc.Height - rc.Y) / 2;
								newPts[1].X = (x - rc.X);
								newPts[1].Y = (vSpase + encPt - rc.Y);
								double base_rad = GetRadian(newPts, 0);
								newPts[1] = new Point(Math.Abs(newPts[0].X - newPts[1].X), Math.Abs(newPts[0].Y - newPts[1].Y));

								double length = Math.Sqrt((double)newPts[1].X * newPts[1].X + (double)newPts[1].Y * newPts[1].Y);

								ix = (int)(Math.Cos(base_rad + angle * 2 * dblPai / 360) * length) + rc.X + newPts[0].X;
								iy = (int)(Math.Sin(base_rad + angle * 2 * dblPai / 360) * length) + rc.Y + newPts[0].Y;

								if (fontuline != 0 || fontstrike != 0)
								{
									newPts[1] = new Point((x - rc.X), (vSpase - rc.Y));
									base_rad = GetRadian(newPts, 0);
									newPts[1] = new Point(Math.Abs(newPts[0].X - newPts[1].X), Math.Abs(newPts[0].Y - newPts[1].Y));

									length = Math.Sqrt((double)newPts[1].X * newPts[1].X + (double)newPts[1].Y * newPts[1].Y);

									int wx = (int)(Math.Cos(base_rad + angle * 2 * dblPai / 360) * length) + rc.X + newPts[0].X;
									int wy = (int)(Math.Sin(base_rad + angle * 2 * dblPai / 360) * length) + rc.Y + newPts[0].Y;

									if (basePt[0].X == int.MaxValue)
									{
										basePt[0] = new Point(wx + (int)(Math.Cos((angle + 90) * 2 * dblPai / 360) * lnSizeH[nCount]), wy + (int)(Math.Sin((angle + 90) * 2 * dblPai / 360) * lnSizeH[nCount]));
									}
									basePt[1] = new Point(wx + (int)(Math.Cos((angle) * 2 * dblPai / 360) * charSize.Width), wy + (int)(Math.Sin((angle) * 2 * dblPai / 360) * charSize.Width));
									basePt[1] = new Point(basePt[1].X + (int)(Math.Cos((angle + 90) * 2 * dblPai / 360) * lnSizeH[nCount]), basePt[1].Y + (int)(Math.Sin((angle + 90) * 2 * dblPai / 360) * lnSizeH[nCount]));
								}
							}
							else
							{
								// Unrotated text: glyph at x and the line top plus encPt; the
								// underline runs along the line's scaled bottom, shifted right by
								// two thirds of the current run's szMBC.
								ix = x;
								iy = vSpase + encPt;

								if (fontuline != 0 || fontstrike != 0)
								{
									int ofs = szMBC[len2] * 2 / 3;
									if (basePt[0].X == int.MaxValue)
									{
										basePt[0] = new Point(x + ofs, vSpase + lnSizeH[nCount] * wh_percent / 1000);
									}
									basePt[1] = new Point(x + charSize.Width + ofs, basePt[0].Y);
								}
							}

							// Clips to clip (inclusive edges, hence the +1) intersected with the
							// existing clip; the old region is put back after the glyph is drawn.
							Region rgnOld = graphics.Graphics.Clip;
							Region rgnTable = new Region(new Rectangle(clip.X, clip.Y, clip.Width - clip.X + 1, clip.Height - clip.Y + 1));

							rgnTable.Intersect(rgnOld);
							graphics.SetClip(rgnTable, CombineMode.Replace);

							int rtX = 0;
							int rtY = 0;
							int rot = 0;
							Point pt = new Point(ix, iy);

							if (alcO97 > 0 && alcO97 <= 90)
							{
								rot = -alcO97;
							}
							else if (alcO97 != 0)
							{
								rot = alcO97 - 90;
							}
							else if (angle != 0)
							{
								rot = angle;
							}

							// For rotated text the transform becomes a rotation about the glyph
							// point; Offset is rotated by -rot into rtX and rtY so adding it in
							// rotated space reproduces the unrotated displacement.
							Matrix oldMatrix = graphics.Transform;
							if (rot != 0)
							{
								Matrix wtrans = new Matrix();
								wtrans.RotateAt(rot, pt, MatrixOrder.Prepend);

								graphics.Transform = wtrans;
								wtrans.Dispose();
								rtX = (int)(offset.X * Math.Cos(-rot * dblPai / 180) - offset.Y * Math.Sin(-rot * dblPai / 180));
								rtY = (int)(offset.X * Math.Sin(-rot * dblPai / 180) + offset.Y * Math.Cos(-rot * dblPai / 180));
							}

							// Fast path draws the rest of the line in one call. Right alignment
							// anchors at the cell's right edge with far alignment, except on PDF
							// or for strings with leading or trailing spaces, which are drawn from
							// the computed left position.
							if (bOnly && fontuline == 0)
							{
								string ms = drawtext.Substring(tSpase).ToString();
								if (alcH == (int)Halign.hlcRight)
								{
									if (graphics.GraphicsMode == GraphicsMode.Pdf || ms.Length != ms.Trim().Length)
									{
										graphics.DrawString(ms, font, new SolidBrush(color), ix + rtX, iy + rtY);
									}
									else
									{
										StringFormat sf = new StringFormat();
										sf.Alignment = StringAlignment.Far;
										ix = rc.Width + szMBC[len2] - sIdntWidth;
										if (alcK != 0 || fSFit != 0)
										{
											if (ix < rc.X)
											{
												ix = rc.X;
											}
										}
										graphics.DrawString(ms, font, new SolidBrush(color), ix + rtX, iy + rtY, sf);
									}
								}
								else
								{
									graphics.DrawString(ms, font, new SolidBrush(color), ix + rtX, iy + rtY);
								}
								// Ends the glyph loop after the single call.
								bCheck = false;
							}
							else
							{
								string ms = drawtext.Substring(tSpase, 1).ToString();
								// Metafile drawing skips glyphs wholly outside clip; iCalcX is the
								// glyph's right edge including justification spacing.
								if (!isMetaDraw)
								{
									graphics.DrawString(ms, font, new SolidBrush(color), ix + rtX, iy + rtY);
								}
								else
								{
									int iCalcX = ix + rtX;
									bool bMBC = false;
									if (c >= 256)
									{
										bMBC = true;
									}
									if ((tSpase < (drawtext.Length - 1)) && drawtext[tSpase + 1] >= 256)
									{
										bMBC = true;
									}
									iCalcX += charSize.Width;
									if ((alcH == (int)Halign.hlcJustify) && bMBC && (nCount != lnCount - 1) && sUline[nCount] == 0)
									{
										iCalcX += ((rc.Width - rc.X - width) / ((justCount[nCount] <= 0) ? 1 : justCount[nCount]));
									}
									if ((alcH == (int)Halign.hlcDistributed) && bMBC)
									{
										iCalcX += ((rc.Width - rc.X - width - ofsVert - 2 * sIdntWidth) / ((justCount[nCount] <= 0) ? 1 : justCount[nCount]));
									}
									if ((iCalcX > clip.X) && ((ix + rtX) < clip.Width) && ((iy + rtY + charSize.Height) > clip.Y) && ((iy + rtY) < clip.Height))
									{
										graphics.DrawString(ms, font, new SolidBrush(color), ix + rtX, iy + rtY);
									}
								}
							}

							if (rot != 0)
							{
								graphics.Transform = oldMatrix;
							}

							// Strike line: basePt shifted perpendicular to the underline direction
							// by half the scaled line height, with weight dpointD * 12700 / 10;
							// for 11 pt at 96 dpi and zoom 100, PolylineEx turns 13970 into 1 px.
							if (fontstrike != 0) {
								double rad = Math.Atan((double)(basePt[1].Y - basePt[0].Y) / (double)(basePt[1].X - basePt[0].X)) + Math.PI / 2;

								Point[] strikePts = new Point[2];
								strikePts[0].X = basePt[0].X - (int)(Math.Cos(rad) * lnSizeH[nCount] * wh_percent / 1000.0 / 2.0);
								strikePts[0].Y = basePt[0].Y - (int)(Math.Sin(rad) * lnSizeH[nCount] * wh_percent / 1000.0 / 2.0);
								strikePts[1].X = basePt[1].X - (int)(Math.Cos(rad) * lnSizeH[nCount] * wh_percent / 1000.0 / 2.0);
								strikePts[1].Y = basePt[1].Y - (int)(Math.Sin(rad) * lnSizeH[nCount] * wh_percent / 1000.0 / 2.0);
								sizeLine = (int)(dpointD * 12700.0 / 10.0);
								PolylineEx(strikePts, 2, sizeLine, 1u, color, Color.White, null);
							}

							// Underline style 33 draws a doubled line at twice the weight, other
							// values a single solid line; basePt[0] moves to the end so the next
							// glyph continues the same line.
							if (fontuline != 0) {
								sizeLine = (int)(dpointD * 12700.0 / 10.0);
								if (fontuline == 2) {
									PolylineEx(basePt, 2, sizeLine * 2, 33u, color, Color.White, null);
								} else {
									PolylineEx(basePt, 2, sizeLine, 1u, color, Color.White, null);
								}
								basePt[0] = basePt[1];
							}

							graphics.ResetClip(rgnOld, CombineMode.Replace);
							rgnTable.Dispose();
							rgnOld.Dispose();
							oldMatrix.Dispose();
							if (!bCheck)
							{
								break;
							}
						}

						// Spreads the difference between the glyph advances and the alignment
						// width over the line's gaps, carrying the fraction in spDist: spAdd 5
						// over spDiv 2 gives 2 and then 3. Multi-run text skips this.
						bool spCheck = false;
						int spAdd = maxwidth2 - width;
						int spDiv = colLine[nCount] != 0 ? colLine[nCount] - 1 : text.Length - 1;
						if (drawtext.IndexOf('\n') != -1) {
							spDiv--;
						}
						int spPt = 0;
						if (spDiv != 0) {
							spDist += (double)spAdd / (double)spDiv - spAdd / spDiv;
							spPt = (int)spDist;
							spDist -= spPt;
							spPt += spAdd / spDiv;
						}
						if (count > 1) {
							spPt = 0;
						}

						// The advance subtracts spPt but always moves at least 1 px.
						if ((charSize.Width - spPt) > 0) {
							x += (charSize.Width - spPt);
						} else {
							x++;
						}

						// Shrink-to-fit stops drawing once x passes the cell edge, measured
						// against the height for angles of plus or minus 90.
						if (fSFit != 0)
						{
							if (angle == -90 || angle == 90)
							{
								if (x >= rc.Height)
								{
									bCheck = false;
								}
							}
							else
							{
								if (x >= rc.Width)
								{
									bCheck = false;
								}
							}

							if (!bCheck)
							{
								break;
							}
						}
						if (c >= 256)
						{
							spCheck = true;
						}
						if ((tSpase < (drawtext.Length - 1)) && drawtext[tSpase + 1] >= 256)
						{
							spCheck = true;
						}
						// Justified lines, except the last and those ended by a newline, and every
						// distributed line, add free width divided by justCount after a wide
						// character or before one.
						if (alcH == (int)Halign.hlcJustify && spCheck && nCount != lnCount - 1 && sUline[nCount] == 0)
						{
							x += ((rc.Width - rc.X - width) / ((justCount[nCount] <= 0) ? 1 : justCount[nCount]));
						}
						if (alcH == (int)Halign.hlcDistributed && spCheck)
						{
							x += ((rc.Width - rc.X - width - ofsVert - 2 * sIdntWidth) / ((justCount[nCount] <= 0) ? 1 : justCount[nCount]));
						}
						bSpace = false;
						break;
					}

					if (!bCheck)
					{
						break;
					}
				}
			}

			font.Dispose();
		}

		/// <summary>
		/// Lays out text as vertical columns of stacked glyphs: characters run down a column until
		/// a newline or, when wrapping or justifying, until sHeight is reached, and columns are
		/// placed right to left. Bracket-like characters are drawn turned 90 degrees and small kana
		/// and ideographic punctuation are shifted. Like TextOut it runs a layout pass, a
		/// per-column metrics pass and a drawing pass.
		/// </summary>
		public void TextOutR(TextInfo[] textInfo, int count, Rectangle org, Rectangle rc, int alcO97, int alcV, int alcK, int alcH, int fSFit, int sIdnt, Rectangle clip, int angle)
		{
			string fontname = (!string.IsNullOrEmpty(textInfo[0].fontName) ? textInfo[0].fontName : fontName);
			double dpointD = textInfo[0].fontPoint != 0 ? textInfo[0].fontPoint : fontPoint;
			int fontstyle = textInfo[0].fontStyle != 0 ? textInfo[0].fontStyle : fontStyle;
			int fontuline = textInfo[0].fontULine != 0 ? textInfo[0].fontULine : fontULine;

			double dpoint;
			bool isMbcs = true;
			bool isInfo = false;

			FontStyle fs = FontStyle.Regular;
			if ((fontstyle & FONT_BOLD) != 0)
			{
				fs |= FontStyle.Bold;
			}
			if ((fontstyle & FONT_ITALIC) != 0)
			{
				fs |= FontStyle.Italic;
			}
			if ((fontstyle & FONT_STRIKE) != 0)
			{
				fs |= FontStyle.Strikeout;
			}

			// This first font only measures the digit width; it is replaced at zoom size before
			// layout.
			int size = (int)(dpiX * pageZoom / 100 * dpointD / 72);
			Font font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel,
				(isMbcs ? (byte)128 : (byte)0));

			RectangleF fp = graphics.MeasureCharacterRanges("0123456789", font);

			Size charSize = new Size((int)fp.Width / 10, (int)fp.X);
			int itSize = charSize.Width;
			int ti_cy = charSize.Height;

			int lnCount = 0;
			List<int> ofsLine = new List<int>();
			List<int> colLine = new List<int>();
			List<int> mbcCount = new List<int>();
			List<int> charNum = new List<int>();
			List<int> hSpace = new List<int>();
			List<int> ySpace = new List<int>();
			List<int> sUline = new List<int>();
			List<List<Size>> ptPos = new List<List<Size>>();

			Color color = Color.Black;
			// Horizontal gap between columns.
			int pitch = Tools.Round9(6 * dpiX * zoom / 100, 300.0);

			UVSString text = new UVSString();
			UVSString drawtext = new UVSString();

			uint c;
			int nCount = 0;
			int keepMbcs = 0;
			int save_i = 0;
			bool bWait = true;
			bool ULinColor = false;
			bool bStop;
			int len;

			ofsLine.Add(0);
			colLine.Add(0);
			sUline.Add(0);
			ySpace.Add(0);

			int numHyp = 0;
			int tY = 0;
			int sIdntY = 0;
			// Indent as the em height in pixels times the indent level.
			if (sIdnt != 0) {
				sIdntY = (int)(dpointD * dpiY * zoom / 100.0 / 72.0) * sIdnt;
			}

			// Available column height: the cell height converted from the page scale to zoom, less
			// the indent.
			int sHeight = (org.Height - org.Y) * 100 / Tools.Round5(pageZoom * 100, 96.0);
			sHeight = (sHeight * zoom / 100) - sIdntY;
			int idnt = 0;
			int len2 = 0;

			// UVSStringを作成
			text.Value = textInfo[len2].text;
			for (len2 = 1; len2 < count; len2++)
			{
				text += 12;
				text += textInfo[len2].text;
			}

			dpoint = dpointD;
			if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
			{
				dpoint = (dpoint * 2.0) / 3.0;
			}

			fs = FontStyle.Regular;
			if ((fontstyle & FONT_BOLD) != 0)
			{
				fs |= FontStyle.Bold;
			}
			if ((fontstyle & FONT_ITALIC) != 0)
			{
				fs |= FontStyle.Italic;
			}
			if ((fontstyle & FONT_STRIKE) != 0)
			{
				fs |= FontStyle.Strikeout;
			}

			font.Dispose();
			size = (int)(dpiX * zoom / 100 * dpoint / 72);
			font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel, (isMbcs ? (byte)128 : (byte)0));

			len2 = 0;
			for (nCount = 0; nCount < text.Length; nCount++) {
				if (ptPos.Count == lnCount)
				{
					ptPos.Add(new List<Size>());
				}
				c = text[nCount];
				switch ((int)c)
				{
				case 2:
				case 3:
				case 4:
				case 13:
					continue;
				// Code 1 turns General alignment into Right.
				case 1:
					alcH = alcH != (int)Halign.hlcGeneral ? alcH : (int)Halign.hlcRight;
					continue;
				case 11:
					nCount++;
					continue;
				case 12:
					// フォント設定箇所で切替
					if (textInfo.Length <= len2 + 1) {
						continue;
					}
					isInfo = true;
					len2++;

					if (!string.IsNullOrEmpty(textInfo[len2].fontName))
					{
						fontname = textInfo[len2].fontName;
					}
					dpointD = textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint;
					fontstyle = textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle;
					fontuline = textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine;
					dpoint = dpointD;
					if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
					{
						dpoint = (dpoint * 2.0) / 3.0;
					}

					fs = FontStyle.Regular;
					if ((fontstyle & FONT_BOLD) != 0)
					{
						fs |= FontStyle.Bold;
					}
					if ((fontstyle & FONT_ITALIC) != 0)
					{
						fs |= FontStyle.Italic;
					}
					if ((fontstyle & FONT_STRIKE) != 0)
					{
						fs |= FontStyle.Strikeout;
					}

					font.Dispose();
					size = (int)(dpiX * zoom / 100 * dpoint / 72);
					font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel, (isMbcs ? (byte)128 : (byte)0));
					continue;
				}

				if ((c >= 256) || (c == 92)) {
					if (!isMbcs) {
						isInfo = true;
					}
					isMbcs = true;
				} else {
					if (isMbcs) {
						isInfo = true;
					}
					isMbcs = false;
				}
				if (isInfo) {
					isInfo = false;
					dpoint = dpointD;
					if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
					{
						dpoint = (dpoint * 2.0) / 3.0;
					}

					fs = FontStyle.Regular;
					if ((fontstyle & FONT_BOLD) != 0)
					{
						fs |= FontStyle.Bold;
					}
					if ((fontstyle & FONT_ITALIC) != 0)
					{
						fs |= FontStyle.Italic;
					}
					if ((fontstyle & FONT_STRIKE) != 0)
					{
						fs |= FontStyle.Strikeout;
					}

					font.Dispose();
					size = (int)(dpiX * zoom / 100 * dpoint / 72);
					font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel, (isMbcs ? (byte)128 : (byte)0));

					fp = graphics.MeasureCharacterRanges("0123456789", font);
					itSize = (int)fp.Width / 10;
					ti_cy = (int)fp.Height;
				}
				bool isWide = c >= 256;
				len = 1;
				if ((c >= 48) && (c <= 57)) {
					charSize.Width = itSize;
					charSize.Height = ti_cy;
				} else {
					UVSString cText = new UVSString(UVSString.ConvertFromUtf32(c));
					fp = graphics.MeasureCharacterRanges(cText, font);
					charSize.Width = ((int)fp.Width != 0) ? (int)fp.Width : itSize;
					charSize.Height = ((int)fp.Height != 0) ? (int)fp.Height : ti_cy;
				}
				// Each glyph takes 110 percent of its height, which gives the spacing within a
				// column.
				charSize.Height = charSize.Height * 11 / 10;

				bStop = false;
				// Height-based wrapping applies only to justified or distributed text or when alcK
				// is set.
				if (alcH == (int)Halign.hlcJustify || alcH == (int)Halign.hlcDistributed || alcV == (int)Valign.vlcJustify || alcV == (int)Valign.vlcDistributed || alcK != 0)
				{
					if (tY + charSize.Height >= sHeight)
					{
						bStop = true;
					}
				}

				if (c == 10) {
					bStop = true;
				}
				// 改行指示あり、または収まらない場合に分割
				if (!bWait && bStop && (c != 32) && (c != 12288)) {
					// A newline ends the column, is stepped over and marks the column in sUline so
					// vertical justification leaves it alone.
					if (c == 10) {
						sUline.Add(1);
						nCount++;
						save_i = nCount;
					} else if ((text[save_i] == 12) && (len2 > 0)) {
						len2--;
					}
					if (isWide && ULinColor) {
						save_i = nCount;
					}
					colLine[lnCount] = save_i - ofsLine[lnCount];
					nCount = save_i;
					lnCount++;

					ofsLine.Add(nCount);
					colLine.Add(0);
					sUline.Add(0);
					ySpace.Add(0);
					tY = 0;
					nCount--;
					bWait = true;
					ULinColor = false;
				} else {
					if (!isWide) {
						if (c == 32) {
							if (keepMbcs != 0) {
								ULinColor = true;
							}
							save_i = nCount + len;
						} else {
							keepMbcs++;
						}
						if (ULinColor == false) {
							save_i = nCount + len;
						}
					} else {
						ULinColor = true;
						save_i = nCount + len;
					}

					// During layout hSpace tracks the widest glyph in each column.
					if (hSpace.Count <= lnCount)
					{
						hSpace.Add(charSize.Width);
					}
					else if (hSpace[lnCount] < charSize.Width)
					{
						hSpace[lnCount] = charSize.Width;
					}
					ptPos[lnCount].Add(charSize);
					if (c == 10) {
						nCount--;
					}
					tY += charSize.Height;
					nCount += len - 1;
					bWait = false;
				}
			}

			// Length of the last column, then lnCount becomes the number of columns.
			colLine[lnCount] = nCount - ofsLine[lnCount];
			lnCount++;
			isMbcs = true;
			isInfo = true;
			fontname = this.fontName;
			dpointD = this.fontPoint;
			fontstyle = this.fontStyle;
			fontuline = this.fontULine;
			len2 = 0;

			if (!string.IsNullOrEmpty(textInfo[len2].fontName))
			{
				fontname = textInfo[len2].fontName;
			}
			dpointD = textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint;
			fontstyle = textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle;
			fontuline = textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine;

			int space = 0;
			// Metrics pass: per column recomputes ySpace (total glyph height), charNum and
			// mbcCount, and sets hSpace to the width of a reference glyph measured in the current
			// font, which becomes the column width.
			for (nCount = 0; nCount < lnCount; nCount++) {
				drawtext = text.Substring(ofsLine[nCount], colLine[nCount]);

				if (hSpace.Count <= nCount)
				{
					hSpace.Add(0);
				}
				else
				{
					hSpace[nCount] = 0;
				}

				if (ySpace.Count <= nCount)
				{
					ySpace.Add(0);
				}
				else
				{
					ySpace[nCount] = 0;
				}

				if (mbcCount.Count <= nCount)
				{
					mbcCount.Add(0);
				}
				else
				{
					mbcCount[nCount] = 0;
				}

				if (charNum.Count <= nCount)
				{
					charNum.Add(0);
				}
				else
				{
					charNum[nCount] = 0;
				}

				// An empty column, as from consecutive newlines, still takes the last measured
				// column width.
				if (drawtext.Length == 0) {
					if (hSpace[nCount] < space) {
						hSpace[nCount] = space;
					}
					continue;
				}

				numHyp = 0;
				int pos = 0;
				for (int k = 0; k < colLine[nCount]; k++) {
					if (k >= drawtext.Length)
					{
						break;
					}
					c = drawtext[k];
					switch ((int)c)
					{
					case 1:
					case 2:
					case 3:
					case 13:
						continue;
					case 12:
						if (textInfo.Length <= len2 + 1)
						{
							continue;
						}
						isInfo = true;
						len2++;
						if (!string.IsNullOrEmpty(textInfo[len2].fontName))
						{
							fontname = textInfo[len2].fontName;
						}
						dpointD = textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint;
						fontstyle = textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle;
						fontuline = textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine;

						if (textInfo[len2].textColor != Color.Empty)
						{
							color = textInfo[len2].textColor;
						}
						else
						{
							color = document.GetPalette((short)textInfo[len2].fontColor);
						}
						continue;
					case 11:
						k++;
						continue;
					}

					if ((c >= 256) || (c == 92)) {
						if (!isMbcs) {
							isInfo = true;
						}
						isMbcs = true;
					} else {
						if (isMbcs) {
							isInfo = true;
						}
						isMbcs = false;
					}

					// A change between rotated and upright characters forces a font rebuild.
					if (angle != GetAngle(UVSString.ConvertFromUtf32(c)))
					{
						angle = GetAngle(UVSString.ConvertFromUtf32(c));
						isInfo = true;
					}

					// 文字間隔の取得
					if (isInfo) {
						isInfo = false;
						dpoint = dpointD;
						if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
						{
							dpoint = (dpoint * 2.0) / 3.0;
						}

						fs = FontStyle.Regular;
						if ((fontstyle & FONT_BOLD) != 0)
						{
							fs |= FontStyle.Bold;
						}
						if ((fontstyle & FONT_ITALIC) != 0)
						{
							fs |= FontStyle.Italic;
						}
						if ((fontstyle & FONT_STRIKE) != 0)
						{
							fs |= FontStyle.Strikeout;
						}

						font.Dispose();
						size = (int)(dpiX * zoom / 100 * dpoint / 72);
						font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel, (isMbcs ? (byte)128 : (byte)0));

						fp = graphics.MeasureCharacterRanges("■", font);
						space = (int)fp.Width;
						idnt = (int)(fp.X / 2);
					}
					
					List<Size> pPtr = ptPos[nCount];
					// When the column's size list is shorter than its glyphs, the last measured
					// size is appended.
					if (pPtr.Count <= pos)
					{
						pPtr.Add(new Size((int)fp.Width, (int)fp.Height));
					}

					Size it_size = pPtr[pos];
					if (c != 10) {
						// A trailing space that would overflow sHeight while wrapping is not
						// counted in the column height.
						if (!((sHeight < (ySpace[nCount] + it_size.Height)) && (alcK != 0) && (c == 32 || c == 12288))) {
							ySpace[nCount] += it_size.Height;
						}
					}

					if (hSpace[nCount] < space) {
						hSpace[nCount] = space;
					}
					// 文字数取得
					len = 1;
					// mbcCount counts wide characters other than the first in the column, the gaps
					// vertical justification widens: such a character sets numHyp to 2 while len
					// stays 1. Three wide characters in a column give 2.
					if ((k != 0) && (c > 256)) {
						numHyp = 2;
					}

					charNum[nCount] += 1;

					if ((numHyp == 1 && len == 2) ||
						(numHyp == 2 && len == 2) ||
						(numHyp == 2 && len == 1)) {
						mbcCount[nCount] += 1;
					}
					numHyp = len;
					pos++;
				}
			}

			int szTalA = 0;

			// 最大描画幅と行間ピッチを算出
			for (nCount = 0; nCount < lnCount; nCount++) {
				// szTalA is the total width of all columns plus the pitch between them.
				szTalA += hSpace[nCount];
			}
			if (lnCount > 1) {
				szTalA += pitch * (lnCount - 1);
			}

			isMbcs = true;
			isInfo = true;
			fontname = this.fontName;
			dpointD = this.fontPoint;
			fontstyle = this.fontStyle;
			fontuline = this.fontULine;
			len2 = 0;

			if (!string.IsNullOrEmpty(textInfo[len2].fontName))
			{
				fontname = textInfo[len2].fontName;
			}
			dpointD = textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint;
			fontstyle = textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle;
			fontuline = textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine;
			if (textInfo[len2].textColor != Color.Empty)
			{
				color = textInfo[len2].textColor;
			}
			else
			{
				color = document.GetPalette((short)textInfo[len2].fontColor);
			}

			// Shrink-to-fit per mille against the available height: sHeight 80 against a tallest
			// column of 100 gives 800.
			int wh_per = 1000;
			if (alcK == 0 && fSFit != 0)
			{
				int wssMax = 0;
				for (nCount = 0; nCount < lnCount; nCount++)
				{
					if (wssMax < ySpace[nCount])
					{
						wssMax = ySpace[nCount];
					}
				}
				if (sHeight < wssMax)
				{
					isInfo = true;
					wh_per = (sHeight * 1000 / wssMax);
				}
			}

			int x = 0;
			int y = 0;
			// Drawing pass over columns.
			for (nCount = 0; nCount < lnCount; nCount++)
			{
				drawtext = text.Substring(ofsLine[nCount], colLine[nCount]);

				if (nCount > 0)
				{
					y += (ySpace[nCount - 1] * wh_per / 1000 + Tools.Round9(5 * dpiY * zoom / 100, 300.0));
				}
				// 語句の行単位配置取りだし
				if (drawtext.Length == 0) {
					continue;
				}

				// The column's scaled height, used for vertical alignment.
				int width = ySpace[nCount] * wh_per / 1000;
				x = (rc.X - idnt);

				int a;
				// Columns after this one lie to its left, so their widths plus pitch are added,
				// which puts the first column rightmost. Left alignment ends the last column at
				// rc.X, centre and right shift the whole block, and justify or distributed with
				// several columns spread the free width between them.
				switch (alcH)
				{
				case (int)Halign.hlcLeft:
					for (a = nCount + 1; a < lnCount; a++)
					{
						x += hSpace[a] + pitch;
					}
					break;
				case (int)Halign.hlcGeneral:
				case (int)Halign.hlcCenter:
					x += (((rc.Width - rc.X) - (szTalA)) / 2);
					for (a = nCount + 1; a < lnCount; a++)
					{
						x += hSpace[a] + pitch;
					}
					break;
				case (int)Halign.hlcRight:
					x = ((rc.Width - (szTalA)) - idnt);
					for (a = nCount + 1; a < lnCount; a++)
					{
						x += hSpace[a] + pitch;
					}
					break;
				case (int)Halign.hlcJustify:
					if (lnCount == 1)
					{
						x = ((rc.Width - (szTalA)) - idnt);
						for (a = nCount + 1; a < lnCount; a++)
						{
							x += hSpace[a] + pitch;
						}
					}
					else
					{
						for (a = nCount + 1; a < lnCount; a++)
						{
							x += hSpace[a] + pitch;
						}
						x += (rc.Width - rc.X - szTalA) * (lnCount - nCount - 1) / (lnCount > 1 ? (lnCount - 1) : 1);
					}
					break;
				case (int)Halign.hlcDistributed:
					if (lnCount == 1)
					{
						x += (rc.Width - rc.X - szTalA) / 2;
						for (a = nCount + 1; a < lnCount; a++)
						{
							x += hSpace[a] + pitch;
						}
					}
					else
					{
						for (a = nCount + 1; a < lnCount; a++)
						{
							x += hSpace[a] + pitch;
						}
						x += (rc.Width - rc.X - szTalA) * (lnCount - nCount - 1) / (lnCount > 1 ? (lnCount - 1) : 1);
					}
					break;
				}

				// 文字列の描画処理
				y = (rc.Y);
				// Vertical start of the column: top, centred, bottom, or for distributed a
				// single-character column centred.
				switch (alcV)
				{
				case (int)Valign.vlcCenter:
					y += (rc.Height - rc.Y - width) / 2;
					break;
				case (int)Valign.vlcBottom:
					y = (rc.Height - width);
					break;
				case (int)Valign.vlcDistributed:
					if (charNum[nCount] == 1)
					{
						y += (rc.Height - rc.Y - ySpace[nCount]) / 2;
					}
					break;
				}

				// 各文字の配置処理
				bool bSpace = false;
				int ofsHrzn = 0;
				int ofsVert = 0;
				Point[] basePt = new Point[2];
				basePt[0].X = basePt[0].Y = basePt[1].X = basePt[1].Y = int.MaxValue;
				// Underline weight derived from the column width.
				int sizeLine = hSpace[nCount] * 110;

				int pos = 0;
				for (int k = 0; k < colLine[nCount]; k++) {
					if (k >= drawtext.Length)
					{
						break;
					}
					c = drawtext[k];
					switch ((int)c)
					{
					case 1:
					case 2:
					case 13:
						continue;
					case 3:
						bSpace = true;
						continue;
					case 11:
						if (drawtext.Length <= k + 1) {
							continue;
						}
						color = document.GetPalette((short)drawtext[k + 1]);
						k++;
						continue;
					case 12:
						if (textInfo.Length <= len2 + 1) {
							continue;
						}
						isInfo = true;
						len2++;

						if (!string.IsNullOrEmpty(textInfo[len2].fontName))
						{
							fontname = textInfo[len2].fontName;
						}
						dpointD = textInfo[len2].fontPoint != 0 ? textInfo[len2].fontPoint : fontPoint;
						fontstyle = textInfo[len2].fontStyle != 0 ? textInfo[len2].fontStyle : fontStyle;
						fontuline = textInfo[len2].fontULine != 0 ? textInfo[len2].fontULine : fontULine;

						if (textInfo[len2].textColor != Color.Empty)
						{
							color = textInfo[len2].textColor;
						}
						else
						{
							color = document.GetPalette((short)textInfo[len2].fontColor);
						}
						continue;
					}

					if ((c >= 256) || (c == 92)) {
						if (!isMbcs) {
							isInfo = true;
						}
						isMbcs = true;
					} else {
						if (isMbcs) {
							isInfo = true;
						}
						isMbcs = false;
					}

					if (angle != GetAngle(UVSString.ConvertFromUtf32(c)))
					{
						angle = GetAngle(UVSString.ConvertFromUtf32(c));
						isInfo = true;
					}

					if (isInfo) {
						basePt[0].X = basePt[0].Y = basePt[1].X = basePt[1].Y = int.MaxValue;
						isInfo = false;
						dpoint = dpointD;
						if (((fontstyle & FONT_SUPER) != 0) || ((fontstyle & FONT_SUB) != 0))
						{
							dpoint = (dpoint * 2.0) / 3.0;
						}

						fs = FontStyle.Regular;
						if ((fontstyle & FONT_BOLD) != 0)
						{
							fs |= FontStyle.Bold;
						}
						if ((fontstyle & FONT_ITALIC) != 0)
						{
							fs |= FontStyle.Italic;
						}
						if ((fontstyle & FONT_STRIKE) != 0)
						{
							fs |= FontStyle.Strikeout;
						}

						font.Dispose();
						size = (int)(dpiY * zoom / 100 * dpoint / 72 * wh_per / 1000.0);
						font = GetFontObject(fontname, (size > 0 ? size : 1), fs, GraphicsUnit.Pixel, (isMbcs ? (byte)128 : (byte)0));
					}
					len = 1;
					Size it_size = ptPos[nCount][pos];
					charSize.Width = it_size.Width * wh_per / 1000;
					charSize.Height = it_size.Height * wh_per / 1000;
					if (!bSpace) {
						Region rgnOld = graphics.Graphics.Clip;
						// The clip is widened by the column width when the glyph is rotated.
						Region rgnTable = new Region(new Rectangle(clip.X, clip.Y, clip.Width - clip.X + 1 + ((angle != 0) ? hSpace[nCount] : 0), clip.Height - clip.Y + 1));

						// Centres the glyph in the column and adds the GetOffset shift; rotated
						// glyphs use a fixed fraction of the glyph height instead, 85 percent on
						// PDF and 105 elsewhere.
						ofsHrzn = (hSpace[nCount] - it_size.Width) / 2 * wh_per / 1000;
						ofsHrzn += GetOffset(UVSString.ConvertFromUtf32(c), charSize).Width;
						ofsVert = GetOffset(UVSString.ConvertFromUtf32(c), charSize).Height;

						if (angle != 0)
						{
							if (graphics.GraphicsMode == GraphicsMode.Pdf)
							{
								ofsHrzn = charSize.Height * 85 / 100;
							}
							else
							{
								ofsHrzn = charSize.Height * 105 / 100;
							}
						}

						int dx = x + ofsHrzn;
						int dy = y + ofsVert;

						rgnTable.Intersect(rgnOld);
						graphics.SetClip(rgnTable, CombineMode.Replace);

						int rtX = 0;
						int rtY = 0;
						Point pt = new Point(dx, dy);
						Matrix oldMatrix = graphics.Transform;

						if (angle != 0)
						{
							Matrix wtrans = new Matrix();
							wtrans.RotateAt(angle, pt, MatrixOrder.Prepend);

							graphics.Transform = wtrans;
							wtrans.Dispose();
							rtX = (int)(offset.X * Math.Cos(-angle * dblPai / 180) - offset.Y * Math.Sin(-angle * dblPai / 180));
							rtY = (int)(offset.X * Math.Sin(-angle * dblPai / 180) + offset.Y * Math.Cos(-angle * dblPai / 180));
						}

						Font drawfont = font;
						// PDF fonts are created in points, converting the pixel size with 72 /
						// dpiY; that extra font is disposed after drawing.
						if (graphics.GraphicsMode == GraphicsMode.Pdf)
						{
							size = (int)(font.Size * 72 / dpiY);
							drawfont = GetFontObject(font.Name, (size > 0 ? size : 1), font.Style);
						}

						string ms = drawtext.Substring(k, 1).ToString();
						// Rotated glyphs are drawn into a box with the column's extents swapped.
						if (angle != 0)
						{
							graphics.DrawString(ms, drawfont, new SolidBrush(color), new RectangleF(dx + rtX, dy + rtY, clip.Height - (y + ofsVert), clip.Width - x));
						}
						else
						{
							RectangleF valRect = new RectangleF(dx + rtX, dy + rtY, clip.Width - (x + ofsHrzn), clip.Height - (y + ofsVert));
							valRect.Width = valRect.X + charSize.Width;
							valRect.Height = valRect.Y + charSize.Height;
							graphics.DrawString(ms, drawfont, new SolidBrush(color), valRect);
						}
						// アンダーライン処理
						if (fontuline != 0) {
							// The underline runs down the right side of the column.
							if (basePt[0].X == int.MaxValue)
							{
								basePt[0] = new Point(x + hSpace[nCount] * wh_per / 1000, y);
							}
							basePt[1] = new Point(basePt[0].X, y + charSize.Height);
							if (fontuline == 2)
							{
								PolylineEx(basePt, 2, sizeLine * 2, 33u, color, Color.White, null);
							}
							else
							{
								PolylineEx(basePt, 2, sizeLine, 1u, color, Color.White, null);
							}
							basePt[0] = basePt[1];
						}

						if (angle != 0)
						{
							graphics.Transform = oldMatrix;
						}

						graphics.ResetClip(rgnOld, CombineMode.Replace);
						rgnTable.Dispose();
						rgnOld.Dispose();
						oldMatrix.Dispose();
						if (drawfont != font)
						{
							drawfont.Dispose();
						}
					}

					// Moves down by the glyph height.
					pos++;
					y += charSize.Height;

					// Justified columns, except the last and those ended by a newline, and every
					// distributed column, add free height divided by mbcCount after a wide
					// character.
					if (alcV == (int)Valign.vlcJustify)
					{
						if ((len == 2 || c >= 256) && nCount != (lnCount - 1) && sUline[nCount] == 0)
						{
							y += (rc.Height - rc.Y - width) / ((mbcCount[nCount] <= 0) ? 1 : mbcCount[nCount]);
						}
					}

					if (alcV == (int)Valign.vlcDistributed)
					{
						if (len == 2 || c >= 256)
						{
							y += (rc.Height - rc.Y - width) / ((mbcCount[nCount] <= 0) ? 1 : mbcCount[nCount]);
						}
					}

					bSpace = false;
				}
			}

			font.Dispose();
		}
		#endregion

		/// <summary>
		/// Tries the requested font; if construction throws, retries with a style from
		/// SelectFontStyle, and finally uses the generic sans serif family with the original style.
		/// A font is always returned and the caller disposes it.
		/// </summary>
		private Font GetFontObject(string fontName, float fontSize, FontStyle fontStyle, GraphicsUnit unit, byte b)
		{
			Font font = null;

			try
			{
				font = new Font(fontName, fontSize, fontStyle, unit, b);
			}
			catch
			{
				try
				{
					FontStyle fontstyle = SelectFontStyle(fontName, fontStyle);
					font = new Font(fontName, fontSize, fontstyle, unit, b);
				}
				catch
				{
					font = new Font(FontFamily.GenericSansSerif, fontSize, fontStyle, unit, b);
				}
			}

			return font;
		}

		/// <summary>
		/// Same fallback chain without unit or charset, giving a point-sized font as the PDF branch
		/// of TextOutR needs.
		/// </summary>
		private Font GetFontObject(string fontName, float fontSize, FontStyle fontStyle)
		{
			Font font = null;

			try
			{
				font = new Font(fontName, fontSize, fontStyle);
			}
			catch
			{
				try
				{
					FontStyle fontstyle = SelectFontStyle(fontName, fontStyle);
					font = new Font(fontName, fontSize, fontstyle);
				}
				catch
				{
					font = new Font(FontFamily.GenericSansSerif, fontSize, fontStyle);
				}
			}

			return font;
		}

		/// <summary>
		/// Finds a style the family supports: the request plus Bold, plus Italic or plus both; if
		/// none exists, drops Italic and then Bold from the request and tries again, ending with
		/// the stripped style. Italic on a family with only Regular and Bold yields Bold. An
		/// unknown family makes the FontFamily constructor throw, which GetFontObject catches.
		/// </summary>
		private FontStyle SelectFontStyle(string fontName, FontStyle fontStyle)
		{
			FontFamily fontfamily = new FontFamily(fontName);
			FontStyle style = fontStyle;
			bool isBold = ((style & FontStyle.Bold) == FontStyle.Bold);
			bool isItalic = ((style & FontStyle.Italic) == FontStyle.Italic);
			while (true)
			{
				if (fontfamily.IsStyleAvailable(FontStyle.Bold | fontStyle))
				{
					style = FontStyle.Bold | fontStyle;
					break;
				}
				else if (fontfamily.IsStyleAvailable(FontStyle.Italic | fontStyle))
				{
					style = FontStyle.Italic | fontStyle;
					break;
				}
				else if (fontfamily.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic | fontStyle))
				{
					style = FontStyle.Bold | FontStyle.Italic | fontStyle;
					break;
				}
				else if (isItalic)
				{
					fontStyle &= ~FontStyle.Italic;
					isItalic = false;
				}
				else if (isBold)
				{
					fontStyle &= ~FontStyle.Bold;
					isBold = false;
				}
				else
				{
					style = fontStyle;
					break;
				}
			}
			return style;
		}

		/// <summary>
		/// Shift for glyphs in vertical columns: ideographic full stop and comma move right by two
		/// thirds of the width and up half the height, small kana move right and up by a seventh,
		/// other characters stay in place.
		/// </summary>
		private Size GetOffset(string str, Size size)
		{
			if (str[0] == '\x3002' || str[0] == '\x3001')
			{
				return new Size(size.Width * 2 / 3, -size.Height / 2);
			}
			if (str[0] == '\x3041' || str[0] == '\x3043' || str[0] == '\x3045' || str[0] == '\x3047' || str[0] == '\x3049' ||
				str[0] == '\x3083' || str[0] == '\x3085' || str[0] == '\x3087' || str[0] == '\x3063' ||
				str[0] == '\x30A1' || str[0] == '\x30A3' || str[0] == '\x30A5' || str[0] == '\x30A7' || str[0] == '\x30A9' ||
				str[0] == '\x30E3' || str[0] == '\x30E5' || str[0] == '\x30E7' || str[0] == '\x30C3')
			{
				return new Size(size.Width / 7, -size.Height / 7);
			}
			return new Size(0, 0);
		}

		/// <summary>
		/// Returns 90 for brackets, parentheses, dashes, long vowel marks and similar characters,
		/// which TextOutR draws turned in vertical columns, and 0 for all others.
		/// </summary>
		private int GetAngle(string str)
		{
			if (str[0] == '\xFF08' || str[0] == '\xFF09' || str[0] == '\xFF5C' || str[0] == '\x300C' || str[0] == '\x300D' ||
				str[0] == '\x300E' || str[0] == '\x300F' || str[0] == '\xFF5B' || str[0] == '\xFF5D' || str[0] == '\xFF3B' ||
				str[0] == '\xFF3D' || str[0] == '\x3014' || str[0] == '\x3015' || str[0] == '\x3008' || str[0] == '\x3009' ||
				str[0] == '\x300A' || str[0] == '\x300B' || str[0] == '\x3010' || str[0] == '\x3011' || str[0] == '\xFF5E' ||
				str[0] == '\xFF1D' || str[0] == '\x30FC' || str[0] == '\x2015' || str[0] == '\x2010' || str[0] == '\xFF3F' ||
				str[0] == '\x2225' || str[0] == '\x2025' || str[0] == '\x2026' || str[0] == '\x3013' || str[0] == '(' ||
				str[0] == ')' || str[0] == '{' || str[0] == '}' || str[0] == '\xFF62' || str[0] == '\xFF63' || str[0] == '[' || str[0] == ']' || str[0] == '<' || str[0] == '>' || str[0] == '\xFF70')
			{
				return 90;
			}

			return 0;
		}

		/// <summary>
		/// With linepat null, style is decoded (bits 0 to 3 dash pattern, bits 4 to 7 compound
		/// line, bits 8 to 13 bitmap overlay) and the method calls itself with a built pattern.
		/// With linepat given, it walks each segment and draws dashes of width ConvertValue(weight)
		/// as filled quadrilaterals, or discs for dotted styles, joining corners through
		/// MakePolyPoint.
		/// </summary>
		public void PolylineEx(Point[] pt, int cnt, int weight, uint style, Color foreColor, Color backColor, int[] linepat) {
			// Effective zoom percentage, used to scale the bitmap overlay.
			int zm = zoom * 96 / pageZoom;
			Point[] point;

			// linepat = null の時は線種による分割
			if (linepat == null) {
				// Style 9 draws the whole path with dotted style 10 and then each segment on its
				// own with the low four bits cleared; what the segments add depends on the
				// remaining style bits.
				if ((style & 15u) == 9u) {
					style &= ~15u;
					PolylineEx(pt, cnt, weight, style | 10u, foreColor, backColor, linepat);
					for (int i = 0; i < cnt - 1; i++)
					{
						Point[] ps = new Point[2];
						ps[0] = pt[i];
						ps[1] = pt[i + 1];
						PolylineEx(ps, 2, weight, style, foreColor, backColor, linepat);
					}
					return;
				}

				int[] _lp = new int[10];
				int[] _lpe = new int[10];
				int lpcnt = 0;
				int ptCount;
				int ij;

				//太さは最低3/4ptは確保
				if (weight < 3175) {
					// Pattern lengths below are derived from the raised weight.
					weight = 3175;
				}
				// Dash tables in weight units, dash then gap: 3 equal, 14 three to one, 4 four to
				// three, 6 eight to three, 5, 7 and 8 add one or two short dash-gap pairs, 2 and
				// 10 a dot period of 12700 up to weight 6350 and twice the weight above; anything
				// else is -1, a solid line.
				switch ((int)(style & 15u))
				{
				case 2:
				case 10:
					_lp[0] = weight <= 6350 ? 12700 : weight * 2;
					lpcnt = 1;
					break;
				case 3:
					_lp[0] = weight;
					_lp[1] = weight;
					lpcnt = 2;
					break;
				case 14:
					_lp[0] = weight * 3;
					_lp[1] = weight;
					lpcnt = 2;
					break;
				case 4:
					_lp[0] = weight * 4;
					_lp[1] = weight * 3;
					lpcnt = 2;
					break;
				case 5:
					_lp[0] = weight * 4;
					_lp[1] = weight * 3;
					_lp[2] = weight;
					_lp[3] = weight * 3;
					lpcnt = 4;
					break;
				case 6:
					_lp[0] = weight * 8;
					_lp[1] = weight * 3;
					lpcnt = 2;
					break;
				case 7:
					_lp[0] = weight * 8;
					_lp[1] = weight * 3;
					_lp[2] = weight;
					_lp[3] = weight * 3;
					lpcnt = 4;
					break;
				case 8:
					_lp[0] = weight * 8;
					_lp[1] = weight * 3;
					_lp[2] = weight;
					_lp[3] = weight * 3;
					_lp[4] = weight;
					_lp[5] = weight * 3;
					lpcnt = 6;
					break;
				default:
					_lp[0] = -1;
					lpcnt = 1;
					break;
				}

				// Compound lines become parallel strokes offset with MakePolyPoint: 32 two
				// third-weight strokes on either side; 64 and 48 a fifth-weight and a
				// three-fifths-weight stroke on opposite sides, swapped between them; 80 two
				// sixth-weight outer strokes and a third-weight centre. Dash lengths shrink in the
				// same ratio. For weight 12700 with 32 each stroke gets weight 4233.
				switch ((int)(style & 240u))
				{
				case 32:
					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					// Stops at the first 0 or -1 entry so a solid pattern stays solid.
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] /= 3;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, true, ConvertValue((uint)weight / 3u), false);
					PolylineEx(point, ptCount, weight / 3, style, foreColor, backColor, _lpe);

					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] /= 3;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, false, ConvertValue((uint)weight / 3u), false);
					PolylineEx(point, ptCount, weight / 3, style, foreColor, backColor, _lpe);
					break;

				case 64:
					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] / 5;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, false, ConvertValue((uint)(weight * 2) / 5u), false);
					PolylineEx(point, ptCount, weight / 5, style, foreColor, backColor, _lpe);

					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] * 3 / 5;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, true, ConvertValue((uint)weight / 5u), false);
					PolylineEx(point, ptCount, weight * 3 / 5, style, foreColor, backColor, _lpe);
					break;

				case 48:
					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] / 5;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, true, ConvertValue((uint)(weight * 2) / 5u), false);
					PolylineEx(point, ptCount, weight / 5, style, foreColor, backColor, _lpe);

					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] * 3 / 5;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, false, ConvertValue((uint)weight / 5u), false);
					PolylineEx(point, ptCount, weight * 3 / 5, style, foreColor, backColor, _lpe);
					break;

				case 80:
					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] / 6;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, false, ConvertValue((uint)(weight * 5) / 12u), false);
					PolylineEx(point, ptCount, weight / 6, style, foreColor, backColor, _lpe);

					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] / 6;
					}
					ptCount = cnt;
					point = MakePolyPoint(pt, ref ptCount, true, ConvertValue((uint)(weight * 5) / 12u), false);
					PolylineEx(point, ptCount, weight / 6, style, foreColor, backColor, _lpe);

					for (ij = 0; ij < lpcnt; ij++)
					{
						_lpe[ij] = _lp[ij];
					}
					for (ij = 0; (_lpe[ij] != 0 && _lpe[ij] != -1 && ij < lpcnt); ij++)
					{
						_lpe[ij] = _lpe[ij] / 3;
					}
					PolylineEx(pt, cnt, weight / 3, style, foreColor, backColor, _lpe);
					break;

				// Plain lines are drawn once with the base pattern unless style is 0.
				default:
					if (style != 0)
					{
						PolylineEx(pt, cnt, weight, style, foreColor, backColor, _lp);
					}
					break;
				}

				// A bitmap line style 1 to 48 fills the current clip bounds with the matching line
				// bitmap as a brush, scaled by dpiX * zm / 100 / 75 and at least 1; 96 dpi at zm
				// 100 gives 1.
				if (((style & 0x3F00u) >> 8) != 0)
				{
					RectangleF clip_ = graphics.Graphics.ClipBounds;
					int _mulZoom;
					_mulZoom = dpiX * zm / 100 / 75;
					if (_mulZoom == 0)
					{
						_mulZoom = 1;
					}
					if (!noDraw)
					{
						Bitmap bitmap = null;
						switch (((style & 0x3F00u) >> 8) - 1)
						{
						case 0:
							bitmap = Resources.line01;
							break;
						case 1:
							bitmap = Resources.line02;
							break;
						case 2:
							bitmap = Resources.line03;
							break;
						case 3:
							bitmap = Resources.line04;
							break;
						case 4:
							bitmap = Resources.line05;
							break;
						case 5:
							bitmap = Resources.line06;
							break;
						case 6:
							bitmap = Resources.line07;
							break;
						case 7:
							bitmap = Resources.line08;
							break;
						case 8:
							bitmap = Resources.line09;
							break;
						case 9:
							bitmap = Resources.line10;
							break;
						case 10:
							bitmap = Resources.line11;
							break;
						case 11:
							bitmap = Resources.line12;
							break;
						case 12:
							bitmap = Resources.line13;
							break;
						case 13:
							bitmap = Resources.line14;
							break;
						case 14:
							bitmap = Resources.line15;
							break;
						case 15:
							bitmap = Resources.line16;
							break;
						case 16:
							bitmap = Resources.line17;
							break;
						case 17:
							bitmap = Resources.line18;
							break;
						case 18:
							bitmap = Resources.line19;
							break;
						case 19:
							bitmap = Resources.line20;
							break;
						case 20:
							bitmap = Resources.line21;
							break;
						case 21:
							bitmap = Resources.line22;
							break;
						case 22:
							bitmap = Resources.line23;
							break;
						case 23:
							bitmap = Resources.line24;
							break;
						case 24:
							bitmap = Resources.line25;
							break;
						case 25:
							bitmap = Resources.line26;
							break;
						case 26:
							bitmap = Resources.line27;
							break;
						case 27:
							bitmap = Resources.line28;
							break;
						case 28:
							bitmap = Resources.line29;
							break;
						case 29:
							bitmap = Resources.line30;
							break;
						case 30:
							bitmap = Resources.line31;
							break;
						case 31:
							bitmap = Resources.line32;
							break;
						case 32:
							bitmap = Resources.line33;
							break;
						case 33:
							bitmap = Resources.line34;
							break;
						case 34:
							bitmap = Resources.line35;
							break;
						case 35:
							bitmap = Resources.line36;
							break;
						case 36:
							bitmap = Resources.line37;
							break;
						case 37:
							bitmap = Resources.line38;
							break;
						case 38:
							bitmap = Resources.line39;
							break;
						case 39:
							bitmap = Resources.line40;
							break;
						case 40:
							bitmap = Resources.line41;
							break;
						case 41:
							bitmap = Resources.line42;
							break;
						case 42:
							bitmap = Resources.line43;
							break;
						case 43:
							bitmap = Resources.line44;
							break;
						case 44:
							bitmap = Resources.line45;
							break;
						case 45:
							bitmap = Resources.line46;
							break;
						case 46:
							bitmap = Resources.line47;
							break;
						case 47:
							bitmap = Resources.line48;
							break;
						}
						DrawPattern(CreatePattern(bitmap, _mulZoom, foreColor, backColor, false), clip_);
					}
				}
				return;
			}

			double pp;
			bool bNext;
			bool bOrder;
			bool isLast;
			int ptr;
			int width;
			double rad;
			int gaip;
			int gaipl;
			int wLen;
			int wPtr;
			int wx = 0;
			int wy = 0;
			int gap;
			int gapt;
			int g;
			int[] lpat;
			Point[] gpPoint;
			Pen pen;
			SolidBrush sBrush;
			bool gapMake;

			// Quarter turn; each stroke edge is offset by gaip on one side and gaipl on the other
			// along the directions plus and minus pp from the segment.
			pp = 180 * dblPai / 360;
			bNext = true;
			bOrder = false;
			gapMake = false;
			// Dotted styles draw a disc of radius gaip at each dash start instead of a
			// quadrilateral.
			bool bCircle = ((style & 15u) == 2u || (style & 15u) == 10u);
			width = ConvertValue((uint)weight);
			if (width == 0)
			{
				width = 1;
			}
			gaip = width / 2;
			gaipl = gaip;
			lpat = linepat;
			ptr = 0;
			// Current dash or gap length in pixels; -1 becomes a length no segment reaches, so the
			// line never breaks, and 0 is raised to 1 to guarantee progress.
			gap = ConvertValue((uint)lpat[ptr]);
			if (lpat[ptr] == -1)
			{
				gap = 536870911;
			}
			if (gap == 0)
			{
				gap = 1;
			}
			gpPoint = new Point[5];
			point = new Point[5];

			pen = new Pen(foreColor);
			sBrush = new SolidBrush(foreColor);

			// Each segment is walked with g; bNext true means the current interval is a dash.
			for (int i = 0; i < cnt - 1; i++) {
				rad = GetRadian(pt, i);
				int nx = Math.Abs(pt[i].X - pt[i + 1].X);
				int ny = Math.Abs(pt[i].Y - pt[i + 1].Y);
				wLen = (int)(Math.Sqrt(nx * nx + ny * ny) + 0.5);
				g = 0;

				while (g < wLen)
				{
					// isLast means the interval runs past the segment end; its leftover is carried
					// into the next segment so the pattern continues around corners.
					isLast = (g + gap > wLen);
					gapt = isLast ? (wLen - g) : gap;

					while (bNext)
					{
						// bOrder means the start edge was already set from the previous corner
						// join, so it is not recomputed.
						if (bOrder) {
							bOrder = false;
						} else {
							gapMake = false;
							wx = (int)(Math.Cos(rad) * g) + pt[i].X;
							wy = (int)(Math.Sin(rad) * g) + pt[i].Y;
							if (bCircle)
							{
								Circle(wx, wy, gaip, foreColor);
								bNext = false;
								break;
							}

							// For bitmap lines and for the first point of a closed thick path, the
							// start edge comes from the mitred corner between the last and first
							// segments.
							if (((style & 0x3F00u) >> 8) != 0 ||
								(gaip > 1 && i == 0 && g == 0 && pt[0].X == pt[cnt - 1].X && pt[0].Y == pt[cnt - 1].Y))
							{
								point[0] = pt[cnt - 2];
								point[1] = pt[i];
								point[2] = pt[i + 1];
								wPtr = 3;
								Point[] offsetPts = MakePolyPoint(point, ref wPtr, true, gaipl, false);
								if (wPtr == 3)
								{
									gpPoint[1] = offsetPts[1];

									wPtr = 3;
									offsetPts = MakePolyPoint(point, ref wPtr, false, gaip, false);
									if (wPtr == 3)
									{
										gpPoint[0] = offsetPts[1];
										gapMake = true;
									}
								}
							}

							if (!gapMake)
							{
								gpPoint[0].X = (int)(Math.Cos(rad - pp) * gaip) + wx;
								gpPoint[0].Y = (int)(Math.Sin(rad - pp) * gaip) + wy;
								gpPoint[1].X = (int)(Math.Cos(rad + pp) * gaipl) + wx;
								gpPoint[1].Y = (int)(Math.Sin(rad + pp) * gaipl) + wy;
							}
						}

						gapMake = false;
						// At a segment end with a following segment, or the wrap-around of a
						// closed path, the dash is closed at the mitred corner and drawn, and the
						// corner becomes the next segment's start edge.
						if ((((style & 0x3F00u) >> 8) != 0 || gaip > 1) && isLast)
						{
							bool hasJoint = false;
							if (i == cnt - 2) {
								if ((cnt > 2) && (pt[0].X == pt[cnt - 1].X && pt[0].Y == pt[cnt - 1].Y))
								{
									point[0] = pt[i];
									point[1] = pt[i + 1];
									point[2] = pt[1];
									hasJoint = true;
								}
							} else {
								point[0] = pt[i];
								point[1] = pt[i + 1];
								point[2] = pt[i + 2];
								hasJoint = true;
							}

							if (hasJoint)
							{
								// 射影設定
								Point[] cornerPts = new Point[2];
								wPtr = 3;
								Point[] offsetPts = MakePolyPoint(point, ref wPtr, true, gaipl, false);
								if (wPtr == 3)
								{
									cornerPts[1] = gpPoint[2] = offsetPts[1];

									wPtr = 3;
									offsetPts = MakePolyPoint(point, ref wPtr, false, gaip, false);
									if (wPtr == 3)
									{
										cornerPts[0] = gpPoint[3] = offsetPts[1];

										gpPoint[4] = gpPoint[0];
										graphics.DrawPolygon(pen, gpPoint);
										graphics.FillPolygon(sBrush, gpPoint, FillMode.Winding);

										gpPoint[0] = cornerPts[0];
										gpPoint[1] = cornerPts[1];
										gapMake = bOrder = true;
									}
								}
							}
						}

						if (gapMake)
						{
							break;
						}

						wx = (int)(Math.Cos(rad) * (g + gapt)) + pt[i].X;
						wy = (int)(Math.Sin(rad) * (g + gapt)) + pt[i].Y;

						gpPoint[3].X = (int)(Math.Cos(rad - pp) * gaip) + wx;
						gpPoint[3].Y = (int)(Math.Sin(rad - pp) * gaip) + wy;
						gpPoint[2].X = (int)(Math.Cos(rad + pp) * gaipl) + wx;
						gpPoint[2].Y = (int)(Math.Sin(rad + pp) * gaipl) + wy;
						gpPoint[4] = gpPoint[0];

						// 描画
						if (((style & 0x3F00u) >> 8) != 0 || gaip > 1)
						{
							if (gpPoint[0].X == gpPoint[1].X &&
								gpPoint[0].Y == gpPoint[1].Y &&
								gpPoint[2].X == gpPoint[3].X &&
								gpPoint[2].Y == gpPoint[3].Y)
							{
								gpPoint[1].X++;
								gpPoint[2].X++;
							}

							graphics.DrawPolygon(pen, gpPoint);
							graphics.FillPolygon(sBrush, gpPoint, FillMode.Winding);
							break;
						}

						// Hairlines use DrawLine; a dash covering the whole segment uses the exact
						// endpoints so rounding does not shorten it.
						if (gapt == wLen)
						{
							gpPoint[1] = pt[i];
							gpPoint[2] = pt[i + 1];
						}
						graphics.DrawLine(new Pen(foreColor), gpPoint[1], gpPoint[2]);
						break;
					}
					// Next interval: dash and gap alternate (dotted styles keep drawing), lpat is
					// stepped and wraps at 0, and a dash that ran past the segment end keeps its
					// remaining length.
					g += gap;
					if (!isLast)
					{
						if (!bCircle)
						{
							bNext = !bNext;
						}
						if (lpat[ptr] == -1)
						{
							gap = 536870911;
						}
						else
						{
							ptr++;
							if (lpat[ptr] == 0)
							{
								ptr = 0;
							}
							gap = ConvertValue((uint)lpat[ptr]);
							if (gap == 0)
							{
								gap = 1;
							}
							if (bCircle)
							{
								bNext = true;
							}
						}
					}
					else
					{
						gap -= gapt;
					}
				}
			}
		}

		/// <summary>
		/// Fills a polygon by style: bits 0 to 2 zero with no pattern bits give a solid fill;
		/// otherwise the outline is drawn in foreColor, then bits 8 to 13 pick a line bitmap, bits
		/// 14 to 18 a texture, value 4 a gradient and value 5 diagonal hatching clipped to the
		/// shape.
		/// </summary>
		public void PolygonEx(Point[] pt, int cnt, uint style, Color foreColor, Color backColor) {
			Point[] wPoints = new Point[cnt];
			int ij;

			for (int i = 0; i < cnt; i++)
			{
				wPoints[i] = pt[i];
			}
			if (((style & 7u) == 0u) && (((style & 0x3F00u) >> 8) == 0u))
			{
				SolidBrush brush = new SolidBrush(foreColor);
				graphics.DrawPolygon(new Pen(brush), wPoints);
				graphics.FillPolygon(brush, wPoints, FillMode.Winding);
				return;
			}

			graphics.DrawPolygon(new Pen(foreColor), wPoints);

			// Bounding box with right and bottom in Width and Height, starting from int.MaxValue
			// so any point replaces the initial minimum.
			Rectangle clip = new Rectangle(int.MaxValue, int.MaxValue, 0, 0);
			for (ij = 0; ij < cnt; ij++)
			{
				if (clip.X > wPoints[ij].X)
				{
					clip.X = wPoints[ij].X;
				}
				if (clip.Y > wPoints[ij].Y)
				{
					clip.Y = wPoints[ij].Y;
				}
				if (clip.Width < wPoints[ij].X)
				{
					clip.Width = wPoints[ij].X;
				}
				if (clip.Height < wPoints[ij].Y)
				{
					clip.Height = wPoints[ij].Y;
				}
			}

			if (((style & 0x3F00u) >> 8) != 0u || ((style & 0x7C000u) >> 14) != 0u)
			{
				int iMulZoom;
				Bitmap bitmap = null;
				bool tx = false;

				// Pattern scale: 96 dpi at zoom 100 and pageZoom 96 gives 1, 600 dpi gives 8,
				// never below 1.
				iMulZoom = dpiX * zoom * 96 / pageZoom / 100 / 75;
				if (iMulZoom == 0)
				{
					iMulZoom = 1;
				}
				if (((style & 0x3F00u) >> 8) != 0u)
				{
					tx = false;

					// Index i maps to line bitmap (i % 8) * 6 + i / 8 + 1: index 9 gives line08
					// and 47 gives line48.
					switch (((int)(style & 0x3F00u) >> 8) - 1)
					{
						case 0: bitmap = Resources.line01;	break;
						case 1: bitmap = Resources.line07;	break;
						case 2: bitmap = Resources.line13;	break;
						case 3: bitmap = Resources.line19;	break;
						case 4: bitmap = Resources.line25;	break;
						case 5: bitmap = Resources.line31;	break;
						case 6: bitmap = Resources.line37;	break;
						case 7: bitmap = Resources.line43;	break;
						case 8: bitmap = Resources.line02;	break;
						case 9: bitmap = Resources.line08;	break;
						case 10: bitmap = Resources.line14;	break;
						case 11: bitmap = Resources.line20;	break;
						case 12: bitmap = Resources.line26;	break;
						case 13: bitmap = Resources.line32;	break;
						case 14: bitmap = Resources.line38;	break;
						case 15: bitmap = Resources.line44;	break;
						case 16: bitmap = Resources.line03;	break;
						case 17: bitmap = Resources.line09;	break;
						case 18: bitmap = Resources.line15;	break;
						case 19: bitmap = Resources.line21;	break;
						case 20: bitmap = Resources.line27;	break;
						case 21: bitmap = Resources.line33;	break;
						case 22: bitmap = Resources.line39;	break;
						case 23: bitmap = Resources.line45;	break;
						case 24: bitmap = Resources.line04;	break;
						case 25: bitmap = Resources.line10;	break;
						case 26: bitmap = Resources.line16;	break;
						case 27: bitmap = Resources.line22;	break;
						case 28: bitmap = Resources.line28;	break;
						case 29: bitmap = Resources.line34;	break;
						case 30: bitmap = Resources.line40;	break;
						case 31: bitmap = Resources.line46;	break;
						case 32: bitmap = Resources.line05;	break;
						case 33: bitmap = Resources.line11;	break;
						case 34: bitmap = Resources.line17;	break;
						case 35: bitmap = Resources.line23;	break;
						case 36: bitmap = Resources.line29;	break;
						case 37: bitmap = Resources.line35;	break;
						case 38: bitmap = Resources.line41;	break;
						case 39: bitmap = Resources.line47;	break;
						case 40: bitmap = Resources.line06;	break;
						case 41: bitmap = Resources.line12;	break;
						case 42: bitmap = Resources.line18;	break;
						case 43: bitmap = Resources.line24;	break;
						case 44: bitmap = Resources.line30;	break;
						case 45: bitmap = Resources.line36;	break;
						case 46: bitmap = Resources.line42;	break;
						case 47: bitmap = Resources.line48;	break;
					}
				}
				else
				{
					tx = true;
					switch (((int)(style & 0x7C000u) >> 14) - 1)
					{
						case 0: bitmap = Resources.texture01;	break;
						case 1: bitmap = Resources.texture02;	break;
						case 2: bitmap = Resources.texture03;	break;
						case 3: bitmap = Resources.texture04;	break;
						case 4: bitmap = Resources.texture05;	break;
						case 5: bitmap = Resources.texture06;	break;
						case 6: bitmap = Resources.texture07;	break;
						case 7: bitmap = Resources.texture08;	break;
						case 8: bitmap = Resources.texture09;	break;
						case 9: bitmap = Resources.texture10;	break;
						case 10: bitmap = Resources.texture11;	break;
						case 11: bitmap = Resources.texture12;	break;
						case 12: bitmap = Resources.texture13;	break;
						case 13: bitmap = Resources.texture14;	break;
						case 14: bitmap = Resources.texture15;	break;
						case 15: bitmap = Resources.texture16;	break;
						case 16: bitmap = Resources.texture17;	break;
						case 17: bitmap = Resources.texture18;	break;
						case 18: bitmap = Resources.texture19;	break;
						case 19: bitmap = Resources.texture20;	break;
						case 20: bitmap = Resources.texture21;	break;
						case 21: bitmap = Resources.texture22;	break;
						case 22: bitmap = Resources.texture23;	break;
						case 23: bitmap = Resources.texture24;	break;
					}
				}

				// Returns after a pattern fill; with noDraw or no matching bitmap nothing is
				// filled.
				if (!noDraw && bitmap != null)
				{
					graphics.FillPolygon(CreatePattern(bitmap, iMulZoom, foreColor, backColor, tx), wPoints, FillMode.Winding);
					return;
				}
			}
			else if ((style & 7u) == 4u)
			{
				if (!noDraw)
				{
					DrawGradation(clip, wPoints, style, foreColor, backColor);
				}
			}
			else if ((style & 7u) == 5u)
			{
				// With noDraw the hatch case shows only a white rectangle over the bounds.
				if (noDraw)
				{
					graphics.DrawRectangle(new Pen(Color.White), clip.X, clip.Y, clip.Width, clip.Height);
				}
				else
				{
					GraphicsPath path = new GraphicsPath();
					path.AddPolygon(pt);

					Region rgnOld = graphics.Graphics.Clip;
					Region rgnTable = new Region(path);

					rgnTable.Intersect(rgnOld);
					graphics.SetClip(rgnTable, CombineMode.Replace);

					Rectangle newclip = clip;
					Pen pen = new Pen(foreColor);

					newclip.Width -= newclip.X;
					newclip.Height -= newclip.Y;
					// Hatch lines start every 2 px along the top edge and run down toward the left
					// edge, covering twice the larger bounding dimension; the polygon clip trims
					// them.
					for (ij = 0; ij < Math.Max(newclip.Width, newclip.Height) * 2; ij += 2)
					{
						graphics.DrawLine(pen, newclip.X + ij, newclip.Y, newclip.X + 1, newclip.Y + ij - 1);
					}
					graphics.ResetClip(rgnOld, CombineMode.Replace);
				}
			}
		}

		/// <summary>
		/// Textures are enlarged by dpi/96 plus 8 px with nearest-neighbour scaling when the
		/// surface resolution equals dpiX, and used as they are otherwise; two-colour patterns go
		/// through CreateBrush, at scale 1 on PDF.
		/// </summary>
		private TextureBrush CreatePattern(Bitmap bitmap, int patternZoom, Color foreColor, Color backColor, bool isTexture) {
			if (isTexture)
			{
				if (graphics.Graphics.DpiX == dpiX)
				{
					int iResw = bitmap.Size.Width * dpiX / 96 + 8;
					int iResh = bitmap.Size.Height * dpiY / 96 + 8;
					Bitmap orgImage = new Bitmap(iResw, iResh);

					Graphics gp = Graphics.FromImage(orgImage);
					gp.InterpolationMode = InterpolationMode.NearestNeighbor;
					gp.DrawImage(bitmap, 0, 0, iResw, iResh);

					return new TextureBrush(orgImage);
				}
				else
				{
					return new TextureBrush(bitmap);
				}
			}

			if (graphics.GraphicsMode == GraphicsMode.Pdf)
			{
				patternZoom = 1;
			}
			return CreateBrush(bitmap, patternZoom, foreColor, backColor);
		}

		private TextureBrush CreateBrush(Bitmap bitmap, int brushZoom, Color foreColor, Color backColor) {
			return new TextureBrush(CreateBitmap(bitmap, brushZoom, foreColor, backColor, graphics.Graphics.DpiX, graphics.Graphics.DpiY));
		}

		/// <summary>
		/// Recolours 1-bit patterns, tiles the pattern into a four-times image, then copies one
		/// tile starting 4 px in onto a canvas scaled by dpi/96 and brushZoom with
		/// nearest-neighbour so pixels stay sharp. An 8 by 8 pattern at 96 dpi with brushZoom 2
		/// becomes 16 by 16, each source pixel 2 by 2.
		/// </summary>
		private Bitmap CreateBitmap(Bitmap bitmap, int brushZoom, Color foreColor, Color backColor, float dpix, float dpiy) {

			int i = 0;

			switch (bitmap.PixelFormat)
			{
				case System.Drawing.Imaging.PixelFormat.Format1bppIndexed: 
					i = 2;
					break;

				case System.Drawing.Imaging.PixelFormat.Format8bppIndexed: 
					i = 256;
					break;

				case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
					i = 16777216;
					break;
			}

			// 2色パレットのパターンは指定色に置き換える
			if (i == 2)
			{
				// Palette entry 0 becomes the fore colour and entry 1 the back colour; the palette
				// is written back to the bitmap passed in.
				System.Drawing.Imaging.ColorPalette brushColor = bitmap.Palette;
				brushColor.Entries[0] = foreColor;
				brushColor.Entries[1] = backColor;
				bitmap.Palette = brushColor;
			}

			float itHeigh = bitmap.Size.Height;
			float itWidth = bitmap.Size.Width;

			float valDpiX = dpix;
			float valDpiY = dpiy;

			// オリジナル画像の作成
			Bitmap orgImage = new Bitmap(bitmap);

			// デバイス解像度画像 (データ領域)
			Bitmap fitImage = new Bitmap((int)(itWidth * 4), (int)(itHeigh * 4));
			Graphics gp = Graphics.FromImage(fitImage);
			TextureBrush tBwork = new TextureBrush(orgImage);

			// デバイス解像度画像 (データ)
			gp.FillRectangle(tBwork, 0, 0, (int)(itWidth * 4 * valDpiX / 96.0f), (int)(itHeigh * 4 * valDpiY / 96.0f));
			Bitmap wBitmap = new Bitmap(fitImage, (int)(itWidth * 4 * valDpiX / 96.0f), (int)(itHeigh * 4 * valDpiY / 96.0f));
			
			float dwNewHeight = itHeigh * valDpiX / 96.0f * brushZoom;
			float dwNewWidth = itWidth * valDpiY / 96.0f * brushZoom;

			// ビューア論理解像度画像
			Bitmap newImage = new Bitmap((int)(dwNewWidth * valDpiX / 96.0f), (int)(dwNewHeight * valDpiY / 96.0f));
			Graphics gp2 = Graphics.FromImage(newImage);

			gp2.Clear(foreColor);
			gp2.InterpolationMode = InterpolationMode.NearestNeighbor;
			gp2.DrawImage(wBitmap, new RectangleF(0, 0, dwNewWidth * valDpiX / 96.0f, dwNewHeight * valDpiY / 96.0f),
				new RectangleF(4.0f * valDpiX / 96.0f, 4.0f * valDpiY / 96.0f,
				itWidth * valDpiX / 96.0f, itHeigh * valDpiY / 96.0f), GraphicsUnit.Pixel);

			Bitmap result = new Bitmap(newImage, (int)dwNewWidth, (int)dwNewHeight);
			gp.Dispose();
			gp2.Dispose();
			tBwork.Dispose();
			orgImage.Dispose();
			fitImage.Dispose();
			wBitmap.Dispose();
			newImage.Dispose();
			return result;
		}

		/// <summary>
		/// Fills rc using the right and bottom convention.
		/// </summary>
		private void DrawPattern(Brush brush, RectangleF rc)
		{
			graphics.FillRectangle(brush, rc.X, rc.Y, rc.Width - rc.X, rc.Height - rc.Y);
		}

		/// <summary>
		/// Builds gradient stops from style and draws them over rc clipped to pt through
		/// Gradation.Draw; bits 3 and 4 choose two-colour mode (8 or 16) or a preset (24).
		/// </summary>
		private void DrawGradation(Rectangle rc,Point[] pt, uint style, Color color1, Color color2)
		{
			Gradation gradation = new Gradation();
			gradation.SetType((int)style);

			switch (style & 24u)
			{
			case 8:
			case 16:
				int red1 = color1.R;
				int green1 = color1.G;
				int blue1 = color1.B;
				// In mode 8, color2's ARGB value is a shade amount: below 500 it scales color1
				// toward black, so 250 turns a red of 200 into 100; from 500 upward it moves
				// color1 toward white.
				if ((style & 24u) == 8u)
				{
					if (color2.ToArgb() < 500)
					{
						color2 = Color.FromArgb(red1 * color2.ToArgb() / 500,green1 * color2.ToArgb() / 500,blue1 * color2.ToArgb() / 500);
					}
					else
					{
						color2 = Color.FromArgb(red1 + (255 - red1) * (color2.ToArgb() - 500) / 500,green1 + (255 - green1) * (color2.ToArgb() - 500) / 500,blue1 + (255 - blue1) * (color2.ToArgb() - 500) / 500);
					}
				}
				int red2 = color2.R;
				int green2 = color2.G;
				int blue2 = color2.B;
				// Stops at 0, 20, 40, 60, 80 and 100 with mixed channels clamped to the larger of
				// the two inputs; red from 100 to 200 gives 100, 110, 150, 180, 190, 200.
				gradation.Add(0,color1);
				int red;
				int green;
				int blue;
				int per1 = 10;
				int per2 = 90;
				red = red2 * per1 / 100 + red1 * per2 / 100;
				if (red > System.Math.Max(red1,red2))
				{
					red = System.Math.Max(red1,red2);
				}
				green = green2 * per1 / 100 + green1 * per2 / 100;
				if (green > System.Math.Max(green1,green2))
				{
					green = System.Math.Max(green1,green2);
				}
				blue = blue2 * per1 / 100 + blue1 * per2 / 100;
				if (blue > System.Math.Max(blue1,blue2))
				{
					blue = System.Math.Max(blue1,blue2);
				}
				gradation.Add(20,Color.FromArgb(red,green,blue));
				per1 = 40;
				per2 = 70;
				red = red2 * per1 / 100 + red1 * per2 / 100;
				if (red > System.Math.Max(red1,red2))
				{
					red = System.Math.Max(red1,red2);
				}
				green = green2 * per1 / 100 + green1 * per2 / 100;
				if (green > System.Math.Max(green1,green2))
				{
					green = System.Math.Max(green1,green2);
				}
				blue = blue2 * per1 / 100 + blue1 * per2 / 100;
				if (blue > System.Math.Max(blue1,blue2))
				{
					blue = System.Math.Max(blue1,blue2);
				}
				gradation.Add(40,Color.FromArgb(red,green,blue));
				per1 = 70;
				per2 = 40;
				red = red2 * per1 / 100 + red1 * per2 / 100;
				if (red > System.Math.Max(red1,red2))
				{
					red = System.Math.Max(red1,red2);
				}
				green = green2 * per1 / 100 + green1 * per2 / 100;
				if (green > System.Math.Max(green1,green2))
				{
					green = System.Math.Max(green1,green2);
				}
				blue = blue2 * per1 / 100 + blue1 * per2 / 100;
				if (blue > System.Math.Max(blue1,blue2))
				{
					blue = System.Math.Max(blue1,blue2);
				}
				gradation.Add(60,Color.FromArgb(red,green,blue));
				per1 = 90;
				per2 = 10;
				red = red2 * per1 / 100 + red1 * per2 / 100;
				if (red > System.Math.Max(red1,red2))
				{
					red = System.Math.Max(red1,red2);
				}
				green = green2 * per1 / 100 + green1 * per2 / 100;
				if (green > System.Math.Max(green1,green2))
				{
					green = System.Math.Max(green1,green2);
				}
				blue = blue2 * per1 / 100 + blue1 * per2 / 100;
				if (blue > System.Math.Max(blue1,blue2))
				{
					blue = System.Math.Max(blue1,blue2);
				}
				gradation.Add(80,Color.FromArgb(red,green,blue));
				gradation.Add(100,color2);
				break;
			// Preset gradient chosen by color2's ARGB value; any other value adds no stops.
			case 24:
				switch (color2.ToArgb())
				{
				case 0x01000000:
					gradation.Add(0,Color.FromArgb(3,0,130));
					gradation.Add(20,Color.FromArgb(69,0,138));
					gradation.Add(40,Color.FromArgb(127,0,130));
					gradation.Add(60,Color.FromArgb(174,0,107));
					gradation.Add(80,Color.FromArgb(228,0,38));
					gradation.Add(100,Color.FromArgb(255,127,0));
					break;
				case 0x02000000:
					gradation.Add(0,Color.FromArgb(0,0,3));
					gradation.Add(20,Color.FromArgb(1,0,64));
					gradation.Add(40,Color.FromArgb(42,0,64));
					gradation.Add(60,Color.FromArgb(97,0,64));
					gradation.Add(80,Color.FromArgb(180,43,39));
					gradation.Add(100,Color.FromArgb(254,188,0));
					break;
				case 0x03000000:
					gradation.Add(0,Color.FromArgb(0,0,2));
					gradation.Add(20,Color.FromArgb(5,9,70));
					gradation.Add(40,Color.FromArgb(10,18,140));
					gradation.Add(60,Color.FromArgb(19,24,180));
					gradation.Add(80,Color.FromArgb(74,14,206));
					gradation.Add(100,Color.FromArgb(139,60,145));
					break;
				case 0x04000000:
					gradation.Add(0,Color.FromArgb(94,158,255));
					gradation.Add(20,Color.FromArgb(114,176,255));
					gradation.Add(40,Color.FromArgb(134,194,254));
					gradation.Add(60,Color.FromArgb(176,207,241));
					gradation.Add(80,Color.FromArgb(216,221,240));
					gradation.Add(100,Color.FromArgb(254,254,249));
					break;
				case 0x05000000:
					gradation.Add(0,Color.FromArgb(210,227,239));
					gradation.Add(7,Color.FromArgb(138,172,199));
					gradation.Add(14,Color.FromArgb(118,143,185));
					gradation.Add(20,Color.FromArgb(129,164,193));
					gradation.Add(40,Color.FromArgb(208,222,232));
					gradation.Add(54,Color.FromArgb(240,233,232));
					gradation.Add(56,Color.FromArgb(162,110,108));
					gradation.Add(58,Color.FromArgb(129,48,45));
					gradation.Add(70,Color.FromArgb(193,86,81));
					gradation.Add(80,Color.FromArgb(210,140,135));
					gradation.Add(94,Color.FromArgb(234,215,209));
					gradation.Add(100,Color.FromArgb(87,40,30));
					break;
				case 0x06000000:
					gradation.Add(0,Color.FromArgb(251,159,198));
					gradation.Add(10,Color.FromArgb(250,167,141));
					gradation.Add(20,Color.FromArgb(248,175,74));
					gradation.Add(40,Color.FromArgb(250,201,151));
					gradation.Add(62,Color.FromArgb(253,230,241));
					gradation.Add(63,Color.FromArgb(252,194,221));
					gradation.Add(66,Color.FromArgb(242,72,148));
					gradation.Add(67,Color.FromArgb(196,8,73));
					gradation.Add(75,Color.FromArgb(188,35,103));
					gradation.Add(80,Color.FromArgb(181,57,128));
					gradation.Add(90,Color.FromArgb(217,124,100));
					gradation.Add(100,Color.FromArgb(247,175,73));
					break;
				case 0x07000000:
					gradation.Add(0,Color.FromArgb(3,212,168));
					gradation.Add(20,Color.FromArgb(27,213,214));
					gradation.Add(40,Color.FromArgb(22,190,225));
					gradation.Add(60,Color.FromArgb(9,158,228));
					gradation.Add(80,Color.FromArgb(0,124,220));
					gradation.Add(100,Color.FromArgb(0,92,191));
					break;
				case 0x08000000:
					gradation.Add(0,Color.FromArgb(201,204,255));
					gradation.Add(17,Color.FromArgb(153,204,255));
					gradation.Add(27,Color.FromArgb(153,102,255));
					gradation.Add(50,Color.FromArgb(184,133,255));
					gradation.Add(60,Color.FromArgb(203,152,255));
					gradation.Add(80,Color.FromArgb(155,201,255));
					gradation.Add(100,Color.FromArgb(203,204,255));
					break;
				case 0x09000000:
					gradation.Add(0,Color.FromArgb(255,241,0));
					gradation.Add(20,Color.FromArgb(255,186,0));
					gradation.Add(40,Color.FromArgb(255,132,0));
					gradation.Add(60,Color.FromArgb(255,48,0));
					gradation.Add(70,Color.FromArgb(247,3,0));
					gradation.Add(80,Color.FromArgb(190,4,2));
					gradation.Add(100,Color.FromArgb(78,7,7));
					break;
				case 0x0A000000:
					gradation.Add(0,Color.FromArgb(132,136,196));
					gradation.Add(20,Color.FromArgb(151,156,210));
					gradation.Add(40,Color.FromArgb(171,178,225));
					gradation.Add(60,Color.FromArgb(190,198,238));
					gradation.Add(80,Color.FromArgb(208,218,252));
					gradation.Add(90,Color.FromArgb(183,198,205));
					gradation.Add(100,Color.FromArgb(151,172,150));
					break;
				case 0x0B000000:
					gradation.Add(0,Color.FromArgb(219,233,204));
					gradation.Add(20,Color.FromArgb(194,213,166));
					gradation.Add(40,Color.FromArgb(168,193,128));
					gradation.Add(60,Color.FromArgb(128,168,91));
					gradation.Add(80,Color.FromArgb(72,136,53));
					gradation.Add(100,Color.FromArgb(21,107,19));
					break;
				case 0x0C000000:
					gradation.Add(0,Color.FromArgb(48,155,252));
					gradation.Add(10,Color.FromArgb(15,188,219));
					gradation.Add(16,Color.FromArgb(2,203,204));
					gradation.Add(30,Color.FromArgb(77,178,229));
					gradation.Add(40,Color.FromArgb(120,163,244));
					gradation.Add(47,Color.FromArgb(151,152,253));
					gradation.Add(56,Color.FromArgb(79,118,180));
					gradation.Add(60,Color.FromArgb(46,103,146));
					gradation.Add(70,Color.FromArgb(50,51,204));
					gradation.Add(80,Color.FromArgb(16,111,253));
					gradation.Add(90,Color.FromArgb(6,105,192));
					gradation.Add(100,Color.FromArgb(0,102,153));
					break;
				case 0x0D000000:
					gradation.Add(0,Color.FromArgb(251,233,200));
					gradation.Add(18,Color.FromArgb(253,230,239));
					gradation.Add(33,Color.FromArgb(250,203,142));
					gradation.Add(50,Color.FromArgb(250,181,125));
					gradation.Add(60,Color.FromArgb(250,169,125));
					gradation.Add(80,Color.FromArgb(251,208,153));
					gradation.Add(100,Color.FromArgb(253,230,241));
					break;
				case 0x0E000000:
					gradation.Add(0,Color.FromArgb(253,238,209));
					gradation.Add(40,Color.FromArgb(246,236,211));
					gradation.Add(60,Color.FromArgb(240,235,212));
					gradation.Add(100,Color.FromArgb(213,201,167));
					break;
				case 0x0F000000:
					gradation.Add(0,Color.FromArgb(213,176,155));
					gradation.Add(20,Color.FromArgb(212,164,123));
					gradation.Add(40,Color.FromArgb(199,138,90));
					gradation.Add(60,Color.FromArgb(176,102,56));
					gradation.Add(80,Color.FromArgb(143,72,32));
					gradation.Add(100,Color.FromArgb(102,48,18));
					break;
				case 0x10000000:
					gradation.Add(0,Color.FromArgb(162,3,173));
					gradation.Add(10,Color.FromArgb(84,14,212));
					gradation.Add(22,Color.FromArgb(9,35,234));
					gradation.Add(25,Color.FromArgb(13,62,193));
					gradation.Add(40,Color.FromArgb(102,179,47));
					gradation.Add(52,Color.FromArgb(254,251,0));
					gradation.Add(60,Color.FromArgb(247,173,9));
					gradation.Add(70,Color.FromArgb(238,71,21));
					gradation.Add(80,Color.FromArgb(234,41,64));
					gradation.Add(90,Color.FromArgb(228,21,105));
					gradation.Add(100,Color.FromArgb(166,3,170));
					break;
				case 0x11000000:
					gradation.Add(0,Color.FromArgb(255,52,149));
					gradation.Add(20,Color.FromArgb(255,92,69));
					gradation.Add(40,Color.FromArgb(255,195,19));
					gradation.Add(50,Color.FromArgb(249,253,3));
					gradation.Add(60,Color.FromArgb(147,217,60));
					gradation.Add(80,Color.FromArgb(12,151,169));
					gradation.Add(100,Color.FromArgb(50,102,254));
					break;
				case 0x12000000:
					gradation.Add(0,Color.FromArgb(230,219,169));
					gradation.Add(10,Color.FromArgb(230,215,141));
					gradation.Add(20,Color.FromArgb(214,194,107));
					gradation.Add(30,Color.FromArgb(199,172,77));
					gradation.Add(40,Color.FromArgb(221,202,120));
					gradation.Add(45,Color.FromArgb(229,214,137));
					gradation.Add(50,Color.FromArgb(225,208,128));
					gradation.Add(60,Color.FromArgb(216,196,110));
					gradation.Add(70,Color.FromArgb(206,192,91));
					gradation.Add(80,Color.FromArgb(202,177,86));
					gradation.Add(90,Color.FromArgb(215,197,126));
					gradation.Add(100,Color.FromArgb(229,218,168));
					break;
				case 0x13000000:
					gradation.Add(0,Color.FromArgb(248,224,168));
					gradation.Add(20,Color.FromArgb(189,147,43));
					gradation.Add(40,Color.FromArgb(217,184,103));
					gradation.Add(64,Color.FromArgb(244,218,159));
					gradation.Add(68,Color.FromArgb(161,120,32));
					gradation.Add(70,Color.FromArgb(133,97,26));
					gradation.Add(80,Color.FromArgb(158,132,67));
					gradation.Add(100,Color.FromArgb(248,225,181));
					break;
				case 0x14000000:
					gradation.Add(0,Color.FromArgb(132,87,0));
					gradation.Add(14,Color.FromArgb(254,167,0));
					gradation.Add(28,Color.FromArgb(132,87,0));
					gradation.Add(42,Color.FromArgb(254,167,0));
					gradation.Add(56,Color.FromArgb(132,87,0));
					gradation.Add(70,Color.FromArgb(254,167,0));
					gradation.Add(84,Color.FromArgb(132,87,0));
					gradation.Add(100,Color.FromArgb(254,167,0));
					break;
				case 0x15000000:
					gradation.Add(0,Color.FromArgb(255,255,255));
					gradation.Add(16,Color.FromArgb(32,32,32));
					gradation.Add(18,Color.FromArgb(254,254,254));
					gradation.Add(42,Color.FromArgb(100,100,100));
					gradation.Add(65,Color.FromArgb(201,201,201));
					gradation.Add(76,Color.FromArgb(32,32,32));
					gradation.Add(80,Color.FromArgb(255,255,255));
					gradation.Add(100,Color.FromArgb(131,131,131));
					break;
				case 0x16000000:
					gradation.Add(0,Color.FromArgb(200,200,200));
					gradation.Add(20,Color.FromArgb(95,95,95));
					gradation.Add(40,Color.FromArgb(171,171,171));
					gradation.Add(64,Color.FromArgb(241,241,241));
					gradation.Add(69,Color.FromArgb(111,111,111));
					gradation.Add(71,Color.FromArgb(42,42,42));
					gradation.Add(80,Color.FromArgb(112,112,112));
					gradation.Add(100,Color.FromArgb(233,233,233));
					break;
				case 0x17000000:
					gradation.Add(0,Color.FromArgb(252,252,252));
					gradation.Add(32,Color.FromArgb(125,132,150));
					gradation.Add(47,Color.FromArgb(229,229,229));
					gradation.Add(85,Color.FromArgb(126,133,150));
					gradation.Add(100,Color.FromArgb(224,224,224));
					break;
				case 0x18000000: 
					gradation.Add(0, Color.FromArgb(0,1,132));
					gradation.Add(14,Color.FromArgb(0,70,253));
					gradation.Add(28,Color.FromArgb(0,1,132));
					gradation.Add(42,Color.FromArgb(0,70,253));
					gradation.Add(56,Color.FromArgb(0,1,132));
					gradation.Add(70,Color.FromArgb(0,70,253));
					gradation.Add(84,Color.FromArgb(0,1,132));
					gradation.Add(100,Color.FromArgb(0,70,253));
					break;
				}
				break;
			}

			gradation.Draw(this,rc,pt);
		}

		/// <summary>
		/// Fills the band between per1 and per2 percent of rc with bands stepping from color1 to
		/// color2, clipped to pto: type 1 horizontal bands, 2 vertical, 3 and 4 diagonal from the
		/// top-left and top-right corners, 5 to 8 L-shaped bands from each corner, 9 concentric
		/// rectangles inward. Types 3 and 4 double the percentages, 9 halves them.
		/// </summary>
		public void DrawGradation2(Rectangle rc,Point[] pto,uint type,int per1,int per2,Color color1,Color color2)
		{
			// div is the number of bands and count the band thickness, at least 1 px: a 100 by 50
			// area with percentages 0 to 100 gives div 50 and count 1, so 50 one-pixel bands.
			int div = System.Math.Min(rc.Width - rc.X,rc.Height - rc.Y) * (per2 - per1) / 100;
			if (div == 0)
			{
				div = 1;
			}
			int red1 = color1.R;
			int green1 = color1.G;
			int blue1 = color1.B;
			int red2 = color2.R;
			int green2 = color2.G;
			int blue2 = color2.B;

			GraphicsPath path = new GraphicsPath();
			path.AddPolygon(pto);

			Region rgnOld = graphics.Graphics.Clip;
			Region rgnTable = new Region(path);

			rgnTable.Intersect(rgnOld);
			graphics.SetClip(rgnTable, CombineMode.Replace);

			if (type == 3 || type == 4)
			{
				per1 *= 2;
				per2 *= 2;
			}
			if (type == 9)
			{
				per1 /= 2;
				per2 /= 2;
			}

			int width = rc.Width - rc.X;
			int height = rc.Height - rc.Y;
			int dw1 = width * per1 / 100;
			int dw2 = width * per2 / 100 - dw1;
			int dh1 = height * per1 / 100;
			int dh2 = height * per2 / 100 - dh1;
			int count = dh2 / div;
			if (count < 1)
			{
				count = 1;
			}

			Rectangle rcValue;
			SolidBrush solidBrushValue;
			switch (type)
			{
			case 1:
				for (int it = 0;it < dh2;it += count)
				{
					// Colour is interpolated linearly by it / dh2.
					solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2));
					rcValue = new Rectangle(rc.X,rc.Y + dh1 + it,rc.Width,rc.Y + dh1 + it + count);
					graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
				}
				break;
			case 2:
				for (int it = 0;it < dw2;it += count)
				{
					solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dw2,green1 + (green2 - green1) * it / dw2,blue1 + (blue2 - blue1) * it / dw2));
					rcValue = new Rectangle(rc.X + dw1 + it,rc.Y,rc.X + dw1 + it + count,rc.Height);
					graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
				}
				break;
			case 3:
				for (int it = 0;it < dh2;it += count)
				{
					Point[] pts = new Point[4];
					pts[0].X = rc.X;
					pts[0].Y = rc.Y + dh1 + it;
					pts[1].X = rc.X + dw1 + dw2 * it / dh2;
					pts[1].Y = rc.Y;
					pts[2].X = rc.X + dw1 + dw2 * (it + count) / dh2;
					pts[2].Y = rc.Y;
					pts[3].X = rc.X;
					pts[3].Y = rc.Y + dh1 + it + count;
					Color color = Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2);
					graphics.DrawPolygon(new Pen(color),pts);
					graphics.FillPolygon(new SolidBrush(color),pts);
				}
				break;
			case 4:
				for (int it = 0;it < dh2;it += count)
				{
					Point[] pts = new Point[4];
					pts[0].X = rc.Width;
					pts[0].Y = rc.Y + dh1 + it;
					pts[1].X = rc.Width - (dw1 + dw2 * it / dh2);
					pts[1].Y = rc.Y;
					pts[2].X = rc.Width - (dw1 + dw2 * (it + count) / dh2);
					pts[2].Y = rc.Y;
					pts[3].X = rc.Width;
					pts[3].Y = rc.Y + dh1 + it + count;
					Color color = Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2);
					graphics.DrawPolygon(new Pen(color),pts);
					graphics.FillPolygon(new SolidBrush(color),pts);
				}
				break;
			case 5:
				for (int it = 0;it < dh2;it += count)
				{
					solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2));
					rcValue = new Rectangle(rc.X,rc.Y + dh1 + it,rc.X + dw1 + dw2 * it / dh2,rc.Y + dh1 + it + count);
					graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
					Rectangle rc2 = new Rectangle(rc.X + dw1 + dw2 * it / dh2,rc.Y,rc.X + dw1 + dw2 * (it + count) / dh2,rc.Y + dh1 + it + count);
					graphics.FillRectangle(solidBrushValue, rc2.X, rc2.Y, rc2.Width - rc2.X, rc2.Height - rc2.Y);
				}
				break;
			case 6:
				for (int it = 0;it < dh2;it += count)
				{
					solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2));
					rcValue = new Rectangle(rc.Width - (dw1 + dw2 * (it + count) / dh2),rc.Y,rc.Width - (dw1 + dw2 * it / dh2),rc.Y + dh1 + it);
					graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
					Rectangle rc2 = new Rectangle(rc.Width - (dw1 + dw2 * (it + count) / dh2),rc.Y + dh1 + it,rc.Width,rc.Y + dh1 + it + count);
					graphics.FillRectangle(solidBrushValue, rc2.X, rc2.Y, rc2.Width - rc2.X, rc2.Height - rc2.Y);
				}
				break;
			case 7:
				for (int it = 0;it < dh2;it += count)
				{
					solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2));
					rcValue = new Rectangle(rc.Width - (dw1 + dw2 * (it + count) / dh2),rc.Height - (dh1 + it),rc.Width - (dw1 + dw2 * it / dh2),rc.Height);
					graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
					Rectangle rc2 = new Rectangle(rc.Width - (dw1 + dw2 * (it + count) / dh2),rc.Height - (dh1 + it + count),rc.Width,rc.Height - (dh1 + it));
					graphics.FillRectangle(solidBrushValue, rc2.X, rc2.Y, rc2.Width - rc2.X, rc2.Height - rc2.Y);
				}
				break;
			case 8:
				for (int it = 0;it < dh2;it += count)
				{
					solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2));
					rcValue = new Rectangle(rc.X,rc.Height - (dh1 + it + count),rc.X + dw1 + dw2 * (it + count) / dh2,rc.Height - (dh1 + it));
					graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
					Rectangle rc2 = new Rectangle(rc.X + dw1 + dw2 * it / dh2,rc.Height - (dh1 + it),rc.X + dw1 + dw2 * (it + count) / dh2,rc.Height);
					graphics.FillRectangle(solidBrushValue, rc2.X, rc2.Y, rc2.Width - rc2.X, rc2.Height - rc2.Y);
				}
				break;
			case 9:
				// When the height range exceeds the width range the rectangles shrink by height
				// steps; otherwise the step count is recomputed from the width range.
				if (dh2 > dw2)
				{
					for (int it = 0;it < dh2;it += count)
					{
						solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dh2,green1 + (green2 - green1) * it / dh2,blue1 + (blue2 - blue1) * it / dh2));
						rcValue = new Rectangle(rc.X + dw1 + dw2 * it / dh2,rc.Y + dh1 + it,rc.Width - (dw1 + dw2 * it / dh2),rc.Height - (dh1 + it));
						graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
					}
				}
				else
				{
					count = dw2 / div;
					if (count < 1)
					{
						count = 1;
					}
					for (int it = 0;it < dw2;it += count)
					{
						solidBrushValue = new SolidBrush(Color.FromArgb(red1 + (red2 - red1) * it / dw2,green1 + (green2 - green1) * it / dw2,blue1 + (blue2 - blue1) * it / dw2));
						rcValue = new Rectangle(rc.X + dw1 + it,rc.Y + dh1 + dh2 * it / dw2,rc.Width - (dw1 + it),rc.Height - (dh1 + dh2 * it / dw2));
						graphics.FillRectangle(solidBrushValue, rcValue.X, rcValue.Y, rcValue.Width - rcValue.X, rcValue.Height - rcValue.Y);
					}
				}
				break;
			}

			graphics.ResetClip(rgnOld, CombineMode.Replace);
		}

		/// <summary>
		/// Rotates each point about the origin by angle degrees, taking its polar angle from
		/// Math.Atan of Y over X (a huge ratio when X is 0), then translates it; pt is changed in
		/// place.
		/// </summary>
		internal void PolyOffset(int offsetX, int offsetY, int angle, Point[] pt, int count) {
			int itLoop;
			double ang;
			double rad = (angle * 2 * dblPai / 360);

			for (itLoop = 0; itLoop < count; itLoop++) {
				if (angle != 0) {
					ang = 1.0E+10;
					if (pt[itLoop].X != 0) {
						ang = ((double)pt[itLoop].Y / (double)pt[itLoop].X);
					}
					ang = Math.Atan(ang);
					ang += rad;
					double r = Math.Sqrt(pt[itLoop].X * pt[itLoop].X + pt[itLoop].Y * pt[itLoop].Y);
					pt[itLoop].X = (int)(Math.Cos(ang) * r);
					pt[itLoop].Y = (int)(Math.Sin(ang) * r);
				}
				pt[itLoop].X += offsetX;
				pt[itLoop].Y += offsetY;
			}
		}

		/// <summary>
		/// Offsets a polyline by off pixels to one side (flg picks the side), giving one mitred
		/// point per vertex, or two where a sharp outer corner is bevelled. The result array holds
		/// up to twice count points and count returns how many were written.
		/// </summary>
		internal Point[] MakePolyPoint(Point[] pt, ref int count, bool flg, int off, bool edge) {
			// ± 線幅からポイントを生成
			Point[] pp;
			double ang, siki, rad;
			bool isMinus, order;
			int iLoop;
			Point[] pa;

			// Zero offset returns a plain copy.
			if (off == 0) {
				pp = new Point[count];
				for (int i = 0; i < count; i++) {
					pp[i] = pt[i];
				}
				return pp;
			}

			pp = new Point[count * 2];
			rad = 180 * dblPai / 360;
			siki = 0;
			ang = 0;
			isMinus = false;
			order = false;
			iLoop = 0;
			pa = new Point[3];

			// it -1 handles the first point: a closed path joins with its last segment, an open
			// one gets an end perpendicular to the first segment.
			for (int it = -1; it < count - 1; it++, iLoop++) {
				order = false;
				if (it < 0) {
					if (pt[0].X == pt[count - 1].X) {
						if (pt[0].Y == pt[count - 1].Y) {
							pa[0].X = pt[count - 2].X;
							pa[0].Y = pt[count - 2].Y;
							pa[1].X = pt[0].X;
							pa[1].Y = pt[0].Y;
							pa[2].X = pt[1].X;
							pa[2].Y = pt[1].Y;
						} else {
							ang = GetRadian(pt, 0);
							siki = rad;
							order = true;
						}
					} else {
						ang = GetRadian(pt, 0);
						siki = rad;
						order = true;
					}
				} else if (it < (count - 2)) {
					pa[0].X = pt[it].X;
					pa[0].Y = pt[it].Y;
					pa[1].X = pt[it + 1].X;
					pa[1].Y = pt[it + 1].Y;
					pa[2].X = pt[it + 2].X;
					pa[2].Y = pt[it + 2].Y;
				} else {
					if (pt[0].X == pt[count - 1].X) {
						if (pt[0].Y == pt[count - 1].Y) {
							pa[0].X = pt[count - 2].X;
							pa[0].Y = pt[count - 2].Y;
							pa[1].X = pt[count - 1].X;
							pa[1].Y = pt[count - 1].Y;
							pa[2].X = pt[1].X;
							pa[2].Y = pt[1].Y;
						} else {
							ang = GetRadian(pt, it);
							siki = rad;
							order = true;
						}
					} else {
						ang = GetRadian(pt, it);
						siki = rad;
						order = true;
					}
				}

				// siki becomes half the turning angle at the vertex and isMinus marks the concave
				// side. For a straight run (0,0), (10,0), (20,0) both directions are 0, siki
				// becomes pi/2, and with off 3 and flg true the point is (10, 3).
				if (order == false) {
					siki = GetRadian(pa, 0);
					ang = GetRadian(pa, 1);
					if (siki > (rad * 2)) {
						if (ang <= siki && ang >= (siki - rad * 2)) {
							siki = rad * 2 + ang - siki;
							isMinus = true;
						} else {
							siki = ((ang > siki) ? siki + (rad * 2) : siki - (rad * 2)) - ang;
							isMinus = false;
						}
					} else {
						if (ang >= siki && ang <= (siki + rad * 2)) {
							siki = rad * 2 - ang + siki;
							isMinus = false;
						} else {
							siki = ((ang < siki) ? ang + (rad * 4) : ang) - (rad * 2) - siki;
							isMinus = true;
						}
					}
					siki /= 2;
				}
				// Mitre length off / sin(siki), plus 0.5 for rounding; a straight run gives off.
				double r = (siki == 0) ? 0 : Math.Abs(off / Math.Sin(siki)) + 0.5;
				double deg = ang + ((flg == true) ?
				((isMinus == true) ? rad * 2 - siki : siki) :
				((isMinus == true) ? -siki : rad * 2 + siki));

				// A mitre longer than six times off on the outer side is replaced by two bevel
				// points so sharp corners do not spike.
				if (edge == false) {
					if (r > (off * 6)) {
						if ((flg == true && isMinus == true) || (flg == false && isMinus == false)) {
							if (flg == true) {
								deg = rad;
							} else {
								deg = -rad;
							}
							siki = GetRadian(pt, it);
							pp[iLoop].X =
								(int)(Math.Cos(siki) * off + Math.Cos(siki + deg) * off) + pt[it + 1].X;
							pp[iLoop].Y =
								(int)(Math.Sin(siki) * off + Math.Sin(siki + deg) * off) + pt[it + 1].Y;
							iLoop++;
							siki = GetRadian(pt, it + 1);
							pp[iLoop].X =
								(int)(Math.Cos(siki + rad * 2) * off + Math.Cos(siki + deg) * off) + pt[it + 1].X;
							pp[iLoop].Y =
								(int)(Math.Sin(siki + rad * 2) * off + Math.Sin(siki + deg) * off) + pt[it + 1].Y;
							continue;
						}
					}
				}

				pp[iLoop].X =
					(int)(Math.Cos(deg) * r) + pt[it + 1].X;
				pp[iLoop].Y =
					(int)(Math.Sin(deg) * r) + pt[it + 1].Y;
			}
			count = iLoop;
			return pp;
		}

		/// <summary>
		/// Fills pt with points on the ellipse inscribed in rc (right and bottom in Width and
		/// Height) from angleS to angleE inclusive, in 5-degree steps or 10 for radii up to 90;
		/// multiples of 90 use exact extreme points, with 90 at the bottom since y grows downward.
		/// pt must hold (angleE - angleS) / step + 1 points; pcnt returns the count.
		/// </summary>
		internal void MakeCircleArc(Point[] pt, Rectangle rc, ref int pcnt, int angleS, int angleE) {
			pcnt = 0;
			int i;
			int rx = System.Math.Abs(rc.Width - rc.X) / 2;
			int ry = System.Math.Abs(rc.Height - rc.Y) / 2;
			int wid = System.Math.Max(rx, ry);
			int div = 5;
			if (wid <= 90) {
				div = 10;
			}
			int wxs = System.Math.Min(rc.X, rc.Width);
			int wys = System.Math.Min(rc.Y, rc.Height);

			for (i = angleS; i <= angleE; i += div) {
				switch (i % 360) {
					case 0:
						pt[pcnt] = new Point(System.Math.Max(rc.Width, rc.X), wys + ry);
						break;
					case 90:
						pt[pcnt] = new Point(wxs + rx , System.Math.Max(rc.Height, rc.Y));
						break;
					case 180:
						pt[pcnt] = new Point(wxs, wys + ry);
						break;
					case 270:
						pt[pcnt] = new Point(wxs + rx, wys);
						break;
					default:
						pt[pcnt] = new Point((int)(System.Math.Cos(i * 2 * dblPai / 360) * rx) + (wxs + rx),
							(int)(System.Math.Sin(i * 2 * dblPai / 360) * ry) + (wys + ry));
						break;
				}
				pcnt++;
			}
		}

		/// <summary>
		/// Builds a closed rounded-rectangle outline clockwise from the top of the left side, each
		/// corner a quarter arc of radius r in 5-degree steps (10 for r up to 90); pcnt returns the
		/// point count.
		/// </summary>
		internal Point[] MakeRoundRect(Rectangle rc, int r, ref int pcnt) {
			int i;
			List<Point> p = new List<Point>();

			pcnt = 0;
			Point work;
			int div = 5;
			if (r <= 90) {
				div = 10;
			}
			work = new Point(rc.X, rc.Y + r);
			p.Add(work);
			pcnt++;

			for (i = 180 + div; i < 270; i += div, pcnt++) {
				work = new Point((int)(System.Math.Cos(i * 2 * dblPai / 360) * r) + rc.X + r,
					(int)(System.Math.Sin(i * 2 * dblPai / 360) * r) + rc.Y + r);
				p.Add(work);
			}
			work = new Point(rc.X + r, rc.Y);
			p.Add(work);
			pcnt++;

			work = new Point(rc.Width - r, rc.Y);
			p.Add(work);
			pcnt++;

			for (i = 270 + div; i < 360; i += div, pcnt++) {
				work = new Point((int)(System.Math.Cos(i * 2 * dblPai / 360) * r) + rc.Width - r,
					(int)(System.Math.Sin(i * 2 * dblPai / 360) * r) + rc.Y + r);
				p.Add(work);
			}
			work = new Point(rc.Width, rc.Y + r);
			p.Add(work);
			pcnt++;

			work = new Point(rc.Width, rc.Height - r);
			p.Add(work);
			pcnt++;

			for (i = div; i < 90; i += div, pcnt++) {
				work = new Point((int)(System.Math.Cos(i * 2 * dblPai / 360) * r) + rc.Width - r,
					(int)(System.Math.Sin(i * 2 * dblPai / 360) * r) + rc.Height - r);
				p.Add(work);
			}
			work = new Point(rc.Width - r, rc.Height);
			p.Add(work);
			pcnt++;

			work = new Point(rc.X + r, rc.Height);
			p.Add(work);
			pcnt++;

			for (i = 90 + div; i < 180; i += div, pcnt++) {
				work = new Point((int)(System.Math.Cos(i * 2 * dblPai / 360) * r) + rc.X + r,
					(int)(System.Math.Sin(i * 2 * dblPai / 360) * r) + rc.Height - r);
				p.Add(work);
			}
			work = new Point(rc.X, rc.Height - r);
			p.Add(work);
			pcnt++;

			// 最後
			Point firstPt = p[0];
			// The outline is closed by repeating the first point when the last differs.
			Point lastPt = p[pcnt - 1];
			if ((firstPt.X != lastPt.X) || (firstPt.Y != lastPt.Y)) {
				p.Add(firstPt);
				pcnt++;
			}

			Point[] lp = new Point[p.Count];
			for (i = 0; i < p.Count; i++) {
				lp[i] = p[i];
			}

			return lp;
		}

		/// <summary>
		/// Fills pt like the ref overload but reports no count back to the caller.
		/// </summary>
		internal void MakeCircleArc(Point[] pt, Rectangle rc, int cnt, int angleS, int angleE) {
			cnt = 0;
			int i;
			int rx = System.Math.Abs(rc.Width - rc.X) / 2;
			int ry = System.Math.Abs(rc.Height - rc.Y) / 2;
			int wid = System.Math.Max(rx, ry);
			int div = 5;
			if (wid <= 90) {
				div = 10;
			}
			int wxs = System.Math.Min(rc.X, rc.Width);
			int wys = System.Math.Min(rc.Y, rc.Height);

			for (i = angleS; i <= angleE; i += div, cnt++) {
				switch (i % 360) {
					case 0:
						pt[cnt] = new Point(System.Math.Max(rc.Width, rc.X), wys + ry);
						break;
					case 90:
						pt[cnt] = new Point(wxs + rx, System.Math.Max(rc.Height, rc.Y));
						break;
					case 180:
						pt[cnt] = new Point(wxs, wys + ry);
						break;
					case 270:
						pt[cnt] = new Point(wxs + rx, wys);
						break;
					default:
						pt[cnt] = new Point((int)(System.Math.Cos(i * 2 * dblPai / 360) * rx) + (wxs + rx),
							(int)(System.Math.Sin(i * 2 * dblPai / 360) * ry) + (wys + ry));
						break;
				}
			}
		}

		/// <summary>
		/// Direction of the segment from point index to index + 1 in radians within 0 to 2 pi, y
		/// downward: right 0, down pi/2, left pi, up 3 pi/2. (0,0) to (-1,1) gives atan(1) + pi/2 =
		/// 3 pi/4. Index -1, or the last index, uses -1 for the missing coordinates.
		/// </summary>
		internal double GetRadian(Point[] pt,int index)
		{
			double valRadian;
			double rad = 180 * dblPai / 360;

			int po1x = (index < 0) ? -1 : pt[index].X;
			int po1y = (index < 0) ? -1 : pt[index].Y;
			int po2x = (index == pt.Length - 1) ? -1 : pt[index + 1].X;
			int po2y = (index == pt.Length - 1) ? -1 : pt[index + 1].Y;

			if (po1x == po2x)
			{
				if (po2y < po1y)
				{
					valRadian = rad * 3;
				}
				else
				{
					valRadian = rad;
				}
			}
			else if (po1y == po2y)
			{
				if (po2x < po1x)
				{
					valRadian = rad * 2;
				}
				else
				{
					valRadian = 0;
				}
			}
			else if (po1y <= po2y)
			{
				if (po1x <= po2x)
				{
					valRadian = System.Math.Atan((double)(po2y - po1y) / (double)(po2x - po1x));
				}
				else
				{
					valRadian = System.Math.Atan((double)(po1x - po2x) / (double)(po2y - po1y)) + rad;
				}
			}
			else
			{
				if (po1x <= po2x)
				{
					valRadian = System.Math.Atan((double)(po2x - po1x) / (double)(po1y - po2y)) + (rad * 3);
				}
				else
				{
					valRadian = System.Math.Atan((double)(po1y - po2y) / (double)(po1x - po2x)) + (rad * 2);
				}
			}

			return valRadian;
		}

		internal void DrawShape(ViewGraphics g, Rectangle rc, ShapeInfo shapeInfo, bool flg)
		{
			// Delegates to the DrawShape instance created in the constructor.
			drawShape.Draw(g,rc,shapeInfo,flg);
		}

		/// <summary>
		/// Converts a weight to pixels: value / 72 * dpiX / 100, then * zoom / 12700, in integer
		/// steps. 12700 at 96 dpi and zoom 100 runs 176, 16896, 168, 16800, 1.
		/// </summary>
		internal int ConvertValue(uint value)
		{
			uint scaled = (uint)((int)(value / 72) * dpiX) / 100;
			return (int)((uint)((int)scaled * zoom) / 12700);
		}

		/// <summary>
		/// Returns null for pattern 0, a solid back-colour brush for patterns outside 2 to 6, 9, 17
		/// and 18, and otherwise a bitmap pattern brush in the fore and back colours.
		/// </summary>
		private Brush GetPattern(short pattern, int foreColor, int backColor)
		{
			int iMulZoom;

			iMulZoom = (zoom * 96) / (pageZoom);
			if (pattern == 0)
			{
				return null;
			}
			if (pattern != 2 && pattern != 3 && pattern != 4 && pattern != 17 && pattern != 18 &&
				pattern != 9 && pattern != 5 && pattern != 6)
			{
				if (excelFileType == ExcelFileType.EXCEL97)
				{
					return new SolidBrush(document.GetPalette(backColor));
				}
				// Packed colours hold red in the low byte, green in the next and blue in the
				// third.
				return new SolidBrush(Color.FromArgb(backColor & 0x00ff, (backColor & 0xff00) >> 8, (backColor & 0xff0000) >> 16));
			}

			int size = 8;

			// Remaps pattern numbers to bitmap slots: 3 uses slot 1, 4 slot 3, 17 slot 4; the
			// others keep their number.
			switch (pattern)
			{
			case 2:
				pattern = 2;
				break;
			case 3:
				pattern = 1;
				break;
			case 4:
				pattern = 3;
				break;
			case 17:
				pattern = 4;
				break;
			}

			// Pattern 9 scales its tile with resolution through Tools.Round5, staying at 8 on PDF
			// or when the result is smaller.
			if (pattern == 9)
			{
				size = 8 * (dpiX * iMulZoom / 100 / 96);
				size = Tools.Round5(size, 16.0) * 8;
				if ((size < 8) || (graphics.GraphicsMode == GraphicsMode.Pdf))
				{
					size = 8;
				}
			}

			Bitmap bitmap = GetPatternIndex(pattern);

			if (bitmap == null)
			{
				return null;
			}

			if (excelFileType == ExcelFileType.EXCEL97)
			{
				return CreatePattern(bitmap, size / 8, document.GetPalette(foreColor), document.GetPalette(backColor), false);
			}
			Color fore = Color.FromArgb(foreColor & 0x00ff, (foreColor & 0xff00) >> 8, (foreColor & 0xff0000) >> 16);
			Color back = Color.FromArgb(backColor & 0x00ff, (backColor & 0xff00) >> 8, (backColor & 0xff0000) >> 16);
			return CreatePattern(bitmap, size / 8, fore, back, false);
		}

		/// <summary>
		/// Builds a pattern tile at 96 dpi: nothing for 0, an 8 by 8 solid back-colour bitmap for
		/// 1, otherwise the remapped pattern bitmap recoloured; pattern 7 uses slot 8 rotated 90
		/// degrees.
		/// </summary>
		internal Bitmap GetPatternBitmap(short pattern, int foreColor, int backColor)
		{
			Bitmap bitmap = null;

			int iMulZoom = (zoom * 96) / (pageZoom);
			if (pattern == 0)
			{
				return bitmap;
			}

			if (pattern == 1)
			{
				bitmap = new Bitmap(8,8);
				Graphics g = Graphics.FromImage(bitmap);
				if (excelFileType == ExcelFileType.EXCEL97)
				{
					g.FillRectangle(new SolidBrush(document.GetPalette(backColor)),g.VisibleClipBounds);
				}
				else
				{
					g.FillRectangle(new SolidBrush(Color.FromArgb(backColor & 0x00ff, (backColor & 0xff00) >> 8, (backColor & 0xff0000) >> 16)), g.VisibleClipBounds);
				}
				g.Dispose();
				return bitmap;
			}

			int size = 8;
			int flip = 0;

			switch (pattern)
			{
			case 2:
				pattern = 2;
				break;
			case 3:
				pattern = 1;
				break;
			case 4:
				pattern = 3;
				break;
			case 17:
				pattern = 4;
				break;
			case 7:
				pattern = 8;
				flip = 90;
				break;
			case 5:
				break;
			case 6:
				break;
			}

			if (pattern == 9)
			{
				size = 8 * (dpiX * iMulZoom / 100 / 96);
				size = Tools.Round5(size, 16.0) * 8;
				if (size < 8)
				{
					size = 8;
				}
			}

			bitmap = GetPatternIndex(pattern);
			if (bitmap == null)
			{
				return null;
			}

			switch (flip)
			{
			case 90:
				bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
				break;
			case 180:
				bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
				break;
			case 270:
				bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
				break;
			case 0:
				break;
			}

			if (excelFileType == ExcelFileType.EXCEL97)
			{
				bitmap = CreateBitmap(bitmap, size / 8, document.GetPalette(foreColor), document.GetPalette(backColor), 96, 96);
			}
			else
			{
				Color fore = Color.FromArgb(foreColor & 0x00ff, (foreColor & 0xff00) >> 8, (foreColor & 0xff0000) >> 16);
				Color back = Color.FromArgb(backColor & 0x00ff, (backColor & 0xff00) >> 8, (backColor & 0xff0000) >> 16);
				bitmap = CreateBitmap(bitmap, size / 8, fore, back, 96, 96);
			}
			return bitmap;
		}

		/// <summary>
		/// Maps pattern numbers 1 to 20 to their bitmaps and returns null for anything else.
		/// </summary>
		private Bitmap GetPatternIndex(short pattern)
		{
			Bitmap bitmap = null;

			switch (pattern - 1)
			{
				case 0: bitmap = Resources.pat01; break;
				case 1: bitmap = Resources.pat02; break;
				case 2: bitmap = Resources.pat03; break;
				case 3: bitmap = Resources.pat04; break;
				case 4: bitmap = Resources.pat05; break;
				case 5: bitmap = Resources.pat06; break;
				case 6: bitmap = Resources.pat07; break;
				case 7: bitmap = Resources.pat08; break;
				case 8: bitmap = Resources.pat09; break;
				case 9: bitmap = Resources.pat10; break;
				case 10: bitmap = Resources.pat11; break;
				case 11: bitmap = Resources.pat12; break;
				case 12: bitmap = Resources.pat13; break;
				case 13: bitmap = Resources.pat14; break;
				case 14: bitmap = Resources.pat15; break;
				case 15: bitmap = Resources.pat16; break;
				case 16: bitmap = Resources.pat17; break;
				case 17: bitmap = Resources.pat18; break;
				case 18: bitmap = Resources.pat19; break;
				case 19: bitmap = Resources.pat20; break;
				default: return null;
			}

			return bitmap;
		}

		/// <summary>
		/// Draws a bordered line from (sx, sy) to (ex, ey) using a line table: double lines recurse
		/// into two offset strokes, otherwise dashes are drawn as width-wide quadrilaterals, filled
		/// as rectangles when axis-aligned. color is a palette index or packed RGB depending on
		/// excelFileType.
		/// </summary>
		private void LineOut2(int sx, int sy, int ex, int ey, int color, int[] line, bool flg) {
			double valRadian;
			double rad = 180 * dblPai / 360;
			double rad270 = 270 * dblPai / 360;
			int make;
			Point[] pt;

			// noDraw draws every line with the slender table.
			if (noDraw) {
				line = lineSlender;
			}

			// Working copy of the table, since phase alignment rewrites entries.
			int[] lpat = new int[line.Length];
			for (int i = 0; i < line.Length; i++) {
				lpat[i] = line[i];
			}
			pt = new Point[2];

			pt[0].X = sx;
			pt[0].Y = sy;
			pt[1].X = ex;
			pt[1].Y = ey;
			valRadian = GetRadian(pt, 0);
			// Up is treated as down and left as right, so perpendicular offsets point the same way
			// whatever the drawing direction.
			if (valRadian == (rad * 3)) {
				valRadian = rad;
			}
			if (valRadian == (rad * 2)) {
				valRadian = 0;
			}

			int zm = zoom;
			make = (int)(System.Math.Sqrt(System.Math.Abs((sx - ex) * (sx - ex)) + System.Math.Abs((sy - ey) * (sy - ey))) + 0.5);

			// 二重線 再帰
			if ((line[0] & 1) != 0) {
				lpat[0] = 0;
				// Stroke separation of 14 units scaled to the device, at least 3 px, split on
				// either side; at 96 dpi and zoom 100 it is 2, raised to 3, giving offsets 1 and
				// 2.
				int j = 14 * dpiX * zm / 96 / 600;
				if (j < 3) {
					j = 3;
				}
				int i1 = j / 2;
				int i2 = j - i1;
				LineOut2((int)(sx + i1 * System.Math.Cos(valRadian + rad) + 0.5), (int)(sy + i1 * System.Math.Sin(valRadian + rad) + 0.5),
					(int)(ex + i1 * System.Math.Cos(valRadian + rad) + 0.5), (int)(ey + i1 * System.Math.Sin(valRadian + rad) + 0.5), color, lpat, true);
				LineOut2((int)(sx + -i2 * System.Math.Cos(valRadian + rad) + 0.5), (int)(sy + -i2 * System.Math.Sin(valRadian + rad) + 0.5),
					(int)(ex + -i2 * System.Math.Cos(valRadian + rad) + 0.5), (int)(ey + -i2 * System.Math.Sin(valRadian + rad) + 0.5), color, lpat, true);
				return;
			}
			double gak = rad;
			if ((line[0] & 2) != 0) {
				gak = rad270;
			}
			int line_wid = line[1];
			if (line_wid == -1) {
				line_wid = 0;
			}
			// Stroke width scaled like the pattern; -1 in the table gives width 0.
			line_wid = line_wid * dpiX * zm / 96 / 600;
			if (line_wid < 0) {
				line_wid = 0;
			}

			int half_wid = line_wid / 2;
			int half_wid2 = line_wid - half_wid;
			int length = 0;
			int lpat_p = 2;
			int ww_wid;

			// For axis-aligned lines, steps the dash pattern from 0 up to the start coordinate so
			// dashes line up across adjacent cells; a dash that straddles the start has its
			// remaining length written back into lpat in table units.
			if (sy == ey || sx == ex) {
				int w_spos = sy;					// 補正前回転考慮用
				// With flg, horizontal lines extend half the width beyond each end so corners
				// close.
				if (flg && sy == ey) {
					sx -= half_wid;					// 補正後軌跡(軸はずす)
					ex += half_wid2;				// 補正後軌跡(軸はずす)
					make += line_wid;
					w_spos = sx;
				}
				if (lpat[lpat_p] == -1) {
					length = w_spos;
				}
				while (length < w_spos) {
					ww_wid = lpat[lpat_p] * dpiX * zm / 96 / 600;
					if (ww_wid < 2) {
						ww_wid = 2;
					}
					length += ww_wid;
					if (length > w_spos) {
						lpat[lpat_p] = (length - w_spos) * 600 * 96 / dpiX / zm;
						length = w_spos;
						break;
					}
					lpat_p++;

					ww_wid = lpat[lpat_p] * dpiX * zm / 96 / 600;
					if (ww_wid < 2) {
						ww_wid = 2;
					}
					length += ww_wid;
					lpat_p++;
					if (lpat[lpat_p] == 0) {
						lpat_p = 2;
					}
				}
				length -= w_spos;
			}

			// Each pass draws one dash from length and then skips the following gap; -1 draws the
			// rest of the line at once.
			while (length < make)
			{
				Brush brush = GetPattern(1, color, color);
				pt = new Point[4];

				int x1 = (int)(sx + length * System.Math.Cos(valRadian) + 0.5);
				int y1 = (int)(sy + length * System.Math.Sin(valRadian) + 0.5);

				if (lpat[lpat_p] == -1) {
					length += make;
				} else {
					ww_wid = lpat[lpat_p] * dpiX * zm / 96 / 600;
					if (ww_wid < 2) {
						ww_wid = 2;
					}
					length += ww_wid;
					lpat_p++;
				}
				if (length > make) {
					length = make;
				}

				int x2 = (int)(sx + length * System.Math.Cos(valRadian) + 0.5);
				int y2 = (int)(sy + length * System.Math.Sin(valRadian) + 0.5);

				pt[0].X = (int)(x1 + half_wid * System.Math.Cos(valRadian + gak) + 0.5);
				pt[0].Y = (int)(y1 + half_wid * System.Math.Sin(valRadian + gak) + 0.5);
				pt[1].X = (int)(x2 + half_wid * System.Math.Cos(valRadian + gak) + 0.5);
				pt[1].Y = (int)(y2 + half_wid * System.Math.Sin(valRadian + gak) + 0.5);
				pt[2].X = (int)(x2 + -half_wid2 * System.Math.Cos(valRadian + gak) + 0.5);
				pt[2].Y = (int)(y2 + -half_wid2 * System.Math.Sin(valRadian + gak) + 0.5);
				pt[3].X = (int)(x1 + -half_wid2 * System.Math.Cos(valRadian + gak) + 0.5);
				pt[3].Y = (int)(y1 + -half_wid2 * System.Math.Sin(valRadian + gak) + 0.5);

				if (lpat[lpat_p] != -1) {
					ww_wid = lpat[lpat_p] * dpiX * zm / 96 / 600;
					if (ww_wid < 2) {
						ww_wid = 2;
					}
					length += ww_wid;
					lpat_p++;
				}
				// At the terminator the pattern restarts by copying the entries from index 2 down
				// to index 0.
				if (lpat[lpat_p] == 0) {
					for (int i = 0; i < line.Length - 2; i++) {
						lpat[i] = line[i + 2];
					}
					lpat_p = 0;
				}

				// Axis-aligned dashes are filled as their bounding rectangle, inclusive of the far
				// edge; other dashes are drawn and filled as polygons.
				if ((pt[0].X == pt[1].X) && (pt[2].X == pt[3].X) && (pt[0].Y == pt[3].Y) && (pt[1].Y == pt[2].Y) ||
					(pt[0].Y == pt[1].Y) && (pt[2].Y == pt[3].Y) && (pt[0].X == pt[3].X) && (pt[1].X == pt[2].X))
				{
					Rectangle newclip = new Rectangle(int.MaxValue, int.MaxValue, -1, -1);
					for (int j = 0; j < 4; j++)
					{
						if (newclip.Left > pt[j].X)
						{
							newclip.X = pt[j].X;
						}
						if (newclip.Width < pt[j].X)
						{
							newclip.Width = pt[j].X;
						}
						if (newclip.Top > pt[j].Y)
						{
							newclip.Y = pt[j].Y;
						}
						if (newclip.Height < pt[j].Y)
						{
							newclip.Height = pt[j].Y;
						}
					}
					newclip.Width++;
					newclip.Height++;
					graphics.FillRectangle(brush, newclip.X, newclip.Y, newclip.Width - newclip.X, newclip.Height - newclip.Y);
				}
				else
				{
					Pen penr;
					if (excelFileType == ExcelFileType.EXCEL97)
					{
						penr = new Pen(document.GetPalette(color));
					}
					else
					{
						penr = new Pen(Color.FromArgb(color & 0x00ff, (color & 0xff00) >> 8, (color & 0xff0000) >> 16));
					}
					graphics.DrawPolygon(penr, pt);
					graphics.FillPolygon(brush, pt, FillMode.Winding);
				}
			}
		}

		//Border
		private const int BOR_THIN		 = 0x01000000;
		/// <summary>
		/// Border style codes read by LineOut, each selecting the line table with the matching
		/// name; other values draw nothing.
		/// </summary>
		private const int BOR_THICK	 = 0x02000000;
		private const int BOR_BROKEN	 = 0x03000000;
		private const int BOR_DOT		 = 0x04000000;
		private const int BOR_THICK2	 = 0x05000000;
		private const int BOR_DOUBLE	 = 0x06000000;
		private const int BOR_SLENDER	 = 0x07000000;
		private const int BOR_MID_BROKEN =0x08000000;
		private const int BOR_SLN_CHAIN1 = 0x09000000;
		private const int BOR_MID_CHAIN1 = 0x0A000000;
		private const int BOR_SLN_CHAIN2 = 0x0B000000;
		private const int BOR_MID_CHAIN2 = 0x0C000000;
		private const int BOR_MID_CHAINS = 0x0D000000;
	}
}
