/*
 * Holds two publicly writable integers, each starting at zero.
 */
namespace DriverInternals
{
    internal sealed class IntegerPair
    {
        public int Second = 0;
        public int First = 0;
    }
}
