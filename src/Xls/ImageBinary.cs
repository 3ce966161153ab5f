using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using JalvoRia.PDF.Objects.StreamObject;

namespace JalvoRia.ExcelCreator.Xls
{
	/// <summary>
	/// The encoded bytes of an image and the System.Drawing type to read them as (Bitmap or Metafile).
	/// It is an ImageObject of the PDF library, so that the PDF graphics can place it.
	/// </summary>
	public class ImageBinary : ImageObject
	{
		private readonly Type imageType;
		private MemoryStream stream;
		private Image image;

		/// <summary>Creates the image of the bytes, to be read as the given type.</summary>
		public ImageBinary(byte[] data, Type imageType)
			: base(data)
		{
			this.imageType = imageType;
		}

		/// <summary>Reads the image; it stays valid until <see cref="CloseImage"/>.</summary>
		public Image ReadImage()
		{
			// Any image and stream from an earlier read are released first, so calling this twice
			// does not leave the first pair open.
			CloseImage();
			// The stream is kept open in a field because an image read from a stream needs that
			// stream for as long as the image is used.
			stream = new MemoryStream(Data, false);
			// A null type, or any type that is not Metafile or derived from it, is read through
			// Image.FromStream.
			image = imageType != null && typeof(Metafile).IsAssignableFrom(imageType)
				? new Metafile(stream) : Image.FromStream(stream);
			return image;
		}

		/// <summary>Releases the image that <see cref="ReadImage"/> read.</summary>
		public void CloseImage()
		{
			if (image != null)
				image.Dispose();
			if (stream != null)
				stream.Dispose();
			image = null;
			stream = null;
		}
	}
}
