/*
 * Collects rows in memory until the base batch sizer reports its threshold, then moves them to a
 * spill file and writes every later row straight to that file. AddRow counts each row and, on the
 * threshold, calls Restart; the OnRestart override here copies the buffered rows into a new file.
 * GetRows returns either the memory list or a forward-only collection that decodes exactly
 * rowCount rows from the reopened file. ResetBuffer closes the reader, deletes the store's files
 * and restores the starting batch size for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal sealed class SpillingRowBuffer : AdaptiveBatchSizer, IIdentitySet
    {
        private readonly IValueCodec codec;
        private readonly ISerializationContext fileStore;
        /// <summary>
        /// Null exactly while rows are going to a spill file; SpillToDisk sets it to null.
        /// </summary>
        private ValueList<IRowList2> memoryRows;
        /// <summary>
        /// Non-null only in spill mode. GetRows sets it back to null after reopening the file for
        /// reading.
        /// </summary>
        private IBinaryWriter writer;
        private IBinaryReader reader;
        /// <summary>
        /// Total rows added since the last reset, across memory and file; it is also the count the
        /// spilled enumerator reads.
        /// </summary>
        private int rowCount;
        private readonly int initialBatchSize;
        internal SpillingRowBuffer(IValueCodec codec, ISerializationContext fileStore, int batchSize) : base(batchSize)
        {
            this.codec = codec;
            this.fileStore = fileStore;
            memoryRows = new ValueList<IRowList2>();
            rowCount = 0;
            this.initialBatchSize = batchSize;
        }
        public void AddRow(IRowList2 row)
        {
            // Recreates the memory list when neither a file nor a list exists, which is the state
            // right after GetRows has turned a spill file into a reader.
            if (writer == null && memoryRows == null)
            {
                memoryRows = new ValueList<IRowList2>();
            }
            rowCount++;
            // The threshold is checked only before spilling. The row that crosses it is written to
            // the file after the earlier rows, so insertion order is preserved.
            if (writer == null && ObserveRowCount(rowCount))
            {
                Restart();
            }
            if (writer != null)
            {
                codec.WriteNode(writer, row);
            }
            else
            {
                memoryRows.Add(row);
            }
        }
        public int GetCount()
        {
            return rowCount;
        }
        public ICollection<IRowList2> GetRows()
        {
            if (writer == null)
            {
                return memoryRows != null ? memoryRows : new ValueList<IRowList2>();
            }
            writer.Flush();
            // OpenReader closes the writer. Clearing it ends spill mode, so a later GetRows call
            // no longer goes to the file.
            this.reader = fileStore.OpenReader(writer);
            writer = null;
            // All enumerators of this collection share the single reader, so rows come out in one
            // forward pass over the file.
            return new SpillingRowBuffer.SpilledRowCollection(this.reader, codec, rowCount);
        }
        public void ResetBuffer()
        {
            memoryRows = new ValueList<IRowList2>();
            if (this.reader != null)
            {
                this.reader.Close();
                this.reader = null;
            }
            // Deletes every file the shared store tracks, not just this buffer's file.
            fileStore.DisposeAll();
            rowCount = 0;
            writer = null;
            // Restores the starting threshold in case the base sizer changed it during the
            // previous fill.
            this.SetBatchSize(this.initialBatchSize);
        }
        protected override void OnRestart()
        {
            SpillToDisk();
            base.OnRestart();
        }
        private void SpillToDisk()
        {
            writer = fileStore.CreateFile();
            // Rows already held in memory are written first, keeping their order ahead of rows
            // added after the spill.
            for (int index = 0; index < memoryRows.Count; index++)
            {
                codec.WriteNode(writer, memoryRows.GetAt(index));
            }
            memoryRows.Clear();
            // Setting the list to null makes AddRow send every later row to the file.
            memoryRows = null;
        }
        private sealed class SpilledRowCollection : ICollection<IRowList2>, IEnumerable<IRowList2>, IEnumerable
        {
            private readonly IBinaryReader reader;
            private readonly IValueCodec codec;
            private readonly int count;
            internal SpilledRowCollection(IBinaryReader reader, IValueCodec codec, int count)
            {
                this.reader = reader;
                this.codec = codec;
                this.count = count;
            }
            public IEnumerator<IRowList2> GetEnumerator()
            {
                return new SpillingRowBuffer.SpilledRowEnumerator(reader, codec, this.count);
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
                throw new NotSupportedException("Disk spill: row sequence is read-only.");
            }
            void ICollection<IRowList2>.Clear()
            {
                throw new NotSupportedException("Disk spill: row sequence is read-only.");
            }
            public bool Contains(IRowList2 row)
            {
                throw new NotSupportedException("Disk spill: row sequence does not support random access.");
            }
            public void CopyTo(IRowList2[] array, int arrayIndex)
            {
                throw new NotSupportedException("Disk spill: row sequence does not support random access.");
            }
            public bool Remove(IRowList2 row)
            {
                throw new NotSupportedException("Disk spill: row sequence is read-only.");
            }
        }
        private sealed class SpilledRowEnumerator : IEnumerator<IRowList2>
        {
            private readonly IBinaryReader reader;
            private readonly IValueCodec codec;
            private int remaining;
            private IRowList2 current;
            internal SpilledRowEnumerator(IBinaryReader reader, IValueCodec codec, int count)
            {
                this.reader = reader;
                this.codec = codec;
                remaining = count;
            }
            public IRowList2 Current
            {
                get
                {
                    return current;
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }
            public bool MoveNext()
            {
                // The row budget, not the end of the file, ends enumeration. A count of 3 reads
                // exactly three rows.
                if (remaining <= 0)
                {
                    return false;
                }
                try
                {
                    current = this.codec.ReadNode(reader);
                    remaining--;
                    return true;
                }
                catch (Exception ex)
                {
                    // Decoding failures are wrapped with a spill-specific error; the remaining
                    // count is not decremented for the failed row.
                    throw ExceptionFactory.Wrap(ex, new EvdeFen.Sql.ErrorRecord("Disk spill: failed to read row from segment."));
                }
            }
            public void Reset()
            {
                throw new NotSupportedException("Disk spill: row buffer iterator does not support reset.");
            }
            /// <summary>
            /// Nothing to release here: the shared reader belongs to the buffer and is closed by
            /// ResetBuffer.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
