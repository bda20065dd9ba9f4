// Stand-in for the OpenGL binding's draw-mode enumeration (OpenGl.GLDrawMode), real GL values.
namespace OpenGl
{
	public enum GLDrawMode
	{
		Triangle = Gl.GL_TRIANGLES,
	}
}
