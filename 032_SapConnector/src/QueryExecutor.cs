/*
 * Runs one query for a connection and returns a RecordBase. Execute sends sync blocks, special
 * queries and handled queries to their own paths. Everything else goes to ExecuteStatement, which
 * records the query as currentQuery, installs per-query handlers on the context and calls
 * ExecuteCurrent. ExecuteCurrent is an ordered dispatcher: metadata, cached-statement and
 * cache-all queries, cache resets, system tables, offline or alternate databases, cache and temp
 * tables, CACHE commands, and finally the source through the strategy, optionally wrapped by the
 * result cache, auto-cache and auto-index. The instance fields carry state between these methods,
 * and the static transaction map is shared by every instance. context, strategy and the parameters
 * must be set before Execute is called.
 */
using System;
using System.Data;
using System.Reflection;

namespace SapConnector
{
    internal class QueryExecutor
    {
		/// <summary>
		/// Shared parameter set for every statement this executor runs. SetParameters replaces it,
		/// ExecuteSyncBlocks clears and refills it for each statement, and ExecuteOnDatabase's
		/// ParameterizeValues appends generated parameters to it, because ExecuteCurrent passes
		/// this same set along as queryParameters.
		/// </summary>
		private ColumnSet<CacheParameter> parameters = new ColumnSet<CacheParameter>();

		/// <summary>
		/// Assigned by ExecuteStatement after validation and read by most execution helpers.
		/// ExecuteLocally replaces it with a reparsed copy, and that copy stays after the call.
		/// </summary>
		public CacheQuery currentQuery;

		public CacheStrategy strategy;

		public CacheConnection context;

		/// <summary>
		/// Passed to ExecuteCurrent as behavior. Bit 2 set skips the result cache, and a value of
		/// exactly 2 makes ExecuteLocally skip reading rows. ValueConverter.c turns it into a
		/// CommandBehavior for readers.
		/// </summary>
		public int behaviorFlags;
		/// <summary>
		/// Only the value 1 takes the full dispatch in ExecuteCurrent. Any other value goes
		/// straight to the alternate cache or the source, and it also keeps ExecuteStatement from
		/// replacing the result with a row count.
		/// </summary>
		public int executionMode = 1;
		/// <summary>
		/// One-element array used as an out slot for the affected-row count. ExecuteStatement sets
		/// it to -1 before each statement, so -1 means the called path reported no count.
		/// </summary>
		public int[] rowCountResult = new int[] { -1 };

        /// <summary>
        /// Set again for each statement from whether context.bgl is non-null, and read by
        /// ExecuteCurrent to send offline-style execution to that database.
        /// </summary>
        private bool useAlternateCache = false;

        /// <summary>
        /// Each parameter whose Y starts with "date" and whose L is a DateTime has L replaced by a
        /// string. UTC values are first converted to local time, so a UTC value is stored as its
        /// local-time text in the current culture's default format. Other parameters are left as
        /// they are. A null set skips the loop and is stored as null.
        /// </summary>
        public void SetParameters(ColumnSet<CacheParameter> parameters)
		{
			if (parameters != null)
			{
				foreach (CacheParameter parameter in parameters)
				{
					if (parameter.Y.StartsWith("date") && parameter.L is DateTime)
					{
						try
						{
							DateTime value = (DateTime)parameter.L;
							string text = "";
							if (value.Kind == DateTimeKind.Utc)
							{
								text = value.ToLocalTime().ToString();
							}
							else
							{
								text = value.ToString();
							}
							parameter.L = text;
						}
						catch (Exception)
						{
							// Any exception while formatting is replaced by an RfcException naming
							// the parameter by n, and the rest of the loop is abandoned.
							throw new RfcException("Error", "Failed parsing date value for parameter " + parameter.n);
						}
					}
				}
			}
			this.parameters = parameters;
		}

		public ColumnSet<CacheParameter> GetParameters()
		{
			ColumnSet<CacheParameter> result = this.parameters;
			return result;
		}

		public RecordBase Execute(CacheQuery query)
		{
			// Unless the context is offline or in passthrough mode, a non-null value from
			// query.H() is thrown, except when query.v() equals CacheQuery.Nx.Cw.
			if (!(this.context.IsOffline() || this.context.IsQueryPassthrough()) && query.H() != null && query.v() != CacheQuery.Nx.Cw)
			{
				throw query.H();
			}
			RecordBase result;
			// The branches are checked in order and the first non-null accessor wins. PC goes to
			// sync blocks, s gives an empty result, PE goes to a zG handler, and anything else
			// becomes a normal statement.
			if (query.PC() != null)
			{
				result = this.ExecuteSyncBlocks(query.PC());
			}
			else if (query.s() != null)
			{
				result = new EmptyResult();
			}
			else if (query.PE() != null)
			{
				zG handler = new zG(this.context, query);
				result = handler.q();
			}
			else
			{
				result = this.ExecuteStatement(query);
			}
			return result;
		}

		private RecordBase ExecuteStatement(CacheQuery query)
		{
			// Logs the query text at level 2. When parameters exist, they follow as name = value
			// pairs, using the index where a name is null. Example: a named id of 5 and an unnamed
			// null give "Parameters: [id = 5, 1 = null]."
			this.context.CountRows("Executing query: [" + query.q() + "].", 2);
			if (this.parameters != null && this.parameters.l() > 0 && this.context.GetVerbosity() >= 2)
			{
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < this.parameters.l(); i++)
				{
					CacheParameter parameter = this.parameters.j(i);
					if (i != 0)
					{
						builder.VJ(", ");
					}
					builder.VJ((parameter.n == null) ? i.ToString() : parameter.n);
					builder.VJ(" = ");
					builder.VJ((parameter.L == null) ? "null" : parameter.L);
				}
				this.context.CountRows("Parameters: [" + builder.ToString() + "].", 2);
			}
			// Taken from the query as passed in, before ValidateQuery may hand back a different
			// object, so the cache-statement log at the end reflects the caller's query.
			bool isCacheStatement = query.Z() != null && (query.Z().Q is SelectQuery || query.Z().Q is ExpressionSource);
			query = this.context.ValidateQuery(query);
			RecordBase result = null;
			try
			{
				// The order matters. Updatability is checked first, then currentQuery, the
				// strategy, the counter and the context's handler, tracker and extension are all
				// set for this query before anything runs, because ExecuteCurrent and the cache
				// helpers read them from the context.
				this.CheckUpdatable(query);
				this.useAlternateCache = (this.context.bgl != null);
				this.currentQuery = query;
				this.strategy.g(this.currentQuery);
				this.rowCountResult[0] = -1;
				this.context.commandHandler = new RequestHandler(this.behaviorFlags, this.currentQuery, this.parameters, this.context);
				this.context.commandExtension = new ChangeTracker(this.currentQuery, this.parameters);
				this.context.extension = new ExtensionHandler(this.currentQuery, this.parameters);
				// GetSysConnectRows runs only when strategy.w() or strategy.l() is true and the
				// target name doesn't contain "#TEMP" past its first character. Example:
				// "Orders#Temp" has the match at index 6, so it is skipped. A query with no bmg
				// target always qualifies.
				if ((query.bmg == null || query.bmg.T.ToUpper().IndexOf("#TEMP") <= 0) && (this.strategy.w() || this.strategy.l()))
				{
					this.context.GetSysConnectRows(this.currentQuery);
				}
				result = this.ExecuteCurrent(this.behaviorFlags, this.rowCountResult);
				// A query that returns no rows, in mode 1, with Py() null, online and with no
				// alternate database, has its result replaced by an EmptyResult carrying
				// rowCountResult[0]. mC() is called on the original result first.
				if (!(this.ReturnsRows(this.currentQuery, this.context) || this.executionMode != 1 || this.currentQuery.Py() != null || this.context.IsOffline() || this.context.bgl != null))
				{
					result.mC();
					result = new EmptyResult(this.rowCountResult[0]);
				}
				this.context.SetConnectionListener(result);
			}
			catch (Exception ex)
			{
				// Failures are logged at level 0 and rethrown, so the success-only logging below
				// is skipped.
				this.context.CountRows("Error: " + CommonHelpers.GetExceptionMessage(ex), 0);
				throw ex;
			}
			// After success, a non-cache statement while offline goes to TracePage. A CACHE
			// statement instead logs the count left in rowCountResult at level 1.
			if (!isCacheStatement)
			{
				if (this.IsOffline())
				{
					this.context.TracePage(this.behaviorFlags, result.mK());
				}
			}
			else
			{
				this.context.CountRows("Cache: " + this.rowCountResult[0] + " rows inserted or updated.", 1);
			}
			RecordBase output = result;
			return output;
		}

		/// <summary>
		/// Runs each sync block read from sync.w(). A block with more than one statement (Y() &gt;
		/// 1) is bulk: it needs IsBulkModeSupport and block.H() true, and it finishes with the
		/// merge statement from block.H(0).o(). Only bulk inserts and merges add to the affected
		/// count. A failing block is recorded and the loop goes on. All messages are thrown
		/// together at the end, for example "Sync[1]: ..." and "Sync[3]: ..." on separate lines.
		/// </summary>
		private RecordBase ExecuteSyncBlocks(Rs sync)
		{
			SyncBlockReader reader = new SyncBlockReader(sync.w());
			TextBuilder errors = new TextBuilder();
			int blockNumber = 1;
			SyncBlock[] blocks = reader.u();
			int affected = 0;
			// Several blocks are allowed only when the context's AllowMultipleSyncs is true, and
			// this check happens before any block runs.
			if (blocks.Length > 1 && !this.context.AllowMultipleSyncs())
			{
				throw Localizer.l("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
			}
			SyncBlock[] array = blocks;
			for (int j = 0; j < array.Length; j++)
			{
				SyncBlock block = array[j];
				string tempTable = "";
				try
				{
					if (block.Y() > 1 && !OperationRegistry.SettingsReader.f("IsBulkModeSupport"))
					{
						throw Localizer.l("ExecutionException", "Bulk operations are not supported.", new object[0]);
					}
					if (block.Y() > 1 && !block.H())
					{
						throw Localizer.l("ExecutionException", "Mixing bulk operation types is not supported.", new object[0]);
					}
					bool isBulk = block.Y() > 1;
					for (int k = 0; k < block.Y(); k++)
					{
						CacheQuery statement = CacheQuery.q(block.H(k).I(isBulk));
						if (isBulk)
						{
							// The temp table name is recorded so that finally can drop it even if
							// a later statement in the block fails.
							tempTable = block.H(k).Q + "#Temp";
						}
						TableMap<string, string> values = block.H(k).bli;
						KeyEnumerator keys = values.H();
						// The shared parameter set is emptied and refilled from this statement's
						// bli map. This discards whatever SetParameters stored, and
						// ExecuteStatement then logs and binds only these values.
						this.parameters.Clear();
						while (keys.Cr())
						{
							string key = (string)keys.CS();
							this.parameters.Add(new CacheParameter(key, values.a(key)));
						}
						RecordBase statementResult = this.ExecuteStatement(statement);
						if (isBulk && statementResult.mQ() > 0)
						{
							affected += statementResult.mQ();
						}
					}
					if (block.Y() > 1)
					{
						string mergeSql = block.H(0).o();
						RecordBase mergeResult = this.ExecuteStatement(CacheQuery.q(mergeSql));
						if (mergeResult.mQ() > 0)
						{
							affected += mergeResult.mQ();
						}
					}
				}
				catch (Exception ex)
				{
					if (errors.f() > 0)
					{
						errors.VJ(Environment.NewLine);
					}
					errors.VJ(string.Concat(new object[]
					{
						"Sync[",
						blockNumber,
						"]: ",
						CommonHelpers.GetExceptionMessage(ex)
					}));
				}
				finally
				{
					// A failing DROP is swallowed, so it can't hide the block's own error or stop
					// later blocks.
					try
					{
						if (!CommonHelpers.IsNullOrEmpty(tempTable))
						{
							this.ExecuteStatement(CacheQuery.q("DROP TABLE " + tempTable));
						}
					}
					catch (Exception)
					{
					}
				}
				blockNumber++;
			}
			if (errors.f() > 0)
			{
				throw Localizer.l("ExecutionException", "Updategrams error: {0}", new object[]
				{
					errors.ToString()
				});
			}
			RecordBase result = new EmptyResult(affected);
			return result;
		}

		/// <summary>
		/// Queries with joins (u().blp non-empty) are refused with error 402 unless IsJoinSupport
		/// is set. When N, d, R or x is present, the target's "&lt;table&gt;.rsd" is looked up in
		/// the schema location or the schema provider. If its info:methods is exactly "get" in any
		/// case, the update is refused. A lookup failure leaves methods empty and lets the
		/// statement through. Example: "get,post" does not match, so it is allowed.
		/// </summary>
		private void CheckUpdatable(CacheQuery query)
		{
			if (query.u() != null && query.u().blp.l() > 0 && !OperationRegistry.SettingsReader.f("IsJoinSupport"))
			{
				throw ErrorFactory.o(402);
			}
			if (query.N() != null || query.d() != null || query.R() != null || query.x() != null)
			{
				string methods = "";
				try
				{
					string tableName = query.bmg.T;
					string fileName = tableName + ".rsd";
					string file = CommonHelpers.CombinePath(this.context.GetSchemaOrLocation(), fileName);
					if (CommonHelpers.FileExists(file) || this.context.GetSchemaProvider().p(fileName))
					{
						ColumnInfo2 tableInfo = this.context.GetTableInfo(fileName, true).j(0);
						methods = tableInfo.Vi("info:methods");
					}
				}
				catch (Exception)
				{
				}
				if (methods != null && methods.Length > 0 && "get".Equals(methods.ToLower()))
				{
					throw Localizer.l("ExecutionException", "Views cannot be updated.", new object[0]);
				}
			}
		}

		/// <summary>
		/// When command.k is set, the static tableCachePool shared by every connection is cleared
		/// and this context gets a new TableCache. Otherwise a positive y is passed to LA.j, and
		/// zero or a negative y does nothing.
		/// </summary>
		private void ResetCache(Xt command)
		{
			if (command.k)
			{
				CacheConnection.tableCachePool.Clear();
				this.context.schemaCache = new TableCache();
				return;
			}
			if (command.y > 0)
			{
				LA.j(command.y);
			}
		}

		/// <summary>
		/// counts[0] starts at 0 for every path. In mode 1 with Py() null, the checks run in a
		/// fixed order and the first match returns. Moving a branch changes which handler a query
		/// that fits several of them reaches.
		/// </summary>
		private RecordBase ExecuteCurrent(int behavior, int[] counts)
		{
			counts[0] = 0;
			ColumnSet<CacheParameter> queryParameters = this.parameters;
			if (this.executionMode == 1 && this.currentQuery.Py() == null)
			{
				if (this.currentQuery.Pq() != null)
				{
					return this.ExecuteMetadataQuery();
				}
				if (this.currentQuery.Pv() != null)
				{
					return this.ExecuteCachedStatement(behavior, queryParameters, counts);
				}
				if (this.currentQuery.Pb() != null)
				{
					if (this.IsOffline())
					{
						return new EmptyResult();
					}
					return this.CacheAllFromStatement();
				}
				else
				{
					if (this.currentQuery.PA() != null)
					{
						this.ResetCache(this.currentQuery.PA());
						counts[0] = 0;
						return new EmptyResult();
					}
					if (QueryExecutor.IsSystemTable(this.context, this.currentQuery))
					{
						return this.ExecuteSystemQuery();
					}
					// Offline or alternate-cache execution chooses PrimaryDatabase, or bgl when
					// the alternate flag is set. With query normalization on, the text is reparsed
					// and rendered for that database. If parsing or rendering fails, the raw text
					// is kept and normalized stays null.
					if (this.IsOffline() || this.useAlternateCache)
					{
						DatabaseCache database = this.context.PrimaryDatabase;
						if (this.useAlternateCache)
						{
							database = this.context.bgl;
						}
						database.Connect();
						string text = this.currentQuery.q();
						CacheQuery normalized = null;
						if (this.context.IsNormalizeQuery())
						{
							try
							{
								normalized = CacheQuery.d(text, true);
								text = database.RenderStatement(normalized);
							}
							catch (Exception)
							{
							}
						}
						// The reader-or-non-query choice is made from the original query text, not
						// the rendered text. Readers always add KeyInfo to the caller's behavior.
						if (CacheQuery.H(this.currentQuery.q()))
						{
							CommandBehavior commandBehavior = ValueConverter.c(behavior) | CommandBehavior.KeyInfo;
							IDataReader reader = database.ExecuteReader(text, commandBehavior, queryParameters);
							// The extra wrapper from bgl.J is added only when normalization
							// succeeded, because it needs the parsed query.
							if (this.useAlternateCache && normalized != null)
							{
								return new vb(database, reader, this.context.bgl.J(normalized, reader, queryParameters));
							}
							return new vb(database, reader);
						}
						else
						{
							counts[0] = database.ExecuteNonQuery(text, queryParameters);
							return new EmptyResult(counts[0]);
						}
					}
					else if (this.IsCacheTable(this.currentQuery))
					{
						return this.ExecuteOnCache(this.currentQuery, behavior, queryParameters, counts);
					}
					else if (this.IsTempTable(this.currentQuery))
					{
						return this.ExecuteOnTempStore(this.currentQuery, behavior, queryParameters, counts);
					}
					else
					{
						if (this.currentQuery.Z() != null)
						{
							return this.ExecuteCacheCommand(this.currentQuery, queryParameters, counts);
						}
						RecordBase result = null;
						bool cacheAttempted = false;
						QueryResultCache resultCache = this.context.queryResultCache;
						// The result cache is tried only when it exists, the context is online,
						// behavior bit 2 is clear, the query has a u() select and that select has
						// no joins. A cache exception is logged and treated as a miss.
						if (!(resultCache == null || this.context.IsOffline() || (behavior & 2) != 0 || this.currentQuery.u() == null || this.currentQuery.u().blp.l() > 0))
						{
							try
							{
								result = resultCache.g(this);
							}
							catch (Exception ex)
							{
								this.context.CountRows("Cache failed: " + CommonHelpers.GetExceptionMessage(ex), 0);
								result = null;
							}
							cacheAttempted = true;
						}
						if (result == null)
						{
							RequestHandler handler = this.context.commandHandler;
							// After a cache attempt that returned nothing, the context's handler
							// gets c() before the source is queried.
							if (cacheAttempted && handler != null)
							{
								handler.c();
							}
							result = this.ExecuteOnSource(behavior, queryParameters, counts);
						}
						if (this.IsAutoCache())
						{
							result = this.ApplyAutoCache(this.context.PrimaryDatabase, result);
						}
						// AutoIndex applies only when the property is present and equals "true" in
						// any case. It wraps the result after auto-cache has wrapped it.
						if (!(this.context.GetProperty("AutoIndex") == null) && this.context.GetProperty("AutoIndex").ToLower().Equals("true"))
						{
							result = this.ApplyAutoIndex(result);
						}
						return result;
					}
				}
			}
			else
			{
				// Outside mode 1, or when Py() is set, the alternate database answers every query
				// as a reader. Offline with no alternate database is error 450, and otherwise the
				// source answers.
				bool hasAlternateCache = !(this.context.bgl == null);
				if (hasAlternateCache)
				{
					CommandBehavior commandBehavior = ValueConverter.c(behavior) | CommandBehavior.KeyInfo;
					IDataReader reader = this.context.bgl.CacheQueryResults(this.currentQuery.q(), commandBehavior, queryParameters);
					return new vb(this.context.bgl, reader);
				}
				if (this.IsOffline())
				{
					throw ErrorFactory.o(450);
				}
				return this.ExecuteOnSource(behavior, queryParameters, counts);
			}
		}

		private RecordBase ExecuteOnSource(int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			// The strategy runs the query directly unless RequiresLocalProcessing asks for the
			// local copy-and-query path.
			if (!this.RequiresLocalProcessing())
			{
				return this.strategy.q(behavior, queryParameters, counts);
			}
			return this.ExecuteLocally(behavior, queryParameters, counts);
		}

		/// <summary>
		/// Copies the queried tables into a local database at the preload location, or ":memory:"
		/// when none is set. The query is then run against those copies, and the rows and schemas
		/// are wrapped in a SchemaTableReader. The database is closed in finally on every path.
		/// </summary>
		private RecordBase ExecuteLocally(int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			DatabaseCache database = null;
			SelectQuery select = this.currentQuery.u();
			TableMap<string, ColumnSet<ColumnInfo2>> schemas = new TableMap<string, ColumnSet<ColumnInfo2>>();
			RecordBase result;
			try
			{
				string location = this.context.GetPreloadLocation();
				if (location == null || location.Length <= 0)
				{
					location = ":memory:";
				}
				database = new DatabaseCache("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
				database.Notifier = this.context;
				database.Connect();
				this.LoadTablesIntoCache(database, select, schemas);
				string sql = null;
				try
				{
					// LoadTablesIntoCache has already renamed the tables in the parsed select, so
					// reparsing PH() and rendering it produces SQL that names the local copies. If
					// that fails, the PH() text is used as it stands.
					this.currentQuery = CacheQuery.q(this.currentQuery.PH());
					sql = SqlDialect.C.f(this.currentQuery, true);
				}
				catch (Exception)
				{
					sql = this.currentQuery.PH();
				}
				ColumnSet<ColumnInfo2> rows = new ColumnSet<ColumnInfo2>();
				// A behavior of exactly 2 skips reading, so the reader receives an empty row set
				// but keeps the schemas.
				if (behavior != 2)
				{
					IDataReader reader = database.ExecuteReader(sql, ValueConverter.c(behavior), queryParameters);
					rows = ColumnFactory.j(reader, this.context);
				}
				result = new SchemaTableReader(rows, schemas, (TableSource)this.currentQuery.u(), this.context, true);
			}
			finally
			{
				if (database != null)
				{
					database.CloseConnection();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false when enhanced SQL is unsupported or there is no u() select. When
		/// CanProcessQuery is true (the default), or the select has no bln, no blo and no joins, it
		/// returns true only if G is non-empty or some aggregate column is missing from
		/// aggregateNames. In every other case it returns true. Example: with aggregateNames
		/// {"COUNT"}, COUNT(*) gives false and SUM(x) gives true.
		/// </summary>
		private bool RequiresLocalProcessing()
		{
			bool result = false;
			if (!this.context.SupportsEnhancedSql())
			{
				return false;
			}
			if (this.currentQuery.u() == null)
			{
				return false;
			}
			bool canProcess = OperationRegistry.SettingsReader.N("CanProcessQuery", true);
			SelectQuery select = this.currentQuery.u();
			if (canProcess || (select.bln == null && select.blo.l() <= 0 && select.blp.l() <= 0))
			{
				string[] aggregates = OperationRegistry.aggregateNames;
				// A null registry list counts as empty, so every recognised aggregate then forces
				// local processing.
				if (aggregates == null)
				{
					aggregates = new string[0];
				}
				result = (this.currentQuery.u().G.l() > 0);
				if (!result)
				{
					IColumnEnumerator<ColumnRule> columns = this.currentQuery.u().bll.p();
					try
					{
						while (columns.MoveNext())
						{
							ColumnRule column = columns.Current;
							if (this.IsAggregate(column) && !this.IsListedAggregate(column, aggregates))
							{
								result = true;
								break;
							}
						}
					}
					finally
					{
						if (columns != null)
						{
							((IDisposable)columns).Dispose();
						}
					}
				}
				return result;
			}
			return true;
		}

		/// <summary>
		/// Matches column.q against the names without regard to case. An empty array always gives
		/// false.
		/// </summary>
		private bool IsListedAggregate(ColumnRule column, string[] aggregates)
		{
			string[] array = aggregates;
			for (int i = 0; i < array.Length; i++)
			{
				string name = array[i];
				if (column.q.ToUpper().Equals(name.ToUpper()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only ColumnReference columns count, and only for the six names listed, compared without
		/// regard to case.
		/// </summary>
		private bool IsAggregate(ColumnRule column)
		{
			if (column is ColumnReference)
			{
				string text = ((ColumnReference)column).q.ToUpper();
				return text.Equals("SUM") || text.Equals("AVG") || text.Equals("MIN") || text.Equals("MAX") || text.Equals("COUNT") || text.Equals("TOTAL");
			}
			return false;
		}

		/// <summary>
		/// Builds "CACHE [copy] WITH TRUNCATE SELECT * FROM [table]" for the main table and each
		/// joined table, and runs each through CacheQueryResults without tracking. Each table's
		/// schema is stored under the copy name in lowercase. table.T and each join's N are then
		/// replaced with the copy name. Any failure is rethrown as "Unable to load the requested
		/// data".
		/// </summary>
		private void LoadTablesIntoCache(DatabaseCache database, TableSource table, TableMap<string, ColumnSet<ColumnInfo2>> schemas)
		{
			TextBuilder builder = new TextBuilder();
			CacheConnection connection = this.context;
			try
			{
				ColumnSet<CacheParameter> noParameters = new ColumnSet<CacheParameter>();
				string cacheTable = this.GetTableName(table.T);
				schemas.w(cacheTable.ToLower(), connection.GetSchemaRowsForName(table.T));
				builder.VJ("CACHE [").VJ(cacheTable).VJ("] WITH TRUNCATE SELECT * FROM [").VJ(table.T).VJ("] ");
				// The bln filter is copied into the CACHE statement only when there are no joins.
				// Only then does the main table copy use this.parameters. Joined tables always use
				// an empty set.
				if (table.blp.l() <= 0 && table.bln != null)
				{
					builder.VJ(" WHERE ");
					table.bln.TX(builder, SqlDialect.C.H());
				}
				this.CacheQueryResults(database, CacheQuery.q(builder.ToString()), this.parameters, new int[1], false);
				table.T = cacheTable;
				if (table.blp.l() > 0)
				{
					IColumnEnumerator<JoinItem> joins = table.blp.p();
					try
					{
						while (joins.MoveNext())
						{
							JoinItem join = joins.Current;
							cacheTable = this.GetTableName(join.N);
							schemas.w(cacheTable.ToLower(), connection.GetSchemaRowsForName(join.N));
							builder.d(0);
							builder.VJ("CACHE [").VJ(cacheTable).VJ("] WITH TRUNCATE SELECT * FROM [").VJ(join.N).VJ("]");
							this.CacheQueryResults(database, CacheQuery.q(builder.ToString()), noParameters, new int[1], false);
							join.N = cacheTable;
						}
					}
					finally
					{
						if (joins != null)
						{
							((IDisposable)joins).Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw Localizer.l("ExecutionException", "Unable to load the requested data. Detail: {0}", new object[]
				{
					CommonHelpers.GetExceptionMessage(ex)
				});
			}
		}

		/// <summary>
		/// Wraps the result only when IndexLocation is set, the query has a select, and it caches
		/// all columns or cachepartial is true. vu receives two delegates: one gets each row for
		/// indexCache.d, and one gets the final success flag for indexCache.H. If wrapping throws,
		/// H(false) is called and the unwrapped result is returned.
		/// </summary>
		private RecordBase ApplyAutoIndex(RecordBase result)
		{
			vd indexCache = null;
			if (!CommonHelpers.IsNullOrEmpty(this.context.GetProperty("IndexLocation")))
			{
				indexCache = new vd(this.context.GetProperty("IndexLocation"), this.context.GetProperty("Location"));
			}
			SelectQuery select = this.currentQuery.u();
			if (indexCache != null && select != null)
			{
				string tableName = ColumnFactory.Y(select.T);
				CacheTarget target = new CacheTarget(this.currentQuery, this.context);
				bool cachesAllColumns = ColumnFactory.t(target);
				bool cachePartial = BoolParser.o(this.context.GetProperty("cachepartial"));
				if (!(!cachesAllColumns && !cachePartial))
				{
					indexCache.g(tableName, target);
					try
					{
						result = new vu(result, delegate(ITableData row)
						{
							indexCache.d(row, this.context);
						}, delegate(bool success)
						{
							indexCache.H(success);
						});
					}
					catch (Exception)
					{
						indexCache.H(false);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// With no database or no select, the result is returned unchanged. Otherwise a projection
		/// without CachePartial is error 500. The table is registered with EditTable, dropped first
		/// if the settings say so, and BeginCache is called. The result is then wrapped so that
		/// each row goes to SaveRecord, and the final success flag reaches both EditFlag and
		/// EndCache.
		/// </summary>
		internal RecordBase ApplyAutoCache(DatabaseCache database, RecordBase result)
		{
			SelectQuery select = this.currentQuery.u();
			if (!(!(database == null) && !(select == null)))
			{
				return result;
			}
			string tableName = ColumnFactory.Y(select.T);
			CacheTarget target = new CacheTarget(this.currentQuery, this.context);
			bool cachesAllColumns = ColumnFactory.t(target);
			bool cachePartial = BoolParser.o(this.context.GetProperty("cachepartial"));
			bool truncate = database.GetSettings().R();
			bool dropTable = database.GetSettings().d();
			bool incremental = database.GetSettings().Y();
			bool alterSchema = database.GetSettings().q();
			if (!(!cachesAllColumns && !cachePartial))
			{
				this.context.EditTable(tableName, target, truncate);
				if (dropTable)
				{
					database.DropTable(tableName);
				}
				database.BeginCache(tableName, target, alterSchema, incremental, this.context);
				try
				{
					result = new vu(result, delegate(ITableData row)
					{
						database.SaveRecord(row);
					}, delegate(bool success)
					{
						this.context.EditFlag(tableName, success);
						database.EndCache(success);
					});
				}
				catch (Exception)
				{
					this.context.EditFlag(tableName, false);
					database.EndCache(false);
				}
				return result;
			}
			throw ErrorFactory.f(500, Localizer.M("The AutoCache property can only be used for queries that cache all columns (not a projection). To cache partially, set CachePartial=True in addition to AutoCache.", new object[0]));
		}

		private bool IsAutoCache()
		{
			bool result = this.context.IsAutoCache();
			return result;
		}

		/// <summary>
		/// Runs CACHE commands against PrimaryDatabase, which is required. A target that isn't a jj
		/// statement yields an empty result. With no source, w() or B() must hold. A select or
		/// missing source goes to CacheQueryResults, an ExpressionSource goes to
		/// CacheExpressionResults, and anything else is rejected by name.
		/// </summary>
		private RecordBase ExecuteCacheCommand(CacheQuery query, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			DatabaseCache database = this.context.PrimaryDatabase;
			if (database == null)
			{
				throw Localizer.l("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
			}
			if (!(query.bmg is jj))
			{
				return new EmptyResult();
			}
			jj statement = (jj)query.bmg;
			if (statement.Q == null && !statement.w() && !statement.B())
			{
				throw Localizer.l("ExecutionException", "Invalid query [{0}].", new object[]
				{
					query.q()
				});
			}
			if (statement.Q == null || statement.Q is SelectQuery)
			{
				return this.CacheQueryResults(database, query, queryParameters, counts, true);
			}
			if (statement.Q is ExpressionSource)
			{
				return this.CacheExpressionResults(database, query, queryParameters, counts, true);
			}
			throw Localizer.l("ExecutionException", "Unsupported cache query: {0}", new object[]
			{
				statement.Q.u()
			});
		}

		/// <summary>
		/// Runs the expression source through the strategy with flags 0. The context's handler is
		/// swapped for that run and restored in finally, where rows.mC() is also called. If the
		/// target table doesn't exist, the fetched rows are discarded and an empty result is
		/// returned. Each row is passed to UpdateRecord, and only rows with GetRowsAffected &gt; 0
		/// are counted. Example: 5 rows with 3 matches gives counts[0] = 3.
		/// </summary>
		public RecordBase CacheExpressionResults(DatabaseCache database, CacheQuery query, ColumnSet<CacheParameter> queryParameters, int[] counts, bool track)
		{
			counts[0] = 0;
			jj statement = (jj)query.bmg;
			CacheQuery source = CacheQuery.I(statement.Q);
			string tableName = ((TableSource)statement).T;
			this.strategy.g(source);
			RequestHandler previousHandler = this.context.commandHandler;
			int flags = 0;
			this.context.commandHandler = new RequestHandler(flags, source, queryParameters, this.context);
			RecordBase rows = null;
			try
			{
				try
				{
					rows = this.strategy.q(flags, queryParameters, counts);
					if (!database.TableExists(tableName))
					{
						return new EmptyResult();
					}
					CacheTarget target = new CacheTarget(source, this.context);
					// Each option is on if either the statement or the database settings request
					// it.
					bool alterSchema = statement.S || database.GetSettings().q();
					bool incremental = statement.i || database.GetSettings().Y();
					database.BeginCache(tableName, target, alterSchema, incremental, track ? this.context : null);
					if (track)
					{
						this.context.EditTable(tableName, target, false);
					}
					int affected = 0;
					while (rows.mL())
					{
						database.UpdateRecord((ITableData)rows);
						if (database.GetRowsAffected() > 0)
						{
							affected++;
						}
					}
					database.EndCache(true);
					if (track)
					{
						this.context.EditFlag(tableName, true);
					}
					counts[0] = affected;
				}
				catch (Exception ex)
				{
					database.EndCache(false);
					if (track)
					{
						this.context.EditFlag(tableName, false);
					}
					throw ex;
				}
			}
			finally
			{
				this.context.commandHandler = previousHandler;
				if (rows != null)
				{
					rows.mC();
				}
			}
			return new EmptyResult();
		}

		/// <summary>
		/// Handles transactions keyed by V, then copies the source rows into a table. E opens a new
		/// database and registers it under the upper-cased id. R and blv call p() or N() on that
		/// database's driver, close it and unregister it. Any other statement carrying an id writes
		/// into the registered database in place of the one passed in. E, R and blv all require a
		/// non-empty id.
		/// </summary>
		public RecordBase CacheQueryResults(DatabaseCache database, CacheQuery query, ColumnSet<CacheParameter> queryParameters, int[] counts, bool track)
		{
			counts[0] = 0;
			jj statement = (jj)query.bmg;
			if ((statement.E || statement.R || statement.blv) && (statement.V == null || !(statement.V.Length > 0)))
			{
				throw Localizer.l("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			if (statement.V != null && statement.V.Length > 0)
			{
				if (statement.E)
				{
					DatabaseCache transaction;
					// Checking and registering happen under one lock, so two callers opening the
					// same id cannot both succeed.
					lock (QueryExecutor.openTransactions)
					{
						if (QueryExecutor.openTransactions.ContainsKey(statement.V.ToUpper()))
						{
							throw Localizer.l("ExecutionException", "Transaction [{0}] is already open.", new object[]
							{
								statement.V
							});
						}
						transaction = this.context.CreateCacheDatabase();
						QueryExecutor.openTransactions.w(statement.V.ToUpper(), transaction);
					}
					transaction.suppressTransaction = true;
					transaction.Connect();
					transaction.GetDriver().k(false);
					return new EmptyResult();
				}
				else
				{
					database = QueryExecutor.openTransactions.a(statement.V.ToUpper());
					if (database == null)
					{
						throw Localizer.l("ExecutionException", "The transaction [{0}] does not exist.", new object[]
						{
							statement.V
						});
					}
					if (statement.R)
					{
						database.GetDriver().p();
						database.CloseConnection();
						lock (QueryExecutor.openTransactions)
						{
							QueryExecutor.openTransactions.H(statement.V.ToUpper());
						}
						return new EmptyResult();
					}
					if (statement.blv)
					{
						database.GetDriver().N();
						database.CloseConnection();
						lock (QueryExecutor.openTransactions)
						{
							QueryExecutor.openTransactions.H(statement.V.ToUpper());
						}
						return new EmptyResult();
					}
				}
			}
			// A non-empty K is run as a script against the target first, and K then becomes the
			// table name used for the rest of the call.
			if (statement.K != null && statement.K.Length > 0)
			{
				database.RunScript(((TableSource)statement).T, statement.K);
				((TableSource)statement).T = statement.K;
			}
			if (statement.Q == null)
			{
				return new EmptyResult();
			}
			CacheQuery source = CacheQuery.g(statement.Q, this.context.GetQuoteStyle());
			string tableName = ((TableSource)statement).T;
			this.strategy.g(source);
			RequestHandler previousHandler = this.context.commandHandler;
			int flags = 0;
			// The statement's d flag runs the source with flags 2, the same value ExecuteLocally
			// treats as skipping rows.
			if (statement.d)
			{
				flags = 2;
			}
			this.context.commandHandler = new RequestHandler(flags, source, queryParameters, this.context);
			RecordBase rows = this.strategy.q(flags, queryParameters, counts);
			CacheTarget target = new CacheTarget(source, this.context);
			CacheSettings settings = database.GetSettings();
			// Each option is on if either the statement or the database settings request it.
			// continueOnError decides whether a bad row aborts the copy or is noted and skipped.
			bool truncate = statement.g || settings.R();
			bool dropTable = statement.n || settings.d();
			bool incremental = statement.i || settings.Y();
			bool alterSchema = statement.S || settings.q();
			bool continueOnError = statement.T || settings.M();
			bool failed = false;
			int rowCount = 0;
			try
			{
				if (track)
				{
					this.context.EditTable(tableName, target, truncate);
				}
				if (dropTable)
				{
					database.DropTable(tableName);
				}
				database.BeginCache(tableName, target, alterSchema, incremental, track ? this.context : null);
				// Truncation clears the table after BeginCache and then inserts each row. Without
				// it, each row goes to SaveRecord.
				if (truncate)
				{
					database.ClearTable();
				}
				TextBuilder rowErrors = new TextBuilder();
				while (rows.mL())
				{
					try
					{
						if (truncate)
						{
							database.InsertRecord((ITableData)rows);
						}
						else
						{
							database.SaveRecord((ITableData)rows);
						}
					}
					catch (Exception ex)
					{
						// Skipped rows are numbered from 1, and their errors are thrown together
						// once all rows have been read. Example: failures on rows 2 and 4 give two
						// lines, "Failed to cache row [2]" and "Failed to cache row [4]". rowCount
						// includes failed rows, and counts[0] is set only on full success.
						if (continueOnError)
						{
							rowErrors.VJ("Failed to cache row [").VJ(rowCount + 1).VJ("] ").VJ(CommonHelpers.GetExceptionMessage(ex)).VJ(Environment.NewLine);
						}
						else
						{
							throw ex;
						}
					}
					rowCount++;
				}
				if (rowErrors.f() > 0)
				{
					throw new Exception(rowErrors.ToString());
				}
				failed = false;
				counts[0] = rowCount;
			}
			catch (Exception ex2)
			{
				Exception error = ex2;
				// Only the statement's own i flag, not the setting, adds the partial count to the
				// message. Example: after 7 rows it ends with "Cache update affected: 7."
				if (rowCount > 0 && statement.i)
				{
					error = new Exception(string.Concat(new object[]
					{
						CommonHelpers.GetExceptionMessage(ex2),
						" Cache update affected: ",
						rowCount,
						"."
					}));
				}
				this.context.CountRows("Cache failed: " + CommonHelpers.GetExceptionMessage(error), 0);
				failed = true;
				throw error;
			}
			finally
			{
				if (track)
				{
					// The edit flag and EndCache both receive the real outcome.
					this.context.EditFlag(tableName, !failed);
				}
				database.EndCache(!failed);
				// Restores the caller's handler, which matters when this runs nested inside
				// ExecuteStatement for a temp schema or a local copy.
				this.context.commandHandler = previousHandler;
				rows.mC();
			}
			return new EmptyResult();
		}

		/// <summary>
		/// A query with no bmg target is never a cache table. Otherwise ColumnFactory.B decides
		/// from the name.
		/// </summary>
		private bool IsCacheTable(CacheQuery query)
		{
			if (query.bmg == null)
			{
				return false;
			}
			string tableName = query.bmg.T;
			return ColumnFactory.B(tableName);
		}

		/// <summary>
		/// Same shape as IsCacheTable, with ColumnFactory.d deciding from the name.
		/// </summary>
		private bool IsTempTable(CacheQuery query)
		{
			if (query.bmg == null)
			{
				return false;
			}
			string tableName = query.bmg.T;
			return ColumnFactory.d(tableName);
		}

		private RecordBase ExecuteOnCache(CacheQuery query, int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			DatabaseCache database = this.context.PrimaryDatabase;
			if (database == null)
			{
				throw Localizer.l("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
			}
			return this.ExecuteOnDatabase(database, query, behavior, queryParameters, counts, false);
		}

		/// <summary>
		/// MemoryTempDB (default false) sends the query to the metadata loader. Otherwise the
		/// context's TempDatabase is used, and it is created on first use.
		/// </summary>
		private RecordBase ExecuteOnTempStore(CacheQuery query, int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			bool memoryTempDb = OperationRegistry.SettingsReader.N("MemoryTempDB", false);
			RecordBase result;
			if (!memoryTempDb)
			{
				DatabaseCache database = this.context.TempDatabase;
				if (!(database != null))
				{
					database = this.context.CreateTempDatabase();
				}
				result = this.ExecuteOnDatabase(database, query, behavior, queryParameters, counts, true);
			}
			else
			{
				MetadataLoader loader = this.context.metadataLoader;
				result = this.ExecuteInMemoryTemp(loader, query, behavior, queryParameters, counts);
			}
			return result;
		}

		/// <summary>
		/// Puts the normalized table name on the target before the loader runs. counts[0] is filled
		/// only when the loader returns an EmptyResult.
		/// </summary>
		private RecordBase ExecuteInMemoryTemp(MetadataLoader loader, CacheQuery query, int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			counts[0] = 0;
			string tableName = this.GetTableName(query.bmg.T);
			query.bmg.T = tableName;
			RecordBase output = loader.Tn(query, queryParameters);
			RecordBase result;
			if (output is EmptyResult)
			{
				counts[0] = output.mQ();
			}
			result = output;
			return result;
		}

		public RecordBase ExecuteOnDatabase(DatabaseCache database, CacheQuery query, int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts, bool isTemp)
		{
			counts[0] = 0;
			string tableName = this.GetTableName(query.bmg.T);
			query.bmg.T = tableName;
			this.ParameterizeValues(query, queryParameters);
			string sql = database.RenderStatement(CacheQuery.q(query.PH()));
			database.Connect();
			try
			{
				if (isTemp)
				{
					// A missing table matched against "LastResultInfo" is not created. It is only
					// an error when k() is null.
					if (StringSlicer.j(tableName, "LastResultInfo") && !database.TableExists(tableName))
					{
						if (query.k() == null)
						{
							throw Localizer.l("ExecutionException", "There are no results to retrieve from the last results table.", new object[0]);
						}
					}
					else if (!database.TableExists(tableName) && query.g() == null && query.k() == null)
					{
						bool flexibleSchema = OperationRegistry.SettingsReader.f("flexibleschema");
						if (!flexibleSchema)
						{
							// Without flexibleschema, the empty table takes its schema from the
							// source through a CACHE SCHEMA ONLY statement. Any failure is logged
							// with that statement and rethrown as a temp-database error.
							string schemaQuery = "CACHE SCHEMA ONLY SELECT * FROM [" + tableName + "]";
							try
							{
								this.CacheQueryResults(database, CacheQuery.q(schemaQuery), new ColumnSet<CacheParameter>(), new int[1], false);
							}
							catch (Exception ex)
							{
								Exception schemaError = ex;
								this.context.CountRows("Executed query: " + schemaQuery + ". ", 0);
								this.context.CountRows("Temp database failed: " + CommonHelpers.GetExceptionMessage(schemaError) + ".", 0);
								throw Localizer.l("ExecutionException", "Unable to create the table in the temp database. Detail: {0}", new object[]
								{
									CommonHelpers.GetExceptionMessage(schemaError)
								});
							}
						}
						else if (query.N() != null)
						{
							TextBuilder builder = new TextBuilder();
							CacheRequest driver = database.GetDriver();
							builder.VJ("CREATE TABLE ").VJ(driver.M(tableName)).VJ(" (");
							bool first = true;
							IColumnEnumerator<ColumnRule> columns = query.N().bll.p();
							try
							{
								while (columns.MoveNext())
								{
									ColumnRule column = columns.Current;
									if (!first)
									{
										builder.VJ(", ");
									}
									string columnName = column.q;
									// With flexibleschema on an insert, Number values get double
									// columns and everything else gets text. Example: Name = 'a',
									// Qty = 3 gives columns Name text and Qty double, each quoted
									// by driver.M.
									string columnType = (column.U.y == ColumnKind.Number) ? "double" : "text";
									builder.VJ(driver.M(columnName)).VJ(" ").VJ(columnType);
									first = false;
								}
							}
							finally
							{
								if (columns != null)
								{
									((IDisposable)columns).Dispose();
								}
							}
							builder.VJ(")");
							database.ExecuteNonQuery(builder.ToString(), new ColumnSet<CacheParameter>());
						}
					}
				}
				if (this.ReturnsRows(query, this.context))
				{
					CommandBehavior commandBehavior = ValueConverter.c(behavior) | CommandBehavior.KeyInfo;
					IDataReader reader = database.ExecuteReader(sql, commandBehavior, queryParameters);
					return new vb(database, reader);
				}
				counts[0] = database.ExecuteNonQuery(sql, queryParameters);
				database.ReleaseConnection();
			}
			catch (Exception ex2)
			{
				// Logs the rendered SQL and which store failed, releases the connection, and
				// rethrows through ErrorFactory.I.
				Exception error = ex2;
				this.context.CountRows("Executed query: " + sql + ". ", 0);
				this.context.CountRows((isTemp ? "Temp database failed: " : "Cache failed: ") + CommonHelpers.GetExceptionMessage(error) + ".", 0);
				database.ReleaseConnection();
				throw ErrorFactory.I(error);
			}
			return new EmptyResult();
		}

		/// <summary>
		/// Returns prefix plus the first number from index upward not already in usedNames.
		/// Example: index 1 with param1 taken gives param2.
		/// </summary>
		private string GetUniqueName(string prefix, ColumnSet<string> usedNames, int index)
		{
			while (usedNames.Contains(prefix + index))
			{
				index++;
			}
			return prefix + index;
		}

		private void ParameterizeValues(CacheQuery query, ColumnSet<CacheParameter> queryParameters)
		{
			TableSource target = null;
			if (query.N() != null)
			{
				target = query.N();
			}
			else if (query.R() != null)
			{
				target = query.R();
			}
			else if (query.d() != null)
			{
				target = query.d();
			}
			// Existing parameter names are collected first, so generated names never clash with
			// caller-supplied ones.
			ColumnSet<string> names = new ColumnSet<string>();
			if (target != null)
			{
				for (int i = 0; i < queryParameters.l(); i++)
				{
					names.Add(queryParameters.j(i).n);
				}
				if (target.bll.l() > target.s().l())
				{
					ColumnSet<ColumnInfo2> schema = this.context.GetSchemaRowsForName(target.T);
					for (int j = 0; j < target.bll.l(); j++)
					{
						if (!target.bll.j(j).U.e())
						{
							// The data type defaults to "string". It is taken from the first
							// schema row whose ColumnName matches, and an empty DataType there
							// keeps the default.
							string dataType = "string";
							string columnName = target.bll.j(j).q;
							IColumnEnumerator<ColumnInfo2> rows = schema.p();
							try
							{
								while (rows.MoveNext())
								{
									ColumnInfo2 row = rows.Current;
									if (StringSlicer.j(columnName, row.Vi("ColumnName")))
									{
										if (!CommonHelpers.IsNullOrEmpty(row.Vi("DataType")))
										{
											dataType = row.Vi("DataType");
											break;
										}
										break;
									}
								}
							}
							finally
							{
								if (rows != null)
								{
									((IDisposable)rows).Dispose();
								}
							}
							object value = target.bll.j(j).U.E;
							if (target.bll.j(j).U.y != ColumnKind.Null)
							{
								// Non-empty values for date or datetime columns (compared in exact
								// case) are converted through ConfigValue.w(...).wI(), and their
								// parameter is marked "datetime".
								if (!CommonHelpers.IsNullOrEmpty(target.bll.j(j).U.E) && (dataType.Equals("datetime") || dataType.Equals("date")))
								{
									value = ConfigValue.w(target.bll.j(j).U.E).wI();
								}
								string parameterName = this.GetUniqueName("param", names, j);
								CacheParameter parameter = new CacheParameter(parameterName, value);
								if (!CommonHelpers.IsNullOrEmpty(target.bll.j(j).U.E) && (dataType.Equals("datetime") || dataType.Equals("date")))
								{
									parameter.Y = "datetime";
								}
								queryParameters.Add(parameter);
								names.Add(parameterName);
								target.bll.j(j).U.E = "@" + parameterName;
								target.bll.j(j).U.y = ColumnKind.Parameter;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses PrimaryDatabase under AutoCache, and otherwise a new database built from the cache
		/// provider and connection. Verbosity above 10 turns off auto-reconnect. The database is
		/// stored as SecondaryDatabase, which ExecuteCachedStatement later reads when online
		/// without AutoCache. The Pb() statement then runs as an untracked CACHE WITH TRUNCATE.
		/// </summary>
		private RecordBase CacheAllFromStatement()
		{
			DatabaseCache database = null;
			if (this.IsAutoCache())
			{
				database = this.context.PrimaryDatabase;
			}
			else
			{
				database = new DatabaseCache(this.context.GetCacheProvider(), this.context.GetCacheConnection());
			}
			database.Notifier = this.context;
			if (this.context.GetVerbosity() > 10)
			{
				database.autoReconnect = false;
			}
			this.context.SecondaryDatabase = database;
			CacheQuery statement = CacheQuery.q("CACHE WITH TRUNCATE " + this.currentQuery.Pb().i);
			int[] counts = new int[1];
			return this.CacheQueryResults(database, statement, (this.parameters != null) ? this.parameters : new ColumnSet<CacheParameter>(), counts, false);
		}

		/// <summary>
		/// Offline or AutoCache reads from PrimaryDatabase. Otherwise it reads SecondaryDatabase,
		/// which CacheAllFromStatement sets. A failure loading schema rows is ignored. The
		/// connection is released only on failure, because on success the returned reader still
		/// needs it.
		/// </summary>
		private RecordBase ExecuteCachedStatement(int behavior, ColumnSet<CacheParameter> queryParameters, int[] counts)
		{
			DatabaseCache database = null;
			if (this.IsOffline() || this.IsAutoCache())
			{
				database = this.context.PrimaryDatabase;
			}
			else
			{
				database = this.context.SecondaryDatabase;
			}
			try
			{
				database.Connect();
				string tableName = this.currentQuery.Pv().T;
				IDataReader reader = database.ExecuteReader(this.currentQuery.Pv().s, CommandBehavior.KeyInfo, this.parameters);
				try
				{
					this.context.GetSchemaRows(tableName);
				}
				catch (Exception)
				{
				}
				return new vb(database, reader);
			}
			catch (Exception ex)
			{
				database.ReleaseConnection();
				throw ErrorFactory.I(ex);
			}
		}

		private bool IsOffline()
		{
			bool result = this.context.IsOffline();
			return result;
		}

		/// <summary>
		/// Makes sure the metadata file exists, connects, refreshes the metadata and runs the Pq()
		/// text as a reader, calling d(false) on the result. On failure, the six metadata tables
		/// are dropped one by one, each drop ignoring its own errors, before the error is rethrown.
		/// A null database returns an empty result.
		/// </summary>
		private RecordBase ExecuteMetadataQuery()
		{
			this.context.EnsureMetadataFile();
			DatabaseCache database = this.context.MetadataDatabase;
			try
			{
				if (database != null)
				{
					database.Connect();
				}
				this.context.RefreshMetadataCache();
				if (database != null)
				{
					IDataReader reader = database.ExecuteReader(this.currentQuery.Pq().e, CommandBehavior.Default, this.parameters);
					vb result = new vb(database, reader);
					result.d(false);
					return result;
				}
			}
			catch (Exception ex)
			{
				string[] array = new string[]
				{
					"asys_tables",
					"asys_tablecolumns",
					"asys_procedures",
					"asys_procedureparameters",
					"asys_constraints",
					"asys_constraintcolumns"
				};
				for (int i = 0; i < array.Length; i++)
				{
					try
					{
						database.DropTable(array[i]);
					}
					catch (Exception)
					{
					}
				}
				if (database != null)
				{
					database.ReleaseConnection();
				}
				throw ErrorFactory.I(ex);
			}
			return new EmptyResult();
		}

		/// <summary>
		/// Passthrough connections always count as returning rows. Otherwise a query does if any of
		/// u, PP, Pq or Pv is set.
		/// </summary>
		private bool ReturnsRows(CacheQuery query, CacheConnection connection)
		{
			return connection.IsQueryPassthrough() || (query.u() != null || query.PP() != null || query.Pq() != null || query.Pv() != null);
		}

		/// <summary>
		/// Shared by every executor in the process and keyed by upper-cased transaction id, so ids
		/// match without regard to case. Opening and closing a transaction change it under a lock
		/// on this map.
		/// </summary>
		private static TableMap<string, DatabaseCache> openTransactions = new TableMap<string, DatabaseCache>();


		private string GetTableName(string name)
		{
			string result = ColumnFactory.Y(name);
			return result;
		}

		private RecordBase ExecuteSystemQuery()
		{
			RecordBase result = this.context.CreateResultCallback(this.currentQuery, this.parameters);
			return result;
		}

		/// <summary>
		/// "dual" counts only when IncludeDualTable is set (default false). Otherwise any select
		/// whose table name starts with "sys_" in any case is a system table, for example
		/// "SYS_TABLES". A query with no select never is.
		/// </summary>
		public static bool IsSystemTable(CacheConnection connection, CacheQuery query)
		{
			if (connection.GetBoolProperty("IncludeDualTable", false) && query.u() != null && query.u().T.ToLower().Equals("dual"))
			{
				return true;
			}
			if (query.u() != null)
			{
				string text = query.u().T.ToLower();
				return text.StartsWith("sys_");
			}
			return false;
		}
	}
}
