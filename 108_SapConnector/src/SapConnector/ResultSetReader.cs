/*
 * Presents a list of attribute rows as a result set with a DataTable schema. Construction runs in
 * a fixed order. For a ScriptQuery, the query's column list is first expanded into column
 * references, with stars expanded per table. A single-table lookup is built from the rows when
 * none is given. A schema row is then added for each output column, and per-column read
 * information is derived from those schema rows. The steps share the ordinal counter, the
 * added-name list, the unique-name map and the reference list, each filled by an earlier step and
 * read by a later one. MoveNext walks the current page and asks the connection for more pages, and
 * GetValue converts the current row's text using the column information.
 */
namespace SapConnector
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;

    internal class ResultSetReader : ResultReaderBase
    {
        /// <summary>
        /// Supplies the culture setting, formula and constant lookups by column name, further pages
        /// of rows and table metadata.
        /// </summary>
        private ConnectionKeys connection;

        /// <summary>
        /// The current page of rows; MoveNext replaces it when another page is fetched, and Close
        /// sets it to null.
        /// </summary>
        private List<IAttributeRow> rows;
        private DataTable schemaTable;
        internal QueryDefinition Query;
        /// <summary>
        /// One entry per schema row in the same order, so GetValue's index i selects both the
        /// schema column and this entry.
        /// </summary>
        private ColumnInfo[] columns;
        /// <summary>
        /// Filled only by LoadQueryColumns, that is only for a ScriptQuery, and read in order by
        /// BuildSchemaTable's explicit-column branch.
        /// </summary>
        private readonly List<ColumnReference> columnReferences;
        /// <summary>
        /// Upper-cased base names of the added schema rows, each recorded once; the final check in
        /// BuildSchemaTable tests requested columns against it.
        /// </summary>
        private readonly List<string> addedColumnNames;
        /// <summary>
        /// Lower-cased output name mapped to the qualified source ("alias.column" or
        /// "table.column") for names handed out by MakeUniqueName; BuildColumnInfos reads it back.
        /// </summary>
        private readonly Dictionary<string, string> uniqueNameSources;
        /// <summary>
        /// Starts at -1, so the first MoveNext lands on row 0; it is reset to 0 whenever a new page
        /// is fetched.
        /// </summary>
        private int rowIndex;
        /// <summary>
        /// Counts MoveNext calls across all pages and is never reset; GetValue compares it with the
        /// connection's j.
        /// </summary>
        private int readCount;
        /// <summary>
        /// The 0-based position given to the next schema row; AddSchemaRow advances it and
        /// BuildSchemaTable resets it at the end.
        /// </summary>
        private int ordinal;

        private string culture;
        private bool useColumnAliases = false;

        /// <summary>
        /// Returns the name unchanged when no earlier name matches it ignoring case; otherwise it
        /// appends 1, 2, … to the original name until it finds a free one. For example, after "ID"
        /// is taken, "id" becomes "id1", and a later "ID" tries "ID1" and then becomes "ID2". The
        /// chosen name, lower-cased, is recorded with its source.
        /// </summary>
        private string MakeUniqueName(string name, string source)
        {
            string s = name;
            int suffix = 1;
            while (this.uniqueNameSources.ContainsKey(s.ToLowerInvariant()))
            {
                s = name + suffix;
                ++suffix;
            }

            this.uniqueNameSources[s.ToLowerInvariant()] = source;
            return s;
        }

        /// <summary>
        /// Same as the full constructor with useColumnAliases false.
        /// </summary>
        public ResultSetReader(List<IAttributeRow> rows, LookupTable<string, ColumnCollection<IAttributeRow>> tables, QueryDefinition query, ConnectionKeys connection)
                : this(rows, tables, query, connection, false)
        {
        }

        public ResultSetReader(List<IAttributeRow> rows, LookupTable<string, ColumnCollection<IAttributeRow>> tables, QueryDefinition query, ConnectionKeys connection, bool useColumnAliases)
        {
            ColumnCollection<IAttributeRow> tableColumns;
            this.rowIndex = -1;
            this.readCount = 0;
            this.ordinal = 0;
            this.columnReferences = new List<ColumnReference>();
            this.addedColumnNames = new List<string>();
            this.uniqueNameSources = new Dictionary<string, string>();
            this.culture = "";

            this.rows = rows;
            this.Query = query;
            this.connection = connection;
            this.useColumnAliases = useColumnAliases;

            this.culture = connection.QQ("culture");

            // Must run before BuildSchemaTable, whose explicit-column branch reads the references.
            // It sees the caller's lookup as given, before the fallback below.
            if (query is ScriptQuery)
            {
                this.LoadQueryColumns((ScriptQuery)query, tables);
            }

            // With no lookup, a one-entry lookup keyed by the lower-cased query.I is built from
            // metadata derived from the rows; the cast throws InvalidCastException unless the list
            // is a ColumnCollection.
            if (tables == null || tables.Count == 0)
            {
                tableColumns = SchemaFactory.f(this.connection.lm(), this.connection.lE(), (ColumnCollection<IAttributeRow>)rows, query);
                tables = new LookupTable<string, ColumnCollection<IAttributeRow>>();
                tables.Y(query.I.ToLowerInvariant(), tableColumns);
            }

            // BuildColumnInfos reads both schemaTable and uniqueNameSources, so it must follow the
            // schema build.
            this.schemaTable = this.BuildSchemaTable(tables, query);
            this.columns = this.BuildColumnInfos();
        }

        /// <summary>
        /// Returns the table built in the constructor, or null after Close.
        /// </summary>
        public override DataTable GetScriptSchema()
        {
            var schema = this.schemaTable;

            return schema;
        }

        /// <summary>
        /// Each entry in query.T is split at the last dot into a table and a column, with query.I
        /// used when there is no dot. For example, "a.b.c" gives table "a.b" and column "c". A "*"
        /// adds one reference per column of the resolved table. Any other entry adds a single
        /// reference. Nothing is added when SchemaFactory.O(query) is true.
        /// </summary>
        private void LoadQueryColumns(ScriptQuery query, LookupTable<string, ColumnCollection<IAttributeRow>> tables)
        {
            Dictionary<string, int> seenTables;
            int index;
            QueryColumn column;
            string tableName, columnName;
            int dot;
            string resolvedName;
            ColumnCollection<IAttributeRow> tableColumns;
            IAttributeRow row;
            string name;
            ColumnReference reference;

            if (SchemaFactory.O(query))
            {
                return;
            }

            seenTables = new Dictionary<string, int>();

            for (index = 0; index < ((QueryDefinition)query).T.Count; index++)
            {
                column = ((QueryDefinition)query).T[index];
                tableName = query.I;
                columnName = column.G;
                dot = column.G.LastIndexOf(".");
                if (dot > -1)
                {
                    tableName = column.G.Substring(0, dot);
                    columnName = column.G.Substring(dot + 1);
                }

                if (columnName.Equals("*"))
                {
                    resolvedName = ParameterNameHelper.Y((QueryDefinition)query, tableName);
                    // Each resolved table is expanded only once, so a repeated "t.*" adds no
                    // duplicate references; the stored value is never read.
                    if (!seenTables.ContainsKey(resolvedName.ToLower()))
                    {
                        seenTables.Add(resolvedName.ToLower(), 1);
                        tableColumns = tables.Y(resolvedName.ToLower());

                        // The table is looked up by its resolved, lower-cased name, but the error
                        // message shows the name as it was written.
                        if (null == tableColumns)
                        {
                            throw new System.Exception("Unknown table [" + tableName + "] encountered.");
                        }

                        using (ItemEnumerator<IAttributeRow> enumerator = tableColumns.e())
                        {
                            while (enumerator.MoveNext())
                            {
                                row = enumerator.Current;
                                name = SchemaFactory.J(row);
                                reference = new ColumnReference
                                {
                                    Key = tableName.ToUpper() + "." + name.ToUpper(),
                                    ColumnName = name
                                };

                                this.columnReferences.Add(reference);
                            }
                        }
                    }
                }
                else
                {
                    // The key is the whole entry upper-cased, for example "t.Name" becomes
                    // "T.NAME"; the column keeps the entry's N as its name.
                    reference = new ColumnReference
                    { Key = column.G.ToUpper(), ColumnName = column.N };
                    columnReferences.Add(reference);
                }
            }
        }

        /// <summary>
        /// Fills one schema row column by column. ColumnName and Id get the output name, and
        /// Ordinal and ColumnOrdinal get the current 0-based ordinal. ORDINAL_POSITION gets the
        /// ordinal plus one, so the third column added gets 2 and 3. Every other column copies the
        /// source's same-named attribute, converted to that column's type with the reader's
        /// culture.
        /// </summary>
        private void AddSchemaRow(string columnName, string baseName, DataTable schema, IAttributeRow source)
        {
            DataRow row;

            if (!this.addedColumnNames.Contains(baseName.ToUpper()))
            {
                this.addedColumnNames.Add(baseName.ToUpper());
            }

            row = schema.NewRow();
            foreach (DataColumn col in schema.Columns)
            {
                string attribute = col.ColumnName;

                if (attribute.Equals("ColumnName") || attribute.Equals("Id"))
                {
                    row[attribute] = columnName;
                }
                else if (attribute.Equals("Ordinal") || attribute.Equals("ColumnOrdinal"))
                {
                    row[attribute] = this.ordinal;
                }
                else if (attribute.Equals("ORDINAL_POSITION"))
                {
                    row[attribute] = this.ordinal + 1;
                }
                else
                {
                    row[attribute] = ParameterNameHelper.Q(source.GetAttr(attribute), col.DataType, this.culture);
                }
            }

            // Id is the primary key, so adding a second row with the same output name throws
            // ConstraintException; joined tables therefore go through MakeUniqueName.
            schema.Rows.Add(row);

            ++this.ordinal;
        }

        /// <summary>
        /// Schema columns come from the parallel arrays bki (names) and bkj (types). Rows are then
        /// added in one of four ways: the gr case, a lone "*" over one table, a lone "*" over every
        /// table in the lookup, or explicit references.
        /// </summary>
        private DataTable BuildSchemaTable(LookupTable<string, ColumnCollection<IAttributeRow>> tables, QueryDefinition query)
        {
            DataTable schema = new DataTable();
            List<IAttributeRow> tableColumns;
            IAttributeRow row;
            string name;

            for (int li = 0; li < SchemaFactory.bki.Length; ++li)
            {
                schema.Columns.Add(new DataColumn(SchemaFactory.bki[li], SchemaFactory.bkj[li]));
            }

            schema.PrimaryKey = new DataColumn[] { schema.Columns["Id"] };
            // For a gr query, each listed column is matched case-insensitively against the table's
            // ColumnName and the first match is added. With no listed columns, only the key
            // columns are added.
            if (query is gr)
            {
                tableColumns = (List<IAttributeRow>)tables.Y(query.I.ToLower());

                if (query.T.N() > 0)
                {
                    using (ItemEnumerator<QueryColumn> enumerator = query.T.e())
                    {
                        while (enumerator.MoveNext())
                        {
                            QueryColumn column = enumerator.Current;
                            foreach (var candidate in tableColumns)
                            {
                                name = candidate.GetAttr("ColumnName");
                                if (string.Compare(name, column.G, true) == 0)
                                {
                                    this.AddSchemaRow(name, name, schema, candidate);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var candidate in tableColumns)
                    {
                        if (ParameterNameHelper.R(candidate.GetAttr("IsKey")))
                        {
                            name = candidate.GetAttr("ColumnName");
                            this.AddSchemaRow(name, name, schema, candidate);
                        }
                    }
                }
            }
            else
            {
                // A lone "*" lists one table in source order when D is null or empty; otherwise
                // every table in the lookup is walked.
                if (query.T.Count == 1 && query.T[0].G.Equals("*"))
                {
                    if (query.D == null || query.D.N() < 1)
                    {
                        tableColumns = (List<IAttributeRow>)tables.Y(query.I.ToLowerInvariant());

                        for (int li = 0; li < tableColumns.Count; ++li)
                        {
                            row = tableColumns[li];
                            name = row.GetAttr("ColumnName");
                            this.AddSchemaRow(name, name, schema, row);
                        }
                    }
                    else
                    {
                        foreach (DictionaryEntry table in tables)
                        {
                            string tableName = (string)table.Key;
                            string alias = tableName;
                            ColumnCollection<IAttributeRow> sourceColumns = (ColumnCollection<IAttributeRow>)table.Value;
                            /* Check to see if the alias was specified. */
                            foreach (DictionaryEntry aliasEntry in query.bkr)
                            {
                                if (((string)aliasEntry.Key).Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    if (aliasEntry.Value != null && !((string)aliasEntry.Value).Equals(""))
                                    {
                                        alias = (string)aliasEntry.Value;
                                    }
                                }
                            }

                            for (int li = 0; li < sourceColumns.Count; ++li)
                            {
                                // A new IRecordSource is built for each column, and its
                                // ColumnName, BaseColumnName and BaseTableName are set before it
                                // is added.
                                row = new IRecordSource(ItemCopier.m(((IRecordSource)sourceColumns[li]).R(), false));
                                ((IRecordSource)row).R(true);
                                name = row.GetAttr("ColumnName");

                                // Two joined tables that both have "Id" produce "Id" and "Id1",
                                // with sources "alias.Id" recorded for BuildColumnInfos.
                                string uniqueName = this.MakeUniqueName(name, alias + "." + name);
                                row.SetAttr("ColumnName", uniqueName);
                                row.SetAttr("BaseColumnName", name);
                                row.SetAttr("BaseTableName", tableName);

                                this.AddSchemaRow(uniqueName, name, schema, row);
                            }
                        }
                    }
                }
                else
                {
                    // Each reference is resolved in turn: first a formula the connection defines
                    // under its ColumnName, then a constant, then a matching table column.
                    foreach (var reference in this.columnReferences)
                    {
                        ColumnMetadata formula = null;
                        if (this.connection != null)
                        {
                            formula = this.connection.QW(reference.ColumnName);
                        }

                        /* Check for a formula. */
                        if (formula != null)
                        {
                            // Size 2000 and scale 6 are kept unless the metadata gives a positive
                            // size or a non-negative scale; for example, o = 0 keeps "2000" and m
                            // = 0 gives "0".
                            ColumnExpression expression = formula.K();
                            string size = "2000";
                            string scale = "6";
                            bool isKey = false;
                            if (expression is ExpressionMetadata)
                            {
                                ExpressionMetadata metadata = (ExpressionMetadata)expression;
                                if (metadata.o > 0)
                                {
                                    size = metadata.o.ToString();
                                }

                                if (metadata.m >= 0)
                                {
                                    scale = metadata.m.ToString();
                                }

                                tableColumns = (List<IAttributeRow>)tables.Y(query.I.ToLowerInvariant());
                                // isKey comes from the table column named like the formula's first
                                // column; the loop does not break, so the last case-insensitive
                                // match decides.
                                QueryColumn firstColumn = formula.bhq.A().i(0);
                                foreach (var candidate in tableColumns)
                                {
                                    if (string.Compare(candidate.GetAttr("ColumnName"), firstColumn.G, true) == 0)
                                    {
                                        isKey = IntParser.B(candidate.GetAttr("IsKey"));
                                    }
                                }
                            }

                            row = SchemaFactory.f(this.connection.lm(), this.connection.lE(), query.I, reference.Key, size, this.ordinal, expression.bkg, isKey, false, null, "This column is automatically generated and maps to the formula " + expression.D, null, scale, false, null, false);
                            // The formula row is recorded under its reference key, so the final
                            // check finds it by that key.
                            this.AddSchemaRow(reference.ColumnName, reference.Key, schema, row);
                        }
                        else
                        {
                            ConstantColumn constant = null;
                            if (this.connection != null)
                            {
                                constant = this.connection.QU(reference.ColumnName);
                            }

                            if (constant != null)
                            {
                                // A ConstantType.i value that parses as an int, such as "42", is
                                // typed int, and one that does not, such as "4.2", is typed
                                // double. ConstantType.e is typed bool, and every other constant
                                // is typed string.
                                string typeName = "string";
                                if (constant.n == ConstantType.i)
                                {
                                    int parsed = -1;
                                    if (int.TryParse(constant.Q, out parsed))
                                    {
                                        typeName = "int";
                                    }
                                    else
                                    {
                                        typeName = "double";
                                    }
                                }
                                else if (constant.n == ConstantType.e)
                                {
                                    typeName = "bool";
                                }

                                row = SchemaFactory.n(this.connection.lm(), this.connection.lE(), query.I, reference.ColumnName, this.ordinal, typeName, false, false, "This column ia automatically generated and maps to a constant.");
                                this.AddSchemaRow(reference.ColumnName, reference.Key, schema, row);
                            }
                            else if (query.D == null || query.D.N() < 1)
                            {
                                // The first table column whose name equals the reference key,
                                // ignoring case, is added; if none matches, nothing is added and
                                // the final check decides.
                                tableColumns = (List<IAttributeRow>)tables.Y(query.I.ToLowerInvariant());

                                for (int li = 0; li < tableColumns.Count; ++li)
                                {
                                    if (string.Compare(tableColumns[li].GetAttr("ColumnName"), reference.Key, true) == 0)
                                    {
                                        row = tableColumns[li];
                                        this.AddSchemaRow(reference.ColumnName, reference.Key, schema, row);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // A column matches when "alias.column" equals the key ignoring
                                // case. Its output name is made unique from the reference's
                                // ColumnName, and the source recorded is the real table name, not
                                // the alias.
                                foreach (DictionaryEntry table in tables)
                                {
                                    string tableName = (string)table.Key;
                                    string alias = tableName;
                                    ColumnCollection<IAttributeRow> sourceColumns = (ColumnCollection<IAttributeRow>)table.Value;
                                    /* Check to see if the alias was specified. */
                                    foreach (DictionaryEntry aliasEntry in query.bkr)
                                    {
                                        if (((string)aliasEntry.Key).Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (aliasEntry.Value != null && !((string)aliasEntry.Value).Equals(""))
                                            {
                                                alias = (string)aliasEntry.Value;
                                            }
                                        }
                                    }

                                    for (int li = 0; li < sourceColumns.Count; ++li)
                                    {
                                        row = new IRecordSource(ItemCopier.m(((IRecordSource)sourceColumns[li]).R(), false));
                                        ((IRecordSource)row).R(true);
                                        name = row.GetAttr("ColumnName");
                                        if (string.Compare(alias + "." + name, reference.Key, true) == 0)
                                        {
                                            string uniqueName = this.MakeUniqueName(reference.ColumnName, tableName + "." + name);
                                            row.SetAttr("ColumnName", uniqueName);
                                            row.SetAttr("BaseColumnName", name);
                                            row.SetAttr("BaseTableName", tableName);

                                            this.AddSchemaRow(uniqueName, name, schema, row);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every requested column other than "*" must have been recorded, either by its last
            // dot segment or by its full text, upper-cased. For example, "t.Name" passes if "NAME"
            // or "T.NAME" was recorded; the first miss throws ErrorFactory.J(400, …).
            using (ItemEnumerator<QueryColumn> enumerator = query.T.e())
            {
                while (enumerator.MoveNext())
                {
                    QueryColumn column = enumerator.Current;
                    string columnName = column.G.LastIndexOf(".") != -1 ? column.G.Substring(column.G.LastIndexOf(".") + 1) : column.G;
                    if (!this.addedColumnNames.Contains(columnName.ToUpper()) &&
                        !columnName.Equals("*") &&
                        !this.addedColumnNames.Contains(column.G.ToUpper()))
                    {
                        throw ErrorFactory.J(400, "Column \"" + column.G + "\" doesn't exist.");
                    }
                }
            }

            this.ordinal = 0;

            return schema;
        }

        /// <summary>
        /// True only while rows exist and the index lies in [0, Count), so it is false before the
        /// first MoveNext, past the end and after Close.
        /// </summary>
        public override bool HasCurrent()
        {
            bool hasCurrent;
            if (null == rows)
            {
                hasCurrent = false;
            }
            else if (rowIndex < 0)
            {
                hasCurrent = false;
            }
            else if (rowIndex >= rows.Count)
            {
                hasCurrent = false;
            }
            else
            {
                hasCurrent = true;
            }

            return hasCurrent;
        }

        /// <summary>
        /// Advances the index and the read count. When the index passes the end of the page and U
        /// is non-null, the connection supplies the next page, and the column positions are
        /// re-resolved if that page holds vector items. Reading then restarts at 0, and an empty
        /// page ends the read. Without U the index stays past the end and the method returns false.
        /// </summary>
        public override bool MoveNext()
        {
            bool moved;
            if (null == this.rows)
            {
                moved = false;
            }
            else
            {
                ++this.rowIndex;
                ++this.readCount;
                if (this.rowIndex >= this.rows.Count && null != this.U)
                {
                    this.rows = (List<IAttributeRow>)this.connection.@do(this);

                    if (rows.Count > 0)
                    {
                        if (((IRecordSource)rows[0]).IsVectorItem())
                        {
                            // A new page brings its own key index, so each column's position is
                            // looked up again against it.
                            ApplyKeyIndex(((IRecordSource)rows[0]).GetKeyIndex());
                        }
                    }

                    this.rowIndex = 0;
                }

                moved = this.rowIndex < this.rows.Count;
            }

            return moved;
        }

        /// <summary>
        /// After this, HasCurrent and MoveNext return false, GetScriptSchema returns null and
        /// GetColumnList returns an empty list.
        /// </summary>
        public override void Close()
        {
            this.rows = null;
            this.schemaTable = null;
            this.rowIndex = -1;
        }

        /// <summary>
        /// Builds a new list on every call, with one attribute row per schema row in schema order.
        /// </summary>
        public override List<IAttributeRow> GetColumnList()
        {
            List<IAttributeRow> columnList;

            if (schemaTable == null)
            {
                columnList = new List<IAttributeRow>();
            }
            else
            {
                List<IAttributeRow> list = new List<IAttributeRow>();
                foreach (DataRow schemaRow in schemaTable.Rows)
                {
                    list.Add(CreateColumnRow(schemaRow));
                }
                columnList = list;
            }

            return columnList;
        }

        /// <summary>
        /// A DBNull base table becomes "" and a DBNull IsKey becomes false. IsReadOnly is parsed
        /// from lower-cased text only if that schema column exists. IsExpression is copied as
        /// lower-cased text, or "false" when the column is absent.
        /// </summary>
        private IAttributeRow CreateColumnRow(DataRow schemaRow)
        {
            string columnName = (string)schemaRow["ColumnName"];
            string tableName = schemaRow["BaseTableName"] == DBNull.Value ? "" : (string)schemaRow["BaseTableName"];
            bool isKey = schemaRow["IsKey"] != DBNull.Value && (bool)schemaRow["IsKey"];
            int columnOrdinal = (int)schemaRow["ColumnOrdinal"];
            string dataType = ParameterNameHelper.x((System.Type)schemaRow["DataType"]);
            bool isReadOnly = schemaRow.Table.Columns.Contains("IsReadOnly") && IntParser.B(((schemaRow["IsReadOnly"]).ToString()).ToLowerInvariant());
            string description = "";

            IAttributeRow columnRow = SchemaFactory.n("EvdeFen", "SAP", tableName, columnName, columnOrdinal, dataType, isKey, isReadOnly, description);
            columnRow.SetAttr("IsExpression", (schemaRow.Table.Columns.Contains("IsExpression")) ? ((schemaRow["IsExpression"]).ToString()).ToLowerInvariant() : "false");

            return columnRow;
        }

        /// <summary>
        /// Derives one entry per schema row. f starts as the base column name and may then be
        /// replaced, in order, by the recorded unique-name source, by the lower-cased output name
        /// when the registry is loaded for a non-"sys_" query or aliases are on, and by an internal
        /// column name. Later steps, such as the key-index position and the M lookup, use the final
        /// value.
        /// </summary>
        private ColumnInfo[] BuildColumnInfos()
        {
            ColumnInfo[] infos = new ColumnInfo[schemaTable.Rows.Count];
            System.Collections.Hashtable keyIndex = null;
            Dictionary<string, List<IAttributeRow>> tableCache;

            // A key index is taken only when the first row is a vector item, so an empty page
            // leaves it null.
            if ((rows.Count > 0) && (((IRecordSource)rows[0]).IsVectorItem()))
            {
                keyIndex = ((IRecordSource)rows[0]).GetKeyIndex();
            }

            // Caches each base table's column metadata so that the connection is queried at most
            // once per table in this call.
            tableCache = new Dictionary<string, List<IAttributeRow>>();

            for (int li = 0; li < schemaTable.Rows.Count; ++li)
            {
                ColumnInfo info = new ColumnInfo();
                DataRow schemaRow = schemaTable.Rows[li];
                // The lower-case names still find BaseColumnName and ColumnName because the column
                // collection falls back to a case-insensitive lookup; a DBNull value yields null
                // and becomes empty below.
                info.f = schemaRow["basecolumnname"] as string;
                info.D = schemaRow["columnname"] as string;
                info.b = !useColumnAliases;

                if (string.IsNullOrEmpty(info.f))
                {
                    info.f = string.Empty;
                }

                if (string.IsNullOrEmpty(info.D))
                {
                    info.D = string.Empty;
                }

                info.D = info.D.ToLowerInvariant();

                // For a joined column renamed to "id1" whose source was "o.Id", f becomes "o.Id".
                if (uniqueNameSources.Count > 0 && uniqueNameSources.ContainsKey(info.D))
                {
                    info.f = uniqueNameSources[info.D];
                }

                if (OperationRegistry.isLoaded && this.Query != null && !this.Query.I.StartsWith("sys_"))
                {
                    info.f = info.D;
                }

                if (useColumnAliases)
                {
                    info.f = info.D;
                }

                // For non-"sys_" base tables, f takes the InternalColumnName of the first column
                // with a non-empty one whose name matches f, ignoring case.
                if (this.connection != null && !string.IsNullOrEmpty(schemaRow["BaseTableName"] as string) && OperationRegistry.connectorSettings.J("UseInternalName"))
                {
                    string tableName = schemaRow["BaseTableName"] as string;
                    if (!tableName.ToLower().StartsWith("sys_"))
                    {
                        List<IAttributeRow> tableColumns = null;
                        if (tableCache.ContainsKey(tableName))
                        {
                            tableColumns = tableCache[tableName];
                        }
                        else
                        {
                            tableColumns = (List<IAttributeRow>)this.connection.Ri(tableName, TableLoadMode.Hu.Y);
                            tableCache.Add(tableName, tableColumns);
                        }

                        foreach (var column in tableColumns)
                        {
                            if (string.Compare(info.f, SchemaFactory.J(column), true) == 0)
                            {
                                string internalName = column.GetAttr("InternalColumnName");
                                if (!string.IsNullOrEmpty(internalName))
                                {
                                    info.f = internalName;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (this.connection != null)
                {
                    info.bex = this.connection.QW(info.D);
                }

                // b starts as !useColumnAliases, so it stays false whenever aliases are on.
                // Otherwise it stays true only when the registry is not loaded, the query name
                // starts with "sys_", or the formula's expression D is "SCOPE_IDENTITY"; GetValue
                // evaluates the formula only while b is true.
                if (info.b)
                {
                    info.b = !OperationRegistry.isLoaded || this.Query.I.ToLower().StartsWith("sys_");

                    if (info.bex != null)
                    {
                        info.b |= info.bex.K().D.Equals("SCOPE_IDENTITY");
                    }
                }

                // Without a key index, M is resolved from f. If that resolves to null, f is passed
                // through HttpUtil.Am and resolved again. With a key index, M is left unset.
                if (keyIndex == null && (info.M = NameResolver.wc(info.f)) == null)
                {
                    info.f = HttpUtil.Am(info.f);
                    info.M = NameResolver.wc(info.f);
                }


                Type val = typeof(string);

                // SystemDataType is preferred over DataType when the schema has it; a missing or
                // non-Type value gives "string".
                if (schemaRow.Table.Columns.Contains("SystemDataType"))
                {
                    val = schemaRow["SystemDataType"] as Type;
                }
                else if (schemaRow.Table.Columns.Contains("DataType"))
                {
                    val = schemaRow["DataType"] as Type;
                }

                if (val != null)
                {
                    info.h = ParameterNameHelper.x(val);
                }
                else
                {
                    info.h = "string";
                }

                // G is f's position in the key index, or -1 when there is no index or no entry; -1
                // makes GetValue read through M instead.
                if (keyIndex != null)
                {
                    object position = keyIndex[info.f.ToLowerInvariant()];
                    if (null != position)
                    {
                        info.G = (int)position;
                    }
                    else
                    {
                        info.G = -1;
                    }
                }
                else
                {
                    info.G = -1;
                }

                int columnSize = (int)schemaRow["ColumnSize"];
                bool isKey = IntParser.B(schemaRow["IsKey"].ToString());

                // Q is set only when connection.bgc is set, the column is a non-key string, and
                // the column is at least as wide as the 17-character replacement text GetValue may
                // return.
                if (this.connection != null && this.connection.bgc && !isKey && info.h.ToLower().Equals("string") && columnSize >= "N/A-Trial Version".Length)
                {
                    info.Q = true;
                }

                if (this.connection != null)
                {
                    info.bez = this.connection.QU(info.D);
                }

                // Constants are applied in GetValue only when this is true: when the registry is
                // not loaded or the query is "sys_".
                info.bey = !OperationRegistry.isLoaded || Query.I.ToLower().StartsWith("sys_");

                // GetValue skips rounding when Y is 255; p marks columns typed "type", whose text
                // is turned into a Type.
                info.Y = (int)schemaRow["NumericScale"];
                info.p = info.h.Equals("type");
                infos[li] = info;
            }

            return infos;
        }

        /// <summary>
        /// Re-resolves every column's position against a new page's key index, and sets -1 where f
        /// is absent.
        /// </summary>
        private void ApplyKeyIndex(System.Collections.Hashtable keyIndex)
        {
            foreach (var info in this.columns)
            {
                object position = keyIndex[info.f.ToLowerInvariant()];
                if (null != position)
                {
                    info.G = (int)position;
                }
                else
                {
                    info.G = -1;
                }
            }
        }

        /// <summary>
        /// Returns the marker text once the read count passes connection.j for a Q column. For
        /// example, with j = 10 the eleventh row onward shows it. Otherwise the text comes from the
        /// vector values at G when that index is in range, or through M for a non-vector row. A
        /// formula can override it, and a constant can apply when the value is still null. The
        /// result is then converted and rounded.
        /// </summary>
        public override object GetValue(int i)
        {
            object result;
            ColumnInfo column = this.columns[i];
            string text = null;

            if (column.Q && this.readCount > this.connection.j)
            {
                result = "N/A-Trial Version";
            }
            else
            {
                IAttributeRow row = rows[this.rowIndex];
                object value = null;

                if (column.G > -1)
                {
                    System.Collections.IList values = ((IRecordSource)row).GetValues();
                    if (values.Count > column.G)
                    {
                        text = (string)values[column.G];
                    }
                }
                else if (!row.IsVectorItem())
                {
                    text = ((IRecordSource)row).R().ao(column.M, true);
                }

                if (column.bex != null && column.b)
                {
                    // A formula result replaces the text, and if it is null the constant below may
                    // still apply.
                    value = text = column.bex.w(row);
                }

                if (value == null && column.bez != null && column.bey)
                {
                    value = text = column.bez.Q;
                }

                if (column.p)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        // An empty type text returns typeof(string) directly and skips rounding.
                        return typeof(string);
                    }

                    value = ParameterNameHelper.O(text);
                }
                else
                {
                    bool lenient = this.connection != null && this.connection.lS();
                    value = ParameterNameHelper.i(text, column.h, this.culture, lenient);
                }

                // The digit count is clamped to Math.Round's accepted ranges, 0–15 for double and
                // 0–28 for decimal. For example, Y = 2 turns 3.14159 into 3.14, and a negative Y
                // rounds to 0 digits.
                if (column.Y != 255)
                {
                    if (value is double)
                    {
                        double number = (double)value;
                        value = System.Math.Round(number, System.Math.Min(System.Math.Max(0, column.Y), 15));
                    }
                    else if (value is decimal)
                    {
                        decimal amount = (decimal)value;
                        value = System.Math.Round(amount, System.Math.Min(System.Math.Max(0, column.Y), 28));
                    }
                }

                result = value;
            }

            return result;
        }

        /// <summary>
        /// Reports only the current page, so after a page fetch it reflects that page rather than
        /// the whole result.
        /// </summary>
        public override bool GetHasRows()
        {
            bool hasRows = this.rows.Count > 0;

            return hasRows;
        }

        /// <summary>
        /// The count of the current page, which changes when MoveNext fetches another page.
        /// </summary>
        public override int GetResultCount()
        {
            int count = this.rows.Count;

            return count;
        }
    }
}
