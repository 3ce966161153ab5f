// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System;
using System.IO;

namespace JalvoRia.PDF
{
	/// <summary>
	/// Writes a document to a stream. PDFsharp writes the file in one go, at <see cref="Close"/>.
	/// </summary>
	public class Writer
	{
		private readonly Document document;
		private readonly Stream stream;

		/// <summary>Creates a writer of the document to the stream.</summary>
		public Writer(Document document, Stream stream)
		{
			if (document == null) throw new ArgumentNullException("document");
			if (stream == null) throw new ArgumentNullException("stream");
			this.document = document;
			this.stream = stream;
		}

		/// <summary>Flushes the stream. The pages themselves are written at <see cref="Close"/>.</summary>
		public void Flush()
		{
			stream.Flush();
		}

		/// <summary>Writes the whole document to the stream and flushes it; the stream stays open.</summary>
		public void Close()
		{
			document.Save(stream);
			stream.Flush();
		}
	}
}
