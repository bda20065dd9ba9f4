// Stand-in for the OpenGL binding's texture-environment parameter enumerants (OpenGl.TextureEnvParameter).
namespace OpenGl
{
	public static class TextureEnvParameter
	{
		public const int TEXTURE_ENV_MODE = Gl.GL_TEXTURE_ENV_MODE;
	}
}
