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
		/// コンストラクタです。ブックを開きます（開けないときは Workbook が null です）。
		/// </summary>
		/// <param name="fileName">ブックのファイル名です。</param>
		public XlsCore(string fileName)
		{
			try
			{
				Workbook = WorkbookFactory.Create(new MemoryStream(File.ReadAllBytes(fileName)));
				SheetName = Workbook.GetSheetName(Workbook.ActiveSheetIndex);
			}
			catch
			{
				Workbook = null;
			}
		}

		/// <summary>現在のシート（アクティブなシート）の名前です。</summary>
		public string SheetName { get; private set; }

		/// <summary>開いたブックです。</summary>
		internal IWorkbook Workbook { get; private set; }
	}
}
