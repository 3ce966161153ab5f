// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using JalvoRia.PDF.CMap;
using PdfSharp.Fonts;

namespace JalvoRia.PDF.Fonts
{
	/// <summary>
	/// PDFsharp's font resolver for Linux: a family and style become a TrueType/OpenType file through
	/// fontconfig (fc-match), with DejaVu as the fallback. Japanese family names ask fontconfig for a
	/// font with Japanese glyphs (IPA Gothic where fonts-ipafont-gothic is installed).
	/// A face name is the file path, followed by "|b" and "|i" where bold or italic must be simulated.
	/// </summary>
	internal sealed class FontResolver : IFontResolver
	{
		/// <summary>Family prefix that asks for the regular face with simulated bold and italic.</summary>
		internal const string LegacyPrefix = "legacy:";
		/// <summary>The family used for characters that the requested font lacks.</summary>
		internal const string FallbackFamily = "JalvoRia Fallback";

		private static readonly object sync = new object();
		private static readonly FontResolver instance = new FontResolver();
		private static readonly Dictionary<string, string> faces = new Dictionary<string, string>();
		private static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		private static readonly Dictionary<string, CMapTable> cmaps = new Dictionary<string, CMapTable>();
		private static readonly Regex japaneseName = new Regex(@"[^\x00-\x7F]|^(MS P?(Gothic|Mincho)|MS UI Gothic|Meiryo|Yu (Gothic|Mincho)|HG)", RegexOptions.IgnoreCase);

		/// <summary>Sets this resolver in PDFsharp once.</summary>
		internal static void Register()
		{
			lock (sync)
			{
				if (GlobalFontSettings.FontResolver == null)
					GlobalFontSettings.FontResolver = instance;
			}
		}

		/// <summary>Finds the face name (see the class) for a family and style.</summary>
		internal static string FindFace(string family, bool bold, bool italic)
		{
			string key = family + (bold ? "|B" : "") + (italic ? "|I" : "");
			lock (sync)
			{
				string face;
				if (faces.TryGetValue(key, out face))
					return face;
				bool legacy = family.StartsWith(LegacyPrefix, StringComparison.Ordinal);
				string name = legacy ? family.Substring(LegacyPrefix.Length) : family;
				bool wantBold = bold && !legacy, wantItalic = italic && !legacy;
				string pattern = name == FallbackFamily ? ":lang=ja"
					: Regex.Replace(name, @"[\\:,-]", @"\$0") + (japaneseName.IsMatch(name) ? ":lang=ja" : "");
				pattern += (wantBold ? ":bold" : "") + (wantItalic ? ":italic" : "");
				string[] found = FcMatch(pattern);
				string file;
				if (found != null)
				{
					file = found[0];
					bold = legacy ? bold : found[1] == "True";
					italic = legacy ? italic : found[2].Length > 0;
				}
				else
				{
					string styled = DejaVu(wantBold, wantItalic);
					file = File.Exists(styled) ? styled : DejaVu(false, false);
					if (!File.Exists(file))
						throw new FileNotFoundException("No usable font: install fontconfig and fonts-dejavu-core.");
					bold = bold && (legacy || file != styled);
					italic = italic && (legacy || file != styled);
				}
				face = file + (bold ? "|b" : "") + (italic ? "|i" : "");
				faces[key] = face;
				return face;
			}
		}

		/// <summary>The font file of a face name.</summary>
		internal static string FileOf(string face)
		{
			int bar = face.IndexOf('|');
			return bar < 0 ? face : face.Substring(0, bar);
		}

		/// <summary>The character map of a font file (cached).</summary>
		internal static CMapTable CMapOf(string file)
		{
			lock (sync)
			{
				CMapTable cmap;
				if (!cmaps.TryGetValue(file, out cmap))
					cmaps[file] = cmap = CMapTable.Read(ReadFile(file));
				return cmap;
			}
		}

		private static byte[] ReadFile(string file)
		{
			lock (sync)
			{
				byte[] data;
				if (!files.TryGetValue(file, out data))
					files[file] = data = File.ReadAllBytes(file);
				return data;
			}
		}

		// PDFsharp takes single TrueType or OpenType files, not collections (.ttc).
		private static bool IsUsable(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return (ext == ".ttf" || ext == ".otf") && File.Exists(file);
		}

		private static string DejaVu(bool bold, bool italic)
		{
			return "/usr/share/fonts/truetype/dejavu/DejaVuSans" + (bold || italic ? "-" : "")
				+ (bold ? "Bold" : "") + (italic ? "Oblique" : "") + ".ttf";
		}

		// The closest usable font of fontconfig's sorted list: file, embolden ("True" when bold must
		// be simulated) and matrix (set when italic must be); null without fontconfig.
		private static string[] FcMatch(string pattern)
		{
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo("fc-match",
					"-s -f \"%{file}|%{embolden}|%{matrix}\\n\" \"" + pattern.Replace("\"", "") + "\"");
				psi.UseShellExecute = false;
				psi.RedirectStandardOutput = true;
				psi.StandardOutputEncoding = System.Text.Encoding.UTF8;
				using (Process p = Process.Start(psi))
				{
					string[] lines = p.StandardOutput.ReadToEnd().Split('\n');
					p.WaitForExit();
					foreach (string line in lines)
					{
						string[] parts = line.Split('|');
						if (parts.Length == 3 && IsUsable(parts[0]))
							return parts;
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>Resolves a family and style to a face; PDFsharp simulates what the file lacks.</summary>
		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
		{
			string face = FindFace(familyName, bold, italic);
			return new FontResolverInfo(face, face.Contains("|b"), face.Contains("|i"));
		}

		/// <summary>The bytes of the font file of a face.</summary>
		public byte[] GetFont(string faceName)
		{
			return ReadFile(FileOf(faceName));
		}
	}
}
