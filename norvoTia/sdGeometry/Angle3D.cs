using System;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// Turns about the x, y and z axes, applied in that order. The flag tells whether the three
    /// values are given in degrees (true) or radians (false); they are kept in degrees, the unit
    /// sdMatrix.Rotate takes.
    /// </summary>
    public class Angle3D
    {
        internal double X;
        internal double Y;
        internal double Z;

        /// <summary>
        /// No turn about any axis.
        /// </summary>
        public Angle3D(bool degrees)
            : this(degrees, 0, 0, 0)
        {
        }

        public Angle3D(bool degrees, double x, double y, double z)
        {
            double toDegrees = degrees ? 1.0 : 180.0 / Math.PI;
            X = x * toDegrees;
            Y = y * toDegrees;
            Z = z * toDegrees;
        }
    }
}
