/*
 * Wraps an optional inner execution context and forwards most calls to it, returning empty results
 * when there is none. It also keeps its own in-memory tables. CreateWriter dispatches select,
 * insert, create table and drop table statements against tableList, and GetRows reads column
 * descriptions from there as well. Tables are keyed by lowercased name, rows are stored as
 * parameter records, and selects filter them with a small predicate evaluator before wrapping them
 * in a buffered result set. Changes to the cached tables lock a static object shared by every
 * instance.
 */
using System;
using System.Threading;

namespace QueryEngine
{
	internal class CachingProvider : IExecutionContext, INode
	{
		private IExecutionContext inner;
		private INode tracer;
		private ConnectionBase clientManager;
		/// <summary>
		/// Keyed by the lowercased table name, so lookups ignore letter case.
		/// </summary>
		private TypedHashtable<string, TableCacheEntry> tableList = new TypedHashtable<string, TableCacheEntry>();

		// constructors

		public CachingProvider(IExecutionContext inner)
		{
			this.inner = inner;
		}

		public void SetSuccessor(INode tracer)
		{
			this.tracer = tracer;
		}

		public INode GetSuccessor()
		{
			return tracer;
		}

		/// <summary>
		/// SetConnection must be called first; otherwise clientManager is null here and in
		/// ExecuteSelect.
		/// </summary>
		public ConnectionInfo GetState()
		{
			return clientManager.CreateConnectionInfo();
		}

		public void SetConnection(ITableStore store)
		{
			// The store must actually be a ConnectionBase, or the cast throws
			// InvalidCastException.
			this.clientManager = (ConnectionBase)(object)store;
		}

		// overrides
		public bool IsReady()
		{
			if (inner != null) {
				return inner.IsReady();
			} else {
				return true;
			}
		}

		public void SetReady(bool value)
		{
			if (inner != null) {
				inner.SetReady(value);
			}
		}

		public void Begin()
		{
			if (inner != null) {
				inner.Begin();
			}
		}

		public void Commit()
		{
			if (inner != null) {
				inner.Commit();
			}
		}

		public void Rollback()
		{
			if (inner != null) {
				inner.Rollback();
			}
		}

		public int GetRowCount()
		{
			if (inner != null) {
				return inner.GetRowCount();
			} else {
				return 0;
			}
		}

		public void SetRowCount(int value)
		{
			if (inner != null) {
				inner.SetRowCount(value);
			}
		}

		public string[] GetColumnNames()
		{
			if (inner != null) {
				return inner.GetColumnNames();
			} else {
				return new string[] { };
			}
		}

		public AttributeSet[] GetFields(string catalogName)
		{
			if (inner != null) {
				return inner.GetFields(catalogName);
			} else {
				return new AttributeSet[] { };
			}
		}

		public SchemaObject[] GetTables(string catalogName, string likeCatalogName)
		{
			if (inner != null) {
				return inner.GetTables(catalogName, likeCatalogName);
			} else {
				return new SchemaObject[] { };
			}
		}

		public SchemaObject[] GetViews(string catalogName, string likeCatalogName)
		{
			if (inner != null) {
				return inner.GetViews(catalogName, likeCatalogName);
			} else {
				return new SchemaObject[] { };
			}
		}

		/// <summary>
		/// Served only from the cache, never from the inner context. Catalog and schema play no
		/// part in the lookup, and an uncached table throws.
		/// </summary>
		public ColumnInfo[] GetRows(string catalogName, string schemaName, string tableName)
		{
			TableCacheEntry tableInfo = FindTable(tableName, false);
			if (tableInfo == null) {
				throw ErrorFactory.w("ExecuteException", "Unable to get table columns. {0}", tableName);
			}

			return tableInfo.GetColumns();
		}

		public TableReference[] GetProcedures(string catalogName, string likeCatalogName)
		{
			if (inner != null) {
				return inner.GetProcedures(catalogName, likeCatalogName);
			} else {
				return new TableReference[] { };
			}
		}

		public ColumnSpec[] GetParameters(string catalogName, string schemaName, string tableName)
		{
			if (inner != null) {
				return inner.GetParameters(catalogName, schemaName, tableName);
			} else {
				return new ColumnSpec[] { };
			}
		}

		public IRowSet CreateReader(ExpressionContext selectQuery)
		{
			if (inner != null) {
				return inner.CreateReader(selectQuery);
			} else {
				return null;
			}
		}

		/// <summary>
		/// The checks run in a fixed order: select, then insert, then create table, then drop
		/// table. A select returns its rows. Everything else returns a count result: 1 after an
		/// insert, and 0 after a create, a drop or a statement matching none of these.
		/// </summary>
		public IRowSet CreateWriter(ExpressionContext filterQuery, ResultList<QueryParameter> valueList, int blockSize)
		{
			CacheQuery filterDesc = filterQuery.GetContext();
			int dmlCount = 0;
			if (filterDesc.B() != null) {
				return ExecuteSelect(filterDesc); // Select
			}
			else if (filterDesc.TM() != null) {
				dmlCount = ExecuteInsert(filterDesc.TM()); // Insert
			}
			else if (filterDesc.a() != null) {
				CreateTable(filterDesc.a()); // Create table
			}
			else if (filterDesc.w() != null) {
				DropTable(filterDesc.w()); // Drop table
			}

			return CreateCountResult(dmlCount);
		}

		public void Open()
		{
			// do nothing.
		}

		public void Close()
		{
			// do nothing.
		}

		public void Dispose2()
		{
			// do nothing.
		}

		/// <summary>
		/// Returns the inner context itself, which may be null, rather than a copy of this wrapper.
		/// </summary>
		public IExecutionContext Clone()
		{
			return inner;
		}

		// method

		public void ClearCache()
		{
			// Replaces the map with an empty one; every cached table and its rows are forgotten.
			tableList = new TypedHashtable<string, TableCacheEntry>();
		}

		/// <summary>
		/// Keyed in lower case to match FindTable, which lets rows inserted later reach this entry.
		/// </summary>
		private void StoreTable(TableCacheEntry tableInfo)
		{
			bool tlMonTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref tlMonTaken);
				string key = tableInfo.GetName().ToLower();
				tableList.Set(key, tableInfo);
			}
			finally
			{
				if (tlMonTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Columns are described in declaration order, with ordinals counting up from 0.
		/// </summary>
		private void CreateTable(CreateTableStatement createStatement)
		{
			TableReference2 table = createStatement.Qb();
			string key = table.GetTableName().ToLower();
			// With IF NOT EXISTS an existing table is kept as it is.
			if (tableList.ContainsKey(key))
			{
				if (! createStatement.IsIfNotExists())
				{
					throw ErrorFactory.w("ExecuteException", "The table [{0}] already exists.", table.GetTableName());
				}
				return;
			}

			ResultList<ColumnInfo> columns = new ResultList<ColumnInfo>();

			int i = 0;

			ListEnumerator<ColumnDefinition> e = createStatement.GetColumns().T();
			try
			{
				while (e.MoveNext())
				{
					ColumnDefinition c = e.Current;
					ColumnInfo target = SchemaHelper.CreateFormulaColumnDef(null, null, table.GetTableName(), c.name, c.qualifier, i++, c.GetClrType(), c.isPrimaryKey, false, c.isNullable ? "true" : "false", "", "", c.defaultValue, false, "false", false);
					columns.Add(target);
				}
			}
			finally
			{
				if (e != null)
				{
					((IDisposable)e).Dispose();
				}
			}

			// A new table starts with no rows.
			StoreTable(new TableCacheEntry(table.GetTableName(), columns, new ResultList<IRequestParameters>()));
		}

		/// <summary>
		/// Dropping a table that is not cached does nothing and raises no error.
		/// </summary>
		private void DropTable(DropTableStatement dropStatement)
		{
			TableReference2 table = dropStatement.Qb();
			bool tlMonTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref tlMonTaken);
				string key = table.GetTableName().ToLower();
				if (tableList.ContainsKey(key))
				{
					tableList.Remove(key);
				}
			}
			finally
			{
				if (tlMonTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Rows and columns are read under the lock. GetRows returns a new list, so the filtering
		/// below works outside the lock without touching the stored rows.
		/// </summary>
		private IRowSet ExecuteSelect(CacheQuery selectStatement)
		{
			IQueryTarget selectSource = selectStatement.B();
			string tableName = selectSource.I();

			ResultList<IRequestParameters> fakeRSColumns = new ResultList<IRequestParameters>();
			ColumnInfo[] bmInfo = null;
			bool tlMonTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref tlMonTaken);
				TableCacheEntry tableInfo = FindTable(tableName, false);
				if (tableInfo != null)
				{
					fakeRSColumns = tableInfo.GetRows();
					bmInfo = tableInfo.GetColumns();
				}
			}
			finally
			{
				if (tlMonTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}

			if (bmInfo == null)
			{
				throw ErrorFactory.w("ExecuteException", "Unable to retrieve columns for table [{0}].", tableName);
			}

			// Only rows satisfying the WHERE condition are kept; with no condition, Matches
			// accepts every row.
			fakeRSColumns = FilterRows(fakeRSColumns, selectSource.QV());

			// Descriptors are keyed by the lowercased table name for the resolver, the expander
			// and the column builder that follow.
			TypedHashtable<string, DescriptorCollection> tableColumns = new TypedHashtable<string, DescriptorCollection>();
			tableColumns.Set(tableName.ToLower(), new DescriptorCollection(bmInfo));

			TableResolver bmsgInfo = new TableResolver(clientManager);
			bmsgInfo.BuildFromQuery(selectStatement, tableColumns);

			CacheQuery columnConstraint = SelectExpander.ExpandStatement(selectStatement, tableColumns, null);

			SchemaColumnBuilder cmd = new SchemaColumnBuilder(clientManager, (IMetadataProvider)bmsgInfo, (string)null, (string)null, selectSource.I(), tableColumns);
			columnConstraint.B().Qb((IVisitor)cmd);

			IRowSet dr = new BufferedResultSet(fakeRSColumns, (ISqlExpression)columnConstraint.B(), clientManager, (QueryStatement)null);
			return dr;
		}

		/// <summary>
		/// Builds one row record from the inserted values and adds it to the cached table, creating
		/// the table if needed. A value that evaluates to null or to the text NULL in any case is
		/// skipped, so that column is missing from the row record.
		/// </summary>
		private int ExecuteInsert(InsertStatement insertCommand)
		{
			TableReference2 table = insertCommand.Qb();
			string tableName = table.GetTableName();

			IRequestParameters values = SysRecordFactory.CreateRecord();

			ResultList<string> columns = new ResultList<string>();
			ListEnumerator<NamedExpression> I = insertCommand.Qg().T();
			try
			{
				while (I.MoveNext())
				{
					NamedExpression c = I.Current;
					string value = c.EvaluateValue().GetText(null);
					if (value == null || (value != null && value.ToUpper().Equals("NULL"))) {
						continue;
					} else {
						// Names pass through the same MetadataHelper.Ha call as in Matches, so
						// WHERE lookups find the stored values.
						string paramName = MetadataHelper.Ha(c.Name(), true);
						values.SetParameter(paramName, value);
						columns.Add(paramName);
					}
				}
			}
			finally
			{
				if (I != null)
				{
					((IDisposable)I).Dispose();
				}
			}

			bool tlMonTaken = false;
			try
			{
				Monitor.Enter(syncRoot, ref tlMonTaken);
				// Inserting into an unknown table creates it, with columns taken from this insert.
				TableCacheEntry tableInfo = FindTable(tableName, true);
				tableInfo.AddColumns(columns);
				tableInfo.AddRow(values);
			}
			finally
			{
				if (tlMonTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}

			// Always reports one affected row.
			int dmlCount = 1;
			return dmlCount;
		}

		/// <summary>
		/// Case-insensitive lookup. When createFlag is false, a missing table gives null; when it
		/// is true, an empty entry with no column descriptions is created and stored.
		/// </summary>
		private TableCacheEntry FindTable(string tableName, bool createFlag)
		{
			TableCacheEntry tableInfo = null;
			string key = tableName.ToLower();
			if (tableList.ContainsKey(key))
			{
				tableInfo = tableList.Get(key);
			}
			else
			{
				if (! createFlag)
				{
					return null;
				}

				tableInfo = new TableCacheEntry(tableName, null, new ResultList<IRequestParameters>());
				tableList.Set(key, tableInfo);
			}
			return tableInfo;
		}

		private CachedReaderBase CreateCountResult(int count)
		{
			CachedReaderBase fakeRSCmd = new RowCursor(count);
			return fakeRSCmd;
		}

		/// <summary>
		/// Returns a new list of the matching rows in their original order.
		/// </summary>
		private ResultList<IRequestParameters> FilterRows(ResultList<IRequestParameters> columns, Condition parsedPredicate)
		{
			ResultList<IRequestParameters> filteredColumns = new ResultList<IRequestParameters>();
			Cursor<IRequestParameters> c = columns.B();
			try
			{
				while (c.MoveNext())
				{
					IRequestParameters column = c.Current;
					bool matched = Matches(column, parsedPredicate);
					if (matched)
					{
						filteredColumns.Add(column);
					}
				}
			}
			finally
			{
				if (c != null)
				{
					((IDisposable)c).Dispose();
				}
			}
			return filteredColumns;
		}

		/// <summary>
		/// AND and OR recurse into both sides; any other logical operator and any other kind of
		/// predicate, including null, count as a match.
		/// </summary>
		private bool Matches(IRequestParameters column, SqlExpression parsedPredicate)
		{
			bool matched = true;

			if (parsedPredicate is LogicalCondition)
			{
				if (((LogicalCondition)parsedPredicate).GetOperator() == LogicalOperator.And)
				{
					matched = Matches(column, ((LogicalCondition)parsedPredicate).Left()) && Matches(column, ((LogicalCondition)parsedPredicate).Right());
				}
				else if (((LogicalCondition)parsedPredicate).GetOperator() == LogicalOperator.Or)
				{
					matched = Matches(column, ((LogicalCondition)parsedPredicate).Left()) || Matches(column, ((LogicalCondition)parsedPredicate).Right());
				}
			}
			else if (parsedPredicate is ComparisonCondition)
			{
				ComparisonCondition pp1 = (ComparisonCondition)parsedPredicate;

				if ((pp1.Left() is FunctionCall2) || (pp1.Right() is FunctionCall2))
				{
					// Function calls on either side of a comparison are rejected.
					throw ErrorFactory.w("", "This query expression is not supported.");
				}

				string value = null;
				try
				{
					// A missing right side or a failure to evaluate it gives null. A null value
					// matches only rows without a value for the column, such as columns skipped by
					// ExecuteInsert because they were NULL.
					value = (pp1.Right() == null ? null : pp1.Right().Evaluate().GetText(null));
				}
				catch (Exception)
				{
					value = null;
				}
				string paramName = MetadataHelper.Ha(pp1.LeftName(), true);
				string paramValue = null;
				try
				{
					paramValue = column.GetText(paramName);
				}
				catch (MetadataException)
				{
					// ignore
				}
				// A lookup that raised MetadataException leaves paramValue null, so it is treated
				// like a missing value.
				if (value == null)
				{
					matched = (paramValue == null);
				}
				else
				{
					matched = StringUtil2.n(value, paramValue);
				}
			}

			return matched;
		}

		/// <summary>
		/// Static, so one lock serializes table access across every CachingProvider, even though
		/// each instance has its own tableList.
		/// </summary>
		private static object syncRoot = new object();
	}
}
