/*
 * Presents a list of HOT rows as a data reader with an ADO.NET-style schema table. The constructor
 * first expands wildcard selections for ExternalTable queries into selectedColumns. It then builds
 * the schema from column metadata, rejecting unknown selected names, and precomputes one
 * ColumnInfo2 per schema row describing where and how each value is fetched. MoveNext walks
 * currentRows and asks the connection for further pages when a page runs out. GetValue reads the
 * current row through the precomputed ColumnInfo2, applying formula and constant overrides, type
 * conversion and rounding, so MoveNext must be called before the first GetValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using comp20;
using RXJC;
using cos460;
using VVY;
using cos700;
using cosm500;
using cos30s;
using cosm900E0;

namespace cos160P
{
    internal class ScriptDataReader : DataReaderBase
    {
        private CacheConnection connection;
        /// <summary>
        /// Page being read: replaced by each page fetched in MoveNext and set to null by Close.
        /// </summary>
        private List<HOT> currentRows;
        private DataTable schemaTable;
        /// <summary>
        /// Read by BuildColumnInfos, whose checks of whether its l starts with "sys_" decide the
        /// base names and the formula and field flags.
        /// </summary>
        internal QueryBase source;
        /// <summary>
        /// One entry per schema row, in schema order, indexed by the ordinal passed to GetValue.
        /// </summary>
        private ColumnInfo2[] columnInfos;

        // Append a suffix to name to avoid name collisions for duplicate backend property names
        private string GetUniqueColumnName(string name, string value) {
            string result = name;
            int length = 1;
            // Keys are lower-cased, so names collide regardless of case. Example: with "id"
            // already taken, "Id" becomes "Id1", and if "id1" is taken too, "Id2".
            while (renamedColumns.ContainsKey(result.ToLowerInvariant())) {
                result = name + length;
                length++;
            }
            // BuildColumnInfos reads this mapping back to give the renamed column its qualified
            // "table.column" base name.
            renamedColumns[result.ToLowerInvariant()] = value;
            return result;
        }
        
        /// <summary>
        /// Same as the full constructor with useInternalName false.
        /// </summary>
        public ScriptDataReader(List<HOT> rows, EntityMap<string, RowList<HOT>> allColumns, QueryBase queryItem, CacheConnection resultsHandler)
            : this(rows, allColumns, queryItem, resultsHandler, false) {
        }
        /// <summary>
        /// Starts before the first row, so HasCurrent is false and MoveNext must run before
        /// GetValue.
        /// </summary>
        private int position = -1;
        /// <summary>
        /// Counts every MoveNext across all pages, unlike position, which restarts at 0 on each
        /// page. GetValue compares it with maxResults.
        /// </summary>
        private int rowsRead = 0;
        /// <summary>
        /// Running schema ordinal used by AddSchemaRow and the formula branch of BuildSchemaTable.
        /// BuildSchemaTable resets it to 0 when it finishes.
        /// </summary>
        private int ordinal = 0;
        /// <summary>
        /// Filled only by ExpandSelectedColumns, so it stays empty for queries that are not
        /// ExternalTable. The explicit-column branch of BuildSchemaTable iterates it.
        /// </summary>
        private List<ColumnInfo> selectedColumns = new List<ColumnInfo>();
        /// <summary>
        /// Upper-cased aliases of every schema row added, used by the final name check in
        /// BuildSchemaTable.
        /// </summary>
        private List<string> columnAliases = new List<string>();
        /// <summary>
        /// Lower-cased unique column name mapped to its "tableKey.column" origin; filled by
        /// GetUniqueColumnName.
        /// </summary>
        private Dictionary<string, string> renamedColumns = new Dictionary<string, string>();
        private string culture = "";

        // True if we don't need to use the backend analyzed column names
        private bool useInternalName = false;

        public ScriptDataReader(List<HOT> rows, EntityMap<string, RowList<HOT>> allColumns, QueryBase queryItem, CacheConnection resultsHandler,
            bool useInternalName) {
            currentRows = rows;
            source = queryItem;
            connection = resultsHandler;
            this.useInternalName = useInternalName;
            // Read before the schema is built because AddSchemaRow converts attribute values with
            // this culture.
            culture = resultsHandler.GetProperty("culture");

            // Has to run before BuildSchemaTable, whose explicit-column branch reads
            // selectedColumns.
            if (queryItem is ExternalTable) {
                ExpandSelectedColumns((ExternalTable) queryItem, allColumns);
            }

            // With no metadata supplied, the columns are derived from the rows themselves and
            // stored under the lower-cased queryItem.l, the key BuildSchemaTable looks up in the
            // single-table cases.
            if (allColumns == null || allColumns.Count == 0) {
                var analyzedColumns = SchemaHelper.BuildColumnRows(connection.GetCatalogName(), connection.GetSchemaName(), (RowList<HOT>) rows, queryItem);
                allColumns = new EntityMap<string, RowList<HOT>>();
                allColumns.W(queryItem.l.ToLowerInvariant(), analyzedColumns);
            }
            
            schemaTable = BuildSchemaTable(allColumns, queryItem);
            // Must follow BuildSchemaTable: it walks schemaTable rows and inspects currentRows[0]
            // for vector rows.
            columnInfos = BuildColumnInfos();
        }

        public override DataTable GetScriptSchema() {
            // The same table instance is returned each time, and it is null after Close.
            DataTable result = schemaTable;
            return result;
        }

        private void ExpandSelectedColumns(ExternalTable customSelect, EntityMap<string, RowList<HOT>> allColumns) {
            // Unless SchemaHelper.IsWildcardOnly accepts the selection, nothing is added and
            // selectedColumns stays empty.
            if (!SchemaHelper.IsWildcardOnly(customSelect)) {
                return;
            }

            // Used as a set of lower-cased resolved table names, so a table's columns are emitted
            // once even if its wildcard appears twice.
            var tableNames = new Dictionary<string, int>();
            
            for (int i = 0; i < customSelect.bcz.get_Count(); i++) {
                var selCol = customSelect.bcz.get_Item(i);

                // The default table is customSelect.l. A dotted name splits at its last dot, so
                // "a.b.*" gives table "a.b" and column "*".
                string tableName = customSelect.l;
                string columnName = selCol.c;
                int dotPos = selCol.c.LastIndexOf(".");
                if (dotPos > -1) {
                    tableName = selCol.c.Substring(0, dotPos);
                    columnName = selCol.c.Substring(dotPos + 1);
                }

                if (columnName.Equals("*")) {
                    // emit all columns from this table
                    string actualTableName = ParameterResolver.u(customSelect, tableName);
                    if (!tableNames.ContainsKey(actualTableName.ToLower())) {
                        tableNames.Add(actualTableName.ToLower(), 1);
                        // Lookup uses the lower-cased name, and a table with no metadata entry
                        // aborts the expansion with an exception.
                        var table = allColumns.N(actualTableName.ToLower());
                        if (table == null) {
                            throw new Exception("Unknown table [" + tableName + "encountered.");
                        }

                        using (ColumnEnumerator<HOT> tableColumns = table.t()) {
                            while (tableColumns.MoveNext()) {
                                var tableColumn = tableColumns.get_Current();

                                string colname = SchemaHelper.GetColumnName(tableColumn);
                                ColumnInfo handeledColumn = new ColumnInfo();
                                // Example: "t.*" over a column "Id" yields Title "T.ID" and Tag
                                // "Id". The Title is later matched against metadata names and
                                // aliases.
                                handeledColumn.Title = tableName.ToUpper() + "." + colname.ToUpper();
                                handeledColumn.Tag = colname;
                                this.selectedColumns.Add(handeledColumn);
                            }
                        }
                    }
                } else {
                    ColumnInfo cc = new ColumnInfo();
                    // A non-wildcard column keeps its full text upper-cased as Title, with
                    // selCol.T as its Tag.
                    cc.Title = selCol.c.ToUpper();
                    cc.Tag = selCol.T;
                    this.selectedColumns.Add(cc);
                }
            }
        }

        private void AddSchemaRow(string columnName, string alias, DataTable table, HOT row) {
            // Each alias is recorded once, upper-cased, for the final check in BuildSchemaTable.
            if (!this.columnAliases.Contains(alias.ToUpper())) {
                this.columnAliases.Add(alias.ToUpper());
            }

            DataRow dataRow = table.NewRow();
            // ColumnName and Id get the column name, and Ordinal and ColumnOrdinal get the
            // zero-based ordinal. ORDINAL_POSITION gets it plus one. Every other schema column
            // takes the row attribute of the same name, passed through ParameterResolver.q with
            // its data type and the culture.
            foreach (DataColumn dataColumn in table.Columns) {
                string columnName2 = dataColumn.ColumnName;
                if (columnName2.Equals("ColumnName") || columnName2.Equals("Id")) {
                    dataRow[columnName2] = columnName;
                } else {
                    if (columnName2.Equals("Ordinal") || columnName2.Equals("ColumnOrdinal")) {
                        dataRow[columnName2] = ordinal;
                    } else {
                        if (columnName2.Equals("ORDINAL_POSITION")) {
                            dataRow[columnName2] = ordinal + 1;
                        } else {
                            dataRow[columnName2] = ParameterResolver.q(row.GetAttr(columnName2), dataColumn.DataType, culture);
                        }
                    }
                }
            }

            // Id is the primary key, so adding a second row with the same name makes DataTable
            // throw. This is why the multi-table branches rename through GetUniqueColumnName.
            table.Rows.Add(dataRow);
            // Advanced only after the row was added, so ordinals stay contiguous.
            ordinal++;
        }

        private DataTable BuildSchemaTable(EntityMap<string, RowList<HOT>> allColumns, QueryBase queryItem) {
            DataTable result = new DataTable();
            // SchemaHelper.ColumnNames and ColumnTypes are parallel arrays giving each schema
            // column's name and type.
            for (int i = 0; i < SchemaHelper.ColumnNames.Length; i++) {
                var column = new DataColumn(SchemaHelper.ColumnNames[i], SchemaHelper.ColumnTypes[i]);
                result.Columns.Add(column);
            }

            result.PrimaryKey = new DataColumn[] {result.Columns["Id"]};
            // Delete statements list either the named columns, in the order named, or, with no
            // names, every column whose IsKey attribute ParameterResolver.G accepts.
            if (queryItem is DeleteStatement) {
                var columns = (List<HOT>) allColumns.N(queryItem.l.ToLower());
                if (queryItem.bcz.M() > 0) {
                    using (ColumnEnumerator<ColumnDef> selCol = queryItem.bcz.t()) {
                        while (selCol.MoveNext()) {
                            var curSelCol = selCol.get_Current();
                            foreach (var column in columns) {
                                string columnName = column.GetAttr("ColumnName");
                                // Case-insensitive match on the first metadata column only. A
                                // listed name with no match adds nothing here and is rejected by
                                // the final check.
                                if (String.Compare(columnName, curSelCol.c, true) == 0) {
                                    AddSchemaRow(columnName, columnName, result, column);
                                    break;
                                }
                            }
                        }
                    }
                } else {
                    foreach (var column in columns) {
                        if (ParameterResolver.G(column.GetAttr("IsKey"))) {
                            string columnName = column.GetAttr("ColumnName");
                            AddSchemaRow(columnName, columnName, result, column);
                        }
                    }
                }
            } else {
                // A lone "*" selects every column. With bdb null or empty, only the entry keyed by
                // queryItem.l is read; otherwise every entry in allColumns is.
                if (queryItem.bcz.get_Count() == 1 && queryItem.bcz.get_Item(0).c.Equals("*")) {
                    HOT column = null;
                    if (queryItem.bdb == null || queryItem.bdb.M() < 1) {
                        var columns = (List<HOT>) allColumns.N(queryItem.l.ToLowerInvariant());
                        for (int j = 0; j < columns.Count; j++) {
                            column = columns[j];
                            string columnName = column.GetAttr("ColumnName");
                            AddSchemaRow(columnName, columnName, result, column);
                        }
                    } else {
                        foreach (DictionaryEntry item in (IEnumerable) allColumns) {
                            var allEntry = (DictionaryEntry) item;
                            string entryKey = (string) allEntry.Key;
                            string tmpKey = entryKey;
                            var cols = (RowList<HOT>) allEntry.Value;
                            // The key shown for this table is its entry key unless bcx holds a
                            // non-empty value for that key, compared ignoring case; the last such
                            // value wins.
                            foreach (DictionaryEntry aliasItem in queryItem.bcx) {
                                var aliasEntry = (DictionaryEntry) aliasItem;
                                if (((string) aliasEntry.Key).Equals(entryKey,
                                    StringComparison.InvariantCultureIgnoreCase)) {
                                    if (aliasEntry.Value != null && !((string) aliasEntry.Value).Equals("")) {
                                        tmpKey = (string) aliasEntry.Value;
                                    }
                                }
                            }

                            for (int j = 0; j < cols.get_Count(); j++) {
                                // Each column is wrapped in a new ColumnProxy before its
                                // attributes are renamed below.
                                column = new ColumnProxy(ColumnCopier.G(((ColumnProxy) cols.get_Item(j)).u(), false));
                                ((ColumnProxy) column).y(true);
                                string columnName = column.GetAttr("ColumnName");
                                // Example: tables "a" and "b", with "b" shown as "x", both with
                                // "Id". The first becomes "Id" mapped to "a.Id", the second "Id1"
                                // mapped to "x.Id". Both keep the alias "Id" for the name check.
                                string newColumnName = GetUniqueColumnName(columnName, tmpKey + "." + columnName);
                                column.SetAttr("ColumnName", newColumnName);
                                column.SetAttr("BaseColumnName", columnName);
                                column.SetAttr("BaseTableName", entryKey);
                                AddSchemaRow(newColumnName, columnName, result, column);
                            }
                        }
                    }
                } else {
                    // Each explicit column is resolved from the first source that knows it: a
                    // cached formula, then a cached constant, then plain metadata.
                    foreach (var handeledColumn in selectedColumns) {
                        HOT column = null;
                        ColumnSource metricInfo = null;
                        if (connection != null) {
                            metricInfo = connection.GetCachedTableMeta(handeledColumn.Tag);
                        }

                        if (metricInfo != null) {
                            var expr = metricInfo.y();
                            // Size defaults to 2000 and precision to 6. A NumericFormula replaces
                            // them when its Y is positive and its bca is not negative.
                            string column_size_str = "2000";
                            string column_prec_str = 6.ToString();
                            bool isKey = false;
                            if (expr is NumericFormula) {
                                var ec = (NumericFormula) expr;
                                if (ec.Y > 0) {
                                    column_size_str = ec.Y.ToString();
                                }

                                if (ec.bca >= 0) {
                                    column_prec_str = ec.bca.ToString();
                                }

                                var cols = (IList<HOT>) allColumns.N(queryItem.l.ToLowerInvariant());
                                var selCol = metricInfo.N.R().s(0);
                                // The key flag comes from the metadata column whose name matches
                                // selCol.c ignoring case; if several match, the last wins.
                                foreach (var col in cols) {
                                    if (String.Compare(col.GetAttr("ColumnName"), selCol.c, true) == 0) {
                                        isKey = BoolParser.o(col.GetAttr("IsKey"));
                                    }
                                }
                            }

                            column = SchemaHelper.BuildColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), queryItem.l, handeledColumn.Title, column_size_str, ordinal,
                                expr.c, isKey, false, null, "This column is automatically generated and maps to the formula " + expr.V, null, column_prec_str, false, null, false);
                            // The schema row is keyed by the Tag, while the Title becomes the
                            // alias checked later.
                            AddSchemaRow(handeledColumn.Tag, handeledColumn.Title, result, column);
                        } else {
                            ConstantSpec constVal = null;
                            if (connection != null) {
                                constVal = connection.GetCachedProcedure(handeledColumn.Tag);
                            }

                            if (constVal != null) {
                                // Type follows the constant's kind. Example: "42" gives "int",
                                // while "4.2" and "3000000000", which does not fit Int32, give
                                // "double". Boolean gives "bool", and anything else "string".
                                string colType = "string";
                                if (constVal.bdu == ConstantKind.Number) {
                                    int tmp;
                                    if (Int32.TryParse(constVal.x, out tmp)) {
                                        colType = "int";
                                    } else {
                                        colType = "double";
                                    }
                                } else if (constVal.bdu == ConstantKind.Boolean) {
                                    colType = "bool";
                                }

                                column = SchemaHelper.BuildColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), queryItem.l, handeledColumn.Tag, ordinal, colType, false, false,
                                    "This column ia automatically generated and maps to a constant.");
                                AddSchemaRow(handeledColumn.Tag, handeledColumn.Title, result, column);
                            } else {
                                // Single-table case: the Title is compared with metadata names
                                // ignoring case, and only the first match is added.
                                if (queryItem.bdb == null || queryItem.bdb.M() < 1) {
                                    var columns = (List<HOT>) allColumns.N(queryItem.l.ToLowerInvariant());
                                    for (int j = 0; j < columns.Count; j++) {
                                        if (String.Compare(columns[j].GetAttr("ColumnName"), handeledColumn.Title, true) ==
                                            0) {
                                            column = columns[j];
                                            AddSchemaRow(handeledColumn.Tag, handeledColumn.Title, result, column);
                                            break;
                                        }
                                    }
                                } else {
                                    // Multi-table case: a column matches when "shownKey.column"
                                    // equals the Title ignoring case. Example: Title "X.ID"
                                    // matches column "Id" of a table shown as "x".
                                    foreach (DictionaryEntry item in allColumns) {
                                        var allEntry = (DictionaryEntry) item;
                                        string entryKey = (string) allEntry.Key;
                                        string tmpKey = entryKey;
                                        var cols = (RowList<HOT>) allEntry.Value;
                                        foreach (DictionaryEntry aliasItem in queryItem.bcx) {
                                            var aliasEntry = (DictionaryEntry) aliasItem;
                                            if (((string) aliasEntry.Key).Equals(entryKey,
                                                StringComparison.InvariantCultureIgnoreCase)) {
                                                if (aliasEntry.Value != null && !((string) aliasEntry.Value).Equals(""))
                                                {
                                                    tmpKey = (string) aliasEntry.Value;
                                                }
                                            }
                                        }

                                        for (int j = 0; j < cols.get_Count(); j++) {
                                            column = new ColumnProxy(ColumnCopier.G(((ColumnProxy) cols.get_Item(j)).u(), false));
                                            ((ColumnProxy) column).y(true);
                                            string columnName = column.GetAttr("ColumnName");
                                            if (String.Compare(tmpKey + "." + columnName, handeledColumn.Title, true) ==
                                                0) {
                                                // The unique name starts from the Tag, and its
                                                // origin uses the entry key rather than the shown
                                                // key.
                                                string newColumnName = GetUniqueColumnName(handeledColumn.Tag, entryKey + "." + columnName);
                                                column.SetAttr("ColumnName", newColumnName);
                                                column.SetAttr("BaseColumnName", columnName);
                                                column.SetAttr("BaseTableName", entryKey);
                                                AddSchemaRow(newColumnName, columnName, result, column);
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

            // Every selected column must match an alias recorded by AddSchemaRow. The match is
            // tried on the name after its last dot and on the full name, in either case. A
            // wildcard always passes. Any other name fails with a 400 error, after the schema has
            // already been built.
            using (ColumnEnumerator<ColumnDef> selCol = queryItem.bcz.t()) {
                while (selCol.MoveNext()) {
                    var curSelCol = selCol.get_Current();
                    // Example: "t.Id" is checked as "Id" and, failing that, as "T.ID".
                    string checkedName = curSelCol.c.LastIndexOf(".") != -1
                        ? curSelCol.c.Substring(curSelCol.c.LastIndexOf(".") + 1)
                        : curSelCol.c;

                    if (!(this.columnAliases.Contains(checkedName.ToUpper()) ||
                          checkedName.Equals("*") || this.columnAliases.Contains(curSelCol.c.ToUpper()))) {
                        throw ErrorFactory.CreateException(400, "Column \"" + curSelCol.c + "\" doesn't exist.");
                    }
                }
            }

            this.ordinal = 0;
            return result;
        }

        public override bool HasCurrent() {
            // True only when rows are present and 0 <= position < page size. It is false before
            // the first MoveNext and after Close.
            bool result;
            if (this.currentRows == null) {
                result = false;
            } else {
                if (this.position < 0) {
                    result = false;
                } else {
                    if (this.position >= this.currentRows.Count) {
                        result = false;
                    } else {
                        result = true;
                    }
                }
            }

            return result;
        }

        public override bool MoveNext() {
            bool result;
            if (this.currentRows == null) {
                result = false;
            } else {
                // Both counters advance on every call, including the call that runs past the end.
                this.position++;
                this.rowsRead++;
                // When the page runs out and E is not null, the next page replaces the current one
                // and reading restarts at its first row.
                if (this.position >= this.currentRows.Count && this.E != null) {
                    this.currentRows = (List<HOT>) this.connection.GetNextPage(this);
                    if (this.currentRows.Count > 0 && ((ColumnProxy) this.currentRows[0]).IsVectorItem()) {
                        // A new page of vector rows may order values differently, so each column's
                        // target index is recomputed from that page's key index.
                        UpdateTargetIndexes(((ColumnProxy) this.currentRows[0]).GetKeyIndex());
                    }

                    this.position = 0;
                }

                // Example: with a two-row page, calls one and two return true. The third fetches
                // the next page if E is not null, and it returns false if that page is empty.
                result = this.position < this.currentRows.Count;
            }

            return result;
        }

        public override void Close() {
            // After this, HasCurrent and MoveNext return false and GetColumnList returns an empty
            // list. columnInfos is kept.
            this.currentRows = null;
            this.schemaTable = null;
            this.position = -1;
        }

        public override List<HOT> GetColumnList() {
            List<HOT> result;
            if (this.schemaTable == null) {
                result = new List<HOT>();
            } else {
                // One HOT per schema row, in schema order, built by ToColumnRow.
                var list = new List<HOT>();
                IEnumerator enumerator = this.schemaTable.Rows.GetEnumerator();
                using (enumerator as IDisposable) {
                    while (enumerator.MoveNext()) {
                        var dataRow = (DataRow) enumerator.Current;
                        list.Add(this.ToColumnRow(dataRow));
                    }
                }

                result = list;
            }

            return result;
        }

        private HOT ToColumnRow(DataRow r) {
            string f = (string) r["ColumnName"];
            // A null BaseTableName becomes "" and a null IsKey becomes false. IsReadOnly and
            // IsExpression are read only if the schema has those columns, and IsExpression
            // defaults to "false".
            string g = (r["BaseTableName"] == DBNull.Value) ? "" : (string) r["BaseTableName"];
            bool isKey = (r["IsKey"] != DBNull.Value && (bool) r["IsKey"]);
            int ordinal = (int) r["ColumnOrdinal"];
            string dataType = ParameterResolver.f((Type) r["DataType"]);
            bool readOnly = r.Table.Columns.Contains("IsReadOnly") &&
                            BoolParser.o(("" + r["IsReadOnly"]).ToLowerInvariant());
            string desc = "";
            // The catalog and schema are fixed literals rather than the connection's names, and
            // the description is empty.
            var result = SchemaHelper.BuildColumnRow("EvdeFen", "MSProject", g, f, ordinal, dataType, isKey, readOnly, desc);
            result.SetAttr("IsExpression",
                r.Table.Columns.Contains("IsExpression") ? ("" + r["IsExpression"]).ToLowerInvariant() : "false");
            return result;
        }

        private ColumnInfo2[] BuildColumnInfos() {
            var result = new ColumnInfo2[this.schemaTable.Rows.Count];
            Hashtable hashtable = null;
            // A first row that is a vector item supplies a key index; columns are then read by
            // position and no annotations are computed.
            if (currentRows.Count > 0 && ((ColumnProxy) currentRows[0]).IsVectorItem()) {
                hashtable = ((ColumnProxy) currentRows[0]).GetKeyIndex();
            }

            // Caches GetColumnSchema results per base table, so each table is fetched once.
            var list = new Dictionary<string, List<HOT>>();
            for (int i = 0; i < this.schemaTable.Rows.Count; i++) {
                var gx = new ColumnInfo2();
                DataRow dataRow = this.schemaTable.Rows[i];
                gx.baseColumnName = (dataRow["basecolumnname"] as string);
                gx.columnName = (dataRow["columnname"] as string);
                // Starts as the inverse of useInternalName and is narrowed further down.
                gx.isFormulaEnabled = !this.useInternalName;
                if (string.IsNullOrEmpty(gx.baseColumnName)) {
                    gx.baseColumnName = string.Empty;
                }

                if (string.IsNullOrEmpty(gx.columnName)) {
                    gx.columnName = string.Empty;
                }

                // The lower-cased name is the key for renamedColumns, GetCachedTableMeta and
                // GetCachedProcedure.
                gx.columnName = gx.columnName.ToLowerInvariant();
                if (this.renamedColumns.Count > 0 && this.renamedColumns.ContainsKey(gx.columnName)) {
                    gx.baseColumnName = this.renamedColumns[gx.columnName];
                }

                // This and the next two steps may replace the base name restored above. Later
                // steps win, so the InternalColumnName lookup, when it matches, takes priority.
                if (OperationRegistry.IsInitialized && this.source != null && !this.source.l.StartsWith("sys_")) {
                    gx.baseColumnName = gx.columnName;
                }

                if (this.useInternalName) {
                    gx.baseColumnName = gx.columnName;
                }

                if (this.connection != null && !string.IsNullOrEmpty(dataRow["BaseTableName"] as string) &&
                    OperationRegistry.ConnectionSettings.q("UseInternalName")) {
                    string text = dataRow["BaseTableName"] as string;
                    if (!text.ToLower().StartsWith("sys_")) {
                        List<HOT> list2 = null;
                        if (list.ContainsKey(text)) {
                            list2 = list[text];
                        } else {
                            list2 = (List<HOT>) this.connection.GetColumnSchema(text, MetadataQuery.SchemaFlags.Columns);
                            list.Add(text, list2);
                        }

                        foreach (var item in list2) {
                            if (String.Compare(gx.baseColumnName, SchemaHelper.GetColumnName(item), true) == 0) {
                                string attr = item.GetAttr("InternalColumnName");
                                if (!string.IsNullOrEmpty(attr)) {
                                    gx.baseColumnName = attr;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (this.connection != null) {
                    gx.tableField = this.connection.GetCachedTableMeta(gx.columnName);
                }

                if (gx.isFormulaEnabled) {
                    // Formulas stay enabled only when the registry is not initialized or the
                    // source starts with "sys_". A formula whose V is "SCOPE_IDENTITY" re-enables
                    // them.
                    gx.isFormulaEnabled = (!OperationRegistry.IsInitialized || this.source.l.ToLower().StartsWith("sys_"));
                    if (gx.tableField != null) {
                        gx.isFormulaEnabled |= gx.tableField.y().V.Equals("SCOPE_IDENTITY");
                    }
                }

                // If PathUtil.OU returns null for the base name, the name is passed through
                // StringUtil.ev, kept, and tried once more.
                if (hashtable == null && (gx.annotations = PathUtil.OU(gx.baseColumnName)) == null) {
                    gx.baseColumnName = StringUtil.ev(gx.baseColumnName);
                    gx.annotations = PathUtil.OU(gx.baseColumnName);
                }

                // SystemDataType takes priority over DataType. With neither, or a null type, the
                // column is treated as "string".
                var type = typeof(string);
                if (dataRow.Table.Columns.Contains("SystemDataType")) {
                    type = dataRow["SystemDataType"] as Type;
                } else {
                    if (dataRow.Table.Columns.Contains("DataType")) {
                        type = dataRow["DataType"] as Type;
                    }
                }

                if (type != null) {
                    gx.originalName = ParameterResolver.f(type);
                } else {
                    gx.originalName = "string";
                }

                if (hashtable != null) {
                    // Base names are looked up lower-cased; a missing name gives -1, so GetValue
                    // reads through annotations instead.
                    var obj = hashtable[gx.baseColumnName.ToLowerInvariant()];
                    if (obj != null) {
                        gx.targetIndex = (int) obj;
                    } else {
                        gx.targetIndex = -1;
                    }
                } else {
                    gx.targetIndex = -1;
                }

                int columnSize = (int) dataRow["ColumnSize"];
                bool flag = BoolParser.o(dataRow["IsKey"].ToString());
                // Only non-key string columns of a truncated connection qualify, and only when
                // wide enough for the 17-character placeholder.
                if (this.connection != null && this.connection.isTruncated && !flag && gx.originalName.ToLower().Equals("string") &&
                    columnSize >= "N/A-Trial Version".Length) {
                    gx.isTrialRestricted = true;
                }

                if (connection != null)
                {
                    gx.formulaField = connection.GetCachedProcedure(gx.columnName);
                }

                gx.isFieldEnabled = (!OperationRegistry.IsInitialized || this.source.l.ToLower().StartsWith("sys_"));
                // NumericScale is used by GetValue as rounding digits, where 255 means no
                // rounding.
                gx.sourceIndex = (int) dataRow["NumericScale"];
                // Columns whose type name is "type" are converted through ParameterResolver.X in
                // GetValue instead of the normal conversion.
                gx.isHidden = gx.originalName.Equals("type");
                result[i] = gx;
            }

            return result;
        }

        private void UpdateTargetIndexes(Hashtable hashTable) {
            ColumnInfo2[] array = this.columnInfos;
            for (int i = 0; i < array.Length; i++) {
                var gx = array[i];
                // Same rule as in BuildColumnInfos: an absent base name gives -1, so that column
                // falls back to the annotations path.
                var obj = hashTable[gx.baseColumnName.ToLowerInvariant()];
                if (obj != null) {
                    gx.targetIndex = (int) obj;
                } else {
                    gx.targetIndex = -1;
                }
            }
        }

        public override object GetValue(int ordinal) {
            var gx = this.columnInfos[ordinal];
            string text = null;
            object result;
            // rowsRead is 1 on the first row, so with maxResults 10 rows 1 to 10 are real and row
            // 11 onward returns the placeholder.
            if (gx.isTrialRestricted && this.rowsRead > this.connection.maxResults) {
                result = "N/A-Trial Version";
            } else {
                // Requires position within the current page, that is, after a MoveNext that
                // returned true.
                var hot = currentRows[position];
                object obj = null;
                if (gx.targetIndex > -1) {
                    var arrayList = ((ColumnProxy) hot).GetValues();
                    // An index beyond this row's values leaves text null, and that null is then
                    // converted.
                    if (arrayList.Count > gx.targetIndex) {
                        text = ((string) arrayList[gx.targetIndex]);
                    }
                } else {
                    if (!hot.IsVectorItem()) {
                        text = ((ColumnProxy) hot).u().Tm(gx.annotations, true);
                    }
                }

                if (gx.tableField != null && gx.isFormulaEnabled) {
                    // The formula gets the whole row and its result replaces any value read.
                    obj = text = gx.tableField.P(hot);
                }

                // A cached constant is used only when no formula produced a value.
                if (obj == null && gx.formulaField != null && gx.isFieldEnabled) {
                    obj = text = gx.formulaField.x;
                }

                if (gx.isHidden) {
                    if (string.IsNullOrEmpty(text)) {
                        // An empty value of a hidden column returns the Type object for string
                        // itself, not a string.
                        return typeof(string);
                    }

                    obj = ParameterResolver.X(text);
                } else {
                    var flag = this.connection != null && this.connection.IsReplaceInvalidDates();
                    obj = ParameterResolver.S(text, gx.originalName, this.culture, flag);
                }

                // Digits are clamped to what Math.Round accepts: 0 to 15 for double and 0 to 28
                // for decimal. Example: scale 2 turns 3.14159 into 3.14, and a negative scale
                // rounds to whole numbers.
                if (gx.sourceIndex != 255) {
                    if (obj is double) {
                        double num = (double) obj;
                        obj = Math.Round(num, Math.Min(Math.Max(0, gx.sourceIndex), 15));
                    } else {
                        if (obj is decimal) {
                            decimal num2 = (decimal) obj;
                            obj = Math.Round(num2, Math.Min(Math.Max(0, gx.sourceIndex), 28));
                        }
                    }
                }

                result = obj;
            }

            return result;
        }

        public override bool GetHasRows() {
            // Refers to the current page only, not to rows on pages not yet fetched.
            bool result = (this.currentRows.Count > 0);
            return result;
        }

        public override int GetResultCount() {
            // Size of the current page, which changes as MoveNext fetches further pages.
            int result = (this.currentRows.Count);
            return result;
        }
    }
}
