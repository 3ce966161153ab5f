// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using JalvoRia.PDF.Objects;
using PdfSharp.Pdf;

namespace JalvoRia.PDF
{
	/// <summary>
	/// A PDF document: its information, resources, pages and encryption.
	/// </summary>
	public class Document : IDisposable
	{
		internal readonly PdfDocument pdf = new PdfDocument();
		internal readonly List<PageObject> pageList = new List<PageObject>();

		/// <summary>Creates an empty document.</summary>
		public Document()
		{
			Info = new InfoObject();
			Resources = new ResourceObject();
			Pages = new PagesObject(this);
		}

		/// <summary>The document information (title, author...).</summary>
		public InfoObject Info { get; private set; }

		/// <summary>The document-wide resource settings (images, fonts).</summary>
		public ResourceObject Resources { get; private set; }

		/// <summary>The pages of the document.</summary>
		public PagesObject Pages { get; private set; }

		/// <summary>The encryption settings, or null for none.</summary>
		public EncryptObject Encrypt { get; set; }

		/// <summary>The PDF version, as "1.4"; null lets PDFsharp choose.</summary>
		public string Version { get; set; }

		/// <summary>
		/// End-user-defined character font files, as given by the caller. Kept, not used:
		/// the fonts are found through fontconfig (see the font resolver).
		/// </summary>
		public string[][] EUDCFiles { get; set; }

		/// <summary>Writes the whole document to the stream (the stream stays open).</summary>
		internal void Save(Stream stream)
		{
			foreach (PageObject page in pageList)
				page.CloseGraphics();
			Info.ApplyTo(pdf.Info);
			if (!string.IsNullOrEmpty(Version))
				pdf.Version = (int)Math.Round(double.Parse(Version, System.Globalization.CultureInfo.InvariantCulture) * 10);
			if (Encrypt != null && Encrypt.PDFEncryptionType != PdfEncryptionType.None)
				Encrypt.ApplyTo(pdf);
			pdf.Save(stream, false);
		}

		/// <summary>Releases the PDFsharp document.</summary>
		public void Dispose()
		{
			foreach (PageObject page in pageList)
				page.CloseGraphics();
			pdf.Dispose();
		}
	}
}
