/*
 * Buffers IRowVisitor rows and can turn their key values into an IN filter. Over a non-empty
 * OrderedTable, rows go into a KeyIndex that groups them by the values of the table's sort keys.
 * RewindTo and MoveNextRow then walk only the group whose keys equal those computed from a probe
 * row. Without such a table, rows sit in the inherited list and are read back in insertion order.
 * TryAdd reports whether the page limit still has room. ResolveColumnName renders the grouped key
 * values through a CaseFormatter.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// The base list stores rows only when there is no index; with an index, rows live in the
    /// KeyIndex groups and the inherited list stays empty.
    /// </summary>
    internal class CachedRowList : TypedList<IRowVisitor>
    {
        public CachedRowList(OrderedTable table, ColumnMetadata[] keyColumns, ColumnMetadata[] valueColumns)
        {
            // A null or empty table leaves index null, so the object acts as a plain list for its
            // whole lifetime.
            bool flag = table != null && table.GetCount() > 0;
            if (flag)
            {
                this.index = new CachedRowList.KeyIndex(table, keyColumns, valueColumns);
            }
        }

        /// <summary>
        /// Returns null when there is no index. Otherwise it returns
        /// KeyIndex.BuildFilterExpression's text, which is itself null when the ordinal falls
        /// inside the group count.
        /// </summary>
        public string ResolveColumnName(int ordinal, string functionName, AdapterOptions options)
        {
            string result = (this.index != null) ? ((CachedRowList.KeyIndex)this.index).BuildFilterExpression(new CaseFormatter(ordinal, functionName, options)) : null;
            return result;
        }

        /// <summary>
        /// With an index, Seek picks the group whose key values equal the boundary values computed
        /// from key, and MoveNextRow then walks that group. Without one, key is ignored and reading
        /// restarts at the first stored row; only that path reads position.
        /// </summary>
        public void RewindTo(IRowVisitor key)
        {
            bool flag = this.index != null;
            if (flag)
            {
                this.index.Seek(key);
            }
            this.position = 0;
        }

        /// <summary>
        /// Returns null at the end in either mode. In list mode position is the index of the next
        /// row: with 2 rows, calls return rows 0 and 1, then 2 + 1 = 3 &gt; 2 gives null.
        /// </summary>
        public IRowVisitor MoveNextRow()
        {
            bool flag = this.index != null;
            IRowVisitor result;
            if (flag)
            {
                // Null when the last Seek found no group or none was ever selected.
                result = this.index.GetCurrentRow();
            }
            else
            {
                bool flag2 = this.position + 1 <= this.CountItems();
                if (flag2)
                {
                    int num;
                    this.position = (num = this.position) + 1;
                    result = this.GetAt(num);
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// A null key is refused with false. Any other row is stored, and the result says whether
        /// the total row count is still below pageLimit. With the default limit of 1, the first add
        /// already returns false.
        /// </summary>
        public bool TryAdd(IRowVisitor key)
        {
            bool flag = key == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = this.index != null;
                if (flag2)
                {
                    this.index.AddToIndex(key);
                    // GetEntryCount counts rows across all groups, not distinct keys, so rows with
                    // duplicate keys count toward the limit.
                    result = (this.index.GetEntryCount() < this.pageLimit);
                }
                else
                {
                    this.Add(key);
                    result = (this.CountItems() < this.pageLimit);
                }
            }
            return result;
        }

        /// <summary>
        /// Zero or negative values are ignored and keep the previous limit.
        /// </summary>
        public void SetPageLimit(int maxCount)
        {
            bool flag = maxCount > 0;
            if (flag)
            {
                this.pageLimit = maxCount;
            }
        }

        /// <summary>
        /// In index mode this is the number of rows added, which can exceed the number of groups.
        /// </summary>
        public int GetCount()
        {
            return (this.index != null) ? this.index.GetEntryCount() : this.CountItems();
        }

        /// <summary>
        /// Empties the index before the base list; the KeyIndex object itself is kept and reused.
        /// </summary>
        public override void Clear()
        {
            bool flag = this.index != null;
            if (flag)
            {
                this.index.ClearIndex();
            }
            base.Clear();
        }

        private int position = 0;

        private int pageLimit = 1;

        private IRowIndex index = null;

        /// <summary>
        /// A group: the inherited ExpressionList2 holds the key values added through AddValue, and
        /// rows keeps every row sharing them. Key values drive hashing and SameKeys, while rows are
        /// read with ResetIndex followed by NextRow.
        /// </summary>
        private sealed class RowCursor : ExpressionList2, IRowGroup
        {
            public RowCursor(int capacity) : base(capacity)
            {
            }

            /// <summary>
            /// Starts before the first row because NextRow increments before reading.
            /// </summary>
            public void ResetIndex()
            {
                this.current = -1;
            }

            /// <summary>
            /// After ResetIndex on a group of 2 rows, calls return rows 0 and 1, then null on every
            /// later call.
            /// </summary>
            public IRowVisitor NextRow()
            {
                this.current++;
                IRowVisitor result;
                bool flag = this.current >= this.rows.CountItems();
                if (!flag)
                {
                    result = this.rows.GetAt(this.current);
                }
                else
                {
                    result = null;
                }
                return result;
            }

            public void AddRow(IRowVisitor row)
            {
                this.rows.Add(row);
            }

            public void AddValue(IValue value)
            {
                this.AddFlattened(value);
            }

            /// <summary>
            /// Uses the base class hash; AddToIndex and Seek take it as the first slot to probe.
            /// </summary>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            private TypedList<IRowVisitor> rows = new TypedList<IRowVisitor>();

            private int current;
        }

        /// <summary>
        /// Maps the hash of a row's key values to its group of rows. A hash taken by other key values
        /// is probed forward until the key values match, so only rows with equal keys share a group.
        /// </summary>
        private sealed class KeyIndex : SynchronizedTable<int, IRowGroup>, IRowIndex
        {
            /// <summary>
            /// Copies the table's keys in SortedDictionary order, so sortKeys positions line up
            /// with the type arrays and the values in every group. table must be set before
            /// InitializeTypeMaps, which reads its comparer source.
            /// </summary>
            public KeyIndex(OrderedTable table, ColumnMetadata[] keyColumns, ColumnMetadata[] valueColumns)
            {
                TypedList<SortKey> keys = new TypedList<SortKey>();
                using (SortedDictionary<SortKey, Disjunction>.KeyCollection.Enumerator enumerator = table.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SortKey item = enumerator.Current;
                        keys.Add(item);
                    }
                }
                this.sortKeys = keys;
                this.table = table;
                this.InitializeTypeMaps(keyColumns, valueColumns);
            }

            /// <summary>
            /// Both groups are built while boundaryTypes is still null, so these evaluations skip
            /// conversion and yield each side's natural value types. The assertion requires one
            /// boundary value per key. Afterwards every BuildKeyGroup and BuildBoundaryGroup call
            /// converts through the arrays filled here.
            /// </summary>
            private void InitializeTypeMaps(ColumnMetadata[] keyColumns, ColumnMetadata[] valueColumns)
            {
                IRowVisitor left = this.CreateDefaultRow(valueColumns);
                IRowVisitor right = this.CreateDefaultRow(keyColumns);
                IRowGroup boundaryGroup = this.BuildBoundaryGroup(left);
                IRowGroup keyGroup = this.BuildKeyGroup(right);
                bool flag = boundaryGroup.Count == keyGroup.Count;
                AssertHelper.Assert(flag);
                int count = boundaryGroup.Count;
                this.boundaryTypes = new int[count];
                this.boundaryFormats = new int[count];
                this.keyTypes = new int[count];
                this.keyFormats = new int[count];
                for (int i = 0; i < count; i++)
                {
                    IValue value = boundaryGroup.GetAt(i);
                    // The maps are crossed: keyTypes comes from the boundary values and
                    // boundaryTypes from the key values. Both sides are later converted to
                    // boundaryTypes (the key types), so hashes of equal keys match.
                    this.keyTypes[i] = value.GetTypeCode();
                    this.keyFormats[i] = value.GetFormatCode();
                    IValue value2 = keyGroup.GetAt(i);
                    this.boundaryTypes[i] = value2.GetTypeCode();
                    this.boundaryFormats[i] = value2.GetFormatCode();
                }
            }

            /// <summary>
            /// One default value per column, derived from the column's precision, used only to
            /// learn which value types each side produces.
            /// </summary>
            private IRowVisitor CreateDefaultRow(ColumnMetadata[] columns)
            {
                IRowVisitor row = new ExpressionList2(0);
                foreach (ColumnMetadata column in columns)
                {
                    IValue item = ValueBase.DefaultValueFor(column.GetPrecision(), this.table.GetComparerSource());
                    row.AddFlattened(item);
                }
                return row;
            }

            /// <summary>
            /// For each sort key only the first atom of the first conjunction is used, since the
            /// two breaks end both inner loops after one item. That atom's record is evaluated
            /// against row. num advances only when a value is added.
            /// </summary>
            private IRowGroup BuildBoundaryGroup(IRowVisitor row)
            {
                CachedRowList.RowCursor cursor = new CachedRowList.RowCursor(0);
                int num = 0;
                using (Cursor2<SortKey> enumerator = this.sortKeys.CreateEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SortKey sortKey = enumerator.Current;
                        Disjunction disjunction = this.table.GetValue(sortKey);
                        using (Cursor2<Conjunction> enumerator2 = ((TypedList<Conjunction>)disjunction).CreateEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                Conjunction conjunction = enumerator2.Current;
                                using (Cursor2<Atom> enumerator3 = conjunction.CreateEnumerator())
                                {
                                    while (enumerator3.MoveNext())
                                    {
                                        Atom atom = enumerator3.Current;
                                        Record record = atom.GetScope().GetRecord();
                                        // The record must be constant or refer to a column with a
                                        // non-negative index.
                                        AssertHelper.Assert(record != null && (record.IsConstant() || record.GetIndex() >= 0), "Incorrect boundaries");
                                        IValue value = record.Evaluate(row);
                                        bool flag = this.boundaryTypes != null;
                                        if (flag)
                                        {
                                            value = ValueBase.ConvertValue(value, this.boundaryTypes[num], this.boundaryFormats[num], this.table.GetComparerSource());
                                            num++;
                                        }
                                        cursor.AddValue(value);
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                return cursor;
            }

            /// <summary>
            /// Evaluates each sort key's own record against row, one value per key in sortKeys
            /// order. Once the type maps exist, each value is converted to the matching
            /// boundaryTypes entry.
            /// </summary>
            private IRowGroup BuildKeyGroup(IRowVisitor row)
            {
                CachedRowList.RowCursor cursor = new CachedRowList.RowCursor(0);
                int num = 0;
                using (Cursor2<SortKey> enumerator = this.sortKeys.CreateEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SortKey sortKey = enumerator.Current;
                        Record record = sortKey.GetRecord();
                        AssertHelper.Assert(record != null && record.GetIndex() >= 0, "Incorrect keys");
                        IValue value = sortKey.GetRecord().Evaluate(row);
                        bool flag = this.boundaryTypes != null;
                        if (flag)
                        {
                            value = ValueBase.ConvertValue(value, this.boundaryTypes[num], this.boundaryFormats[num], this.table.GetComparerSource());
                            num++;
                        }
                        cursor.AddValue(value);
                    }
                }
                return cursor;
            }

            public void AddToIndex(IRowVisitor row)
            {
                IRowGroup group = this.BuildKeyGroup(row);
                // The group's hash code is the start of the lookup, probed forward until the key
                // values match. Rows with equal key values must therefore hash alike, which
                // depends on the type conversion done in BuildKeyGroup.
                int hashCode = group.GetHashCode();
                while (this.ContainsKey(hashCode) && !SameKeys(base.GetItem(hashCode), group)) hashCode++;
                // A free slot means a new key combination, so the new group is stored there.
                // Otherwise the slot holds a group with equal keys, which receives the row, and
                // the freshly built group is dropped.
                bool flag = !this.ContainsKey(hashCode);
                if (flag)
                {
                    base.Swap(hashCode, group);
                }
                else
                {
                    group = base.GetItem(hashCode);
                }
                group.AddRow(row);
                // Counts rows, so 3 rows with the same key give one group and an entryCount of 3.
                this.entryCount++;
            }

            /// <summary>
            /// Computes boundary values from the probe row and finds the group with equal key
            /// values, using the same probing as AddToIndex. A miss sets currentGroup to null. With
            /// no entries, the method leaves currentGroup unchanged.
            /// </summary>
            public void Seek(IRowVisitor row)
            {
                bool flag = this.GetEntryCount() != 0;
                if (flag)
                {
                    IRowGroup group = this.BuildBoundaryGroup(row);
                    int hashCode = group.GetHashCode();
                    while (this.ContainsKey(hashCode) && !SameKeys(base.GetItem(hashCode), group)) hashCode++;
                    bool flag2 = this.ContainsKey(hashCode);
                    if (flag2)
                    {
                        this.currentGroup = base.GetItem(hashCode);
                        // Restarts the group so the next GetCurrentRow returns its first row.
                        this.currentGroup.ResetIndex();
                    }
                    else
                    {
                        this.currentGroup = null;
                    }
                }
            }

            /// <summary>
            /// Groups match only with the same count and pairwise object.Equals on the underlying
            /// values. Boxed values of different types, such as an int 1 and a long 1, are not
            /// equal, so both sides must first be converted to the same types.
            /// </summary>
            private static bool SameKeys(IRowGroup a, IRowGroup b)
            {
                if (a.Count != b.Count) return false;
                for (int i = 0; i < a.Count; i++)
                {
                    if (!object.Equals(a.GetAt(i).GetValue(), b.GetAt(i).GetValue())) return false;
                }

                return true;
            }

            public IRowVisitor GetCurrentRow()
            {
                bool flag = this.currentGroup == null;
                IRowVisitor result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    result = this.currentGroup.NextRow();
                }
                return result;
            }

            /// <summary>
            /// Clears each group before dropping all groups, then resets the row count and current
            /// group so GetCurrentRow returns null.
            /// </summary>
            public void ClearIndex()
            {
                System.Collections.IEnumerator enumerator = this.Values.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IRowGroup group = (IRowGroup)enumerator.Current;
                        group.Clear();
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    bool flag = disposable != null;
                    if (flag)
                    {
                        disposable.Dispose();
                    }
                }
                this.Clear();
                this.entryCount = 0;
                this.currentGroup = null;
            }

            public int GetEntryCount()
            {
                return this.entryCount;
            }

            /// <summary>
            /// Produces "(keys IN (row, row, ...))" with one row of literals per group. It returns
            /// null when the ordinal is non-negative and below GetCount, which here counts groups,
            /// not entryCount. So ordinal -1 always builds the text, and ordinal 2 with 5 groups
            /// returns null.
            /// </summary>
            public string BuildFilterExpression(CaseFormatter formatter)
            {
                bool flag = formatter.GetOrdinal() >= 0 && this.GetCount() > formatter.GetOrdinal();
                string result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    TypedList<ExpressionBase> columns = new TypedList<ExpressionBase>();
                    // Slots for constant boundaries are -1, so the later "< 0" checks skip them.
                    int[] array = new int[this.sortKeys.CountItems()];
                    int num = 0;
                    using (Cursor2<SortKey> enumerator = this.sortKeys.CreateEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            SortKey sortKey = enumerator.Current;
                            Disjunction disjunction = this.table.GetValue(sortKey);
                            array[num] = -1;
                            using (Cursor2<Conjunction> enumerator2 = ((TypedList<Conjunction>)disjunction).CreateEnumerator())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    Conjunction conjunction = enumerator2.Current;
                                    using (Cursor2<Atom> enumerator3 = conjunction.CreateEnumerator())
                                    {
                                        while (enumerator3.MoveNext())
                                        {
                                            Atom atom = enumerator3.Current;
                                            Record record = atom.GetScope().GetRecord();
                                            AssertHelper.Assert(record != null && (record.IsConstant() || record.GetIndex() >= 0), "Incorrect boundaries");
                                            bool flag2 = record.IsConstant();
                                            if (!flag2)
                                            {
                                                columns.Add(record.ToExpression());
                                                // The slot is filled at the sort-key position, while
                                                // the column list gains entries only for
                                                // non-constant keys.
                                                array[num] = this.keyTypes[num];
                                            }
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            // num advances once per sort key, constant or not, so array stays
                            // aligned with sort-key positions.
                            num++;
                        }
                    }
                    // array2 holds only the non-constant key columns, in sort-key order.
                    ExpressionBase[] array2 = columns.ToTypedArray(typeof(ExpressionBase));
                    TypedList<TypedList<ExpressionBase>> rows = new TypedList<TypedList<ExpressionBase>>();
                    System.Collections.IEnumerator enumerator4 = this.Values.GetEnumerator();
                    try
                    {
                        while (enumerator4.MoveNext())
                        {
                            IRowGroup group = (IRowGroup)enumerator4.Current;
                            TypedList<ExpressionBase> row = new TypedList<ExpressionBase>();
                            // With keys (a, constant, b), array is [ta, -1, tb]. A group with
                            // values (1, 7, 2) then yields two literals, '1' and '2', matching the
                            // two columns in array2.
                            for (int i = 0; i < group.CountItems(); i++)
                            {
                                bool flag3 = array[i] < 0;
                                if (!flag3)
                                {
                                    IValue value = group.GetAt(i);
                                    bool flag4 = this.keyTypes != null;
                                    if (flag4)
                                    {
                                        // Converts to keyTypes before formatting with the basic
                                        // formatter, so each literal holds the text of the value
                                        // in that type.
                                        value = ValueBase.ConvertValue(value, this.keyTypes[i], this.keyFormats[i], this.table.GetComparerSource());
                                    }
                                    string text = this.table.GetComparerSource().GetValueFormatter(false).FormatValue(value.GetValue());
                                    ExpressionBase literal = new ColumnRef(new ColumnMeta(ValueKind.String, text));
                                    // Only String-kind slots get the case function, matching the
                                    // column wrapping done below.
                                    ExpressionBase item = formatter.HasMatcher() && array[i] == ValueBase.DataTypeKind.String.GetCode() ? formatter.ApplyCase(literal) : literal;
                                    row.Add(item);
                                }
                            }
                            rows.Add(row);
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator4 as IDisposable;
                        bool flag5 = disposable != null;
                        if (flag5)
                        {
                            disposable.Dispose();
                        }
                    }
                    ExpressionList[] array3 = new ExpressionList[rows.CountItems()];
                    for (int j = 0; j < rows.CountItems(); j++)
                    {
                        TypedList<ExpressionBase> row = rows.GetAt(j);
                        ExpressionBase[] array4 = row.ToTypedArray(typeof(ExpressionBase));
                        array3[j] = new ExpressionList(array4);
                    }
                    bool flag6 = formatter.HasMatcher();
                    if (flag6)
                    {
                        // Each String-kind key column is wrapped in the case function by name, so
                        // both sides of the IN comparison use the same case.
                        ColumnList<ExpressionBase> arguments = new ColumnList<ExpressionBase>();
                        // column indexes array2, which skips constant slots, while k walks every
                        // sort-key slot.
                        int column = 0;
                        for (int k = 0; k < array.Length; k++)
                        {
                            bool flag7 = array[k] < 0;
                            if (!flag7)
                            {
                                if (array[k] == ValueBase.DataTypeKind.String.GetCode())
                                {
                                    arguments.Clear();
                                    arguments.Add(array2[column]);
                                    RoutineReference routine = new RoutineReference(formatter.GetMatcherName(), arguments);
                                    array2[column] = routine;
                                }
                                column++;
                            }
                        }
                    }
                    ExpressionList values = new ExpressionList(array3);
                    ExpressionList keys = new ExpressionList(array2);
                    LeafExpression comparison = new LeafExpression((ExpressionBase)keys, AtomKind.In, (ExpressionBase)values);
                    result = "(" + FormulaPrinter.GetInstance().Print(comparison) + ")";
                }
                return result;
            }

            /// <summary>
            /// Fixed key order that every per-position array and every group's values follow.
            /// </summary>
            private TypedList<SortKey> sortKeys;

            private OrderedTable table;

            private IRowGroup currentGroup;

            /// <summary>
            /// Per key position, the types and formats both sides are converted to before hashing;
            /// filled from the key-side default values.
            /// </summary>
            private int[] boundaryTypes;

            private int[] boundaryFormats;

            /// <summary>
            /// Per key position, types from the boundary-side default values; used when formatting
            /// literals and to detect String-kind columns.
            /// </summary>
            private int[] keyTypes;

            private int[] keyFormats;

            /// <summary>
            /// Rows added since the last ClearIndex, across all groups.
            /// </summary>
            private int entryCount = 0;
        }
    }
}
