/*
 * Copies rows from a source table into a cache table, optionally in time windows keyed on a
 * replication column, and records each run's outcome through SyncStatusStore. The constructor
 * resolves the source and cache table names, the replication column, the lookback window in
 * minutes and the SELECT list held in Columns. Replicate then alters the cache schema, picks a
 * start time from stored status, the ReplicateStartDate setting or a minimum key, and calls
 * ReplicateRange or ReplicateInBatches once per window until the window end runs out. Every
 * generated CACHE statement is sent through ExecuteCacheCommand, and the static helpers build
 * column lists and pick the replication column from configuration.
 */
namespace QueryEngine {

internal class CacheReplicator {
	protected internal QueryStatement Source;

	protected internal ConnectionBase Host;

	protected internal DatabaseConnection Connection;

	/// <summary>
	/// Holds the column chosen by ResolveColumns, or "*" when no candidate matched; with "*"
	/// GetLastModified and GetMinKey return null and Replicate skips all start-time logic, so one
	/// unbounded copy runs.
	/// </summary>
	protected internal string ReplicationColumn;

	protected internal string SourceTable;

	protected internal string CacheTable;

	/// <summary>
	/// SQL function name wrapped around ReplicationColumn in GetMinKey; Replicate consults it only
	/// when neither stored status nor ReplicateStartDate gave a start time.
	/// </summary>
	protected internal string MinFunction;

	/// <summary>
	/// Shared state: the constructor builds this list, ValidatePrimaryKeys and ReplicateRange read
	/// it, and ReplicateInBatches replaces it for each batch, so validation in Replicate has to run
	/// before the copy loop.
	/// </summary>
	protected internal SqlBuilder Columns;

	protected internal CacheQuery Query;

  /// <summary>
  /// Order matters here: SourceTable must be set before ResolveColumns and the column lookups
  /// below, and the cache options supply the lookback, the name-shortening limits and the full-sync
  /// flag.
  /// </summary>
  internal CacheReplicator(ConnectionBase host, QueryStatement source, CacheQuery query) {
    ReplicateEnabled = false;
    LookbackMinutes = 0;
    UnitMinutes = 0;
    RequiresFullSync = false;
    ExcludedTables = new ResultList<string>();
    PrimaryKeys = new ResultList<string>();
    cacheFilePath = null;
    Host = host;
    this.Source = source;
    CacheManager cache = Host.GetSchemaCache();
    Query = query;
    Connection = cache.CreateConnection();
    Connection.brt = Host;
    SourceTable = query.TN().x() == null ? ((ISqlExpression) query.TN()).I() : query.TN().x().I();
    CacheTable = ((ISqlExpression) query.TN()).I();
    ReplicationColumn = ResolveColumns(host, SourceTable);
    RequiresFullSync = Query.TN().I() || cache.GetOptions().f();
    ReplicateEnabled = ConnectorRegistry.ConfigurationLookup.q(SettingKey.ReplicateDeletedRows, false);
    // The skip list is only read when deleted-row replication is on and no full sync is required,
    // the same two flags Replicate checks before calling CountDeletedRows.
    if (ReplicateEnabled && (!RequiresFullSync)) {
      string tableList = ConnectorRegistry.ConfigurationLookup.r(SettingKey.ReplicateSkipDeletedTables);
      if (!MetadataHelper.Hs(tableList)) {
        string[] tables = MetadataHelper.HG(tableList, ',');
        foreach (string table in tables) {
          ExcludedTables.Add(table);
        }
      }
    }
    MinFunction = ConnectorRegistry.ConfigurationLookup.s(SettingKey.ReplicateMinFunction, null);
    // The unit is matched by lowercase prefix: "minutes" gives 1, "hours" 60, "days" 1440, "weeks"
    // 10080, "months" 43200 and "years" 525600; any other text leaves UnitMinutes at 0, so
    // LookbackMinutes becomes 0 and windowing is off.
    string unit = cache.GetOptions().Cx().ToLower();
    if (unit.StartsWith("min")) {
      UnitMinutes = 1;
    }
    if (unit.StartsWith("h")) {
      UnitMinutes = 60;
    }
    if (unit.StartsWith("d")) {
      UnitMinutes = 1440;
    }
    if (unit.StartsWith("w")) {
      UnitMinutes = 10080;
    }
    if (unit.StartsWith("mon")) {
      UnitMinutes = 43200;
    }
    if (unit.StartsWith("y")) {
      UnitMinutes = 525600;
    }
    // Example: a count of 2 with unit "hours" gives 2 * 60 = 120, the LookbackMinutes value
    // GetRangeEnd uses for every window.
    LookbackMinutes = cache.GetOptions().CC();
    LookbackMinutes *= UnitMinutes;
    Columns = new SqlBuilder();
    // AppendColumnName neither strips vowels nor truncates when keepVowels is true and maxLength
    // is -1, so keepNames means column names pass through unchanged.
    bool keepNames = cache.GetOptions().T() && cache.GetOptions().j() == -1;
    // The list is built from table metadata when query.TN().x() is null or the query carries names
    // to leave out; otherwise it comes from the parsed expression through BuildSelectList or
    // BuildSimpleSelectList.
    if (query.TN().x() == null || query.TN().r(query.T().I()).r() != 0) {
      if (!keepNames || query.TN().r(query.T().I()).r() != 0) {
        ColumnInfo[] allColumns = Host.GetColumns(null, null, SourceTable);
        ResultList<string> included = new ResultList<string>();
        // Each column is checked against every name in the exclusion list case-insensitively, so
        // "Notes" is dropped when the list holds "notes".
        foreach (ColumnInfo column in allColumns) {
          bool excluded = false;
          SequenceView<string> excludedNames = query.TN().r(query.T().I());
          for (int i = 0; i < excludedNames.r(); i++) {
            string excludedName = excludedNames.T(i);
            if (column.x().ToLower().Equals(excludedName.ToLower())) {
              excluded = true;
            }
          }
          if (!excluded) {
            included.Add(column.x());
          }
        }
        // Without keepNames each name goes through AppendColumnName, which may add an AS alias
        // with vowels removed or length cut; with keepNames names are only quoted.
        if (!keepNames) {
          Cursor<string> cursor = included.B();
          try {
            while (cursor.MoveNext()) {
              string name = cursor.get_Current();
              AppendColumnName(Columns, name, cache.GetOptions().j(), cache.GetOptions().T());
            }
          } finally {
            if (cursor != null) {
              cursor.Dispose();
            }
          }
        } else {
          Cursor<string> cursor = included.B();
          try {
            while (cursor.MoveNext()) {
              string name = cursor.get_Current();
              // A comma follows every name except the one found at the last position of included.
              Columns.eW(ColumnHelper.QuoteIdentifier(Connection.D(), name)).eW((included.IndexOf(name) != included.h() - 1) ? "," : "");
            }
          } finally {
            if (cursor != null) {
              cursor.Dispose();
            }
          }
        }
      } else {
        // With keepNames and nothing excluded, all pseudo-column descriptors are quoted, and a
        // comma is written only once the builder already holds text.
        ColumnInfo[] allColumns = Host.GetPseudoColumns(null, null, SourceTable).GetAllDescriptors();
        foreach (ColumnInfo column in allColumns) {
          if (Columns.B() > 0) {
            Columns.eW(",");
          }
          Columns.eW(ColumnHelper.QuoteIdentifier(Connection.D(), column.x()));
        }
      }
    } else {
      if (!keepNames) {
        BuildSelectList(query.TN().x(), Columns, Quoter.X, Host.GetColumns(Host.ResolveCatalog(), Host.ResolveSchema(), SourceTable), cache.GetOptions().j(), cache.GetOptions().T());
      } else {
        BuildSimpleSelectList(query.TN().x(), Columns, Quoter.X);
      }
    }
  }

	protected internal bool ReplicateEnabled;

	protected internal int LookbackMinutes;

	protected internal int UnitMinutes;

	protected internal bool RequiresFullSync;

	internal ResultList<string> ExcludedTables;

	internal ResultList<string> PrimaryKeys;

	private string cacheFilePath;

  /// <summary>
  /// Builds a statement through CommandFactory, passes the current cacheFilePath to
  /// CacheQueryCommand instances and switches off statement-level caching, so each CACHE command
  /// runs against the source instead of a cached result.
  /// </summary>
  private IRowSet ExecuteCacheCommand(ResultList<QueryParameter> parameters, string sql, bool disableCache) {
    QueryStatement statement = new CommandFactory().CreateFilter(Host, 1, sql);
    if (!MetadataHelper.Hs(cacheFilePath) && statement is CacheQueryCommand) {
      ((CacheQueryCommand) statement).SetCacheFilePath(cacheFilePath);
    }
    statement.GetContext().GetSchemaCache().SetDisabled(disableCache);
    if (statement is CachedOperation) {
      ((CachedOperation) statement).SetCacheEnabled(false);
    }
    IRowSet rows = statement.ExecuteWithParameters(parameters);

    return rows;
  }

	public bool TableExists() {
		bool exists = Connection.f(CacheTable);

    return exists;
	}

	/// <summary>
	/// COUNT over ReplicationColumn counts only non-null values; when the column is "*" it becomes
	/// COUNT(*). Any error is traced at level 0 and the method returns 0.
	/// </summary>
	public int CountCachedRows() {
		System.Data.IDataReader reader = null;
		int count = 0;
		SqlBuilder log = new SqlBuilder();
		long start = Clock.l();
		try {
			Connection.M();
			DatabaseProvider provider = Connection.D().IK();
			string sql = provider.GetPagedSql(CacheQuery.h("SELECT COUNT(" + ReplicationColumn + ") AS Count FROM [" + CacheTable + "]"));
			log.eW("Executed cache query: " + sql);
			reader = Connection.l(sql, System.Data.CommandBehavior.Default,  (ResultList<QueryParameter>) null, 3);
			int ordinal;
			object value;
			while (reader.Read()) {
        ordinal = reader.GetOrdinal("Count");
				if (!reader.IsDBNull(ordinal)) {
					value = reader.GetValue(ordinal);
					count = System.Convert.ToInt32(value);
				}
			}
    } catch(System.Exception ex) {
			log.eW("Error: " + MetadataHelper.QN(ex));
			Host.WriteTrace(log.ToString(), (int) 0);
		 } finally {
			// Releasing the connection and closing the reader each sit in their own try, so a
			// failure in one does not skip the other or replace the method's result.
			try {
				Connection.r();
			} catch (System.Exception) {
      }
      if (reader != null) {
        try {
          reader.Close();
        } catch (System.Exception) {
        }
      }
    }
		long end = Clock.l();
		log.eW(" Success: ");
		log.eW("(").eW((object) (end - start)).eW(" ms)");
		Host.WriteTrace(log.ToString(), (int) 1);

    return count;
  }

	/// <summary>
	/// Looks first for a LastModTime row for this cache table in EVDEFEN_SYNC_STATUS, with quotes
	/// in the name doubled for the literal; errors there are traced and do not stop the fallback
	/// below.
	/// </summary>
	public DateTimeValue GetLastModified() {
	  System.Data.IDataReader reader = null;
		DateTimeValue lastModified = null;
		if (StringUtil2.n(ReplicationColumn, "*")) {
      return lastModified;
    } else {
			SqlBuilder log = new SqlBuilder();
			long start = Clock.l();
			try {
				Connection.M();
				DatabaseProvider provider = Connection.D().IK();
				string sql = provider.GetPagedSql(CacheQuery.h("SELECT LastModTime AS Max FROM EVDEFEN_SYNC_STATUS WHERE TableName='" + CacheTable.Replace("'", "''") + "'"));
				log.eW(MessageResources.Format("Executing cache query: [{0}]", sql));
				try {
					reader = Connection.l(sql, System.Data.CommandBehavior.Default,  (ResultList<QueryParameter>) null, 3);
					int ordinal;
					object value;
					while (reader.Read()) {
						ordinal = reader.GetOrdinal("Max");
						if (!reader.IsDBNull(ordinal)) {
							value = reader.GetValue(ordinal);
              lastModified = new DateTimeValue((System.DateTime) reader["Max"]);
            }
					}
        } catch (System.Exception error) {
					log.eW(" ").eW(MessageResources.Format("Error: {0}", MetadataHelper.QN(error)));
					Host.WriteTrace(log.ToString(), (int) 0);
				}
				// Falls back to the largest ReplicationColumn value in the cache table when the
				// status query gave no row, only NULL, or failed.
				if (lastModified == null) {
					if (reader != null) {
						reader.Close();
						reader = null;
					}
					sql = provider.GetPagedSql(CacheQuery.h("SELECT MAX(" + ColumnHelper.QuoteIdentifier(Connection.D(), ReplicationColumn) + ") AS Max FROM [" + CacheTable + "]"));
					log.eW(" ").eW(MessageResources.Format("Executed cache query: [{0}]", sql));
					reader = Connection.l(sql, System.Data.CommandBehavior.Default,  (ResultList<QueryParameter>) null, 3);
					int ordinal;
					object value;
					while (reader.Read()) {
						ordinal = reader.GetOrdinal("Max");
						if (!reader.IsDBNull(ordinal)) {
							value = reader.GetValue(ordinal);
							lastModified = DateTimeValue.j(MetadataHelper.HC(value));
						}
					}
				}
			} catch (System.Exception ex) {
				if (log.B() > 0) {
					log.eW(" ");
				}
				log.eW(MessageResources.Format("Error: {0}", MetadataHelper.QN(ex)));
				Host.WriteTrace(log.ToString(), (int) 0);
			} finally {
				try {
					Connection.r();
				} catch (System.Exception) {
        }
        if (reader != null) {
          try {
            reader.Close();
          } catch (System.Exception) {
          }
        }
      }
			long end = Clock.l();
			log.eW(" ").eW(MessageResources.Format("Success: ({0} ms).", end - start));
			Host.WriteTrace(log.ToString(), (int) 1);
			if (lastModified != null) {
				lastModified.w(-5);
			}

      return lastModified;
    }
  }

	/// <summary>
	/// Runs against the source table, not the cache, and any failure or a row count other than 1
	/// yields null, which leaves Replicate without a lower bound.
	/// </summary>
	public DateTimeValue GetMinKey() {
    if (StringUtil2.n(ReplicationColumn, "*")) {
      return null;
    }

    string sql = "SELECT " + MinFunction + "(" + ReplicationColumn + ") AS Min FROM [" + SourceTable + "]";
    IRowSet rows = null;
    try {
      rows = ExecuteCacheCommand(null, sql, false);
      if (rows.GetRowCount() == 1) {
        while (rows.IsAtEnd()) {
          return DateTimeValue.j(string.Concat(rows.GetValue(0)));
        }
      }
    } catch (System.Exception) {
    } finally {
      if (rows != null) {
        try {
          rows.Reset();
        } catch (System.Exception) {
        }
      }
    }
    return null;
  }

	/// <summary>
	/// Returns 0 without querying when the source table is on the skip list, no start time is
	/// known, or CountCachedRows reports no rows, which includes the case where counting failed.
	/// </summary>
	public int CountDeletedRows(DateTimeValue since) {
	  string sql;
	  IRowSet rows;
	  int deleted;

    if ((ExcludedTables.h() > 0) && ExcludedTables.Contains(SourceTable)) {
      return 0;
    } else if (since == null) {
      return 0;
    } else if (CountCachedRows() <= 0) {
      return 0;
    } else {
      // The start time is copied, then raised to limit when it compares below it, so the
      // GETDELETED range never reaches further back than limit.
      DateTimeValue earliest = new DateTimeValue(since.Wr());
      DateTimeValue limit = DateTimeValue.r();
      limit.v(-28);
      if (earliest.Av(limit) < 0) {
        earliest = limit;
      }
      // GetColumnCount of the returned row set is taken as the number of deleted rows.
      sql = "CACHE [" + CacheTable + "] GETDELETED FROM [" + SourceTable + "] WHERE " + ReplicationColumn + " >= '" + earliest + "'";
      rows = null;
      deleted = 0;
      try {
        rows = ExecuteCacheCommand(null, sql, false);
        deleted = rows.GetColumnCount();
      } catch (System.Exception ex) {
        // The error propagates unless MetadataHelper.B over the ReplicateIgnoreDeletedErrors
        // setting gives true; then a warning is traced and 0 is returned.
        bool ignoreErrors = MetadataHelper.B(Host.GetStringSetting("ReplicateIgnoreDeletedErrors"), false);
        if (!ignoreErrors) {
          throw ex;
        }
        Host.WriteTrace(MessageResources.Format("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", new object[0]), 1);
      } finally {
        if (rows != null) {
          try {
            rows.Reset();
          } catch (System.Exception) {
          }
        }
      }
      return deleted;
    }
  }

	/// <summary>
	/// Used for SqlServerDialect connections: key columns are repeated in every batch and the
	/// remaining columns are split into groups of maxColumns - keyCount, each copied by its own
	/// ReplicateRange call.
	/// </summary>
	public int ReplicateInBatches(DateTimeValue start, DateTimeValue end, bool inclusive, bool disableCache) {
		IRowSet schemaRows = ExecuteCacheCommand(null, "CACHE [" + CacheTable + "] SCHEMA ONLY  SELECT * FROM [" + SourceTable + "]", disableCache);
		int maxColumns = 126;
		int affected = 0;
		string keyColumns = "";
		int keyCount = 0;
		ColumnInfo[] allColumns = Host.GetColumns(null, null, SourceTable);
		ResultList<ColumnInfo> otherColumns = new ResultList<ColumnInfo>();
		// Key columns go into keyColumns, while otherColumns first receives every column; keys are
		// removed from it in the next loop.
		for (int i = 0; i < allColumns.Length; i++) {
			if (allColumns[i].SU()) {
				if (keyColumns.Length > 0) {
					keyColumns += ",";
				}
				keyColumns += ColumnHelper.QuoteIdentifier(Connection.D(), allColumns[i].x());
				keyCount++;
			}
			otherColumns.Add(allColumns[i]);
		}
    // Example: a table of 130 columns with no key column cannot be split, so it is rejected; with
    // one key the same table is copied in two batches of 125 and 4 non-key columns.
    if ((keyCount == 0) && (allColumns.Length > maxColumns)) {
      throw new System.Exception("This table cannot be replicated");
    }
    // i advances only when nothing was removed, because RemoveAt shifts the next element into
    // position i.
    for (int i = 0; i < otherColumns.h(); ) {
      if (otherColumns.Ru(i).SU()) {
        otherColumns.RemoveAt(i);
      } else {
        i++;
      }
    }
		ResultList<string> batches = new ResultList<string>();
		SqlBuilder batch = new SqlBuilder();
		for (int i = 0; i < otherColumns.h(); i++) {
			if (batch.B() > 0) {
				batch.eW(",");
			}
			batch.eW(ColumnHelper.QuoteIdentifier(Connection.D(), otherColumns.Ru(i).x()));
			// Batches are cut by position. With 2 keys, maxColumns - keyCount is 124, so a batch
			// closes after indexes 0..123, then after each further 124 columns, and finally at the
			// last column.
			int position = (i + 1) % (maxColumns - keyCount);
			if (position == 0 || i == otherColumns.h() - 1) {
        batches.Add(batch.ToString());
				batch.f(0);
			}
		}
		// When every column is a key there are no batches yet, so one empty batch is added and the
		// copy runs once with just the keys.
		if (otherColumns.h() == 0) {
      batches.Add("");
    }
		Cursor<string> cursor = batches.B();
    try {
      while (cursor.MoveNext()) {
        string batchColumns = cursor.get_Current();
        // Columns is replaced for each batch, so after this method it holds the last batch's list,
        // not the constructor's.
        Columns = new SqlBuilder();
        Columns.eW(keyColumns);
        if (Columns.B() > 0 && batchColumns.Length > 0) {
          Columns.eW(",");
        }
        Columns.eW(batchColumns);
        // affected is overwritten per batch, so the method returns the count reported for the last
        // batch.
        affected = this.ReplicateRange(start, end, inclusive, true);
      }
    } finally {
      if (cursor != null) {
        cursor.Dispose();
      }
    }

    return affected;
	}

	/// <summary>
	/// Builds one CACHE statement from Columns and the time bounds. Example with start S, end E and
	/// inclusive false: col &gt; 'S' AND col &lt;= 'E'; with only E given: col &lt;= 'E'; with
	/// neither, no WHERE clause.
	/// </summary>
	public int ReplicateRange(DateTimeValue start, DateTimeValue end, bool inclusive, bool disableCache) {
		string sql = "CACHE";
		if (!Connection.o().CY()) {
			sql += " TEMP";
		}
		sql = sql + " [" + CacheTable + "]";
		sql = sql + " SELECT " + Columns;
		sql = sql + " FROM [" + SourceTable + "]";
		if ((start != null) || (end != null)) {
      sql += " WHERE ";
      if (start != null) {
        if (!inclusive) {
          sql = sql + " " + Connection.D().IK().EscapeIdentifier(ReplicationColumn) + " > '" + start + "'";
        } else {
          sql = sql + " " + Connection.D().IK().EscapeIdentifier(ReplicationColumn) + " >= '" + start + "'";
        }
      }
      if ((start != null) && (end != null)) {
        sql += " AND ";
      }
      if (end != null) {
        sql = sql + " " + Connection.D().IK().EscapeIdentifier(ReplicationColumn) + " <= '" + end + "'";
      }
		}
		IRowSet rows = ExecuteCacheCommand(null, sql, disableCache);
		int count;
    try {
      // Reset runs in finally even when reading the count throws.
      count = rows.GetColumnCount();

      return count;
    } finally {
      rows.Reset();
    }
	}

	/// <summary>
	/// Reshapes the cache table to the current Columns list without copying rows, adding DROP
	/// EXISTING or WITH TRUNCATE according to the two connection flags.
	/// </summary>
	private void AlterCacheSchema() {
		string sql = "CACHE [" + CacheTable + "]";
		sql = sql + " ALTER SCHEMA";
		sql = sql + " SCHEMA ONLY";
		if (Connection.o().h()) {
			sql += " DROP EXISTING";
		}
		if (Connection.o().P()) {
			sql += " WITH TRUNCATE";
		}
		sql = sql + " SELECT " + Columns;
		sql = sql + " FROM [" + SourceTable + "]";
		ExecuteCacheCommand(null, sql, false);
	}

	public CachedReaderBase Replicate(string filePath) {
		cacheFilePath = filePath;
		DateTimeValue startTime = DateTimeValue.r();
		DateTimeValue lastStart = null;
		try {

			Host.WriteTrace(MessageResources.Format("Executed query: [{0}].", Query.C()), 2);
			DateTimeValue fromTime = null;
			DateTimeValue toTime = null;
			bool exists = TableExists();
			int deleted = 0;
			bool inclusive = false;
			AlterCacheSchema();
			// When either option flag is set and the table existed, its sync entry is deleted and
			// exists is cleared, so the run starts as if the cache were new: no GetLastModified
			// and no CountDeletedRows.
			if ((Host.GetSchemaCache().GetOptions().h() || Host.GetSchemaCache().GetOptions().P()) && exists) {
				SyncStatusStore store = new SyncStatusStore(Connection.D().E(), Connection.D().I());
				store.DeleteEntry(CacheTable);
				store.Close();
				exists = false;
			}
			DescriptorCollection descriptors = Host.GetPseudoColumns(null, null, SourceTable);
			for (int i = 0; i < descriptors.M(); i++) {
				if (descriptors.IsKeyAt(i)) {
					PrimaryKeys.Add(descriptors.GetDescriptionAt(i));
				}
			}
			// Start-time order: stored last-modified time, then ReplicateStartDate, then
			// MinFunction over the source; only the minimum-key start is inclusive, so the row
			// holding that minimum is copied too.
			if (!StringUtil2.n(ReplicationColumn, "*")) {
				ValidatePrimaryKeys();
				if (exists) {
					fromTime = GetLastModified();
				}
				if (fromTime == null) {
					string startDate = Host.GetStringSetting("ReplicateStartDate");
					if (!MetadataHelper.Hs(startDate)) {
						try {
							fromTime = DateTimeValue.j(startDate);
						} catch (System.Exception) {
              throw ErrorFactory.w("ReplicationException", "Failed to parse ReplicateStartDate.");
						}
					}
				}
				if ((fromTime == null) && (!MetadataHelper.Hs(MinFunction))) {
					fromTime = GetMinKey();
					inclusive = true;
				}
				// Example with start T: the first window ends at E1 = GetRangeEnd(T); a null E1
				// makes the copy open-ended above.
				toTime = GetRangeEnd(fromTime);
				if (ReplicateEnabled && (!RequiresFullSync) && exists) {
					deleted = CountDeletedRows(fromTime);
				}
			}
			int affected = 0;
			int total = 0;
			if (!MetadataHelper.Hs(cacheFilePath)) {
				EntryRegistry.SetEnabled(cacheFilePath, true);
			}
			// Each pass copies (from, to]; when rows arrive, the window slides to (to,
			// GetRangeEnd(to)], and when none do, only the end moves forward while the start stays
			// put. The loop ends on a negative count or after a pass with no end bound.
			while (true) {
				if (fromTime != null) {
					lastStart = new DateTimeValue(fromTime.Wr());
				}
				if (Connection.D().IK() is SqlServerDialect) {
					affected = ReplicateInBatches(fromTime, toTime, inclusive,  true);
				} else {
					affected = ReplicateRange(fromTime, toTime, inclusive,  true);
				}
				// Only the first pass may be inclusive; later windows start at a bound whose rows
				// were already copied.
				if (inclusive) {
					inclusive = false;
				}
				if (affected <= -1) {
					break;
				}
				total += affected;
				// Status is saved after every pass with the running total, so progress is recorded
				// window by window; on the open-ended pass startTime is stored as the
				// last-modified value.
				SaveSyncStatus("", toTime == null ? startTime : toTime, startTime, total);
				if (toTime == null) {
					break;
				}
				if (affected == 0) {
					toTime = GetRangeEnd(toTime);
				} else {
					fromTime = new DateTimeValue(toTime.Wr());
					toTime = GetRangeEnd(fromTime);
				}
			}
			DateTimeValue finished = DateTimeValue.r();
			SqlBuilder log = new SqlBuilder();
			log.eW(MessageResources.Format( "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", new object[] {
								Query.C(),deleted,total,MetadataHelper.O(finished.Wr(), startTime.Wr(), "millisecond")}));
			Host.WriteTrace(log.ToString(), (int) 1);
			CachedReaderBase result = new RowCursor((ResultList<IRequestParameters>) null, total);

      return result;
    } catch (System.Exception ex) {
			// Under the shown condition on Connection.bru, the failed window's start is moved one
			// window forward (kept when GetRangeEnd gives null) before being saved; otherwise null
			// is saved. The error is then recorded with count -1, bru is cleared and the exception
			// rethrown.
			if ((Host.GetSchemaCache().Connection.bru != null) && (!Host.GetSchemaCache().Connection.bru.e) && (!Host.GetSchemaCache().Connection.bru.T)) {
				DateTimeValue next = GetRangeEnd(lastStart);
				lastStart = (next != null) ? next : lastStart;
			} else {
				lastStart = null;
			}
			this.SaveSyncStatus(MetadataHelper.QN(ex), lastStart, startTime, -1);
			if (Host.GetSchemaCache().Connection.bru != null) {
				Host.GetSchemaCache().Connection.bru.a();
				Host.GetSchemaCache().Connection.bru = null;
			}
			throw;
		 } finally {
			// The registry entry enabled before the loop is disabled again whether the run
			// succeeded or threw.
			if (cacheFilePath != null) {
				EntryRegistry.SetEnabled(cacheFilePath, false);
			}
		}
	}

	/// <summary>
	/// Success calls pass an empty error string and get status "S" with the record count; any error
	/// text gives status "E" with that text as the message.
	/// </summary>
	private void SaveSyncStatus(string error, DateTimeValue lastModified, DateTimeValue lastRun, int affected) {
		SyncStatusStore store = new SyncStatusStore(Connection.D().E(), Connection.D().I());
		string status = "";
		string message = "";
		if (MetadataHelper.Hs(error)) {
			status = "S";
			message = "Records affected: " + affected;
		} else {
			status = "E";
			message = error;
		}
		store.Save(new SyncStatusStore.SyncEntry(CacheTable,  lastModified, lastRun,  status, message));
    store.Close();
  }

	/// <summary>
	/// Returns null when the lookback is 0, from is null, or the shifted end does not compare below
	/// DateTimeValue.r(); a null end makes the next ReplicateRange unbounded above and ends
	/// Replicate's loop.
	/// </summary>
	private DateTimeValue GetRangeEnd(DateTimeValue from) {
		if ((LookbackMinutes > 0) && (from != null)) {
			DateTimeValue end = new DateTimeValue(from.Wr());
			end.w(LookbackMinutes);
			if (end.Av(DateTimeValue.r()) < 0) {
        return end;
      }
    }

    return null;
	}

	/// <summary>
	/// StringUtil2.T is applied with ";", then "=" (element 0 compared with the table
	/// case-insensitively, element 1 as the value), then ",". Null comes back for an empty setting
	/// and an empty array when no entry matches; ResolveKeyColumn turns both into "*".
	/// </summary>
	public static string[] GetConfiguredColumns(string table, string setting) {
		if (MetadataHelper.Hs(setting)) {
      return null;
    } else {
      string[] entries = StringUtil2.T(setting, ";");
      string entry, name, value;
      for (int i = 0; i < entries.Length; i++) {
        entry = entries[i];
        name = StringUtil2.T(entry, "=")[0];
        value = StringUtil2.T(entry, "=")[1];
        if (name.ToLower().Equals(table.ToLower())) {
          string[] columns = StringUtil2.T(value, ",");

          return columns;
        }
      }

      return new string[0];
    }
  }

	public static string[] SplitList(string value) {
		string[] items;
		if (MetadataHelper.Hs(value)) {
			items = new string[]{};
    } else {
			items = MetadataHelper.v(value, true, ',');
		}
		return items;
	}

	/// <summary>
	/// Example: with candidates {"ModifiedDate", "UpdatedAt"} and only the second accepted by
	/// descriptors.C, the result is "UpdatedAt"; with null or no accepted candidate it stays "*".
	/// </summary>
	public static string ResolveKeyColumn(DescriptorCollection descriptors, string[] candidates) {
		string column = "*";
		if (candidates != null) {
			string candidate;
			for (int i = 0; i < candidates.Length; i++) {
        candidate = candidates[i];
				if (descriptors.C(candidate)) {
					column = candidate;
				}
				if (!column.Equals("*")) {
					break;
				}
			}
		}
		return column;
	}

	/// <summary>
	/// When ReplicateTableColumns is set it alone supplies the candidates, even if it has no entry
	/// for this table; ReplicateColumns is read only when it is not set.
	/// </summary>
	public static string ResolveColumns(ConnectionBase host, string table) {
	  string[] candidates;
		string tableSetting = ConnectorRegistry.ConfigurationLookup.r(SettingKey.ReplicateTableColumns);

		if (!MetadataHelper.Hs(tableSetting)) {
			string[] configured = GetConfiguredColumns(table, tableSetting);
      candidates = configured;
		} else {
			candidates = SplitList(ConnectorRegistry.ConfigurationLookup.r(SettingKey.ReplicateColumns));
		}
		return ResolveKeyColumn(host.GetPseudoColumns(null, null, table), candidates);
	}

	/// <summary>
	/// Every primary key must appear in the lowercased select list as a substring; a "*" list
	/// passes unchecked.
	/// </summary>
	private void ValidatePrimaryKeys() {
		string selected = Columns.ToString().ToLower();
		if (!selected.Equals("*")) {
			Cursor<string> cursor = PrimaryKeys.B();
      try {
        while (cursor.MoveNext()) {
          string key = cursor.get_Current();
          if (!selected.Contains(key.ToLower())) {
            throw new MetadataException( ("ReplicationException") ,  ("You must SELECT the primary key '" + key + "' to replicate this table."));
          }
        }
      } finally {
        if (cursor != null) {
          cursor.Dispose();
        }
      }
		}
	}

	/// <summary>
	/// Example: "Amount" with keepVowels false and maxLength 4 loses "o", "u" and "A" to become
	/// "mnt", which needs no truncation, so the builder gets the quoted "Amount" AS the quoted
	/// "mnt", and "mnt" is returned.
	/// </summary>
	public static string AppendColumnName(SqlBuilder builder, string name, int maxLength, bool keepVowels) {
		if (builder.B() > 0) {
			builder.eW(",");
		}
		builder.eW(Quoter.X.l(name));
		bool renamed = false;
		if (!keepVowels) {
			string[] vowels = Vowels;
			for (int i = 0; i < vowels.Length; i++) {
				string vowel = vowels[i];
        name = name.Replace(vowel, "");
			}
			renamed = true;
		}
		if ((maxLength != -1) && (name.Length > maxLength)) {
			name = StringUtil2.q(name, 0, maxLength);
			renamed = true;
		}
		if (renamed) {
			builder.eW(" AS ").eW(Quoter.X.l(name));
		}

    return name;
	}

	/// <summary>
	/// Function calls keep their alias as given, column expressions are formatted through
	/// AggregateFormatter, "*" expands to every column in columns, and plain names are shortened
	/// through AppendColumnName unless names are kept.
	/// </summary>
	public static void BuildSelectList(ISqlExpression expression, SqlBuilder builder, Quoter quoter, ColumnInfo[] columns, int maxLength, bool keepVowels) {
		bool needsSeparator = false;
		ListEnumerator<NamedExpression> items = expression.Qg().T();
		try {
			while (items.MoveNext()) {
				NamedExpression item = items.get_Current();
				if (needsSeparator) {
					builder.eW(", ");
				}
				if (item is FunctionCall2) {
					builder.eW(item);
					if ((item.Alias() != null) && (!item.Alias().Equals(""))) {
						builder.eW(" AS ").eW(quoter.l(item.Alias()));
					}
				} else {
					if (item is ColumnExpression) {
						builder.eW(AggregateFormatter.n(item.EvaluateValue())).eW(" AS ").eW(quoter.l(item.Alias()));
					} else {
						if (item.Name().Equals("*")) {
							if (!(keepVowels && maxLength == -1)) {
								for (int i = 0; i < columns.Length; i++) {
									ColumnInfo column = columns[i];
									AppendColumnName(builder, column.x(), maxLength, keepVowels);
								}
							} else {
								builder.eW(item.Name());
							}
						} else {
							// A plain name is shortened only when names are not kept and there is
							// no alias differing from the name; with such an alias the original
							// name is quoted and the alias is shortened instead.
							if (!((keepVowels && maxLength == -1) || ((item.Alias() != null) && (!item.Alias().Equals("")) && (!item.Alias().Equals(item.Name()))))) {
								SqlBuilder shortened = new SqlBuilder();
								AppendColumnName(shortened, item.Name(), maxLength, keepVowels);
								builder.eW(shortened);
							} else {
								builder.eW(quoter.l(item.Name()));
							}
						}
						if ((item.Alias() != null) && (!item.Alias().Equals("")) && (!item.Alias().Equals(item.Name()))) {
							if (!(keepVowels && maxLength == -1)) {
								string alias = AppendColumnName(new SqlBuilder(), item.Alias(), maxLength, keepVowels);
								builder.eW(" AS ").eW(quoter.l(alias));
							} else {
								builder.eW(" AS ").eW(quoter.l(item.Alias()));
							}
						}
					}
				}
				needsSeparator = true;
			}
		} finally {
			if (items != null) {
				((System.IDisposable) items).Dispose();
			}
		}
	}

	/// <summary>
	/// Same walk as BuildSelectList, but names and aliases are only quoted and "*" is written as it
	/// stands.
	/// </summary>
	public static void BuildSimpleSelectList(ISqlExpression expression, SqlBuilder builder, Quoter quoter) {
		bool needsSeparator = false;
		ListEnumerator<NamedExpression> items = expression.Qg().T();
		try {
			while (items.MoveNext()) {
				NamedExpression item = items.get_Current();
				if (needsSeparator) {
					builder.eW(", ");
				}
				if (item is FunctionCall2) {
					builder.eW(item);
					if ((item.Alias() != null) && (!item.Alias().Equals(""))) {
						builder.eW(" AS ").eW(quoter.l(item.Alias()));
					}
				} else {
					if (item is ColumnExpression) {
						builder.eW(AggregateFormatter.n(item.EvaluateValue())).eW(" AS ").eW(quoter.l(item.Alias()));
					} else {
						if (item.Name().Equals("*")) {
							builder.eW(item.Name());
						} else {
							builder.eW(quoter.l(item.Name()));
						}
						if ((item.Alias() != null) && (!item.Alias().Equals("")) && (!item.Alias().Equals(item.Name()))) {
							builder.eW(" AS ").eW(quoter.l(item.Alias()));
						}
					}
				}
				needsSeparator = true;
			}
		} finally {
			if (items != null) {
				((System.IDisposable) items).Dispose();
			}
		}
	}

	/// <summary>
	/// Includes "y" and "Y", so AppendColumnName also drops those letters.
	/// </summary>
	private static string[] Vowels = new string[]{"a", "e", "i", "o", "u",
			"y", "A", "E", "I", "O", "U", "Y"};
}

}
