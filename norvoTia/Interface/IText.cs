namespace norvoTia.Interface
{
    /// <summary>
    /// Marks text objects (text, multiline text), which are grouped and drawn apart from
    /// geometry.
    /// </summary>
    public interface IText
    {
    }
}
