/*
 * Holds rows either in its own list or by forwarding them to a downstream identity set, and
 * switches between the two modes at run time. HasDownstream decides the mode: while it is true,
 * AddRow, GetCount and GetRows go to the downstream set, and a skip offset hides leading
 * downstream rows without removing them. Suspend turns forwarding off until the next-but-one
 * ResetBuffer, and Detach drops the downstream for good. Local mode keeps rows in order, so Skip
 * removes from the front and Truncate removes from the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal sealed class ChainedRowBuffer : IIdentityStore, IIdentitySet, IIdentityCollection
    {
        /// <summary>
        /// Local storage, used only while not forwarding; it is cleared on reset and detach.
        /// </summary>
        private readonly ValueList<IRowList2> rows;
        private IIdentitySet downstream;
        /// <summary>
        /// True only while rows should go downstream; a downstream set without this flag is treated
        /// as local mode.
        /// </summary>
        private bool forwarding;
        /// <summary>
        /// Marks a Suspend whose effect must survive exactly one ResetBuffer.
        /// </summary>
        private bool suspended;
        /// <summary>
        /// Number of leading downstream rows hidden from GetCount and GetRows; it is not used in
        /// local mode.
        /// </summary>
        private int skipCount;
        internal ChainedRowBuffer()
        {
            this.rows = new ValueList<IRowList2>();
        }
        internal ChainedRowBuffer(IIdentitySet downstream)
        {
            this.rows = new ValueList<IRowList2>();
            if (downstream != null)
            {
                this.downstream = downstream;
                forwarding = true;
            }
        }
        /// <summary>
        /// Turns forwarding on unconditionally, even when downstream is null; HasDownstream still
        /// reports false in that case.
        /// </summary>
        internal void SetDownstream(IIdentitySet downstream)
        {
            this.downstream = downstream;
            forwarding = true;
        }
        internal bool HasDownstream()
        {
            return this.downstream != null && forwarding;
        }
        public void AddRow(IRowList2 row)
        {
            if (HasDownstream())
            {
                this.downstream.AddRow(row);
            }
            else
            {
                this.rows.Add(row);
            }
        }
        public int GetCount()
        {
            if (HasDownstream())
            {
                // Clamped at zero because the downstream count can fall below the stored skip, for
                // example after the downstream set is reset elsewhere.
                return Math.Max(0, this.downstream.GetCount() - skipCount);
            }
            return this.rows.Count;
        }
        public ICollection<IRowList2> GetRows()
        {
            if (!HasDownstream())
            {
                return this.rows;
            }
            ICollection<IRowList2> source = this.downstream.GetRows();
            // A skip wraps the downstream rows in a lazy view instead of copying them; no skip
            // returns the downstream collection itself.
            return skipCount > 0 ? new ChainedRowBuffer.SkippedRowCollection(source, skipCount) : source;
        }
        public void ResetBuffer()
        {
            this.rows.Clear();
            skipCount = 0;
            if (this.downstream != null)
            {
                this.downstream.ResetBuffer();
                // Without a pending Suspend, a reset turns forwarding back on. After Suspend, this
                // reset keeps forwarding off and clears the mark, so the following reset turns it
                // on again.
                forwarding = !this.suspended;
                this.suspended = false;
            }
        }
        public void AddAll(ICollection<IRowList2> source)
        {
            foreach (IRowList2 row in source)
            {
                this.AddRow(row);
            }
        }
        public bool IsEmpty()
        {
            return GetCount() == 0;
        }
        internal void Suspend()
        {
            if (this.downstream != null)
            {
                // The downstream buffer is emptied before forwarding stops, so rows already
                // forwarded are dropped rather than moved into the local list.
                this.downstream.ResetBuffer();
                forwarding = false;
                this.suspended = true;
            }
        }
        public void Detach()
        {
            this.rows.Clear();
            skipCount = 0;
            if (this.downstream != null)
            {
                this.downstream.ResetBuffer();
                this.downstream = null;
            }
            forwarding = false;
        }
        /// <summary>
        /// Stores the row only in local mode; while forwarding, the row is ignored and the
        /// downstream set is not told about it.
        /// </summary>
        public void BufferRow(IRowList2 row)
        {
            if (!HasDownstream())
            {
                this.rows.Add(row);
            }
        }
        /// <summary>
        /// Acts only while forwarding and copies at most limit rows. With limit 2, rows 0 and 1 are
        /// added and the loop stops at the third row; a limit of zero or less adds nothing.
        /// </summary>
        public void AddRows(ICollection<IRowList2> source, int limit)
        {
            if (HasDownstream())
            {
                int taken = 0;
                foreach (IRowList2 row in source)
                {
                    if (taken++ >= limit)
                    {
                        break;
                    }
                    this.AddRow(row);
                }
            }
        }
        internal void Skip(int count)
        {
            if (HasDownstream())
            {
                // Skips accumulate but never pass the downstream count. With 5 downstream rows,
                // Skip(3) and then Skip(4) gives min(7, 5) = 5, so GetCount returns 0.
                skipCount = Math.Min(skipCount + count, this.downstream.GetCount());
            }
            else
            {
                // In local mode rows really are removed from the front; asking for more rows than
                // exist just empties the list.
                int removeCount = Math.Min(count, this.rows.Count);
                for (int index = 0; index < removeCount; index++)
                {
                    this.rows.RemoveAt(0);
                }
            }
        }
        internal void Truncate(int count)
        {
            // Keeps the first count rows in local mode. With 5 rows, Truncate(3) removes indexes 4
            // and 3. A forwarding buffer is left unchanged.
            if (!HasDownstream() && count < this.rows.Count)
            {
                for (int index = this.rows.Count - 1; index >= count; index--)
                {
                    this.rows.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// Read-only, forward-only view over a source collection that leaves out its first
        /// skipCount rows. Only enumeration and Count work.
        /// </summary>
        internal sealed class SkippedRowCollection : ICollection<IRowList2>, IEnumerable<IRowList2>, IEnumerable
        {
            private readonly ICollection<IRowList2> source;
            private readonly int skipCount;
            private readonly int count;
            internal SkippedRowCollection(ICollection<IRowList2> source, int skipCount)
            {
                this.source = source;
                this.skipCount = skipCount;
                // Count is fixed when the view is built, so later changes to the source are not
                // reflected in it. With a source of 10 and a skip of 3, Count is 7.
                this.count = Math.Max(0, source.Count - skipCount);
            }
            public IEnumerator<IRowList2> GetEnumerator()
            {
                int index = 0;
                foreach (IRowList2 row in source)
                {
                    // The post-increment counts every source row, so exactly the first skipCount
                    // rows are passed over.
                    if (index++ < skipCount)
                    {
                        continue;
                    }
                    yield return row;
                }
            }
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
            public int Count
            {
                get
                {
                    return this.count;
                }
            }
            public bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }
            public void Add(IRowList2 row)
            {
                throw new NotSupportedException("Disk spill: skipping row view is read-only.");
            }
            void ICollection<IRowList2>.Clear()
            {
                throw new NotSupportedException("Disk spill: skipping row view is read-only.");
            }
            public bool Contains(IRowList2 row)
            {
                throw new NotSupportedException("Disk spill: skipping row view does not support random access.");
            }
            public void CopyTo(IRowList2[] array, int arrayIndex)
            {
                throw new NotSupportedException("Disk spill: skipping row view does not support random access.");
            }
            public bool Remove(IRowList2 row)
            {
                throw new NotSupportedException("Disk spill: skipping row view is read-only.");
            }
        }
    }
}
