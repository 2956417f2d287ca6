/*
 * Holds two mutable integers in one class, so references share updates.
 */
namespace QueryRewriting
{
    internal sealed class IntPair
    {
        /// <summary>
        /// Both fields start at zero until assigned.
        /// </summary>
        public int First, Second;
    }
}
