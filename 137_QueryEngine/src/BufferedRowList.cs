/*
 * Buffers rows either in a plain list or, when the join plan reports R() above zero, in a hash
 * index that groups rows by their join-key values. Rows go in through TryAddRow until it reports
 * the batch as full. For each probing row, ReturnRow then picks the group whose key values equal
 * that row's boundary values, and NextRow drains the group until it yields null. Without the
 * index, NextRow walks the inherited list from the start after ReturnRow resets the read position.
 * BuildCacheKey turns the buffered key values into a parenthesised SQL equality or IN condition
 * through the same index.
 */
namespace QueryEngine
{
    /// <summary>
    /// Inherits the item list that holds rows in plain mode; in index mode TryAddRow never adds to
    /// it.
    /// </summary>
    internal class BufferedRowList : ItemList<IRow>
    {
        /// <summary>
        /// Read position into the inherited list, used only without an index; ReturnRow sets it
        /// back to 0 and NextRow advances it by one per row returned.
        /// </summary>
        private int position = 0;
        /// <summary>
        /// Row count at which TryAddRow starts reporting false; with the default of 1 the very
        /// first successful add already reports the batch as full.
        /// </summary>
        private int batchSize = 1;
        /// <summary>
        /// Stays null unless the constructor builds a BucketIndex; every public method tests it to
        /// choose between index mode and plain list mode.
        /// </summary>
        private IBufferPool pool = null;
        public BufferedRowList(JoinPlan joinPlan, IColumnInfo[] keyColumns, IColumnInfo[] boundaryColumns)
        {
            // A null plan, or one whose R() is zero or negative, leaves the list in plain mode.
            bool noKeys = joinPlan == null || !(joinPlan.R() > 0);
            if (!noKeys) 
            {
                pool = new BufferedRowList.BucketIndex(joinPlan, keyColumns, boundaryColumns);
            }
        }

        public string BuildCacheKey(int index, string function, IResultSource source)
        {
            // Returns null in list mode; otherwise the index builds the string, and itself returns
            // null when index is non-negative and below its GetCount().
            string key = pool != null ? ((BufferedRowList.BucketIndex)pool).FormatKeyString(new ParameterFormatter(index, function, source)) : null;
            return key;
        }

        public void ReturnRow(IRow row)
        {
            bool noPool = pool == null;
            if (!noPool) 
            {
                // In index mode this selects the bucket whose key values equal the row's boundary
                // values and rewinds it, so the following NextRow calls return that bucket's rows
                // from its first row.
                pool.Release(row);
            }

            // Resetting here also rewinds plain-list reading, so each returned row restarts a full
            // pass over the buffered rows.
            position = 0;
        }

        public IRow NextRow()
        {
            IRow row;
            bool noPool = pool == null;
            if (!noPool) 
            {
                // Index mode reads only from the bucket chosen by the last ReturnRow; it yields
                // null when no bucket matched or the bucket is used up.
                row = pool.GetBuffer();
            }
            else 
            {
                // For example, with 3 buffered rows and position 2 this is 3 <= 3, so row 2 is
                // returned and position becomes 3; the next call sees 4 <= 3 and yields null.
                bool hasMore = position + 1 <= this.CountItems();
                if (!hasMore) 
                {
                    row = null;
                }
                else 
                {
                    int current;
                    position = (current = position) + 1;
                    row = GetAt(current);
                }
            }

            return row;
        }

        public bool TryAddRow(IRow row)
        {
            bool hasRoom;
            // A null row is neither stored nor counted and reports no room.
            bool present = !(row == null);
            if (!present) 
            {
                hasRoom = false;
            }
            else 
            {
                bool noPool = pool == null;
                if (!noPool) 
                {
                    pool.Acquire(row);
                    // GetCapacity counts all rows added across every bucket, not buckets, so the
                    // batch limit applies to total rows.
                    hasRoom = pool.GetCapacity() < batchSize;
                }
                else 
                {
                    Add(row);
                    // With batch size 4, the fourth add gives 4 < 4, which is false, telling the
                    // caller to stop filling.
                    hasRoom = this.CountItems() < batchSize;
                }
            }

            return hasRoom;
        }

        public void SetBatchSize(int size)
        {
            // Zero or negative sizes are ignored and the previous size is kept.
            bool invalid = size <= 0;
            if (!invalid) 
            {
                batchSize = size;
            }
        }

        public int GetCount()
        {
            // In index mode this is the total number of rows added since the last Clear, not the
            // number of distinct keys.
            int count = pool != null ? pool.GetCapacity() : this.CountItems();
            return count;
        }

        public override void Clear()
        {
            bool noPool = pool == null;
            if (!noPool) 
            {
                // The index's buckets and counters are emptied before the inherited list; the read
                // position is left as it is.
                pool.Clear2();
            }

            base.Clear();
        }

        /// <summary>
        /// Holds one bucket: its own node entries are the key values used for hashing and
        /// comparison, while the rows sharing those values sit in a separate list read through a
        /// cursor.
        /// </summary>
        private sealed class RowSequence : ExpressionList, uOB, IRow, System.Collections.Generic.IList<IValueNode>, System.Collections.Generic.ICollection<IValueNode>, System.Collections.Generic.IEnumerable<IValueNode>, System.Collections.IEnumerable
        {
            /// <summary>
            /// Index of the last row handed out; Sort sets it to -1 so the next GetSorted starts at
            /// row 0.
            /// </summary>
            private int cursor;
            private ItemList<IRow> rows = new ItemList<IRow>();
            public RowSequence(int capacity) : base(capacity)
            {
            }

            public void Sort()
            {
                // Only rewinds the cursor; the stored rows keep the order in which Merge added
                // them.
                cursor = -1;
            }

            public IRow GetSorted()
            {
                // The cursor advances before the bounds check, so after the last row it keeps
                // growing and every further call returns null.
                cursor++;
                IRow row;
                bool done = cursor >= rows.CountItems();
                if (!done) 
                {
                    row = rows.GetAt(cursor);
                }
                else 
                {
                    row = null;
                }

                return row;
            }

            public void Merge(IRow row)
            {
                // Rows are appended as given; adding the same row twice makes it come back twice.
                rows.Add(row);
            }

            public void AddEntry(IValueNode value)
            {
                AddNode(value);
            }

            public override int GetHashCode()
            {
                int hash = base.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Maps an integer hash to the bucket holding rows with equal key values, resolving
        /// collisions by probing consecutive integers and comparing bucket values with SameKeys. It
        /// also remembers the bucket last selected and the kind and size used to convert each key
        /// position.
        /// </summary>
        private sealed class BucketIndex : SyncHashtable<int, uOB>, IBufferPool
        {
            /// <summary>
            /// Join keys copied in the order of the plan's sorted key collection, so position i in
            /// every extracted value list belongs to the i-th key in that order.
            /// </summary>
            private ItemList<uhO> joinKeys;
            private JoinPlan joinPlan;
            /// <summary>
            /// Bucket chosen by the last Release; GetBuffer reads from it, and null means no bucket
            /// matched.
            /// </summary>
            private uOB currentBucket;
            /// <summary>
            /// Total rows added by Acquire since the last Clear2; this is what GetCapacity reports.
            /// </summary>
            private int rowCount = 0;
            /// <summary>
            /// Per-position conversion targets; they are still null while the constructor computes
            /// them, so the extract methods skip conversion during that first pass.
            /// </summary>
            private int[] keyKinds;
            private int[] keySizes;
            private int[] boundaryKinds;
            private int[] boundarySizes;
            public BucketIndex(JoinPlan joinPlan, IColumnInfo[] keyColumns, IColumnInfo[] boundaryColumns)
            {
                ItemList<uhO> keyList = new ItemList<uhO>();
                using (System.Collections.Generic.SortedDictionary<uhO, uhv>.KeyCollection.Enumerator enumerator = joinPlan.Keys.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        uhO key = enumerator.Current;
                        keyList.Add(key);
                    }
                }

                joinKeys = keyList;
                this.joinPlan = joinPlan;
                // joinPlan must be assigned first, because setting up the conversions reads its
                // C() value for every default value.
                InitializeConversions(keyColumns, boundaryColumns);
            }

            private void InitializeConversions(IColumnInfo[] keyColumns, IColumnInfo[] boundaryColumns)
            {
                // Rows built from each column's default value let the extract methods report the
                // kind and size each key position has.
                IRow boundaryRow = CreateDefaultRow(boundaryColumns);
                IRow keyRow = CreateDefaultRow(keyColumns);
                uOB boundaries = ExtractBoundaries(boundaryRow);
                uOB keyValues = ExtractKeys(keyRow);
                // Both lists must hold one value per join key, since the loop below reads them in
                // parallel by index.
                Check.g(boundaries.Count == keyValues.Count);
                int count = boundaries.Count;
                keyKinds = new int[count];
                keySizes = new int[count];
                boundaryKinds = new int[count];
                boundarySizes = new int[count];
                int index = 0;
                while (index < count)
                {
                    IValueNode boundary = boundaries.GetAt(index);
                    boundaryKinds[index] = boundary.GetKind();
                    boundarySizes[index] = boundary.GetSize();
                    IValueNode keyValue = keyValues.GetAt(index);
                    keyKinds[index] = keyValue.GetKind();
                    keySizes[index] = keyValue.GetSize();
                    index++;
                }
            }

            private IRow CreateDefaultRow(IColumnInfo[] columns)
            {
                IRow row = new ExpressionList(0);
                IColumnInfo[] items = columns;
                int index = 0;
                while (index < columns.Length)
                {
                    IColumnInfo column = items[index];
                    // Each value comes from Defaults.B applied to the column's mm() code and the
                    // plan's C().
                    IValueNode value = Defaults.B(column.mm(), joinPlan.C());
                    row.AddNode(value);
                    index++;
                }

                IRow result = row;
                return result;
            }

            /// <summary>
            /// For each join key, resolves against the row the column reference of the first bound
            /// in the first group of that key's plan entry; the breaks skip any further bounds and
            /// groups.
            /// </summary>
            private uOB ExtractBoundaries(IRow row)
            {
                BufferedRowList.RowSequence values = new BufferedRowList.RowSequence(0);
                int index = 0;
                ColumnEnumerator<uhO> keyEnumerator = joinKeys.CreateEnumerator();
                try
                {
                    while (keyEnumerator.MoveNext())
                    {
                        uhO key = keyEnumerator.Current;
                        uhv entry = joinPlan.mo(key);
                        ColumnEnumerator<uhB> groups = entry.e();
                        try
                        {
                            while (groups.MoveNext())
                            {
                                uhB group = groups.Current;
                                ColumnEnumerator<uht> bounds = group.e();
                                try
                                {
                                    while (bounds.MoveNext())
                                    {
                                        uht bound = bounds.Current;
                                        ColumnReference2 reference = ((uhX<ColumnReference2>)bound.M()).A();
                                        // References must be present and either root or of
                                        // non-negative order; otherwise Check.g receives false.
                                        Check.g(reference != null && (reference.IsRoot() || !(reference.GetOrder() < 0)), "Incorrect boundaries");
                                        IValueNode value = reference.Resolve(row);
                                        // Once the constructor has filled keyKinds, boundary
                                        // values are converted to the matching key's kind and
                                        // size, so they can compare equal to the values Acquire
                                        // stored.
                                        if (keyKinds != null)
                                        {
                                            value = Defaults.W(value, keyKinds[index], keySizes[index], joinPlan.C());
                                            index++;
                                        }

                                        values.AddEntry(value);
                                        // The break keeps at most one value per join key, keeping
                                        // positions aligned with the key lists that SameKeys
                                        // compares against.
                                        break;
                                    }
                                }
                                finally
                                {
                                    if (bounds != null)
                                    {
                                        ((System.IDisposable)bounds).Dispose();
                                    }
                                }

                                break;
                            }
                        }
                        finally
                        {
                            if (groups != null)
                            {
                                ((System.IDisposable)groups).Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (keyEnumerator != null)
                    {
                        ((System.IDisposable)keyEnumerator).Dispose();
                    }
                }

                uOB result = values;
                return result;
            }

            /// <summary>
            /// Resolves each join key's own column reference against the row, giving the values
            /// that identify the row's bucket.
            /// </summary>
            private uOB ExtractKeys(IRow row)
            {
                BufferedRowList.RowSequence values = new BufferedRowList.RowSequence(0);
                int index = 0;
                ColumnEnumerator<uhO> keyEnumerator = joinKeys.CreateEnumerator();
                try
                {
                    while (keyEnumerator.MoveNext())
                    {
                        uhO key = keyEnumerator.Current;
                        ColumnReference2 reference = ((uhX<ColumnReference2>)key).A();
                        // Unlike boundaries, root references are not accepted here; only a
                        // non-null reference with non-negative order passes.
                        Check.g(reference != null && !(reference.GetOrder() < 0), "Incorrect keys");
                        IValueNode value = ((uhX<ColumnReference2>)key).A().Resolve(row);
                        if (keyKinds != null)
                        {
                            // Key values are likewise converted to the key kind, so both
                            // sides share one representation.
                            value = Defaults.W(value, keyKinds[index], keySizes[index], joinPlan.C());
                            index++;
                        }

                        values.AddEntry(value);
                    }
                }
                finally
                {
                    if (keyEnumerator != null)
                    {
                        ((System.IDisposable)keyEnumerator).Dispose();
                    }
                }

                uOB result = values;
                return result;
            }

            /// <summary>
            /// Adds a row to the bucket for its key values; when none matches, the freshly
            /// extracted value list itself becomes the new bucket.
            /// </summary>
            public void Acquire(IRow row)
            {
                uOB bucket = ExtractKeys(row);
                // Buckets are found by hash, then probed forward until the key values match.
                int hash = bucket.GetHashCode();
                while (ContainsKey(hash) && !SameKeys(Get(hash), bucket)) hash++;
                // After probing, the slot at hash is either empty or holds a bucket with equal
                // keys; for example, if 7 holds other keys and 8 is free, the new bucket goes to
                // 8.
                bool exists = ContainsKey(hash);
                if (!exists) 
                {
                    base.Put(hash, bucket);
                }
                else 
                {
                    bucket = Get(hash);
                }

                bucket.Merge(row);
                rowCount++;
            }

            /// <summary>
            /// Selects the bucket whose key values equal the row's boundary values, or none.
            /// </summary>
            public void Release(IRow row)
            {
                uOB bucket;
                int hash;
                // With nothing added it returns at once, and currentBucket keeps whatever value it
                // had.
                bool hasRows = !(this.GetCapacity() == 0);
                if (!hasRows) 
                {
                    return;
                }

                // Boundary values are hashed and probed exactly as Acquire does for key values, so
                // a match needs both the same hash chain and equal values.
                bucket = ExtractBoundaries(row);
                hash = bucket.GetHashCode();
                while (ContainsKey(hash) && !SameKeys(Get(hash), bucket)) hash++;
                bool missing = !ContainsKey(hash);
                if (!missing) 
                {
                    currentBucket = Get(hash);
                    currentBucket.Sort();
                }
                else 
                {
                    currentBucket = null;
                }
            }

            private static bool SameKeys(uOB a, uOB b)
            {
                // Lists of different length never match; otherwise values are compared position by
                // position with object.Equals, so two nulls count as equal.
                if (a.Count != b.Count) return false;
                for (int i = 0; i < a.Count; i++)
                {
                    if (!object.Equals(a.GetAt(i).GetValue(), b.GetAt(i).GetValue())) return false;
                }

                return true;
            }

            public IRow GetBuffer()
            {
                IRow row;
                // Without a selected bucket no rows are returned.
                bool hasBucket = !(currentBucket == null);
                if (!hasBucket) 
                {
                    row = null;
                }
                else 
                {
                    row = currentBucket.GetSorted();
                }

                return row;
            }

            /// <summary>
            /// Empties every bucket before dropping them from the table, then resets the row count
            /// and selection, so GetBuffer yields null until the next Release.
            /// </summary>
            public void Clear2()
            {
                uOB bucket;
                System.Collections.IEnumerator enumerator = Values.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        bucket = (uOB)enumerator.Current;
                        bucket.Clear();
                    }
                }
                finally
                {
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }

                Clear();
                rowCount = 0;
                currentBucket = null;
            }

            /// <summary>
            /// Returns rows added, not the number of buckets; TryAddRow compares it with the batch
            /// size.
            /// </summary>
            public int GetCapacity()
            {
                int count = rowCount;
                return count;
            }

            /// <summary>
            /// Builds a SQL condition matching the key values of all buckets: for each key, the
            /// column of its first bound is compared with the bucket values, by equality or by IN.
            /// </summary>
            public string FormatKeyString(ParameterFormatter formatter)
            {
                {
                    // For example, with GetCount() of 3, index 1 returns null, while index 3 or -1
                    // builds the condition.
                    bool exceedsLimit = formatter.GetIndex() < 0 || !(GetCount() > formatter.GetIndex());
                    if (!exceedsLimit) 
                    {
                        return null;
                    }

                    ItemList<Expr> columns = new ItemList<Expr>();
                    int[] kinds = new int[joinKeys.CountItems()];
                    int keyIndex = 0;
                    ColumnEnumerator<uhO> keyEnumerator = joinKeys.CreateEnumerator();
                    try
                    {
                        while (keyEnumerator.MoveNext())
                        {
                            uhO key = keyEnumerator.Current;
                            uhv entry = joinPlan.mo(key);
                            // -1 marks a key whose first bound is a root reference or that has no
                            // bound; such keys get no column and no value.
                            kinds[keyIndex] = -1;
                            ColumnEnumerator<uhB> groups = entry.e();
                            try
                            {
                                while (groups.MoveNext())
                                {
                                    uhB group = groups.Current;
                                    ColumnEnumerator<uht> bounds = group.e();
                                    try
                                    {
                                        while (bounds.MoveNext())
                                        {
                                            uht bound = bounds.Current;
                                            ColumnReference2 reference = ((uhX<ColumnReference2>)bound.M()).A();
                                            Check.g(reference != null && (reference.IsRoot() || !(reference.GetOrder() < 0)), "Incorrect boundaries");
                                            bool isRoot = reference.IsRoot();
                                            if (!isRoot) 
                                            {
                                                // Only non-root references add a column, so columns
                                                // stays aligned with the positions of kinds that are
                                                // 0 or more.
                                                columns.Add(reference.GetContent());
                                                kinds[keyIndex] = boundaryKinds[keyIndex];
                                            }

                                            break;
                                        }
                                    }
                                    finally
                                    {
                                        if (bounds != null)
                                        {
                                            ((System.IDisposable)bounds).Dispose();
                                        }
                                    }

                                    break;
                                }
                            }
                            finally
                            {
                                if (groups != null)
                                {
                                    ((System.IDisposable)groups).Dispose();
                                }
                            }

                            keyIndex++;
                        }
                    }
                    finally
                    {
                        if (keyEnumerator != null)
                        {
                            ((System.IDisposable)keyEnumerator).Dispose();
                        }
                    }

                    // columnArray has one entry per used key position, in key order.
                    Expr[] columnArray = columns.ToArrayOf(typeof(Expr));
                    ItemList<ItemList<Expr>> rows = new ItemList<ItemList<Expr>>();
                    System.Collections.IEnumerator bucketEnumerator = Values.GetEnumerator();
                    try
                    {
                        while (bucketEnumerator.MoveNext())
                        {
                            uOB bucket = (uOB)bucketEnumerator.Current;
                            ItemList<Expr> row = new ItemList<Expr>();
                            int index = 0;
                            // Bucket values are walked by key position and only used positions are
                            // emitted, so each tuple lines up with columnArray.
                            while (index < bucket.CountItems())
                            {
                                bool isUsed = kinds[index] >= 0;
                                if (isUsed) 
                                {
                                    IValueNode value = bucket.GetAt(index);
                                    if (boundaryKinds != null) 
                                    {
                                        // Each value is converted to its boundary kind and size
                                        // before the plan's C().CreateCursor(false) renders it as
                                        // literal text.
                                        value = Defaults.W(value, boundaryKinds[index], boundarySizes[index], joinPlan.C());
                                    }

                                    string literalText = joinPlan.C().CreateCursor(false).CG(value.GetValue());
                                    Expr literal = new BoolConstant(new MarkerStyle(DataKind.String, literalText));
                                    // When the formatter has a function, values whose kind equals
                                    // Defaults.DefaultRegistry.Y.g() go through ApplyCase.
                                    Expr item = formatter.HasFormat() && kinds[index] == Defaults.DefaultRegistry.Y.g() ? formatter.ApplyCase(literal) : literal;
                                    row.Add(item);
                                }

                                index++;
                            }

                            rows.Add(row);
                        }
                    }
                    finally
                    {
                        System.IDisposable disposable = bucketEnumerator as System.IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    ExprList[] lists = new ExprList[rows.CountItems()];
                    int listIndex = 0;
                    while (listIndex < rows.CountItems())
                    {
                        ItemList<Expr> row = rows.GetAt(listIndex);
                        Expr[] values = row.ToArrayOf(typeof(Expr));
                        lists[listIndex] = new ExprList(values);
                        listIndex++;
                    }

                    bool hasFormat = formatter.HasFormat();
                    if (hasFormat) 
                    {
                        // The argument list is cleared and refilled for each column, so each call
                        // wraps exactly one column expression.
                        NodeList<Expr> arguments = new NodeList<Expr>();
                        int index = 0;
                        int column = 0;
                        while (index < kinds.Length)
                        {
                            bool isUsed = kinds[index] >= 0;
                            if (isUsed) 
                            {
                                // Columns of the same kind as the cased values are wrapped in a
                                // call named by the formatter's function, giving both sides of the
                                // comparison the same function.
                                if (kinds[index] == Defaults.DefaultRegistry.Y.g())
                                {
                                    arguments.Clear();
                                    arguments.Add(columnArray[column]);
                                    AggregateTerm call = new AggregateTerm(formatter.GetFormatText(), arguments);
                                    columnArray[column] = call;
                                }

                                column++;
                            }

                            index++;
                        }
                    }

                    // For example, one used key and one bucket produce an Equal comparison; one
                    // key with two buckets, or two used keys, produce an In comparison between the
                    // column list and a list of value tuples.
                    bool isSingle = columnArray.Length == 1 && lists.Length == 1;
                    ComparisonNode condition;
                    ExprList valueList;
                    ExprList columnList;
                    if (isSingle) 
                    {
                        condition = new ComparisonNode(columnArray[0], CompareOp.Equal, (Expr)lists[0]);
                    }
                    else 
                    {
                        valueList = new ExprList(lists);
                        columnList = new ExprList(columnArray);
                        condition = new ComparisonNode((Expr)columnList, CompareOp.In, (Expr)valueList);
                    }

                    // SqlDialect.U() renders the condition, and the text is enclosed in
                    // parentheses.
                    string result = "(" + SqlDialect.U().mw(condition) + ")";
                    return result;
                }
            }
        }
    }
}
