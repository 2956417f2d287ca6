/*
 * Exposes the merged output of sorted run files as a read-only collection that can only be
 * enumerated. Each GetEnumerator builds a MergeIterator over the shared readers, per-run counts,
 * session context and limit. Count and every mutating or random-access member throw. CloseReaders
 * closes the underlying readers once the caller is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal sealed class MergedRowStream : ICollection<IRowList2>, IEnumerable<IRowList2>, IEnumerable
    {
        private readonly ValueList<IBinaryReader> readers;
        /// <summary>
        /// Entry count of each run, in the same order as readers; these are the header values
        /// ExternalSorter2 read.
        /// </summary>
        private readonly int[] counts;
        private readonly ISchemaContext context;
        private readonly int limit;
        internal MergedRowStream(ValueList<IBinaryReader> readers, int[] counts, ISchemaContext context, int limit)
        {
            this.readers = readers;
            this.counts = counts;
            this.context = context;
            this.limit = limit;
        }
        public IEnumerator<IRowList2> GetEnumerator()
        {
            // Every enumerator is built over the same reader objects rather than fresh ones.
            return new MergeIterator(readers, counts, context, this.limit);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public int Count
        {
            get
            {
                // The merged size is not known without reading the runs, so Count throws.
                throw new NotSupportedException("External sort: streaming result does not support Count.");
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
            throw new NotSupportedException("External sort: streaming result is read-only.");
        }
        void ICollection<IRowList2>.Clear()
        {
            throw new NotSupportedException("External sort: streaming result is read-only.");
        }
        public bool Contains(IRowList2 row)
        {
            throw new NotSupportedException("External sort: streaming result does not support random access.");
        }
        public void CopyTo(IRowList2[] array, int arrayIndex)
        {
            throw new NotSupportedException("External sort: streaming result does not support random access.");
        }
        public bool Remove(IRowList2 row)
        {
            throw new NotSupportedException("External sort: streaming result is read-only.");
        }
        internal void CloseReaders()
        {
            for (int index = 0; index < readers.Count; index++)
            {
                readers.GetAt(index).Close();
            }
            // The list is cleared after closing, so a later CloseReaders call finds nothing to
            // close.
            readers.Clear();
        }
    }
}
