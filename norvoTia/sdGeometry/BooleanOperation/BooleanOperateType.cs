namespace norvoTia.sdGeometry.BooleanOperation
{
    /// <summary>
    /// Kind of boolean operation between regions.
    /// </summary>
    public enum BooleanOperateType
    {
        /// <summary>
        /// 交运算
        /// </summary>
        Intersect,
        /// <summary>
        /// 差运算
        /// </summary>
        Subtract,
        /// <summary>
        /// 并运算
        /// </summary>
        Union,

        /// <summary>
        /// 区域剖分
        /// </summary>
        subdivied
    }
}
