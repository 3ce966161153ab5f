using System;
using System.Runtime.InteropServices;

namespace JalvoRia.ExcelCreator.Xls {
	/// <summary>
	/// Henmetafile class holds the handle of the enhanced metafile
	/// </summary>
	public class Henhmetafile : IDisposable 
	{
		protected bool disposed = false;
		private IntPtr metafile;

		/// <summary>
		/// Initialize Enhanced Metafile handle.
		/// </summary>
		public Henhmetafile()
		{
			this.metafile = IntPtr.Zero;
		}

		/// <summary>
		/// Initialize by specifying HENHMETAFILE of WMF file.
		/// </summary>
		/// <param name="hEnhMetafile">Enhanced metafile handle.</param>
		public Henhmetafile(IntPtr hEnhMetafile) 
		{
			// This object takes ownership of the handle and deletes it on Dispose, so the caller
			// must not delete it too.
			this.metafile = hEnhMetafile;
		}

		/// <summary>
		/// Release allocated resources.
		/// </summary>
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Release allocated resources.
		/// </summary>
		protected virtual void Dispose(bool disposing) 
		{
			if(!disposed) 
			{
				if( disposing ) 
				{
					// The handle is deleted only on the disposing path.
					Release();	// Release metafile handle
				}
				// Set after releasing so that any later Dispose call does nothing.
				disposed = true;
			}
		}

		/// <summary>
		/// Get my handle.
		/// </summary>
		public IntPtr HENHMETAFILE 
		{
			// Returns IntPtr.Zero after Dispose or when built with the parameterless constructor.
			get { return this.metafile; }
		}

		/// <summary>
		/// Deleting Enhanced Metafile Handle.
		/// </summary>
		private void Release() 
		{
			if(this.metafile != IntPtr.Zero) 
			{
				DeleteEnhMetaFile(this.metafile);
			}
			// Zeroing the handle means a repeated Release never deletes the same handle twice.
			this.metafile = IntPtr.Zero;
		}

		/// <summary>
		/// Use this function to delete the specified enhanced metafile.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteEnhMetaFile(
			IntPtr hEnhMetaFile		// Enhanced-metafile handle
			);
	}
}
