using System;
using System.Collections.Generic;
using System.Drawing;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// シート 1 枚分の表示・印刷データです。
	/// Document が読み込み、View.MakeItem が印刷単位の値を設定します。
	/// </summary>
	public class ViewData
	{
		/// <summary>シート番号です。</summary>
		public int sheetNo;
		/// <summary>シート名です。</summary>
		public string sheetName;
		/// <summary>表示されているシートかどうかです。</summary>
		public bool isVisible = true;
		/// <summary>MakeItem が完了したかどうかです。</summary>
		public bool isComplete;
		/// <summary>出力するページの範囲です（0 はすべて）。</summary>
		public int area;

		/// <summary>標準フォント名です。</summary>
		public string defFontName;
		/// <summary>標準フォントのポイントです。</summary>
		public double defFontPoint;
		/// <summary>標準フォントのスタイルです。</summary>
		public int defFontStyle;
		/// <summary>標準フォントの下線です。</summary>
		public int defFontULine;

		/// <summary>列幅（1/256 文字）です。</summary>
		public int[] widthOrg;
		/// <summary>行の高さ（1/100 ポイント）です。</summary>
		public int[] heightOrg;
		/// <summary>列幅（ピクセル）です。</summary>
		public int[] cellWidth;
		/// <summary>行の高さ（ピクセル）です。</summary>
		public int[] cellHeight;

		/// <summary>セルの数です。</summary>
		public int dataCount;
		/// <summary>セルです（行、列の順）。</summary>
		public List<CellData> cellData = new List<CellData>();
		/// <summary>セルの書式です。</summary>
		public List<CellAttrInfo> attrInfo = new List<CellAttrInfo>();
		/// <summary>フォントです。</summary>
		public List<FontInfo> fontInfo = new List<FontInfo>();
		/// <summary>結合セル（X, Y が先頭、Width, Height が最終の列・行）です。</summary>
		public Rectangle[] mergeRectArray;

		/// <summary>図形の数です。</summary>
		public int shapeCount;
		/// <summary>図形です。</summary>
		public List<ShapeInfo> shapeInfo = new List<ShapeInfo>();

		/// <summary>用紙名です。</summary>
		public string paperName;
		/// <summary>用紙サイズ（0.1mm）です。</summary>
		public Size paperInfo;
		/// <summary>用紙の幅（0.1mm）です。</summary>
		public int paperWidthOrg;
		/// <summary>用紙の高さ（0.1mm）です。</summary>
		public int paperHeightOrg;
		/// <summary>用紙の向き（0 は横）です。</summary>
		public int orientation = 1;
		/// <summary>拡大縮小率（%）です。</summary>
		public int scale = 100;
		/// <summary>余白（左、上、右、下: mm）です。</summary>
		public Rectangle marginOrg;
		/// <summary>ヘッダーの余白（0.1mm）です。</summary>
		public int headerOrg;
		/// <summary>フッターの余白（0.1mm）です。</summary>
		public int footerOrg;
		/// <summary>ヘッダーの文字列です。</summary>
		public string headerString;
		/// <summary>フッターの文字列です。</summary>
		public string footerString;
		/// <summary>ページ中央（ビット 1 水平、ビット 2 垂直）です。</summary>
		public int center;
		/// <summary>ページの方向（1 は左から右）です。</summary>
		public int order;
		/// <summary>印刷範囲（X, Y が先頭、Width, Height が最終の列・行）です。</summary>
		public Rectangle[] printAreas;
		/// <summary>印刷タイトル（なしは -1）です。</summary>
		public Rectangle printTitle = new Rectangle(-1, -1, -1, -1);
		/// <summary>列の改ページ位置です（最後は終端）。</summary>
		public List<int> breakV = new List<int>();
		/// <summary>行の改ページ位置です（最後は終端）。</summary>
		public List<int> breakH = new List<int>();

		/// <summary>用紙の幅（ピクセル）です。</summary>
		public int paperWidth;
		/// <summary>用紙の高さ（ピクセル）です。</summary>
		public int paperHeight;
		/// <summary>余白（ピクセル）です。</summary>
		public Rectangle marginArea;
		/// <summary>ヘッダーの余白（ピクセル）です。</summary>
		public int headerMargin;
		/// <summary>フッターの余白（ピクセル）です。</summary>
		public int footerMargin;
		/// <summary>描画位置の補正です。</summary>
		public Point offset;
		/// <summary>各ページのセル範囲です。</summary>
		public List<Rectangle> pageRect = new List<Rectangle>();
		/// <summary>ページ数です。</summary>
		public int pageRectCount;
		/// <summary>各ページの印刷タイトル範囲です。</summary>
		public List<Rectangle> pagePrintTitle = new List<Rectangle>();

		/// <summary>条件付き書式です。</summary>
		public ConditionalFormatting[] conditionalFormattings;
		/// <summary>入力規則です。</summary>
		public DataValidation[] dataValidations;
		/// <summary>ハイパーリンクです。</summary>
		public Hyperlink[] hyperlinks;
	}

	/// <summary>
	/// セル 1 つ（結合セルは範囲）のデータです。
	/// </summary>
	public class CellData
	{
		/// <summary>セル範囲（X, Y が先頭、Width, Height が最終の列・行）です。</summary>
		public Rectangle start;
		/// <summary>描画する座標（ピクセル）です。</summary>
		public Rectangle end;
		/// <summary>印刷タイトルとして描画する座標です。</summary>
		public Rectangle printTitleEnd;
		/// <summary>Document の格納位置です（-1 は値・書式なし）。</summary>
		public int pos = -1;
		/// <summary>値の種類（0 文字列、2 数値、3 数式、4 日付、5 論理値）です。</summary>
		public int type;
		/// <summary>表示形式の文字列です。</summary>
		public string fmt;
		/// <summary>数式です。</summary>
		public string formula;
		/// <summary>数値の符号（1 正、0 ゼロ、-1 負）です。</summary>
		public int sign;
		/// <summary>名前定義されたセルかどうかです。</summary>
		public bool isNamedCell;
		/// <summary>数式が再計算できるかどうかです。</summary>
		public bool isValidFormula;
	}

	/// <summary>
	/// セルの書式（BIFF の XF レコードに相当）です。
	/// </summary>
	public class CellAttrInfo
	{
		/// <summary>フォントの番号です。</summary>
		public int ifnt;
		/// <summary>表示形式の番号です。</summary>
		public int ifmt;
		/// <summary>ロックされているかどうか（1 ロック、0 なし）です。</summary>
		public short fLocked = 1;
		/// <summary>横位置（Halign）です。</summary>
		public int alc;
		/// <summary>折り返して全体を表示するかどうかです。</summary>
		public short fWrap;
		/// <summary>縦位置（Valign）です。</summary>
		public int alcV = 2;
		/// <summary>文字の方向（1 縦書き、2 左 90 度、3 右 90 度）です。</summary>
		public int alcO;
		/// <summary>回転角度（0～180、255 は縦書き）です。</summary>
		public int trot;
		/// <summary>インデントです。</summary>
		public int cIndent;
		/// <summary>縮小して全体を表示するかどうかです。</summary>
		public int fShrinkToFit;
		/// <summary>左罫線の種類です。</summary>
		public short dgLeft;
		/// <summary>右罫線の種類です。</summary>
		public short dgRight;
		/// <summary>上罫線の種類です。</summary>
		public short dgTop;
		/// <summary>下罫線の種類です。</summary>
		public short dgBottom;
		/// <summary>斜線の種類です。</summary>
		public int dgDiag;
		/// <summary>斜線の方向（1 右下がり、2 右上がり、3 両方）です。</summary>
		public int grbitDiag;
		/// <summary>左罫線の色です。</summary>
		public int icvLeft;
		/// <summary>右罫線の色です。</summary>
		public int icvRight;
		/// <summary>上罫線の色です。</summary>
		public int icvTop;
		/// <summary>下罫線の色です。</summary>
		public int icvBottom;
		/// <summary>斜線の色です。</summary>
		public int icvDiag;
		/// <summary>塗りつぶしのパターン（1 単色）です。</summary>
		public short fls;
		/// <summary>パターンの色です。</summary>
		public int icvFore;
		/// <summary>背景の色です。</summary>
		public int icvBack;
	}

	/// <summary>
	/// フォントです。
	/// </summary>
	public class FontInfo
	{
		/// <summary>フォント名です。</summary>
		public string fontName;
		/// <summary>ポイントです。</summary>
		public double fontPoint;
		/// <summary>スタイル（1 太字、2 斜体、4 取消線、8 上付き、16 下付き）です。</summary>
		public int fontStyle;
		/// <summary>下線（1 一重、2 二重）です。</summary>
		public int fontULine;
		/// <summary>色です。</summary>
		public int fontColor;
	}

	/// <summary>
	/// 文字列の 1 区間（同じ書式の文字）です。
	/// </summary>
	public class TextInfo
	{
		/// <summary>文字列です。</summary>
		public string text = "";
		/// <summary>値の種類（1 は数値）です。</summary>
		public int type;
		/// <summary>フォント名です。</summary>
		public string fontName;
		/// <summary>ポイントです。</summary>
		public double fontPoint;
		/// <summary>スタイルです。</summary>
		public int fontStyle;
		/// <summary>下線です。</summary>
		public int fontULine;
		/// <summary>色（パレット番号または BGR）です。</summary>
		public int fontColor;
		/// <summary>表示形式などで決まる文字の色です。</summary>
		public Color textColor = Color.Empty;
	}

	/// <summary>
	/// 図形の線です。
	/// </summary>
	public class ShapeLine
	{
		/// <summary>線の太さ（EMU）です。</summary>
		public int width;
		/// <summary>線の形式（下位 4 ビットが線種、0x10～0x50 が一重・二重などの線、0 は線なし）です。</summary>
		public uint style;
		/// <summary>線の色です。</summary>
		public Color foreColor;
		/// <summary>線の背景色です。</summary>
		public Color backColor;
		/// <summary>始点の矢印の形式（1 三角、2 ステルス、3 ひし形、4 円、5 開いた矢印）です。</summary>
		public byte arrowStyleS;
		/// <summary>終点の矢印の形式です。</summary>
		public byte arrowStyleE;
		/// <summary>始点の矢印のサイズ（0xC0 のビットが長さ、0x30 が幅: 0 小、1 中、2 大）です。</summary>
		public byte arrowSizeS;
		/// <summary>終点の矢印のサイズです。</summary>
		public byte arrowSizeE;
	}

	/// <summary>
	/// 図形の塗りつぶしです。
	/// </summary>
	public class ShapeFill
	{
		/// <summary>塗りつぶしの形式（0 単色、0xFF なし、0x3F00 はパターン、4 | 0x10 | GradationType はグラデーション）です。</summary>
		public uint style;
		/// <summary>前景色です。</summary>
		public Color foreColor;
		/// <summary>背景色です。</summary>
		public Color backColor;
	}

	/// <summary>
	/// 図形の OLE オブジェクトです。
	/// </summary>
	public class ShapeObject
	{
		/// <summary>OLE オブジェクトの画像（EMF）です。</summary>
		public byte[] oleImage;
	}

	/// <summary>
	/// 図形の文字です。
	/// </summary>
	public class ShapeText
	{
		/// <summary>Document の格納位置です（-1 は文字なし）。</summary>
		public int pos = -1;
		/// <summary>横位置です。</summary>
		public int alcH;
		/// <summary>縦位置です。</summary>
		public int alcV;
		/// <summary>文字の方向です。</summary>
		public int alcO97;
		/// <summary>余白（0.1mm）です。</summary>
		public Rectangle margin;
	}

	/// <summary>
	/// 図形・画像です。
	/// </summary>
	public class ShapeInfo
	{
		/// <summary>図形の種類（.xls は spt &lt;&lt; 4 | 2、.xlsx は ST_ShapeType、画像は 0x4B2）です。</summary>
		public int shapeType;
		/// <summary>描画の種類（.xlsx のコネクタは 3）です。</summary>
		public int drawType;
		/// <summary>位置（X, Y が先頭、Width, Height が最終の列・行）です。</summary>
		public Rectangle rect;
		/// <summary>セル内の位置（.xls は列の 1/1024 と行の 1/256、.xlsx は 96 dpi のピクセル）です。</summary>
		public Rectangle rectRelative;
		/// <summary>回転角度（度、時計回り）です。</summary>
		public int angle;
		/// <summary>左右反転です。</summary>
		public bool flipH;
		/// <summary>上下反転です。</summary>
		public bool flipV;
		/// <summary>調整ハンドル 1（図形の 1/21600）です。</summary>
		public int yellowPoint1;
		/// <summary>調整ハンドル 2 です。</summary>
		public int yellowPoint2;
		/// <summary>画像です。</summary>
		public byte[] image;
		/// <summary>画像の種類です。</summary>
		public Type imageType;
		/// <summary>線です。</summary>
		public ShapeLine shapeLine = new ShapeLine();
		/// <summary>塗りつぶしです。</summary>
		public ShapeFill shapeFill = new ShapeFill();
		/// <summary>OLE オブジェクトです。</summary>
		public ShapeObject shapeObject = new ShapeObject();
		/// <summary>文字です。</summary>
		public ShapeText shapeText = new ShapeText();
	}

	/// <summary>
	/// 印刷ページの情報です。
	/// </summary>
	public class PageData
	{
		/// <summary>シート番号です。</summary>
		public int sheetNo;
		/// <summary>シート内のページ番号です。</summary>
		public int pageNo;
	}

	/// <summary>
	/// 出力するページの範囲です（下位 16 ビットが開始、上位 16 ビットが終了、0 は制限なし）。
	/// </summary>
	public class FromTo
	{
		private int from;
		private int to;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public FromTo(int area)
		{
			from = area & 0xFFFF;
			to = (area >> 16) & 0xFFFF;
		}

		/// <summary>
		/// ページが範囲内かどうかを返します。
		/// </summary>
		public bool Check(int page)
		{
			return (from == 0 || page >= from) && (to == 0 || page <= to);
		}
	}
}
