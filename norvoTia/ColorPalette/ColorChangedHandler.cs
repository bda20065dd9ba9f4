namespace ColorPalette
{
	/// <summary>
	/// Raised by the colour pickers when the user picks another colour; the handler reads the
	/// new colour from the control itself.
	/// </summary>
	public delegate void ColorChangedHandler();
}
