/*
 * Reports provider capabilities in sys_sqlinfo as NAME/VALUE rows. ReadRows calls connection.FI(),
 * builds a fixed sequence of rows in BuildRows, then applies at most one LIKE or "=" comparison in
 * the same way sys_options does. BuildRows draws each value from feature flags checked through FW,
 * connection settings read through VK, VI, Vk, VV, Fb and FC, and configuration values from
 * ConfigLookup. The three Format helpers normalise comma lists or fall back to fixed defaults.
 * SupportsEnhancedSql walks the handle chain looking for a LogProvider.
 */
using System;
using System.Collections.Generic;

namespace Compression
{
    // 
    //  Metadata about the data source and provider capabilities.
    // 
    internal sealed class SqlInfoTable : SchemaTableBase
    {
        // NAME column ordinal
        public static readonly int NameColumn = 0;

        // VALUE column ordinal
        public static readonly int ValueColumn = 1;

        // List of Aggregate function names
        public static readonly string[] AggregateNamesLower = new string[] { "avg", "count", "max", "min", "sum", "distinct", "countdistinct" };

        // Display names of the aggregate functions above.
        public static readonly string[] AggregateNames = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT", "COUNTDISTINCT" };

        /// <summary>
        /// Registers the table under the name "sys_sqlinfo".
        /// </summary>
        public SqlInfoTable()
            : base("sys_sqlinfo")
        {
        }

        #region Definition
        /// <summary>
        /// VALUE allows 2000 characters, enough for long comma lists such as the numeric function
        /// names.
        /// </summary>
        public override void InitializeColumns()
        {
            Columns = new ColumnInfo[2];
            Columns[NameColumn] = CreateVarcharColumn(NameColumn, "NAME", 255);
            Columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "VALUE", 2000);
            base.InitializeColumns();
        }
        #endregion

        #region Helper Methods
        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            connection.FI();
            RowList<BatchResponse> rows = BuildRows(connection);
            Direction filter = restrictions.np();
            // Only a ComparisonExpression whose m() is an EntityTypeMarker and whose c() and e()
            // are non-null filters the rows. Anything else returns all of them.
            if (filter is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)filter;
                if ((comparison.m() is EntityTypeMarker) && comparison.c() != null && comparison.e() != null)
                {
                    try
                    {
                        // Filter failures are rethrown as a CodedException with code bm.RK,
                        // keeping the original as the inner exception.
                        return FilterRows(comparison.v(), comparison.c(), comparison.e().nJ().m(null), rows);
                    }
                    catch (Exception ex)
                    {

                        // If we fail to execute a SQL from the client, issue a data source error with a better message.
                        throw new CodedException(bm.RK, ExceptionHelper.j(ex), ex);
                    }
                }
            }

            return rows;
        }

        /// <summary>
        /// Every call emits the same rows in the same order, except that DIALECT is added only
        /// under the condition checked below.
        /// </summary>
        private RowList<BatchResponse> BuildRows(DriverConnection connection)
        {
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnInfo[] columns = AppendReferenceColumns(Columns, null);
            ColumnSchema schema = BuildColumnIndex(columns);

            // Aggregate functions supported
            if (connection.FW("aggs"))
            {
                // When "aggs" is reported, the full fixed list is written. Otherwise each name is
                // checked on its own.
                rows.Add(CreateRow(schema, "AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
            }
            else
            {
                DecimalBuilder aggregates = new DecimalBuilder();
                // AggregateNamesLower and AggregateNames are read at the same index, so both
                // arrays must keep the same length and order. With only "count" and "max" reported
                // the value is "COUNT, MAX"; with none it is "".
                for (int index = 0; index < AggregateNamesLower.Length; index++)
                {
                    if (connection.FW(AggregateNamesLower[index]))
                    {
                        if (aggregates.j() > 0)
                        {
                            aggregates.dt(", ");
                        }

                        aggregates.dt(AggregateNames[index]);
                    }
                }

                rows.Add(CreateRow(schema, "AGGREGATE_FUNCTIONS", aggregates.ToString()));
            }

            // COUNT is YES or NO. CREATE_TABLE repeats its own name when supported and is NO
            // otherwise.
            rows.Add(CreateRow(schema, "COUNT", connection.FW("count") ? "YES" : "NO"));

            rows.Add(CreateRow(schema, "CREATE_TABLE", connection.FW("create") ? "CREATE_TABLE" : "NO"));

            //Quotes
            rows.Add(CreateRow(schema, "IDENTIFIER_QUOTE_OPEN_CHAR", connection.VK(ColumnKind.IdentifierQuoteOpenChar, "[")));
            rows.Add(CreateRow(schema, "IDENTIFIER_QUOTE_CLOSE_CHAR", connection.VK(ColumnKind.IdentifierQuoteCloseChar, "]")));

            //Supported Operators
            DecimalBuilder operators = new DecimalBuilder();
            // A null operator list leaves SUPPORTED_OPERATORS empty. Otherwise the names are
            // joined with ", ".
            if (GetSupportedOperators() != null)
            {
                string[] operatorNames = GetSupportedOperators();
                for (int index = 0; index < operatorNames.Length; index++)
                {
                    string operatorName = operatorNames[index];
                    if (operators.j() > 0)
                    {
                        operators.dt(", ");
                    }

                    operators.dt(operatorName);
                }
            }

            rows.Add(CreateRow(schema, "SUPPORTED_OPERATORS", operators.ToString()));

            // GroupBy related information
            string groupBy = "NO";
            // GROUP_BY is "NO" without groupby support. Otherwise it is NO_RELATION or
            // EQUALS_SELECT, with ", SQL_GB_COLLATE" appended when collate is reported. For
            // example, groupby plus groupbycollate without groupbynorelation gives "EQUALS_SELECT,
            // SQL_GB_COLLATE".
            if (connection.FW("groupby"))
            {
                groupBy = "";
                if (connection.FW("groupbynorelation"))
                    groupBy = "NO_RELATION";
                else
                    groupBy = "EQUALS_SELECT";
                if (connection.FW("groupbycollate"))
                    groupBy += ", SQL_GB_COLLATE";
            }

            rows.Add(CreateRow(schema, "GROUP_BY", groupBy));

            //Join Capabilities
            string joins = "";
            // "joins" is checked first, so when both flags are reported the shorter list is used.
            if (connection.FW("joins"))
                joins = "LEFT, RIGHT, FULL, INNER";
            else if (connection.FW("joinsfull"))
                joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";

            // OJ_CAPABILITIES and OUTER_JOINS use the same test, so they are either both filled or
            // both "NO".
            rows.Add(CreateRow(schema, "OJ_CAPABILITIES", (connection.FW("joins") || connection.FW("joinsfull")) ? joins : "NO"));
            rows.Add(CreateRow(schema, "OUTER_JOINS", (connection.FW("joins") || connection.FW("joinsfull")) ? "YES" : "NO"));

            // Subquery support
            string subqueries = "";
            // "subqueriesfull" takes priority. With neither flag the text stays "", and the row
            // below writes "NO" when StringUtil.Ts holds for it.
            if (connection.FW("subqueriesfull"))
                subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            else if (connection.FW("subqueries"))
                subqueries = "COMPARISON, EXISTS, IN";

            rows.Add(CreateRow(schema, "SUBQUERIES", StringUtil.Ts(subqueries) ? "NO" : subqueries));

            // Query related capabilities
            rows.Add(CreateRow(schema, "STRING_FUNCTIONS", FormatStringFunctions(connection.Vk(ColumnKind.StringFunctions))));
            // Each function list is read from its own setting and passed through its Format
            // helper, which supplies a default list when the Ts check holds for the setting.
            rows.Add(CreateRow(schema, "NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.Vk(ColumnKind.NumericFunctions))));
            rows.Add(CreateRow(schema, "TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.Vk(ColumnKind.TimeDateFunctions))));

            // Data Sync
            rows.Add(CreateRow(schema, "REPLICATION_SKIP_TABLES", connection.VK(ColumnKind.ReplicationSkipTables, null)));
            // The replication and identifier settings are read with null as second argument, so
            // these rows can carry a null value.
            rows.Add(CreateRow(schema, "REPLICATION_TIMECHECK_COLUMNS", connection.VK(ColumnKind.ReplicationTimecheckColumns, null)));

            // Quotes
            rows.Add(CreateRow(schema, "IDENTIFIER_PATTERN", connection.VK(ColumnKind.IdentifierPattern, null)));

            // The yes/no rows here use VI with false as second argument.
            rows.Add(CreateRow(schema, "SUPPORT_TRANSACTION", connection.VI(ColumnKind.SupportTransaction, false) ? "YES" : "NO"));

            // DIALECT is added only for a non-null value that is not a SqlDialect. That value is
            // cast to string, and this is the one row that can be missing from the list.
            object dialect = connection.Fb(ColumnKind.Dialect);
            if (dialect != null && !(dialect is SqlDialect))
            {
                rows.Add(CreateRow(schema, "DIALECT", (string)dialect));
            }

            rows.Add(CreateRow(schema, "KEY_PROPERTIES", connection.VK(ColumnKind.KeyProperties, null)));
            rows.Add(CreateRow(schema, "SUPPORTS_MULTIPLE_SCHEMAS", connection.VI(ColumnKind.SupportsMultipleSchemas, false) ? "YES" : "NO"));
            rows.Add(CreateRow(schema, "SUPPORTS_MULTIPLE_CATALOGS", connection.VI(ColumnKind.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
            // The names are upper-cased, giving DATASYNCVERSION and DATASYNCCATEGORY, and the
            // values are the same configuration entries as sys_information.
            rows.Add(CreateRow(schema, "DataSyncVersion".ToUpper(), ConfigLookup.J("DataSyncVersion")));
            rows.Add(CreateRow(schema, "DataSyncCategory".ToUpper(), ConfigLookup.J("DataSyncCategory")));
            rows.Add(CreateRow(schema, "SUPPORTSENHANCEDSQL", SupportsEnhancedSql(connection) ? "true" : "false"));

            // Any one of the three bulk flags is enough for YES.
            if (connection.FW("bulkinsert") || connection.FW("bulkupdate") || connection.FW("bulkdelete"))
            {
                rows.Add(CreateRow(schema, "SUPPORTS_BATCH_OPERATIONS", "YES"));
            }
            else
            {
                rows.Add(CreateRow(schema, "SUPPORTS_BATCH_OPERATIONS", "NO"));
            }

            rows.Add(CreateRow(schema, "SQL_CAP", GetSqlCapabilities()));
            rows.Add(CreateRow(schema, "APP_CFG", ConfigLookup.J("AppCfg")));
            // The FC value is cast to string directly, unlike the VK reads around it.
            rows.Add(CreateRow(schema, "PREFERRED_CACHE_OPTIONS", (string)connection.FC(ColumnKind.PreferredCacheOptions)));
            rows.Add(CreateRow(schema, "ENABLE_EF_ADVANCED_QUERY", connection.VI(ColumnKind.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
            rows.Add(CreateRow(schema, "PSEUDO_COLUMNS", connection.VK(ColumnKind.PseudoColumns, null)));
            rows.Add(CreateRow(schema, "MERGE_ALWAYS", connection.VI(ColumnKind.MergeAlways, false) ? "true" : "false"));
            rows.Add(CreateRow(schema, "REPLICATION_MIN_DATE_QUERY", connection.VK(ColumnKind.ReplicationMinDateQuery, null)));
            rows.Add(CreateRow(schema, "REPLICATION_MIN_FUNCTION", connection.VK(ColumnKind.ReplicationMinFunction, null)));
            rows.Add(CreateRow(schema, "REPLICATION_START_DATE", connection.VK(ColumnKind.ReplicationStartDate, null)));
            rows.Add(CreateRow(schema, "REPLICATION_MAX_DATE_QUERY", connection.VK(ColumnKind.ReplicationMaxDateQuery, null)));
            rows.Add(CreateRow(schema, "REPLICATION_MAX_FUNCTION", connection.VK(ColumnKind.ReplicationMaxFunction, null)));
            rows.Add(CreateRow(schema, "IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.VK(ColumnKind.IgnoreIntervalsOnInitialReplicate, null)));
            rows.Add(CreateRow(schema, "CHECKCACHE_USE_PARENTID", connection.VI(ColumnKind.CheckCacheUseParentId, false) ? "true" : "false"));
            string[] schemaProcedures = connection.VV(ColumnKind.CreateSchemaProcedures, null);
            // The procedure names are joined with "," by StringUtil.PS, or an empty value is
            // written when VV returns null.
            rows.Add(CreateRow(schema, "CREATE_SCHEMA_PROCEDURES", schemaProcedures != null ? StringUtil.PS(",", schemaProcedures) : ""));
            rows.Add(CreateRow(schema, "ALLOW_MULTIPLE_SCHEMAS", connection.VI(ColumnKind.AllowMultipleSchemas, false) ? "YES" : "NO"));
            rows.Add(CreateRow(schema, "RealDB".ToUpper(), ConfigLookup.J("RealDB")));
            // Only CACHE_METADATA_TABLES passes true as the VI second argument, and it writes
            // "true" or "false".
            rows.Add(CreateRow(schema, "CACHE_METADATA_TABLES", connection.VI(ColumnKind.CacheMetadataTables, true) ? "true" : "false"));
            return rows;
        }

        /// <summary>
        /// Matches rows in the same way as sys_options: null cells are dropped, LIKE goes through
        /// LikeMatcher.a, "=" through StringHelper2.y, and any other operator matches nothing.
        /// </summary>
        private static RowList<BatchResponse> FilterRows(string columnName, string comparison, string value, RowList<BatchResponse> source)
        {
            RowList<BatchResponse> matches = new RowList<BatchResponse>();
            using (ItemEnumerator<BatchResponse> items = source.i())
            {
                while (items.MoveNext())
                {
                    BatchResponse row = items.Current;
                    string cell = row.dI(columnName);
                    if (cell != null)
                    {
                        bool matched = false;
                        if (StringHelper2.y(comparison, "LIKE"))
                        {
                            matched = LikeMatcher.a(cell, StringUtil.Pb(value));
                        }
                        else if (comparison.Equals("="))
                        {
                            matched = StringHelper2.y(cell, value);
                        }

                        if (matched)
                        {
                            matches.Add(row);
                        }
                    }
                }
            }

            return matches;
        }

        /// <summary>
        /// The value list is sized from schema.X(), and only NAME and VALUE are set.
        /// </summary>
        private BatchResponse CreateRow(ColumnSchema schema, string name, string value)
        {
            BatchPartList values = new BatchPartList(schema.X());

            values.i(schema.X());
            values.v(NameColumn, name);
            values.v(ValueColumn, value);

            BatchResponse row = new RowResult(new RowData(cJ.RH, new RowMetadata(false, schema, values, null)), true);

            return row;
        }

        // Returns the list of supported operators.
        private static string[] GetSupportedOperators()
        {
            // The list comes from ConfigLookup.c() and can be null, a case BuildRows checks for.
            string[] operators = ConfigLookup.c();
            return operators;
        }

        //getting the correct substring function names.
        private static string FormatStringFunctions(string functions)
        {
            // The text is passed to StringUtil.Pn with ','. Each piece is trimmed, upper-cased and
            // rejoined with "," without spaces, so pieces " left" and "right " come out as
            // "LEFT,RIGHT".
            if (!StringUtil.Ts(functions))
            {
                DecimalBuilder builder = new DecimalBuilder();
                string[] names = StringUtil.Pn(functions, ',');
                foreach (string name in names)
                {
                    string trimmed = name.Trim();
                    if (builder.j() > 0)
                    {
                        builder.dt(",");
                    }

                    builder.dt(trimmed.ToUpper());
                }

                return builder.ToString();
            }
            else
            {
                // This default is used when the Ts check holds for the setting.
                return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
        }

        //getting the correct numeric function names
        private static string FormatNumericFunctions(string functions)
        {
            // Uses the same trim, upper-case and join steps as the string function list, with a
            // numeric default.
            if (!StringUtil.Ts(functions))
            {
                DecimalBuilder builder = new DecimalBuilder();
                string[] names = StringUtil.Pn(functions, ',');
                foreach (string name in names)
                {
                    string trimmed = name.Trim();
                    if (builder.j() > 0)
                    {
                        builder.dt(",");
                    }

                    builder.dt(trimmed.ToUpper());
                }

                return builder.ToString();
            }
            else
            {
                return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
        }

        //getting the correct datetime function names
        private static string FormatTimeDateFunctions(string functions)
        {
            // Uses the same steps again, with a four-name date and time default.
            if (!StringUtil.Ts(functions))
            {
                DecimalBuilder builder = new DecimalBuilder();
                string[] names = StringUtil.Pn(functions, ',');
                foreach (string name in names)
                {
                    string trimmed = name.Trim();
                    if (builder.j() > 0)
                    {
                        builder.dt(",");
                    }

                    builder.dt(trimmed.ToUpper());
                }

                return builder.ToString();
            }
            else
            {
                return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
        }

        /// <summary>
        /// Walks the chain of handles from FI() through KU() and reports true if any link is a
        /// LogProvider. The walk ends when KU() returns null or throws.
        /// </summary>
        private static bool SupportsEnhancedSql(DriverConnection connection)
        {
            // found is never reset, so one LogProvider anywhere in the chain gives true. The walk
            // still continues to the end rather than stopping at the first match.
            bool found = false;
            ConnectionHandle handle = connection.FI();
            while (handle != null)
            {
                if (handle is LogProvider)
                {

                    found = true;
                }

                try
                {
                    // An exception here ends the walk at the current handle.
                    handle = handle.KU();
                }
                catch (Exception)
                {
                    // A throwing KU() ends the walk, keeping whatever found was set to so far.
                    break;
                }
            }

            return found;
        }
        #endregion

        //to return the sql capabilites
        private static string GetSqlCapabilities()
        {
            // The value comes from ConfigLookup.a() and is written as the SQL_CAP row.
            return ConfigLookup.a();
        }
    }
}
