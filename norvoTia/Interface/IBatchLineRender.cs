namespace norvoTia.Interface
{
    /// <summary>
    /// Marks objects drawn together in the shared batch of lines (lines and polylines), so
    /// changing one of them means regenerating the drawing.
    /// </summary>
    public interface IBatchLineRender
    {
    }
}
