/*
 * Replicates a remote table into a cache table with CACHE statements that pull rows filtered on a
 * time column, and it never checks for conflicts or uploads anything. The constructor resolves the
 * table name, the key name, the cache table reference, the time column and the select list into
 * fields. Replicate uses these fields in order: it reads the last modification time from the
 * cache, prepares the cache schema, may register deletions, and then pulls rows in time windows of
 * cacheRefreshMins through ReplicateRange or ReplicateInChunks. LogStatus writes a status record
 * for each window. The static helpers choose the time column and build column lists with
 * shortened, deduplicated aliases.
 */
using System;
using System.Data;

namespace TwitterConnector
{
	/// <summary>
	/// This class is used to perform replications (a subset of synchronizations).  Unlike 
	/// a synchronization, replication will simply pull new data. It does not bother checking 
	/// for conflicts or uploading new data.
	/// </summary>
	internal class TableReplicator
	{
		protected internal ConnectionBase Session;
		protected internal ConnectionHost Host;
		/// <summary>
		/// SourceColumns holds the select list used in CACHE statements, in the form "source AS
		/// alias" when a name was shortened. It can also be just "*" when no shortening or
		/// filtering applies.
		/// </summary>
		protected internal StringBuilderList SourceColumns;
		/// <summary>
		/// ColumnList receives the reverse mapping "alias AS source" while SourceColumns is built.
		/// If nothing was added to it, the constructor sets it to "*".
		/// </summary>
		protected internal StringBuilderList ColumnList;
		protected internal string TableName;
		/// <summary>
		/// TimeCheckColumns is "*" when no candidate column exists in the table. In that case time
		/// filtering is off: GetCacheMaxTime and GetRemoteBoundary return null, and
		/// PrepareCacheSchema adds WITH TRUNCATE.
		/// </summary>
		protected internal string TimeCheckColumns;
		protected internal ITableNameRef SourceTable;
		/// <summary>
		/// KeyColumn is the table name with an empty suffix, shortened only by TruncateName. It is
		/// used to match the TableName column in the sync status table and as the cache name in
		/// ReplicateInChunks.
		/// </summary>
		protected internal string KeyColumn;
		protected internal CommandTextInfo CommandSource;
		/// <summary>
		/// When active is true, Replicate may zero bufferTime. It also refuses to run when
		/// cachelocation is set but cacheprovider is empty.
		/// </summary>
		private bool active;

		/// <summary>
		///  Creates a replicator for the table named by the given command.
		/// </summary>
		internal TableReplicator(ConnectionBase connection, QueryStatement statement, CommandTextInfo command)
		{

			Session = connection;
			ISchemaCache config = Session.GetSchemaCache();
			CommandSource = command;

			Host = config.h();
			Host.cad = Session;

			ReplicationTarget select = command.RJ() == null ? command.RV() : command.RJ();
			TableName = select.Z() == null ? select.a() : select.Z().a();
			// The suffix is empty, so the name changes only when TruncateName shortens it, which
			// happens for SqlServerDialect with a positive limit.
			KeyColumn = TableReplicator.ResolveTableName(Host, select.a(), "");
			SourceTable = new ITableNameRef(select.Hk().c(), select.Hk().h(), TableName, KeyColumn);
			// This must follow the TableName assignment, because the candidate columns are checked
			// against that table's columns.
			TimeCheckColumns = TableReplicator.ResolveTimeCheckColumn(connection, TableName);
			ColumnList = new StringBuilderList();
			// Besides returning the select list, BuildSelectList appends the reverse aliases to
			// ColumnList as a side effect.
			SourceColumns = BuildSelectList(TableName, ColumnList, Host.d().d(), Host.d().c());
			// When the "*" shortcut was taken in BuildSelectList, ColumnList is still empty here.
			// It gets "*" so that GetSourceColumns selects every column.
			var isStar = !(ColumnList.O() == 0);
			if (!isStar)
				ColumnList.Cn("*");
			active = true;
		}

		/**
		 * Sets whether this replication runs on its own (true by default).
		 */
		public void SetActive(bool value) { active = value; }

		/**
		 * This method is used to retrieve the last modification time recorded in the cache.
		 * 
		 * @returns The last modification time, or null if none is known.
		 */
		public ExcelDate GetLastModifiedTime()
		{
			// The result is null when there is no time column or nothing is recorded. Otherwise it
			// has already been moved back by Host.d().j() inside GetCacheMaxTime.
			ExcelDate _tempStamp = this.GetCacheMaxTime(SourceTable, KeyColumn, TimeCheckColumns);
			return _tempStamp;
		}

		/// <summary>
		/// Builds a statement for sql and applies key as the table name when key is non-empty. It
		/// hands flag to the schema cache and turns caching off on statements that support it.
		/// Callers own the returned result and close it with eI(), except PrepareCacheSchema and
		/// the schema statement in ReplicateInChunks.
		/// </summary>
		private DataReaderResult ExecuteStatement(string key, ParameterList parameters, string sql, bool flag)
		{
			QueryStatement db =
				new CommandFactory().nA(Session, 1, sql);

			if (!StringUtil.Pl(key) && db is CacheUpdateStatement)
			{
				((CacheUpdateStatement)db).SetTableName(key);
			}

			db.GetContext().GetSchemaCache().R(flag);

			if (db is CachingCommandBase)
			{
				((CachingCommandBase)db).SetCacheEnabled(false);
			}

			DataReaderResult stmt = db.Execute(parameters);

			return stmt;
		}

		/**
		 * This method is used to determine if the cache has to be reset.
		 */
		private bool NeedsReset(ITableNameRef Icache)
		{
			// In Replicate this value becomes forceReplication, which decides whether the start
			// time is read back from the cache.
			bool _reset = Host.g(Icache);
			return _reset;
		}
		/**
		 * This method returns the number of rows in the cache table given by @param Icache.
		 */
		public int CountRows(ITableNameRef Icache, String column)
		{

			// Failures are traced at level 0 and swallowed, so a failed query yields 0.
			// RegisterDeletions then treats the cache as empty and skips.
			System.Data.IDataReader rs = null;

			int _rowCount = 0;

			StringBuilderList wrs = new StringBuilderList();

			long startTime = Clock.j();
			try
			{
				Host.h();
				DbProvider dbAdp = Host.Q().gS();

				string sqlStmt = dbAdp.HF(
					CommandTextInfo.h("SELECT COUNT(" + column + ") AS Count FROM " +
						Host.Q().g(Icache)));

				wrs.Cn("Executed cache query: " + sqlStmt);

				rs = Host.c(sqlStmt, CommandBehavior.Default, null, 3);

				// If several rows come back, the last non-null count wins. A NULL count leaves the
				// result at 0.
				while (rs.Read())
				{
					int pos = rs.GetOrdinal("Count");
					if (!(rs.IsDBNull(pos)))
					{
						object Value = rs.GetValue(pos);
						_rowCount = System.Convert.ToInt32(Value);
					}
				}
			}
			catch (System.Exception excpt)
			{
				wrs.Cn("Error: " + StringUtil.bS(excpt));
				Session.WriteTrace(wrs.ToString(), 0);
			}
			finally
			{
				// Errors from Host.K() and from closing the reader are ignored, so cleanup cannot
				// replace the method's result with an exception.
				try { Host.K(); } catch (System.Exception) { }
				if (rs != null)
				{
					try { rs.Close(); } catch (System.Exception) { }
				}
			}
			long endTime = Clock.j();
			wrs.Cn(" Success: ");
			wrs.Cn("(").Cn(endTime - startTime).Cn(" ms)");
			Session.WriteTrace(wrs.ToString(), 1);

			return _rowCount;
		}
		/**
		 * This method returns the last modification time stored for the table in the cache,
		 * or else the Max(@param column) of the cache table.
		 */
		private ExcelDate GetCacheMaxTime(ITableNameRef table, string keyColumn, string column)
		{
			// With no time column there is nothing to take a maximum of, so there is no starting
			// point and the caller pulls without a lower bound.
			if (PathUtils.j(column, "*"))
				return null;
			IDataReader reader = null;
			StringBuilderList log = new StringBuilderList();
			ExcelDate result = null;

			long startTime = Clock.j();

			try
			{
				Host.h();
				DbProvider provider = Host.Q().gS();

				// The first lookup reads the recorded LastModTime from the sync status table,
				// which sits in the same catalog and schema as the cache table. Rows are matched
				// on keyColumn, with single quotes doubled so the name stays inside the literal.
				string sql = provider.HF(CommandTextInfo.h("SELECT LastModTime AS Max FROM " + Host.Q().g(
					new ITableNameRef(table.c(), table.h(), "EVDEFEN_SYNC_STATUS")) +
					"WHERE TableName='" + (keyColumn ?? "").Replace("'", "''") + "'"));
				log.Cn(MessageFormatter.E("Executing cache query: [{0}]", new object[] { sql }));
				reader = Host.c(sql, System.Data.CommandBehavior.Default, null, 3);

				while (reader.Read())
				{
					int pos = reader.GetOrdinal("Max");
					if (!(reader.IsDBNull(pos)))
					{
						object value = reader.GetValue(pos);
						result = new ExcelDate((DateTime)reader["Max"]);
					}
				}

				// The fallback applies when no status row exists or its value is NULL. It takes
				// MAX of the time column from the cache table itself, which covers caches filled
				// without a status record.
				if (result == null)
				{
					// The first reader is closed before the variable is reused. Otherwise only the
					// second reader would be closed in finally.
					reader.Close();
					sql = provider.HF(CommandTextInfo.h(
						"SELECT MAX(" + IdentifierQuoter.f(Host.Q(), column) + ") AS Max FROM " + Host.Q().g(table)));
					log.Cn(" ").Cn(MessageFormatter.E("Executed cache query: [{0}]", new object[] { sql }));
					reader = Host.c(sql, System.Data.CommandBehavior.Default, null, 3);

					while (reader.Read())
					{
						int pos = reader.GetOrdinal("Max");
						if (!(reader.IsDBNull(pos)))
						{
							object value = reader.GetValue(pos);
							result = ExcelDate.X(StringUtil.Ph(value));
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				if (log.O() > 0)
					log.Cn(" ");
				log.Cn(MessageFormatter.E("Error: {0}", new object[] { StringUtil.bS(ex) }));
				Session.WriteTrace(log.ToString(), 0);
			}
			finally
			{
				try { Host.K(); } catch (System.Exception) { }
				if (reader != null)
				{
					try { reader.Close(); } catch (System.Exception) { }
				}
			}

			long endTime = Clock.j();
			log.Cn(" ").Cn(MessageFormatter.E("Success: ({0} ms).", new object[] { endTime - startTime }));
			Session.WriteTrace(log.ToString(), 1);

			// On any error the result stays null and the caller starts from scratch. A found time
			// is moved back by Host.d().j() through T, so rows near the boundary are pulled again.
			if (result != null)
				result.T(-Host.d().j()); // Move the time back to catch up
			return result;
		}
		/**
		 * This method is used to get the starting date in the remote database using 
		 * the given aggregate function on the time column.
		 */
		private ExcelDate GetRemoteBoundary(string key, string table, string column, string aggregate)
		{
			// aggregate comes from the ReplicateStartAggregate setting and is applied to the
			// remote table, not the cache. Any exception, or a result that fails the ew() == 1 and
			// en() checks, gives null.
			if (PathUtils.j(column, "*"))
				return null;

			string sql = "SELECT " + aggregate + "(" + column + ") AS Min FROM " + Host.Q().i(table);
			DataReaderResult rs = null;

			try
			{
				rs = ExecuteStatement(key, null, sql, false);
				if (rs.ew() == 1)
				{
					if (rs.en())
						return ExcelDate.X(rs.er(0) + "");
				}
			}
			catch (System.Exception) { }
			finally
			{
				if (rs != null) try { rs.eI(); } catch (System.Exception) { }
			}
			return null;
		}
		/**
		 * This method registers the deletions since the last time this 
		 * replication was run.
		 */
		private int RegisterDeletions(string key, string table, ITableNameRef cacheTable, List2<string> skipTables, string column, ExcelDate since)
		{
			// Skip entries are lowercased in GetSkipDeletedTables, and table is lowercased here,
			// so the match ignores case.
			if (skipTables.g() > 0 && skipTables.Contains(table.ToLower()))
				return 0;

			if (since == null)
				return 0;

			// If no records in cache, no reason to delete records from remote.
			if (CountRows(cacheTable, column) <= 0)
				return 0;

			// since is copied so the caller's value is not changed. The start is then raised to
			// now moved by c(-28) if it is older, which caps how far back GETDELETED looks.
			ExcelDate newDate = new ExcelDate(since.GH());
			ExcelDate lowestDate = ExcelDate.R();
			lowestDate.c(-28);
			if (newDate.i(lowestDate) < 0)
				newDate = lowestDate;

			string sql = "CACHE " + Host.Q().g(cacheTable) +
				" GETDELETED FROM [" + table +
				"] WHERE " + Host.Q().gS().HG(column) +
				" >= '" + newDate + "'";

			DataReaderResult rs = null;
			int rsUpdateCnt = 0;
			try
			{
				rs = ExecuteStatement(key, null, sql, false);

				rsUpdateCnt = rs.eA();
			}
			catch (System.Exception e)
			{
				// A failure is rethrown unless ReplicateIgnoreDeletedErrors is true or
				// Host.d().TX() holds. In that case a warning is traced and 0 deletions are
				// returned.
				bool ignore = StringUtil.TF(Session.GetStringProperty("ReplicateIgnoreDeletedErrors"), false)
						|| Host.d().TX();
				if (!ignore) { throw e; }
				else { Session.WriteTrace(MessageFormatter.E("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", new object[] { }), 1); }
			}
			finally
			{
				if (rs != null) try { rs.eI(); } catch (System.Exception) { }
			}
			return rsUpdateCnt;
		}

		/**
		 * This method creates the cache schema and then replicates the table in groups of
		 * columns, so that no group exceeds the column limit of the cache.
		 */
		private int ReplicateInChunks(string key, string table, ITableNameRef cacheTable, string cacheName, string column, ExcelDate from, ExcelDate to, bool inclusive, bool flag, StringBuilderList selectList)
		{
			// The schema-only statement runs first, under cacheName, so the cache table exists
			// before any column subset is written into it.
			DataReaderResult rs = ExecuteStatement(key, null, "CACHE [" + cacheName + "] SCHEMA ONLY  SELECT * FROM [" + table + "]", flag);

			int maximum_columns = 126; // 126 is absolute limit for cache.

			int rawRowCountUpdate = 0;
			string list = "";
			int moreThanColumnCount = 0;
			ColumnDefinition[] rs_cols = Session.GetColumnSchema(null, null, table);
			List2<ColumnDefinition> colSymbols = new List2<ColumnDefinition>();
			for (int colctr = 0; colctr < rs_cols.Length; colctr++)
			{
				// Columns for which fO() holds go into list, which is prefixed to every chunk.
				// They are counted so that each chunk plus this prefix stays within
				// maximum_columns.
				if (rs_cols[colctr].fO())
				{
					if (list.Length > 0) list += ",";
					list += IdentifierQuoter.f(Host.Q(), rs_cols[colctr].W());
					moreThanColumnCount += 1;
				}
				colSymbols.Add(rs_cols[colctr]);
			}
			// A table over the limit with no such prefix columns is rejected outright.
			if (moreThanColumnCount == 0 && rs_cols.Length > maximum_columns)
				throw new System.Exception("This table cannot be replicated");

			int index = 0;
			// The prefix columns and the columns whose ISPSEUDOCOLUMN attribute is "true"
			// (ignoring case) are removed from the chunked set. index advances only when nothing
			// was removed, so no entry is skipped.
			while (index < colSymbols.g())
			{
				if (colSymbols.yA(index).fO() || (!StringUtil.Pl(colSymbols.yA(index).U("ISPSEUDOCOLUMN"))
					&& colSymbols.yA(index).U("ISPSEUDOCOLUMN").ToLower().Equals("true")))
				{
					colSymbols.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}

			// Break up the list of columns
			List2<string> colSubSet = new List2<string>();
			StringBuilderList bits = new StringBuilderList();
			for (int colctr = 0; colctr < colSymbols.g(); colctr++)
			{
				if (bits.O() > 0)
					bits.Cn(",");
				bits.Cn(IdentifierQuoter.f(Host.Q(), colSymbols.yA(colctr).W()));
				// The chunk size is maximum_columns minus the prefix count. Example: 2 prefix
				// columns and 300 others give a size of 124, so the chunks hold 124, 124 and 52
				// columns, and each statement selects at most 126 columns.
				int pos = (colctr + 1) % (maximum_columns - moreThanColumnCount);
				if (pos == 0
						|| colctr == colSymbols.g() - 1)
				{
					colSubSet.Add(bits.ToString());
					bits.c(0);
				}
			}
			// When only prefix columns remain, one empty chunk makes the prefix columns replicate
			// once.
			if (colSymbols.g() == 0)
			{
				colSubSet.Add("");
			}
			IEnumeratorGeneric<string> scan = colSubSet.S();
			try
			{
				while (scan.MoveNext())
				{
					string next = scan.get_Current();
					// A fresh list is built for every chunk, so the caller's SourceColumns is not
					// modified.
					selectList = new StringBuilderList();

					selectList.Cn(list);
					if (selectList.O() > 0 && next.Length > 0)
						selectList.Cn(",");
					selectList.Cn(next);
					// Every chunk uses the same time range. When the loop ends, rawRowCountUpdate
					// holds the count from the last chunk only.
					rawRowCountUpdate = this.ReplicateRange(key, table, cacheTable, column, from, to, inclusive, true, selectList);
				}
			}
			finally
			{
				if (scan != null)
					((IDisposable)scan).Dispose();
			}

			return rawRowCountUpdate;
		}

		/**
		 * This method performs a cache getdata/getupdates on the given table using the given 
		 * parameters which include the time column to filter on and the range of values.
		 */
		private int ReplicateRange(string key, string table, ITableNameRef cacheTable, string column, ExcelDate from,
			   ExcelDate to, bool inclusive, bool flag, StringBuilderList selectList)
		{

			// The initial -1 is what ends the loop in Replicate whenever eA() is not reached.
			// Normally it is replaced by eA().
			int rawRowCountUpdate = -1;
			string sql = "CACHE";
			// TEMP is added only when Host.d().TU() holds.
			if (Host.d().TU())
				sql += " TEMP";
			sql += " " + Host.Q().j(cacheTable, true);
			sql = sql + " SELECT " + selectList; //<-- Which is normally always "*"
			sql = sql + " FROM [" + table + "]";

			ParameterList p3 = null;
			// A WHERE clause is added only when there is at least one bound. From=A alone gives
			// "col >= @p1" or "col > @p1" depending on inclusive. To=B alone reuses @p1 in "col <=
			// @p1". Both bounds give "col > @p1 AND col <= @p2".
			if (!(from == null && to == null))
			{
				bool iConvertDatetimeToGMT = Session.GetBooleanProperty("convertdatetimetogmt", false);
				p3 = new ParameterList();
				sql += " WHERE ";
				if (!(from == null))
				{
					if (inclusive)
					{
						sql = sql + Host.Q().gS().HG(column) + " >= @p1";
					}
					else
					{
						sql = sql + Host.Q().gS().HG(column) + " > @p1";
					}
					// Parameter values are converted with l() when the convertdatetimetogmt
					// property is true. Otherwise they are passed as they are.
					p3.Add(new Parameter("@p1", 6, (object)(iConvertDatetimeToGMT ? from.l() : from)));
				}
				if (!(from == null || to == null))
				{
					sql += " AND ";
				}
				if (!(to == null))
				{
					string p2 = "@p2";
					if (from == null)
					{//we are using ctr 1 instead
						p2 = "@p1";
					}
					sql = sql + Host.Q().gS().HG(column) + " <= " + p2;
					p3.Add(new Parameter(p2, 6, (object)(iConvertDatetimeToGMT ? to.l() : to)));
				}
			}
			DataReaderResult rs = ExecuteStatement(key, p3, sql, flag);
			try
			{
				int rsUpdateCnt = rs.eA();
				rawRowCountUpdate = rsUpdateCnt;
			}
			finally { rs.eI(); }

			return rawRowCountUpdate;
		}

		/**
		 * This method populates the Cache schema, if not already setup.
		 */
		private void PrepareCacheSchema(string key, string table, ITableNameRef cacheTable, StringBuilderList selectList)
		{
			string sql =
			"CACHE " + Host.Q().j(cacheTable, true);

			// A structure override forces keepSchema to false. Otherwise keepSchema is true when
			// the query overrides the schema or Host.d().a() holds. A false value emits KEEP
			// SCHEMA and a true value emits ALTER SCHEMA.
			bool queryOverridesStructure = CommandSource.RV() != null && CommandSource.RV().X();
			bool queryOverridesSchema = CommandSource.RV() != null && CommandSource.RV().b();
			bool keepSchema = queryOverridesStructure ? false : (queryOverridesSchema || Host.d().a());
			if (!keepSchema)
				sql += " KEEP SCHEMA";
			else
				sql += " ALTER SCHEMA";
			sql += " SCHEMA ONLY";

			if (Host.d().f())
				sql += " DROP EXISTING";
			// Truncation is added when there is no time column, because every run then pulls the
			// whole table without a WHERE clause. It is also added when Host.d().h() holds.
			if (Host.d().h() || TimeCheckColumns == null || TimeCheckColumns.Equals("*"))
				sql += " WITH TRUNCATE";
			sql = sql + " SELECT " + selectList; //<-- Which is normally always "*"
			sql = sql + " FROM [" + table + "]";

			ExecuteStatement(key, null, sql, false);
		}

		public IKeepAliveTimer Replicate(string key)
		{	// Main entry of REPLICATE command

			ExcelDate latestTime = ExcelDate.R(); // current time
			ExcelDate lastStart = null;

			// bufferTime is Host.d().j() plus CacheTolerance, which defaults to 600. It is
			// compared below against the age of the last modification.
			int bufferTime = Host.d().j() + Session.GetIntProperty("CacheTolerance", 600);

			if (active && (Session.GetSchemaCache().Ux().f() || Session.GetSchemaCache().Ux().h()))
				bufferTime = 0;

			string cacheProviderValue = Session.GetStringProperty("cacheprovider");
			string cacheLocationValue = Session.GetStringProperty("cachelocation");
			if (active && (cacheProviderValue == null || cacheProviderValue.Equals(""))
					&& cacheLocationValue != null && !cacheLocationValue.Equals(""))
			{
				throw ExceptionFactory.i("Replicate", "The CacheProvider property is required for REPLICATE commands.", new object[0]);
			}

			// The unit checks run in order and each match overwrites multiplier. "minute" and
			// "month" are told apart by "min" and "mon". Example: unit "Hours" with Tq() = 2 gives
			// 2 × 60 = 120 minutes. An unknown unit leaves 0, so AddStep returns null and one
			// unbounded pass runs.
			string unit = Host.d().TT().ToLower();
			int multiplier = 0;

			if (unit.StartsWith("min")) multiplier = 1;
			if (unit.StartsWith("h")) 	multiplier = 60;
			if (unit.StartsWith("d")) 	multiplier = 24 * 60;
			if (unit.StartsWith("w")) 	multiplier = 7 * 24 * 60;
			if (unit.StartsWith("mon")) multiplier = 30 * 24 * 60;
			if (unit.StartsWith("y")) 	multiplier = 365 * 24 * 60;

			int cacheRefreshMins = Host.d().Tq();
			cacheRefreshMins *= multiplier;

			string aggregate = TwitterOperationRegistry.ConfigProperties.Y(ConfigKey.ReplicateStartAggregate, null);
			// replicator.Replicate() runs before anything else, and replicator.Release() is always
			// called in finally.
			ReplicatorBase replicator = ReplicatorFactory.Create(Session, SourceTable.c(), SourceTable.h(), SourceTable.i(), ReplicateMode.Default);
			TableSynchronizer synchronizer = new TableSynchronizer(Host.Q(), SourceTable);

			IKeepAliveTimer updateResult;
			try
			{
				replicator.Replicate();
				ExcelDate lastModified = GetLastModifiedTime();
				// When the difference from now, as computed by Y with 3, is below bufferTime, the
				// run returns a zero-row result without pulling anything.
				if (lastModified != null && ExcelDate.R().Y(lastModified, 3) < bufferTime)
				{
					updateResult = new ReplicationResult((List2<IInfoRow>)null, 0);
					return updateResult;
				}

				Session.WriteTrace(MessageFormatter.E("Executed query: [{0}].", new object[] { CommandSource.b() }), 2);

				ExcelDate balance = null;
				ExcelDate stamp = null;

				bool forceReplication = NeedsReset(SourceTable);
				// IsColumnExcluded returns false whenever forceReplication is true. A true result
				// suppresses the start-date fallbacks below.
				bool selfSchema = IsColumnExcluded(forceReplication, TableName);

				int rawRowsDeleted = 0;
				bool sch = false;

				synchronizer.Sync();

				// The sync record is deleted and the synchronizer restored. forceReplication is
				// cleared, so balance is not read back from the cache below.
				if ((Session.GetSchemaCache().Ux().f() || Session.GetSchemaCache().Ux().h()) && forceReplication)
				{
					CacheTableStore table = new CacheTableStore(Host.Q());
					bool success = table.DeleteRecord(SourceTable);
					table.Disconnect();

					synchronizer.Restore(); forceReplication = false;
				}

				PrepareCacheSchema(key, TableName, SourceTable, SourceColumns);

				// The primary key columns are collected here so CheckPrimaryKeys can require them
				// in an explicit select list.
				ColumnCollection columns = Session.GetColumns((string)null, (string)null, TableName);
				List2<string> keyColumns = new List2<string>();
				for (int i = 0; i < columns.h(); i++)
				{
					if (columns.NN(i))
						keyColumns.Add(columns.h(i));
				}

				if (!PathUtils.j(TimeCheckColumns, "*"))
				{
					CheckPrimaryKeys(SourceColumns, keyColumns);
					if (forceReplication)
						balance = GetLastModifiedTime();

					// The fallback start is the configured Te() value. A value that cannot be
					// parsed aborts the run with a ReplicationException.
					if (!selfSchema && balance == null)
					{
						string deprecateVal = Host.d().Te();
						if (!StringUtil.Pl(deprecateVal))
						{
							try
							{
								balance = ExcelDate.X(deprecateVal);
							}
							catch (System.Exception)
							{
								throw ExceptionFactory.i("ReplicationException",
									"Failed to parse ReplicateStartDate.", new object[0]);
							}
						}
					}
					// The remote aggregate is the last fallback. Setting sch makes the first
					// window inclusive (>=), because sch is passed as the inclusive argument.
					if (!selfSchema && balance == null && !StringUtil.Pl(aggregate))
					{
						balance = GetRemoteBoundary(key, TableName, TimeCheckColumns, aggregate);
						sch = true;
					}
					// stamp stays null when balance is null, the step is 0, or balance plus the
					// step is not before now. In each of these cases the loop runs one pass with
					// no upper bound.
					stamp = AddStep(balance, cacheRefreshMins);

					if (CanRegisterDeletions(CommandSource.R()) && forceReplication)
					{
						rawRowsDeleted = RegisterDeletions(key, TableName, SourceTable, GetSkipDeletedTables(),
							    TimeCheckColumns, balance);
					}
				}

				int csr = 0;
				int rowCount = 0;
				// The flag is set only for a non-empty key but is cleared in finally for any
				// non-null key.
				if (!StringUtil.Pl(key))
					EntryRegistry.SetFlag(key, true);

				// Example: balance 08:00, a 120-minute step and now 13:00 give the windows
				// (08:00,10:00] and (10:00,12:00]. The next stamp would be 14:00, which is not
				// before now, so stamp becomes null and a last open window after 12:00 ends the
				// loop.
				while (true)
				{
					if (balance != null)
						lastStart = new ExcelDate(balance.GH());

					// AltDialect providers go through column chunking. All others pull in one
					// statement.
					if (Host.Q().gS() is AltDialect)
						csr = this.ReplicateInChunks(key, TableName, SourceTable,
							KeyColumn, TimeCheckColumns, balance, stamp, sch, true, SourceColumns);
					else
						csr = this.ReplicateRange(key, TableName, SourceTable,
							TimeCheckColumns, balance, stamp, sch, true, SourceColumns);

					// The schema has been created on the first pass
					if (sch) { sch = false; }

					if (csr <= -1) break;
					rowCount += csr;
					// An empty message records status "S". When the window has no upper bound,
					// latestTime is logged as its end.
					LogStatus("", SourceTable,
								  (stamp == null ? latestTime : stamp),
								  latestTime, rowCount);

					if (stamp == null)
						break;
					balance = new ExcelDate(stamp.GH());
					if (csr == 0)
						stamp = AddStep(stamp, cacheRefreshMins);
					else
						stamp = AddStep(balance, cacheRefreshMins);
				}
				// The elapsed time is measured from latestTime, which was taken at entry, so it
				// covers the whole run.
				ExcelDate ctimestamp = ExcelDate.R();
				StringBuilderList sf = new StringBuilderList();
				sf.Cn(MessageFormatter.E("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).",
					new object[] { CommandSource.b(), rawRowsDeleted, rowCount, StringUtil.He(ctimestamp.GH(), latestTime.GH(), "millisecond") }));
				Session.WriteTrace(sf.ToString(), 1);

				// Backup runs only after every window succeeded. The error path calls Sync
				// instead.
				synchronizer.Backup();
				updateResult = new ReplicationResult((List2<IInfoRow>)null, rowCount);
			}
			catch (ReplicateBusyException)
			{
				// A busy replication is not treated as a failure: it returns zero rows and writes
				// no status record.
				updateResult = new ReplicationResult((List2<IInfoRow>)null, 0);
			}
			catch (System.Exception ex)
			{
				// When cae exists and neither V nor n holds, the logged start moves forward one
				// step, or stays put when AddStep gives null. Otherwise it is cleared. The error
				// is then logged with count -1, cae is released, and the exception is rethrown.
				if (!(Session.GetSchemaCache().bqy.cae == null ||
					Session.GetSchemaCache().bqy.cae.V || Session.GetSchemaCache().bqy.cae.n))
				{
					ExcelDate tmpSch = AddStep(lastStart, cacheRefreshMins);
					lastStart = tmpSch != null ? tmpSch : lastStart;
				}
				else
					lastStart = null;
				synchronizer.Sync();
				LogStatus(StringUtil.bS(ex), SourceTable, lastStart, latestTime, -1); // Log status of replication
				if (Session.GetSchemaCache().bqy.cae != null)
				{
					Session.GetSchemaCache().bqy.cae.K();
					Session.GetSchemaCache().bqy.cae = null;
				}
				throw;
			}
			finally
			{
				replicator.Release();
				if (key != null)
					EntryRegistry.SetFlag(key, false);
			}
			return updateResult;
		}

		/** <b>Utility Method</b>
		 * This method creates a new entry of the replication log based on the 
		 * passed in values.  An empty message marks a successful run.
		 */
		private void LogStatus(string message, ITableNameRef table, ExcelDate from, ExcelDate to, int count)
		{
			// Each call opens its own store, upserts one record and disconnects. Status is "S"
			// with the count, or "E" with the message text.
			CacheTableStore store = new CacheTableStore(Host.Q());
			string status = "";
			string details = "";
			if (StringUtil.Pl(message))
			{
				status = "S";
				details = "Records affected: " + count;
			}
			else
			{
				status = "E";
				details = message;
			}
			store.UpsertRecord(new CacheTableStore.SyncRecord(table, from, to, status, details));
			store.Disconnect();
		}
		/**
		 * This method appends the suffix to the name, shortened to the limit of the connection.
		 */
		public static string ResolveTableName(ConnectionHost host, string name, string suffix)
		{
			string result = TableReplicator.TruncateName(host.Q().gS(), host.d().c(), name, suffix);
			return result;
		}
		/**
		 * This method appends the suffix to the name and shortens the name when the
		 * provider limits its length.
		 */
		public static string TruncateName(DbProvider provider, int maxLength, string name, string suffix)
		{

			// Only SqlServerDialect with maxLength > 0 is shortened. Because the test is >=, a
			// name exactly at the limit is also cut: the name part goes through PathUtils.a with 0
			// and maxLength - suffix.Length, and the suffix is kept.
			string u = name + suffix;
			if (provider is SqlServerDialect)
			{
				if (maxLength > 0)
				{
					if (u.Length >= maxLength)
					{
						u = PathUtils.a(name, 0, maxLength - suffix.Length) + suffix;
					}
				}
			}
			string t = u;
			return t;
		}

		/**
		 * This method adds the refresh interval to the given time.  0 is an acceptable
		 * value indicating no step.
		 */
		private ExcelDate AddStep(ExcelDate start, int minutes)
		{// 0 means no step size
			// A null result means "no further window". Replicate uses it to run the final
			// unbounded pass and stop.
			if (minutes > 0 && start != null)
			{
				var res = new ExcelDate(start.GH());
				res.b(minutes);
				if (res.i(ExcelDate.R()) < 0)
					return res;// only if it is still before the current time
			}
			return null;
		}
		/**
		 * This method parses Table=cols pairs and returns the columns of the given table.
		 */
		public static string[] ParseColumnMap(string table, string map)
		{
			// An empty map gives null, while a map with no matching table gives an empty array.
			// Table names compare case-insensitively, and the first matching pair wins.
			if (StringUtil.Pl(map))
			{
				return null;
			}
			string[] bits = PathUtils.U(map, ";");
			foreach (string bit in bits)
			{
				string name = PathUtils.U(bit, "=")[0];
				string values = PathUtils.U(bit, "=")[1];
				if (name.ToLower().Equals(table.ToLower()))
				{
					return PathUtils.U(values, ",");
				}
			}
			return new string[0]; // No match
		}
		/**
		 * This method splits a comma delimited string into an array
		 */
		private static String[] SplitList(string value)
		{
			return StringUtil.Pl(value) ? new string[0] : StringUtil.p(value, true, ',');
		}
		/**
		 * This method returns the preferred column from a list of candidates.
		 */
		private static string ChooseColumn(ColumnCollection columns, string[] guess)
		{
			// The first candidate present in columns wins, and candidate order sets precedence.
			// Example: with guess {"ModifiedAt", "Updated"} and only Updated in the table, the
			// result is "Updated". With no hits, or a null guess, the result is "*".
			string q;
			string buttonOnly = "*";
			if (guess != null)
			{
				foreach (var candidate in guess)
				{
					if (columns.h(candidate))
					{
						buttonOnly = candidate;
					}
					if (!buttonOnly.Equals("*"))
						break;
				}
			}
			q = buttonOnly;
			return q;
		}

		/**
		 * @return the time column to use for the table
		 */
		private static string ResolveTimeCheckColumn(ConnectionBase connection, string table)
		{
			// Order of Precedence: 
			// 1) The ReplicateTimeCheckColumns property (either as "ReplicateTimeCheckColumns=CustomColumn" or "ReplicateTimeCheckColumns=TableName=CustomColumn,...")
			// 2) The configured time check columns
			string serviceProperties = connection.GetStringProperty("ReplicateTimeCheckColumns");
			string[] props = new String[0];
			string[] metericsBits = null;
			if (serviceProperties != null && !serviceProperties.Equals(""))
			{ // [Table=Cols,Table=Cols...]
				string[] table_cols = StringUtil.Tu(serviceProperties, ",");
				// Only the first entry decides the format. In table form, any later entry without
				// "=" throws, and only the first entry naming this table is used.
				if (table_cols[0].Contains("="))
				{
					foreach (var table_col in table_cols)
					{
						if (!table_col.Contains("="))
						{
							throw new ConnectionException("Replicate", "The format for ReplicateTimeCheckColumns is incorrect, accepted formats are 'ReplicateTimeCheckColumns=CustomColumn' and 'ReplicateTimeCheckColumns=Table=CustomColumn,...'.");
						}
						else
						{
							string[] each = PathUtils.U(table_col, "=");
							if (StringUtil.TP(each[0], table))
							{	// Found a table match
								props = new String[] { each[1] };
								break;
							}
						}
					}
				}
				else
				{	// Accepted value should then just be ReplicateTimeCheckColumns=CustomColumn
					props = table_cols;
				}
			}

			// A configured map takes priority over the default column list. The resulting
			// candidates come after those from the property, so the property is tried first.
			string dataSourceProperties = TwitterOperationRegistry.ConfigProperties.U(ConfigKey.ReplicateTimeCheckColumnMap);
			if (!StringUtil.Pl(dataSourceProperties))
			{
				metericsBits = TableReplicator.ParseColumnMap(table, dataSourceProperties);
			}
			else
			{
				metericsBits = TableReplicator.SplitList(TwitterOperationRegistry.ConfigProperties.U(ConfigKey.ReplicateDefaultTimeCheckColumns));
			}
			if (metericsBits == null)
				metericsBits = new String[0];
			String[] buffer = new String[props.Length + metericsBits.Length];
			int ctr = 0;
			foreach (var prop in props)
			{
				buffer[ctr++] = prop;
			}
			foreach (var metericsBit in metericsBits)
			{
				buffer[ctr++] = metericsBit;
			}
			return TableReplicator.ChooseColumn(connection.GetColumns((string)null, (string)null, table), buffer);
		}

		/**
		 * This method checks that every primary key column is part of the select list.
		 */
		private void CheckPrimaryKeys(StringBuilderList selectList, List2<string> keys)
		{
			// "*" needs no check. Otherwise each key must occur as a substring of the lowercased
			// list text.
			string n = selectList.ToString().ToLower();
			if (!n.Equals("*"))
			{
				IEnumeratorGeneric<string> scan = keys.S();
				try
				{
					while (scan.MoveNext())
					{
						string next = scan.get_Current();
						if (!n.Contains(next.ToLower()))
							throw new ConnectionException("ReplicationException", "You must SELECT the primary key '" + next + "' to replicate this table.");
					}
				}
				finally
				{
					if (scan != null)
						((IDisposable)scan).Dispose();
				}
			}
		}

		private StringBuilderList BuildSelectList(string table, StringBuilderList rawList, bool keepVowels, int maxLength)
		{
			StringBuilderList q = new StringBuilderList();
			ReplicationTarget select = CommandSource.RJ() == null ? CommandSource.RV() : CommandSource.RJ();
			ColumnFilter<string> t = select.N();
			// The "*" shortcut applies only when names are kept whole, there is no length limit
			// and no columns are filtered. In that case rawList stays empty.
			if (maxLength == -1 && keepVowels && t.c() == 0)
			{
				return new StringBuilderList("*");
			}
			else
			{
				// Escaping of brackets is requested only when select.Z() is null.
				return TableReplicator.BuildColumnList(GetColumnDefinitions(select.Z(), table), keepVowels, maxLength, select.Z() == null, t, rawList);
			}
		}

		private ColumnDefinition[] GetColumnDefinitions(IQueryNode selectList, string table)
		{

			ColumnDefinition[] columns;

			// An explicit column list is turned into definitions from its nodes. A leading "*" or
			// no list falls back to every column of the table.
			if (selectList != null && !selectList.Hn().p(0).Y().Equals("*"))
			{
				columns = new ColumnDefinition[selectList.Hn().R()];
				int index = 0;
				IEnumeratorOfNodes<INodeItem> scan = selectList.Hn().d();
				try
				{
					while (scan.MoveNext())
					{
						INodeItem next = scan.get_Current();
						columns[index++] = new ColumnDefinition(next.Y(), next.S());
					}
				}
				finally
				{
					if (scan != null)
						((IDisposable)scan).Dispose();
				}
				return columns;
			}
			else
			{
				return Session.GetColumns((string)null, (string)null, table).O();
			}
		}

		public ColumnDefinition[] GetSourceColumns()
		{//return all columns of the remote table.
			// The aliases are parsed as a select statement only to reuse GetColumnDefinitions. If
			// ColumnList is "*", every table column is returned.
			ColumnDefinition[] selectSymbols = this.GetColumnDefinitions((IQueryNode)CommandTextInfo.h("SELECT " + ColumnList.ToString() + " FROM Dummy").i(), TableName);
			return selectSymbols;
		}

		public static StringBuilderList BuildColumnList(ColumnDefinition[] columns, bool keepVowels, int maxLength, bool escape, ColumnFilter<string> filter, StringBuilderList aliases)
		{
			StringBuilderList u = new StringBuilderList();
			List2<string> v = new List2<string>();
			foreach (ColumnDefinition symbol in columns)
			{
				bool drop = false;
				// A column is dropped when any filter entry equals its name, ignoring case. The
				// shared list v lets BuildColumnEntry number duplicate aliases across the whole
				// table.
				if (filter != null)
				{
					foreach (string v2 in filter)
					{
						if (v2.ToLower().Equals(symbol.W().ToLower()))
						{
							drop = true;
						}
					}
				}
				if (!drop)
				{
					if (u.O() > 0)
						u.Cn(",");
					u.Cn(TableReplicator.BuildColumnEntry(symbol, keepVowels, maxLength, v, escape, aliases));
				}
			}
			return u;
		}

		/**
		 * This method returns true if the table is one of the tables listed in the
		 * configuration, in the format:
		 *
		 *   tablename1,tablename2,...
		 */
		public bool IsColumnExcluded(bool a, string f)
		{
			// Returns true only when f matches an entry in ForceReplicationTables, ignoring case.
			// A null setting gives false.
			if (a) return false; // it is going to happen anyway

			String endValue = f.ToLower();
			bool dontCheck = false;

			string[] a11 = TwitterOperationRegistry.ConfigProperties.O(ConfigKey.ForceReplicationTables);
			if (a11 != null)
			{
				foreach (var s in a11)
				{
					if (s.ToLower().Equals(endValue))
					{
						dontCheck = true;
					}
				}
			}
			return dontCheck;
		}

		private static StringBuilderList BuildColumnEntry(ColumnDefinition column, bool keepVowels, int maxLength, List2<string> usedNames, bool escape, StringBuilderList aliases)
		{

			// x is the source name from W(). z, taken from p(), becomes the alias.
			StringBuilderList v = new StringBuilderList();
			string x = column.W();
			string z = column.p();

			// Strip the vowels from the column name.
			if (!keepVowels)
			{
				foreach (string no in Vowels)
				{
					z = z.Replace(no, "");
				}
			}

			// The column might be longer than the allowed length
			// in the remote system so we need to adjust that.   
			int dupctr = 0;
			// Duplicates are counted on the shortened form, so two names that differ only beyond
			// maxLength still collide.
			string concatenated = z;
			if (maxLength != -1)
			{
				if (z.Length > maxLength)
				{
					concatenated = PathUtils.a(z, 0, maxLength);
				}
			}
			foreach (var s in usedNames)
			{
				if (concatenated.ToLower().Equals(s.ToLower()))
				{
					dupctr++;
				}
			}
			usedNames.Add(concatenated);

			// When a counter must be appended, z is cut so the name plus its digits fits
			// maxLength.
			if (maxLength != -1)
			{
				if (z.Length + string.Concat((object)dupctr)
						.Length > maxLength)
				{
					z = PathUtils.a(z, 0, maxLength - string.Concat((object)dupctr).Length);
				}
			}

			// Example: with no length limit and vowels removed, p() values "Total" and "Title"
			// both give "Ttl". The second one gets dupctr 1 and becomes "Ttl1", so its entry is
			// "Title AS Ttl1" if W() equals p().
			if (dupctr != 0)
			{
				z = z + dupctr;
			}

			if (escape)
			{
				z = z.Replace("[", "\\[");
				z = z.Replace("]", "\\]");
				x = x.Replace("[", "\\[");
				x = x.Replace("]", "\\]");
			}


			v.Cn(DbProvider.bzk.b(x));
			if (aliases.O() > 0)
				aliases.Cn(", ");
			// The alias is added only when the names differ, ignoring case. aliases always
			// receives the reverse "alias AS source" form, or just the source name.
			if (!x.ToLower().Equals(z.ToLower()))
			{ // Names aren't the same
				v.Cn(" AS ")
					.Cn(DbProvider.bzk.b(z));
				aliases.Cn(DbProvider.bzk.b(z))
					.Cn(" AS ")
					.Cn(DbProvider.bzk.b(x));
			}
			else
			{
				aliases.Cn(DbProvider.bzk.b(x));
			}
			return v;
		}
		private List2<string> GetSkipDeletedTables()
		{
			// Grab the tables from the server property
			List2<string> rw = new List2<string>();
			// Entries are lowercased here to match the lowercased table name in RegisterDeletions.
			string s = TwitterOperationRegistry.ConfigProperties.U(ConfigKey.ReplicateSkipDeletedTables);
			if (!StringUtil.Pl(s))
			{
				string[] bitns = StringUtil.TR(s, ',');
				foreach (string bitn in bitns)
				{
					rw.Add(bitn.ToLower());
				}
			}
			return rw;
		}
		private bool CanRegisterDeletions(IQueryNode plan)
		{
			// Deletion checks require ReplicateCheckDeleted (default false) and are skipped when
			// h() or Host.d().R() holds. Plans that are not a ReplicationTarget never register
			// deletions.
			if (plan is ReplicationTarget)
			{
				var replacing = ((ReplicationTarget)plan).h() || Host.d().R();
				bool enabled = TwitterOperationRegistry.ConfigProperties.j(ConfigKey.ReplicateCheckDeleted, false);
				return (enabled && !replacing);
			}
			return false;
		}

		// Characters removed from column names when they are shortened
		internal static string[] Vowels = new string[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
	}
}
