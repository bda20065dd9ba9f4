namespace norvoTia.Interface
{
    /// <summary>
    /// Marks objects drawn with lighting on (solids, surfaces, polyfaces, inserts); the render
    /// cache sorts them into the lit pass.
    /// </summary>
    public interface ILit
    {
    }
}
