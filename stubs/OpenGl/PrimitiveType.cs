// Stand-in for the OpenGL binding's primitive-type enumerants (OpenGl.PrimitiveType), real values.
namespace OpenGl
{
	public static class PrimitiveType
	{
		public const int POLYGON = Gl.GL_POLYGON;
	}
}
