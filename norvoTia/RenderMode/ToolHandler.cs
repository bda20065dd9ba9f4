namespace RenderMode
{
	/// <summary>
	/// A drawing area's handler mode. The selection moves, turns, scales and mirrors its objects
	/// only in the 2D wireframe mode, and nothing in the library sets the field it tests
	/// (toolHandler), so that mode is the default; the active tool handler starts as Select.
	/// </summary>
	public enum ToolHandler
	{
		Wireframe2Dx,
		Select
	}
}
