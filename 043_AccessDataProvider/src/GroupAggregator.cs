namespace AccessDataProvider
{
    using System;

    internal sealed class GroupAggregator : GroupingBase
    {
        public GroupAggregator(NumberedVariable variable, LabelInfo label)
            : base(variable, label)
        {
        }

        /// <summary>
        /// Creates the aggregate collector.
        /// </summary>
        /// <param name="reader">The source reader.</param>
        /// <param name="schema">The schema.</param>
        /// <returns></returns>
        protected override GroupingBase.Collector CreateCollector(
            SourceReader reader,
            Schema schema)
        {
            GroupingBase.Collector collector = new GroupCollector(reader.an(-1, 1), schema);


            return collector;
        }

        private sealed class GroupCollector : GroupingBase.Collector
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="GroupCollector"/> class.
            /// </summary>
            /// <param name="column"></param>
            /// <param name="schema"></param>
            public GroupCollector(
                ColumnInfo column,
                Schema schema)
                : base(column, schema)
            {
            }

            /// <summary>
            /// Gets the current aggregate value for the current partition.
            /// </summary>
            /// <param name="rows">The input rows.</param>
            /// <param name="index">The current row index.</param>
            /// <param name="forceNew">if set to <c>true</c> [force new].</param>
            /// <returns></returns>
            public override ResultSet BuildResult(
                InputRows rows,
                int index,
                bool forceNew)
            {
                ResultSet result = base.BuildResult(rows, index, forceNew);
                // Once index is at or past the end of rows, a new Lookup is passed to the result;
                // for an index inside the rows the base result is returned as built.
                if (rows.Count <= index)
                {
                    result.MP(new Lookup(S()));
                }


                return result;
            }

            /// <summary>
            /// Aggregates the specified aggregator value with the data found in
            /// the specified <see cref="Value"/>.
            /// </summary>
            /// <param name="aggregate">The aggregator value.</param>
            /// <param name="value">The <see cref="Value"/>.</param>
            /// <returns>the new aggregate value.</returns>
            public override Value Accumulate(
                ResultSet aggregate,
                Value value)
            {
                // The value must be a ValuePair, with the key at element 0 and the item at element
                // 1; any other type throws InvalidCastException.
                ValuePair pair = (ValuePair)value;
                Value keyValue = pair.rM(0);
                Value itemValue = pair.rM(1);
                IObjectList key = KeyHelper.R(keyValue);
                Lookup lookup = (Lookup)aggregate.Qy();
                Accumulator accumulator;
                // The first row with a key creates that key's counter; later rows with an equal
                // key reuse it, so each distinct key keeps exactly one accumulator.
                if (false == lookup.ContainsKey(key))
                {
                    accumulator = new Counter(0, true, key);
                    lookup.yJ(key, accumulator);
                }
                else
                {
                    accumulator = lookup.Qr(key);
                }
                accumulator.ls(itemValue);


                // The lookup was updated in place, so the same aggregate instance is returned.
                return aggregate;
            }
        }
    }
}
