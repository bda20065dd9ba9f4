namespace RenderMode
{
	/// <summary>
	/// The drawing area's current handler mode: Select (its starting mode) or the 2D wireframe view
	/// that the selection tests for.
	/// </summary>
	public enum ToolHandler
	{
		Select,
		Wireframe2Dx
	}
}
