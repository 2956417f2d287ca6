/*
 * Holds the caller's byte array by reference plus a zero-initialized long.
 */
namespace fi230D
{
    internal sealed class HLP
    {
        public byte[] b = null;

        public long X = 0L;

        // Instance Constructor
        internal HLP(byte[] data)
        {
            b = data;
        }
    }
}
