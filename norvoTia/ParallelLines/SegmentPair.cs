/*
 * Pairs two contour events on one line with their parameter points and keeps both a rational and a
 * double form of the line. ToString reports how far apart the pair is.
 */
using System;

using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
namespace ParallelLines
{
    internal class SegmentPair
    {
        
        internal Line3DRat Line = new Line3DRat();
     
        internal Line3D SegmentLine = new Line3D();
        
        public SegmentParameters.ParameterPoint FirstParameter;
        
        public SegmentParameters.ParameterPoint SecondParameter;
       
        public IntersectionEvents.ContourNode FirstEvent;
     
        public IntersectionEvents.ContourNode SecondEvent;

        /// <summary>
        /// t-rate is the absolute difference of the two double parameters, and h-rate is the same
        /// difference for the events' rational parameters converted to double. For example,
        /// parameters 0.25 and 0.75 give a t-rate of 0.5. Both parameter points and both events
        /// must be non-null.
        /// </summary>
        public override string ToString()
        {
            return "t-rate: " + Math.Abs(this.FirstParameter.Parameter - this.SecondParameter.Parameter).ToString()
                   + " h-rate: " + Math.Abs(this.FirstEvent.Parameter.ToDouble() - this.SecondEvent.Parameter.ToDouble());
        }
    }
}
