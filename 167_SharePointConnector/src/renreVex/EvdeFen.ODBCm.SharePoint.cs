/*
 * Stores one long, either in a private field when D is null or at position n + 8 through D, where
 * it is read with D.O and written with D.m. Advance moves n forward in steps of 12.
 */
namespace renreVex
{
    internal sealed class LongEntry : rrs
    {
        /// <summary>
        /// Used only while D is null; otherwise the value lives at n + 8 through D.
        /// </summary>
        private long storedValue;

        public LongEntry(rrJ buffer, int offset)
            : base(buffer, offset)
        {
        }

        public LongEntry()
        {
        }

        public long GetValue()
        {
            bool flag = this.D == null;
            long result;
            if (flag)
            {
                result = this.storedValue;
            }
            else
            {
                result = this.D.O(this.n + 8);
            }
            return result;
        }

        public void SetValue(long value)
        {
            bool flag = this.D == null;
            if (flag)
            {
                this.storedValue = value;
            }
            else
            {
                this.D.m(this.n + 8, value);
            }
        }

        /// <summary>
        /// Passes the entry's n as it is at call time, so a later Advance on the entry does not
        /// change the value given here.
        /// </summary>
        public static rrY CreateView(LongEntry entry)
        {
            return new rrY(entry.D, entry.n);
        }

        /// <summary>
        /// For example, n = 0 and count = 3 gives n = 36, which is returned.
        /// </summary>
        public int Advance(int count)
        {
            this.n += count * 12;
            int result = this.n;
            return result;
        }
    }
}
