/*
 * Accumulator that collects values instead of storing them. SetRaw appends to a list, and
 * FlushAggregate hands the whole list with a mode to ValueAggregator, clears it, and stores the
 * single result as the raw value.
 */
namespace JiraConnector
{
    internal class DistinctAggregate : AccumulatorBase
    {
        private EntryList<IValue> items = new EntryList<IValue>();

        public DistinctAggregate() : base(null)
        {
        }

        /// <summary>
        /// Does nothing on an empty list, so a second flush keeps the earlier result; base.SetRaw
        /// is used because this class's SetRaw would append the result as one more item.
        /// </summary>
        public void FlushAggregate(int mode, IEvalContext context)
        {
            if (items.Size() == 0)
            {
                return;
            }
            IValue result = new ValueAggregator(context).Aggregate(items, mode);
            items.Clear();
            base.SetRaw(result.RawValue());
        }

        /// <summary>
        /// Copies the pending item list but not a flushed result; Clone adds the counter.
        /// </summary>
        protected override AccumulatorBase CloneEmpty()
        {
            DistinctAggregate copy = new DistinctAggregate();
            using (ItemEnumerator<IValue> iterator = items.GetIterator())
            {
                while (iterator.MoveNext())
                {
                    copy.items.Add(iterator.Current);
                }
            }

            return copy;
        }

        protected override void ResetState()
        {
            items.Clear();
            base.SetRaw(null);
        }

        /// <summary>
        /// Counts as null while no item is collected and no flush has stored a result.
        /// </summary>
        public override bool IsNull()
        {
            return items.Size() == 0 && base.IsNull();
        }

        public override void SetRaw(object value)
        {
            items.Add((IValue)value);
        }
    }
}
