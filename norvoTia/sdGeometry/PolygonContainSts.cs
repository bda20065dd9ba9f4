namespace norvoTia.sdGeometry
{
    /// <summary>
    /// 点集之间的位置关系
    /// </summary>
    public enum PolygonContainSts
    {
        /// <summary>
        /// 在里面
        /// </summary>
        IN,
        /// <summary>
        /// 在外面
        /// </summary>
        OUT,
        /// <summary>
        /// 与边界接触
        /// </summary>
        TOUCH
    }
}
