using System.Collections.Generic;
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>A row matcher that caches the values it returns in a queue so
    /// that they can be returned again.</p>
    /// </summary>

    internal class QueuedRowMatcher : RowMatcher
    {
        // Whether the queue is used
        private bool useQueue;
        // Number of elements in queue
        private int queuedCount;
        // Current value
        private IItemList current;
        // The last value kept outside the queue
        private IItemList lastValue;
        // The queue of values
        private System.Collections.Generic.Queue<IItemList> queue = new System.Collections.Generic.Queue<IItemList>();
        // Whether this is the first call of IsDone
        private bool firstCall;

        internal QueuedRowMatcher(IInfoHolder holder)
            : base(holder)
        {
            lastValue = null;
            firstCall = true;
        }

        /// <summary>
        /// <p>Takes the next value from the queue, or the last value
        /// kept outside the queue.</p>
        /// </summary>

        private IItemList TakeNext()
        {
            IItemList p;
            // Queued values are served first, and only while the queue is enabled; after that the
            // single held-back value is handed out once.
            if (queuedCount > 0 && useQueue)
            {
                p = queue.Dequeue();
                queuedCount--;
            }
            else
            {
                p = lastValue;
                lastValue = null;
            }
            return p;
        }

        /// <summary>
        /// <p>Stores the value in the queue or as the last value.</p>
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="cache">true says that caching required</param>
        /// <param name="clear">true says to clear the cache</param>
        /// <returns>false when cached, otherwise !clear</returns>

        private bool Store(IItemList value, bool cache, bool clear)
        {
            bool retVal;
            if (cache)
            {
                // A matched value is queued and the queued count is left unchanged, so it is not
                // served until AddGroup or a later Store refreshes the count.
                queue.Enqueue(value);
                retVal = false;
            }
            else
            {
                if (clear)
                {
                    queue.Clear();
                    useQueue = false;
                    // When clearing, an existing held-back value is kept in preference to the new
                    // one.
                    if (lastValue == null)
                        lastValue = value;
                }
                else
                {
                    lastValue = value;
                    useQueue = true;
                }
                queuedCount = queue.Count;
                retVal = !clear;
            }
            return retVal;
        }

        public override bool IsBusy()
        {
            bool retVal = false;
            return retVal;
        }

        public override bool IsDone()
        {
            // Returns true only on the first call after construction.
            bool retVal = firstCall;
            firstCall = false;
            return retVal;
        }

        public override IItemList ProcessItem(IItemList value)
        {
            IItemList retVal = TakeNext();
            // Falls back to the holder's next value once the cached values run out.
            if (retVal == null)
                retVal = base.ProcessItem(value);
            current = retVal;
            return retVal;
        }

        public override bool SetFlagged(bool trySet)
        {
            // Whether the current value is queued depends on the last TryGroup result.
            bool retVal = Store(current, WasMatched(), trySet);
            return retVal;
        }

        public override void AddGroup(IItemList index, ResultList<IItemList> value)
        {
            queuedCount = queue.Count;
            // Enables serving from the queue only when it holds something.
            useQueue = queuedCount > 0;
        }
    }
}
