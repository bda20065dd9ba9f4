/*
 * Collects integer labels for the vertices of one face and keeps the first label each vertex
 * receives. It can copy those labels into a shared dictionary without overwriting entries already
 * there.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using System.Numerics;
using Mathematics.RationalNumbers;
using norvoTia.Utility;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;

namespace VertexLabeling
{
    internal class VertexLabelMap
    {
        public Dictionary<sd3dVertex, int> VertexLabels;
        public sd3dFace Face;

        public VertexLabelMap(sd3dFace face)
        {
            this.VertexLabels = new Dictionary<sd3dVertex, int>();
            this.Face = face;
        }

        /// <summary>
        /// Keys already in target keep their existing value. When several maps merge into one
        /// target, the first map merged wins for any vertex they share.
        /// </summary>
        public void MergeInto(Dictionary<sd3dVertex, int> target)
        {
            using (Dictionary<sd3dVertex, int>.KeyCollection.Enumerator enumerator = this.VertexLabels.Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    sd3dVertex current = enumerator.Current;
                    if (!target.ContainsKey(current))
                    {
                        target.Add(current, this.VertexLabels[current]);
                    }
                }
            }
        }

        /// <summary>
        /// A second label for the same vertex is ignored and does not replace the first.
        /// </summary>
        public void AddLabel(sd3dVertex vertex, int label)
        {
            if (!this.VertexLabels.ContainsKey(vertex))
            {
                this.VertexLabels.Add(vertex, label);
            }
        }
    }
}
