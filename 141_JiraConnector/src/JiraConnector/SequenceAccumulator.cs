/*
 * Assigns rows to numbered buckets as they arrive. The raw value is the current bucket number and
 * the inherited counter is the number of rows already placed in it; when the rows do not divide
 * evenly, the earliest buckets take one extra row each.
 */
namespace JiraConnector
{
    internal class SequenceAccumulator : AccumulatorBase
    {
        /// <summary>
        /// Rows left over after an even split; -1 means not yet computed. It is computed on the
        /// first call after a reset and used up one per bucket.
        /// </summary>
        private long remainder = -1L;

        public SequenceAccumulator(long start) : base(start)
        {
        }

        /// <summary>
        /// Numbering restarts at 1 whatever start value the constructor received.
        /// </summary>
        protected override void ResetState()
        {
            remainder = -1L;
            SetRaw(1L);
        }

        protected override AccumulatorBase CloneEmpty()
        {
            SequenceAccumulator copy = new SequenceAccumulator((long)RawValue());
            copy.remainder = remainder;
            return copy;
        }

        /// <summary>
        /// Example with 7 rows and 3 buckets after a restart: 2 rows per bucket with 1 left over,
        /// so the rows get buckets 1,1,1,2,2,3,3. The first bucket takes the extra row because the
        /// remainder is still positive when its counter reaches 2. A buckets value of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public void AccumulateQuotient(long buckets, int rowCount, bool restart)
        {
            if (restart)
            {
                Reset();
            }

            long rowsPerBucket = rowCount / buckets;
            if (remainder < 0L)
            {
                remainder = rowCount - rowsPerBucket * buckets;
            }

            long current = (long)RawValue();
            long count = GetCounter();
            bool advance = count > rowsPerBucket;
            if (count == rowsPerBucket)
            {
                if (remainder > 0L)
                {
                    advance = false;
                    remainder--;
                }
                else
                {
                    advance = true;
                }
            }

            if (advance)
            {
                SetRaw(current + 1L);
                ClearCounter();
            }

            Increment();
        }
    }
}
