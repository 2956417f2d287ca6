/*
 * Supplies one sort with its collaborators: the row codec, a spill file store, a null-aware key
 * comparer, a cancellation flag and the spill threshold. ExternalSorter2 uses it as its
 * ISchemaContext. When encryption is requested, a fresh random key is made per session, so its
 * spill files can be read only through this session's store.
 */
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class SortSession : ISchemaContext, IDisposalGuard
    {
        private readonly IValueCodec codec;
        private readonly ISerializationContext fileManager;
        private readonly IComparer<IValueList> comparer;
        private readonly CancellationFlag cancellation;
        private readonly int batchSize;
        public SortSession(IExecutionContext executionContext, string tempDirectory, int batchSize, bool encrypt, CancellationFlag cancellation)
        {
            this.codec = new ObjectSerializer();
            // A null key makes the store write plain files; otherwise 32 random bytes are
            // generated and held only in memory.
            byte[] key = encrypt ? DataTypeConverter.GetRandomBytes(32) : null;
            fileManager = new SpillFileStore(tempDirectory, key);
            comparer = new SortSession.KeyComparer(executionContext);
            this.cancellation = cancellation;
            this.batchSize = batchSize;
        }
        public IValueCodec GetRowAccessor()
        {
            return this.codec;
        }
        public ISerializationContext GetFileManager()
        {
            return fileManager;
        }
        public IComparer<IValueList> GetComparer()
        {
            return comparer;
        }
        public CancellationFlag GetRunCursor()
        {
            return this.cancellation;
        }
        public int GetBatchSizeHint()
        {
            return this.batchSize;
        }
        public bool ObserveRowCount(int rowCount)
        {
            // The spill test: true once the buffered count reaches batchSize. With batchSize 500,
            // counts 1 to 499 return false and 500 returns true; a batch size of zero or less
            // spills on every entry.
            return rowCount >= this.batchSize;
        }
        /// <summary>
        /// Empty: this session keeps no per-batch state that needs resetting after a spill.
        /// </summary>
        public void Restart()
        {
        }
        private sealed class KeyComparer : IComparer<IValueList>
        {
            private readonly IExecutionContext executionContext;
            public KeyComparer(IExecutionContext executionContext)
            {
                this.executionContext = executionContext;
            }
            /// <summary>
            /// Same null ordering as the sorters: nulls first, two nulls equal. A non-null first
            /// value compares itself to the second through CompareWith.
            /// </summary>
            public int Compare(IValueList first, IValueList second)
            {
                if (first == null)
                {
                    return second == null ? 0 : -2147483647;
                }
                return first.CompareWith(second, executionContext);
            }
        }
    }
}
