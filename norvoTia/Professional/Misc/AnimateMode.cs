namespace norvoTia.Professional.Misc
{
    /// <summary>
    /// Camera camera for Animate
    /// </summary>
    public enum AnimateMode
    {
        /// <summary>
        /// if cmd == zm and zm == a 
        /// </summary>
        ZoomAll,
        /// <summary>
        /// if cmd == view and zm == c 
        /// </summary>
        View,
        /// <summary>
        /// if cmd == zm and zm == w 
        /// </summary>
        ZoomWindow
    }
}
