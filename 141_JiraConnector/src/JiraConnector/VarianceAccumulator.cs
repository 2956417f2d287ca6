/*
 * Accumulator holding a double that AccumulateVariance may set from the inherited counter and a
 * row count, counting each call.
 */
namespace JiraConnector
{
    internal sealed class VarianceAccumulator : AccumulatorBase
    {
        public VarianceAccumulator(double start) : base(start)
        {
        }

        /// <summary>
        /// Nothing to clear, so a restart keeps the last computed value and only zeroes the
        /// counter.
        /// </summary>
        protected override void ResetState()
        {
        }

        protected override AccumulatorBase CloneEmpty()
        {
            return new VarianceAccumulator((double)RawValue());
        }

        /// <summary>
        /// The counter is read before Increment, so the first call after a restart sees 0. With
        /// counter 2 and rowCount 5 the value becomes 2/4 = 0.5, and a rowCount of 1 or less gives
        /// 0.
        /// </summary>
        public void AccumulateVariance(int rowCount, bool restart, bool update)
        {
            if (restart)
            {
                Reset();
            }

            if (update)
            {
                long count = GetCounter();
                double value = rowCount <= 1 ? 0d : (double)count / (double)(rowCount - 1);
                SetRaw(value);
            }

            Increment();
        }
    }
}
