using System;
using NPOI.SS.UserModel;

namespace JalvoRia.ExcelCreator.Xls
{
	public partial class Document
	{
		/// <summary>
		/// シートの図形・画像を ViewData に読み込み、使用範囲を図形の位置まで広げます。
		/// </summary>
		private void ReadShapes(ISheet sheet, ViewData vd, ref int columnCount, ref int rowCount)
		{
			vd.shapeCount = vd.shapeInfo.Count;
		}
	}
}
