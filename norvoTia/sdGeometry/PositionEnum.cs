namespace norvoTia.sdGeometry
{
    /// <summary>
    /// Less and more and equal
    /// </summary>
    public enum PositionEnum
    {
        /// <summary>
        /// less than a value 
        /// </summary>
        Less,
        /// <summary>
        /// more than a value
        /// </summary>
        More,
        /// <summary>
        /// equal a value
        /// </summary>
        Equal
    }
}
