/*
 * Turns worksheets loaded through an XlsCore into HTML table markup. A Document holds the parsed
 * sheet data, a View lays out items and builds fill patterns, and TableCreator emits each table.
 * Callers set options through write-only properties, then call GetHtml, GetHtmlArray, GetHtmlPage
 * or SaveAs; GetHtml and GetHtmlArray load sheets into document.ViewData before any table is
 * built. Every table passes through CreateTable, which runs WriteTableData, then WriteImage, then
 * WriteDataValidation when editMode is not 0, and finally WriteConditionalFormatting, so each
 * later writer can override or delete styles set earlier. Cell attributes and text are read by
 * seeking the shared document to each cell's pos, and the patterns cache lasts for one CreateTable
 * call.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Text;
using System.Web;

using JalvoRia.Html;

namespace JalvoRia.ExcelCreator.Xls
{
    using BorderStyle = JalvoRia.Html.BorderStyle;
    using FontStyle = JalvoRia.Html.FontStyle;
    using FontVariant = JalvoRia.Html.FontVariant;
    using FontWeight = JalvoRia.Html.FontWeight;
    using TextAlign = JalvoRia.Html.TextAlign;
    using VerticalAlign = JalvoRia.Html.VerticalAlign;
    using ValueType = JalvoRia.Html.ValueType;
    using SelectMethod = JalvoRia.Html.SelectMethod;
    using TableZone = JalvoRia.Html.TableZone;
    using TableCreator = JalvoRia.Html.TableCreator;

    /// <summary>
    /// Excelドキュメントの情報をHTMLデータに変換する
    /// </summary>
    public class HtmlCreator : IDisposable
    {
        /// <summary>
        /// Replaced by a new View in GetHtml and GetHtmlArray. GetHtmlPage creates none, so the
        /// fill patterns WritePattern builds during GetHtmlPage come from the view left by one of
        /// those earlier calls.
        /// </summary>
        private View view = null;
        private Document document = null;
        private XlsCore xlsCore = null;
        /// <summary>
        /// Compared against the EDIT_MODE_ constants at the end of the class; WriteTableData,
        /// WriteDataValidation and WriteConditionalFormatting each use it to decide per cell
        /// whether an input type or validation is emitted. A value matching none of the constants
        /// still makes CreateTable run WriteDataValidation, but none of its conditions match, so
        /// only formula cells get an input type.
        /// </summary>
        private int editMode = 0;
        /// <summary>
        /// Percentage applied to column widths, row heights, font sizes and image offsets with
        /// integer arithmetic; 100 leaves them unchanged, and a 64-pixel column at 150 becomes 64 *
        /// 150 / 100 = 96px.
        /// </summary>
        private int tableScale = 100;
        /// <summary>
        /// Only GetHtml reads it: a value above 0 overwrites the selected sheet's scale before
        /// MakeItem, and that scale also feeds the font-size and image-offset calculations; 0 or
        /// less keeps the sheet's own scale.
        /// </summary>
        private int pageZoom = 0;
        /// <summary>
        /// Chooses the client-side date pattern in getDateFormat: 1 gives the year-month-day
        /// pattern with Japanese unit characters, 2 the hyphen form, any other value the slash
        /// form.
        /// </summary>
        private int dateFormat = 0;
        /// <summary>
        /// Ranges made editable when editMode is 2. SetNamedCells reads X and Y as the first column
        /// and row, and Width and Height as the last column and row, inclusive, with -1 meaning the
        /// range ends where it starts.
        /// </summary>
        private Rectangle[] namedCells = null;
        /// <summary>
        /// When null or empty, GetHtml loads only the XlsCore's current sheet; otherwise it also
        /// loads these sheets and passes their cell texts as JSON to the table through
        /// RefSheetData.
        /// </summary>
        private string[] refSheets = null;
        /// <summary>
        /// Holds four margins rather than a rectangle: X is left, Y top, Width right, Height
        /// bottom, written in CSS order top right bottom left. The default (1, 0, 0, 0) becomes
        /// "0px 0px 0px 1px"; the margins are added to the reported table size, and X and Y shift
        /// image positions.
        /// </summary>
        private Rectangle tableMargin = new Rectangle(1, 0, 0, 0);
        /// <summary>
        /// Background for cells whose formula is flagged invalid; with Color.Empty no background is
        /// written, but such a cell is still made NoInput.
        /// </summary>
        private Color errorFormulaCellColor = Color.Gray;
        private bool reCalcValue = false;
        /// <summary>
        /// Empty means images are embedded as base64 data URIs. Otherwise WriteImage maps this
        /// virtual path through the current HttpContext, writes files with a .png extension there
        /// and links them, falling back to base64 when any step throws, for example when no request
        /// context exists.
        /// </summary>
        private string imagePath = "";
        private bool showHeaderFooter = true;
        private bool hyperlinkEnabled = true;
        /// <summary>
        /// Overwritten by every CreateTable with the size WriteTableData summed, so after
        /// GetHtmlArray it reports only the last table built. Width and height include the margins.
        /// </summary>
        private Size tableSize = new Size(0, 0);
        /// <summary>
        /// Maps a fill key (style, foreground, background) to base64 BMP data, so each distinct
        /// pattern is rendered and added to the stylesheet once per table. WriteTableData creates
        /// it and CreateTable clears it, so WritePattern can only run after WriteTableData has
        /// created it.
        /// </summary>
        private Dictionary<string, string> patterns = null;
        private Point limitCellPosition = new Point(-1, -1);
        private DocType docType = DocType.Html5;
        private string title = "ExcelCreator 2016";
        private string scriptPath = "./Scripts/";
        private List<string> htmlHeader = new List<string>();
        /// <summary>
        /// Head template for the HTML 4.01 document type: {0} takes the title, {1} the extra header
        /// lines from AddHeader, and {2} the script path that prefixes the jQuery UI stylesheet
        /// link.
        /// </summary>
        private const string docType4 = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n<title>{0}</title>\n{1}<link rel=\"stylesheet\" type=\"text/css\" href=\"{2}ui/css/redmond/jquery-ui-1.10.0.custom.min.css\" />\n</head>\n";
        /// <summary>
        /// Same placeholders as docType4, for the HTML5 document type with the shorter charset meta
        /// element.
        /// </summary>
        private const string docType5 = "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"UTF-8\">\n<title>{0}</title>\n{1}<link rel=\"stylesheet\" type=\"text/css\" href=\"{2}ui/css/redmond/jquery-ui-1.10.0.custom.min.css\" />\n</head>\n";
        /// <summary>
        /// Script tags SaveAs writes between the closing head tag and the body tag, each prefixed
        /// with {0} = scriptPath; GetScriptString builds a similar list that also includes
        /// formula.js.
        /// </summary>
        private const string script = "<script type=\"text/javascript\" src=\"{0}jquery-1.9.0.min.js\"></script>\n<script type=\"text/javascript\" src=\"{0}ui/js/jquery-ui-1.10.0.custom.min.js\"></script>\n<script type=\"text/javascript\" src=\"{0}ui/i18n/jquery.ui.datepicker-ja.js\"></script>\n<script type=\"text/javascript\" src=\"{0}tablecreator.js\"></script>\n";
        private const string body = "<body>\n";
        private const string footer = "</body>\n</html>\n";
        protected bool disposed = false;
        /// <summary>
        /// Pairs a sheet name with the JSON grid of its cell texts from CreateJsonFromValue;
        /// GetHtml builds one for each referenced sheet, and CreateTable hands each to
        /// TableCreator.AddReferenceVariable under the sheet name.
        /// </summary>
        internal class RefSheetData
        {
            public string sheetName = null;
            public string sheetData = null;
        };

		/// <summary>
		/// Serialized with DataContractJsonSerializer, so only the DataMember fields appear;
		/// GetHtmlPage puts the JSON inside an HTML comment ahead of the first page it returns.
		/// </summary>
		[DataContract]
		[Serializable]
		private class WebPagesAttribute
		{
			[DataMember]
			public string PaperName = null;
			[DataMember]
			public SizeF PaperSize;
			[DataMember]
			public int Orientation = 0;
		}

        /// <summary>
        /// Htmlドキュメントを生成するクラス
        /// </summary>
        public HtmlCreator()
        {
        }

        /// <summary>
        /// HtmlCreatorオブジェクトを生成する
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public HtmlCreator(string fileName)
            : this(new XlsCore(fileName))
        {
        }

        /// <summary>
        /// HtmlCreatorオブジェクトを生成する
        /// </summary>
        /// <param name="xlsCore">入力XlsCoreオブジェクト</param>
        public HtmlCreator(XlsCore xlsCore)
        {
            // The same XlsCore is read by every GetHtml and GetHtmlArray call; Dispose does not
            // release it.
            this.xlsCore = xlsCore;

            //文書情報を生成
            document = new Document("HtmlCreator");

            // The file type set here selects branches later: GetHtml loads sheets only when it is
            // not Xlsx, GetColorString treats colors as palette indexes for Excel97, WriteImage
            // reads shape anchors as fractions of a cell for Excel97, and getFormat drops
            // backslashes only for Xlsx.
            document.ExcelFileType = ExcelFileType.Excel97;
        }

        /// <summary>
        /// リソースを解放します
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リソース割り当て解除処理
        /// </summary>
        /// <param name="disposing">マネージリソースを解放する場合はtrueを指定します</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls harmless, so the document is disposed at most
            // once; with disposing false only the flag is set.
            if (disposed == false)
            {
                if (disposing == true && document != null)
                {
                    document.Dispose();
                }

                disposed = true;
            }
        }
        /// <summary>editModeを更新する
        /// </summary>
        /// <remarks>editModeは編集可能なセルを制御する。
        /// <para>EDIT_MODE_VALUE_USABLE (0)：入力規則を出力しない</para>
        /// <para>EDIT_MODE_VALUE_CHECK (1)：Locked属性がfalseのセルのみ編集可能にする</para>
        /// <para>EDIT_MODE_VALUE_CHECK_NAMEDCELLS (2)：NamedCellsに指定したセル範囲のみ編集可能にする</para>
        /// <para>EDIT_MODE_VALUE_CHECK_LIMIT (64)：10列・15行より左上のセルのみ編集可能にする</para>
        /// <para>EDIT_MODE_VALUE_CHECK_FORCE (99)：すべてのセルを編集可能にする</para>
        /// </remarks>
        public int EditMode
        {
            set
            {
                editMode = value;
            }
        }

        /// <summary>TableScaleを更新する
        /// </summary>
        public int TableScale
        {
            set
            {
                tableScale = value;
            }
        }
        /// <summary>PageZoomを更新する
        /// </summary>
        public int PageZoom
        {
            set
            {
                pageZoom = value;
            }
        }

        /// <summary>HTML内のテーブルサイズを取得する
        /// </summary>
        public Size TableSize
        {
            get
            {
                return tableSize;
            }
        }

        /// <summary>
        /// HTMLの余白サイズを設定する
        /// </summary>
        public Rectangle TableMargin
        {
            set
            {
                tableMargin = value;
            }
        }

        /// <summary>Html上の表示形式を日付フォーマットに設定する
        /// </summary>
        public int DateFomart
        {
            set
            {
                dateFormat = value;
            }
        }

        /// <summary>編集可能にする名前定義セルの範囲を設定する
        /// </summary>
        public Rectangle[] NamedCells
        {
            set
            {
                namedCells = value;
            }
        }

        /// <summary>他シートのセルを参照するシートを設定する
        /// </summary>
        /// <remarks>設定しない場合、現在のシートのみ読み込む</remarks>
        public string[] RefSheets
        {
            set
            {
                refSheets = value;
            }
        }

        /// <summary>再演算の有無を設定する。
        /// </summary>
        /// <remarks>
        /// Excelブックに関数が埋め込まれている場合、出力するファイルの再演算の有無を設定します。
        /// </remarks>
        public bool ReCalcValue
        {
            set
            {
                reCalcValue = value;
            }
        }
        /// <summary>再演算で計算エラーが発生した場合の、背景色を設定する
        /// </summary>
        public Color ErrorFormulaCellColor
        {
            set
            {
                errorFormulaCellColor = value;
            }
        }
        /// <summary>
        /// 出力するHTMLの画像をファイルに出力する場合の保存先パスを指定する
        /// 指定しない場合はBase64文字列として埋め込む
        /// </summary>
        public string ImagePath
        {
            set
            {
                imagePath = value;
            }
        }

        /// <summary>HTMLドキュメントの種類を設定する
        /// </summary>
        public DocType DocType
        {
            set
            {
                docType = value;
            }
        }
        /// <summary>
        /// HTML内で参照するスクリプトファイルのパスを指定する。
        /// スクリプトファイルの一覧
        /// jquery-1.9.0.min.js
        /// ui/js/jquery-ui-1.10.0.custom.min.js
        /// ui/i18n/jquery.ui.datepicker-ja.js
        /// tablecreator.js
        /// </summary>
        public string ScriptPath
        {
            set
            {
                scriptPath = value;
            }
		}
		/// <summary>
		/// Htmlのtitleを指定
		/// </summary>
        public string HtmlTitle
        {
            set
            {
                title = value;
            }
        }
        /// <summary>HTMLドキュメントのheadタグ内で指定するヘッダの追加
        /// </summary>
        /// <param name="header">HTMLドキュメントに追加するヘッダ</param>
        public void AddHeader(IList<string> header)
        {
            // Replaces any header lines given earlier rather than appending to them, and copies
            // the list so later changes by the caller are not seen; SaveAs writes each entry on
            // its own line inside head.
            htmlHeader = new List<string>(header);
        }

        internal bool ShowHeaderFooter
        {
            set
            {
                showHeaderFooter = value;
            }
        }

        internal bool HyperlinkEnabled
        {
            set
            {
                hyperlinkEnabled = value;
            }
        }

        /// <summary>
        /// Htmlドキュメントの閲覧用スクリプト文字列を取得する
        /// </summary>
        /// <returns>HTMLドキュメントの閲覧用スクリプト文字列のstring型データ</returns>
        public string GetScriptString(string scriptPath, bool printCode)
        {
            string retValue = "";
            // Only the last character is checked, so scriptPath must be non-empty here, unlike
            // SaveAs, which tests the length first; "./js" becomes "./js/".
            if (scriptPath[scriptPath.Length - 1] != '/')
            {
                scriptPath += "/";
            }
            retValue += "<script type=\"text/javascript\" src=\"" + scriptPath + "jquery-1.9.0.min.js\"></script>\n";
            retValue += "<script type=\"text/javascript\" src=\"" + scriptPath + "ui/js/jquery-ui-1.10.0.custom.min.js\"></script>\n";
            retValue += "<script type=\"text/javascript\" src=\"" + scriptPath + "ui/i18n/jquery.ui.datepicker-ja.js\"></script>\n";
            retValue += "<script type=\"text/javascript\" src=\"" + scriptPath + "formula.js\"></script>\n";
            retValue += "<script type=\"text/javascript\" src=\"" + scriptPath + "tablecreator.js\"></script>\n";
            // With printCode the generated page focuses itself and opens the browser print dialog
            // once loading finishes.
            if (printCode)
            {
                retValue += "<script type=\"text/javascript\">\n";
                retValue += "window.onload = function(){\n";
                retValue += "\tfocus();\n";
                retValue += "\tprint();\n";
                retValue += "\t}\n";
                retValue += "</script>\n";
            }
            return retValue;
        }

        /// <summary>
        /// HTMLに適用する初期値を取得する
        /// </summary>
        /// <remarks>
        /// <para>列名と行番号を表示した空の表のHTMLを取得する</para>
        /// </remarks>
        /// <returns>HTML文字列</returns>
        public string GetDefaultHtml()
        {
            return GetDefaultHtml(10, 10);
        }
        /// <summary>HTMLに適用する初期値を取得する
        /// </summary>
        /// <remarks>
        /// <para>列名と行番号を表示した空の表のHTMLを取得する</para>
        /// </remarks>
        /// <returns>HTML文字列</returns>
        public string GetDefaultHtml(int col, int row)
        {
            // The table id matches defaultTableName, which SaveAs also uses.
            TableCreator tablecreator = new TableCreator("excelcreator", col, row, 1, 0, 1, 0);

            //列幅の初期値は72px、行高さの初期値は30px
            tablecreator.SetColWidth(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0, "72px");
            // The Column call targets column 0, where the row numbers are written below, giving it
            // 30px instead of the 72px set for the whole area.
            tablecreator.SetColWidth(SelectMethod.Column, TableZone.Body, 0, 0, 0, "30px");
            tablecreator.SetRowHeight(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0, "30px");

            //セル区切り線
            tablecreator.SetBorder(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0, "1px", "#E1E8F0", BorderStyle.Solid);

            //標準フォント
            tablecreator.SetFont(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0
                                        , FontStyle.Regular, FontVariant.Normal, FontWeight.Normal, "14px"
                                        , null, "ＭＳ Ｐ ゴシック");

            //列名の表示
            tablecreator.SetBackGroundColor(SelectMethod.Row, TableZone.Body, 0, 0, 0, "#DFE3E8");
            // Row 0 gets its own border and centred text because it holds the column letters.
            tablecreator.SetBorder(SelectMethod.Row, TableZone.Body, 0, 0, 0, "1px", "#9EB6CE", BorderStyle.Solid);

            tablecreator.SetTextAlign(SelectMethod.Row, TableZone.Body, 0, 0, 0, TextAlign.Center);

            //列名を順番に入力する
            for (int _col = 1; _col < col; _col++)
            {
                // The label is one byte, 'A' + _col - 1, so column 1 gets "A" and column 26 gets
                // "Z"; labels stay letters only while col is at most 27.
                tablecreator.SetCellValue(SelectMethod.StandardWrite, TableZone.Body, 0, _col, 0, Encoding.UTF8.GetString(new byte[] { (byte)('A' + _col - 1) }));
            }

            //行名の表示
            tablecreator.SetBackGroundColor(SelectMethod.Column, TableZone.Body, 0, 0, 0, "#DFE3E8");
            tablecreator.SetBorder(SelectMethod.Column, TableZone.Body, 0, 0, 0, "1px", "#AAAAAA", BorderStyle.Solid);

            //行名の出力
            tablecreator.SetTextAlign(SelectMethod.Column, TableZone.Body, 0, 0, 0, TextAlign.Center);
            // Row labels start at 1 in column 0, and the corner cell (0, 0) stays empty.
            for (int _row = 1; _row < row; _row++)
            {
                tablecreator.SetCellValue(SelectMethod.StandardWrite, TableZone.Body, 0, 0, _row, _row.ToString());
            }

            //HTMLの文字列を取得
            return tablecreator.GetHTML(0, 0, false, true);
        }

        /// <summary>HTMLドキュメントを指定したファイル名で出力する
        /// </summary>
        /// <param name="fileName">出力するファイル名</param>
        /// <returns>
        /// 正常に保存できた場合はErrorNo.Success、それ以外の場合はエラーコード
        /// </returns>
        public ErrorNo SaveAs(string fileName)
        {
            // FileMode.Create overwrites an existing file. The stream is not closed here because
            // SaveAs(Stream) disposes it through its StreamWriter.
            FileStream outStream = null;

            try
            {
                outStream = new FileStream(fileName, FileMode.Create);
            }
            catch (ArgumentException)
            {
                // ArgumentException comes from invalid path text such as an empty name; any other
                // failure, including a missing folder or denied access, maps to
                // FileOpenErrorNotCreate.
                return ErrorNo.FileOpenErrorNotExist;
            }
            catch
            {
                return ErrorNo.FileOpenErrorNotCreate;
            }
            return SaveAs(outStream);
        }

        /// <summary>HTMLドキュメントを指定したストリームに出力する
        /// </summary>
        /// <param name="stream">出力するstreamのオブジェクト</param>
        /// <returns>
        /// 正常に保存できた場合はErrorNo.Success、それ以外の場合はエラーコード
        /// </returns>
        public ErrorNo SaveAs(Stream stream)
        {
            if (stream == null)
            {
                return ErrorNo.FileOpenErrorNotCreate;
            }

            // Disposing the writer also closes the caller's stream, so the stream cannot be reused
            // after SaveAs returns. StreamWriter(Stream) writes UTF-8 without a byte order mark,
            // matching the charset both head templates declare.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                StringBuilder header = new StringBuilder("");

                foreach (string h in htmlHeader)
                {
                    header.Append(h);
                    header.Append("\n");
                }

                // The slash is appended to the field itself, so later calls see the extended path;
                // an empty path stays empty, and the script and stylesheet references become bare
                // relative names.
                if (scriptPath.Length > 0 && scriptPath[scriptPath.Length - 1] != '/')
                {
                    scriptPath += "/";
                }

                //ファイル出力
                switch (docType)
                {
                    // A DocType other than Html4 or Html5 writes no doctype, head or title, though
                    // the script tags, body and table still follow.
                    case DocType.Html4:
                        writer.Write(String.Format(docType4, title, header, scriptPath));
                        break;
                    case DocType.Html5:
                        writer.Write(String.Format(docType5, title, header, scriptPath));
                        break;
                }

                writer.Write(String.Format(script, scriptPath));
                writer.Write(body);
                // Calls GetHtml, which reloads the sheet data through SetViewData each time SaveAs
                // runs.
                writer.Write(GetHtml(defaultTableName));
                writer.Write(footer);
            }
            return ErrorNo.Success;
        }

        /// <summary>Htmlのtableの文字列を取得する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <remarks>
        /// <para>併合セルが表になるように枠線とパターンを設定する。</para>
        /// </remarks>
        /// <returns>
        /// Htmlのtableの文字列
        /// </returns>
        public string GetHtml(string tableName)
        {
            // Set before SetViewData runs, so the recalculation choice is in place while the sheet
            // data is loaded.
            document.ApplyFormula = reCalcValue;

            view = new View();
            // 96 DPI matches the 96/72 point-to-pixel factor used by getFontSize and WriteImage.
            view.SetDpi(96, 96);
            view.Document = document;

            int sheetCount = 0;
            string sheetName = "";
            // Loading happens only for non-Xlsx file types; for Xlsx sheetCount stays 0 and
            // GetHtml returns an empty string.
            if (document.ExcelFileType != ExcelFileType.Xlsx)
            {
                sheetName = xlsCore.SheetName;
                if (refSheets == null || refSheets.Length == 0)
                {
                    sheetCount = document.SetViewData(xlsCore);
                }
                else
                {
                    //refSheetsで指定されたシートも含めて読み込む
                    sheetCount = document.SetViewData(xlsCore, true, 0, refSheets);
                }
            }

            document.Close();

            // No loaded sheets gives an empty string rather than an empty table.
            if (sheetCount == 0)
            {
                return "";
            }

            List<PageData> pageDatas = null;
            string retHtmlTable = "";

            List<RefSheetData> refSheetDatas = null;
            // Each loaded sheet whose name differs from the current one, compared without case,
            // becomes a JSON grid of its cell texts; sheets that give empty JSON are left out.
            if (refSheets != null && refSheets.Length > 0)
            {
                refSheetDatas = new List<RefSheetData>();
                for (int count = 0; count < sheetCount; count++)
                {
                    if (String.Compare(sheetName, document.ViewData[count].sheetName, true) != 0)
                    {
                        string sheetData = CreateJsonFromValue(document.ViewData[count]);
                        if (!String.IsNullOrEmpty(sheetData))
                        {
                            RefSheetData refSheet = new RefSheetData();
                            refSheet.sheetName = document.ViewData[count].sheetName;
                            refSheet.sheetData = sheetData;
                            refSheetDatas.Add(refSheet);
                        }
                    }
                }
            }

            for (int i = 0; i < sheetCount; i++)
            {
                // Only one sheet becomes the table: the first ViewData named like the current
                // sheet, or simply the first ViewData when no reference sheets were requested. If
                // no name matches, the result stays empty.
                if (String.Compare(sheetName, document.ViewData[i].sheetName, true) == 0 || refSheets == null || refSheets.Length == 0)
                {
                    if (pageZoom > 0)
                    {
                        // Written into the ViewData before MakeItem, so MakeItem and the later
                        // font and image sizing see the zoom.
                        document.ViewData[i].scale = pageZoom;
                    }
                    view.MakeItem(document.ViewData[i], i, ref pageDatas);
                    retHtmlTable = CreateTable(tableName, document.ViewData[i], refSheetDatas);
                    break;
                }
            }
            return retHtmlTable;
        }

        /// <summary>全シートのHtmlのtableを取得する
        /// </summary>
        /// <remarks>
        /// <para>併合セルが表になるように枠線とパターンを設定する。</para>
        /// </remarks>
        /// <returns>
        /// Htmlのtableのリスト
        /// </returns>
        public List<string> GetHtmlArray(string tableName)
        {
            // Defaults to every sheet from offset 0, split into pages.
            return GetHtmlArray(tableName, 0, true);
        }

        /// <summary>全シートのHtmlのtableを取得する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <param name="sheetOffset">シートのオフセット</param>
        /// <param name="pageMode">ページモードを有効にするか</param>
        /// <remarks>
        /// <para>併合セルが表になるように枠線とパターンを設定する。</para>
        /// </remarks>
        /// <returns>
        /// Htmlのtableのリスト
        /// </returns>
        public List<string> GetHtmlArray(string tableName, int sheetOffset, bool pageMode)
        {
            document.ApplyFormula = reCalcValue;

            view = new View();
            view.SetDpi(96, 96);
            view.Document = document;

            // All sheets from sheetOffset are loaded. Table ids are tableName + "_S" + sheet
            // index, with "_P" + page index added in page mode, e.g. "excelcreator_S1_P0".
            int sheetCount = document.SetViewData(xlsCore, true, sheetOffset);

            document.Close();

            if (sheetCount == 0)
            {
                return new List<string>();
            }

            List<PageData> pageDatas = null;
            List<string> result = new List<string>();

            for (int i = 0; i < sheetCount; i++)
            {
                view.MakeItem(document.ViewData[i], i, ref pageDatas);
                string name = tableName + "_S" + i.ToString();
                if (pageMode)
                {
                    // Each pageRect gives the page's first column and row in X and Y and its last
                    // column and row in Width and Height, both inclusive.
                    for (int j = 0; j < document.ViewData[i].pageRectCount; j++)
                    {
                        string retHtmlTable = CreateTable(name + "_P" + j.ToString(), document.ViewData[i], document.ViewData[i].pageRect[j]);

                        if (showHeaderFooter)
                        {
                            // Pages are numbered from 1 within each sheet, with the sheet's page
                            // count as total; the header table goes before the page table and the
                            // footer table after it.
                            List<string> headerFooterList = CreateHeaderFooter(name + "_P" + j.ToString(), document.ViewData[i], document.ViewData[i].pageRect[j], j + 1, document.ViewData[i].pageRectCount);

                            retHtmlTable = headerFooterList[0] + retHtmlTable + headerFooterList[1];
                        }
                        result.Add(retHtmlTable);
                    }
                }
                else
                {
                    // Without page mode the whole used range of the sheet goes into one table.
                    result.Add(CreateTable(name, document.ViewData[i]));
                }
            }
            return result;
        }

        /// <summary>
        /// HTMLドキュメントを指定したページの構造で出力する
        /// </summary>
        /// <param name="viewData">Htmlに描画するViewData</param>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <param name="pageNo">ページ番号</param>
        /// <remarks>
        /// <para>併合セルが表になるように枠線とパターンを設定する。</para>
        /// <para>ページ番号は1から始まる。</para>
        /// </remarks>
        /// <returns>
        /// Htmlのtableのリスト
        /// </returns>
        public List<string> GetHtmlPage(ViewData viewData, string tableName, bool pageMode, int pageNo, int totalPage)
		{
			List<string> result = new List<string>();
            // Without page mode the single table is named with pageNo. In page mode, page j of the
            // ViewData is numbered pageNo + j, so pageNo 3 gives ids ending _P3, _P4 and so on,
            // while totalPage is passed through unchanged.
            string name = tableName + "_P" + pageNo.ToString();
            if (pageMode)
            {
                for (int j = 0; j < viewData.pageRectCount; j++)
                {
                    name = tableName + "_P" + (pageNo + j).ToString();
                    string retHtmlTable = CreateTable(name, viewData, viewData.pageRect[j]);

                    if (showHeaderFooter)
                    {
                        List<string> headerFooterList = CreateHeaderFooter(name, viewData, viewData.pageRect[j], pageNo + j, totalPage);

                        retHtmlTable = headerFooterList[0] + retHtmlTable + headerFooterList[1];
					}

					// Only the first page returned carries the paper attribute comment, placed
					// ahead of its header table.
					if (result.Count == 0)
					{
						WebPagesAttribute jsonObject = new WebPagesAttribute();
						jsonObject.PaperSize = new SizeF(viewData.paperWidth, viewData.paperHeight);
						jsonObject.PaperName = viewData.paperName;
						jsonObject.Orientation = viewData.orientation;

						string jsonStr = "";
						DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(WebPagesAttribute));
						using (MemoryStream jsonStream = new MemoryStream())
						{
							jsonSerializer.WriteObject(jsonStream, jsonObject);
							// ToArray copies just the written bytes, which are decoded as UTF-8
							// into the JSON text.
							jsonStr = Encoding.UTF8.GetString(jsonStream.ToArray());
						}
						jsonStr = "<!--AdvPaperAttribute:" + jsonStr + "-->\n";

						retHtmlTable = jsonStr + retHtmlTable;
					}

					result.Add(retHtmlTable);
				}
            }
            else
            {
                result.Add(CreateTable(name, viewData));
			}
			return result;
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Point LimitCellPosition
        {
            set
            {
                // Coordinates below -1 are ignored without error; -1 and above are passed on to
                // the document.
                if (value.X < -1 || value.Y < -1)
                    return;

                document.LimitCellPosition = value;
            }
        }

        private List<string> CreateHeaderFooter(string tableName, ViewData viewData, Rectangle pageRect, int current, int all)
        {
            List<string> headerFooterList = new List<string>();

            int tableWidth = 0;
            // Sums the scaled column widths of the page plus 1 pixel per column: two 64-pixel
            // columns at 100 give 65 + 65 = 130.
            for (int x = pageRect.X; x <= pageRect.Width; x++)
            {
                int width = (viewData.cellWidth[x] * tableScale) / 100;
                tableWidth += width + 1;
            }

            string headerTable = CreateHeaderFooterTable(tableName + "_header", viewData, pageRect, current, all, viewData.headerString, tableWidth);
            string footerTable = CreateHeaderFooterTable(tableName + "_footer", viewData, pageRect, current, all, viewData.footerString, tableWidth);

            headerFooterList.Add(headerTable);
            headerFooterList.Add(footerTable);
            return headerFooterList;
        }

        private string CreateHeaderFooterTable(string tableName, ViewData viewData, Rectangle pageRect, int current, int all, string sourceString, int tableWidth)
        {
            // One row of three cells, for the left, centre and right sections of the header or
            // footer.
            TableCreator tableCreator = new TableCreator(tableName, 3, 1, 0, 0, 0, 0);

            //テーブルの幅を3分割する
            int width = tableWidth / 3;
            // Each column gets a third of the width by integer division, so 130 pixels gives three
            // 43px columns.
            for (int x = 0; x < 3; x++)
            {
                tableCreator.SetColWidth(SelectMethod.Column, TableZone.Body, 0, x, 0, width.ToString() + "px");

                TextAlign textAlign = TextAlign.Left;
                switch (x)
                {
                    case 0:
                        textAlign = TextAlign.Left;
                        break;
                    case 1:
                        textAlign = TextAlign.Center;
                        break;
                    case 2:
                        textAlign = TextAlign.Right;
                        break;
                }
                tableCreator.SetTextAlign(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, textAlign);
                tableCreator.SetVerticalAlign(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, VerticalAlign.Top);
            }

            // Same margin order as the main table: top Y, right Width, bottom Height, left X.
            tableCreator.SetStyle(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0, "margin", String.Format("{0}px {1}px {2}px {3}px", tableMargin.Y, tableMargin.Width, tableMargin.Height, tableMargin.X), false);
            tableWidth += tableMargin.X + tableMargin.Width;

            for (int x = 0; x < 3; x++)
            {
                string text = "";
                string className = "";

                // Returns the text pieces of section x (0 left, 1 centre, 2 right), given the page
                // number, page count and sheet name; null or empty leaves that cell without a
                // value.
                TextInfo[] textInfo = Format.FormatHeaderFooterString(sourceString, x, current, all, viewData.sheetName);
                if (textInfo != null && textInfo.Length > 0)
                {
                    for (int i = 0; i < textInfo.Length; i++)
                    {
                        if (textInfo[i] != null)
                        {
                            // Only the first non-null piece sets the cell's class, font and
                            // decoration; later pieces add text only, so every piece in a section
                            // renders in the first piece's font. className doubles as the flag
                            // that this has been done.
                            if (className == "")
                            {
                                className = GetDefinedColorString(textInfo[i].fontColor);
                                tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, className, true);

                                //フォントサイズやフォント名が指定されていない場合は、標準のものを使用する
                                if (textInfo[i].fontPoint == 0)
                                {
                                    // A font point of 0 or a null font name in the piece falls
                                    // back to the sheet default before the size is scaled.
                                    textInfo[i].fontPoint = viewData.defFontPoint;
                                }
                                if (textInfo[i].fontName == null)
                                {
                                    textInfo[i].fontName = viewData.defFontName;
                                }

                                tableCreator.SetFont(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0
                                                    , getFontStyle(textInfo[i].fontStyle)
                                                    , getFontVariant(), getFontWeight(textInfo[i].fontStyle)
                                                    , getFontSize(textInfo[i].fontPoint * viewData.scale / 100, tableScale)
                                                    , null, textInfo[i].fontName);

                                // A non-zero underline gives 1. For the style bits, removing 16
                                // and 8 leaves 0 to 7, and 4 to 7 means the strike bit is set and
                                // adds 2: style 21 becomes 5 and gains line-through, and with an
                                // underline the total 3 selects both.
                                int textDecoration = 0;
                                if (textInfo[i].fontULine != 0)
                                {
                                    textDecoration = 1;
                                }

                                int fontStyle = textInfo[i].fontStyle;
                                if (fontStyle >= 16)
                                {
                                    fontStyle -= 16;
                                }
                                if (fontStyle >= 8)
                                {
                                    fontStyle -= 8;
                                }
                                if (fontStyle >= 4 && fontStyle <= 7)
                                {
                                    textDecoration += 2;
                                }
                                // The class set on the cell matches the stylesheet rule added with
                                // it: 1 underline, 2 line-through, 3 both.
                                switch (textDecoration)
                                {
                                    case 1:
                                        tableCreator.AddStyleSheet(".underline", "text-decoration", "underline");
                                        tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, "underline", true);
                                        break;
                                    case 2:
                                        tableCreator.AddStyleSheet(".line-through", "text-decoration", "line-through");
                                        tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, "line-through", true);
                                        break;
                                    case 3:
                                        tableCreator.AddStyleSheet(".under-through", "text-decoration", "underline line-through");
                                        tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, "under-through", true);
                                        break;
                                }
                            }

                            string outString = textInfo[i].text.Replace(@"\", "¥");
                            if (outString.IndexOf("\u0004") >= 0)
                            {
                                outString = outString.Replace("\u0004", "");
                            }
                            // Encoding comes first so the &nbsp; and <BR> markup added after it
                            // survives; CRLF is replaced before LF so each CRLF pair becomes a
                            // single <BR>.
                            outString = HttpUtility.HtmlEncode(outString);
                            if (outString.IndexOf(" ") >= 0)
                            {
                                outString = outString.Replace(" ", "&nbsp;");
                            }
                            if (outString.IndexOf(CrLfChar) >= 0)
                            {
                                outString = outString.Replace(CrLfChar, "<BR>");
                            }
                            if (outString.IndexOf(LfChar) >= 0)
                            {
                                outString = outString.Replace(LfChar, "<BR>");
                            }

                            // Each piece after the first starts on its own line.
                            if (i > 0)
                            {
                                outString = "<BR>" + outString;
                            }

                            text += outString;
                        }
                    }

                    tableCreator.SetCellValue(SelectMethod.StandardWrite, TableZone.Body, 0, x, 0, text);
                }
            }

            return tableCreator.GetHTML(0, 0, false, true);
        }

        /// <summary>
        /// Htmlのtableの文字列を出力する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <returns>Htmlのtableの文字列</returns>
        private string CreateTable(string tableName)
        {
            // Falls back to the first loaded sheet and its whole used range.
            if (document == null || document.ViewData == null || document.ViewData.Count == 0)
            {
                return "";
            }

            ViewData viewData = document.ViewData[0];

            // The rectangle is (first column, first row, last column, last row), so
            // cellWidth.Length - 1 is the last column index.
            return CreateTable(tableName, viewData, new Rectangle(0, 0, viewData.cellWidth.Length - 1, viewData.cellHeight.Length - 1));
        }

        /// <summary>
        /// Htmlのtableの文字列を出力する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <param name="viewData">Htmlに出力するViewData</param>
        /// <returns>Htmlのtableの文字列</returns>
        private string CreateTable(string tableName, ViewData viewData)
        {
            // Returns empty only when both the width and height arrays are empty.
            if (viewData.cellWidth.Length == 0 && viewData.cellHeight.Length == 0)
            {
                return "";
            }

            return CreateTable(tableName, viewData, new Rectangle(0, 0, viewData.cellWidth.Length - 1, viewData.cellHeight.Length - 1));
        }

        /// <summary>
        /// Htmlのtableの文字列を出力する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <param name="viewData">Htmlに出力するViewData</param>
        /// <param name="refSheets">htmlに含めるデータを持つシートのViewData</param>
        private string CreateTable(string tableName, ViewData viewData, List<RefSheetData> refSheets)
        {
            if (viewData.cellWidth.Length == 0 && viewData.cellHeight.Length == 0)
            {
                return "";
            }

            return CreateTable(tableName, viewData, new Rectangle(0, 0, viewData.cellWidth.Length - 1, viewData.cellHeight.Length - 1), refSheets);
        }

        /// <summary>
        /// Htmlのtableの文字列を出力する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <param name="viewData">Htmlに出力するViewData</param>
        /// <param name="pageRect">出力するページの範囲</param>
        /// <returns>Htmlのtableの文字列</returns>
        private string CreateTable(string tableName, ViewData viewData, Rectangle pageRect)
		{
            return CreateTable(tableName, viewData, pageRect, null);
        }

        /// <summary>
        /// Htmlのtableの文字列を出力する
        /// </summary>
        /// <param name="tableName">Html上で使用するテーブルのID名</param>
        /// <param name="viewData">Htmlに出力するViewData</param>
        /// <param name="pageRect">出力するページの範囲</param>
        /// <param name="refSheets">htmlに含めるデータを持つシートのViewData</param>
        /// <returns>Htmlのtableの文字列</returns>
        private string CreateTable(string tableName, ViewData viewData, Rectangle pageRect, List<RefSheetData> refSheets)
        {
            if (viewData.cellWidth.Length == 0 && viewData.cellHeight.Length == 0)
            {
                return "";
            }

            // Column and row counts come from inclusive ends: pageRect (2, 5, 7, 20) gives 6
            // columns and 16 rows. WriteTableData runs next, before the other writers, because it
            // creates the patterns dictionary and marks named cells that they rely on, and it
            // returns the cell coordinates to sheet positions before it finishes.
            TableCreator tableCreator = new TableCreator(tableName, (pageRect.Width - pageRect.X) + 1, (pageRect.Height - pageRect.Y) + 1, 0, 0, 0, 0);

            //表の出力(不可視セルを含む)
            tableSize = WriteTableData(tableCreator, viewData, pageRect);

            //htmlに含めるシートのデータを持つ変数を出力
            if (refSheets != null && refSheets.Count > 0)
            {
                // Each referenced sheet's JSON grid is handed to AddReferenceVariable under that
                // sheet's name.
                foreach (RefSheetData refSheetData in refSheets)
                {
                    tableCreator.AddReferenceVariable(refSheetData.sheetName, refSheetData.sheetData);
                }
            }

            //図形の出力
            WriteImage(tableCreator, viewData, tableName, pageRect);

            //データの入力規則を出力:EDIT_MODEがEDIT_MODE_VALUE_USABLE (0)以外の場合
            if (editMode != EDIT_MODE_VALUE_USABLE)
            {
                WriteDataValidation(tableCreator, viewData, pageRect);
            }

            //条件付き書式の出力:条件付き書式が存在する場合のみ出力
            if (viewData.conditionalFormattings != null && viewData.conditionalFormattings.Length > 0)
            {
                // Runs last so its fills, borders, fonts and deletions override what
                // WriteTableData set for matching cells.
                WriteConditionalFormatting(tableCreator, viewData, pageRect);
            }

            // The cache is per table because its stylesheet rules were added to this TableCreator;
            // the next table must add them again.
            patterns.Clear();
            return tableCreator.GetHTML(0, 0, false, true);
        }

        private Size WriteTableData(TableCreator tableCreator, ViewData viewData, Rectangle pageRect)
        {
            // In force mode the whole area becomes EmptyInput first, and cells with content later
            // get their own type.
            if (editMode == EDIT_MODE_VALUE_CHECK_FORCE)
            {
                tableCreator.SetValueType(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0, ValueType.EmptyInput);
            }

            int tableWidth = 0;
            int tableHeight = 0;
            for (int x = pageRect.X; x <= pageRect.Width; x++)
            {
                // Integer scaling truncates: 65 at 75 gives 48px.
                int width = (viewData.cellWidth[x] * tableScale) / 100;
                tableCreator.SetColWidth(SelectMethod.Column, TableZone.Body, 0, x - pageRect.X, 0, width.ToString() + "px");
                tableWidth += width;
            }

            for (int y = pageRect.Y; y <= pageRect.Height; y++)
            {
                int height = (viewData.cellHeight[y] * tableScale) / 100;
                // Rows of height 0 get display:none instead of a 0px height; zero-width columns
                // keep their col entry, and the cells in them are skipped further down.
                if (height == 0)
                {
                    tableCreator.SetStyle(SelectMethod.Row, TableZone.Body, 0, 0, y - pageRect.Y, "display", "none", false);
                }
                else
                {
                    tableCreator.SetRowHeight(SelectMethod.Row, TableZone.Body, 0, 0, y - pageRect.Y, height.ToString() + "px");
                }
                tableHeight += height;
            }

            //ページ範囲内の結合セルを設定する
            if (viewData.mergeRectArray != null)
            {
                foreach (Rectangle mergeRect in viewData.mergeRectArray)
                {
                    // Keeps merges that overlap the page, comparing start and end indexes
                    // inclusively.
                    if (mergeRect.X <= pageRect.Width && mergeRect.Y <= pageRect.Height && mergeRect.Width >= pageRect.X && mergeRect.Height >= pageRect.Y)
                    {
                        Rectangle zoneOffset = new Rectangle(mergeRect.X, mergeRect.Y, mergeRect.Width, mergeRect.Height);
                        // A merge crossing the page edge is clipped to the page and shifted to
                        // page-relative indexes: merge (3, 10, 6, 12) on page (5, 0, 9, 40)
                        // becomes (5, 10, 6, 12), then (0, 10, 1, 12), and is combined as 2
                        // columns by 3 rows starting at (0, 10).
                        if (zoneOffset.X < pageRect.X)
                        {
                            zoneOffset.X = pageRect.X;
                        }
                        if (zoneOffset.Y < pageRect.Y)
                        {
                            zoneOffset.Y = pageRect.Y;
                        }
                        if (zoneOffset.Width > pageRect.Width)
                        {
                            zoneOffset.Width = pageRect.Width;
                        }
                        if (zoneOffset.Height > pageRect.Height)
                        {
                            zoneOffset.Height = pageRect.Height;
                        }
                        zoneOffset.X -= pageRect.X;
                        zoneOffset.Width -= pageRect.X;
                        zoneOffset.Y -= pageRect.Y;
                        zoneOffset.Height -= pageRect.Y;
                        // Any exception from ConbineCell is swallowed, so the remaining merges are
                        // still applied.
                        try
                        {
                            tableCreator.ConbineCell(zoneOffset.X, zoneOffset.Y, zoneOffset.Width - zoneOffset.X + 1, zoneOffset.Height - zoneOffset.Y + 1);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // The reported size includes the margins: a table 130 wide with the default margin
            // reports 131.
            tableCreator.SetStyle(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0, "margin", String.Format("{0}px {1}px {2}px {3}px", tableMargin.Y, tableMargin.Width, tableMargin.Height, tableMargin.X), false);
            tableWidth += tableMargin.X + tableMargin.Width;
            tableHeight += tableMargin.Y + tableMargin.Height;

            //表全体の標準フォントを指定
            tableCreator.SetFont(SelectMethod.CreateArea, TableZone.Body, 0, 0, 0
                                        , getFontStyle(viewData.defFontStyle)
                                        , getFontVariant(), getFontWeight(viewData.defFontStyle)
                                        , getFontSize(viewData.defFontPoint * viewData.scale / 100, tableScale)
                                        , null, viewData.defFontName);

            //名前定義のセルを保存する
            if (editMode == EDIT_MODE_VALUE_CHECK_NAMEDCELLS)
            {
                // Marks named cells before cellNumber is read, because SearchCellData may append
                // placeholder entries that the loop must also visit.
                SetNamedCells(viewData, namedCells);
            }

            // attr and beforeAttr hold the attributes of the current and the previously processed
            // cell; beforeAttrOn stays false until one cell has been written, so the first written
            // cell always draws its left border.
            CellAttrInfo attr = new CellAttrInfo();
            CellAttrInfo beforeAttr = new CellAttrInfo();
            bool beforeAttrOn = false;
            int cellNumber = viewData.cellData.Count;
            patterns = new Dictionary<string, string>();
            //セルのシート上の範囲を保存する(ページの位置に移した後も、ハイパーリンクはシートの位置で探す)
            List<Rectangle> starts = viewData.cellData.ConvertAll(c => c.start);
            // starts, taken just above, is a value copy of every cell's sheet rectangle made
            // before the loop shifts cellData.start to page positions; hyperlinks are matched
            // against it, and it is written back after the loop.
            for (int i = 0; i < cellNumber; i++)
            {
                int idAttr = 0;
                int id = 0;
                string plusClassname = null;
                string minusClassname = null;
                string zeroClassname = null;
                bool useComplexClassName = false;
                CellData cellData = viewData.cellData[i];

                // Skips cells that start outside the sheet's arrays or lie wholly outside the page
                // on either axis.
                if (cellData.start.X >= viewData.cellWidth.Length ||
                    cellData.start.X > pageRect.Width ||
                    cellData.start.Y >= viewData.cellHeight.Length ||
                    cellData.start.Y > pageRect.Height ||
                    cellData.start.Width < pageRect.X ||
                    cellData.start.Height < pageRect.Y ||
                    cellData.start.X < 0 ||
                    cellData.start.Y < 0)
                {
                    continue;
                }

                //幅に亘って0が指定されているかチェック(列の非表示処理)
                bool colZero = true;
                // A cell is dropped only when every column it spans has width 0; one visible
                // column keeps it.
                for (int x = cellData.start.X; x <= cellData.start.Width && x < viewData.cellWidth.Length; x++)
                {
                    if (viewData.cellWidth[x] != 0)
                    {
                        colZero = false;
                        break;
                    }
                }
                //幅が0なら飛ばす
                if (colZero)
                {
                    continue;
                }

                //高さに亘って0が指定されているかチェック(行の非表示処理)
                bool rowZero = true;
                for (int y = cellData.start.Y; y <= cellData.start.Height && y < viewData.cellHeight.Length; y++)
                {
                    if (viewData.cellHeight[y] != 0)
                    {
                        rowZero = false;
                        break;
                    }
                }
                //高さが0なら飛ばす
                if (rowZero)
                {
                    continue;
                }

                // A pos below 0 marks an entry with no stored record, such as a placeholder added
                // by SearchCellData; in named-cell mode such a cell becomes a text input, so an
                // empty named cell can still be filled in.
                if (cellData.pos < 0)
                {
                    //値のない名前定義セルを編集可能にする
                    if (editMode == EDIT_MODE_VALUE_CHECK_NAMEDCELLS && cellData.isNamedCell)
                    {
                        tableCreator.SetValueType(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, ValueType.TextInput);
                    }
                    continue;
                }

                // The record at pos starts with the attribute index and the text id; id 0 means no
                // text, and ReadTextInfo below continues from the position these reads leave.
                document.Seek(cellData.pos, SeekOrigin.Begin);
                document.Read(ref idAttr);
                document.Read(ref id);

                attr = viewData.attrInfo[idAttr];

                // Shifts the cell into page coordinates; a merged cell starting left of or above
                // the page gives negative values, which are clamped to 0 so the cell begins at the
                // page edge.
                cellData.start.X -= pageRect.X;
                cellData.start.Y -= pageRect.Y;
                cellData.start.Width -= pageRect.X;
                cellData.start.Height -= pageRect.Y;
                //負数になった場合は、結合セルの途中に結合元セルが存在する可能性があるので加工する
                if (cellData.start.X < 0)
                    cellData.start.X = 0;
                if (cellData.start.Y < 0)
                    cellData.start.Y = 0;
                if (cellData.start.Width < 0)
                    cellData.start.Width = 0;
                if (cellData.start.Height < 0)
                    cellData.start.Height = 0;

                // Any non-zero fill style is written; WritePattern turns style 1 into a background
                // colour and other styles into pattern images.
                if (attr.fls != 0)
                {
                    WritePattern(tableCreator, attr, cellData.start.X, cellData.start.Y);
                }

                if (attr.dgTop > 0)
                {
                    tableCreator.SetBorderTop(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getBorderWeight(attr.dgTop), GetColorString(attr.icvTop), getBorderStyle(attr.dgTop));
                }
                if (attr.dgBottom > 0)
                {
                    tableCreator.SetBorderBottom(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getBorderWeight(attr.dgBottom), GetColorString(attr.icvBottom), getBorderStyle(attr.dgBottom));
                }
                // The left border is skipped when the previous cell in the list covers the same
                // rows, ends in the column just before this one, sits in a visible column and has
                // a right border of the same style, since that right border already draws the
                // shared edge.
                if (attr.dgLeft > 0)
                {
                    bool writeLeft = true;
                    if (beforeAttrOn)
                    {
                        // beforeCellData.start is already page-relative, so adding pageRect.X
                        // turns it back into the sheet column for the cellWidth lookup.
                        CellData beforeCellData = viewData.cellData[i - 1];
                        if(cellData.start.Y == beforeCellData.start.Y &&
                            cellData.start.Height == beforeCellData.start.Height &&
                            cellData.start.X - 1 == beforeCellData.start.Width &&
                            viewData.cellWidth[beforeCellData.start.X + pageRect.X] != 0)
                        {
                            if (beforeAttr.dgRight == attr.dgLeft)
                            {
                                writeLeft = false;
                            }
                        }
                    }
                    if (writeLeft)
                    {
                        tableCreator.SetBorderLeft(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getBorderWeight(attr.dgLeft), GetColorString(attr.icvLeft), getBorderStyle(attr.dgLeft));
                    }
                }
                if (attr.dgRight > 0)
                {
                    tableCreator.SetBorderRight(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getBorderWeight(attr.dgRight), GetColorString(attr.icvRight), getBorderStyle(attr.dgRight));
                }

                beforeAttr = attr;
                beforeAttrOn = true;

                FontInfo fontInfo = viewData.fontInfo[attr.ifnt];

                String fontColorValue = GetColorString(fontInfo.fontColor);
                // The value type comes from the cell type and wrap flag; it sets the input type
                // and chooses between the number and date formats below.
                ValueType type = getValueType(cellData.type, attr.fWrap);
                // Every visited formula cell gets an input type whatever the mode; the other
                // conditions follow editMode, and the limit mode compares the page-relative
                // indexes against 10 columns and 15 rows.
                if (editMode == EDIT_MODE_VALUE_CHECK_FORCE ||
                    (editMode == EDIT_MODE_VALUE_CHECK && attr.fLocked == 0) ||
                    (editMode == EDIT_MODE_VALUE_CHECK_NAMEDCELLS && cellData.isNamedCell) ||
                    (editMode == EDIT_MODE_VALUE_CHECK_LIMIT && cellData.start.X < CheckLimitMaxCol && cellData.start.Y < CheckLimitMaxRow) ||
                    (!string.IsNullOrEmpty(cellData.formula)))
                {
                    tableCreator.SetValueType(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, type);
                }
                switch (type)
                {
                    case ValueType.Number:
                        int plusNumber = 0;
                        int minusNumber = -1;
                        int zeroNumber = -1;
                        // getFormat returns the cleaned first format section and reports section
                        // colours: plus starts at 0, minus and zero at -1. After the call, -1
                        // means the section is absent and reuses the positive colour, 0 takes the
                        // font colour, and a value above 0 is looked up in the palette.
                        string format = getFormat(cellData.fmt, ref plusNumber, ref minusNumber, ref zeroNumber);
                        if (plusNumber > 0 || minusNumber > 0 || zeroNumber > 0)
                        {
                            string plusClass = plusNumber == 0 ? fontColorValue : GetDefinedColorString(plusNumber);
                            string minusClass = plusClass;
                            if (minusNumber != -1)
                            {
                                minusClass = minusNumber == 0 ? fontColorValue : GetDefinedColorString(minusNumber);
                            }
                            string zeroClass = plusClass;
                            if (zeroNumber != -1)
                            {
                                zeroClass = zeroNumber == 0 ? fontColorValue : GetDefinedColorString(zeroNumber);
                            }

                            // Class names are the hex colour without '#', so "#FF0000" gives
                            // "clrFF0000"; the three names are appended to the format text in
                            // parentheses as plus;minus;zero.
                            plusClassname = "clr" + plusClass.Remove(0, 1);
                            minusClassname = "clr" + minusClass.Remove(0, 1);
                            zeroClassname = "clr" + zeroClass.Remove(0, 1);

                            format = String.Format("{0}({1};{2};{3})", format, plusClassname, minusClassname, zeroClassname);
                            tableCreator.AddStyleSheet("." + plusClassname, "color", plusClass);
                            tableCreator.AddStyleSheet("." + minusClassname, "color", minusClass);
                            // A zero section with a palette colour adds its own rule; with -1 the
                            // zero class is the positive class already added.
                            if (zeroNumber > 0)
                            {
                                tableCreator.AddStyleSheet("." + zeroClassname, "color", zeroClass);
                            }
                            useComplexClassName = true;
                        }
                        tableCreator.SetFormat(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, format);
                        break;
                    case ValueType.Date:
                        // Date cells get the table-wide pattern chosen by dateFormat rather than
                        // the cell's own format code.
                        tableCreator.SetFormat(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getDateFormat(dateFormat));
                        break;
                }
                // Font index 0 is the table default already set, so only other fonts need a
                // per-cell style, colour and decoration.
                if (attr.ifnt != 0)
                {
                    if (!useComplexClassName)
                    {
                        // When sign classes are used, SetColor is skipped and the colour comes
                        // from the class.
                        tableCreator.SetColor(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, fontColorValue);
                    }
                    tableCreator.SetFont(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y
                                        , getFontStyle(fontInfo.fontStyle)
                                        , getFontVariant(), getFontWeight(fontInfo.fontStyle)
                                        , getFontSize(fontInfo.fontPoint * viewData.scale / 100, tableScale)
                                        , null, fontInfo.fontName);

                    int textDecoration = 0;
                    if (fontInfo.fontULine != 0)
                    {
                        textDecoration = 1;
                    }

                    int fontStyle = fontInfo.fontStyle;
                    if (fontStyle >= 16)
                    {
                        fontStyle -= 16;
                    }
                    if (fontStyle >= 8)
                    {
                        fontStyle -= 8;
                    }
                    if (fontStyle >= 4 && fontStyle <= 7)
                    {
                        textDecoration += 2;
                    }
                    switch (textDecoration)
                    {
                        case 1:
                            tableCreator.AddStyleSheet(".underline", "text-decoration", "underline");
                            tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, "underline", true);
                            break;
                        case 2:
                            tableCreator.AddStyleSheet(".line-through", "text-decoration", "line-through");
                            tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, "line-through", true);
                            break;
                        case 3:
                            tableCreator.AddStyleSheet(".under-through", "text-decoration", "underline line-through");
                            tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, "under-through", true);
                            break;
                    }
                }

                tableCreator.SetTextAlign(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getTextAlign(attr.alc, cellData.type));
                tableCreator.SetVerticalAlign(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, getVerticalAlign(attr.alcV));

                //自動Wrapの場合、単語単位で改行する様にCSSを出力する
                if (attr.fWrap != 0)
                {
                    // break-word lets long words wrap inside the column, and pre-wrap keeps the
                    // text's own spaces and line breaks while still wrapping.
                    tableCreator.SetStyle(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, "word-wrap", "break-word", false);
                    tableCreator.SetStyle(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, "white-space", "pre-wrap", false);
                }

                if (!String.IsNullOrEmpty(cellData.formula))
                {
                    // Valid formulas are passed HTML-encoded to TableCreator; invalid ones get the
                    // error background and NoInput, which replaces the input type set above.
                    if (cellData.isValidFormula)
                    {
                        tableCreator.SetFormula(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, HttpUtility.HtmlEncode(cellData.formula));
                    }
                    else
                    {
                        if(!errorFormulaCellColor.IsEmpty)
                        {
                            // The alpha byte is masked off: Color.Gray is FF808080 as ARGB and is
                            // written as #808080.
                            tableCreator.SetBackGroundColor(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, "#" + (errorFormulaCellColor.ToArgb() & 0x00ffffff).ToString("X6"));
                        }
                        tableCreator.SetValueType(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, ValueType.NoInput);
                    }
                }

                //テキスト情報取得
                if (i % 50 == 0)        // 50件出力ごとに解放する
                {
                    System.Threading.Thread.Sleep(1);       // 1msスリープ
                }

                if (id != 0)
                {
                    // All text pieces of the record are read, but only the first piece's text
                    // becomes the cell value.
                    int textInfoCount = document.GetTextInfoCount();
                    TextInfo[] textInfo = new TextInfo[textInfoCount];
                    for (int k = 0; k < textInfoCount; k++)
                    {
                        textInfo[k] = new TextInfo();
                    }
                    document.ReadTextInfo(textInfo);

                    // cellData.sign picks the class: 0 zero, -1 minus, anything else positive.
                    if (useComplexClassName)
                    {
                        String cName = plusClassname;
                        if (cellData.sign == 0)
                        {
                            cName = zeroClassname;
                        }
                        else if (cellData.sign == -1)
                        {
                            cName = minusClassname;
                        }
                        tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, cName, true);
                    }

                    string cellText = textInfo[0].text.Replace(@"\", "¥");
                    if (cellText.IndexOf("\u0004") >= 0)
                    {
                        cellText = cellText.Replace("\u0004", "");
                    }
                    if (cellText.IndexOf("\u0001") >= 0)
                    {
                        cellText = cellText.Replace("\u0001", "");
                    }
                    if (cellText.IndexOf("\u0002") >= 0)
                    {
                        cellText = cellText.Replace("\u0002", "");
                    }
                    if (cellText.IndexOf("\u0003") >= 0)
                    {
                        cellText = cellText.Replace("\u0003", "");
                    }
                    if (cellText.IndexOf("\u000B") >= 0)
                    {
                        cellText = cellText.Replace("\u000B", "");
                    }
                    cellText = HttpUtility.HtmlEncode(cellText);
                    if (cellText.IndexOf(" ") >= 0)
                    {
                        cellText = cellText.Replace(" ", "&nbsp;");
                    }
                    if (cellText.IndexOf(CrLfChar) >= 0)
                    {
                        cellText = cellText.Replace(CrLfChar, "<BR>");
                    }
                    if (cellText.IndexOf(LfChar) >= 0)
                    {
                        cellText = cellText.Replace(LfChar, "<BR>");
                    }
                    //ハイパーリンクの出力が有効であればhtmlに変換して出力
                    if (viewData.hyperlinks != null && viewData.hyperlinks.Length > 0 && hyperlinkEnabled)
                    {
                        // Hyperlinks are matched against the sheet position saved in starts, since
                        // cellData.start is page-relative by now; a link covers columns sx to ex
                        // and rows sy to ey inclusive.
                        for (int j = 0; j < viewData.hyperlinks.Length; j++)
                        {
                            Hyperlink hyperlink = viewData.hyperlinks[j];
                            if (hyperlink != null && hyperlink.cellPosition != null &&
                                starts[i].X >= hyperlink.cellPosition.sx && starts[i].X <= hyperlink.cellPosition.ex &&
                                starts[i].Y >= hyperlink.cellPosition.sy && starts[i].Y <= hyperlink.cellPosition.ey)
                            {
                                // A null href, returned for script schemes, leaves the text
                                // unlinked. Each matching hyperlink wraps the text again, and the
                                // input type set for the cell is removed.
                                string href = GetHyperlinkHref(hyperlink.hyperlink);
                                if (href != null)
                                {
                                    cellText = "<a href=\"" + href + "\" target=\"_blank\">" + cellText + "</a>";
                                    tableCreator.DeleteValueType(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, type);
                                }
                            }
                        }
                    }
                    tableCreator.SetCellValue(SelectMethod.StandardWrite, TableZone.Body, 0, cellData.start.X, cellData.start.Y, cellText);
                }
            }

            //セルの範囲をシートの位置に戻す
            for (int i = 0; i < cellNumber; i++)
            {
                // Restores sheet positions because the same cellData entries serve the next page
                // and later calls; without this a second page of the sheet would start from
                // page-relative coordinates.
                viewData.cellData[i].start = starts[i];
            }

            return new Size(tableWidth, tableHeight);
        }

        /// <summary>
        /// Returns "" for a null link, null for javascript or vbscript schemes, and the
        /// attribute-encoded link otherwise.
        /// </summary>
        private static string GetHyperlinkHref(string link)
        {
            if (link == null)
            {
                return "";
            }
            // Whitespace and control characters before the first colon are dropped before
            // comparing, so " Java\tScript:x" gives "javascript" and null; a link without a colon
            // is only encoded.
            int colon = link.IndexOf(':');
            if (colon >= 0)
            {
                StringBuilder scheme = new StringBuilder();
                for (int i = 0; i < colon; i++)
                {
                    if (!char.IsWhiteSpace(link[i]) && !char.IsControl(link[i]))
                    {
                        scheme.Append(link[i]);
                    }
                }
                string name = scheme.ToString().ToLowerInvariant();
                if (name == "javascript" || name == "vbscript")
                {
                    return null;
                }
            }
            return HttpUtility.HtmlAttributeEncode(link);
        }

        private void WriteImage(TableCreator tableCreator, ViewData viewData, string tableName, Rectangle pageRect)
        {
            // Walks shapes up to shapeCount, stopping early if shapeInfo holds fewer. Each rect
            // holds the first column and row in X and Y and the last ones in Width and Height, and
            // rectRelative holds offsets inside those cells; pixel offsets are built from summed
            // cell sizes, then scaled and shifted by the margin.
            for (int i = 0; i < viewData.shapeCount; i++)
            {
                if (viewData.shapeInfo.Count <= i)
                {
                    break;
                }

                Rectangle rect = viewData.shapeInfo[i].rect;

                //ページ範囲外は描画対象に含めない
                if (rect.X >= viewData.cellWidth.Length ||
                    rect.X > pageRect.Width ||
                    rect.Y >= viewData.cellHeight.Length ||
                    rect.Y > pageRect.Height ||
                    rect.Width < pageRect.X ||
                    rect.Height < pageRect.Y ||
                    rect.X < 0 ||
                    rect.Y < 0)
                {
                    continue;
                }

                //ページの範囲より前になった場合は、結合セルの途中に結合元セルが存在する可能性があるので加工する
                if (rect.X < pageRect.X)
                    rect.X = pageRect.X;
                if (rect.Y < pageRect.Y)
                    rect.Y = pageRect.Y;
                if (rect.Width < pageRect.X)
                    rect.Width = pageRect.X;
                if (rect.Height < pageRect.Y)
                    rect.Height = pageRect.Y;
                int index;
                Rectangle rectOffset = new Rectangle();

                //結合セルの一番左上から出力する
                if (viewData.mergeRectArray != null)
                {
                    int mergerectArrayLength = viewData.mergeRectArray.Length;
                    for (int j = 0; j < mergerectArrayLength; j++)
                    {
                        // Only merges starting in column 0 or row 0 are examined. If the shape's
                        // start cell lies inside one but is not its top-left cell, the anchor
                        // moves to the merge's first column and row, and the skipped widths and
                        // heights go into rectOffset.X and Y: merge (0, 0, 3, 2) with 64-pixel
                        // columns and 20-pixel rows moves a shape starting at (2, 1) to (0, 0),
                        // with offsets 128 and 20.
                        if (viewData.mergeRectArray[j].X == 0 || viewData.mergeRectArray[j].Y == 0)
                        {
                            if (viewData.mergeRectArray[j].X <= rect.X && viewData.mergeRectArray[j].Width >= rect.X && viewData.mergeRectArray[j].Y <= rect.Y && viewData.mergeRectArray[j].Height >= rect.Y)
                            {
                                if (viewData.mergeRectArray[j].X == rect.X && viewData.mergeRectArray[j].Y == rect.Y)  //1セル分は修正しない
                                {
                                    break;
                                }

                                int offsetX = 0;
                                int offsetY = 0;

                                if (rect.X <= rect.Width)
                                {
                                    offsetX = rect.X;
                                    rect.X = viewData.mergeRectArray[j].X;
                                }
                                else
                                {
                                    offsetX = rect.Width;
                                    rect.Width = viewData.mergeRectArray[j].X;
                                }
                                for (int k = viewData.mergeRectArray[j].X; k < offsetX; k++)
                                {
                                    rectOffset.X += viewData.cellWidth[k];
                                }

                                if (rect.Y <= rect.Height)
                                {
                                    offsetY = rect.Y;
                                    rect.Y = viewData.mergeRectArray[j].Y;
                                }
                                else
                                {
                                    offsetY = rect.Height;
                                    rect.Height = viewData.mergeRectArray[j].Y;
                                }
                                for (int k = viewData.mergeRectArray[j].Y; k < offsetY; k++)
                                {
                                    rectOffset.Y += viewData.cellHeight[k];
                                }
                                break;
                            }
                        }
                    }
                }

                // rectOffset.Width becomes the distance from the anchor column's left edge to the
                // end column's left edge, and is negative when the end lies before the start;
                // Height works the same way with rows.
                if (rect.X < rect.Width)
                {
                    for (index = rect.X; index < rect.Width; index++)
                    {
                        rectOffset.Width += viewData.cellWidth[index];
                    }
                }
                else
                {
                    for (index = rect.Width; index < rect.X; index++)
                    {
                        rectOffset.Width -= viewData.cellWidth[index];
                    }
                }
                if (rect.Y < rect.Height)
                {
                    for (index = rect.Y; index < rect.Height; index++)
                    {
                        rectOffset.Height += viewData.cellHeight[index];
                    }
                }
                else
                {
                    for (index = rect.Height; index < rect.Y; index++)
                    {
                        rectOffset.Height -= viewData.cellHeight[index];
                    }
                }

                //セル内の相対位置を加算する
                Rectangle rectRelative = viewData.shapeInfo[i].rectRelative;
                if (document.ExcelFileType == ExcelFileType.Excel97)
                {
                    //幅方向は1/1024、高さ方向は1/255単位で計算する
                    rectOffset.X += (viewData.cellWidth[rect.X] * rectRelative.X / 1024);
                    rectOffset.Width += (viewData.cellWidth[rect.Width] * rectRelative.Width / 1024);
                    rectOffset.Y += (viewData.cellHeight[rect.Y] * rectRelative.Y / 255);
                    rectOffset.Height += (viewData.cellHeight[rect.Height] * rectRelative.Height / 255);
                }
                else
                {
                    int defpixel = (int)((int)(viewData.defFontPoint * 96.0 / 72.0 + 0.5) / 2.0 + 0.5);
                    int scalepixel = (int)((int)(viewData.defFontPoint * 96.0 / 72.0 + 0.5) / 2.0 + 0.5);
                    Rectangle offr = new Rectangle(rectRelative.X > 0 ? rectRelative.X * scalepixel / defpixel : 0
                            , rectRelative.Y > 0 ? rectRelative.Y * scalepixel / defpixel : 0
                            , rectRelative.Width > 0 ? rectRelative.Width * scalepixel / defpixel : 0
                            , rectRelative.Height > 0 ? rectRelative.Height * scalepixel / defpixel : 0);
                    // The offsets in this branch are scaled by the sheet's scale percentage: 40 at
                    // 150 gives 60.
                    rectOffset.X += offr.X * viewData.scale / 100;
                    rectOffset.Width += offr.Width * viewData.scale / 100;
                    rectOffset.Y += offr.Y * viewData.scale / 100;
                    rectOffset.Height += offr.Height * viewData.scale / 100;
                }

                //シートの列と行の位置をページ内の位置にする
                rect.X -= pageRect.X;
                // Only now is the anchor converted to page-relative cells, after all pixel sums
                // have used sheet indexes.
                rect.Y -= pageRect.Y;
                rect.Width -= pageRect.X;
                rect.Height -= pageRect.Y;

                // tableScale is applied once to the final pixel values. The image is then sized as
                // Width - X: start column 1, end column 3, 64-pixel columns and relative values
                // 512 and 256 give X = 32 and Width = 128 + 16 = 144, so the image is 112 pixels
                // wide.
                rectOffset = new Rectangle((rectOffset.X * tableScale / 100), (rectOffset.Y * tableScale / 100), (rectOffset.Width * tableScale / 100), (rectOffset.Height * tableScale / 100));

                ShapeInfo shapeInfo = viewData.shapeInfo[i];
                if (shapeInfo.image != null)
                {
                    bool writeFile = false;

                    //外部ファイルとして保存する場合
                    if (!string.IsNullOrEmpty(imagePath))
                    {
                        try
                        {
                            // Random names keep files from different calls apart; the extension is
                            // .png whatever the image's actual format.
                            string fileName = tableName + "_image_" + Path.ChangeExtension(Path.GetRandomFileName(), "png");
                            // HttpContext.Current exists only inside a web request; elsewhere this
                            // line throws, and the catch leaves writeFile false so the base64 path
                            // runs.
                            string physicalPath = System.Web.HttpContext.Current.Server.MapPath(imagePath) + "\\";

                            Directory.CreateDirectory(physicalPath);
                            File.WriteAllBytes(physicalPath + fileName, shapeInfo.image);

                            // Left and top include the margin so the image lines up with the
                            // shifted table. The id here is "image" plus the 1-based shape index,
                            // while the base64 branch uses tableName + "_image" + index.
                            tableCreator.AddImage(rect.X, rect.Y, rectOffset.X + tableMargin.X, rectOffset.Y + tableMargin.Y, (rectOffset.Width - rectOffset.X).ToString(), (rectOffset.Height - rectOffset.Y).ToString(), imagePath + "/" + fileName, "image" + (i + 1).ToString());

                            writeFile = true;
                        }
                        catch
                        {
                        }
                    }

                    //Base64で文字列変換する場合、または外部ファイル保存処理で例外処理が行われた場合
                    if (!writeFile)
                    {
                        // Reached when imagePath is empty or the file branch threw; the whole
                        // image is embedded in a data URI with the MIME type detected from its
                        // bytes.
                        string base64Data = "data:" + GetImageMimeType(shapeInfo.image) + ";base64," + Convert.ToBase64String(shapeInfo.image);
                        tableCreator.AddImage(rect.X, rect.Y, rectOffset.X + tableMargin.X, rectOffset.Y + tableMargin.Y, (rectOffset.Width - rectOffset.X).ToString(), (rectOffset.Height - rectOffset.Y).ToString(), base64Data, tableName + "_image" + (i + 1).ToString());
                    }

                    if (i % 10 == 0)        // 10件出力ごとに解放する
                    {
                        System.Threading.Thread.Sleep(1);       // 1msスリープ
                    }
                }
            }
        }

        /// <summary>
        /// Detects the MIME type by decoding the bytes with System.Drawing; formats outside the six
        /// checked fall back to image/jpeg.
        /// </summary>
        private string GetImageMimeType(byte[] imageBinary)
        {
            MemoryStream ms = new MemoryStream(imageBinary);
            Image image = Image.FromStream(ms);

            string mimeType = "image/jpeg";
            if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif))
            {
                mimeType = "image/gif";
            }
            else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
            {
                mimeType = "image/jpeg";
            }
            else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
            {
                mimeType = "image/bmp";
            }
            else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png))
            {
                mimeType = "image/png";
            }
            else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Emf))
            {
                mimeType = "image/x-emf";
            }
            else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Wmf))
            {
                mimeType = "image/x-wmf";
            }

            if (image != null)
            {
                image.Dispose();
            }

            ms.Close();
            ms.Dispose();
            image = null;

            return mimeType;
        }

        /// <summary>
        /// For each rule, builds a list text that starts with ';' and skips empty and single-space
        /// items, so {"A", "", "B"} gives ";A;B". It then visits every cell of every range, and
        /// only cells editable under editMode receive a numeric check or a drop-down list.
        /// </summary>
        private void WriteDataValidation(TableCreator tableCreator, ViewData viewData, Rectangle pageRect)
        {
            if (viewData.dataValidations == null)
            {
                return;
            }

            for (int i = 0; i < viewData.dataValidations.Length; i++)
            {
                DataValidation dataValidation = viewData.dataValidations[i];
                StringBuilder formatData = null;

                if (dataValidation != null)
                {
                    if (dataValidation.data != null)
                    {
                        formatData = new StringBuilder();
                        foreach(string data in dataValidation.data)
                        {
                            if (!string.IsNullOrEmpty(data) && data != " ")
                            {
                                formatData = formatData.Append(";");
                                formatData = formatData.Append(data);
                            }
                        }
                    }
                    for (int j = 0; j < dataValidation.cellPositions.Count; j++)
                    {
                        for(int y = dataValidation.cellPositions[j].sy; y <= dataValidation.cellPositions[j].ey; y++)
                        {
                            for(int x = dataValidation.cellPositions[j].sx; x <= dataValidation.cellPositions[j].ex; x++)
                            {
                                int idAttr = 0;
                                // SearchCellData appends a placeholder for a cell with no entry,
                                // so viewData.cellData can grow here; placeholders have pos -1 and
                                // count as locked.
                                int cellDataIndex = SearchCellData(viewData, x, y, false);
                                if (cellDataIndex >= 0 && cellDataIndex < viewData.cellData.Count)
                                {
                                    short locked = 1;
                                    if (viewData.cellData[cellDataIndex].pos >= 0)
                                    {
                                        document.Seek(viewData.cellData[cellDataIndex].pos, SeekOrigin.Begin);
                                        document.Read(ref idAttr);
                                        locked = viewData.attrInfo[idAttr].fLocked;
                                    }
                                    if (editMode == EDIT_MODE_VALUE_CHECK_FORCE ||
                                        (editMode == EDIT_MODE_VALUE_CHECK && locked == 0) ||
                                        (editMode == EDIT_MODE_VALUE_CHECK_NAMEDCELLS && (viewData.cellData[cellDataIndex].isNamedCell)) ||
                                        (editMode == EDIT_MODE_VALUE_CHECK_LIMIT && x < CheckLimitMaxCol && y < CheckLimitMaxRow))
                                    {
                                        switch (dataValidation.type)
                                        {
                                            case DataValidationType.WholeNumber:
                                            case DataValidationType.Decimal:
                                                {
                                                    string verify = GetVerify(dataValidation._operator, dataValidation.min, dataValidation.max, dataValidation.error);
                                                    if (!string.IsNullOrEmpty(verify))
                                                    {
                                                        // x and y are sheet indexes, so the page start is
                                                        // subtracted when addressing the table.
                                                        tableCreator.SetVerify(SelectMethod.StandardWrite, TableZone.Body, 0, x - pageRect.X, y - pageRect.Y, verify);
                                                    }
                                                }
                                                break;
                                            case DataValidationType.List:
                                                tableCreator.SetValueType(SelectMethod.StandardWrite, TableZone.Body, 0, x - pageRect.X, y - pageRect.Y, ValueType.List);
                                                // A list rule with no data gets an empty format
                                                // text.
                                                tableCreator.SetFormat(SelectMethod.StandardWrite, TableZone.Body, 0, x - pageRect.X, y - pageRect.Y, formatData != null ? formatData.ToString() : "");
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies each rule's differential format to the cells in fitPosition, which are sheet
        /// positions, overriding the fill, borders, number format, colour, font and decoration
        /// written earlier. Parts the format leaves unset keep or restore the cell's own settings,
        /// and beforeFormat tracks the previous position on the same row so shared left borders are
        /// not drawn twice.
        /// </summary>
        private void WriteConditionalFormatting(TableCreator tableCreator, ViewData viewData, Rectangle pageRect)
        {
            if (viewData.conditionalFormattings == null)
            {
                return;
            }

            for (int i = 0; i < viewData.conditionalFormattings.Length; i++)
            {
                ConditionalFormatting conditionalFormatting = viewData.conditionalFormattings[i];
                if (conditionalFormatting == null || conditionalFormatting.cfRules == null)
                {
                    continue;
                }

                foreach (ConditionalFormattingRule rule in conditionalFormatting.cfRules)
                {
                    if (rule.fitPosition == null || rule.fitPosition.Length == 0)
                    {
                        continue;
                    }

                    int x = 0;
                    int y = 0;
                    bool beforeFormatOn = false;
                    Formatting beforeFormat = new Formatting();
                    foreach (Point position in rule.fitPosition)
                    {
                        int beforeX = x;
                        int beforeY = y;
                        x = position.X - pageRect.X;
                        y = position.Y - pageRect.Y;
                        // A new row clears beforeFormatOn; a gap on the same row keeps it but
                        // resets beforeFormat to a blank Formatting.
                        if (beforeY != y)
                        {
                            beforeFormatOn = false;
                        }
                        if (beforeY != y || beforeX + 1 != x)
                        {
                            beforeFormat = new Formatting();
                        }

                        Formatting format = null;
                        if (rule.dxf != null)
                        {
                            // Works on a copy, so the fill values filled in below do not change
                            // the rule's stored format.
                            format = rule.dxf.CopyTo();
                        }
                        else
                        {
                            format = new Formatting();
                        }
                        // formatAttr is the same object as format, seen as CellAttrInfo, so
                        // changes made through it also change format.
                        CellAttrInfo formatAttr = format;

                        string plusClassname = null;
                        string minusClassname = null;
                        string zeroClassname = null;
                        bool useComplexClassName = false;
                        CellAttrInfo cellAttr = null;
                        int idAttr = 0;
                        int id = 0;
                        int cellDataIndex = SearchCellData(viewData, position.X, position.Y, false);
                        if (cellDataIndex < 0 || cellDataIndex >= viewData.cellData.Count)
                        {
                            continue;
                        }

                        CellData cellData = viewData.cellData[cellDataIndex];
                        if (cellData.pos >= 0)
                        {
                            document.Seek(cellData.pos, SeekOrigin.Begin);
                            document.Read(ref idAttr);
                            cellAttr = viewData.attrInfo[idAttr];
                        }

                        //塗りつぶしが指定されていない場合はセルの設定を使用する
                        if (formatAttr.fls == -1)
                        {
                            // A fill style of -1 means the rule sets no fill, so the cell's fill
                            // is used, or the default attribute's style for a cell with no record;
                            // style 0 with a background colour is then treated as solid.
                            if (cellAttr != null)
                            {
                                formatAttr.fls = cellAttr.fls;
                                formatAttr.icvBack = cellAttr.icvBack;
                                formatAttr.icvFore = cellAttr.icvFore;
                            }
                            else
                            {
                                formatAttr.fls = viewData.attrInfo[0].fls;
                            }
                            if (formatAttr.fls == 0 && formatAttr.icvBack != 0)
                            {
                                formatAttr.fls = 1;
                            }
                        }

                        // A positive style writes the fill; 0 restores the cell's own fill values
                        // and removes the background and pattern class the base pass may have set;
                        // other values leave the fill as it was.
                        if (formatAttr.fls > 0)
                        {
                            WritePattern(tableCreator, formatAttr, x, y);
                        }
                        else if (formatAttr.fls == 0)
                        {
                            if (cellAttr != null)
                            {
                                formatAttr.fls = cellAttr.fls;
                                formatAttr.icvFore = cellAttr.icvFore;
                                formatAttr.icvBack = cellAttr.icvBack;
                            }
                            else
                            {
                                formatAttr.fls = viewData.attrInfo[0].fls;
                                formatAttr.icvFore = viewData.attrInfo[0].icvFore;
                                formatAttr.icvBack = viewData.attrInfo[0].icvBack;
                            }
                            DeletePattern(tableCreator, formatAttr, x, y);
                        }

                        // For each edge, a positive value writes the rule's border, 0 deletes the
                        // existing one, and any other value keeps the border from WriteTableData.
                        if (formatAttr.dgTop > 0)
                        {
                            tableCreator.SetBorderTop(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, getBorderWeight(formatAttr.dgTop), GetColorString(formatAttr.icvTop), getBorderStyle(formatAttr.dgTop));
                        }
                        else if (formatAttr.dgTop == 0)
                        {
                            tableCreator.DeleteBorderTop(SelectMethod.StandardWrite, TableZone.Body, 0, x, y);
                        }
                        if (formatAttr.dgBottom > 0)
                        {
                            tableCreator.SetBorderBottom(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, getBorderWeight(formatAttr.dgBottom), GetColorString(formatAttr.icvBottom), getBorderStyle(formatAttr.dgBottom));
                        }
                        else if (formatAttr.dgBottom == 0)
                        {
                            tableCreator.DeleteBorderBottom(SelectMethod.StandardWrite, TableZone.Body, 0, x, y);
                        }
                        if (formatAttr.dgLeft > 0)
                        {
                            bool writeLeft = true;
                            if (beforeFormatOn && beforeFormat.dgRight == formatAttr.dgLeft)
                            {
                                writeLeft = false;
                            }
                            if (writeLeft)
                            {
                                tableCreator.SetBorderLeft(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, getBorderWeight(formatAttr.dgLeft), GetColorString(formatAttr.icvLeft), getBorderStyle(formatAttr.dgLeft));
                            }
                        }
                        else if (formatAttr.dgLeft == 0)
                        {
                            tableCreator.DeleteBorderLeft(SelectMethod.StandardWrite, TableZone.Body, 0, x, y);
                        }
                        if (formatAttr.dgRight > 0)
                        {
                            tableCreator.SetBorderRight(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, getBorderWeight(formatAttr.dgRight), GetColorString(formatAttr.icvRight), getBorderStyle(formatAttr.dgRight));
                        }
                        else if (formatAttr.dgRight == 0)
                        {
                            tableCreator.DeleteBorderRight(SelectMethod.StandardWrite, TableZone.Body, 0, x, y);
                        }

                        // A copy of this format becomes the left neighbour for the next position
                        // on the row.
                        beforeFormat = format.CopyTo();
                        beforeFormatOn = true;

                        string cellText = "";
                        FontInfo fontInfo = null;
                        if (cellAttr != null)
                        {
                            fontInfo = viewData.fontInfo[cellAttr.ifnt];
                        }

                        string fontColorValue = "";
                        // Excel97 rules with an indexed colour above 0 use the palette; otherwise
                        // the rgb value is converted like any other colour.
                        if (document.ExcelFileType == ExcelFileType.Excel97 && format.indexed > 0)
                        {
                            fontColorValue = GetColorString((int)format.indexed);
                        }
                        else
                        {
                            fontColorValue = GetColorString((int)format.rgb);
                        }

                        //表示形式が指定されている場合は値を書式化する
                        if (format.formatCode != null)
                        {
                            // Only with a format code is the text reformatted: the record is read
                            // again, the text parsed into a number or an OLE date, and
                            // Format.FormatString applied.
                            if (cellData.pos >= 0)
                            {
                                document.Seek(cellData.pos, SeekOrigin.Begin);
                                document.Read(ref idAttr);
                                document.Read(ref id);
                            }

                            short fWrap = cellAttr != null ? cellAttr.fWrap : (short)0;
                            ValueType type = getValueType(cellData.type, fWrap);
                            // Text is read only when the cell has a record with a text id;
                            // otherwise cellText stays empty and formatting works from the value
                            // 0.
                            if (cellData.pos >= 0 && id > 0)
                            {
                                int textInfoCount = document.GetTextInfoCount();
                                TextInfo[] textInfo = new TextInfo[textInfoCount];
                                for (int k = 0; k < textInfoCount; k++)
                                {
                                    textInfo[k] = new TextInfo();
                                }
                                document.ReadTextInfo(textInfo);
                                cellText = textInfo[0].text;
                            }

                            double value = 0;
                            switch (type)
                            {
                                case ValueType.Number:
                                    try
                                    {
                                        value = Convert.ToDouble(cellText);
                                    }
                                    catch
                                    {
                                    }
                                    break;
                                case ValueType.Date:
                                    try
                                    {
                                        value = Convert.ToDateTime(cellText).ToOADate();
                                    }
                                    catch
                                    {
                                    }
                                    break;
                            }

                            int color = -1;
                            bool isDate = false;
                            if (type == ValueType.Number || type == ValueType.Date)
                            {
                                StringBuilder builder = new StringBuilder();
                                if (!string.IsNullOrEmpty(cellText))
                                {
                                    builder = builder.Insert(0, new string('\u0001', 1));
                                    cellText = builder.ToString();
                                }
                            }

                            StringBuilder formattedText = new StringBuilder(Format.FormatString(cellText, value, format.formatCode, formatAttr.ifmt, ref color, ref isDate, true));
                            if (formattedText.Length > 0 && formattedText[0] != '\0')
                            {
                                if (type == ValueType.Number || type == ValueType.Date || formattedText[0] == '\u0002')
                                {
                                    formattedText = formattedText.Remove(0, 1);
                                }
                            }
                            cellText = formattedText.ToString();
                            cellText = cellText.Replace(@"\", "¥");

                            if (type == ValueType.Number || type == ValueType.Date)
                            {
                                // FormatString reports through isDate whether the code formats a
                                // date, which can turn a number into a date or a date into a
                                // number.
                                type = isDate ? ValueType.Date : ValueType.Number;
                            }

                            // Same editability test as WriteTableData, except that the locked flag
                            // is read from formatAttr.
                            if (editMode == EDIT_MODE_VALUE_CHECK_FORCE ||
                                (editMode == EDIT_MODE_VALUE_CHECK && formatAttr.fLocked == 0) ||
                                (editMode == EDIT_MODE_VALUE_CHECK_NAMEDCELLS && cellData.isNamedCell) ||
                                (editMode == EDIT_MODE_VALUE_CHECK_LIMIT && x < CheckLimitMaxCol && y < CheckLimitMaxRow) ||
                                (!string.IsNullOrEmpty(cellData.formula)))
                            {
                                tableCreator.SetValueType(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, type);
                            }
                            switch (type)
                            {
                                case ValueType.Number:
                                    int plusNumber = 0;
                                    int minusNumber = -1;
                                    int zeroNumber = -1;
                                    string numberFormat = getFormat(format.formatCode, ref plusNumber, ref minusNumber, ref zeroNumber);
                                    if (plusNumber > 0 || minusNumber > 0 || zeroNumber > 0)
                                    {
                                        string plusClass = plusNumber == 0 ? fontColorValue : GetDefinedColorString(plusNumber);
                                        string minusClass = plusClass;
                                        if (minusNumber != -1)
                                        {
                                            minusClass = minusNumber == 0 ? fontColorValue : GetDefinedColorString(minusNumber);
                                        }
                                        string zeroClass = plusClass;
                                        if (zeroNumber != -1)
                                        {
                                            zeroClass = zeroNumber == 0 ? fontColorValue : GetDefinedColorString(zeroNumber);
                                        }

                                        plusClassname = "clr" + plusClass.Remove(0, 1);
                                        minusClassname = "clr" + minusClass.Remove(0, 1);
                                        zeroClassname = "clr" + zeroClass.Remove(0, 1);

                                        numberFormat = String.Format("{0}({1};{2};{3})", numberFormat, plusClassname, minusClassname, zeroClassname);
                                        tableCreator.AddStyleSheet("." + plusClassname, "color", plusClass);
                                        tableCreator.AddStyleSheet("." + minusClassname, "color", minusClass);
                                        if (zeroNumber > 0)
                                        {
                                            tableCreator.AddStyleSheet("." + zeroClassname, "color", zeroClass);
                                        }
                                        useComplexClassName = true;
                                    }
                                    tableCreator.SetFormat(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, numberFormat);
                                    break;
                                case ValueType.Date:
                                    tableCreator.SetFormat(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, getDateFormat(dateFormat));
                                    break;
                            }
                        }

                        // The colour is set only for cells with a record and no sign classes.
                        if (!useComplexClassName && cellData.pos >= 0)
                        {
                            tableCreator.SetColor(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, fontColorValue);
                        }

                        //フォントの設定(条件付き書式で指定されていない項目はセルの設定を使用する)
                        FontStyle fontStyle;
                        // For italic and bold, a value of 0 or more comes from the rule (above 0
                        // turns it on); a negative value falls back to the cell's font, then to
                        // the sheet default. Size and name always come from the cell's font or the
                        // default.
                        if (format.i >= 0)
                        {
                            fontStyle = format.i > 0 ? FontStyle.Italic : FontStyle.Regular;
                        }
                        else if (fontInfo != null)
                        {
                            fontStyle = getFontStyle(fontInfo.fontStyle);
                        }
                        else
                        {
                            fontStyle = getFontStyle(viewData.defFontStyle);
                        }

                        FontWeight fontWeight;
                        if (format.b >= 0)
                        {
                            fontWeight = format.b > 0 ? FontWeight.Bold : FontWeight.Normal;
                        }
                        else if (fontInfo != null)
                        {
                            fontWeight = getFontWeight(fontInfo.fontStyle);
                        }
                        else
                        {
                            fontWeight = getFontWeight(viewData.defFontStyle);
                        }

                        string fontSize = "";
                        if (fontInfo != null)
                        {
                            fontSize = getFontSize(fontInfo.fontPoint * viewData.scale / 100, tableScale);
                        }
                        else
                        {
                            fontSize = getFontSize(viewData.defFontPoint * viewData.scale / 100, tableScale);
                        }

                        string fontName = "";
                        if (fontInfo != null)
                        {
                            fontName = fontInfo.fontName;
                        }
                        else
                        {
                            fontName = viewData.defFontName;
                        }

                        tableCreator.SetFont(SelectMethod.StandardWrite, TableZone.Body, 0, x, y
                                            , fontStyle, getFontVariant(), fontWeight
                                            , fontSize, null, fontName);

                        int textDecoration = 0;
                        // Decoration classes from the base pass are removed first, so the rule's
                        // decoration fully replaces them.
                        tableCreator.DeleteClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "underline", true);
                        tableCreator.DeleteClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "line-through", true);
                        tableCreator.DeleteClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "under-through", true);
                        // u and strike follow the same scheme: above 0 turns the decoration on,
                        // below 0 inherits it, and 0 leaves it off; the sum gives 1 underline, 2
                        // line-through, 3 both.
                        if (format.u > 0)
                        {
                            textDecoration = 1;
                        }
                        else if (format.u < 0)
                        {
                            if (fontInfo != null)
                            {
                                if (fontInfo.fontULine != 0)
                                {
                                    textDecoration = 1;
                                }
                            }
                            else if (viewData.defFontULine != 0)
                            {
                                textDecoration = 1;
                            }
                        }

                        if (format.strike > 0)
                        {
                            textDecoration += 2;
                        }
                        else if (format.strike < 0)
                        {
                            int style = 0;
                            if (fontInfo != null)
                            {
                                style = fontInfo.fontStyle;
                            }
                            else
                            {
                                style = viewData.defFontStyle;
                            }
                            if (style >= 16)
                            {
                                style -= 16;
                            }
                            if (style >= 8)
                            {
                                style -= 8;
                            }
                            if (style >= 4 && style <= 7)
                            {
                                textDecoration += 2;
                            }
                        }

                        switch (textDecoration)
                        {
                            case 1:
                                tableCreator.AddStyleSheet(".underline", "text-decoration", "underline");
                                tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "underline", true);
                                break;
                            case 2:
                                tableCreator.AddStyleSheet(".line-through", "text-decoration", "line-through");
                                tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "line-through", true);
                                break;
                            case 3:
                                tableCreator.AddStyleSheet(".under-through", "text-decoration", "underline line-through");
                                tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "under-through", true);
                                break;
                        }

                        if (useComplexClassName)
                        {
                            String cName = plusClassname;
                            if (cellData.sign == 0)
                            {
                                cName = zeroClassname;
                            }
                            else if (cellData.sign == -1)
                            {
                                cName = minusClassname;
                            }
                            tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, cName, true);
                        }

                        // Only reformatted text is written, with the same cleaning and encoding as
                        // WriteTableData; otherwise the cell keeps the text written earlier.
                        if (format.formatCode != null)
                        {
                            if (cellText.IndexOf("\u0004") >= 0)
                            {
                                cellText = cellText.Replace("\u0004", "");
                            }
                            cellText = HttpUtility.HtmlEncode(cellText);
                            if (cellText.IndexOf(" ") >= 0)
                            {
                                cellText = cellText.Replace(" ", "&nbsp;");
                            }
                            if (cellText.IndexOf(CrLfChar) >= 0)
                            {
                                cellText = cellText.Replace(CrLfChar, "<BR>");
                            }
                            if (cellText.IndexOf(LfChar) >= 0)
                            {
                                cellText = cellText.Replace(LfChar, "<BR>");
                            }
                            tableCreator.SetCellValue(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, cellText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Style 1 is a plain background colour. Other styles are rendered once per key by
        /// View.GetPattern into a BMP, stored as base64 in patterns and added as a background-image
        /// rule: style 3 with colours 0x000000 and 0xFFFFFF gives the key "3-000000-FFFFFF" and the
        /// class "cellpattern3-000000-FFFFFF". The class is set on the cell even when the key was
        /// already cached.
        /// </summary>
        private void WritePattern(TableCreator tableCreator, CellAttrInfo attr, int x, int y)
        {
            //単色の塗りつぶしは背景色で出力する
            if (attr.fls == 1)
            {
                tableCreator.SetBackGroundColor(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, GetColorString(attr.icvBack));
                return;
            }

            Bitmap pattern = null;
            string patternData = "";
            string key = attr.fls.ToString() + "-" + attr.icvFore.ToString("X6") + "-" + attr.icvBack.ToString("X6");
            if (!patterns.ContainsKey(key))
            {
                pattern = view.GetPattern(attr.fls, attr.icvFore, attr.icvBack);
                if (pattern != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        pattern.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                        patternData = Convert.ToBase64String(stream.GetBuffer());
                        patterns.Add(key, patternData);
                        tableCreator.AddStyleSheet(".cellpattern" + key, "background-image", "url(\"data:image/bmp;base64," + patternData + "\")");
                    }
                }
            }

            tableCreator.SetClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "cellpattern" + key, true);
        }

        /// <summary>
        /// Removes both forms WritePattern may have used, the background colour and the pattern
        /// class built from the same key, so the key must come from the fill values that were
        /// written.
        /// </summary>
        private void DeletePattern(TableCreator tableCreator, CellAttrInfo attr, int x, int y)
        {
            tableCreator.DeleteBackGroundColor(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, GetColorString(0));
            string key = attr.fls.ToString() + "-" + attr.icvFore.ToString("X6") + "-" + attr.icvBack.ToString("X6");
            tableCreator.DeleteClass(SelectMethod.StandardWrite, TableZone.Body, 0, x, y, "cellpattern" + key, true);
        }

        /// <summary>
        /// Builds the numeric check text: Between with 1, 10 and error "bad" gives "1/10(bad)",
        /// GreaterThanOrEqual with 1 gives "1/(bad)", and other operators not handled here give "",
        /// which WriteDataValidation skips. Numbers are formatted with the current culture.
        /// </summary>
        private string GetVerify(DataValidationOperator operatorType, double min, double max, string error)
        {
            string verifyError = !string.IsNullOrEmpty(error) ? String.Format("({0})", error) : "";
            switch (operatorType)
            {
                    case DataValidationOperator.Between:
                    return String.Format("{0}/{1}{2}", min, max, verifyError);
                    case DataValidationOperator.GreaterThanOrEqual:
                    return String.Format("{0}/{1}", min, verifyError);
                    case DataValidationOperator.LessThanOrEqual:
                    return String.Format("/{0}{1}", min, verifyError);
                default:
                    return "";
            }
        }

        /// <summary>
        /// For each range, visits rows Y to Height and columns X to Width inclusive, a -1 end
        /// meaning a single row or column: (2, 3, -1, 5) covers column 2, rows 3 to 5. Existing
        /// entries are flagged as named, and missing ones are added by SearchCellData as flagged
        /// placeholders.
        /// </summary>
        private void SetNamedCells(ViewData viewData, Rectangle[] cellRanges)
        {
            if (cellRanges == null || cellRanges.Length == 0)
            {
                return;
            }

            foreach (Rectangle area in cellRanges)
            {
                for (int y = area.Y; y <= (area.Height == -1 ? area.Y : area.Height); y++)
                {
                    for (int x = area.X; x <= (area.Width == -1 ? area.X : area.Width); x++)
                    {
                        if (y <= viewData.cellHeight.Length)
                        {
                            int index = SearchCellData(viewData, x, y, true);
                            if (index >= 0 && index < viewData.cellData.Count)
                            {
                                viewData.cellData[index].isNamedCell = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With the full range (0, 0, last column, last row), the shift in the other overload
        /// subtracts 0, so the cell starts are left unchanged.
        /// </summary>
        private string CreateJsonFromValue(ViewData viewData)
        {
            if (viewData.cellWidth.Length == 0 && viewData.cellHeight.Length == 0)
            {
                return "";
            }

            return CreateJsonFromValue(viewData, new Rectangle(0, 0, viewData.cellWidth.Length - 1, viewData.cellHeight.Length - 1));
        }

        private string CreateJsonFromValue(ViewData viewData, Rectangle pageRect)
        {
            if (viewData.cellWidth.Length == 0 && viewData.cellHeight.Length == 0)
            {
                return "";
            }

            int width = pageRect.Width - pageRect.X + 1;

            // A grid of empty strings sized from the inclusive range, so (0, 0, 4, 9) gives 10
            // rows of 5; Capacity can bound the loops because the constructor sets it to exactly
            // the requested size.
            List<List<object>> rows = new List<List<object>>(pageRect.Height - pageRect.Y + 1);
            for (int y = 0; y < rows.Capacity; y++)
            {
                List<object> row = new List<object>(width);
                for (int x = 0; x < row.Capacity; x++)
                {
                    row.Add("");
                }

                rows.Add(row);
            }

            int cellNumber = viewData.cellData.Count;
            for (int i = 0; i < cellNumber; i++)
            {
                int idAttr = 0;
                int id = 0;
                CellData cellData = viewData.cellData[i];

                // 範囲外のセルと値のないセルは飛ばす
                if (cellData.start.X >= viewData.cellWidth.Length ||
                    cellData.start.X > pageRect.Width ||
                    cellData.start.Y >= viewData.cellHeight.Length ||
                    cellData.start.Y > pageRect.Height ||
                    cellData.start.Width < pageRect.X ||
                    cellData.start.Height < pageRect.Y ||
                    cellData.start.X < 0 ||
                    cellData.start.Y < 0 ||
                    cellData.pos < 0)
                {
                    continue;
                }

                document.Seek(cellData.pos, SeekOrigin.Begin);
                document.Read(ref idAttr);
                document.Read(ref id);

                cellData.start.X -= pageRect.X;
                cellData.start.Y -= pageRect.Y;
                cellData.start.Width -= pageRect.X;
                cellData.start.Height -= pageRect.Y;
                if (cellData.start.X < 0)
                {
                    cellData.start.X = 0;
                }
                if (cellData.start.Y < 0)
                {
                    cellData.start.Y = 0;
                }
                if (cellData.start.Width < 0)
                {
                    cellData.start.Width = 0;
                }
                if (cellData.start.Height < 0)
                {
                    cellData.start.Height = 0;
                }

                if (i % 50 == 0)        // 50件出力ごとに解放する
                {
                    System.Threading.Thread.Sleep(1);       // 1msスリープ
                }

                if (id != 0)
                {
                    int textInfoCount = document.GetTextInfoCount();
                    TextInfo[] textInfo = new TextInfo[textInfoCount];
                    for (int k = 0; k < textInfoCount; k++)
                    {
                        textInfo[k] = new TextInfo();
                    }
                    document.ReadTextInfo(textInfo);

                    // Each cell's first text piece goes to its top-left grid position, so a merged
                    // cell fills one slot; the values are raw text, without the cleaning done for
                    // the table.
                    rows[cellData.start.Y][cellData.start.X] = textInfo[0].text;
                }
            }

            JsonValue json = new JsonValue();
            json.Rows = rows;

            // JsonValue turns the grid into JSON, and every apostrophe in the result becomes the
            // &#39; entity.
            return json.GetJsonValue().Replace("'", "&#39;");
        }

        /// <summary>
        /// Linear search by top-left position, scanning from the end when y lies in the lower half
        /// of the sheet's rows and from the start otherwise. A miss appends a one-cell placeholder
        /// with pos -1 and isNamedCell set to the argument, then returns its index, so the list
        /// grows and callers' range checks succeed.
        /// </summary>
        private int SearchCellData(ViewData viewData, int x, int y, bool isNamedCell)
        {
            CellData cellData = null;
            if (y > viewData.cellHeight.Length / 2)
            {
                for (int i = viewData.cellData.Count - 1; i >= 0; i--)
                {
                    if (viewData.cellData[i].start.Y == y && viewData.cellData[i].start.X == x)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < viewData.cellData.Count; i++)
                {
                    if (viewData.cellData[i].start.Y == y && viewData.cellData[i].start.X == x)
                    {
                        return i;
                    }
                }
            }

            if (cellData == null)
            {
                cellData = new CellData();
                cellData.pos = -1;
                cellData.start = new Rectangle(x, y, x, y);
                cellData.end = new Rectangle(x, y, x, y);
                cellData.isNamedCell = isNamedCell;
                viewData.cellData.Add(cellData);

                return viewData.cellData.Count - 1;
            }
            return -1;
        }

        /// <summary>
        /// Applies the isReverse conversion by default.
        /// </summary>
        private string GetColorString(int color)
        {
            return GetColorString(color, true);
        }

        /// <summary>
        /// For Excel97 the value is a palette index; otherwise it is an RGB integer, passed through
        /// Tools.GetColorRGB when isReverse is true, then printed as six hex digits, so an
        /// unconverted 0x336699 prints as "#336699".
        /// </summary>
        private string GetColorString(int color, bool isReverse)
        {
            if (document.ExcelFileType == ExcelFileType.Excel97)
            {
                return GetDefinedColorString(color);
            }

            if (isReverse)
            {
                color = Tools.GetColorRGB(color);
            }

            return "#" + color.ToString("X6");
        }

        /// <summary>
        /// The palette colour's alpha byte is masked off before printing, so an opaque red gives
        /// "#FF0000".
        /// </summary>
        private string GetDefinedColorString(int color)
        {
            int rgb = document.GetPalette(color).ToArgb() & 0x00ffffff;
            return "#" + rgb.ToString("X6");
        }

        /// <summary>
        /// Maps a border style code to a CSS width: 0 gives 0px, 5 gives 3px, 2, 8, 10 and 13 give
        /// 2px, and any other code gives 1px.
        /// </summary>
        private string getBorderWeight(short style)
        {
            int width = 1;
            switch (style)
            {
                case 0:
                    width = 0;
                    break;
                case 2:
                    width = 2;
                    break;
                case 5:
                    width = 3;
                    break;
                case 8:
                    width = 2;
                    break;
                case 10:
                    width = 2;
                    break;
                case 13:
                    width = 2;
                    break;
            }
            return width.ToString() + "px";
        }

        #region 内部処理

        /// <summary>
        /// 0 is None, 6 Double, 4 Dotted, 3 and 8 to 13 Dashed; 1, 2, 5, 7 and codes outside 0 to
        /// 13 give Solid.
        /// </summary>
        private BorderStyle getBorderStyle(short style)
        {
            switch (style)
            {
                case 0:
                    return BorderStyle.None;
                case 1:
                    return BorderStyle.Solid;
                case 2:
                    return BorderStyle.Solid;
                case 3:
                    return BorderStyle.Dashed;
                case 4:
                    return BorderStyle.Dotted;
                case 5:
                    return BorderStyle.Solid;
                case 6:
                    return BorderStyle.Double;
                case 7:
                    return BorderStyle.Solid;
                case 8:
                case 9:
                    return BorderStyle.Dashed;
                case 10:
                case 11:
                    return BorderStyle.Dashed;
                case 12:
                    return BorderStyle.Dashed;
                case 13:
                    return BorderStyle.Dashed;
            }
            return BorderStyle.Solid;
        }

        /// <summary>
        /// point arrives already scaled by the sheet's scale; multiplying by tableScale and 96 and
        /// dividing by 7200 applies the table percentage and the 96/72 point-to-pixel factor, then
        /// truncates: 11pt at 100 gives 14.67, written "14px".
        /// </summary>
        private string getFontSize(double point, int scale)
        {
            return (((int)((point * scale) * 96.0 / 7200.0)).ToString() + "px");
        }

        /// <summary>
        /// Strips the 16, 8 and 4 bits, leaving 2 or 3 when the italic bit is set: 6 becomes 2 and
        /// is italic, 5 becomes 1 and is regular.
        /// </summary>
        private FontStyle getFontStyle(int fontStyle)
        {
            if (fontStyle >= 16) fontStyle -= 16;
            if (fontStyle >= 8) fontStyle -= 8;
            if (fontStyle >= 4) fontStyle -= 4;
            if (fontStyle >= 2)
            {
                return FontStyle.Italic;
            }
            return FontStyle.Regular;
        }

        private FontVariant getFontVariant()
        {
            return FontVariant.Normal;
        }

        /// <summary>
        /// After the same stripping, 1 or 3 means the bold bit is set: 17 becomes 1 and is bold.
        /// </summary>
        private FontWeight getFontWeight(int fontStyle)
        {
            if (fontStyle >= 16) fontStyle -= 16;
            if (fontStyle >= 8) fontStyle -= 8;
            if (fontStyle >= 4) fontStyle -= 4;
            if (fontStyle == 1 || fontStyle == 3)
            {
                return FontWeight.Bold;
            }
            return FontWeight.Normal;
        }

        /// <summary>
        /// Unknown alignment codes fall back to Left; justify maps to Center and distributed to
        /// Justify.
        /// </summary>
        private TextAlign getTextAlign(int textAlign, int type)
        {
            switch (textAlign)
            {
                case (int)Halign.hlcGeneral:     //標準設定
                    if (type <= 1)
                    { //テキスト型 ⇒ 左寄せ
                        return TextAlign.Left;
                    }
                    else
                    { //その他 ⇒ 右寄せ
                        return TextAlign.Right;
                    }
                case (int)Halign.hlcLeft:     //左詰め
                    return TextAlign.Left;
                case (int)Halign.hlcCenter:     //中央
                    return TextAlign.Center;
                case (int)Halign.hlcRight:     //右寄せ
                    return TextAlign.Right;
                case (int)Halign.hlcFill:     //繰り返し
                    return TextAlign.Left;
                case (int)Halign.hlcJustify:     //両端揃え
                    return TextAlign.Center;
                case (int)Halign.hlcCenterContinuous:     //選択範囲内で中央
                    return TextAlign.Center;
                case (int)Halign.hlcDistributed:     //均等割り付け
                    return TextAlign.Justify;
            }
            return TextAlign.Left;
        }

        /// <summary>
        /// Every code other than top and bottom, including unknown ones, gives Middle.
        /// </summary>
        private VerticalAlign getVerticalAlign(int verticalAlign)
        {
            switch (verticalAlign)
            {
                case (int)Valign.vlcTop:        //上詰め
                    return VerticalAlign.Top;
                case (int)Valign.vlcCenter:        //中央
                    return VerticalAlign.Middle;
                case (int)Valign.vlcBottom:        //下詰め
                    return VerticalAlign.Bottom;
                case (int)Valign.vlcJustify:        //両端揃え
                    return VerticalAlign.Middle;
                case (int)Valign.vlcDistributed:        //均等割り付け
                    return VerticalAlign.Middle;
            }
            return VerticalAlign.Middle;
        }

        /// <summary>
        /// Types 0 and 1 become LongText when wrapping is on; formula cells (3) are treated as
        /// numbers; booleans and unknown types become TextInput.
        /// </summary>
        private ValueType getValueType(int type, short fWrap)
        {
            switch (type)
            {
                case 0:     // Format.CELL_TYPE_TEXT
                    if (fWrap == 0)
                    {
                        return ValueType.EmptyInput;
                    }
                    else
                    {
                        return ValueType.LongText;
                    }
                case 1:     // Format.CELL_TYPE_ALPHABET
                    if (fWrap == 0)
                    {
                        return ValueType.TextInput;
                    }
                    else
                    {
                        return ValueType.LongText;
                    }
                case 2:     // Format.CELL_TYPE_NUMBER
                case 3:     // Format.CELL_TYPE_FORMULA
                    return ValueType.Number;
                case 4:     // Format.CELL_TYPE_DATE
                    return ValueType.Date;
                case 5:     // Format.CELL_TYPE_BOOLEAN
                    return ValueType.TextInput;
            }
            return ValueType.TextInput;
        }

        /// <summary>
        /// Sections are split on ';' and each reports its colour through the ref parameters. Only
        /// the first section is returned, with bracketed parts, '@', quote marks, '*' and '?'
        /// removed, each '_' plus the character after it turned into one space, and backslashes
        /// dropped for Xlsx: "0\"kg\"_)" gives "0kg " and "[Red]#,##0" gives "#,##0".
        /// </summary>
        private string getFormat(string fmt, ref int plus, ref int minus, ref int zero)
        {
            if (String.IsNullOrEmpty(fmt))
            {
                return "";
            }

            //区分ごとの色を取得
            String[] sections = fmt.Split(';');
            if (sections.Length >= 3)
            {
                zero = Format.GetFormatColor(sections[2]);
            }
            if (sections.Length >= 2)
            {
                minus = Format.GetFormatColor(sections[1]);
            }
            plus = Format.GetFormatColor(sections[0]);
            String retFmt = sections[0];

            if (retFmt.Contains(";"))
            {
                retFmt = retFmt.Substring(0, retFmt.IndexOf(';'));
            }

            // Each input character yields at most one output character, so a buffer the length of
            // the input is enough.
            char[] fmts = new char[retFmt.Length];

            int fmtCount = 0;
            int nest = 0;
            for (int i = 0; i < retFmt.Length; i++)
            {
                char putChar = retFmt[i];
                if (putChar == '[')
                {
                    nest++;
                }
                if (putChar == ']')
                {
                    nest--;
                    continue;
                }

                if (putChar == '_')
                {
                    fmts[fmtCount] = ' ';
                    fmtCount++;
                    i++;
                    continue;
                }

                switch (putChar)
                {
                    case '*':
                    case '?':
                        continue;
                }

                if (putChar != '@' && putChar != '\"' && nest == 0)
                {
                    if (document.ExcelFileType != ExcelFileType.Xlsx || putChar != '\\')
                    {
                        fmts[fmtCount] = putChar;
                        fmtCount++;
                    }
                }
            }

            return new string(fmts, 0, fmtCount);
        }

        //日付のテキスト型のフォーマットを取得
        private String getDateFormat(int dateFormat)
        {
            const string DATE_JAPAN_FORMAT = "yy年mm月dd日";
            const string DATE_US_FORMAT = "yy-mm-dd";
            const string DATE_FORMAT = "yy/mm/dd";

            switch (dateFormat)
            {
                case 1:
                    return DATE_JAPAN_FORMAT;
                case 2:
                    return DATE_US_FORMAT;
                default:
                    return DATE_FORMAT;
            }
        }

        /// <summary>
        /// Values for editMode; the limit mode allows columns below CheckLimitMaxCol and rows below
        /// CheckLimitMaxRow, both zero-based.
        /// </summary>
        private const int EDIT_MODE_VALUE_USABLE = 0;                                          //入力規則なし
        private const int EDIT_MODE_VALUE_CHECK = 1;                                           //attrのfLocked==falseのセルのみ編集可
        private const int EDIT_MODE_VALUE_CHECK_FORCE = 99;                                    //すべて編集可
        private const int EDIT_MODE_VALUE_CHECK_NAMEDCELLS = 2;                                //namedCellsに指定した名前定義セルのみ編集可
        private const int EDIT_MODE_VALUE_CHECK_LIMIT = 64;                                    //[列&行]10&15未満のみ編集可
        /// <summary>
        /// Both are matched after HTML encoding, which leaves CR and LF unchanged.
        /// </summary>
        private const string CrLfChar = "\r\n";
        private const string LfChar = "\n";
        /// <summary>
        /// Table id used by SaveAs and GetDefaultHtml.
        /// </summary>
        private const string defaultTableName = "excelcreator";
        private const int CheckLimitMaxCol = 10;
        private const int CheckLimitMaxRow = 15;

        #endregion
    }
}
