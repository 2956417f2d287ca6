/*
 * Keeps the metadata of a source (catalogs, schemas, tables, procedures, functions, their
 * parameters, columns and indexes) in six tables of a cache database, and answers lookups from
 * those tables. Each Get method takes a read session and selects rows. When none come back, it
 * reads a status row and returns an empty array if that row records an empty list ("E"), otherwise
 * null. Each Save method takes a write session and runs one transaction: it tries to lock the
 * status table and the data table, deletes the old rows, batch-inserts or bulk-loads the new ones,
 * replaces the status row with "F" or "E", and commits; on any error it logs, rolls back and
 * rethrows. The pooling setting decides whether every call opens and closes its own session or two
 * shared sessions are reused; the shared ones are created under a lock on the registry write
 * handle for "ROOT". InitializeTables must run first, because it sets cacheKey, which selects that
 * registry entry, and it creates any missing tables.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// Keeps the metadata of the source in tables of the cache database.
	/// </summary>
	internal sealed class MetadataCacheProvider : CacheProviderBase
	{
		/// <summary>
		/// Status table helper. Each row is keyed by catalog, schema, object, parent type and item
		/// type, and holds "F" when the last save of that list had rows or "E" when it was empty.
		/// Readers fall back to it only after a data select returns nothing.
		/// </summary>
		private readonly StatusTable fStatusRulesQueryFile;
		/// <summary>
		/// Holds catalog, schema, table, procedure and function rows. Each Save of those kinds
		/// locks it together with the status table.
		/// </summary>
		private readonly ObjectsTable fObjsRulesQueryFile;
		/// <summary>
		/// Column rows. Written only through WriteColumns, which both SaveColumns and
		/// RemoveMetadata use.
		/// </summary>
		private readonly ColumnsTable fColsRulesQueryFile;
		/// <summary>
		/// Procedure parameter rows. SaveProcedureParameters replaces the rows of one routine at a
		/// time.
		/// </summary>
		private readonly SpParamsTable fSpPRulesQueryFile;
		/// <summary>
		/// Function parameter rows. WriteFunctionParameters replaces the rows of one function at a
		/// time.
		/// </summary>
		private readonly FuncParamsTable fFuncPRulesQueryFile;
		/// <summary>
		/// Index rows. Written only through WriteIndexes, which both SaveIndexes and RemoveMetadata
		/// use.
		/// </summary>
		private readonly IndexesTable fIndexRulesQueryFile;
		/// <summary>
		/// Catalog that qualifies all six cache table names, read from the "cachecatalog" setting
		/// and used only by the constructor.
		/// </summary>
		private string tbl_cat;
		/// <summary>
		/// Schema that qualifies all six cache table names, read from the "cacheschema" setting.
		/// </summary>
		private string tbl_sch;
		/// <summary>
		/// Shared read session, used only when pooling is off. It is created lazily by
		/// GetThisMockConnection and closed by DisposeConnections.
		/// </summary>
		private CacheSession fDbMock;
		/// <summary>
		/// Shared write session with auto-commit off, used only when pooling is off. It is created
		/// lazily by GetThisMockConnectionAlter.
		/// </summary>
		private CacheSession fDbMockAlter;
		/// <summary>
		/// Registry entry for cacheKey. It is fetched on the first InvokeProxyMethod or
		/// InvokeProxyLookup call and kept for later calls, so a later change to cacheKey does not
		/// replace it.
		/// </summary>
		private CacheEntry fDbMockListener;
		/// <summary>
		/// Set by InitializeTables from the connection's sensitive key mask. It selects the
		/// registry entry whose handles serve as locks, and DisposeConnections releases that entry
		/// by this key.
		/// </summary>
		protected internal string cacheKey;
		/// <summary>
		/// When true, each Get and Save opens its own session and RelConn or RelConnAlter closes
		/// it. When false, the two shared sessions are reused and those release methods do nothing.
		/// </summary>
		private bool CacheDbHasPoolingEnabled;

		/// <summary>
		/// Static, so every instance of this class asks the same registry, with entries looked up
		/// by cacheKey.
		/// </summary>
		private static CacheRegistry registry = new CacheRegistry();

		/// <summary>
		/// Constructor sets the initial values of the variables.
		/// </summary>
		/// <param name="prefs">The connection whose settings are used.</param>
		/// <param name="name">Prefix of the cache table names.</param>
		public MetadataCacheProvider(ConnectionBase2 prefs, string name) : base(prefs)
		{
			// These two settings apply to all six tables. An unset catalog or schema is passed on
			// to ObjectName.Create as returned.
			tbl_cat = fPrefs.GetStringSetting("cachecatalog");
			tbl_sch = fPrefs.GetStringSetting("cacheschema");
			CacheDbHasPoolingEnabled = fPrefs.GetBoolSetting("CacheDbHasPoolingEnabled", false);
			// Example: name "arc" gives "arc_sys_metadata_status"; a blank name gives
			// "sys_metadata_status". Two providers with different names can therefore share one
			// cache schema.
			string prefix = StringUtil.IsBlank(name) ? "" : name + "_";
			// Every name is qualified with the cache catalog and schema and quoted before the
			// table helper receives it.
			fStatusRulesQueryFile = new StatusTable(ObjectName.Create(tbl_cat, tbl_sch, prefix + "sys_metadata_status").ToQuotedName());
			fColsRulesQueryFile = new ColumnsTable(ObjectName.Create(tbl_cat, tbl_sch, prefix + "sys_metadata_columns").ToQuotedName());
			fObjsRulesQueryFile = new ObjectsTable(ObjectName.Create(tbl_cat, tbl_sch, prefix + "sys_metadata_objects").ToQuotedName());
			fIndexRulesQueryFile = new IndexesTable(ObjectName.Create(tbl_cat, tbl_sch, prefix + "sys_metadata_indexes").ToQuotedName());
			fSpPRulesQueryFile = new SpParamsTable(ObjectName.Create(tbl_cat, tbl_sch, prefix + "sys_metadata_spparams").ToQuotedName());
			fFuncPRulesQueryFile = new FuncParamsTable(ObjectName.Create(tbl_cat, tbl_sch, prefix + "sys_metadata_funcparams").ToQuotedName());
			// Both shared sessions start null and are only opened on first use, so building the
			// provider touches no database.
			fDbMock = null;
			fDbMockAlter = null;
		}

		#region connections
		/// <summary>
		/// Returns a read session. With pooling, a new session is opened on each call and set to
		/// ReadIsolation, and the caller must pass it to RelConn. Without pooling, one shared
		/// session is created once and returned on every later call.
		/// </summary>
		private CacheSession GetThisMockConnection()
		{
			if (CacheDbHasPoolingEnabled)
			{
				CacheSession conn = fPrefs.CreateCacheDatabase(true);
				conn.Open();
				// Only pooled sessions get ReadIsolation here. The shared session keeps the level
				// it was opened with.
				conn.SetIsolationLevel(TransactionHelper.ReadIsolation);
				return conn;
			}

			if (fDbMock == null)
			{
				// The lock target is the registry write handle for "ROOT". The second null check
				// inside the lock stops two threads that both saw null from each opening a
				// session.
				lock (InvokeProxyMethod("ROOT", null, null, null))
				{
					if (fDbMock == null)
					{
						fDbMock = fPrefs.CreateCacheDatabase(true);
						fDbMock.Open();
					}
				}
			}
			return fDbMock;
		}

		/// <summary>
		/// Pairs with GetThisMockConnection and is always called from a finally block. It closes
		/// only pooled sessions; the shared one stays open until DisposeConnections.
		/// </summary>
		private void RelConn(CacheSession conn)
		{
			if (CacheDbHasPoolingEnabled)
				conn.Close();
		}

		/// <summary>
		/// Returns a write session with auto-commit off. With pooling, each call builds a new one
		/// through GetThisNewConnectionAlter. Otherwise one shared session is built once, using the
		/// same double-checked lock as the read session.
		/// </summary>
		private CacheSession GetThisMockConnectionAlter()
		{
			if (CacheDbHasPoolingEnabled)
				return GetThisNewConnectionAlter();

			if (fDbMockAlter == null)
			{
				lock (InvokeProxyMethod("ROOT", null, null, null))
				{
					if (fDbMockAlter == null)
					{
						fDbMockAlter = GetThisNewConnectionAlter();
					}
				}
			}

			return fDbMockAlter;
		}

		/// <summary>
		/// Opens a new cache session for writing and requires transaction support. Any failure is
		/// raised as a CacheFailure error, and a session that was already opened is closed before
		/// the error leaves the method.
		/// </summary>
		private CacheSession GetThisNewConnectionAlter()
		{
			CacheSession conn = null;
			// Stays true until the session is fully set up. An exception from Open, the capability
			// check or the auto-commit change therefore closes the half-built session in the
			// finally block.
			bool closeOnExit = true;
			try
			{
				try
				{
					conn = fPrefs.CreateCacheDatabase(true);
					conn.Open();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while connect to the write realDb.", new object[0]);
				}
				// Every write path depends on BeginTransaction, Commit and Rollback, so a cache
				// database without transactions is refused and the failure is logged.
				if (!conn.GetCapabilities().SupportsTransactions)
				{
					string message = "The realDB doesn't support transaction! The metadata cache failed!";
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, message, new object[0]);
					}
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, message, new object[0]);
				}
				try
				{
					// With auto-commit off, the deletes and inserts of one Save become visible
					// together at Commit, or vanish together at Rollback.
					conn.SetAutoCommit(false);
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Unable to disable the auto-commit feature.", new object[0]);
				}
				// From here on the caller owns the session, so the finally block must not close
				// it.
				closeOnExit = false;
				return conn;
			}
			finally
			{
				if (closeOnExit && conn != null)
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Pairs with GetThisMockConnectionAlter. It closes only pooled write sessions.
		/// </summary>
		private void RelConnAlter(CacheSession conn)
		{
			if (CacheDbHasPoolingEnabled)
				conn.Close();
		}
		#endregion

		/// <summary>
		/// Builds cacheKey, then checks all six cache tables and creates the missing ones. It must
		/// run before any other call that takes a shared session.
		/// </summary>
		public override void InitializeTables()
		{
			base.InitializeTables();
			var cname = new NameBuilder();
			cname.SetNames(((EvdeFenConnection)(object)fPrefs).GetSensitiveKeyMask());
			// cacheKey is assigned before the first session is fetched. Without pooling,
			// GetThisMockConnection locks on the registry handle looked up by this key.
			cacheKey = cname.GetFullName();
			// Serializes concurrent InitializeTables calls on the same instance.
			lock (this)
			{
				CacheSession conn = GetThisMockConnection();
				try
				{
					// The array order is the order in which tables are checked, and the order in
					// which missing tables are created.
					var sqlSet = new CacheTable[6];
					sqlSet[0] = fStatusRulesQueryFile;
					sqlSet[1] = fObjsRulesQueryFile;
					sqlSet[2] = fColsRulesQueryFile;
					sqlSet[3] = fSpPRulesQueryFile;
					sqlSet[4] = fFuncPRulesQueryFile;
					sqlSet[5] = fIndexRulesQueryFile;
					CreateIfNotExistTables(conn, sqlSet);
				}
				finally
				{
					RelConn(conn);
				}
			}
		}

		/// <summary>
		/// Closes the shared sessions. With pooling enabled it returns at once, so the registry
		/// entry is not released on that path either.
		/// </summary>
		public override void DisposeConnections()
		{
			if (CacheDbHasPoolingEnabled)
				return;

			if (fDbMock != null)
			{
				// Each close runs while holding the same "ROOT" handle the getters lock, so it
				// cannot overlap a lazy creation in progress.
				lock (InvokeProxyMethod("ROOT", null, null, null))
					fDbMock.Close();
			}
			if (fDbMockAlter != null)
			{
				lock (InvokeProxyMethod("ROOT", null, null, null))
					fDbMockAlter.Close();
			}
			// Releases the registry entry for this provider's key.
			registry.ReleaseEntry(cacheKey);
		}

		/// <summary>
		/// Removes cached metadata in one transaction. parentType must not be null, because Equals
		/// is called on it. "ROOT" empties all six tables. "TABLE" deletes the column and/or index
		/// rows of one object together with their status rows and writes no new status, so later
		/// reads of that table return null. Any other parentType commits an empty transaction.
		/// </summary>
		public override void RemoveMetadata(string catalog, string schema, string obj, string parentType, string itemType)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					try
					{
						// The transaction starts inside the outer try, so the write session is
						// released even when BeginTransaction fails.
						conn.BeginTransaction();
					}
					catch (Exception ex)
					{
						throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
					}
					// ROOT wipes the status table as well as the data tables, so afterwards every
					// lookup that finds no rows returns null.
					if (parentType.Equals("ROOT"))
					{
						CacheCommand command = fStatusRulesQueryFile.CreateClearCommand();
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						command = fObjsRulesQueryFile.CreateClearCommand();
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						command = fColsRulesQueryFile.CreateClearCommand();
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						command = fIndexRulesQueryFile.CreateClearCommand();
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						command = fSpPRulesQueryFile.CreateClearCommand();
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						command = fFuncPRulesQueryFile.CreateClearCommand();
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
					}
					else if (parentType.Equals("TABLE"))
					{
						// A null itemType throws a CacheFailure. The catch below logs it, rolls
						// back and rethrows it.
						if (itemType == null)
						{
							throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, "Not Support.", new object[0]);
						}
						if (itemType.Equals("*"))
						{
							// Passing a null list makes WriteColumns and WriteIndexes delete the
							// rows and their status without inserting anything. Item types other
							// than "*", "INDEXES" and "COLUMNS" change nothing.
							WriteColumns(conn, catalog, schema, obj, null);
							WriteIndexes(conn, catalog, schema, obj, null);
						}
						else if (itemType.Equals("INDEXES"))
						{
							WriteIndexes(conn, catalog, schema, obj, null);
						}
						else if (itemType.Equals("COLUMNS"))
						{
							WriteColumns(conn, catalog, schema, obj, null);
						}
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						// The rollback failure branch logs the message of the original error, not
						// of the rollback error, and swallows the rollback error so that the
						// original exception is the one rethrown.
						Log.Log(1, LogEntry.MetaStorage, "Error while insert IndexInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					// A bare throw keeps the original exception and its stack trace.
					throw;
				}
			}
			finally
			{
				// The session is released on success and on failure alike.
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Empties every cache table and all status rows. The "*" item type has no effect on the
		/// ROOT branch.
		/// </summary>
		public override void ClearAll()
		{
			RemoveMetadata(null, null, null, "ROOT", "*");
		}

		/// <summary>
		/// Returns cached catalogs. Rows are read first and returned when there is at least one.
		/// Otherwise the ROOT/CATALOG status decides: an "E" gives an empty array, and any other
		/// status or no status gives null.
		/// </summary>
		public override NamedValueSet[] GetCatalogs()
		{
			CacheSession conn = GetThisMockConnection();
			NamedValueSet[] catalogInfo;
			try
			{
				NamedValueSet[] catalogInfoTmp;
				CacheCommand command = fObjsRulesQueryFile.CreateSelectCatalogsCommand();
				try
				{
					CacheReader qResult = command.Execute(conn);
					catalogInfoTmp = fObjsRulesQueryFile.ReadCatalogs(qResult);
				}
				finally
				{
					command.Close();
				}
				if (catalogInfoTmp != null && catalogInfoTmp.Length > 0)
				{
					catalogInfo = catalogInfoTmp;
				}
				else
				{
					string checkResult;
					// Both branches end in the same select: null catalog, schema and object with
					// ROOT/CATALOG. Only the helper that builds it differs.
					if (ConnectionFactory3.HasSetting(fPrefs, "Catalogs"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "Catalogs", null, null);
					}
					else
					{
						checkResult = QueryStatusRulesFileStatus(conn, null, null, null, "ROOT", "CATALOG");
					}
					// An "F" status with no rows also ends here and gives null, because rows were
					// already tried above.
					if (StringUtil.ContainsItem("E", checkResult))
					{
						catalogInfo = new NamedValueSet[0];
					}
					else
					{
						catalogInfo = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return catalogInfo;
		}

		/// <summary>
		/// Returns cached schemas of one catalog. Unlike the other lookups, it reads the status
		/// first and selects rows only when the status is "F".
		/// </summary>
		public override RoutineInfo[] GetSchemas(string argsCatalog)
		{
			CacheSession conn = GetThisMockConnection();
			RoutineInfo[] retValue;
			try
			{
				string checkResult;
				// With a "Schemas" setting the status row has a null catalog, matching
				// SaveSchemas. One status then answers for every catalog, and argsCatalog only
				// filters the row select.
				if (ConnectionFactory3.HasSetting(fPrefs, "Schemas"))
				{
					checkResult = QueryOneStatusFieldStatus(conn, "Schemas", null, null);
				}
				else
				{
					checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, null, null, "CATALOG", "SCHEMA");
				}
				// No status row gives null. "E" gives an empty array. "F" returns whatever rows
				// the select yields, which may be none. Any other value gives null.
				if (checkResult == null)
				{
					retValue = null;
				}
				else if (StringUtil.ContainsItem("E", checkResult))
				{
					retValue = new RoutineInfo[0];
				}
				else if (StringUtil.ContainsItem("F", checkResult))
				{
					CacheCommand command = fObjsRulesQueryFile.CreateSelectSchemasCommand(argsCatalog);
					try
					{
						CacheReader qResult = command.Execute(conn);
						retValue = fObjsRulesQueryFile.ReadSchemas(qResult);
					}
					finally
					{
						command.Close();
					}
				}
				else
				{
					retValue = null;
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Returns cached tables. Catalog and schema are trimmed first, and the trimmed values are
		/// used for both the status lookup and the row select. The result depends on a status row
		/// for every requested table type.
		/// </summary>
		public override TableInfo[] GetTables(string argsCatalog, string argsSchema, string argsNameRefine, string[] tableTypes)
		{
			CacheSession conn = GetThisMockConnection();
			TableInfo[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				if (tableTypes == null)
				{
					// A null type list is replaced by the defaults. SaveTables does the same, so
					// status rows are written and read for the same types.
					tableTypes = TableTypes.GetDefaultTypes();
				}
				string checkResult = null;
				// Folds the statuses of all types through CheckResult. Example: types [A, B] with
				// A "E" and B "F" give "E" and then "F"; all "E" stays "E".
				for (int i = 0; i < tableTypes.Length; i++)
				{
					string tType = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, null, "SCHEMA", tableTypes[i]);
					if (tType == null)
					{
						// One type with no status row makes the combined result unknown, so the
						// loop stops and the row select below is skipped unless a name was given.
						checkResult = null;
						break;
					}
					checkResult = CheckResult(checkResult, tType);
				}
				if (checkResult == null)
				{
					// With no status and no name the answer is null. With a name, as EnsureTable
					// passes one, the rows are selected anyway and returned only when at least one
					// matches.
					if (argsNameRefine == null)
					{
						retValue = null;
					}
					else
					{
						TableInfo[] retTmp;
						CacheCommand command = fObjsRulesQueryFile.CreateSelectTablesCommand(argsCatalog, argsSchema, argsNameRefine, tableTypes);
						try
						{
							CacheReader qResult = command.Execute(conn);
							retTmp = fObjsRulesQueryFile.ReadTables(qResult);
						}
						finally
						{
							command.Close();
						}
						if (retTmp != null && retTmp.Length > 0)
						{
							retValue = retTmp;
						}
						else
						{
							retValue = null;
						}
					}
				}
				else if (StringUtil.ContainsItem("F", checkResult))
				{
					CacheCommand command = fObjsRulesQueryFile.CreateSelectTablesCommand(argsCatalog, argsSchema, argsNameRefine, tableTypes);
					try
					{
						CacheReader qResult = command.Execute(conn);
						retValue = fObjsRulesQueryFile.ReadTables(qResult);
					}
					finally
					{
						command.Close();
					}
				}
				else if (StringUtil.ContainsItem("E", checkResult))
				{
					// Every requested type was saved with no tables.
					retValue = new TableInfo[0];
				}
				else
				{
					retValue = null;
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Returns cached procedures matching the name pattern. Rows are tried first. Only when
		/// none come back does the status decide between an empty array ("E") and null. The status
		/// lookup does not use the name pattern.
		/// </summary>
		public override ProcedureInfo[] GetProcedures(string argsCatalog, string argsSchema, string argsSPNameRegexp)
		{
			CacheSession conn = GetThisMockConnection();
			ProcedureInfo[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				ProcedureInfo[] retTmp;
				CacheCommand command = fObjsRulesQueryFile.CreateSelectProceduresCommand(argsCatalog, argsSchema, argsSPNameRegexp);
				try
				{
					CacheReader qResult = command.Execute(conn);
					retTmp = fObjsRulesQueryFile.ReadProcedures(qResult);
				}
				finally
				{
					command.Close();
				}
				// Non-empty rows are returned without touching the status table.
				if (retTmp != null && retTmp.Length > 0)
				{
					retValue = retTmp;
				}
				else
				{
					string checkResult;
					if (ConnectionFactory3.HasSetting(fPrefs, "Procedures"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "Procedures", null, null);
					}
					else
					{
						// Per-schema status, keyed by the trimmed catalog and schema, as
						// SaveProcedures writes it when no setting is present.
						checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, null, "SCHEMA", "PROCEDURE");
					}
					// An "F" status with no rows falls through to null here, unlike GetColumns,
					// which returns the empty read.
					if (StringUtil.ContainsItem("E", checkResult))
					{
						retValue = new ProcedureInfo[0];
					}
					else
					{
						retValue = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Mirrors GetProcedures for functions. The status comes from the global "Functions" row or
		/// the SCHEMA/FUNCTION row of the trimmed catalog and schema, as WriteFunctionStatus writes
		/// them.
		/// </summary>
		public override ProcedureInfo[] GetFunctions(string argsCatalog, string argsSchema, string argsFuncNameRegexp)
		{
			CacheSession conn = GetThisMockConnection();
			ProcedureInfo[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				ProcedureInfo[] retTmp;
				CacheCommand command = fObjsRulesQueryFile.CreateSelectFunctionsCommand(argsCatalog, argsSchema, argsFuncNameRegexp);
				try
				{
					CacheReader qResult = command.Execute(conn);
					retTmp = fObjsRulesQueryFile.ReadFunctions(qResult);
				}
				finally
				{
					command.Close();
				}
				if (retTmp != null && retTmp.Length > 0)
				{
					retValue = retTmp;
				}
				else
				{
					string checkResult;
					if (ConnectionFactory3.HasSetting(fPrefs, "Functions"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "Functions", null, null);
					}
					else
					{
						checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, null, "SCHEMA", "FUNCTION");
					}
					if (StringUtil.ContainsItem("E", checkResult))
					{
						retValue = new ProcedureInfo[0];
					}
					else
					{
						retValue = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Returns cached columns of one table. Rows come first. With no rows, "F" returns the
		/// empty or null read as is, "E" gives an empty array, and anything else gives null.
		/// </summary>
		public override ColumnDefinition[] GetColumns(string argsCatalog, string argsSchema, string argsTable)
		{
			CacheSession conn = GetThisMockConnection();
			ColumnDefinition[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				ColumnDefinition[] retTmp;
				CacheCommand command = fColsRulesQueryFile.CreateSelectCommand(argsCatalog, argsSchema, argsTable);
				try
				{
					CacheReader qResult = command.Execute(conn);
					retTmp = fColsRulesQueryFile.ReadColumns(qResult);
				}
				finally
				{
					command.Close();
				}
				if (retTmp != null && retTmp.Length > 0)
				{
					retValue = retTmp;
				}
				else
				{
					string checkResult;
					if (ConnectionFactory3.HasSetting(fPrefs, "Columns"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "Columns", null, null);
					}
					else
					{
						checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, argsTable, "TABLE", "COLUMNS");
					}
					if (StringUtil.ContainsItem("F", checkResult))
					{
						// Example: the status says "F" but the select found nothing, so retTmp,
						// which is null or empty, is passed on unchanged.
						retValue = retTmp;
					}
					else if (StringUtil.ContainsItem("E", checkResult))
					{
						retValue = new ColumnDefinition[0];
					}
					else
					{
						retValue = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Returns cached parameters of one procedure. Saving a non-empty list writes no status
		/// row, so a populated cache is recognized by its rows alone. The status only tells a saved
		/// empty list ("E") from nothing cached (null).
		/// </summary>
		public override ParameterInfo2[] GetProcedureParameters(string argsCatalog, string argsSchema, string argsProcedure)
		{
			CacheSession conn = GetThisMockConnection();
			ParameterInfo2[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				ParameterInfo2[] retTmp;
				CacheCommand command = fSpPRulesQueryFile.CreateSelectCommand(argsCatalog, argsSchema, argsProcedure);
				try
				{
					CacheReader qResult = command.Execute(conn);
					retTmp = fSpPRulesQueryFile.ReadParameters(qResult);
				}
				finally
				{
					command.Close();
				}
				if (retTmp != null && retTmp.Length > 0)
				{
					retValue = retTmp;
				}
				else
				{
					string checkResult;
					if (ConnectionFactory3.HasSetting(fPrefs, "SPParameters"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "SPParameters", null, null);
					}
					else
					{
						checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, argsProcedure, "PROCEDURE", "PROCEDUREPARAMETERS");
					}
					if (StringUtil.ContainsItem("E", checkResult))
					{
						retValue = new ParameterInfo2[0];
					}
					else
					{
						retValue = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Mirrors GetProcedureParameters for functions, reading the global "FunctionParameters"
		/// row or the FUNCTION/FUNCTIONPARAMETERS row of the given function.
		/// </summary>
		public override ParameterInfo2[] GetFunctionParameters(string argsCatalog, string argsSchema, string argsFunction)
		{
			CacheSession conn = GetThisMockConnection();
			ParameterInfo2[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				ParameterInfo2[] retTmp;
				CacheCommand command = fFuncPRulesQueryFile.CreateSelectCommand(argsCatalog, argsSchema, argsFunction);
				try
				{
					CacheReader qResult = command.Execute(conn);
					retTmp = fFuncPRulesQueryFile.ReadParameters(qResult);
				}
				finally
				{
					command.Close();
				}
				if (retTmp != null && retTmp.Length > 0)
				{
					retValue = retTmp;
				}
				else
				{
					string checkResult;
					if (ConnectionFactory3.HasSetting(fPrefs, "FunctionParameters"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "FunctionParameters", null, null);
					}
					else
					{
						checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, argsFunction, "FUNCTION", "FUNCTIONPARAMETERS");
					}
					if (StringUtil.ContainsItem("E", checkResult))
					{
						retValue = new ParameterInfo2[0];
					}
					else
					{
						retValue = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Returns cached indexes of one table. Rows come first, then the TABLE/INDEX status: "E"
		/// gives an empty array, and anything else gives null.
		/// </summary>
		public override TableSchema[] GetIndexes(string argsCatalog, string argsSchema, string argsTable)
		{
			CacheSession conn = GetThisMockConnection();
			TableSchema[] retValue;
			try
			{
				argsCatalog = TrimCatalog(argsCatalog);
				argsSchema = TrimSchema(argsSchema);
				TableSchema[] retTmp;
				CacheCommand command = fIndexRulesQueryFile.CreateSelectCommand(argsCatalog, argsSchema, argsTable);
				try
				{
					CacheReader qResult = command.Execute(conn);
					retTmp = fIndexRulesQueryFile.ReadIndexes(qResult);
				}
				finally
				{
					command.Close();
				}
				if (retTmp != null && retTmp.Length > 0)
				{
					retValue = retTmp;
				}
				else
				{
					string checkResult;
					if (ConnectionFactory3.HasSetting(fPrefs, "Indexes"))
					{
						checkResult = QueryOneStatusFieldStatus(conn, "Indexes", null, null);
					}
					else
					{
						checkResult = QueryStatusRulesFileStatus(conn, argsCatalog, argsSchema, argsTable, "TABLE", "INDEX");
					}
					if (StringUtil.ContainsItem("E", checkResult))
					{
						retValue = new TableSchema[0];
					}
					else
					{
						retValue = null;
					}
				}
			}
			finally
			{
				RelConn(conn);
			}
			return retValue;
		}

		/// <summary>
		/// Keys are not cached, so every call returns a new empty array whatever the arguments.
		/// </summary>
		public override KeyInfo[] GetKeys(string argsCatalog, string argsSchema, string argsTable)
		{
			KeyInfo[] retValue = new KeyInfo[0];
			return retValue;
		}

		/// <summary>
		/// Statistics are not cached, so every call returns a new empty array.
		/// </summary>
		public override ColumnMetadata2[] GetStatistics(string argsCatalog, string argsSchema, string argsTable, int resultSetType)
		{
			ColumnMetadata2[] retValue = new ColumnMetadata2[0];
			return retValue;
		}

		/// <summary>
		/// Replaces all cached catalogs and the ROOT/CATALOG status in one transaction on the write
		/// session.
		/// </summary>
		public override void SaveCatalogs(NamedValueSet[] sourceCatalogs)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					// The status and object tables are locked together because both are rewritten
					// below.
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fObjsRulesQueryFile.GetName());
					// Locking is best effort. A failed cast to TransactionHelper or a failed
					// LockTables call is swallowed, and the writes go on inside the transaction
					// without an explicit lock.
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					// All old catalog rows are deleted before the insert, so the cache holds only
					// the list passed in.
					CacheCommand command = fObjsRulesQueryFile.CreateDeleteCatalogsCommand();
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					if (sourceCatalogs != null && sourceCatalogs.Length > 0)
					{
						SqlStatement statement = fObjsRulesQueryFile.CreateInsertCatalogStatement();
						// The inserts run only when the write session also implements
						// BatchCommand.
						BatchCommand batch = (object)conn as BatchCommand;
						if (batch != null)
						{
							// The parameter objects are created once and refilled for each row
							// before AddBatch. The timestamp in p3 is taken once, so every row of
							// one call carries the same time.
							var indexParam = new CommandParameter("p0", DbDataType.Int, null);
							var nameParam = new CommandParameter("p1", DbDataType.VarChar, null);
							var dataParam = new CommandParameter("p2", DbDataType.VarChar, null);
							var updatedParam = new CommandParameter("p3", DbDataType.DateTime, DateTimeValue.Now());
							var parameters = new CommandParameterList(4);
							parameters.Add(indexParam);
							parameters.Add(nameParam);
							parameters.Add(dataParam);
							parameters.Add(updatedParam);
							var converter = new ParamConverter();
							for (int i = 0; i < sourceCatalogs.Length; i++)
							{
								// p0 is a 1-based position: the first catalog gets 1 and the third
								// gets 3.
								indexParam.SetValue(1 + i);
								nameParam.SetValue(sourceCatalogs[i].GetName());
								// The whole object is serialized by ParamConverter into the data
								// column alongside the name.
								dataParam.SetValue(converter.Serialize(sourceCatalogs[i]));
								batch.AddBatch(null, statement, parameters);
							}
							try
							{
								batch.ExecuteBatch();
							}
							finally
							{
								// ClearBatch runs in finally, so queued rows are dropped even when
								// ExecuteBatch throws and do not carry over on a shared session.
								batch.ClearBatch();
							}
						}
					}
					// The old ROOT/CATALOG status is deleted before the new one is inserted, so
					// this path leaves one status row.
					var curObjDirs = new ItemList2<string>();
					curObjDirs.Add("CATALOG");
					command = fStatusRulesQueryFile.CreateDeleteStatusCommand(null, null, null, "ROOT", curObjDirs);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					// Example: three catalogs give "F"; a null or empty array gives "E", so
					// GetCatalogs later returns an empty array instead of null.
					string s = sourceCatalogs != null && sourceCatalogs.Length > 0 ? "F" : "E";
					command = fStatusRulesQueryFile.CreateInsertStatusCommand(null, null, null, "ROOT", "CATALOG", s);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					// The tables are unlocked before Commit, and an unlock failure is ignored like
					// a lock failure.
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert CatalogInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces the cached schemas of one catalog and the CATALOG/SCHEMA status in one
		/// transaction. It follows the same lock, delete, batch insert, status and commit steps as
		/// SaveCatalogs.
		/// </summary>
		public override void SaveSchemas(string argsCatalog, RoutineInfo[] sourceSchemas)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fObjsRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					// Only schema rows selected by argsCatalog are deleted, leaving the schemas of
					// other catalogs cached.
					CacheCommand command = fObjsRulesQueryFile.CreateDeleteSchemasCommand(argsCatalog);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					if (sourceSchemas != null && sourceSchemas.Length > 0)
					{
						SqlStatement statement = fObjsRulesQueryFile.CreateInsertSchemaStatement();
						BatchCommand batch = (object)conn as BatchCommand;
						if (batch != null)
						{
							var indexParam = new CommandParameter("p0", DbDataType.Int, null);
							var catalogParam = new CommandParameter("p1", DbDataType.VarChar, null);
							var nameParam = new CommandParameter("p2", DbDataType.VarChar, null);
							var dataParam = new CommandParameter("p3", DbDataType.VarChar, null);
							var updatedParam = new CommandParameter("p4", DbDataType.DateTime, DateTimeValue.Now());
							var parameters = new CommandParameterList(5);
							parameters.Add(indexParam);
							parameters.Add(catalogParam);
							parameters.Add(nameParam);
							parameters.Add(dataParam);
							parameters.Add(updatedParam);
							var converter = new ParamConverter();
							for (int i = 0; i < sourceSchemas.Length; i++)
							{
								indexParam.SetValue(1 + i);
								// The catalog name comes from each schema object, not from
								// argsCatalog.
								catalogParam.SetValue(sourceSchemas[i].GetCatalogName());
								nameParam.SetValue(sourceSchemas[i].GetName());
								dataParam.SetValue(converter.Serialize(sourceSchemas[i]));
								batch.AddBatch(null, statement, parameters);
							}
							try
							{
								batch.ExecuteBatch();
							}
							finally
							{
								batch.ClearBatch();
							}
						}
					}
					string tableCat;
					// With a "Schemas" setting the status row is global (null catalog), so one
					// status covers the schemas of every catalog.
					if (ConnectionFactory3.HasSetting(fPrefs, "Schemas"))
					{
						tableCat = null;
					}
					else
					{
						// The status row is keyed by the trimmed catalog, the same form GetSchemas
						// passes to its status lookup when no setting is present.
						tableCat = TrimCatalog(argsCatalog);
					}
					var curObjDirs = new ItemList2<string>();
					curObjDirs.Add("SCHEMA");
					command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, null, null, "CATALOG", curObjDirs);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					// Example: an empty array records "E", so GetSchemas returns an empty array
					// for that catalog without selecting rows.
					string s = sourceSchemas != null && sourceSchemas.Length > 0 ? "F" : "E";
					command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, null, null, "CATALOG", "SCHEMA", s);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert CatalogInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces cached tables in one transaction. The deleted rows match the catalog, schema,
		/// name filter and types. New rows go through a bulk loader when one is available, else
		/// through a batch. Status rows change only for an unfiltered save.
		/// </summary>
		public override void SaveTables(string argsCatalog, string argsSchema, string argsNameRefine, string[] tableType, TableInfo[] sourceTables)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fObjsRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					CacheCommand command = fObjsRulesQueryFile.CreateDeleteTablesCommand(argsCatalog, argsSchema, argsNameRefine, tableType);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					if (sourceTables != null && sourceTables.Length > 0)
					{
						// The bulk loader is asked for with limits of 4000 parameters and 1800
						// rows. If CreateBulkLoader returns null, the batch insert below is used
						// instead.
						var deleteAndInsert = new BatchOptions();
						deleteAndInsert.MaxParameters = 4000;
						deleteAndInsert.MaxRows = 1800;
						BulkLoader loader = conn.CreateBulkLoader(deleteAndInsert);
						if (loader != null)
						{
							try
							{
								// The loader works on the session's underlying connection and
								// targets the objects table. The tables are turned into rows by
								// ToRows.
								loader.Initialize(conn.GetUnderlyingConnection());
								loader.SetTarget(fObjsRulesQueryFile.GetName());
								loader.Load(fObjsRulesQueryFile.ToRows(sourceTables));
							}
							finally
							{
								// Release runs in finally, so the loader is freed whether or not
								// Load succeeds.
								loader.Release();
							}
						}
						else
						{
							SqlStatement statement = fObjsRulesQueryFile.CreateInsertTableStatement();
							BatchCommand batch = (object)conn as BatchCommand;
							if (batch != null)
							{
								var indexParam = new CommandParameter("p0", DbDataType.Int, null);
								var catalogParam = new CommandParameter("p1", DbDataType.VarChar, null);
								var schemaParam = new CommandParameter("p2", DbDataType.VarChar, null);
								var nameParam = new CommandParameter("p3", DbDataType.VarChar, null);
								var typeParam = new CommandParameter("p4", DbDataType.VarChar, null);
								var remarksParam = new CommandParameter("p5", DbDataType.VarChar, null);
								var typeNameParam = new CommandParameter("p6", DbDataType.VarChar, null);
								var isViewParam = new CommandParameter("p7", DbDataType.Bit, null);
								var dataParam = new CommandParameter("p8", DbDataType.VarChar, null);
								// Ten parameters per row, refilled for each table; p0 is again a
								// 1-based position, and p9 is one timestamp for the whole call.
								var updatedParam = new CommandParameter("p9", DbDataType.DateTime, DateTimeValue.Now());
								var parameters = new CommandParameterList(10);
								parameters.Add(indexParam);
								parameters.Add(catalogParam);
								parameters.Add(schemaParam);
								parameters.Add(nameParam);
								parameters.Add(typeParam);
								parameters.Add(remarksParam);
								parameters.Add(typeNameParam);
								parameters.Add(isViewParam);
								parameters.Add(dataParam);
								parameters.Add(updatedParam);
								var converter = new ParamConverter();
								for (int i = 0; i < sourceTables.Length; i++)
								{
									indexParam.SetValue(1 + i);
									catalogParam.SetValue(sourceTables[i].GetCatalogName());
									schemaParam.SetValue(sourceTables[i].GetSchemaName());
									nameParam.SetValue(sourceTables[i].GetName());
									typeParam.SetValue(sourceTables[i].GetTableType());
									remarksParam.SetValue(sourceTables[i].GetRemarks());
									typeNameParam.SetValue(sourceTables[i].GetTypeName());
									isViewParam.SetValue(sourceTables[i].IsView());
									dataParam.SetValue(converter.Serialize(sourceTables[i]));
									batch.AddBatch(null, statement, parameters);
								}
								try
								{
									batch.ExecuteBatch();
								}
								finally
								{
									batch.ClearBatch();
								}
							}
						}
					}
					// A save with a name filter covers only part of a schema, so it leaves every
					// status row alone. EnsureTable relies on this when it adds a single table.
					if (argsNameRefine == null)
					{
						string tableCat = TrimCatalog(argsCatalog);
						string tableSch = TrimSchema(argsSchema);
						if (tableType == null)
						{
							// Defaults are applied after the inserts, so the delete above used the
							// type list as passed, while the status rows use the defaults.
							tableType = TableTypes.GetDefaultTypes();
						}
						var curObjDirs = new ItemList2<string>();
						for (int i = 0; i < tableType.Length; i++)
						{
							curObjDirs.Add(tableType[i]);
						}
						// The status rows for all saved types are deleted in one command before
						// the new rows are written.
						command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, null, "SCHEMA", curObjDirs);
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						// A null list leaves the statuses deleted and writes none, so GetTables
						// then returns null for these types. Example: two types and five tables
						// insert two "F" rows; an empty array inserts two "E" rows.
						if (sourceTables != null)
						{
							string log_stat = sourceTables.Length > 0 ? "F" : "E";
							for (int i = 0; i < tableType.Length; i++)
							{
								command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, null, "SCHEMA", tableType[i], log_stat);
								try
								{
									command.Execute(conn);
								}
								finally
								{
									command.Close();
								}
							}
						}
					}
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert TableInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces cached procedures in one transaction, in the same way as SaveTables but always
		/// through a batch. Only an unfiltered save rewrites the SCHEMA/PROCEDURE status.
		/// </summary>
		public override void SaveProcedures(string argsCatalog, string argsSchema, string argsNameRefine, ProcedureInfo[] sourceSPs)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fObjsRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					// The delete uses the untrimmed catalog and schema plus the name filter.
					CacheCommand command = fObjsRulesQueryFile.CreateDeleteProceduresCommand(argsCatalog, argsSchema, argsNameRefine);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					if (sourceSPs != null && sourceSPs.Length > 0)
					{
						SqlStatement statement = fObjsRulesQueryFile.CreateInsertProcedureStatement();
						BatchCommand batch = (object)conn as BatchCommand;
						if (batch != null)
						{
							var indexParam = new CommandParameter("p0", DbDataType.Int, null);
							var catalogParam = new CommandParameter("p1", DbDataType.VarChar, null);
							var schemaParam = new CommandParameter("p2", DbDataType.VarChar, null);
							var nameParam = new CommandParameter("p3", DbDataType.VarChar, null);
							var typeParam = new CommandParameter("p4", DbDataType.VarChar, null);
							var remarksParam = new CommandParameter("p5", DbDataType.VarChar, null);
							var dataParam = new CommandParameter("p6", DbDataType.VarChar, null);
							var updatedParam = new CommandParameter("p7", DbDataType.DateTime, DateTimeValue.Now());
							// The list is created with capacity 10 but holds the eight parameters
							// added below.
							var parameters = new CommandParameterList(10);
							parameters.Add(indexParam);
							parameters.Add(catalogParam);
							parameters.Add(schemaParam);
							parameters.Add(nameParam);
							parameters.Add(typeParam);
							parameters.Add(remarksParam);
							parameters.Add(dataParam);
							parameters.Add(updatedParam);
							var converter = new ParamConverter();
							for (int i = 0; i < sourceSPs.Length; i++)
							{
								indexParam.SetValue(1 + i);
								catalogParam.SetValue(sourceSPs[i].GetCatalogName());
								schemaParam.SetValue(sourceSPs[i].GetSchemaName());
								nameParam.SetValue(sourceSPs[i].GetName());
								typeParam.SetValue(sourceSPs[i].GetProcedureType());
								remarksParam.SetValue(sourceSPs[i].GetRemarks());
								dataParam.SetValue(converter.Serialize(sourceSPs[i]));
								batch.AddBatch(null, statement, parameters);
							}
							try
							{
								batch.ExecuteBatch();
							}
							finally
							{
								batch.ClearBatch();
							}
						}
					}
					if (argsNameRefine == null)
					{
						string tableCat;
						string tableSch;
						// With a "Procedures" setting, the status row uses null catalog and schema
						// and answers for all schemas, matching the read in GetProcedures.
						if (ConnectionFactory3.HasSetting(fPrefs, "Procedures"))
						{
							tableCat = null;
							tableSch = null;
						}
						else
						{
							tableCat = TrimCatalog(argsCatalog);
							tableSch = TrimSchema(argsSchema);
						}
						var curObjDirs = new ItemList2<string>();
						curObjDirs.Add("PROCEDURE");
						command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, null, "SCHEMA", curObjDirs);
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
						// "F" when at least one procedure was saved, else "E". Unlike SaveTables,
						// a null list also records "E".
						string spp_stat = sourceSPs != null && sourceSPs.Length > 0 ? "F" : "E";
						command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, null, "SCHEMA", "PROCEDURE", spp_stat);
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
					}
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert TableInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces cached functions and the function status in one transaction; the rows and the
		/// status are written by two helpers on the same session.
		/// </summary>
		public override void SaveObjects(string argsCatalog, string argsSchema, string argsNameRefine, ProcedureInfo[] sourceFunctions)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fObjsRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					// Rows first, then status, both inside the transaction, so a failure in either
					// rolls back both.
					WriteFunctions(conn, argsCatalog, argsSchema, argsNameRefine, sourceFunctions);
					WriteFunctionStatus(conn, argsCatalog, argsSchema, argsNameRefine, sourceFunctions);
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert TableInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces the cached columns of one table in one transaction. It locks the status and
		/// column tables and lets WriteColumns do the delete, the insert and the status.
		/// </summary>
		public override void SaveColumns(string argsCatalog, string argsSchema, string argsTable, ColumnDefinition[] columnInfos)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fColsRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					WriteColumns(conn, argsCatalog, argsSchema, argsTable, columnInfos);
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert ColumnInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces the cached parameters of one procedure in one transaction, then rewrites that
		/// procedure's status row.
		/// </summary>
		public override void SaveProcedureParameters(string argsCatalog, string argsSchema, string argsTable, ParameterInfo2[] sourceSPPs)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fSpPRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					// Deletes only the parameters of the named routine, using the arguments
					// untrimmed.
					CacheCommand command = fSpPRulesQueryFile.CreateDeleteCommand(argsCatalog, argsSchema, argsTable);
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					if (sourceSPPs != null && sourceSPPs.Length > 0)
					{
						SqlStatement statement = fSpPRulesQueryFile.CreateInsertStatement();
						BatchCommand batch = (object)conn as BatchCommand;
						if (batch != null)
						{
							var indexParam = new CommandParameter("p0", DbDataType.Int, null);
							var ordinalParam = new CommandParameter("p1", DbDataType.Int, null);
							var catalogParam = new CommandParameter("p2", DbDataType.VarChar, null);
							var schemaParam = new CommandParameter("p3", DbDataType.VarChar, null);
							var routineParam = new CommandParameter("p4", DbDataType.VarChar, null);
							var nameParam = new CommandParameter("p5", DbDataType.VarChar, null);
							var typeNameParam = new CommandParameter("p6", DbDataType.VarChar, null);
							var dataTypeParam = new CommandParameter("p7", DbDataType.Int, null);
							var lengthParam = new CommandParameter("p8", DbDataType.Int, null);
							var precisionParam = new CommandParameter("p9", DbDataType.Int, null);
							var scaleParam = new CommandParameter("p10", DbDataType.Int, null);
							var directionParam = new CommandParameter("p11", DbDataType.Int, null);
							var nullableParam = new CommandParameter("p12", DbDataType.Bit, null);
							var hasDefaultParam = new CommandParameter("p13", DbDataType.Bit, null);
							var defaultValueParam = new CommandParameter("p14", DbDataType.VarChar, null);
							var remarksParam = new CommandParameter("p15", DbDataType.VarChar, null);
							var dataParam = new CommandParameter("p16", DbDataType.VarChar, null);
							var updatedParam = new CommandParameter("p17", DbDataType.DateTime, DateTimeValue.Now());
							var parameters = new CommandParameterList(18);
							parameters.Add(indexParam);
							parameters.Add(ordinalParam);
							parameters.Add(catalogParam);
							parameters.Add(schemaParam);
							parameters.Add(routineParam);
							parameters.Add(nameParam);
							parameters.Add(typeNameParam);
							parameters.Add(dataTypeParam);
							parameters.Add(lengthParam);
							parameters.Add(precisionParam);
							parameters.Add(scaleParam);
							parameters.Add(directionParam);
							parameters.Add(nullableParam);
							parameters.Add(hasDefaultParam);
							parameters.Add(defaultValueParam);
							parameters.Add(remarksParam);
							parameters.Add(dataParam);
							parameters.Add(updatedParam);
							var converter = new ParamConverter();
							for (int i = 0; i < sourceSPPs.Length; i++)
							{
								ParameterInfo2 param = sourceSPPs[i];
								// p0 is the 1-based position in the array, while p1 carries the
								// parameter's own ordinal.
								indexParam.SetValue(1 + i);
								ordinalParam.SetValue(param.GetOrdinal());
								catalogParam.SetValue(param.GetCatalogName());
								schemaParam.SetValue(param.GetSchemaName());
								routineParam.SetValue(param.GetRoutineName());
								nameParam.SetValue(param.GetName());
								typeNameParam.SetValue(param.GetTypeName());
								dataTypeParam.SetValue(param.GetDataType());
								lengthParam.SetValue(param.GetLength());
								precisionParam.SetValue(param.GetPrecision());
								scaleParam.SetValue(param.GetScale());
								directionParam.SetValue(param.GetDirection());
								nullableParam.SetValue(param.IsNullable());
								hasDefaultParam.SetValue(param.HasDefault());
								defaultValueParam.SetValue(param.GetDefaultValue());
								remarksParam.SetValue(param.GetRemarks());
								dataParam.SetValue(converter.Serialize(param));
								batch.AddBatch(null, statement, parameters);
							}
							try
							{
								batch.ExecuteBatch();
							}
							finally
							{
								batch.ClearBatch();
							}
						}
					}
					string tableCat = TrimCatalog(argsCatalog);
					string tableSch = TrimSchema(argsSchema);
					// With an "SPParameters" setting one global status row (null catalog, schema
					// and object) is used; otherwise the row is keyed to the trimmed catalog and
					// schema and the procedure name.
					bool supNewStatus = ConnectionFactory3.HasSetting(fPrefs, "SPParameters");
					string[] curObjDirs;
					if (supNewStatus)
					{
						curObjDirs = new string[1];
						curObjDirs[0] = "PROCEDUREPARAMETERS";
						command = fStatusRulesQueryFile.CreateDeleteStatusCommand(null, null, null, "PROCEDURE", curObjDirs);
					}
					else
					{
						curObjDirs = new string[1];
						curObjDirs[0] = "PROCEDUREPARAMETERS";
						command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, argsTable, "PROCEDURE", curObjDirs);
					}
					try
					{
						command.Execute(conn);
					}
					finally
					{
						command.Close();
					}
					// Only an empty array writes "E". A non-empty list writes no status, so reads
					// rely on the rows. A null list leaves the status deleted, so reads return
					// null.
					if (sourceSPPs != null && sourceSPPs.Length == 0)
					{
						if (supNewStatus)
						{
							command = fStatusRulesQueryFile.CreateInsertStatusCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
						else
						{
							command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, argsTable, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
						try
						{
							command.Execute(conn);
						}
						finally
						{
							command.Close();
						}
					}
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert SpParameterInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces the cached parameters of one function in one transaction. Rows and status are
		/// written by helpers that follow the same rules as SaveProcedureParameters.
		/// </summary>
		public override void SaveFunctionParameters(string argsCatalog, string argsSchema, string argsTable, ParameterInfo2[] sourceFuncPs)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fFuncPRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					WriteFunctionParameters(conn, argsCatalog, argsSchema, argsTable, sourceFuncPs);
					WriteFunctionParameterStatus(conn, argsCatalog, argsSchema, argsTable, sourceFuncPs);
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert SpParameterInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Replaces the cached indexes of one table in one transaction, with WriteIndexes doing the
		/// delete, the insert and the status.
		/// </summary>
		public override void SaveIndexes(string argsCatalog, string argsSchema, string argsTable, TableSchema[] sourceIndexes)
		{
			CacheSession conn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					conn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, ex, "Error while beginning transaction", new object[0]);
				}
				try
				{
					var lockedTables = new ItemList2<ObjectName>();
					lockedTables.Add(fStatusRulesQueryFile.GetName());
					lockedTables.Add(fIndexRulesQueryFile.GetName());
					try
					{
						((TransactionHelper)(object)conn).LockTables(lockedTables, TransactionHelper.Exclusive);
					}
					catch (Exception)
					{
					}
					WriteIndexes(conn, argsCatalog, argsSchema, argsTable, sourceIndexes);
					try
					{
						((TransactionHelper)(object)conn).UnlockTables();
					}
					catch (Exception)
					{
					}
					conn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, "Error while insert IndexInfo into the cache database. " + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						conn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, "Error while rollback transaction. " + StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				RelConnAlter(conn);
			}
		}

		/// <summary>
		/// Keys are not cached; the call stores nothing and GetKeys always returns an empty array.
		/// </summary>
		public override void SaveKeys(string argsCatalog, string argsSchema, string argsTable, KeyInfo[] keys)
		{
		}

		/// <summary>
		/// Statistics are not cached; the call stores nothing.
		/// </summary>
		public override void SaveStatistics(string argsCatalog, string argsSchema, string argsTable, int resultSetType, ColumnMetadata2[] statistics)
		{
		}

		/// <summary>
		/// Returns Limits.Zero on every call, whatever the cache holds.
		/// </summary>
		public override long GetCacheVersion()
		{
			long ret = Limits.Zero;
			return ret;
		}

		/// <summary>
		/// Returns the write handle that the registry entry for cacheKey gives for these names.
		/// This class locks on the handle returned for "ROOT" whenever it creates or closes a
		/// shared session.
		/// </summary>
		public override object InvokeProxyMethod(string catalog, string schema, string name, string type)
		{
			if (fDbMockListener == null)
				fDbMockListener = registry.GetOrCreateEntry(cacheKey);
			object result = fDbMockListener.GetWriteHandle(catalog, schema, name, type);
			return result;
		}

		/// <summary>
		/// Returns the read handle from the same registry entry. Nothing in this class calls it.
		/// </summary>
		public override object InvokeProxyLookup(string catalog, string schema, string name, string type)
		{
			if (fDbMockListener == null)
				fDbMockListener = registry.GetOrCreateEntry(cacheKey);
			object result = fDbMockListener.GetReadHandle(catalog, schema, name, type);
			return result;
		}

		/// <summary>
		/// Adds one table to the cache if a lookup by its name and type finds nothing. The name is
		/// passed as the filter, so SaveTables deletes only matching rows and leaves the status
		/// rows alone.
		/// </summary>
		public override void EnsureTable(TableInfo sourceTable)
		{
			var tableType = new string[1];
			tableType[0] = sourceTable.GetTableType();
			TableInfo[] result = GetTables(sourceTable.GetCatalogName(), sourceTable.GetSchemaName(), sourceTable.GetName(), tableType);
			// A null result (unknown) and an empty result both lead to the save.
			if (result == null || result.Length == 0)
			{
				tableType = new string[1];
				tableType[0] = sourceTable.GetTableType();
				var sourceTables = new TableInfo[1];
				sourceTables[0] = sourceTable;
				SaveTables(sourceTable.GetCatalogName(), sourceTable.GetSchemaName(), sourceTable.GetName(), tableType, sourceTables);
			}
		}

		/// <summary>
		/// Saves the given columns only when the cache has none. A table recorded as "E" yields an
		/// empty array, so its columns are saved as well.
		/// </summary>
		public override void EnsureColumns(ObjectName table, ColumnDefinition[] columns)
		{
			ColumnDefinition[] cached = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetTable());
			if (cached == null || cached.Length == 0)
			{
				SaveColumns(table.GetCatalog(), table.GetSchema(), table.GetTable(), columns);
			}
		}

		/// <summary>
		/// Folds one type's status into the running result. A null status gives null. "F" always
		/// wins. "E" sets the result only while it is still null. Example: current "F" with status
		/// "E" stays "F"; current null with "E" becomes "E".
		/// </summary>
		private static string CheckResult(string current, string status)
		{
			if (status == null)
			{
				return null;
			}
			if (status.Equals("E") && current == null)
			{
				return "E";
			}
			if (status.Equals("F"))
			{
				return "F";
			}
			return current;
		}

		/// <summary>
		/// Replaces the column rows and column status of one table on a session whose transaction
		/// the caller owns. A null list deletes without inserting anything.
		/// </summary>
		private void WriteColumns(CacheSession conn, string argsCatalog, string argsSchema, string argsTable, ColumnDefinition[] columnInfos)
		{
			CacheCommand command = fColsRulesQueryFile.CreateDeleteCommand(argsCatalog, argsSchema, argsTable);
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			if (columnInfos != null && columnInfos.Length > 0)
			{
				var deleteAndInsert = new BatchOptions();
				deleteAndInsert.MaxParameters = 4000;
				deleteAndInsert.MaxRows = 1800;
				BulkLoader loader = conn.CreateBulkLoader(deleteAndInsert);
				if (loader != null)
				{
					try
					{
						loader.Initialize(conn.GetUnderlyingConnection());
						loader.SetTarget(fColsRulesQueryFile.GetName());
						loader.Load(fColsRulesQueryFile.ToRows(columnInfos));
					}
					finally
					{
						loader.Release();
					}
				}
				else
				{
					SqlStatement statement = fColsRulesQueryFile.CreateInsertStatement();
					BatchCommand batch = (object)conn as BatchCommand;
					if (batch != null)
					{
						// Unlike the other inserts there is no position parameter; p0 carries the
						// column's ordinal.
						var ordinalParam = new CommandParameter("p0", DbDataType.Int, null);
						var nameParam = new CommandParameter("p1", DbDataType.VarChar, null);
						var typeNameParam = new CommandParameter("p2", DbDataType.VarChar, null);
						var tableNameParam = new CommandParameter("p3", DbDataType.VarChar, null);
						var aliasParam = new CommandParameter("p4", DbDataType.VarChar, null);
						var lengthParam = new CommandParameter("p5", DbDataType.Int, null);
						var digitsParam = new CommandParameter("p6", DbDataType.Int, null);
						var rankParam = new CommandParameter("p7", DbDataType.Int, null);
						var precisionParam = new CommandParameter("p8", DbDataType.Int, null);
						var scaleParam = new CommandParameter("p9", DbDataType.Int, null);
						var unsignedParam = new CommandParameter("p10", DbDataType.Bit, null);
						var autoIncrementParam = new CommandParameter("p11", DbDataType.Bit, null);
						var keyParam = new CommandParameter("p12", DbDataType.Bit, null);
						var uniqueParam = new CommandParameter("p13", DbDataType.Bit, null);
						var hiddenParam = new CommandParameter("p14", DbDataType.Bit, null);
						var readOnlyParam = new CommandParameter("p15", DbDataType.Bit, null);
						var expressionParam = new CommandParameter("p16", DbDataType.Bit, null);
						var collationParam = new CommandParameter("p17", DbDataType.VarChar, null);
						var remarksParam = new CommandParameter("p18", DbDataType.VarChar, null);
						var dataParam = new CommandParameter("p19", DbDataType.VarChar, null);
						var updatedParam = new CommandParameter("p20", DbDataType.DateTime, DateTimeValue.Now());
						var parameters = new CommandParameterList(21);
						parameters.Add(ordinalParam);
						parameters.Add(nameParam);
						parameters.Add(typeNameParam);
						parameters.Add(tableNameParam);
						parameters.Add(aliasParam);
						parameters.Add(lengthParam);
						parameters.Add(digitsParam);
						parameters.Add(rankParam);
						parameters.Add(precisionParam);
						parameters.Add(scaleParam);
						parameters.Add(unsignedParam);
						parameters.Add(autoIncrementParam);
						parameters.Add(keyParam);
						parameters.Add(uniqueParam);
						parameters.Add(hiddenParam);
						parameters.Add(readOnlyParam);
						parameters.Add(expressionParam);
						parameters.Add(collationParam);
						parameters.Add(remarksParam);
						parameters.Add(dataParam);
						parameters.Add(updatedParam);
						var converter = new ParamConverter();
						for (int i = 0; i < columnInfos.Length; i++)
						{
							ColumnDefinition column = columnInfos[i];
							ordinalParam.SetValue(column.Ordinal());
							nameParam.SetValue(column.Name());
							typeNameParam.SetValue(column.TypeName());
							tableNameParam.SetValue(column.TableName());
							aliasParam.SetValue(column.AliasName());
							lengthParam.SetValue(column.Length());
							digitsParam.SetValue(column.Digits());
							rankParam.SetValue(column.Rank());
							precisionParam.SetValue(column.Precision());
							scaleParam.SetValue(column.Scale());
							unsignedParam.SetValue(column.IsUnsigned());
							autoIncrementParam.SetValue(column.IsAutoIncrement());
							keyParam.SetValue(column.IsKey());
							uniqueParam.SetValue(column.IsUnique());
							hiddenParam.SetValue(column.IsHidden());
							readOnlyParam.SetValue(column.IsReadOnly());
							expressionParam.SetValue(column.IsExpression());
							collationParam.SetValue(column.CollationName());
							remarksParam.SetValue(column.Remarks());
							dataParam.SetValue(converter.Serialize(column));
							batch.AddBatch(null, statement, parameters);
						}
						try
						{
							batch.ExecuteBatch();
						}
						finally
						{
							batch.ClearBatch();
						}
					}
				}
			}
			string tableCat = TrimCatalog(argsCatalog);
			string tableSch = TrimSchema(argsSchema);
			// With a "Columns" setting one global TABLE/COLUMNS status is deleted and set to "E"
			// or "F"; otherwise only the status row of this table is handled.
			bool supNewStatus = ConnectionFactory3.HasSetting(fPrefs, "Columns");
			string[] curObjDirs;
			if (supNewStatus)
			{
				curObjDirs = new string[1];
				curObjDirs[0] = "COLUMNS";
				command = fStatusRulesQueryFile.CreateDeleteStatusCommand(null, null, null, "TABLE", curObjDirs);
			}
			else
			{
				curObjDirs = new string[1];
				curObjDirs[0] = "COLUMNS";
				command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, argsTable, "TABLE", curObjDirs);
			}
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			// The command starts as null, so no insert runs unless a branch below assigns one, and
			// at most one insert runs.
			command = null;
			if (supNewStatus && columnInfos != null)
			{
				if (columnInfos.Length == 0)
				{
					command = fStatusRulesQueryFile.CreateInsertStatusCommand(null, null, null, "TABLE", "COLUMNS", "E");
				}
				else
				{
					command = fStatusRulesQueryFile.CreateInsertStatusCommand(null, null, null, "TABLE", "COLUMNS", "F");
				}
			}
			// An empty array gets a per-table "E". A non-empty list without the setting gets no
			// status, so GetColumns relies on its rows.
			if (columnInfos != null && columnInfos.Length == 0)
			{
				command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, argsTable, "TABLE", "COLUMNS", "E");
			}
			if (command != null)
			{
				try
				{
					command.Execute(conn);
				}
				finally
				{
					command.Close();
				}
			}
		}

		/// <summary>
		/// Replaces the index rows and the index status of one table on the caller's transaction.
		/// Unlike WriteColumns it has no bulk loader path and always keys the status to the table.
		/// </summary>
		private void WriteIndexes(CacheSession conn, string argsCatalog, string argsSchema, string argsTable, TableSchema[] sourceIndexes)
		{
			CacheCommand command = fIndexRulesQueryFile.CreateDeleteCommand(argsCatalog, argsSchema, argsTable);
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			if (sourceIndexes != null && sourceIndexes.Length > 0)
			{
				SqlStatement statement = fIndexRulesQueryFile.CreateInsertStatement();
				BatchCommand batch = (object)conn as BatchCommand;
				if (batch != null)
				{
					// Thirteen parameters are added by position and later set through
					// GetParameter, so their order must match the insert statement.
					var parameters = new CommandParameterList(13);
					parameters.Add(new CommandParameter("p0", DbDataType.Int, null));
					parameters.Add(new CommandParameter("p1", DbDataType.Int, null));
					parameters.Add(new CommandParameter("p2", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p3", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p4", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p5", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p6", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p7", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p8", DbDataType.Bit, null));
					parameters.Add(new CommandParameter("p9", DbDataType.Bit, null));
					parameters.Add(new CommandParameter("p10", DbDataType.Int, null));
					parameters.Add(new CommandParameter("p11", DbDataType.VarChar, null));
					parameters.Add(new CommandParameter("p12", DbDataType.DateTime, DateTimeValue.Now()));
					var converter = new ParamConverter();
					for (int i = 0; i < sourceIndexes.Length; i++)
					{
						TableSchema index = sourceIndexes[i];
						// Here p0 gets the 0-based position i: the first index gets 0.
						parameters.GetParameter(0).SetValue(i);
						parameters.GetParameter(1).SetValue(index.GetOrdinal());
						parameters.GetParameter(2).SetValue(index.GetSchemaName());
						parameters.GetParameter(3).SetValue(index.GetTableName());
						parameters.GetParameter(4).SetValue(index.GetViewName());
						parameters.GetParameter(5).SetValue(index.GetRemarks());
						parameters.GetParameter(6).SetValue(index.GetCatalogName());
						parameters.GetParameter(7).SetValue(index.GetCollation());
						parameters.GetParameter(8).SetValue(index.IsUnique());
						parameters.GetParameter(9).SetValue(index.IsReadOnly());
						parameters.GetParameter(10).SetValue(index.GetColumnCount());
						parameters.GetParameter(11).SetValue(converter.Serialize(index));
						batch.AddBatch(null, statement, parameters);
					}
					try
					{
						batch.ExecuteBatch();
					}
					finally
					{
						batch.ClearBatch();
					}
				}
			}
			string tableCat = TrimCatalog(argsCatalog);
			string tableSch = TrimSchema(argsSchema);
			var curObjDirs = new string[1];
			curObjDirs[0] = "INDEX";
			command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, argsTable, "TABLE", curObjDirs);
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			// Only an empty array records "E". Null or non-empty lists leave no status row, and
			// reads then rely on the rows.
			if (sourceIndexes != null && sourceIndexes.Length == 0)
			{
				command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, argsTable, "TABLE", "INDEX", "E");
				try
				{
					command.Execute(conn);
				}
				finally
				{
					command.Close();
				}
			}
		}

		/// <summary>
		/// Checks each cache table with a column lookup on the given session and creates the
		/// missing ones in one transaction on the write session. Any creation failure rolls
		/// everything back and throws a wrapped CacheFailure.
		/// </summary>
		private void CreateIfNotExistTables(ConnectionCore conn, CacheTable[] sqlSet)
		{
			long expireTime = 0L;
			long expireMinutes = fPrefs.GetIntSetting("DbCacheExpireTime", 0);
			if (expireMinutes > 0L)
			{
				// The setting is in minutes and is stored in milliseconds. Example: 5 gives 5 × 60
				// × 1000 = 300000. Zero or a negative value leaves 0.
				expireTime = expireMinutes * 60L * 1000L;
			}
			var missingTables = new ItemList2<CacheTable>();
			for (int i = 0; i < sqlSet.Length; i++)
			{
				bool exists = false;
				CacheTable table = sqlSet[i];
				try
				{
					// The expire time is set on every table, whether or not the table exists.
					table.SetExpireTime(expireTime);
					ColumnDefinition[] columns = conn.GetColumns(table.GetName().GetCatalog(), table.GetName().GetSchema(), table.GetName().GetTable(), null);
					// A table counts as present only when the lookup returns at least one column.
					exists = columns != null && columns.Length > 0;
				}
				catch (Exception ex)
				{
					// A failed lookup is only logged as a warning, and the table is treated as
					// missing, so creation is tried.
					if (Log != null)
					{
						Log.Log(2, LogEntry.MetaStorage, "Warning. It's unable to find the table " + table.GetName().GetFullName() + ". \r\n" + StringUtil.GetExceptionMessage(ex), new object[0]);
					}
				}
				if (!exists)
				{
					missingTables.Add(table);
				}
			}
			// Creation uses the write session, so the new tables commit or roll back together.
			CacheSession writeConn = GetThisMockConnectionAlter();
			try
			{
				try
				{
					writeConn.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.CreateWrappedError(new ErrorReport(ErrorCode.CacheFailure, 0, "Unable to create cache tables. " + ex.Message), ex);
				}
				try
				{
					for (int i = 0; i < missingTables.GetLength(); i++)
					{
						CacheCommand command = missingTables.GetItem(i).CreateTableCommand();
						try
						{
							command.Execute(writeConn);
						}
						finally
						{
							command.Close();
						}
					}
					writeConn.Commit();
				}
				catch (Exception ex)
				{
					if (Log != null)
					{
						Log.Log(1, LogEntry.MetaStorage, StringUtil.GetExceptionMessage(ex), new object[0]);
					}
					try
					{
						writeConn.Rollback();
					}
					catch (Exception)
					{
						if (Log != null)
						{
							Log.Log(1, LogEntry.MetaStorage, StringUtil.GetExceptionMessage(ex), new object[0]);
						}
					}
					// The original error is logged and wrapped in a CacheFailure with a fixed
					// message.
					throw ExceptionFactory.CreateWrappedError(new ErrorReport(ErrorCode.CacheFailure, 0, "Unable to create cache tables."), ex);
				}
			}
			finally
			{
				RelConnAlter(writeConn);
			}
		}

		/// <summary>
		/// Returns the first column of the first matching status row as a string, or null when
		/// there is no row.
		/// </summary>
		private string QueryStatusRulesFileStatus(CacheSession conn, string catalog, string schema, string obj, string parentType, string itemType)
		{
			CacheCommand command = fStatusRulesQueryFile.CreateSelectStatusCommand(catalog, schema, obj, parentType, itemType);
			try
			{
				CacheReader qResult = command.Execute(conn);
				if (qResult.Read())
				{
					return (string)qResult.GetValue(0, DbDataType.VarChar);
				}
			}
			finally
			{
				command.Close();
			}
			return null;
		}

		/// <summary>
		/// Reads a global status row (null catalog, schema and object) for a named setting.
		/// Supported keys are "Catalogs", "Schemas", "Tables", "Columns", "Procedures",
		/// "SPParameters", "Functions", "FunctionParameters" and "Indexes"; any other key throws. itemType is used only for "Tables", and obj is
		/// never used.
		/// </summary>
		private string QueryOneStatusFieldStatus(CacheSession conn, string statusKey, string itemType, string obj)
		{
			CacheCommand command;
			if (statusKey.Equals("Catalogs"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "ROOT", "CATALOG");
			}
			else if (statusKey.Equals("Schemas"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "CATALOG", "SCHEMA");
			}
			else if (statusKey.Equals("Tables"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "SCHEMA", itemType);
			}
			else if (statusKey.Equals("Columns"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "TABLE", "COLUMNS");
			}
			else if (statusKey.Equals("Procedures"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "SCHEMA", "PROCEDURE");
			}
			else if (statusKey.Equals("SPParameters"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
			}
			else if (statusKey.Equals("Functions"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "SCHEMA", "FUNCTION");
			}
			else if (statusKey.Equals("FunctionParameters"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS");
			}
			else if (statusKey.Equals("Indexes"))
			{
				command = fStatusRulesQueryFile.CreateSelectStatusCommand(null, null, null, "TABLE", "INDEX");
			}
			else
			{
				throw ErrorFactory3.CreateError(ErrorCode.CacheFailure, "Unsupported.", new object[0]);
			}
			try
			{
				CacheReader qResult = command.Execute(conn);
				if (qResult.Read())
				{
					return (string)qResult.GetValue(0, DbDataType.VarChar);
				}
			}
			finally
			{
				command.Close();
			}
			return null;
		}

		/// <summary>
		/// Deletes the functions matched by catalog, schema and name filter, then batch-inserts the
		/// given ones. It does not touch status rows, which WriteFunctionStatus handles.
		/// </summary>
		private void WriteFunctions(CacheSession conn, string argsCatalog, string argsSchema, string argsNameRefine, ProcedureInfo[] sourceFunctions)
		{
			CacheCommand command = fObjsRulesQueryFile.CreateDeleteFunctionsCommand(argsCatalog, argsSchema, argsNameRefine);
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			if (sourceFunctions != null && sourceFunctions.Length > 0)
			{
				SqlStatement statement = fObjsRulesQueryFile.CreateInsertFunctionStatement();
				BatchCommand batch = (object)conn as BatchCommand;
				if (batch != null)
				{
					var indexParam = new CommandParameter("p0", DbDataType.Int, null);
					var catalogParam = new CommandParameter("p1", DbDataType.VarChar, null);
					var schemaParam = new CommandParameter("p2", DbDataType.VarChar, null);
					var nameParam = new CommandParameter("p3", DbDataType.VarChar, null);
					var typeParam = new CommandParameter("p4", DbDataType.VarChar, null);
					var remarksParam = new CommandParameter("p5", DbDataType.VarChar, null);
					var dataParam = new CommandParameter("p6", DbDataType.VarChar, null);
					var updatedParam = new CommandParameter("p7", DbDataType.DateTime, DateTimeValue.Now());
					var parameters = new CommandParameterList(10);
					parameters.Add(indexParam);
					parameters.Add(catalogParam);
					parameters.Add(schemaParam);
					parameters.Add(nameParam);
					parameters.Add(typeParam);
					parameters.Add(remarksParam);
					parameters.Add(dataParam);
					parameters.Add(updatedParam);
					var converter = new ParamConverter();
					for (int i = 0; i < sourceFunctions.Length; i++)
					{
						// p0 is a 1-based position, as in SaveProcedures.
						indexParam.SetValue(1 + i);
						catalogParam.SetValue(sourceFunctions[i].GetCatalogName());
						schemaParam.SetValue(sourceFunctions[i].GetSchemaName());
						nameParam.SetValue(sourceFunctions[i].GetName());
						typeParam.SetValue(sourceFunctions[i].GetProcedureType());
						remarksParam.SetValue(sourceFunctions[i].GetRemarks());
						dataParam.SetValue(converter.Serialize(sourceFunctions[i]));
						batch.AddBatch(null, statement, parameters);
					}
					try
					{
						batch.ExecuteBatch();
					}
					finally
					{
						batch.ClearBatch();
					}
				}
			}
		}

		/// <summary>
		/// Writes the SCHEMA/FUNCTION status, but only for an unfiltered save. "F" when functions
		/// were given, "E" for a null or empty list. The row is global with the "Functions"
		/// setting, else keyed by the trimmed catalog and schema.
		/// </summary>
		private void WriteFunctionStatus(CacheSession conn, string argsCatalog, string argsSchema, string argsNameRefine, ProcedureInfo[] sourceFunctions)
		{
			string status = sourceFunctions != null && sourceFunctions.Length > 0 ? "F" : "E";
			if (argsNameRefine == null)
			{
				string tableCat;
				string tableSch;
				if (ConnectionFactory3.HasSetting(fPrefs, "Functions"))
				{
					tableCat = null;
					tableSch = null;
				}
				else
				{
					tableCat = TrimCatalog(argsCatalog);
					tableSch = TrimSchema(argsSchema);
				}
				var curObjDirs = new ItemList2<string>();
				curObjDirs.Add("FUNCTION");
				CacheCommand command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, null, "SCHEMA", curObjDirs);
				try
				{
					command.Execute(conn);
				}
				finally
				{
					command.Close();
				}
				command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, null, "SCHEMA", "FUNCTION", status);
				try
				{
					command.Execute(conn);
				}
				finally
				{
					command.Close();
				}
			}
		}

		/// <summary>
		/// Replaces the cached parameters of one function; a null or empty list only deletes.
		/// Status is left to WriteFunctionParameterStatus.
		/// </summary>
		private void WriteFunctionParameters(CacheSession conn, string argsCatalog, string argsSchema, string argsFunction, ParameterInfo2[] sourceFuncPs)
		{
			CacheCommand command = fFuncPRulesQueryFile.CreateDeleteCommand(argsCatalog, argsSchema, argsFunction);
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			if (sourceFuncPs != null && sourceFuncPs.Length > 0)
			{
				SqlStatement statement = fFuncPRulesQueryFile.CreateInsertStatement();
				BatchCommand batch = (object)conn as BatchCommand;
				if (batch != null)
				{
					var indexParam = new CommandParameter("p0", DbDataType.Int, null);
					var ordinalParam = new CommandParameter("p1", DbDataType.Int, null);
					var catalogParam = new CommandParameter("p2", DbDataType.VarChar, null);
					var schemaParam = new CommandParameter("p3", DbDataType.VarChar, null);
					var routineParam = new CommandParameter("p4", DbDataType.VarChar, null);
					var nameParam = new CommandParameter("p5", DbDataType.VarChar, null);
					var typeNameParam = new CommandParameter("p6", DbDataType.VarChar, null);
					var dataTypeParam = new CommandParameter("p7", DbDataType.Int, null);
					var lengthParam = new CommandParameter("p8", DbDataType.Int, null);
					var precisionParam = new CommandParameter("p9", DbDataType.Int, null);
					var scaleParam = new CommandParameter("p10", DbDataType.Int, null);
					var directionParam = new CommandParameter("p11", DbDataType.Int, null);
					var nullableParam = new CommandParameter("p12", DbDataType.Bit, null);
					var hasDefaultParam = new CommandParameter("p13", DbDataType.Bit, null);
					var defaultValueParam = new CommandParameter("p14", DbDataType.VarChar, null);
					var remarksParam = new CommandParameter("p15", DbDataType.VarChar, null);
					var dataParam = new CommandParameter("p16", DbDataType.VarChar, null);
					var updatedParam = new CommandParameter("p17", DbDataType.DateTime, DateTimeValue.Now());
					var parameters = new CommandParameterList(18);
					parameters.Add(indexParam);
					parameters.Add(ordinalParam);
					parameters.Add(catalogParam);
					parameters.Add(schemaParam);
					parameters.Add(routineParam);
					parameters.Add(nameParam);
					parameters.Add(typeNameParam);
					parameters.Add(dataTypeParam);
					parameters.Add(lengthParam);
					parameters.Add(precisionParam);
					parameters.Add(scaleParam);
					parameters.Add(directionParam);
					parameters.Add(nullableParam);
					parameters.Add(hasDefaultParam);
					parameters.Add(defaultValueParam);
					parameters.Add(remarksParam);
					parameters.Add(dataParam);
					parameters.Add(updatedParam);
					var converter = new ParamConverter();
					for (int i = 0; i < sourceFuncPs.Length; i++)
					{
						ParameterInfo2 param = sourceFuncPs[i];
						// p0 is the 1-based position; p1 carries the parameter's own ordinal.
						indexParam.SetValue(1 + i);
						ordinalParam.SetValue(param.GetOrdinal());
						catalogParam.SetValue(param.GetCatalogName());
						schemaParam.SetValue(param.GetSchemaName());
						routineParam.SetValue(param.GetRoutineName());
						nameParam.SetValue(param.GetName());
						typeNameParam.SetValue(param.GetTypeName());
						dataTypeParam.SetValue(param.GetDataType());
						lengthParam.SetValue(param.GetLength());
						precisionParam.SetValue(param.GetPrecision());
						scaleParam.SetValue(param.GetScale());
						directionParam.SetValue(param.GetDirection());
						nullableParam.SetValue(param.IsNullable());
						hasDefaultParam.SetValue(param.HasDefault());
						defaultValueParam.SetValue(param.GetDefaultValue());
						remarksParam.SetValue(param.GetRemarks());
						dataParam.SetValue(converter.Serialize(param));
						batch.AddBatch(null, statement, parameters);
					}
					try
					{
						batch.ExecuteBatch();
					}
					finally
					{
						batch.ClearBatch();
					}
				}
			}
		}

		/// <summary>
		/// Deletes the FUNCTION/FUNCTIONPARAMETERS status (global with the setting, else for this
		/// function) and writes "E" only for an empty array.
		/// </summary>
		private void WriteFunctionParameterStatus(CacheSession conn, string argsCatalog, string argsSchema, string argsFunction, ParameterInfo2[] sourceFuncPs)
		{
			CacheCommand command;
			string tableCat = TrimCatalog(argsCatalog);
			string tableSch = TrimSchema(argsSchema);
			bool supNewStatus = ConnectionFactory3.HasSetting(fPrefs, "FunctionParameters");
			string[] curObjDirs;
			if (supNewStatus)
			{
				curObjDirs = new string[1];
				curObjDirs[0] = "FUNCTIONPARAMETERS";
				command = fStatusRulesQueryFile.CreateDeleteStatusCommand(null, null, null, "FUNCTION", curObjDirs);
			}
			else
			{
				curObjDirs = new string[1];
				curObjDirs[0] = "FUNCTIONPARAMETERS";
				command = fStatusRulesQueryFile.CreateDeleteStatusCommand(tableCat, tableSch, argsFunction, "FUNCTION", curObjDirs);
			}
			try
			{
				command.Execute(conn);
			}
			finally
			{
				command.Close();
			}
			// A non-empty list leaves no status, so GetFunctionParameters relies on its rows; a
			// null list leaves the status deleted.
			if (sourceFuncPs != null && sourceFuncPs.Length == 0)
			{
				if (supNewStatus)
				{
					command = fStatusRulesQueryFile.CreateInsertStatusCommand(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS", "E");
				}
				else
				{
					command = fStatusRulesQueryFile.CreateInsertStatusCommand(tableCat, tableSch, argsFunction, "FUNCTION", "FUNCTIONPARAMETERS", "E");
				}
				try
				{
					command.Execute(conn);
				}
				finally
				{
					command.Close();
				}
			}
		}
	}
}
