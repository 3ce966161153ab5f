// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.

namespace JalvoRia.PDF.Objects
{
	/// <summary>The pages of a document.</summary>
	public class PagesObject
	{
		private readonly Document document;

		internal PagesObject(Document document)
		{
			this.document = document;
		}

		/// <summary>The number of pages.</summary>
		public int Count
		{
			get { return document.pageList.Count; }
		}

		/// <summary>Adds a page (A4 until <see cref="PageObject.PaperSize"/> is set) at the end.</summary>
		public PageObject CreatePage()
		{
			PageObject page = new PageObject(document, document.pdf.AddPage());
			document.pageList.Add(page);
			return page;
		}
	}
}
