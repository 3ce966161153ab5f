using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Drawing;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xls;
using ImageType = JalvoRia.PDF.Objects.StreamObject.ImageObject.ImageType;
using PdfEncryptionType = JalvoRia.PDF.PdfEncryptionType;
using PdfPermit = JalvoRia.PDF.PdfPermit;

namespace JalvoRia.ExcelCreator.Xls
{
        /// <summary>
	/// PdfCreator class servers the interface for outputting the PDF of ExcelCreator 2016.
	/// The PDF file can be output with settings of page size, page orientation, and others.
	/// </summary>
        public class PdfCreator : IDisposable {
		/// <summary>
		/// These names are the defaults for the title, author, application and producer of the PDF.
		/// </summary>
		private const string productName = "ExcelCreator 2016";
		private const string companyName = "JalvoRia Corp.";

		protected bool disposed = false;

		private View view;
		private bool  isSetViewData;
		private int   sheetCount;
		private string  excelFileName;

		private bool doubleMode = false;

		private string pdfTitle         = PdfCreator.productName;
		private string pdfAuthor        = PdfCreator.companyName;
		private string pdfSubject       = null;
		private string pdfApplication   = PdfCreator.productName;
		private string pdfProducer      = PdfCreator.productName;
		/// <summary>
		/// Used as both the horizontal and the vertical dpi when saving.
		/// </summary>
		private int    pdfQuality       = 960;
		private ImageType    pdfImageType;
		private string[]     pdfEmbedFonts;
		private int    pdfPatternQuality;

		private bool   isReplaceYenSign = true;

		private string    pdfOwnerPassword;
		private string    pdfUserPassword;
		private PdfEncryptionType pdfEncryptionType  = PdfEncryptionType.EncryptionRC4_128;
		private PdfPermit pdfPermit;

		private bool        pdfIsRegacyFontStyle = false;
		private string[][]  pdfEudcFiles         = null;

		private bool applyPrintArea;
		private bool applyPrintTitle;
		private bool applyFormula;
		private Point limitCellPosition = new Point(-1, -1);

		private Document      document = null;
		private string        workFileName;
		private List<CanvasImage> canvasImages = null;

		/// <summary>
		/// Initialize PdfCreator.
		///
		/// </summary>
		/// <param name="sourceName">Xls or Xlsx file to output</param>
		public PdfCreator(string sourceName) {
			excelFileName = sourceName;
			// The workbook format is taken from the extension of the path.
			document = new Document("PdfCreator", StreamMode.Typical);
			view = new View();
			SetFileType();
		}

		/// <summary>
		/// Initialize PdfCreator.
		///
		/// </summary>
		/// <param name="sourceName">Workbook file to output</param>
		/// <param name="streamMode">Stream opening mode</param>
		public PdfCreator(string sourceName, StreamMode streamMode) {
			excelFileName = sourceName;
			document = new Document("PdfCreator", streamMode);
			view = new View();
			SetFileType();
		}

		/// <summary>
		/// Initialize PdfCreator.
		///
		/// </summary>
		/// <param name="sourceName">Workbook file to output</param>
		/// <param name="streamMode">Stream opening mode</param>
		/// <param name="excelFileType">Excel workbook format</param>
		public PdfCreator(string sourceName, StreamMode streamMode, ExcelFileType excelFileType) {
			// The format is given explicitly here, so the extension of the path is not consulted.
			excelFileName = sourceName;
			document = new Document("PdfCreator", streamMode);
			document.ExcelFileType = excelFileType;
			view = new View();
		}

		/// <summary>
		/// Initialize PdfCreator.
		///
		/// </summary>
		/// <param name="sourceStream">Workbook stream to output</param>
		/// <param name="excelFileType">Excel workbook format</param>
		public PdfCreator(Stream sourceStream, ExcelFileType excelFileType) {
			document = new Document("PdfCreator", StreamMode.Typical);
			document.ExcelFileType = excelFileType;
			// The stream is copied to a temporary file, which then becomes excelFileName. Its
			// ".tmp" extension would read as xlsx, which is why these constructors take the
			// format.
			CreateWorkFile(sourceStream);
			view = new View();
		}

		/// <summary>
		/// Initialize PdfCreator.
		///
		/// </summary>
		/// <param name="sourceStream">Workbook stream to output</param>
		/// <param name="streamMode">Stream open mode</param>
		/// <param name="excelFileType">Excel workbook format</param>
		public PdfCreator(Stream sourceStream, ExcelFileType excelFileType, StreamMode streamMode) {
			document = new Document("PdfCreator", streamMode);
			document.ExcelFileType = excelFileType;
			CreateWorkFile(sourceStream);
			view = new View();
		}

		/// <summary>
		/// Release allocated resources.
		///
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Release allocated resources.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if(!disposed) {
				// The document and temporary file are released only when disposing is true. With
				// false, only the flag is set and the temporary file is left on disk.
				if( disposing ) {
					if(document != null) {
						// Delete document resource
						document.Dispose();
					}
					// Delete Work File
					DeleteWorkFile();
				}
				disposed = true;
			}
		}

		/// <summary>
		/// Gets View object of ExcelCreator 2016
		/// </summary>
		public View View {
			get { return view; }
		}
        
		/// <summary>
		/// Set fill path name
		/// </summary>
		public string ExcelFileName {
			set {
				// Replacing the file deletes any temporary copy from a stream constructor, takes
				// the format from the new extension, and forces the next save to read the workbook
				// again.
				DeleteWorkFile();
                excelFileName = value;
                SetFileType();
				isSetViewData = false;
			}
		}

		/// <summary>
		/// Set mode for connecting sheets
		/// </summary>
		public bool DoubleMode {
			get { return doubleMode; }
			set { doubleMode = value; }
		}

		/// <summary>
		/// Sets the title of the PDF document.
		/// </summary>
		public string PdfTitle {
			set { pdfTitle = value; }
			get { return pdfTitle; }
		}

		/// <summary>
		/// Sets the author name of the PDF document
		/// </summary>
		public string PdfAuthor {
			set { pdfAuthor = value; }
			get { return pdfAuthor; }
		}

		/// <summary>
		/// Sets the subliminal name of the PDF document
		/// </summary>
		public string PdfSubject {
			set { pdfSubject = value; }
			get { return pdfSubject; }
		}

		/// <summary>
		/// Sets the application name of the PDF document
		/// </summary>
		public string PdfApplication {
			set { pdfApplication = value; }
			get { return pdfApplication; }
		}
    
		/// <summary>
		/// Sets the producer name of the PDF document
		/// </summary>
		public string PdfProducer {
			set { pdfProducer = value; }
			get { return pdfProducer; }
		}

		/// <summary>
		/// Sets the image format after PDF output
		/// </summary>
		public ImageType PdfImageType {
			set { pdfImageType = value; }
			get { return pdfImageType; }
		}

		/// <summary>
		/// Sets the name of the font embedded in the PDF document
		/// </summary>
		public string[] PdfEmbedFonts {
			set { 
				// A null value is ignored and keeps the previous list. Otherwise the array is
				// copied, so later changes to the caller's array have no effect.
				if(value != null) {
					pdfEmbedFonts = new string[value.Length];
					value.CopyTo(pdfEmbedFonts,0);
				}
			}
			get { return pdfEmbedFonts; }
		}

		/// <summary>
		/// Sets the output resolution (dpi) of the PDF document
		/// </summary>
		public int PdfQuality {
			set { pdfQuality = value; }
			get { return pdfQuality; }
		}

		/// <summary>
		/// Sets the output resolution (dpi) of hatching
		/// </summary>
		public int PdfPatternQuality {
			set { pdfPatternQuality = value; }
			get { return pdfPatternQuality; }
		}

		/// <summary>
		/// Enables yen sign replacement (\, ¥)
		/// </summary>
		public bool IsReplaceYenSign {
			set { isReplaceYenSign = value; }
		}

		/// <summary>
		/// Sets owner's password
		/// </summary>
		public string PdfOwnerPassword {
			get { return pdfOwnerPassword; }
			set { pdfOwnerPassword = value; }
		}

		/// <summary>
		/// Sets the user password
		/// </summary>
		public string PdfUserPassword {
			get { return pdfUserPassword; }
			set { pdfUserPassword = value; }
		}

		/// <summary>
		/// Sets the encryption type
		/// </summary>
		public PdfEncryptionType PdfEncryptionType {
			get { return pdfEncryptionType; }
			set { pdfEncryptionType = value; }
		}

		/// <summary>
		/// Set permissions 
		/// </summary>
		public PdfPermit PdfPermit {
			get { return pdfPermit; }
			set { pdfPermit = value; }
		}

		/// <summary>
		/// Sets the embedding of legacy font format (internal use of ExcelCreator 2016 only)
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool PdfIsRegacyFontStyle {
			set { pdfIsRegacyFontStyle = value; }
			get { return pdfIsRegacyFontStyle; }
		}

		/// <summary>
		/// Specify the local font file (internal use of ExcelCreator 2016 only)
		/// </summary>
		public string[][] PdfEUDCFiles {
			set { 
				if(value != null) {
					// The outer array is copied but the inner arrays are shared with the caller. A
					// null value keeps the previous setting.
					pdfEudcFiles = new string[value.Length][];
					value.CopyTo(pdfEudcFiles,0);
				}
			}
		}

		/// <summary>
		/// Setting the Printing area output
		/// </summary>
		public bool ApplyPrintArea {
			set { applyPrintArea = value; }
		}

		/// <summary>
		/// Set the row of title output
		/// </summary>
		public bool ApplyPrintTitle {
			set { applyPrintTitle = value; }
		}

		/// <summary>
		/// Setting of formula output
		/// </summary>
		public bool ApplyFormula {
			set { applyFormula = value; }
		}

		/// <summary>
		/// Settings By limiting cell positions, limit the cell position to be output
		/// </summary>
		public Point LimitCellPosition {
			set { limitCellPosition = value; }
		}

		/// <summary>
		/// Obtain the images obtained from the legacy canvas
		/// </summary>
		public List<CanvasImage> CanvasImages {
			set { 
				// The list is stored by reference, so assigning a different list clears the old
				// one, which is also the caller's list. Assigning the same list again keeps its
				// contents.
				if (canvasImages != null && canvasImages != value) {
					canvasImages.Clear();
				}
				this.canvasImages = value;
			}
		}

		/// <summary>
		/// Get flag for whether PDF has been saved
		/// </summary>
		public bool IsPdfSaved {
			get {
				return (view != null && view.IsPdfSaved);
			}
		}

		/// <summary>
		/// Save by specifying the file name
		/// </summary>
		/// <param name="fileName">File name to save</param>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		public ErrorNo SaveAs(string fileName) {
			FileStream saveStream;

			try {
				// FileMode.Create overwrites an existing file. An ArgumentException from the path
				// maps to InvalidFileName, and any other failure, such as access or a missing
				// folder, maps to FileCreate.
				saveStream = new FileStream(fileName, FileMode.Create);
			}
			catch(ArgumentException) {
				return ErrorNo.InvalidFileName;
			}
			catch {
				return ErrorNo.FileCreate;
			}

			ErrorNo dispStatus = SavePDF(saveStream, false);
			saveStream.Close();
			return dispStatus;
		}

		/// <summary>
		/// Save by specifying the file name
		/// </summary>
		/// <param name="fileName">File name to save</param>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		public ErrorNo SaveAs(string fileName, bool delete) {
			FileStream saveStream;

			try {
				saveStream = new FileStream(fileName, FileMode.Create);
			}
			catch(ArgumentException) {
				return ErrorNo.InvalidFileName;
			}
			catch {
				return ErrorNo.FileCreate;
			}

			ErrorNo dispStatus = SavePDF(saveStream, delete);
			saveStream.Close();
			return dispStatus;
		}

		/// <summary>
		/// Save by specifying output stream
		/// </summary>
		/// <param name="saveStream">Output destination stream</param>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		public ErrorNo SaveAs(Stream saveStream) {
			return SavePDF(saveStream, false);
		}

		/// <summary>
		/// Save by specifying output stream
		/// </summary>
		/// <param name="saveStream">Output destination stream</param>
		/// <param name="delete">It is deleted by SavePdf() after calling this method by setting it to True.</param>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		public ErrorNo SaveAs(Stream saveStream, bool delete) {
			return SavePDF(saveStream, delete);
		}

		/// <summary>
		/// Save the entire workbook to output stream in PDF format
		/// </summary>
		/// <param name="saveStream">Output destination stream</param>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		private ErrorNo SavePDF(Stream saveStream, bool delete) {
			// All settings are copied to the document on every save, so changes made between saves
			// take effect.
			document.DoubleMode          = doubleMode;
			document.PdfAuthor           = pdfAuthor;
			document.PdfApplication      = pdfApplication;
			document.PdfEmbedFonts       = pdfEmbedFonts;
			document.PdfImageType        = pdfImageType;
			document.PdfProducer         = pdfProducer;
			document.PdfQuality          = pdfQuality;
			document.PdfPatternQuality   = pdfPatternQuality;
			document.PdfSubject          = pdfSubject;
			document.PdfTitle            = pdfTitle;
			document.PdfOwnerPassword    = pdfOwnerPassword;
			document.PdfUserPassword     = pdfUserPassword;
			document.PdfEncryptionType   = pdfEncryptionType;
			document.PdfPermit           = pdfPermit;
			document.PdfEUDCFiles        = pdfEudcFiles;
			document.PdfIsReplaceYenSign = isReplaceYenSign;
			document.PdfIsRegacyFontStyle = pdfIsRegacyFontStyle;
			document.PdfApplyPrintArea    = applyPrintArea;
			document.ApplyPrintTitle      = applyPrintTitle;
			document.ApplyFormula         = applyFormula;
			document.LimitCellPosition    = limitCellPosition;
			document.PdfEUDCFiles         = pdfEudcFiles;

			view.SetDpi(PdfQuality, PdfQuality);
			view.Document = document;
			view.CanvasImages = canvasImages;

			// Update View
			if(isSetViewData == false)
				sheetCount = SetViewData(view);
			isSetViewData = true;
			// Zero sheets is reported as FileCreate. Since the flag stays set, later saves also
			// fail until ExcelFileName is assigned again.
			if(sheetCount == 0)
				return ErrorNo.FileCreate;

			ErrorNo result = view.SavePdf(saveStream, sheetCount);
			// Only a temporary copy is deleted, whatever the result. A file given by path is never
			// removed, because only CreateWorkFile sets workFileName.
			DeleteWorkFile();
			return result;
		}

		/// <summary>
		/// Save as image wokbook (only CustomImageSaved can be obtained by the event handler).
		/// </summary>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		public ErrorNo SaveImage() {
			return SaveImage(false);
		}

		/// <summary>
		/// Save as image wokbook (only CustomImageSaved can be obtained by the event handler).
		/// </summary>
		/// <returns>ErrorNo.OK if processing was successful</returns>
		private ErrorNo SaveImage(bool delete) {
			document.DoubleMode          = doubleMode;
			document.PdfAuthor           = pdfAuthor;
			document.PdfApplication      = pdfApplication;
			document.PdfEmbedFonts       = pdfEmbedFonts;
			document.PdfImageType        = pdfImageType;
			document.PdfProducer         = pdfProducer;
			document.PdfQuality          = pdfQuality;
			document.PdfPatternQuality   = pdfPatternQuality;
			document.PdfSubject          = pdfSubject;
			document.PdfTitle            = pdfTitle;
			document.PdfOwnerPassword    = pdfOwnerPassword;
			document.PdfUserPassword     = pdfUserPassword;
			document.PdfEncryptionType   = pdfEncryptionType;
			document.PdfPermit           = pdfPermit;
			document.PdfEUDCFiles        = pdfEudcFiles;
			document.PdfIsReplaceYenSign = isReplaceYenSign;
			document.PdfIsRegacyFontStyle = pdfIsRegacyFontStyle;
			document.PdfApplyPrintArea    = applyPrintArea;
			document.ApplyPrintTitle      = applyPrintTitle;
			document.ApplyFormula         = applyFormula;
			document.LimitCellPosition    = limitCellPosition;
			document.PdfEUDCFiles         = pdfEudcFiles;

			view.SetDpi(PdfQuality, PdfQuality);
			view.Document = document;
			view.CanvasImages = canvasImages;

			// Update View
			if(isSetViewData == false)
				sheetCount = SetViewData(view);
			isSetViewData = true;
			if(sheetCount == 0)
				return ErrorNo.FileCreate;

			// Save data as image
			view.SaveImage(sheetCount);

			DeleteWorkFile();
			// OK is returned whatever view.SaveImage did.
			return ErrorNo.OK;
		}

		/// <summary>
		/// Set data in View object.
		/// </summary>
		private int SetViewData(View view) {
			// Read Excel file
			int NofSheet = document.SetViewData(excelFileName);
			// The workbook file is closed right after reading, before any page is built.
			document.Close();	// Close Excel file
			if(NofSheet == 0)
				return 0;

			// Set printing information
			List<PageData> prList = null;
			// One prList, starting as null, is passed by reference through every sheet's call, so
			// each call sees what earlier ones left in it.
			for(int sheetNo = 0; sheetNo < NofSheet; ++sheetNo) {
				view.MakeItem(document.ViewData[sheetNo], sheetNo, ref prList);
			}
			return NofSheet;
		}

		/// <summary>
		/// Set Excel type based on file extension
		/// </summary> 
		private void SetFileType() {
			// The comparison ignores case. Only ".xls" means the binary format; any other
			// extension, or none, is treated as xlsx.
			if(string.Compare(Path.GetExtension(excelFileName), ".xls", true) == 0) {
				document.ExcelFileType = ExcelFileType.Excel;
			}
			else {
				document.ExcelFileType = ExcelFileType.Excelx;
			}
		}

		/// <summary>
		/// Save WorkBooks Stream as a temporary file.
		/// </summary>
		/// <param name="sourceStream">Excel Stream of ExcelFileType type</param>
		private void CreateWorkFile(Stream sourceStream) {
			if (!string.IsNullOrEmpty(Document.TemporaryPath)) {
				// The helper loops until the name is not already taken in that folder.
				Tools.GetRandomFileName(Document.TemporaryPath, "", "tmp", out workFileName);
			}
			else {
				// GetTempFileName creates an empty file, which the copy below overwrites.
				workFileName = Path.GetTempFileName();
			}
			try {
				// Copy Excel Stream to temporary file.
				byte[] workdata = new byte[sourceStream.Length];
				sourceStream.Position = 0;
				// The whole stream is read into memory, so it must support Length and Position.
				// The loop stops when the buffer is full or Read returns 0.
				for(int read = 0, count = 1; read < workdata.Length && count > 0; read += count) {
					count = sourceStream.Read(workdata, read, workdata.Length - read);
				}
				FileStream fs = new FileStream(workFileName, FileMode.Create);
				fs.Write(workdata, 0, workdata.Length);
				fs.Close();
			}
			catch {
			}
			this.excelFileName = workFileName;
		}

		/// <summary>
		/// Delete temporary file.
		/// </summary>
		private void DeleteWorkFile() {
			if (!string.IsNullOrEmpty(workFileName)) {
				// File.Delete does nothing for a missing file. Clearing the name makes repeated
				// calls do nothing.
				File.Delete(workFileName);
				workFileName = null;
			}
		}
	}
}
