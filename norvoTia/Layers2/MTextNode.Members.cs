using System.Collections;

namespace Layers2
{
    internal partial class MTextNode
    {
        /// <summary>
        /// A run stands for one segment of the layout: it appends itself to the segment list, in
        /// the order CollectDescendants hands the runs over. Empty runs are appended too; the
        /// callers drop them afterwards.
        /// </summary>
        internal void AppendSegments(ArrayList segments)
        {
            segments.Add(this);
        }
    }
}
