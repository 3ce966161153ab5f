// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using PdfSharp.Pdf;

namespace JalvoRia.PDF.Objects
{
	/// <summary>The document information dictionary.</summary>
	public class InfoObject
	{
		/// <summary>The title.</summary>
		public string Title { get; set; }
		/// <summary>The author.</summary>
		public string Author { get; set; }
		/// <summary>The subject.</summary>
		public string Subject { get; set; }
		/// <summary>The application that made the original.</summary>
		public string Creator { get; set; }
		/// <summary>The application that made the PDF.</summary>
		public string Producer { get; set; }

		internal void ApplyTo(PdfDocumentInformation info)
		{
			if (Title != null) info.Title = Title;
			if (Author != null) info.Author = Author;
			if (Subject != null) info.Subject = Subject;
			if (Creator != null) info.Creator = Creator;
			if (Producer != null) info.Elements.SetString("/Producer", Producer);
		}
	}
}
