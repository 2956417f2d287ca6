/*
 * Base for jobs that run a single time: Eb calls DQ once with no retry, so any exception DQ throws
 * reaches the caller. g always returns null.
 */
namespace lko230y
{
    internal abstract class JTT : JTm, JT
    {
        protected internal wJ R;

        public abstract void DQ();

        public string g()
        {
            string result = null;
            return result;
        }

        public void Eb(Fnn b)
        {
            this.DQ();
        }

        protected internal JTT(wJ b)
        {
            R = b;
        }
    }
}
