/*
 * Reads a list of statements as one IRowSet by splitting them into a linked chain of slice cursors
 * and reading the cursors in turn. The constructor fills each cursor until TryAddSource refuses
 * and then links a new one. Only the first cursor decides whether rows are grouped by key.
 * ChainNextSlice passes that decision, and the shared map of kept key values, to the next cursor
 * as reading moves on. A slice runs its statements and buffers its rows when it is started, and
 * its rows are cleared once reading leaves it.
 */
namespace DataProviderSettings
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reads a sliced pushed query one slice at a time. Each SliceCursor holds up to MaxSliceRows
    /// source statements (-1 means no limit), and rows whose key values were already seen in an
    /// earlier slice are skipped.
    /// </summary>
    internal sealed class SlicedResultReader : IRowSet
    {
        /// <summary>
        /// Cached from the first slice on the first GetColumns call. A null from the first slice is
        /// not cached, so later calls ask again.
        /// </summary>
        private ColumnInfo[] columns;

        public SlicedResultReader(RowList<RestrictionBag> sources, ProviderContext connection, IQueryPlanner planner, ColumnBinder parameters, int mode, ISchemaHost host, bool usePlanner)
        {
            this.sliceNumber = 1;
            this.seenKeys = new HashSet<int>();
            // Only the first cursor gets detectKeys set to true.
            SliceCursor slice = new SliceCursor(connection, planner, parameters, mode, host, usePlanner, true);
            this.firstSlice = slice;
            using (ColumnEnumerator<RestrictionBag> enumerator = sources.k())
            {
                while (enumerator.MoveNext())
                {
                    RestrictionBag current = enumerator.get_Current();
                    // When the current cursor is full, a new cursor is linked after it and the
                    // statement goes there. With the default MaxSliceRows of 10, 25 statements
                    // fill cursors of 10, 10 and 5. A first cursor exists even when there are no
                    // statements.
                    if (slice.TryAddSource(current))
                    {
                        continue;
                    }
                    SliceCursor next = new SliceCursor(connection, planner, parameters, mode, host, usePlanner, false);
                    slice = slice.SetNextSlice(next);
                    slice.TryAddSource(current);
                }
            }
        }

        public bool SupportsRewind()
        {
            bool result = false;
            return result;
        }

        public bool MoveNext()
        {
            // currentSlice is null until StartFirstSlice runs, so MoveNext returns false before
            // then. A slice with no further rows hands over to the next one, which loads at once.
            // The loop ends when the chain runs out.
            while (this.currentSlice != null)
            {
                if (this.currentSlice.MoveNextRow())
                {
                    return true;
                }
                if (!this.MoveToNextSlice())
                {
                    return false;
                }
            }
            return false;
        }

        public bool IsColumnNull(int index)
        {
            // Index -1 starts reading at the first slice. Any other index returns false without
            // touching the data.
            return ((index == -1) && this.StartFirstSlice());
        }

        public void CloseSource()
        {
            // Empties seenKeys and the buffered rows of every slice, while the statements and
            // links stay in place.
            this.seenKeys.Clear();
            for (SliceCursor slice = this.firstSlice; slice != null; slice = slice.GetNextSlice())
            {
                slice.ResetRows();
            }
        }

        public ColumnInfo[] GetColumns()
        {
            if (this.columns != null)
            {
                return this.columns;
            }
            this.columns = this.firstSlice.GetColumns();
            return this.columns;
        }

        public object GetValue(int index)
        {
            // Requires StartFirstSlice to have run, because currentSlice is null before it.
            object value = this.currentSlice.GetRowValue(index);
            return value;
        }

        public object GetValueAs(int index, int type)
        {
            object value = this.currentSlice.GetRowValueAt(index, type);
            return value;
        }

        public int GetColumnCount()
        {
            // Zero until GetColumns has cached the columns.
            int count = (this.columns == null) ? 0 : this.columns.Length;
            return count;
        }

        public int GetSourceRowCount()
        {
            int count = 0;
            // The loop assigns rather than adds, so the value returned is the last slice's
            // CountRows.
            for (SliceCursor slice = this.firstSlice; slice != null; slice = slice.GetNextSlice())
            {
                count = slice.CountRows();
            }
            int result = count;
            return result;
        }

        public void SetState(IWriterSink sink)
        {
            // Every slice's ApplySettings body is empty, so this has no effect on reading.
            for (SliceCursor slice = this.firstSlice; slice != null; slice = slice.GetNextSlice())
            {
                slice.ApplySettings(sink);
            }
        }

        public bool StartFirstSlice()
        {
            // AdvanceSlice always returns true. The result is therefore true whenever a first
            // slice exists, and the constructor always creates one.
            this.currentSlice = this.firstSlice;
            return ((this.firstSlice != null) && this.firstSlice.AdvanceSlice(this.seenKeys));
        }

        public bool MoveToNextSlice()
        {
            // The finished slice's rows are dropped before moving, so only one slice's rows are
            // held at a time. ChainNextSlice hands over the grouping state before the next slice
            // loads.
            this.currentSlice.ClearRows();
            this.currentSlice = this.currentSlice.ChainNextSlice();
            return ((this.currentSlice != null) && this.currentSlice.AdvanceSlice(this.seenKeys));
        }

        /// <summary>
        /// Statements per slice; -1 removes the limit. It is read while the constructor builds
        /// slices, so a change affects only readers built afterwards.
        /// </summary>
        public static int MaxSliceRows = 10;
        /// <summary>
        /// When this is true and the planner is not used, each statement runs through
        /// planner.Execute with pushed set to false instead of through ExecuteSlice on the
        /// connection.
        /// </summary>
        public static bool UseUnionAll = false;
        private SliceCursor firstSlice;
        private SliceCursor currentSlice;
        private int sliceNumber;
        private HashSet<int> seenKeys;

        /// <summary>
        /// One link of the chain. It runs its statements on the first AdvanceSlice, buffers the
        /// kept rows as object arrays, and walks them by rowIndex.
        /// </summary>
        private sealed class SliceCursor
        {
            public SliceCursor(ProviderContext connection, IQueryPlanner planner, ColumnBinder parameters, int mode, ISchemaHost host, bool usePlanner, bool detectKeys)
            {
                this.planner = planner;
                this.connection = connection;
                this.parameters = parameters;
                this.mode = mode;
                this.host = host;
                this.usePlanner = usePlanner;
                this.detectKeys = detectKeys;
                this.next = null;
            }

            /// <summary>
            /// Grouping is on only when the result's QM() column count equals the QM() count of one
            /// source table and is above zero. The walk starts at sK(), follows T().h() while ef()
            /// holds, and counts the columns of the first table where ef() is false, as read from
            /// the connection. Example: two QM() result columns against a table with two QM()
            /// columns turn grouping on; against three, it stays off.
            /// </summary>
            private void DetectKeyGrouping(RestrictionBag statement)
            {
                if (this.detectKeys)
                {
                    int keyCount = 0;
                    for (int i = 0; i < this.columns.Length; i++)
                    {
                        if (this.columns[i].QM())
                        {
                            keyCount++;
                        }
                    }
                    if (keyCount > 0)
                    {
                        int sourceKeyCount = 0;
                        for (ClientInfo table = statement.sK(); table != null; table = table.ef() ? table.T().h() : null)
                        {
                            if (!table.ef())
                            {
                                foreach (ColumnInfo column in this.connection.GetColumns(table.f(), table.R(), table.v()))
                                {
                                    if (column.QM())
                                    {
                                        sourceKeyCount++;
                                    }
                                }
                            }
                        }
                        this.groupByKey = keyCount == sourceKeyCount;
                    }
                    else
                    {
                        this.groupByKey = false;
                    }
                    // Cleared so that the check runs only once for this cursor.
                    this.detectKeys = false;
                }
            }

            private void LoadRows(HashSet<int> seenKeys)
            {
                // Loads only when nothing is buffered and an earlier load did not come back empty,
                // so a slice whose load kept nothing is not run again.
                if ((this.rows.sB() <= 0) && !this.loadedEmpty)
                {
                    int sliceIndex = 0;
                    using (ColumnEnumerator<RestrictionBag> enumerator = this.sources.k())
                    {
                        while (enumerator.MoveNext())
                        {
                            RestrictionBag current = enumerator.get_Current();
                            IDocumentContext document = this.planner.WrapQuery(this.host.lr().Bm(), new ParsedStatement((CommandBase)current));
                            // The planner runs the statement when usePlanner is set, and
                            // planner.Execute runs it when UseUnionAll is set. Otherwise
                            // ExecuteSlice runs it on the connection; sliceIndex counts only the
                            // statements that take this route.
                            IRowSet reader = this.usePlanner ? this.planner.ExecuteQuery(document, this.parameters, this.mode) : (SlicedResultReader.UseUnionAll ? this.planner.Execute(document, this.parameters, this.mode, false, this.host.lt(), null) : this.ExecuteSlice(document, sliceIndex++));
                            try
                            {
                                // The first statement's reader supplies the slice's columns, and
                                // key grouping is checked against that statement.
                                if (this.columns == null)
                                {
                                    this.columns = reader.GetColumns();
                                    this.DetectKeyGrouping(current);
                                    if (ExecModel.TracingEnabled)
                                    {
                                        if (this.groupByKey)
                                        {
                                            StringBuffer keyNames = new StringBuffer();
                                            for (int index = 0; index < this.columns.Length; index++)
                                            {
                                                if (this.columns[index].QM())
                                                {
                                                    if (keyNames.L() > 0)
                                                    {
                                                        keyNames.PC("|");
                                                    }
                                                    keyNames.PC(this.columns[index].X());
                                                }
                                            }
                                            Console.Out.WriteLine("*** Sliced resultset will be grouped by key value: " + keyNames + " ***");
                                        }
                                        else
                                        {
                                            Console.Out.WriteLine("*** Sliced resultset will be fully united [unknown key value to group by] ***");
                                        }
                                    }
                                }
                                while (reader.MoveNext())
                                {
                                    object[] values = new object[this.columns.Length];
                                    // Key hash is built as 31*h + hash(value) over the key
                                    // columns, starting from 1. For one key value whose hash is 5,
                                    // h = 31*1 + 5 = 36. A row with no key columns keeps h = 1 and
                                    // is always kept. Different keys that produce the same hash
                                    // are told apart by comparing their key values.
                                    int keyHash = 1;
                                    List<object> keyValues = new List<object>();
                                    for (int i = 0; i < this.columns.Length; i++)
                                    {
                                        object value = reader.GetValue(i);
                                        values[i] = value;
                                        if (this.groupByKey && this.columns[i].QM())
                                        {
                                            keyHash = (31 * keyHash) + ((value == null) ? 0 : value.GetHashCode());
                                            keyValues.Add(value);
                                        }
                                    }
                                    if (keyHash == 1)
                                    {
                                        this.rows.Add(values);
                                        continue;
                                    }
                                    // seenKeys is shared across the whole reader, and
                                    // seenKeyValues is shared once ChainNextSlice has copied it. A
                                    // hash seen for the first time gets an empty list.
                                    if (!seenKeys.Contains(keyHash))
                                    {
                                        seenKeys.Add(keyHash);
                                        this.seenKeyValues[keyHash] = new List<object[]>();
                                    }
                                    object[] key = keyValues.ToArray();
                                    // A row whose key values were already kept, in this or an
                                    // earlier slice, is dropped, so the first row for each key
                                    // wins. Example: rows (1,'a') and (1,'b') keyed on the first
                                    // column keep only (1,'a').
                                    if (!this.HasSeenKey(keyHash, key))
                                    {
                                        this.rows.Add(values);
                                        this.seenKeyValues[keyHash].Add(key);
                                    }
                                }
                            }
                            finally
                            {
                                reader.CloseSource();
                            }
                        }
                    }
                    this.loadedEmpty = this.rows.sB() == 0;
                }
            }

            /// <summary>
            /// Compares the key element by element with object.Equals against each key array stored
            /// under the hash, and two nulls count as equal. An unknown hash means the key has not
            /// been seen.
            /// </summary>
            private bool HasSeenKey(int keyHash, object[] key)
            {
                List<object[]> seen;
                if (!this.seenKeyValues.TryGetValue(keyHash, out seen))
                {
                    return false;
                }
                foreach (object[] other in seen)
                {
                    bool same = other.Length == key.Length;
                    for (int i = 0; same && (i < key.Length); i++)
                    {
                        same = object.Equals(key[i], other[i]);
                    }
                    if (same)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Runs on the stored connection with the slice's parameters and mode; index appears
            /// only in the trace message.
            /// </summary>
            private IRowSet ExecuteSlice(IDocumentContext document, int index)
            {
                if (ExecModel.TracingEnabled)
                {
                    ExecModel.TraceMessage("*** Pushed query slice (" + index + ") *** " + document.GetQuery().L().n());
                }
                return this.connection.ExecuteQuery(document, this.parameters, this.mode);
            }

            public void ClearRows()
            {
                this.rows.Clear();
            }

            public SliceCursor SetNextSlice(SliceCursor slice)
            {
                this.next = slice;
                return this.next;
            }

            public SliceCursor GetNextSlice()
            {
                SliceCursor result = this.next;
                return result;
            }

            public bool TryAddSource(RestrictionBag source)
            {
                // -1 disables the limit. Otherwise, a cursor that already holds MaxSliceRows
                // statements refuses more.
                if ((SlicedResultReader.MaxSliceRows != -1) && (this.sources.sB() >= SlicedResultReader.MaxSliceRows))
                {
                    return false;
                }
                this.sources.Add(source);
                return true;
            }

            public bool AdvanceSlice(HashSet<int> seenKeys)
            {
                this.LoadRows(seenKeys);
                // rowIndex -1 puts the cursor before the first row, so the first MoveNextRow lands
                // on row 0. True is returned even when no row was loaded.
                this.rowIndex = -1;
                bool result = true;
                return result;
            }

            public bool MoveNextRow()
            {
                int index = this.rowIndex + 1;
                if (index < this.rows.sB())
                {
                    this.rowIndex++;
                    return true;
                }
                return false;
            }

            public void ResetRows()
            {
                this.ClearRows();
            }

            public ColumnInfo[] GetColumns()
            {
                ColumnInfo[] result = this.columns;
                return result;
            }

            public void ApplySettings(IWriterSink sink)
            {
            }

            public object GetRowValue(int index)
            {
                // Valid only after MoveNextRow has returned true. Once rowIndex is past the end,
                // this returns null.
                if (this.rowIndex < this.rows.sB())
                {
                    return this.rows.Nx(this.rowIndex)[index];
                }
                return null;
            }

            public object GetRowValueAt(int index, int type)
            {
                // type is ignored, so values come back as they were stored.
                object value = this.GetRowValue(index);
                return value;
            }

            public int CountRows()
            {
                int count = this.rows.sB();
                return count;
            }

            /// <summary>
            /// Copies groupByKey and hands over the same seenKeyValues dictionary, so the next
            /// slice filters against keys from earlier slices instead of detecting keys itself.
            /// </summary>
            public SliceCursor ChainNextSlice()
            {
                if (this.next != null)
                {
                    this.next.groupByKey = this.groupByKey;
                    this.next.seenKeyValues = this.seenKeyValues;
                }
                return this.next;
            }

            private IQueryPlanner planner;
            private ProviderContext connection;
            private ColumnBinder parameters;
            private int mode;
            private ISchemaHost host;
            private ColumnInfo[] columns;
            private SliceCursor next;
            private bool usePlanner;
            private RowList<RestrictionBag> sources = new RowList<RestrictionBag>();
            private RowList<object[]> rows = new RowList<object[]>();
            /// <summary>
            /// Set after a load that kept no rows, which stops LoadRows from running this slice's
            /// statements again.
            /// </summary>
            private bool loadedEmpty = false;
            private bool groupByKey = false;
            private bool detectKeys = false;
            private int rowIndex = -1;
            /// <summary>
            /// Maps a key hash to the key value arrays already kept under it. ChainNextSlice
            /// replaces it with the previous slice's dictionary.
            /// </summary>
            private Dictionary<int, List<object[]>> seenKeyValues = new Dictionary<int, List<object[]>>();
        }
    }
}
