/*
 * Holds pieces of query execution: a bounded row buffer, a sorted list with neighbour lookups, a
 * reader that turns a query plan into a table of rows, sub-query expressions, and a base class for
 * plan nodes. Cro keeps rows either in insertion order or in a linked chain of sort keys inside a
 * SortedKeyIndex, and U must run before H to pick the range that H then walks. Crp runs a plan to
 * fill a CTA table and serves its rows by a moving index. Crd subclasses run their sub-query
 * through a CTZ executor that returns a Fr reader. They cache the result as a CrQ value set (CrB)
 * or as a single value (CrK).
 */
namespace eo160m
{
    using System;

    /// <summary>
    /// Buffers rows up to a limit. Without sort columns the rows live in the base list and are read
    /// back in insertion order. With sort columns they live only in the SortedKeyIndex, and the
    /// base list stays empty.
    /// </summary>
    internal class Cro : CGr<CGW>
    {
        /// <summary>
        /// Always at least 1, because the constructor clamps it.
        /// </summary>
        private int maxRows;

        /// <summary>
        /// Read cursor for the unsorted mode only. H advances it and U sets it back to 0.
        /// </summary>
        private int position = 0;

        /// <summary>
        /// Null unless sort columns were supplied. Every other member checks this field to choose
        /// between the sorted and the insertion-order path.
        /// </summary>
        private Cro.SortedKeyIndex index = null;

        public Cro(int size, ClJ<ClC, Crv> sortColumns)
        {
            // A size of 0 or -5 becomes 1, so R can still accept one row.
            this.maxRows = ((size < 1) ? 1 : size);
            // A null map and an empty map are treated alike, and both select the unsorted mode.
            bool flag = sortColumns != null && sortColumns.e() > 0;
            if (flag)
            {
                this.index = new Cro.SortedKeyIndex(sortColumns);
            }
        }

        /// <summary>
        /// Rewinds reading. In sorted mode the given row supplies the lookup values that bound the
        /// range H returns. In unsorted mode the row is not used.
        /// </summary>
        public void U(CGW row)
        {
            bool flag = this.index != null;
            if (flag)
            {
                this.index.Reset(row);
            }
            this.position = 0;
        }

        /// <summary>
        /// Returns the next row, or null at the end. In sorted mode the index decides the order and
        /// the range.
        /// </summary>
        public CGW H()
        {
            bool flag = this.index != null;
            CGW result;
            if (flag)
            {
                result = this.index.Next();
            }
            else
            {
                // With O() equal to 2, calls return EB(0), then EB(1); on the third call 0+...
                // rather, position 2 gives 3 > 2, so null is returned.
                flag = (this.position + 1 > this.O());
                if (flag)
                {
                    result = null;
                }
                else
                {
                    int current;
                    // Post-increment: reads at the old position and leaves the cursor one step
                    // ahead.
                    this.position = (current = this.position) + 1;
                    result = this.EB(current);
                }
            }
            return result;
        }

        /// <summary>
        /// Stores a row and reports whether there is room for more. A null row is not stored and
        /// yields false.
        /// </summary>
        public bool R(CGW row)
        {
            bool flag = row == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                flag = (this.index != null);
                if (flag)
                {
                    this.index.Insert(row);
                    // The row is stored before the check. With maxRows 3, the third insert leaves
                    // the count at 3, and false signals that the limit has been reached.
                    result = (this.index.Count < this.maxRows);
                }
                else
                {
                    this.Add(row);
                    result = (this.O() < this.maxRows);
                }
            }
            return result;
        }

        /// <summary>
        /// Counts rows in whichever store the current mode uses.
        /// </summary>
        public int e()
        {
            int result = (this.index != null) ? this.index.Count : this.O();
            return result;
        }

        /// <summary>
        /// Breaks the next-links between keys before the index is emptied, then clears the base
        /// list.
        /// </summary>
        public override void Clear()
        {
            bool flag = this.index != null;
            if (flag)
            {
                this.index.ClearLinks();
            }
            base.Clear();
        }

        /// <summary>
        /// A composite sort key: an ordered list of column values that also carries a next-link, so
        /// keys can form a chain in sort order.
        /// </summary>
        private class SortKey : CGS, ClK, CGW, System.Collections.Generic.IList<CGp>, System.Collections.Generic.ICollection<CGp>, System.Collections.Generic.IEnumerable<CGp>, System.Collections.IEnumerable
        {
            /// <summary>
            /// Link to the key that follows this one in comparer order. Insert, Reset and
            /// ClearLinks maintain it.
            /// </summary>
            private ClK next;

            public SortKey(int size) : base(size)
            {
            }

            /// <summary>
            /// Compares values position by position using CGp.Ea and returns the first non-zero
            /// result. When all compared values match, the difference of ap() decides the order.
            /// </summary>
            public int hu(ClK other)
            {
                bool flag = other == null;
                int result;
                if (flag)
                {
                    // A null key sorts as greater than any key.
                    result = 2147483647;
                }
                else
                {
                    flag = object.ReferenceEquals(this, other);
                    if (flag)
                    {
                        result = 0;
                    }
                    else
                    {
                        int position = 0;
                        using (ECI<CGp> enumerator = base.j())
                        {
                            while (enumerator.MoveNext())
                            {
                                CGp value = enumerator.Current;
                                CGp otherValue = other.EB(position);
                                int comparison = value.Ea(otherValue);
                                flag = (comparison != 0);
                                if (flag)
                                {
                                    result = comparison;
                                    return result;
                                }
                                position++;
                            }
                        }
                        // Only reached when every value of this key equals the value at the same
                        // position in the other key.
                        result = base.ap() - other.ap();
                    }
                }
                return result;
            }

            /// <summary>
            /// Following key in the chain, or null at its end.
            /// </summary>
            public ClK MG()
            {
                return this.next;
            }

            /// <summary>
            /// Relinks this key. Callers must keep the chain in comparer order, because Next relies
            /// on that order.
            /// </summary>
            public void hr(ClK key)
            {
                this.next = key;
            }
        }

        /// <summary>
        /// Lets the SortedList order keys through hu. The first argument must not be null.
        /// </summary>
        private class SortKeyComparer : System.Collections.Generic.IComparer<ClK>
        {
            public int Compare(ClK x, ClK y)
            {
                int result = x.hu(y);
                return result;
            }
        }

        /// <summary>
        /// Maps sort keys to rows in a SortedList and also threads the keys into a linked chain.
        /// Reset can then find a start key by binary search, and Next can walk forward along the
        /// links without further searches.
        /// </summary>
        private class SortedKeyIndex : CrJ<ClK, CGW>
        {
            /// <summary>
            /// Sentinel before the first key of the current range. It is never stored in the list,
            /// and its link points at the first candidate key.
            /// </summary>
            private ClK lowerBound;

            /// <summary>
            /// Stop marker for the current range. Next ends at the first key that compares at or
            /// above it.
            /// </summary>
            private ClK upperBound;

            /// <summary>
            /// Cursor along the chain. Null once the range has ended or when the index is empty.
            /// </summary>
            private ClK current;

            /// <summary>
            /// Sort columns in the order the map's Keys yields them. That order fixes the position
            /// of each value inside every SortKey.
            /// </summary>
            private CGr<ClC> keyColumns;

            /// <summary>
            /// For each sort column, the expressions that compute the lookup value from the row
            /// passed to Reset.
            /// </summary>
            private ClJ<ClC, Crv> columnExpressions;

            public SortedKeyIndex(ClJ<ClC, Crv> columns) : base(new Cro.SortKeyComparer())
            {
                CGr<ClC> keys = new CGr<ClC>();
                foreach (ClC column in columns.Keys)
                {
                    keys.Add(column);
                }
                this.keyColumns = keys;
                this.columnExpressions = columns;
            }

            /// <summary>
            /// Builds the two bounds from the lookup row. Each sort column contributes one value,
            /// taken from the first expression in its list. Both bounds receive the same values and
            /// differ only in the size passed to their constructors.
            /// </summary>
            private void ComputeBounds(CGW row)
            {
                ClK lower = new Cro.SortKey(0);
                ClK upper = new Cro.SortKey(2147483647);
                using (ECI<ClC> enumerator = this.keyColumns.j())
                {
                    while (enumerator.MoveNext())
                    {
                        ClC column = enumerator.Current;
                        CGr<CGK> expressions = this.columnExpressions.t(column);
                        CGp lowerValue = null;
                        CGp upperValue = null;
                        ECI<CGK> expressionEnumerator = expressions.j();
                        try
                        {
                            // Only the first expression of each column is evaluated. Any further
                            // expressions in the list are ignored.
                            bool flag = expressionEnumerator.MoveNext();
                            if (flag)
                            {
                                CGK expression = expressionEnumerator.Current;
                                lowerValue = expression.Ew(row);
                                upperValue = expression.Ew(row);
                            }
                        }
                        finally
                        {
                            bool flag = expressionEnumerator != null;
                            if (flag)
                            {
                                ((System.IDisposable)expressionEnumerator).Dispose();
                            }
                        }
                        // A column with no expressions still appends a null value, so that bound
                        // positions stay aligned with the key columns.
                        lower.EV(lowerValue);
                        upper.EV(upperValue);
                    }
                }
                this.lowerBound = lower;
                this.upperBound = upper;
            }

            /// <summary>
            /// Builds a row's key by evaluating each sort column against the row, in keyColumns
            /// order. That is the same order ComputeBounds uses, so values at the same position are
            /// compared against each other.
            /// </summary>
            private ClK CreateKey(CGW row)
            {
                Cro.SortKey key = new Cro.SortKey(row.ap());
                using (ECI<ClC> enumerator = this.keyColumns.j())
                {
                    while (enumerator.MoveNext())
                    {
                        // Each ClC is used directly as the CGK expression that reads its own value
                        // from the row.
                        CGK column = enumerator.Current;
                        key.EV(column.Ew(row));
                    }
                }
                ClK result = key;
                return result;
            }

            /// <summary>
            /// Splices the new key into the chain, then stores it. The neighbour searches run
            /// against the list before the key joins it.
            /// </summary>
            public void Insert(CGW row)
            {
                ClK key = this.CreateKey(row);
                // v finds the greatest key strictly below the new one. For example, with keys A <
                // C < E, inserting D finds C, so C links to D and D links to E.
                ClK previous = this.v(key);
                bool flag = previous != null;
                if (flag)
                {
                    ClK following = previous.MG();
                    previous.hr(key);
                    key.hr(following);
                }
                else
                {
                    // There is no smaller key, so the new key heads the chain and links to the
                    // smallest greater key, or to null when the list is empty.
                    key.hr(this.R(key));
                }
                // SortedList.Add throws ArgumentException when the comparer finds an equal key
                // already present.
                base.Add(key, row);
            }

            /// <summary>
            /// On an empty index current is cleared, so Next returns null.
            /// </summary>
            public void Reset(CGW row)
            {
                this.current = null;
                bool flag = base.Count == 0;
                if (!flag)
                {
                    // The bounds are built only when there is something to scan.
                    this.ComputeBounds(row);
                    // The first stored key at or after the lower bound in comparer order becomes
                    // the start of the range.
                    ClK first = this.m(this.lowerBound);
                    // The sentinel points at that first key, so the first call to Next lands on
                    // it.
                    this.lowerBound.hr(first);
                    this.upperBound.hr(null);
                    // The cursor starts on the sentinel itself, which never holds a row.
                    this.current = this.lowerBound;
                }
            }

            /// <summary>
            /// Steps along the chain and returns the row of the key reached. It returns null at the
            /// end of the chain or once a key reaches the upper bound, and after that every call
            /// keeps returning null until the next Reset.
            /// </summary>
            public CGW Next()
            {
                bool flag = this.current == null;
                CGW result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    // On the first call this moves from the sentinel to the first key of the
                    // range.
                    this.current = this.current.MG();
                    flag = (this.current == null);
                    if (flag)
                    {
                        result = null;
                    }
                    else
                    {
                        // For example, with one sort column, lookup value 5 and stored keys 3 and
                        // 7, the range starts at 7. Since 7 compares above the bound built from 5,
                        // the first call already returns null.
                        flag = (this.current.hu(this.upperBound) >= 0);
                        if (flag)
                        {
                            this.current = null;
                            result = null;
                        }
                        else
                        {
                            result = base[this.current];
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Clears every stored key's next-link before emptying the list. Keys kept elsewhere
            /// then no longer point into the old chain.
            /// </summary>
            public void ClearLinks()
            {
                foreach (ClK key in this.Keys)
                {
                    key.hr(null);
                }
                this.Clear();
            }
        }
    }

    /// <summary>
    /// A SortedList with searches that return a neighbouring key rather than an exact match. For
    /// reference keys, default(TKey) is null and means that no such key exists.
    /// </summary>
    internal class CrJ<TKey, TValue> : System.Collections.Generic.SortedList<TKey, TValue>
    {
        public CrJ(System.Collections.Generic.IComparer<TKey> comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Binary search that narrows low and high until they meet or cross. Keys before low
        /// compare below the key, and keys after high compare at or above it. The callers then
        /// inspect the key at the returned position, which always lies within 0..Count-1 for a
        /// non-empty list.
        /// </summary>
        private int FindIndex(TKey key)
        {
            System.Collections.Generic.IList<TKey> keys = this.Keys;
            System.Collections.Generic.IComparer<TKey> comparer = this.Comparer;
            int low = 0;
            int high = keys.Count - 1;
            while (low < high)
            {
                int middle = (high + low) / 2;
                bool flag = (comparer.Compare(keys[middle], key) >= 0);
                if (flag)
                {
                    high = middle - 1;
                }
                else
                {
                    low = middle + 1;
                }
            }
            int result = low;
            return result;
        }

        /// <summary>
        /// Returns the key after the searched position. For a key not already in the list, this is
        /// the smallest key greater than it, or default when every key is smaller or the list is
        /// empty.
        /// </summary>
        public TKey R(TKey key)
        {
            bool flag = base.Count == 0;
            TKey result;
            if (flag)
            {
                result = default(TKey);
            }
            else
            {
                int position = this.FindIndex(key);
                flag = (this.Comparer.Compare(this.Keys[position], key) <= 0);
                if (flag)
                {
                    position++;
                }
                TKey found;
                if (position < base.Count)
                {
                    found = this.Keys[position];
                }
                else
                {
                    result = default(TKey);
                    found = result;
                }
                result = found;
            }
            return result;
        }

        /// <summary>
        /// Smallest key that compares at or above the given key. With keys 2, 4, 6: a search for 4
        /// gives 4, a search for 5 gives 6, and a search for 7 gives default.
        /// </summary>
        public TKey m(TKey key)
        {
            bool flag = base.Count == 0;
            TKey result;
            if (flag)
            {
                result = default(TKey);
            }
            else
            {
                int position = this.FindIndex(key);
                flag = (this.Comparer.Compare(this.Keys[position], key) < 0);
                if (flag)
                {
                    position++;
                }
                TKey found;
                if (position < base.Count)
                {
                    found = this.Keys[position];
                }
                else
                {
                    result = default(TKey);
                    found = result;
                }
                result = found;
            }
            return result;
        }

        /// <summary>
        /// Greatest key that compares strictly below the given key. With keys 2, 4, 6: a search for
        /// 4 gives 2, and a search for 1 steps to -1 and gives default.
        /// </summary>
        public TKey v(TKey key)
        {
            bool flag = base.Count == 0;
            TKey result;
            if (flag)
            {
                result = default(TKey);
            }
            else
            {
                int position = this.FindIndex(key);
                flag = (this.Comparer.Compare(this.Keys[position], key) >= 0);
                if (flag)
                {
                    position--;
                }
                TKey found;
                if (position >= 0 && position < base.Count)
                {
                    found = this.Keys[position];
                }
                else
                {
                    result = default(TKey);
                    found = result;
                }
                result = found;
            }
            return result;
        }
    }

    /// <summary>
    /// Reader over the rows of a query result. x runs the plan and fills the table, and iG, iJ and
    /// LV then read the table row by row, with rowIndex as the cursor.
    /// </summary>
    internal class Crp : Fr
    {
        private CTA table;

        private SF settings;

        private CTZ executor;

        private int rowIndex = 0;

        private CGr<CAA> parameters;

        /// <summary>
        /// Cursor value meaning before the first row. Because it is public and static, writing to
        /// it changes that value for every instance.
        /// </summary>
        public static int u = -1;

        private static int DefaultFetchSize = 10;

        private static int DefaultCacheSize = 10000;

        /// <summary>
        /// Setting names looked up in SF. A missing or unparsable value leaves the defaults of 10
        /// and 10000 in place.
        /// </summary>
        private static string FetchSizeProperty = "FETCHSIZE";

        private static string CacheSizeProperty = "OPTCACHE";

        private int fetchSize;

        private int cacheSize;

        /// <summary>
        /// Reads the fetch and cache sizes from the settings. A value int.Parse cannot read, such
        /// as "ten", throws, and the catch keeps the default for that size.
        /// </summary>
        internal Crp(SF settings, CTZ executor, CGr<CAA> parameters)
        {
            this.settings = settings;
            this.executor = executor;
            this.parameters = parameters;
            this.fetchSize = Crp.DefaultFetchSize;
            this.cacheSize = Crp.DefaultCacheSize;
            string text = this.settings.iw(Crp.FetchSizeProperty);
            bool flag = text != null;
            if (flag)
            {
                try
                {
                    this.fetchSize = int.Parse(text);
                }
                catch (Exception)
                {
                }
            }
            text = this.settings.iw(Crp.CacheSizeProperty);
            flag = (text != null);
            if (flag)
            {
                try
                {
                    this.cacheSize = int.Parse(text);
                }
                catch (Exception)
                {
                }
            }
        }

        private CrS CreateStatement()
        {
            CrS result = new CrS(this.settings);
            return result;
        }

        /// <summary>
        /// Compound queries get a CHy reader and all other queries get a CrX. Both receive the same
        /// sizes and statement.
        /// </summary>
        private CrX CreateReader(CTC statement, bool compound)
        {
            CrX result = compound ? new CHy(this.settings, this.executor, statement, this.fetchSize, this.cacheSize) : new CrX(this.settings, this.executor, statement, this.fetchSize, this.cacheSize);
            return result;
        }

        private CrT CreateSelectPlan(CJS query)
        {
            CrT result = new CrT(this.settings, this.executor, (CJZ)((object)query), null);
            return result;
        }

        private CrZ CreateCompoundPlan(CJS query)
        {
            CrZ result = new CrZ(this.settings, this.executor, (CmC)((object)query), null);
            return result;
        }

        /// <summary>
        /// Reads the value of a column in the current row. It returns null without a table, so
        /// rowIndex must already point at a valid row.
        /// </summary>
        private object GetValue(int column)
        {
            object result = (this.table == null) ? null : this.table.ar().au()[this.rowIndex].EB(column).hh();
            return result;
        }

        private void Prepare()
        {
        }

        /// <summary>
        /// Calls aV on the table and drops it, after which GetValue returns null and iG returns
        /// false.
        /// </summary>
        private void Release()
        {
            bool flag = this.table != null;
            if (flag)
            {
                this.table.aV();
            }
            this.table = null;
        }

        /// <summary>
        /// Runs the query and calls hi(true) on the resulting table. Any exception from either step
        /// propagates to the caller.
        /// </summary>
        internal void x(CJS query, CrU context)
        {
            try
            {
                this.table = this.l(query, this.parameters, context);
                this.table.hi(true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the plan for the query type and lets it visit the statement. It then binds the
        /// parameters to the statement's MX(), builds a reader over that MX(), and lets the plan
        /// visit the reader. The table comes from the reader.
        /// </summary>
        protected virtual CTA l(CJS query, CGr<CAA> parameters, CrU context)
        {
            CTA result = null;
            this.Prepare();
            CrS statement = this.CreateStatement();
            Crn<SF> plan = this.CreatePlan(query);
            plan.hG<CTC>(statement);
            statement.MX().TL(parameters, context);
            CrX reader = this.CreateReader(statement.MX(), query is CmC);
            plan.hG<CTA>(reader);
            result = reader.MX();
            // Reading starts before the first row, so the first iG moves to row 0.
            this.rowIndex = Crp.u;
            return result;
        }

        private Crn<SF> CreatePlan(CJS query)
        {
            Crn<SF> result = (query is CmC) ? (Crn<SF>)this.CreateCompoundPlan(query) : this.CreateSelectPlan(query);
            return result;
        }

        /// <summary>
        /// Rewinds to before the first row and reports whether the current row list has any
        /// entries.
        /// </summary>
        private bool MoveToFirst()
        {
            bool flag = this.table == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool hasRows = this.table.ar().au().Count > 0;
                this.rowIndex = Crp.u;
                result = hasRows;
            }
            return result;
        }

        /// <summary>
        /// Advances to the next row. For example, with 3 rows, calls from rowIndex -1 reach 0, 1
        /// and 2 and return true, and the fourth call reaches 3 and falls back to hi(false).
        /// </summary>
        public bool iG()
        {
            bool flag = this.table == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                this.rowIndex++;
                int count = this.table.ar().au().Count;
                flag = (this.rowIndex < count);
                if (flag)
                {
                    result = true;
                }
                else
                {
                    // The index is set to 0 rather than -1, so when hi(false) returns true, the
                    // next read uses the first entry of au() without another advance.
                    this.rowIndex = Crp.u + 1;
                    result = this.table.hi(false);
                }
            }
            return result;
        }

        public object iJ(int column)
        {
            object result = this.GetValue(column);
            return result;
        }

        /// <summary>
        /// Always false for this reader.
        /// </summary>
        public bool id()
        {
            bool result = false;
            return result;
        }

        public CAI[] @if()
        {
            CAI[] result = this.table.Mn();
            return result;
        }

        public void @is()
        {
            this.Release();
        }

        public int iw()
        {
            int result = this.table.aB();
            return result;
        }

        /// <summary>
        /// Only the before-first position (u) is accepted. It calls hi(true) and rewinds. Any other
        /// position returns false and leaves the cursor unchanged.
        /// </summary>
        public bool iV(int position)
        {
            bool flag = position == Crp.u;
            bool result;
            if (flag)
            {
                this.table.hi(true);
                result = this.MoveToFirst();
            }
            else
            {
                result = false;
            }
            return result;
        }

        public int iX()
        {
            int result = this.table.az();
            return result;
        }

        /// <summary>
        /// Returns a column value converted to targetType. A null value is returned as null, and a
        /// targetType of -1 returns the raw value.
        /// </summary>
        public object LV(int column, int targetType)
        {
            object value = this.GetValue(column);
            bool flag = value == null;
            object result;
            if (flag)
            {
                result = value;
            }
            else
            {
                flag = (targetType == -1);
                if (flag)
                {
                    result = value;
                }
                else
                {
                    CAI[] columns = this.@if();
                    // The target matches the column's own type, so no conversion runs. A DateTime
                    // value is the only value that gets wrapped, in Hr.
                    flag = (targetType == columns[column].O());
                    if (flag)
                    {
                        flag = (value is DateTime);
                        if (flag)
                        {
                            result = new Hr((DateTime)value);
                        }
                        else
                        {
                            result = value;
                        }
                    }
                    else
                    {
                        // A different target type goes through the value's string form, with R()
                        // of the column passed along as the size.
                        int size = columns[column].R();
                        string text = Convert.ToString(value);
                        result = CyU.k.t(text, targetType, size);
                    }
                }
            }
            return result;
        }

        public void iz(CyG listener)
        {
            this.table.hp(listener);
        }
    }

    /// <summary>
    /// Expression whose value comes from running a sub-query once. Subclasses decide which result
    /// shapes are accepted (hz) and how rows become a single CGp (an).
    /// </summary>
    internal abstract class Crd : ClI
    {
        private CmU subQuery;

        private SF settings;

        private CTZ executor;

        /// <summary>
        /// Result of the first successful run. Later calls reuse it, and a null result leaves the
        /// run to be repeated.
        /// </summary>
        private CGp cachedValue;

        private string columnName;

        protected abstract ClE M(CmU subQuery, string columnName, CGK expression, CTZ executor, SF settings);

        protected abstract bool hz(Fr reader);

        protected abstract CGp an(Fr reader);

        internal Crd(CmU subQuery, string columnName, CGK expression, CTZ executor, SF settings) : base(subQuery, expression, "", "")
        {
            this.subQuery = subQuery;
            this.executor = executor;
            this.settings = settings;
            this.columnName = columnName;
        }

        public virtual string aL(CrU context)
        {
            string result = CoU.F().Kj(this.subQuery);
            return result;
        }

        /// <summary>
        /// Runs the sub-query unless a result is cached. It copies the query's parameters, executes
        /// the query, checks the shape, extracts the value and always closes the reader.
        /// </summary>
        protected CGp j(CrU context)
        {
            bool flag = this.cachedValue != null;
            CGp result;
            if (flag)
            {
                result = this.cachedValue;
            }
            else
            {
                CJS query = this.subQuery.R();
                CGr<CAA> parameters = new CGr<CAA>();
                using (CoQ<Cmp> enumerator = query.N().b())
                {
                    while (enumerator.MoveNext())
                    {
                        Cmp parameter = enumerator.Current;
                        // Each query parameter is copied into a CAA built from its D(), Y() and
                        // A().
                        CAA item = new CAA(parameter.D(), parameter.Y(), parameter.A());
                        parameters.Add(item);
                    }
                }
                Fr reader = null;
                try
                {
                    reader = this.executor.w(query, parameters, 0, context);
                    // A result shape the subclass rejects aborts with the formatted query text in
                    // the message, and nothing is cached.
                    flag = !this.hz(reader);
                    if (flag)
                    {
                        CoU formatter = CoU.F();
                        string queryText = formatter.KI(query);
                        throw new Exception("Sub-query is wrong or not supported: " + queryText);
                    }
                    this.cachedValue = this.an(reader);
                    result = this.cachedValue;
                }
                finally
                {
                    // The finally block closes the reader on success and on failure alike. The
                    // reader stays null only if executor.w itself threw.
                    bool hasReader = reader != null;
                    if (hasReader)
                    {
                        reader.@is();
                    }
                }
            }
            return result;
        }

        public override void Cu(CGn source, CGn target)
        {
        }

        public override CGr<CGn> hs()
        {
            CGr<CGn> result = null;
            return result;
        }

        public override bool hf()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Must run before Ew, because Ew only returns the cache and never runs the sub-query.
        /// </summary>
        public override void EX(ClQ query)
        {
            bool flag = this.cachedValue == null;
            if (flag)
            {
                this.cachedValue = this.j(query.Md());
            }
        }

        /// <summary>
        /// Ignores the row: every row sees the same cached value, and the value is null until EX
        /// has run.
        /// </summary>
        public override CGp Ew(CGW row)
        {
            CGp result = this.cachedValue;
            return result;
        }

        public override CGp Ey(CGW row)
        {
            CGp result = null;
            return result;
        }

        /// <summary>
        /// Builds a fresh copy through the subclass factory. The copy starts without a cached value
        /// and runs its sub-query again.
        /// </summary>
        protected override ClE TM(int depth, CrT.yJ.yr scope)
        {
            ClE result = this.M(this.subQuery, this.columnName, this.hG(), this.executor, this.settings);
            return result;
        }

        /// <summary>
        /// Names the column after columnName. If that construction throws, it falls back to hd()
        /// and hV().
        /// </summary>
        public override CAI Ef(int column)
        {
            CAI result;
            try
            {
                result = new CAI(this.columnName, this.columnName);
            }
            catch (Exception)
            {
                result = new CAI(this.hd(), this.hV());
            }
            return result;
        }
    }

    /// <summary>
    /// Sub-query for IN lists: collects all non-null values of a one-column result and renders them
    /// as an IN clause.
    /// </summary>
    internal class CrB : Crd
    {
        private static CyU formatter;

        /// <summary>
        /// One shared formatter for all instances, created once with l(false) applied.
        /// </summary>
        static CrB()
        {
            CrB.formatter = CyU.k.t();
            CrB.formatter.l(false);
        }

        internal CrB(CmU subQuery, string columnName, CGK expression, CTZ executor, SF settings) : base(subQuery, columnName, expression, executor, settings)
        {
        }

        protected override ClE M(CmU subQuery, string columnName, CGK expression, CTZ executor, SF settings)
        {
            ClE result = new CrB(subQuery, columnName, expression, executor, settings);
            return result;
        }

        /// <summary>
        /// Accepts only results where iX() is 1, with any number of rows.
        /// </summary>
        protected override bool hz(Fr reader)
        {
            bool result = reader.iX() == 1;
            return result;
        }

        /// <summary>
        /// Collects column 0 of every row. Null values are skipped and repeated values are kept
        /// once by CrQ.aC.
        /// </summary>
        protected override CGp an(Fr reader)
        {
            CrQ values = new CrQ();
            while (reader.iG())
            {
                object value = reader.iJ(0);
                bool flag = value != null;
                if (flag)
                {
                    values.aC(new CGB(value));
                }
            }
            CGp result = values;
            return result;
        }

        /// <summary>
        /// Produces text such as IN ('a', 'b'), using the formatter's g() output between the
        /// quotes. An empty set, or a set with only ha() values, yields null instead of an empty IN
        /// ().
        /// </summary>
        public override string aL(CrU context)
        {
            CrQ values = (CrQ)this.j(context);
            bool flag = values.e() == 0;
            string result;
            if (flag)
            {
                result = null;
            }
            else
            {
                ECv builder = new ECv();
                builder.da("IN (");
                bool hasValues = false;
                foreach (CGp current in values.Keys)
                {
                    bool isNull = current.ha();
                    if (!isNull)
                    {
                        flag = hasValues;
                        if (flag)
                        {
                            builder.da(", ");
                        }
                        // A comma goes only between values, so the first written value has none
                        // before it.
                        builder.da("'").da(CrB.formatter.g(current.hh())).da("'");
                        hasValues = true;
                    }
                }
                flag = !hasValues;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    builder.da(")");
                    result = builder.ToString();
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A value set that is itself a CGp. Keys hold the values, each mapped to one shared marker,
    /// and the comparer decides what counts as a duplicate.
    /// </summary>
    internal sealed class CrQ : ClJ<CGp, object>, CGp
    {
        public sealed class yp : System.Collections.Generic.IComparer<CGp>
        {
            public int Compare(CGp x, CGp y)
            {
                // A value whose ha() is true compares equal to another such value and below every
                // other value. Otherwise Ea decides.
                int result = x.ha() ? (y.ha() ? 0 : -2147483647) : x.Ea(y);
                return result;
            }
        }

        /// <summary>
        /// Placeholder stored for every key, so only the key carries meaning.
        /// </summary>
        private static object Present = new object();

        public CrQ() : base(new CrQ.yp())
        {
        }

        /// <summary>
        /// Adds a value only if the comparer finds no equal key, so repeated values are ignored.
        /// </summary>
        public void aC(CGp value)
        {
            bool flag = this.aT(value);
            if (!flag)
            {
                this.H(value, CrQ.Present);
            }
        }

        public bool aT(CGp value)
        {
            bool result = this.ContainsKey(value);
            return result;
        }

        public object hh()
        {
            object result = null;
            return result;
        }

        public void EE(object value)
        {
        }

        public void Eh(object value)
        {
        }

        /// <summary>
        /// ha() is true only for an empty set.
        /// </summary>
        public bool ha()
        {
            bool result = this.e() == 0;
            return result;
        }

        /// <summary>
        /// As a CGp, every set compares equal to any other value.
        /// </summary>
        public int Ea(CGp other)
        {
            int result = 0;
            return result;
        }

        public int hM()
        {
            int result = CGd.rX.f.F();
            return result;
        }
    }

    /// <summary>
    /// Scalar sub-query: takes column 0 of the first row as its value.
    /// </summary>
    internal class CrK : Crd
    {
        internal CrK(CmU subQuery, string columnName, CGK expression, CTZ executor, SF settings) : base(subQuery, columnName, expression, executor, settings)
        {
        }

        protected override ClE M(CmU subQuery, string columnName, CGK expression, CTZ executor, SF settings)
        {
            ClE result = new CrK(subQuery, columnName, expression, executor, settings);
            return result;
        }

        /// <summary>
        /// Requires iX() to be 1 and iw() to be at most 1. Anything else makes Crd.j throw.
        /// </summary>
        protected override bool hz(Fr reader)
        {
            bool result = reader.iX() == 1 && reader.iw() <= 1;
            return result;
        }

        /// <summary>
        /// With no row the value is CGF.J. Otherwise the first row's column 0 is wrapped in CGB,
        /// null or not.
        /// </summary>
        protected override CGp an(Fr reader)
        {
            CGp result = reader.iG() ? new CGB(reader.iJ(0)) : CGF.J;
            return result;
        }
    }

    /// <summary>
    /// Expression list with an on/off flag. The flag starts as given, and t() can only turn it off.
    /// </summary>
    internal class Crv : CGr<CGK>
    {
        private bool active;

        public Crv(bool active)
        {
            this.active = active;
        }

        public bool H()
        {
            bool result = this.active;
            return result;
        }

        public void t()
        {
            this.active = false;
        }
    }

    /// <summary>
    /// Base for plan nodes. It holds child nodes, a CoC context and an owner, and works bottom-up:
    /// both the visitor walk and the Y pass handle every child before the node itself.
    /// </summary>
    internal abstract class Crn<TOwner> : CTX<TOwner>
    {
        private CGr<CTW<TOwner>> children;

        private CoC context;

        private TOwner owner;

        protected abstract void Tf(int depth, CTC statement);

        protected Crn(TOwner owner, CoC context, CTW<TOwner> parent) : base(parent)
        {
            this.children = new CGr<CTW<TOwner>>();
            this.context = context;
            this.owner = owner;
        }

        private CmI GetSource()
        {
            CmI result = this.aT(this.l());
            return result;
        }

        protected TOwner t()
        {
            TOwner result = this.owner;
            return result;
        }

        public CGr<CTW<TOwner>> v()
        {
            CGr<CTW<TOwner>> result = this.children;
            return result;
        }

        public CoC l()
        {
            CoC result = this.context;
            return result;
        }

        /// <summary>
        /// Counts ancestors by following MC() until null. A root gives 0, and a grandchild of a
        /// root gives 2.
        /// </summary>
        protected int j()
        {
            int depth = 0;
            CTW<TOwner> node = this.MC();
            while (node != null)
            {
                node = node.MC();
                depth++;
            }
            int result = depth;
            return result;
        }

        /// <summary>
        /// Empties the children through the overridable aC. Any exception is discarded, and the
        /// children may then be left as they were.
        /// </summary>
        protected void Y()
        {
            try
            {
                this.aC(this.children);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void aC(CGr<CTW<TOwner>> nodes)
        {
            nodes.Clear();
        }

        /// <summary>
        /// Post-order visit: each child receives the visitor first, and then this node is reported
        /// with its owner.
        /// </summary>
        protected override void hs<T>(Cln<T, TOwner> visitor)
        {
            using (ECI<CTW<TOwner>> enumerator = this.v().j())
            {
                while (enumerator.MoveNext())
                {
                    CTW<TOwner> child = enumerator.Current;
                    child.hG<T>(visitor);
                }
            }
            visitor.TG(this, this.t());
        }

        /// <summary>
        /// Hands the statement this node's sources together with its depth.
        /// </summary>
        public void F(CTC statement)
        {
            CGr<CmI> sources = this.Ts(statement, this.l());
            statement.Tn(this.j(), sources);
        }

        /// <summary>
        /// Recurses only into children that are Crn nodes, each at depth+1, so the deepest nodes
        /// run Tf first and this node runs last.
        /// </summary>
        public void Y(int depth, CTC statement)
        {
            using (ECI<CTW<TOwner>> enumerator = this.v().j())
            {
                while (enumerator.MoveNext())
                {
                    CTW<TOwner> child = enumerator.Current;
                    bool flag = child is Crn<TOwner>;
                    if (flag)
                    {
                        ((Crn<TOwner>)((object)child)).Y(depth + 1, statement);
                    }
                }
            }
            this.Tf(depth, statement);
        }

        /// <summary>
        /// By default, the list holds the context's single source, or nothing when aT returns null.
        /// </summary>
        protected virtual CGr<CmI> Ts(CTC statement, CoC source)
        {
            CGr<CmI> sources = new CGr<CmI>();
            CmI item = this.GetSource();
            bool flag = item != null;
            if (flag)
            {
                sources.Add(item);
            }
            CGr<CmI> result = sources;
            return result;
        }

        protected virtual CmI aT(CoC source)
        {
            CmI result = source.ps();
            return result;
        }
    }
}
