/*
 * Pairs a rational point with the walls that touch it, so the point can act as a vertex whose
 * connected walls are listed. AddWall appends a wall only once, even when the same wall is
 * registered again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using norvoTia.sdGeometry;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace norvoTia.sdGeometry.BooleanOperation
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class Point2DVectorRat
    {
        #region Static Elements
        static Point2DVectorRat()
        {
            LicenseManager.Validate(typeof(Point2DVectorRat));
        }
        #endregion
        public Point2DRat Point;
        /// <summary>
        /// which walls is connected to this vector?
        /// </summary>
        public List<WallRat> walls;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DVectorRat(Point2DRat p)
        {
            walls = new List<WallRat>();
            this.Point = p;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddWall(WallRat w)
        {
            // WallRat does not override Equals, so Contains matches the same instance only; a
            // separate wall with identical endpoints is still added.
            if (walls.Contains(w) == false) walls.Add(w);
        }
    }
}
