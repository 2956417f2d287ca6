namespace reo150R
{
    /// <summary>
    /// Sealed, and adds no members of its own.
    /// </summary>
    internal sealed class Yc : YU
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public Yc(object first, object second)
            : base(first, second)
        {
        }
    }
}
