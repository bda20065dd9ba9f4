/*
 * Holds the mesh quality settings and derives cached values from the minimum and maximum angles,
 * which other code reads through internal fields. Constructing with quality on, setting either
 * angle, or enabling the options runs Update. Update resets out-of-range angles to 0 with a
 * warning, recomputes shouldRefine, and caches the cosine values and sizeScale. Most other setters
 * only store their value, so the derived fields reflect the state as of the last Update. The
 * static verbose flag is shared by all instances, and the type's license is validated once in the
 * static constructor.
 */
namespace Meshing.Quality
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using TriangleNetR.Geometry;
    using Mathematics.RationalNumbers;

    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    internal class QualityOptions
    {
        /// <summary>
        /// After Update, this holds the square of the minimum angle's cosine; it stays 0 until
        /// Update first runs.
        /// </summary>
        internal Mathematics.RationalNumbers.Rational minAngleCosineSquared;
        /// <summary>
        /// Holds the cosine of the maximum angle, not squared; when maximumAngle is 0 it becomes
        /// cos 0 = 1.
        /// </summary>
        internal Mathematics.RationalNumbers.Rational maxAngleCosine;
        internal Mathematics.RationalNumbers.Rational sizeScale;
        private Mathematics.RationalNumbers.Rational maximumArea;
        private int conformingMode;
        private int steinerPointLimit;
        private bool skipSmallTriangles;
        /// <summary>
        /// True only when the last area passed to SetMaximumArea was greater than 0.
        /// </summary>
        internal bool hasMaximumArea;
        private bool refineSegments;
        private static bool verbose;
        private bool preserveSegments;
        private bool enabled;
        private Mathematics.RationalNumbers.Rational minimumAngle;
        private bool allowSubdivision;
        /// <summary>
        /// Starts true and is recomputed only inside Update.
        /// </summary>
        internal bool shouldRefine;
        private bool requireDelaunay;
        private Func<ITriangle, Rational, bool> sizeFunction;
        private bool refineBoundary;
        private bool conformingDelaunay;
        private Mathematics.RationalNumbers.Rational maximumAngle;
        internal bool isConforming;

        /// <summary>
        /// Derived values start at 0, and maximumArea starts at -1 with hasMaximumArea false. Only
        /// when quality is true are the options enabled, minAngle stored and Update run; with
        /// quality false, enabled stays false and shouldRefine keeps its initial true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QualityOptions(bool quality, Mathematics.RationalNumbers.Rational minAngle)
        {
            this.refineBoundary = true;
            this.steinerPointLimit = -1;
            this.minimumAngle = (Mathematics.RationalNumbers.Rational) 0d;
            this.maximumAngle = (Mathematics.RationalNumbers.Rational) 0d;
            this.maximumArea = (Mathematics.RationalNumbers.Rational) (-1d);
            this.shouldRefine = true;
            this.minAngleCosineSquared = (Mathematics.RationalNumbers.Rational) 0d;
            this.maxAngleCosine = (Mathematics.RationalNumbers.Rational) 0d;
            this.sizeScale = (Mathematics.RationalNumbers.Rational) 0d;
            if (quality)
            {
                this.enabled = true;
                this.minimumAngle = minAngle;
                this.Update();
            }
        }

        /// <summary>
        /// Sets enabled to true before validating, so any call re-enables options that were
        /// switched off unless an angle proves out of range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            this.enabled = true;
            // A minimum angle outside 0 to 60 degrees is reset to 0 and disables the options; for
            // example, 75 becomes 0 with enabled set to false.
            if ((this.minimumAngle < (Mathematics.RationalNumbers.Rational) 0d) || (this.minimumAngle > (Mathematics.RationalNumbers.Rational) 60d))
            {
                this.minimumAngle = (Mathematics.RationalNumbers.Rational) 0d;
                this.enabled = false;
                TriangleNetR.Log.Instance.Warning(Resources.StringTable.GetString2(0xa92), Resources.StringTable.GetString2(0xae4));
            }
            // A maximum angle is kept only if it is 0 or between 90 and 180 degrees. For example,
            // 45 or 200 is reset to 0 and disables the options, while 120 is kept.
            if (((this.maximumAngle != (Mathematics.RationalNumbers.Rational) 0d) && (this.maximumAngle < (Mathematics.RationalNumbers.Rational) 90d)) || (this.maximumAngle > (Mathematics.RationalNumbers.Rational) 180d))
            {
                this.maximumAngle = (Mathematics.RationalNumbers.Rational) 0d;
                this.enabled = false;
                TriangleNetR.Log.Instance.Warning(Resources.StringTable.GetString2(0xb02), Resources.StringTable.GetString2(0xae4));
            }
            // This reads conformingDelaunay and refineSegments as they are now, and their setters
            // do not recompute it, so later changes show only after the next Update.
            this.shouldRefine = ((this.GetConformingDelaunay() || this.GetEnabled()) || this.GetRefineSegments());
            // Converts degrees to radians; the cosine stays unsquared until after sizeScale is
            // computed from it.
            this.minAngleCosineSquared = Mathematics.RationalNumbers.Rational.Cos((this.GetMinimumAngle() *  Mathematics.RationalNumbers.Rational.PI) / (Mathematics.RationalNumbers.Rational) 180d);
            this.maxAngleCosine = Mathematics.RationalNumbers.Rational.Cos((this.GetMaximumAngle() *  Mathematics.RationalNumbers.Rational.PI) / (Mathematics.RationalNumbers.Rational) 180d);
            // A minimum angle of 0 gives cosine 1, which would make the denominator below zero, so
            // sizeScale is set to 0 instead.
            if (this.minAngleCosineSquared == (Mathematics.RationalNumbers.Rational) 1d)
            {
                this.sizeScale = (Mathematics.RationalNumbers.Rational) 0d;
            }
            else
            {
                // For 20 degrees, cos is about 0.9397, so sqrt(1.9397 / 0.0603) is about 5.672 and
                // sizeScale is about 2.694.
                this.sizeScale = ((Mathematics.RationalNumbers.Rational) 0.475) * Mathematics.RationalNumbers.Rational.Sqrt(((Mathematics.RationalNumbers.Rational) 1d + this.minAngleCosineSquared) / ((Mathematics.RationalNumbers.Rational) 1d - this.minAngleCosineSquared));
            }
            // Continuing the example, 0.9397 squared stores about 0.883.
            this.minAngleCosineSquared = this.minAngleCosineSquared * this.minAngleCosineSquared;
        }

        public static bool GetVerbose()
        {
            return verbose;
        }

        public static void SetVerbose(bool value)
        {
            verbose = value;
        }

        public bool GetEnabled()
        {
            return this.enabled;
        }

        public void SetEnabled(bool value)
        {
            // Setting false only stores the flag; setting true runs Update, which can turn it off
            // again if an angle is out of range.
            this.enabled = value;
            if (this.enabled)
            {
                this.Update();
            }
        }

        public Mathematics.RationalNumbers.Rational GetMinimumAngle()
        {
            return this.minimumAngle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMinimumAngle(Mathematics.RationalNumbers.Rational value)
        {
            // The value is stored before Update so the new angle is validated; an out-of-range
            // value ends up as 0.
            this.minimumAngle = value;
            this.Update();
        }

        public Mathematics.RationalNumbers.Rational GetMaximumAngle()
        {
            return this.maximumAngle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMaximumAngle(Mathematics.RationalNumbers.Rational value)
        {
            this.maximumAngle = value;
            this.Update();
        }

        public Mathematics.RationalNumbers.Rational GetMaximumArea()
        {
            return this.maximumArea;
        }

        public void SetMaximumArea(Mathematics.RationalNumbers.Rational value)
        {
            this.maximumArea = value;
            // Zero or negative areas, such as the default -1, leave hasMaximumArea false.
            this.hasMaximumArea = value > (Mathematics.RationalNumbers.Rational) 0d;
        }

        public bool GetSkipSmallTriangles()
        {
            return this.skipSmallTriangles;
        }

        public void SetSkipSmallTriangles(bool value)
        {
            this.skipSmallTriangles = value;
        }

        public bool GetConformingDelaunay()
        {
            return this.conformingDelaunay;
        }

        public void SetConformingDelaunay(bool value)
        {
            this.conformingDelaunay = value;
        }

        public Func<ITriangle, Rational, bool> GetSizeFunction()
        {
            return this.sizeFunction;
        }

        public void SetSizeFunction(Func<ITriangle, Rational, bool> value)
        {
            this.sizeFunction = value;
        }

        public bool GetRefineSegments()
        {
            return this.refineSegments;
        }

        public void SetRefineSegments(bool value)
        {
            this.refineSegments = value;
        }

        public bool GetAllowSubdivision()
        {
            return this.allowSubdivision;
        }

        public void SetAllowSubdivision(bool value)
        {
            this.allowSubdivision = value;
        }

        public int GetConformingMode()
        {
            return this.conformingMode;
        }

        public void SetConformingMode(int value)
        {
            this.conformingMode = value;
            // Values outside 0 to 2 fall back to 0; for example, both 3 and -1 become 0.
            if ((this.conformingMode < 0) || (this.conformingMode > 2))
            {
                this.conformingMode = 0;
            }
        }

        public int GetSteinerPointLimit()
        {
            return this.steinerPointLimit;
        }

        public void SetSteinerPointLimit(int value)
        {
            this.steinerPointLimit = value;
        }

        public bool GetRefineBoundary()
        {
            return this.refineBoundary;
        }

        public void SetRefineBoundary(bool value)
        {
            this.refineBoundary = value;
        }

        public bool GetPreserveSegments()
        {
            return this.preserveSegments;
        }

        public void SetPreserveSegments(bool value)
        {
            this.preserveSegments = value;
        }

        public bool GetRequireDelaunay()
        {
            return this.requireDelaunay;
        }

        public void SetRequireDelaunay(bool value)
        {
            this.requireDelaunay = value;
        }

        static QualityOptions()
        {
            LicenseManager.Validate(typeof(QualityOptions));
        }
    }
}
