// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System;

namespace JalvoRia.PDF
{
	/// <summary>How the document is encrypted.</summary>
	public enum PdfEncryptionType
	{
		/// <summary>Not encrypted.</summary>
		None,
		/// <summary>RC4 with a 40-bit key (PDF 1.1, revision 2).</summary>
		EncryptionRC4_40,
		/// <summary>RC4 with a 128-bit key (PDF 1.4, revision 3).</summary>
		EncryptionRC4_128
	}

	/// <summary>What a user who opens the document with the user password may do.</summary>
	[Flags]
	public enum PdfPermit
	{
		/// <summary>Nothing beyond viewing.</summary>
		None = 0,
		/// <summary>Print.</summary>
		Print = 1,
		/// <summary>Change the document.</summary>
		Modify = 2,
		/// <summary>Copy or extract text and graphics.</summary>
		Copy = 4,
		/// <summary>Add or change annotations.</summary>
		Annotate = 8,
		/// <summary>Fill in form fields.</summary>
		FillForms = 16,
		/// <summary>Insert, rotate or delete pages.</summary>
		Assemble = 32,
		/// <summary>Print at full quality.</summary>
		PrintHighQuality = 64,
		/// <summary>Everything.</summary>
		All = 127
	}
}
