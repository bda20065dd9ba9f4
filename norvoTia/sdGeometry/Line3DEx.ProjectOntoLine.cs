/*
 * Projects a onto this line in a local frame built from b: the ends and a are mapped into it,
 * projected there, and mapped back with tm1.
 */
using Transforms;

namespace norvoTia.sdGeometry
{
    public partial class Line3DEx
    {
        internal Point3DEx ProjectOntoLine(Point3DEx a, Point3DEx b)
        {
            TransformMatrix tm1 = new TransformMatrix();
            sdMath.BuildDecimalAxisMatrix(b, tm1);
            TransformMatrix tm = tm1.Inverse();
            Point3DEx[] ends = new Point3DEx[] { p0, p1 };
            tm.TransformPointsInPlace(ends);
            tm.TransformPointInPlace(ref a);
            Line3DEx line = new Line3DEx(ends[0], ends[1]);
            Point3DEx onLn = line.MapPointToLine(a);
            // MapPointToLine zeroes z, so the GetIpos2D ratio through GetPoint restores the line's
            // z; ends equal in plan leave the first end.
            if (ends[0].x != ends[1].x || ends[0].y != ends[1].y)
                onLn = line.GetPoint(line.GetIpos2D(new Point2DEx(onLn)));
            tm1.TransformPointInPlace(ref onLn);
            return onLn;
        }
    }
}
