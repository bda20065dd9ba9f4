// Stand-in for the OpenGL binding's polygon-mode enumeration (OpenGl.GLPolygonMode), real GL values.
namespace OpenGl
{
	public enum GLPolygonMode
	{
		Line = Gl.GL_LINE,
		Fill = Gl.GL_FILL,
	}
}
