namespace norvoTia.Professional
{
    /// <summary>
    /// Parallel for
    /// </summary>
    public interface IParallel
    {
        /// <summary>
        /// Parallel for
        /// </summary>
        void RunParallel();
    }
}
