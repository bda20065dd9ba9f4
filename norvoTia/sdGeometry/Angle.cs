using System;

namespace norvoTia.sdGeometry
{
    /// <summary>
    /// Angle constants in radians.
    /// </summary>
    public static class Angle
    {
        /// <summary>
        /// A quarter turn, π/2.
        /// </summary>
        public const double HALF_PI = Math.PI / 2;
    }
}
