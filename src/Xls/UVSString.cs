using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// A string seen as a sequence of characters in which a Unicode variation sequence (a code point
	/// followed by a variation selector U+FE00–U+FE0F or U+E0100–U+E01EF) is one element.
	/// An element is a uint: the code point in its low 21 bits and, for a variation sequence,
	/// the number of the selector (1–256) above them.
	/// </summary>
	public class UVSString : IEnumerable<uint>
	{
		/// <summary>
		/// Code points end at U+10FFFF, which fits in the 21 bits of CodeMask, so the selector
		/// number sits above them. U+845B followed by U+E0100 (number 17) is stored as 0x220845B,
		/// and 256 &lt;&lt; 21 still fits in a uint.
		/// </summary>
		private const int SelectorShift = 21;
		private const uint CodeMask = 0x1FFFFF;
		private List<uint> codes = new List<uint>();

		/// <summary>Creates an empty string.</summary>
		public UVSString()
		{
		}

		/// <summary>Creates the string of a text.</summary>
		public UVSString(string value)
		{
			Value = value;
		}

		/// <summary>Gets or sets the text.</summary>
		public string Value
		{
			get
			{
				StringBuilder sb = new StringBuilder(codes.Count);
				foreach (uint code in codes)
					sb.Append(ConvertFromUtf32(code));
				return sb.ToString();
			}
			set
			{
				// Setting replaces all elements. Null leaves the string empty because Append
				// ignores it.
				codes = new List<uint>();
				Append(value);
			}
		}

		/// <summary>The number of elements.</summary>
		public int Length
		{
			get { return codes.Count; }
		}

		/// <summary>The element at an index.</summary>
		public uint this[int index]
		{
			get { return codes[index]; }
		}

		/// <summary>True when the string holds a variation sequence.</summary>
		public bool IsContainedUVS()
		{
			return codes.Exists(c => c > CodeMask);
		}

		/// <summary>The elements from an index to the end.</summary>
		public UVSString Substring(int startIndex)
		{
			return Substring(startIndex, codes.Count - startIndex);
		}

		/// <summary>A number of elements from an index.</summary>
		public UVSString Substring(int startIndex, int length)
		{
			UVSString s = new UVSString();
			// GetRange copies the elements, so a substring or clone never shares its list with the
			// source.
			s.codes = codes.GetRange(startIndex, length);
			return s;
		}

		/// <summary>The index of the first element that is the character (no selector), or -1.</summary>
		public int IndexOf(char value)
		{
			return codes.IndexOf(value);
		}

		/// <summary>The string without the given characters at its end.</summary>
		public UVSString TrimEnd(params char[] trimChars)
		{
			int n = codes.Count;
			// Elements above char.MaxValue are never trimmed. Without this check the cast would
			// cut 0x1002E down to '.'.
			while (n > 0 && codes[n - 1] <= char.MaxValue && Array.IndexOf(trimChars, (char)codes[n - 1]) >= 0)
				n--;
			return Substring(0, n);
		}

		/// <summary>A copy of the string.</summary>
		public UVSString Clone()
		{
			return Substring(0);
		}

		/// <summary>The text.</summary>
		public override string ToString()
		{
			return Value;
		}

		/// <summary>The string followed by a text.</summary>
		public static UVSString operator +(UVSString s, string value)
		{
			UVSString r = s.Clone();
			r.Append(value);
			return r;
		}

		/// <summary>The string followed by one character, given by its code point.</summary>
		public static UVSString operator +(UVSString s, int code)
		{
			UVSString r = s.Clone();
			// The value is stored as given. Unlike Append, a selector code point here is not
			// joined to the previous element.
			r.codes.Add((uint)code);
			return r;
		}

		/// <summary>
		/// The code points of an element: the character alone, or the character and its variation selector.
		/// </summary>
		public static uint[] GetCodeWithUVS(uint code)
		{
			uint selector = code >> SelectorShift;
			if (selector == 0)
				return new uint[] { code };
			// Selector numbers 1–16 map back to U+FE00–U+FE0F and 17–256 to U+E0100–U+E01EF, the
			// inverse of SelectorNumber; number 17 gives U+E0100.
			uint vs = selector <= 16 ? 0xFE00 + selector - 1 : 0xE0100 + selector - 17;
			return new uint[] { code & CodeMask, vs };
		}

		/// <summary>The text of an element (with its variation selector, if any).</summary>
		public static string ConvertFromUtf32(uint code)
		{
			StringBuilder sb = new StringBuilder(4);
			foreach (uint c in GetCodeWithUVS(code))
			{
				if (c <= 0xFFFF)
					sb.Append((char)c); // also a lone surrogate, as it was
				else if (c <= 0x10FFFF)
					sb.Append(char.ConvertFromUtf32((int)c));
			}
			return sb.ToString();
		}

		/// <summary>Enumerates the elements.</summary>
		public IEnumerator<uint> GetEnumerator()
		{
			return codes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void Append(string value)
		{
			if (value == null)
				return;
			for (int i = 0; i < value.Length; i++)
			{
				uint c = value[i];
				// The pair check looks at i and i + 1, so ++i skips the low half. A lone surrogate
				// stays its own element.
				if (char.IsSurrogatePair(value, i))
					c = (uint)char.ConvertToUtf32(value[i], value[++i]);
				int selector = SelectorNumber(c);
				// A selector joins the previous element only if that element has no selector yet
				// and is not a selector itself. A selector at the start, or a second one in a row,
				// stays its own element.
				if (selector > 0 && codes.Count > 0 && codes[codes.Count - 1] <= CodeMask && SelectorNumber(codes[codes.Count - 1]) == 0)
					codes[codes.Count - 1] |= (uint)selector << SelectorShift;
				else
					codes.Add(c);
			}
		}

		// 1–16 for U+FE00–U+FE0F, 17–256 for U+E0100–U+E01EF, else 0.
		private static int SelectorNumber(uint c)
		{
			if (c >= 0xFE00 && c <= 0xFE0F)
				return (int)(c - 0xFE00) + 1;
			if (c >= 0xE0100 && c <= 0xE01EF)
				return (int)(c - 0xE0100) + 17;
			return 0;
		}
	}
}
