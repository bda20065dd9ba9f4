namespace BooleanOperations
{
	/// <summary>
	/// The boolean operation applied to two solids. Written and read back as a short (Csg).
	/// </summary>
	public enum BooleanOperation2
	{
		Union,
		Subtract,
		Intersection,
		Imprint,
		Subtraction = Subtract,
		Intersect = Intersection,
		Intersetc = Intersection
	}
}
