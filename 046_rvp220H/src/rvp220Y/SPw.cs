namespace rvp220Y
{
    /// <summary>
    /// Passed to the context-aware overloads.
    /// </summary>
    internal sealed class SPw
    {
        /// <summary>
        /// the Visitor's caller
        /// </summary>
        public Imd v;
    }
}
