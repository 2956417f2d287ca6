/*
 * Serves a NAME/VALUE system table describing the SQL capabilities of the current connection.
 * BuildInfoRows builds a fixed sequence of rows whose values come from connection feature flags,
 * connection options, application settings or built-in defaults. BuildRows builds that whole list
 * on every call and then narrows it with a single column comparison through FilterRows. The three
 * Format helpers normalise configured function lists, and SupportsEnhancedSql walks the
 * connection's context chain.
 */
namespace DataProviderSettings {
internal sealed class SqlInfoTable : SystemTable { public SqlInfoTable():base("sys_sqlinfo") {
 FixedColumnCount = 2;
 extraColumns = new ColumnFactory[0];
 columns = new ColumnInfo [FixedColumnCount + extraColumns.Length];
 columns[NameColumn] = CreateVarcharColumn(NameColumn, "NAME", 255);
 columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "VALUE", 2000);
 InitializeColumns(); }
 /// <summary>
 /// The full row list is built before any filtering. Only a BinaryExpression on a ColumnNode that
 /// has both an operator and a right side is applied, and errors during filtering are rethrown as
 /// ProviderException.
 /// </summary>
 public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag restrictions, ColumnBinder binder) { SageConnection connection = (SageConnection)((ConnectionMetadataProvider)context).GetContext(); RowList<IValueTree> rows = BuildInfoRows(connection); Expression criteria = restrictions.sQ(); if((criteria is BinaryExpression)) { BinaryExpression comparison = (BinaryExpression)criteria; if (((comparison.L() is ColumnNode)) && ((comparison.W() != null) && (comparison.y() != null))) { try { return FilterRows(comparison.v(), comparison.W(), comparison.y().HV().T(null), rows); } catch (System.Exception ex) { throw new ProviderException("", ErrorHelper.S(ex), ex); } } }
 return rows; }
 /// <summary>
 /// AGGREGATE_FUNCTIONS is empty text unless the aggs feature is on.
 /// </summary>
 private RowList<IValueTree> BuildInfoRows(SageConnection connection) { RowList<IValueTree> rows = new RowList<IValueTree>(); string aggregates = ""; if (connection.IsFeatureEnabled("aggs")) { aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT"; }
 // The identifier quote characters default to [ and ] when the connection does not supply them.
 // GetSupportedOperators is called twice, once for the null check and once for the loop, and both
 // calls read application settings.
 rows.Add(CreateRow("AGGREGATE_FUNCTIONS", aggregates));  rows.Add(CreateRow("COUNT", connection.IsFeatureEnabled("count") ? "YES" : "NO"));  rows.Add(CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetStringOptionOrDefault(CacheFeature.IDENTIFIER_QUOTE_OPEN_CHAR, "[")));  rows.Add(CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetStringOptionOrDefault(CacheFeature.IDENTIFIER_QUOTE_CLOSE_CHAR, "]"))); StringBuffer operators = new StringBuffer(); if (GetSupportedOperators() != null) { foreach (var supportedOperator in GetSupportedOperators()) {
 if (operators.L() > 0) { operators.PC(", "); }
 operators.PC(supportedOperator); } }
 // GROUP_BY is NO without the groupby feature. With it, the base is NO_RELATION when
 // groupbynorelation is on and EQUALS_SELECT otherwise, and groupbycollate appends SQL_GB_COLLATE;
 // for example, groupby plus groupbycollate gives EQUALS_SELECT, SQL_GB_COLLATE.
 rows.Add(CreateRow("SUPPORTED_OPERATORS", operators.ToString()));  string groupBy = "NO"; if (connection.IsFeatureEnabled("groupby")) { groupBy = ""; if (connection.IsFeatureEnabled("groupbynorelation")) { groupBy = "NO_RELATION"; } else { groupBy = "EQUALS_SELECT"; }; if (connection.IsFeatureEnabled("groupbycollate")) { groupBy += ", SQL_GB_COLLATE"; }; }
 // When both joins and joinsfull are on, the shorter joins list wins because it is checked first.
 rows.Add(CreateRow("GROUP_BY", groupBy)); string outerJoins = ""; if (connection.IsFeatureEnabled("joins")) { outerJoins = "LEFT, RIGHT, FULL, INNER"; } else {
 if(connection.IsFeatureEnabled("joinsfull")) { outerJoins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS"; } }
 // OJ_CAPABILITIES and OUTER_JOINS both report NO unless joins or joinsfull is on. For SUBQUERIES,
 // the subqueriesfull list takes precedence over the three-item subqueries list.
 rows.Add(CreateRow("OJ_CAPABILITIES", (connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull")) ? outerJoins : "NO"));  rows.Add(CreateRow("OUTER_JOINS", (connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull")) ? "YES" : "NO")); string subqueries = ""; if (connection.IsFeatureEnabled("subqueriesfull")) { subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED"; } else {
 if(connection.IsFeatureEnabled("subqueries")) { subqueries = "COMPARISON, EXISTS, IN"; } }
 // SUBQUERIES shows NO when neither subquery feature set the text. The function rows use the
 // connection's configured lists when given and fall back to the defaults held in the Format
 // helpers. The DIALECT row is added only when the raw option is non-null and not a
 // ServiceContext, so the number of rows can differ between connections.
 rows.Add(CreateRow("SUBQUERIES", KeywordHelper.Qk(subqueries) ? "NO" : subqueries));  rows.Add(CreateRow("STRING_FUNCTIONS", FormatStringFunctions(connection.GetStringOption(CacheFeature.STRING_FUNCTIONS))));  rows.Add(CreateRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.GetStringOption(CacheFeature.NUMERIC_FUNCTIONS))));  rows.Add(CreateRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.GetStringOption(CacheFeature.TIMEDATE_FUNCTIONS))));  rows.Add(CreateRow("REPLICATION_SKIP_TABLES", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_SKIP_TABLES, null)));  rows.Add(CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_TIMECHECK_COLUMNS, null)));  rows.Add(CreateRow("IDENTIFIER_PATTERN", connection.GetStringOptionOrDefault(CacheFeature.IDENTIFIER_PATTERN, null)));  rows.Add(CreateRow("SUPPORT_TRANSACTION", connection.GetBoolOption(CacheFeature.SUPPORT_TRANSACTION, false) ? "YES" : "NO")); object dialect = connection.GetRawOption(CacheFeature.DIALECT); if (!((dialect == null) || (dialect is ServiceContext))) { rows.Add(CreateRow("DIALECT", (string)dialect)); }
 // SUPPORTS_BATCH_OPERATIONS is YES when any one of bulkinsert, bulkupdate or bulkdelete is on.
 // DataSyncVersion and DataSyncCategory come from application settings, not from the connection,
 // and their row names are upper-cased. PREFERRED_CACHE_OPTIONS casts the raw option straight to
 // string. Some flags are reported as YES or NO and others as true or false, and a change here
 // must keep each row's existing form.
 rows.Add(CreateRow("KEY_PROPERTIES", connection.GetStringOptionOrDefault(CacheFeature.KEY_PROPERTIES, null)));  rows.Add(CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.GetBoolOption(CacheFeature.SUPPORTS_MULTIPLE_SCHEMAS, false) ? "YES" : "NO")); rows.Add(CreateRow("SUPPORTS_MULTIPLE_CATALOGS", connection.GetBoolOption(CacheFeature.SUPPORTS_MULTIPLE_CATALOGS, false) ? "YES" : "NO"));  rows.Add(CreateRow("DataSyncVersion".ToUpper(), AppSettings.y("DataSyncVersion")));  rows.Add(CreateRow("DataSyncCategory".ToUpper(), AppSettings.y("DataSyncCategory")));  rows.Add(CreateRow("SUPPORTSENHANCEDSQL", (SupportsEnhancedSql(connection) ? "true" : "false")));  rows.Add(CreateRow("SUPPORTS_BATCH_OPERATIONS", connection.IsFeatureEnabled("bulkinsert") || connection.IsFeatureEnabled("bulkupdate") || connection.IsFeatureEnabled("bulkdelete") ? "YES" : "NO"));  rows.Add(CreateRow("SQL_CAP", GetSqlCapabilities()));  rows.Add(CreateRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetOption(CacheFeature.PREFERRED_CACHE_OPTIONS))); rows.Add(CreateRow("ENABLE_EF_ADVANCED_QUERY", connection.GetBoolOption(CacheFeature.ENABLE_EF_ADVANCED_QUERY, false) ? "YES" : "NO"));  rows.Add(CreateRow("PSEUDO_COLUMNS", connection.GetStringOptionOrDefault(CacheFeature.PSEUDO_COLUMNS, null)));  rows.Add(CreateRow("MERGE_ALWAYS", connection.GetBoolOption(CacheFeature.MERGE_ALWAYS, false) ? "true" : "false"));  rows.Add(CreateRow("REPLICATION_MIN_DATE_QUERY", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_MIN_DATE_QUERY, null)));  rows.Add(CreateRow("REPLICATION_MIN_FUNCTION", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_MIN_FUNCTION, null)));  rows.Add(CreateRow("REPLICATION_START_DATE", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_START_DATE, null)));  rows.Add(CreateRow("REPLICATION_MAX_DATE_QUERY", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_MAX_DATE_QUERY, null)));  rows.Add(CreateRow("REPLICATION_MAX_FUNCTION", connection.GetStringOptionOrDefault(CacheFeature.REPLICATION_MAX_FUNCTION, null)));  rows.Add(CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GetStringOptionOrDefault(CacheFeature.IGNORE_INTERVALS_ON_INITIAL_REPLICATE, null)));  rows.Add(CreateRow("CHECKCACHE_USE_PARENTID", connection.GetBoolOption(CacheFeature.CHECKCACHE_USE_PARENTID, false) ? "true" : "false"));
 return rows; }
 /// <summary>
 /// This uses the same matching as the options table: rows with a null cell are skipped, and only
 /// the LIKE and = branches can set a match.
 /// </summary>
 private static RowList<IValueTree> FilterRows(string columnName, string comparisonOperator, string value, RowList<IValueTree> source) { RowList<IValueTree> result = new RowList<IValueTree>(); foreach (IValueTree row in source) { string cell = row.tH(columnName); if (!((cell == null))) { var matches = false; if (StringHelper2.L(comparisonOperator, "LIKE")) { matches = cG.E(cell, KeywordHelper.QF(value)); } else if (comparisonOperator.Equals("=")) { matches = StringHelper2.L(cell, value); }; if (matches) { result.Add(row); } } }
 return result; }
 private IValueTree CreateRow(string name, string value) { RowValues values = new RowValues(columns.Length);  values.M(columns.Length);  values.R(NameColumn, name);  values.R(ValueColumn, value); IValueTree row = new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, values, null)), true);
 return row; }
 /// <summary>
 /// The operator list comes straight from application settings, and it may be null, which
 /// BuildInfoRows guards against.
 /// </summary>
 private static string[] GetSupportedOperators() { string[] operators = AppSettings.m();
 return operators; }
 /// <summary>
 /// When KeywordHelper.Qk does not hold for the configured text, each part from the split is
 /// trimmed and upper-cased before it is appended, with a comma before every part after the first.
 /// Otherwise the built-in string function list is returned.
 /// </summary>
 private static string FormatStringFunctions(string configured) { if (!(KeywordHelper.Qk(configured))) { StringBuffer buffer = new StringBuffer();  string[] parts = KeywordHelper.mS(configured, ','); for (int index = 0; index < parts.Length; index++) {
 var part = parts[index];  string trimmed = part.Trim();  if (buffer.L() > 0) { buffer.PC(","); }
 buffer.PC(trimmed.ToUpper()); }
 return buffer.ToString(); } else { return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING"; }; }
 /// <summary>
 /// This applies the same normalisation as FormatStringFunctions, with the numeric default list as
 /// the fallback.
 /// </summary>
 private static string FormatNumericFunctions(string configured) { if (!(KeywordHelper.Qk(configured))) { StringBuffer buffer = new StringBuffer();  string[] parts = KeywordHelper.mS(configured, ','); for (int index = 0; index < parts.Length; index++) {
 var part = parts[index];  string trimmed = part.Trim();  if (buffer.L() > 0) { buffer.PC(","); }
 buffer.PC(trimmed.ToUpper()); }
 return buffer.ToString(); } else { return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN"; }; }
 /// <summary>
 /// This applies the same normalisation again, with a four-item date and time default list as the
 /// fallback.
 /// </summary>
 private static string FormatTimeDateFunctions(string configured) { if (!(KeywordHelper.Qk(configured))) { StringBuffer buffer = new StringBuffer();  string[] parts = KeywordHelper.mS(configured, ','); for (int index = 0; index < parts.Length; index++) {
 var part = parts[index];  string trimmed = part.Trim();  if (buffer.L() > 0) { buffer.PC(","); }
 buffer.PC(trimmed.ToUpper()); }
 return buffer.ToString(); } else { return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR"; }; }
 /// <summary>
 /// Walks the chain of contexts from the active connection and reports true if any link is an
 /// ExecModel. The walk ends when Vx returns null or throws.
 /// </summary>
 private static bool SupportsEnhancedSql(SageConnection connection) { bool enhanced = false; ProviderContext current = connection.GetActiveConnection(); while(!(current == null)) { if((current is ExecModel)) { enhanced = true; } try { current = current.Vx(); } catch (System.Exception) { break; }; }
 return enhanced; }
 /// <summary>
 /// The SQL_CAP text comes directly from application settings, unchanged.
 /// </summary>
 private static string GetSqlCapabilities() { string capabilities = AppSettings.E();
 return capabilities; }
 /// <summary>
 /// These indexes also fix where NAME and VALUE sit in each row that CreateRow builds.
 /// </summary>
 public static readonly int NameColumn = 0;
 public static readonly int ValueColumn = 1; }
}
