using norvoTia.sdGeometry;

namespace norvoTia.Interface
{
    /// <summary>
    /// 动态结点接口
    /// </summary>
    public interface IDynamicVertex
    {
        /// <summary>
        /// 产生端点
        /// </summary>
        void GenEndPoint();
    }
}
