namespace norvoTia.Utility
{
	/// <summary>
	/// The shape sdCursor draws: Circle_Standard is the crosshair with the pick box (the normal
	/// cursor, and the default), Circle_Solid the pick box alone (picking an object).
	/// </summary>
	public enum CursorMode
	{
		Circle_Standard,
		Circle_Solid,
		Normal = Circle_Standard,
		Pick = Circle_Solid
	}
}
