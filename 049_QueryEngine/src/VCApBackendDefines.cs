/*
 * Builds three read-only system tables from the current connection: sys_connection_props,
 * sys_tableTypes and sys_sqlinfo. Each follows the same two-step contract. InitializeColumns fills
 * the Columns array at the fixed indices held in the static fields, then calls the base. BuildRows
 * later casts the provider to MetadataQueryProvider to reach the DataConnection and returns newly
 * built rows. Indexed rows are made by filling a CellBatch sized to Columns.Length and wrapping it
 * in RecordItem, ResponseMessage and ItemFilter with the table's Lookup, so the index fields and
 * the Columns array must stay in step. Every call rebuilds its rows from the connection and
 * ProviderConfig.
 */
using System;

using System.Linq;

namespace QueryEngine
{
	/// <summary>
	/// Lists a platform's connection properties, either as synthetic session rows or as regular
	/// rows carrying the connection's current values, some of them masked.
	/// </summary>
	internal sealed class ConnectionPropsTable : SystemTableBase{
		/// <summary>
		/// These are indices into Columns and into each CellBatch, running 0 to 18 with no gaps,
		/// which is why ColumnOffset is 19. A new column needs a new index here, a larger
		/// ColumnOffset and a matching entry in InitializeColumns.
		/// </summary>
		public static readonly int NameColumn = 0, DescriptionColumn = 1, TypeColumn = 2, ValuesColumn = 3, DefaultColumn = 4, CategoryColumn = 5, RequiredColumn = 6, ValueColumn = 7, IsSessionPropertyColumn = 8, SensitivityColumn = 9, PropertyNameColumn = 10, OrdinalColumn = 11, CatOrdinalColumn = 12, HierarchyColumn = 13, VisibleColumn = 14, EtcColumn = 15, PlatformColumn = 16, AliasColumn = 17, UserCredentialColumn = 18;
		public ConnectionPropsTable() : base("sys_connection_props")
		{
		}
		public override void InitializeColumns()
		{
			// ColumnSpecs is empty, so ColumnOffset alone sets the array length: 19 + 0 = 19
			// slots, one per index field.
			this.ColumnOffset = 19;
			this.ColumnSpecs = new ColumnDefinition[] {
			};
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			// Required, Visible and usercredential use CreateDefaultColumn, and Ordinal and
			// CatOrdinal are integer columns. platform is a pseudo column of size 20; BuildRows
			// reads it from the query to choose the provider rather than writing it into rows.
			this.Columns[ConnectionPropsTable.NameColumn] = this.CreateSizedColumn(ConnectionPropsTable.NameColumn, "Name", 255);this.Columns[ConnectionPropsTable.DescriptionColumn] = this.CreateSizedColumn(ConnectionPropsTable.DescriptionColumn, "ShortDescription", 2000);this.Columns[ConnectionPropsTable.TypeColumn] = this.CreateSizedColumn(ConnectionPropsTable.TypeColumn, "Type", 255);this.Columns[ConnectionPropsTable.ValuesColumn] = this.CreateSizedColumn(ConnectionPropsTable.ValuesColumn, "Values", 2000);this.Columns[ConnectionPropsTable.DefaultColumn] = this.CreateSizedColumn(ConnectionPropsTable.DefaultColumn, "Default", 2000);this.Columns[ConnectionPropsTable.CategoryColumn] = this.CreateSizedColumn(ConnectionPropsTable.CategoryColumn, "Category", 255);this.Columns[ConnectionPropsTable.RequiredColumn] = this.CreateDefaultColumn(ConnectionPropsTable.RequiredColumn, "Required");this.Columns[ConnectionPropsTable.ValueColumn] = this.CreateSizedColumn(ConnectionPropsTable.ValueColumn, "Value", 2000);this.Columns[ConnectionPropsTable.IsSessionPropertyColumn] = this.CreateSizedColumn(ConnectionPropsTable.IsSessionPropertyColumn, "IsSessionProperty", 255);this.Columns[ConnectionPropsTable.SensitivityColumn] = this.CreateSizedColumn(ConnectionPropsTable.SensitivityColumn, "Sensitivity", 255);this.Columns[ConnectionPropsTable.PropertyNameColumn] = this.CreateSizedColumn(ConnectionPropsTable.PropertyNameColumn, "PropertyName", 255);this.Columns[ConnectionPropsTable.OrdinalColumn] = this.CreateIntegerColumn(ConnectionPropsTable.OrdinalColumn, "Ordinal");this.Columns[ConnectionPropsTable.CatOrdinalColumn] = this.CreateIntegerColumn(ConnectionPropsTable.CatOrdinalColumn, "CatOrdinal");this.Columns[ConnectionPropsTable.HierarchyColumn] = this.CreateSizedColumn(ConnectionPropsTable.HierarchyColumn, "Hierarchy", 255);this.Columns[ConnectionPropsTable.VisibleColumn] = this.CreateDefaultColumn(ConnectionPropsTable.VisibleColumn, "Visible");this.Columns[ConnectionPropsTable.EtcColumn] = this.CreateSizedColumn(ConnectionPropsTable.EtcColumn, "ETC", 2000);this.Columns[ConnectionPropsTable.PlatformColumn] = this.CreatePseudoColumn(ConnectionPropsTable.PlatformColumn, "platform", 20);this.Columns[ConnectionPropsTable.AliasColumn] = this.CreateSizedColumn(ConnectionPropsTable.AliasColumn, "alias", 2000);this.Columns[ConnectionPropsTable.UserCredentialColumn] = this.CreateDefaultColumn(ConnectionPropsTable.UserCredentialColumn, "usercredential");
			base.InitializeColumns();
		}
		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection connection = (DataConnection)((MetadataQueryProvider)provider).GetContext(); TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>(); ColumnSpec2 row;
			// The same platform name selects the provider handle in both branches, with "ado"
			// given to StringUtil.Qs as the fallback.
			string platform = StringUtil.Qs(this.ResolveName(source, "platform", values), "ado");
			// The IsSessionProperty value picks the branch. When StringUtil.QX gives true, only
			// entries whose position 13 is true become session rows. Otherwise every entry is
			// considered and then filtered.
			if(StringUtil.QX(this.ResolveName(source, "IsSessionProperty", values), false)){
				ProviderHandle2 handle = ProviderConfig.FindProvider(platform);
				// An unknown platform yields an empty list rather than an error.
				if (handle == null)
				{
					return new TypedList<ColumnSpec2>();
				}
				// Rows are produced while handle.k() returns true. Position 13 is the same field
				// the other branch writes to IsSessionProperty.
				while (handle.k())
				{
					if (StringUtil.QX(handle.R(13), false))
					{
						string name = handle.R(0);
						// In this branch the Value cell takes connection.Hb(name) with no masking
						// step.
						string sessionValue = connection.Hb(name);
						CellBatch cells = new CellBatch(this.Columns.Length);
						// The batch is sized with cells.u before the indexed p calls, as in the
						// other indexed row builders here.
						cells.u(this.Columns.Length);
						cells.p(ConnectionPropsTable.NameColumn, name);
						// Session rows carry fixed metadata: String type, not required, not
						// visible, no credential. Name and PropertyName both hold the handle's
						// position 0 value.
						cells.p(ConnectionPropsTable.DescriptionColumn, "This is a session property, used to save information about this connection.");
						cells.p(ConnectionPropsTable.TypeColumn, "String");
						cells.p(ConnectionPropsTable.ValuesColumn, "");
						cells.p(ConnectionPropsTable.DefaultColumn, "");
						cells.p(ConnectionPropsTable.CategoryColumn, "");
						cells.p(ConnectionPropsTable.RequiredColumn, "false");
						cells.p(ConnectionPropsTable.ValueColumn, sessionValue);
						cells.p(ConnectionPropsTable.IsSessionPropertyColumn, "true");
						cells.p(ConnectionPropsTable.SensitivityColumn, null);
						cells.p(ConnectionPropsTable.PropertyNameColumn, name);
						cells.p(ConnectionPropsTable.OrdinalColumn, null);
						cells.p(ConnectionPropsTable.CatOrdinalColumn, null);
						cells.p(ConnectionPropsTable.HierarchyColumn, null);
						cells.p(ConnectionPropsTable.VisibleColumn, "false");
						cells.p(ConnectionPropsTable.EtcColumn, null);
						cells.p(ConnectionPropsTable.AliasColumn, "");
						cells.p(ConnectionPropsTable.UserCredentialColumn, "false");
						row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, null)), true);
						rows.Add(row);
					}
				}
			}else{
				// visible is null when the query gives no Visible values, which turns the Visible
				// filter below off.
				var visible = ResolveParameterValues(source, "Visible", values);
				ProviderHandle2 handle = ProviderConfig.FindProvider(platform);
				if (handle == null)
				{
					return new TypedList<ColumnSpec2>();
				}
				// The names listed here are exempt from both skip rules below, but only when
				// StringUtil.Qn matches the platform against "apiserver". For any other platform
				// nonPasswordCondition is null and no name is exempt.
				var nonPassword = new string[]{"RTK"};
				var nonPasswordCondition = StringUtil.Qn("apiserver", platform) ? nonPassword : null;
				while (handle.k())
				{
					var name = handle.R(0);
					// isHidden reads position 13, the same field the session branch tests.
					var isHidden = StringUtil.QX(handle.R(13), false);
					// Entries for which connection.xM(name) is true are left out unless they are
					// exempt.
					if (connection.xM(name) && (nonPasswordCondition == null || StringUtil.Qg(nonPasswordCondition, name) == -1)){
						continue;
					}
					// The value is shown as-is when the entry is hidden, or when xy and xi are
					// both false; otherwise it becomes "*****". For example, a non-hidden entry
					// with xy true and xi false is masked.
					string value = isHidden || !connection.xy(name) && !connection.xi(name) ? connection.Hb(name) : "*****";
					// With a Visible filter, an entry is kept only if "true" or "false", chosen by
					// handle.n(), is among the requested values. So Visible = 'true' drops entries
					// where handle.n() is false. Exempt names pass regardless.
					if (visible != null && StringUtil.Qg(visible, handle.n() ? "true" : "false") == -1 && (nonPasswordCondition == null || StringUtil.Qg(nonPasswordCondition, name) == -1))
					{
						continue;
					}
					CellBatch cells = new CellBatch(this.Columns.Length);
					cells.u(this.Columns.Length);
					// Name comes from position 1 while PropertyName gets position 0, so the two
					// may differ here, unlike session rows.
					cells.p(ConnectionPropsTable.NameColumn, handle.R(1));
					cells.p(ConnectionPropsTable.DescriptionColumn, handle.R(5));
					cells.p(ConnectionPropsTable.TypeColumn, handle.R(2));
					cells.p(ConnectionPropsTable.ValuesColumn, handle.R(4));
					cells.p(ConnectionPropsTable.DefaultColumn, handle.R(3));
					cells.p(ConnectionPropsTable.CategoryColumn, handle.R(7));
					cells.p(ConnectionPropsTable.RequiredColumn, handle.R(6));
					cells.p(ConnectionPropsTable.ValueColumn, value);
					cells.p(ConnectionPropsTable.IsSessionPropertyColumn, handle.R(13));
					cells.p(ConnectionPropsTable.SensitivityColumn, handle.R(9));
					cells.p(ConnectionPropsTable.PropertyNameColumn, name);
					var strOrdinal = handle.R(10);
					// Ordinal and CatOrdinal become null when StringUtil.yv is true for the raw
					// text, so the integer columns get either null or the handle's string.
					cells.p(ConnectionPropsTable.OrdinalColumn, StringUtil.yv(strOrdinal) ? null : strOrdinal);
					var strCatOrdinal = handle.R(11);
					cells.p(ConnectionPropsTable.CatOrdinalColumn, StringUtil.yv(strCatOrdinal) ? null : strCatOrdinal);
					cells.p(ConnectionPropsTable.HierarchyColumn, handle.R(12));
					cells.p(ConnectionPropsTable.VisibleColumn, handle.R(8));
					cells.p(ConnectionPropsTable.EtcColumn, handle.R(14));
					cells.p(ConnectionPropsTable.AliasColumn, handle.R(15));
					cells.p(ConnectionPropsTable.UserCredentialColumn, handle.R(18));
					row = new RecordItem(new ResponseMessage("", new ItemFilter(false, this.Lookup, cells, null)), true);
					rows.Add(row);
				}
			}
			// A new list is returned on every call; the early returns give empty lists, never
			// null.
			return rows; 
		}
	}

	/// <summary>
	/// Reports the connection's table and view types as rows holding a type name and its kind.
	/// </summary>
	internal sealed class TableTypesTable : SystemTableBase{
		public static readonly int NameColumn = 0, TypeColumn = 1;
		public TableTypesTable() : base("sys_tableTypes")
		{
		}
		public override void InitializeColumns()
		{
			// Two slots match NameColumn 0 and TypeColumn 1, since ColumnSpecs is empty.
			ColumnOffset = 2;
			ColumnSpecs = new ColumnDefinition[] {
			};
			Columns = new ColumnMetadata[(ColumnOffset + ColumnSpecs.Length)];
			// Both descriptors share one shape and differ only in index and column name. Each
			// string goes through StringUtil.cI when Options.S is set and is used as-is otherwise.
			Columns[TableTypesTable.NameColumn] = new ExtendedDescriptor(TableTypesTable.NameColumn, (Options.S ? StringUtil.cI("EvdeFen") : "EvdeFen"), (Options.S ? StringUtil.cI("Gmail") : "Gmail"), (Options.S ? StringUtil.cI(TableName) : TableName), (Options.S ? StringUtil.cI(TableName) : TableName), (Options.S ? StringUtil.cI("Name") : "Name"), (Options.S ? StringUtil.cI("Name") : "Name"), 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);Columns[TableTypesTable.TypeColumn] = new ExtendedDescriptor(TableTypesTable.TypeColumn, (Options.S ? StringUtil.cI("EvdeFen") : "EvdeFen"), (Options.S ? StringUtil.cI("Gmail") : "Gmail"), (Options.S ? StringUtil.cI(TableName) : TableName), (Options.S ? StringUtil.cI(TableName) : TableName), (Options.S ? StringUtil.cI("Type") : "Type"), (Options.S ? StringUtil.cI("Type") : "Type"), 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			base.InitializeColumns();
		}
		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection connection = (DataConnection)((MetadataQueryProvider)provider).GetContext(); ITableListProvider tableList = connection.Z(); TypedList<ColumnSpec2> rows, result; CellBatch cells; ColumnSpec2 row;
			string[] tableTypes,viewTypes;
			// When connection.Z() returns null, the fallback gives exactly two rows: ("TABLE",
			// "TABLE") and ("VIEW", "VIEW").
			if(tableList != null){
				tableTypes = tableList.bH();
				viewTypes = tableList.bK();
			}else{
				tableTypes =  new string[] { "TABLE" };
				viewTypes =  new string[] { "VIEW" };
			}
			rows = new TypedList<ColumnSpec2>();
			for (int i = 0; i < tableTypes.Length; i++)
			{
				// cells.Add appends in column order, so the type name must be added before the
				// kind to land in Name and Type. For example, a table type "SYSTEM TABLE" becomes
				// the row ("SYSTEM TABLE", "TABLE").
				cells = new CellBatch(this.Columns.Length);
				cells.Add(tableTypes[i]);
				cells.Add("TABLE");
				row = new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true);
				rows.Add(row);
			}
			// View rows follow all table rows, each group in the order its array gives.
			for (int i2 = 0; i2 < viewTypes.Length; i2++)
			{
				cells = new CellBatch(this.Columns.Length);
				cells.Add(viewTypes[i2]);
				cells.Add("VIEW");
				row = new RecordItem(new ResponseMessage("", new ItemFilter(false, Lookup, cells, null)), true);
				rows.Add(row);
			}
			result = rows;
			return result;
		}
	}

	/// <summary>
	/// Publishes the connection's SQL capabilities as NAME/VALUE rows, optionally narrowed by a
	/// single LIKE or = condition.
	/// </summary>
	internal sealed class SqlInfoTable : SystemTableBase	{
		public static readonly int NameColumn, ValueColumn;
		/// <summary>
		/// These are parallel arrays: AggregateKeywords[i] is the flag checked and
		/// AggregateNames[i] the text written for it, so both must keep the same length and order.
		/// The static constructor fills them.
		/// </summary>
		public static readonly string[] AggregateKeywords, AggregateNames;
		public SqlInfoTable() : base("sys_sqlinfo")
		{
		}
		public override void InitializeColumns()
		{
			this.ColumnOffset = 2;
			this.ColumnSpecs = new ColumnDefinition[]{};
			this.Columns = new ColumnMetadata[this.ColumnOffset + this.ColumnSpecs.Length];
			this.Columns[SqlInfoTable.NameColumn] = this.CreateSizedColumn(SqlInfoTable.NameColumn, "NAME", 255); this.Columns[SqlInfoTable.ValueColumn] = this.CreateSizedColumn(SqlInfoTable.ValueColumn, "VALUE", 2000);
			base.InitializeColumns();
		}
		public override TypedList<ColumnSpec2> BuildRows(BaseProvider provider, ColumnSource source, DataValueCollection values)
		{
			DataConnection connection = (DataConnection)((MetadataQueryProvider)provider).GetContext();
			// Every capability row is built first; filtering then runs on the finished list.
			TypedList<ColumnSpec2> rows = this.BuildInfoRows(connection); Expression filter = source.bx();

			// Only a single leaf comparison is handled: its L() must be a ResultColumn and its n()
			// and M() must be non-null. Any other filter shape returns all rows unchanged.
			if(filter is LeafExpression && ((LeafExpression)filter).L() is ResultColumn && ((LeafExpression)filter).n() != null && ((LeafExpression)filter).M() != null){
				LeafExpression comparison = (LeafExpression)filter;
				try
				{
					// The comparison's v(), n() and evaluated M() become the column name, operator
					// and pattern that FilterRows takes.
					return SqlInfoTable.FilterRows(comparison.v(), comparison.n(), comparison.M().EvaluateNull().i(null), rows);
				}
				catch (System.Exception ex)
				{
					// Any failure while evaluating or filtering is rethrown as a SinkException,
					// with the original kept as the inner exception.
					throw new SinkException("", ExceptionFormatter.R(ex), ex);
				}
			}else{
				return rows;
			}
		}
		private TypedList<ColumnSpec2> BuildInfoRows(DataConnection connection)
		{
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();

			// When connection.HU("aggs") is true, the whole aggregate list is written at once;
			// otherwise the list is assembled from the per-function flags.
			if (connection.HU("aggs"))
			{
				rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
			}
			else
			{
				TextBuilder aggregates = new TextBuilder();

				// Example: with "avg" and "max" true and the rest false, the value is "AVG, MAX".
				// With none true it is an empty string.
				for (int i = 0; i < SqlInfoTable.AggregateKeywords.Length; i++)
				{
					if (connection.HU(SqlInfoTable.AggregateKeywords[i]))
					{
						if (aggregates.k() > 0)
						{
							aggregates.NV(", ");
						}
						aggregates.NV(SqlInfoTable.AggregateNames[i]);
					}
				}

				rows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString()));
			}

			rows.Add(this.CreateRow("COUNT", connection.HU("count") ? "YES" : "NO"));
			rows.Add(this.CreateRow("CREATE_TABLE", connection.HU("create") ? "CREATE_TABLE" : "NO"));
			// "[" and "]" are the defaults passed to connection.GA for the quote characters.
			rows.Add(this.CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GA(SettingKey.IdentifierQuoteOpenChar, "[")));
			rows.Add(this.CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GA(SettingKey.IdentifierQuoteCloseChar, "]")));
			TextBuilder operators = new TextBuilder();

			// A null operator array leaves SUPPORTED_OPERATORS as an empty string. Otherwise the
			// operators are joined with ", ".
			if (GetSupportedOperators() != null)
			{
				string[] supportedOperators = GetSupportedOperators();

				for (int i = 0; i < supportedOperators.Length; i++)
				{
					string text = supportedOperators[i];

					if (operators.k() > 0)
					{
						operators.NV(", ");
					}

					operators.NV(text);
				}
			}

			rows.Add(this.CreateRow("SUPPORTED_OPERATORS", operators.ToString()));
			string groupBy = "NO";

			// Example: groupby and groupbycollate true with groupbynorelation false gives
			// "EQUALS_SELECT, SQL_GB_COLLATE". If groupby is false the value is "NO", whatever the
			// other two flags say.
			if (connection.HU("groupby"))
			{
				groupBy = "";

				if (connection.HU("groupbynorelation"))
				{
					groupBy = "NO_RELATION";
				}
				else
				{
					groupBy = "EQUALS_SELECT";
				}

				if (connection.HU("groupbycollate"))
				{
					groupBy += ", SQL_GB_COLLATE";
				}
			}

			rows.Add(this.CreateRow("GROUP_BY", groupBy));
			string joins = "";

			// joins wins over joinsfull when both are true. With neither, OJ_CAPABILITIES and
			// OUTER_JOINS are both "NO".
			if (connection.HU("joins"))
			{
				joins = "LEFT, RIGHT, FULL, INNER";
			}
			else if (connection.HU("joinsfull"))
			{
				joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
			}

			rows.Add(this.CreateRow("OJ_CAPABILITIES", (connection.HU("joins") || connection.HU("joinsfull")) ? joins : "NO"));
			rows.Add(this.CreateRow("OUTER_JOINS", (connection.HU("joins") || connection.HU("joinsfull")) ? "YES" : "NO"));
			string subqueries = "";

			// subqueriesfull wins over subqueries, and an empty result is written as "NO".
			if (connection.HU("subqueriesfull"))
			{
				subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
			}
			else if (connection.HU("subqueries"))
			{
				subqueries = "COMPARISON, EXISTS, IN";
			}

			rows.Add(this.CreateRow("SUBQUERIES", StringUtil.yv(subqueries) ? "NO" : subqueries));
			// Each function list comes from a connection setting and passes through its Format
			// method. That method substitutes a built-in list when StringUtil.yv is true for the
			// setting.
			rows.Add(this.CreateRow("STRING_FUNCTIONS", SqlInfoTable.FormatStringFunctions(connection.xu(SettingKey.StringFunctions))));
			rows.Add(this.CreateRow("NUMERIC_FUNCTIONS", SqlInfoTable.FormatNumericFunctions(connection.xu(SettingKey.NumericFunctions))));
			rows.Add(this.CreateRow("TIMEDATE_FUNCTIONS", SqlInfoTable.FormatTimeDateFunctions(connection.xu(SettingKey.TimeDateFunctions))));
			rows.Add(this.CreateRow("REPLICATION_SKIP_TABLES", connection.GA(SettingKey.ReplicationSkipTables, null)));
			rows.Add(this.CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.GA(SettingKey.ReplicationTimeCheckColumns, null)));
			rows.Add(this.CreateRow("IDENTIFIER_PATTERN", connection.GA(SettingKey.IdentifierPattern, null)));
			rows.Add(this.CreateRow("SUPPORT_TRANSACTION", connection.Gy(SettingKey.SupportTransaction, false) ? "YES" : "NO"));
			object dialect = connection.HN(SettingKey.Dialect);

			// DIALECT is added only when a dialect is set and is not a SqlDialect2, so this row
			// can be absent and every later row then moves up one place.
			if (dialect != null && !(dialect is SqlDialect2))
			{
				rows.Add(this.CreateRow("DIALECT", (string)dialect));
			}

			rows.Add(this.CreateRow("KEY_PROPERTIES", connection.GA(SettingKey.KeyProperties, null)));
			rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.Gy(SettingKey.SupportsMultipleSchemas, false) ? "YES" : "NO"));
			rows.Add(this.CreateRow("SUPPORTS_MULTIPLE_CATALOGS", connection.Gy(SettingKey.SupportsMultipleCatalogs, false) ? "YES" : "NO"));
			// ToUpper yields the names DATASYNCVERSION and DATASYNCCATEGORY. Their values come
			// from ProviderConfig defaults, not from the connection.
			rows.Add(this.CreateRow("DataSyncVersion".ToUpper(), ProviderConfig.GetDefaultValue("DataSyncVersion")));
			rows.Add(this.CreateRow("DataSyncCategory".ToUpper(), ProviderConfig.GetDefaultValue("DataSyncCategory")));
			rows.Add(this.CreateRow("SUPPORTSENHANCEDSQL", SqlInfoTable.SupportsEnhancedSql(connection) ? "true" : "false"));
			// Batch support is YES if any one of bulkinsert, bulkupdate or bulkdelete is true.
			rows.Add(this.CreateRow("SUPPORTS_BATCH_OPERATIONS", (connection.HU("bulkinsert") || connection.HU("bulkupdate") || connection.HU("bulkdelete")) ? "YES" : "NO"));
			rows.Add(this.CreateRow("SQL_CAP", SqlInfoTable.GetSqlCapabilities()));
			rows.Add(this.CreateRow("PREFERRED_CACHE_OPTIONS", (string)connection.HD(SettingKey.PreferredCacheOptions)));
			rows.Add(this.CreateRow("ENABLE_EF_ADVANCED_QUERY", connection.Gy(SettingKey.EnableEfAdvancedQuery, false) ? "YES" : "NO"));
			rows.Add(this.CreateRow("PSEUDO_COLUMNS", connection.GA(SettingKey.PseudoColumns, null)));
			rows.Add(this.CreateRow("MERGE_ALWAYS", connection.Gy(SettingKey.MergeAlways, false) ? "true" : "false"));
			rows.Add(this.CreateRow("REPLICATION_MIN_DATE_QUERY", connection.GA(SettingKey.ReplicationMinDateQuery, null)));
			rows.Add(this.CreateRow("REPLICATION_MIN_FUNCTION", connection.GA(SettingKey.ReplicationMinFunction, null)));
			rows.Add(this.CreateRow("REPLICATION_START_DATE", connection.GA(SettingKey.ReplicationStartDate, null)));
			rows.Add(this.CreateRow("REPLICATION_MAX_DATE_QUERY", connection.GA(SettingKey.ReplicationMaxDateQuery, null)));
			rows.Add(this.CreateRow("REPLICATION_MAX_FUNCTION", connection.GA(SettingKey.ReplicationMaxFunction, null)));
			rows.Add(this.CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GA(SettingKey.IgnoreIntervalsOnInitialReplicate, null)));
			rows.Add(this.CreateRow("CHECKCACHE_USE_PARENTID", connection.Gy(SettingKey.CheckCacheUseParentId, false) ? "true" : "false"));
			string[] schemaProcedures = connection.GT(SettingKey.CreateSchemaProcedures, null);
			// The procedures array is joined through StringUtil.mQ with a comma; a null array
			// gives an empty string.
			rows.Add(this.CreateRow("CREATE_SCHEMA_PROCEDURES", schemaProcedures != null ? StringUtil.mQ(",", schemaProcedures) : ""));
			rows.Add(this.CreateRow("ALLOW_MULTIPLE_SCHEMAS", connection.Gy(SettingKey.AllowMultipleSchemas, false) ? "YES" : "NO"));
			return rows;
		}
		/// <summary>
		/// Keeps rows whose named cell matches the pattern. Rows with a null cell are always
		/// dropped, and any operator other than LIKE or "=" keeps no rows, so the result is empty.
		/// "=" is tested with op.Equals, so it must match exactly.
		/// </summary>
		private static TypedList<ColumnSpec2> FilterRows(string columnName, string op, string pattern, TypedList<ColumnSpec2> source)
		{
			TypedList<ColumnSpec2> rows = new TypedList<ColumnSpec2>();
			Cursor2<ColumnSpec2> enumerator = source.CreateEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					ColumnSpec2 row = enumerator.Current;
					string cellValue = row.GetString(columnName);

					if (cellValue != null)
					{
						bool flag = false;

						if (StringUtil2.k(op, "LIKE"))
						{
							// The pattern passes through StringUtil.cq before
							// WildcardMatcher.IsMatch tests the cell against it.
							flag = WildcardMatcher.IsMatch(cellValue, StringUtil.cq(pattern));
						}
						else if (op.Equals("="))
						{
							flag = StringUtil2.k(cellValue, pattern);
						}

						if (flag)
						{
							rows.Add(row);
						}
					}
				}
			}
			finally
			{
				// The enumerator is disposed even when matching throws; that exception then
				// reaches the catch in BuildRows.
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}

			return rows;
		}
		/// <summary>
		/// Every capability row is built here, so NAME and VALUE always land at indices 0 and 1.
		/// </summary>
		private ColumnSpec2 CreateRow(string name, string text)
		{
			CellBatch cells = new CellBatch(this.Columns.Length);
			cells.u(this.Columns.Length);
			cells.p(SqlInfoTable.NameColumn, name);
			cells.p(SqlInfoTable.ValueColumn, text);
			ColumnSpec2 row = new RecordItem(new ResponseMessage("", new ItemFilter(false, base.Lookup, cells, null)), true);
			return row;
		}
		private static string[] GetSupportedOperators()
		{
			string[] operators = ProviderConfig.GetOperators();
			return operators;
		}
		/// <summary>
		/// Splits the setting on commas, trims and upper-cases each part, and rejoins the parts
		/// with "," and no space. For example, " left , Rtrim" becomes "LEFT,RTRIM".
		/// </summary>
		private static string FormatStringFunctions(string functions)
		{
			string result;

			if (!StringUtil.yv(functions))
			{
				TextBuilder builder = new TextBuilder();
				string[] parts = StringUtil.Ag(functions, ',');

				for (int i = 0; i < parts.Length; i++)
				{
					string text = parts[i];
					string trimmed = text.Trim();

					if (builder.k() > 0)
					{
						builder.NV(",");
					}

					builder.NV(trimmed.ToUpper());
				}

				result = builder.ToString();
			}
			else
			{
				result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}

			return result;
		}
		/// <summary>
		/// Follows the same steps as FormatStringFunctions; only the fallback list differs.
		/// </summary>
		private static string FormatNumericFunctions(string functions)
		{
			string result;

			if (!StringUtil.yv(functions))
			{
				TextBuilder builder = new TextBuilder();
				string[] parts = StringUtil.Ag(functions, ',');

				for (int i = 0; i < parts.Length; i++)
				{
					string text = parts[i];
					string trimmed = text.Trim();

					if (builder.k() > 0)
					{
						builder.NV(",");
					}

					builder.NV(trimmed.ToUpper());
				}

				result = builder.ToString();
			}
			else
			{
				result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}

			return result;
		}
		/// <summary>
		/// Follows the same steps again, falling back to a four-function date list.
		/// </summary>
		private static string FormatTimeDateFunctions(string functions)
		{
			string result;

			if (!StringUtil.yv(functions))
			{
				TextBuilder builder = new TextBuilder();
				string[] parts = StringUtil.Ag(functions, ',');

				for (int i = 0; i < parts.Length; i++)
				{
					string text = parts[i];
					string trimmed = text.Trim();

					if (builder.k() > 0)
					{
						builder.NV(",");
					}

					builder.NV(trimmed.ToUpper());
				}

				result = builder.ToString();
			}
			else
			{
				result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}

			return result;
		}
		/// <summary>
		/// Walks the provider chain from connection.He() through GetInnerSource and returns true if
		/// any link is an ExecModel. The walk continues past a match. It stops at a null link or at
		/// the first exception, keeping whatever flag was already found.
		/// </summary>
		private static bool SupportsEnhancedSql(DataConnection connection)
		{
			bool flag = false;
			BaseProvider provider = connection.He();

			while (provider != null)
			{
				if (provider is ExecModel)
				{
					flag = true;
				}

				try
				{
					provider = provider.GetInnerSource();
				}
				catch (System.Exception)
				{
					break;
				}
			}

			return flag;
		}
		private static string GetSqlCapabilities()
		{
			string capabilities = ProviderConfig.GetKeywords();
			return capabilities;
		}

		/// <summary>
		/// Runs once before first use, fixing the two column indices and filling the parallel
		/// aggregate arrays that BuildInfoRows reads.
		/// </summary>
		static SqlInfoTable(){
			NameColumn = 0;			ValueColumn = 1;
			AggregateKeywords = new string[] { "avg", "count", "max", "min", "sum", "distinct", "countdistinct" };
			AggregateNames = new string[] { "AVG", "COUNT", "MAX", "MIN", "SUM", "DISTINCT", "COUNTDISTINCT" };
		}
	}
}
