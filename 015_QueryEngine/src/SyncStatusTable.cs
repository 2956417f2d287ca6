/*
 * Keeps a per-query sync status table and wraps row fetchers with retry logic.
 * SyncStatusTable.Create picks either the context's own connection or a separate provider and
 * connection string, and derives source and destination keys from connection settings. LoadRows
 * then reads matching rows into memory for MoveNext and the Current accessors, while Upsert writes
 * one row, updating or inserting by a digest key. Both hold a static lock and open, use and close
 * a connection per call, creating the table on the first write. RetryingOperation repeats an inner
 * IRowFetcher's calls with growing waits, and StoreSyncOperation is one such fetcher: it sends a
 * string-keyed row or a statement to a store and collects the entries produced.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Records one status row per sync run in EVDEFEN_SYNC_STATUS. The row is keyed by a digest of
	/// the replicate id or query plus the source and destination keys, so the same query run
	/// between different endpoints gets separate rows.
	/// </summary>
	internal sealed class SyncStatusTable
	{
		/// <summary>
		/// Position -1 means no current row, so the first successful MoveNext lands on index 0.
		/// </summary>
		private SyncStatusTable()
		{
			this.position = -1;
		}

		/// <summary>
		/// Chooses where the status table lives and computes the keys that scope its rows. The
		/// context's connection is used once here to test its abilities and, if it is an
		/// ISchemaProvider, to build the destination key; it is not closed.
		/// </summary>
		public static SyncStatusTable Create(ConnectionBase e, OGI g)
		{
			SyncStatusTable instance = new SyncStatusTable();
			instance.context = e;
			ITransaction connection = e.BeginTransactionWith(false);
			// When StringHelper.Ev holds for both g.dbh and g.u, the context's connection is
			// shared if it allows the needed statements, otherwise a SQLite client provider with a
			// file under the cache settings path is used.
			if (StringHelper.Ev(g.dbh) && StringHelper.Ev(g.u))
			{
				if (SyncStatusTable.CanUseConnection(connection))
				{
					instance.sharedConnection = connection;
				}
				else
				{
					instance.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
					instance.connectionString = SyncStatusTable.GetDefaultConnectionString(e);
				}
			}
			else if (StringHelper.mK(g.dbh, g.w) && StringHelper.mK(g.u, g.O))
			{
				if (connection.GetTransactionInfo().v)
				{
					instance.providerName = g.dbh;
					instance.connectionString = g.u;
				}
				else
				{
					instance.sharedConnection = connection;
				}
			}
			else
			{
				// Otherwise each of provider and connection string comes from its g.dbh or g.u
				// value, falling back to g.w or g.O when StringHelper.Ev holds for the first
				// choice.
				if (StringHelper.Ev(g.dbh))
				{
					instance.providerName = g.w;
				}
				else
				{
					instance.providerName = g.dbh;
				}
				if (StringHelper.Ev(g.u))
				{
					instance.connectionString = g.O;
				}
				else
				{
					instance.connectionString = g.u;
				}
			}
			string text = e.GetCatalogSetting();
			string schema = e.GetSchemaSetting();
			// sourceKey is always computed; destinationKey stays null unless the connection is an
			// ISchemaProvider, and ComputeKey then treats the null as an empty string.
			instance.sourceKey = SyncStatusTable.BuildSettingsHash(e);
			ISchemaProvider schemaProvider = connection as ISchemaProvider;
			if (schemaProvider != null)
			{
				instance.destinationKey = SyncStatusTable.BuildProviderHash(e);
			}
			// The table is addressed with the context's catalog and schema settings, so separate
			// catalogs or schemas get separate status tables.
			instance.statusTable = new IQueryClause(text, schema, "EVDEFEN_SYNC_STATUS");
			return instance;
		}

		/// <summary>
		/// Replaces the in-memory rows with those matching one query or, when e is null, those
		/// matching this instance's source and destination keys. Failures are logged, not thrown,
		/// so after an error the row list is empty or holds only the rows read before the failure.
		/// </summary>
		public void LoadRows(yzD e)
		{
			this.rows = new Off<SyncStatusTable.SyncStatusRow>();
			this.position = -1;
			IResultSet resultSet = null;
			// The lock is static, so every instance serializes its reads and writes against the
			// table.
			lock (SyncStatusTable.syncRoot)
			{
				ITransaction connection = null;
				try
				{
					connection = this.OpenConnection();
					// With create false, a missing table leaves the row list empty instead of
					// creating the table.
					if (this.EnsureTable(connection, false))
					{
						string key = null;
						if (e != null)
						{
							// Uses an explicit ReplicateId from e.M() if present; otherwise hashes
							// a copy of the query after d is given an empty list, so e itself is
							// left unchanged and the digest matches the one Upsert computes for
							// the same query.
							string replicateId = SyncStatusTable.FindReplicateId(e.M());
							if (replicateId == null)
							{
								yzD query = (yzD)e.vg();
								query.d(new IReferenceList<ytz>());
								replicateId = SyncStatusTable.HashQuery(query);
							}
							if (replicateId != null)
							{
								key = SyncStatusTable.ComputeKey(replicateId, this.sourceKey, this.destinationKey);
							}
							// If no id could be found or hashed, key stays null and QueryById adds
							// no _id filter, selecting every row in the table.
							resultSet = this.QueryById(connection, key);
						}
						else
						{
							resultSet = this.QueryBySourceAndDestination(connection, this.sourceKey, this.destinationKey);
						}
						// Columns are looked up by name, so an index of -1 means the column is
						// absent and that field keeps its default (null, or 0 for AffectedRows).
						ColumnSet columnSet = new ColumnSet(resultSet.GetColumns());
						int idx_ReplicateId = columnSet.JR("ReplicateId", null);
						int idx_Source = columnSet.JR("Source", null);
						int idx_Destination = columnSet.JR("Destination", null);
						int idx_Query = columnSet.JR("Query", null);
						int idx_LastModTime = columnSet.JR("LastModTime", null);
						int idx_LastRunTime = columnSet.JR("LastRunTime", null);
						int idx_Info = columnSet.JR("Info", null);
						int idx_Status = columnSet.JR("Status", null);
						int idx_AffectedRows = columnSet.JR("AffectedRows", null);
						int idx_Other = columnSet.JR("Other", null);
						// Reads one row per iteration for as long as IsClosed() returns true, the
						// same test RowExists uses to detect a match.
						while (resultSet.IsClosed())
						{
							SyncStatusTable.SyncStatusRow item = new SyncStatusTable.SyncStatusRow();
							if (idx_LastModTime > -1)
							{
								// Time and count values are read with their own type codes and
								// copied only when not null; the string columns are cast straight
								// from the result.
								object obj = resultSet.GetValueRange(idx_LastModTime, 6);
								if (obj != null)
								{
									item.LastModTime = (DateTimeValue)obj;
								}
							}
							if (idx_LastRunTime > -1)
							{
								object obj2 = resultSet.GetValueRange(idx_LastRunTime, 6);
								if (obj2 != null)
								{
									item.LastRunTime = (DateTimeValue)obj2;
								}
							}
							if (idx_AffectedRows > -1)
							{
								object obj3 = resultSet.GetValueRange(idx_AffectedRows, 11);
								if (obj3 != null)
								{
									item.AffectedRows = (int)obj3;
								}
							}
							if (idx_Info > -1)
							{
								item.Info = (string)resultSet.GetValueRange(idx_Info, 16);
							}
							if (idx_Status > -1)
							{
								item.Status = (string)resultSet.GetValueRange(idx_Status, 16);
							}
							if (idx_ReplicateId > -1)
							{
								item.ReplicateId = (string)resultSet.GetValueRange(idx_ReplicateId, 16);
							}
							if (idx_Query > -1)
							{
								item.Query = (string)resultSet.GetValueRange(idx_Query, 16);
							}
							if (idx_Source > -1)
							{
								item.Source = (string)resultSet.GetValueRange(idx_Source, 16);
							}
							if (idx_Destination > -1)
							{
								item.Destination = (string)resultSet.GetValueRange(idx_Destination, 16);
							}
							if (idx_Other > -1)
							{
								item.Other = (string)resultSet.GetValueRange(idx_Other, 16);
							}
							this.rows.Add(item);
						}
					}
				}
				catch (Exception ex)
				{
					// Loads of a null query log a null query text, since SerializeQuery returns
					// null for null.
					if (this.context != null && this.context.CreateLogger() != null)
					{
						this.context.CreateLogger().LogList(2, "", "Loading Sync status DataContext for '{0}' query has failed. Error:{1}", new string[]
						{
							SyncStatusTable.SerializeQuery(e),
							StringHelper.Cd(ex)
						});
					}
				}
				finally
				{
					// The result set is closed in its own try so that a failing Close cannot stop
					// CloseConnection from running.
					try
					{
						if (resultSet != null)
						{
							resultSet.Close();
						}
					}
					catch (Exception)
					{
					}
					this.CloseConnection(connection);
				}
			}
		}

		/// <summary>
		/// Advances the cursor over rows loaded by LoadRows; returns false before any load and
		/// after the last row. Example: with 2 rows, calls return true, true, false, and position
		/// stays at 1.
		/// </summary>
		public bool MoveNext()
		{
			bool result;
			if (this.rows == null)
			{
				result = false;
			}
			else if (this.position + 1 < this.rows.S())
			{
				this.position++;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Like the other Current accessors, reads the row at position, so it must follow a
		/// MoveNext that returned true.
		/// </summary>
		public DateTimeValue CurrentLastModTime()
		{
			return this.rows.PQ(this.position).LastModTime;
		}

		public DateTimeValue CurrentLastRunTime()
		{
			return this.rows.PQ(this.position).LastRunTime;
		}

		public string CurrentStatus()
		{
			return this.rows.PQ(this.position).Status;
		}

		public string CurrentInfo()
		{
			return this.rows.PQ(this.position).Info;
		}

		public int CurrentAffectedRows()
		{
			return this.rows.PQ(this.position).AffectedRows;
		}

		public string CurrentQuery()
		{
			return this.rows.PQ(this.position).Query;
		}

		public string CurrentSource()
		{
			return this.rows.PQ(this.position).Source;
		}

		public string CurrentDestination()
		{
			return this.rows.PQ(this.position).Destination;
		}

		public string CurrentOther()
		{
			return this.rows.PQ(this.position).Other;
		}

		public string CurrentReplicateId()
		{
			return this.rows.PQ(this.position).ReplicateId;
		}

		/// <summary>
		/// Writes the status of one query run, updating the row whose _id equals the digest key or
		/// inserting a new one. Unlike LoadRows, failures are logged and rethrown after the
		/// connection is closed.
		/// </summary>
		public void Upsert(yzD query, DateTimeValue lastModTime, DateTimeValue lastRunTime, string status, string info, int affectedRows, string other)
		{
			lock (SyncStatusTable.syncRoot)
			{
				ITransaction connection = null;
				try
				{
					connection = this.OpenConnection();
					// With create true the table is created if missing; a creation failure throws
					// and ends the upsert.
					this.EnsureTable(connection, true);
					IReferenceList<INode> pars = new IReferenceList<INode>();
					ParameterList parameters = new ParameterList();
					ColumnSpec statement = null;
					OrderSpec condition = null;
					// The copy with d applied to an empty list is what gets hashed and stored in
					// the Query column, while the explicit ReplicateId is still read from the
					// original query.
					yzD rtmp = (query != null) ? (yzD)query.vg() : null;
					if (rtmp != null)
					{
						rtmp.d(new IReferenceList<ytz>());
					}
					string rid = null;
					string queryDigest = null;
					if (query != null)
					{
						rid = SyncStatusTable.FindReplicateId(query.M());
						if (rid == null)
						{
							rid = SyncStatusTable.HashQuery(rtmp);
						}
						if (rid != null)
						{
							queryDigest = SyncStatusTable.ComputeKey(rid, this.sourceKey, this.destinationKey);
						}
					}
					// The update-or-insert choice depends on a separate lookup done before the
					// write, all within the static lock.
					if (this.RowExists(connection, queryDigest))
					{
						statement = new IBulkUpdate((IConnectionHelper)null);
						statement.vw(this.statusTable);
						SyncStatusTable.AddParameter(pars, parameters, "ReplicateId", 16, rid);
						if (lastModTime != null)
						{
							SyncStatusTable.AddParameter(pars, parameters, "LastModTime", 6, lastModTime);
						}
						SyncStatusTable.AddParameter(pars, parameters, "LastRunTime", 6, lastRunTime);
						SyncStatusTable.AddParameter(pars, parameters, "Status", 16, status);
						// Info is cut to 4000 characters to fit the VARCHAR(4000) Info column; a
						// 5000-character message keeps its first 4000.
						if (info.Length > 4000)
						{
							info = TextUtil.t(info, 0, 4000);
						}
						SyncStatusTable.AddParameter(pars, parameters, "Info", 16, info);
						SyncStatusTable.AddParameter(pars, parameters, "AffectedRows", 11, affectedRows);
						SyncStatusTable.AddParameter(pars, parameters, "Other", 16, other);
						// Long query text is replaced with a prefixed digest by HashIfLong so it
						// fits the 4000-character Query column.
						SyncStatusTable.AddParameter(pars, parameters, "Query", 16, SyncStatusTable.HashIfLong(SyncStatusTable.SerializeQuery(rtmp)));
						SyncStatusTable.AddParameter(pars, parameters, "Source", 16, this.sourceKey);
						SyncStatusTable.AddParameter(pars, parameters, "Destination", 16, this.destinationKey);
						// The update rewrites every column except _id and is limited to the row
						// whose _id equals the digest key.
						condition = SyncStatusTable.AddCondition(condition, parameters, "_id", 16, queryDigest);
					}
					else
					{
						statement = new IBulkInsert((IConnectionHelper)null);
						statement.vw(this.statusTable);
						// Only the insert sets _id; when lastModTime is null that column is left
						// out of the statement entirely, in both branches.
						SyncStatusTable.AddParameter(pars, parameters, "_id", 16, queryDigest);
						SyncStatusTable.AddParameter(pars, parameters, "ReplicateId", 16, rid);
						if (lastModTime != null)
						{
							SyncStatusTable.AddParameter(pars, parameters, "LastModTime", 6, lastModTime);
						}
						SyncStatusTable.AddParameter(pars, parameters, "LastRunTime", 6, lastRunTime);
						SyncStatusTable.AddParameter(pars, parameters, "Status", 16, status);
						if (info.Length > 4000)
						{
							info = TextUtil.t(info, 0, 4000);
						}
						SyncStatusTable.AddParameter(pars, parameters, "Info", 16, info);
						SyncStatusTable.AddParameter(pars, parameters, "Source", 16, this.sourceKey);
						SyncStatusTable.AddParameter(pars, parameters, "Destination", 16, this.destinationKey);
						SyncStatusTable.AddParameter(pars, parameters, "Query", 16, SyncStatusTable.HashIfLong(SyncStatusTable.SerializeQuery(rtmp)));
						SyncStatusTable.AddParameter(pars, parameters, "AffectedRows", 11, affectedRows);
						SyncStatusTable.AddParameter(pars, parameters, "Other", 16, other);
					}
					// Assignments are attached first, then the condition, which stays null for an
					// insert.
					statement.vD(pars);
					statement.vI(condition);
					ErrorFormatter2 builder = ErrorFormatter2.B();
					builder.d(statement);
					IResultSet resultSet = null;
					try
					{
						// The write is run through the same command call as queries; the returned
						// result set, if any, is closed straight away.
						resultSet = connection.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(builder.x()), 1), parameters, 0);
					}
					finally
					{
						if (resultSet != null)
						{
							resultSet.Close();
						}
					}
				}
				catch (Exception ex)
				{
					if (this.context != null && this.context.CreateLogger() != null)
					{
						this.context.CreateLogger().LogList(2, "", "Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", new string[]
						{
							SyncStatusTable.SerializeQuery(query),
							StringHelper.Cd(ex)
						});
					}
					throw;
				}
				finally
				{
					this.CloseConnection(connection);
				}
			}
		}

		/// <summary>
		/// Returns the shared connection when there is one; otherwise opens a new connection from
		/// the stored provider name and connection string, which the caller must pass back to
		/// CloseConnection.
		/// </summary>
		public ITransaction OpenConnection()
		{
			ITransaction result;
			if (this.sharedConnection == null)
			{
				ConnectionParams connectionParams = new ConnectionParams();
				connectionParams.S("providername", this.providerName);
				connectionParams.S("connectionstring", this.connectionString);
				ITransaction connection = new CacheManager(this.context).IE(this.providerName, connectionParams);
				connection.Rollback();
				result = connection;
			}
			else
			{
				result = this.sharedConnection;
			}
			return result;
		}

		/// <summary>
		/// Connections equal to sharedConnection are left untouched because they belong to the
		/// context. For others Savepoint() is called, and any failure is only logged so cleanup
		/// never throws.
		/// </summary>
		public void CloseConnection(ITransaction e)
		{
			ITransaction shared = this.sharedConnection;
			if (shared != e)
			{
				try
				{
					if (e != null)
					{
						e.Savepoint();
					}
				}
				catch (Exception ex)
				{
					if (this.context != null && this.context.CreateLogger() != null)
					{
						this.context.CreateLogger().LogList(2, "", "Closing Sync status DataContext has failed. Error: {0}", new string[]
						{
							StringHelper.Cd(ex)
						});
					}
				}
			}
		}

		public string GetSourceName()
		{
			return this.sourceKey;
		}

		public string GetDestinationName()
		{
			return this.destinationKey;
		}

		/// <summary>
		/// Checks, and with create true makes, the status table, caching its column set so later
		/// calls return true without touching the database. A lookup error is logged and counted as
		/// a missing table.
		/// </summary>
		private bool EnsureTable(ITransaction e, bool create)
		{
			bool result;
			if (this.columns == null || this.columns.k() == 0)
			{
				try
				{
					this.columns = new ColumnSet(e.GetColumnList(this.statusTable.t(), this.statusTable.L(), this.statusTable.a()));
					result = (this.columns.k() > 0);
				}
				catch (Exception ex)
				{
					if (this.context != null && this.context.CreateLogger() != null)
					{
						this.context.CreateLogger().LogList(2, "", "Reading from EVDEFEN_STATUS_TABLE failed. Error:{0}", new string[]
						{
							StringHelper.Cd(ex)
						});
					}
					result = false;
				}
				// Returns here when only checking, or when the table already has columns.
				if (!create || result)
				{
					return result;
				}
				// The table name is quoted with the SQLite dialect, and the DDL uses bracketed
				// names, whichever provider the connection comes from.
				string text = ErrorFormatter2.o("Sqlite").Qo(this.statusTable);
				string seText = "CREATE TABLE " + text + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";
				try
				{
					e.CreateCommandWith(new DbCommandRequest(ColumnCheck.n(seText), 1), null, 0);
					// The cache is filled with definitions matching the DDL so the next call skips
					// the column lookup.
					this.columns = new ColumnSet();
					this.columns.y(new ColumnDefinition("_id", 16, 255));
					this.columns.y(new ColumnDefinition("ReplicateId", 16, 255));
					this.columns.y(new ColumnDefinition("Source", 16, 4000));
					this.columns.y(new ColumnDefinition("Destination", 16, 4000));
					this.columns.y(new ColumnDefinition("Query", 16, 4000));
					this.columns.y(new ColumnDefinition("LastModTime", 6, 19));
					this.columns.y(new ColumnDefinition("LastRunTime", 6, 19));
					this.columns.y(new ColumnDefinition("Status", 16, 1));
					this.columns.y(new ColumnDefinition("Info", 16, 4000));
					this.columns.y(new ColumnDefinition("AffectedRows", 11, 10));
					this.columns.y(new ColumnDefinition("Other", 16, 4000));
					result = true;
				}
				catch (Exception ex2)
				{
					if (this.context != null && this.context.CreateLogger() != null)
					{
						this.context.CreateLogger().LogList(2, "", "Creating EVDEFEN_STATUS_TABLE is failed. Error:{0}", new string[]
						{
							StringHelper.Cd(ex2)
						});
					}
					throw;
				}
				return result;
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Reports whether a row with this _id exists; a null key makes QueryById select all rows,
		/// and any query error counts as no row.
		/// </summary>
		private bool RowExists(ITransaction e, string key)
		{
			IResultSet resultSet = null;
			bool result;
			try
			{
				resultSet = this.QueryById(e, key);
				result = resultSet.IsClosed();
			}
			catch (Exception)
			{
				result = false;
			}
			finally
			{
				if (resultSet != null)
				{
					resultSet.Close();
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a select over the status table using a NameAdapter column node; the _id filter is
		/// added only when StringHelper.Ev does not hold for key.
		/// </summary>
		private IResultSet QueryById(ITransaction e, string key)
		{
			ParameterList parameters = new ParameterList();
			IReferenceList<INode> pars = new IReferenceList<INode>();
			pars.Add(new NameAdapter());
			IReferenceGroup select = new IReferenceGroup((IConnectionHelper)null);
			select.vw(this.statusTable);
			select.vD(pars);
			if (!StringHelper.Ev(key))
			{
				OrderSpec condition = SyncStatusTable.AddCondition(null, parameters, "_id", 16, key);
				select.vI(condition);
			}
			ErrorFormatter2 builder = ErrorFormatter2.B();
			builder.d(select);
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(builder.x()), 1);
			return e.CreateCommandWith(request, parameters, 0);
		}

		/// <summary>
		/// Each key for which StringHelper.Ev does not hold adds its own Source or Destination
		/// condition through vJ; with neither, the whole table is selected.
		/// </summary>
		private IResultSet QueryBySourceAndDestination(ITransaction e, string source, string destination)
		{
			ParameterList parameters = new ParameterList();
			IReferenceList<INode> pars = new IReferenceList<INode>();
			pars.Add(new NameAdapter());
			IReferenceGroup select = new IReferenceGroup((IConnectionHelper)null);
			select.vw(this.statusTable);
			select.vD(pars);
			if (!StringHelper.Ev(source))
			{
				OrderSpec condition = SyncStatusTable.AddCondition(null, parameters, "Source", 16, source);
				select.vJ(condition);
			}
			if (!StringHelper.Ev(destination))
			{
				OrderSpec condition2 = SyncStatusTable.AddCondition(null, parameters, "Destination", 16, destination);
				select.vJ(condition2);
			}
			ErrorFormatter2 builder = ErrorFormatter2.B();
			builder.d(select);
			DbCommandRequest request = new DbCommandRequest(ColumnCheck.n(builder.x()), 1);
			return e.CreateCommandWith(request, parameters, 0);
		}

		/// <summary>
		/// Uses the same builder and IdentifierCaseSettings.c as HashQuery, so the logged text is
		/// exactly what is hashed.
		/// </summary>
		public static string SerializeQuery(yzD e)
		{
			string result;
			if (e != null)
			{
				ErrorFormatter2 builder = ErrorFormatter2.B();
				builder.x(IdentifierCaseSettings.c);
				result = builder.Qv(e);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Null source or destination counts as empty before the concatenation is digested.
		/// Example: id "R1", source null and destination "D" give the input "R1D".
		/// </summary>
		public static string ComputeKey(string e, string g, string m)
		{
			return StringHelper.Mn(StringHelper.Mv(StringHelper.CX(e + ((g == null) ? "" : g) + ((m == null) ? "" : m))));
		}

		/// <summary>
		/// Returns the value of the first entry in e whose e() passes mK against "ReplicateId"; a
		/// null list or no match gives null.
		/// </summary>
		public static string FindReplicateId(IReferenceList<ytz> e)
		{
			string result;
			if (e != null)
			{
				using (IReferenceEnumerator<ytz> enumerator = e.S())
				{
					while (enumerator.MoveNext())
					{
						ytz item = enumerator.Current;
						if (StringHelper.mK(item.e(), "ReplicateId"))
						{
							result = item.i().vR().S((string)null);
							return result;
						}
					}
				}
			}
			result = null;
			return result;
		}

		public static string HashQuery(yzD e)
		{
			string result;
			if (e != null)
			{
				ErrorFormatter2 builder = ErrorFormatter2.B();
				builder.x(IdentifierCaseSettings.c);
				result = StringHelper.Mn(StringHelper.Mv(StringHelper.CX(builder.Qv(e))));
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Strings up to 4000 characters pass through unchanged; longer ones become "MD5:" followed
		/// by the digest from the same helper chain as ComputeKey.
		/// </summary>
		public static string HashIfLong(string e)
		{
			string result;
			if (!StringHelper.Ev(e) && e.Length > 4000)
			{
				result = "MD5:" + StringHelper.Mn(StringHelper.Mv(StringHelper.CX(e)));
			}
			else
			{
				result = e;
			}
			return result;
		}

		/// <summary>
		/// Resolves each setting named by the SyncStatusProperties configuration entry through the
		/// context, storing values under lowercased names, and builds the source key from them.
		/// </summary>
		public static string BuildSettingsHash(IProviderContext e)
		{
			string[] array = ConfigurationLookup.v.G(SettingKey.SyncStatusProperties);
			ConnectionParams connectionParams = new ConnectionParams();
			if (array != null)
			{
				string[] array2 = array;
				foreach (string text in array2)
				{
					connectionParams.S(text.ToLower(), e.ResolveConnection(text));
				}
			}
			return SyncStatusTable.BuildHash(array, connectionParams);
		}

		/// <summary>
		/// Returns null unless the context's connection is an ISchemaProvider whose GetTables
		/// result has a non-null M list; the key is built from those names and GetViews values.
		/// </summary>
		public static string BuildProviderHash(IProviderContext e)
		{
			ITransaction connection = e.BeginTransactionWith(false);
			if (!(connection is ISchemaProvider))
			{
				return null;
			}
			ISchemaProvider schemaProvider = (ISchemaProvider)connection;
			ConnectionOptions options = schemaProvider.GetTables();
			string[] m = options.M;
			if (m == null)
			{
				return null;
			}
			ConnectionParams p = schemaProvider.GetViews();
			return SyncStatusTable.BuildHash(m, p);
		}

		/// <summary>
		/// Returns null for a null or empty name list. Names are passed through StringHelper.CK,
		/// and only lowercased names present in g contribute a pair. A result longer than 4000
		/// characters, the width of the Source and Destination columns, is replaced by its
		/// GetHashCode as text.
		/// </summary>
		private static string BuildHash(string[] e, ConnectionParams g)
		{
			if (e == null || e.Length == 0)
			{
				return null;
			}
			e = StringHelper.CK(e);
			yGf builder = new yGf();
			foreach (string text in e)
			{
				string text2 = text.ToLower();
				if (g.ContainsKey(text2))
				{
					string text3 = (string)g.S(text2);
					builder.d(text2, text3);
				}
			}
			string text4 = builder.p();
			if (text4.Length > 4000)
			{
				string text5 = string.Concat(text4.GetHashCode());
				return text5;
			}
			return text4;
		}

		/// <summary>
		/// If the cache path is a directory, ConfigFile.q() and ykq.w are appended to it before
		/// forming the "data source=file:" string.
		/// </summary>
		private static string GetDefaultConnectionString(ConnectionBase e)
		{
			string cc = e.GetCacheSettings().cc();
			if (System.IO.Directory.Exists(cc))
			{
				cc = cc + ConfigFile.q() + ykq.w;
			}
			return "data source=file:" + cc;
		}

		/// <summary>
		/// A null K in the transaction info places no limit; otherwise mC must return above -1 for
		/// each of INSERT, UPDATE, DELETE and CREATE, so a K that lacks CREATE sends Create to the
		/// SQLite fallback.
		/// </summary>
		private static bool CanUseConnection(ITransaction e)
		{
			TypeMap info = e.GetTransactionInfo();
			bool flag = info.K == null || (StringHelper.mC(info.K, "INSERT") > -1 && StringHelper.mC(info.K, "UPDATE") > -1 && StringHelper.mC(info.K, "DELETE") > -1);
			bool flag2 = info.K == null || StringHelper.mC(info.K, "CREATE") > -1;
			return flag && flag2;
		}

		/// <summary>
		/// Adds a column-to-parameter assignment and the matching parameter; both use the same "p_"
		/// name built from g.H().
		/// </summary>
		private static void AddParameter(IReferenceList<INode> e, ParameterList g, string m, int s, object t)
		{
			string text = "p_" + g.H();
			e.Add(new ColumnExpr(m, new ParameterMarker("@" + text)));
			g.Add(new QueryParameter2(text, s, t));
		}

		/// <summary>
		/// Adds an equality test of column m against a new "cp_" parameter, joined with And to e
		/// when e is not null.
		/// </summary>
		private static OrderSpec AddCondition(OrderSpec e, ParameterList g, string m, int s, object t)
		{
			string text = "cp_" + g.H();
			g.Add(new QueryParameter2(text, s, t));
			OrderSpec result;
			if (e == null)
			{
				result = new ISpanTerm(new ColumnExpr(m), ColumnCategory.Equal, new ParameterMarker("@" + text));
			}
			else
			{
				result = new IPairTerm(e, FilterOperator2.And, new ISpanTerm(new ColumnExpr(m), ColumnCategory.Equal, new ParameterMarker("@" + text)));
			}
			return result;
		}

		/// <summary>
		/// When set, every operation uses this connection and CloseConnection never closes it.
		/// </summary>
		private ITransaction sharedConnection;

		private string providerName;

		private string connectionString;

		private IConnectionContext context;

		private Off<SyncStatusTable.SyncStatusRow> rows;

		private int position;

		private string sourceKey;

		private string destinationKey;

		private IQueryClause statusTable;

		/// <summary>
		/// Cached column set of the status table; null or empty means EnsureTable must look the
		/// table up again.
		/// </summary>
		private ColumnSet columns = null;

		/// <summary>
		/// Shared by all instances so reads and writes of the table never overlap within the
		/// process.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// One loaded status row; fields keep their defaults when the column is absent or, for the
		/// time and count fields, null.
		/// </summary>
		internal sealed class SyncStatusRow
		{
			public SyncStatusRow()
			{
			}

			public string Source;

			public string Destination;

			public string Query;

			public string Other;

			public string ReplicateId;

			public DateTimeValue LastModTime;

			public DateTimeValue LastRunTime;

			public string Status;

			public string Info;

			public int AffectedRows;
		}
	}

	/// <summary>
	/// Wraps another IRowFetcher and repeats its calls on retryable errors, sleeping between
	/// attempts, up to the configured maximum.
	/// </summary>
	internal class RetryingOperation : IRowFetcher
	{
		public RetryingOperation(IConnectionContext c, IRowFetcher d)
		{
			this.context = c;
			this.inner = d;
			this.errors = new Off<yyJ>();
			this.attempts = 0;
			this.waitTime = RetryingOperation.ReadRetryWaitTime(c);
			this.maxRetries = RetryingOperation.ReadMaxRetries(c);
			this.reconnects = 0;
		}

		/// <summary>
		/// One yMz error triggers a refresh through ybA and a Reconnect, which does not count as an
		/// attempt; a second yMz in the object's lifetime is rethrown wrapped in a
		/// ConnectionException. Success resets attempts and the wait time.
		/// </summary>
		public void Fetch()
		{
			bool flag = false;
			while (!this.IsExhausted())
			{
				yyJ retry = null;
				try
				{
					this.inner.Fetch();
					flag = true;
					this.attempts = 0;
					this.waitTime = RetryingOperation.ReadRetryWaitTime(this.context);
					break;
				}
				catch (yMz ex)
				{
					if (this.reconnects >= 1)
					{
						throw new ConnectionException("CoreException", ex.C(), ex);
					}
					ybA handler = new ybA(this.context, null);
					handler.p(ExecuteKind.Refresh);
					this.Reconnect();
					this.reconnects++;
				}
				catch (yyJ retryException)
				{
					retry = retryException;
				}
				catch (ConnectionException e)
				{
					// A ConnectionException is retried only if a yyJ is found in its
					// InnerException chain; otherwise it is rethrown unchanged.
					retry = this.FindRetryException(e);
					if (retry == null)
					{
						throw;
					}
				}
				if (retry != null)
				{
					// A positive x() on the error replaces the wait time; otherwise the current
					// wait is used and RecordRetry doubles it afterwards.
					if (retry.x() > 0)
					{
						this.waitTime = retry.x();
					}
					System.Threading.Thread.Sleep(this.waitTime);
					this.RecordRetry(retry);
				}
			}
			// Errors are kept after exhausting the retries for GetErrors to return, and cleared
			// only after a success.
			if (flag)
			{
				this.errors.Clear();
			}
		}

		/// <summary>
		/// Re-runs the inner Fetch, so the next GetFetched reads from a fresh fetch.
		/// </summary>
		public void Reconnect()
		{
			this.inner.Fetch();
		}

		/// <summary>
		/// Follows the same retry rules as Fetch, but after each recorded retry that leaves
		/// attempts to spare it re-runs the inner Fetch before asking again. Returns null if every
		/// attempt fails.
		/// </summary>
		public Off<IEntry> GetFetched()
		{
			bool flag = false;
			Off<IEntry> result = null;
			while (!this.IsExhausted())
			{
				yyJ retry = null;
				try
				{
					result = this.inner.GetFetched();
					flag = true;
					this.attempts = 0;
					this.waitTime = RetryingOperation.ReadRetryWaitTime(this.context);
					break;
				}
				catch (yMz ex)
				{
					if (this.reconnects >= 1)
					{
						throw new ConnectionException("CoreException", ex.C(), ex);
					}
					ybA handler = new ybA(this.context, null);
					handler.p(ExecuteKind.Refresh);
					this.Reconnect();
					this.reconnects++;
				}
				catch (yyJ retryException)
				{
					retry = retryException;
				}
				catch (ConnectionException e)
				{
					retry = this.FindRetryException(e);
					if (retry == null)
					{
						throw;
					}
				}
				if (retry != null)
				{
					if (retry.x() > 0)
					{
						this.waitTime = retry.x();
					}
					System.Threading.Thread.Sleep(this.waitTime);
					this.RecordRetry(retry);
					if (!this.IsExhausted())
					{
						this.Reconnect();
					}
				}
			}
			if (flag)
			{
				this.errors.Clear();
			}
			return result;
		}

		public Off<yyJ> GetErrors()
		{
			return this.errors;
		}

		private bool IsExhausted()
		{
			return this.attempts >= this.maxRetries;
		}

		/// <summary>
		/// Example with the default 2000 ms wait and errors whose x() is negative: the loop sleeps
		/// 2000, then 4000, then 8000 ms, because each call doubles the wait after the sleep.
		/// </summary>
		private void RecordRetry(yyJ c)
		{
			this.attempts++;
			if (c.x() < 0)
			{
				this.waitTime *= 2;
			}
			this.errors.Add(c);
			if (this.context is ConnectionBase)
			{
				ConnectionBase connection = (ConnectionBase)this.context;
				string text = "Retrying the request attempt number [{0}] after finding error: {1}";
				object[] array = new object[2];
				array[0] = this.attempts;
				array[1] = StringHelper.Cd(c);
				connection.LogErrorText(MessageFormatter.y(text, array), 2);
			}
		}

		/// <summary>
		/// Uses the connection's RetryWaitTime when it resolves to 0 or more, else the configured
		/// RetryWaitTime if that is 0 or more, else 2000 ms.
		/// </summary>
		public static int ReadRetryWaitTime(IConnectionContext c)
		{
			int num = 0;
			try
			{
				num = StringHelper.S(c.ResolveConnection("RetryWaitTime"), -1);
			}
			catch (ConnectionException)
			{
				num = -1;
			}
			int result;
			if (num > -1)
			{
				result = num;
			}
			else if (ConfigurationLookup.v.n(SettingKey.RetryWaitTime) > -1)
			{
				result = ConfigurationLookup.v.n(SettingKey.RetryWaitTime);
			}
			else
			{
				result = 2000;
			}
			return result;
		}

		/// <summary>
		/// Same lookup order as the wait time with a default of 4, then raised to at least 1 so the
		/// retry loops run at least once.
		/// </summary>
		public static int ReadMaxRetries(IConnectionContext c)
		{
			int num = 0;
			try
			{
				num = StringHelper.S(c.ResolveConnection("MaximumRequestRetries"), -1);
			}
			catch (ConnectionException)
			{
				num = -1;
			}
			int result;
			if (num > -1)
			{
				result = num;
			}
			else if (ConfigurationLookup.v.n(SettingKey.MaximumRequestRetries) > -1)
			{
				result = ConfigurationLookup.v.n(SettingKey.MaximumRequestRetries);
			}
			else
			{
				result = 4;
			}
			if (result <= 0)
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Walks the InnerException chain and returns the first yyJ, or null when there is none.
		/// </summary>
		private yyJ FindRetryException(ConnectionException c)
		{
			Exception innerException = c.InnerException;
			while (innerException != null)
			{
				if (innerException is yyJ)
				{
					return (yyJ)innerException;
				}
				innerException = innerException.InnerException;
			}
			return null;
		}

		private IConnectionContext context;

		private int attempts;

		private int waitTime;

		private int maxRetries;

		private int reconnects;

		private IRowFetcher inner;

		private Off<yyJ> errors;
	}

	internal class RetryDefaults
	{
		public RetryDefaults(int maxAttempts, int delayMs, int backoffFactor, int minDelayMs)
		{
			this.MaxAttempts = maxAttempts;
			this.DelayMs = delayMs;
			this.BackoffFactor = backoffFactor;
			this.MinDelayMs = minDelayMs;
		}

		/// <summary>
		/// Shared instance holding 3 attempts, a delay of 1, a backoff factor of 1 and a minimum
		/// delay of 0.
		/// </summary>
		public static readonly RetryDefaults Default = new RetryDefaults(3, 1, 1, 0);

		public readonly int MaxAttempts;

		public readonly int DelayMs;

		public readonly int BackoffFactor;

		public readonly int MinDelayMs;
	}

	/// <summary>
	/// Base for fetchers that run work against an ExtensionColumnReader; the context is taken from
	/// the store at construction.
	/// </summary>
	internal abstract class StoreOperation : IRowFetcher
	{
		protected internal StoreOperation(ExtensionColumnReader store, IDocumentNode dispatcher, object argument, ConnectionParams parameters)
		{
			this.dispatcher = dispatcher;
			this.argument = argument;
			this.parameters = parameters;
			this.store = store;
			this.context = this.store.i();
		}

		public abstract void Fetch();

		public abstract Off<IEntry> GetFetched();

		public ConnectionBase GetContext()
		{
			return this.context;
		}

		protected internal ConnectionBase context;

		protected internal ExtensionColumnReader store;

		protected internal IDocumentNode dispatcher;

		protected internal object argument;

		protected internal ConnectionParams parameters;
	}

	internal sealed class StoreSyncOperation : StoreOperation
	{
		public StoreSyncOperation(ExtensionColumnReader store, IDocumentNode dispatcher, object argument, ConnectionParams parameters) : base(store, dispatcher, argument, parameters)
		{
		}

		/// <summary>
		/// A string argument is looked up as a row with store.p. A collector is attached to the
		/// dispatcher, which must be an ApiClient, only when there is a found row or a statement,
		/// and then the statement or the row is sent to the store. Any other argument does nothing.
		/// </summary>
		public override void Fetch()
		{
			ExtensionColumnRow row = null;
			if (this.argument is string)
			{
				row = this.store.p((string)this.argument);
			}
			bool flag = row == null && !(this.argument is IStatementBuilder);
			if (!flag)
			{
				this.collector = new ybl();
				((ApiClient)this.dispatcher).y().wn(new Cyq(this.collector));
			}
			flag = (this.argument is IStatementBuilder);
			if (flag)
			{
				this.store.M(this.dispatcher, (IStatementBuilder)this.argument, this.parameters);
			}
			else
			{
				flag = (row != null);
				if (flag)
				{
					this.store.d(this.dispatcher, row, this.parameters);
				}
			}
		}

		/// <summary>
		/// Returns the collected entries, or an empty list when Fetch attached no collector or the
		/// collector has none.
		/// </summary>
		public override Off<IEntry> GetFetched()
		{
			Off<IEntry> entries = null;
			bool flag = this.collector != null;
			if (flag)
			{
				entries = this.collector.F();
			}
			return (entries != null) ? entries : new Off<IEntry>();
		}

		private ybl collector;
	}
}
