namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// セルの罫線の種類です（BIFF の罫線の値をそのまま持ちます）。
	/// </summary>
	public enum BorderStyle
	{
	}
}
