// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace JalvoRia.PDF.Objects
{
	/// <summary>One page of a document.</summary>
	public class PageObject
	{
		internal readonly Document document;
		internal readonly PdfPage page;
		private Drawing.Graphics graphics;

		internal PageObject(Document document, PdfPage page)
		{
			this.document = document;
			this.page = page;
		}

		/// <summary>The paper size in points (1/72 inch). Set it before drawing.</summary>
		public SizeF PaperSize
		{
			get { return new SizeF((float)page.Width.Point, (float)page.Height.Point); }
			set
			{
				page.Width = XUnit.FromPoint(value.Width);
				page.Height = XUnit.FromPoint(value.Height);
			}
		}

		/// <summary>The graphics that draws on this page (one per page).</summary>
		public Drawing.Graphics GetGraphics()
		{
			if (graphics == null)
				graphics = new Drawing.Graphics(this);
			return graphics;
		}

		internal void CloseGraphics()
		{
			if (graphics != null)
				graphics.Close();
		}
	}
}
