/*
 * Routes every drawing, clipping and transform call to one of three targets chosen by the
 * GraphicsMode value: a System.Drawing Graphics in Graphics mode, the PDF library's Graphics in
 * Pdf mode, or, in Calc mode, no drawing at all but a measurement. In Calc mode each shape, string
 * or image becomes a set of corner points. These are mapped through the System.Drawing Graphics'
 * current transform, cut to its clip bounds and merged into rcBounds, which Bounds exposes. Calc
 * mode reads transform and clip from the System.Drawing Graphics, so the clip and transform
 * methods send Calc calls there too. They must therefore be applied before the shapes they should
 * affect. A mode value matched by no case is ignored by every drawing method.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using JalvoRia.PDF;
using JalvoRia.PDF.Fonts;
using JalvoRia.PDF.Fonts.CharacterSet;
using JalvoRia.PDF.CMap;
using JalvoRia.PDF.Objects.StreamObject;
using JalvoRia.PDF.Objects;
using System.Runtime.InteropServices;
using JalvoRia.ExcelCreator;
using System.Drawing.Drawing2D;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// 出力先別の描画を行うためのクラスです。
	/// </summary>
	public class ViewGraphics
	{
		#region メンバ変数
		/// <summary>
		/// Target in Graphics mode. In Calc mode it also supplies the transform, the clip and the
		/// text measurements, so it must be set for Calc as well.
		/// </summary>
		private System.Drawing.Graphics viewGraphics;
		/// <summary>
		/// Target in Pdf mode. It is null unless it is given to the four-argument constructor or
		/// assigned through PDFGraphics.
		/// </summary>
		private JalvoRia.PDF.Drawing.Graphics pdfGraphics;
		/// <summary>
		/// Selects the branch that every public method takes. It can be changed at any time through
		/// the GraphicsMode property.
		/// </summary>
		private GraphicsMode graphicsMode;
		/// <summary>
		/// Only the four-argument constructor assigns it. The ImageType setter writes to its
		/// resources only when it is not null.
		/// </summary>
		private JalvoRia.PDF.Document document;
		/// <summary>
		/// Image type written into the PDF document's resources. Every constructor starts it as
		/// Jpeg.
		/// </summary>
		private ImageObject.ImageType imageType;
		/// <summary>
		/// Copied into document.Resources.DisableTransparent by the four-argument constructor.
		/// </summary>
		private bool disableTransParent;
		private Point offset;
		#endregion

        /// <summary>
        /// Graphics(Calc)でDrpPointを使うと部分的に橋欠けが発生するため独自に定義
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        static extern bool TextOut(
  IntPtr hdc, // DC ハンドル
  int nXStart, // 論理 x開始位置
  int nYStart, // 論理 y開始位置
  string lpString, // 文字列
  int cbString // 文字列の文字数
);

        /// <summary>
        /// Win32 SelectObject puts a GDI object into the device context and returns the object it
        /// replaced.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// Win32 SetBkMode sets whether the device context fills the background behind text and
        /// hatches or leaves it transparent, and returns the previous mode.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int SetBkMode(IntPtr hdc, int iBkMode);

        /// <summary>
        /// Win32 DeleteObject releases a GDI object handle such as a pen, brush or font.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr hObject);

		#region Calc用メンバ変数・定数定数
        /// <summary>
        /// Running union of all areas recorded in Calc mode, in coordinates after the transform. It
        /// starts as an all-zero rectangle, which IsEmpty reports as empty, so the first recorded
        /// area replaces it instead of being unioned with the origin. IsEmpty is also true for any
        /// rectangle of zero width or height, so such an area held here is replaced, not merged, by
        /// the next one.
        /// </summary>
        private RectangleF rcBounds = new RectangleF(0, 0, 0, 0);
        /// <summary>
        /// A single character range starting at index 0. MeasureCharacterRanges overwrites its
        /// length on each call so that it covers the whole measured string.
        /// </summary>
        private CharacterRange[] charactorRanges = new CharacterRange[]{ new CharacterRange(0, 1) };
        /// <summary>
        /// MeasureTrailingSpaces makes trailing spaces count toward the measured bounds. This
        /// format also carries the range that is set before each measurement.
        /// </summary>
        private StringFormat stringFormat = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);
        /// <summary>
        /// 2048 * 32 gives a 65536 by 65536 layout box anchored at (0, 0), in which
        /// MeasureCharacterRanges lays out the string.
        /// </summary>
        private RectangleF rcLayout = new RectangleF(0, 0, 2048 * 32, 2048 * 32);
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ViewGraphics()
		{
			// Starts in Graphics mode with neither target set. A target must be assigned through
			// Graphics or PDFGraphics before any drawing call, because the branches use it without
			// a null check.
			graphicsMode = GraphicsMode.Graphics;
			viewGraphics = null;
			pdfGraphics = null;
			imageType = ImageObject.ImageType.Jpeg;
		}
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="g">描画先が伝搬先のGraphicsオブジェクトです。</param>
		/// <param name="graphicsMode">描画先です。</param>
		public ViewGraphics(Graphics g, GraphicsMode graphicsMode)
		{
			// pdfGraphics and document stay null here, so Pdf mode works only after PDFGraphics is
			// assigned.
			this.graphicsMode = graphicsMode;
			viewGraphics = g;
			pdfGraphics = null;
			imageType = ImageObject.ImageType.Jpeg;
		}
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="g">描画先が伝搬先のGraphicsオブジェクトです。</param>
		/// <param name="pg">描画先がPDFのGraphicsオブジェクトです。</param>
		/// <param name="doc">描画先がPDFのDocumentオブジェクトです。</param>
		/// <param name="graphicsMode">描画先です。</param>
		public ViewGraphics(Graphics g, JalvoRia.PDF.Drawing.Graphics pg, JalvoRia.PDF.Document doc, GraphicsMode graphicsMode)
		{
			// doc must not be null, because its Resources are written below. The Jpeg type and the
			// transparency flag are pushed there at once, so the document starts with the same
			// settings as this object.
			this.graphicsMode = graphicsMode;
			viewGraphics = g;
			pdfGraphics = pg;
			document = doc;
            imageType = ImageObject.ImageType.Jpeg;
			document.Resources.ImageType = imageType;
			document.Resources.DisableTransparent = disableTransParent;
		}
		#endregion
		#region 公開プロパティ
		/// <summary>
		/// 取得または設定。描画先です。
		/// </summary>
		public GraphicsMode GraphicsMode
		{
			get
			{
				return graphicsMode;
			}
			set
			{
				// Switching mode changes only how later calls are routed. Bounds keeps whatever
				// Calc mode has already gathered.
				graphicsMode = value;
			}
		}
		/// <summary>
		/// 取得または設定。描画先が伝搬先のGraphicsオブジェクトです。
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return viewGraphics;
			}
			set
			{
				viewGraphics = value;
			}
		}
		/// <summary>
		/// 取得または設定。描画先がPDFのGraphicsオブジェクトです。
		/// </summary>
		public JalvoRia.PDF.Drawing.Graphics PDFGraphics
		{
			get
			{
				return pdfGraphics;
			}
			set
			{
				pdfGraphics = value;
			}
		}
		/// <summary>
		/// 設定。イメージタイプをセットします。
		/// </summary>
		public ImageObject.ImageType ImageType
		{
			set
			{
				// Write-only. The value reaches the PDF document's resources only when a document
				// was passed to the constructor; otherwise it is just stored.
				imageType = value;
				if (document != null)
					document.Resources.ImageType = imageType;
			}
		}

		/// <summary>
		/// 取得または設定。座標の変換マトリクスを設定します。
		/// </summary>
		public System.Drawing.Drawing2D.Matrix Transform
		{
			get
			{
				// Calc reads the System.Drawing transform because that is the matrix
				// CalculateDrawArea maps points with. Pdf returns the System.Drawing Matrix held
				// inside the PDF transform.
				switch (graphicsMode)
				{
					case GraphicsMode.Calc:
					case GraphicsMode.Graphics:
						return viewGraphics.Transform;
					case GraphicsMode.Pdf:
						return pdfGraphics.Transform.TransformMatrix;
					default:
						return viewGraphics.Transform;
				}
			}
			set
			{
				// Pdf wraps the value in the PDF library's Matrix. A mode matched by no case drops
				// the value.
				switch (graphicsMode)
				{
					case GraphicsMode.Calc:
					case GraphicsMode.Graphics:
						viewGraphics.Transform = value;
						break;
					case GraphicsMode.Pdf:
						pdfGraphics.Transform = new JalvoRia.PDF.Drawing.Matrix(value);
						break;
				}
			}
		}
        /// <summary>
        /// 取得。描画範囲
        /// </summary>
        public RectangleF Bounds
        {
            // Union of every area recorded in Calc mode. It is (0, 0, 0, 0) until the first shape
            // that falls inside the clip is recorded.
            get { return rcBounds; }
        }
		#endregion

		#region 公開操作メソッド
		/// <summary>
		/// 矩形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="rect">矩形です。</param>
		public void FillRectangle(Brush brush, Rectangle rect)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
                    // Right and Bottom give the far corner, so a rect of (10, 20, 30, 40) records
                    // corners (10, 20) and (40, 60) before the transform.
                    CalculateDrawArea(GetRectPoints(rect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillRectangle(brush, rect);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillRectangle(brush, rect);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 矩形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="rect">矩形です。</param>
		public void FillRectangle(Brush brush, RectangleF rect)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
                    CalculateDrawArea(GetRectPoints(rect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillRectangle(brush, rect);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillRectangle(brush, rect);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 矩形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="width">幅です。</param>
		/// <param name="height">高さです。</param>
		public void FillRectangle(Brush brush, int x, int y, int width, int height)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
                    // Width and height are added to reach the opposite corner; for example x = 5
                    // and width = 10 give an end X of 15.
                    CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillRectangle(brush, x, y, width, height);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillRectangle(brush, x, y, width, height);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 矩形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="width">幅です。</param>
		/// <param name="height">高さです。</param>
		public void FillRectangle(Brush brush, float x, float y, float width, float height)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillRectangle(brush, x, y, width, height);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillRectangle(brush, x, y, width, height);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 多角形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pt">位置の情報です。</param>
		public void FillPolygon(Brush brush, Point[] pt)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// The polygon's own vertices are mapped, so the recorded area is the box
					// around all the vertices after the transform.
					CalculateDrawArea(pt);
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillPolygon(brush, pt);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillPolygon(brush, pt);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 多角形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pt">位置の情報です。</param>
		public void FillPolygon(Brush brush, PointF[] pt)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(pt);
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillPolygon(brush, pt);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillPolygon(brush, pt);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 多角形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pt">位置の情報です。</param>
		/// <param name="fillMode">塗りつぶしモードです。</param>
		public void FillPolygon(Brush brush, Point[] pt, FillMode fillMode)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(pt);
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillPolygon(brush, pt, fillMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillPolygon(brush, pt, fillMode);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 多角形を塗りつぶします。
		/// </summary>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pt">位置の情報です。</param>
		/// <param name="fillMode">塗りつぶしモードです。</param>
		public void FillPolygon(Brush brush, PointF[] pt, FillMode fillMode)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(pt);
					break;
				case GraphicsMode.Graphics:
					viewGraphics.FillPolygon(brush, pt, fillMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.FillPolygon(brush, pt, fillMode);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// ラインを描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="pt1">位置１です。</param>
		/// <param name="pt2">位置２です。</param>
		public void DrawLine(Pen pen, Point pt1, Point pt2)
		{
			// A zero-length line is turned into a 1 by 1 fill in the pen's color and sent through
			// FillRectangle. In Calc mode the point (5, 7) then records corners (5, 7) to (6, 8).
			if (pt1.X == pt2.X && pt1.Y == pt2.Y)
			{
				using (SolidBrush brush = new SolidBrush(pen.Color))
					FillRectangle(brush, new Rectangle(pt1.X, pt1.Y, 1, 1));
				return;
			}
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// In Calc mode the two endpoints act as opposite corners, so a line from (0,
					// 0) to (10, 0) records a box of zero height.
					CalculateDrawArea(GetRectPoints(pt1.X, pt1.Y, pt2.X, pt2.Y));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawLine(pen, pt1, pt2);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawLine(pen, pt1, pt2);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// ラインを描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="pt1">位置１です。</param>
		/// <param name="pt2">位置２です。</param>
		public void DrawLine(Pen pen, PointF pt1, PointF pt2)
		{
			if (pt1.X == pt2.X && pt1.Y == pt2.Y)
			{
				using (SolidBrush brush = new SolidBrush(pen.Color))
					FillRectangle(brush, new RectangleF(pt1.X, pt1.Y, 1, 1));
				return;
			}
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(GetRectPoints(pt1.X, pt1.Y, pt2.X, pt2.Y));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawLine(pen, pt1, pt2);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawLine(pen, pt1, pt2);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// ラインを描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="width">横幅です。</param>
		/// <param name="height">高さです。</param>
		public void DrawLine(Pen pen, int x, int y, int width, int height)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// The last two arguments are the second endpoint, as in Graphics.DrawLine(pen,
					// x1, y1, x2, y2). They are therefore passed to GetRectPoints as end
					// coordinates and not added to x and y, unlike in DrawRectangle.
					CalculateDrawArea(GetRectPoints(x, y, width, height));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawLine(pen, x, y, width, height);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawLine(pen, x, y, width, height);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// ラインを描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="width">横幅です。</param>
		/// <param name="height">高さです。</param>
		public void DrawLine(Pen pen, float x, float y, float width, float height)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(GetRectPoints(x, y, width, height));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawLine(pen, x, y, width, height);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawLine(pen, x, y, width, height);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 矩形を描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="rect">矩形です。</param>
		public void DrawRectangle(Pen pen, Rectangle rect)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(GetRectPoints(rect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawRectangle(pen, rect);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawRectangle(pen, rect);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 矩形を描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="width">幅です。</param>
		/// <param name="height">高さです。</param>
		public void DrawRectangle(Pen pen, int x, int y, int width, int height)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// Here width and height are sizes, so they are added to x and y to get the far
					// corner. The pen's width is not added, so the area covers only the
					// rectangle's geometry.
					CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawRectangle(pen, x, y, width, height);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawRectangle(pen, x, y, width, height);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 矩形を描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="width">幅です。</param>
		/// <param name="height">高さです。</param>
		public void DrawRectangle(Pen pen, float x, float y, float width, float height)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(GetRectPoints(x, y, x + width, y + height));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawRectangle(pen, x, y, width, height);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawRectangle(pen, x, y, width, height);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 多角形を描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="pt">位置の情報です。</param>
		public void DrawPolygon(Pen pen, Point[] pt)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(pt);
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawPolygon(pen, pt);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawPolygon(pen, pt);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 多角形を描画します。
		/// </summary>
		/// <param name="pen">ペンです。</param>
		/// <param name="pt">位置の情報です。</param>
		public void DrawPolygon(Pen pen, PointF[] pt)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					CalculateDrawArea(pt);
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawPolygon(pen, pt);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawPolygon(pen, pt);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 文字列を描画します。
		/// </summary>
		/// <param name="s">文字列です。</param>
		/// <param name="font">フォントです。</param>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pt">位置の情報です。</param>
		public void DrawString(string s, Font font, Brush brush, PointF pt)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// The text is measured at the origin with a default format and then shifted by
					// pt. This gives the box the string occupies with its top-left corner at pt.
					RectangleF textRect = GetTextArea(s, font, null);
					textRect.X += pt.X;
					textRect.Y += pt.Y;
					CalculateDrawArea(GetRectPoints(textRect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawString(s, font, brush, pt);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawString(s, font, brush, pt);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 文字列を描画します。
		/// </summary>
		/// <param name="s">文字列です。</param>
		/// <param name="font">フォントです。</param>
		/// <param name="brush">ブラシです。</param>
		/// <param name="rect">矩形の情報です。</param>
		public void DrawString(string s, Font font, Brush brush, RectangleF rect)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// After shifting the box to the layout rectangle's corner, it is cut to that
					// rectangle. Text lying fully outside the rectangle records nothing.
					RectangleF textRect = GetTextArea(s, font, null);
					textRect.X += rect.X;
					textRect.Y += rect.Y;
					if (!textRect.IntersectsWith(rect))
						return;
					textRect.Intersect(rect);
					CalculateDrawArea(GetRectPoints(textRect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawString(s, font, brush, rect);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawString(s, font, brush, rect);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 文字列を描画します。
		/// </summary>
		/// <param name="s">文字列です。</param>
		/// <param name="font">フォントです。</param>
		/// <param name="brush">ブラシです。</param>
		/// <param name="pt">位置の情報です。</param>
		/// <param name="format">書式の情報です。</param>
		public void DrawString(string s, Font font, Brush brush, PointF pt, System.Drawing.StringFormat format)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// A Far-aligned format makes GetTextArea return a negative width. The corners
					// then run leftward from pt, and GetDrawArea's min/max turns them into a box
					// ending at pt; for example, width 30 at x = 50 covers 20 to 50.
					RectangleF textRect = GetTextArea(s, font, format);
					textRect.X += pt.X;
					textRect.Y += pt.Y;
					CalculateDrawArea(GetRectPoints(textRect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawString(s, font, brush, pt, format);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawString(s, font, brush, pt, format);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 文字列を描画します。
		/// </summary>
		/// <param name="s">文字列です。</param>
		/// <param name="font">フォントです。</param>
		/// <param name="brush">ブラシです。</param>
		/// <param name="rect">矩形の情報です。</param>
		/// <param name="format">書式の情報です。</param>
		public void DrawString(string s, Font font, Brush brush, RectangleF rect, StringFormat format)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					RectangleF textRect = GetTextArea(s, font, format);
					// 右揃えの文字列は矩形の右端から左へ描かれる
					if (textRect.Width < 0)
					{
						// The negative width is made positive and the box is placed against the
						// right edge of rect. A rect width of 100 and a text width of 30 give X =
						// 70, before rect.X is added.
						textRect.Width = -textRect.Width;
						textRect.X = rect.Width - textRect.Width;
					}
					textRect.X += rect.X;
					textRect.Y += rect.Y;
					if (!textRect.IntersectsWith(rect))
						return;
					textRect.Intersect(rect);
					CalculateDrawArea(GetRectPoints(textRect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawString(s, font, brush, rect, format);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawString(s, font, brush, rect, format);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 文字列を描画します。
		/// </summary>
		/// <param name="s">文字列です。</param>
		/// <param name="font">フォントです。</param>
		/// <param name="brush">ブラシです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		public void DrawString(string s, Font font, Brush brush, float x, float y)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// As in the PointF overload, the text is measured at the origin and then moved
					// to (x, y).
					RectangleF textRect = GetTextArea(s, font, null);
					textRect.X += x;
					textRect.Y += y;
					CalculateDrawArea(GetRectPoints(textRect));
					break;
				case GraphicsMode.Graphics:
					viewGraphics.DrawString(s, font, brush, x, y);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawString(s, font, brush, x, y);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 文字列を描画します。
		/// </summary>
		/// <param name="s">文字列です。</param>
		/// <param name="font">フォントです。</param>
		/// <param name="brush">ブラシです。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		/// <param name="format">書式の情報です。</param>
		public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Graphics:
					viewGraphics.DrawString(s, font, brush, x, y, format);
					break;
				case GraphicsMode.Calc:
					// The negative-width rule for Far alignment works here as in the PointF
					// overload with format: the box ends at x.
					RectangleF textRect = GetTextArea(s, font, format);
					textRect.X += x;
					textRect.Y += y;
					CalculateDrawArea(GetRectPoints(textRect));
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.DrawString(s, font, brush, x, y, format);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 画像を描画します。
		/// </summary>
		/// <param name="imageData">画像データです。</param>
		/// <param name="iType">イメージタイプの情報です。</param>
		/// <param name="x">位置Ｘです。</param>
		/// <param name="y">位置Ｙです。</param>
		public void DrawImage(byte[] imageData, Type iType, int x, int y)
		{
			// Wraps the coordinates in a Point and calls the point overload, so the same decoding
			// and Calc rules apply.
			this.DrawImage(imageData, iType, new Point(x, y));
		}
		/// <summary>
		/// 画像を描画します。
		/// </summary>
		/// <param name="imageData">画像データです。</param>
		/// <param name="iType">イメージタイプの情報です。</param>
		/// <param name="rectangle">矩形の情報です。</param>
		public void DrawImage(byte[] imageData, Type iType, Rectangle rectangle)
		{
			ImageBinary imageBin = null;
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// Calc mode uses the given rectangle without decoding the image, because the
					// drawn size is set by that rectangle.
					CalculateDrawArea(GetRectPoints(rectangle));
					break;
				case GraphicsMode.Graphics:
					// The image is decoded, drawn and closed at once. The Pdf branch instead hands
					// the ImageBinary itself to the PDF graphics and does not close it here.
					imageBin = new ImageBinary(imageData, iType);
					viewGraphics.DrawImage(imageBin.ReadImage(), rectangle);
					imageBin.CloseImage();
					break;
				case GraphicsMode.Pdf:
					imageBin = new ImageBinary(imageData, iType);
					pdfGraphics.DrawImage(imageBin, rectangle);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 画像を描画します。
		/// </summary>
		/// <param name="imageData">画像データです。</param>
		/// <param name="iType">イメージタイプの情報です。</param>
		/// <param name="point">位置の情報です。</param>
		public void DrawImage(byte[] imageData, Type iType, Point point)
		{
			ImageBinary imageBin = null;
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					// With no target size, the image must be decoded to learn its pixel width and
					// height. A 40 by 20 image at (10, 5) records corners (10, 5) to (50, 25).
					imageBin = new ImageBinary(imageData, iType);
					Image tempImg = imageBin.ReadImage();
					CalculateDrawArea(GetRectPoints(point.X, point.Y,
						point.X + tempImg.Width, point.Y + tempImg.Height));
					tempImg = null;
					imageBin.CloseImage();
					break;
				case GraphicsMode.Graphics:
					imageBin = new ImageBinary(imageData, iType);
					viewGraphics.DrawImage(imageBin.ReadImage(), point);
					imageBin.CloseImage();
					break;
				case GraphicsMode.Pdf:
					imageBin = new ImageBinary(imageData, iType);
					pdfGraphics.DrawImage(imageBin, point);
					break;
				default:
					break;
			}
		}
        /// <summary>
        /// 画像変換
        /// </summary>
        public static byte[] ResizeEmfToBmpBinary(byte[] imageBinary, int width, int height)
        {
            // Decodes the bytes with Bitmap, scales the result to width by height pixels and
            // returns it as PNG bytes. It uses no instance state and does not depend on the mode.
            MemoryStream memStream = new MemoryStream(imageBinary);
            Bitmap bitmap = new Bitmap(memStream); //Bitmapに読みこむ。

            // This Bitmap constructor draws the source stretched to exactly these dimensions,
            // without keeping its aspect ratio.
            Bitmap resized = new Bitmap(bitmap, width, height);

            MemoryStream pngStream = new MemoryStream();

            resized.Save(pngStream, ImageFormat.Png); //PNGにして出力。

            byte[] ret = pngStream.ToArray();

            pngStream.Close();
            pngStream.Dispose();
            resized.Dispose();
            bitmap.Dispose();
            // The source stream is closed only after the Bitmap read from it has been disposed,
            // because GDI+ needs a Bitmap's source stream to stay open for the Bitmap's lifetime.
            memStream.Close();
            memStream.Dispose();

            return ret;
        }
		/// <summary>
		/// テキスト幅
		/// </summary>
		public float GetTextSize(string text, Font font)
		{
			// Only Pdf mode measures. Calc, Graphics and unmatched modes return 0, so callers get
			// a real width only when writing a PDF.
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
					return 0;
				case GraphicsMode.Graphics:
					return 0;
				case GraphicsMode.Pdf:
					return pdfGraphics.GetTextSize(text, font);
				default:
					return 0;
			}
		}
		#endregion
		#region クリップ
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="path">パスです。</param>
		public void SetClip(GraphicsPath path)
		{
			switch (graphicsMode)
			{
				// Calc mode also clips the System.Drawing Graphics, because CalculateDrawArea cuts
				// each area to its ClipBounds. Without this, Calc bounds would ignore the clip.
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(path);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(path);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="rect">矩形です。</param>
		public void SetClip(Rectangle rect)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(rect);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(rect);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="rect">矩形です。</param>
		public void SetClip(RectangleF rect)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(rect);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(rect);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="region">領域です。</param>
		/// <param name="combineMode">結合モードです。</param>
		public void SetClip(Region region, CombineMode combineMode)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(region, combineMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(region, combineMode);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="path">パスです。</param>
		/// <param name="combineMode">結合モードです。</param>
		public void SetClip(GraphicsPath path, CombineMode combineMode)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(path, combineMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(path, combineMode);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="rect">矩形です。</param>
		/// <param name="combineMode">結合モードです。</param>
		public void SetClip(Rectangle rect, CombineMode combineMode)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(rect, combineMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(rect, combineMode);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を設定します。
		/// </summary>
		/// <param name="rect">矩形です。</param>
		/// <param name="combineMode">結合モードです。</param>
		public void SetClip(RectangleF rect, CombineMode combineMode)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(rect, combineMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.SetClip(rect, combineMode);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// クリップ領域を元に戻します。
		/// </summary>
		/// <param name="region">戻す領域です。</param>
		/// <param name="combineMode">結合モードです。</param>
		public void ResetClip(Region region, CombineMode combineMode)
		{
			switch (graphicsMode)
			{
				// Graphics and Calc restore the clip by setting the given region with combineMode.
				// The Pdf branch ignores both arguments and calls ResetClip.
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.SetClip(region, combineMode);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.ResetClip();
					break;
				default:
					break;
			}
		}
		#endregion
		#region 座標変換
		/// <summary>
		/// 変換マトリクスを乗算します。
		/// </summary>
		/// <param name="matrix">マトリクスです。</param>
		public void MultiplyTransform(System.Drawing.Drawing2D.Matrix matrix)
		{
			switch (graphicsMode)
			{
				// Calc changes the System.Drawing transform, which CalculateDrawArea reads on
				// every call. Only areas recorded after this call are affected.
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.MultiplyTransform(matrix);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.MultiplyTransform(matrix);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 変換マトリクスを乗算します。
		/// </summary>
		/// <param name="matrix">マトリクスです。</param>
		/// <param name="order">適用順です。</param>
		public void MultiplyTransform(System.Drawing.Drawing2D.Matrix matrix, MatrixOrder order)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					// order picks whether the matrix is prepended or appended to the current
					// transform, which changes where later Calc areas land.
					viewGraphics.MultiplyTransform(matrix, order);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.MultiplyTransform(matrix, order);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 回転を適用します。
		/// </summary>
		/// <param name="angle">角度です。</param>
		public void RotateTransform(float angle)
		{
			switch (graphicsMode)
			{
				// Under a rotation, a rectangle recorded afterward in Calc mode contributes the
				// axis-aligned box around its four rotated corners.
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.RotateTransform(angle);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.RotateTransform(angle);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 回転を適用します。
		/// </summary>
		/// <param name="angle">角度です。</param>
		/// <param name="order">適用順です。</param>
		public void RotateTransform(float angle, MatrixOrder order)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.RotateTransform(angle, order);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.RotateTransform(angle, order);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 拡大縮小を適用します。
		/// </summary>
		/// <param name="sx">倍率Ｘです。</param>
		/// <param name="sy">倍率Ｙです。</param>
		public void ScaleTransform(float sx, float sy)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					// Scaling by (2, 2) doubles the coordinates of the points recorded afterward,
					// because CalculateDrawArea multiplies each point by the new matrix elements.
					viewGraphics.ScaleTransform(sx, sy);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.ScaleTransform(sx, sy);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 拡大縮小を適用します。
		/// </summary>
		/// <param name="sx">倍率Ｘです。</param>
		/// <param name="sy">倍率Ｙです。</param>
		/// <param name="order">適用順です。</param>
		public void ScaleTransform(float sx, float sy, MatrixOrder order)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.ScaleTransform(sx, sy, order);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.ScaleTransform(sx, sy, order);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 平行移動を適用します。
		/// </summary>
		/// <param name="dx">移動量Ｘです。</param>
		/// <param name="dy">移動量Ｙです。</param>
		public void TranslateTransform(float dx, float dy)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.TranslateTransform(dx, dy);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.TranslateTransform(dx, dy);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 平行移動を適用します。
		/// </summary>
		/// <param name="dx">移動量Ｘです。</param>
		/// <param name="dy">移動量Ｙです。</param>
		/// <param name="order">適用順です。</param>
		public void TranslateTransform(float dx, float dy, MatrixOrder order)
		{
			switch (graphicsMode)
			{
				case GraphicsMode.Calc:
				case GraphicsMode.Graphics:
					viewGraphics.TranslateTransform(dx, dy, order);
					break;
				case GraphicsMode.Pdf:
					pdfGraphics.TranslateTransform(dx, dy, order);
					break;
				default:
					break;
			}
		}
		#endregion
		#region 座標訳
        /// <summary>
        /// GraphicsMode.Calcで文字幅データを取得する
        /// </summary>
        public RectangleF MeasureCharacterRanges(string value, Font font)
        {
            // Wraps the string in UVSString so that both overloads share the character replacement
            // below.
            return MeasureCharacterRanges(new UVSString(value), font);
        }

        /// <summary>
        /// Measures the whole string with the System.Drawing Graphics whatever the mode, so
        /// viewGraphics must be set even in Pdf mode. This method does not change rcBounds.
        /// </summary>
        public RectangleF MeasureCharacterRanges(UVSString value, Font font)
        {
            //// UVS文字列を置き換える
            StringBuilder sb = new StringBuilder();
            foreach (uint c in value)
            {
                // Each element is replaced by the first code point that GetCodeWithUVS returns for
                // it, so the measured string holds only those first code points.
                uint[] codePoints = UVSString.GetCodeWithUVS(c);
                sb.Append(UVSString.ConvertFromUtf32(codePoints[0]));
            }

            string useCharactor = sb.ToString();
            // The range length is taken from the replaced string, whose length can differ from the
            // input's, so the single range spans every measured character.
            charactorRanges[0].Length = useCharactor.Length;
            stringFormat.SetMeasurableCharacterRanges(charactorRanges);

            Region[] regions = viewGraphics.MeasureCharacterRanges(useCharactor, font, rcLayout, stringFormat);
            // With a single range, regions holds one Region. Its bounds are read before every
            // Region is disposed.
            RectangleF retRect = regions[0].GetBounds(viewGraphics);

            foreach (Region region in regions)
                region.Dispose();

            return retRect;
        }
		/// <summary>
		/// 描画範囲の算出を行います。
		/// </summary>
		/// <param name="points">描画先のポイントです。</param>
		private void CalculateDrawArea(Point[] points)
		{
            // A null array is ignored; otherwise the points are widened to PointF and handled by
            // the float overload.
            if (points == null)
            {
                return;
            }
            else
            {
                PointF[] pTemp = new PointF[points.Length];
                for (int i = 0; i < points.Length; i++)
                    pTemp[i] = new PointF(points[i].X, points[i].Y);
                this.CalculateDrawArea(pTemp);
            }
		}
		/// <summary>
		/// 描画範囲の算出を行います。
		/// </summary>
		/// <param name="points">描画先のポイントです。</param>
		private void CalculateDrawArea(PointF[] points)
		{
            if (points == null)
                return;

            // Graphics.Transform returns a new Matrix, so its six Elements are copied out and the
            // Matrix is disposed at once.
            Matrix transform = viewGraphics.Transform;
            float[] matrix = transform.Elements;
            transform.Dispose();
            RectangleF clipBounds = viewGraphics.ClipBounds;

            // Each point is mapped through the transform, and the axis-aligned box of the results
            // is taken. With elements [2, 0, 0, 2, 10, 0], the corners (0, 0) and (5, 5) map to
            // (10, 0) and (20, 10), a 10 by 10 box at (10, 0).
            PointF[] pagePoints = ConvertPagePoints(points, matrix);
            RectangleF drawArea = GetDrawArea(pagePoints);
            // An area outside the clip bounds adds nothing. An empty points array also stops here:
            // GetDrawArea then gives a width of negative infinity, which IntersectsWith rejects.
            if (!drawArea.IntersectsWith(clipBounds))
                return;

            // Only the part inside the clip is merged into rcBounds.
            drawArea.Intersect(clipBounds);
                if (rcBounds.IsEmpty)
                    rcBounds = drawArea;
                else
                    rcBounds = RectangleF.Union(rcBounds, drawArea);
		}
		/// <summary>
		/// 矩形からポイントの情報を取得します。
		/// </summary>
		/// <param name="rect">矩形の情報です。</param>
		/// <returns>矩形のポイントの情報を返します。</returns>
        private PointF[] GetRectPoints(System.Drawing.Rectangle rect)
		{
			// Right and Bottom are X + Width and Y + Height, so the overload below receives end
			// coordinates, not sizes.
			return GetRectPoints(rect.X, rect.Y, rect.Right, rect.Bottom);
		}
        /// <summary>
        /// 矩形からポイントの情報を取得します。
        /// </summary>
        /// <param name="rect">矩形の情報です。</param>
        /// <returns>矩形のポイントの情報を返します。</returns>
        private PointF[] GetRectPoints(System.Drawing.RectangleF rect)
        {
            return GetRectPoints(rect.X, rect.Y, rect.Right, rect.Bottom);
        }
		/// <summary>
		/// 矩形からポイントの情報を取得します。
		/// </summary>
		/// <param name="sx">開始位置Ｘです。</param>
		/// <param name="sy">開始位置Ｙです。</param>
		/// <param name="ex">終了位置Ｘです。</param>
		/// <param name="ey">終了位置Ｙです。</param>
		/// <returns>矩形のポイントの情報を返します。</returns>
        private PointF[] GetRectPoints(float sx, float sy, float ex, float ey)
		{
            // Corners run top-left, top-right, bottom-right, bottom-left. If ex or ey is smaller
            // than sx or sy, the corners just swap roles, because GetDrawArea takes minimum and
            // maximum.
            return new PointF[]{
				new PointF(sx, sy),
				new PointF(ex, sy),
				new PointF(ex, ey),
				new PointF(sx, ey)};
		}
		private PointF[] ConvertPagePoints(PointF[] worldPoints, float[] affine)
		{
            // The output array has the input's length and order.
            PointF[] pagePoints = new PointF[worldPoints.Length];
            for (int index = 0; index < pagePoints.Length; index++)
                pagePoints[index] = ConvertPagePoint(worldPoints[index].X,
                    worldPoints[index].Y, affine);
            return pagePoints;
		}
		/// <summary>
		/// 変換を適用
		/// </summary>
		private PointF ConvertPagePoint(float wx, float wy, float[] affine)
		{
			// affine is in Matrix.Elements order m11, m12, m21, m22, dx, dy, so x' = x*m11 + y*m21
			// + dx and y' = x*m12 + y*m22 + dy. The point (3, 4) with [2, 0, 0, 2, 10, 0] becomes
			// (16, 8).
			return new PointF(wx * affine[0] + wy * affine[2] + 1.0f * affine[4],
				wx * affine[1] + wy * affine[3] + 1.0f * affine[5]);
		}
		/// <summary>
		/// 概念描画エリアを求める
		/// </summary>
		private RectangleF GetDrawArea(PointF[] pagePoints)
		{
			// The extremes start at the opposite limits, so the first point sets all four.
			float sx = float.MaxValue;
			float sy = float.MaxValue;
			float ex = float.MinValue;
			float ey = float.MinValue;
			foreach (PointF pt in pagePoints)
			{
				if (sx > pt.X) sx = pt.X;
				if (sy > pt.Y) sy = pt.Y;
				if (ex < pt.X) ex = pt.X;
				if (ey < pt.Y) ey = pt.Y;
			}
			// Points (20, 10) and (10, 0) give the box (10, 0, 10, 10), whatever order they arrive
			// in.
			return new RectangleF(sx, sy, ex - sx, ey - sy);
		}
		/// <summary>
		/// 文字列の矩形を求める。注*次元計算
		/// </summary>
        private RectangleF GetTextArea(string s, Font font, StringFormat format)
        {
            // フォーマットの部分
            StringFormat sf = null;
            // A null format gets a new default StringFormat. A given format is cloned, so the
            // caller's object is neither changed nor disposed by the Dispose below.
            if (format == null)
            {
                sf = new StringFormat();
            }
            else
            {
                sf = (StringFormat)format.Clone();
            }
			
			// Transform and clip are saved and then reset, so the string is measured with no
			// transform or clip in effect; both are put back before returning.
			Matrix affine = viewGraphics.Transform;
			Region clip = viewGraphics.Clip;
			viewGraphics.ResetTransform();
			viewGraphics.ResetClip();

            // UVS文字列の場合は、置き換える
            UVSString uvsString = new UVSString(s);
            // Only strings that hold such sequences are rebuilt, using the same first-code-point
            // replacement as MeasureCharacterRanges.
            if (uvsString.IsContainedUVS())
            {
                StringBuilder sb = new StringBuilder();
                foreach (uint c in uvsString)
                {
                    uint[] codePoints = UVSString.GetCodeWithUVS(c);
                    sb.Append(UVSString.ConvertFromUtf32(codePoints[0]));
                }
                s = sb.ToString();
            }
            
            // 0x10000 is the maximum layout width passed to MeasureString, so text wraps only
            // beyond 65536 units.
            SizeF size = viewGraphics.MeasureString(s, font, 0x10000, sf);
			RectangleF rect = new RectangleF(0, 0, size.Width, size.Height);
			// A Far alignment is reported to callers as a negative width. The DrawString overloads
			// with a format turn it into a right-aligned position.
			if (sf.Alignment == StringAlignment.Far)
				rect.Width = -rect.Width;
			// The saved transform and clip are restored before the Matrix, Region and cloned
			// format are disposed. The returned box always starts at (0, 0).
			viewGraphics.Transform = affine;
			viewGraphics.Clip = clip;
			affine.Dispose();
			clip.Dispose();
			sf.Dispose();
			sf = null;
			return rect;
		}
        
		#endregion		
	}
}
