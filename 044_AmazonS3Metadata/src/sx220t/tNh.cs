/*
 * Keeps a long either in a local field, when q is null, or through q at position Y + 8, and lets
 * callers step Y forward in units of 12.
 */
namespace sx220t
{
    internal sealed class tNh : tNI
    {
        /// <summary>
        /// Read and written only while q is null.
        /// </summary>
        private long localValue;

        public tNh(tNx source, int position) : base(source, position)
        {
        }

        public tNh()
        {
        }
        public long x()
        {
            long num;
            bool flag = this.q == null;
            if (flag)
            {
                num = this.localValue;
            }
            else
            {
                num = this.q.n(base.Y + 8);
            }
            return num;
        }
        public void j(long value)
        {
            bool flag = this.q == null;
            if (flag)
            {
                this.localValue = value;
            }
            else
            {
                this.q.u(base.Y + 8, value);
            }
        }
        public static tNc Y(tNh item)
        {
            // The new tNc is built from the same q and base-class Y as item.
            tNc result = new tNc(item.q, ((tNI)item).Y);
            return result;
        }
        public int b(int count)
        {
            // Adds 12 per count to Y and returns the new Y; for example, Y = 10 and count = 3
            // gives 46.
            return base.Y += count * 12;
        }
    }
}
