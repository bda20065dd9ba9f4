using norvoTia.Objects;
using System.Collections.Generic;

namespace norvoTia.Interface
{
    /// <summary>
    /// blk explode interface
    /// </summary>
    public interface IExplodeBlock
    {
        /// <summary>
        /// blk explode interface
        /// </summary>
        List<sdBase> ExplodeBlock(bool Add);
    }
}
