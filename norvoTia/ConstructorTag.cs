namespace norvoTia
{
	/// <summary>
	/// Marks the private constructor of Point2DList, Polygons and VertexL that only their wrapper views
	/// call, as base(default(ConstructorTag)) or base((ConstructorTag) 0).
	/// </summary>
	internal enum ConstructorTag { }
}
