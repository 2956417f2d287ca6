namespace QueryEngine {
    using System;

    /// <summary>
    /// A collection of column objects from a database.
    /// </summary>
    internal abstract class ColumnCollection<TItem> {

        /// <summary>
        /// The collection of column objects.
        /// </summary>
        protected internal TypedList<TItem> Items;

        /// <summary>
        /// The map of upper-cased column names to their positions.
        /// </summary>

        private SynchronizedTable<string, int> nameIndex;

        public abstract int CompareItems(TItem t1, TItem t2);

        protected internal abstract string GetName(TItem table);

        /// <summary>
        /// Creates a new ColumnCollection object using
        /// the columns passed as parameters.
        /// </summary>
        /// <param name="columns">The columns to be used
        /// in creating the collection.
        /// </param>
        protected internal ColumnCollection(TItem[] columns) {
            Items = new TypedList<TItem>();
            foreach (TItem column in columns) {
                Items.Add(column);
            }
        }

        /// <summary>
        /// Gets the number of columns in the collection.
        /// </summary>
        /// <returns> the number of columns in the collection
        /// </returns>
        public int Count() {
            return Items.CountItems();
        }

        /// <summary>
        /// Puts the collection in sorted order.
        /// sorting is done with the use of an
        /// internal comparer.
        /// </summary>
        public void Sort() {
            Items.Sort(CompareItems);
        }

        public void ApplyFilters(TypedList < LikePatternInfo > manualIdxs) {
            if (manualIdxs != null && manualIdxs.CountItems() > 0) {
                TypedList<TItem> mcollections = new TypedList<TItem>();

                foreach(TItem col in Items) {
                    bool addCol = true;

                    foreach(LikePatternInfo manIdx in manualIdxs) {
                        if(!MatchesRestriction(col, manIdx.Kind, manIdx.Text, manIdx.Escape)) {
                            addCol = false;
                            break;
                        }
                    }

                    if(addCol) {
                        mcollections.Add(col);
                    }
                }

                if (mcollections.CountItems() != Items.CountItems()) {
                    Items = mcollections;
                    InvalidateIndex();
                }
            }
        }

        /// <summary>
        /// Finds a list of columns in the collection.
        /// </summary>
        /// <param name="type">Indicates the type of match
        /// that is being done
        /// </param>
        /// <param name="val">The value to match against the
        /// column.
        /// </param>
        public void FilterRestricted(int type, string val) {
            this.FilterByRestriction(type, val, null);
        }

        /// <summary>
        /// Finds a list of the columns in the collection.
        /// </summary>
        /// <param name="type">Indicates the type of match
        /// that is being done.
        /// </param>
        /// <param name="val">The value to match against
        /// the columns in the collection.
        /// </param>
        /// <param name="extraInfo">For comparing against additional values
        /// if needed. This is implemented for tables and specifically
        /// used when matching the table's fully qualified name.
        /// </param>
        public void FilterByRestriction(int type, string val, string extraInfo) {
            if (val == null) {
                val = "";
            }
            TypedList<TItem> newCollection = new TypedList<TItem>();

            foreach (TItem inner in Items) {
                if (MatchesRestriction(inner, type, val, extraInfo)) {
                    newCollection.Add(inner);
                }
            }
            if (newCollection.CountItems() != Items.CountItems()) {
                Items = newCollection;
                InvalidateIndex();
            }
        }

        public void MergeCollection(ColumnCollection<TItem> column) {
            MergeFrom(column, null);
        }

        public void MergeFrom(ColumnCollection<TItem> column, string script) {
            if (script != null) {
                if (ContainsName(script)) {
                    Items.Add(GetByName(script));
                    nameIndex = null;
                }
            } else {
                Items.AddRange(column.Items);
                nameIndex = null;
            }
        }

        /// <summary>
        /// Adds the array of items to
        /// the end of the collection.
        /// </summary>
        /// <param name="columns">The array of items.
        /// </param>
        public void AddRange(TItem[] columns) {
            if (columns != null && columns.Length > 0) {
                foreach (TItem column in columns) {
                    Items.Add(column);
                }
            }
            nameIndex = null;
        }

        /// <summary>
        /// Adds the item to the end of the collection.
        /// </summary>
        /// <param name="add">The item to be added.
        /// </param>
        public void Append(TItem add) {
            Items.Add(add);
        }

        /// <summary>
        /// Removes the item from the collection.
        /// </summary>
        /// <param name="remove">The object to be removed.
        /// </param>
        public void Remove(TItem remove) {
            Items.Remove(remove);
        }

        public virtual string GetExtraInfo(int type, string val) {
            throw ErrorFactory.q("ColumnCollection",
                "ExtraInfo is not implemented on ColumnCollection", new object[0]);
        }

        public virtual string GetExtraInfo(string columnName, string val) {
            throw ErrorFactory.q("ColumnCollection",
                "ExtraInfo is not implemented on ColumnCollection", new object[0]);
        }

        public virtual string[] GetExtraInfoArray(int type, string val) {
            throw ErrorFactory.q("ColumnCollection",
                "ExtraInfo is not implemented on ColumnCollection", new object[0]);
        }

        public virtual string[] GetExtraInfoArrayByName(string columnName) {
            throw ErrorFactory.q("ColumnCollection",
                "ExtraInfo is not implemented on ColumnCollection", new object[0]);
        }

        /// <summary>
        /// Returns true if a column exists in a collection
        /// with the name given in the argument.
        /// </summary>
        /// <param name="name">The name to search on.
        /// </param>
        public bool ContainsName(string name) {
            try {
                setupIndex();
                string key = name == null ? "" : name.ToUpper();
                return nameIndex.ContainsKey(key);
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Method to reset the map of column names to
        /// column objects. Should be done whenever there
        /// is a possibility that the mapping has
        /// changed.
        /// </summary>
        public void InvalidateIndex() {
            nameIndex = null;
        }

        /// <summary>
        /// Method to check if a collection is
        /// empty.
        /// </summary>
        /// <returns> true if there is no
        /// element in the collection.
        /// </returns>
        public bool IsEmpty() {
            return Items == null || Items.CountItems() <= 0;
        }

        /// <summary>
        /// Retrieves an item from the
        /// collection at the specified position.
        /// </summary>
        /// <param name="index">The index to look up the
        /// item on.
        /// </param>
        /// <returns> the item at the
        /// specified position or null if there is no
        /// object at the position</returns>
        public TItem GetItem(int index) {
            if (index > -1 && index < Items.CountItems()) {
                return Items.GetAt(index);
            } else {
                ThrowIndexOutOfRange(index);
                return default(TItem);
            }
        }

        public void SetItem(int index, TItem value) {
            if (index > -1 && index < Items.CountItems()) {
                Items.SetAt(index, value);
            } else {
                ThrowIndexOutOfRange(index);
            }
        }

        public int IndexOf(TItem column) {
            return Items.IndexOf(column);
        }

        internal TypedList<TItem> GetInnerList() {
            return Items;
        }

        /******************************************************************
         *                                                                *
         *                  User Override Methods                         *
         *                                                                *
         ******************************************************************/

        /// <summary>
        /// User overridden method to alert them
        /// when the index is out of range
        /// for the column collection.
        /// </summary>
        /// <param name="index">The index passed to it
        /// by the invoking method.
        /// </param>
        protected internal virtual void ThrowIndexOutOfRange(int index) {
            throw ErrorFactory.q("Collection", "The {0} {1} out of range",
                new object[] { "index", index });
        }

        /// <summary>
        /// User overridden method to alert them
        /// when the key they are looking up
        /// wasn't found.
        /// </summary>
        /// <param name="key">The key that was supposed to be
        /// in the column collection but wasn't
        /// </param>
        protected internal virtual void ThrowKeyNotFound(string key) {
            throw ErrorFactory.q("Collection", "The key [{0}] does not exist.",
                new object[] { key });
        }

        protected internal virtual string GetNameFor(TItem table, string extraInfo) {
            string r = null;
            return r;
        }

        /******************************************************************
         *                                                                *
         *                  Utility Methods                               *
         *                                                                *
         ******************************************************************/

        /// <summary>
        /// Retrieves an item based
        /// on the name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns> the item with
        /// the name
        /// </returns>
        protected internal TItem GetByName(string name) {
            setupIndex();
            string key = name == null ? "" : name.ToUpper();

            if (nameIndex.ContainsKey(key)) {
                int i = nameIndex.GetItem(key);
                return Items.GetAt(i);
            } else {
                ThrowKeyNotFound(name);
                return default(TItem);
            }
        }

        protected internal int CompareNames(string s1, string s2) {
            s1 = s1 == null ? null : s1.ToLower();
            s2 = s2 == null ? null : s2.ToLower();

            if (s1 != null) {
                if (s2 != null) {
                    return s1.CompareTo(s2);
                } else {
                    return 0;
                }
            } else {
                if (s2 != null) {
                    return -1;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns true if there is a match between the item
        /// and the value passed in.
        /// </summary>
        /// <param name="table">The item to check
        /// </param>
        /// <param name="type">The type of comparison to be performed
        /// </param>
        /// <param name="val">The value to compare
        /// </param>
        protected internal virtual bool MatchesRestriction(TItem table, int type, string val,
                string extraInfo) {
            if (type == 0) {
                return true;

            } else if (type == 1) {
                string name = (extraInfo == null) ? GetName(table) :
                    GetNameFor(table, extraInfo);
                return name != null && StringUtil2.k(name, val);

            } else if (type == 2) {

                string name = (extraInfo == null) ? GetName(table) :
                    GetNameFor(table, extraInfo);
                return StringUtil.FS(name, val, true);

            } else if (type == 3) {

                string name = (extraInfo == null) ? GetName(table) :
                    GetNameFor(table, extraInfo);
                return StringUtil.Fj(name, val, true);

            } else if (type == 4) {

                string name = (extraInfo == null) ? GetName(table) :
                    GetNameFor(table, extraInfo);
                return StringUtil.FY(name, val, true);

            } else if (type == 5) {

                string name = (extraInfo == null) ? GetName(table) :
                    GetNameFor(table, extraInfo);
                return StringUtil.HQ(val, name);

            } else if (type == 6) {

                string name = (extraInfo == null) ? GetName(table) :
                    GetNameFor(table, extraInfo);
                return name == null || !StringUtil2.k(name, val);
            } else {
                return false;
            }
        }

        /// <summary>
        /// Makes sure that the map is valid and created.
        /// </summary>
        private void setupIndex() {
            if (nameIndex == null) {
                nameIndex = new SynchronizedTable<string, int>();
                int i = -1;

                foreach (TItem col in Items) {
                    i++;
                    string name = GetName(col);

                    if (!StringUtil.yv(name)) {
                        string upName = name.ToUpper();
                        nameIndex.Swap(upName, i);
                    }
                }
            }
        }
    }
}

namespace QueryEngine {
    using System;

    /// <summary>
    /// A collection of type name keys.
    /// </summary>
    internal class ColumnList2 : ColumnCollection<TypeNameKey> {

        /// <summary>
        /// Creates a new collection object using
        /// the columns passed as parameters.
        /// </summary>
        /// <param name="columns">The columns to be used
        /// in creating the collection.
        /// </param>
        public ColumnList2(TypeNameKey[] columns) : base(columns) {
        }

        public ColumnList2() : base(new TypeNameKey[0]) {
        }

        /// <summary>
        /// Retrieves a column from the collection at
        /// the specified position.
        /// </summary>
        /// <param name="index">The index to look up the column
        /// on.
        /// </param>
        /// <returns> the column at the specified
        /// position or null if there is no object at
        /// the position</returns>
        public TypeNameKey GetColumn(int index) {
            TypeNameKey r = GetItem(index);
            return r;
        }

        /// <summary>
        /// Provides all of the columns in the collection
        /// in the form of an array.
        /// </summary>
        /// <returns> the array of columns
        /// </returns>
        public TypeNameKey[] ToArray() {
            TypeNameKey[] r = GetInnerList().ToArray();
            return r;
        }

        /// <summary>
        /// Returns the index based on the column
        /// name passed in.
        /// </summary>
        /// <param name="column">The column to look it up by.
        /// </param>
        /// <returns> the index of the column, or -1
        /// if the column isn't there.
        /// </returns>
        public int IndexOfName(string column) {
            int col = Count();

            for (int i = 0; i < col; i++) {
                try {
                    TypeNameKey cur = GetColumn(i);
                    if (StringUtil.Qn(column, cur.GetName())) {
                        return i;
                    }
                } catch(System.Exception) {}
            }

            return -1;
        }

        public override int CompareItems(TypeNameKey c1, TypeNameKey c2) {
            if (c1 != null && c2 != null) {
                return CompareNames(c1.GetName(), c2.GetName());
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Implementation of the method to allow the
        /// keys to be matched against by their
        /// names.
        /// </summary>
        /// <param name="column">The key to retrieve the
        /// name from.
        /// </param>
        /// <returns> The name of the key
        /// </returns>
        protected internal override string GetName(TypeNameKey column) {
            string tableName = column.GetName();
            return tableName;
        }

        protected internal override string GetNameFor(TypeNameKey table, string extraInfo) {
            if (StringUtil.Qn("CatalogName", extraInfo)) {
                return table.GetName();
            } else {
                return "";
            }
        }

    }
}
