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

		public RGB(int R, int G, int B)
		{
			Red = R;
			Green = G;
			Blue = B;
		}
	}

	/// <summary>
	/// Hue, saturation and value, each 0-255.
	/// </summary>
	public struct HSV
	{
		public int Hue;
		public int Saturation;
		public int value;

		public HSV(int H, int S, int V)
		{
			Hue = H;
			Saturation = S;
			value = V;
		}
	}
}
