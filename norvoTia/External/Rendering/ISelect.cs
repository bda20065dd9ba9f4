/*
 * Lets an object draw its selected form through an sdRenderMisc it is given.
 */
namespace norvoTia.External.Rendering
{
    public interface ISelect
    {
        void DrawSelect(sdRenderMisc rend);
    }
}
