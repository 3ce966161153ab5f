using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// 共通の計算処理です。
	/// </summary>
	public static class Tools
	{
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		public static extern IntPtr DeleteObject(IntPtr hObject);

		/// <summary>
		/// value / unit を四捨五入した整数を返します。
		/// </summary>
		public static int Round5(double value, double unit)
		{
			// Halves round upward, also for negatives: 7 / 2 = 3.5 gives 4, and -5 / 2 = -2.5
			// gives -2.
			return (int)Math.Floor(value / unit + 0.5);
		}

		/// <summary>
		/// value / unit を切り上げた整数を返します。
		/// </summary>
		public static int Round9(double value, double unit)
		{
			// 7 / 2 = 3.5 gives 4, and -7 / 2 = -3.5 gives -3.
			return (int)Math.Ceiling(value / unit);
		}

		/// <summary>
		/// BGR の色を RGB に（RGB の色を BGR に）入れ替えます。
		/// </summary>
		public static int GetColorRGB(int color)
		{
			// The low and high bytes are swapped and the middle byte is kept. Bits above 24 are
			// dropped, so 0x7F112233 gives 0x332211.
			return ((color & 0xFF) << 16) | (color & 0xFF00) | ((color >> 16) & 0xFF);
		}

		/// <summary>
		/// 標準フォントでの行の標準の高さ（ポイント）を返します。
		/// </summary>
		public static double GetDefaultRowHeight(string fontName, double fontPoint)
		{
			FontFamily family;
			try
			{
				// An empty name measures with Arial. A font that is not installed makes the
				// constructor throw ArgumentException.
				family = new FontFamily(string.IsNullOrEmpty(fontName) ? "Arial" : fontName);
			}
			catch (ArgumentException)
			{
				// 入っていないフォントは既定のフォントで測る
				family = FontFamily.GenericSansSerif;
			}
			using (family)
			{
				// Line spacing is converted from design units to points. For 11 pt with spacing
				// 2355 and em 2048: 12.65, plus 1.5 gives 14.15, rounded up to a quarter point
				// gives 14.25.
				double line = fontPoint * family.GetLineSpacing(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular);
				return Math.Ceiling((line + 1.5) * 4) / 4;
			}
		}

		/// <summary>
		/// フォルダーに重複しないファイル名を作ります。
		/// </summary>
		public static void GetRandomFileName(string path, string prefix, string extension, out string fileName)
		{
			do
			{
				// The random name's own extension is stripped and the given one is used instead.
				fileName = Path.Combine(path, prefix + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + "." + extension);
			}
			while (File.Exists(fileName));
		}
	}

	/// <summary>
	/// 行の高さの計算です。
	/// </summary>
	public static class ExTools
	{
		/// <summary>
		/// 標準フォント（1/10 ポイント）で 409 の行が 300dpi で持つ高さ（ピクセル）を返します。
		/// ブックの行の高さはすでにポイントなので、フォントによらず 409 ポイントの高さです。
		/// </summary>
		public static int GetFontHeight(int fontPoint10)
		{
			// The argument does not affect the result: 409 * 300 = 122700, divided by 72.0 is
			// 1704.17, which rounds to 1704.
			return (int)Math.Round(409 * 300 / 72.0);
		}
	}

	/// <summary>
	/// 描画の基になるデバイスコンテキストです（Mono では GDI+ の Graphics のハンドル）。
	/// </summary>
	public class Hdc : IDisposable
	{
		private Bitmap bitmap;
		private Graphics graphics;
		private IntPtr hdc;

		/// <summary>
		/// コンストラクタです（デバイス名が空のときは画面互換です）。
		/// </summary>
		public Hdc(string deviceName)
		{
			// A 1x1 bitmap supplies a Graphics whose handle is held until Release.
			bitmap = new Bitmap(1, 1);
			graphics = Graphics.FromImage(bitmap);
			hdc = graphics.GetHdc();
		}

		/// <summary>
		/// デバイスコンテキストのハンドルです。
		/// </summary>
		public IntPtr HDC
		{
			get { return hdc; }
		}

		/// <summary>
		/// ハンドルを解放します。
		/// </summary>
		public void Release()
		{
			if (graphics != null)
			{
				// The handle must be given back with ReleaseHdc before the Graphics is disposed.
				// Setting graphics to null makes a second Release do nothing.
				graphics.ReleaseHdc(hdc);
				graphics.Dispose();
				bitmap.Dispose();
				graphics = null;
				hdc = IntPtr.Zero;
			}
		}

		/// <summary>
		/// ハンドルを解放します。
		/// </summary>
		public void Dispose()
		{
			Release();
		}
	}
}
