/*
 * Declares mouse button, cursor, display status and grid options for rendering; in each one, the
 * first member is the default value 0.
 */
namespace norvoTia.External.Rendering
{
    public enum ButtonEnum
    {
        none,
        Left,
        Right,
            Middle
    }

    public enum CursorType
        {
            none,
            Arrow,
            Hand
        }

    public enum DisplayStatus
        {
            pass,
            fail,
            point
        }

    public enum GridDisplay
        {
             None,
	         Point,
	         GridLine
        }
}
