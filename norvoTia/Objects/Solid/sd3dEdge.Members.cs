using norvoTia.sdGeometry;

namespace norvoTia.Objects.Solid
{
	public partial class sd3dEdge
	{
		/// <summary>
		/// Builds the frame whose z axis runs along this edge and keeps its inverse in
		/// MatrixInverse, keyed by the edge.
		/// </summary>
		internal void compute_matrix()
		{
			sdMatrixRat matrix = new sdMatrixRat();
			sdMath.BuildRationalAxisMatrix(GetDirectionVector(), matrix);
			MatrixInverse[this] = matrix.Inverse();
		}
	}
}
