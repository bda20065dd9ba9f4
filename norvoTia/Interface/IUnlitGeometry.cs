namespace norvoTia.Interface
{
    /// <summary>
    /// Marks line-like geometry drawn with lighting off (lines, arcs, polylines, dimensions,
    /// ...).
    /// </summary>
    public interface IUnlitGeometry
    {
    }
}
