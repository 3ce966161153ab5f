using System;
using System.Collections.Generic;
using System.Drawing;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// セル範囲（開始・終了の列と行）です。
	/// </summary>
	public class CellRange
	{
		/// <summary>開始列です。</summary>
		public int sx;
		/// <summary>開始行です。</summary>
		public int sy;
		/// <summary>終了列です。</summary>
		public int ex;
		/// <summary>終了行です。</summary>
		public int ey;
	}

	/// <summary>
	/// ハイパーリンクです。
	/// </summary>
	public class Hyperlink
	{
		/// <summary>リンクのあるセル範囲です。</summary>
		public CellRange cellPosition;
		/// <summary>リンク先です。</summary>
		public string hyperlink;
	}

	/// <summary>
	/// 入力規則の種類です。
	/// </summary>
	public enum DataValidationType
	{
		/// <summary>すべての値です。</summary>
		Any = 0,
		/// <summary>整数です。</summary>
		WholeNumber = 1,
		/// <summary>小数点数です。</summary>
		Decimal = 2,
		/// <summary>リストです。</summary>
		List = 3,
	}

	/// <summary>
	/// 入力規則の比較演算子です。
	/// </summary>
	public enum DataValidationOperator
	{
		/// <summary>次の値の間です。</summary>
		Between = 0,
		/// <summary>次の値以上です。</summary>
		GreaterThanOrEqual = 6,
		/// <summary>次の値以下です。</summary>
		LessThanOrEqual = 7,
	}

	/// <summary>
	/// 入力規則です。
	/// </summary>
	public class DataValidation
	{
		/// <summary>種類です。</summary>
		public DataValidationType type;
		/// <summary>比較演算子です。</summary>
		public DataValidationOperator _operator;
		/// <summary>最小値です。</summary>
		public double min;
		/// <summary>最大値です。</summary>
		public double max;
		/// <summary>リストの値です。</summary>
		public string[] data;
		/// <summary>エラーメッセージです。</summary>
		public string error;
		/// <summary>規則のあるセル範囲です。</summary>
		public List<CellRange> cellPositions = new List<CellRange>();
	}

	/// <summary>
	/// 条件付き書式の書式です（指定のない値は -1）。
	/// </summary>
	public class Formatting : CellAttrInfo
	{
		/// <summary>太字（1 あり、0 なし、-1 指定なし）です。</summary>
		public int b = -1;
		/// <summary>斜体です。</summary>
		public int i = -1;
		/// <summary>下線です。</summary>
		public int u = -1;
		/// <summary>取消線です。</summary>
		public int strike = -1;
		/// <summary>文字の色（BGR）です。</summary>
		public long rgb = -1;
		/// <summary>文字の色（パレット番号）です。</summary>
		public long indexed = -1;
		/// <summary>表示形式です。</summary>
		public string formatCode;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public Formatting()
		{
			fls = -1;
			dgLeft = dgRight = dgTop = dgBottom = -1;
		}

		/// <summary>
		/// 複製を返します。
		/// </summary>
		public Formatting CopyTo()
		{
			return (Formatting)MemberwiseClone();
		}
	}

	/// <summary>
	/// 条件付き書式の規則です。
	/// </summary>
	public class ConditionalFormattingRule
	{
		/// <summary>条件が成り立つときの書式です。</summary>
		public Formatting dxf;
		/// <summary>条件が成り立つセルです。</summary>
		public Point[] fitPosition;
	}

	/// <summary>
	/// 条件付き書式です。
	/// </summary>
	public class ConditionalFormatting
	{
		/// <summary>規則です。</summary>
		public List<ConditionalFormattingRule> cfRules = new List<ConditionalFormattingRule>();
	}
}
