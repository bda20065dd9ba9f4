namespace norvoTia.Constants
{
	/// <summary>
	/// Where an entity's colour or line type comes from: its layer, its block, or its own value.
	/// Written and read back as a short (sdColor, sdLineType).
	/// </summary>
	public enum ByType
	{
		ByLayer,
		ByBlock,
		ByOwn,
		/// <summary>
		/// The entity's own explicit colour.
		/// </summary>
		Color = ByOwn
	}
}
