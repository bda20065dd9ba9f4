/*
 * Builds a segment of length b from Start, turned a degrees from this line's plan angle.
 * Move(decimal) calls it with 90 to shift the line sideways.
 */
using System;

namespace norvoTia.sdGeometry
{
    public partial class Line3DEx
    {
        internal Line3DEx OffsetPoint(decimal a, decimal b)
        {
            decimal ang = sdMath.FindAngle(Vec);
            Point3DEx npt = new Point3DEx(0, 0, 0);
            ang += a;
            if(ang>=360)
            {
                ang -= 360;
            }
            else if(ang<0)
            {
                ang += 360;
            }
            // The new end lies in the XY plane with z 0; angle 90 and b 5 gives about (0, 5, 0)
            // before the move to Start.
            npt.X = b * (decimal)Math.Cos((double)sdMath.ToradianD(ang));
            npt.Y = b * (decimal)Math.Sin((double)sdMath.ToradianD(ang));

            Line3DEx ln = new Line3DEx(new Point3DEx(0, 0, 0), npt);
            ln.Move(Start);

            return ln;
        }
    }
}
