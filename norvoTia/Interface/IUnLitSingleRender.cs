namespace norvoTia.Interface
{
    /// <summary>
    /// Marks objects drawn one by one with lighting off (arcs, circles, curves, dimensions,
    /// ...); the render cache sorts them into the unlit pass.
    /// </summary>
    public interface IUnLitSingleRender
    {
    }
}
