// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.
using JalvoRia.PDF.Objects.StreamObject;

namespace JalvoRia.PDF.Objects
{
	/// <summary>Document-wide settings for the images and fonts that the pages use.</summary>
	public class ResourceObject
	{
		/// <summary>How images are stored: JPEG (lossy) or PNG/Flate (lossless).</summary>
		public ImageObject.ImageType ImageType { get; set; }

		/// <summary>True to flatten transparent images onto white.</summary>
		public bool DisableTransparent { get; set; }

		/// <summary>
		/// Font names embedded whole. PDFsharp embeds every font; the others are embedded as subsets.
		/// </summary>
		public string[] EmbedFonts { get; set; }
	}
}
