/*
 * Answers capability questions as NAME/VALUE rows in sys_sqlinfo. BuildInfoRows builds a fixed
 * sequence of rows from connection feature flags (IsBulkOperationEnabled), connection options and
 * DriverMetadata attributes. BuildRows then applies the same single-comparison filter used by the
 * options table. CreateRow places each name/value pair into one shared column index. The Format
 * helpers normalize comma-separated function lists, and SupportsEnhancedSql walks the connection
 * handle chain.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SqlInfoTable : SchemaRowsetBase
	{
		public static readonly int ColumnNameKey = 0;
		public static readonly int ColumnValueKey = 1;
		/// <summary>
		/// Parallel to AggregateFunctionNames: BuildInfoRows uses the same index i into both, so
		/// the two arrays must keep the same length and order.
		/// </summary>
		public static readonly string[] AggregateFunctionKeys = new string[]
		{
			"avg",
			"count",
			"max",
			"min",
			"sum",
			"distinct",
			"countdistinct"
		};
		public static readonly string[] AggregateFunctionNames = new string[]
		{
			"AVG",
			"COUNT",
			"MAX",
			"MIN",
			"SUM",
			"DISTINCT",
			"COUNTDISTINCT"
		};
		public SqlInfoTable() : base("sys_sqlinfo")
		{
		}
		public override void Initialize()
		{
			this.Columns = new ColumnInfo2[2];
			this.Columns[SqlInfoTable.ColumnNameKey] = CreateColumn(SqlInfoTable.ColumnNameKey, "NAME", 255);
			this.Columns[SqlInfoTable.ColumnValueKey] = CreateColumn(SqlInfoTable.ColumnValueKey, "VALUE", 2000);
			base.Initialize();
		}
		/// <summary>
		/// Rows are always built in full first. A top-level column comparison using "=" or LIKE
		/// then narrows them, e.g. NAME = 'group_by' keeps only the GROUP_BY row, because "="
		/// compares case-insensitively.
		/// </summary>
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();
			connection.GetConnectionHandle();
			ResultList<ResultRow> rows = this.BuildInfoRows(connection);
			PredicateNode condition = node.GetCondition();
			ResultList<ResultRow> result;
			if (!(condition is BinaryExpression))
			{
				result = rows;
			}
			else
			{
				BinaryExpression comparison = (BinaryExpression)condition;
				if (comparison.GetLeft() is ColumnReference && comparison.GetOperator() != null && comparison.GetRight() != null)
				{
					result = SqlInfoTable.FilterRows(comparison.GetColumnName(), comparison.GetOperator(), comparison.GetRight().GetValue().AsString(null), rows);
				}
				else
				{
					result = rows;
				}
			}
			return result;
		}
		/// <summary>
		/// Rows are added in a fixed order, and each capability name appears once, except DIALECT,
		/// which is added only in one case.
		/// </summary>
		private ResultList<ResultRow> BuildInfoRows(Connection connection)
		{
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			ColumnInfo2[] columns = MergeColumns(this.Columns, null);
			ColumnIndex columnIndex = this.BuildColumnIndex(columns);
			// The "aggs" flag reports all seven functions at once. Otherwise each key is checked
			// on its own, e.g. only "avg" and "sum" enabled gives "AVG, SUM", and none enabled
			// gives an empty value.
			if (connection.IsBulkOperationEnabled("aggs"))
			{
				rows.Add(this.CreateRow(columnIndex, "AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
			}
			else
			{
				TextBuilder functions = new TextBuilder();
				for (int i = 0; i < SqlInfoTable.AggregateFunctionKeys.Length; i++)
				{
					if (connection.IsBulkOperationEnabled(SqlInfoTable.AggregateFunctionKeys[i]))
					{
						if (functions.Length() > 0)
						{
							functions.Append(", ");
						}
						functions.Append(SqlInfoTable.AggregateFunctionNames[i]);
					}
				}
				rows.Add(this.CreateRow(columnIndex, "AGGREGATE_FUNCTIONS", functions.ToString()));
			}
			rows.Add(this.CreateRow(columnIndex, "COUNT", connection.IsBulkOperationEnabled("count") ? "YES" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "CREATE_TABLE", connection.IsBulkOperationEnabled("create") ? "CREATE_TABLE" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetStringOptionOr(OptionKey.IdentifierQuoteOpenChar, "[")));
			rows.Add(this.CreateRow(columnIndex, "IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetStringOptionOr(OptionKey.IdentifierQuoteCloseChar, "]")));
			// Lists the operators from DriverMetadata separated by ", ". A null operator list
			// leaves the value empty.
			TextBuilder operators = new TextBuilder();
			if (SqlInfoTable.GetSupportedOperators() != null)
			{
				string[] supportedOperators = SqlInfoTable.GetSupportedOperators();
				for (int i = 0; i < supportedOperators.Length; i++)
				{
					string text = supportedOperators[i];
					if (operators.Length() > 0)
					{
						operators.Append(", ");
					}
					operators.Append(text);
				}
			}
			rows.Add(this.CreateRow(columnIndex, "SUPPORTED_OPERATORS", operators.ToString()));
			// Worked cases: groupby off gives "NO". With groupby and groupbynorelation the value
			// is "NO_RELATION". With groupby and groupbycollate but not groupbynorelation it is
			// "EQUALS_SELECT, SQL_GB_COLLATE".
			string groupBy = "NO";
			if (connection.IsBulkOperationEnabled("groupby"))
			{
				groupBy = "";
				if (connection.IsBulkOperationEnabled("groupbynorelation"))
				{
					groupBy = "NO_RELATION";
				}
				else
				{
					groupBy = "EQUALS_SELECT";
				}
				if (connection.IsBulkOperationEnabled("groupbycollate"))
				{
					groupBy += ", SQL_GB_COLLATE";
				}
			}
			rows.Add(this.CreateRow(columnIndex, "GROUP_BY", groupBy));
			// When both flags are set, "joins" takes precedence and the shorter list is reported.
			// With neither flag set, OJ_CAPABILITIES is "NO".
			string joins = "";
			if (connection.IsBulkOperationEnabled("joins"))
			{
				joins = "LEFT, RIGHT, FULL, INNER";
			}
			else if (connection.IsBulkOperationEnabled("joinsfull"))
			{
				joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
			}
			rows.Add(this.CreateRow(columnIndex, "OJ_CAPABILITIES", (connection.IsBulkOperationEnabled("joins") || connection.IsBulkOperationEnabled("joinsfull")) ? joins : "NO"));
			rows.Add(this.CreateRow(columnIndex, "OUTER_JOINS", (connection.IsBulkOperationEnabled("joins") || connection.IsBulkOperationEnabled("joinsfull")) ? "YES" : "NO"));
			// "subqueriesfull" is checked first and wins over "subqueries". With neither flag set
			// the empty text is reported as "NO".
			string subqueries = "";
			if (connection.IsBulkOperationEnabled("subqueriesfull"))
			{
				subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
			}
			else if (connection.IsBulkOperationEnabled("subqueries"))
			{
				subqueries = "COMPARISON, EXISTS, IN";
			}
			rows.Add(this.CreateRow(columnIndex, "SUBQUERIES", StringUtil2.IsNullOrEmpty(subqueries) ? "NO" : subqueries));
			rows.Add(this.CreateRow(columnIndex, "STRING_FUNCTIONS", SqlInfoTable.FormatStringFunctions(connection.GetStringOption(OptionKey.StringFunctions))));
			rows.Add(this.CreateRow(columnIndex, "NUMERIC_FUNCTIONS", SqlInfoTable.FormatNumericFunctions(connection.GetStringOption(OptionKey.NumericFunctions))));
			rows.Add(this.CreateRow(columnIndex, "TIMEDATE_FUNCTIONS", SqlInfoTable.FormatTimeDateFunctions(connection.GetStringOption(OptionKey.TimeDateFunctions))));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_SKIP_TABLES", connection.GetStringOptionOr(OptionKey.ReplicationSkipTables, null)));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_TIMECHECK_COLUMNS", connection.GetStringOptionOr(OptionKey.ReplicationTimecheckColumns, null)));
			rows.Add(this.CreateRow(columnIndex, "IDENTIFIER_PATTERN", connection.GetStringOptionOr(OptionKey.IdentifierPattern, null)));
			rows.Add(this.CreateRow(columnIndex, "SUPPORT_TRANSACTION", connection.GetBoolOptionOr(OptionKey.SupportTransaction, false) ? "YES" : "NO"));
			// DIALECT is added only when the raw option is non-null and not a ConnectionOptions
			// instance. Its value is then cast to string, so it must hold a string.
			object dialect = connection.GetRawOption(OptionKey.Dialect);
			if (dialect != null && !(dialect is ConnectionOptions))
			{
				rows.Add(this.CreateRow(columnIndex, "DIALECT", (string)dialect));
			}
			rows.Add(this.CreateRow(columnIndex, "KEY_PROPERTIES", connection.GetStringOptionOr(OptionKey.KeyProperties, null)));
			rows.Add(this.CreateRow(columnIndex, "SUPPORTS_MULTIPLE_SCHEMAS", connection.GetBoolOptionOr(OptionKey.SupportsMultipleSchemas, false) ? "YES" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "SUPPORTS_MULTIPLE_CATALOGS", connection.GetBoolOptionOr(OptionKey.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "DataSyncVersion".ToUpper(), DriverMetadata.GetAttributeValue("DataSyncVersion")));
			rows.Add(this.CreateRow(columnIndex, "DataSyncCategory".ToUpper(), DriverMetadata.GetAttributeValue("DataSyncCategory")));
			rows.Add(this.CreateRow(columnIndex, "SUPPORTSENHANCEDSQL", SqlInfoTable.SupportsEnhancedSql(connection) ? "true" : "false"));
			// Any one of the three bulk flags is enough to report "YES".
			rows.Add(this.CreateRow(columnIndex, "SUPPORTS_BATCH_OPERATIONS", (connection.IsBulkOperationEnabled("bulkinsert") || connection.IsBulkOperationEnabled("bulkupdate") || connection.IsBulkOperationEnabled("bulkdelete")) ? "YES" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "SQL_CAP", SqlInfoTable.GetSqlCapabilities()));
			rows.Add(this.CreateRow(columnIndex, "APP_CFG", DriverMetadata.GetAttributeValue("AppCfg")));
			rows.Add(this.CreateRow(columnIndex, "PREFERRED_CACHE_OPTIONS", (string)connection.GetOption(OptionKey.PreferredCacheOptions)));
			rows.Add(this.CreateRow(columnIndex, "ENABLE_EF_ADVANCED_QUERY", connection.GetBoolOptionOr(OptionKey.EnableEfAdvancedQuery, false) ? "YES" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "PSEUDO_COLUMNS", connection.GetStringOptionOr(OptionKey.PseudoColumns, null)));
			rows.Add(this.CreateRow(columnIndex, "MERGE_ALWAYS", connection.GetBoolOptionOr(OptionKey.MergeAlways, false) ? "true" : "false"));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_MIN_DATE_QUERY", connection.GetStringOptionOr(OptionKey.ReplicationMinDateQuery, null)));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_MIN_FUNCTION", connection.GetStringOptionOr(OptionKey.ReplicationMinFunction, null)));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_START_DATE", connection.GetStringOptionOr(OptionKey.ReplicationStartDate, null)));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_MAX_DATE_QUERY", connection.GetStringOptionOr(OptionKey.ReplicationMaxDateQuery, null)));
			rows.Add(this.CreateRow(columnIndex, "REPLICATION_MAX_FUNCTION", connection.GetStringOptionOr(OptionKey.ReplicationMaxFunction, null)));
			rows.Add(this.CreateRow(columnIndex, "IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GetStringOptionOr(OptionKey.IgnoreIntervalsOnInitialReplicate, null)));
			rows.Add(this.CreateRow(columnIndex, "CHECKCACHE_USE_PARENTID", connection.GetBoolOptionOr(OptionKey.CheckCacheUseParentId, false) ? "true" : "false"));
			// Joined with "," and no spaces. An unset option gives "".
			string[] procedures = connection.GetStringArrayOptionOr(OptionKey.CreateSchemaProcedures, null);
			rows.Add(this.CreateRow(columnIndex, "CREATE_SCHEMA_PROCEDURES", (procedures != null) ? StringUtil2.Join(",", procedures) : ""));
			rows.Add(this.CreateRow(columnIndex, "ALLOW_MULTIPLE_SCHEMAS", connection.GetBoolOptionOr(OptionKey.AllowMultipleSchemas, false) ? "YES" : "NO"));
			rows.Add(this.CreateRow(columnIndex, "RealDB".ToUpper(), DriverMetadata.GetAttributeValue("RealDB")));
			rows.Add(this.CreateRow(columnIndex, "CACHE_METADATA_TABLES", connection.GetBoolOptionOr(OptionKey.CacheMetadataTables, true) ? "true" : "false"));
			rows.Add(this.CreateRow(columnIndex, "SCHEMA_PROPERTY", connection.GetStringOptionOr(OptionKey.SchemaProperty, "schema")));
			return rows;
		}
		/// <summary>
		/// Same rule as the options table: "=" is a case-insensitive equality, LIKE is a pattern
		/// match, and any other operator returns no rows. Rows whose filtered column is null are
		/// always dropped.
		/// </summary>
		private static ResultList<ResultRow> FilterRows(string columnName, string op, string value, ResultList<ResultRow> rows)
		{
			ResultList<ResultRow> filtered = new ResultList<ResultRow>();
			RowEnumerator<ResultRow> enumerator = rows.Enumerate();
			try
			{
				while (enumerator.MoveNext())
				{
					ResultRow item = enumerator.Current;
					string str = item.GetString(columnName);
					if (str != null)
					{
						bool flag = false;
						if (StringHelper.EqualsIgnoreCase(op, "LIKE"))
						{
							flag = PatternMatcher3.IsMatch(str, StringUtil2.LikeToPattern(value));
						}
						else if (op.Equals("="))
						{
							flag = StringHelper.EqualsIgnoreCase(str, value);
						}
						if (flag)
						{
							filtered.Add(item);
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return filtered;
		}
		private ResultRow CreateRow(ColumnIndex columnIndex, string name, string value)
		{
			RowValues values = new RowValues(columnIndex.Count());
			values.SetLength(columnIndex.Count());
			values.SetValue(SqlInfoTable.ColumnNameKey, name);
			values.SetValue(SqlInfoTable.ColumnValueKey, value);
			return new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
		}
		private static string[] GetSupportedOperators()
		{
			return DriverMetadata.GetOperators();
		}
		/// <summary>
		/// An empty or null option gives the built-in default list. Otherwise each comma-separated
		/// name is trimmed and upper-cased, then rejoined with "," and no spaces, e.g. " len ,
		/// upper" becomes "LEN,UPPER".
		/// </summary>
		private static string FormatStringFunctions(string functions)
		{
			string result;
			if (StringUtil2.IsNullOrEmpty(functions))
			{
				result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
			else
			{
				TextBuilder builder = new TextBuilder();
				string[] array = StringUtil2.Split(functions, ',');
				foreach (string text in array)
				{
					string text2 = text.Trim();
					if (builder.Length() > 0)
					{
						builder.Append(",");
					}
					builder.Append(text2.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Same normalization as FormatStringFunctions, with a numeric default list.
		/// </summary>
		private static string FormatNumericFunctions(string functions)
		{
			string result;
			if (StringUtil2.IsNullOrEmpty(functions))
			{
				result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
			else
			{
				TextBuilder builder = new TextBuilder();
				string[] array = StringUtil2.Split(functions, ',');
				foreach (string text in array)
				{
					string text2 = text.Trim();
					if (builder.Length() > 0)
					{
						builder.Append(",");
					}
					builder.Append(text2.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Same normalization as FormatStringFunctions, with a date/time default list.
		/// </summary>
		private static string FormatTimeDateFunctions(string functions)
		{
			string result;
			if (StringUtil2.IsNullOrEmpty(functions))
			{
				result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
			else
			{
				TextBuilder builder = new TextBuilder();
				string[] array = StringUtil2.Split(functions, ',');
				foreach (string text in array)
				{
					string text2 = text.Trim();
					if (builder.Length() > 0)
					{
						builder.Append(",");
					}
					builder.Append(text2.ToUpper());
				}
				result = builder.ToString();
			}
			return result;
		}
		/// <summary>
		/// Walks the chain produced by Clone until it reaches null or Clone throws; true if any
		/// element is a QueryExecutionModel.
		/// </summary>
		private static bool SupportsEnhancedSql(Connection connection)
		{
			bool result = false;
			IQuerySource current = connection.GetConnectionHandle();
			// Once a QueryExecutionModel is found, the result stays true, but the loop keeps
			// cloning until the chain ends.
			while (current != null)
			{
				if (current is QueryExecutionModel)
				{
					result = true;
				}
				try
				{
					current = current.Clone();
				}
				catch (Exception)
				{
					break;
				}
			}
			return result;
		}
		private static string GetSqlCapabilities()
		{
			return DriverMetadata.GetKeywordList();
		}
	}
}
