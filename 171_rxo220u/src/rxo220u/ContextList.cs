/*
 * Three ints followed by a pointer to pointers. Default sequential layout pads 4 bytes before ess
 * on 64-bit, giving 24 bytes, versus 16 on 32-bit.
 */
namespace rxo220u
{
    internal unsafe struct ContextList
    {
        internal int a;
        internal int q;
        internal int W;
        internal void** ess;
    }
}
