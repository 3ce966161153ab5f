// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System.Collections.Generic;

namespace JalvoRia.PDF.CMap
{
	/// <summary>
	/// The Unicode character map ('cmap' table, formats 4 and 12) of a TrueType/OpenType font:
	/// tells which code points the font has a glyph for, so that text can fall back to another font.
	/// </summary>
	internal sealed class CMapTable
	{
		private readonly HashSet<int> codes = new HashSet<int>();

		/// <summary>True when the font maps the code point to a glyph.</summary>
		internal bool Contains(int codePoint)
		{
			return codes.Contains(codePoint);
		}

		/// <summary>Reads the cmap of a font file; an unreadable font maps nothing.</summary>
		internal static CMapTable Read(byte[] font)
		{
			CMapTable table = new CMapTable();
			try
			{
				int cmap = -1;
				for (int i = 0, n = U16(font, 4); i < n; i++)
					if (U32(font, 12 + 16 * i) == 0x636D6170) // 'cmap'
						cmap = (int)U32(font, 12 + 16 * i + 8);
				if (cmap < 0)
					return table;
				int best = -1, bestFormat = 0;
				for (int i = 0, n = U16(font, cmap + 2); i < n; i++)
				{
					int platform = U16(font, cmap + 4 + 8 * i), encoding = U16(font, cmap + 6 + 8 * i);
					int offset = cmap + (int)U32(font, cmap + 8 + 8 * i), format = U16(font, offset);
					bool unicode = platform == 0 || (platform == 3 && (encoding == 1 || encoding == 10));
					if (unicode && (format == 12 || (format == 4 && bestFormat != 12)))
					{
						best = offset;
						bestFormat = format;
					}
				}
				if (bestFormat == 12)
				{
					for (int i = 0, n = (int)U32(font, best + 12); i < n; i++)
						for (long c = U32(font, best + 16 + 12 * i), e = U32(font, best + 20 + 12 * i); c <= e; c++)
							table.codes.Add((int)c);
				}
				else if (bestFormat == 4)
				{
					int segments = U16(font, best + 6) / 2;
					int ends = best + 14, starts = ends + 2 * segments + 2, deltas = starts + 2 * segments, ranges = deltas + 2 * segments;
					for (int s = 0; s < segments; s++)
					{
						int end = U16(font, ends + 2 * s), start = U16(font, starts + 2 * s);
						int delta = U16(font, deltas + 2 * s), range = U16(font, ranges + 2 * s);
						for (int c = start; c <= end && c != 0xFFFF; c++)
						{
							int glyph = range == 0 ? c : U16(font, ranges + 2 * s + range + 2 * (c - start));
							if (glyph != 0 && ((glyph + delta) & 0xFFFF) != 0)
								table.codes.Add(c);
						}
					}
				}
			}
			catch (System.IndexOutOfRangeException)
			{
			}
			return table;
		}

		private static int U16(byte[] b, int i)
		{
			return (b[i] << 8) | b[i + 1];
		}

		private static long U32(byte[] b, int i)
		{
			return ((long)b[i] << 24) | ((long)b[i + 1] << 16) | ((long)b[i + 2] << 8) | b[i + 3];
		}
	}
}
