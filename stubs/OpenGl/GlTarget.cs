// Stand-in for the OpenGL binding's grouped enumerants (OpenGl.GlTarget): capability, matrix-mode
// and query names, at their real OpenGL values (same values as the Gl constants).
namespace OpenGl
{
	public static class GlTarget
	{
		public const int GL_TEXTURE_2D = Gl.GL_TEXTURE_2D;
		public const int GL_PROJECTION = Gl.GL_PROJECTION;
		public const int GL_MODELVIEW = Gl.GL_MODELVIEW;
		public const int GL_VIEWPORT = Gl.GL_VIEWPORT;
		public const int GL_PROJECTION_MATRIX = Gl.GL_PROJECTION_MATRIX;
		public const int GL_MODELVIEW_MATRIX = Gl.GL_MODELVIEW_MATRIX;
		public const int GL_FOG = Gl.GL_FOG;
		public const int GL_LIGHTING = Gl.GL_LIGHTING;
		public const int GL_DITHER = Gl.GL_DITHER;
		public const int GL_DEPTH_TEST = Gl.GL_DEPTH_TEST;
	}
}
