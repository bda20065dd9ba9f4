namespace norvoTia.sdGeometry
{
	using System;

	/// <summary>
	/// A 2D point in single precision, used by the line pattern generator in sdMathX, whose
	/// output lists are float.
	/// </summary>
	[Serializable]
	public class Point2DX
	{
		public float x;
		public float y;

		public Point2DX(float xx, float yy)
		{
			this.x = xx; this.y = yy;
		}
	}
}
