namespace norvoTia.Interface
{
    /// <summary>
    /// ReGen
    /// </summary>
    public interface IRegenAll
    {
        /// <summary>
        /// ReGen
        /// </summary>
        void RegenAll();
    }
}
