// Stand-in for the OpenGL binding's texture-environment target enumerants (OpenGl.TextureEnvTarget).
namespace OpenGl
{
	public static class TextureEnvTarget
	{
		public const int TEXTURE_ENV = Gl.GL_TEXTURE_ENV;
	}
}
