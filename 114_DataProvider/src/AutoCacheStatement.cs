/*
 * Builds the result cursor for a statement and decides whether and how it goes through the cache.
 * Initialize picks a cache level from connection settings, and PrepareCache rejects one of those
 * levels when it cannot be used. CreateResult then chooses, in a fixed order, among an empty
 * cached result, a stored query-cache hit, a one-row placeholder, the live result from
 * CreateBaseResultSet (optionally recorded into a cache table by WrapWithAutoCache), or a
 * rewritten query run against the cache driver after ReplicateTables. ResolveQuery supplies the
 * rewritten statement and column cache used by the empty and placeholder results.
 */
using System;
namespace DataProvider
{
	internal abstract class AutoCacheStatement : StatementBase
	{
		/// <summary>
		/// Zero means no level chosen yet; Initialize only picks one while it is still zero. Level
		/// 1 skips the query-cache lookup, 2 runs the query on cache-database copies, and 3 records
		/// live results.
		/// </summary>
		protected internal int CacheLevel = 0;
		protected internal abstract IRecordCursor CreateBaseResultSet();
		public override void Initialize(MongoConnection connection, CommandText statement, int mode)
		{
			// An explicit level set through SetCacheLevel before Initialize is kept. Example:
			// autocache on, no cache clause, a SELECT and CacheQueryResult off gives 3, then 2; a
			// non-SELECT statement stays at 3.
			if (this.CacheLevel == 0)
			{
				if (connection.GetBoolSetting("autocache", false) && statement.GetCacheClause() == null)
				{
					this.CacheLevel = 3;
					if (statement.GetSelect() != null && !connection.GetBoolSetting("CacheQueryResult", false))
					{
						this.CacheLevel = 2;
					}
				}
			}
			base.Initialize(connection, statement, mode);
		}
		public void SetCacheLevel(int level)
		{
			this.CacheLevel = level;
		}
		protected internal override void PreExecute()
		{
			if (this.Session == null)
			{
				throw ExceptionFactory.CreateException(240);
			}
			if (!this.Session.IsConnected())
			{
				throw ExceptionFactory.CreateException(201);
			}
		}
		protected internal override void PrepareCache()
		{
			// Level 2 is refused unless ConfigKey.TimeCheckColumns lists at least one column, and
			// the message is logged before the exception is thrown.
			if (this.CacheLevel == 2 && ProviderBootstrap.Settings.GetValues(ConfigKey.TimeCheckColumns, new string[0]).Length == 0)
			{
				this.Session.Log(CacheErrors.Format("Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.", new object[0]), 1);
				throw new DataAccessException("SelectStatement", "Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.");
			}
			base.PrepareCache();
		}
		protected internal override IRecordCursor CreateResult()
		{
			// The flag is false only for a schema-only offset when BypassCacheOnOffset is not set.
			// In that case an empty cached result carrying only the resolved statement is returned
			// without running anything.
			bool flag = !HandleFactory.IsSchemaOnly(this.Offset) || ProviderBootstrap.Settings.GetFlag(ConfigKey.BypassCacheOnOffset, false);
			CommandText statement;
			IRecordCursor result;
			if (!flag)
			{
				statement = this.CreateCacheProvider();
				result = new CachedResultSet(new ItemList<IPropertyBag>(), statement.GetStatement(), this.Session, this);
				return result;
			}
			// An already open statement also gets an empty result instead of running the query
			// again.
			if (this.IsOpen)
			{
				statement = this.CreateCacheProvider();
				result = new CachedResultSet(new ItemList<IPropertyBag>(), statement.GetStatement(), this.Session, this);
				return result;
			}
			// A failed cache load is only logged, and control falls through to the live paths
			// below, so a cache error never fails the query.
			if (this.CacheLevel != 1 && this.CreateBinder())
			{
				try
				{
					result = this.LoadFromCache();
					return result;
				}
				catch (Exception ex)
				{
					this.Session.Log(MessageFormatter.Format("Cache failed: {0}", new object[]
					{
						NameUtil.GetMessage(ex)
					}), 1);
				}
			}
			// The flag is false only when empty table names are not allowed and the select names a
			// table equal to "". That case returns a single row holding column X set to "X",
			// wrapped in a placeholder cursor and resolved with the "Disable" schema mode.
			flag = (ProviderBootstrap.Settings.GetFlag(ConfigKey.AllowEmptyTableName, false) || this.Request.GetSelect() == null || !this.Request.GetSelect().GetTableName().Equals(""));
			if (!flag)
			{
				ItemList<IPropertyBag> rows = new ItemList<IPropertyBag>();
				IPropertyBag row = RowFactory.Create();
				row.Set("X", "X");
				rows.Add(row);
				statement = this.ResolveQuery("Disable");
				result = new PlaceholderCursor(new CachedResultSet(rows, statement.GetStatement(), this.Session, this), statement.GetStatement(), this.Session);
				return result;
			}
			if (this.CacheLevel == 3)
			{
				IRecordCursor cursor = this.CreateBaseResultSet();
				// System queries, as decided by IdentifierParser, are returned unwrapped so they
				// are never written to the cache.
				if (!(this.Request.GetStatement() is SelectStatement && IdentifierParser.IsSystemQuery((SelectStatement)this.Request.GetSelect())))
				{
					cursor = this.WrapWithAutoCache(this.Session.GetCacheDatabase().cacheDatabase, cursor);
				}
				result = cursor;
				return result;
			}
			// Any other level, including 1, runs the plain driver query.
			if (this.CacheLevel != 2)
			{
				result = this.CreateBaseResultSet();
				return result;
			}
			// Level 2 refreshes cache copies of every table the statement touches, then runs a
			// rewritten clone of the request, so the original request stays unchanged.
			Collection<TableRef> tables = RelationChecker.GetTables(this.Request.GetStatement());
			this.ReplicateTables(tables);
			CachedCommand command = new CachedCommand();
			CommandText query = (CommandText)this.Request.Clone();
			CacheOptions options = CacheOptions.Parse(this.Session.ToConnectionString(false));
			int tableCount = tables.Size();
			TypedHashtable<string, string> aliases = new TypedHashtable<string, string>();
			ColumnAliasMap aliasMap = new ColumnAliasMap();
			for (int i = 0; i < tableCount; i++)
			{
				TableRef table = tables.ItemAt(i);
				ScriptText tableColumns = BulkInserter.GetColumns(this.Session, table.GetCatalog(), table.GetSchema(), table.GetName());
				int columnCount = tableColumns.Size();
				for (int j = 0; j < columnCount; j++)
				{
					ColumnInfo column = tableColumns.ItemAt(j);
					// Each table column gets an alias that respects the connection string's
					// maximum column length and case sensitivity; the shared aliases table lets
					// ResolveColumnName take names already assigned into account. Each alias is
					// stored under the escaped "table[column]" key.
					string alias = ColumnNameNormalizer.ResolveColumnName(aliases, table, column.GetName(), options.MaxColumnLength, !options.CaseSensitive);
					string key = NameUtil.Escape(table.GetFullName() + "[" + column.GetName() + "]");
					aliases.Replace(key, alias);
					aliasMap.AddColumn(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetName());
					aliasMap.SetAlias(table.GetCatalog(), table.GetSchema(), table.GetName(), column.GetName(), alias);
				}
			}
			// The aliases are written into the cloned query before it is compiled at level 1 and
			// executed on a cache driver session.
			aliasMap.Apply(query);
			QueryCompiler compiler = new QueryCompiler();
			compiler.SetLevel(1);
			compiler.Apply(query);
			command.Initialize(this.Session, query, 1);
			command.SetOverrideSession(this.Session.CreateCacheDriver(false));
			result = command.Execute(this.Arguments);
			return result;
		}
		public override void ApplyOptions(CommandText statement)
		{
			base.ApplyOptions(statement);
		}
		private void ReplicateTables(Collection<TableRef> tables)
		{
			ReplicateClause clause = new ReplicateClause((DialectOptions)null);
			clause.SetTables(tables);
			ReplicateCommand command = new ReplicateCommand();
			command.Initialize(this.Session, new CommandText(clause), 1);
			// Replicated data may be up to CacheTolerance old, 600 unless the session setting says
			// otherwise.
			command.cacheTolerance = this.Session.GetIntSetting("CacheTolerance", 600);
			// Only when neither the cache provider nor the cache driver is configured are both
			// taken from the session's cache database.
			if (NameUtil.IsEmpty(command.settings.CacheProvider) && NameUtil.IsEmpty(command.settings.CacheDriver))
			{
				command.settings.CacheDriver = this.Session.GetCacheDatabase().GetCacheProvider();
				command.settings.CacheProvider = this.Session.GetCacheDatabase().GetCacheProvider();
			}
			command.Execute(new QueryParameters());
		}
		protected internal IRecordCursor WrapWithAutoCache(CacheSession session, IRecordCursor cursor)
		{
			// Without a cache session, a select, or a non-empty table name, the cursor comes back
			// unchanged.
			if (session != null && this.Request.GetSelect() != null && !NameUtil.IsEmpty(this.Request.GetSelect().GetTableName()))
			{
				string tableName = ResultMapper2.GetCacheTableName(this.Request.GetSelect().GetTableName());
				SelectStatement select = new SelectStatement((DialectOptions)null);
				CommandText rewritten = SqlQueryRewriter.RewriteStatement(this.Request, this);
				select.SetColumns((Collection<ColumnDefinition>)rewritten.GetSelect().GetColumns().Clone());
				select.SetTable(new TableRef(tableName));
				CommandText cacheQuery = new CommandText((string)null, select, SqlTypeCode.Select);
				ColumnInfo[] columns = cursor.GetColumns();
				// Column definitions are matched to the cursor's columns by position, so the
				// rewritten select must list at least as many columns as the cursor reports.
				for (int i = 0; i < columns.Length; i++)
				{
					ColumnDefinition definition = cacheQuery.GetSelect().GetColumns().ItemAt(i);
					ColumnRef reference = new ColumnRef(columns[i]);
					definition.SetReference(reference);
				}
				bool replaceExisting = session.GetOptions().ReplaceExisting;
				bool mergeRows = session.GetOptions().MergeRows;
				bool useTransaction = session.GetOptions().UseTransaction;
				if (replaceExisting)
				{
					// ReplaceExisting drops the cache table before the new cache is started.
					session.DropTable(new TableRef(tableName));
				}
				session.BeginCache(new TableRef(tableName), cacheQuery.GetStatement(), columns, useTransaction, mergeRows);
				try
				{
					// The returned cursor hands loaded rows to Persist and reports completion to
					// EndCache, which closes the cache begun just above.
					return new AutoCacheCursor(cursor, delegate(IRecordCursor loaded)
					{
						session.Persist(loaded);
					}, delegate(bool completed)
					{
						session.EndCache(completed);
					});
				}
				catch (Exception)
				{
					// If the wrapper cannot be built, the started cache is ended as incomplete and
					// the raw cursor is returned below.
					session.EndCache(false);
				}
			}
			return cursor;
		}
		protected internal IRecordCursor LoadFromCache()
		{
			DatabaseCache cache = this.Session.GetCacheDatabase();
			CacheStore store = cache.queryCache;
			IRecordCursor result = store.LoadResult(this);
			return result;
		}
		protected internal CommandText CreateCacheProvider()
		{
			CommandText result = this.ResolveQuery(null);
			return result;
		}
		protected internal CommandText ResolveQuery(string mode)
		{
			// GetColumnMap runs first so ColumnMap is filled before SchemaBuilder and
			// SchemaUpdater read it.
			this.GetColumnMap();
			CommandText statement = this.Request;
			Collection<ColumnDefinition> columns = this.Request.GetStatement().GetColumns();
			bool flag = this.Request.GetSelect() == null || !this.Request.GetSelect().HasAliases();
			if (!flag)
			{
				statement = SqlQueryRewriter.RewriteStatement(this.Request, this);
			}
			// A column cache is attached only when the first column has no resolved reference;
			// with no columns at all nothing is attached.
			flag = (columns.Size() <= 0 || columns.ItemAt(0).GetReference() != null);
			if (!flag)
			{
				TableRef table = this.CacheKey;
				// A missing cache key falls back to a table named "", which still passes the name
				// check below.
				if (table == null)
				{
					table = new TableRef("");
				}
				if (table != null && table.GetName() != null)
				{
					SchemaBuilder builder = new SchemaBuilder(this.Session);
					builder.SetMode(mode);
					builder.Build(this.Request, this.ColumnMap);
					SchemaUpdater updater = new SchemaUpdater(this.Session, builder, table.GetCatalog(), table.GetSchema(), table.GetName(), this.ColumnMap);
					statement.GetStatement().SetColumnCache(updater);
				}
			}
			return statement;
		}
		protected internal bool CreateBinder()
		{
			bool offline = this.Session.GetBoolSetting("offline", false);
			DatabaseCache cache = this.Session.GetCacheDatabase();
			// The query cache is skipped when offline, for schema-only requests, for statements with no
			// select part, and for GROUP BY queries.
			bool result = cache.queryCache != null && !offline && !HandleFactory.IsSchemaOnly(this.Offset)
				&& this.Request.GetSelect() != null && this.Request.GetSelect().GetGroupBy().Size() <= 0;
			return result;
		}
	}
}
