/*
 * Holds three cache helpers: a schema provider that tests a table name against the
 * CacheSession.JsonFunctionNames entries, a column cache that indexes select columns whose
 * expressions match those entries, and a consistency checker that compares a cached table with its
 * source. The checker reads the source table's columns and builds a key column list from them. It
 * may add a configured date column as the last selected column, then runs one select on the cache
 * connection and one on the source driver and hashes each side's rows by their key values.
 * FindRowDifferences sorts mismatches into three lists, and the repair steps replay those lists as
 * parameterized commands, one per row. Key order must be the same on both selects, because row
 * hashes, Keys positions and @pN parameter names all follow it.
 */
namespace DataProvider
{



	internal sealed class CacheSchemaProvider : CacheProviderBase
	{
		public IRowStatus LookupTable(System.String name)
		{
			IRowStatus ret = null;
			return ret;
		}

		public IRowStatus LookupTableOrNull(System.String name)
		{
			IRowStatus ret = null;
			return ret;
		}

		public void RegisterTable(IRowStatus table)
		{
		}

		/// <summary>
		/// Returns false as soon as NameUtil.TF holds for tableName and any
		/// CacheSession.JsonFunctionNames entry, and true when none matches or the list is empty.
		/// </summary>
		public bool IsUnreservedName(System.String @var, System.String tableName)
		{
			bool returned = true;
			int tableCount = 0;
			while (tableCount < CacheSession.JsonFunctionNames.Length)
			{
				if (NameUtil.TF(tableName, CacheSession.JsonFunctionNames[tableCount]))
				{
					returned = false;
					break;
				}
				tableCount++;
			}
			return returned;
		}
	}

	/// <summary>
	/// Keeps, per uppercased column name, a context provider built for the matching columns of the
	/// last loaded scope; LoadColumns fills the map and FindColumn and HasColumns read it.
	/// </summary>
	internal sealed class ColumnCache : ColumnCacheBase
	{
		public ColumnCache(MongoConnection dataLayer)
		{
			_dataLayer = dataLayer;
		}

		public void LoadColumns(CacheScope dataSource)
		{
			// Clearing first means the map describes only the most recent scope; a scope that is
			// not a SelectStatement leaves it empty, so HasColumns then returns false.
			_tableExt.Clear();
			Collection<ColumnDefinition> columns = dataSource.it();
			if (dataSource is SelectStatement && columns != null)
			{
				for (int colCounter = 0; columns != null && colCounter < columns.B(); ++colCounter)
				{
					ColumnDefinition columnExpression = columns.X(colCounter);
					if (columnExpression is ColumnExpression2)
					{
						ColumnExpression2 expr = (ColumnExpression2) columnExpression;
						// The inner loop does not stop at a match, so a column matching several
						// entries builds a provider and calls Replace once per match under the
						// same uppercased key.
						for (int i = 0; i < CacheSession.JsonFunctionNames.Length; ++i)
						{
							if (NameUtil.TF(expr.A(), CacheSession.JsonFunctionNames[i]))
							{
								_tableExt.Replace(columnExpression.W().ToUpper(), (IContextProvider)Oh.s(_dataLayer, dataSource, expr, dataSource.I(), (ScriptText)null, (System.String)null));
							}
						}
					}
				}
			}
		}

		public IContextProvider FindColumn(System.String columnName)
		{
			// Uppercasing matches the keys written by LoadColumns, so "price" and "PRICE" reach
			// the same entry; a name that is not present yields null rather than an exception.
			System.String key = columnName.ToUpper();
			IContextProvider ret;
			if (_tableExt.ContainsKey(key))
			{
				ret = _tableExt.Lookup(key);
			}
			else
			{
				ret = null;
			}
			return ret;
		}

		public SqlValue FindConstraint(System.String columnName)
		{
			SqlValue ret = null;
			return ret;
		}

		public bool HasColumns()
		{
			bool returned = _tableExt.ItemCount() > 0;
			return returned;
		}

		private MongoConnection _dataLayer;
		private TypedHashtable<System.String, IContextProvider> _tableExt = new TypedHashtable<System.String, IContextProvider>();
	}

	internal class CacheConsistencyChecker
	{
		private const int TimestampType = 6;
		private const int StringType = 16;

		private MongoConnection _dataLayer;
		private IIndexWriter _logger;

		/// <summary>
		/// Set at the start of each CheckCache call and read by GetProcessedTableRows when it binds
		/// the date range, so it must be assigned before the selects run.
		/// </summary>
		private bool convertToGMT;

		/// <summary>
		/// Filled by FindRowDifferences: _staleRows gets source rows absent from the cache,
		/// _sourceChangedRows source rows whose date value differs, and _cachedChangedRows cache
		/// rows absent from the source.
		/// </summary>
		private ItemList<CachedRow> _staleRows = new ItemList<CachedRow>();
		private ItemList<CachedRow> _sourceChangedRows = new ItemList<CachedRow>();
		private ItemList<CachedRow> _cachedChangedRows = new ItemList<CachedRow>();

		public CacheConsistencyChecker(MongoConnection dataLayer)
		{
			_dataLayer = dataLayer;
			_logger = dataLayer;
		}

		/// <summary>
		/// Compares the rows of the cached table with the rows of the source and reports the differences.
		/// </summary>
		/// <param name="select"> - the CHECKCACHE request </param>
		/// <returns> result holding the number of inconsistent rows </returns>
		public IRecordCursor CheckCache(CheckRequest select)
		{
			convertToGMT = _dataLayer.GetBoolSetting("convertdatetimetogmt", false);
			TableRef sourceTableClause = select.ic();
			// When the request carries its own query, that query's table becomes the source for
			// the column lookup and for the repair commands; the cached table is still taken from
			// select.ic().
			if (select.q() != null)
			{
				sourceTableClause = select.q().ic();
			}

			// The key columns, the date column and the timestamp column all come from this one
			// column array of the source table, so the cached table must expose the same column
			// names.
			ColumnInfo[] primaryKeys = BulkInserter.Q(_dataLayer, sourceTableClause.D(), sourceTableClause.q(), sourceTableClause.A());

			Collection<ColumnDefinition> primaryKeyColumns = PostProcessColumns(primaryKeys);
			string datechecker = GetDateChecker(primaryKeys);
			ColumnInfo timestamp = GetPrimaryKeyTimeStamp(primaryKeys);

			try
			{
				_dataLayer.GetCacheDatabase().auf.Open();

				// Compare on the timestamp column when this is enabled and one exists.
				bool containsTimestamp = ProviderBootstrap.Settings.f(ConfigKey.CheckCacheByTimestamp);
				Collection<ColumnDefinition> columnsCachedTable;
				Collection<ColumnDefinition> columnsSourceTable;
				// In timestamp mode each side selects a single column, so rows are matched by that
				// column's value alone rather than by the key columns; the cached side uses the
				// column's X(), the source side the second element NameUtil.X returns for its
				// bI().
				if (containsTimestamp && timestamp != null)
				{
					columnsCachedTable = new Collection<ColumnDefinition>();
					columnsCachedTable.Add(new SourceMapping(timestamp.X()));
					string[] tsColumnAndAlias = NameUtil.X(timestamp.bI(), true, ".");
					string tsColumnName = tsColumnAndAlias[1];
					columnsSourceTable = new Collection<ColumnDefinition>();
					columnsSourceTable.Add(new SourceMapping(tsColumnName));
				}
				else
				{
					columnsCachedTable = primaryKeyColumns;
					columnsSourceTable = primaryKeyColumns;
				}

				// Both selects get the date column appended after the keys, which
				// GetProcessedTableRows relies on when it separates Keys from Checksum.
				CacheScope sourceTableProcessor = InitSourceProcessor(select, columnsSourceTable, datechecker);
				CacheScope cachedTableProcessor = InitCacheProcessor(select, columnsCachedTable, datechecker);
				// The cache side is read first; FindRowDifferences later removes matched entries
				// from cachedTableRows, so what remains there are rows the source lacks.
				TypedHashtable<string, CachedRow> cachedTableRows = GetProcessedTableRows(_dataLayer.GetCacheDatabase().auf, cachedTableProcessor, datechecker, select.l(), select.M());
				TypedHashtable<string, CachedRow> sourceTableRows = GetProcessedTableRows(_dataLayer.GetDriver(), sourceTableProcessor, datechecker, select.l(), select.M());

				int InvalidRowCount = FindRowDifferences(cachedTableRows, sourceTableRows, columnsSourceTable, datechecker);
				// Repairs run only when select.D() is true; rows missing from the cache and rows
				// out of date both go through the same proxy command, while cache-only rows also
				// need select.E() to be false.
				if (select.D())
				{
					HandleStaleRows(select.ic(), sourceTableClause, columnsCachedTable, this._staleRows);
					HandleStaleRows(select.ic(), sourceTableClause, columnsCachedTable, this._sourceChangedRows);
				}

				if (select.D() && select.E() == false)
				{
					HandleOutdatedRows(select.ic(), sourceTableClause, columnsCachedTable, _cachedChangedRows);
				}

				if (this._staleRows.G() == 0 && this._sourceChangedRows.G() == 0 && this._cachedChangedRows.G() == 0)
				{
					_logger.Log("No inconsistencies found. Database is in-sync.", 1);
				}

				_logger.Log("CheckCache complete.", 1);
				// The count covers all three kinds of mismatch, whether or not any repair ran.
				return new CacheResult(InvalidRowCount);
			}
			finally
			{
				// Commit and Release run even when a query or a repair throws, so the cache
				// connection opened above is handed back on every path.
				_dataLayer.GetCacheDatabase().auf.Commit();
				_dataLayer.GetCacheDatabase().auf.Release();
			}
		}

		/// <summary>
		/// Runs a select and hashes its rows by their key values. When a date column is known, the rows may be limited to the given date range
		/// and the value of that last column is kept with each row.
		/// </summary>
		private TypedHashtable<string, CachedRow> GetProcessedTableRows(Database database, CacheScope select, string cachedDateChecker, DateFormatter beginDate, DateFormatter endDate)
		{
			bool columnDateCheckerAvailable = NameUtil.qp(cachedDateChecker) == false;

			QueryParameters parameterLists = new QueryParameters();

			if (columnDateCheckerAvailable)
			{
				// A date filter is added only when both bounds are given; with a date column and
				// just one bound, no filter is added and no error is raised.
				if (beginDate != null && endDate != null)
				{
					// The @1 and @2 bindings match the parameter names "1" and "2" added below,
					// and GTE with LTE makes the range include rows dated exactly on either bound.
					BinaryExpression cachedDate = new BinaryExpression(new SourceMapping(cachedDateChecker), OperatorKind.GTE, new BindingExpression("@1"));
					BinaryExpression modifiedDate = new BinaryExpression(new SourceMapping(cachedDateChecker), OperatorKind.LTE, new BindingExpression("@2"));
					// An existing filter is kept and ANDed with the range, so the condition of a
					// request's own source query still applies.
					if (select.iP() == null)
					{
						select.Rx(new LogicalExpression(cachedDate, LogicalKind.AND, modifiedDate));
					}
					else
					{
						select.Rx(new LogicalExpression(select.iP(), LogicalKind.AND, new LogicalExpression(cachedDate, LogicalKind.AND, modifiedDate)));
					}
					parameterLists.Add(new QueryParameter("1", TimestampType, convertToGMT ? beginDate.Y() : (object) beginDate));
					parameterLists.Add(new QueryParameter("2", TimestampType, convertToGMT ? endDate.Y() : (object) endDate));
				}
			}
			else if (beginDate != null || endDate != null)
			{
				// A date range for a table with no configured date column is rejected rather than
				// ignored.
				throw new System.Exception("This table does not support a date range for the CHECKCACHE statement.");
			}

			SqlDialect2 inst = SqlDialect2.CreateDefault();
			inst.ApplyTableReference(select);
			CommandText command = CommandText.r(inst.GetStatement());

			IRecordCursor results = null;
			try
			{
				results = database.ExecuteQuery(new CommandRequest(command, 1), parameterLists, 0);

				TypedHashtable<string, CachedRow> rows = new TypedHashtable<string, CachedRow>();
				int colCount = results.GetColumnCount();

				while (results.MoveNext())
				{
					string hashKey = "";
					CachedRow rowInfo = new CachedRow();
					// The date column is the last selected column, so Keys holds one entry fewer
					// than the row. Example: key columns id and region plus the date column give
					// colCount 3, Keys length 2, and column 2 goes to Checksum.
					rowInfo.Keys = new string[columnDateCheckerAvailable ? colCount - 1 : colCount];
					for (int i = 0; i < colCount; i++)
					{
						if (columnDateCheckerAvailable && i == colCount - 1)
						{
							rowInfo.Checksum = (DateFormatter)results.GetTypedValue(i, TimestampType);
						}
						else
						{
							rowInfo.Keys[i] = (string)results.GetTypedValue(i, StringType);
							// Each key value is prefixed with its length, so "a"+"bc" and "ab"+"c"
							// give different hashes.
							hashKey += (rowInfo.Keys[i] ?? "").Length + ":" + rowInfo.Keys[i];
						}
					}
					// Example: Keys "a","bc" give "1:a2:bc" and "ab","c" give "2:ab1:c". A null
					// value counts as length 0, so null and an empty string both contribute "0:".
					rows.Replace(hashKey, rowInfo);
				}
				return rows;
			}
			finally
			{
				// The cursor is closed even when reading a row throws.
				if (!System.Object.ReferenceEquals(results, null))
				{
					results.Close();
				}
			}
		}

		/// <summary>
		/// Creates the select for the source: the request's own query if it has one, else its table. Only the key columns are selected.
		/// </summary>
		private CacheScope InitSourceProcessor(CheckRequest existingSelect, Collection<ColumnDefinition> primaryKeyColumns, string cachedDateChecker)
		{
			CacheScope select;
			// The request's own query object is reused, not copied into a new statement, so the
			// changes made below apply to that object.
			if (existingSelect.q() != null)
			{
				select = existingSelect.q();
			}
			else
			{
				select = new SelectStatement(null);
				select.RJ(existingSelect.ic());
			}
			Collection<ColumnDefinition> columns = (Collection<ColumnDefinition>) primaryKeyColumns.ie();

			// Appending the date column after the keys keeps it last in each result row.
			if (NameUtil.qp(cachedDateChecker) == false)
			{
				columns.Add(new SourceMapping(cachedDateChecker));
			}
			select.RP(columns);

			return select;
		}

		/// <summary>
		/// Creates the select for the cached table. Only the key columns are selected.
		/// </summary>
		private CacheScope InitCacheProcessor(CheckRequest existingSelect, Collection<ColumnDefinition> primaryKeyColumns, string cachedDateChecker)
		{
			// The cached side always reads the request's table, even when the source side comes
			// from a custom query.
			CacheScope select = new SelectStatement(null);
			select.RJ(existingSelect.ic());

			Collection<ColumnDefinition> columns = (Collection<ColumnDefinition>) primaryKeyColumns.ie();
			if (NameUtil.qp(cachedDateChecker) == false)
			{
				columns.Add(new SourceMapping(cachedDateChecker));
			}
			select.RP(columns);

			return select;
		}

		/// <summary>
		/// Creates a list of expressions for this table as a primary key.
		/// </summary>
		private Collection<ColumnDefinition> PostProcessColumns(ColumnInfo[] expressions)
		{
			// Column order follows the given array; that order fixes the Keys positions and the
			// @pN numbering used by the repair commands.
			Collection<ColumnDefinition> primaryKeyColumns = new Collection<ColumnDefinition>();
			foreach (ColumnInfo expr in expressions)
			{
				string alias = expr.X();
				if (expr.bT()) // is a primary key?..
				{
					ColumnDefinition keyAsColumnExpression = new SourceMapping(alias);
					primaryKeyColumns.Add(keyAsColumnExpression);
				}
			}
			return primaryKeyColumns;
		}

		// Primary key timestamp column.
		private ColumnInfo GetPrimaryKeyTimeStamp(ColumnInfo[] expressions)
		{
			foreach (ColumnInfo expr in expressions)
			{
				if (expr.bT()) // is a primary key?..
				{
					string columnName = expr.bI();
					if (NameUtil.qp(columnName) == false)
					{
						return expr;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The first configured name, in settings order, that equals any column's X() wins.
		/// Example: settings "modified","updated" with both present return "modified"; with none
		/// present the result stays null.
		/// </summary>
		private string GetDateChecker(ColumnInfo[] expressions)
		{
			string[] dynamicProperties = ProviderBootstrap.Settings.l(ConfigKey.DateCheckColumns, new string[0]);
			string cachedDateChecker = null;
			foreach (string dynProp in dynamicProperties)
			{
				foreach (ColumnInfo expr in expressions)
				{
					if (dynProp.Equals(expr.X()))
					{
						cachedDateChecker = dynProp;
						break;
					}
				}
				if (NameUtil.qp(cachedDateChecker) == false)
				{
					break;
				}
			}
			return cachedDateChecker;
		}

		/// <summary>
		/// Maps hashes from a table, cachedValues, to hashes from another table, foreignValues, counting rows that are missing or altered.
		/// </summary>
		private int FindRowDifferences(TypedHashtable<string, CachedRow> cachedValues, TypedHashtable<string, CachedRow> foreignValues, Collection<ColumnDefinition> expressions, string cachedDateColumn)
		{
			// Each source hash found in cachedValues is removed from it, so the second pass below
			// sees only cache rows with no source counterpart; the caller's table is changed as a
			// side effect.
			ItemEnumerator hashKeys = foreignValues.KeyList();
			bool cachedDateUsed = NameUtil.qp(cachedDateColumn) == false;

			int InvalidRowCount = 0;
			while (hashKeys.PR())
			{
				string hash = (string)hashKeys.Pa();
				CachedRow sourceRow = foreignValues.Lookup(hash);
				if (cachedValues.ContainsKey(hash))
				{
					// Without a date column a matching hash counts as consistent; with one, the
					// Checksum values of both rows are compared as well.
					if (cachedDateUsed)
					{
						CachedRow cachedRow = cachedValues.Lookup(hash);
						if (cachedRow.Checksum.sk(sourceRow.Checksum) == false)
						{ // not equal...
							_sourceChangedRows.Add(sourceRow);
							DumpRow("Record from source with [{0}] = '{1}' is out of date in the cache.", expressions, sourceRow, 4);
							InvalidRowCount++;
						}
					}
					cachedValues.RemoveKey(hash);
				}
				else
				{
					DumpRow("Record from source with [{0}] = '{1}' could not be found in the cache.", expressions, sourceRow, 4);
					this._staleRows.Add(sourceRow);
					InvalidRowCount++;
				}
			}

			// Example: source hashes A, B, C and cache hashes B, C, D with no date column: A goes
			// to _staleRows, B and C are removed, D goes to _cachedChangedRows, and the method
			// returns 2.
			if (cachedValues.ItemCount() > 0)
			{
				ItemEnumerator hashKeysLeft = cachedValues.KeyList();
				while (hashKeysLeft.PR())
				{
					string hash = (string)hashKeysLeft.Pa();
					CachedRow cachedRow = cachedValues.Lookup(hash);
					this._cachedChangedRows.Add(cachedRow);
					DumpRow("Record from cache with [{0}] = '{1}' could not be found in the data source.", expressions, cachedRow, 4);
					InvalidRowCount++;
				}
			}
			return InvalidRowCount;
		}

		/// <summary>
		/// Builds the command that caches the source rows matching the key parameters.
		/// </summary>
		private string BuildProxyQuery(TableRef cachedTable, TableRef dataTable, Collection<ColumnDefinition> expressions)
		{
			// build list of columns and their values
			SelectStatement select = new SelectStatement(null);
			// Selects every column of the source table, filtered by the key parameters, and wraps
			// it in a CacheRequest for the cached table; the text is built once per repair call
			// and reused for each row.
			select.RJ(dataTable);
			Collection<ColumnDefinition> empty = new Collection<ColumnDefinition>();
			empty.Add(new WildcardColumn());
			select.RP(empty);
			select.Rx(Parameterize(expressions)); // LIMITER

			CacheRequest exists = new CacheRequest(null);
			exists.RJ(cachedTable);
			exists.s(select);

			SqlDialect2 inst = SqlDialect2.CreateDefault();
			inst.ApplyTableReference(exists);
			string command = inst.GetStatement();
			return command;
		}

		/// <summary>
		/// Builds the command that counts the cached rows matching the key parameters.
		/// </summary>
		private string BuildInstanceValidationQuery(TableRef cachedTable, Collection<ColumnDefinition> expressions)
		{
			// Uses the same key filter as BuildProxyQuery, so both commands bind the same p0, p1,
			// ... parameters.
			CountQuery select = new CountQuery(null);
			select.RJ(cachedTable);
			// LIMITER
			select.Rx(Parameterize(expressions));

			SqlDialect2 inst = SqlDialect2.CreateDefault();
			inst.ApplyTableReference(select);
			string command = inst.GetStatement();
			return command;
		}

		private int HandleStaleRows(TableRef cachedTable, TableRef dataTable, Collection<ColumnDefinition> expressions, ItemList<CachedRow> rows)
		{
			int rowsProcessed = 0;
			QueryParameters parameterLists = new QueryParameters();

			string proxyQuery = BuildProxyQuery(cachedTable, dataTable, expressions);

			// The parameters are created once and their values overwritten for each row; the names
			// match the @pN bindings from Parameterize, and each row's Keys must have at least as
			// many entries as there are key expressions.
			for (int i = 0; i < expressions.B(); i++)
			{
				parameterLists.Add(new QueryParameter("p" + i, null));
			}

			for (int rowIndex = 0; rowIndex < rows.G(); rowIndex++)
			{
				CachedRow rowData = rows.iJ(rowIndex);
				for (int parameterIndex = 0; parameterIndex < parameterLists.B(); parameterIndex++)
				{
					parameterLists.X(parameterIndex).E(rowData.Keys[parameterIndex]);
				}

				// A new statement is built for each row from the same command text, and the result
				// index of each execution is added to the returned total.
				StatementBase select = new CommandFactory().FL(_dataLayer, 1, proxyQuery);
				IRecordCursor fillRows = select.Execute(parameterLists);
				rowsProcessed += fillRows.GetResultIndex();
				fillRows.Close();
			}
			return rowsProcessed;
		}

		private int HandleOutdatedRows(TableRef cachedTable, TableRef dataTable, Collection<ColumnDefinition> expressions, ItemList<CachedRow> rows)
		{
			int rowsProcessed = 0;
			QueryParameters parameterLists = new QueryParameters();

			string proxyQuery = BuildProxyQuery(cachedTable, dataTable, expressions);
			string tableIntegrityQuery = BuildInstanceValidationQuery(cachedTable, expressions);

			for (int i = 0; i < expressions.B(); i++)
			{
				parameterLists.Add(new QueryParameter("p" + i, null));
			}

			for (int rowIndex = 0; rowIndex < rows.G(); rowIndex++)
			{
				CachedRow rowData = rows.iJ(rowIndex);
				for (int parameterIndex = 0; parameterIndex < parameterLists.B(); parameterIndex++)
				{
					parameterLists.X(parameterIndex).E(rowData.Keys[parameterIndex]);
				}

				StatementBase select = new CommandFactory().FL(_dataLayer, 1, proxyQuery);
				IRecordCursor fillRows = select.Execute(parameterLists);

				// When the proxy command gives a result index below 1 for a row, the cache is
				// counted instead with the same key parameters, and that result index is added in
				// place of the proxy's.
				if (fillRows.GetResultIndex() < 1)
				{
					fillRows.Close();
					try
					{
						// Open and Release bracket only this count query.
						_dataLayer.GetCacheDatabase().auf.Open();
						fillRows = _dataLayer.GetCacheDatabase().auf.ExecuteQuery(new CommandRequest(CommandText.r(tableIntegrityQuery), 1), parameterLists, 0);
					}
					finally
					{
						_dataLayer.GetCacheDatabase().auf.Release();
					}
				}
				rowsProcessed += fillRows.GetResultIndex();
				fillRows.Close();
			}
			return rowsProcessed;
		}

		private JoinBase Parameterize(Collection<ColumnDefinition> parameters)
		{
			JoinBase select = null;
			// Example: columns id and region give (id = @p0) AND (region = @p1); a third column
			// nests as ((...) AND (x = @p2)). With no columns the result is null.
			for (int index = 0; index < parameters.B(); index++)
			{
				ColumnDefinition column = parameters.X(index);
				BinaryExpression parameter = new BinaryExpression((TableSource)column, OperatorKind.EQ, new BindingExpression("@p" + index));
				if (select == null)
				{
					select = parameter;
				}
				else
				{
					select = new LogicalExpression(select, LogicalKind.AND, parameter);
				}
			}
			return select;
		}

		/// <summary>
		/// Writes out a message containing the rows expressions and instance information.
		/// </summary>
		private void DumpRow(string message, Collection<ColumnDefinition> expressions, CachedRow row, int level)
		{
			// Level -1 always logs; any other level logs only when it does not exceed the data
			// layer's verbosity. Every call in this class passes 4.
			if (level != -1 && level > _dataLayer.GetVerbosity())
			{
				return;
			}
			string columnInformation = "";
			string keyInformation = "";
			// Builds two comma-joined lists in step, one entry per key column, so the {0} and {1}
			// parts of the message line up position by position.
			for (int i = 0; i < expressions.B(); i++)
			{
				if (columnInformation.Length > 0)
				{
					columnInformation += ",";
					keyInformation += ",";
				}
				columnInformation += expressions.X(i).A();
				keyInformation += row.Keys[i];
			}
			_logger.Log(NameUtil.aa(message, columnInformation, keyInformation), level);
		}

		internal sealed class CachedRow
		{
			public string[] Keys = null;
			/// <summary>
			/// Checksum starts as a DateFormatter built from 0L and is replaced only when a date
			/// column is read; it is compared only when such a column exists.
			/// </summary>
			public DateFormatter Checksum = new DateFormatter(0L);
		}
	}
}
