/*
 * Keeps an in-memory store of tables, keyed by lower-cased name, and uses it to answer the SELECT,
 * INSERT, CREATE and DROP statements passed to BuildQueryPlan. Most other metadata and connection
 * calls go to an inner Database when one is set, and fall back to empty or default results when it
 * is not. GetColumns is answered from the store alone. Rows and entries are read and written under
 * a static lock that every instance shares. SetSource must be called before any SELECT, INSERT or
 * GetSourceInfo, because those read the connection field. Transactions and Prepare do nothing.
 */
using System;

namespace DataProvider
{
	internal class CachingMetadataProvider : Database, IMetaDataListener
	{
		/// <summary>
		/// Set only by SetSource and null until then; the select path, the insert path and
		/// GetSourceInfo all dereference it.
		/// </summary>
		private MongoConnection connection;

		private Database inner;

		private IMetaDataListener observer;

		/// <summary>
		/// Maps each lower-cased table name to its entry, so names that differ only in case share
		/// one entry.
		/// </summary>
		private TypedHashtable<string, TableEntry> tables = new TypedHashtable<string, TableEntry>();

		/// <summary>
		/// Static, so a single lock serializes cache access across every instance, even though each
		/// instance has its own table map.
		/// </summary>
		private static object syncRoot = new object();

		public CachingMetadataProvider(Database inner)
		{
			this.inner = inner;
		}

		public void SetObserver(IMetaDataListener listener)
		{
			observer = listener;
		}

		public IMetaDataListener GetObserver()
		{
			IMetaDataListener v = observer;
			return v;
		}

		public ProviderOptions2 GetSourceInfo()
		{
			ProviderOptions2 v = connection.GetNativeDriver();
			return v;
		}

		public void SetSource(IDataSource source)
		{
			connection = (MongoConnection)source;
		}

		public bool IsReady()
		{
			// With no inner database the provider reports itself ready.
			if (inner != null)
			{
				return inner.IsReady();
			}
			return true;
		}

		public void SetEnabled(bool enabled)
		{
			if (inner != null)
			{
				inner.SetEnabled(enabled);
			}
		}

		public void Connect()
		{
			if (inner != null)
			{
				inner.Connect();
			}
		}

		public void Disconnect()
		{
			if (inner != null)
			{
				inner.Disconnect();
			}
		}

		public void Reset()
		{
			if (inner != null)
			{
				inner.Reset();
			}
		}

		public int GetTimeout()
		{
			if (inner != null)
			{
				return inner.GetTimeout();
			}
			return 0;
		}

		public void SetTimeout(int timeout)
		{
			if (inner != null)
			{
				inner.SetTimeout(timeout);
			}
		}

		public void Prepare()
		{
		}

		public string[] GetTableNames()
		{
			return (inner == null) ? new string[0] : inner.GetTableNames();
		}

		public SchemaInfo[] GetCatalogs(string catalog)
		{
			return (inner == null) ? new SchemaInfo[0] : inner.GetCatalogs(catalog);
		}

		public TableInfo[] GetTables(string catalog, string schema, string table)
		{
			return (inner == null) ? new TableInfo[0] : inner.GetTables(catalog, schema, table);
		}

		public TableInfo[] GetViews(string catalog, string schema, string view)
		{
			return (inner == null) ? new TableInfo[0] : inner.GetViews(catalog, schema, view);
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			// Looks only in the local store and ignores catalog and schema; an unknown table gives
			// an empty array, and inner is not consulted.
			TableEntry entry = FindEntry(table, false);
			return (entry != null) ? entry.GetColumnInfos() : new ColumnInfo[0];
		}

		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return (inner == null) ? new IndexInfo[0] : inner.GetIndexes(catalog, schema, table);
		}

		public ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return (inner == null) ? new ProcedureInfo[0] : inner.GetProcedures(catalog, schema, procedure);
		}

		public ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return (inner == null) ? new ParameterInfo2[0] : inner.GetProcedureParameters(catalog, schema, procedure);
		}

		public IRecordCursor GetQueryPlan(CommandRequest request)
		{
			if (inner != null)
			{
				return inner.GetQueryPlan(request);
			}
			return null;
		}

		/// <summary>
		/// Checks the parts of the parsed statement in a fixed order: select, then insert, create,
		/// drop. Only the select branch returns rows. The other branches return a result carrying a
		/// count, which is 1 after an insert and 0 after a create or drop, or when no part is set.
		/// </summary>
		public IRecordCursor BuildQueryPlan(CommandRequest request, QueryParameters parameters, int mode)
		{
			CommandText statement = request.j();
			int num = 0;
			IRecordCursor result;
			if (statement.T() != null)
			{
				result = ExecuteSelect(statement);
			}
			else
			{
				if (statement.bb() != null)
				{
					num = ExecuteInsert(statement.bb(), mode);
				}
				else if (statement.f() != null)
				{
					CreateTable(statement.f());
				}
				else if (statement.v() != null)
				{
					DropTable(statement.v());
				}
				result = CreateResult(num);
			}
			return result;
		}

		public void BeginTransaction()
		{
		}

		public void CommitTransaction()
		{
		}

		public void RollbackTransaction()
		{
		}

		public Database GetInner()
		{
			Database v = inner;
			return v;
		}

		public void ClearCache()
		{
			// Drops every cached table and its rows at once by swapping in a new map.
			tables = new TypedHashtable<string, TableEntry>();
		}

		private void AddEntry(TableEntry entry)
		{
			lock (syncRoot)
			{
				// Replace overwrites any entry already held under this lower-cased name.
				string text = entry.GetName().ToLower();
				tables.Replace(text, entry);
			}
		}

		/// <summary>
		/// Throws if the table exists and the statement's B() flag is false; otherwise an existing
		/// entry is kept as it is.
		/// </summary>
		private void CreateTable(CreateStatement statement)
		{
			TableRef tableName = statement.ic();
			// Lower-casing the key makes the existence check case-insensitive, the same as the
			// other lookups.
			string key = tableName.A().ToLower();
			bool flag = tables.ContainsKey(key);
			ItemList<ColumnInfo> columns;
			if (flag && !statement.B())
			{
				string errorCode = "ExecuteException";
				string message = "The table [{0}] already exists.";
				object[] array = new object[1];
				array[0] = tableName.A();
				throw CacheErrors.W(errorCode, message, array);
			}
			if (flag)
			{
				return;
			}
			columns = new ItemList<ColumnInfo>();
			// Ordinals start at 0 and follow declaration order, so the third declared column gets
			// ordinal 2.
			int num = 0;
			Enumerator2<ColumnSpec> enumerator = statement.I().K();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnSpec current = enumerator.Current;
					ColumnInfo item = ResultMapper2.C(null, null, tableName.A(), current.bai, current.baj, num++, current.s(), current.k, false, current.bak ? "true" : "false", "", "", current.i, false, "false", false);
					columns.Add(item);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// A newly created table starts with an empty row list.
			AddEntry(new TableEntry(tableName.A(), columns, new ItemList<IPropertyBag>()));
		}

		/// <summary>
		/// Removes the entry under its lower-cased name; dropping a table that is not cached does
		/// nothing and raises no error.
		/// </summary>
		private void DropTable(ArrayNode statement)
		{
			TableRef tableName = statement.ic();
			string text;
			lock (syncRoot)
			{
				text = tableName.A().ToLower();
				bool flag = tables.ContainsKey(text);
				if (flag)
				{
					tables.RemoveKey(text);
				}
			}
		}

		/// <summary>
		/// Takes a copy of the rows and the columns under the lock, then filters and shapes them
		/// outside it. An unknown table gives no rows and no columns rather than an error. The
		/// column map holds one entry, keyed by the lower-cased source name, which the schema
		/// builder, the rewriter and the updater all use to resolve columns.
		/// </summary>
		private IRecordCursor ExecuteSelect(CommandText statement)
		{
			SourceNode2 source = statement.T();
			string text = source.I();
			ItemList<IPropertyBag> rows = new ItemList<IPropertyBag>();
			ColumnInfo[] array = null;
			TableEntry entry;
			lock (syncRoot)
			{
				entry = FindEntry(text, false);
				if (entry != null)
				{
					rows = entry.GetRows();
					array = entry.GetColumnInfos();
				}
			}
			if (array == null)
			{
				array = new ColumnInfo[0];
			}
			// Filters the copy returned by GetRows, so the cached row list itself is never
			// narrowed.
			rows = FilterRows(rows, source.iP());
			TypedHashtable<string, ScriptText> columnMap = new TypedHashtable<string, ScriptText>();
			columnMap.Replace(text.ToLower(), new ScriptText(array));
			SchemaBuilder builder = new SchemaBuilder(connection);
			builder.K(statement, columnMap);
			CommandText rewritten = SqlQueryRewriter.RewriteWithAliases(statement, columnMap, null);
			SchemaUpdater updater = new SchemaUpdater(connection, (ColumnCacheBase)builder, null, null, source.I(), columnMap);
			rewritten.T().Rt(updater);
			return new DataReaderAdapter(new CachedResultSet(rows, (CacheScope)rewritten.T(), connection, null));
		}

		/// <summary>
		/// Builds one row from the statement's column values and appends it to the named table,
		/// creating the entry if it is missing; the return value is always 1. Column types come
		/// from the cache when mode is -100 and the table is cached, and from BulkInserter
		/// otherwise. A failure there leaves an empty column set, and each column then falls back
		/// to ColumnInfo(name, 16, 2000).
		/// </summary>
		private int ExecuteInsert(ExpressionNode statement, int mode)
		{
			string text = statement.ic().A();
			IPropertyBag row = RowFactory.C();
			ItemList<string> keys = new ItemList<string>();
			ScriptText columns = new ScriptText();
			try
			{
				string tableName = ResultMapper2.v(text);
				// Removes a trailing operation suffix so that BulkInserter gets the base name.
				string baseName = StripOperationSuffix(tableName);
				columns = ((mode == -100 && tables.ContainsKey(tableName.ToLower())) ? new ScriptText(tables.Lookup(tableName.ToLower()).GetColumnInfos()) : BulkInserter.s(connection, statement.ic().D(), statement.ic().q(), baseName));
			}
			catch (Exception ex2)
			{
				_ = ex2;
			}
			ValueConverter columnConverter = connection.GetColumnCulture();
			ValueConverter serverConverter = connection.GetServerCulture();
			Enumerator2<ColumnDefinition> enumerator = statement.it().K();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition current = enumerator.Current;
					ColumnInfo column = new ColumnInfo(current.A(), 16, 2000);
					try
					{
						// If the lookup fails, the default column built above stays in use.
						column = columns.Y(current.A());
					}
					catch (Exception ex4)
					{
						_ = ex4;
					}
					SqlValue sqlValue = current.C();
					string columnName = NameUtil.Th(current.A(), true);
					string value;
					// A SQL NULL is stored as a "null:<name>" marker set to "true" instead of as a
					// value; DataReaderAdapter.CheckNull reads this marker to tell a stored null
					// apart from a column the row never had.
					if (sqlValue.GetValueKind() == ValueKind.Null)
					{
						row.ac("null:" + columnName, "true");
						keys.Add(columnName);
						continue;
					}
					// For type codes 5, 6, 7, 8 and 15, a non-empty string is parsed with the
					// server converter and formatted again with the column converter, an empty
					// string is kept as it is, and a non-string raw value is formatted directly.
					// All other types take the value's text.
					if (7 == column.p() || 8 == column.p() || 15 == column.p() || 6 == column.p() || 5 == column.p())
					{
						object arbitraryObject = sqlValue.GetRawValue();
						if (arbitraryObject is string)
						{
							value = (string)arbitraryObject;
							if (value.Length > 0)
							{
								object j = serverConverter.C(value, column.p(), column.v());
								value = columnConverter.j(j);
							}
						}
						else
						{
							value = columnConverter.j(arbitraryObject);
						}
					}
					else
					{
						value = sqlValue.GetText(null);
					}
					row.ac(columnName, value);
					keys.Add(columnName);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			lock (syncRoot)
			{
				// SetKeys runs before the row is appended, so the entry's columns grow to cover
				// every key ever inserted.
				TableEntry entry = FindEntry(text, true);
				entry.SetKeys(keys);
				entry.AddRow(row);
			}
			return 1;
		}

		/// <summary>
		/// Looks up case-insensitively. When create is true, a missing table is added with null
		/// columns and no rows, and its columns are later filled in by SetKeys or taken from its
		/// rows.
		/// </summary>
		private TableEntry FindEntry(string name, bool create)
		{
			string key = name.ToLower();
			if (tables.ContainsKey(key))
			{
				return tables.Lookup(key);
			}
			if (!create)
			{
				return null;
			}
			TableEntry entry = new TableEntry(name, null, new ItemList<IPropertyBag>());
			tables.Replace(key, entry);
			return entry;
		}

		/// <summary>
		/// Tests the suffixes in the order INSERT, UPDATE, DELETE, UPSERT and removes at most one.
		/// For "Orders@UPDATE" (13 characters) it passes 0 and 13-7=6, the length of "Orders". A
		/// name with none of these suffixes comes back unchanged.
		/// </summary>
		private string StripOperationSuffix(string name)
		{
			return (!name.EndsWith("@INSERT")) ? ((!name.EndsWith("@UPDATE")) ? ((!name.EndsWith("@DELETE")) ? ((!name.EndsWith("@UPSERT")) ? name : ColumnDefinitionBuilder.W(name, 0, name.Length - "@UPSERT".Length)) : ColumnDefinitionBuilder.W(name, 0, name.Length - "@DELETE".Length)) : ColumnDefinitionBuilder.W(name, 0, name.Length - "@UPDATE".Length)) : ColumnDefinitionBuilder.W(name, 0, name.Length - "@INSERT".Length);
		}

		private CachedResultBase CreateResult(int count)
		{
			CachedResultBase result = new CacheResult(count);
			return result;
		}

		/// <summary>
		/// Keeps the rows for which Matches holds, in their original order. A null condition keeps
		/// every row, because neither of the type tests in Matches passes.
		/// </summary>
		private ItemList<IPropertyBag> FilterRows(ItemList<IPropertyBag> rows, JoinBase condition)
		{
			ItemList<IPropertyBag> val = new ItemList<IPropertyBag>();
			Cursor<IPropertyBag> enumerator = rows.u();
			try
			{
				while (enumerator.MoveNext())
				{
					IPropertyBag current = enumerator.Current;
					if (Matches(current, (TableSource)condition))
					{
						val.Add(current);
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
			return val;
		}

		/// <summary>
		/// AND and OR nodes recurse into both sides, with short-circuiting. A logical node of any
		/// other kind, and any node that is neither logical nor binary, counts as a match.
		/// </summary>
		private bool Matches(IPropertyBag row, TableSource condition)
		{
			if (condition is LogicalExpression)
			{
				if (((LogicalExpression)(object)condition).C() == LogicalKind.And)
				{
					return Matches(row, ((LogicalExpression)(object)condition).r()) && Matches(row, ((LogicalExpression)(object)condition).B());
				}
				if (((LogicalExpression)(object)condition).C() == LogicalKind.Or)
				{
					return Matches(row, ((LogicalExpression)(object)condition).r()) || Matches(row, ((LogicalExpression)(object)condition).B());
				}
			}
			else if (condition is BinaryExpression)
			{
				BinaryExpression val = (BinaryExpression)(object)condition;
				// Comparing one column with another column is rejected with an error.
				if (val.ih() is ColumnExpression2 || val.iZ() is ColumnExpression2)
				{
					throw CacheErrors.W("", "This query expression is not supported.", new object[0]);
				}
				string text;
				try
				{
					// If the right-hand value cannot be evaluated, it is treated as null.
					text = ((val.iZ() != null) ? val.iZ().im().K(null) : null);
				}
				catch (Exception)
				{
					text = null;
				}
				string name = NameUtil.Th(val.dV(), true);
				string text2 = null;
				try
				{
					// A DataAccessException, or a stored value that is not a string, leaves the
					// row value null.
					text2 = row.cg(name) as string;
				}
				catch (DataAccessException)
				{
				}
				// A null right-hand value matches only rows whose value is also null.
				if (text == null)
				{
					return text2 == null;
				}
				return ColumnDefinitionBuilder.W(text, text2);
			}
			return true;
		}
	}
}
