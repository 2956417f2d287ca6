/*
 * Holds an int shared between threads: a() adds one atomically and returns the value from before
 * the add, n() replaces it atomically, and w() reads it.
 */
namespace dwo240f
{
    using System.Threading;

    /// <summary>
    /// <para>Controls page provider</para>
    /// </summary>
    internal sealed class AtomicCounter
    {
        private int value;

        public AtomicCounter(int initial)
        {
            value = initial;
        }

        public AtomicCounter() : this(0)
        {
        }

        public int w()
        {
            return value;
        }

        public int a()
        {
            return Interlocked.Increment(ref value) - 1;
        }

        public void n(int newValue)
        {
            Interlocked.Exchange(ref value, newValue);
        }
    }
}
