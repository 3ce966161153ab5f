// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System.Text;

namespace JalvoRia.PDF.Fonts.CharacterSet
{
	/// <summary>
	/// Maps the characters of a string to those that are drawn: the backslash of Japanese
	/// character sets (JIS X 0201 0x5C) becomes the yen sign on request, control characters
	/// other than line feeds are dropped, and so are variation selectors (the base glyph is drawn).
	/// </summary>
	internal static class TextFilter
	{
		/// <summary>Returns the characters of <paramref name="s"/> to draw.</summary>
		internal static string Prepare(string s, bool replaceYenSign)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && replaceYenSign)
					c = '\u00A5';
				else if ((c < ' ' && c != '\n') || (c >= '\uFE00' && c <= '\uFE0F'))
					continue;
				else if (c == '\uDB40' && i + 1 < s.Length && s[i + 1] >= '\uDD00' && s[i + 1] <= '\uDDEF')
				{
					i++; // U+E0100..U+E01EF
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
