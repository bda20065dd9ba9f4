/*
 * Holds a map from edge pointer to a boolean. EdgePairRegistry uses one of these as the set of
 * partner edges recorded for a single edge.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;

namespace EdgeFlags
{
    internal class EdgeFlagSet
    {
        public Dictionary<sd3dEdgePointer, bool> Flags;

        internal EdgeFlagSet()
        {
            this.Flags = new Dictionary<sd3dEdgePointer, bool>();
        }
    }
}
