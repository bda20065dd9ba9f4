/// <summary>
/// Colour values carried by ColorChangedEventArgs: one colour as red/green/blue and as
/// hue/saturation/value.
/// </summary>
public class ColorHandler
{
	/// <summary>
	/// Red, green and blue, each 0-255.
	/// </summary>
	public struct RGB
	{
		public int Red;
		public int Green;
		public int Blue;
	}

	/// <summary>
	/// Hue, saturation and value, each 0-255.
	/// </summary>
	public struct HSV
	{
		public int Hue;
		public int Saturation;
		public int value;
	}
}
