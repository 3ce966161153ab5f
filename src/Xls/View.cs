/*
 * Splits spreadsheet sheets into printed pages and renders one page at a time to a screen preview,
 * a printer, PDF pages or bitmaps, with all drawing going through one shared Draw object. MakeItem
 * first turns each sheet's column widths, row heights, margins and paper size into device dots and
 * cuts the cells into page ranges, honouring manual breaks, print areas, print titles and
 * fit-to-paper. The paint, print and export entry points then choose a page through nowPage and
 * call OnDraw. OnDraw runs CalcRect, which recomputes the centring offset and each cell's device
 * rectangle only while reCalc is set, and then paints fills, borders, text, shapes and canvas
 * images in that order. zoom, nowPage, windowOrg, reCalc and draw's graphics target are mutable
 * state shared by every method, and the export methods overwrite them per page and restore them
 * afterwards, so calls on one instance depend on running one at a time.
 */
using System;
using System.IO;
using System.ServiceModel.Web;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using JalvoRia.ExcelCreator;
using ImageType = JalvoRia.PDF.Objects.StreamObject.ImageObject.ImageType;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// Viewクラスの概要の説明です。
	/// </summary>
	public class View
	{
        /// <summary>
        /// ＰＤＦ出力中イベント処理
        /// </summary>
        public event PDFPageSavedEventHandler PDFPageSaved;

        /// <summary>
        /// ＰＤＦ変換処理完了イベント処理(1ページ単位)
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPDFPageSaved(PDFPageSavedEventArgs e)
        {
            // The handler is raised only when one is attached. SavePage reads the Stop flag back
            // from the same args object after this returns, so a handler cancels the whole PDF
            // export by setting Stop on the args it was given.
            if (PDFPageSaved != null)
            {
                PDFPageSaved(this, e);
            }
        }

        /// <summary>
        /// Image出力中イベント
        /// </summary>
        public event ImagePageSavedEventHandler ImagePageSaved;

        /// <summary>
        /// 画像変換終了イベント(1ページ単位)
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnImagePageSaved(ImagePageSavedEventArgs e)
        {
            // Raised once per rendered page by SaveImagePage. The args carry the page bitmap, and
            // View never disposes that bitmap (only its Graphics), so the handler is the only
            // place where the image can be kept or released.
            if (ImagePageSaved != null)
            {
                ImagePageSaved(this, e);
            }
        }


        /// <summary>
		/// ドキュメントオブジェクト
		/// </summary>
		private Document document;
        /// <summary>
        /// DrawUnitオブジェクト
        /// </summary>
		private Draw draw = new Draw();
        /// <summary>
        /// 描画指定ページ[0～]
        /// </summary>
        private int nowPage;
        /// <summary>
        /// 描画現在ページ[1～]
        /// </summary>
        private int currentPage;
        /// <summary>
        /// 描画全体ページ[1～]
        /// </summary>
        private int allPage;
        /// <summary>
        /// 描画指定ページ[0～](保存用)
        /// </summary>
        private int savePage;
        /// <summary>
        /// 描画現在ページ[1～](保存用)
        /// </summary>
        private int saveCurrentPage;
        /// <summary>
        /// 拡大率(単位:%)
        /// </summary>
        private int zoom = 100;
        /// <summary>
        /// 拡大率(単位:%)(保存用)
        /// </summary>
        private int saveZoom = 100;
        /// <summary>
        /// 表示オフセット座標
        /// </summary>
        private Point drawOffset = new Point(0, 0);
        /// <summary>
        /// 現在表示座標
        /// </summary>
        private Point windowOrg = new Point(0, 0);
        /// <summary>
        /// 現在表示座標(保存用)
        /// </summary>
        private Point saveWindowOrg = new Point(0, 0);
        /// <summary>
        /// ページイメージ再計算
        /// </summary>
        private bool reCalc = true;
        /// <summary>
        /// 表示エリア
        /// </summary>
        private Rectangle viewBounds = new Rectangle(0, 0, 32767, 32767);
        /// <summary>
        /// 出力可能エリア
        /// </summary>
        private Rectangle invalidArea;
        /// <summary>
        /// true-印刷中 false-印刷中以外(プレビュー)
        /// </summary>
        private bool isPrinting = false;
        /// <summary>
        /// SVG出力モード
        /// </summary>
        private bool isSaveSvg = false;

		/// <summary>
		/// X方向のdot/inch
		/// </summary>
		private int dpiX = 960;
		/// <summary>
		/// Y方向のdot/inch
		/// </summary>
		private int dpiY = 960;
		/// <summary>
		/// 文字の高さの補正値
		/// </summary>
		private double heightRatio = 1.0;
        /// <summary>
        /// Default row height in points for the last default font that MakeItem measured. MakeItem
        /// recomputes it only when the sheet's default font name or size changes, and uses
        /// defaultRowHeight * dpiY / 72 as the divisor for heightRatio.
        /// </summary>
        private double defaultRowHeight = 13.5;
		/// <summary>
		/// 文字幅の補正値
		/// </summary>
		private double fontRatio = 1.0;
        /// <summary>
        /// エラー番号
        /// </summary>
        private ErrorNo errorNo;
        /// <summary>
        /// Handle wrapper produced by CloseEnhMetafile. DeleteEnhMetafile disposes the current one
        /// before CloseEnhMetafile stores a replacement, so at most one wrapper is held at a time.
        /// </summary>
        private Henhmetafile metafile;
        /// <summary>
        /// 画像出力の種類
        /// </summary>
        private ImageType imageType;

		/// <summary>
		/// グローバルなフォント名
		/// </summary>
		private string defFontName = "";
		/// <summary>
		/// グローバルなフォントサイズ
		/// </summary>
		private double defFontPoint = 0.0;
		/// <summary>
		/// グローバルなフォントの文字幅
		/// </summary>
		private int charWidth = 0;
		/// <summary>
		/// グローバルなフォントの文字高さ
		/// </summary>
		private int charHeight = 0;

        /// <summary>
        /// 紙いっぱいにする？(拡大縮小印刷)
        /// </summary>
        private bool overFit = false;

        /// <summary>
        /// レポート表示枠(0=普通 1=画面のみ 2=プリンターのみ 3=印刷しない)
        /// </summary>
        private int showReportFrame;
        /// <summary>
        /// CanvasのImageデータの指定
        /// </summary>
        private List<CanvasImage> canvasImages;

        /// <summary>
        /// Cleared at the start of SavePdf and set only when that export ends with ErrorNo.OK, so a
        /// cancelled export or a close failure leaves it false. SavePDF2 and SaveImage do not
        /// change it.
        /// </summary>
        private bool isPdfSaved = false;

        /// <summary>
        /// Win32 imports. The metafile pair is used by CreateEnhMetafile and CloseEnhMetafile
        /// below, and GetTextExtentPoint32 is used by MeasureText.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("User32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// With a zero reference DC, a null file name and a zero bounds pointer, the Win32 call
        /// records an enhanced metafile in memory against the screen device. CreateEnhMetafile
        /// calls it exactly that way.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateEnhMetaFile(IntPtr hdc, string fileName, IntPtr rc, string description);
        [DllImport("gdi32.dll")]
        private static extern IntPtr CloseEnhMetaFile(IntPtr hdc);
        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr metafile);
        /// <summary>
        /// CharSet.Unicode binds to the wide-character entry point, so the C# string is passed
        /// without conversion. The out Size is the pixel extent of the string in the font currently
        /// selected into the DC.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetTextExtentPoint32(IntPtr hdc, string lpString, int cbString, out Size lpSize);

        /// <summary>
        /// Cells of the page currently selected by nowPage, plus any print-title cells, collected
        /// by CalcRect2. DrawBaseColor, DrawPatternLine and DrawText walk this list instead of all
        /// cells, so CalcRect2 must run for the same nowPage before they do; OnDraw ensures this
        /// through CalcRect.
        /// </summary>
        private List<CellData> pageCellData = new List<CellData>();

        #region プロパティ

		/// <summary>
		/// ドキュメント設定
		/// </summary>
		public Document Document
		{
			// The document is also handed to draw together with its file type. Reading
			// document.ExcelFileType means a null value throws here, so a document must be
			// assigned before any drawing, because every draw method reads this field.
			set
			{
				document = value;
				draw.Document = value;
				draw.ExcelFileType = document.ExcelFileType;
			}
		}

        /// <summary>
        /// 表示エリア設定
        /// </summary>
        public Rectangle ViewBounds
        {
            // Only Width and Height are read, by OnPaint, to size the repaint rectangle. The X and
            // Y given here are ignored.
            set
            {
                viewBounds = value;
            }
        }
        

		/// <summary>
		/// 描画ページ設定(0～)
		/// </summary>
		public int ViewPage
		{
			// Zero-based index into the sheet's pageRect list. CalcRect2 and the draw methods
			// clamp a value past the end to the last page, and a negative result to 0.
			set
			{
				nowPage = value;
			}
		}

        /// <summary>
        /// 拡大率(単位:%)
        /// </summary>
        public void SetZoom(int viewZoom, int viewScale)
        {
            // zoom is kept alone for scaling cell rectangles in the draw methods, while draw gets
            // zoom combined with the view scale.
            zoom = viewZoom;
            // マルチページ設定情報（１枚ごとの表示倍率を変えられるように）
            draw.PageZoom = 96.0 * viewScale / 100.0;
            // Example: zoom 150 and viewScale 80 give draw.Zoom 150*80/100 = 120 and PageZoom
            // 96*80/100 = 76.8. The integer division truncates, so zoom 33 at scale 50 gives 16.
            draw.Zoom = zoom * viewScale / 100;
        }

		/// <summary>
		/// 出力可能エリア設定
		/// </summary>
		public Rectangle InvalidArea
		{
			// The non-printable area of the device in dots. MakeItem raises each margin to at
			// least the matching member. While printing, CalcRect and DrawHeaderFooter shift
			// coordinates by its X and Y, and OnPrint's clip starts at the margins minus X and Y.
			set
			{
				invalidArea = value;
			}
		}

        /// <summary>
        /// ページイメージ再計算
        /// </summary>
        public bool ReCalc
        {
            // Setting this to true makes the next CalcRect reset the offset, measure again for
            // centring and rebuild pageCellData and the cell rectangles.
            set
            {
                reCalc = value;
            }
        }

        /// <summary>
        /// 表示オフセット座標
        /// </summary>
        public Point Offset
        {
            set
            {
                // Fixed offset that OnPaint adds to the scroll position to form windowOrg and the
                // negated origin of rcPaint.
                drawOffset = value;
            }
        }

        /// <summary>
        /// 紙いっぱいに拡大縮小印刷
        /// </summary>
        public bool OverFit
        {
            set
            {
                // When true, MakeItem never starts a new page because content overflows. Only
                // manual breaks and print-area ends split pages, and each page range is then
                // shrunk to fit the usable paper size.
                overFit = value;
            }
        }

        /// <summary>
        /// 印刷・印刷プレビュー時に表示されるレポート表示枠
        /// </summary>
        /// <remarks>
        /// 0=印刷・印刷プレビューとも表示される（普通）
        /// 1=印刷プレビューのみ表示する
        /// 2=印刷のみ表示する
        /// 3=印刷・印刷プレビューとも表示しない
        /// </remarks>
        public int ShowReportFrame
        {
            // OnPaint passes false for fills and borders when this is 2 or 3, and OnPrint does so
            // when it is 1 or 3. Text, shapes and canvas images are drawn for every value, and the
            // export methods always draw the frame.
            set { showReportFrame = value; }
            get { return showReportFrame; }
        }

        public ViewGraphics ViewGraphics
        {
            // Passes the graphics target straight to draw. Drawing methods later replace it and,
            // in most paths, restore it.
            set { draw.ViewGraphics = value; }
        }

        public int CharWidth
        {
            // Returns draw's character width, which is set through SetDefaultFont. It is not the
            // charWidth field that MakeItem measures.
            get { return draw.CharWidth; }
        }

        /// <summary>
        /// CanvasのImageデータ指定
        /// </summary>
        public List<CanvasImage> CanvasImages
        {
            set
            {
                // Assigning a different list empties the previously held list in place, so a
                // caller still holding the old list sees it cleared. Assigning the same list again
                // keeps its contents.
                if (canvasImages != null && canvasImages != value)
                {
                    canvasImages.Clear();
                }
                canvasImages = value;
            }
        }

        /// <summary>
        /// True only after the most recent SavePdf finished with ErrorNo.OK.
        /// </summary>
        public bool IsPdfSaved { get { return isPdfSaved; } }
        #endregion

        #region メソッド
        /// <summary>
		/// 標準DPIの設定
		/// </summary>
		public void SetDpi(int x, int y)
		{
			// Besides passing the resolution to draw, this forgets the cached default-font name,
			// size and character metrics, so the cache that MakeItem compares against no longer
			// holds values measured at the old resolution.
			draw.SetDpi(x, y);
			dpiX = x;
			dpiY = y;
			charWidth = 0;
			defFontName = "";
			defFontPoint = 0.0;
			charHeight = 0;
		}

        /// <summary>
        /// 標準フォントを提供する
        /// </summary>
        /// <param name="fontName">フォント名</param>
        /// <param name="fontPoint">フォントサイズ</param>
        /// <param name="fontStyle">フォントスタイル</param>
        /// <param name="underLine">下線有無</param>
        /// <param name="width">文字列の幅</param>
        public void SetDefaultFont(string fontName, double fontPoint, int fontStyle, int underLine, int width)
        {
            // Forwards to draw. MakeItem calls it for every sheet, using the charWidth measured
            // for that sheet's default font.
            draw.SetDefaultFont(fontName, fontPoint, fontStyle, underLine, width);
        }

        /// <summary>
        /// ビューへの描画イベントハンドラ
        /// </summary>
        /// <param name="g">描画オブジェクトViewGraphics</param>
        /// <param name="viewData">描画データ</param>
        /// <param name="cx">表示座標X</param>
        /// <param name="cy">表示座標Y</param>
        /// <param name="current">出力中ページ数[1～]</param>
        /// <param name="all">出力ページ総数[1～]</param>
        public void OnPaint(ViewGraphics g, ViewData viewData, int cx, int cy, int current, int all)
		{
			// The page numbers are kept for later header and footer text. windowOrg is the fixed
			// offset plus the scroll position; SavePdf saves it and restores it after an export.
			currentPage = current;
			allPage = all;

			windowOrg.X = drawOffset.X + cx;
			windowOrg.Y = drawOffset.Y + cy;

            // draw's offset is switched to the window origin only for this paint and restored at
            // the end, so any other use of draw keeps its own offset.
            Point saveOffset = draw.Offset;
            draw.Offset = new Point(windowOrg.X, windowOrg.Y);

            // Pixel units make every rectangle below device pixels at the current zoom.
            g.Graphics.PageUnit = GraphicsUnit.Pixel;
			draw.ViewGraphics = g;

            // rcPaint is placed at the negated window origin with the viewport size. Example:
            // Offset (10, 0) and cx 200 give X = -210. Each draw method skips items whose zoomed
            // rectangle does not intersect it.
            Rectangle rcPaint = new Rectangle(-(drawOffset.X + cx), -(drawOffset.Y + cy), viewBounds.Width, viewBounds.Height);
            // The header and footer are drawn before the margin clip is set, because they lie
            // outside the area that the clip below covers.
            DrawHeaderFooter(viewData, rcPaint, current, all);

            // The clip covers the area inside the margins at the current zoom, widened on every
            // side by a 16-unit term that is zoomed the same way. Each term goes through
            // Tools.Round5 with 100. The constructor's Width and Height receive right and bottom
            // edges, not sizes.
            Rectangle rect = new Rectangle(
                Tools.Round5((int)(viewData.marginArea.X * zoom), 100) - Tools.Round5((int)(16 * zoom), 100),
                Tools.Round5((int)(viewData.marginArea.Y * zoom), 100) - Tools.Round5((int)(16 * zoom), 100),
                Tools.Round5((int)((viewData.paperWidth - viewData.marginArea.Width) * zoom), 100) + Tools.Round5((int)(16 * zoom), 100),
                Tools.Round5((int)((viewData.paperHeight - viewData.marginArea.Height) * zoom), 100) + Tools.Round5((int)(16 * zoom), 100));
            // Converts the right and bottom edges into a size. Example: X 100 and a right edge of
            // 900 give a width of 800.
            rect.Width -= rect.X;
            rect.Height -= rect.Y;

            // CombineMode.Replace discards any clip the caller set. ResetClip after OnDraw removes
            // it, so the caller's earlier clip is not restored.
            Region clip = new Region(rect);
            g.Graphics.SetClip(clip, CombineMode.Replace);

			// The report frame, meaning fills and borders, appears on screen unless
			// ShowReportFrame is 2 or 3.
			OnDraw(g, viewData, rcPaint,
                showReportFrame == 2 || showReportFrame == 3 ? false : true);

            g.Graphics.ResetClip();

            // Restores the offset that draw held before this paint.
            draw.Offset = saveOffset;
        }

        /// <summary>
        /// 印刷時に使用するイベントハンドラ
        /// </summary>
        /// <param name="g">描画オブジェクトViewGraphics</param>
        /// <param name="viewData"></param>
        /// <param name="current"></param>
        /// <param name="all"></param>
        public void OnPrint(ViewGraphics g, ViewData viewData, int current, int all)
		{
			// Printing draws into printer coordinates with no scroll offset, so windowOrg and
			// draw's offset are left unchanged here.
			currentPage = current;
			allPage = all;

            // isPrinting makes CalcRect shift the offset by the non-printable origin and makes
            // DrawHeaderFooter use unzoomed rectangles shifted by invalidArea. Both isPrinting and
            // reCalc are reset at the end, so the next screen paint recomputes its layout.
            isPrinting = true;
			// Runs the layout before the header and footer so the offset is already adjusted.
			// Because this call clears reCalc, the CalcRect inside OnDraw does nothing. DrawShape
			// and DrawCanvasImage draw only when reCalc is false at that point.
			CalcRect(viewData, true);

            // A rectangle reaching to 32767 on both axes intersects every item on the page, so
            // nothing is culled when printing.
            Rectangle prnPageRect = new Rectangle(0, 0, 32767, 32767);
            DrawHeaderFooter(viewData, prnPageRect, current, all);

            // Dots per millimetre derived from the dpi. At 960 dpi, 1 / (25.4 / 960) is about 37.8
            // before Tools.Round5 with 1.0.
            int dotsPerMmX = Tools.Round5(1.0 / (25.4 / dpiX), 1.0);
            int dotsPerMmY = Tools.Round5(1.0 / (25.4 / dpiY), 1.0);
            // Origin is the top-left margin moved into printer coordinates by subtracting the
            // non-printable origin. Width and height are the span between the margins extended by
            // one millimetre's worth of dots. Example: paperWidth 7937, left margin 755, right
            // margin 755 and 38 dots per millimetre give 7937 - 755 - 755 + 38 = 6465.
            Rectangle rect = new Rectangle(
                viewData.marginArea.X - invalidArea.X,
                viewData.marginArea.Y - invalidArea.Y,
                viewData.paperWidth - viewData.marginArea.X - viewData.marginArea.Width + dotsPerMmX,
                viewData.paperHeight - viewData.marginArea.Y - viewData.marginArea.Height + dotsPerMmY);

            // Replaces any clip the printer Graphics already had, and ResetClip below removes it
            // again after drawing.
            Region clip = new Region(rect);
            g.Graphics.SetClip(clip, CombineMode.Replace);

            // On paper the frame is suppressed only for ShowReportFrame 1 and 3, which mirrors
            // OnPaint's rule for 2 and 3.
            OnDraw(g, viewData, prnPageRect,
                showReportFrame == 1 || showReportFrame == 3 ? false : true);

            g.Graphics.ResetClip();

			// reCalc is forced back on because the printed layout includes the printer-only offset
			// shift, which a screen paint must not reuse.
			isPrinting = false;
            reCalc = true;
        }

        /// <summary>
        /// Precomputes outside painting. CalcRect2 fills pageCellData and the cell rectangles for
        /// the current page, and MetaDraw then measures the content for the centring offset. Unlike
        /// CalcRect, this neither checks viewData.center nor resets the offset first.
        /// </summary>
        public void CalcDraw(ViewData viewData)
        {
            CalcRect2(viewData);
            int workZoom = zoom;
            ViewGraphics workGraphics = draw.ViewGraphics;
            try
            {
                // MetaDraw changes zoom and draw's graphics before drawing and restores them only
                // on success, so both values are captured beforehand.
                MetaDraw(viewData);
            }
            catch
            {
                // Restores the state an interrupted MetaDraw leaves behind. CalculatePageCenter
                // then measures with a bitmap instead, and it also turns draw.NoDraw and
                // draw.MetaOut back off.
                zoom = workZoom;
                draw.ViewGraphics = workGraphics;
                CalculatePageCenter(viewData);
            }
        }

        /// <summary>
        /// PDFファイルの内部に保存（引数のストリームは固定）
        /// </summary>
        /// <param name="stream">書き込みストリーム</param>
        /// <param name="fileCount"></param>
        /// <returns></returns>
        public ErrorNo SavePdf(Stream stream, int fileCount)
        {
            // Cleared first so IsPdfSaved stays false if this export is cancelled or fails at
            // close.
            isPdfSaved = false;

            ErrorNo result = ErrorNo.OK;

            // The page selection and window origin are overwritten page by page during the export
            // and restored at the end. zoom is saved separately by SavePage into saveZoom.
            savePage = nowPage;
            saveCurrentPage = currentPage;
            saveWindowOrg = windowOrg;

            // One GDI Graphics built on an Hdc is shared by the ViewGraphics of every PDF page. It
            // is disposed, and the Hdc released, only after the writer is closed.
            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);

            // The writer binds the PDF document to the caller's stream. Pages are flushed by
            // SavePage every 100 pages and finished by Close below.
            JalvoRia.PDF.Document doc = new JalvoRia.PDF.Document();
            JalvoRia.PDF.Writer writer = new JalvoRia.PDF.Writer(doc, stream);

            #region ドキュメントの作成情報の設定
            // 暗号化方式とパスワードの設定
            if (!string.IsNullOrEmpty(document.PdfOwnerPassword) || !string.IsNullOrEmpty(document.PdfUserPassword))
            {
                // Encryption is set up only when either password has content. MakeKey is called
                // after the passwords, the encryption type and the permissions are assigned, and
                // the PDF version is then raised to 1.4.
                doc.Encrypt = new JalvoRia.PDF.Objects.EncryptObject();
                doc.Encrypt.OwnerPassword = document.PdfOwnerPassword;
                doc.Encrypt.UserPassword = document.PdfUserPassword;
                doc.Encrypt.PDFEncryptionType = document.PdfEncryptionType;
                doc.Encrypt.PDFPermit = document.PdfPermit;
                doc.Encrypt.MakeKey();
                doc.Version = "1.4";
            }

            // Document information fields are copied as they are, including null values.
            doc.Info.Title = document.PdfTitle;
            doc.Info.Author = document.PdfAuthor;
            doc.Info.Subject = document.PdfSubject;
            doc.Info.Creator = document.PdfApplication;
            doc.Info.Producer = document.PdfProducer;
            
            if (document.PdfEmbedFonts != null && document.PdfEmbedFonts.Length > 0)
            {
                // Fonts are embedded only when the list has entries; otherwise the PDF resources
                // keep their default.
                doc.Resources.EmbedFonts = document.PdfEmbedFonts;
            }

            // The EUDC file list is passed on without checking it.
            doc.EUDCFiles = document.PdfEUDCFiles;
            #endregion

            // pageTotal counts the pages of sheets that have cells or shapes and are visible.
            // These are the same sheets for which SavePage creates pages, so progress events
            // report now out of this total. Example: sheets with 3 pages, with no content, and
            // hidden with 2 pages give a total of 3.
            int i, pageTotal = 0;
            for (i = 0; i < fileCount; i++)
            {
                ViewData vd = document.ViewData[i];
                if (vd.dataCount > 0 || vd.shapeCount > 0)
                {
                    if (vd.isVisible)
                    {
                        pageTotal += vd.pageRectCount;
                    }
                }
            }
            // Page numbering starts at 1 and runs across sheets. SavePage returns the next number
            // to use.
            int now = 1;
            bool stop = false;
            for (i = 0; i < fileCount; i++)
			{
                // Renders every page of sheet i. stop becomes true when a PDFPageSaved handler
                // sets Stop, and the remaining sheets are then skipped.
                now = SavePage(g, doc, i, now, pageTotal, writer, ref stop);
                if (stop)
                {
                    break;
                }
			}

            // A PDF with no pages gets one blank page sized from the first sheet, but a cancelled
            // export does not get one.
            if (!stop && doc.Pages.Count == 0)
            {
                SaveBlankPage(doc, writer);
            }

            // Close writes out the remaining content. A failure here becomes EOS_SAVE_FILE_CLOSE,
            // which a cancellation then replaces with EOS_SAVE_CANCEL, because the stop check
            // comes after it.
            try
            {
                writer.Close();
            }
            catch
            {
                result = ErrorNo.EOS_SAVE_FILE_CLOSE;
            }

            if (stop)
            {
                result = ErrorNo.EOS_SAVE_CANCEL;
            }

            // Only an export that was neither cancelled nor failed at close marks the PDF as
            // saved.
            if (result == ErrorNo.OK)
            {
                isPdfSaved = true;
            }

            // Restores the interactive state. zoom comes from saveZoom, which SavePage fills with
            // the zoom in force when it starts, and reCalc is set so the next paint rebuilds the
            // layout for the restored page.
            nowPage = savePage;
            currentPage = saveCurrentPage;
            zoom = saveZoom;
            isPrinting = false;
            reCalc = true;

            windowOrg = saveWindowOrg;

            // The GDI Graphics is disposed before its Hdc is released, and the PDF document is
            // disposed last, after the writer was closed.
            g.Dispose();
            hdc.Release();
            doc.Dispose();

            return result;
        }


        public ErrorNo SavePDF2(Stream stream, int fileCount, int page)
        {
            // Exports fileCount sheets starting at sheet index page into the stream. This path
            // sets no encryption, no EUDC files and no IsPdfSaved flag, and adds no blank page
            // when nothing was drawn.
            ErrorNo result = ErrorNo.OK;

            savePage = nowPage;
            saveCurrentPage = currentPage;
            saveWindowOrg = windowOrg;

            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);

            JalvoRia.PDF.Document doc = new JalvoRia.PDF.Document();
            JalvoRia.PDF.Writer writer = new JalvoRia.PDF.Writer(doc, stream);

            doc.Info.Title = document.PdfTitle;
            doc.Info.Author = document.PdfAuthor;
            doc.Info.Subject = document.PdfSubject;
            doc.Info.Creator = document.PdfApplication;
            doc.Info.Producer = document.PdfProducer;

            if (document.PdfEmbedFonts != null && document.PdfEmbedFonts.Length > 0)
            {
                doc.Resources.EmbedFonts = document.PdfEmbedFonts;
            }

            int i, pageTotal = 0;
            // Here the first sheet of the run always counts, and each later sheet counts when any
            // one of data, shapes or visibility holds. This is a looser rule than the nested test
            // in SavePdf.
            for (i = 0; i < fileCount; i++)
            {
                ViewData vd = document.ViewData[page + i];
                if (i == 0 || (vd.dataCount > 0 || vd.shapeCount > 0 || vd.isVisible))
                {
                    pageTotal += vd.pageRectCount;
                }
            }
            int now = 1;
            bool stop = false;
            // Sheets are addressed as page + i, so page must leave room for fileCount entries in
            // document.ViewData.
            for (i = 0; i < fileCount; i++)
            {
                now = SavePage(g, doc, page + i, now, pageTotal, writer, ref stop);
                if (stop)
                {
                    break;
                }
            }
            // Close errors and cancellation are resolved in the same order as in SavePdf, so
            // cancellation wins.
            try
            {
                writer.Close();
            }
            catch
            {
                result = ErrorNo.EOS_SAVE_FILE_CLOSE;
            }
            if (stop)
            {
                result = ErrorNo.EOS_SAVE_CANCEL;
            }
            // Restores the same interactive state as SavePdf does.
            nowPage = savePage;
            currentPage = saveCurrentPage;
            zoom = saveZoom;
            isPrinting = false;
            reCalc = true;

            windowOrg = saveWindowOrg;

            g.Dispose();
            hdc.Release();
            doc.Dispose();

            return result;
        }

        public ErrorNo SaveImage(int fileCount)
		{
			// Renders each visible page with content to a bitmap delivered through ImagePageSaved.
			// No file or stream is written here, so the handler decides what happens to each
			// image.
			ErrorNo result = ErrorNo.OK;
			savePage = nowPage;
			saveCurrentPage = currentPage;
            saveWindowOrg = windowOrg;

			// The total uses the same rule as SavePdf, matching the sheets whose pages
			// SaveImagePage renders.
			int i, pageTotal = 0;
			for (i = 0; i < fileCount; i++)
			{
				ViewData vd = document.ViewData[i];
                if (vd.dataCount > 0 || vd.shapeCount > 0)
                {
                    if (vd.isVisible)
                    {
                        pageTotal += vd.pageRectCount;
                    }
                }
            }
            int now = 1;
			bool stop = false;
			// Each sheet continues the running page number. A Stop from the image handler ends the
			// loop.
			for (i = 0; i < fileCount; i++)
			{
				now = SaveImagePage(i, now, pageTotal, ref stop);
                if (stop)
                {
                    break;
                }
            }
            // Unlike the PDF paths there is no close step, so cancellation is the only error this
            // method reports.
            if (stop)
            {
                result = ErrorNo.EOS_SAVE_CANCEL;
            }
			// Restores the page selection, zoom and window origin. reCalc forces the next paint to
			// lay out again.
			nowPage = savePage;
			currentPage = saveCurrentPage;
			zoom = saveZoom;
			isPrinting = false;
            reCalc = true;

            windowOrg = saveWindowOrg;

            return result;
		}

        /// <summary>
        /// シートのページレイアウトを作成する
        /// </summary>
        /// <param name="vd"></param>
        /// <param name="sheetNo"></param>
        /// <param name="pageArray"></param>
        /// <returns>作成したページ数</returns>
        public int MakeItem(ViewData vd, int sheetNo, ref List<PageData> pageArray)
		{
			// Converts one sheet's layout to device dots and appends its pages to vd.pageRect as
			// inclusive column and row ranges. It also appends to vd.pagePrintTitle and, when
			// given, to pageArray, returns the number of pages added and increments the shared
			// allPage. Existing entries in those lists are kept and added to.
			int i;
			int j = 0;
			int fontHeight = 0;
			int iColumn = 0, iRow = 0;

			// 文字のサイズ設定準備
			fontHeight = ExTools.GetFontHeight((int)(vd.defFontPoint * 10));

			// Rescales the font height to dpiY. Example: a value of 40 at dpiY 960 becomes
			// (int)(40 * 960 / 300.0) = 128.
			fontHeight = (int)(fontHeight * dpiY / 300.0);

			// Font metrics are cached in fields and measured again only when this sheet's default
			// font name or size differs from the last one laid out, because GetCharSize creates a
			// DC and a font each time.
			if (defFontName != vd.defFontName ||
				defFontPoint != vd.defFontPoint)
			{
				// The row height in points for the default font, used as the reference that
				// heightRatio is measured against.
				defaultRowHeight = Tools.GetDefaultRowHeight(vd.defFontName, vd.defFontPoint);
				// fontRatio is font.Height / font.Size from GetCharSize. Exactly 1.0 selects the
				// points-based row height formula below, and charWidth and charHeight receive the
				// pixel size of the character '9'.
				fontRatio = GetCharSize(vd.defFontName, vd.defFontPoint, ref charWidth, ref charHeight);
				// heightRatio is the measured text height plus a padding term, over the default
				// row height in dots. Example: dpiY 960 gives padding (int)(13.44 + 2.0) = 15, and
				// a row height of 13.5 gives 13.5 * 960 / 72 = 180; with charHeight 160 and
				// fontRatio 1.2 the result is (160 + 18) / 180, about 0.989.
				heightRatio = (charHeight + fontRatio * (int)(0.014 * dpiY + 2.0)) / (defaultRowHeight * dpiY / 72.0);
				defFontName = vd.defFontName;
				defFontPoint = vd.defFontPoint;
			}
            // draw receives the sheet's default font with the width measured for it. It is set per
            // sheet because draw keeps one default font at a time.
            SetDefaultFont(vd.defFontName, vd.defFontPoint, vd.defFontStyle, vd.defFontULine, charWidth);

			// Paper size in dots. Both branches scale the stored width and height by dpi / 254,
			// and orientation 0 then swaps them. Example: width 2100 and height 2970 at 960 dpi on
			// both axes with orientation 0 give paperWidth 11225 and paperHeight 7937.
			if (vd.orientation != 0)
			{
				vd.paperWidth = vd.paperInfo.Width * dpiX / 254;
				vd.paperHeight = vd.paperInfo.Height * dpiY / 254;
			}
			else
			{
				vd.paperWidth = vd.paperInfo.Width * dpiY / 254;
				vd.paperHeight = vd.paperInfo.Height * dpiX / 254;
			}

            // 横向きの場合は用紙の幅と高さを入れ替える
            if (vd.orientation == 0)
            {
                int swapWidth = vd.paperWidth;
                vd.paperWidth = vd.paperHeight;
                vd.paperHeight = swapWidth;
            }

			// ドキュメント印刷情報設定

			vd.headerMargin = vd.headerOrg * dpiY / 254;
			// Header and footer distances are scaled by dpiY / 254 directly, while the page
			// margins just below are also multiplied by 10. Example: marginOrg.X 20 at 960 dpi
			// gives 20 * 10 * 960 / 254 = 755 dots.
			vd.footerMargin = vd.footerOrg * dpiY / 254;

			vd.marginArea = new Rectangle(
				vd.marginOrg.X * 10 * dpiX / 254,
				vd.marginOrg.Y * 10 * dpiY / 254,
				vd.marginOrg.Width * 10 * dpiX / 254,
				vd.marginOrg.Height * 10 * dpiY / 254);

			// Each margin is raised on its own to at least the matching member of the
			// non-printable area, so content never starts inside the unprintable border. The
			// header takes the top value and the footer the bottom value.
			if (vd.marginArea.X < invalidArea.X)
			{
				vd.marginArea.X = invalidArea.X;
			}
			if (vd.marginArea.Y < invalidArea.Y)
			{
				vd.marginArea.Y = invalidArea.Y;
			}
			if (vd.marginArea.Width < invalidArea.Width)
			{
				vd.marginArea.Width = invalidArea.Width;
			}
			if (vd.marginArea.Height < invalidArea.Height)
			{
				vd.marginArea.Height = invalidArea.Height;
			}
			if (vd.headerMargin < invalidArea.Y)
			{
				vd.headerMargin = invalidArea.Y;
			}
			if (vd.footerMargin < invalidArea.Height)
			{
				vd.footerMargin = invalidArea.Height;
			}

            // Column and row counts come from the original width and height arrays.
            int _columnCount = vd.widthOrg.Length;
            int _rowCount = vd.heightOrg.Length;

            // The dot arrays are reallocated on every call, so widths and heights shrunk by a
            // previous fit-to-paper pass are discarded.
            vd.cellWidth = new int[_columnCount];
            vd.cellHeight = new int[_rowCount];

			// 列・行幅設定
			int rowHeight;
			double exactHeight = 0.0;
            double heightCarry = 0.0;
            double hgt;

			for (i = 0; i < _columnCount; i++)
			{
                // Column width is widthOrg times the measured digit width, passed through
                // Tools.Round5 with 256, then scaled by the sheet's scale percent with integer
                // division. Example: 300 at scale 85 becomes 255.
                vd.cellWidth[i] = Tools.Round5(
                    vd.widthOrg[i] * charWidth, 256) * vd.scale / 100;
            }
            heightCarry = 0;
            for (i = 0; i < _rowCount; i++)
            {
                hgt = vd.heightOrg[i] / 100.0;
                // When fontRatio is exactly 1.0 the height is hgt points times heightRatio
                // converted to dots at dpiY; otherwise the ExTools font height is scaled by hgt /
                // 409. Example for the first form: heightOrg 1350 gives hgt 13.5, and with
                // heightRatio 1.0 at dpiY 960 the result is 180 dots.
                rowHeight = (fontRatio == 1.0)
                    ? (int)(hgt * heightRatio * dpiY / 72)
                    : (int)(fontHeight * hgt / 409);
                exactHeight = rowHeight;
                // Scaling truncates, so rows would lose fractions of a dot. The block below keeps
                // a running remainder and adds a whole dot whenever it passes 1.
                vd.cellHeight[i] = rowHeight * vd.scale / 100;

                // 縮尺時に切り捨てられた小数部分を次の行へ繰り越す
                if ((vd.scale != 100) && (vd.cellHeight[i] > 1))
                {
                    // Worked example at scale 85 with rows of 181 dots: each row truncates to 153
                    // while the exact value is 153.85. The first row leaves 0.85, and the second
                    // row's remainder 1.70 adds one dot (154) and keeps 0.70. Rows of 0 or 1 dot
                    // after scaling neither use nor change the remainder.
                    exactHeight = exactHeight * vd.scale / 100.0;
                    heightCarry = heightCarry + (exactHeight - vd.cellHeight[i]);
                    vd.cellHeight[i] = vd.cellHeight[i] + (int)Math.Truncate(heightCarry);
                    heightCarry = heightCarry - Math.Truncate(heightCarry);
                }
            }

			// 改ページ情報計算
			iColumn = vd.breakV.Count - 1;
            // iColumn and iRow are one less than the break counts, so the break searches below
            // examine entries 0 to Count - 2.
            iRow = vd.breakH.Count - 1;
            
			// RR is the break search index. PL is the size of the print title columns or rows
			// added to each page, and it is recomputed at every page start.
			int RR = 0, PL = 0;
            int pageNumber = 0, pageCount = 0;

            Rectangle[] aPA = null;
            // The print areas are copied so the normalisation below does not change vd.printAreas.
            // Each entry starts with first and last column and row indices, and leaves the loop
            // with exclusive end indices clamped to the sheet size. They are used only when
            // PdfApplyPrintArea is set.
            if (document.PdfApplyPrintArea && vd.printAreas != null && vd.printAreas.Length > 0)
            {
                aPA = new Rectangle[vd.printAreas.Length];
                vd.printAreas.CopyTo(aPA, 0);
                for(int PA = 0; PA < aPA.Length; PA++)
                {
                    // A negative X means every column. Otherwise a negative last column is taken
                    // to be the first column, and the inclusive end is made exclusive by adding 1,
                    // or clamped to the column count. Example with 10 columns: X 2 and Width 5
                    // give an end of 6, while Width 9 or 12 gives 10.
                    if (aPA[PA].X < 0)
                    {
                        aPA[PA].X = 0;
                        aPA[PA].Width = _columnCount;
                    }
                    else
                    {
                        if (aPA[PA].Width < 0)
                        {
                            aPA[PA].Width = aPA[PA].X;
                        }
                        if (aPA[PA].Width < _columnCount)
                        {
                            aPA[PA].Width += 1;
                        }
                        else
                        {
                            aPA[PA].Width = _columnCount;
                        }
                    }
                    // Rows follow the same rules as columns, using the row count.
                    if (aPA[PA].Y < 0)
                    {
                        aPA[PA].Y = 0;
                        aPA[PA].Height = _rowCount;
                    }
                    else
                    {
                        if (aPA[PA].Height < 0)
                        {
                            aPA[PA].Height = aPA[PA].Y;
                        }
                        if (aPA[PA].Height < _rowCount)
                        {
                            aPA[PA].Height += 1;
                        }
                        else
                        {
                            aPA[PA].Height = _rowCount;
                        }
                    }
                }
            }
            else
            {
                // Without print areas, a single area spans the whole sheet as column and row index
                // ranges.
                aPA = new Rectangle[1] { new Rectangle(0, 0, _columnCount, _rowCount) };
            }

            for (int PA = 0; PA < aPA.Length; PA++)
            {
                // An area is laid out when it starts inside the sheet. The whole-sheet area of a
                // sheet with no columns and no rows is also laid out: both range lists become [0,
                // 0], so it yields one page rectangle (0, 0, -1, -1) if area accepts that page
                // number.
                if ((aPA[PA].X == 0 && _columnCount == 0 &&
                    aPA[PA].Y == 0 && _rowCount == 0)
                    || ((aPA[PA].X < _columnCount)
                        && (aPA[PA].Y < _rowCount)))
                {
                    List<int> rangeArrayColumn = new List<int>();
                    rangeArrayColumn.Add(aPA[PA].X);
                    List<int> rangeArrayRow = new List<int>();
                    // WW is the usable width between the margins, and sumWW is the width gathered
                    // on the current page so far. rangeArrayColumn collects the first column of
                    // each page plus a final exclusive end.
                    int WW = vd.paperWidth - vd.marginArea.X - vd.marginArea.Width;
                    int sumWW = 0;

                    PL = 0;
                    j = aPA[PA].X;
                    {
                        for (; j < aPA[PA].Width; j++)
                        {
                            // No usable width means no column can be placed. The loop stops, and
                            // the single-range fix-up after it closes the range at the current
                            // column.
                            if (WW <= 0)
                            {
                                break;
                            }

                            //======================================================
                            //  印刷タイトル存在時は印刷先頭行・先頭列の長さを各ページに加算
                            //======================================================
                            if (document.ApplyPrintTitle)
                            {
                                // At each page start, PL sums the widths of the print title
                                // columns that lie before column j, stopping at j. Example: title
                                // columns 0-1 with widths 100 and 150 give PL 250 for a page
                                // starting at column 5, but only 100 for a page starting at column
                                // 1.
                                if ((vd.printTitle.X >= 0) && sumWW == 0)
                                {
                                    PL = 0;
                                    if (vd.printTitle.X < j)
                                    {
                                        for (int v = vd.printTitle.X; v <= vd.printTitle.Width; v++)
                                        {
                                            if (v >= j)
                                            {
                                                break;
                                            }
                                            PL += vd.cellWidth[v];
                                        }
                                    }
                                }
                            }
                            sumWW = sumWW + vd.cellWidth[j];
                            // A page overflows when its columns plus the title columns are wider
                            // than the usable width. With overFit set this never splits a page,
                            // and widths are shrunk afterwards instead.
                            if (((sumWW + PL) > WW) && !overFit)
                            {
                                // A column that overflows on its own as the page's first column
                                // gets a page to itself. Otherwise the page ends before it, and j
                                // steps back so the loop revisits that column as the first of the
                                // next page. Example: usable width 1000 and three columns of 400
                                // give [0, 2, 3], which is columns 0-1 and then column 2.
                                if (j == rangeArrayColumn[rangeArrayColumn.Count - 1])
                                {
                                    rangeArrayColumn.Add(j + 1);
                                    sumWW = 0;
                                }
                                else
                                {
                                    rangeArrayColumn.Add(j);
                                    j = j - 1;
                                    sumWW = 0;
                                }
                            }
                            else // 改ページ指定列からさらに印刷幅があるかどうか
                            {
                                // Looks for a manual vertical break directly after column j; RR <
                                // iColumn means it was found. A break or the end of the area
                                // closes the current page.
                                for (RR = 0; RR < iColumn; RR++)
                                {
                                    if (vd.breakV[RR] == (j + 1))
                                    {
                                        break;
                                    }
                                }
                                if (RR < iColumn || aPA[PA].Width == (j + 1))
                                {
                                    if (sumWW > 0)
                                    {
                                        rangeArrayColumn.Add(j + 1);
                                    }
                                    else
                                    {
                                        // When nothing has been gathered (the columns so far have
                                        // zero width), the current page start is moved past them
                                        // instead of adding an empty page.
                                        rangeArrayColumn[rangeArrayColumn.Count - 1] = j + 1;
                                    }
                                    sumWW = 0;
                                }
                            }
                        }
                        // If no boundary was added at all, for example because the usable width
                        // was zero, the current j closes the single range so at least one page
                        // range exists.
                        if(rangeArrayColumn.Count == 1)
                        {
                            rangeArrayColumn.Add(j);
                        }
                    }

                    // Rows are split the same way against the usable height, using row heights,
                    // print title rows and the horizontal break list.
                    WW = vd.paperHeight - vd.marginArea.Y - vd.marginArea.Height;
                    sumWW = 0;

                    rangeArrayRow.Add(aPA[PA].Y);
                    PL = 0;
                    j = aPA[PA].Y;
                    {
                        for (; j < aPA[PA].Height; j++)
                        {
                            if (WW <= 0)
                            {
                                break;
                            }
                            //======================================================
                            //  印刷タイトル存在時は印刷先頭行・先頭列の長さを各ページに加算
                            //======================================================
                            if (document.ApplyPrintTitle)
                            {
                                if ((vd.printTitle.Y >= 0) && sumWW == 0)
                                {
                                    PL = 0;
                                    if (vd.printTitle.Y < j)
                                    {
                                        for (int v = vd.printTitle.Y; v <= vd.printTitle.Height; v++)
                                        {
                                            if (v >= j)
                                            {
                                                break;
                                            }
                                            PL += vd.cellHeight[v];
                                        }
                                    }
                                }
                            }
                            sumWW = sumWW + vd.cellHeight[j];
                            if (((sumWW + PL) > WW) && !overFit)
                            {
                                if (j == rangeArrayRow[rangeArrayRow.Count - 1])
                                {
                                    rangeArrayRow.Add(j + 1);
                                    sumWW = 0;
                                }
                                else
                                {
                                    rangeArrayRow.Add(j);
                                    j = j - 1;
                                    sumWW = 0;
                                }
                            }
                            else // 改ページ指定行からさらに印刷高さがあるかどうか
                            {
                                for (RR = 0; RR < iRow; RR++)
                                {
                                    if (vd.breakH[RR] == (j + 1))
                                    {
                                        break;
                                    }
                                }
                                if (RR < iRow || aPA[PA].Height == (j + 1))
                                {
                                    if (sumWW > 0)
                                    {
                                        rangeArrayRow.Add(j + 1);
                                    }
                                    else
                                    {
                                        rangeArrayRow[rangeArrayRow.Count - 1] = j + 1;
                                    }
                                    sumWW = 0;
                                }
                            }
                        }
                        if (rangeArrayRow.Count == 1)
                        {
                            rangeArrayRow.Add(j);
                        }
                    }

                    // 印刷単位のレイアウトを組む

                    FromTo area = new FromTo(vd.area);
                    // area decides which page numbers are kept. pageNumber counts every candidate
                    // page and keeps counting across print areas, while pageCount counts only the
                    // kept pages and is the return value.
                    int el;

                    int iLoopMax = rangeArrayColumn.Count;
                    int iLoopMax2 = rangeArrayRow.Count;
                    // With order 0 the outer loop walks column strips, so pages run down the rows
                    // first and then across. Order 1 swaps the loops so pages run across first.
                    if(vd.order == 1)
                    {
                        iLoopMax = rangeArrayRow.Count;
                        iLoopMax2 = rangeArrayColumn.Count;
                    }

                    for (i = 1; i < iLoopMax; i++)
                    {
                        for (el = 1; el < iLoopMax2; el++)
                        {
                            pageNumber++;
                            // Pages rejected by area still use up a page number, so the numbering
                            // in area refers to positions in the full page sequence.
                            if (area.Check(pageNumber))
                            {
                                if (pageArray != null)
                                {
                                    // pageNo is the index the new rectangle will have in
                                    // vd.pageRect, because it is read before pageRectCount is
                                    // incremented.
                                    PageData pgdt = new PageData();
                                    pgdt.sheetNo = sheetNo;
                                    pgdt.pageNo = vd.pageRectCount;
                                    pageArray.Add(pgdt);
                                }

                                pageCount++;
                                // allPage is the shared field, so laying out several sheets in a
                                // row adds all their pages to it.
                                allPage++;
                                // 設定された範囲内のレイアウトを作る
                                if (vd.order == 1)
                                {
                                    // A page rectangle holds the first column, first row, last
                                    // column and last row, all inclusive; it is not a size.
                                    // Example: column ranges [0, 2, 3] and row ranges [0, 5] give
                                    // (0, 0, 1, 4) and (2, 0, 2, 4).
                                    vd.pageRect.Add(new Rectangle(rangeArrayColumn[el - 1],
                                        rangeArrayRow[i - 1], rangeArrayColumn[el] - 1, rangeArrayRow[i] - 1));
                                }
                                else
                                {
                                    vd.pageRect.Add(new Rectangle(rangeArrayColumn[i - 1],
                                        rangeArrayRow[el - 1], rangeArrayColumn[i] - 1, rangeArrayRow[el] - 1));
                                }
                                vd.pageRectCount++;
                                // 印刷タイトル存在時は各ページの印刷タイトル領域を設定する
                                if (document.ApplyPrintTitle)
                                {
                                    // The sheet's title range is trimmed to the columns and rows
                                    // that lie before this page. The loops shrink the last title
                                    // index while it is at or past the page's first index, and set
                                    // that axis to -1 when nothing is left.
                                    if ((vd.printTitle.X >= 0) || (vd.printTitle.Y >= 0))
                                    {
                                        Rectangle rectRng = vd.pageRect[vd.pageRectCount - 1];
                                        Rectangle rectPrintTitle = new Rectangle(
                                            vd.printTitle.X, vd.printTitle.Y, vd.printTitle.Width, vd.printTitle.Height);
                                        // Example: title columns 0-2 on a page starting at column
                                        // 2 keep columns 0-1. A page starting at column 0 gets X
                                        // and Width -1, because its own columns already contain
                                        // the titles.
                                        if (vd.printTitle.X >= 0)
                                        {
                                            for (int v = rectPrintTitle.Width; v >= rectPrintTitle.X; v--)
                                            {
                                                if (v < rectRng.X)
                                                {
                                                    break;
                                                }
                                                rectPrintTitle.Width--;
                                                if (rectPrintTitle.Width < rectPrintTitle.X)
                                                {
                                                    rectPrintTitle.X = -1;
                                                    rectPrintTitle.Width = -1;
                                                    break;
                                                }
                                            }
                                        }
                                        // Rows are trimmed the same way against the page's first
                                        // row.
                                        if (vd.printTitle.Y >= 0)
                                        {
                                            for (int v = rectPrintTitle.Height; v >= rectPrintTitle.Y; v--)
                                            {
                                                if (v < rectRng.Y)
                                                {
                                                    break;
                                                }
                                                rectPrintTitle.Height--;
                                                if (rectPrintTitle.Height < rectPrintTitle.Y)
                                                {
                                                    rectPrintTitle.Y = -1;
                                                    rectPrintTitle.Height = -1;
                                                    break;
                                                }
                                            }
                                        }
                                        // When only one axis still has title cells, the other axis
                                        // takes the page's own range. A column title then spans
                                        // this page's rows, and a row title spans its columns.
                                        if (rectPrintTitle.X >= 0 && rectPrintTitle.Y < 0)
                                        {
                                            rectPrintTitle.Y = rectRng.Y;
                                            rectPrintTitle.Height = rectRng.Height;
                                        }

                                        if (rectPrintTitle.Y >= 0 && rectPrintTitle.X < 0)
                                        {
                                            rectPrintTitle.X = rectRng.X;
                                            rectPrintTitle.Width = rectRng.Width;
                                        }

                                        // The flags that decide this are the same for every page
                                        // of the call, so either every page gets a title entry or
                                        // none does. Readers still check pagePrintTitle.Count
                                        // against the page index before using it.
                                        vd.pagePrintTitle.Add(rectPrintTitle);
                                    }
                                }
                            }
                        }
                    }
                    // Fit-to-paper shrinks every column range, and then every row range, whose
                    // total plus the title size is larger than the usable size, scaling the cells
                    // proportionally.
                    if (overFit)
                    {
                        iLoopMax = rangeArrayColumn.Count;
                        iLoopMax2 = rangeArrayRow.Count;
                        int ppl = 0;
                        for (i = 1; i < iLoopMax; i++)
                        {
                            // WW is recomputed for each range because the column pass below
                            // reduces it before scaling.
                            WW = vd.paperWidth - vd.marginArea.X - vd.marginArea.Width;
                            if (WW <= 0)
                            {
                                break;
                            }

                            sumWW = 0;
                            // ppl, the width of the title columns before this range, is recomputed
                            // only when titles apply; otherwise it keeps its starting value of 0.
                            if (document.ApplyPrintTitle && vd.printTitle.X >= 0)
                            {
                                ppl = 0;
                                if (vd.printTitle.X < rangeArrayColumn[i - 1])
                                {
                                    for (int v = vd.printTitle.X; v <= vd.printTitle.Width; v++)
                                    {
                                        if (v >= rangeArrayColumn[i - 1])
                                        {
                                            break;
                                        }
                                        ppl += vd.cellWidth[v];
                                    }
                                }
                            }

                            for (j = rangeArrayColumn[i - 1]; j < rangeArrayColumn[i]; j++)
                            {
                                sumWW += vd.cellWidth[j];
                            }
                            if (WW < (sumWW + ppl))
                            {
                                // For columns, the target width is also reduced by the total
                                // number of columns before scaling. Example: WW 1000, 10 columns
                                // and a range totalling 1300 scale each width by 990 / 1300, so
                                // 400 becomes 304.
                                WW -= vd.cellWidth.Length;
                                for (j = rangeArrayColumn[i - 1]; j < rangeArrayColumn[i]; j++)
                                {
                                    vd.cellWidth[j] = (vd.cellWidth[j] * WW) / (sumWW + ppl);
                                }
                            }
                        }

                        // ppl starts again at 0 for the row pass so title widths do not carry over
                        // into the heights.
                        ppl = 0;
                        for (i = 1; i < iLoopMax2; i++)
                        {
                            WW = vd.paperHeight - vd.marginArea.Y - vd.marginArea.Height;
                            if (WW <= 0)
                            {
                                break;
                            }
                            sumWW = 0;
                            if (document.ApplyPrintTitle && vd.printTitle.Y >= 0)
                            {
                                ppl = 0;
                                if (vd.printTitle.Y < rangeArrayRow[i - 1])
                                {
                                    for (int v = vd.printTitle.Y; v <= vd.printTitle.Height; v++)
                                    {
                                        if (v >= rangeArrayRow[i - 1])
                                        {
                                            break;
                                        }
                                        ppl += vd.cellHeight[v];
                                    }
                                }
                            }
                            for (j = rangeArrayRow[i - 1]; j < rangeArrayRow[i]; j++)
                            {
                                sumWW += vd.cellHeight[j];
                            }
                            if (WW < (sumWW + ppl))
                            {
                                for (j = rangeArrayRow[i - 1]; j < rangeArrayRow[i]; j++)
                                {
                                    // Rows are scaled by WW / (sum + ppl) with no column-count
                                    // reduction. Example: usable height 2000 and a range of 2500
                                    // scale a row of 180 to 144.
                                    vd.cellHeight[j] = (vd.cellHeight[j] * WW) / (sumWW + ppl);
                                }
                            }
                        }
                    }
                }
            }
            // Marks the layout as finished for this sheet. CalcRect2 polls pageRect instead,
            // waiting until it has entries.
            vd.isComplete = true;
			return pageCount;
		}

        /// <summary>
        /// 指定書式の文字サイズ取得
        /// </summary>
        public double GetCharSize(string fontName, double fontPoint, ref int cWidth, ref int cHeight)
        {
            // Measures on a fresh DC from Hdc so the result does not depend on any view's
            // Graphics. The font is sized in pixels at dpiY.
            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);

            // The pixel size is Tools.Round5(dpiY * fontPoint, 72), so the same point size gives a
            // larger font at a higher dpi.
            Font font = new Font(fontName, Tools.Round5(dpiY * fontPoint, 72), FontStyle.Regular, GraphicsUnit.Pixel, 0);
            Size size = MeasureText(g, "9", font);
            cWidth = size.Width;
            cHeight = size.Height;
            // The ratio of line spacing to em size. MakeItem stores it as fontRatio, and exactly
            // 1.0 selects the points-based row height formula.
            double rate = (double)font.Height / (double)font.Size;

            font.Dispose();
            g.Dispose();
            hdc.Dispose();
            return rate;
        }

        /// <summary>
        /// 指定書式の文字サイズ取得
        /// </summary>
        public static double GetSectionCharSize(string fontName, double fontPoint, int dpiY, ref int cWidth, ref int cHeight)
        {
            // Static variant of GetCharSize that takes dpiY as a parameter, so it can be called
            // without a View instance. It measures '9' the same way.
            Hdc hdc = new Hdc("");
            Graphics g = Graphics.FromHdc(hdc.HDC);

            Font font = new Font(fontName, Tools.Round5(dpiY * fontPoint, 72), FontStyle.Regular, GraphicsUnit.Pixel, 0);
            Size size = MeasureText(g, "9", font);
            cWidth = size.Width;
            cHeight = size.Height;
            double rate = (double)font.Height / (double)font.Size;

            font.Dispose();
            g.Dispose();
            hdc.Dispose();
            return rate;
        }

        /// <summary>
        /// 指定書式の文字列の幅を取得
        /// </summary>
        public static Size MeasureText(Graphics graphics, string text, Font font)
        {
            Size size = Size.Empty;

            // The HDC is borrowed from the GDI+ Graphics. It must be released with ReleaseHdc
            // before that Graphics draws again, which happens at the end of this method.
            IntPtr dc = graphics.GetHdc();
            // ToHfont creates a GDI font handle. SelectObject puts it into the DC and returns the
            // font that was there before.
            IntPtr oldFont = Tools.SelectObject(dc, font.ToHfont());
            GetTextExtentPoint32(dc, text, text.Length, out size);
            // Selecting the old font back returns the created handle, which is then deleted, so
            // each call frees the font it created.
            Tools.DeleteObject(Tools.SelectObject(dc, oldFont));
            graphics.ReleaseHdc(dc);

            return size;
        }

        /// <summary>
        /// ０～１８までのパターンから該当する網掛け形式のBitmapを取得する
        /// </summary>
        public Bitmap GetPattern(short pattern, int foreColor, int backColor)
        {
            // Forwards the pattern number and colours to draw and returns the bitmap it builds.
            return draw.GetPatternBitmap(pattern, foreColor, backColor);
        }
        #endregion

        #region 内部メソッド
        #region 描画処理

        /// <summary>
        /// ページの各要素を描画する
        /// </summary>
        /// <param name="g"></param>
        /// <param name="viewData"></param>
        /// <param name="rcPaint"></param>
        /// <param name="isShowReportFrame"></param>
        private void OnDraw(ViewGraphics g, ViewData viewData, Rectangle rcPaint, bool isShowReportFrame)
		{
			// CalcRect must come first because it fills pageCellData and the end rectangles that
			// every later step reads. Each later step paints over the previous one, so fills come
			// under borders and text, and shapes and canvas images come on top.
			CalcRect(viewData, true);
            
            // Fills and borders are skipped when the report frame is hidden for this output.
            // Patterns are drawn only in DrawPatternLine, which this also skips.
            if (isShowReportFrame)
            {
                DrawBaseColor(viewData, rcPaint);
                DrawPatternLine(viewData, rcPaint);
            }
			DrawText(viewData, rcPaint);
			DrawShape(g, viewData, rcPaint);
            DrawCanvasImage(g, viewData, rcPaint);
		}

        /// <summary>
        /// 印刷用に各種領域を設定する
        /// </summary>
        private void CalcRect(ViewData viewData, bool isDraw)
		{
            // Without a valid document nothing is computed and reCalc stays set, so the next call
            // tries again.
            if (document == null)
            {
                return;
            }
            if (!document.IsValid)
            {
                return;
            }

			// This works only while reCalc is set and clears it at the end, so later paints reuse
			// the rectangles until ReCalc is set again, an export page finishes or OnPrint
			// completes.
			if (this.reCalc)
			{
                if (isDraw)
                {
                    // Centring is recomputed from a zero offset. Every caller shown passes isDraw
                    // true.
                    viewData.offset.X = viewData.offset.Y = 0;
                }
                // viewData.center is a bit set: bit 1 centres horizontally and bit 2 vertically,
                // as tested in MetaDraw and CalculatePageCenter.
                if (viewData.center != 0)
                {
                    if (isDraw)
                    {
                        // The cell rectangles are computed before MetaDraw because measuring draws
                        // the page content, which needs them.
                        CalcRect2(viewData);
                        int workZoom = zoom;
                        ViewGraphics workGraphics = draw.ViewGraphics;
                        try
                        {
                            MetaDraw(viewData);
                        }
                        catch
                        {
                            // 途中で止まった MetaDraw の倍率と描画先を戻す
                            zoom = workZoom;
                            // Restores draw's graphics target, which MetaDraw replaces before the
                            // failure point.
                            draw.ViewGraphics = workGraphics;
                            if (isDraw)
                            {
                                viewData.offset.X = viewData.offset.Y = 0;
                            }
                            // The fallback measures the content by drawing into a small bitmap and
                            // clamps negative offsets to zero.
                            CalculatePageCenter(viewData);
                        }
                    }
                }
                if (isPrinting)
                {
                    if (isDraw)
                    {
                        // While printing, the offset is moved back by the non-printable origin
                        // minus (dpi / 10 + 9) / 8 dots. Example at 960 dpi: (96 + 9) / 8 = 13, so
                        // with invalidArea.X 60 the offset moves by -47.
                        viewData.offset.X -= invalidArea.X - ((dpiX / 10 + 9) / 8);
                        viewData.offset.Y -= invalidArea.Y - ((dpiY / 10 + 9) / 8);
                    }
                }
                // The final pass recomputes every cell rectangle with the finished offset,
                // replacing the rectangles computed earlier for measuring.
                CalcRect2(viewData);

                this.reCalc = false;
			}
		}


        /// <summary>
        /// 前面描画を別メモリに描き、描画エリアの座標補正を行う
        /// </summary>
        /// <param name="viewData"></param>
        private void MetaDraw(ViewData viewData)
        {
            // Measures the content bounds by drawing the page at zoom 100 into an EMF+ metafile
            // held in memory, with draw's NoDraw and MetaOut flags set, and derives the centring
            // offset from the recorded bounds. zoom, draw's graphics, the flags and the zoom
            // values are restored only when the method completes, so the callers restore zoom and
            // graphics themselves when it throws.
            reCalc = false;
            int workZoom = zoom;
            zoom = 100;
            ViewGraphics save = draw.ViewGraphics;

            // A screen Graphics supplies the reference HDC needed to create the metafile. The HDC
            // and that Graphics are released before recording starts.
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            IntPtr hdc = graph.GetHdc();
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // EmfPlusOnly records GDI+ records only, and the metafile writes into the memory
            // stream.
            System.Drawing.Imaging.Metafile enhMetafile = new System.Drawing.Imaging.Metafile(stream, hdc, System.Drawing.Imaging.EmfType.EmfPlusOnly);
            graph.ReleaseHdc(hdc);
            graph.Dispose();

            // Pixel units keep the recorded coordinates in dots, like the cell rectangles.
            graph = System.Drawing.Graphics.FromImage(enhMetafile);
            graph.PageUnit = GraphicsUnit.Pixel;
            ViewGraphics g = new ViewGraphics(graph, GraphicsMode.Graphics);

            draw.ViewGraphics = g;

            // NoDraw and MetaOut switch draw into its measuring mode for the calls below.
            draw.NoDraw = true;
            draw.MetaOut = true;
            draw.PageZoom = 96.0 * viewData.scale / 100.0;
            draw.Zoom = zoom * viewData.scale / 100;            
            
            Rectangle rcPaint = new Rectangle(0, 0, 32767, 32767);
			DrawBaseColor(viewData, rcPaint);
			DrawPatternLine(viewData, rcPaint);
			DrawText(viewData, rcPaint, true);
			this.DrawShape(g, viewData, rcPaint);

            // The recording Graphics and the metafile are disposed first so the stream holds the
            // finished metafile before it is read again.
            graph.Dispose();            
            enhMetafile.Dispose();

            // The stream is rewound and loaded as a new Metafile only to read its header bounds.
            stream.Seek(0,SeekOrigin.Begin);
            Metafile mf = new System.Drawing.Imaging.Metafile(stream);
            System.Drawing.Imaging.MetafileHeader head = mf.GetMetafileHeader();
			// Horizontal centring is half the free width between the margins, minus how far the
			// content already starts right of the left margin. Example: paperWidth 8000, both
			// margins 700 and content bounds from 700 to 5700 give (8000 - 1400 - 5000) / 2 - 0 =
			// 800.
			if ((viewData.center & 1) != 0)
			{
                viewData.offset.X = (viewData.paperWidth - viewData.marginArea.X - viewData.marginArea.Width - (head.Bounds.Right - head.Bounds.X)) / 2 - (head.Bounds.X - viewData.marginArea.X);
			}
			if ((viewData.center & 2) != 0)
			{
                // Vertical centring uses the same formula with the top and bottom margins and the
                // bounds' Y and Bottom.
                viewData.offset.Y = (viewData.paperHeight - viewData.marginArea.Y - viewData.marginArea.Height - (head.Bounds.Bottom - head.Bounds.Y)) / 2 - (head.Bounds.Y - viewData.marginArea.Y);
			}
			
            mf.Dispose();
			// Puts back the interactive zoom and draw's normal mode. reCalc is set so the caller's
			// final CalcRect2 runs with the new offset.
			zoom = workZoom;
            draw.NoDraw = false;
            draw.PageZoom = 96.0 * viewData.scale / 100.0;
            draw.Zoom = zoom * viewData.scale / 100;
            
            draw.ViewGraphics = save;
			draw.MetaOut = false;
			reCalc = true;
		}

        /// <summary>
        /// 生アドレスでの印刷領域を計算する
        /// </summary>
        /// <param name="viewData"></param>
        private void CalculatePageCenter(ViewData viewData)
        {
            // Fallback measurement in ViewGraphics' Calc mode. After drawing, the size is read
            // from g.Bounds, so no metafile is needed.
            reCalc = false;
            int workZoom = zoom;
            zoom = 100;
            ViewGraphics save = draw.ViewGraphics;
            // A 10×10 bitmap only provides a Graphics for the Calc-mode ViewGraphics.
            Bitmap img = new Bitmap(10, 10);
            Graphics graph = Graphics.FromImage(img);
            graph.PageUnit = GraphicsUnit.Pixel;
            ViewGraphics g = new ViewGraphics(graph, GraphicsMode.Calc);
            draw.ViewGraphics = g;
            draw.NoDraw = true;
            draw.MetaOut = true;
            draw.PageZoom = 96.0 * viewData.scale / 100.0;
            draw.Zoom = zoom * viewData.scale / 100;
            
            Rectangle rcPaint = new Rectangle(0, 0, 32767, 32767);
            DrawBaseColor(viewData, rcPaint);
			DrawPatternLine(viewData, rcPaint);
			DrawText(viewData, rcPaint, true);
			this.DrawShape(g, viewData, rcPaint);
			if ((viewData.center & 1) != 0)
			{
				// Unlike MetaDraw, this centres against the whole paper width and height. Example:
				// paperWidth 8000 and bounds X 700 with width 5000 give (8000 - 5000) / 2 - 700 =
				// 800.
				viewData.offset.X = (viewData.paperWidth - (int)g.Bounds.Width) / 2 - (int)g.Bounds.X;
			}
			if ((viewData.center & 2) != 0)
			{
				viewData.offset.Y = (viewData.paperHeight - (int)g.Bounds.Height) / 2 - (int)g.Bounds.Y;
			}
			// Negative offsets are clamped to zero, so content that is wider than the paper starts
			// at the margin rather than left of it.
			if (viewData.offset.X < 0)
			{
				viewData.offset.X = 0;
			}
			if (viewData.offset.Y < 0)
			{
				viewData.offset.Y = 0;
			}
			zoom = workZoom;
            draw.NoDraw = false;
            draw.PageZoom = 96.0 * viewData.scale / 100.0;
            draw.Zoom = zoom * viewData.scale / 100;
            draw.ViewGraphics = save;
            graph.Dispose();
            img.Dispose();
            g = null;
            draw.MetaOut = false;
			reCalc = true;
		}

        /// <summary>
        /// 印刷タイトル存在判定
        /// </summary>
        /// <param name="printTitle">印刷タイトル領域</param>
        /// <param name="cellData"></param>
        /// <param name="pageArea"></param>
        /// <returns></returns>
        private bool CheckPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
        {
            // A cell is a title cell when the column test or, failing that, the row test accepts
            // it. Both tests fall back to the corner test.
            bool isCheckColumn = CheckColPrintTitle(printTitle, cellData, pageArea);
            if (!isCheckColumn)
            {
                isCheckColumn = CheckRowPrintTitle(printTitle, cellData, pageArea);
            }
            return isCheckColumn;
        }

        /// <summary>
        /// 印刷タイトル縦配置存在判定
        /// </summary>
        /// <param name="printTitle">印刷タイトル領域</param>
        /// <param name="cellData"></param>
        /// <param name="pageArea"></param>
        /// <returns></returns>
        private bool CheckColPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
        {
            // Checks for a cell in the title columns. pageArea holds inclusive indices as X, Y,
            // last column and last row.
            if (printTitle.X < 0)
            {
                return false;
            }
            // True when the cell's top-left lies in the title columns (printTitle.X to
            // printTitle.Width, inclusive), inside this page's rows, and left of the page's first
            // column. Example: title columns 0-1 and a page of columns 5-9 and rows 10-30 accept a
            // cell at (1, 12).
            if (printTitle.X >= 0 && cellData.start.X >= printTitle.X && cellData.start.X <= (printTitle.Width) &&
                cellData.start.Y >= pageArea.Y && cellData.start.Y <= pageArea.Height && cellData.start.X < pageArea.X)
            {
                return true;
            }
            return CheckCrossPrintTitle(printTitle, cellData, pageArea);
        }

        /// <summary>
        /// 印刷タイトル横配置存在判定
        /// </summary>
        /// <param name="printTitle"></param>
        /// <param name="cellData"></param>
        /// <param name="pageArea"></param>
        private bool CheckRowPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
        {
            // The mirror of the column test: the cell must lie in the title rows, inside this
            // page's columns, and above the page's first row. Otherwise the corner test decides.
            if (printTitle.Y < 0)
            {
                return false;
            }
            if (printTitle.Y >= 0 && cellData.start.Y >= printTitle.Y && cellData.start.Y <= (printTitle.Height)
                && cellData.start.X >= pageArea.X && cellData.start.X <= pageArea.Width && cellData.start.Y < pageArea.Y)
            {
                return true;
            }
            return CheckCrossPrintTitle(printTitle, cellData, pageArea);
        }

        /// <summary>
        /// 印刷印刷タイトル交差判定
        /// </summary>
        /// <param name="printTitle"></param>
        /// <param name="cellData"></param>
        /// <param name="pageArea"></param>
        private bool CheckCrossPrintTitle(Rectangle printTitle, CellData cellData, Rectangle pageArea)
        {
            // Corner region where title rows and title columns meet. It applies only when both
            // titles exist and both start before the page.
            if (printTitle.X < 0 || printTitle.Y < 0)
            {
                return false;
            }
            if ((printTitle.X < pageArea.X && printTitle.Y < pageArea.Y))
            {
                Rectangle rect = printTitle;
                // The title ranges are cut to end just before the page's first column and row.
                // Example: title columns 0-6 on a page from column 5 become 0-4, and then cells
                // starting in columns 0-4 and in the title rows are accepted.
                rect.Width = printTitle.Width > pageArea.X ? pageArea.X - 1 : printTitle.Width;
                rect.Height = printTitle.Height > pageArea.Y ? pageArea.Y - 1 : printTitle.Height;

                if ((cellData.start.X >= rect.X) && (cellData.start.X <= rect.Width) &&
                    (cellData.start.Y >= rect.Y) && (cellData.start.Y <= rect.Height))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 印刷タイトル画像判定
        /// </summary>
        /// <param name="printTitle"></param>
        /// <param name="imageArea"></param>
        /// <returns></returns>
        private bool CheckPrintTitleImage(Rectangle printTitle, Rectangle imageArea)
        {
            // Overlap test of an object's cell range against a title range. Both axes of
            // printTitle must be non-negative, which the callers arrange by copying the page's
            // range into the axis the title does not use.
            if (printTitle.X < 0 || printTitle.Y < 0)
            {
                return false;
            }
            // Max and Min let the object's corners come in either order, so a range stored from
            // right to left or bottom to top is tested like a normal one.
            if (Math.Max(imageArea.X, imageArea.Width) >= printTitle.X
                && Math.Min(imageArea.X, imageArea.Width) <= printTitle.Width
                && Math.Max(imageArea.Y, imageArea.Height) >= printTitle.Y
                && Math.Min(imageArea.Y, imageArea.Height) <= printTitle.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// CellDataの座標を印刷単位に設定し描画するアドレスのみ抽出する
        /// </summary>
        /// <param name="viewData"></param>
        private void CalcRect2(ViewData viewData)
        {
            // Builds pageCellData for the page selected by nowPage and computes each kept cell's
            // device rectangle as left, top, right and bottom. The result goes into end for page
            // cells or printTitleEnd for title cells, and is written back into viewData.cellData.
            int ii;
            int DD;
            int cc = viewData.dataCount;
            // This waits, polling every millisecond, until at least one page rectangle exists, so
            // layout is expected to be filled by MakeItem, possibly on another thread.
            while (viewData.pageRect.Count == 0) 
            {
                Thread.Sleep(1);
            }
            // Clamps the page index: a value past the end selects the last page, and a negative
            // result selects 0.
            int oP = ((nowPage) < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count-1);
            if (oP < 0)
            {
                oP = 0;
            }
            // The list is rebuilt for every call, so it always matches the current page.
            pageCellData.Clear();
            for (ii = 0; ii < cc; ii++)
            {
                bool isPrintTitle = false;
                bool isPrintTitleRow = false;
                CellData cellData = viewData.cellData[ii];
                Rectangle pageRect = viewData.pageRect[oP];
                // The first filter keeps cells that lie within the page range widened by one
                // column and one row on each side, and title cells. Only cells beyond that band
                // are dropped from pageCellData.
                if (((cellData.start.Width + 1) < pageRect.X) || ((cellData.start.X > (pageRect.Width + 1))) ||
                   ((cellData.start.Height + 1) < pageRect.Y) || ((cellData.start.Y > (pageRect.Height + 1))))
                {
                    if (document.ApplyPrintTitle)
                    {
                        isPrintTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageRect);
                        isPrintTitleRow = CheckRowPrintTitle(viewData.printTitle, cellData, pageRect);
                    }
                    if (!isPrintTitle && !isPrintTitleRow)
                    {
                        continue;
                    }
                }
                pageCellData.Add(cellData);
                // Cells in the one-cell band around the page stay in pageCellData, but their
                // rectangles are not recomputed unless they are title cells. The draw methods
                // filter them out again with the exact page range.
                if (cellData.start.Width < pageRect.X || cellData.start.X > (pageRect.Width) ||
                   cellData.start.Height < pageRect.Y || cellData.start.Y > (pageRect.Height))
                {
                    if (!isPrintTitle && !isPrintTitleRow)
                    {
                        if (document.ApplyPrintTitle)
                        {
                            isPrintTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageRect);
                            isPrintTitleRow = CheckRowPrintTitle(viewData.printTitle, cellData, pageRect);
                        }
                        if (!isPrintTitle && !isPrintTitleRow)
                        {
                            continue;
                        }
                    }

                }
                // For a title cell, the reference range becomes the page's title rectangle. For a
                // corner cell both axes are cut to end before the page, for a row-title cell the
                // columns follow the page, and for a column-title cell the rows follow the page.
                if (isPrintTitle || isPrintTitleRow)
                {
                    if (viewData.pagePrintTitle.Count > oP)
                    {
                        Rectangle rect = viewData.pagePrintTitle[oP];
                        if (isPrintTitleRow)
                        {
                            if (isPrintTitle)
                            {
                                // The corner cut matches CheckCrossPrintTitle: each title end is
                                // pulled back to one before the page's first index when it reaches
                                // past it.
                                rect.Width = viewData.printTitle.Width > pageRect.X ? pageRect.X - 1 : viewData.printTitle.Width;
                                rect.Height = viewData.printTitle.Height > pageRect.Y ? pageRect.Y - 1 : viewData.printTitle.Height;
                            }
                            else
                            {
                                rect.X = pageRect.X;
                                rect.Width = pageRect.Width;
                            }
                        }
                        else
                        {
                            rect.Y = pageRect.Y;
                            rect.Height = pageRect.Height;
                        }
                        pageRect = rect;
                    }
                }
                // A cell is skipped when all its columns have zero width or all its rows have zero
                // height. The bounds checks stop at the end of the size arrays.
                bool isHidden = true;
                for (DD = cellData.start.X; (DD <= cellData.start.Width) && (DD < viewData.cellWidth.Length); DD++)
                {
                    if (viewData.cellWidth[DD] != 0)
                    {
                        isHidden = false;
                        break;
                    }
                }
                if (!isHidden)
                {
                    isHidden = true;
                    for (DD = cellData.start.Y; (DD <= cellData.start.Height) && (DD < viewData.cellHeight.Length); DD++)
                    {
                        if (viewData.cellHeight[DD] != 0)
                        {
                            isHidden = false;
                            break;
                        }
                    }
                    if (!isHidden)
                    {
                        // Position starts at the top-left margin plus the centring offset. For
                        // page cells, the widths of title columns before the page are added, and
                        // then the widths between the page's first column and the cell's first
                        // column.
                        int X = viewData.marginArea.X + viewData.offset.X;
                        int Y = viewData.marginArea.Y + viewData.offset.Y;
                        // printTitle領域を使用した場合
                        if (document.ApplyPrintTitle
                            && viewData.printTitle.X >= 0 && isPrintTitle == false)
                        {
                            // Example: margin 700, offset 0, title columns of total width 300
                            // before the page, a page starting at column 10, and a cell at column
                            // 12 with columns 10-11 of width 200 and 250 give X = 700 + 300 + 450
                            // = 1450.
                            for (DD = viewData.printTitle.X;
                                (DD <= viewData.printTitle.Width)
                             && (DD < pageRect.X
                             && DD < viewData.cellWidth.Length); DD++)
                            {
                                X += viewData.cellWidth[DD];
                            }
                        }
                        if (document.ApplyPrintTitle
                            && viewData.printTitle.Y >= 0 && isPrintTitleRow == false)
                        {
                            for (DD = viewData.printTitle.Y;
                                (DD <= viewData.printTitle.Height)
                             && (DD < pageRect.Y
                             && DD < viewData.cellHeight.Length); DD++)
                            {
                                Y += viewData.cellHeight[DD];
                            }
                        }
                        // A cell starting before the page, such as a title cell or a merged cell
                        // that crosses into it, moves left by the widths between its first column
                        // and the page's.
                        for (DD = cellData.start.X; DD < pageRect.X && DD < viewData.cellWidth.Length; DD++)
                        {
                            X -= viewData.cellWidth[DD];
                        }
                        for (DD = pageRect.X; DD < cellData.start.X && DD < viewData.cellWidth.Length; DD++)
                        {
                            X += viewData.cellWidth[DD];
                        }
                        for (DD = cellData.start.Y; DD < pageRect.Y && DD < viewData.cellHeight.Length; DD++)
                        {
                            Y -= viewData.cellHeight[DD];
                        }
                        for (DD = pageRect.Y; DD < cellData.start.Y && DD < viewData.cellHeight.Length; DD++)
                        {
                            Y += viewData.cellHeight[DD];
                        }
                        // The rectangle begins with its right and bottom edges equal to the
                        // origin, and the widths and heights of the cell's own columns and rows
                        // are added. Example: columns of width 200 and 180 starting at X 1450 give
                        // a right edge of 1830.
                        Rectangle rectEnd = new Rectangle(X, Y, X, Y);
                        for (DD = cellData.start.X; DD <= cellData.start.Width && DD < viewData.cellWidth.Length; DD++)
                        {
                            rectEnd.Width += viewData.cellWidth[DD];
                        }
                        for (DD = cellData.start.Y; DD <= cellData.start.Height && DD < viewData.cellHeight.Length; DD++)
                        {
                            rectEnd.Height += viewData.cellHeight[DD];
                        }
                        // Title cells keep a separate rectangle, so drawing a cell as a title does
                        // not overwrite the rectangle it has as a page cell.
                        if (!isPrintTitle && !isPrintTitleRow)
                        {
                            cellData.end = rectEnd;
                        }
                        else
                        {
                            cellData.printTitleEnd = rectEnd;
                        }
                        // The updated value is stored back into viewData.cellData at the same
                        // index.
                        viewData.cellData[ii] = cellData;
                    }
                }
            }
        }

        /// <summary>
        /// 表描画
        /// </summary>
        private void DrawBaseColor(ViewData viewData, Rectangle rcPaint)
        {
            if (document == null)
            {
                return;
            }
            if (!document.IsValid)
            {
                return;
            }
			// Paints background fills for the visible cells of the current page, using the
			// rectangles CalcRect2 computed and the fill attributes read from the document.
			CellAttrInfo attr = new CellAttrInfo();
			int dPos = 0, iD;
            Rectangle rect;
			bool isPrintTitle, sw;
            // prePageRect tracks the furthest right edge (Width) and bottom edge (Height) reached
            // by title cells so far. Later page cells whose left or top edge falls inside that are
            // pushed out to start there. Only title cells met earlier in the list affect later
            // cells.
            Rectangle prePageRect = new Rectangle(-1, -1, -1, -1);

            int oP = (nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1);
            if (oP < 0)
            {
                oP = 0;
            }
            foreach (CellData cell in pageCellData)
            {
                isPrintTitle = false;
                sw = false;
                Rectangle pageRect = viewData.pageRect[oP];
                // This is the exact page filter; cells that CalcRect2 kept only for the band
                // around the page drop out here unless they are title cells.
                if (cell.start.Width < pageRect.X || cell.start.X > (pageRect.Width) ||
                   cell.start.Height < pageRect.Y || cell.start.Y > (pageRect.Height))
                {
                    if (document.ApplyPrintTitle)
                    {
                        isPrintTitle = CheckColPrintTitle(viewData.printTitle, cell, pageRect);
                        sw = CheckRowPrintTitle(viewData.printTitle, cell, pageRect);
                    }
                    if (!isPrintTitle && !sw)
                    {
                        continue;
                    }
                }
                bool isHidden = true;
                for (iD = cell.start.X; (iD <= cell.start.Width) && (iD < viewData.cellWidth.Length); iD++)
                {
                    if (viewData.cellWidth[iD] != 0)
                    {
                        isHidden = false;
                        break;
                    }
                }
                if (!isHidden)
                {
                    isHidden = true;
                    for (iD = cell.start.Y; (iD <= cell.start.Height) && (iD < viewData.cellHeight.Length); iD++)
                    {
                        if (viewData.cellHeight[iD] != 0)
                        {
                            isHidden = false;
                            break;
                        }
                    }
                    if (!isHidden)
                    {
                        // Title cells use their title rectangle, and all others use the page
                        // rectangle from CalcRect2.
                        rect = cell.end;
                        if (isPrintTitle || sw)
                        {
                            rect = cell.printTitleEnd;
                        }

                        //=======================================================
                        //  印刷タイトル領域の補正
                        //=======================================================
                        if (document.ApplyPrintTitle)
                        {
                            // The push-out applies only when a title exists and this page has a
                            // title entry.
                            if (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0)
                            {
                                if (viewData.pagePrintTitle.Count > oP)
                                {
                                    Rectangle rectPrintTitle = viewData.pagePrintTitle[oP];
                                    // Title cells at or above the title range's last row raise the
                                    // recorded right edge; row-title cells raise the recorded
                                    // bottom edge.
                                    if (isPrintTitle && cell.start.Height <= rectPrintTitle.Height)
                                    {
                                        if (prePageRect.Width == -1 || prePageRect.Width < rect.Width)
                                        {
                                            prePageRect.Width = rect.Width;
                                        }
                                    }
                                    if (sw && cell.start.Height <= rectPrintTitle.Height)
                                    {
                                        if (prePageRect.Height == -1 || prePageRect.Height < rect.Height)
                                        {
                                            prePageRect.Height = rect.Height;
                                        }
                                    }
                                    // A page cell that does not itself fall in the title columns
                                    // is moved right to the recorded title edge when it starts
                                    // inside it. Rows are handled the same way.
                                    if (!isPrintTitle && !sw)
                                    {
                                        if (prePageRect.Width != -1 &&
                                            !CheckColPrintTitle(viewData.printTitle, cell, pageRect)
                                            && rect.X < prePageRect.Width)
                                        {
                                            rect.X = prePageRect.Width;
                                        }
                                        if (prePageRect.Height != -1 &&
                                            !CheckRowPrintTitle(viewData.printTitle, cell, pageRect)
                                            && rect.Y < prePageRect.Height)
                                        {
                                            rect.Y = prePageRect.Height;
                                        }
                                    }
                                }
                            }
                        }

                        // Each edge is zoomed on its own. Example: at zoom 150 a left edge of 1450
                        // becomes 2175.
                        rect.X = rect.X * zoom / 100;
                        rect.Y = rect.Y * zoom / 100;
                        rect.Width = rect.Width * zoom / 100;
                        rect.Height = rect.Height * zoom / 100;
                        // Converts the edges to a size only for the intersection test. draw
                        // receives the edge form.
                        Rectangle rectOut = new Rectangle(
                            rect.X,
                            rect.Y,
                            rect.Width - rect.X,
                            rect.Height - rect.Y);
                        if (rcPaint.IntersectsWith(rectOut))
                        {
                            // The cell's record starts at cell.pos with an index into
                            // viewData.attrInfo.
                            document.Seek(cell.pos, SeekOrigin.Begin);
                            document.Read(ref dPos);

                            attr = viewData.attrInfo[dPos];
                            if (attr.fls != 0)
                            {
                                // The true flag marks the fill pass. DrawPatternLine calls
                                // PatternOut again with false for the same cells.
                                draw.PatternOut(rect,
                                    attr.fls, attr.icvFore, attr.icvBack, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 線描画
        /// </summary>
        private void DrawPatternLine(ViewData viewData, Rectangle rcPaint)
        {
            if (document == null)
            {
                return;
            }
            if (!document.IsValid)
            {
                return;
            }
			// preAttr and sw carry the previous drawn cell, so a left border identical to the
			// neighbour's right border is not drawn twice.
			CellAttrInfo attr = new CellAttrInfo();
			CellAttrInfo preAttr = new CellAttrInfo();
			int dPos=0, iD;
			Rectangle rect;
            bool sw = false;
            CellData cellData;
            bool isPrintTitle, isPrintTitleRow;
            Rectangle prePageRect = new Rectangle(-1, -1, -1, -1);

            int oP = (nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1);
            if (oP < 0)
            {
                oP = 0;
            }
            {
                // Walks pageCellData by index because the shared-border check below reads the
                // previous entry.
                int cc = pageCellData.Count;
                for (int ii = 0; ii < cc; ii++)
                {
                    isPrintTitle = false;
                    isPrintTitleRow = false;
                    cellData = pageCellData[ii];
                    Rectangle pageRect = viewData.pageRect[oP];
                    if (cellData.start.Width < pageRect.X || cellData.start.X > (pageRect.Width) ||
                       cellData.start.Height < pageRect.Y || cellData.start.Y > (pageRect.Height))
                    {
                        if (document.ApplyPrintTitle)
                        {
                            isPrintTitle = CheckColPrintTitle(viewData.printTitle, cellData, pageRect);
                            isPrintTitleRow = CheckRowPrintTitle(viewData.printTitle, cellData, pageRect);
                        }
                        if (!isPrintTitle && !isPrintTitleRow)
                        {
                            // A cell rejected by the page filter resets sw, so the next cell does
                            // not compare itself with a cell before the gap.
                            sw = false;
                            continue;
                        }
                    }
                    bool isHidden = true;
                    for (iD = cellData.start.X; (iD <= cellData.start.Width) && (iD < viewData.cellWidth.Length); iD++)
                    {
                        if (viewData.cellWidth[iD] != 0)
                        {
                            isHidden = false;
                            break;
                        }
                    }
                    if (!isHidden)
                    {
                        isHidden = true;
                        for (iD = cellData.start.Y; (iD <= cellData.start.Height) && (iD < viewData.cellHeight.Length); iD++)
                        {
                            if (viewData.cellHeight[iD] != 0)
                            {
                                isHidden = false;
                                break;
                            }
                        }
                        if (!isHidden)
                        {
                            rect = cellData.end;
                            if (isPrintTitle || isPrintTitleRow)
                            {
                                rect = cellData.printTitleEnd;
                            }
                            //=======================================================
                            //  印刷タイトル領域の補正
                            //=======================================================
                            if (document.ApplyPrintTitle)
                            {
                                if (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0)
                                {
                                    if (viewData.pagePrintTitle.Count > oP)
                                    {
                                        Rectangle rectPrintTitle = viewData.pagePrintTitle[oP];
                                        if (isPrintTitle && cellData.start.Height <= rectPrintTitle.Height)
                                        {
                                            if (prePageRect.Width == -1 || prePageRect.Width < rect.Width)
                                            {
                                                prePageRect.Width = rect.Width;
                                            }
                                        }
                                        if (isPrintTitleRow && cellData.start.Height <= rectPrintTitle.Height)
                                        {
                                            if (prePageRect.Height == -1 || prePageRect.Height < rect.Height)
                                            {
                                                prePageRect.Height = rect.Height;
                                            }
                                        }
                                        if (!isPrintTitle && !isPrintTitleRow)
                                        {
                                            if (prePageRect.Width != -1 &&
                                                !CheckColPrintTitle(viewData.printTitle, cellData, pageRect)
                                                && rect.X < prePageRect.Width)
                                            {
                                                rect.X = prePageRect.Width;
                                            }
                                            if (prePageRect.Height != -1 &&
                                                !CheckRowPrintTitle(viewData.printTitle, cellData, pageRect)
                                                && rect.Y < prePageRect.Height)
                                            {
                                                rect.Y = prePageRect.Height;
                                            }
                                        }
                                    }
                                }
                            }

                            // Zoomed edges, as in DrawBaseColor. Unlike there, the record is read
                            // before the intersection test.
                            rect.X = rect.X * zoom / 100;
                            rect.Y = rect.Y * zoom / 100;
                            rect.Width = rect.Width * zoom / 100;
                            rect.Height = rect.Height * zoom / 100;
                            document.Seek(cellData.pos, SeekOrigin.Begin);
                            document.Read(ref dPos);

                            attr = viewData.attrInfo[dPos];
                            // The test rectangle is enlarged by 15 on every side, so a cell just
                            // outside rcPaint still gets its borders drawn.
                            Rectangle rectOut = new Rectangle(
                                rect.X - (15),
                                rect.Y - (15),
                                rect.Width - rect.X + (15),
                                rect.Height - rect.Y + (15));
                            if (rcPaint.IntersectsWith(rectOut))
                            {
                                if (attr.fls != 0)
                                {
                                    draw.PatternOut(
                                        rect, attr.fls, attr.icvFore, attr.icvBack, false);
                                }
                                // Each border style is shifted into the top byte of the style
                                // argument. Example: dgTop 2 is passed as 2 << 24 = 33554432.
                                if (attr.dgTop != 0)
                                {
                                    draw.LineOut(rect.X, rect.Y, rect.Width, rect.Y,
                                        attr.dgTop << 24, attr.icvTop);
                                }
                                if (attr.dgBottom != 0)
                                {
                                    draw.LineOut(rect.X, rect.Height, rect.Width, rect.Height,
                                        attr.dgBottom << 24, attr.icvBottom);
                                }
                                if (attr.dgLeft != 0)
                                {
                                    bool drawLeft = true;
                                    // The left border is skipped when the previous list entry sits
                                    // immediately left on the same rows, its first column is
                                    // visible, and its right border style equals this left style.
                                    // Colours are not compared.
                                    if (sw)
                                    {
                                        CellData preCell = pageCellData[ii - 1];
                                        if ((cellData.start.Y == preCell.start.Y)
                                            && (cellData.start.Height == preCell.start.Height)
                                            && cellData.start.X - 1 == preCell.start.Width
                                            && viewData.cellWidth[preCell.start.X] != 0
                                            && preAttr.dgRight == attr.dgLeft)
                                        {
                                            drawLeft = false;
                                        }
                                    }
                                    if (drawLeft)
                                    {
                                        draw.LineOut(rect.X, rect.Y, rect.X, rect.Height,
                                            attr.dgLeft << 24, attr.icvLeft);
                                    }
                                }
                                if (attr.dgRight != 0)
                                {
                                    draw.LineOut(rect.Width, rect.Y, rect.Width, rect.Height,
                                        attr.dgRight << 24, attr.icvRight);
                                }
                                // grbitDiag 1 draws the diagonal from top-left to bottom-right, 2
                                // from bottom-left to top-right, and 3 draws both. Any other value
                                // draws none.
                                switch (attr.grbitDiag)
                                {
                                    case 1:
                                        draw.LineOut(rect.X, rect.Y, rect.Width, rect.Height,
                                            attr.dgDiag << 24, attr.icvDiag);
                                        break;
                                    case 2:
                                        draw.LineOut(rect.X, rect.Height, rect.Width, rect.Y,
                                            attr.dgDiag << 24, attr.icvDiag);
                                        break;
                                    case 3:
                                        draw.LineOut(rect.X, rect.Y, rect.Width, rect.Height,
                                            attr.dgDiag << 24, attr.icvDiag);
                                        draw.LineOut(rect.X, rect.Height, rect.Width, rect.Y,
                                            attr.dgDiag << 24, attr.icvDiag);
                                        break;
                                }
                                // Only cells that reach drawing update these, so the neighbour
                                // check always compares against a drawn cell's attributes.
                                preAttr = attr;
                                sw = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 文字描画
        /// </summary>
        private void DrawText(ViewData viewData, Rectangle rcPaint)
        {
			// Screen and print path; the metafile path calls the three-argument overload with
			// true.
			DrawText(viewData, rcPaint, false);
        }

        /// <summary>
        /// 文字描画(メタ用)
        /// </summary>
        private void DrawText(ViewData viewData, Rectangle rcPaint, bool isMetaDraw)
        {
            if (document == null)
            {
                return;
            }
            if (!document.IsValid)
            {
                return;
            }
			// Reads each visible cell's text runs from the document stream and draws them.
			// Unwrapped, unmerged text may spill across empty neighbouring cells up to the nearest
			// cell that holds text, on either side.
			CellAttrInfo attr = new CellAttrInfo();
			int dPos = 0, textCount = 0, cCnt = 0, iD;
			int nextPos = 0;
            int nextCount = 0;
			Rectangle rect = new Rectangle(0, 0, 0, 0);
			Rectangle rect0;
            Rectangle rectOrg;
			// zm combines the view zoom with the sheet scale and drives the text inset of the
			// zoomed rectangle. Example: zoom 150 and scale 80 give 120.
			int zm = zoom * viewData.scale / 100;
            bool sw = false;
            int cWidth = 0;
            bool isPrintTitleRow, isPrintTitle;
            // Tracks the furthest title edges, as in DrawBaseColor, so overflow rectangles of page
            // cells are pushed past drawn titles.
            Rectangle prePageRect = new Rectangle(-1, -1, -1, -1);

            int oP = (nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1);
            if (oP < 0)
            {
                oP = 0;
            }
            int cc = pageCellData.Count;
            for (int ii = 0; ii < cc; ii++)
            {
                isPrintTitle = false;
                isPrintTitleRow = false;
                CellData cell = pageCellData[ii];
                Rectangle pageRect = viewData.pageRect[oP];

                if (cell.start.Width < pageRect.X || cell.start.X > (pageRect.Width) ||
                   cell.start.Height < pageRect.Y || cell.start.Y > (pageRect.Height))
                {
                    if (document.ApplyPrintTitle)
                    {
                        isPrintTitle = CheckColPrintTitle(
                            viewData.printTitle, cell, pageRect);
                        isPrintTitleRow = CheckRowPrintTitle(
                            viewData.printTitle, cell, pageRect);
                    }
                    if (!isPrintTitle && !isPrintTitleRow)
                    {
                        continue;
                    }
                }
                if (isPrintTitle || isPrintTitleRow)
                {
                    if (viewData.pagePrintTitle.Count > oP)
                    {
                        Rectangle rectTitle = viewData.pagePrintTitle[oP];
                        if (isPrintTitleRow)
                        {
                            if (isPrintTitle)
                            {
                                rectTitle.Width = viewData.printTitle.Width > pageRect.X ? pageRect.X - 1 : viewData.printTitle.Width;
                                rectTitle.Height = viewData.printTitle.Height > pageRect.Y ? pageRect.Y - 1 : viewData.printTitle.Height;
                            }
                            else
                            {
                                rectTitle.X = pageRect.X;
                                rectTitle.Width = pageRect.Width;
                            }
                        }
                        else
                        {
                            rectTitle.Y = pageRect.Y;
                            rectTitle.Height = pageRect.Height;
                        }
                        pageRect = rectTitle;
                    }
                }
                bool isHidden = true;
                for (iD = cell.start.X; (iD <= cell.start.Width) &&
                    (iD < viewData.cellWidth.Length); iD++)
                {
                    if (viewData.cellWidth[iD] != 0)
                    {
                        isHidden = false;
                        break;
                    }
                }
                if (!isHidden)
                {
                    isHidden = true;
                    for (iD = cell.start.Y; (iD <= cell.start.Height) &&
                        (iD < viewData.cellHeight.Length); iD++)
                    {
                        if (viewData.cellHeight[iD] != 0)
                        {
                            isHidden = false;
                            break;
                        }
                    }
                    if (!isHidden)
                    {
                        // The record holds the attribute index, then the text count, then the text
                        // runs. The overflow searches below seek to pos + 4 to read only the
                        // count.
                        document.Seek(cell.pos, SeekOrigin.Begin);
                        document.Read(ref dPos);
                        document.Read(ref cCnt);
                        if (cCnt != 0)
                        {
                            // The array is sized from the document's count and pre-filled so
                            // ReadTextInfo can fill existing objects.
                            textCount = document.GetTextInfoCount();
                            TextInfo[] textInfo = new TextInfo[textCount];
                            for (int textIndex = 0; textIndex < textCount; textIndex++)
                            {
                                textInfo[textIndex] = new TextInfo();
                            }
                            document.ReadTextInfo(textInfo);

                            attr = viewData.attrInfo[dPos];
                            rect0 = cell.end;
                            if (isPrintTitle || isPrintTitleRow)
                            {
                                rect0 = cell.printTitleEnd;
                            }

                            // For centre-across-selection, the right edge grows over the following
                            // adjacent cells in the same row that hold no text and use the same
                            // alignment. Example: text in A1 with empty B1 and C1 of the same
                            // alignment is centred over A1 to C1.
                            if (attr.alc == (byte)Halign.hlcCenterContinuous
                                && textInfo[0].text.Length > 0)
                            {
                                int x = cell.start.X + 1;
                                CellAttrInfo nextAttr = new CellAttrInfo();
                                // The scan stops at the first gap, row change, cell with text or
                                // different alignment.
                                for (iD = ii + 1; iD < pageCellData.Count; iD++)
                                {
                                    CellData cellC = pageCellData[iD];
                                    if (cell.start.Y != cellC.start.Y
                                        || x != cellC.start.X)
                                    {
                                        break;
                                    }
                                    document.Seek(cellC.pos, SeekOrigin.Begin);
                                    document.Read(ref nextPos);
                                    document.Read(ref nextCount);
                                    nextAttr = viewData.attrInfo[nextPos];
                                    if (nextCount >= 1 || nextAttr.alc !=
                                        (byte)Halign.hlcCenterContinuous)
                                    {
                                        break;
                                    }
                                    rect0.Width += viewData.cellWidth[x];
                                    x++;
                                }
                            }
                            // The overflow area starts at the left margin and reaches a very wide
                            // right edge. The neighbour searches below narrow it, and the right
                            // edge is capped later.
                            rect.X = viewData.marginArea.X + viewData.offset.X;
                            rect.Width = rect.X + (1024 * 1024);
                            rect.Y = rect0.Y;
                            rect.Height = rect0.Height;
                            // Orientation codes map to rotations: 1 becomes 255, 2 becomes 90 and
                            // 3 becomes 180. Other codes keep the rotation from the attributes.
                            switch (attr.alcO)
                            {
                                case 1:
                                    attr.trot = 255;
                                    break;
                                case 2:
                                    attr.trot = 90;
                                    break;
                                case 3:
                                    attr.trot = 180;
                                    break;
                            }
                            // Alignment 8 is drawn as distributed.
                            if (attr.alc == 8)
                            {
                                attr.alc = (int)Halign.hlcDistributed;
                            }
                            // PL is the width of the title columns before the page, which shifts
                            // every overflow edge computed from the margin.
                            int PL = 0;
                            // 印刷タイトル存在時は印刷先頭列の長さを加算
                            if (document.ApplyPrintTitle
                                && viewData.printTitle.X >= 0
                                && viewData.printTitle.X < pageRect.X)
                            {
                                for (iD = viewData.printTitle.X; iD <= viewData.printTitle.Width; iD++)
                                {
                                    if (iD >= pageRect.X)
                                    {
                                        break;
                                    }
                                    PL += viewData.cellWidth[iD];
                                }
                            }
                            // Only unrotated text (0) or rotation 255 can overflow sideways.
                            if (attr.trot == 255 || attr.trot == 0)
                            {
                                // 右側の文字のあるセルまでを描画範囲とする
                                if (ii + 1 < pageCellData.Count &&
                                    cell.start.Y == pageCellData[ii + 1].start.Y)
                                {
                                    // Starts one past the page's last column, meaning no text cell
                                    // was found. A text cell found to the right moves x to its
                                    // first column, and the right edge becomes the sum of widths
                                    // up to it.
                                    int x = pageRect.Width + 1;
                                    for (iD = ii + 1; iD < pageCellData.Count; iD++)
                                    {
                                        CellData cellC =  pageCellData[iD];
                                        if (cell.start.Y != cellC.start.Y)
                                        {
                                            break;
                                        }
                                        document.Seek(cellC.pos + 4, SeekOrigin.Begin);
                                        document.Read(ref nextCount);
                                        if (nextCount >= 1)
                                        {
                                            x = cellC.start.X;
                                            break;
                                        }
                                    }
                                    // Example: margin 700, no titles, a page starting at column 0
                                    // with widths 200, 250 and 300, and the next text in column 3
                                    // give a right edge of 700 + 750 = 1450.
                                    if (x <= pageRect.Width)
                                    {
                                        rect.Width = viewData.marginArea.X + viewData.offset.X;
                                        rect.Width += PL;
                                        for (iD = pageRect.X; iD < x; iD++)
                                        {
                                            rect.Width += viewData.cellWidth[iD];
                                        }
                                    }
                                }
                            }
                            if (attr.trot == 255 || attr.trot == 0)
                            {
                                // 左側の文字のあるセルの後ろからを描画範囲とする
                                if (ii > 0 && cell.start.Y == pageCellData[ii - 1].start.Y)
                                {
                                    // Starts just before the page's first column, so when no
                                    // earlier text cell exists the loop adds nothing and the left
                                    // edge stays at the margin plus the title widths. Otherwise
                                    // the edge moves past that cell's last column.
                                    int x = pageRect.X - 1;
                                    for (iD = ii - 1; iD >= 0; iD--)
                                    {
                                        CellData cellC = pageCellData[iD];
                                        if (cell.start.Y != cellC.start.Y)
                                        {
                                            break;
                                        }
                                        document.Seek(cellC.pos + 4, SeekOrigin.Begin);
                                        document.Read(ref nextCount);
                                        if (nextCount >= 1)
                                        {
                                            x = cellC.start.Width;
                                            break;
                                        }
                                    }
                                    rect.X = (viewData.marginArea.X + viewData.offset.X);
                                    rect.X += PL;
                                    for (iD = pageRect.X; iD <= x; iD++)
                                    {
                                        rect.X += viewData.cellWidth[iD];
                                    }
                                }
                            }
                            // 結合セル・均等割付・折り返し等はセルの領域で描画する
                            if ((pageCellData[ii].start.X != pageCellData[ii].start.Width
                                || pageCellData[ii].start.Y != pageCellData[ii].start.Height)
                                || (attr.alc == (byte)Halign.hlcJustify)
                                || (attr.alc == (byte)Halign.hlcDistributed) 
                                || ((attr.alc != (byte)Halign.hlcCenterContinuous) 
                                && ((attr.alcV == (byte)Valign.vlcDistributed) 
                                || (attr.alcV == (byte)Valign.vlcJustify) 
                                || (attr.fWrap!=0))))
                            {
                                // Merged cells, justified or distributed horizontal text, and
                                // (unless centred across selection) vertical justify or distribute
                                // or wrapped text use the cell's own rectangle instead of the
                                // overflow area. Title cells use their title rectangle.
                                rect.X = pageCellData[ii].end.X;
                                rect.Width = pageCellData[ii].end.Width;
                                rect.Y = pageCellData[ii].end.Y;
                                rect.Height = pageCellData[ii].end.Height;
                                if (document.ApplyPrintTitle)
                                {
                                    if (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0)
                                    {
                                        if (isPrintTitle || isPrintTitleRow)
                                        {
                                            rect.X = pageCellData[ii].printTitleEnd.X;
                                            rect.Width = pageCellData[ii].printTitleEnd.Width;
                                            rect.Y = pageCellData[ii].printTitleEnd.Y;
                                            rect.Height = pageCellData[ii].printTitleEnd.Height;
                                        }
                                        else
                                        {
                                            if (prePageRect.Width != -1 &&
                                                !CheckColPrintTitle(viewData.printTitle, cell, pageRect)
                                                && rect.X < prePageRect.Width)
                                            {
                                                rect.X = prePageRect.Width;
                                            }
                                            if (prePageRect.Height != -1 &&
                                                !CheckRowPrintTitle(viewData.printTitle, cell, pageRect)
                                                && rect.Y < prePageRect.Height)
                                            {
                                                rect.Y = prePageRect.Height;
                                            }
                                        }
                                    }
                                }
                            }
                            // The right edge never passes the paper width minus the right margin,
                            // so overflow stops at the printable area.
                            int pW = (viewData.paperWidth - viewData.marginArea.Width);
                            if (rect.Width > pW)
                            {
                                rect.Width = pW;
                            }
                            //=======================================================
                            //  印刷タイトル領域の補正
                            //=======================================================
                            if (document.ApplyPrintTitle)
                            {
                                // Title cells record how far their rectangles reach, so later page
                                // cells in this pass are pushed past them.
                                if (viewData.printTitle.X >= 0 || viewData.printTitle.Y >= 0)
                                {
                                    if (viewData.pagePrintTitle.Count > oP)
                                    {
                                        Rectangle rectPrintTitle = viewData.pagePrintTitle[oP];
                                        if (isPrintTitle && cell.start.Height <= rectPrintTitle.Height)
                                        {
                                            if (prePageRect.Width == -1 || prePageRect.Width < rect.Width)
                                            {
                                                prePageRect.Width = rect.Width;
                                            }
                                        }
                                        if (isPrintTitleRow && cell.start.Height <= rectPrintTitle.Height)
                                        {
                                            if (prePageRect.Height == -1 || prePageRect.Height < rect.Height)
                                            {
                                                prePageRect.Height = rect.Height;
                                            }
                                        }
                                    }
                                }
                            }

                            // rectOrg keeps the unzoomed text rectangle for draw, while rect0 and
                            // rect are zoomed edge by edge.
                            rectOrg = rect0;

                            rect0 = new Rectangle(
                                rect0.X * zoom / 100,
                                rect0.Y * zoom / 100,
                                rect0.Width * zoom / 100,
                                rect0.Height * zoom / 100);

                            rect = new Rectangle(
                                rect.X * zoom / 100,
                                rect.Y * zoom / 100,
                                rect.Width * zoom / 100,
                                rect.Height * zoom / 100);

                            // After zoom the right edge is capped at X + 32767 when it is larger
                            // than 32767, which covers the wide default overflow edge.
                            if (rect.Width > 32767)
                            {
                                rect.Width = rect.X + 32767;
                            }

                            // The character width is fetched from draw once per call, on the first
                            // drawn cell, and reused for the inset of every cell.
                            if (!sw)
                            {
                                cWidth = draw.CharWidth;
                                sw = true;
                            }
                            // The text rectangles are inset by a character-width term horizontally
                            // and a dpi term vertically, both through Tools.Round9. Because Width
                            // and Height hold right and bottom edges, subtracting moves those
                            // edges inward.
                            rectOrg.X += Tools.Round9(
                                cWidth * viewData.scale / 100, 3);
                            rectOrg.Width -= Tools.Round9(
                                cWidth * viewData.scale / 100, 3);
                            rectOrg.Y += Tools.Round9(
                                3 * dpiY * viewData.scale / 100, 300);
                            rectOrg.Height -= Tools.Round9(
                                3 * dpiY * viewData.scale / 100, 300);

                            // The zoomed rectangle uses zm, the zoom combined with the scale,
                            // where rectOrg uses the sheet scale alone.
                            rect0.X += Tools.Round9(
                                cWidth * zm / 100, 3);
                            rect0.Width -= Tools.Round9(
                                cWidth * zm / 100, 3);
                            rect0.Y += Tools.Round9(
                                3 * dpiY * zm / 100, 300);
                            rect0.Height -= Tools.Round9(
                                3 * dpiY * zm / 100, 300);

                            Rectangle rectOut = new Rectangle(
                                rect.X,
                                rect.Y,
                                rect.Width - rect.X,
                                rect.Height - rect.Y);
                            // Rotated text is always drawn, since its extent is not covered by the
                            // intersection test. Unrotated text is drawn only when its area meets
                            // rcPaint.
                            if ((attr.trot != 0) || rcPaint.IntersectsWith(rectOut))
                            {
                                draw.TextOut(textInfo, textCount, rectOrg, rect0,
                                    attr.trot, attr.alcV, attr.fWrap, attr.alc,
                                    attr.fShrinkToFit, attr.cIndent, rect,
                                    0, false, isMetaDraw);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 図形描画
        /// </summary>
        private void DrawShape(ViewGraphics g, ViewData viewData, Rectangle rcPaint)
        {
            if (document == null)
            {
                return;
            }
            if (!document.IsValid)
            {
                return;
            }
            // While printing, shapes are skipped until the layout has been recalculated for the
            // printer. OnPrint's CalcRect clears reCalc before OnDraw gets here.
            if (isPrinting && reCalc)
            {
                return;
            }
			int ii, iD;
			Rectangle rect;
			Rectangle rect0 = new Rectangle(0, 0, 0, 0);
			int X, Y;
            
			ViewGraphics saveG = draw.ViewGraphics;

            bool isPrintTitle, sw;
            Rectangle rectPrintTitle;

            int oP = (nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1);
            if (oP < 0)
            {
                oP = 0;
            }
            // The loop stops at whichever is smaller of shapeCount and the number of shape entries
            // present.
            for (ii = 0; ii < viewData.shapeCount; ii++)
			{
				if (viewData.shapeInfo.Count == ii)
				{
					break;
				}

                isPrintTitle = false;
                sw = false;
                Rectangle pageRect = viewData.pageRect[oP];
                rectPrintTitle = new Rectangle(-1, -1, -1, -1);

                // When the page has a title rectangle (not all -1), the shape is checked first
                // against the title rows across the page's columns, then against the corner, then
                // against the title columns down the page's rows. The first match replaces
                // pageRect for positioning.
                if (document.ApplyPrintTitle && viewData.pagePrintTitle.Count > oP && viewData.pagePrintTitle[oP] != rectPrintTitle)
                {
                    if (viewData.printTitle.Y >= 0)
                    {
                        rectPrintTitle = viewData.pagePrintTitle[oP];
                        rectPrintTitle.X = pageRect.X;
                        rectPrintTitle.Width = pageRect.Width;
                        sw = CheckPrintTitleImage(rectPrintTitle, viewData.shapeInfo[ii].rect);
                        if (viewData.printTitle.X >= 0 && !sw)
                        {
                            rectPrintTitle = viewData.pagePrintTitle[oP];
                            rectPrintTitle.Width = viewData.printTitle.Width > pageRect.X ? pageRect.X - 1 : viewData.printTitle.Width;
                            rectPrintTitle.Height = viewData.printTitle.Height > pageRect.Y ? pageRect.Y - 1 : viewData.printTitle.Height;

                            sw = isPrintTitle = CheckPrintTitleImage(rectPrintTitle, viewData.shapeInfo[ii].rect);
                        }
                    }
                    // The column-title band keeps the title columns and takes the page's rows.
                    if (viewData.printTitle.X >= 0 && !sw)
                    {
                        rectPrintTitle = viewData.pagePrintTitle[oP];
                        rectPrintTitle.Y = pageRect.Y;
                        rectPrintTitle.Height = pageRect.Height;
                        isPrintTitle = CheckPrintTitleImage(rectPrintTitle, viewData.shapeInfo[ii].rect);
                    }

                }

                if (isPrintTitle || sw)
                {
                    pageRect = rectPrintTitle;
                }
                else
                {
                    // A shape that is not a title shape is skipped when its cell range misses the
                    // page. Max and Min allow the corners in either order.
                    if (Math.Max(viewData.shapeInfo[ii].rect.X, viewData.shapeInfo[ii].rect.Width) < pageRect.X 
                        || Math.Min(viewData.shapeInfo[ii].rect.X, viewData.shapeInfo[ii].rect.Width) > (pageRect.Width) 
                        || Math.Max(viewData.shapeInfo[ii].rect.Y, viewData.shapeInfo[ii].rect.Height) < pageRect.Y 
                        || Math.Min(viewData.shapeInfo[ii].rect.Y, viewData.shapeInfo[ii].rect.Height) > (pageRect.Height))
                    {
                        continue;
                    }
                }

                // Positioning follows the same steps as CalcRect2 for cells: margin plus offset,
                // moved by the widths between the page start and the shape's anchor column and
                // row.
                X = viewData.marginArea.X + viewData.offset.X;
				Y = viewData.marginArea.Y + viewData.offset.Y;
				for (iD = viewData.shapeInfo[ii].rect.X; iD < pageRect.X; iD++)
				{
					X -= viewData.cellWidth[iD];
				}
                for (iD = pageRect.X; iD < viewData.shapeInfo[ii].rect.X; iD++)
				{
					X += viewData.cellWidth[iD];
				}
                for (iD = viewData.shapeInfo[ii].rect.Y; iD < pageRect.Y; iD++)
				{
					Y -= viewData.cellHeight[iD];
				}
                for (iD = pageRect.Y; iD < viewData.shapeInfo[ii].rect.Y; iD++)
				{
					Y += viewData.cellHeight[iD];
				}

                // printTitle領域を使用した場合
                Rectangle rectA;
                // Title columns and rows before the page are added whenever the title range starts
                // before it, whether or not this shape is a title shape.
                if (document.ApplyPrintTitle)
                {
                    int PL = 0;
                    if (viewData.printTitle.X >= 0 && viewData.printTitle.X < pageRect.X)
                    {
                        for (iD = viewData.printTitle.X; iD <= viewData.printTitle.Width; iD++)
                        {
                            if (iD >= pageRect.X)
                            {
                                break;
                            }
                            PL += viewData.cellWidth[iD];
                        }
                        X += PL;
                    }

                    PL = 0;
                    if (viewData.printTitle.Y >= 0 && viewData.printTitle.Y < pageRect.Y)
                    {
                        for (iD = viewData.printTitle.Y; iD <= viewData.printTitle.Height; iD++)
                        {
                            if (iD >= pageRect.Y)
                            {
                                break;
                            }
                            PL += viewData.cellHeight[iD];
                        }
                        Y += PL;
                    }
                }
                
				// The Width and Height of rect start at the origin and become right and bottom
				// edges. The shape's stored range gives end column and row indices, and when that
				// range is reversed the widths are subtracted instead.
				rect = new Rectangle(X, Y, X, Y);
				if (viewData.shapeInfo[ii].rect.X < viewData.shapeInfo[ii].rect.Width)
				{
                    for (iD = viewData.shapeInfo[ii].rect.X; iD < viewData.shapeInfo[ii].rect.Width; iD++)
					{
						rect.Width += viewData.cellWidth[iD];
					}
				}
				else
				{
                    for (iD = viewData.shapeInfo[ii].rect.Width; iD < viewData.shapeInfo[ii].rect.X; iD++)
					{
						rect.Width -= viewData.cellWidth[iD];
					}
				}

				if (viewData.shapeInfo[ii].rect.Y < viewData.shapeInfo[ii].rect.Height)
				{
                    for (iD = viewData.shapeInfo[ii].rect.Y; iD < viewData.shapeInfo[ii].rect.Height; iD++)
					{
						rect.Height += viewData.cellHeight[iD];
					}
				}
				else
				{
                    for (iD = viewData.shapeInfo[ii].rect.Height; iD < viewData.shapeInfo[ii].rect.Y; iD++)
					{
						rect.Height -= viewData.cellHeight[iD];
					}
				}

                // rectRelative holds offsets inside the anchor cells at both corners.
                rectA = viewData.shapeInfo[ii].rectRelative;
                // For Xls files, each offset is a fraction of its anchor cell's size, divided by
                // 1024 horizontally and 255 vertically. Example: an anchor column width of 400 and
                // an offset of 512 move the edge by 200.
                if (document.ExcelFileType == ExcelFileType.Xls)
                {
                    rect.X += viewData.cellWidth[viewData.shapeInfo[ii].rect.X] 
                        * rectA.X / 1024;
                    rect.Width += viewData.cellWidth[viewData.shapeInfo[ii].rect.Width] 
                        * rectA.Width / 1024;
                    rect.Y += viewData.cellHeight[viewData.shapeInfo[ii].rect.Y] 
                        * rectA.Y / 255;
                    rect.Height += viewData.cellHeight[viewData.shapeInfo[ii].rect.Height] 
                        * rectA.Height / 255;
                }
                else
                {
                    // For other file types, offsets are converted from 96-dpi units. Horizontally
                    // the ratio of half the default font's em at dpiX to that at 96 dpi is used;
                    // vertically dpiY / 96 times heightRatio. Example at 11 pt and dpiX 960: the
                    // half ems are 74 and 8, so an offset of 16 becomes 16 * 74 / 8 = 148.
                    int halfEmAt96Dpi = (int)((int)(viewData.defFontPoint / 72 * 96 + 0.5) / 2.0 + 0.5);
                    int halfEmAtDpiX = (int)((int)(viewData.defFontPoint / 72 * dpiX + 0.5) / 2.0 + 0.5);
                    Rectangle relativeDots = new Rectangle(
                        rectA.X > 0 ? rectA.X * halfEmAtDpiX / halfEmAt96Dpi : 0,
                        rectA.Y > 0 ? (int)(rectA.Y * dpiY / 96 * heightRatio) : 0,
                        rectA.Width > 0 ? rectA.Width * halfEmAtDpiX / halfEmAt96Dpi : 0,
                        rectA.Height > 0 ? (int)(rectA.Height * dpiY / 96 * heightRatio) : 0);
                    // The converted offsets are scaled by the sheet scale like the cell sizes.
                    // Non-positive offsets were already set to 0.
                    rect.X += relativeDots.X * viewData.scale / 100;
                    rect.Width += relativeDots.Width * viewData.scale / 100;
                    rect.Y += relativeDots.Y * viewData.scale / 100;
                    rect.Height += relativeDots.Height * viewData.scale / 100;
                }
                
				// rect0 keeps the unzoomed rectangle for the shape's text, while rect is zoomed
				// for the shape itself.
				rect0 = rect;
				rect.X = rect.X * zoom / 100;
				rect.Y = rect.Y * zoom / 100;
				rect.Width = rect.Width * zoom / 100;
				rect.Height = rect.Height * zoom / 100;
                
				ShapeInfo info;
				info = viewData.shapeInfo[ii];
                // A rectangle shape with zero line width is skipped entirely, including its text.
                if (info.shapeType != (int)MsoShapeType.msoShapeTypeRectangle || info.shapeLine.width != 0)
                {
                    // OLE objects draw their shape first and the embedded picture on top, inside
                    // an inclusive rectangle that is one dot wider and taller than the edge
                    // difference.
                    if (info.shapeObject.oleImage != null)
                    {
                        draw.DrawShape(g, rect, info, false);
                        Rectangle rectR = new Rectangle(
                            rect.X,
                            rect.Y,
                            rect.Width - rect.X + 1,
                            rect.Height - rect.Y + 1);
                        // Screen and bitmap Graphics draw the metafile directly. Other modes, such
                        // as PDF or Calc, get a bitmap resized to the target size.
                        if (g.GraphicsMode == GraphicsMode.Graphics)
                        {
                            g.DrawImage(info.shapeObject.oleImage, typeof(System.Drawing.Imaging.Metafile), rectR);
                        }
                        else
                        {
                            g.DrawImage(ViewGraphics.ResizeEmfToBmpBinary(info.shapeObject.oleImage, rectR.Width, rectR.Height), typeof(System.Drawing.Bitmap), rectR);
                        }
                    }
                    else
                    {
                        // A shape with an image draws only the image. Any other shape is drawn by
                        // draw.
                        if (info.image != null)
                        {
                            Rectangle rectR = new Rectangle(
                                    rect.X,
                                    rect.Y,
                                    rect.Width - rect.X + 1,
                                    rect.Height - rect.Y + 1);
                            g.DrawImage(info.image, info.imageType, rectR);
                        }
                        else
                        {
                            draw.DrawShape(g, rect, info, false);
                        }
                    }
                    // A text position of -1 means the shape has no text.
                    if (viewData.shapeInfo[ii].shapeText.pos != -1)
                    {
                        ShapeText shapeText = viewData.shapeInfo[ii].shapeText;
                        Rectangle rectArea = new Rectangle(
                            rect0.X * zoom / 100,
                            rect0.Y * zoom / 100,
                            rect0.Width * zoom / 100,
                            rect0.Height * zoom / 100);

                        // 文字配置に応じて余白を設定する
                        switch (shapeText.alcH)
                        {
                            // A 5-unit margin goes on the side away from the alignment: right for
                            // left or general text, left for right text. Top alignment gets a
                            // bottom margin and bottom alignment a top margin.
                            case (int)Halign.hlcGeneral:
                            case (int)Halign.hlcLeft:
                                shapeText.margin.Width = 5;
                                break;
                            case (int)Halign.hlcRight:
                                shapeText.margin.X = 5;
                                break;
                        }
                        switch (shapeText.alcV)
                        {
                            case (int)Valign.vlcTop:
                                shapeText.margin.Height = 5;
                                break;
                            case (int)Valign.vlcBottom:
                                shapeText.margin.Y = 5;
                                break;
                        }

                        // Margins are converted with dpi / 254. Example: 5 at 960 dpi gives 18
                        // dots. Because Width and Height are edges, subtracting moves the right
                        // and bottom edges inward.
                        rect0 = new Rectangle(
                            rect0.X + (shapeText.margin.X * dpiX / 254),
                            rect0.Y + (shapeText.margin.Y * dpiY / 254),
                            rect0.Width - (shapeText.margin.Width * dpiX / 254),
                            rect0.Height - (shapeText.margin.Height * dpiY / 254));
                        rect = new Rectangle(
                            rect0.X * zoom / 100,
                            rect0.Y * zoom / 100,
                            rect0.Width * zoom / 100,
                            rect0.Height * zoom / 100);
                        // Seeking to the text position first lets GetTextInfoCount and
                        // ReadTextInfo read the shape's runs.
                        document.Seek(shapeText.pos, SeekOrigin.Begin);
                        int textCount = document.GetTextInfoCount();
                        TextInfo[] textInfo = new TextInfo[textCount];
                        for (int textIndex = 0; textIndex < textCount; textIndex++)
                        {
                            textInfo[textIndex] = new TextInfo();
                        }
                        document.ReadTextInfo(textInfo);
                        // Shape text is always drawn with wrapping (1), clipped to the shape's
                        // unmargined zoomed area.
                        draw.TextOut(textInfo, textCount, rect0, rect, shapeText.alcO97,
                        shapeText.alcV, 1, shapeText.alcH, 0, 0, rectArea, 0, false);
                    }
                }
            }
			// Puts back draw's graphics target as it was before the loop.
			draw.ViewGraphics = saveG;
		}

		private void DrawCanvasImage(ViewGraphics g, ViewData viewData, Rectangle rcPaint)
		{
			if (document == null)
			{
				return;
			}
			if (!document.IsValid)
			{
				return;
			}
			// As for shapes, nothing is drawn while printing until the printer layout has been
			// recalculated.
			if (isPrinting && reCalc)
			{
				return;
			}
			// With no canvas images assigned there is nothing to draw.
			if (canvasImages == null || canvasImages.Count == 0)
			{
				return;
			}
			int ii, iD;
			Rectangle rect;
			ViewGraphics saveG = draw.ViewGraphics;
			bool isPrintTitle, sw;
			Rectangle rectPrintTitle;

			int oP = (nowPage < viewData.pageRect.Count ? nowPage : viewData.pageRect.Count - 1);
			if (oP < 0)
			{
				oP = 0;
			}
			for (ii = 0; ii < canvasImages.Count; ii++)
			{
				// Only images whose sheet number matches this sheet are drawn; the others are
				// skipped without any checks.
				if (viewData.sheetNo != canvasImages[ii].sheetNo)
				{
					continue;
				}
				isPrintTitle = false;
				sw = false;
                // An image is anchored at a single cell, which is given as both corners of its
                // range.
                Rectangle imgArea = new Rectangle(canvasImages[ii].x, canvasImages[ii].y, canvasImages[ii].x, canvasImages[ii].y);
				Rectangle pageRect = viewData.pageRect[oP];
				rectPrintTitle = new Rectangle(-1, -1, -1, -1);
                // Title detection follows the same three steps as DrawShape: title rows, the
                // corner, then title columns.
                if (document.ApplyPrintTitle &&
                    viewData.pagePrintTitle.Count > oP &&
                    viewData.pagePrintTitle[oP] != rectPrintTitle)
				{
					if (viewData.printTitle.Y >= 0)
					{
						rectPrintTitle = viewData.pagePrintTitle[oP];
						rectPrintTitle.X = pageRect.X;
						rectPrintTitle.Width = pageRect.Width;
						sw = CheckPrintTitleImage(rectPrintTitle, imgArea);
						if (viewData.printTitle.X >= 0 && !sw)
						{
							rectPrintTitle = viewData.pagePrintTitle[oP];
							rectPrintTitle.Width = viewData.printTitle.Width > pageRect.X ? pageRect.X - 1 : viewData.printTitle.Width;
							rectPrintTitle.Height = viewData.printTitle.Height > pageRect.Y ? pageRect.Y - 1 : viewData.printTitle.Height;

							sw = isPrintTitle = CheckPrintTitleImage(rectPrintTitle, imgArea);
						}
					}
					if (viewData.printTitle.X >= 0 && !sw)
					{
						rectPrintTitle = viewData.pagePrintTitle[oP];
						rectPrintTitle.Y = pageRect.Y;
						rectPrintTitle.Height = pageRect.Height;
						isPrintTitle = CheckPrintTitleImage(rectPrintTitle, imgArea);
					}
				}
				if (isPrintTitle || sw)
				{
					pageRect = rectPrintTitle;
				}
				else
				{
					if (Math.Max(imgArea.X, imgArea.Width) < pageRect.X 
                        || Math.Min(imgArea.X, imgArea.Width) > (pageRect.Width) 
                        || Math.Max(imgArea.Y, imgArea.Height) < pageRect.Y 
                        || Math.Min(imgArea.Y, imgArea.Height) > (pageRect.Height))
					{
						continue;
					}
				}
				// Pixel offsets inside the anchor cell are in 96-dpi units and are converted to
				// dots. Example: offsetX 48 at 960 dpi adds 480.
				int canvasOffX = viewData.marginArea.X + viewData.offset.X +
                    (int)(canvasImages[ii].offsetX * dpiX / 96.0);
                int canvasOffY = viewData.marginArea.Y + viewData.offset.Y +
                    (int)(canvasImages[ii].offsetY * dpiY / 96.0);
                // Moves from the page's first column and row to the anchor cell, as for cells and
                // shapes.
                for (iD = imgArea.X; iD < pageRect.X; iD++)
				{
                    canvasOffX -= viewData.cellWidth[iD];
				}
                for (iD = pageRect.X; iD < imgArea.X; iD++)
				{
                    canvasOffX += viewData.cellWidth[iD];
				}
                for (iD = imgArea.Y; iD < pageRect.Y; iD++)
				{
                    canvasOffY -= viewData.cellHeight[iD];
				}
                for (iD = pageRect.Y; iD < imgArea.Y; iD++)
				{
                    canvasOffY += viewData.cellHeight[iD];
				}

				// printTitle領域を使用した場合
				if (document.ApplyPrintTitle)
				{
					// Title widths are summed as a double and truncated once when added.
					double PL = 0.0;
					if (viewData.printTitle.X >= 0 && viewData.printTitle.X < pageRect.X)
					{
						for (iD = viewData.printTitle.X; iD <= viewData.printTitle.Width; iD++)
						{
							if (iD >= pageRect.X)
							{
								break;
							}
							PL += viewData.cellWidth[iD];
						}
                        canvasOffX += (int)PL;
					}

					PL = 0;
					if (viewData.printTitle.Y >= 0 && viewData.printTitle.Y < pageRect.Y)
					{
						for (iD = viewData.printTitle.Y; iD <= viewData.printTitle.Height; iD++)
						{
							if (iD >= pageRect.Y)
							{
								break;
							}
							PL += viewData.cellHeight[iD];
						}
                        canvasOffY += (int)PL;
					}
				}

                // Unlike the cell and shape rectangles, this one holds a true width and height,
                // converted from 96-dpi units. Example: width 100 at 960 dpi gives 1000 dots.
                rect = new Rectangle(
                    canvasOffX,
                    canvasOffY,
                    (int)(canvasImages[ii].width * dpiX / 96.0),
                    (int)(canvasImages[ii].height * dpiY / 96.0));

                // The whole rectangle is zoomed, and there is no intersection test against
                // rcPaint.
                Rectangle rectCanvasImage = new Rectangle(
                    rect.X * zoom / 100,
                    rect.Y * zoom / 100,
                    rect.Width * zoom / 100,
                    rect.Height * zoom / 100);

                // Images without binary data are skipped.
                if (canvasImages[ii].imageBinary != null)
                {
                    g.DrawImage(canvasImages[ii].imageBinary, canvasImages[ii].imageType, rectCanvasImage);
                }
            }
			draw.ViewGraphics = saveG;
        }

        /// <summary>
        /// ヘッダー・フッター描画
        /// </summary>
        /// <param name="viewData"></param>
        /// <param name="rcPaint"></param>
        /// <param name="current"></param>
        /// <param name="all"></param>
        private void DrawHeaderFooter(ViewData viewData, Rectangle rcPaint, int current, int all)
		{
            // The header area runs from the left margin to the paper width minus the right margin,
            // and from headerMargin down to paperHeight - marginArea.Y. Width and Height hold the
            // right and bottom edges passed to TextOut.
            int marginLeft = viewData.marginOrg.X * 10 * dpiX / 254;
            int marginRight = viewData.marginOrg.Width * 10 * dpiX / 254;
            Rectangle rectOrg = new Rectangle(
                marginLeft,
                viewData.headerMargin,
                viewData.paperWidth - marginRight,
                viewData.paperHeight - viewData.marginArea.Y);
            // The screen rectangle zooms each edge separately. The right edge is the zoomed paper
            // width minus the zoomed right margin.
            Rectangle rectZoom = new Rectangle(
                marginLeft * zoom / 100,
                viewData.headerMargin * zoom / 100,
                (viewData.paperWidth * zoom / 100)
                    - (marginRight * zoom / 100),
                (viewData.paperHeight - viewData.marginArea.Y) * zoom / 100);
            // When printing, the unzoomed rectangle is shifted by the non-printable origin, both
            // edges by X and Y, and it is used for both arguments.
            if (isPrinting)
			{
				rectOrg.X -= invalidArea.X;
				rectOrg.Y -= invalidArea.Y;
				rectOrg.Width -= invalidArea.X;
				rectOrg.Height -= invalidArea.Y;
				rectZoom = rectOrg;
			}
			// ヘッダ部印刷
			if (rcPaint.IntersectsWith(rectZoom))
			{
				// The header string is formatted three times, once for each of sections 0, 1 and
				// 2, drawn left, centre and right aligned. A null result skips that section.
				TextInfo[] textInfo =
					Format.FormatHeaderFooterString(
						viewData.headerString, 0, current, all, viewData.sheetName);
				if (textInfo != null)
				{
					draw.TextOut(textInfo, textInfo.Length, rectOrg, rectZoom, 0, 0, 0, (int)Halign.hlcLeft, 0, 0, rectZoom, 0, true);
					// Clears the array's references after drawing. The array itself is not reused.
					Array.Clear(textInfo, 0, textInfo.Length);
				}
				textInfo =
					Format.FormatHeaderFooterString(
						viewData.headerString, 1, current, all, viewData.sheetName);
				if (textInfo != null)
				{
					draw.TextOut(textInfo, textInfo.Length, rectOrg, rectZoom, 0, 0, 0, (int)Halign.hlcCenter, 0, 0, rectZoom, 0, true);
					Array.Clear(textInfo, 0, textInfo.Length);
				}
				textInfo =
					Format.FormatHeaderFooterString(
						viewData.headerString, 2, current, all, viewData.sheetName);
				if (textInfo != null)
				{
					draw.TextOut(textInfo, textInfo.Length, rectOrg, rectZoom, 0, 0, 0, (int)Halign.hlcRight, 0, 0, rectZoom, 0, true);
					Array.Clear(textInfo, 0, textInfo.Length);
				}
			}
            marginLeft = viewData.marginOrg.X * 10 * dpiX / 254;
            marginRight = viewData.marginOrg.Width * 10 * dpiX / 254;
            // The footer area runs from the top margin down to paperHeight - footerMargin, and its
            // text is aligned to the bottom.
            rectOrg = new Rectangle(
                marginLeft,
                viewData.marginArea.Y,
                viewData.paperWidth - marginRight,
                viewData.paperHeight - viewData.footerMargin);
            rectZoom = new Rectangle(
                marginLeft * zoom / 100,
                viewData.marginArea.Y * zoom / 100,
                (viewData.paperWidth * zoom / 100)
                    - (marginRight * zoom / 100),
                (viewData.paperHeight - viewData.footerMargin) * zoom / 100);
            // Printing shifts the footer area the same way as the header.
            if (isPrinting)
			{
				rectOrg.X -= invalidArea.X;
				rectOrg.Y -= invalidArea.Y;
				rectOrg.Width -= invalidArea.X;
				rectOrg.Height -= invalidArea.Y;
				rectZoom = rectOrg;
			}
			// フッタ部印刷
			if (rcPaint.IntersectsWith(rectZoom))
			{
				Rectangle rect;
				rect = rectZoom;
                // In SVG mode the clip area passed to TextOut grows downward by 10 * dpiY / 254
                // dots, which is 37 at 960 dpi. The text area rect keeps the original size.
                if (isSaveSvg)
                {
                    rectZoom.Height += 10 * dpiY / 254;
                }
				TextInfo[] textInfo =
					Format.FormatHeaderFooterString(
						viewData.footerString, 0, current, all, viewData.sheetName);
				if (textInfo != null)
				{
					// rect is the copy taken before the SVG extension, used as the text area,
					// while rectZoom is passed as the clip area.
					draw.TextOut(textInfo, textInfo.Length, rectOrg, rect, 0, (int)Valign.vlcBottom, 0, (int)Halign.hlcLeft, 0, 0, rectZoom, 0, true);
					Array.Clear(textInfo, 0, textInfo.Length);
				}
				textInfo =
					Format.FormatHeaderFooterString(
						viewData.footerString, 1, current, all, viewData.sheetName);
				if (textInfo != null)
				{
					draw.TextOut(textInfo, textInfo.Length, rectOrg, rect, 0, (int)Valign.vlcBottom, 0, (int)Halign.hlcCenter, 0, 0, rectZoom, 0, true);
					Array.Clear(textInfo, 0, textInfo.Length);
				}
				textInfo =
					Format.FormatHeaderFooterString(
						viewData.footerString, 2, current, all, viewData.sheetName);
				if (textInfo != null)
				{
					draw.TextOut(textInfo, textInfo.Length, rectOrg, rect, 0, (int)Valign.vlcBottom, 0, (int)Halign.hlcRight, 0, 0, rectZoom, 0, true);
					Array.Clear(textInfo, 0, textInfo.Length);
				}
			}
		}
        #endregion

		private IntPtr CreateEnhMetafile()
		{
			// Creates an in-memory enhanced metafile DC referenced to the screen, with no file
			// name, bounds or description.
			return CreateEnhMetaFile(new IntPtr(0), null, new IntPtr(0), null);
        }

        private Metafile CloseEnhMetafile(IntPtr hDC)
        {
            // Disposes the previously held wrapper before replacing it, so only the newest
            // metafile handle is kept.
            DeleteEnhMetafile();
            metafile = new Henhmetafile(CloseEnhMetaFile(hDC));
            // With the second argument false, the GDI+ Metafile does not delete the handle when it
            // is disposed; the Henhmetafile wrapper keeps ownership.
            return new Metafile(metafile.HENHMETAFILE, false);
        }

        private void DeleteEnhMetafile()
        {
            // Disposes the held wrapper when there is one. The field keeps its reference after
            // disposal.
            if (metafile != null)
            {
                metafile.Dispose();
            }
        }

        /// <summary>
        /// PDF用のGraphicsで1シート分のページデータを保存する
        /// </summary>
        /// <param name="g"></param>
        /// <param name="pdfDocument"></param>
        /// <param name="page"></param>
        /// <param name="now"></param>
        /// <param name="max"></param>
        /// <param name="pdfWriter"></param>
        /// <param name="stop"></param>
        /// <returns></returns>
        private int SavePage(Graphics g, JalvoRia.PDF.Document pdfDocument, int page, int now, int max, JalvoRia.PDF.Writer pdfWriter, ref bool stop)
        {
            // Renders every page of sheet index page into new PDF pages at zoom 100 and the
            // sheet's own scale. saveZoom keeps the interactive zoom, which is restored here and
            // again by SavePdf.
            saveZoom = this.zoom;
            zoom = 100;
            draw.PageZoom = 96.0 * document.ViewData[page].scale / 100.0;
            // マルチページ設定情報（１枚ごとの表示倍率を変えられるように）
            draw.Zoom = zoom * document.ViewData[page].scale / 100;

            // nowPage is reset to 0 and stepped for each page, so CalcRect2 and the draw methods
            // select each page in turn. The caller's page selection and page total are restored
            // after the loop.
            int sp = nowPage;
            int sa = allPage;
            nowPage = 0;
            allPage = max;
            for (int ii = 0; ii < document.ViewData[page].pageRectCount; ii++)
            {
                //情報が空の場合は飛ばす
                if ((document.ViewData[page].dataCount == 0 && document.ViewData[page].shapeCount == 0))
                {
                    // A sheet with no cells and no shapes still advances nowPage for each page but
                    // creates no PDF page and keeps now unchanged.
                    nowPage++;
                    continue;
                }

                // Hidden sheets are skipped the same way, so their pages are not counted in now.
                if (!document.ViewData[page].isVisible)
                {
                    nowPage++;
                    continue;
                }
                
                // A new PDF page is created for each page rectangle that passes the checks above.
                JalvoRia.PDF.Objects.PageObject pageObj = pdfDocument.Pages.CreatePage();

                //縦横反転対応
                if (document.ViewData[page].orientation == 0)
                {
                    // PDF page size in points is the paper size times 72 / 254, swapped for
                    // orientation 0. Example: 2100 × 2970 with orientation 0 gives about 841.9 ×
                    // 595.3.
                    pageObj.PaperSize = new SizeF(document.ViewData[page].paperInfo.Height * 72f / 254f, document.ViewData[page].paperInfo.Width * 72f / 254f);
                }
                else
                {
                    pageObj.PaperSize = new SizeF(document.ViewData[page].paperInfo.Width * 72f / 254f, document.ViewData[page].paperInfo.Height * 72f / 254f);
                }

                // The PDF drawing surface takes its yen-sign and font-style options from the
                // document.
                JalvoRia.PDF.Drawing.Graphics gr = pageObj.GetGraphics();
                gr.IsReplaceYenSign = document.PdfIsReplaceYenSign;
                gr.IsRegacyFontStyle = document.PdfIsRegacyFontStyle;

                gr.PageUnit = GraphicsUnit.Pixel;
                // Drawing units are pixels at dpiX, so cell rectangles in dots map onto the page.
                // The pattern quality is passed as its own resolution.
                gr.Dpi = (short)dpiX;
                gr.PatternDpi = (short)document.PdfPatternQuality;

                // The ViewGraphics wraps both the shared GDI Graphics and this page's PDF
                // graphics.
                ViewGraphics viewGraphics = new ViewGraphics(g, gr, pdfDocument, GraphicsMode.Pdf);
                viewGraphics.ImageType = document.PdfImageType;

                //出力ページの領域
                System.Drawing.Rectangle rcPaint = new  System.Drawing.Rectangle(
                    document.ViewData[page].marginArea.X * zoom / 100,
                    document.ViewData[page].marginArea.Y * zoom / 100,
                    (document.ViewData[page].paperWidth - document.ViewData[page].marginArea.Width) * zoom / 100,
                    (document.ViewData[page].paperHeight - document.ViewData[page].marginArea.Height) * zoom / 100);

                // rcPaint starts at the top-left margin. Its Width and Height are the right and
                // bottom margin edges used as sizes, so the test area reaches past the far
                // margins.
                draw.ViewGraphics = viewGraphics;
                draw.SetDpi(dpiX, dpiY);
                DrawHeaderFooter(document.ViewData[page], rcPaint, now, max);
                // PDF output always includes the report frame, whatever ShowReportFrame says.
                OnDraw(viewGraphics, document.ViewData[page], rcPaint, true);
                // reCalc is set so the next page rebuilds pageCellData and the offsets for its own
                // page rectangle.
                reCalc = true;
                gr.ResetGraphicsState();

                // Reports progress as now out of the total computed by the caller.
                PDFPageSavedEventArgs pdfPageSaved = new PDFPageSavedEventArgs(now, max);
                OnPDFPageSaved(pdfPageSaved);
                // A cancel stops before now is incremented, so the returned number is that of the
                // cancelled page.
                if (pdfPageSaved.Stop)
                {
                    stop = true;
                    break;
                }
                

                nowPage++;
                now++;
                // The writer is flushed every 100 pages, for example after pages 99 and 199 when
                // now reaches 100 and 200.
                if (now % 100 == 0)
                {
                    pdfWriter.Flush();
                }
            }
            // Restores the caller's page selection and zoom, and resets draw's zoom values to this
            // sheet's scale.
            nowPage = sp;
            allPage = sa;
            zoom = saveZoom;
            // マルチページ設定情報（１枚ごとの表示倍率を変えられるように）
            draw.PageZoom = 96.0 * document.ViewData[page].scale / 100.0;
            draw.Zoom = zoom * document.ViewData[page].scale / 100;

            return now;
        }

        /// <summary>
        /// 出力ページが無い場合に白紙ページを1ページ作成する
        /// </summary>
        /// <param name="pdfDocument"></param>
        /// <param name="pdfWriter"></param>
        private void SaveBlankPage(JalvoRia.PDF.Document pdfDocument, JalvoRia.PDF.Writer pdfWriter)
        {
            // The blank page takes the first sheet's original paper size, swapped for orientation
            // 0. Nothing is drawn on it.
            ViewData vd = document.ViewData[0];
            JalvoRia.PDF.Objects.PageObject pageObj = pdfDocument.Pages.CreatePage();
            if (vd.orientation == 0)
            {
                pageObj.PaperSize = new SizeF(vd.paperHeightOrg * 72f / 254f, vd.paperWidthOrg * 72f / 254f);
            }
            else
            {
                pageObj.PaperSize = new SizeF(vd.paperWidthOrg * 72f / 254f, vd.paperHeightOrg * 72f / 254f);
            }
        }

        private int SaveImagePage(int page, int now, int max, ref bool stop)
        {
            // Mirrors SavePage but renders to bitmaps: zoom 100 and the sheet's scale are applied,
            // and the interactive zoom is kept in saveZoom.
            saveZoom = this.zoom;
            zoom = 100;
            draw.PageZoom = 96.0 * document.ViewData[page].scale / 100.0;
            // マルチページ設定情報（１枚ごとの表示倍率を変えられるように）
            draw.Zoom = zoom * document.ViewData[page].scale / 100;

            int sp = nowPage;
            int sa = allPage;
            nowPage = 0;
            allPage = max;
            // Empty or hidden sheets advance nowPage without producing images, exactly as in
            // SavePage.
            for (int ii = 0; ii < document.ViewData[page].pageRectCount; ii++)
            {
                //情報が空の場合は飛ばす
                if ((document.ViewData[page].dataCount == 0 && document.ViewData[page].shapeCount == 0))
                {
                    nowPage++;
                    continue;
                }

                if (!document.ViewData[page].isVisible)
                {
                    nowPage++;
                    continue;
                }

                // With zoom forced to 100, the bitmap is the full paper size in dots. Example:
                // 11225 × 7937 pixels at 4 bytes each is about 356 MB per page.
                Size zoomedPaperSize = new Size(document.ViewData[page].paperWidth * zoom / 100, document.ViewData[page].paperHeight * zoom / 100);

                // Uses 32-bit ARGB with the output dpi as resolution, so the image's physical size
                // matches the paper.
                Bitmap bmp = new Bitmap(zoomedPaperSize.Width, zoomedPaperSize.Height, PixelFormat.Format32bppArgb);
                bmp.SetResolution(dpiX, dpiY);
                Graphics gr = Graphics.FromImage(bmp);
                // A white background, because an empty bitmap is fully transparent.
                gr.Clear(Color.White);

                // Graphics mode makes OLE metafiles draw directly rather than as resized bitmaps.
                ViewGraphics viewGraphics = new ViewGraphics(gr, GraphicsMode.Graphics);

                //出力ページの領域
                System.Drawing.Rectangle rcPaint = new System.Drawing.Rectangle(
                    document.ViewData[page].marginArea.X * zoom / 100,
                    document.ViewData[page].marginArea.Y * zoom / 100,
                    (document.ViewData[page].paperWidth - document.ViewData[page].marginArea.Width) * zoom / 100,
                    (document.ViewData[page].paperHeight - document.ViewData[page].marginArea.Height) * zoom / 100);

                draw.ViewGraphics = viewGraphics;
                draw.SetDpi(dpiX, dpiY);
                DrawHeaderFooter(document.ViewData[page], rcPaint, now, max);
                OnDraw(viewGraphics, document.ViewData[page], rcPaint, true);
                reCalc = true;

                // The bitmap goes to the handler and is not disposed here. Only the Graphics
                // drawing on it is released below.
                ImagePageSavedEventArgs imageSaved = new ImagePageSavedEventArgs(now, max, bmp);
                OnImagePageSaved(imageSaved);
                // The Graphics is disposed after the handler ran, so the handler sees the finished
                // image.
                gr.Dispose();
                if (imageSaved.Stop)
                {
                    stop = true;
                    break;
                }
                nowPage++;
                now++;
                // Yields the thread for a millisecond between pages.
                Thread.Sleep(1);
            }
            // Restores the caller's page selection, page total and zoom, and resets draw's zoom
            // values to this sheet's scale.
            nowPage = sp;
            allPage = sa;
            zoom = saveZoom;
            // マルチページ設定情報（１枚ごとの表示倍率を変えられるように）
            draw.PageZoom = 96.0 * document.ViewData[page].scale / 100.0;
            draw.Zoom = zoom * document.ViewData[page].scale / 100;

            return now;
        }

        #endregion

        /// <summary>
        /// Signatures of the per-page progress events; the args carry the page number, the total
        /// and a Stop flag.
        /// </summary>
        public delegate void ImagePageSavedEventHandler(object sender, ImagePageSavedEventArgs e);
        public delegate void PDFPageSavedEventHandler(object sender, PDFPageSavedEventArgs e);

    }
}
