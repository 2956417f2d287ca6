/*
 * Sorts key/row pairs that may not fit in memory. AddEntry appends to two parallel lists until the
 * session says the batch is full; SpillRun then sorts the batch in place through the IntroSorter
 * Compare/Swap overrides and writes it as one run file. MergeRuns merges all run files eagerly
 * into a SortResult, while OpenRows returns a lazy MergedRowStream over them. Initialize must come
 * first and Release last; Release closes any open stream and deletes every spill file.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal sealed class ExternalSorter2 : IntroSorter, ITreeNode
    {
        private ISchemaContext context;
        /// <summary>
        /// Parallel to rows: index i of keys is the sort key of row i, and Swap keeps the two lists
        /// aligned.
        /// </summary>
        private ValueList<IValueList> keys;
        private ValueList<IRowList2> rows;
        /// <summary>
        /// Writers of finished runs, each holding sorted entries behind a count header. They are
        /// reopened for reading at merge time.
        /// </summary>
        private ValueList<IBinaryWriter> runFiles;
        /// <summary>
        /// Kept so that Release can close the readers of the last lazy stream handed out.
        /// </summary>
        private MergedRowStream openStream;
        public void Initialize(ISchemaContext schemaContext)
        {
            context = schemaContext;
            this.keys = new ValueList<IValueList>();
            rows = new ValueList<IRowList2>();
            this.runFiles = new ValueList<IBinaryWriter>();
            this.openStream = null;
        }
        public void AddEntry(IValueList key, IRowList2 row)
        {
            // Checks for cancellation before each entry, so a cancelled sort stops while input is
            // still being fed in.
            context.GetRunCursor().ThrowIfCancelled();
            this.keys.Add(key);
            rows.Add(row);
            // With SortSession, this is true once the buffered count reaches the batch size. A
            // batch size of 1000 spills on the 1000th entry and leaves the lists empty.
            if (context.ObserveRowCount(this.keys.Count))
            {
                SpillRun();
            }
        }
        public ICollection<IRowList2> OpenRows(int limit)
        {
            // Writes the last partial batch so that every entry lives in a run file before
            // merging; an empty batch is not written.
            if (this.keys.Count > 0)
            {
                SpillRun();
            }
            this.openStream = CreateRowStream(limit);
            return this.openStream;
        }
        public SortResult MergeRuns(int limit)
        {
            // Null lists mean the sorter was released or never initialized, so the result is empty
            // instead of failing.
            if (this.keys == null)
            {
                return new SortResult(new ValueList<IValueList>(), new ValueList<IRowList2>());
            }
            if (this.keys.Count > 0)
            {
                SpillRun();
            }
            ValueList<IValueList> mergedKeys = new ValueList<IValueList>();
            ValueList<IRowList2> mergedRows = new ValueList<IRowList2>();
            int runCount = this.runFiles.Count;
            ValueList<IBinaryReader> readers = new ValueList<IBinaryReader>();
            int[] counts = new int[runCount];
            ISerializationContext files = context.GetFileManager();
            for (int index = 0; index < runCount; index++)
            {
                IBinaryReader reader = files.OpenReader(this.runFiles.GetAt(index));
                readers.Add(reader);
                // Each run starts with its entry count, which is read here so the merge knows
                // where each run ends.
                counts[index] = reader.ReadInt32();
            }
            // The limit is passed to the merge iterator, which bounds how many merged entries are
            // produced.
            MergeIterator iterator = new MergeIterator(readers, counts, context, limit);
            try
            {
                while (iterator.MoveNext())
                {
                    mergedRows.Add(iterator.Current);
                    mergedKeys.Add(iterator.GetCurrentKey());
                }
            }
            finally
            {
                // Readers are closed even if the merge throws; the run files remain until Release.
                for (int index = 0; index < readers.Count; index++)
                {
                    readers.GetAt(index).Close();
                }
            }
            return new SortResult(mergedKeys, mergedRows);
        }
        public void Release()
        {
            if (this.openStream != null)
            {
                this.openStream.CloseReaders();
                this.openStream = null;
            }
            if (context != null)
            {
                // Deletes all files this session's file manager created, including run files still
                // referenced by runFiles.
                context.GetFileManager().DisposeAll();
                context = null;
            }
            this.keys = null;
            rows = null;
            this.runFiles = null;
        }
        protected override int Compare(int first, int second)
        {
            IValueList left = this.keys.GetAt(first);
            IValueList right = this.keys.GetAt(second);
            if (left == null)
            {
                // A null left key sorts before any non-null key, and two nulls are equal. A
                // non-null left key with a null right key goes to the comparer.
                return right == null ? 0 : -2147483647;
            }
            return context.GetComparer().Compare(left, right);
        }
        protected override void Swap(int first, int second)
        {
            IValueList key = this.keys.GetAt(first);
            this.keys.SetAt(first, this.keys.GetAt(second));
            this.keys.SetAt(second, key);
            IRowList2 row = rows.GetAt(first);
            rows.SetAt(first, rows.GetAt(second));
            rows.SetAt(second, row);
        }
        private void SpillRun()
        {
            // Sorts the whole buffered batch in place; every run file is therefore internally
            // ordered, which the merge relies on.
            this.Sort(this.keys.Count);
            ISerializationContext files = context.GetFileManager();
            IValueCodec codec = context.GetRowAccessor();
            IBinaryWriter writer = files.CreateFile();
            int count = this.keys.Count;
            // Header count first, then for each entry its key contents followed by its row, in
            // sorted order.
            writer.WriteInt32(count);
            for (int index = 0; index < count; index++)
            {
                codec.WriteContents(writer, this.keys.GetAt(index));
                codec.WriteNode(writer, rows.GetAt(index));
            }
            writer.Flush();
            this.runFiles.Add(writer);
            this.keys.Clear();
            rows.Clear();
            // Tells the session a new batch begins; SortSession does nothing here.
            context.Restart();
        }
        private MergedRowStream CreateRowStream(int limit)
        {
            int runCount = this.runFiles.Count;
            ValueList<IBinaryReader> readers = new ValueList<IBinaryReader>();
            int[] counts = new int[runCount];
            ISerializationContext files = context.GetFileManager();
            for (int index = 0; index < runCount; index++)
            {
                IBinaryReader reader = files.OpenReader(this.runFiles.GetAt(index));
                readers.Add(reader);
                counts[index] = reader.ReadInt32();
            }
            return new MergedRowStream(readers, counts, context, limit);
        }
    }
}
