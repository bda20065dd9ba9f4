namespace CircleCommandTools
{
	/// <summary>
	/// The sub-tool CircleCommandTool dispatches to; each value is an index into its subTools
	/// (0 ToolNone, 1 the rotated dimension tool, 2 the aligned dimension tool). FreeHandDraw has
	/// no sub-tool.
	/// </summary>
	internal enum CircleCommandMode
	{
		NONE,
		PolyLine,
		Circle,
		FreeHandDraw
	}
}
