/*
 * Turns cell values into display text with Excel number formats and expands header and footer
 * strings into styled text runs. FormatString splits a format into its ';' sections, formats
 * numbers through NPOI's DataFormatter and text through FormatText, and reports the chosen
 * section's color as a palette number from GetFormatColor, which Document.GetPalette resolves.
 * FormatHeaderFooterString walks the &-codes of one section and returns TextInfo runs whose
 * fontStyle bits match those set by Document.GetFontStyle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// 表示形式とヘッダー・フッターの文字列の処理です。
	/// </summary>
	public static class Format
	{
		private static readonly string[] colorNames = { "black", "white", "red", "green", "blue", "yellow", "magenta", "cyan" };
		/// <summary>
		/// One formatter is shared by all calls.
		/// </summary>
		private static readonly DataFormatter formatter = new DataFormatter();

		/// <summary>
		/// セルの値を表示形式で文字列にします。
		/// </summary>
		/// <param name="text">セルの文字列です。先頭が \u0001 のときは数値で、value を書式化します。</param>
		/// <param name="value">数値（日付はシリアル値）です。</param>
		/// <param name="format">表示形式です。</param>
		/// <param name="formatIndex">表示形式の番号です。</param>
		/// <param name="color">使った区分の色のパレット番号（指定がないときは 0）を返します。</param>
		/// <param name="isDate">日付の表示形式かどうかを返します。</param>
		/// <param name="withMark">先頭に値の種類の印（数値は \u0001、文字列は \u0002）を付けるかどうかです。</param>
		/// <returns>書式化した文字列です。text が空のときは空文字列です。</returns>
		public static string FormatString(string text, double value, string format, int formatIndex, ref int color, ref bool isDate, bool withMark)
		{
			// For empty text, color and isDate are left unchanged.
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			string[] sections = (format ?? "").Split(';');
			bool isNumber = text[0] == '\u0001';
			int section;
			string result;
			if (isNumber)
			{
				// NPOI は \文字 を読めないことがあり、日付の形式では "文字" を引用符ごと出すので、引用符にそろえて日付では後で除く
				format = Regex.Replace(format ?? "", @"\\(.)", "\"$1\"");
				// For example, yyyy\/mm becomes yyyy"/"mm before the date test and formatting.
				isDate = DateUtil.IsADateFormat(formatIndex, format);
				result = formatter.FormatRawCellContents(value, formatIndex, format);
				result = isDate ? result.Replace("\"", "") : result;
				// With "0;[Red]-0" and -5, section 1 is chosen and the color is 10; a zero with
				// only two sections uses section 0.
				section = (value < 0 && sections.Length > 1) ? 1 : ((value == 0 && sections.Length > 2) ? 2 : 0);
			}
			else
			{
				// Text uses the fourth section when present, else the first if it contains @;
				// otherwise -1 returns the text unchanged with color 0.
				section = sections.Length > 3 ? 3 : (sections[0].Contains("@") ? 0 : -1);
				result = section < 0 ? text : FormatText(sections[section], text);
			}
			color = section >= 0 ? GetFormatColor(sections[section]) : 0;
			return withMark ? (isNumber ? "\u0001" : "\u0002") + result : result;
		}

		/// <summary>
		/// 文字列の区分（@、@"様" など）で文字列を書式化します。
		/// </summary>
		private static string FormatText(string section, string text)
		{
			StringBuilder result = new StringBuilder();
			bool quoted = false;
			// With section @"様" and text "ABC", the result is "ABC様".
			for (int i = 0; i < section.Length; i++)
			{
				char c = section[i];
				if (c == '"')
				{
					quoted = !quoted;
				}
				else if (quoted)
				{
					result.Append(c);
				}
				else if (c == '@')
				{
					result.Append(text);
				}
				else if (c == '[' && section.IndexOf(']', i) > 0)
				{
					// A bracketed part such as [Red] is skipped entirely.
					i = section.IndexOf(']', i);
				}
				else if (c == '\\' || c == '_' || c == '*')
				{
					// \x copies x, _x becomes one space, and *x is dropped; each consumes the
					// following character.
					if (c != '*' && i + 1 < section.Length)
					{
						result.Append(c == '_' ? ' ' : section[i + 1]);
					}
					i++;
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// ヘッダー・フッターの文字列（&amp;L, &amp;C, &amp;R の区分）の 1 区分を、コードを展開した文字列に変換します。
		/// </summary>
		/// <param name="source">ヘッダー・フッターの文字列です。</param>
		/// <param name="section">0 左、1 中央、2 右です。</param>
		/// <param name="current">ページ番号です。</param>
		/// <param name="all">総ページ数です。</param>
		/// <param name="sheetName">シート名です。</param>
		/// <returns>書式ごとの文字列です。区分が空のときは null です。</returns>
		public static TextInfo[] FormatHeaderFooterString(string source, int section, int current, int all, string sheetName)
		{
			if (string.IsNullOrEmpty(source))
			{
				return null;
			}
			List<TextInfo> list = new List<TextInfo>();
			TextInfo info = new TextInfo();
			StringBuilder text = new StringBuilder();
			// now starts at 1, so text before any &L, &C or &R belongs to the center section.
			int now = 1;
			for (int i = 0; i < source.Length; i++)
			{
				char c = source[i];
				// Ordinary characters, and a lone '&' at the end, are kept only in the selected
				// section.
				if (c != '&' || i + 1 >= source.Length)
				{
					if (now == section)
					{
						text.Append(c);
					}
					continue;
				}
				char code = source[++i];
				switch (char.ToUpperInvariant(code))
				{
					case 'L': now = 0; continue;
					case 'C': now = 1; continue;
					case 'R': now = 2; continue;
				}
				// Codes outside the selected section are skipped.
				if (now != section)
				{
					continue;
				}
				string value = null;
				TextInfo next = null;
				switch (char.ToUpperInvariant(code))
				{
					case '&': value = "&"; break;
					// With "Page &P of &N", current 2 and all 5, the center text becomes "Page 2
					// of 5".
					case 'P': value = current.ToString(); break;
					case 'N': value = all.ToString(); break;
					case 'A': value = sheetName; break;
					case 'D': value = DateTime.Now.ToShortDateString(); break;
					case 'T': value = DateTime.Now.ToShortTimeString(); break;
					// Style codes toggle a bit on a copy that becomes the next run, so text
					// already gathered keeps the previous style.
					case 'B': next = Copy(info); next.fontStyle ^= 1; break;
					case 'I': next = Copy(info); next.fontStyle ^= 2; break;
					case 'S': next = Copy(info); next.fontStyle ^= 4; break;
					case 'X': next = Copy(info); next.fontStyle ^= 8; break;
					case 'Y': next = Copy(info); next.fontStyle ^= 16; break;
					case 'U': next = Copy(info); next.fontULine = next.fontULine == 1 ? 0 : 1; break;
					case 'E': next = Copy(info); next.fontULine = next.fontULine == 2 ? 0 : 2; break;
					case '"':
						// &"Arial,Bold" sets the font name and bold and italic from the style
						// words, clearing whichever is not named; "-" keeps the current name.
						int end = source.IndexOf('"', i + 1);
						if (end < 0)
						{
							end = source.Length;
						}
						string[] font = source.Substring(i + 1, end - i - 1).Split(',');
						i = end;
						next = Copy(info);
						if (font[0] != "-")
						{
							next.fontName = font[0];
						}
						if (font.Length > 1)
						{
							string style = font[1].ToLowerInvariant();
							next.fontStyle = (next.fontStyle & ~3) | (style.Contains("bold") ? 1 : 0) | (style.Contains("italic") ? 2 : 0);
						}
						break;
					case 'K':
						int k = i + 1;
						// &K takes exactly six hex digits as RRGGBB with full alpha; with fewer,
						// the color stays as before, and the scanned digits are skipped either
						// way.
						while (k < source.Length && k < i + 7 && Uri.IsHexDigit(source[k]))
						{
							k++;
						}
						next = Copy(info);
						if (k == i + 7)
						{
							next.textColor = System.Drawing.Color.FromArgb(Convert.ToInt32("FF" + source.Substring(i + 1, 6), 16));
						}
						i = k - 1;
						break;
					default:
						if (char.IsDigit(code))
						{
							// Digits after & set the point size, so "&12" gives 12.
							int d = i;
							while (d + 1 < source.Length && char.IsDigit(source[d + 1]))
							{
								d++;
							}
							next = Copy(info);
							next.fontPoint = int.Parse(source.Substring(i, d - i + 1));
							i = d;
						}
						break;
				}
				if (value != null)
				{
					text.Append(value);
				}
				else if (next != null)
				{
					// Gathered text is closed off as a run in the old style before the new style
					// takes over.
					if (text.Length > 0)
					{
						info.text = text.ToString();
						list.Add(info);
						text.Length = 0;
					}
					info = next;
				}
			}
			if (text.Length > 0)
			{
				info.text = text.ToString();
				list.Add(info);
			}
			// null when the section has no text at all.
			return list.Count > 0 ? list.ToArray() : null;
		}

		private static TextInfo Copy(TextInfo info)
		{
			// The text is not copied, so each new run starts empty.
			TextInfo copy = new TextInfo();
			copy.fontName = info.fontName;
			copy.fontPoint = info.fontPoint;
			copy.fontStyle = info.fontStyle;
			copy.fontULine = info.fontULine;
			copy.fontColor = info.fontColor;
			copy.textColor = info.textColor;
			return copy;
		}

		/// <summary>
		/// 表示形式の 1 区分にある色の指定（[赤]、[Red]、[Color10] など）のパレット番号を返します。
		/// </summary>
		/// <returns>パレット番号です。指定がないときは 0 です。</returns>
		public static int GetFormatColor(string format)
		{
			// Names map in order to 8 through 15, so [Red] or [赤] gives 10, and [Color10] or [色10]
			// gives 17; the first recognized bracket wins and others such as [>100] are skipped.
			if (string.IsNullOrEmpty(format))
			{
				return 0;
			}
			int start = 0;
			while ((start = format.IndexOf('[', start)) >= 0)
			{
				int end = format.IndexOf(']', start);
				if (end < 0)
				{
					break;
				}
				string name = format.Substring(start + 1, end - start - 1).ToLowerInvariant();
				int index = Array.IndexOf(colorNames, name);
				if (index < 0)
				{
					index = Array.IndexOf(new string[] { "黒", "白", "赤", "緑", "青", "黄", "紫", "水" }, name);
				}
				if (index >= 0)
				{
					return index + 8;
				}
				int number;
				if ((name.StartsWith("color") && int.TryParse(name.Substring(5), out number))
					|| (name.StartsWith("色") && int.TryParse(name.Substring(1), out number)))
				{
					return number + 7;
				}
				start = end;
			}
			return 0;
		}
	}
}
