/*
 * Two ints, 8 bytes, independent of pointer width.
 */
namespace rxo220u
{
    internal struct Wut
    {
        internal int R;
        internal int q;
    }
}
