/*
 * Enumerations in the rendering namespace for object snap modes, view navigation modes,
 * perspective or orthographic projection, and vertical, horizontal and combined text
 * justification. Members take values from zero in declared order, so reordering them changes any
 * stored numbers.
 */
namespace norvoTia.External.Rendering
{
    public enum OSnapType
    {
        none, end, mid, center, perpendicular, intersection, Apparentintersect, tangent, nearest, insertion, node, quadrant
    }
    public enum ViewNavigation
    {
        NONE, ROTATE, ZOOM, PAN, WALK
    }
    public enum ProjType
    {
        Perspective,
        Orthographic
    };

    public enum TextVertJustification
    {
        BaseLine, Bottom, Middle, Top
    }

    /// <summary>
    /// Text justification 
    /// </summary>
    public enum TextHoriJustification
    {
        Left, Center, Right, Align, Middle, Fit
    }
    public enum TextJustification
    {
        left, center, right, middle, topLeft, topCenter, topRight, middleLeft, middleCenter, middleRight, bottomLeft, bottomCenter, bottomRight
    }
}
