namespace norvoTia.Constants
{
	/// <summary>
	/// How sdDrawArea.AddBlock treats the source objects (normal keeps them, delete removes them,
	/// convert replaces them with an insert of the new block), and the layer scope picked in the
	/// add-block dialog.
	/// </summary>
	public enum AddBlockType
	{
		normal,
		delete,
		convert,
		NEW_LAYER,
		SELECTED_OBJECTS_ON_LAYERS,
		CURRENT_LAYER_ONLY,
		retain = normal,
		ToBeBlock = convert
	}
}
