/*
 * Records directed pairs of edge pointers by grouping each second edge in an EdgeFlagSet stored
 * under the first edge. A caller can test and register a pair in a single call.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
namespace EdgeRegistry
{
    internal class EdgePairRegistry
    {
        
        internal Dictionary<sd3dEdgePointer, EdgeFlags.EdgeFlagSet> Pairs;

        internal EdgePairRegistry()
        {
            this.Pairs = new Dictionary<sd3dEdgePointer, EdgeFlags.EdgeFlagSet>();
        }

        /// <summary>
        /// Returns false if (first, second) is already recorded, and true after adding it. Order
        /// matters, so (b, a) is a different pair from (a, b). The first time a given first edge
        /// appears, a new EdgeFlagSet is created for it.
        /// </summary>
        public bool TryAddPair(sd3dEdgePointer first, sd3dEdgePointer second)
        {
            EdgeFlags.EdgeFlagSet flags;
            if (this.Pairs.ContainsKey(first))
            {

                if (this.Pairs[first].Flags.ContainsKey(second))
                {
                    return false;
                }
                flags = this.Pairs[first];
            }
            else
            {
                flags = new EdgeFlags.EdgeFlagSet();
                this.Pairs.Add(first, flags);
            }
            flags.Flags.Add(second, true);
            return true;
        }
    }
}
