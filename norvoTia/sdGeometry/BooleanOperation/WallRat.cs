using System.Collections.Generic;
using norvoTia.sdGeometry;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace norvoTia.sdGeometry.BooleanOperation
{
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class WallRat
    {
        #region Static Elements
        static WallRat()
        {
            // The type initializer validates the licence once, before first use; if validation
            // throws, every later use of the type fails with a type initialization error.
            LicenseManager.Validate(typeof(WallRat));
        }
        #endregion
        public int group; // seedAnalysis 
        public bool explorer; // to mark an walk through it
        public Line2DRat line;
        /// <summary>
        /// Both getter and setter copy the point, so callers cannot change the line through the
        /// returned value, and a value assigned later is not shared with the caller.
        /// </summary>
        public Point2DRat Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Point2DRat(line.Start); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { line.Start = new Point2DRat(value); }
        }
        public Point2DRat End
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Point2DRat(line.End); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { line.End = new Point2DRat(value); }
        }
        public bool Original;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WallRat(Line2DRat l)
        {
            // Walls built directly are marked original; only the pieces made by SplitWall clear
            // this flag.
            Original = true;
            this.line = l;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<WallRat> SplitWall(Point2DRat pt)
        {

            // The wall itself is left unchanged; the caller has to drop it and keep the two
            // pieces, which inherit its group.
            var nws = new List<WallRat>();
            // this wall is gone , replaced with two new walls
            var w = new WallRat(new Line2DRat(this.line.Start, pt));
            nws.Add(w);
            w.group = this.group;
            w.Original = false;
            var w1 = new WallRat(new Line2DRat(pt, this.line.EndPoint));
            nws.Add(w1);
            w1.group = this.group;
            w1.Original = false;
            return nws;
        }
        /// <summary>
        /// check if wall is conencted to the point, if it is connected, the nextPt is the other point on the wall
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="nextPt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsConnect(Point2DRat pt, ref Point2DRat nextPt)
        {
            // Start is checked first, so for a zero-length wall whose ends both equal pt, nextPt
            // becomes the end point.
            if (pt.EqualEx(this.line.StartPoint))
            {
                nextPt = this.line.EndPoint;
                return true;
            }
            if (pt.EqualEx(this.line.EndPoint))
            {
                nextPt = this.line.StartPoint;
                return true;
            }
            return false;
        }
        /// <summary>
        /// if the wall is connect to the point, find the other point on wall that is not equal to pt
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point2DRat GetAlternatePt(Point2DRat pt)
        {
            // Any point not equal to the start gets the start back, including a point that is on
            // neither end; callers should check IsConnect first.
            if (pt.EqualEx(this.line.StartPoint)) return this.line.EndPoint;
            return this.line.StartPoint;
        }
    }
}
