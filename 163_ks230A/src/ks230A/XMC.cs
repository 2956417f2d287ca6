/*
 * Value holder with a long counter that H increments, m reads, and i or P reset. i also runs the
 * subclass hook wx, and k builds a new instance through wr and copies the counter onto it.
 */
using ks1A1.Xat;

namespace ks230A
{
    internal abstract class XMC : XMl
    {
        protected abstract void wx();
        public abstract XMC wr();
        private long count = 0L;
        
        protected XMC(object value): base(value, -99, false)
        {
        }
        
        public XMC k()
        {
            XMC copy = this.wr();
            copy.count = count;
            XMC result = copy;
            return result;
        }

        public void i()
        {
            count = 0L;
            // The counter is zeroed before wx runs, so wx sees a count of 0.
            wx();
        }

        public void H()
        {
            count++;
        }

        public long m()
        {
            long result = count;
            return result;
        }

        protected void P()
        {
            count = 0L;
        }
    }
}
