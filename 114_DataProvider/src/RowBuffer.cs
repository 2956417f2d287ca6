using System;
using System.Collections.Generic;

namespace DataProvider
{
    /**
     * A driver class for all group operators and summary functions.
     */
    internal class RowBuffer : ItemList<IChildList>
    {
        /** the next object to iterate to. */
        private int position = 0;
        /** how many rows to return. */
        private int limit = 1;

        /** The iterating group for this operator in this parameter set. */
        private IOrderedList groups = null;


        /**
         * Constructs a grouping object, within which we keep all grouping keys
         * and all grouping outputs.
         * @param origKeyIndicies the mapping of the grouping keys to their columns
         */
        public RowBuffer(OrderedStore<IColumnPredicate, RowBucket> origKeyIndicies, ColumnInfo[] asd, ColumnInfo[] gr)
        {
            // Without grouping keys no hash groups are built, and rows are kept in this list in
            // arrival order.
            if (origKeyIndicies != null && origKeyIndicies.CountKeys() > 0)
            {
                // The column arrays are handed to the group set, which uses them to convert key
                // values on both the inserting and the matching side.
                groups = new KeyedRowGroups(origKeyIndicies, asd, gr);
            }
        }

        /**
         * Resets the "iterator" to the beginning of the data.
         * @param key the key containing the original values before aggregation
         */
        public void Reset(IChildList key)
        {
            if (groups != null)
            {
                // With grouping, the original row picks which group the following ReadNext calls
                // walk through. Without grouping, the key is ignored and iteration restarts over
                // every buffered row.
                groups.Locate(key);
            }
            // The position is reset even when grouping is active, although only the ungrouped path
            // reads it.
            position = 0;
        }

        /**
         * Gets the next object.
         * @return the next object; null if iteration completes
         */
        public IChildList ReadNext()
        {
            IChildList next;
            if (groups != null)
            {
                next = groups.NextRow();
            } // this is grouping
            else
            {
                // This is the ungrouped path. Once position equals the buffered count, iteration
                // is over and null is returned each time after that.
                if (position + 1 > G())
                {
                    next = null;
                }
                else
                {
                    next = this.iJ(position++);
                }
            }
            return next;
        }

        /**
         * Returns true if key is written and more fit; false otherwise.
         */
        public bool TryAppend(IChildList key)
        {
            bool res;
            if (key == null)
            {
                // A null row is never stored, and it reports that no more rows fit.
                res = false;
            }
            else if (groups != null)
            {
                groups.Insert(key);
                // The row is already stored before the limit check, so the call that reaches the
                // limit still keeps its row. The default limit of 1 means the first append returns
                // false.
                res = groups.GetRowCount() < limit;
            }
            else
            {
                Add(key);
                // With the default limit of 1, adding the first row gives a count of 1, which is
                // not below 1, so the call returns false.
                res = G() < limit;
            }
            return res;
        }

        /**
         * Sets the limit for the amount of results to return.
         * @param lim a value <= 0 is ignored, value > 0 means return up to the limit
         */
        public void SetLimit(int lim)
        {
            // Zero and negative values leave the previous limit in place, so a limit can never be
            // removed once it is set.
            if (lim > 0)
            {
                limit = lim;
            }
        }

        /**
         * Returns the number of elements which are currently in this set.
         */
        public int GetBufferedCount()
        {
            // With grouping, this is the total number of rows inserted across all groups, not the
            // number of groups.
            int res = groups != null ? groups.GetRowCount() : G();
            return res;
        }

        /**
         * Clears this so that the number of objects returned is 0.
         */
        public override void Clear()
        {
            if (groups != null)
            {
                // The groups are emptied as well as this list, because in grouping mode rows live
                // only in the groups.
                groups.ResetGroups();
            }
            base.Clear();
        }

        /// <summary>
        /// Aggregate set.
        /// </summary>
        private sealed class ChunkedRowList : RowWriter, IRowGroup
        {
            /// <summary>
            /// Current index of items in the group.
            /// </summary>
            int position;
            /// <summary>
            /// List containing items in the group.
            /// </summary>
            ItemList<IChildList> rows = new ItemList<IChildList>();

            /**
             * Constructs a grouping set.
             */
            public ChunkedRowList(int cap)
                : base(cap)
            {
            }

            /**
             * Resets this set's "iterator".
             */
            public void ResetPosition()
            {
                // The position starts at -1 so that the first Advance steps to index 0.
                position = -1;
            }

            /**
             * Returns the next key in this set; null means "no more".
             */
            public IChildList Advance()
            {
                // Each call moves one step before reading. After the end it keeps returning null
                // while position keeps growing.
                position++;
                IChildList next;
                if (position < rows.G())
                {
                    next = rows.iJ(position);
                }
                else
                {
                    next = null;
                }
                return next;
            }

            /**
             * Adds the specified key to this set.
             */
            public void Append(IChildList ss)
            {
                rows.Add(ss);
            }

            /**
             * Adds a value to the key of this set.
             */
            public void AddValue(IListItem value)
            {
                // Key values go into the row part of this object, kept apart from the grouped rows
                // held in the rows list.
                @in(value);
            }

            public override int GetHashCode()
            {
                // The group is stored and found by this hash alone. Two different keys with the
                // same hash end up in one group.
                int res = base.GetHashCode();
                return res;
            }
        }

        /// <summary>
        /// Groups rows by the hash of their grouping key.
        /// </summary>
        private sealed class KeyedRowGroups : TypedHashtable<int, IRowGroup>, IOrderedList
        {
            /// <summary>
            /// The grouping keys, in order.
            /// </summary>
            private ItemList<IColumnPredicate> keyColumns;

            /// <summary>
            /// Mapping of each grouping key to the nodes that compute it from an original row.
            /// </summary>
            private OrderedStore<IColumnPredicate, RowBucket> keyMap;

            /// <summary>
            /// The group matched by the last call to Locate; null if none matched.
            /// </summary>
            private IRowGroup currentGroup;

            /// <summary>
            /// Types used to convert the key values computed from original rows.
            /// </summary>
            private int[] originalTypes;

            /// <summary>
            /// Scales used to convert the key values computed from original rows.
            /// </summary>
            private int[] originalScales;

            /// <summary>
            /// Types used to convert the key values of grouped rows.
            /// </summary>
            private int[] groupTypes;

            /// <summary>
            /// Scales used to convert the key values of grouped rows.
            /// </summary>
            private int[] groupScales;

            /// <summary>
            /// Number of items stored in this object.
            /// </summary>
            private int itemCount = 0;

            /**
             * Sets up a grouping set.
             * @param b the mapping of the grouping keys to their columns
             * @param d the grouped output columns
             * @param e the query's output columns
             */
            public KeyedRowGroups(OrderedStore<IColumnPredicate, RowBucket> b, ColumnInfo[] d, ColumnInfo[] e)
            {
                ItemList<IColumnPredicate> keys = new ItemList<IColumnPredicate>();
                // The keys are copied in the order the store enumerates them. Both key builders
                // rely on this order to line up the type and scale arrays.
                foreach (IColumnPredicate key in b.Keys)
                {
                    keys.Add(key);
                }

                keyColumns = keys;
                keyMap = b;
                // This must run after keyColumns and keyMap are set, because it builds sample keys
                // from them.
                InitializeTypes(d, e);
            }

            /**
             * Computes the types and scales used to convert key values.
             * @param destOutputPK the grouped output columns
             * @param queryOutputPK the query's output columns
             */
            private void InitializeTypes(ColumnInfo[] destOutputPK, ColumnInfo[] queryOutputPK)
            {
                // These are rows of typed sample values. They are built only to read the type and
                // scale of each key position.
                IChildList queryOutput = this.CreateTypeRow(queryOutputPK);
                IChildList destOutput = this.CreateTypeRow(destOutputPK);
                // At this point the type arrays are still null, so both builders return values
                // without converting them.
                IRowGroup theMap = this.BuildOriginalKey(queryOutput);
                IRowGroup destList = this.BuildGroupKey(destOutput);
                // Both keys must have the same number of positions, or the arrays built below
                // would be indexed out of step.
                Assertions.Assert(theMap.Count == destList.Count);
                int ssz = theMap.Count;
                originalTypes = new int[ssz];
                originalScales = new int[ssz];
                groupTypes = new int[ssz];
                groupScales = new int[ssz];
                for (int n = 0; n < ssz; n++)
                {
                    IListItem ss = theMap.iJ(n);
                    // The group arrays take their types from the original-side key built from the
                    // query's output columns, and the original arrays take theirs from the
                    // grouped-side key. The indexing relies on this pairing across the two sides.
                    groupTypes[n] = ss.GetTypeCode();
                    groupScales[n] = ss.GetScale();
                    IListItem sssss = destList.iJ(n);
                    originalTypes[n] = sssss.GetTypeCode();
                    originalScales[n] = sssss.GetScale();
                }
            }

            /**
             * Returns a row holding a generic value for each of the columns.
             */
            private IChildList CreateTypeRow(ColumnInfo[] pk)
            {
                IChildList res = new RowWriter(0);
                foreach (ColumnInfo c in pk)
                {
                    IListItem n = ValueFactory.s(c.p());
                    res.@in(n);
                }
                return res;
            }

            /**
             * Returns the grouping key computed from an original row.
             */
            private IRowGroup BuildOriginalKey(IChildList row)
            {
                ChunkedRowList thePK = new ChunkedRowList(0);
                // One index covers every node of every key column, so a key column with two nodes
                // takes up two slots in the type arrays.
                int groupFuncTracker = 0; // counts aggregates
                foreach (IColumnPredicate destinoK in keyColumns)
                {
                    ItemList<INode> originO = keyMap.GetValueOf(destinoK);
                    foreach (INode originK in originO)
                    {
                        IListItem keyValue = originK.Evaluate(row);
                        // The arrays are null only while InitializeTypes runs. After that, every
                        // key value is converted so that hashes match across the two sides.
                        if (originalTypes != null)
                        {
                            keyValue = ValueFactory.v(keyValue, originalTypes[groupFuncTracker], originalScales[groupFuncTracker]);
                            groupFuncTracker++;
                        }
                        thePK.AddValue(keyValue);
                    }
                }
                IRowGroup res = thePK;
                return res;
            }

            /**
             * Returns the grouping key of a grouped row.
             */
            private IRowGroup BuildGroupKey(IChildList originPK)
            {
                ChunkedRowList thePK = new ChunkedRowList(0);
                int groupFuncTracker = 0; // counts aggregates
                foreach (IColumnPredicate destinoK in keyColumns)
                {
                    IListItem keyValue = destinoK.Evaluate(originPK);
                    if (groupTypes != null)
                    {
                        keyValue = ValueFactory.v(keyValue, groupTypes[groupFuncTracker], groupScales[groupFuncTracker]);
                        groupFuncTracker++;
                    }
                    thePK.AddValue(keyValue);
                }
                IRowGroup res = thePK;
                return res;
            }

            /**
             * Adds to this set.
             */
            public void Insert(IChildList ss)
            {
                // Compute the hash to determine where we need to put it
                IRowGroup group = this.BuildGroupKey(ss);

                // Rows whose keys hash the same share a group, even if the keys are not equal.
                int hash = group.GetHashCode();
                // if not already there, add
                if (!this.ContainsKey(hash))
                {
                    this.Replace(hash, group);
                }
                else
                {
                    group = this.Lookup(hash);
                }
                group.Append(ss);
                // The counter goes up once per row, not once per group.
                itemCount++;
            }

            /**
             * Finds the group matching the given original row.
             * @param yvvn the original row
             */
            public void Locate(IChildList yvvn)
            {
                // When nothing has been inserted, currentGroup keeps its earlier value and no
                // lookup is done.
                if (this.GetRowCount() == 0)
                {
                    return; // no matching to do on an empty set
                }
                IRowGroup key = this.BuildOriginalKey(yvvn);
                int hash = key.GetHashCode();
                if (this.ContainsKey(hash))
                {
                    currentGroup = Lookup(hash);
                    // The matched group is rewound so its rows are read again from the first one.
                    currentGroup.ResetPosition();
                }
                else
                {
                    // When no group matches, NextRow returns null straight away.
                    currentGroup = null;
                }
            }

            /**
             * Gets the next row in the matched group; null if there is none.
             */
            public IChildList NextRow()
            {
                IChildList res;
                if (currentGroup == null)
                {
                    res = null;
                } // no group in the set matched
                else
                {
                    res = currentGroup.Advance();
                }
                return res;
            }

            /**
             * Clears this by clearing all groups.
             */
            public void ResetGroups()
            {
                foreach (IRowGroup group in Values)
                {
                    // Each group is emptied before the table is cleared, so group objects still
                    // held elsewhere hold no rows.
                    group.Clear();
                }
                Clear();

                // The count is reset so that TryAppend's limit check starts again from zero.
                itemCount = 0;
            }

            /**
             * Returns number of elements in this set.
             */
            public int GetRowCount()
            {
                int i = itemCount;
                return i;
            }
        }
    }
}
