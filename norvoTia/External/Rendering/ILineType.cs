/*
 * Supplies a line pattern as an array of doubles, read-only to callers.
 */
namespace norvoTia.External.Rendering
{
    public interface ILineType
    {
        double[] LinePattern { get; }
    }
}
