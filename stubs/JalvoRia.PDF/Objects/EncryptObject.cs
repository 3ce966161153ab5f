// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Security;

namespace JalvoRia.PDF.Objects
{
	/// <summary>
	/// The encryption of a document: passwords, method and permissions.
	/// PDFsharp computes the keys themselves when the document is written.
	/// </summary>
	public class EncryptObject
	{
		/// <summary>Creates settings for RC4 128-bit encryption with no permission.</summary>
		public EncryptObject()
		{
			PDFEncryptionType = PdfEncryptionType.EncryptionRC4_128;
		}

		/// <summary>The owner password (full rights).</summary>
		public string OwnerPassword { get; set; }

		/// <summary>The user password (needed to open the document; may be empty).</summary>
		public string UserPassword { get; set; }

		/// <summary>The encryption method.</summary>
		public PdfEncryptionType PDFEncryptionType { get; set; }

		/// <summary>What the user may do.</summary>
		public PdfPermit PDFPermit { get; set; }

		/// <summary>
		/// Checks and completes the settings: a password is needed, and a missing owner
		/// password becomes the user password (as the PDF specification does).
		/// </summary>
		public void MakeKey()
		{
			if (string.IsNullOrEmpty(OwnerPassword) && string.IsNullOrEmpty(UserPassword))
				throw new InvalidOperationException("An owner or a user password is needed to encrypt.");
			if (string.IsNullOrEmpty(OwnerPassword))
				OwnerPassword = UserPassword;
		}

		/// <summary>Hands the settings to PDFsharp's security handler.</summary>
		internal void ApplyTo(PdfDocument pdf)
		{
			MakeKey();
			PdfSecuritySettings s = pdf.SecuritySettings;
			pdf.SecurityHandler.SetEncryption(PDFEncryptionType == PdfEncryptionType.EncryptionRC4_40
				? PdfDefaultEncryption.V2With40Bits : PdfDefaultEncryption.V2With128Bits);
			s.UserPassword = UserPassword ?? "";
			s.OwnerPassword = OwnerPassword;
			s.PermitPrint = (PDFPermit & PdfPermit.Print) != 0;
			s.PermitModifyDocument = (PDFPermit & PdfPermit.Modify) != 0;
			s.PermitExtractContent = (PDFPermit & PdfPermit.Copy) != 0;
			s.PermitAnnotations = (PDFPermit & PdfPermit.Annotate) != 0;
			s.PermitFormsFill = (PDFPermit & PdfPermit.FillForms) != 0;
			s.PermitAssembleDocument = (PDFPermit & PdfPermit.Assemble) != 0;
			s.PermitFullQualityPrint = (PDFPermit & PdfPermit.PrintHighQuality) != 0;
		}
	}
}
