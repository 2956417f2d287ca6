/*
 * A mutable holder for two integers, both starting at zero.
 */
namespace ixberia
{
    internal sealed class IntPair
    {
        public int First = 0;
        public int Second = 0;
    }
}
