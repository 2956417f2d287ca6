/*
 * Stores database metadata in six cache tables and answers lookups from them. Each Get method
 * first reads cached rows; when none are found, it reads a status row from statusTable to tell a
 * list saved as empty ("E") from one never saved. Each Save method deletes the old rows, inserts
 * the new ones and rewrites the status, all in one transaction on the write session. With pooling,
 * sessions are opened per call; without it, one shared read session and one shared write session
 * are created lazily under the root lock. Initialize must run first: it sets the lock key and
 * creates any missing tables.
 */
using System;

namespace Compression
{
	internal sealed class DbMetadataStorage : MetaCacheStore
	{
		/// <summary>
		/// Reads the cache catalog, the cache schema and the pooling flag from the source, then
		/// builds each metadata table's location from them. With tablePrefix "app" the status table
		/// becomes app_sys_metadata_status; a null or empty prefix leaves the bare name. No session
		/// is opened here; both shared sessions start null and are created on first use.
		/// </summary>
		public DbMetadataStorage(SourceContext context, string tablePrefix) : base(context)
		{
			cacheCatalog = source.GetString("cachecatalog");
			cacheSchema = source.GetString("cacheschema");
			// The setting defaults to false when absent, which selects the shared-session mode in
			// every session helper below.
			poolingEnabled = source.GetBoolean("CacheDbHasPoolingEnabled", false);
			string prefix = StringUtil.IsNullOrEmpty(tablePrefix) ? "" : tablePrefix + "_";
			this.statusTable = new CatalogTable(UriResolver.Create(cacheCatalog, cacheSchema, prefix + "sys_metadata_status").Resolve());
			columnTable = new ColumnsSchema(UriResolver.Create(cacheCatalog, cacheSchema, prefix + "sys_metadata_columns").Resolve());
			objectTable = new ObjectTable(UriResolver.Create(cacheCatalog, cacheSchema, prefix + "sys_metadata_objects").Resolve());
			indexTable = new IndexesSchema2(UriResolver.Create(cacheCatalog, cacheSchema, prefix + "sys_metadata_indexes").Resolve());
			procedureParamTable = new ProcedureParamTable(UriResolver.Create(cacheCatalog, cacheSchema, prefix + "sys_metadata_spparams").Resolve());
			functionParamTable = new ProcedureParametersSchema2(UriResolver.Create(cacheCatalog, cacheSchema, prefix + "sys_metadata_funcparams").Resolve());
			readSession = null;
			writeSession = null;
		}

		/// <summary>
		/// Returns a session for reads. With pooling, each call opens a fresh session set to
		/// read-uncommitted, and the caller must pass it to ReleaseReadSession so it gets closed.
		/// Without pooling, every caller gets the same shared session, which stays open here until
		/// Shutdown.
		/// </summary>
		private DbSession GetReadSession()
		{
			if (poolingEnabled)
			{
				DbSession session = source.CreateSession(true);
				session.Open();
				// Read-uncommitted lets these reads see rows that other transactions have not yet
				// committed.
				session.SetIsolationLevel(DbProvider.ReadUncommitted);
				return session;
			}

			// Double-checked creation. The outer test skips the lock once the session exists, and
			// the inner test stops a thread that waited on the lock from opening a second session.
			// The lock object comes from AcquireLock, so the key set in Initialize must already be
			// in place.
			if (readSession == null)
			{
				lock (AcquireLock("ROOT", null, null, null))
				{
					if (readSession == null)
					{
						readSession = source.CreateSession(true);
						readSession.Open();
					}
				}
			}

			return readSession;
		}

		/// <summary>
		/// Closes the session only in pooling mode; the shared session of the other mode must
		/// outlive each call, so releasing it does nothing.
		/// </summary>
		private void ReleaseReadSession(DbSession session)
		{
			if (poolingEnabled)
			{
				session.Close();
			}
		}

		/// <summary>
		/// Same pattern as GetReadSession, for writes: a new session per call with pooling,
		/// otherwise one shared write session created once under the root lock. No isolation level
		/// is set here.
		/// </summary>
		private DbSession GetWriteSession()
		{
			if (poolingEnabled)
			{
				return this.OpenWriteSession();
			}

			if (writeSession == null)
			{
				lock (AcquireLock("ROOT", null, null, null))
				{
					if (writeSession == null)
					{
						writeSession = this.OpenWriteSession();
					}
				}
			}

			return writeSession;
		}

		/// <summary>
		/// Opens a session for transactional writes and refuses a target without transaction
		/// support. The failed flag stays true until every step has passed, so the finally block
		/// closes a session that opened but then failed a later check. On success the open session
		/// goes to the caller.
		/// </summary>
		private DbSession OpenWriteSession()
		{
			DbSession session = null;
			bool failed = true;

			try
			{
				try
				{
					session = source.CreateSession(true);
					session.Open();
				}
				catch (Exception ex)
				{
					// Any connect failure is wrapped in a CodedException that keeps the original
					// as its inner exception.
					throw new CodedException("DbMetadataStorage", "Error while connect to the write realDb: " + StringUtil.GetMessage(ex), ex);
				}

				// Every Save method calls Rollback when a step fails, so a store without
				// transactions is refused here. The refusal is logged at level 1 when a logger is
				// present.
				if (!session.GetMetaData().SupportsTransactions)
				{
					string message = "The realDB doesn't support transaction! The metadata cache failed!";
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, message, new object[0]);
					}

					throw new CodedException("DbMetadataStorage", message);
				}

				try
				{
					// With auto-commit off, deletes, inserts and status updates stay pending until
					// the explicit Commit in each Save method.
					session.SetAutoCommit(false);
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + StringUtil.GetMessage(ex), ex);
				}

				failed = false;
				return session;
			}
			finally
			{
				if (failed && session != null)
				{
					session.Close();
				}
			}
		}

		private void ReleaseWriteSession(DbSession session)
		{
			if (poolingEnabled)
			{
				session.Close();
			}
		}

		/// <summary>
		/// Builds the lock key from the source's connection string and stores it in the logger
		/// field, then checks the cache tables while holding a lock on this instance. The key must
		/// be set before GetReadSession, because in shared mode that call goes through AcquireLock,
		/// which fetches the lock handle by this key once and keeps it. The cast throws
		/// InvalidCastException if the source is not a DriverConnection.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			ConnectionKeyBuilder builder = new ConnectionKeyBuilder();
			builder.Append(((DriverConnection)source).GetConnectionString());
			this.logger = builder.ToKey();

			lock (this)
			{
				DbSession session = GetReadSession();

				try
				{
					// CreateCacheTables checks and creates tables in this array order: status,
					// objects, columns, procedure parameters, function parameters, indexes.
					MetadataSchemaBase[] tables = new MetadataSchemaBase[6];
					tables[0] = this.statusTable;
					tables[1] = objectTable;
					tables[2] = columnTable;
					tables[3] = procedureParamTable;
					tables[4] = functionParamTable;
					tables[5] = indexTable;
					// The read session is passed as the connection used to look up existing
					// tables. The creation itself runs on the write session inside
					// CreateCacheTables.
					CreateCacheTables(session, tables);
				}
				finally
				{
					ReleaseReadSession(session);
				}
			}
		}

		/// <summary>
		/// In pooling mode there are no shared sessions, so it returns at once, before the lock
		/// factory release at the end. Otherwise each shared session that exists is closed under
		/// the root lock, and then the lock entry for this connection key is released. The session
		/// fields keep their references after closing.
		/// </summary>
		public override void Shutdown()
		{
			if (poolingEnabled)
			{
				return;
			}

			if (readSession != null)
			{
				lock (AcquireLock("ROOT", null, null, null))
				{
					readSession.Close();
				}
			}

			if (writeSession != null)
			{
				lock (AcquireLock("ROOT", null, null, null))
				{
					writeSession.Close();
				}
			}

			lockFactory.Release(this.logger);
		}

		/// <summary>
		/// Clears or rewrites cached metadata in one write transaction. Level "ROOT" runs each
		/// table's unfiltered command; level "TABLE" rewrites the columns and/or indexes of one
		/// table, according to scope. Any other level, and any TABLE scope other than "*",
		/// "INDEXES" or "COLUMNS", begins and commits a transaction with no commands. On failure
		/// the error is logged, the transaction rolled back and the exception rethrown; the session
		/// is released in every case.
		/// </summary>
		public override void RefreshMetadata(string catalog, string schema, string table, string level, string scope)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					try
					{
						session.BeginTransaction();
					}
					catch (Exception ex)
					{
						throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
					}

					QueryCommand command;
					// Equals is called on level itself, so a null level throws
					// NullReferenceException after the transaction has begun, and the catch below
					// rolls it back.
					if (level.Equals("ROOT"))
					{
						// Each unfiltered command is closed in its own finally before the next is
						// built, so an error leaves no command open. The order is status, objects,
						// columns, indexes, procedure parameters, function parameters.
						command = this.statusTable.GetUnfilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						command = objectTable.GetUnfilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						command = columnTable.GetUnfilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						command = indexTable.GetUnfilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						command = procedureParamTable.GetUnfilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						command = functionParamTable.GetUnfilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}
					}
					else if (level.Equals("TABLE"))
					{
						if (scope == null)
						{
							throw ResourceFormatter.Create("DbMetadataStorage", "Not Support.", new object[0]);
						}

						// With null lists, WriteColumns and WriteIndexes run only their first
						// per-table command and the status reset. No "E" row is written, because
						// that step needs a non-null empty array.
						if (scope.Equals("*"))
						{
							WriteColumns(session, catalog, schema, table, null);
							this.WriteIndexes(session, catalog, schema, table, null);
						}
						else if (scope.Equals("INDEXES"))
						{
							this.WriteIndexes(session, catalog, schema, table, null);
						}
						else if (scope.Equals("COLUMNS"))
						{
							WriteColumns(session, catalog, schema, table, null);
						}
					}

					// Commit is reached only if every command above succeeded. Until then the
					// writes stay pending, because OpenWriteSession turned auto-commit off.
					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert IndexInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					// A failed rollback is only logged, so the caller still receives the original
					// exception from the throw below, not the rollback error.
					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					// A bare throw rethrows the caught exception with its original stack trace.
					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Delegates to RefreshMetadata at ROOT level; that level never reads the "*" scope.
		/// </summary>
		public override void RefreshAll()
		{
			this.RefreshMetadata(null, null, null, "ROOT", "*");
		}

		/// <summary>
		/// Returns the cached catalogs, an empty array when the cache records that the catalog list
		/// was saved empty, or null otherwise. Rows are read first, and only an empty read consults
		/// the status. That status comes from the global row when the source marks Catalogs as
		/// unscoped, else from the ROOT/CATALOG row. Both queries here use null catalog, schema and
		/// name, so they read the same row.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			DbSession session = GetReadSession();

			try
			{
				CatalogInfo[] catalogs;
				QueryCommand command = objectTable.CreateCatalogsQuery();

				try
				{
					// ReadCatalogs consumes the reader inside the try, before the finally closes
					// the command that produced it.
					IResultReader reader = command.Execute(session);
					catalogs = objectTable.ReadCatalogs(reader);
				}
				finally
				{
					command.Close();
				}

				if (catalogs != null && catalogs.Length > 0)
				{
					return catalogs;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "Catalogs"))
				{
					status = this.QueryGlobalStatus(session, "Catalogs", null, null);
				}
				else
				{
					status = QueryStatus(session, null, null, null, "ROOT", "CATALOG");
				}

				// A status of "F" with no rows returns null, as does a missing status row; only
				// "E" turns an empty read into an empty array.
				if (StringUtil.AreEqual("E", status))
				{
					return new CatalogInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Same flow as GetCatalogs, one level down: when scoped, the status lookup uses the
		/// CATALOG/SCHEMA row for this catalog.
		/// </summary>
		public override SchemaTableInfo[] GetSchemas(string catalog)
		{
			DbSession session = GetReadSession();

			try
			{
				SchemaTableInfo[] schemas;
				QueryCommand command = objectTable.CreateSchemasQuery(catalog);

				try
				{
					IResultReader reader = command.Execute(session);
					schemas = objectTable.ReadSchemas(reader);
				}
				finally
				{
					command.Close();
				}

				if (schemas != null && schemas.Length > 0)
				{
					return schemas;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "Schemas"))
				{
					status = this.QueryGlobalStatus(session, "Schemas", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, null, null, "CATALOG", "SCHEMA");
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new SchemaTableInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Unlike the other lookups, this checks the status before reading any rows, because a
		/// table list spans several table types, each with its own status row. A merged status of
		/// null means at least one type was never recorded; then rows are read only when a table
		/// name is given. "F" reads and returns whatever matches, "E" returns an empty array, and
		/// any other value returns null.
		/// </summary>
		public override ODataRequest[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				if (tableTypes == null)
				{
					// A null type list falls back to the FeatureFlags defaults, the same list
					// SaveTables uses, so both methods address the same status rows.
					tableTypes = FeatureFlags.GetDefaultTableTypes();
				}

				// Starts as null so that the first "E" seen can set it. A missing status row for
				// even one requested type stops the loop and leaves the merged result null.
				string status = null;
				for (int i = 0; i < tableTypes.Length; i++)
				{
					// Each type's status is read from its SCHEMA row with a null table name,
					// because SaveTables records status per schema, never per table.
					string typeStatus = QueryStatus(session, catalog, schema, null, "SCHEMA", tableTypes[i]);
					if (typeStatus == null)
					{
						status = null;
						break;
					}
					status = MergeStatus(status, typeStatus);
				}

				if (status == null)
				{
					// With no table name and no complete status, null is returned without querying
					// any rows.
					if (table == null)
					{
						return null;
					}

					ODataRequest[] tables;
					// A single named table may have been cached by SaveTableIfMissing or by a
					// name-scoped SaveTables call, and neither writes status, so the rows are
					// checked directly. An empty read here still returns null, not an empty array.
					QueryCommand command = objectTable.CreateTablesQuery(catalog, schema, table, tableTypes);

					try
					{
						IResultReader reader = command.Execute(session);
						tables = objectTable.ReadTables(reader);
					}
					finally
					{
						command.Close();
					}

					if (tables != null && tables.Length > 0)
					{
						return tables;
					}

					return null;
				}

				// With "F" the result of ReadTables is returned as read, so an empty result passes
				// through unchanged.
				if (StringUtil.AreEqual("F", status))
				{
					QueryCommand command = objectTable.CreateTablesQuery(catalog, schema, table, tableTypes);

					try
					{
						IResultReader reader = command.Execute(session);
						return objectTable.ReadTables(reader);
					}
					finally
					{
						command.Close();
					}
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new ODataRequest[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Same cache-then-status flow as GetCatalogs, with catalog and schema normalized first.
		/// The scoped status is the SCHEMA/PROCEDURE row, which SaveProcedures writes only for
		/// calls without a procedure name.
		/// </summary>
		public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				ProcedureInfo[] procedures;
				QueryCommand command = objectTable.CreateProceduresQuery(catalog, schema, procedure);

				try
				{
					IResultReader reader = command.Execute(session);
					procedures = objectTable.ReadProcedures(reader);
				}
				finally
				{
					command.Close();
				}

				if (procedures != null && procedures.Length > 0)
				{
					return procedures;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "Procedures"))
				{
					status = this.QueryGlobalStatus(session, "Procedures", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, schema, null, "SCHEMA", "PROCEDURE");
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new ProcedureInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Mirror of GetProcedures for functions. Rows come from objectTable's function query, and
		/// the scoped status is the SCHEMA/FUNCTION row written by UpdateFunctionStatus.
		/// </summary>
		public override ProcedureInfo[] GetFunctions(string catalog, string schema, string function)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				ProcedureInfo[] functions;
				QueryCommand command = objectTable.CreateFunctionsQuery(catalog, schema, function);

				try
				{
					IResultReader reader = command.Execute(session);
					functions = objectTable.ReadFunctions(reader);
				}
				finally
				{
					command.Close();
				}

				if (functions != null && functions.Length > 0)
				{
					return functions;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "Functions"))
				{
					status = this.QueryGlobalStatus(session, "Functions", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, schema, null, "SCHEMA", "FUNCTION");
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new ProcedureInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Reads the cached columns of one table, then falls back to the TABLE/COLUMNS status, or
		/// the global one when Columns is unscoped. Unlike the other lookups, an "F" status returns
		/// the read result itself, which at that point is null or empty. So "F" and "E" can give
		/// different values for the same empty read.
		/// </summary>
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				ColumnInfo[] columns;
				QueryCommand command = columnTable.CreateColumnDef(catalog, schema, table);

				try
				{
					IResultReader reader = command.Execute(session);
					columns = columnTable.ReadColumns(reader);
				}
				finally
				{
					command.Close();
				}

				if (columns != null && columns.Length > 0)
				{
					return columns;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "Columns"))
				{
					status = this.QueryGlobalStatus(session, "Columns", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, schema, table, "TABLE", "COLUMNS");
				}

				if (StringUtil.AreEqual("F", status))
				{
					return columns;
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new ColumnInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Parameters are looked up by catalog, schema and procedure. The scoped status row sits at
		/// the PROCEDURE level with the procedure name as its name, which is what
		/// SaveProcedureParameters writes.
		/// </summary>
		public override ParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				ParameterInfo[] parameters;
				QueryCommand command = procedureParamTable.CreateSelectCommand(catalog, schema, procedure);

				try
				{
					IResultReader reader = command.Execute(session);
					parameters = procedureParamTable.ReadParameters(reader);
				}
				finally
				{
					command.Close();
				}

				if (parameters != null && parameters.Length > 0)
				{
					return parameters;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "SPParameters"))
				{
					status = this.QueryGlobalStatus(session, "SPParameters", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new ParameterInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Mirror of GetProcedureParameters, using functionParamTable and the
		/// FUNCTION/FUNCTIONPARAMETERS status row kept by UpdateFunctionParameterStatus.
		/// </summary>
		public override ParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				ParameterInfo[] parameters;
				QueryCommand command = functionParamTable.CreateProcedureCommand(catalog, schema, function);

				try
				{
					IResultReader reader = command.Execute(session);
					parameters = functionParamTable.ReadParameters(reader);
				}
				finally
				{
					command.Close();
				}

				if (parameters != null && parameters.Length > 0)
				{
					return parameters;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "FunctionParameters"))
				{
					status = this.QueryGlobalStatus(session, "FunctionParameters", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, schema, function, "FUNCTION", "FUNCTIONPARAMETERS");
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new ParameterInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Indexes are read per table. With no rows, an "E" in the TABLE/INDEX status, which
		/// WriteIndexes writes for an empty array, gives an empty array; any other status gives
		/// null.
		/// </summary>
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			DbSession session = GetReadSession();

			try
			{
				catalog = NormalizeCatalog(catalog);
				schema = NormalizeSchema(schema);
				IndexInfo[] indexes;
				QueryCommand command = indexTable.CreateColumnDef(catalog, schema, table);

				try
				{
					IResultReader reader = command.Execute(session);
					indexes = indexTable.ReadIndexes(reader);
				}
				finally
				{
					command.Close();
				}

				if (indexes != null && indexes.Length > 0)
				{
					return indexes;
				}

				string status;
				if (UriFormatter.IsUnscoped(source, "Indexes"))
				{
					status = this.QueryGlobalStatus(session, "Indexes", null, null);
				}
				else
				{
					status = QueryStatus(session, catalog, schema, table, "TABLE", "INDEX");
				}

				if (StringUtil.AreEqual("E", status))
				{
					return new IndexInfo[0];
				}

				return null;
			}
			finally
			{
				ReleaseReadSession(session);
			}
		}

		/// <summary>
		/// Primary keys are not cached: each call returns a new empty array without touching a
		/// session.
		/// </summary>
		public override ForeignKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			ForeignKeyInfo[] keys = new ForeignKeyInfo[0];
			return keys;
		}

		/// <summary>
		/// Type information is not cached either: each call returns a new empty array, and
		/// SaveTypeInfo stores nothing.
		/// </summary>
		public override global::IndexInfo[] GetTypeInfo(string catalog, string schema, string table, int dataType)
		{
			global::IndexInfo[] types = new global::IndexInfo[0];
			return types;
		}

		/// <summary>
		/// Replaces the cached catalog list in one transaction. It clears the catalog rows, inserts
		/// the new ones, then replaces the ROOT/CATALOG status with "F" for a non-empty list or "E"
		/// for a null or empty one. The status and object tables are write-locked first when the
		/// session allows it. On failure the error is logged, the transaction rolled back and the
		/// exception rethrown; the session is always released.
		/// </summary>
		public override void SaveCatalogs(CatalogInfo[] catalogs)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(objectTable.GetContext());

					// LockTables failures are swallowed, so the save goes on without explicit
					// table locks when the session refuses them. If the session is not a
					// DbProvider, the cast throws InvalidCastException, which is swallowed as
					// well.
					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					// The old catalog rows are removed before any insert, so a null or empty list
					// leaves no catalog rows at all.
					QueryCommand command = objectTable.CreateDeleteCatalogsCommand();

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					if (catalogs != null && catalogs.Length > 0)
					{
						QueryOperation insert = objectTable.CreateInsertCatalogOperation();
						// Rows are inserted only when the session implements BatchExecutor.
						// Otherwise the delete and the status update below still run.
						if (session is BatchExecutor)
						{
							// One parameter set is built once and refilled for each row. The
							// cachedAt value is read once here, so all rows of this call carry the
							// same timestamp.
							QueryParameter index = new QueryParameter("p0", 11, null);
							QueryParameter name = new QueryParameter("p1", 16, null);
							QueryParameter data = new QueryParameter("p2", 16, null);
							QueryParameter cachedAt = new QueryParameter("p3", 6, DateTimeValue.Now());
							SchemaContext values = new SchemaContext(4);
							values.Add(index);
							values.Add(name);
							values.Add(data);
							values.Add(cachedAt);
							BatchExecutor batch = (BatchExecutor)session;
							MetadataSerializer serializer = new MetadataSerializer();

							for (int i = 0; i < catalogs.Length; i++)
							{
								// Rows are numbered from 1 in input order: a list of three
								// catalogs gets 1, 2 and 3.
								index.SetValue(1 + i);
								name.SetValue(catalogs[i].GetName());
								data.SetValue(serializer.Serialize(catalogs[i]));
								batch.AddBatch(null, insert, values);
							}

							try
							{
								// ClearBatch runs in the finally, so the batch is emptied even
								// when ExecuteBatch throws, and no queued rows are left on a
								// shared write session for the next call.
								batch.ExecuteBatch();
							}
							finally
							{
								batch.ClearBatch();
							}
						}
					}

					// The status is rewritten after the rows, in the same transaction, so a
					// rollback undoes both together.
					RowList<string> types = new RowList<string>();
					types.Add("CATALOG");
					command = this.statusTable.CreateDeleteStatusCommand(null, null, null, "ROOT", types);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					// Example: five catalogs give "F"; null or an empty array gives "E", which
					// GetCatalogs later turns into an empty array.
					string status = catalogs != null && catalogs.Length > 0 ? "F" : "E";
					command = this.statusTable.CreateSetStatusCommand(null, null, null, "ROOT", "CATALOG", status);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					// UnlockTables runs before Commit, and its failures are ignored, as with
					// LockTables.
					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert CatalogInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Same sequence as SaveCatalogs, for the schemas of one catalog. Rows are deleted by the
		/// catalog as given. The CATALOG/SCHEMA status is keyed by the normalized catalog, or by
		/// null when the source marks Schemas as unscoped.
		/// </summary>
		public override void SaveSchemas(string catalog, SchemaTableInfo[] schemas)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(objectTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					QueryCommand command = objectTable.CreateDeleteSchemasCommand(catalog);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					if (schemas != null && schemas.Length > 0)
					{
						QueryOperation insert = objectTable.CreateInsertSchemaOperation();
						if (session is BatchExecutor)
						{
							QueryParameter index = new QueryParameter("p0", 11, null);
							QueryParameter schemaCatalog = new QueryParameter("p1", 16, null);
							QueryParameter schemaName = new QueryParameter("p2", 16, null);
							QueryParameter data = new QueryParameter("p3", 16, null);
							QueryParameter cachedAt = new QueryParameter("p4", 6, DateTimeValue.Now());
							SchemaContext values = new SchemaContext(5);
							values.Add(index);
							values.Add(schemaCatalog);
							values.Add(schemaName);
							values.Add(data);
							values.Add(cachedAt);
							BatchExecutor batch = (BatchExecutor)session;
							MetadataSerializer serializer = new MetadataSerializer();

							for (int i = 0; i < schemas.Length; i++)
							{
								// Numbering restarts at 1 on every call and covers only the
								// schemas passed in.
								index.SetValue(1 + i);
								schemaCatalog.SetValue(schemas[i].GetCatalog());
								schemaName.SetValue(schemas[i].GetSchema());
								data.SetValue(serializer.Serialize(schemas[i]));
								batch.AddBatch(null, insert, values);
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

					string statusCatalog;
					// A null catalog in unscoped mode makes this status row the same one that
					// GetSchemas reads through QueryGlobalStatus.
					if (UriFormatter.IsUnscoped(source, "Schemas"))
					{
						statusCatalog = null;
					}
					else
					{
						statusCatalog = NormalizeCatalog(catalog);
					}

					RowList<string> types = new RowList<string>();
					types.Add("SCHEMA");
					command = this.statusTable.CreateDeleteStatusCommand(statusCatalog, null, null, "CATALOG", types);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					string status = schemas != null && schemas.Length > 0 ? "F" : "E";
					command = this.statusTable.CreateSetStatusCommand(statusCatalog, null, null, "CATALOG", "SCHEMA", status);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert CatalogInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Replaces cached tables matching the catalog, schema, table name and types. Rows go
		/// through bulk copy when the session offers it, else through a parameter batch. Status
		/// rows are written only when no table name is given, one per table type.
		/// </summary>
		public override void SaveTables(string catalog, string schema, string table, string[] tableTypes, ODataRequest[] tables)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(objectTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					QueryCommand command = objectTable.CreateDeleteTablesCommand(catalog, schema, table, tableTypes);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					if (tables != null && tables.Length > 0)
					{
						// Bulk copy sends rows in batches of 4000, with a timeout setting of 1800.
						// A null from CreateBulkCopy selects the batch path instead.
						TransferOptions options = new TransferOptions();
						options.BatchSize = 4000;
						options.Timeout = 1800;
						ValueConverter bulkCopy = session.CreateBulkCopy(options);
						if (bulkCopy != null)
						{
							try
							{
								bulkCopy.SetConnection(session.GetConnection());
								// The destination is the object table itself, and ToDataTable
								// builds rows from the whole array in one call.
								bulkCopy.SetDestination(objectTable.GetContext());
								bulkCopy.WriteData(objectTable.ToDataTable(tables));
							}
							finally
							{
								bulkCopy.Close();
							}
						}
						else
						{
							QueryOperation insert = objectTable.CreateInsertTableOperation();
							if (session is BatchExecutor)
							{
								QueryParameter index = new QueryParameter("p0", 11, null);
								QueryParameter tableCatalog = new QueryParameter("p1", 16, null);
								QueryParameter tableSchema = new QueryParameter("p2", 16, null);
								QueryParameter tableName = new QueryParameter("p3", 16, null);
								QueryParameter tableType = new QueryParameter("p4", 16, null);
								QueryParameter description = new QueryParameter("p5", 16, null);
								QueryParameter owner = new QueryParameter("p6", 16, null);
								QueryParameter updatable = new QueryParameter("p7", 3, null);
								QueryParameter data = new QueryParameter("p8", 16, null);
								QueryParameter cachedAt = new QueryParameter("p9", 6, DateTimeValue.Now());
								SchemaContext values = new SchemaContext(10);
								values.Add(index);
								values.Add(tableCatalog);
								values.Add(tableSchema);
								values.Add(tableName);
								values.Add(tableType);
								values.Add(description);
								values.Add(owner);
								values.Add(updatable);
								values.Add(data);
								values.Add(cachedAt);
								BatchExecutor batch = (BatchExecutor)session;
								MetadataSerializer serializer = new MetadataSerializer();

								for (int i = 0; i < tables.Length; i++)
								{
									index.SetValue(1 + i);
									tableCatalog.SetValue(tables[i].GetCatalog());
									tableSchema.SetValue(tables[i].GetSchema());
									tableName.SetValue(tables[i].GetName());
									tableType.SetValue(tables[i].GetTableType());
									description.SetValue(tables[i].GetDescription());
									owner.SetValue(tables[i].GetOwner());
									updatable.SetValue(tables[i].IsUpdatable());
									// Along with the separate column values, the whole object is
									// serialized into the data column.
									data.SetValue(serializer.Serialize(tables[i]));
									batch.AddBatch(null, insert, values);
								}

								try
								{
									if (tables.Length > 0)
									{
										batch.ExecuteBatch();
									}
								}
								finally
								{
									batch.ClearBatch();
								}
							}
						}
					}

					// A name-scoped save leaves every status row untouched, so GetTables finds
					// such tables only when asked for that name.
					if (table == null)
					{
						string statusCatalog = NormalizeCatalog(catalog);
						string statusSchema = NormalizeSchema(schema);
						if (tableTypes == null)
						{
							tableTypes = FeatureFlags.GetDefaultTableTypes();
						}

						RowList<string> types = new RowList<string>();
						// Copies the types into the RowList that the delete command takes; the
						// same types drive the per-type status rows below.
						for (int i = 0; i < tableTypes.Length; i++)
						{
							types.Add(tableTypes[i]);
						}

						command = this.statusTable.CreateDeleteStatusCommand(statusCatalog, statusSchema, null, "SCHEMA", types);

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						// For null tables, the old statuses are deleted and none is set, so later
						// lookups treat these types as never cached. An empty array records "E"
						// for every type, a non-empty one "F". Example: types TABLE and VIEW with
						// two tables write two "F" rows.
						if (tables != null)
						{
							string status = tables.Length > 0 ? "F" : "E";
							for (int i = 0; i < tableTypes.Length; i++)
							{
								command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, null, "SCHEMA", tableTypes[i], status);

								try
								{
									command.Execute(session);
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
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert TableInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Replaces cached procedures for the catalog, schema and optional procedure name, with the
		/// same delete, batch insert and status steps as SaveCatalogs. The SCHEMA/PROCEDURE status
		/// is rewritten only when no name is given. It is keyed by the normalized catalog and
		/// schema, or by nulls when Procedures is unscoped.
		/// </summary>
		public override void SaveProcedures(string catalog, string schema, string procedure, ProcedureInfo[] procedures)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(objectTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					QueryCommand command = objectTable.CreateDeleteProceduresCommand(catalog, schema, procedure);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					if (procedures != null && procedures.Length > 0)
					{
						QueryOperation insert = objectTable.CreateInsertProcedureOperation();
						if (session is BatchExecutor)
						{
							QueryParameter index = new QueryParameter("p0", 11, null);
							QueryParameter procedureCatalog = new QueryParameter("p1", 16, null);
							QueryParameter procedureSchema = new QueryParameter("p2", 16, null);
							QueryParameter procedureName = new QueryParameter("p3", 16, null);
							QueryParameter description = new QueryParameter("p4", 16, null);
							QueryParameter procedureType = new QueryParameter("p5", 16, null);
							QueryParameter data = new QueryParameter("p6", 16, null);
							QueryParameter cachedAt = new QueryParameter("p7", 6, DateTimeValue.Now());
							SchemaContext values = new SchemaContext(10);
							values.Add(index);
							values.Add(procedureCatalog);
							values.Add(procedureSchema);
							values.Add(procedureName);
							values.Add(description);
							values.Add(procedureType);
							values.Add(data);
							values.Add(cachedAt);
							BatchExecutor batch = (BatchExecutor)session;
							MetadataSerializer serializer = new MetadataSerializer();

							for (int i = 0; i < procedures.Length; i++)
							{
								// Numbered from 1, as in the other batches. Description and
								// procedure type get their own columns next to the serialized
								// object.
								index.SetValue(1 + i);
								procedureCatalog.SetValue(procedures[i].GetCatalog());
								procedureSchema.SetValue(procedures[i].GetSchema());
								procedureName.SetValue(procedures[i].GetName());
								description.SetValue(procedures[i].GetDescription());
								procedureType.SetValue(procedures[i].GetProcedureType());
								data.SetValue(serializer.Serialize(procedures[i]));
								batch.AddBatch(null, insert, values);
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

					if (procedure == null)
					{
						string statusCatalog;
						string statusSchema;
						if (UriFormatter.IsUnscoped(source, "Procedures"))
						{
							statusCatalog = null;
							statusSchema = null;
						}
						else
						{
							statusCatalog = NormalizeCatalog(catalog);
							statusSchema = NormalizeSchema(schema);
						}

						RowList<string> types = new RowList<string>();
						types.Add("PROCEDURE");
						command = this.statusTable.CreateDeleteStatusCommand(statusCatalog, statusSchema, null, "SCHEMA", types);

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}

						string status = procedures != null && procedures.Length > 0 ? "F" : "E";
						command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, null, "SCHEMA", "PROCEDURE", status);

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}
					}

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert TableInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Saves functions through WriteFunctions and UpdateFunctionStatus inside one transaction,
		/// with the same locking, logging, rollback and rethrow handling as SaveProcedures.
		/// </summary>
		public override void SaveRoutines(string catalog, string schema, string function, ProcedureInfo[] functions)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(objectTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					// Both helpers use this session and neither commits, so a failure in the
					// status step also rolls back the inserted rows.
					WriteFunctions(session, catalog, schema, function, functions);
					UpdateFunctionStatus(session, catalog, schema, function, functions);

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert TableInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Saves one table's columns. WriteColumns does the row and status work; this method adds
		/// the transaction, the write locks on the status and column tables, and the failure
		/// handling.
		/// </summary>
		public override void SaveColumns(string catalog, string schema, string table, ColumnInfo[] columns)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(columnTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					WriteColumns(session, catalog, schema, table, columns);

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert ColumnInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Replaces the cached parameters of one procedure, then resets the
		/// PROCEDURE/PROCEDUREPARAMETERS status and writes "E" when the array is empty. In unscoped
		/// mode both status commands use null catalog, schema and name.
		/// </summary>
		public override void SaveProcedureParameters(string catalog, string schema, string procedure, ParameterInfo[] parameters)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(procedureParamTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					QueryCommand command = procedureParamTable.CreateDeleteCommand(catalog, schema, procedure);

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					if (parameters != null && parameters.Length > 0)
					{
						QueryOperation insert = procedureParamTable.CreateInsertOperation();
						if (session is BatchExecutor)
						{
							// Eighteen parameters, p0 to p17, are added in positional order. p0
							// numbers the rows from 1, while ordinal carries each parameter's own
							// position.
							QueryParameter index = new QueryParameter("p0", 11, null);
							QueryParameter ordinal = new QueryParameter("p1", 11, null);
							QueryParameter paramCatalog = new QueryParameter("p2", 16, null);
							QueryParameter paramSchema = new QueryParameter("p3", 16, null);
							QueryParameter routineName = new QueryParameter("p4", 16, null);
							QueryParameter paramName = new QueryParameter("p5", 16, null);
							QueryParameter typeName = new QueryParameter("p6", 16, null);
							QueryParameter dataType = new QueryParameter("p7", 11, null);
							QueryParameter length = new QueryParameter("p8", 11, null);
							QueryParameter precision = new QueryParameter("p9", 11, null);
							QueryParameter scale = new QueryParameter("p10", 11, null);
							QueryParameter direction = new QueryParameter("p11", 11, null);
							QueryParameter nullable = new QueryParameter("p12", 3, null);
							QueryParameter returnValue = new QueryParameter("p13", 3, null);
							QueryParameter description = new QueryParameter("p14", 16, null);
							QueryParameter defaultValue = new QueryParameter("p15", 16, null);
							QueryParameter data = new QueryParameter("p16", 16, null);
							QueryParameter cachedAt = new QueryParameter("p17", 6, DateTimeValue.Now());
							SchemaContext values = new SchemaContext(18);
							values.Add(index);
							values.Add(ordinal);
							values.Add(paramCatalog);
							values.Add(paramSchema);
							values.Add(routineName);
							values.Add(paramName);
							values.Add(typeName);
							values.Add(dataType);
							values.Add(length);
							values.Add(precision);
							values.Add(scale);
							values.Add(direction);
							values.Add(nullable);
							values.Add(returnValue);
							values.Add(description);
							values.Add(defaultValue);
							values.Add(data);
							values.Add(cachedAt);
							BatchExecutor batch = (BatchExecutor)session;
							MetadataSerializer serializer = new MetadataSerializer();

							for (int i = 0; i < parameters.Length; i++)
							{
								ParameterInfo parameter = parameters[i];
								index.SetValue(1 + i);
								ordinal.SetValue(parameter.GetOrdinal());
								paramCatalog.SetValue(parameter.GetCatalog());
								paramSchema.SetValue(parameter.GetSchema());
								routineName.SetValue(parameter.GetRoutineName());
								paramName.SetValue(parameter.GetName());
								typeName.SetValue(parameter.GetTypeName());
								dataType.SetValue(parameter.GetDataType());
								length.SetValue(parameter.GetLength());
								precision.SetValue(parameter.GetPrecision());
								scale.SetValue(parameter.GetScale());
								direction.SetValue(parameter.GetDirection());
								nullable.SetValue(parameter.IsNullable());
								returnValue.SetValue(parameter.IsReturnValue());
								description.SetValue(parameter.GetDescription());
								defaultValue.SetValue(parameter.GetDefaultValue());
								data.SetValue(serializer.Serialize(parameter));
								batch.AddBatch(null, insert, values);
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

					// Catalog and schema are normalized for the scoped status rows; in unscoped
					// mode they are computed but the commands pass nulls.
					string statusCatalog = NormalizeCatalog(catalog);
					string statusSchema = NormalizeSchema(schema);
					bool unscoped = UriFormatter.IsUnscoped(source, "SPParameters");
					string[] statusTypes = new string[] { "PROCEDUREPARAMETERS" };
					if (unscoped)
					{
						command = this.statusTable.CreateResetStatusCommand(null, null, null, "PROCEDURE", statusTypes);
					}
					else
					{
						command = this.statusTable.CreateResetStatusCommand(statusCatalog, statusSchema, procedure, "PROCEDURE", statusTypes);
					}

					try
					{
						command.Execute(session);
					}
					finally
					{
						command.Close();
					}

					// With a null array this throws NullReferenceException, which the catch below
					// turns into a rollback and rethrow. An empty array records "E"; a non-empty
					// one leaves only the reset.
					if (parameters.Length == 0)
					{
						if (unscoped)
						{
							command = this.statusTable.CreateSetStatusCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
						else
						{
							command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}
					}

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert SpParameterInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Function counterpart of SaveProcedureParameters. WriteFunctionParameters replaces the
		/// rows, and UpdateFunctionParameterStatus resets the status and, for an empty array, marks
		/// it "E", all in one transaction.
		/// </summary>
		public override void SaveFunctionParameters(string catalog, string schema, string function, ParameterInfo[] parameters)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(functionParamTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					this.WriteFunctionParameters(session, catalog, schema, function, parameters);
					UpdateFunctionParameterStatus(session, catalog, schema, function, parameters);

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert SpParameterInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Saves one table's indexes through WriteIndexes, under a transaction and write locks on
		/// the status and index tables, with the usual log, rollback and rethrow on failure.
		/// </summary>
		public override void SaveIndexes(string catalog, string schema, string table, IndexInfo[] indexes)
		{
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					throw new CodedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					RowList<UriResolver> lockedTables = new RowList<UriResolver>();
					lockedTables.Add(this.statusTable.GetContext());
					lockedTables.Add(indexTable.GetContext());

					try
					{
						((DbProvider)session).LockTables(lockedTables, DbProvider.WriteLock);
					}
					catch (Exception)
					{
					}

					this.WriteIndexes(session, catalog, schema, table, indexes);

					try
					{
						((DbProvider)session).UnlockTables();
					}
					catch (Exception)
					{
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, "Error while insert IndexInfo into the cache database. " + StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, "Error while rollback transaction. " + StringUtil.GetMessage(ex), new object[0]);
						}
					}

					throw;
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Accepts and discards primary keys, which matches GetPrimaryKeys returning an empty
		/// array.
		/// </summary>
		public override void SavePrimaryKeys(string catalog, string schema, string table, ForeignKeyInfo[] keys)
		{
		}

		public override void SaveTypeInfo(string catalog, string schema, string table, int dataType, global::IndexInfo[] types)
		{
		}

		/// <summary>
		/// Returns the version constant from CacheFlags without reading the cache database.
		/// </summary>
		public override long GetCacheVersion()
		{
			long version = CacheFlags.Version;
			return version;
		}

		/// <summary>
		/// On first use, fetches the lock handle for this connection key from the static factory
		/// and keeps it, then returns the handle's lock object for the level and names. The
		/// shared-session helpers lock on what this returns for ROOT with null names.
		/// </summary>
		public override object AcquireLock(string level, string catalog, string schema, string name)
		{
			if (lockHandle == null)
			{
				lockHandle = lockFactory.GetHandle(this.logger);
			}

			return lockHandle.Lock(level, catalog, schema, name);
		}

		/// <summary>
		/// Same handle caching as AcquireLock, but returns the handle's write-lock object.
		/// </summary>
		public override object AcquireWriteLock(string level, string catalog, string schema, string name)
		{
			if (lockHandle == null)
			{
				lockHandle = lockFactory.GetHandle(this.logger);
			}

			return lockHandle.LockForWrite(level, catalog, schema, name);
		}

		/// <summary>
		/// Looks the table up by catalog, schema, name and its single type, and saves it only when
		/// the lookup gives null or an empty array. The save passes a table name, so it writes rows
		/// without touching any status row.
		/// </summary>
		public override void SaveTableIfMissing(ODataRequest table)
		{
			ODataRequest[] existing = this.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new string[] { table.GetTableType() });
			if (existing == null || existing.Length == 0)
			{
				this.SaveTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new string[] { table.GetTableType() }, new ODataRequest[] { table });
			}
		}

		/// <summary>
		/// Saves only when GetColumns gives null or an empty array, which happens whenever no
		/// column rows are cached for the table, whatever its status.
		/// </summary>
		public override void SaveColumnsIfMissing(UriResolver table, ColumnInfo[] columns)
		{
			ColumnInfo[] existing = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetTable());
			if (existing == null || existing.Length == 0)
			{
				this.SaveColumns(table.GetCatalog(), table.GetSchema(), table.GetTable(), columns);
			}
		}

		/// <summary>
		/// Folds one type's status into the running result for GetTables. A null next gives null;
		/// "E" counts only while nothing has been seen; "F" always wins; any other value keeps the
		/// current result. Example: "E" then "F" gives "E", then "F"; "F" then "E" stays "F"; a
		/// lone "E" gives "E".
		/// </summary>
		private static string MergeStatus(string current, string next)
		{
			if (next == null)
			{
				return null;
			}

			if (next.Equals("E") && current == null)
			{
				return "E";
			}

			if (next.Equals("F"))
			{
				return "F";
			}

			return current;
		}

		/// <summary>
		/// Replaces one table's cached columns and status on the caller's session. It neither
		/// begins nor commits a transaction, so it must run inside one, as SaveColumns and
		/// RefreshMetadata provide. Rows go through bulk copy when available, else through a
		/// parameter batch if the session is a BatchExecutor.
		/// </summary>
		private void WriteColumns(DbSession session, string catalog, string schema, string table, ColumnInfo[] columns)
		{
			QueryCommand command = columnTable.CreateConstraintCommand(catalog, schema, table);

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			if (columns != null && columns.Length > 0)
			{
				// Same bulk copy settings as SaveTables: batches of 4000 and a timeout setting of
				// 1800.
				TransferOptions options = new TransferOptions();
				options.BatchSize = 4000;
				options.Timeout = 1800;
				ValueConverter bulkCopy = session.CreateBulkCopy(options);
				if (bulkCopy != null)
				{
					try
					{
						bulkCopy.SetConnection(session.GetConnection());
						bulkCopy.SetDestination(columnTable.GetContext());
						bulkCopy.WriteData(columnTable.ToDataTable(columns));
					}
					finally
					{
						bulkCopy.Close();
					}
				}
				else
				{
					QueryOperation insert = columnTable.GetParamCommand();
					if (session is BatchExecutor)
					{
						// Twenty-one parameters, p0 to p20. There is no row counter here: the
						// first value is each column's own ordinal.
						QueryParameter ordinal = new QueryParameter("p0", 11, null);
						QueryParameter columnCatalog = new QueryParameter("p1", 16, null);
						QueryParameter columnSchema = new QueryParameter("p2", 16, null);
						QueryParameter tableName = new QueryParameter("p3", 16, null);
						QueryParameter columnName = new QueryParameter("p4", 16, null);
						QueryParameter dataType = new QueryParameter("p5", 11, null);
						QueryParameter columnSize = new QueryParameter("p6", 11, null);
						QueryParameter precision = new QueryParameter("p7", 11, null);
						QueryParameter scale = new QueryParameter("p8", 11, null);
						QueryParameter radix = new QueryParameter("p9", 11, null);
						QueryParameter nullable = new QueryParameter("p10", 3, null);
						QueryParameter key = new QueryParameter("p11", 3, null);
						QueryParameter readOnly = new QueryParameter("p12", 3, null);
						QueryParameter autoIncrement = new QueryParameter("p13", 3, null);
						QueryParameter unique = new QueryParameter("p14", 3, null);
						QueryParameter hidden = new QueryParameter("p15", 3, null);
						QueryParameter isLong = new QueryParameter("p16", 3, null);
						QueryParameter typeName = new QueryParameter("p17", 16, null);
						QueryParameter description = new QueryParameter("p18", 16, null);
						QueryParameter data = new QueryParameter("p19", 16, null);
						QueryParameter cachedAt = new QueryParameter("p20", 6, DateTimeValue.Now());
						SchemaContext values = new SchemaContext(21);
						values.Add(ordinal);
						values.Add(columnCatalog);
						values.Add(columnSchema);
						values.Add(tableName);
						values.Add(columnName);
						values.Add(dataType);
						values.Add(columnSize);
						values.Add(precision);
						values.Add(scale);
						values.Add(radix);
						values.Add(nullable);
						values.Add(key);
						values.Add(readOnly);
						values.Add(autoIncrement);
						values.Add(unique);
						values.Add(hidden);
						values.Add(isLong);
						values.Add(typeName);
						values.Add(description);
						values.Add(data);
						values.Add(cachedAt);
						BatchExecutor batch = (BatchExecutor)session;
						MetadataSerializer serializer = new MetadataSerializer();

						for (int i = 0; i < columns.Length; i++)
						{
							ColumnInfo column = columns[i];
							ordinal.SetValue(column.GetOrdinal());
							columnCatalog.SetValue(column.GetCatalog());
							columnSchema.SetValue(column.GetSchema());
							tableName.SetValue(column.GetTableName());
							columnName.SetValue(column.GetColumnName());
							dataType.SetValue(column.GetDataType());
							columnSize.SetValue(column.GetColumnSize());
							precision.SetValue(column.GetPrecision());
							scale.SetValue(column.GetScale());
							radix.SetValue(column.GetRadix());
							nullable.SetValue(column.IsNullable());
							key.SetValue(column.IsKey());
							readOnly.SetValue(column.IsReadOnly());
							autoIncrement.SetValue(column.IsAutoIncrement());
							unique.SetValue(column.IsUnique());
							hidden.SetValue(column.IsHidden());
							isLong.SetValue(column.IsLong());
							typeName.SetValue(column.GetTypeName());
							description.SetValue(column.GetDescription());
							data.SetValue(serializer.Serialize(column));
							batch.AddBatch(null, insert, values);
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

			string statusCatalog = NormalizeCatalog(catalog);
			string statusSchema = NormalizeSchema(schema);
			bool unscoped = UriFormatter.IsUnscoped(source, "Columns");
			string[] statusTypes = new string[] { "COLUMNS" };
			// The reset covers the COLUMNS status of every table when unscoped, else only this
			// table's.
			if (unscoped)
			{
				command = this.statusTable.CreateResetStatusCommand(null, null, null, "TABLE", statusTypes);
			}
			else
			{
				command = this.statusTable.CreateResetStatusCommand(statusCatalog, statusSchema, table, "TABLE", statusTypes);
			}

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			// Clearing command lets one variable hold the status write chosen below, so at most
			// one status command runs. Trace: unscoped with three columns writes the global "F".
			// Unscoped with an empty array first picks the global "E", then the table-scoped "E"
			// replaces it, so only the scoped row is written. Scoped with rows, or any null array,
			// writes nothing after the reset.
			command = null;
			if (unscoped && columns != null)
			{
				if (columns.Length == 0)
				{
					command = this.statusTable.CreateSetStatusCommand(null, null, null, "TABLE", "COLUMNS", "E");
				}
				else
				{
					command = this.statusTable.CreateSetStatusCommand(null, null, null, "TABLE", "COLUMNS", "F");
				}
			}

			if (columns != null && columns.Length == 0)
			{
				command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, table, "TABLE", "COLUMNS", "E");
			}

			if (command != null)
			{
				try
				{
					command.Execute(session);
				}
				finally
				{
					command.Close();
				}
			}
		}

		/// <summary>
		/// Replaces one table's cached indexes and status on the caller's session and transaction.
		/// Thirteen positional parameters are filled through values.Get(n); the counter in p0
		/// starts at 0 here, while p1 carries each index's own ordinal. After the rows, the
		/// TABLE/INDEX status for the normalized names is reset, and set to "E" only for a non-null
		/// empty array.
		/// </summary>
		private void WriteIndexes(DbSession session, string catalog, string schema, string table, IndexInfo[] indexes)
		{
			QueryCommand command = indexTable.CreateDeleteCommand(catalog, schema, table);

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			if (indexes != null && indexes.Length > 0)
			{
				QueryOperation insert = indexTable.CreateInsertOperation();
				if (session is BatchExecutor)
				{
					SchemaContext values = new SchemaContext(13);
					values.Add(new QueryParameter("p0", 11, null));
					values.Add(new QueryParameter("p1", 11, null));
					values.Add(new QueryParameter("p2", 16, null));
					values.Add(new QueryParameter("p3", 16, null));
					values.Add(new QueryParameter("p4", 16, null));
					values.Add(new QueryParameter("p5", 16, null));
					values.Add(new QueryParameter("p6", 16, null));
					values.Add(new QueryParameter("p7", 16, null));
					values.Add(new QueryParameter("p8", 3, null));
					values.Add(new QueryParameter("p9", 3, null));
					values.Add(new QueryParameter("p10", 11, null));
					values.Add(new QueryParameter("p11", 16, null));
					// The timestamp in p12 is fixed when the parameter is built and never set in
					// the loop, so all rows share it.
					values.Add(new QueryParameter("p12", 6, DateTimeValue.Now()));
					BatchExecutor batch = (BatchExecutor)session;
					MetadataSerializer serializer = new MetadataSerializer();

					for (int i = 0; i < indexes.Length; i++)
					{
						IndexInfo index = indexes[i];
						values.Get(0).SetValue(i);
						values.Get(1).SetValue(index.GetOrdinal());
						values.Get(2).SetValue(index.GetCatalog());
						values.Get(3).SetValue(index.GetSchema());
						values.Get(4).SetValue(index.GetTableName());
						values.Get(5).SetValue(index.GetIndexName());
						values.Get(6).SetValue(index.GetColumnName());
						values.Get(7).SetValue(index.GetSortOrder());
						values.Get(8).SetValue(index.IsUnique());
						values.Get(9).SetValue(index.IsPrimaryKey());
						values.Get(10).SetValue(index.GetIndexType());
						values.Get(11).SetValue(serializer.Serialize(index));
						batch.AddBatch(null, insert, values);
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

			string statusCatalog = NormalizeCatalog(catalog);
			string statusSchema = NormalizeSchema(schema);
			command = this.statusTable.CreateResetStatusCommand(statusCatalog, statusSchema, table, "TABLE", new string[] { "INDEX" });

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			if (indexes != null && indexes.Length == 0)
			{
				command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, table, "TABLE", "INDEX", "E");

				try
				{
					command.Execute(session);
				}
				finally
				{
					command.Close();
				}
			}
		}

		/// <summary>
		/// Converts the DbCacheExpireTime setting from minutes to milliseconds, applies it to every
		/// table, then creates the tables found missing. Example: 15 minutes becomes 15 × 60 × 1000
		/// = 900000; zero or a negative value leaves 0. A table counts as missing when the column
		/// lookup returns nothing or throws; a throw is logged at level 2 with the table's full
		/// name. All creations run in one write transaction.
		/// </summary>
		private void CreateCacheTables(ConnectionHandle connection, MetadataSchemaBase[] tables)
		{
			long expiry = 0L;
			long expireMinutes = source.GetLong("DbCacheExpireTime", 0);
			if (expireMinutes > 0L)
			{
				expiry = expireMinutes * 60L * 1000L;
			}

			RowList<MetadataSchemaBase> missing = new RowList<MetadataSchemaBase>();
			for (int i = 0; i < tables.Length; i++)
			{
				bool exists = false;
				MetadataSchemaBase table = tables[i];

				try
				{
					// The expiry is set before the lookup, so every table gets it even when its
					// lookup fails.
					table.SetCacheExpiry(expiry);
					ColumnInfo[] columns = connection.GetColumns(table.GetContext().GetCatalog(), table.GetContext().GetSchema(), table.GetContext().GetTable(), null);
					exists = columns != null && columns.Length > 0;
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(2, LogCategory.Cache, "Warning. It's unable to find the table " + table.GetContext().GetFullName() + ". \r\n" + StringUtil.GetMessage(ex), new object[0]);
					}
				}

				if (!exists)
				{
					missing.Add(table);
				}
			}

			// The write session is opened even when no table is missing; in that case a
			// transaction is begun and committed with no commands in it.
			DbSession session = GetWriteSession();

			try
			{
				try
				{
					session.BeginTransaction();
				}
				catch (Exception ex)
				{
					// A failure to begin is rethrown as MetadataCacheException without a rollback,
					// since no transaction is open yet.
					throw new MetadataCacheException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.GetMessage(ex), ex);
				}

				try
				{
					for (int i = 0; i < missing.GetCount(); i++)
					{
						MetadataSchemaBase table = missing.Get(i);
						QueryCommand command = table.GetFilteredCommand();

						try
						{
							command.Execute(session);
						}
						finally
						{
							command.Close();
						}
					}

					session.Commit();
				}
				catch (Exception ex)
				{
					if (base.logger != null)
					{
						base.logger.Log(1, LogCategory.Cache, StringUtil.GetMessage(ex), new object[0]);
					}

					try
					{
						session.Rollback();
					}
					catch (Exception)
					{
						if (base.logger != null)
						{
							base.logger.Log(1, LogCategory.Cache, StringUtil.GetMessage(ex), new object[0]);
						}
					}

					// Any creation failure is logged, rolled back, and rethrown as
					// MetadataCacheException wrapping the original.
					throw new MetadataCacheException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.GetMessage(ex), ex);
				}
			}
			finally
			{
				ReleaseWriteSession(session);
			}
		}

		/// <summary>
		/// Reads the first column of the first status row that matches the names, levels and type,
		/// fetched with type code 16 and cast to string. No matching row gives null. The command is
		/// closed in every case, including after the early return.
		/// </summary>
		private string QueryStatus(DbSession session, string catalog, string schema, string table, string parentType, string type)
		{
			QueryCommand command = this.statusTable.CreateStatusQuery(catalog, schema, table, parentType, type);

			try
			{
				IResultReader reader = command.Execute(session);
				if (reader.Read())
				{
					return (string)reader.GetValue(0, 16);
				}
			}
			finally
			{
				command.Close();
			}

			return null;
		}

		/// <summary>
		/// Maps an unscoped kind to its global status row, with null catalog, schema and name.
		/// Kinds not listed throw.
		/// </summary>
		private string QueryGlobalStatus(DbSession session, string kind, string tableType, string table)
		{
			QueryCommand command;
			if (kind.Equals("Catalogs"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "ROOT", "CATALOG");
			}
			else if (kind.Equals("Schemas"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "CATALOG", "SCHEMA");
			}
			else if (kind.Equals("Tables"))
			{
				// For "Tables" the status type comes from the tableType argument and is passed to
				// CreateStatusQuery as given.
				command = this.statusTable.CreateStatusQuery(null, null, null, "SCHEMA", tableType);
			}
			else if (kind.Equals("Columns"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "TABLE", "COLUMNS");
			}
			else if (kind.Equals("Procedures"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "SCHEMA", "PROCEDURE");
			}
			else if (kind.Equals("SPParameters"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
			}
			else if (kind.Equals("Indexes"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "TABLE", "INDEX");
			}
			else if (kind.Equals("Functions"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "SCHEMA", "FUNCTION");
			}
			else if (kind.Equals("FunctionParameters"))
			{
				command = this.statusTable.CreateStatusQuery(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS");
			}
			else
			{
				throw new Exception("Unsupported.");
			}

			try
			{
				IResultReader reader = command.Execute(session);
				if (reader.Read())
				{
					return (string)reader.GetValue(0, 16);
				}
			}
			finally
			{
				command.Close();
			}

			return null;
		}

		/// <summary>
		/// Runs the delete for matching functions, then batch-inserts the new ones numbered from 1.
		/// It writes no status and opens no transaction; SaveRoutines and UpdateFunctionStatus
		/// provide both.
		/// </summary>
		private void WriteFunctions(DbSession session, string catalog, string schema, string function, ProcedureInfo[] functions)
		{
			QueryCommand command = objectTable.CreateDeleteFunctionsCommand(catalog, schema, function);

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			if (functions != null && functions.Length > 0)
			{
				QueryOperation insert = objectTable.CreateInsertFunctionOperation();
				if (session is BatchExecutor)
				{
					QueryParameter index = new QueryParameter("p0", 11, null);
					QueryParameter functionCatalog = new QueryParameter("p1", 16, null);
					QueryParameter functionSchema = new QueryParameter("p2", 16, null);
					QueryParameter functionName = new QueryParameter("p3", 16, null);
					QueryParameter description = new QueryParameter("p4", 16, null);
					QueryParameter functionType = new QueryParameter("p5", 16, null);
					QueryParameter data = new QueryParameter("p6", 16, null);
					// Eight parameters, p0 to p7; the timestamp is fixed for the whole batch.
					QueryParameter cachedAt = new QueryParameter("p7", 6, DateTimeValue.Now());
					SchemaContext values = new SchemaContext(10);
					values.Add(index);
					values.Add(functionCatalog);
					values.Add(functionSchema);
					values.Add(functionName);
					values.Add(description);
					values.Add(functionType);
					values.Add(data);
					values.Add(cachedAt);
					BatchExecutor batch = (BatchExecutor)session;
					MetadataSerializer serializer = new MetadataSerializer();

					for (int i = 0; i < functions.Length; i++)
					{
						index.SetValue(1 + i);
						functionCatalog.SetValue(functions[i].GetCatalog());
						functionSchema.SetValue(functions[i].GetSchema());
						functionName.SetValue(functions[i].GetName());
						description.SetValue(functions[i].GetDescription());
						functionType.SetValue(functions[i].GetProcedureType());
						data.SetValue(serializer.Serialize(functions[i]));
						batch.AddBatch(null, insert, values);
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
		/// Rewrites the SCHEMA/FUNCTION status unless a single function was named, in which case it
		/// returns without touching status. The keys are nulls when Functions is unscoped, else the
		/// normalized catalog and schema. Example: three functions give "F"; null or an empty array
		/// gives "E".
		/// </summary>
		private void UpdateFunctionStatus(DbSession session, string catalog, string schema, string function, ProcedureInfo[] functions)
		{
			string status = functions != null && functions.Length > 0 ? "F" : "E";
			if (function != null)
			{
				return;
			}

			string statusCatalog;
			string statusSchema;
			if (UriFormatter.IsUnscoped(source, "Functions"))
			{
				statusCatalog = null;
				statusSchema = null;
			}
			else
			{
				statusCatalog = NormalizeCatalog(catalog);
				statusSchema = NormalizeSchema(schema);
			}

			RowList<string> types = new RowList<string>();
			types.Add("FUNCTION");
			QueryCommand command = this.statusTable.CreateDeleteStatusCommand(statusCatalog, statusSchema, null, "SCHEMA", types);

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, null, "SCHEMA", "FUNCTION", status);

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}
		}

		/// <summary>
		/// Runs the per-function command first, then batch-inserts the parameters with the same
		/// eighteen-value layout as SaveProcedureParameters. Status is left to
		/// UpdateFunctionParameterStatus.
		/// </summary>
		private void WriteFunctionParameters(DbSession session, string catalog, string schema, string function, ParameterInfo[] parameters)
		{
			QueryCommand command = functionParamTable.CreateParameterCommand(catalog, schema, function);

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			if (parameters != null && parameters.Length > 0)
			{
				QueryOperation insert = functionParamTable.GetResultCommand();
				if (session is BatchExecutor)
				{
					QueryParameter index = new QueryParameter("p0", 11, null);
					QueryParameter ordinal = new QueryParameter("p1", 11, null);
					QueryParameter paramCatalog = new QueryParameter("p2", 16, null);
					QueryParameter paramSchema = new QueryParameter("p3", 16, null);
					QueryParameter routineName = new QueryParameter("p4", 16, null);
					QueryParameter paramName = new QueryParameter("p5", 16, null);
					QueryParameter typeName = new QueryParameter("p6", 16, null);
					QueryParameter dataType = new QueryParameter("p7", 11, null);
					QueryParameter length = new QueryParameter("p8", 11, null);
					QueryParameter precision = new QueryParameter("p9", 11, null);
					QueryParameter scale = new QueryParameter("p10", 11, null);
					QueryParameter direction = new QueryParameter("p11", 11, null);
					QueryParameter nullable = new QueryParameter("p12", 3, null);
					QueryParameter returnValue = new QueryParameter("p13", 3, null);
					QueryParameter description = new QueryParameter("p14", 16, null);
					QueryParameter defaultValue = new QueryParameter("p15", 16, null);
					QueryParameter data = new QueryParameter("p16", 16, null);
					QueryParameter cachedAt = new QueryParameter("p17", 6, DateTimeValue.Now());
					SchemaContext values = new SchemaContext(18);
					values.Add(index);
					values.Add(ordinal);
					values.Add(paramCatalog);
					values.Add(paramSchema);
					values.Add(routineName);
					values.Add(paramName);
					values.Add(typeName);
					values.Add(dataType);
					values.Add(length);
					values.Add(precision);
					values.Add(scale);
					values.Add(direction);
					values.Add(nullable);
					values.Add(returnValue);
					values.Add(description);
					values.Add(defaultValue);
					values.Add(data);
					values.Add(cachedAt);
					BatchExecutor batch = (BatchExecutor)session;
					MetadataSerializer serializer = new MetadataSerializer();

					for (int i = 0; i < parameters.Length; i++)
					{
						ParameterInfo parameter = parameters[i];
						index.SetValue(1 + i);
						ordinal.SetValue(parameter.GetOrdinal());
						paramCatalog.SetValue(parameter.GetCatalog());
						paramSchema.SetValue(parameter.GetSchema());
						routineName.SetValue(parameter.GetRoutineName());
						paramName.SetValue(parameter.GetName());
						typeName.SetValue(parameter.GetTypeName());
						dataType.SetValue(parameter.GetDataType());
						length.SetValue(parameter.GetLength());
						precision.SetValue(parameter.GetPrecision());
						scale.SetValue(parameter.GetScale());
						direction.SetValue(parameter.GetDirection());
						nullable.SetValue(parameter.IsNullable());
						returnValue.SetValue(parameter.IsReturnValue());
						description.SetValue(parameter.GetDescription());
						defaultValue.SetValue(parameter.GetDefaultValue());
						data.SetValue(serializer.Serialize(parameter));
						batch.AddBatch(null, insert, values);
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
		/// Resets the FUNCTION/FUNCTIONPARAMETERS status, for all functions when unscoped or for
		/// this one, and writes "E" for an empty array. A null array throws NullReferenceException
		/// at the Length check, which SaveFunctionParameters turns into a rollback and rethrow.
		/// </summary>
		private void UpdateFunctionParameterStatus(DbSession session, string catalog, string schema, string function, ParameterInfo[] parameters)
		{
			QueryCommand command;
			string statusCatalog = NormalizeCatalog(catalog);
			string statusSchema = NormalizeSchema(schema);
			bool unscoped = UriFormatter.IsUnscoped(source, "FunctionParameters");
			string[] statusTypes = new string[] { "FUNCTIONPARAMETERS" };
			if (unscoped)
			{
				command = this.statusTable.CreateResetStatusCommand(null, null, null, "FUNCTION", statusTypes);
			}
			else
			{
				command = this.statusTable.CreateResetStatusCommand(statusCatalog, statusSchema, function, "FUNCTION", statusTypes);
			}

			try
			{
				command.Execute(session);
			}
			finally
			{
				command.Close();
			}

			if (parameters.Length == 0)
			{
				if (unscoped)
				{
					command = this.statusTable.CreateSetStatusCommand(null, null, null, "FUNCTION", "FUNCTIONPARAMETERS", "E");
				}
				else
				{
					command = this.statusTable.CreateSetStatusCommand(statusCatalog, statusSchema, function, "FUNCTION", "FUNCTIONPARAMETERS", "E");
				}

				try
				{
					command.Execute(session);
				}
				finally
				{
					command.Close();
				}
			}
		}

		/// <summary>
		/// One handle per cache table, fixed in the constructor. Their GetContext values name the
		/// tables that the Save methods lock.
		/// </summary>
		private readonly CatalogTable statusTable;
		private readonly ObjectTable objectTable;
		private readonly ColumnsSchema columnTable;
		private readonly ProcedureParamTable procedureParamTable;
		private readonly ProcedureParametersSchema2 functionParamTable;
		private readonly IndexesSchema2 indexTable;
		/// <summary>
		/// Catalog and schema of the cache database, read once in the constructor.
		/// </summary>
		private string cacheCatalog;
		private string cacheSchema;
		/// <summary>
		/// Shared sessions, used only when pooling is off. They are created lazily under the root
		/// lock and closed in Shutdown.
		/// </summary>
		private DbSession readSession;
		private DbSession writeSession;
		/// <summary>
		/// Lock handle for this instance's connection key, fetched lazily by AcquireLock and
		/// AcquireWriteLock.
		/// </summary>
		private LockHandle lockHandle;

		/// <summary>
		/// Holds the connection key built in Initialize, which is the key passed to the lock
		/// factory; log output goes through base.logger.
		/// </summary>
		protected internal string logger;
		/// <summary>
		/// Set from CacheDbHasPoolingEnabled. True gives per-call sessions; false gives the two
		/// shared sessions.
		/// </summary>
		private bool poolingEnabled;
		/// <summary>
		/// Static, so every instance passes its connection key to the same factory.
		/// </summary>
		private static LockFactory lockFactory = new LockFactory();
	}
}
