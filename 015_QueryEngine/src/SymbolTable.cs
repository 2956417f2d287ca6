/*
 * Keeps a case-insensitive map from column names to positions, together with a list of entries,
 * for one query clause. The three TryAdd methods follow the same path: they reject a name whose
 * exact or lowercased form is already indexed. Otherwise they index both forms under the position
 * read before the column is appended, record the lowercase form in lookup, append the column and
 * call i() on the column set. The column set and lookup are created lazily on the first successful
 * add, so callers can see them as null before that.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;

namespace QueryEngine {
    internal class SymbolTable {
        #region 内部变数
        private IQueryClause queryClause;
        private ColumnSet columns;
        /// <summary>
        /// Created in the constructor and never reassigned, so entry methods need no null check.
        /// </summary>
        private Off<IEntry> entries;
        /// <summary>
        /// Stays null until a TryAdd method succeeds, and it holds only lowercase names.
        /// </summary>
        private ConnectionParams lookup;
        /// <summary>
        /// Holds two keys per accepted name, the exact form and the lowercase form, and both map to
        /// the same position.
        /// </summary>
        private AliasMap<string, int> indexByName;
        #endregion

        /// <summary>
        /// Returns 0 while lookup has not been created yet, which avoids a null access before the
        /// first successful add.
        /// </summary>
        public int LookupCount() {
            ConnectionParams v = this.lookup;
            bool flag = v == null;
            int result;
            if (flag) {
                result = 0;
            }
            else {
                result = this.lookup.r();
            }
            return result;
        }

        #region 有参建构函式
        /// <summary>
        /// With a null g, both columns and lookup stay null. Definitions whose names clash with
        /// earlier ones, ignoring case, are skipped because TryAddItem returns false for them.
        /// </summary>
        public SymbolTable(IQueryClause c, Off<ColumnDefinition> g) {
            this.queryClause = c;
            this.indexByName = new AliasMap<string, int>();
            this.entries = new Off<IEntry>();
            bool flag = g != null;
            if (flag) {
                ItemEnumerator<ColumnDefinition> enumerator = g.d();
                try {
                    while (enumerator.MoveNext()) {
                        ColumnDefinition i = enumerator.Current;
                        this.TryAddItem(i);
                    }
                }
                finally {
                    bool flag3 = enumerator != null;
                    if (flag3) {
                        enumerator.Dispose();
                    }
                }
            }
        }
        #endregion

        #region 添加一个列名称方法
        /// <summary>
        /// Example: on an empty table, adding "Name" maps both "Name" and "name" to 0. A later
        /// "NAME" returns false because its lowercase form "name" is already a key.
        /// </summary>
        public bool TryAddItem(ColumnDefinition c) {
            string text = c.H();
            bool flag = this.indexByName.ContainsKey(text);
            bool result;
            if (flag) {
                result = false;
            }
            else {
                string text2 = text.ToLower();
                bool flag2 = this.indexByName.ContainsKey(text2);
                if (flag2) {
                    result = false;
                }
                else {
                    // The position is read before y() appends the column, so it reflects the state
                    // before this add and is 0 when no column set exists yet.
                    int num = (this.columns == null) ? 0 : this.columns.k();
                    this.indexByName.j(text, num);
                    this.indexByName.j(text2, num);
                    bool flag3 = this.lookup == null;
                    if (flag3) {
                        this.lookup = new ConnectionParams();
                    }
                    bool flag4 = this.columns == null;
                    if (flag4) {
                        this.columns = new ColumnSet();
                    }
                    // Only the lowercase form reaches lookup, while indexByName also keeps the
                    // exact spelling.
                    this.lookup.S(text2, num);
                    this.columns.y(c);
                    this.columns.i();
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #region 添加一个列名称方法
        /// <summary>
        /// Applies the same rules as TryAddItem to the name taken from c.C(), and builds the column
        /// with that name passed as both constructor arguments.
        /// </summary>
        public bool TryAddNamed(INode c) {
            string text = c.C();
            bool flag = this.indexByName.ContainsKey(text);
            bool result;
            if (flag) {
                result = false;
            }
            else {
                string text2 = text.ToLower();
                bool flag2 = this.indexByName.ContainsKey(text2);
                if (flag2) {
                    result = false;
                }
                else {
                    int num = (this.columns == null) ? 0 : this.columns.k();
                    this.indexByName.j(text, num);
                    this.indexByName.j(text2, num);
                    bool flag3 = this.lookup == null;
                    if (flag3) {
                        this.lookup = new ConnectionParams();
                    }
                    bool flag4 = this.columns == null;
                    if (flag4) {
                        this.columns = new ColumnSet();
                    }
                    this.lookup.S(text2, num);
                    this.columns.y(new ColumnDefinition(text, text));
                    this.columns.i();
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #region 添加一个列名称方法
        /// <summary>
        /// Applies the same rules as TryAddItem to a raw string, and builds the column with the
        /// string as both constructor arguments.
        /// </summary>
        public bool TryAddWord(string c) {
            bool flag = this.indexByName.ContainsKey(c);
            bool result;
            if (flag) {
                result = false;
            }
            else {
                string text = c.ToLower();
                bool flag2 = this.indexByName.ContainsKey(text);
                if (flag2) {
                    result = false;
                }
                else {
                    int num = (this.columns == null) ? 0 : this.columns.k();
                    this.indexByName.j(c, num);
                    this.indexByName.j(text, num);
                    bool flag3 = this.lookup == null;
                    if (flag3) {
                        this.lookup = new ConnectionParams();
                    }
                    bool flag4 = this.columns == null;
                    if (flag4) {
                        this.columns = new ColumnSet();
                    }
                    this.lookup.S(text, num);
                    this.columns.y(new ColumnDefinition(c, c));
                    this.columns.i();
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #region 列名称转换为列索引
        /// <summary>
        /// Tries the exact spelling first and then the lowercase form, so "NAME" finds the position
        /// stored under "name". Returns -1 when neither key is present.
        /// </summary>
        public int IndexOf(string c) {
            bool flag = this.indexByName.ContainsKey(c);
            int result;
            if (flag) {
                result = this.indexByName.U(c);
            }
            else {
                string text = c.ToLower();
                bool flag2 = this.indexByName.ContainsKey(text);
                if (flag2) {
                    result = this.indexByName.U(text);
                }
                else {
                    result = -1;
                }
            }
            return result;
        }
        #endregion

        #region 返回字典数据对象
        /// <summary>
        /// Returns null until a TryAdd method has succeeded.
        /// </summary>
        public ConnectionParams GetLookup() {
            ConnectionParams result = this.lookup;
            return result;
        }
        #endregion

        #region 添加列名称
        /// <summary>
        /// Unlike the TryAdd methods, this adds columns without updating indexByName or lookup, so
        /// IndexOf does not find names added only here. Duplicates are filtered through
        /// columns.x().
        /// </summary>
        public void AddWords(Off<string> c) {
            bool flag = c != null;
            if (flag) {
                bool flag2 = this.columns == null;
                if (flag2) {
                    this.columns = new ColumnSet();
                }
                bool flag3 = false;
                for (int i = 0; i < c.S(); i++) {
                    string text = c.PQ(i);
                    bool flag4 = !this.columns.x(text);
                    if (flag4) {
                        this.columns.y(new ColumnDefinition(text, text));
                        // Records that at least one column was appended, so i() runs once after
                        // the loop rather than once per word.
                        bool flag5 = !flag3;
                        if (flag5) {
                            flag3 = true;
                        }
                    }
                }
                bool flag6 = flag3;
                if (flag6) {
                    this.columns.i();
                }
            }
        }
        #endregion

        #region 返回查询子句对象
        public IQueryClause GetHost() {
            IQueryClause result = this.queryClause;
            return result;
        }
        #endregion

        #region 返回列对象
        /// <summary>
        /// When a column set exists, its o() result is returned. Otherwise the names come from the
        /// first entry's hO(), and each name becomes a column used for both constructor arguments.
        /// </summary>
        public ColumnDefinition[] ToItemArray() {
            Off<ColumnDefinition> off = new Off<ColumnDefinition>();
            bool flag = this.columns != null;
            ColumnDefinition[] result;
            if (flag) {
                result = this.columns.o();
            }
            else {
                bool flag2 = this.entries.S() > 0;
                if (flag2) {
                    string[] array = this.entries.PQ(0).hO();
                    string[] array2 = array;
                    for (int i = 0; i < array2.Length; i++) {
                        string text = array2[i];
                        ColumnDefinition item = new ColumnDefinition(text, text);
                        off.Add(item);
                    }
                }
                // Reached when no column set exists, and with no entries the list stays empty.
                result = off.a(typeof(ColumnDefinition));
            }
            return result;
        }
        #endregion

        #region 返回选择链表集副本
        /// <summary>
        /// Builds a new list that holds the same entry objects, so adding to or removing from the
        /// result leaves this table's entries unchanged.
        /// </summary>
        public Off<IEntry> CopyEntries() {
            Off<IEntry> off = new Off<IEntry>();
            ItemEnumerator<IEntry> enumerator = this.entries.d();
            try {
                while (enumerator.MoveNext()) {
                    IEntry item = enumerator.Current;
                    off.Add(item);
                }
            }
            finally {
                bool flag2 = enumerator != null;
                if (flag2) {
                    enumerator.Dispose();
                }
            }
            Off<IEntry> result = off;
            return result;
        }
        #endregion

        #region 添加一个选择链表
        /// <summary>
        /// Accepts any entry as given, with no null or duplicate check.
        /// </summary>
        public void AppendEntry(IEntry c) {
            this.entries.Add(c);
        }

        #endregion

        #region 添加一个选择链表
        /// <summary>
        /// Passes the current lookup reference into the command arguments, and that reference is
        /// null if no name has been registered yet. Call this after the names are added if the
        /// entry should see them.
        /// </summary>
        public void AddCommandEntry(NodeList c) {
            IEntry item = new BagAdapter(new ResultRecord("", new CommandArgs(false, this.lookup, c, null)), true);
            this.AppendEntry(item);
        }
        #endregion

        #region 清除所有选择链表
        /// <summary>
        /// Removes only the entries, while columns, the name index and lookup keep their contents.
        /// </summary>
        public void ClearEntries() {
            this.entries.Clear();
        }

        #endregion
    }
}
