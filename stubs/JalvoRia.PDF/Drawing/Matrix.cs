// Replacement of the JalvoRia.PDF library, written for this project: it hands PDF writing on to PDFsharp.

namespace JalvoRia.PDF.Drawing
{
	/// <summary>
	/// An affine transform of a PDF <see cref="Graphics"/>, holding a copy of a System.Drawing matrix
	/// (which is sealed, so it is wrapped rather than derived from).
	/// </summary>
	public class Matrix
	{
		private readonly System.Drawing.Drawing2D.Matrix matrix;

		/// <summary>Creates a transform from a copy of a System.Drawing matrix (null: identity).</summary>
		public Matrix(System.Drawing.Drawing2D.Matrix matrix)
		{
			this.matrix = matrix == null ? new System.Drawing.Drawing2D.Matrix() : matrix.Clone();
		}

		/// <summary>A copy of the transform as a System.Drawing matrix.</summary>
		public System.Drawing.Drawing2D.Matrix TransformMatrix
		{
			get { return matrix.Clone(); }
		}
	}
}
