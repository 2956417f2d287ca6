/*
 * Mutable record of four ints: the constructor stores key, mask, from and to as First, Second,
 * Third and Fourth, in that order.
 */
namespace Compression
{
    internal sealed class IntQuad
    {
        public int First;
        public int Second;
        public int Third;
        public int Fourth;
        public IntQuad(int key, int mask, int from, int to)
        {
            this.First = key;
            this.Second = mask;
            this.Third = from;
            this.Fourth = to;
        }
    }
}
