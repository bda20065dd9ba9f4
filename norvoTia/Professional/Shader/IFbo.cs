namespace norvoTia.Professional.Shader
{
    /// <summary>
    /// An off-screen frame buffer object (see Fbo).
    /// </summary>
    public interface IFbo
    {
    }
}
