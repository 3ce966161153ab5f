/*
 * Opens a workbook file with NPOI in the constructor and keeps the workbook and its active sheet's
 * name as read-only properties.
 */
using System;
using System.IO;
using NPOI.SS.UserModel;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// HtmlCreator に渡すブック（.xls, .xlsx）です。
	/// </summary>
	public class XlsCore
	{
		/// <summary>
		/// コンストラクタです。ブックを開きます（開けないときは例外が起きます）。
		/// </summary>
		/// <param name="fileName">ブックのファイル名です。</param>
		public XlsCore(string fileName)
		{
			// The whole file is read into a byte array first, so the file is closed before NPOI
			// builds the workbook from the in-memory stream.
			Workbook = WorkbookFactory.Create(new MemoryStream(File.ReadAllBytes(fileName)));
			SheetName = Workbook.GetSheetName(Workbook.ActiveSheetIndex);
		}

		/// <summary>現在のシート（アクティブなシート）の名前です。</summary>
		public string SheetName { get; private set; }

		/// <summary>開いたブックです。</summary>
		internal IWorkbook Workbook { get; private set; }
	}
}
