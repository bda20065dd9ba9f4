namespace DxfImport
{
	/// <summary>
	/// Block record read from a DXF table: its name and whether its data carries the marker that
	/// ReadBlockRecord looks for.
	/// </summary>
	internal class BlockDefinition
	{
		internal string Name = "";

		internal bool HasMarker;
	}
}
