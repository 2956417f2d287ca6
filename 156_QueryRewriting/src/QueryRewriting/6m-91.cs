/*
 * Holds the value types that aggregates use as running state. ValueNode2 wraps a held object with
 * a count that defaults to -99, and AggregateState adds a row counter and a set of seen values
 * used to drop repeats. Each subclass keeps its own accumulator: BufferState buffers values and
 * reduces them to a scaled median, RankState assigns bucket numbers, AverageState stores a ratio
 * of counter to row count, LastValueState keeps a current value, and ConcatState joins text with
 * separators. Reset clears the shared counter and seen set before calling the subclass ResetState,
 * and Clone copies both after CloneEmpty.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
    internal class ValueNode2 : NodeBase, IObjectHolder2 {
        private int heldCount;

        public ValueNode2(object value)
            : this(value, -99, false) {
        }

        public ValueNode2(object value, int count, bool flag)
            : base(value, flag) {
            this.heldCount = count;
        }

        public override int GetHeldCount() {
            int result = this.heldCount;
            return result;
        }

        /// <summary>
        /// Asserts that a held object exists; the copy keeps that object but takes the new count
        /// and flag.
        /// </summary>
        internal ValueNode2 CopyWith(int count, bool flag) {
            Check.Assert(!this.IsHeldObjectEmpty(), "When copied, the value must be not null");
            ValueNode2 result = new ValueNode2(this.GetHeldObject(), count, flag);
            return result;
        }
    }

    internal abstract class AggregateState : ValueNode2 {
        /// <summary>
        /// Created by the first non-empty Deduplicate call; Clone gives the copy its own set.
        /// </summary>
        private HashSet<object> seen;

        private long counter = 0L;

        protected abstract void ResetState();

        protected abstract AggregateState CloneEmpty();

        protected AggregateState(object value)
            : base(value, -99, false) {
        }

        /// <summary>
        /// Null or empty values pass through. Other values are first converted with their own index
        /// and count, and if conversion throws, the original value is compared instead. The first
        /// occurrence is recorded and returned, while repeats become Literal.Null, so inputs 5, 5,
        /// 7 come out as 5, Null, 7.
        /// </summary>
        internal IObjectHolder2 Deduplicate(IObjectHolder2 value, IWriterCursor cursor) {
            IObjectHolder2 result;
            if (value == null || value.IsHeldObjectEmpty()) {
                result = value;
            } else {
                if (this.seen == null) {
                    this.seen = new HashSet<object>();
                }
                IObjectHolder2 converted = value;
                try {
                    converted = NodeBase.ConvertValue(value, value.GetHeldIndex(), value.GetHeldCount(), cursor);
                } catch (Exception) {
                }
                if (this.seen.Contains(converted.GetHeldObject())) {
                    result = Literal.Null;
                } else {
                    this.seen.Add(converted.GetHeldObject());
                    result = value;
                }
            }
            return result;
        }

        public AggregateState Clone() {
            AggregateState copy = this.CloneEmpty();
            copy.counter = this.counter;
            copy.seen = this.seen == null ? null : new HashSet<object>(this.seen);
            return copy;
        }

        /// <summary>
        /// Clears the counter and seen set before the subclass hook; RankState and AverageState
        /// call this when restart is true.
        /// </summary>
        public void Reset() {
            this.counter = 0L;
            if (this.seen != null) {
                this.seen.Clear();
            }
            this.ResetState();
        }

        public void Increment() {
            this.counter++;
        }

        public long GetCounter() {
            long result = this.counter;
            return result;
        }

        protected void ResetCounter() {
            this.counter = 0L;
        }
    }

    /// <summary>
    /// Collects values and reduces them to one result. SetHeldObject appends to the buffer instead
    /// of storing, so Accumulate uses the base setter to store the median.
    /// </summary>
    internal class BufferState : AggregateState {
        private ResultList<IObjectHolder2> values = new ResultList<IObjectHolder2>();

        public BufferState()
            : base(null) {
        }

        /// <summary>
        /// Does nothing on an empty buffer. Otherwise the median of the buffered values at the
        /// given scale replaces the held object, and the buffer is emptied.
        /// </summary>
        public void Accumulate(int scale, IWriterCursor cursor) {
            if (this.values.Size() == 0)
                return;
            IObjectHolder2 result = new MedianCalculator(cursor).ScaledMedian(this.values, scale);
            this.values.Clear();
            base.SetHeldObject(result.GetHeldObject());
        }

        protected override AggregateState CloneEmpty() {
            BufferState result = new BufferState();
            using (RowEnumerator<IObjectHolder2> enumerator = this.values.Iterate()) {
                while (enumerator.MoveNext()) {
                    result.values.Add(enumerator.Current);
                }
            }
            return result;
        }

        protected override void ResetState() {
            this.values.Clear();
            base.SetHeldObject(null);
        }

        /// <summary>
        /// Emptiness means no buffered values and no held result.
        /// </summary>
        public override bool IsHeldObjectEmpty() {
            bool result = this.values.Size() == 0 && base.IsHeldObjectEmpty();
            return result;
        }

        public override void SetHeldObject(object value) {
            this.values.Add((IObjectHolder2)value);
        }
    }

    internal class RankState : AggregateState {
        /// <summary>
        /// Rows still to be handed out as one extra row per bucket; -1 means the value is not yet
        /// computed since the last reset.
        /// </summary>
        private long remainder = -1L;

        public RankState(long value)
            : base((object)value) {
        }

        protected override void ResetState() {
            this.remainder = -1L;
            this.SetHeldObject((object)1L);
        }

        protected override AggregateState CloneEmpty() {
            RankState result = new RankState((long)this.GetHeldObject());
            result.remainder = this.remainder;
            return result;
        }

        /// <summary>
        /// Call once per row. The bucket size is rowCount / bucketCount in integer division, and
        /// the leftover rows go one each to the earliest buckets. Starting from a reset state, 10
        /// rows and 3 buckets give size 3 and remainder 1, so rows 1-4 get 1, rows 5-7 get 2 and
        /// rows 8-10 get 3. A bucketCount of zero throws DivideByZeroException.
        /// </summary>
        public void Advance(long bucketCount, int rowCount, bool restart) {
            if (restart) {
                this.Reset();
            }
            long bucketSize = rowCount / bucketCount;
            if (this.remainder < 0L) {
                this.remainder = rowCount - bucketSize * bucketCount;
            }
            long current = (long)this.GetHeldObject();
            long count = this.GetCounter();
            bool next = count > bucketSize;
            if (count == bucketSize) {
                if (this.remainder > 0L) {
                    next = false;
                    this.remainder--;
                } else {
                    next = true;
                }
            }
            if (next) {
                this.SetHeldObject((object)(current + 1L));
                this.ResetCounter();
            }
            this.Increment();
        }
    }

    internal sealed class AverageState : AggregateState {
        public AverageState(double value)
            : base((object)value) {
        }

        protected override void ResetState() {
        }

        protected override AggregateState CloneEmpty() {
            AggregateState result = new AverageState((double)this.GetHeldObject());
            return result;
        }

        /// <summary>
        /// Before the current row is counted, the held value becomes counter / (rowCount - 1), or 0
        /// when rowCount is at most 1. With restart on the first row and five rows, the values are
        /// 0, 0.25, 0.5, 0.75 and 1. ResetState is empty, so only update changes the held value.
        /// </summary>
        public void Accumulate(int rowCount, bool restart, bool update) {
            if (restart) {
                this.Reset();
            }
            if (update) {
                long count = this.GetCounter();
                double value = rowCount <= 1 ? 0d : (double)count / (double)(rowCount - 1);
                this.SetHeldObject((object)value);
            }
            this.Increment();
        }
    }

    internal class LastValueState : AggregateState {
        private IObjectHolder2 current;

        public LastValueState()
            : base(null) {
            this.Reset();
        }

        /// <summary>
        /// The current value restarts as 0.0 and the held object as null; the constructor calls
        /// Reset, so both start this way.
        /// </summary>
        protected override void ResetState() {
            this.current = new ValueNode2((object)0d);
            this.SetHeldObject(null);
        }

        protected override AggregateState CloneEmpty() {
            LastValueState result = new LastValueState();
            result.SetHeldObject(this.GetHeldObject());
            result.current = new ValueNode2(this.current.GetHeldObject());
            return result;
        }

        public IObjectHolder2 GetCurrent() {
            IObjectHolder2 result = this.current;
            return result;
        }

        public void SetCurrent(IObjectHolder2 value) {
            this.current = value;
        }
    }

    internal sealed class ConcatState : AggregateState {
        private TextBuilder builder;

        // True when the builder was emptied by a reset and no item has been appended since.
        private bool emptied;

        public ConcatState()
            : base(null) {
        }

        /// <summary>
        /// Text-typed values are used as they are, other values are formatted through the cursor,
        /// and empty values give null.
        /// </summary>
        private string ToText(IObjectHolder2 value, IWriterCursor cursor) {
            string result;
            if (value.IsHeldObjectEmpty()) {
                result = null;
            } else if (value.GetHeldIndex() == NodeBase.Types.Text.GetIndex()) {
                result = (string)value.GetHeldObject();
            } else {
                result = cursor.Push(true).FormatValue(value.GetHeldObject());
            }
            return result;
        }

        /// <summary>
        /// The first append creates the builder and adds no separator, and so does the first append
        /// after a reset. Otherwise the separator is the text of the first separators entry, or a
        /// comma when the list is missing or empty or that entry is empty; appending 'a' then 'b'
        /// with separators ['; '] gives 'a; b'.
        /// </summary>
        public void Append(IObjectHolder2 value, ResultList<IObjectHolder2> separators, IWriterCursor cursor) {
            string text = this.ToText(value, cursor);
            if (this.builder == null) {
                this.builder = new TextBuilder();
            } else if (this.emptied) {
                this.emptied = false;
            } else {
                string separator = null;
                if (separators != null && separators.Size() > 0) {
                    IObjectHolder2 first = separators.GetItemAt(0);
                    separator = this.ToText(first, cursor);
                    if (separator == null) {
                        separator = ",";
                    }
                }
                this.builder.Append(separator == null ? "," : separator);
            }
            this.builder.Append(text);
        }

        protected override AggregateState CloneEmpty() {
            ConcatState result = new ConcatState();
            if (this.builder != null) {
                result.builder = new TextBuilder();
                result.builder.Append(this.builder.ToString());
                result.emptied = this.emptied;
            }
            return result;
        }

        protected override void ResetState() {
            if (this.builder != null) {
                this.builder.SetLength(0);
                this.emptied = true;
            }
        }

        /// <summary>
        /// Empty only before the first append; after a reset the builder still exists, so
        /// GetHeldObject returns an empty string.
        /// </summary>
        public override bool IsHeldObjectEmpty() {
            bool result = this.builder == null;
            return result;
        }

        public override void SetHeldObject(object value) {
        }

        public override object GetHeldObject() {
            object result = this.IsHeldObjectEmpty() ? null : this.builder.ToString();
            return result;
        }
    }
}
