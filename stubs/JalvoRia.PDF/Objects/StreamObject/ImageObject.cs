// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.

namespace JalvoRia.PDF.Objects.StreamObject
{
	/// <summary>
	/// An image to place on a page: the encoded bytes of a JPEG, PNG, BMP, GIF, TIFF, EMF or WMF image.
	/// The project's ImageBinary derives from it.
	/// </summary>
	public class ImageObject
	{
		/// <summary>How images are stored in the PDF.</summary>
		public enum ImageType
		{
			/// <summary>JPEG (DCT), lossy, no transparency.</summary>
			Jpeg,
			/// <summary>PNG (Flate), lossless.</summary>
			Png
		}

		/// <summary>Creates an image from its encoded bytes.</summary>
		public ImageObject(byte[] data)
		{
			Data = data;
		}

		/// <summary>The encoded bytes of the image.</summary>
		public byte[] Data { get; private set; }
	}
}
