/*
 * Two readers over rows of attribute items. ResultSetReader turns a column selection plus
 * per-table column metadata into a DataTable schema at construction, then builds one
 * ColumnAccessor per schema row that tells GetValue where to find and how to convert each value of
 * the current row. Its constructor must run ExpandColumns, then BuildSchemaTable, then
 * BuildAccessors, since each step reads state the one before fills (columnEntries, aliasMap,
 * addedColumns, schemaTable). MoveNext walks the loaded list and, when a Cursor is set, pulls
 * further lists from the connection. CallbackDataReader wraps any ReaderBase, forwarding every
 * call and reporting rows, failures and closing to callbacks.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace CalendarEvents
{
    /// <summary>
    /// Decorator over another reader: every member forwards to inner, and only MoveNext and Close
    /// add callback calls around the forwarded work.
    /// </summary>
    internal sealed class CallbackDataReader : ReaderBase
    {
        private ReaderBase inner;
        /// <summary>
        /// Called after each successful advance with inner cast to ProviderReaderBase, so when a
        /// row callback is given the wrapped reader must be of that type; otherwise the cast throws
        /// inside the try, the end callback gets false and the exception propagates.
        /// </summary>
        private System.Action<ProviderReaderBase> onRow;
        /// <summary>
        /// onClose and onError hold the same end callback, so the bool it receives is what tells
        /// the cases apart: true from Close, false from a failure in MoveNext.
        /// </summary>
        private System.Action<bool> onClose;
        private System.Action<bool> onError;
        /// <summary>
        /// Either callback may be null; rows then pass through without notification and Close or
        /// failures raise nothing.
        /// </summary>
        internal CallbackDataReader(ReaderBase reader, System.Action<ProviderReaderBase> rowCallback, System.Action<bool> endCallback)
        {
            this.inner = reader;
            this.onRow = rowCallback;
            this.onClose = this.onError = endCallback;
        }
        public override List<AttributeItemBase> GetColumnList()
        {
            List<AttributeItemBase> columns = this.inner.GetColumnList();
            return columns;
        }
        public override object GetValue(int index)
        {
            object value = this.inner.GetValue(index);
            return value;
        }
        public override bool HasCurrent()
        {
            bool hasCurrent = this.inner.HasCurrent();
            return hasCurrent;
        }
        public override bool MoveNext()
        {
            bool hasRow;
            try
            {
                // The row callback runs only when a row was actually reached, so reaching the end
                // of data raises no row callback.
                hasRow = this.inner.MoveNext();
                if (hasRow && this.onRow != null)
                {
                    this.onRow((ProviderReaderBase)this.inner);
                }
                return hasRow;
            }
            catch (Exception ex)
            {
                // The end callback sees false before the exception propagates; the same callback
                // can still receive true later if the caller then closes the reader.
                if (this.onError != null)
                    this.onError(false);
                throw ex;
            }
        }
        public override void Close()
        {
            // The end callback runs before inner is closed, so inner is still open while the
            // callback executes.
            if (this.onClose != null)
                this.onClose(true);
            this.inner.Close();
        }

        public override System.Data.DataTable GetScriptSchema()
        {
            DataTable schema = this.inner.GetScriptSchema();
            return schema;
        }
        public override bool GetHasRows()
        {
            bool hasRows = this.inner.GetHasRows();
            return hasRows;
        }
        public override int GetResultCount()
        {
            int count = this.inner.GetResultCount();
            return count;
        }
    }
    /// <summary>
    /// One output column produced by ExpandColumns: QualifiedName holds the uppercased lookup text
    /// (TABLE.COLUMN for wildcard expansion, otherwise the uppercased reference text) and
    /// ColumnName the name the column is reported under.
    /// </summary>
    internal class ColumnEntry
    {
        public ColumnEntry()
        {
        }
        internal string QualifiedName = null;
        internal string ColumnName = null;
    }
    /// <summary>
    /// Reader over a list of rows that it casts to DataRecordItem, either read by position through
    /// a key index (vector items) or by name.
    /// </summary>
    internal class ResultSetReader : ReaderBase
    {
        /// <summary>
        /// Culture passed to every conversion of schema attributes in AddSchemaRow and of values in
        /// GetValue.
        /// </summary>
        private string culture = "";
        private bool useAliasNames = false;
        /// <summary>
        /// Starts at -1, so HasCurrent is false until the first MoveNext moves it to 0.
        /// </summary>
        private int rowIndex = -1;
        /// <summary>
        /// Counts every MoveNext made on a non-null list and is never reset, not even when a new
        /// list is paged in; GetValue compares it with connection.P.
        /// </summary>
        private int fetchedCount = 0;
        /// <summary>
        /// Zero-based position for the next schema row; AddSchemaRow advances it and
        /// BuildSchemaTable resets it to 0 when finished.
        /// </summary>
        private int ordinal = 0;
        /// <summary>
        /// Filled only by ExpandColumns and read only by the per-column branch of BuildSchemaTable.
        /// </summary>
        private List<ColumnEntry> columnEntries = new List<ColumnEntry>();
        /// <summary>
        /// Uppercased base names of columns already added to the schema, kept without duplicates
        /// and used by the final check that each requested column was found.
        /// </summary>
        private List<string> addedColumns = new List<string>();
        /// <summary>
        /// Maps a lowercased output column name to the table.column text it came from;
        /// BuildAccessors uses it to send lookups of renamed columns back to the original column.
        /// </summary>
        private Dictionary<string, string> aliasMap = new Dictionary<string, string>();
        /// <summary>
        /// Returns name unchanged if free, otherwise appends 1, 2, ... to the original name (not to
        /// the previous attempt) until the lowercased result is unused, then records it. Example:
        /// with "id" and "id1" taken, "Id" becomes "Id2"; "ID" also collides with "id" since keys
        /// are lowercased. This matters because the schema table's primary key is Id, which
        /// receives the output name, so a duplicate would make DataTable.Rows.Add throw.
        /// </summary>
        private string MakeUniqueAlias(string name, string source)
        {
            string alias = name;
            int suffix = 1;
            while (this.aliasMap.ContainsKey(alias.ToLowerInvariant()))
            {
                alias = name + suffix;
                suffix++;
            }
            this.aliasMap[alias.ToLowerInvariant()] = source;
            return alias;
        }
        private DataConnection connection;
        private List<AttributeItemBase> rows;
        private DataTable schemaTable;
        internal TableSource SourceTable;
        /// <summary>
        /// Holds one accessor per schema row in schema order, so an ordinal passed to GetValue
        /// indexes both.
        /// </summary>
        private ColumnAccessor[] accessors;
        public ResultSetReader(List<AttributeItemBase> rows, StringMap<string, ItemList<AttributeItemBase>> tables, TableSource source, DataConnection connection)
            : this(rows, tables, source, connection, false)
        {

        }
        /// <summary>
        /// Both rows and connection must be non-null: connection is dereferenced here and
        /// BuildAccessors reads rows.Count. Culture is read first because schema building converts
        /// attributes with it.
        /// </summary>
        public ResultSetReader(List<AttributeItemBase> rows, StringMap<string, ItemList<AttributeItemBase>> tables, TableSource source, DataConnection connection, bool useAliasNames)
        {
            this.rows = rows;
            this.SourceTable = source;
            this.connection = connection;
            this.useAliasNames = useAliasNames;
            this.culture = connection.c("culture");
            if (source is SelectDefinition)
            {
                ExpandColumns((SelectDefinition)source, tables);
            }
            // Without column metadata, a single entry keyed by the lowercased source name is built
            // from the rows themselves, so the schema steps below can always find the source
            // table.
            if (tables == null || tables.Count == 0)
            {
                ItemList<AttributeItemBase> columns = SchemaRows.BuildColumnSchemas(this.connection.aC(), this.connection.aH(), (ItemList<AttributeItemBase>)rows, source);
                tables = new StringMap<string, ItemList<AttributeItemBase>>();
                tables.O(source.m.ToLowerInvariant(), columns);
            }
            this.schemaTable = BuildSchemaTable(tables, source);
            // Built last because each accessor reads a finished schema row and the first data row.
            this.accessors = BuildAccessors();
        }
        public override DataTable GetScriptSchema()
        {
            DataTable schema = this.schemaTable;
            return schema;
        }
        /// <summary>
        /// Does its work only when ValidateWildcardColumn returns false. Each reference's text in d
        /// is split at its last dot into table and column, with the table defaulting to the
        /// select's own name. A "*" column expands to every column of that table, once per table
        /// even if several references ask for it; an unknown table throws. Example: "e.*" over
        /// columns Name and Id adds E.NAME and E.ID, reported as Name and Id.
        /// </summary>
        private void ExpandColumns(SelectDefinition select, StringMap<string, ItemList<AttributeItemBase>> tables)
        {
            if (!SchemaRows.ValidateWildcardColumn(select))
            {
                Dictionary<string, int> expandedTables = new Dictionary<string, int>();
                for (int index = 0; index < select.v.Count; index++)
                {
                    ColumnRef column = select.v[index];
                    string tableName = ((TableSource)select).m;
                    string columnName = column.d;
                    int dot = column.d.LastIndexOf(".");
                    if (dot > -1)
                    {
                        tableName = column.d.Substring(0, dot);
                        columnName = column.d.Substring(dot + 1);
                    }
                    if (columnName.Equals("*"))
                    {
                        // tables is keyed by lowercase names, so the key returned by K is
                        // lowercased before both the duplicate check and the lookup.
                        string tableKey = ConnectionStringCodec.K(select, tableName);
                        if (!expandedTables.ContainsKey(tableKey.ToLower()))
                        {
                            expandedTables.Add(tableKey.ToLower(), 1);
                            ItemList<AttributeItemBase> tableColumns = tables.A(tableKey.ToLower());
                            if (tableColumns == null)
                            {
                                throw new System.Exception("Unknown table [" + tableName + "] encountered.");
                            }
                            ItemEnumerator<AttributeItemBase> items = tableColumns.m();
                            try
                            {
                                while (items.MoveNext())
                                {
                                    AttributeItemBase item = items.Current;
                                    string name = SchemaRows.GetColumnName(item);
                                    ColumnEntry entry = new ColumnEntry();
                                    entry.QualifiedName = tableName.ToUpper() + "." + name.ToUpper();
                                    entry.ColumnName = name;
                                    this.columnEntries.Add(entry);
                                }
                            }
                            finally
                            {
                                // Disposing in finally releases the enumerator even when
                                // GetColumnName throws part way through.
                                if (items != null)
                                {
                                    ((IDisposable)items).Dispose();
                                }
                            }
                        }
                    }
                    else
                    {
                        ColumnEntry entry = new ColumnEntry();
                        entry.QualifiedName = column.d.ToUpper();
                        entry.ColumnName = column.o;
                        this.columnEntries.Add(entry);
                    }
                }
            }
        }
        /// <summary>
        /// Adds one schema row for an output column: ColumnName and Id get columnName, Ordinal and
        /// ColumnOrdinal get the current zero-based ordinal, ORDINAL_POSITION gets ordinal + 1, and
        /// every other schema column is filled from the item attribute of the same name converted
        /// to that column's DataType using culture. Example: the third column added gets Ordinal 2
        /// and ORDINAL_POSITION 3. baseName is recorded uppercased, at most once, for the final
        /// existence check.
        /// </summary>
        private void AddSchemaRow(string columnName, string baseName, DataTable schema, AttributeItemBase item)
        {
            if (!this.addedColumns.Contains(baseName.ToUpper()))
            {
                this.addedColumns.Add(baseName.ToUpper());
            }
            DataRow row = schema.NewRow();
            foreach (DataColumn column in schema.Columns)
            {
                string name = column.ColumnName;
                if (name.Equals("ColumnName") || name.Equals("Id"))
                {
                    row[name] = columnName;
                }
                else
                {
                    if (name.Equals("Ordinal") || name.Equals("ColumnOrdinal"))
                    {
                        row[name] = this.ordinal;
                    }
                    else 
                    {
                        if (name.Equals("ORDINAL_POSITION"))
                        {
                            row[name] = this.ordinal + 1;
                        }
                        else 
                        {
                            row[name] = ConnectionStringCodec.g(item.GetAttr(name), column.DataType, this.culture);
                        }
                    }
                }
            }
            schema.Rows.Add(row);
            // Advanced after the row is added so the next column receives the next position.
            this.ordinal++;
        }
        /// <summary>
        /// Creates the schema columns from the parallel arrays SchemaRows.ColumnNames and
        /// ColumnTypes, chooses which columns to add by source kind (filter table, lone "*", or
        /// listed columns), then checks that every requested column was added.
        /// </summary>
        private DataTable BuildSchemaTable(StringMap<string, ItemList<AttributeItemBase>> tables, TableSource source)
        {
            DataTable schema = new DataTable();
            for (int index = 0; index < SchemaRows.ColumnNames.Length; index++) 
            {
                DataColumn column = new DataColumn(SchemaRows.ColumnNames[index], SchemaRows.ColumnTypes[index]);
                schema.Columns.Add(column);
            }
            // Id is the primary key, so two rows with the same output name would make Rows.Add
            // throw; that is why joined columns are renamed through MakeUniqueAlias.
            schema.PrimaryKey = new DataColumn[]
            {
            schema.Columns["Id"]
            };
            // For a FilterTable with requested columns (B() positive), each request adds the first
            // column whose name matches case-insensitively, in request order; unmatched requests
            // are skipped here and caught by the final check. With no requested columns, only
            // columns whose IsKey attribute parses true are added.
            if (source is FilterTable)
            {
                List<AttributeItemBase> columns = (List<AttributeItemBase>)tables.A(source.m.ToLower());
                if (source.v.B() > 0)
                {
                    ItemEnumerator<ColumnRef> requested = source.v.m();
                    try
                    {
                        while (requested.MoveNext()) 
                        {
                            ColumnRef column = requested.Current;
                            foreach (AttributeItemBase item in columns)
                            {
                                string name = item.GetAttr("ColumnName");
                                if (string.Compare(name, column.d, true) == 0)
                                {
                                    this.AddSchemaRow(name, name, schema, item);
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (requested != null)
                        {
                            ((IDisposable)requested).Dispose();
                        }
                    }
                }
                else
                {
                    foreach (AttributeItemBase item in columns)
                    {
                        bool isKey = ConnectionStringCodec.H(item.GetAttr("IsKey"));
                        if (isKey)
                        {
                            string name = item.GetAttr("ColumnName");
                            this.AddSchemaRow(name, name, schema, item);
                        }
                    }
                }
            }
            else 
            {
                // A lone "*": without joins (b null or B() below 1) every source column is added
                // in metadata order; with joins every column of every table in tables is added,
                // renamed so names stay unique.
                if (source.v.Count == 1 && source.v[0].d.Equals("*"))
                {
                    AttributeItemBase item = null;
                    if (source.b == null || source.b.B() < 1)
                    {
                        List<AttributeItemBase> columns = (List<AttributeItemBase>)tables.A(source.m.ToLowerInvariant());
                        for (int index = 0; index < columns.Count; index++)
                        {
                            item = columns[index];
                            string name = item.GetAttr("ColumnName");
                            this.AddSchemaRow(name, name, schema, item);
                        }
                    }
                    else
                    {
                        foreach (DictionaryEntry tableEntry in tables)
                        {
                            string tableName = (string)tableEntry.Key;
                            string alias = tableName;
                            ItemList<AttributeItemBase> tableColumns = (ItemList<AttributeItemBase>)tableEntry.Value;
                            // The alias is the value of the last J entry whose key equals the
                            // table name case-insensitively and whose value is non-empty; with no
                            // such entry the table name itself is used.
                            foreach (DictionaryEntry aliasEntry in source.J)
                            {
                                bool sameTable = ((string)aliasEntry.Key).Equals(tableName, System.StringComparison.InvariantCultureIgnoreCase);
                                if (sameTable)
                                {
                                    bool hasAlias = aliasEntry.Value != null && !((string)aliasEntry.Value).Equals("");
                                    if (hasAlias)
                                    {
                                        alias = (string)aliasEntry.Value;
                                    }
                                }
                            }
                            for (int index = 0; index < tableColumns.Count; index++)
                            {
                                item = new DataRecordItem(DataRecordHelper.L(((DataRecordItem)tableColumns[index]).T(), false));
                                ((DataRecordItem)item).u(true);
                                string name = item.GetAttr("ColumnName");
                                // Example: tables a and b both have Id; the first one enumerated
                                // keeps Id, the second becomes Id1, each mapped to its own alias
                                // plus ".Id". The original column and table names are stored as
                                // attributes so the accessor can still reach the real value.
                                string uniqueName = this.MakeUniqueAlias(name, alias + "." + name);
                                item.SetAttr("ColumnName", uniqueName);
                                item.SetAttr("BaseColumnName", name);
                                item.SetAttr("BaseTableName", tableName);
                                this.AddSchemaRow(uniqueName, name, schema, item);
                            }
                        }
                    }
                }
                else
                {
                    // Otherwise each expanded entry is resolved in turn as a formula, then as a
                    // constant, then against table metadata. An entry no path resolves adds no row
                    // and fails the final check unless its name was already recorded.
                    foreach (ColumnEntry current in this.columnEntries)
                    {
                        FormulaDefinition formula = null;
                        if (this.connection != null)
                        {
                            formula = this.connection.NR(current.ColumnName);
                        }
                        // Size defaults to "2000" and scale to "6"; they change only when the
                        // formula info is a SizeInfo with i above 0 or F at least 0 respectively.
                        // For a SizeInfo, IsKey comes from the source column matching the
                        // formula's first target (H.B().L(0)), the last match winning.
                        if (formula != null)
                        {
                            FormulaInfo info = formula.u();
                            string size = "2000";
                            string scale = 6.ToString();
                            bool isKey = false;
                            if (info is SizeInfo)
                            {
                                SizeInfo sizeInfo = (SizeInfo)info;
                                if (sizeInfo.i > 0)
                                {
                                    size = sizeInfo.i.ToString();
                                }
                                if (sizeInfo.F >= 0)
                                {
                                    scale = sizeInfo.F.ToString();
                                }
                                List<AttributeItemBase> columns = (List<AttributeItemBase>)tables.A(source.m.ToLowerInvariant());
                                ColumnRef target = formula.H.B().L(0);
                                foreach (AttributeItemBase column in columns)
                                {
                                    if (string.Compare(column.GetAttr("ColumnName"), target.d, true) == 0)
                                    {
                                        isKey = ValueParser.ParseBool(column.GetAttr("IsKey"));
                                    }
                                }
                            }
                            // Info that is not a SizeInfo keeps the default size and scale with
                            // isKey false; info.L supplies the column type and info.X appears in
                            // the description.
                            AttributeItemBase schemaItem = SchemaRows.BuildColumnSchemaDetailed(this.connection.aC(), this.connection.aH(), source.m, current.QualifiedName, size, this.ordinal, info.L, isKey, false, null, "This column is automatically generated and maps to the formula " + info.X, null, scale, false, null, false);
                            this.AddSchemaRow(current.ColumnName, current.QualifiedName, schema, schemaItem);
                        }
                        else
                        {
                            ParamToken constant = null;
                            if (this.connection != null)
                            {
                                constant = this.connection.Nv(current.ColumnName);
                            }
                            // Type name inferred from the constant token: a number int.TryParse
                            // accepts gives "int", any other number "double", a Boolean token
                            // "bool", anything else "string". Example: "42" gives int, "4.5"
                            // double, and "2147483648" double because it overflows int.
                            if (constant != null)
                            {
                                string typeName = "string";
                                if (constant.m == TokenKind.Number)
                                {
                                    int num;
                                    if (int.TryParse(constant.s, out num))
                                    {
                                        typeName = "int";
                                    }
                                    else
                                    {
                                        typeName = "double";
                                    }
                                }
                                else
                                {
                                    if (constant.m == TokenKind.Boolean)
                                    {
                                        typeName = "bool";
                                    }
                                }
                                AttributeItemBase schemaItem = SchemaRows.CreateColumnSchemaWithDescription(this.connection.aC(), this.connection.aH(), source.m, current.ColumnName, this.ordinal, typeName, false, false, "This column ia automatically generated and maps to a constant.");
                                this.AddSchemaRow(current.ColumnName, current.QualifiedName, schema, schemaItem);
                            }
                            else
                            {
                                // Without joins, the entry's QualifiedName must equal a source
                                // column name case-insensitively; the first match is added under
                                // ColumnName.
                                if (source.b == null || source.b.B() < 1)
                                {
                                    List<AttributeItemBase> columns = (List<AttributeItemBase>)tables.A(source.m.ToLowerInvariant());
                                    for (int index = 0; index < columns.Count; index++)
                                    {
                                        AttributeItemBase item = columns[index];
                                        if (string.Compare(item.GetAttr("ColumnName"), current.QualifiedName, true) == 0)
                                        {
                                            this.AddSchemaRow(current.ColumnName, current.QualifiedName, schema, item);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With joins, every table is searched for a column whose
                                    // alias.column equals QualifiedName case-insensitively; the
                                    // break only ends the search inside one table. The unique name
                                    // starts from ColumnName and is mapped to the real table name
                                    // rather than the alias.
                                    foreach (DictionaryEntry tableEntry in tables)
                                    {
                                        string tableName = (string)tableEntry.Key;
                                        string alias = tableName;
                                        ItemList<AttributeItemBase> tableColumns = (ItemList<AttributeItemBase>)tableEntry.Value;
                                        foreach (DictionaryEntry aliasEntry in source.J)
                                        {
                                            bool sameTable = ((string)aliasEntry.Key).Equals(tableName, System.StringComparison.InvariantCultureIgnoreCase);
                                            if (sameTable)
                                            {
                                                bool hasAlias = aliasEntry.Value != null && !((string)aliasEntry.Value).Equals("");
                                                if (hasAlias)
                                                {
                                                    alias = (string)aliasEntry.Value;
                                                }
                                            }
                                        }
                                        for (int index = 0; index < tableColumns.Count; index++)
                                        {
                                            AttributeItemBase item = new DataRecordItem(DataRecordHelper.L(((DataRecordItem)tableColumns[index]).T(), false));
                                            ((DataRecordItem)item).u(true);
                                            string name = item.GetAttr("ColumnName");
                                            bool matches = string.Compare(alias + "." + name, current.QualifiedName, true) == 0;
                                            if (matches)
                                            {
                                                string uniqueName = this.MakeUniqueAlias(current.ColumnName, tableName + "." + name);
                                                item.SetAttr("ColumnName", uniqueName);
                                                item.SetAttr("BaseColumnName", name);
                                                item.SetAttr("BaseTableName", tableName);
                                                this.AddSchemaRow(uniqueName, name, schema, item);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Final check: each requested column must have been recorded, either by its part after
            // the last dot or by its full text, both uppercased; "*" is exempt. Example: "x.Foo"
            // passes if FOO or X.FOO was recorded. Otherwise the result of ErrorFactory2.m with
            // 400 is thrown and construction fails.
            ItemEnumerator<ColumnRef> selected = source.v.m();
            try
            {
                while (selected.MoveNext())
                {
                    ColumnRef column = selected.Current;
                    string name = (column.d.LastIndexOf(".") != -1) ? column.d.Substring(column.d.LastIndexOf(".") + 1) : column.d;
                    if (!this.addedColumns.Contains(name.ToUpper()) && !name.Equals("*") && !this.addedColumns.Contains(column.d.ToUpper()))
                    {
                        throw ErrorFactory2.m(400, "Column \"" + column.d + "\" doesn't exist.");
                    }
                }
            }
            finally
            {
                if (selected != null)
                {
                    ((IDisposable)selected).Dispose();
                }
            }
            // Reset so any later schema rows are numbered from zero again.
            this.ordinal = 0;
            return schema;
        }
        /// <summary>
        /// True only when a list is loaded and rowIndex lies in [0, rows.Count): false before the
        /// first MoveNext, past the end, and after Close.
        /// </summary>
        public override bool HasCurrent()
        {
            bool hasCurrent;
            if (this.rows == null)
            {
                hasCurrent = false;
            }
            else
            {
                if (this.rowIndex < 0)
                {
                    hasCurrent = false;
                }
                else
                {
                    if (this.rowIndex >= this.rows.Count)
                    {
                        hasCurrent = false;
                    }
                    else
                    {
                        hasCurrent = true;
                    }
                }
            }
            return hasCurrent;
        }
        /// <summary>
        /// Advances one row. Example: with three loaded rows and rowIndex 2, rowIndex becomes 3; if
        /// a Cursor is set the list is replaced by what connection.TG returns and rowIndex restarts
        /// at 0, otherwise false is returned. Key positions are refreshed from the new first row
        /// when it is a vector item, since they can differ between lists.
        /// </summary>
        public override bool MoveNext()
        {
            bool hasRow;
            if (this.rows == null)
            {
                hasRow = false;
            }
            else
            {
                this.rowIndex++;
                this.fetchedCount++;
                if (this.rowIndex >= this.rows.Count && this.Cursor != null)
                {
                    this.rows = (List<AttributeItemBase>)this.connection.TG(this);
                    if (this.rows.Count > 0)
                    {
                        DataRecordItem first = (DataRecordItem)this.rows[0];
                        if (first.IsVectorItem())
                        {
                            this.UpdateKeyIndexes(first.GetKeyIndex());
                        }
                    }
                    this.rowIndex = 0;
                }
                hasRow = (this.rowIndex < this.rows.Count);
            }
            return hasRow;
        }
        /// <summary>
        /// Drops rows and schema; afterwards HasCurrent and MoveNext return false and GetColumnList
        /// returns an empty list.
        /// </summary>
        public override void Close()
        {
            this.rows = null;
            this.schemaTable = null;
            this.rowIndex = -1;
        }
        /// <summary>
        /// Builds a fresh column item per schema row on every call, in schema order.
        /// </summary>
        public override List<AttributeItemBase> GetColumnList()
        {
            List<AttributeItemBase> result;
            if (this.schemaTable == null)
            {
                result = new List<AttributeItemBase>();
            }
            else
            {
                List<AttributeItemBase> list = new List<AttributeItemBase>();
                foreach (DataRow row in this.schemaTable.Rows)
                {
                    list.Add(this.ToColumnItem(row));
                }
                result = list;
            }
            return result;
        }
        /// <summary>
        /// A DBNull BaseTableName becomes "" and a DBNull IsKey becomes false. IsReadOnly and
        /// IsExpression are read only when the schema has those columns; IsExpression defaults to
        /// "false" and is stored lowercased. The first two arguments are fixed strings and the
        /// description is always empty.
        /// </summary>
        private AttributeItemBase ToColumnItem(DataRow row)
        {
            string columnName = (string)row["ColumnName"];
            string tableName = (row["BaseTableName"] == System.DBNull.Value) ? "" : ((string)row["BaseTableName"]);
            bool isKey = row["IsKey"] != System.DBNull.Value && (bool)row["IsKey"];
            int position = (int)row["ColumnOrdinal"];
            string typeName = ConnectionStringCodec.V((System.Type)row["DataType"]);
            bool isReadOnly = row.Table.Columns.Contains("IsReadOnly") && ValueParser.ParseBool(System.Convert.ToString(row["IsReadOnly"]).ToLowerInvariant());
            string description = "";
            AttributeItemBase item = SchemaRows.CreateColumnSchemaWithDescription("EvdeFen", "GoogleApps", tableName, columnName, position, typeName, isKey, isReadOnly, description);
            item.SetAttr("IsExpression", row.Table.Columns.Contains("IsExpression") ? row["IsExpression"].ToString().ToLowerInvariant() : "false");
            return item;
        }
        /// <summary>
        /// When the first row is a vector item its key index gives value positions; otherwise
        /// values are looked up by name. The per-table cache keeps connection.ar to at most one
        /// call per base table.
        /// </summary>
        private ColumnAccessor[] BuildAccessors()
        {
            ColumnAccessor[] array = new ColumnAccessor[this.schemaTable.Rows.Count];
            System.Collections.Hashtable keyIndex = null;
            if (this.rows.Count > 0)
            {
                DataRecordItem first = (DataRecordItem)this.rows[0];
                if (first.IsVectorItem())
                {
                    keyIndex = first.GetKeyIndex();
                }
            }
            Dictionary<string, List<AttributeItemBase>> tableColumnsCache = new Dictionary<string, List<AttributeItemBase>>();
            for (int i = 0; i < this.schemaTable.Rows.Count; i++)
            {
                ColumnAccessor accessor = new ColumnAccessor();
                DataRow dataRow = this.schemaTable.Rows[i];
                // V starts as the base column name and h as the lowercased output name, each ""
                // when missing. Later steps overwrite V, the last applicable one winning: alias
                // map source, output name when the registry is initialized for a non-sys_ source,
                // output name when useAliasNames, then InternalColumnName from base table
                // metadata.
                accessor.V = (dataRow["basecolumnname"] as string);
                accessor.h = (dataRow["columnname"] as string);
                accessor.t = !this.useAliasNames;
                if (string.IsNullOrEmpty(accessor.V))
                {
                    accessor.V = string.Empty;
                }
                if (string.IsNullOrEmpty(accessor.h))
                {
                    accessor.h = string.Empty;
                }
                accessor.h = accessor.h.ToLowerInvariant();
                // Example: a joined column renamed Id1 gets V set back to the table.column text
                // recorded for it.
                if (this.aliasMap.Count > 0 && this.aliasMap.ContainsKey(accessor.h))
                {
                    accessor.V = this.aliasMap[accessor.h];
                }
                if (GoogleProviderRegistry.IsInitialized && this.SourceTable != null && !this.SourceTable.m.StartsWith("sys_"))
                {
                    accessor.V = accessor.h;
                }
                if (this.useAliasNames)
                {
                    accessor.V = accessor.h;
                }
                // Runs only with the UseInternalName option and a base table not starting with
                // sys_ (case-insensitive); the first column matching V case-insensitively that has
                // a non-empty InternalColumnName replaces V.
                if (this.connection != null && !string.IsNullOrEmpty(dataRow["BaseTableName"] as string) && GoogleProviderRegistry.ProviderOptions.B("UseInternalName"))
                {
                    string tableName = dataRow["BaseTableName"] as string;
                    if (!tableName.ToLower().StartsWith("sys_"))
                    {
                        List<AttributeItemBase> list = null;
                        if (tableColumnsCache.ContainsKey(tableName))
                        {
                            list = tableColumnsCache[tableName];
                        }
                        else
                        {
                            list = (List<AttributeItemBase>)this.connection.ar(tableName, SchemaProvider.LookupMode.Columns);
                            tableColumnsCache.Add(tableName, list);
                        }
                        foreach (AttributeItemBase column in list)
                        {
                            if (string.Compare(accessor.V, SchemaRows.GetColumnName(column), true) == 0)
                            {
                                string internalName = column.GetAttr("InternalColumnName");
                                if (!string.IsNullOrEmpty(internalName))
                                {
                                    accessor.V = internalName;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (this.connection != null)
                {
                    accessor.bkw = this.connection.NR(accessor.h);
                }
                // t starts as !useAliasNames; if set, it stays true only when the registry is not
                // initialized or the source table starts with sys_, or when the formula's u().X
                // equals "SCOPE_IDENTITY". GetValue evaluates the formula only while t is true.
                if (accessor.t)
                {
                    accessor.t = (!GoogleProviderRegistry.IsInitialized || this.SourceTable.m.ToLower().StartsWith("sys_"));
                    if (accessor.bkw != null)
                    {
                        accessor.t |= accessor.bkw.u().X.Equals("SCOPE_IDENTITY");
                    }
                }
                // O is computed only when there is no key index; if Xq gives null for V, V is
                // replaced by Lj(V) and Xq is retried. With a key index, O is left unset here.
                if (keyIndex == null && (accessor.O = NameNormalizer.Xq(accessor.V)) == null)
                {
                    accessor.V = StringUtil2.Lj(accessor.V);
                    accessor.O = NameNormalizer.Xq(accessor.V);
                }
                // SystemDataType takes precedence over DataType; a missing or DBNull value leaves
                // the type name "string".
                System.Type type = typeof(string);
                if (dataRow.Table.Columns.Contains("SystemDataType"))
                {
                    type = (dataRow["SystemDataType"] as System.Type);
                }
                else
                {
                    if (dataRow.Table.Columns.Contains("DataType"))
                    {
                        type = (dataRow["DataType"] as System.Type);
                    }
                }
                if (type != null)
                {
                    accessor.c = ConnectionStringCodec.V(type);
                }
                else
                {
                    accessor.c = "string";
                }
                // a becomes V's position in the key index, looked up lowercased, or -1 when the
                // name is absent or rows are not vector items.
                if (keyIndex != null)
                {
                    object position = keyIndex[accessor.V.ToLowerInvariant()];
                    if (position != null)
                    {
                        accessor.a = (int)position;
                    }
                    else
                    {
                        accessor.a = -1;
                    }
                }
                else
                {
                    accessor.a = -1;
                }
                int columnSize = (int)dataRow["ColumnSize"];
                bool isKey = ValueParser.ParseBool(dataRow["IsKey"].ToString());
                // l is set only for non-key string columns whose ColumnSize is at least the
                // 17-character text GetValue returns for them, and only on a connection whose bmf
                // is true.
                if (this.connection != null && this.connection.bmf && !isKey && accessor.c.ToLower().Equals("string") && columnSize >= "N/A-Trial Version".Length)
                {
                    accessor.l = true;
                }
                if (this.connection != null)
                {
                    accessor.bkx = this.connection.Nv(accessor.h);
                }
                // B uses the same registry and sys_ test as t; GetValue falls back to a constant
                // only while B is true.
                accessor.B = (!GoogleProviderRegistry.IsInitialized || this.SourceTable.m.ToLower().StartsWith("sys_"));
                // NumericScale is unboxed directly as int, so every schema row must carry an int
                // there.
                accessor.e = (int)dataRow["NumericScale"];
                // C marks columns whose type name is "type"; GetValue turns their text into a
                // value through ConnectionStringCodec.c instead of the general conversion.
                accessor.C = accessor.c.Equals("type");
                array[i] = accessor;
            }
            return array;
        }
        /// <summary>
        /// Recomputes each accessor's position from the key index of a newly loaded list so
        /// GetValue reads the right slot; names missing from the index get -1.
        /// </summary>
        private void UpdateKeyIndexes(System.Collections.Hashtable keyIndex)
        {
            ColumnAccessor[] array = this.accessors;
            for (int i = 0; i < array.Length; i++)
            {
                ColumnAccessor accessor = array[i];
                object position = keyIndex[accessor.V.ToLowerInvariant()];
                if (position != null)
                {
                    accessor.a = (int)position;
                }
                else
                {
                    accessor.a = -1;
                }
            }
        }
        /// <summary>
        /// The caller must be on a row, since rowIndex indexes rows directly. Flagged accessors
        /// return the fixed text once fetchedCount exceeds connection.P. Otherwise raw text comes
        /// from the value list at position a (null when the list is shorter) or, for non-vector
        /// rows, by name through O; a vector row with a at -1 leaves text null.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            ColumnAccessor accessor = this.accessors[ordinal];
            string text = null;
            object obj = null;
            object result;
            if (accessor.l && this.fetchedCount > this.connection.P)
            {
                result = "N/A-Trial Version";
            }
            else
            {
                AttributeItemBase item = this.rows[this.rowIndex];
                if (accessor.a > -1)
                {
                    System.Collections.ArrayList values = ((DataRecordItem)item).GetValues();
                    if (values.Count > accessor.a)
                    {
                        text = (string)values[accessor.a];
                    }
                }
                else
                {
                    if (!item.IsVectorItem())
                    {
                        text = ((DataRecordItem)item).T().tk(accessor.O, true);
                    }
                }
                // A formula value replaces the raw text when t is set; a constant is used only
                // when no formula produced a value and B is set.
                if (accessor.bkw != null && accessor.t)
                {
                    obj = (text = accessor.bkw.s(item));
                }
                if (obj == null && accessor.bkx != null && accessor.B)
                {
                    obj = (text = accessor.bkx.s);
                }
                // For type columns, empty text returns typeof(string) at once and skips rounding.
                if (accessor.C)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        result = typeof(string);
                        return result;
                    }
                    obj = ConnectionStringCodec.c(text);
                }
                else
                {
                    // All other values go through ConnectionStringCodec.w with the type name,
                    // culture and the connection's aP() result, which counts as false without a
                    // connection.
                    bool flag = this.connection != null && this.connection.aP();
                    obj = ConnectionStringCodec.w(text, accessor.c, this.culture, flag);
                }
                // Unless scale is 255, doubles are rounded to the scale clamped to 0..15 and
                // decimals to 0..28, the digit ranges Math.Round accepts. Example: scale 2 turns
                // 3.14159 into 3.14; scale -1 rounds to 0 places.
                if (accessor.e != 255)
                {
                    if (obj is double)
                    {
                        double value = (double)obj;
                        obj = System.Math.Round(value, System.Math.Min(System.Math.Max(0, accessor.e), 15));
                    }
                    else
                    {
                        if (obj is decimal)
                        {
                            decimal value2 = (decimal)obj;
                            obj = System.Math.Round(value2, System.Math.Min(System.Math.Max(0, accessor.e), 28));
                        }
                    }
                }
                result = obj;
            }
            return result;
        }
        /// <summary>
        /// Reflects only the currently loaded list, which MoveNext replaces when it pages through a
        /// Cursor.
        /// </summary>
        public override bool GetHasRows()
        {
            bool hasRows = this.rows.Count > 0;
            return hasRows;
        }
        /// <summary>
        /// Counts the loaded list only, not rows a Cursor may still supply.
        /// </summary>
        public override int GetResultCount()
        {
            int count = this.rows.Count;
            return count;
        }
    }

}
