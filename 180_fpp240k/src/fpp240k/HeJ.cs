/*
 * HeO request that also stores two integers given at construction, read back by m and J; the flag
 * goes to HeO.
 */
namespace fpp240k
{
    internal sealed class HeJ : HeO
    {
        private int firstValue;

        private int secondValue;

        public HeJ(NBq connection, int firstValue, int secondValue, bool flag)
            : base(connection, flag)
        {
            this.firstValue = firstValue;
            this.secondValue = secondValue;
        }

        public int m()
        {
            return firstValue;
        }

        public int J()
        {
            return secondValue;
        }
    }
}
