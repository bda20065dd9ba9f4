namespace norvoTia.Tools.Circle
{
	/// <summary>
	/// The sub-tool CircleTool dispatches to; each value is an index into its SubTools.
	/// </summary>
	internal enum CircleStage
	{
		Radius,
		Center,
		ThreePoint
	}
}
