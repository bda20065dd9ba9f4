namespace DrawStateHolder
{
	/// <summary>
	/// What a tool's mouse drag is doing (sdTool.DragMode). VertexDrag and VertexEdit name the
	/// vertex drag that objects test for; Window is the selection rectangle; Drawing is Selection,
	/// the step the twin rotated-dimension tools set after each point.
	/// </summary>
	public enum DragModeType
	{
		None,
		SelectRect,
		MoveSelection,
		DragVertex,
		Object,
		MouseMove,
		POLAR,
		SelectPoint,
		Selection,
		RESELECT,
		QuitPending,
		Finish,
		Window = SelectRect,
		VertexDrag = DragVertex,
		VertexEdit = DragVertex,
		Drawing = Selection
	}
}
