/*
 * Builds the sys_sqlinfo metadata table, a list of name/value rows describing the SQL capabilities
 * and settings of the connection core. GetRows first asks the core for its connection, then builds
 * every row through the private GetRows(ConnectionCore). If the restriction is a single comparison
 * on a column, it filters those rows with the static overload. Values come from Supports checks on
 * feature names, feature settings on the core, and built-in DriverSettings values. The Format
 * helpers normalise comma-separated function lists or supply default lists.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;



namespace QueryRewriting {
	sealed class SqlInfoTable : MetadataTableBase {

		/// <summary>
		/// NAME and VALUE occupy slots 0 and 1 of every row.
		/// </summary>
		public static readonly int NameIndex = 0;
		public static readonly int ValueIndex = 1;

		/// <summary>
		/// The lowercase and uppercase arrays are parallel. Entry i of AggregateNamesLower is the
		/// feature name passed to Supports, and entry i of AggregateNamesUpper is the text
		/// reported, so both must keep the same order and length.
		/// </summary>
		public static readonly string[] AggregateNamesLower = new string[]{
			"avg",
			"count",
			"max",
			"min",
			"sum",
			"distinct",
			"countdistinct",
		};
		public static readonly string[] AggregateNamesUpper = new string[]{
			"AVG",
			"COUNT",
			"MAX",
			"MIN",
			"SUM",
			"DISTINCT",
			"COUNTDISTINCT",
		};

		public SqlInfoTable()
			: base("sys_sqlinfo") {
		}

		public override void Configure() {

			Columns = new ProcedureInfo[2];

			Columns[NameIndex] = StringColumn(NameIndex, "NAME", 255);
			Columns[ValueIndex] = StringColumn(ValueIndex, "VALUE", 2000);

			base.Configure();
		}

		public override ItemList<ImportRecord> GetRows(IBaseConnection connection, LiveTableTarget restrictions, BatchOptions batchOptions) {
			ConnectionCore p = (ConnectionCore)((MetadataConnection)connection).GetCore();
			p.GetConnection();

			var resultRows = GetRows(p);

			// Only a ComparisonCondition with a column reference on the left, an operator and a
			// right side triggers filtering. Any other condition returns all rows unfiltered.
			QueryCondition r = restrictions.GetCondition();
			if (r is ComparisonCondition) {
				ComparisonCondition rObj = (ComparisonCondition)r;
				if (rObj.GetLeft() is ColumnRef && rObj.GetOperator() != null && rObj.GetRight() != null) {
					try {
						// The right side is evaluated to a string. Any exception from evaluation
						// or filtering is rethrown as an ImportException carrying an error code
						// from OdbcUtils.
						return GetRows(rObj.GetColumnName(), rObj.GetOperator(), rObj.GetRight().Evaluate().AsString(null), resultRows);
					} catch (Exception e) {
						throw new ImportException("", OdbcUtils.GetErrorCode(e), e);
					}
				}
			}

			return resultRows;
		}

		private ItemList<ImportRecord> GetRows(ConnectionCore p) {
			var resultrows = new ItemList<ImportRecord>();
			ProcedureInfo[] columns = MergeColumns(Columns, null);
			ProviderEventArgs schema = GetSchema(columns);

			// The single aggs feature reports all seven aggregates at once; otherwise each is
			// checked separately. For example, if only count and max are supported the value is
			// "COUNT, MAX", and with none it is an empty string.
			if (p.Supports("aggs")) {
				resultrows.Add(GetRow(schema, "AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
			} else {
				CharBuffer aggregates = new CharBuffer();
				for (var i = 0; i < AggregateNamesLower.Length; i++) {
					if (p.Supports(AggregateNamesLower[i])) {
						if (aggregates.GetLength() > 0) {
							aggregates.Append(", ");
						}
						aggregates.Append(AggregateNamesUpper[i]);
					}
				}
				resultrows.Add(GetRow(schema, "AGGREGATE_FUNCTIONS", aggregates.ToString()));
			}

			resultrows.Add(GetRow(schema, "COUNT", p.Supports("count") ? "YES" : "NO"));
			resultrows.Add(GetRow(schema, "CREATE_TABLE", p.Supports("create") ? "CREATE_TABLE" : "NO"));
			// When the core has no quote characters, the defaults are [ and ].
			resultrows.Add(GetRow(schema, "IDENTIFIER_QUOTE_OPEN_CHAR", p.GetString(ConnectionFeature.IdentifierQuoteOpenChar, "[")));
			resultrows.Add(GetRow(schema, "IDENTIFIER_QUOTE_CLOSE_CHAR", p.GetString(ConnectionFeature.IdentifierQuoteCloseChar, "]")));

			CharBuffer operators = new CharBuffer();
			// A null list from DriverSettings leaves SUPPORTED_OPERATORS empty. Otherwise
			// operators are joined with ", ".
			if (GetOperators() != null) {
				foreach (string op in GetOperators()) {
					if (operators.GetLength() > 0) {
						operators.Append(", ");
					}
					operators.Append(op);
				}
			}
			resultrows.Add(GetRow(schema, "SUPPORTED_OPERATORS", operators.ToString()));

			// The value is NO without groupby. Otherwise it is NO_RELATION or EQUALS_SELECT, with
			// ", SQL_GB_COLLATE" appended when groupbycollate is supported, for example
			// "EQUALS_SELECT, SQL_GB_COLLATE".
			string groupBy = "NO";
			if (p.Supports("groupby")) {
				if (p.Supports("groupbynorelation")) {
					groupBy = "NO_RELATION";
				} else {
					groupBy = "EQUALS_SELECT";
				}
				if (p.Supports("groupbycollate")) {
					groupBy += ", SQL_GB_COLLATE";
				}
			}
			resultrows.Add(GetRow(schema, "GROUP_BY", groupBy));

			// joins is checked before joinsfull, so its shorter list wins when both are supported.
			// With neither feature, both OJ_CAPABILITIES and OUTER_JOINS report NO.
			string joins = "";
			if (p.Supports("joins")) {
				joins = "LEFT, RIGHT, FULL, INNER";
			} else if (p.Supports("joinsfull")) {
				joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
			}
			resultrows.Add(GetRow(schema, "OJ_CAPABILITIES", p.Supports("joins") || p.Supports("joinsfull") ? joins : "NO"));
			resultrows.Add(GetRow(schema, "OUTER_JOINS", p.Supports("joins") || p.Supports("joinsfull") ? "YES" : "NO"));

			string subqueries = "";
			// subqueriesfull is checked first, and an empty result is reported as NO.
			if (p.Supports("subqueriesfull")) {
				subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
			} else if (p.Supports("subqueries")) {
				subqueries = "COMPARISON, EXISTS, IN";
			}
			resultrows.Add(GetRow(schema, "SUBQUERIES", ImportHelpers.IsNullOrEmpty(subqueries) ? "NO" : subqueries));

			// Each list comes from an optional core setting. The Format helpers substitute a
			// default list when the setting is empty.
			resultrows.Add(GetRow(schema, "STRING_FUNCTIONS", FormatStringFunctions(p.GetOptionalString(ConnectionFeature.StringFunctions))));
			resultrows.Add(GetRow(schema, "NUMERIC_FUNCTIONS", FormatNumericFunctions(p.GetOptionalString(ConnectionFeature.NumericFunctions))));
			resultrows.Add(GetRow(schema, "TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(p.GetOptionalString(ConnectionFeature.TimeDateFunctions))));
			resultrows.Add(GetRow(schema, "REPLICATION_SKIP_TABLES", p.GetString(ConnectionFeature.ReplicationSkipTables, null)));
			resultrows.Add(GetRow(schema, "REPLICATION_TIMECHECK_COLUMNS", p.GetString(ConnectionFeature.ReplicationTimecheckColumns, null)));
			resultrows.Add(GetRow(schema, "IDENTIFIER_PATTERN", p.GetString(ConnectionFeature.IdentifierPattern, null)));
			resultrows.Add(GetRow(schema, "SUPPORT_TRANSACTION", p.GetBoolean(ConnectionFeature.SupportTransaction, false) ? "YES" : "NO"));

			object dialect = p.GetValue(ConnectionFeature.Dialect);
			// The DIALECT row is added only for a non-null value that is not a DriverHandle. Any
			// other value is cast to string, which throws InvalidCastException if it is not one.
			if (dialect != null && !(dialect is DriverHandle)) {
				resultrows.Add(GetRow(schema, "DIALECT", (string)dialect));
			}

			resultrows.Add(GetRow(schema, "KEY_PROPERTIES", p.GetString(ConnectionFeature.KeyProperties, null)));
			resultrows.Add(GetRow(schema, "SUPPORTS_MULTIPLE_SCHEMAS", p.GetBoolean(ConnectionFeature.SupportsMultipleSchemas, false) ? "YES" : "NO"));
			resultrows.Add(GetRow(schema, "SUPPORTS_MULTIPLE_CATALOGS", p.GetBoolean(ConnectionFeature.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
			// The name is upper-cased, so the row is named DATASYNCVERSION; the setting itself is
			// looked up under the mixed-case key.
			resultrows.Add(GetRow(schema, "DataSyncVersion".ToUpper(), DriverSettings.GetBuiltInSetting("DataSyncVersion")));
			resultrows.Add(GetRow(schema, "DataSyncCategory".ToUpper(), DriverSettings.GetBuiltInSetting("DataSyncCategory")));
			resultrows.Add(GetRow(schema, "SUPPORTSENHANCEDSQL", SupportsEnhancedSql(p) ? "true" : "false"));
			resultrows.Add(GetRow(schema, "SUPPORTS_BATCH_OPERATIONS", p.Supports("bulkinsert") || p.Supports("bulkupdate") || p.Supports("bulkdelete") ? "YES" : "NO"));
			resultrows.Add(GetRow(schema, "SQL_CAP", GetSqlCapabilities()));
			resultrows.Add(GetRow(schema, "APP_CFG", DriverSettings.GetBuiltInSetting("AppCfg")));
			// The cast lets null through, but a non-string setting throws InvalidCastException.
			resultrows.Add(GetRow(schema, "PREFERRED_CACHE_OPTIONS", (string)p.GetSetting(ConnectionFeature.PreferredCacheOptions)));
			resultrows.Add(GetRow(schema, "ENABLE_EF_ADVANCED_QUERY", p.GetBoolean(ConnectionFeature.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
			resultrows.Add(GetRow(schema, "PSEUDO_COLUMNS", p.GetString(ConnectionFeature.PseudoColumns, null)));
			resultrows.Add(GetRow(schema, "MERGE_ALWAYS", p.GetBoolean(ConnectionFeature.MergeAlways, false) ? "true" : "false"));
			resultrows.Add(GetRow(schema, "REPLICATION_MIN_DATE_QUERY", p.GetString(ConnectionFeature.ReplicationMinDateQuery, null)));
			resultrows.Add(GetRow(schema, "REPLICATION_MIN_FUNCTION", p.GetString(ConnectionFeature.ReplicationMinFunction, null)));
			resultrows.Add(GetRow(schema, "REPLICATION_START_DATE", p.GetString(ConnectionFeature.ReplicationStartDate, null)));
			resultrows.Add(GetRow(schema, "REPLICATION_MAX_DATE_QUERY", p.GetString(ConnectionFeature.ReplicationMaxDateQuery, null)));
			resultrows.Add(GetRow(schema, "REPLICATION_MAX_FUNCTION", p.GetString(ConnectionFeature.ReplicationMaxFunction, null)));
			resultrows.Add(GetRow(schema, "IGNORE_INTERVALS_ON_INITIAL_REPLICATE", p.GetString(ConnectionFeature.IgnoreIntervalsOnInitialReplicate, null)));
			resultrows.Add(GetRow(schema, "CHECKCACHE_USE_PARENTID", p.GetBoolean(ConnectionFeature.CheckCacheUseParentId, false) ? "true" : "false"));

			string[] schemaProcedures = p.GetStringArray(ConnectionFeature.CreateSchemaProcedures, null);
			// Procedures are joined with a comma and no space. A null array gives an empty string.
			resultrows.Add(GetRow(schema, "CREATE_SCHEMA_PROCEDURES", schemaProcedures != null ? ImportHelpers.Join(",", schemaProcedures) : ""));
			resultrows.Add(GetRow(schema, "ALLOW_MULTIPLE_SCHEMAS", p.GetBoolean(ConnectionFeature.AllowMultipleSchemas, false) ? "YES" : "NO"));
			resultrows.Add(GetRow(schema, "RealDB".ToUpper(), DriverSettings.GetBuiltInSetting("RealDB")));
			// Unlike the other boolean rows, this one defaults to true when the core has no
			// setting.
			resultrows.Add(GetRow(schema, "CACHE_METADATA_TABLES", p.GetBoolean(ConnectionFeature.CacheMetadataTables, true) ? "true" : "false"));

			return resultrows;
		}

		/// <summary>
		/// Reads the named column from each row, and rows where it is null never match. LIKE, in
		/// any letter case, matches against the pattern from ToLikePattern, while = compares
		/// ignoring case. Any other operator matches nothing, so the result is empty. For example,
		/// NAME = 'count' keeps the COUNT row.
		/// </summary>
		private static ItemList<ImportRecord> GetRows(string columnName, string cmpType, string value, ItemList<ImportRecord> resultRows) {
			var filteredRows = new ItemList<ImportRecord>();
			using (ItemEnumerator<ImportRecord> enumerator = resultRows.GetItemEnumerator()) {
				while (enumerator.MoveNext()) {
					ImportRecord row = enumerator.Current;
					string val = row.GetValue(columnName);
					if (val != null) {
						bool matches = false;
						if (StringHelper.EqualsIgnoreCase(cmpType, "LIKE")) {
							matches = LikeMatcher.IsMatch(val, ImportHelpers.ToLikePattern(value));
						} else if (cmpType.Equals("=")) {
							matches = StringHelper.EqualsIgnoreCase(val, value);
						}
						if (matches) {
							filteredRows.Add(row);
						}
					}
				}
			}
			return filteredRows;
		}

		private ImportRecord GetRow(ProviderEventArgs schema, string name, string value) {
			// The row is sized from the schema's field count rather than a fixed 2, so any extra
			// slots stay empty.
			var row = new RowData(schema.GetFieldCount());
			row.EnsureSize(schema.GetFieldCount());
			row.Set(NameIndex, name);
			row.Set(ValueIndex, value);

			ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
			return odbcRow;
		}

		private static string[] GetOperators() {
			string[] operators = DriverSettings.GetOperators();
			return operators;
		}

		/// <summary>
		/// Null or empty input returns a fixed default list. Otherwise each comma-separated item is
		/// trimmed, upper-cased and re-joined with commas and no spaces, so "concat, left" becomes
		/// "CONCAT,LEFT".
		/// </summary>
		private static string FormatStringFunctions(string functions) {
			if (ImportHelpers.IsNullOrEmpty(functions)) {
				return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
			CharBuffer buffer = new CharBuffer();
			foreach (string function in ImportHelpers.Split(functions, ',')) {
				string name = function.Trim();
				if (buffer.GetLength() > 0) {
					buffer.Append(",");
				}
				buffer.Append(name.ToUpper());
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Same rule as FormatStringFunctions, with a default list of numeric functions.
		/// </summary>
		private static string FormatNumericFunctions(string functions) {
			if (ImportHelpers.IsNullOrEmpty(functions)) {
				return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
			CharBuffer buffer = new CharBuffer();
			foreach (string function in ImportHelpers.Split(functions, ',')) {
				string name = function.Trim();
				if (buffer.GetLength() > 0) {
					buffer.Append(",");
				}
				buffer.Append(name.ToUpper());
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Same rule as FormatStringFunctions, with a default list of date and time functions.
		/// </summary>
		private static string FormatTimeDateFunctions(string functions) {
			if (ImportHelpers.IsNullOrEmpty(functions)) {
				return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
			CharBuffer buffer = new CharBuffer();
			foreach (string function in ImportHelpers.Split(functions, ',')) {
				string name = function.Trim();
				if (buffer.GetLength() > 0) {
					buffer.Append(",");
				}
				buffer.Append(name.ToUpper());
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Walks the chain of inner connections starting from the core's connection. The result is
		/// true if any link is an EnhancedSqlConnection. The walk ends when GetInnerConnection
		/// returns null or throws, and an exception keeps any earlier finding.
		/// </summary>
		private static bool SupportsEnhancedSql(ConnectionCore p) {
			bool supported = false;
			IBaseConnection connection = p.GetConnection();
			while (connection != null) {
				if (connection is EnhancedSqlConnection) {
					supported = true;
				}
				try {
					connection = connection.GetInnerConnection();
				} catch (Exception) {
					break;
				}
			}
			return supported;
		}

		private static string GetSqlCapabilities() {
			string capabilities = DriverSettings.GetSqlKeywords();
			return capabilities;
		}
	}
}
