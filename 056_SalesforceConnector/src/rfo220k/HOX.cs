/*
 * Keeps a long either in a private field or, once a buffer is attached, at position t + 8 of that
 * buffer, so D and T pick the storage by whether u is null.
 */
namespace rfo220k
{
    internal sealed class HOX : HOU
    {
        private long localValue;
        public HOX(HOP buffer, int offset) : base(buffer, offset)
        {
        }
        public HOX()
        {
        }
        public long D()
        {
            long result;
            bool hasBuffer = !(u == null);
            if (!hasBuffer)
            {
                result = localValue;
            }
            else
            {
                result = u.R(t + 8);
            }
            return result;
        }
        public void T(long value)
        {
            bool hasBuffer = !(u == null);
            if (!hasBuffer)
            {
                localValue = value;
            }
            else
            {
                u.h(t + 8, value);
            }
        }
        public static HOO O(HOX source)
        {
            // The HOO gets the same buffer and offset as the source.
            HOO result = new HOO(source.u, source.t);
            return result;
        }
        public int g(int count)
        {
            // Moves t by 12 per count: t = 4 with count = 2 gives 28, which is returned.
            t = t + count * 12;
            int position = t;
            return position;
        }
    }
}
