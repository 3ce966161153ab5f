// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using JalvoRia.PDF.CMap;
using JalvoRia.PDF.Fonts;
using JalvoRia.PDF.Fonts.CharacterSet;
using JalvoRia.PDF.Objects;
using JalvoRia.PDF.Objects.StreamObject;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SDMatrix = System.Drawing.Drawing2D.Matrix;

namespace JalvoRia.PDF.Drawing
{
	/// <summary>
	/// Draws on a PDF page with System.Drawing brushes, pens, fonts and coordinates, through PDFsharp.
	/// Coordinates are in <see cref="PageUnit"/> (pixels are 1/<see cref="Dpi"/> inch), turned into
	/// points by a scale under the world transform, as System.Drawing's page transform does.
	/// Brushes other than solid ones are drawn as bitmaps at <see cref="PatternDpi"/>, clipped to the shape.
	/// </summary>
	public class Graphics
	{
		private readonly PageObject page;
		private XGraphics gfx;
		private XGraphicsState baseState;
		private bool dirty = true;
		private short dpi = 96;
		private GraphicsUnit pageUnit = GraphicsUnit.Pixel;
		private SDMatrix world = new SDMatrix();
		private readonly List<GraphicsPath> clips = new List<GraphicsPath>();
		private readonly Dictionary<string, XFont> fonts = new Dictionary<string, XFont>();

		internal Graphics(PageObject page)
		{
			this.page = page;
			PatternDpi = 96;
			FontResolver.Register();
		}

		#region Settings
		/// <summary>Dots per inch of the pixel unit (96 if not set).</summary>
		public short Dpi
		{
			get { return dpi; }
			set { dpi = value; dirty = true; }
		}

		/// <summary>Dots per inch at which pattern, texture and gradient brushes are drawn (96 if 0).</summary>
		public short PatternDpi { get; set; }

		/// <summary>The unit of the coordinates (Pixel, Point, Inch, Document, Millimeter).</summary>
		public GraphicsUnit PageUnit
		{
			get { return pageUnit; }
			set { pageUnit = value; dirty = true; }
		}

		/// <summary>True to draw a backslash as a yen sign.</summary>
		public bool IsReplaceYenSign { get; set; }

		/// <summary>True to draw bold and italic by simulation from the regular face of a font.</summary>
		public bool IsRegacyFontStyle { get; set; }

		/// <summary>The world transform (a copy).</summary>
		public Matrix Transform
		{
			get { return new Matrix(world); }
			set { world = value == null ? new SDMatrix() : value.TransformMatrix; dirty = true; }
		}
		#endregion

		#region State
		// Units of a GraphicsUnit in one inch; a pixel is 1/Dpi inch.
		private double UnitsPerInch(GraphicsUnit unit)
		{
			switch (unit)
			{
				case GraphicsUnit.Point: return 72;
				case GraphicsUnit.Inch: return 1;
				case GraphicsUnit.Document: return 300;
				case GraphicsUnit.Millimeter: return 25.4;
				default: return dpi > 0 ? dpi : 96;
			}
		}

		// The PDFsharp graphics with the page scale, the clip and the world transform applied.
		private XGraphics Prepare()
		{
			if (gfx == null)
			{
				gfx = XGraphics.FromPdfPage(page.page);
				baseState = null;
				dirty = true;
			}
			if (dirty)
			{
				if (baseState != null)
					gfx.Restore(baseState);
				baseState = gfx.Save();
				gfx.ScaleTransform(72.0 / UnitsPerInch(pageUnit));
				foreach (GraphicsPath clip in clips)
					gfx.IntersectClip(ToXPath(clip));
				float[] e = world.Elements;
				gfx.MultiplyTransform(new XMatrix(e[0], e[1], e[2], e[3], e[4], e[5]));
				dirty = false;
			}
			return gfx;
		}

		/// <summary>Resets the transform and the clip.</summary>
		public void ResetGraphicsState()
		{
			world.Reset();
			clips.Clear();
			dirty = true;
		}

		internal void Close()
		{
			if (gfx != null)
				gfx.Dispose();
			gfx = null;
		}
		#endregion

		#region Transform
		/// <summary>Multiplies the world transform by a matrix, applied first.</summary>
		public void MultiplyTransform(SDMatrix matrix) { MultiplyTransform(matrix, MatrixOrder.Prepend); }
		/// <summary>Multiplies the world transform by a matrix in the given order.</summary>
		public void MultiplyTransform(SDMatrix matrix, MatrixOrder order) { world.Multiply(matrix, order); dirty = true; }
		/// <summary>Rotates the world transform (degrees, clockwise), applied first.</summary>
		public void RotateTransform(float angle) { RotateTransform(angle, MatrixOrder.Prepend); }
		/// <summary>Rotates the world transform in the given order.</summary>
		public void RotateTransform(float angle, MatrixOrder order) { world.Rotate(angle, order); dirty = true; }
		/// <summary>Scales the world transform, applied first.</summary>
		public void ScaleTransform(float sx, float sy) { ScaleTransform(sx, sy, MatrixOrder.Prepend); }
		/// <summary>Scales the world transform in the given order.</summary>
		public void ScaleTransform(float sx, float sy, MatrixOrder order) { world.Scale(sx, sy, order); dirty = true; }
		/// <summary>Translates the world transform, applied first.</summary>
		public void TranslateTransform(float dx, float dy) { TranslateTransform(dx, dy, MatrixOrder.Prepend); }
		/// <summary>Translates the world transform in the given order.</summary>
		public void TranslateTransform(float dx, float dy, MatrixOrder order) { world.Translate(dx, dy, order); dirty = true; }
		#endregion

		#region Clip
		/// <summary>Replaces the clip by a path.</summary>
		public void SetClip(GraphicsPath path) { SetClip(path, CombineMode.Replace); }
		/// <summary>Replaces the clip by a rectangle.</summary>
		public void SetClip(Rectangle rect) { SetClip(RectPath(rect), CombineMode.Replace); }
		/// <summary>Replaces the clip by a rectangle.</summary>
		public void SetClip(RectangleF rect) { SetClip(RectPath(rect), CombineMode.Replace); }
		/// <summary>Combines the clip with a rectangle.</summary>
		public void SetClip(Rectangle rect, CombineMode combineMode) { SetClip(RectPath(rect), combineMode); }
		/// <summary>Combines the clip with a rectangle.</summary>
		public void SetClip(RectangleF rect, CombineMode combineMode) { SetClip(RectPath(rect), combineMode); }

		/// <summary>Combines the clip with a path (in world coordinates).</summary>
		public void SetClip(GraphicsPath path, CombineMode combineMode)
		{
			GraphicsPath p = (GraphicsPath)path.Clone();
			p.Transform(world);
			CombineClip(p, combineMode);
		}

		/// <summary>Combines the clip with a region (in world coordinates).</summary>
		public void SetClip(Region region, CombineMode combineMode)
		{
			CombineClip(RegionPath(region, world), combineMode);
		}

		/// <summary>Removes the clip.</summary>
		public void ResetClip()
		{
			clips.Clear();
			dirty = true;
		}

		// The clip is kept in page units as paths to intersect; PDF clips only by intersection,
		// so union, xor, exclude and complement go through a System.Drawing region.
		private void CombineClip(GraphicsPath path, CombineMode mode)
		{
			if (mode == CombineMode.Replace)
				clips.Clear();
			if (mode != CombineMode.Replace && mode != CombineMode.Intersect)
			{
				using (Region r = new Region())
				{
					foreach (GraphicsPath clip in clips)
						r.Intersect(clip);
					if (mode == CombineMode.Union) r.Union(path);
					else if (mode == CombineMode.Xor) r.Xor(path);
					else if (mode == CombineMode.Exclude) r.Exclude(path);
					else r.Complement(path);
					clips.Clear();
					path = RegionPath(r, null);
				}
			}
			if (path.PointCount == 0)
				path.AddRectangle(new RectangleF(-2, -2, 1, 1)); // empty clip: a spot off the page
			clips.Add(path);
			dirty = true;
		}

		// A region as a path of its scan rectangles, mapped by a matrix. The scans come from a copy
		// scaled down to 1.5 M pixels at most: libgdiplus rasterizes path regions no larger than that
		// (rectangles stay exact).
		private static GraphicsPath RegionPath(Region region, SDMatrix matrix)
		{
			GraphicsPath path = new GraphicsPath(FillMode.Winding);
			using (Region r = region.Clone())
			using (Bitmap bmp = new Bitmap(1, 1))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
			using (SDMatrix m = new SDMatrix())
			{
				RectangleF bounds = r.GetBounds(g);
				double area = (double)bounds.Width * bounds.Height;
				float k = area > 1.5e6 ? (float)Math.Sqrt(1.5e6 / area) : 1f;
				m.Scale(k, k);
				r.Transform(m);
				m.Reset();
				foreach (RectangleF sc in r.GetRegionScans(m))
				{
					PointF[] c = { new PointF(sc.Left / k, sc.Top / k), new PointF(sc.Right / k, sc.Top / k),
						new PointF(sc.Right / k, sc.Bottom / k), new PointF(sc.Left / k, sc.Bottom / k) };
					if (matrix != null)
						matrix.TransformPoints(c);
					path.AddPolygon(c);
				}
			}
			return path;
		}
		#endregion

		#region Shapes
		/// <summary>Fills a rectangle.</summary>
		public void FillRectangle(Brush brush, Rectangle rect) { Fill(brush, RectPath(rect)); }
		/// <summary>Fills a rectangle.</summary>
		public void FillRectangle(Brush brush, RectangleF rect) { Fill(brush, RectPath(rect)); }
		/// <summary>Fills a rectangle.</summary>
		public void FillRectangle(Brush brush, int x, int y, int width, int height) { Fill(brush, RectPath(new RectangleF(x, y, width, height))); }
		/// <summary>Fills a rectangle.</summary>
		public void FillRectangle(Brush brush, float x, float y, float width, float height) { Fill(brush, RectPath(new RectangleF(x, y, width, height))); }
		/// <summary>Fills a polygon (alternate fill mode).</summary>
		public void FillPolygon(Brush brush, Point[] points) { FillPolygon(brush, points, FillMode.Alternate); }
		/// <summary>Fills a polygon (alternate fill mode).</summary>
		public void FillPolygon(Brush brush, PointF[] points) { FillPolygon(brush, points, FillMode.Alternate); }

		/// <summary>Fills a polygon.</summary>
		public void FillPolygon(Brush brush, Point[] points, FillMode fillMode)
		{
			GraphicsPath path = new GraphicsPath(fillMode);
			path.AddPolygon(points);
			Fill(brush, path);
		}

		/// <summary>Fills a polygon.</summary>
		public void FillPolygon(Brush brush, PointF[] points, FillMode fillMode)
		{
			GraphicsPath path = new GraphicsPath(fillMode);
			path.AddPolygon(points);
			Fill(brush, path);
		}

		/// <summary>Draws a line.</summary>
		public void DrawLine(Pen pen, Point pt1, Point pt2) { DrawLine(pen, (float)pt1.X, pt1.Y, pt2.X, pt2.Y); }
		/// <summary>Draws a line.</summary>
		public void DrawLine(Pen pen, PointF pt1, PointF pt2) { DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y); }
		/// <summary>Draws a line.</summary>
		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2) { DrawLine(pen, (float)x1, y1, x2, y2); }

		/// <summary>Draws a line.</summary>
		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddLine(x1, y1, x2, y2);
			Stroke(pen, path);
		}

		/// <summary>Draws the outline of a rectangle.</summary>
		public void DrawRectangle(Pen pen, Rectangle rect) { Stroke(pen, RectPath(rect)); }
		/// <summary>Draws the outline of a rectangle.</summary>
		public void DrawRectangle(Pen pen, int x, int y, int width, int height) { Stroke(pen, RectPath(new RectangleF(x, y, width, height))); }
		/// <summary>Draws the outline of a rectangle.</summary>
		public void DrawRectangle(Pen pen, float x, float y, float width, float height) { Stroke(pen, RectPath(new RectangleF(x, y, width, height))); }

		/// <summary>Draws the outline of a polygon.</summary>
		public void DrawPolygon(Pen pen, Point[] points)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddPolygon(points);
			Stroke(pen, path);
		}

		/// <summary>Draws the outline of a polygon.</summary>
		public void DrawPolygon(Pen pen, PointF[] points)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddPolygon(points);
			Stroke(pen, path);
		}

		private static GraphicsPath RectPath(RectangleF rect)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(rect);
			return path;
		}

		private void Fill(Brush brush, GraphicsPath path)
		{
			SolidBrush solid = brush as SolidBrush;
			if (solid == null)
				FillPattern(brush, path);
			else if (solid.Color.A != 0)
				Prepare().DrawPath(new XSolidBrush(ToXColor(solid.Color)), ToXPath(path));
			path.Dispose();
		}

		private void Stroke(Pen pen, GraphicsPath path)
		{
			Color color = pen.PenType == PenType.SolidColor ? pen.Color : BrushColor(pen.Brush);
			if (color.A != 0)
			{
				XPen xPen = new XPen(ToXColor(color), pen.Width);
				if (pen.DashStyle == DashStyle.Custom)
					xPen.DashPattern = Array.ConvertAll(pen.DashPattern, v => (double)v);
				else
					xPen.DashStyle = (XDashStyle)(int)pen.DashStyle; // same order: Solid, Dash, Dot, DashDot, DashDotDot
				xPen.DashOffset = pen.DashOffset;
				xPen.LineJoin = pen.LineJoin == LineJoin.Round ? XLineJoin.Round : pen.LineJoin == LineJoin.Bevel ? XLineJoin.Bevel : XLineJoin.Miter;
				xPen.LineCap = pen.StartCap == LineCap.Round ? XLineCap.Round : pen.StartCap == LineCap.Square ? XLineCap.Square : XLineCap.Flat;
				Prepare().DrawPath(xPen, ToXPath(path));
			}
			path.Dispose();
		}

		// Hatch, texture and gradient brushes: the brush fills a bitmap at PatternDpi over the bounds of
		// the shape (hatch and texture pixels are pattern pixels, from the page origin), drawn clipped to it.
		private void FillPattern(Brush brush, GraphicsPath path)
		{
			RectangleF b = path.GetBounds();
			if (b.Width <= 0 || b.Height <= 0)
				return;
			double k = (PatternDpi > 0 ? PatternDpi : 96) / UnitsPerInch(pageUnit);
			double area = b.Width * b.Height * k * k;
			if (area > 16e6)
				k *= Math.Sqrt(16e6 / area);
			int x0 = (int)Math.Floor(b.X * k / 8) * 8, y0 = (int)Math.Floor(b.Y * k / 8) * 8;
			int w = Math.Max(1, (int)Math.Ceiling(b.Right * k) - x0), h = Math.Max(1, (int)Math.Ceiling(b.Bottom * k) - y0);
			XImage image;
			using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
				{
					if (brush is TextureBrush || brush is HatchBrush)
					{
						g.Transform = new SDMatrix(1, 0, 0, 1, -x0, -y0);
						g.FillRectangle(brush, x0, y0, w, h);
					}
					else
					{
						g.Transform = new SDMatrix((float)k, 0, 0, (float)k, -x0, -y0);
						g.FillRectangle(brush, (float)(x0 / k), (float)(y0 / k), (float)(w / k), (float)(h / k));
					}
				}
				image = Encode(bmp, true, false);
			}
			image.Interpolate = false;
			XGraphics gr = Prepare();
			XGraphicsState state = gr.Save();
			gr.IntersectClip(ToXPath(path));
			gr.DrawImage(image, x0 / k, y0 / k, w / k, h / k);
			gr.Restore(state);
		}

		private static XColor ToXColor(Color c)
		{
			return XColor.FromArgb(c.A, c.R, c.G, c.B);
		}

		// A System.Drawing path as a PDFsharp path (lines and Béziers).
		private static XGraphicsPath ToXPath(GraphicsPath path)
		{
			XGraphicsPath xPath = new XGraphicsPath();
			xPath.FillMode = path.FillMode == FillMode.Winding ? XFillMode.Winding : XFillMode.Alternate;
			if (path.PointCount == 0)
				return xPath;
			PointF[] p = path.PathPoints;
			byte[] t = path.PathTypes;
			for (int i = 0; i < p.Length; i++)
			{
				int type = t[i] & 7;
				if (type == 0)
					xPath.StartFigure();
				else if (type == 1)
					xPath.AddLine(p[i - 1].X, p[i - 1].Y, p[i].X, p[i].Y);
				else if (type == 3 && i + 2 < p.Length)
				{
					xPath.AddBezier(p[i - 1].X, p[i - 1].Y, p[i].X, p[i].Y, p[i + 1].X, p[i + 1].Y, p[i + 2].X, p[i + 2].Y);
					i += 2;
				}
				if ((t[i] & 0x80) != 0)
					xPath.CloseFigure();
			}
			return xPath;
		}
		#endregion

		#region Images
		/// <summary>Draws an image stretched into a rectangle.</summary>
		public void DrawImage(ImageObject image, Rectangle rect) { PlaceImage(image, rect, true); }
		/// <summary>Draws an image at its physical size (pixels over its resolution).</summary>
		public void DrawImage(ImageObject image, Point point) { PlaceImage(image, new RectangleF(point, SizeF.Empty), false); }

		private void PlaceImage(ImageObject image, RectangleF dest, bool sized)
		{
			bool jpeg = image.Data.Length > 2 && image.Data[0] == 0xFF && image.Data[1] == 0xD8;
			double upi = UnitsPerInch(pageUnit);
			using (MemoryStream ms = new MemoryStream(image.Data))
			using (Image img = Image.FromStream(ms))
			{
				if (!sized)
					dest.Size = new SizeF((float)(img.Width * upi / img.HorizontalResolution), (float)(img.Height * upi / img.VerticalResolution));
				if (dest.Width <= 0 || dest.Height <= 0)
					return;
				XImage xImage;
				if (jpeg && page.document.Resources.ImageType == ImageObject.ImageType.Jpeg)
					xImage = XImage.FromStream(new MemoryStream(image.Data));
				else
				{
					Size px = img.Size;
					if (img is Metafile) // rasterized at Dpi, 4096 pixels at most a side
					{
						double f = UnitsPerInch(GraphicsUnit.Pixel) / upi;
						f = Math.Min(f, 4096 / Math.Max(dest.Width, dest.Height));
						px = new Size(Math.Max(1, (int)Math.Ceiling(dest.Width * f)), Math.Max(1, (int)Math.Ceiling(dest.Height * f)));
					}
					using (Bitmap bmp = new Bitmap(px.Width, px.Height, PixelFormat.Format32bppArgb))
					{
						using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
							g.DrawImage(img, 0, 0, px.Width, px.Height);
						xImage = Encode(bmp, false, page.document.Resources.DisableTransparent);
					}
				}
				Prepare().DrawImage(xImage, dest.X, dest.Y, dest.Width, dest.Height);
			}
		}

		// Encodes a bitmap as Resources.ImageType says (JPEG has no alpha: flattened onto white).
		private XImage Encode(Bitmap bmp, bool lossless, bool opaque)
		{
			bool jpeg = !lossless && page.document.Resources.ImageType == ImageObject.ImageType.Jpeg;
			MemoryStream ms = new MemoryStream();
			if (jpeg || opaque)
			{
				using (Bitmap flat = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format24bppRgb))
				{
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(flat))
					{
						g.Clear(Color.White);
						g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
					}
					flat.Save(ms, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
				}
			}
			else
				bmp.Save(ms, ImageFormat.Png);
			ms.Position = 0;
			return XImage.FromStream(ms);
		}
		#endregion

		#region Text
		/// <summary>Draws a string with its top left at a point.</summary>
		public void DrawString(string s, Font font, Brush brush, PointF point) { DrawText(s, font, brush, new RectangleF(point, SizeF.Empty), null); }
		/// <summary>Draws a string with its top left at a point.</summary>
		public void DrawString(string s, Font font, Brush brush, float x, float y) { DrawText(s, font, brush, new RectangleF(x, y, 0, 0), null); }
		/// <summary>Draws a string at a point, aligned on it as the format says.</summary>
		public void DrawString(string s, Font font, Brush brush, PointF point, StringFormat format) { DrawText(s, font, brush, new RectangleF(point, SizeF.Empty), format); }
		/// <summary>Draws a string at a point, aligned on it as the format says.</summary>
		public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format) { DrawText(s, font, brush, new RectangleF(x, y, 0, 0), format); }
		/// <summary>Draws a string in a rectangle, clipped to it.</summary>
		public void DrawString(string s, Font font, Brush brush, RectangleF layout) { DrawText(s, font, brush, layout, null); }
		/// <summary>Draws a string in a rectangle, aligned and clipped as the format says.</summary>
		public void DrawString(string s, Font font, Brush brush, RectangleF layout, StringFormat format) { DrawText(s, font, brush, layout, format); }

		/// <summary>The width of a string in page units.</summary>
		public float GetTextSize(string text, Font font)
		{
			double width = 0;
			foreach (string line in TextFilter.Prepare(text ?? "", IsReplaceYenSign).Split('\n'))
			{
				double w = 0;
				foreach (KeyValuePair<string, XFont> run in Runs(line, font))
					w += Prepare().MeasureString(run.Key, run.Value).Width;
				width = Math.Max(width, w);
			}
			return (float)width;
		}

		// Lines are split at line feeds; each line is laid out from the baseline of the font, with the
		// top of the line at ascent above it, as System.Drawing does. Lines do not wrap.
		private void DrawText(string s, Font font, Brush brush, RectangleF layout, StringFormat format)
		{
			if (string.IsNullOrEmpty(s))
				return;
			string[] lines = TextFilter.Prepare(s, IsReplaceYenSign).Split('\n');
			StringAlignment align = format == null ? StringAlignment.Near : format.Alignment;
			StringAlignment lineAlign = format == null ? StringAlignment.Near : format.LineAlignment;
			XGraphics g = Prepare();
			XFont primary = GetFont(font, false);
			double ascent = primary.Size * primary.Metrics.Ascent / primary.Metrics.UnitsPerEm;
			double lineHeight = primary.GetHeight();
			double y = layout.Y;
			if (lineAlign == StringAlignment.Center)
				y += (layout.Height - lineHeight * lines.Length) / 2;
			else if (lineAlign == StringAlignment.Far)
				y += layout.Height - lineHeight * lines.Length;
			XGraphicsState state = null;
			if (layout.Width > 0 && layout.Height > 0 && (format == null || (format.FormatFlags & StringFormatFlags.NoClip) == 0))
			{
				state = g.Save();
				g.IntersectClip(new XRect(layout.X, layout.Y, layout.Width, layout.Height));
			}
			XSolidBrush xb = new XSolidBrush(ToXColor(BrushColor(brush)));
			foreach (string line in lines)
			{
				List<KeyValuePair<string, XFont>> runs = Runs(line, font);
				double[] widths = runs.ConvertAll(r => g.MeasureString(r.Key, r.Value).Width).ToArray();
				double x = layout.X, total = 0;
				foreach (double w in widths)
					total += w;
				if (align == StringAlignment.Center)
					x += (layout.Width - total) / 2;
				else if (align == StringAlignment.Far)
					x += layout.Width - total;
				for (int i = 0; i < runs.Count; i++)
				{
					g.DrawString(runs[i].Key, runs[i].Value, xb, x, y + ascent, XStringFormats.BaseLineLeft);
					x += widths[i];
				}
				y += lineHeight;
			}
			if (state != null)
				g.Restore(state);
		}

		// Text and pens are drawn in one colour: that of a solid brush, else the main colour of the brush.
		private static Color BrushColor(Brush brush)
		{
			if (brush is SolidBrush) return ((SolidBrush)brush).Color;
			if (brush is HatchBrush) return ((HatchBrush)brush).ForegroundColor;
			if (brush is LinearGradientBrush) return ((LinearGradientBrush)brush).LinearColors[0];
			return Color.Black;
		}

		// Splits a line into runs of one font: characters that the font lacks take the fallback font
		// (with Japanese glyphs where installed) if that has them.
		private List<KeyValuePair<string, XFont>> Runs(string line, Font font)
		{
			List<KeyValuePair<string, XFont>> runs = new List<KeyValuePair<string, XFont>>();
			bool bold = font.Bold, italic = font.Italic;
			CMapTable own = FontResolver.CMapOf(FontResolver.FileOf(FontResolver.FindFace(FamilyOf(font), bold, italic)));
			CMapTable other = null;
			int start = 0;
			bool current = false;
			for (int i = 0; i < line.Length; i += char.IsSurrogatePair(line, i) ? 2 : 1)
			{
				int c = char.IsSurrogatePair(line, i) ? char.ConvertToUtf32(line[i], line[i + 1]) : line[i];
				bool fallback = false;
				if (c > ' ' && !own.Contains(c))
				{
					if (other == null)
						other = FontResolver.CMapOf(FontResolver.FileOf(FontResolver.FindFace(FontResolver.FallbackFamily, bold, italic)));
					fallback = other.Contains(c);
				}
				if (fallback != current && i > start)
				{
					runs.Add(new KeyValuePair<string, XFont>(line.Substring(start, i - start), GetFont(font, current)));
					start = i;
				}
				current = fallback;
			}
			if (line.Length > start)
				runs.Add(new KeyValuePair<string, XFont>(line.Substring(start), GetFont(font, current)));
			return runs;
		}

		private string FamilyOf(Font font)
		{
			string name = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
			return IsRegacyFontStyle ? FontResolver.LegacyPrefix + name : name;
		}

		// The PDFsharp font of a System.Drawing font (or of the fallback family), its size in page units.
		private XFont GetFont(Font font, bool fallback)
		{
			double em = font.Unit == GraphicsUnit.World ? font.Size : font.Size * UnitsPerInch(pageUnit) / UnitsPerInch(font.Unit);
			string family = fallback ? FontResolver.FallbackFamily : FamilyOf(font);
			XFontStyleEx style = (XFontStyleEx)(int)font.Style; // same bits: Bold, Italic, Underline, Strikeout
			string key = family + "|" + em + "|" + style;
			XFont xFont;
			if (!fonts.TryGetValue(key, out xFont))
			{
				string[] whole = page.document.Resources.EmbedFonts;
				bool embedWhole = whole != null && Array.Exists(whole, n => string.Equals(n, font.Name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(n, font.OriginalFontName, StringComparison.OrdinalIgnoreCase));
				fonts[key] = xFont = new XFont(family, em, style, new XPdfFontOptions(PdfFontEncoding.Unicode,
					embedWhole ? PdfFontEmbedding.EmbedCompleteFontFile : PdfFontEmbedding.TryComputeSubset));
			}
			return xFont;
		}
		#endregion
	}
}
