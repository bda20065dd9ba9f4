using norvoTia.Professional.Misc;

namespace norvoTia.Interface
{
    /// <summary>
    /// Implemented by dimensions whose extension lines can be recoloured separately.
    /// </summary>
    public interface IDimExtension
    {
        /// <summary>
        /// set the extension line color
        /// </summary>
        sdColor ExtLineColor { get; set; }
    }
}
