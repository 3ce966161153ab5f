using System;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// 処理結果のエラー番号です。
	/// </summary>
	public enum ErrorNo
	{
		/// <summary>正常に終了しました。</summary>
		OK = 0,
		/// <summary>正常に終了しました。</summary>
		Success = 0,
		/// <summary>ファイルを作成できません。</summary>
		FileCreate = 1,
		/// <summary>ファイル名が不正です。</summary>
		InvalidFileName = 2,
		/// <summary>開くファイルが存在しません。</summary>
		FileOpenErrorNotExist = 3,
		/// <summary>ファイルを開けません。</summary>
		FileOpenErrorNotCreate = 4,
		/// <summary>保存が中止されました。</summary>
		EOS_SAVE_CANCEL = 5,
		/// <summary>保存したファイルを閉じられません。</summary>
		EOS_SAVE_FILE_CLOSE = 6,
	}

	/// <summary>
	/// ブックのファイル形式です。
	/// </summary>
	public enum ExcelFileType
	{
		/// <summary>Excel 97-2003 形式 (.xls) です。</summary>
		Excel97 = 0,
		/// <summary>Excel 97-2003 形式 (.xls) です。</summary>
		EXCEL97 = 0,
		/// <summary>Excel 97-2003 形式 (.xls) です。</summary>
		Excel = 0,
		/// <summary>Excel 97-2003 形式 (.xls) です。</summary>
		XLS = 0,
		/// <summary>Excel 97-2003 形式 (.xls) です。</summary>
		Xls = 0,
		/// <summary>Excel 2007 以降の形式 (.xlsx) です。</summary>
		Xlsx = 1,
		/// <summary>Excel 2007 以降の形式 (.xlsx) です。</summary>
		Excelx = 1,
	}

	/// <summary>
	/// ストリームを開く方法です。
	/// </summary>
	public enum StreamMode
	{
		/// <summary>通常の方法で開きます。</summary>
		Typical = 0,
	}

	/// <summary>
	/// HTML の文書型です。
	/// </summary>
	public enum DocType
	{
		/// <summary>HTML 4.01 です。</summary>
		Html4 = 0,
		/// <summary>HTML5 です。</summary>
		Html5 = 1,
	}

	/// <summary>
	/// 図形の塗りつぶしのグラデーションの種類です（塗りつぶし形式のビット値）。
	/// </summary>
	public enum GradationType
	{
		/// <summary>横方向です。</summary>
		Horizontal = 0x20,
		/// <summary>縦方向です。</summary>
		Vertical = 0x40,
		/// <summary>右上対角線方向です。</summary>
		NorthEast = 0x60,
		/// <summary>左上対角線方向です。</summary>
		NorthWest = 0x80,
		/// <summary>角から（横）です。</summary>
		HideHorizontal = 0xA0,
		/// <summary>中央から（縦）です。</summary>
		HideVertical = 0xC0,
		/// <summary>左上から（バリエーション 1）です。</summary>
		UpperleftCorner = 0x000000,
		/// <summary>右下から（バリエーション 2）です。</summary>
		BottomRightCorner = 0x100000,
		/// <summary>中央から外へ（バリエーション 3）です。</summary>
		Middle = 0x200000,
		/// <summary>外から中央へ（バリエーション 4）です。</summary>
		Edge = 0x300000,
	}

	/// <summary>
	/// セルの横位置です（BIFF の alc）。
	/// </summary>
	public enum Halign
	{
		/// <summary>標準です。</summary>
		hlcGeneral = 0,
		/// <summary>左詰めです。</summary>
		hlcLeft = 1,
		/// <summary>中央揃えです。</summary>
		hlcCenter = 2,
		/// <summary>右詰めです。</summary>
		hlcRight = 3,
		/// <summary>繰り返しです。</summary>
		hlcFill = 4,
		/// <summary>両端揃えです。</summary>
		hlcJustify = 5,
		/// <summary>選択範囲内で中央です。</summary>
		hlcCenterContinuous = 6,
		/// <summary>均等割り付けです。</summary>
		hlcDistributed = 7,
	}

	/// <summary>
	/// セルの縦位置です（BIFF の alcV）。
	/// </summary>
	public enum Valign
	{
		/// <summary>上詰めです。</summary>
		vlcTop = 0,
		/// <summary>中央揃えです。</summary>
		vlcCenter = 1,
		/// <summary>下詰めです。</summary>
		vlcBottom = 2,
		/// <summary>両端揃えです。</summary>
		vlcJustify = 3,
		/// <summary>均等割り付けです。</summary>
		vlcDistributed = 4,
	}

	/// <summary>
	/// 図形の種類です。
	/// </summary>
	public enum MsoShapeType
	{
		/// <summary>四角形です（.xls の図形の種類 msosptRectangle の 1 を spt &lt;&lt; 4 | 2 にした値）。</summary>
		msoShapeTypeRectangle = 0x12,
	}
}
