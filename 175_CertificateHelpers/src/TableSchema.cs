/*
 * Builds the column metadata for a parsed statement. The constructor records the statement's table
 * aliases, loads the main table's columns and each join table's columns through connection.Fy, and
 * then fills the public columns list. For an RF statement, or an Ra statement that Gl.R accepts,
 * columns come straight from the loaded tables. For any other statement the select list is walked
 * in order: formula and constant entries get generated metadata, and plain entries are resolved
 * against the loaded tables by an optional table or alias prefix. Table names and aliases are
 * keyed in lower case.
 */
using System;
using System.Web;

namespace CertificateHelpers
{
    internal class TableSchema
    {
        private eP connection;

        private RM source;

        private wV statement;

        public bool isEditable;

        /// <summary>
        /// Keyed by lower-cased table name. Each list holds one ColumnInfo per column returned by
        /// connection.Fy for that table.
        /// </summary>
        private StringMap<string, ItemList<ColumnInfo>> columnsByTable = new StringMap<string, ItemList<ColumnInfo>>();

        /// <summary>
        /// Maps a lower-cased alias to the table name as written in the statement. ResolveColumn
        /// lowers that name again before using it as a key.
        /// </summary>
        private StringMap<string, string> tableAliases = new StringMap<string, string>();

        public ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();

        public TableSchema(RM source, eP connection)
        {
            this.source = source;
            this.statement = source.p;
            this.connection = connection;
            this.Initialize();
        }

        /// <summary>
        /// The name is lowered to match the keys. An unknown table gets a new empty list rather
        /// than null.
        /// </summary>
        public ItemList<ColumnInfo> GetColumnsForTable(string tableName)
        {
            tableName = tableName.ToLower();
            ItemList<ColumnInfo> result;
            if (this.columnsByTable.ContainsKey(tableName))
            {
                result = this.columnsByTable.G(tableName);
            }
            else
            {
                result = new ItemList<ColumnInfo>();
            }
            return result;
        }

        /// <summary>
        /// Returns the main table's columns (statement.m), not the select-list columns held in
        /// columns.
        /// </summary>
        public ItemList<ColumnInfo> GetColumns()
        {
            ItemList<ColumnInfo> result = this.GetColumnsForTable(this.GetTableName());
            return result;
        }

        public string GetTableName()
        {
            string result = this.statement.m;
            return result;
        }

        public RM GetSource()
        {
            RM result = this.source;
            return result;
        }

        /// <summary>
        /// The order matters: aliases and table columns must be loaded before any select entry is
        /// resolved. ResolveColumn, including the formula-argument lookup, reads both maps.
        /// </summary>
        private void Initialize()
        {
            KeyEnumerator aliasKeys = this.statement.bey.A();
            while (aliasKeys.pg())
            {
                string alias = (string)aliasKeys.pU();
                this.tableAliases.H(alias.ToLower(), this.statement.bey.G(alias));
            }
            // The main table is always loaded. Join tables are loaded only when the join's W is
            // non-empty.
            this.LoadTable(this.statement.m);
            bool flag = this.statement.bfd.P() > 0;
            if (flag)
            {
                ItemEnumerator<Rb> joins = this.statement.bfd.H();
                try
                {
                    while (joins.MoveNext())
                    {
                        Rb join = joins.Current;
                        flag = (join.W != null && join.W.Length > 0);
                        if (flag)
                        {
                            this.LoadTable(join.W);
                        }
                    }
                }
                finally
                {
                    flag = (joins != null);
                    if (flag)
                    {
                        ((IDisposable)joins).Dispose();
                    }
                }
            }
            // isEditable is true only for an Ra statement that Gl.R accepts. Either this flag or
            // an RF statement selects the table-column path instead of the select-list path.
            this.isEditable = (this.statement is Ra && Gl.R((Ra)this.statement));
            bool flag2 = this.statement is RF;
            flag = (this.isEditable || flag2);
            if (flag)
            {
                // Columns are appended table by table, in the order the map's key enumerator
                // yields them.
                KeyEnumerator tableKeys = this.columnsByTable.A();
                while (tableKeys.pg())
                {
                    string tableName = (string)tableKeys.pU();
                    ItemEnumerator<ColumnInfo> tableColumns = this.columnsByTable.G(tableName).H();
                    try
                    {
                        while (tableColumns.MoveNext())
                        {
                            ColumnInfo column = tableColumns.Current;
                            // For RF statements only the key columns (IsIdentity) are kept; for
                            // editable statements every column is kept.
                            flag = (flag2 && !column.IsIdentity());
                            if (!flag)
                            {
                                this.columns.Add(column);
                            }
                        }
                    }
                    finally
                    {
                        flag = (tableColumns != null);
                        if (flag)
                        {
                            ((IDisposable)tableColumns).Dispose();
                        }
                    }
                }
            }
            else
            {
                // num is the select-list position and is incremented for every entry, even one
                // that produces no column. The third entry therefore gets ordinal 2 in generated
                // metadata.
                int num = 0;
                ItemEnumerator<SelectColumn> selectColumns = this.statement.bez.H();
                try
                {
                    while (selectColumns.MoveNext())
                    {
                        SelectColumn selectColumn = selectColumns.Current;
                        ColumnInfo column = null;
                        bool flag3 = selectColumn.S == wP.Formula;
                        if (flag3)
                        {
                            // When WF finds no formula for the entry's T, column stays null and
                            // the entry adds nothing to columns.
                            uK formula = this.connection.WF(selectColumn.T);
                            flag = (formula != null);
                            if (flag)
                            {
                                uY formulaType = formula.y();
                                // The defaults are size "2000" and scale "6". They are overridden
                                // only for a uR type, where size needs V > 0 and scale accepts any
                                // D >= 0, including 0.
                                string text = "2000";
                                string text2 = string.Concat(6);
                                bool isIdentity = false;
                                flag = (formulaType is uR);
                                if (flag)
                                {
                                    uR sizedType = (uR)formulaType;
                                    flag = (sizedType.V > 0);
                                    if (flag)
                                    {
                                        text = string.Concat(sizedType.V);
                                    }
                                    flag = (sizedType.D >= 0);
                                    if (flag)
                                    {
                                        text2 = string.Concat(sizedType.D);
                                    }
                                    // The identity flag is taken from the formula's first
                                    // argument, resolved as a column. ResolveColumn throws
                                    // QueryException if that argument is not a known column, which
                                    // aborts construction.
                                    ColumnInfo argumentColumn = this.ResolveColumn(formula.q.M().T(0));
                                    isIdentity = argumentColumn.IsIdentity();
                                }
                                // The generated column carries the main table name, the select
                                // entry's V as its name, the formula type's Y as its type, and a
                                // description that includes the formula type's a.
                                AttributeBag attributes = Gl.x(this.connection.Vi(), this.connection.Vo(), this.statement.m, selectColumn.V, text, num, formulaType.Y, isIdentity, false, null, "This column is automatically generated and maps to the formula " + formulaType.a, null, text2, false, null, false);
                                column = new ColumnInfo(attributes);
                            }
                        }
                        else
                        {
                            flag3 = (selectColumn.S == wP.Constant);
                            if (flag3)
                            {
                                RO literal = selectColumn.W;
                                string dataType = "string";
                                // Numeric literals become "int" when int.Parse succeeds, for
                                // example "42". Otherwise they become "double": both "3.5" and
                                // "99999999999" fail int.Parse, the latter by overflow. Boolean
                                // literals become "bool", and everything else stays "string".
                                flag = (literal.U == Ru.Number);
                                if (flag)
                                {
                                    try
                                    {
                                        int.Parse(literal.A);
                                        dataType = "int";
                                    }
                                    catch (Exception)
                                    {
                                        dataType = "double";
                                    }
                                }
                                else
                                {
                                    flag = (literal.U == Ru.Boolean);
                                    if (flag)
                                    {
                                        dataType = "bool";
                                    }
                                }
                                AttributeBag attributes = Gl.I(this.connection.Vi(), this.connection.Vo(), this.statement.m, selectColumn.V, num, dataType, false, false, "This column ia automatically generated and maps to a constant.");
                                column = new ColumnInfo(attributes);
                            }
                            else
                            {
                                // A plain entry must resolve. If it does not, ResolveColumn throws
                                // and the whole schema fails to build.
                                column = this.ResolveColumn(selectColumn);
                            }
                        }
                        flag = (column != null);
                        if (flag)
                        {
                            // The resolved column is a clone, so attaching the select entry here
                            // does not alter the shared table list.
                            column.definition = selectColumn;
                            this.columns.Add(column);
                        }
                        num++;
                    }
                }
                finally
                {
                    flag = (selectColumns != null);
                    if (flag)
                    {
                        ((IDisposable)selectColumns).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the table's entry with a fresh ColumnInfo list built from connection.Fy.
        /// </summary>
        private void LoadTable(string tableName)
        {
            ItemList<AttributeBag> c = this.connection.Fy(tableName);
            this.columnsByTable.H(tableName.ToLower(), TableSchema.CreateColumnInfos(c));
        }

        /// <summary>
        /// Wraps each AttributeBag in a ColumnInfo, keeping the source order.
        /// </summary>
        private static ItemList<ColumnInfo> CreateColumnInfos(ItemList<AttributeBag> attributeList)
        {
            ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
            ItemEnumerator<AttributeBag> enumerator = attributeList.H();
            try
            {
                while (enumerator.MoveNext())
                {
                    AttributeBag attributes = enumerator.Current;
                    ColumnInfo item = new ColumnInfo(attributes);
                    list.Add(item);
                }
            }
            finally
            {
                bool flag = enumerator != null;
                if (flag)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            ItemList<ColumnInfo> result = list;
            return result;
        }

        /// <summary>
        /// Returns a clone of the first candidate for which StringHelper.M(name, GetName()) is
        /// true, or null. Callers can then change the result freely.
        /// </summary>
        private ColumnInfo FindColumn(string name, ItemList<ColumnInfo> candidates)
        {
            ItemEnumerator<ColumnInfo> enumerator = candidates.H();
            bool flag;
            ColumnInfo result;
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnInfo column = enumerator.Current;
                    flag = StringHelper.M(name, column.GetName());
                    if (flag)
                    {
                        result = column.Clone();
                        return result;
                    }
                }
            }
            finally
            {
                flag = (enumerator != null);
                if (flag)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Tries a qualified lookup first, then a search of every loaded table. For example, with
        /// alias "o" for table "Orders", "o.amount" becomes prefix "o". The prefix maps to
        /// "orders", and the search for "amount" runs in that table's columns.
        /// </summary>
        private ColumnInfo ResolveColumn(SelectColumn selectColumn)
        {
            string v = selectColumn.V;
            // Only the first dot splits the name, so everything after it is treated as the column
            // name.
            int num = v.IndexOf('.');
            bool flag = num > -1;
            if (flag)
            {
                string text = StringHelper.w(v, 0, num).ToLower();
                string columnName = StringHelper.j(v, num + 1);
                // A prefix that is not an alias is used as a table name directly.
                flag = this.tableAliases.ContainsKey(text.ToLower());
                if (flag)
                {
                    text = this.tableAliases.G(text).ToLower();
                }
                flag = this.columnsByTable.ContainsKey(text);
                if (flag)
                {
                    ColumnInfo column = this.FindColumn(columnName, this.columnsByTable.G(text));
                    flag = (column != null);
                    if (flag)
                    {
                        ColumnInfo result = column;
                        return result;
                    }
                }
            }
            // Fallback when there is no prefix, or the prefixed lookup failed. The full original
            // text, prefix included, is searched across tables in the map's key order, and the
            // first match wins.
            KeyEnumerator tableKeys = this.columnsByTable.A();
            while (tableKeys.pg())
            {
                string tableName = ((string)tableKeys.pU()).ToLower();
                flag = this.columnsByTable.ContainsKey(tableName);
                if (flag)
                {
                    ColumnInfo column = this.FindColumn(v, this.columnsByTable.G(tableName));
                    flag = (column != null);
                    if (flag)
                    {
                        ColumnInfo result = column;
                        return result;
                    }
                }
            }
            // Reaching here means no loaded table has the column, and construction fails with a
            // QueryException naming it.
            throw Messages.e("QueryException", "The column [{0}] does not exist", new object[]
            {
                v
            });
        }
    }
}
