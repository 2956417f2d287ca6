/*
 * Answers SELECT queries against the connector's metadata tables (sys_tables, sys_views,
 * sys_tablecolumns, sys_viewcolumns, sys_keycolumns, sys_procedures, sys_procedureparameters,
 * sys_connection_props, sys_sqlinfo and DUAL) and against user table names, returning a
 * SchemaTableReader built from a row set and a column layout keyed by the lowercased table name.
 * CreateMetaDataReader picks the layout from static builders and, unless the WHERE condition
 * evaluates to null or false, calls GetMetadataRows. GetMetadataRows pulls a TableName or
 * ProcedureName constant out of the condition through GetCriteriaValue and hands it to the
 * connection's lookups. When that name is empty, the column, key and parameter helpers first list
 * the matching tables, views or procedures and then gather rows for each. The sys_sqlinfo rows are
 * built once from feature flags and settings into a static cache shared by all instances, and a
 * single LIKE or = comparison can filter them.
 */
namespace SapConnector
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Instances are bound to one CacheConnection and serve metadata reads for it; the static
    /// members need no connection and can be called without an instance.
    /// </summary>
    internal class SchemaTableProvider
    {
        /// <summary>
        /// Lazily filled cache of the sys_sqlinfo rows. It is static, so the first
        /// BuildDataSourceInfo call fixes its contents for every connection in the process, and
        /// nothing here clears it.
        /// </summary>
        private static ColumnSet<ColumnInfo2> sqlInfoRows;
        /// <summary>
        /// Supplies the catalog and schema names, the function registry used to evaluate WHERE
        /// conditions, and the table, view, column, key and procedure lookups.
        /// </summary>
        private CacheConnection connection;

        public SchemaTableProvider(CacheConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Adds one DataRow per column descriptor, in list order, with each cell read through a
        /// ColumnFactory accessor. An empty list adds no rows and leaves the table as it was.
        /// </summary>
        internal static void FillDataTable(ResultTable table, List<ColumnInfo2> columns)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                ColumnInfo2 column = columns[i];
                DataRow row = table.NewRow();
                // Computed once and written to three different cells (o, n and c) of the same row.
                System.Type type = ColumnFactory.iP(column);
                row[ResultTable.u] = ColumnFactory.v(column);
                row[ResultTable.p] = ColumnFactory.iB(column);
                row[ResultTable.Y] = ColumnFactory.iw(column);
                row[ResultTable.m] = ColumnFactory.f(column);
                row[ResultTable.o] = type;
                row[ResultTable.s] = ColumnFactory.x(column);
                row[ResultTable.E] = ColumnFactory.id(column);
                row[ResultTable.w] = ColumnFactory.iJ(column);
                row[ResultTable.i] = ColumnFactory.ig(column);
                row[ResultTable.b] = ColumnFactory.ih(column);
                row[ResultTable.H] = ColumnFactory.iY(column);
                row[ResultTable.F] = ColumnFactory.iN(column);
                row[ResultTable.n] = type;
                row[ResultTable.c] = type;
                row[ResultTable.X] = ColumnFactory.iS(column);
                row[ResultTable.R] = ColumnFactory.ii(column);
                row[ResultTable.L] = ColumnFactory.it(column);
                row[ResultTable.j] = ColumnFactory.u(column);
                row[ResultTable.A] = ColumnFactory.M(column);
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Wraps FillDataTable so callers get a fresh ResultTable that holds only the rows for the
        /// given columns.
        /// </summary>
        internal static ResultTable CreateDataTable(List<ColumnInfo2> columns)
        {
            ResultTable table = new ResultTable();
            FillDataTable(table, columns);
            ResultTable result = table;
            return result;
        }

        /// <summary>
        /// Builds the reader in three steps: it rejects non-SELECT queries, it fetches rows unless
        /// the WHERE clause evaluates to null or false, and it picks a column layout by table name.
        /// The layout and the rows are chosen independently, so a reader is still returned with a
        /// full layout and no rows when the filter rules out all data.
        /// </summary>
        public RecordBase CreateMetaDataReader(CacheQuery query, ColumnSet<CacheParameter> parameters)
        {
            // A null from query.u() means the statement is not a SELECT, and it is reported as
            // error 400 before any lookup runs.
            if (query.u() == null)
            {
                throw ErrorFactory.f(400, Localizer.M("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            SelectQuery select = query.u();
            ColumnSet<ColumnInfo2> rows = new ColumnSet<ColumnInfo2>();
            // With no WHERE clause there is nothing to evaluate and criteriaResult stays null.
            // Otherwise the condition is evaluated against the connection's function registry.
            object criteriaResult = (select.bln == null) ? null : select.bln.CA(this.connection.functionRegistry);
            // Rows are skipped only when a WHERE clause exists and its value is null or false. For
            // example, WHERE 1=0 gives false, rows stays the empty set created above, and no
            // lookup reaches the connection. A query with no WHERE clause always fetches.
            if (!((select.bln != null) && ((criteriaResult == null) || criteriaResult.Equals(false))))
            {
                rows = this.GetMetadataRows(select, parameters);
            }
            ColumnSet<ColumnInfo2> columns = null;
            // The map ends up with exactly one entry, the layout for the queried table under its
            // lowercased name.
            TableMap<string, ColumnSet<ColumnInfo2>> columnMap = new TableMap<string, ColumnSet<ColumnInfo2>>();
            string catalog = this.connection.GetCatalogName();
            string schema = this.connection.GetSchemaName();
            // All table-name tests are case-insensitive, so SYS_PROCEDURES and sys_procedures pick
            // the same layout.
            if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_procedures"))
            {
                // The Id column is the only one passed true in the first flag; ordinals run 0 to
                // 3.
                columns = new ColumnSet<ColumnInfo2>
                {
                    ColumnFactory.o(catalog, schema, "sys_procedures", "Id", 0, "string", true, true),
                    ColumnFactory.o(catalog, schema, "sys_procedures", "ProcedureName", 1, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedures", "SchemaName", 2, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedures", "CatalogName", 3, "string", false, true)
                };
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_procedureparameters"))
            {
                // Nine columns with ordinals 0 to 8. SystemDataType is declared with the type name
                // "Type", Ordinal and Scale as "int", and the rest as "string".
                columns = new ColumnSet<ColumnInfo2>
                {
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "Id", 0, "string", true, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "ProcedureName", 1, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "ParameterName", 2, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "Ordinal", 3, "int", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "DataType", 4, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "SystemDataType", 5, "Type", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "Description", 6, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "Direction", 7, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_procedureparameters", "Scale", 8, "int", false, true)
                };
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_tables"))
            {
                // The sys_tables and sys_views layouts come from the public static builders below
                // rather than inline lists.
                columns = GetTablesSchema(catalog, schema);
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_views"))
            {
                columns = GetViewsSchema(catalog, schema);
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_tablecolumns") || CommonHelpers.EqualsIgnoreCase(select.T, "sys_viewcolumns"))
            {
                // Table columns and view columns share one layout, although GetMetadataRows
                // fetches their rows through different lookups.
                columns = GetTableColumnsSchema(catalog, schema);
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_connection_props"))
            {
                // Six string columns describing connection properties; the rows for them come from
                // the resource table loaded in GetMetadataRows.
                columns = new ColumnSet<ColumnInfo2> {
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Name", 0, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "ShortDescription", 1, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Type", 2, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Values", 3, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Default", 4, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Category", 5, "string", false, true)
                };
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_keycolumns"))
            {
                columns = GetKeyColumnsSchema(catalog, schema);
            }
            else if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_sqlinfo") || CommonHelpers.IsNullOrEmpty(select.T))
            {
                // A null or empty table name also lands here and gets the same two-column
                // Name/Value layout. Those keys match what CreateInfoRow writes.
                columns = new ColumnSet<ColumnInfo2> {
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Name", 0, "string", false, true),
                    ColumnFactory.o(catalog, schema, "sys_connection_props", "Value", 1, "string", false, true)
                };
            }
            else if (CommonHelpers.EqualsIgnoreCase("DUAL", select.T))
            {
                // One DUMMY column, matching the single row holding "X" that GetMetadataRows
                // builds for DUAL.
                columns = new ColumnSet<ColumnInfo2> { ColumnFactory.o(catalog, schema, "DUAL", "DUMMY", 0, "string", false, true) };
            }
            else
            {
                // Any table name not listed above is taken as a user table, and its layout is read
                // back as the rows sys_tablecolumns would return for that name. The name is
                // appended to the query text as a quoted string literal.
                CacheQuery columnQuery = CacheQuery.q("Select * from sys_tablecolumns WHERE TableName='" + select.T.Replace("'", "''") + "'");
                // The rows returned for sys_tablecolumns become the column descriptors of the user
                // table. No parameter collection is passed, because the table name reaches
                // GetMetadataRows only as the literal in the query text.
                columns = this.GetMetadataRows(columnQuery.u(), null);
            }
            // A null table name is stored under the empty-string key. Otherwise the name is
            // lowercased invariantly, so "MyTable" is stored as "mytable".
            columnMap.w((select.T ?? "").ToLowerInvariant(), columns);
            // The reader receives the fetched rows, the layout map, the parsed query and the
            // connection.
            RecordBase reader = new SchemaTableReader(rows, columnMap, select, this.connection);
            return reader;
        }

        /// <summary>
        /// Five columns with ordinals 0 to 4; only Id gets true for the first flag.
        /// </summary>
        public static ColumnSet<ColumnInfo2> GetTablesSchema(string catalog, string schema)
        {
            ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2> {
                ColumnFactory.o(catalog, schema, "sys_tables", "Id", 0, "string", true, true),
                ColumnFactory.o(catalog, schema, "sys_tables", "SchemaName", 1, "string", false, true),
                ColumnFactory.o(catalog, schema, "sys_tables", "TableName", 2, "string", false, true),
                ColumnFactory.o(catalog, schema, "sys_tables", "CatalogName", 3, "string", false, true),
                ColumnFactory.o(catalog, schema, "sys_tables", "Type", 4, "string", false, true)
            };
            ColumnSet<ColumnInfo2> result = columns;
            return result;
        }

        /// <summary>
        /// Same shape as GetTablesSchema, including the TableName column, but tagged with the
        /// sys_views table name.
        /// </summary>
        public static ColumnSet<ColumnInfo2> GetViewsSchema(string catalog, string schema)
        {
            ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2> {
                ColumnFactory.o(catalog, schema, "sys_views", "Id", 0, "string", true, true),
                ColumnFactory.o(catalog, schema, "sys_views", "SchemaName", 1, "string", false, true),
                ColumnFactory.o(catalog, schema, "sys_views", "TableName", 2, "string", false, true),
                ColumnFactory.o(catalog, schema, "sys_views", "CatalogName", 3, "string", false, true),
                ColumnFactory.o(catalog, schema, "sys_views", "Type", 4, "string", false, true)
            };
            ColumnSet<ColumnInfo2> result = columns;
            return result;
        }

        /// <summary>
        /// Unlike the other builders, the ordinals here start at 1, and each type name comes from
        /// the ColumnFactory.E array through ValueConverter.B instead of a literal. Entry k of E
        /// supplies the type of the column with ordinal k+1, so the 30 Add calls need at least 30
        /// entries in E, and reordering these lines changes which type each column gets.
        /// </summary>
        public static ColumnSet<ColumnInfo2> GetTableColumnsSchema(string catalog, string schema)
        {
            ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2>();
            int index = 0;
            // C# evaluates arguments left to right, so index + 1 is read before index++ runs. The
            // first call therefore passes ordinal 1 with E[0] and leaves index at 1, and the
            // second passes ordinal 2 with E[1].
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "Id", index + 1, ValueConverter.B(ColumnFactory.E[index++]), true, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "ColumnName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "ColumnOrdinal", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "Ordinal", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "TableName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "BaseServerName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "BaseSchemaName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "BaseCatalogName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "BaseTableName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "BaseColumnName", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsDBGenerated", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "ColumnSize", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsLong", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsKey", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsRowVersion", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "SystemDataType", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "DataType", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsNullable", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsExpression", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsHidden", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsReadOnly", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "Description", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsAutoIncrement", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "IsUnique", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "NonVersionedProviderType", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "AllowDBNull", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "ProviderType", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "NumericScale", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "NumericPrecision", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_tablecolumns", "ORDINAL_POSITION", index + 1, ValueConverter.B(ColumnFactory.E[index++]), false, true));
            ColumnSet<ColumnInfo2> result = columns;
            return result;
        }

        /// <summary>
        /// Post-increment passes the old value, so the ordinals run 0 to 5. IsKey and IsForeignKey
        /// are declared "boolean" and the rest "string".
        /// </summary>
        public static ColumnSet<ColumnInfo2> GetKeyColumnsSchema(string catalog, string schema)
        {
            ColumnSet<ColumnInfo2> columns = new ColumnSet<ColumnInfo2>();
            int index = 0;
            columns.Add(ColumnFactory.o(catalog, schema, "sys_keycolumns", "TableName", index++, "string", false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_keycolumns", "ColumnName", index++, "string", false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_keycolumns", "IsKey", index++, "boolean", false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_keycolumns", "IsForeignKey", index++, "boolean", false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_keycolumns", "ReferencedTableName", index++, "string", false, true));
            columns.Add(ColumnFactory.o(catalog, schema, "sys_keycolumns", "ReferencedColumnName", index++, "string", false, true));
            ColumnSet<ColumnInfo2> result = columns;
            return result;
        }

        /// <summary>
        /// Keeps, in their original order, the rows whose value under columnName matches the
        /// pattern. Rows with no value for that name are dropped. LIKE patterns go through
        /// ConvertLikePattern and PatternMatcher.c, and "=" goes through StringSlicer.j. Any other
        /// operator matches nothing and gives an empty result.
        /// </summary>
        public static ColumnSet<ColumnInfo2> FilterRowsByPattern(string columnName, string comparison, string pattern, ColumnSet<ColumnInfo2> rows)
        {
            ColumnSet<ColumnInfo2> matches = new ColumnSet<ColumnInfo2>();
            foreach (ColumnInfo2 row in rows)
            {
                string value = row.Vi(columnName);
                if (value != null)
                {
                    bool matched = false;
                    // The operator is tested against "LIKE" through StringSlicer.j, while "=" is
                    // tested with an exact Equals.
                    if (StringSlicer.j(comparison, "LIKE"))
                    {
                        matched = PatternMatcher.c(value, ConvertLikePattern(pattern));
                    }
                    else if (comparison.Equals("="))
                    {
                        matched = StringSlicer.j(value, pattern);
                    }
                    if (matched)
                    {
                        matches.Add(row);
                    }
                }
            }
            ColumnSet<ColumnInfo2> result = matches;
            return result;
        }

        /// <summary>
        /// Translates SQL LIKE wildcards into the * and ? form passed to PatternMatcher.c. A
        /// backslash makes the next character literal and is itself dropped. For example, A\_B%
        /// becomes A_B*: A is copied, the backslash arms escaping, _ is copied as-is, B is copied
        /// and % becomes *. Two backslashes yield one, and a trailing lone backslash yields
        /// nothing.
        /// </summary>
        private static string ConvertLikePattern(string pattern)
        {
            char escapeChar = '\\';
            bool escaping = false;
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char ch = pattern[i];
                // Captures whether the previous character was an escape before the flag is reset
                // below; only that captured value decides whether % or _ is taken literally.
                bool escaped = escaping;
                // An unescaped backslash is consumed here. An escaped backslash falls through and
                // is copied as a literal.
                if (!escaping && (ch == escapeChar))
                {
                    escaping = true;
                    continue;
                }
                escaping = false;
                if (!escaped && (ch == '%'))
                {
                    builder.VJ("*");
                    continue;
                }
                if (!escaped && (ch == '_'))
                {
                    builder.VJ("?");
                    continue;
                }
                builder.VJ(ch);
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Filters only when the condition is a single Comparison whose three parts are all
        /// present. Any other condition, including null or a compound one, returns the full cached
        /// list. In that case the returned list is the static cache itself, not a copy.
        /// </summary>
        public static ColumnSet<ColumnInfo2> GetSqlInfoRows(Condition condition)
        {
            ColumnSet<ColumnInfo2> allRows = BuildDataSourceInfo();
            ColumnSet<ColumnInfo2> result = allRows;
            if (condition is Comparison)
            {
                Comparison comparison = (Comparison) condition;
                if (((comparison.Q != null) && (comparison.R != null)) && (comparison.blz != null))
                {
                    // Q.E supplies the column name, R the operator and blz.E the pattern. A LIKE
                    // pattern STRING% becomes STRING* before matching against Name values such as
                    // STRING_FUNCTIONS.
                    result = FilterRowsByPattern(comparison.Q.E, comparison.R, comparison.blz.E, allRows);
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the static cache on the first call with ten Name/Value rows and returns that same
        /// list on every later call. Flag or setting changes made after the first call are
        /// therefore not reflected.
        /// </summary>
        public static ColumnSet<ColumnInfo2> BuildDataSourceInfo()
        {
            if (sqlInfoRows == null)
            {
                sqlInfoRows = new ColumnSet<ColumnInfo2>();
                string aggregates = "";
                // With the aggregates flag off, the value is an empty string, not "NO" as in the
                // COUNT and join rows.
                if (FeatureFlags.d("aggs"))
                {
                    aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
                }
                sqlInfoRows.Add(CreateInfoRow("AGGREGATE_FUNCTIONS", aggregates));
                sqlInfoRows.Add(CreateInfoRow("COUNT", FeatureFlags.d("count") ? "YES" : "NO"));
                TextBuilder operators = new TextBuilder();
                // GetSupportedOperators is called twice, once for the null check and once to
                // iterate. Entries are joined with ", ", so {"=", "<"} gives "=, <", and a null
                // array gives an empty value.
                if (GetSupportedOperators() != null)
                {
                    foreach (string op in GetSupportedOperators())
                    {
                        // The separator is skipped while operators.f() is still zero, which keeps
                        // it from leading the string.
                        if (operators.f() > 0)
                        {
                            operators.VJ(", ");
                        }
                        operators.VJ(op);
                    }
                }
                sqlInfoRows.Add(CreateInfoRow("SUPPORTED_OPERATORS", operators.ToString()));
                // GROUP_BY is "NO" unless the groupby flag is set. When it is set, the value is
                // NO_RELATION or EQUALS_SELECT, and ", SQL_GB_COLLATE" is added when the collate
                // flag is also on. For example, groupby plus groupbycollate without
                // groupbynorelation gives "EQUALS_SELECT, SQL_GB_COLLATE".
                string groupBy = "NO";
                if (FeatureFlags.d("groupby"))
                {
                    groupBy = "";
                    if (FeatureFlags.d("groupbynorelation"))
                    {
                        groupBy = "NO_RELATION";
                    }
                    else
                    {
                        groupBy = "EQUALS_SELECT";
                    }
                    if (FeatureFlags.d("groupbycollate"))
                    {
                        groupBy = groupBy + ", SQL_GB_COLLATE";
                    }
                }
                sqlInfoRows.Add(CreateInfoRow("GROUP_BY", groupBy));
                string joins = "";
                // When both join flags are set, the plain "joins" list wins, because the full list
                // is only considered in the else branch.
                if (FeatureFlags.d("joins"))
                {
                    joins = "LEFT, RIGHT, FULL, INNER";
                }
                else if (FeatureFlags.d("joinsfull"))
                {
                    joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                }
                // Both join rows test the same two flags, so OJ_CAPABILITIES is "NO" exactly when
                // OUTER_JOINS is "NO".
                sqlInfoRows.Add(CreateInfoRow("OJ_CAPABILITIES", (FeatureFlags.d("joins") || FeatureFlags.d("joinsfull")) ? joins : "NO"));
                sqlInfoRows.Add(CreateInfoRow("OUTER_JOINS", (FeatureFlags.d("joins") || FeatureFlags.d("joinsfull")) ? "YES" : "NO"));
                string subqueries = "";
                // As with joins, the plain "subqueries" list takes precedence over the full one
                // when both flags are set, and SUBQUERIES is "NO" when neither is.
                if (FeatureFlags.d("subqueries"))
                {
                    subqueries = "COMPARISON, EXISTS, IN";
                }
                else if (FeatureFlags.d("subqueriesfull"))
                {
                    subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
                }
                sqlInfoRows.Add(CreateInfoRow("SUBQUERIES", (FeatureFlags.d("subqueries") || FeatureFlags.d("subqueriesfull")) ? subqueries : "NO"));
                // Each function list comes from a named setting when one is present, otherwise
                // from a built-in default.
                sqlInfoRows.Add(CreateInfoRow("STRING_FUNCTIONS", GetStringFunctions()));
                sqlInfoRows.Add(CreateInfoRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));
                sqlInfoRows.Add(CreateInfoRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));
            }
            return sqlInfoRows;
        }

        /// <summary>
        /// A non-empty StringFunctions setting replaces the default entirely. Each comma-separated
        /// entry is trimmed and upper-cased, then rejoined with bare commas, so " ascii , concat"
        /// becomes "ASCII,CONCAT". A null or empty setting falls back to the fixed list.
        /// </summary>
        private static string GetStringFunctions()
        {
            string setting = OperationRegistry.SettingsReader.B("StringFunctions");
            string functions;
            if (!CommonHelpers.IsNullOrEmpty(setting))
            {
                TextBuilder builder = new TextBuilder();
                foreach (string item in CommonHelpers.SplitByChar(setting, ','))
                {
                    string name = item.Trim().ToUpper();
                    if (builder.f() > 0)
                    {
                        builder.VJ(",");
                    }
                    builder.VJ(name);
                }
                functions = builder.ToString();
            }
            else
            {
                functions = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
            return functions;
        }

        /// <summary>
        /// Same process as GetStringFunctions, driven by the NumericFunctions setting and its own
        /// default list.
        /// </summary>
        private static string GetNumericFunctions()
        {
            string setting = OperationRegistry.SettingsReader.B("NumericFunctions");
            string functions;
            if (!CommonHelpers.IsNullOrEmpty(setting))
            {
                TextBuilder builder = new TextBuilder();
                foreach (string item in CommonHelpers.SplitByChar(setting, ','))
                {
                    string name = item.Trim().ToUpper();
                    if (builder.f() > 0)
                    {
                        builder.VJ(",");
                    }
                    builder.VJ(name);
                }
                functions = builder.ToString();
            }
            else
            {
                functions = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
            return functions;
        }

        /// <summary>
        /// Same process as GetStringFunctions, driven by the TimeDateFunctions setting and a
        /// four-entry default.
        /// </summary>
        private static string GetTimeDateFunctions()
        {
            string setting = OperationRegistry.SettingsReader.B("TimeDateFunctions");
            string functions;
            if (!CommonHelpers.IsNullOrEmpty(setting))
            {
                TextBuilder builder = new TextBuilder();
                foreach (string item in CommonHelpers.SplitByChar(setting, ','))
                {
                    string name = item.Trim().ToUpper();
                    if (builder.f() > 0)
                    {
                        builder.VJ(",");
                    }
                    builder.VJ(name);
                }
                functions = builder.ToString();
            }
            else
            {
                functions = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
            return functions;
        }

        /// <summary>
        /// The "Name" and "Value" keys written here are the two columns of the sys_sqlinfo layout,
        /// and "Name" is the key FilterRowsByPattern reads when a query filters on Name.
        /// </summary>
        private static ColumnInfo2 CreateInfoRow(string name, string value)
        {
            ColumnInfo2 row = RowFactory.w();
            row.mC("Name", name);
            row.mC("Value", value);
            ColumnInfo2 result = row;
            return result;
        }

        /// <summary>
        /// Returns whatever FeatureFlags.d gives for the name, the same check that
        /// BuildDataSourceInfo makes inline.
        /// </summary>
        private static bool IsFeatureEnabled(string feature)
        {
            bool enabled = FeatureFlags.d(feature);
            return enabled;
        }

        /// <summary>
        /// May return null; BuildDataSourceInfo checks for that before iterating.
        /// </summary>
        private static string[] GetSupportedOperators()
        {
            string[] operators = FeatureFlags.v();
            return operators;
        }

        /// <summary>
        /// Resolves the name filter first, then dispatches on the table name. Procedure tables read
        /// ProcedureName and strip the catalog and schema prefixes from it. Every other table reads
        /// TableName and falls back to TABLE_NAME. The name stays null when the WHERE clause does
        /// not constrain it, and the lookups receive it as is. Unrecognized table names get an
        /// empty row set.
        /// </summary>
        private ColumnSet<ColumnInfo2> GetMetadataRows(SelectQuery select, ColumnSet<CacheParameter> parameters)
        {
            string name = null;
            ColumnSet<ColumnInfo2> rows = null;
            if (CommonHelpers.EqualsIgnoreCase(select.T, "sys_procedures") || CommonHelpers.EqualsIgnoreCase(select.T, "sys_procedureparameters"))
            {
                name = this.GetCriteriaValue(select, "ProcedureName", parameters);
                if (!CommonHelpers.IsNullOrEmpty(name))
                {
                    // Strips a leading catalog and schema that match the connection's own, so a
                    // qualified name can be passed to the connection's procedure lookups in its
                    // shorter form.
                    name = this.NormalizeProcedureName(name);
                }
            }
            else
            {
                name = this.GetCriteriaValue(select, "TableName", parameters);
                // TABLE_NAME is tried only when TableName gave null or an empty string.
                if ((name == null) || (name.Length <= 0))
                {
                    name = this.GetCriteriaValue(select, "TABLE_NAME", parameters);
                }
            }
            if (CommonHelpers.EqualsIgnoreCase("sys_procedures", select.T))
            {
                rows = this.connection.GetStoredProcedures(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_procedureparameters", select.T))
            {
                rows = this.GetProcedureParameters(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_tables", select.T))
            {
                rows = this.connection.GetTablesOnly(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_views", select.T))
            {
                rows = this.connection.GetViews(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_tablecolumns", select.T))
            {
                rows = this.GetTableColumns(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_viewcolumns", select.T))
            {
                rows = this.GetViewColumns(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_keycolumns", select.T))
            {
                // Key rows for one table, or for every matching table when no name was given.
                rows = GetKeyColumns(name);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_connection_props", select.T))
            {
                // Connection property rows are built by converting the DataTable returned by
                // ResourceLoader.R through ColumnFactory.iA.
                DataTable table = ResourceLoader.R();
                rows = ColumnFactory.iA(table);
            }
            else if (CommonHelpers.EqualsIgnoreCase("sys_sqlinfo", select.T))
            {
                // The whole WHERE condition is passed on, because sys_sqlinfo filtering works on
                // any column through GetSqlInfoRows rather than on a table name.
                rows = GetSqlInfoRows(select.bln);
            }
            else if (CommonHelpers.EqualsIgnoreCase("DUAL", select.T))
            {
                // DUAL calls TestConnection before producing its one row, whose DUMMY value is
                // "X".
                this.connection.TestConnection();
                rows = new ColumnSet<ColumnInfo2>();
                ColumnInfo2 dummyRow = RowFactory.w();
                dummyRow.mC("DUMMY", "X");
                rows.Add(dummyRow);
            }
            else
            {
                // Names that match no metadata table get an empty row set; user tables are handled
                // by CreateMetaDataReader through sys_tablecolumns.
                rows = new ColumnSet<ColumnInfo2>();
            }
            ColumnSet<ColumnInfo2> result = rows;
            return result;
        }

        /// <summary>
        /// Returns the value compared with columnName in the WHERE clause, or null when
        /// ValueConverter.M finds none. When constant.e() is true, constant.E is used as the key
        /// into the parameter collection, and a missing key raises error 400 naming that key. A
        /// found parameter's value is converted to an invariant string. Otherwise constant.E itself
        /// is returned.
        /// </summary>
        private string GetCriteriaValue(SelectQuery select, string columnName, ColumnSet<CacheParameter> parameters)
        {
            ConstantSpec constant = ValueConverter.M(select.bln, columnName);
            if (constant == null)
            {
                return null;
            }
            if (constant.e())
            {
                CacheParameter parameter = ValueConverter.c(parameters, constant.E);
                if (parameter == null)
                {
                    throw ErrorFactory.f(400, Localizer.M("Parameter {0} was not found in the parameter collection.", new object[] { constant.E }));
                }
                return CommonHelpers.ToInvariantString(parameter.L);
            }
            return constant.E;
        }

        /// <summary>
        /// A null name is replaced by an empty string. When ColumnFactory.Y gives a non-empty name,
        /// that table's columns come straight from GetColumns. Otherwise every table returned by
        /// GetTablesOnly is visited, its TableName is passed back into this method, and the results
        /// are concatenated in table order.
        /// </summary>
        private ColumnSet<ColumnInfo2> GetTableColumns(string tableName)
        {
            tableName = (tableName != null) ? tableName : "";
            string name = ColumnFactory.Y(tableName);
            if ((name != null) && !name.Equals(""))
            {
                return this.connection.GetColumns(name, 0);
            }
            ColumnSet<ColumnInfo2> tables = this.connection.GetTablesOnly(tableName);
            ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();
            for (int i = 0; i < tables.l(); i++)
            {
                string childName = tables.j(i).Vi("TableName");
                // The recursive call takes the direct branch whenever ColumnFactory.Y yields a
                // non-empty name for the child.
                ColumnSet<ColumnInfo2> columns = this.GetTableColumns(childName);
                this.AppendRows(columns, result);
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetTableColumns over views. Unlike that method, a null viewName is only replaced
        /// for the ColumnFactory.Y call and is passed to GetViews as null.
        /// </summary>
        private ColumnSet<ColumnInfo2> GetViewColumns(string viewName)
        {
            string name = ColumnFactory.Y((viewName == null) ? "" : viewName);
            if (!CommonHelpers.IsNullOrEmpty(name))
            {
                return this.connection.GetColumns(name, 0);
            }
            ColumnSet<ColumnInfo2> views = this.connection.GetViews(viewName);
            ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();
            for (int i = 0; i < views.l(); i++)
            {
                string childName = views.j(i).Vi("TableName");
                ColumnSet<ColumnInfo2> columns = this.GetViewColumns(childName);
                this.AppendRows(columns, result);
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetTableColumns but collects rows from GetForeignKeys, so a query with no table
        /// name gathers key rows for every table GetTablesOnly returns.
        /// </summary>
        private ColumnSet<ColumnInfo2> GetKeyColumns(string tableName)
        {
            tableName = (tableName != null) ? tableName : "";
            string name = ColumnFactory.Y(tableName);
            if ((name != null) && !name.Equals(""))
            {
                return this.connection.GetForeignKeys(name, 0);
            }
            ColumnSet<ColumnInfo2> tables = this.connection.GetTablesOnly(tableName);
            ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();
            for (int i = 0; i < tables.l(); i++)
            {
                string childName = tables.j(i).Vi("TableName");
                ColumnSet<ColumnInfo2> keys = GetKeyColumns(childName);
                this.AppendRows(keys, result);
            }
            return result;
        }

        /// <summary>
        /// A non-empty name asks the connection directly. For null or "", every procedure from
        /// GetStoredProcedures is visited, and its parameters, looked up by its ProcedureName
        /// value, are appended in procedure order.
        /// </summary>
        private ColumnSet<ColumnInfo2> GetProcedureParameters(string procedureName)
        {
            if ((procedureName != null) && !procedureName.Equals(""))
            {
                return this.connection.GetProcedureParameters(procedureName);
            }
            ColumnSet<ColumnInfo2> procedures = this.connection.GetStoredProcedures(procedureName);
            ColumnSet<ColumnInfo2> result = new ColumnSet<ColumnInfo2>();
            for (int i = 0; i < procedures.l(); i++)
            {
                ColumnSet<ColumnInfo2> parameters = this.connection.GetProcedureParameters(procedures.j(i).Vi("ProcedureName"));
                this.AppendRows(parameters, result);
            }
            return result;
        }

        /// <summary>
        /// Splits the name into parts. The first part is dropped if it matches the connection's
        /// catalog, but only while more than one part remains; the same check is then made against
        /// the schema. The remaining parts are rejoined with dots. If "CAT" is the catalog and
        /// "SCH" the schema, "CAT.SCH.PROC" becomes "PROC". A single-part name is never shortened.
        /// </summary>
        private string NormalizeProcedureName(string procedureName)
        {
            ColumnSet<string> parts = this.SplitQualifiedName(procedureName);
            string catalog = this.connection.GetCatalogName();
            string schema = this.connection.GetSchemaName();
            // The more-than-one-part guard keeps the procedure name itself from being removed when
            // it happens to match the catalog.
            if (parts.l() > 1)
            {
                if ((catalog != null) && StringSlicer.j(catalog, parts.j(0)))
                {
                    parts.Remove(parts.j(0));
                }
            }
            // Re-checked after the catalog step, so with schema "SCH" the name "SCH.PROC" also
            // reduces to "PROC".
            if (parts.l() > 1)
            {
                if ((schema != null) && StringSlicer.j(schema, parts.j(0)))
                {
                    parts.Remove(parts.j(0));
                }
            }
            TextBuilder builder = new TextBuilder();
            foreach (string part in parts)
            {
                if (builder.f() > 0)
                {
                    builder.VJ(".");
                }
                builder.VJ(part);
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Tokenizes with NameParser until parser.Mc() reports true. A token whose parse throws is
        /// skipped rather than failing the whole name. Tokens with the w flag set are kept whole,
        /// so any dot inside them survives. Other tokens have their text split on dots and trimmed
        /// by SplitAndTrim.
        /// </summary>
        private ColumnSet<string> SplitQualifiedName(string name)
        {
            NameParser parser = new NameParser(name);
            ColumnSet<ConstantSpec> tokens = new ColumnSet<ConstantSpec>();
            while (!parser.Mc())
            {
                try
                {
                    tokens.Add(parser.g());
                    continue;
                }
                catch (Exception)
                {
                    continue;
                }
            }
            ColumnSet<string> parts = new ColumnSet<string>();
            foreach (ConstantSpec token in tokens)
            {
                if (token.w)
                {
                    parts.Add(token.E);
                    continue;
                }
                if (!token.Equals("."))
                {
                    string text = token.E;
                    foreach (string part in CommonHelpers.SplitAndTrim(text, "."))
                    {
                        parts.Add(part);
                    }
                }
            }
            ColumnSet<string> result = parts;
            return result;
        }

        /// <summary>
        /// Appends the elements of source to target in order; source itself is left unchanged.
        /// </summary>
        private void AppendRows(ColumnSet<ColumnInfo2> source, ColumnSet<ColumnInfo2> target)
        {
            for (int i = 0; i < source.l(); i++)
            {
                target.Add(source.j(i));
            }
        }
    }
}
