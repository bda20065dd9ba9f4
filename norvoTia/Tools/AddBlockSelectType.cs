namespace norvoTia.Tools
{
    /// <summary>
    /// How the user gives the block insert base point.
    /// </summary>
    public enum AddBlockSelectType
    {
        /// <summary>
        /// Pick block insert base point. 
        /// </summary>
        /// <remarks>You can pick whether select an object or pick a point.</remarks>
        pickPt,
        /// <summary>
        /// Selection set. pick block insert base point. To select objects.
        /// </summary>
        selectObjs
    }
}
