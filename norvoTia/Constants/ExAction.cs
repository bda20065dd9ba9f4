namespace norvoTia.Constants
{
	/// <summary>
	/// The operation a shared tool carries out (sdTool.OwnerTool, set by sdTool.Attach): the edit
	/// commands of the object edit tool and the solid-modeling commands of the MainEx tool.
	/// </summary>
	public enum ExAction
	{
		None,
		Move,
		Rotate,
		Scale,
		Mirror,
		Delete,
		Cut,
		Copy,
		Trim,
		Explode,
		Extrude,
		Surface,
		ChamferRadius,
		ChamferRadius2,
		Round,
		Plate,
		Stairs,
		StairsArc,
		HoleRect
	}
}
