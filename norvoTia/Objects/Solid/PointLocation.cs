namespace norvoTia.Objects.Solid
{
	/// <summary>
	/// Where a line lies against a solid (sd3dSolid.ClassifyLine).
	/// </summary>
	internal enum PointLocation
	{
		Inside,
		Outside,
		Intersecting
	}
}
