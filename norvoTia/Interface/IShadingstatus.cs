namespace norvoTia.Interface
{
    /// <summary>
    /// Shading status(shaded and wire frame)
    /// </summary>
    public interface IShadingstatus
    {
        /// <summary>
        /// is shaded on?
        /// </summary>
        bool ShadedOn { get; set; }
        /// <summary>
        /// is Gouraud on?
        /// </summary>
        bool GouraudOn { get; set; }
        /// <summary>
        /// Wire frame
        /// </summary>
        bool WireFrameOn { get; set; }
    }
}
