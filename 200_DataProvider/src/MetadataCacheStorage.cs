/*
 * Keeps schema metadata lists in six tables of a separate cache database and answers the
 * SchemaLoaderBase lookups from them. Most Get methods read data rows first and, when none match,
 * read a status row in which "F" or "E" records whether a non-empty or an empty list was stored.
 * In those methods an empty array means an empty list was cached, and null means the cache holds
 * no answer. Each Set method opens a transaction on a write connection, runs a command over the
 * existing rows, batch-inserts the new rows, and writes status rows before committing.
 * LoadSettings must run before the rest, because it sets cacheKey, which the connection getters
 * need for their lock.
 */
using System;
using System.Threading;
using System.Data;
using System.Data.Common;

namespace DataProvider
{
	/// <summary>
	/// The DbMetadataCache, metadata cache storage implementation.
	/// </summary>
	internal sealed class MetadataCacheStorage : SchemaLoaderBase
	{
		/// <summary>
		/// Status table, named "&lt;prefix&gt;_sys_metadata_status"; the Set methods and Save
		/// helpers write "F" or "E" rows here, and the Get methods fall back to it when no data
		/// rows match.
		/// </summary>
		private readonly TableSchemaCollection statusCollection;
		/// <summary>
		/// Objects table; SetDatabases, SetTables, SetColumns, SetPrimaryKeys and SaveFunctions
		/// write to it, and GetDatabases, GetTableList, GetColumnList, GetPrimaryKeyList and
		/// GetForeignKeyList read it back through the matching queries.
		/// </summary>
		private readonly SchemaCollectionsProvider objectsCollection;
		/// <summary>
		/// SaveColumns writes this table, reached from SetIndexes and LoadSchema, and GetIndexList
		/// reads it.
		/// </summary>
		private readonly ColumnsSchema columnsCollection;
		/// <summary>
		/// SetProcedures writes this table and GetProcedureList reads it.
		/// </summary>
		private readonly ProcedureParametersProvider spParamsCollection;
		/// <summary>
		/// SaveFunctionParameters writes this table and GetProcedureParameters reads it.
		/// </summary>
		private readonly ProceduresSchema funcParamsCollection;
		/// <summary>
		/// SaveIndexes writes this table, reached from SetViews and LoadSchema, and GetViewList
		/// reads it.
		/// </summary>
		private readonly IndexesSchema indexesCollection;
		/// <summary>
		/// Read from the "cachecatalog" and "cacheschema" connection options; together they qualify
		/// all six cache table names built in the constructor.
		/// </summary>
		private string cacheCatalog;
		private string cacheSchema;
		/// <summary>
		/// Shared read connection, used only when pooling is off; GetReadConnection creates it
		/// lazily and Refresh closes it.
		/// </summary>
		private ITransactionalDatabase readConnection;
		/// <summary>
		/// Shared write connection, used only when pooling is off; OpenWriteConnection creates it,
		/// so auto-commit is already off when it is reused.
		/// </summary>
		private ITransactionalDatabase writeConnection;
		/// <summary>
		/// Fetched from the static registry under cacheKey on the first ReadTableRow or ReadViewRow
		/// call; the ROOT lock objects that guard connection creation come from it.
		/// </summary>
		private RefCountedHandle lockHandle;
		/// <summary>
		/// Set by LoadSettings from a StreamingHash128 of the string that GetOAuthInitiateString
		/// returns; it is the key for handleRegistry, so instances that compute the same key ask
		/// the registry for the same entry.
		/// </summary>
		protected internal string cacheKey;
		/// <summary>
		/// Comes from the "CacheDbHasPoolingEnabled" setting, false by default. When true, each
		/// operation opens its own connection and the Release methods close it; when false, the two
		/// shared connections are reused and release does nothing.
		/// </summary>
		private bool poolingEnabled;

		/// <summary>
		/// Builds the six qualified table names from the cache catalog, the cache schema and an
		/// optional prefix. Example: prefix "meta" gives "meta_sys_metadata_columns". When
		/// StringUtil.vO holds for the prefix, nothing is prepended and the name is
		/// "sys_metadata_columns". Both shared connections start null and are created on first use.
		/// </summary>
		public MetadataCacheStorage(IDatabaseEx database, string prefix) : base(database)
		{
			cacheCatalog = services.GetConnectionOption("cachecatalog");
			cacheSchema = services.GetConnectionOption("cacheschema");
			poolingEnabled = services.GetBoolValue("CacheDbHasPoolingEnabled", false);
			string tablePrefix = StringUtil.vO(prefix) ? "" : prefix + "_";
			statusCollection = new TableSchemaCollection(QualifiedName.BeginWithParts(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_status").U());
			columnsCollection = new ColumnsSchema(QualifiedName.BeginWithParts(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_columns").U());
			objectsCollection = new SchemaCollectionsProvider(QualifiedName.BeginWithParts(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_objects").U());
			indexesCollection = new IndexesSchema(QualifiedName.BeginWithParts(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_indexes").U());
			spParamsCollection = new ProcedureParametersProvider(QualifiedName.BeginWithParts(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_spparams").U());
			funcParamsCollection = new ProceduresSchema(QualifiedName.BeginWithParts(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_funcparams").U());
			readConnection = null;
			writeConnection = null;
		}

		/// <summary>
		/// Returns a connection for reading. Under pooling, each call builds and initializes a new
		/// handle, and the caller must hand it to ReleaseReadConnection, which closes it. Without
		/// pooling, readConnection is created once by double-checked locking. The outer null test
		/// avoids the lock once the connection exists. The inner test keeps two threads that both
		/// saw null from each creating a connection.
		/// </summary>
		private ITransactionalDatabase GetReadConnection()
		{
			object lockObject;
			bool lockTaken;
			ITransactionalDatabase connection;
			if (poolingEnabled)
			{
				var conn = services.GetCommandHandle(true);
				conn.Initialize();
				// DX is applied with DataAccessBase.E only to pooled read handles; the shared read
				// connection is initialized without this step.
				conn.DX(DataAccessBase.E);
				connection = conn;
			}
			else
			{
				if (readConnection == null)
				{
					// The lock object is the ROOT entry from ReadTableRow, which depends on
					// cacheKey. LoadSettings sets cacheKey before its own first call here.
					lockObject = ReadTableRow("ROOT", null, null, null);
					lockTaken = false;
					try
					{
						// Monitor.Enter with the ref flag sets lockTaken only once the lock is
						// held, so the finally exits only a monitor that was actually entered.
						System.Threading.Monitor.Enter(lockObject, ref lockTaken);
						if (readConnection == null)
						{
							readConnection = services.GetCommandHandle(true);
							readConnection.Initialize();
						}
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
				}
				connection = readConnection;
			}
			return connection;
		}

		/// <summary>
		/// Closes only pooled connections; the shared connection stays open for the next caller
		/// until Refresh closes it.
		/// </summary>
		private void ReleaseReadConnection(ITransactionalDatabase connection)
		{
			if (poolingEnabled)
			{
				connection.Close();
			}
		}

		/// <summary>
		/// Same pattern as GetReadConnection, but every connection comes from OpenWriteConnection,
		/// so a write connection, pooled or shared, always has auto-commit switched off and has
		/// passed the capability check.
		/// </summary>
		private ITransactionalDatabase GetWriteConnection()
		{
			object lockObject;
			bool lockTaken;
			ITransactionalDatabase connection;
			if (poolingEnabled)
			{
				// With pooling, each write call opens a new prepared connection, and
				// ReleaseWriteConnection closes it in the caller's finally.
				connection = OpenWriteConnection();
			}
			else
			{
				if (writeConnection == null)
				{
					lockObject = ReadTableRow("ROOT", null, null, null);
					lockTaken = false;
					try
					{
						System.Threading.Monitor.Enter(lockObject, ref lockTaken);
						if (writeConnection == null)
						{
							writeConnection = OpenWriteConnection();
						}
					}
					finally
					{
						if (lockTaken)
						{
							System.Threading.Monitor.Exit(lockObject);
						}
					}
				}
				connection = writeConnection;
			}
			return connection;
		}


		#region helpers

		/// <summary>
		/// Opens a handle and prepares it for explicit transactions, wrapping each failure in a
		/// DetailedException. The failed flag turns false only after every step has passed. If
		/// anything throws, including the capability check, the finally closes the half-prepared
		/// connection, so no caller ever receives one that still auto-commits.
		/// </summary>
		private ITransactionalDatabase OpenWriteConnection()
		{
			ITransactionalDatabase connection = null;
			bool failed = true;
			try
			{
				try
				{
					connection = services.GetCommandHandle(true);
					connection.Initialize();
				}
				catch (Exception exception)
				{
					throw new DetailedException("DbMetadataStorage", "Error while connect to the write realDb: " + StringUtil.xB(exception), exception);
				}
				// CreateCapabilities().A must be true. Otherwise the message is logged at level 1
				// when a metadataSource exists, and the open fails with a DetailedException.
				if (!connection.CreateCapabilities().A)
				{
					string text = "The realDB doesn't support transaction! The metadata cache failed!";
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, text, new object[0]);
					}
					throw new DetailedException("DbMetadataStorage", text);
				}
				try
				{
					// Auto-commit is turned off so that all the statements of one Set call become
					// visible together at Commit, or are dropped together at Rollback.
					connection.SetAutoCommit(false);
				}
				catch (Exception exception2)
				{
					throw new DetailedException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + StringUtil.xB(exception2), exception2);
				}
				failed = false;
			}
			finally
			{
				if (failed && connection != null)
				{
					connection.Close();
				}
			}
			return connection;
		}


		/// <summary>
		/// Mirrors ReleaseReadConnection: only pooled write connections are closed, and the shared
		/// one is kept for reuse.
		/// </summary>
		private void ReleaseWriteConnection(ITransactionalDatabase connection)
		{
			if (poolingEnabled)
			{
				connection.Close();
			}
		}

		/// <summary>
		/// Must run before the other members. It sets cacheKey, which ReadTableRow and ReadViewRow
		/// use to fetch the lock handle. It then checks the six cache tables over a read connection
		/// and lets EnsureCacheTables handle any that are missing. The whole sequence runs under a
		/// lock on this instance, so two LoadSettings calls on the same object do not check and
		/// create tables at the same time.
		/// </summary>
		public override void LoadSettings()
		{
			base.LoadSettings();
			StreamingHash128 hash = new StreamingHash128();
			hash.WriteString(((ConnectionContext)(object)services).GetOAuthInitiateString());
			// cacheKey is assigned before any connection is requested, because GetReadConnection
			// locks on an object fetched with this key when pooling is off.
			cacheKey = hash.ToHashString();
			ITransactionalDatabase connection;
			bool lockTaken = false;
			// owner holds the object that is locked, so the finally exits the same monitor that
			// was entered.
			MetadataCacheStorage owner = this;
			try
			{
				System.Threading.Monitor.Enter(owner = this, ref lockTaken);
				connection = GetReadConnection();
				try
				{
					ITransactionalDatabase builder = connection;
					// Array order is status, objects, columns, spParams, funcParams and indexes.
					// EnsureCacheTables checks the tables in this order and creates the missing
					// ones in the same order.
					SchemaProviderBase[] providers = new SchemaProviderBase[6];
					providers[3] = spParamsCollection;
					providers[2] = columnsCollection;
					providers[1] = objectsCollection;
					providers[0] = statusCollection;
					providers[5] = indexesCollection;
					providers[4] = funcParamsCollection;
					EnsureCacheTables(builder, providers);
				}
				finally
				{
					// Released in a finally, so a failure inside EnsureCacheTables still closes a
					// pooled read handle.
					ReleaseReadConnection(connection);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(owner);
				}
			}
		}

		/// <summary>
		/// Under pooling there is nothing shared to close, so the method returns at once and leaves
		/// the registry entry untouched. Otherwise each shared connection that exists is closed
		/// while holding the ROOT lock, and then the registry entry for cacheKey is released.
		/// </summary>
		public override void Refresh()
		{
			object lockObject;
			bool lockTaken, secondLockTaken;
			if (poolingEnabled)
			{
				return;
			}
			if (readConnection != null)
			{
				lockObject = ReadTableRow("ROOT", null, null, null);
				lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref lockTaken);
					readConnection.Close();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
			if (writeConnection != null)
			{
				lockObject = ReadTableRow("ROOT", null, null, null);
				secondLockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(lockObject, ref secondLockTaken);
					writeConnection.Close();
				}
				finally
				{
					if (secondLockTaken)
					{
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
			// The release is reached only when pooling is off, after both shared connections have
			// been handled.
			handleRegistry.Release(cacheKey);
		}

		/// <summary>
		/// Runs cache maintenance for one level inside one write transaction. "ROOT" runs the base
		/// command of all six collections. "TABLE" with type "*", "INDEXES" or "COLUMNS" runs
		/// SaveColumns and/or SaveIndexes with null lists; these run their filter and status
		/// commands but insert no rows and record no "E". Any other level or type commits an empty
		/// transaction. On failure the error is logged, a rollback is tried, and the original
		/// exception is rethrown.
		/// </summary>
		public override void LoadSchema(string catalog, string schema, string table, string level, string type)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					// A failure to begin the transaction is wrapped in a DetailedException; the
					// catch below still logs it and tries a rollback, and the finally releases the
					// connection.
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				if (level.Equals("ROOT"))
				{
					// Each base command is released in its own finally before the next one is
					// built, so a failure part way leaves no command unreleased, and the outer
					// catch rolls back the earlier ones.
					CommandExecutor command = statusCollection.CreateBaseCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					command = objectsCollection.CreateBaseCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					command = columnsCollection.CreateBaseCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					command = indexesCollection.CreateBaseCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					command = spParamsCollection.CreateBaseCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					command = funcParamsCollection.CreateBaseCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
				}
				else
				{
					if (level.Equals("TABLE"))
					{
						// A TABLE request needs a type; a null type raises an error before any
						// command runs.
						if (type == null)
						{
							throw ErrorFactory5.d("DbMetadataStorage", "Not Support.", new object[0]);
						}
						if (type.Equals("*"))
						{
							// With "*", columns are handled before indexes, and both run in the
							// same transaction, so they commit or roll back together.
							this.SaveColumns(connection, catalog, schema, table, null);
							this.SaveIndexes(connection, catalog, schema, table, null);
						}
						else
						{
							if (type.Equals("INDEXES"))
							{
								this.SaveIndexes(connection, catalog, schema, table, null);
							}
							else
							{
								if (type.Equals("COLUMNS"))
								{
									this.SaveColumns(connection, catalog, schema, table, null);
								}
							}
						}
					}
				}
				connection.Commit();
			}
			catch (Exception ex)
			{
				if (metadataSource != null)
				{
					metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert IndexInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
				}
				try
				{
					connection.Rollback();
				}
				catch (Exception)
				{
					// A rollback failure is only logged, so it cannot replace the first error, and
					// the throw below still rethrows that error with its stack trace.
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
					}
				}
				throw;
			}
			finally
			{
				ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Startup runs the ROOT pass of LoadSchema; catalog, schema and table are ignored at that
		/// level.
		/// </summary>
		public override void OnStarted()
		{
			LoadSchema(null, null, null, "ROOT", "*");
		}

		/// <summary>
		/// Reads the cached catalog entries and returns them as they are when any exist. When there
		/// are none, the status decides: if StringUtil.tA holds for "E" and the status, an empty
		/// array is returned, otherwise null. Both status paths read the ROOT/CATALOG row with null
		/// names, the same row that SetDatabases writes.
		/// </summary>
		public override ProviderEntry[] GetDatabases()
		{
			ITransactionalDatabase connection = GetReadConnection();
			ProviderEntry[] entries;
			string status;
			ProviderEntry[] result;
			try
			{
				CommandExecutor command = objectsCollection.GetSession();
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = objectsCollection.ReadCatalogs(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "Catalogs"))
					{
						status = this.ReadCollectionStatus(connection, "Catalogs", null, null);
					}
					else
					{
						status = ReadStatus(connection, null, null, null, "ROOT", "CATALOG");
					}
					if (StringUtil.tA("E", status))
					{
						result = new ProviderEntry[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				// Released in a finally, so a pooled handle is closed even when the query or the
				// status read throws.
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads the cached schema entries of one catalog. With none, the status for CATALOG/SCHEMA
		/// is read. It is read with null names when HasColumnNamed reports "Schemas" for services,
		/// and otherwise for the given catalog. As in GetDatabases, only an "E" status turns an
		/// empty read into an empty array.
		/// </summary>
		public override FieldGroup[] GetTableList(string catalog)
		{
			ITransactionalDatabase connection = GetReadConnection();
			FieldGroup[] entries;
			string status;
			FieldGroup[] result;
			try
			{
				CommandExecutor command = objectsCollection.CreateSchemasQuery(catalog);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = objectsCollection.ReadSchemas(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "Schemas"))
					{
						status = this.ReadCollectionStatus(connection, "Schemas", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, null, null, "CATALOG", "SCHEMA");
					}
					if (StringUtil.tA("E", status))
					{
						result = new FieldGroup[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Unlike the other readers, this one checks status before data. A null types array means
		/// every name from allTypeNames.B(). The status of each type under the resolved catalog and
		/// schema is merged with MergeStatus, and any type without a status row makes the merged
		/// value null. Example: two types with statuses "E" and "F" merge to "F", so the tables
		/// query runs; two "E" statuses give an empty array without a query.
		/// </summary>
		public override ColumnKey[] GetColumnList(string catalog, string schema, string table, string[] types)
		{
			ITransactionalDatabase connection = GetReadConnection();
			string status;
			ColumnKey[] result;
			try
			{
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				if (types == null)
				{
					types = allTypeNames.B();
				}
				status = null;
				// The loop stops at the first type with no status row, because then the cache
				// cannot vouch for the whole set of types.
				for (int index = 0; index < types.Length; index++)
				{
					string typeStatus = ReadStatus(connection, catalog, schema, null, "SCHEMA", types[index]);
					if (typeStatus == null)
					{
						status = null;
						break;
					}
					status = MergeStatus(status, typeStatus);
				}
				if (status != null)
				{
					// A merged "F" means rows were stored for at least one type, so they are
					// fetched. A merged "E" means every type was stored as empty.
					if (StringUtil.tA("F", status))
					{
						CommandExecutor command = objectsCollection.CreateTablesQuery(catalog, schema, table, types);
						try
						{
							ResultSet rows = command.Execute(connection);
							result = objectsCollection.ReadTables(rows);
						}
						finally
						{
							command.ReleaseResources();
						}
					}
					else
					{
						if (StringUtil.tA("E", status))
						{
							result = new ColumnKey[0];
						}
						else
						{
							result = null;
						}
					}
				}
				else
				{
					// Without complete status, a null table returns null at once. A named table is
					// still looked up directly, and an empty result becomes null, so it reads as
					// no cached answer rather than as an empty list.
					if (table == null)
					{
						result = null;
					}
					else
					{
						CommandExecutor command = objectsCollection.CreateTablesQuery(catalog, schema, table, types);
						try
						{
							ResultSet rows = command.Execute(connection);
							result = objectsCollection.ReadTables(rows);
						}
						finally
						{
							command.ReleaseResources();
						}
						if (!(result != null && result.Length > 0))
						{
							result = null;
						}
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads the procedure rows that SetPrimaryKeys stores in the objects table, querying by
		/// resolved catalog, schema and table. When none match, the SCHEMA/PROCEDURE status is
		/// read, with null names when HasColumnNamed reports "Procedures". Only "E" yields an empty
		/// array.
		/// </summary>
		public override SchemaEntry[] GetPrimaryKeyList(string catalog, string schema, string table)
		{
			ITransactionalDatabase connection = GetReadConnection();
			SchemaEntry[] entries;
			string status;
			SchemaEntry[] result;
			try
			{
				// ResolveCatalog and ResolveSchema run before the query, and the Set methods
				// resolve the same way when they write status, so reads and writes look up the
				// same names.
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				CommandExecutor command = objectsCollection.CreateProceduresQuery(catalog, schema, table);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = objectsCollection.ReadProcedures(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "Procedures"))
					{
						status = this.ReadCollectionStatus(connection, "Procedures", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, schema, null, "SCHEMA", "PROCEDURE");
					}
					if (StringUtil.tA("E", status))
					{
						result = new SchemaEntry[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads the function rows that SaveFunctions stores in the objects table, through
		/// CreateFunctionsQuery. The fallback reads the SCHEMA/FUNCTION status, which
		/// SaveFunctionStatus writes with null names when HasColumnNamed reports "Functions".
		/// </summary>
		public override SchemaEntry[] GetForeignKeyList(string catalog, string schema, string table)
		{
			ITransactionalDatabase connection = GetReadConnection();
			SchemaEntry[] entries;
			string status;
			SchemaEntry[] result;
			try
			{
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				CommandExecutor command = objectsCollection.CreateFunctionsQuery(catalog, schema, table);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = objectsCollection.ReadFunctions(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "Functions"))
					{
						status = this.ReadCollectionStatus(connection, "Functions", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, schema, null, "SCHEMA", "FUNCTION");
					}
					if (StringUtil.tA("E", status))
					{
						result = new SchemaEntry[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads rows of the columns table for one table; SetIndexes, through SaveColumns, writes
		/// them. With no rows, the TABLE/COLUMNS status is read, either the shared row with null
		/// names or the one for this table. An "E" gives an empty array, and anything other than
		/// "F" or "E" gives null.
		/// </summary>
		public override ConnectionSettings5[] GetIndexList(string catalog, string schema, string table)
		{
			ITransactionalDatabase connection = GetReadConnection();
			ConnectionSettings5[] entries;
			string status;
			ConnectionSettings5[] result;
			try
			{
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				CommandExecutor command = columnsCollection.CreateFilteredColumnsCommand(catalog, schema, table);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = columnsCollection.ReadColumns(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "Columns"))
					{
						status = this.ReadCollectionStatus(connection, "Columns", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, schema, table, "TABLE", "COLUMNS");
					}
					if (StringUtil.tA("F", status))
					{
						result = entries;
					}
					else
					{
						if (StringUtil.tA("E", status))
						{
							result = new ConnectionSettings5[0];
						}
						else
						{
							result = null;
						}
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads the parameter rows that SetProcedures stores for one procedure. SetProcedures
		/// records only "E" statuses, because a non-empty list is already found here from its data
		/// rows. The fallback therefore reads PROCEDURE/PROCEDUREPARAMETERS with the procedure name
		/// as the table part, or with null names when HasColumnNamed reports "SPParameters".
		/// </summary>
		public override ColumnInfo2[] GetProcedureList(string catalog, string schema, string procedure)
		{
			ITransactionalDatabase connection = GetReadConnection();
			ColumnInfo2[] entries;
			string status;
			ColumnInfo2[] result;
			try
			{
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				CommandExecutor command = spParamsCollection.CreateParametersQuery(catalog, schema, procedure);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = spParamsCollection.ReadParameters(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "SPParameters"))
					{
						status = this.ReadCollectionStatus(connection, "SPParameters", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
					}
					if (StringUtil.tA("E", status))
					{
						result = new ColumnInfo2[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads the rows that SaveFunctionParameters stores for one function. The fallback reads
		/// the FUNCTION/FUNCTIONPARAMETERS status that SaveFunctionParameterStatus writes, with
		/// null names when HasColumnNamed reports "FunctionParameters".
		/// </summary>
		public override ColumnInfo2[] GetProcedureParameters(string catalog, string schema, string function)
		{
			ITransactionalDatabase connection = GetReadConnection();
			ColumnInfo2[] entries;
			string status;
			ColumnInfo2[] result;
			try
			{
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				CommandExecutor command = funcParamsCollection.CreateFilteredProceduresCommand(catalog, schema, function);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = funcParamsCollection.ReadProcedures(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "FunctionParameters"))
					{
						status = this.ReadCollectionStatus(connection, "FunctionParameters", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, schema, function, "FUNCTION", "FUNCTIONPARAMETERS");
					}
					if (StringUtil.tA("E", status))
					{
						result = new ColumnInfo2[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Reads the rows that SaveIndexes stores for one table, through the command from
		/// indexesCollection.I. The fallback reads TABLE/INDEX status with the resolved names;
		/// SaveIndexes always writes it that way, while the shared path is taken when
		/// HasColumnNamed reports "Indexes".
		/// </summary>
		public override ParameterDescriptor[] GetViewList(string catalog, string schema, string table)
		{
			ITransactionalDatabase connection = GetReadConnection();
			ParameterDescriptor[] entries;
			string status;
			ParameterDescriptor[] result;
			try
			{
				catalog = this.ResolveCatalog(catalog);
				schema = ResolveSchema(schema);
				CommandExecutor command = indexesCollection.I(catalog, schema, table);
				try
				{
					ResultSet rows = command.Execute(connection);
					entries = indexesCollection.ReadIndexes(rows);
				}
				finally
				{
					command.ReleaseResources();
				}
				if (entries != null && entries.Length > 0)
				{
					result = entries;
				}
				else
				{
					if (ConnectionHelper.HasColumnNamed(services, "Indexes"))
					{
						status = this.ReadCollectionStatus(connection, "Indexes", null, null);
					}
					else
					{
						status = ReadStatus(connection, catalog, schema, table, "TABLE", "INDEX");
					}
					if (StringUtil.tA("E", status))
					{
						result = new ParameterDescriptor[0];
					}
					else
					{
						result = null;
					}
				}
			}
			finally
			{
				ReleaseReadConnection(connection);
			}
			return result;
		}

		/// <summary>
		/// Returns a new empty array on every call, so callers get an empty list and never null;
		/// SetSequences stores nothing.
		/// </summary>
		public override ConnectionDescriptor[] GetSequenceList(string catalog, string schema, string table)
		{
			ConnectionDescriptor[] result = new ConnectionDescriptor[0];
			return result;
		}

		/// <summary>
		/// Like GetSequenceList, it always returns an empty array; SetDependencies stores nothing.
		/// </summary>
		public override ColumnDescriptor3[] GetDependencyList(string catalog, string schema, string table, int kind)
		{
			ColumnDescriptor3[] result = new ColumnDescriptor3[0];
			return result;
		}

		/// <summary>
		/// Stores the full catalog list in one transaction. It locks the status and objects tables,
		/// runs the catalog command over the existing rows, batch-inserts one row per database,
		/// runs the ROOT command for the "CATALOG" subtype, and then records "F" or "E" for
		/// ROOT/CATALOG. On any failure it logs, tries a rollback and rethrows, and the write
		/// connection is released in the finally.
		/// </summary>
		public override void SetDatabases(ProviderEntry[] databases)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					// The status and objects tables are locked through LockTables with
					// DataAccessBase.u. A lock failure is swallowed, so the write goes ahead
					// without the lock.
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(((SchemaProviderBase)objectsCollection).GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					CommandExecutor command = objectsCollection.CreateCatalogsCommand();
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					if (databases != null && databases.Length > 0)
					{
						ParsedStatement statement = objectsCollection.GetCatalogsDefinition();
						// Rows are sent only when the connection is a BatchState. The parameter
						// objects are created once and reused, and each pass sets a 1-based id
						// (the third database gets 3), the name and the JSON text from
						// SqlTextHelper before calling bM. The p3 timestamp is set once before the
						// loop, so every row gets the same value.
						if ((object)connection is BatchState)
						{
							BatchState batch = (BatchState)(object)connection;
							TypedValue idValue = new TypedValue("p0", 11, null);
							TypedValue nameValue = new TypedValue("p1", 16, null);
							TypedValue jsonValue = new TypedValue("p2", 16, null);
							TypedValue timestampValue = new TypedValue("p3", 6, DateTimeParser.E());
							TypedValueList parameters = new TypedValueList(4);
							parameters.Add(idValue);
							parameters.Add(nameValue);
							parameters.Add(jsonValue);
							parameters.Add(timestampValue);
							SqlTextHelper helper = new SqlTextHelper();
							for (int index = 0; index < databases.Length; index++)
							{
								idValue.SetValue(1 + index);
								nameValue.SetValue(databases[index].GetName());
								jsonValue.SetValue(helper.ToJsonText(databases[index]));
								batch.bM(null, statement, parameters);
							}
							// eS runs in the finally after eZ, whether eZ succeeds or throws.
							try
							{
								batch.eZ();
							}
							finally
							{
								batch.eS();
							}
						}
					}
					RecordList2<string> subTypes = new RecordList2<string>();
					subTypes.Add("CATALOG");
					command = statusCollection.QueryWithSubTypeList(null, null, null, "ROOT", subTypes);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					// Example: three databases record "F", while null or an empty array records
					// "E", which GetDatabases later turns into an empty array.
					string state = (databases != null && databases.Length > 0) ? "F" : "E";
					command = statusCollection.BuildParameterizedQuery(null, null, null, "ROOT", "CATALOG", state);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					// CommitTransaction on the DataAccessBase view is tried and any failure
					// ignored. connection.Commit is the commit that counts, and its failure goes
					// to the rollback path.
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert CatalogInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				this.ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Same flow as SetDatabases for the schemas of one catalog. The objects command runs for
		/// that catalog, one row per schema is batch-inserted with id, name, alias and JSON, and
		/// the CATALOG/SCHEMA status records "F" for a non-empty list and "E" for null or empty.
		/// </summary>
		public override void SetTables(string catalog, FieldGroup[] schemas)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(((SchemaProviderBase)objectsCollection).GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					CommandExecutor command = objectsCollection.CreateSchemasCommand(catalog);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					if (schemas != null && schemas.Length > 0)
					{
						ParsedStatement statement = objectsCollection.GetSchemasDefinition();
						if ((object)connection is BatchState)
						{
							BatchState batch = (BatchState)(object)connection;
							TypedValue idValue = new TypedValue("p0", 11, null);
							TypedValue nameValue = new TypedValue("p1", 16, null);
							TypedValue aliasValue = new TypedValue("p2", 16, null);
							TypedValue jsonValue = new TypedValue("p3", 16, null);
							TypedValue timestampValue = new TypedValue("p4", 6, DateTimeParser.E());
							TypedValueList parameters = new TypedValueList(5);
							parameters.Add(idValue);
							parameters.Add(nameValue);
							parameters.Add(aliasValue);
							parameters.Add(jsonValue);
							parameters.Add(timestampValue);
							SqlTextHelper helper = new SqlTextHelper();
							for (int index = 0; index < schemas.Length; index++)
							{
								// Ids restart at 1 on every call, so they number rows only within
								// this one list.
								idValue.SetValue(1 + index);
								nameValue.SetValue(schemas[index].GetName());
								aliasValue.SetValue(schemas[index].GetAlias());
								jsonValue.SetValue(helper.ToJsonText(schemas[index]));
								batch.bM(null, statement, parameters);
							}
							try
							{
								batch.eZ();
							}
							finally
							{
								batch.eS();
							}
						}
					}
					// When HasColumnNamed reports "Schemas", the status is kept under a null
					// catalog, the row that ReadCollectionStatus reads in GetTableList. Otherwise
					// it is kept under the resolved catalog.
					string statusCatalog;
					if (ConnectionHelper.HasColumnNamed(services, "Schemas"))
					{
						statusCatalog = null;
					}
					else
					{
						statusCatalog = this.ResolveCatalog(catalog);
					}
					RecordList2<string> subTypes = new RecordList2<string>();
					subTypes.Add("SCHEMA");
					command = statusCollection.QueryWithSubTypeList(statusCatalog, null, null, "CATALOG", subTypes);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					string state = (schemas != null && schemas.Length > 0) ? "F" : "E";
					command = statusCollection.BuildParameterizedQuery(statusCatalog, null, null, "CATALOG", "SCHEMA", state);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert CatalogInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				this.ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Stores object rows for one catalog and schema, optionally one table, filtered by types.
		/// After the objects command runs, the entries go in by bulk copy when the connection
		/// offers one, and otherwise through the parameter batch. Status is written only for a
		/// whole-schema call (table null) with non-null entries: one SCHEMA row per type, all
		/// holding the same state.
		/// </summary>
		public override void SetColumns(string catalog, string schema, string table, string[] types, ColumnKey[] entries)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(((SchemaProviderBase)objectsCollection).GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					CommandExecutor command = objectsCollection.CreateTablesCommand(catalog, schema, table, types);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					if (entries != null && entries.Length > 0)
					{
						// Bulk copy is tried first, with 4000 rows per batch and an 1800-second
						// timeout. A null result from CreateBulkCopy selects the batch path below,
						// and wG runs in the finally after the copy.
						QueryOptions options = new QueryOptions();
						options.BatchSize = 4000;
						options.TimeoutSeconds = 1800;
						ArrayBulkWriter bulkWriter = connection.CreateBulkCopy(options);
						if (bulkWriter != null)
						{
							try
							{
								bulkWriter.Vf(connection.ef());
								bulkWriter.VS(((SchemaProviderBase)objectsCollection).GetSession());
								bulkWriter.wu(objectsCollection.BuildTablesTable(entries));
							}
							finally
							{
								bulkWriter.wG();
							}
						}
						else
						{
							ParsedStatement statement = objectsCollection.GetTablesDefinition();
							if ((object)connection is BatchState)
							{
								BatchState batch = (BatchState)(object)connection;
								TypedValue idValue = new TypedValue("p0", 11, null);
								TypedValue catalogValue = new TypedValue("p1", 16, null);
								TypedValue schemaValue = new TypedValue("p2", 16, null);
								TypedValue tableValue = new TypedValue("p3", 16, null);
								TypedValue columnValue = new TypedValue("p4", 16, null);
								TypedValue aliasValue = new TypedValue("p5", 16, null);
								TypedValue collationValue = new TypedValue("p6", 16, null);
								TypedValue uniqueValue = new TypedValue("p7", 3, null);
								TypedValue jsonValue = new TypedValue("p8", 16, null);
								TypedValue timestampValue = new TypedValue("p9", 6, DateTimeParser.E());
								TypedValueList parameters = new TypedValueList(10);
								parameters.Add(idValue);
								parameters.Add(catalogValue);
								parameters.Add(schemaValue);
								parameters.Add(tableValue);
								parameters.Add(columnValue);
								parameters.Add(aliasValue);
								parameters.Add(collationValue);
								parameters.Add(uniqueValue);
								parameters.Add(jsonValue);
								parameters.Add(timestampValue);
								SqlTextHelper helper = new SqlTextHelper();
								// Each entry sets ten positions, p0 to p9. The id is 1-based, and
								// p7 takes IsUnique; the timestamp in p9 is shared by all rows.
								for (int index = 0; index < entries.Length; index++)
								{
									idValue.SetValue(1 + index);
									catalogValue.SetValue(entries[index].GetCatalog());
									schemaValue.SetValue(entries[index].GetSchema());
									tableValue.SetValue(entries[index].GetTable());
									columnValue.SetValue(entries[index].GetColumn());
									aliasValue.SetValue(entries[index].GetAlias());
									collationValue.SetValue(entries[index].GetCollation());
									uniqueValue.SetValue(entries[index].IsUnique());
									jsonValue.SetValue(helper.ToJsonText(entries[index]));
									batch.bM(null, statement, parameters);
								}
								try
								{
									batch.eZ();
								}
								finally
								{
									batch.eS();
								}
							}
						}
					}
					// A single-table call, such as the one from OnItemAdded, stores rows but does
					// not touch the status rows.
					if (table == null)
					{
						string statusCatalog = this.ResolveCatalog(catalog);
						string statusSchema = ResolveSchema(schema);
						// A null types array is expanded here in the same way GetColumnList
						// expands it, so the status written and the status later read cover the
						// same type names.
						if (types == null)
						{
							types = allTypeNames.B();
						}
						RecordList2<string> subTypes = new RecordList2<string>();
						for (int index = 0; index < types.Length; index++)
						{
							subTypes.Add(types[index]);
						}
						command = statusCollection.QueryWithSubTypeList(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
						try
						{
							command.Execute(connection);
						}
						finally
						{
							command.ReleaseResources();
						}
						if (entries != null)
						{
							// Example: types "A" and "B" with zero entries record two "E" rows.
							// With null entries the subtype command still runs, but no state is
							// recorded.
							string state = entries.Length > 0 ? "F" : "E";
							for (int index = 0; index < types.Length; index++)
							{
								command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, null, "SCHEMA", types[index], state);
								try
								{
									command.Execute(connection);
								}
								finally
								{
									command.ReleaseResources();
								}
							}
						}
					}
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert TableInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				this.ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Stores procedure rows in the objects table, which GetPrimaryKeyList reads back. The
		/// statement comes from objectsCollection.CreateColumnsCommand, and each row carries a
		/// 1-based id, the key, table, schema and column names, the collation and the JSON text.
		/// For a whole-schema call, SCHEMA/PROCEDURE status records "F" or "E", with null names
		/// when HasColumnNamed reports "Procedures".
		/// </summary>
		public override void SetPrimaryKeys(string catalog, string schema, string table, SchemaEntry[] entries)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(((SchemaProviderBase)objectsCollection).GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					CommandExecutor command = objectsCollection.CreateProceduresCommand(catalog, schema, table);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					if (entries != null && entries.Length > 0)
					{
						ParsedStatement statement = objectsCollection.CreateColumnsCommand();
						if ((object)connection is BatchState)
						{
							BatchState batch = (BatchState)(object)connection;
							TypedValue idValue = new TypedValue("p0", 11, null);
							TypedValue keyValue = new TypedValue("p1", 16, null);
							TypedValue tableValue = new TypedValue("p2", 16, null);
							TypedValue schemaValue = new TypedValue("p3", 16, null);
							TypedValue columnValue = new TypedValue("p4", 16, null);
							TypedValue collationValue = new TypedValue("p5", 16, null);
							TypedValue jsonValue = new TypedValue("p6", 16, null);
							TypedValue timestampValue = new TypedValue("p7", 6, DateTimeParser.E());
							TypedValueList parameters = new TypedValueList(10);
							parameters.Add(idValue);
							parameters.Add(keyValue);
							parameters.Add(tableValue);
							parameters.Add(schemaValue);
							parameters.Add(columnValue);
							parameters.Add(collationValue);
							parameters.Add(jsonValue);
							parameters.Add(timestampValue);
							SqlTextHelper helper = new SqlTextHelper();
							for (int index = 0; index < entries.Length; index++)
							{
								idValue.SetValue(1 + index);
								keyValue.SetValue(entries[index].GetKeyName());
								tableValue.SetValue(entries[index].GetTableName());
								schemaValue.SetValue(entries[index].GetSchemaName());
								columnValue.SetValue(entries[index].GetColumnName());
								collationValue.SetValue(entries[index].GetCollation());
								jsonValue.SetValue(helper.ToJsonText(entries[index]));
								batch.bM(null, statement, parameters);
							}
							try
							{
								batch.eZ();
							}
							finally
							{
								batch.eS();
							}
						}
					}
					// Status is written only when no table is named, which matches the
					// SCHEMA-level row that GetPrimaryKeyList reads.
					if (table == null)
					{
						string statusCatalog;
						string statusSchema;
						if (ConnectionHelper.HasColumnNamed(services, "Procedures"))
						{
							statusCatalog = null;
							statusSchema = null;
						}
						else
						{
							statusCatalog = this.ResolveCatalog(catalog);
							statusSchema = ResolveSchema(schema);
						}
						RecordList2<string> subTypes = new RecordList2<string>();
						subTypes.Add("PROCEDURE");
						command = statusCollection.QueryWithSubTypeList(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
						try
						{
							command.Execute(connection);
						}
						finally
						{
							command.ReleaseResources();
						}
						string state = (entries != null && entries.Length > 0) ? "F" : "E";
						command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, null, "SCHEMA", "PROCEDURE", state);
						try
						{
							command.Execute(connection);
						}
						finally
						{
							command.ReleaseResources();
						}
					}
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert TableInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				this.ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Locks the status and objects tables, then writes the function rows before their status
		/// inside the same transaction, so a failure in either step rolls back both.
		/// </summary>
		public override void SetForeignKeys(string catalog, string schema, string table, SchemaEntry[] entries)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(((SchemaProviderBase)objectsCollection).GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					this.SaveFunctions(connection, catalog, schema, table, entries);
					this.SaveFunctionStatus(connection, catalog, schema, table, entries);
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert TableInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				this.ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Locks the status and columns tables and hands the list to SaveColumns. GetIndexList
		/// reads these rows back, and OnItemsChanged calls this only when that read finds nothing.
		/// </summary>
		public override void SetIndexes(string catalog, string schema, string table, ConnectionSettings5[] columns)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(columnsCollection.GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					SaveColumns(connection, catalog, schema, table, columns);
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert ColumnInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Stores one procedure's parameters. The spParams command runs, and then the parameters
		/// are batch-inserted with 18 positional values each. BuildFilteredQuery then runs for
		/// PROCEDURE/PROCEDUREPARAMETERS. Only a non-null empty array records "E". A non-empty list
		/// records no status, because GetProcedureList returns its data rows before looking at
		/// status. Example: a procedure with zero parameters passes an empty array, and a later
		/// GetProcedureList returns an empty array, not null.
		/// </summary>
		public override void SetProcedures(string catalog, string schema, string procedure, ColumnInfo2[] parameters)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(((SchemaProviderBase)spParamsCollection).GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					CommandExecutor command = spParamsCollection.CreateParametersCommand(catalog, schema, procedure);
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					if (parameters != null && parameters.Length > 0)
					{
						ParsedStatement statement = spParamsCollection.GetSession();
						if ((object)connection is BatchState)
						{
							BatchState batch = (BatchState)(object)connection;
							TypedValue idValue = new TypedValue("p0", 11, null);
							TypedValue ordinalValue = new TypedValue("p1", 11, null);
							TypedValue labelValue = new TypedValue("p2", 16, null);
							TypedValue tableValue = new TypedValue("p3", 16, null);
							TypedValue schemaValue = new TypedValue("p4", 16, null);
							TypedValue catalogValue = new TypedValue("p5", 16, null);
							TypedValue typeValue = new TypedValue("p6", 16, null);
							TypedValue lengthValue = new TypedValue("p7", 11, null);
							TypedValue precisionValue = new TypedValue("p8", 11, null);
							TypedValue scaleValue = new TypedValue("p9", 11, null);
							TypedValue radixValue = new TypedValue("p10", 11, null);
							TypedValue kindValue = new TypedValue("p11", 11, null);
							TypedValue uniqueValue = new TypedValue("p12", 3, null);
							TypedValue readOnlyValue = new TypedValue("p13", 3, null);
							TypedValue collationValue = new TypedValue("p14", 16, null);
							TypedValue commentValue = new TypedValue("p15", 16, null);
							TypedValue jsonValue = new TypedValue("p16", 16, null);
							TypedValue timestampValue = new TypedValue("p17", 6, DateTimeParser.E());
							TypedValueList values = new TypedValueList(18);
							values.Add(idValue);
							values.Add(ordinalValue);
							values.Add(labelValue);
							values.Add(tableValue);
							values.Add(schemaValue);
							values.Add(catalogValue);
							values.Add(typeValue);
							values.Add(lengthValue);
							values.Add(precisionValue);
							values.Add(scaleValue);
							values.Add(radixValue);
							values.Add(kindValue);
							values.Add(uniqueValue);
							values.Add(readOnlyValue);
							values.Add(collationValue);
							values.Add(commentValue);
							values.Add(jsonValue);
							values.Add(timestampValue);
							SqlTextHelper helper = new SqlTextHelper();
							for (int index = 0; index < parameters.Length; index++)
							{
								// Values are set in the order the list was filled, p0 to p17. The
								// id is the 1-based position in the array, while p1 carries the
								// parameter's own ordinal.
								ColumnInfo2 parameter = parameters[index];
								idValue.SetValue(1 + index);
								ordinalValue.SetValue(parameter.GetOrdinal());
								labelValue.SetValue(parameter.GetLabel());
								tableValue.SetValue(parameter.GetTableName());
								schemaValue.SetValue(parameter.GetSchemaName());
								catalogValue.SetValue(parameter.GetCatalogName());
								typeValue.SetValue(parameter.GetDataTypeName());
								lengthValue.SetValue(parameter.GetLength());
								precisionValue.SetValue(parameter.GetPrecision());
								scaleValue.SetValue(parameter.GetScale());
								radixValue.SetValue(parameter.GetRadix());
								kindValue.SetValue(parameter.GetKind());
								uniqueValue.SetValue(parameter.IsUnique());
								readOnlyValue.SetValue(parameter.IsReadOnly());
								collationValue.SetValue(parameter.GetCollation());
								commentValue.SetValue(parameter.GetComment());
								jsonValue.SetValue(helper.ToJsonText(parameter));
								batch.bM(null, statement, values);
							}
							try
							{
								batch.eZ();
							}
							finally
							{
								batch.eS();
							}
						}
					}
					string statusCatalog = this.ResolveCatalog(catalog);
					string statusSchema = ResolveSchema(schema);
					// shared: when HasColumnNamed reports "SPParameters", status uses null names,
					// the row that ReadCollectionStatus reads in GetProcedureList; otherwise the
					// resolved catalog and schema and the procedure name are used.
					bool shared = ConnectionHelper.HasColumnNamed(services, "SPParameters");
					if (shared)
					{
						command = statusCollection.BuildFilteredQuery(null, null, null, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
					}
					else
					{
						command = statusCollection.BuildFilteredQuery(statusCatalog, statusSchema, procedure, "PROCEDURE", new string[] { "PROCEDUREPARAMETERS" });
					}
					try
					{
						command.Execute(connection);
					}
					finally
					{
						command.ReleaseResources();
					}
					if (parameters != null && parameters.Length == 0)
					{
						if (shared)
						{
							command = statusCollection.BuildParameterizedQuery(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
						else
						{
							command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
						}
						try
						{
							command.Execute(connection);
						}
						finally
						{
							command.ReleaseResources();
						}
					}
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert SpParameterInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Locks the status and funcParams tables, then writes the parameter rows before their
		/// status in one transaction. SaveFunctionParameterStatus records "E" only for an empty
		/// array, because non-empty lists are found from data rows.
		/// </summary>
		public override void SetProcedureParameters(string catalog, string schema, string function, ColumnInfo2[] parameters)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(funcParamsCollection.GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					this.SaveFunctionParameters(connection, catalog, schema, function, parameters);
					this.SaveFunctionParameterStatus(connection, catalog, schema, function, parameters);
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert SpParameterInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Locks the status and indexes tables and hands the list to SaveIndexes in one
		/// transaction. GetViewList reads the result back.
		/// </summary>
		public override void SetViews(string catalog, string schema, string table, ParameterDescriptor[] indexes)
		{
			ITransactionalDatabase connection = GetWriteConnection();
			try
			{
				Exception error;
				try
				{
					connection.BeginTransaction();
				}
				catch (Exception exception)
				{
					error = exception;
					throw new DetailedException("DbMetadataStorage", "Error while beginning transaction: " + StringUtil.xB(error), error);
				}
				try
				{
					RecordList2<QualifiedName> lockedTables = new RecordList2<QualifiedName>();
					lockedTables.Add(statusCollection.GetSession());
					lockedTables.Add(indexesCollection.GetSession());
					try
					{
						((DataAccessBase)(object)connection).LockTables(lockedTables, DataAccessBase.u);
					}
					catch (Exception)
					{
					}
					this.SaveIndexes(connection, catalog, schema, table, indexes);
					try
					{
						((DataAccessBase)(object)connection).CommitTransaction();
					}
					catch (Exception)
					{
					}
					connection.Commit();
				}
				catch (Exception ex)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, "Error while insert IndexInfo into the cache database. " + StringUtil.xB(ex), new object[0]);
					}
					try
					{
						connection.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, "Error while rollback transaction. " + StringUtil.xB(ex), new object[0]);
						}
					}
					throw;
				}
			}
			finally
			{
				ReleaseWriteConnection(connection);
			}
		}

		/// <summary>
		/// Stores nothing; GetSequenceList always answers with an empty array, so nothing needs
		/// saving.
		/// </summary>
		public override void SetSequences(string catalog, string schema, string table, ConnectionDescriptor[] sequences)
		{
		}

		/// <summary>
		/// Stores nothing; GetDependencyList always answers with an empty array.
		/// </summary>
		public override void SetDependencies(string catalog, string schema, string table, int kind, ColumnDescriptor3[] dependencies)
		{
		}

		/// <summary>
		/// Returns the constant CacheOption.c; nothing in this class changes it.
		/// </summary>
		public override long GetCacheVersion()
		{
			long version = CacheOption.c;
			return version;
		}

		/// <summary>
		/// Returns the reader lock object for a level and names from the handle kept under
		/// cacheKey, fetching the handle on first use. The connection getters and Refresh lock on
		/// the ROOT entry returned here, so cacheKey must already be set by LoadSettings.
		/// </summary>
		public override object ReadTableRow(string level, string catalog, string schema, string table)
		{
			object lockObject;
			if (lockHandle == null)
			{
				lockHandle = handleRegistry.GetOrCreate(cacheKey);
			}
			lockObject = lockHandle.GetReaderLock(level, catalog, schema, table);
			return lockObject;
		}

		/// <summary>
		/// Same as ReadTableRow, but returns the writer lock object from the handle for the given
		/// level and names.
		/// </summary>
		public override object ReadViewRow(string level, string catalog, string schema, string table)
		{
			object lockObject;
			if (lockHandle == null)
			{
				lockHandle = handleRegistry.GetOrCreate(cacheKey);
			}
			lockObject = lockHandle.GetWriterLock(level, catalog, schema, table);
			return lockObject;
		}

		/// <summary>
		/// Adds one object row unless it is already cached. The lookup passes the key's column
		/// value as the only type filter, and any match ends the call. Otherwise SetColumns stores
		/// the key with that same single type. When the key names a table, SetColumns leaves the
		/// status rows alone.
		/// </summary>
		public override void OnItemAdded(ColumnKey key)
		{
			ColumnKey[] existing = GetColumnList(key.GetCatalog(), key.GetSchema(), key.GetTable(), new string[] { key.GetColumn() });
			if (existing != null && existing.Length > 0)
			{
				return;
			}
			SetColumns(key.GetCatalog(), key.GetSchema(), key.GetTable(), new string[] { key.GetColumn() }, new ColumnKey[] { key });
		}

		/// <summary>
		/// Stores the list for the named table only when GetIndexList finds nothing, that is null
		/// or an empty array; a list already cached is kept as it is.
		/// </summary>
		public override void OnItemsChanged(QualifiedName name, ConnectionSettings5[] columns)
		{
			ConnectionSettings5[] existing = GetIndexList(name.GetCatalog(), name.GetSchema(), name.GetName());
			if (existing != null && existing.Length > 0)
			{
				return;
			}
			else
			{
				SetIndexes(name.GetCatalog(), name.GetSchema(), name.GetName(), columns);
			}
		}

		/// <summary>
		/// Folds one type's status into a running value. A null next gives null. "F" always wins.
		/// "E" keeps the current value, or becomes "E" if there is none. Any other value keeps the
		/// current value. Examples: (null, "E") gives "E"; ("E", "F") gives "F"; ("F", "E") gives
		/// "F"; (anything, null) gives null.
		/// </summary>
		private static string MergeStatus(string current, string next)
		{
			string result;
			if (next == null)
			{
				result = null;
			}
			else
			{
				if (!next.Equals("E"))
				{
					if (!next.Equals("F"))
					{
						result = current;
					}
					else
					{
						result = "F";
					}
				}
				else
				{
					if (current != null)
					{
						result = current;
					}
					else
					{
						result = "E";
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Runs the columns filter command for the table, then writes the rows by bulk copy when
		/// available and otherwise through a 21-value batch, taking each row's id from the entry
		/// itself. Status handling follows below. A null list runs only the filter and status
		/// commands, which is how LoadSchema uses it.
		/// </summary>
		private void SaveColumns(ITransactionalDatabase connection, string catalog, string schema, string table, ConnectionSettings5[] columns)
		{
			CommandExecutor command = columnsCollection.CreateFilterCommand(catalog, schema, table);
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			if (columns != null && columns.Length > 0)
			{
				QueryOptions options = new QueryOptions();
				options.BatchSize = 4000;
				options.TimeoutSeconds = 1800;
				ArrayBulkWriter bulkWriter = connection.CreateBulkCopy(options);
				if (bulkWriter != null)
				{
					try
					{
						// Vf, VS and wu receive the connection's ef value, the columns table name
						// and the DataTable built by ToDataTable; wG runs in the finally.
						bulkWriter.Vf(connection.ef());
						bulkWriter.VS(columnsCollection.GetSession());
						bulkWriter.wu(columnsCollection.ToDataTable(columns));
					}
					finally
					{
						bulkWriter.wG();
					}
				}
				else
				{
					ParsedStatement statement = columnsCollection.GetColumnsMapping();
					if ((object)connection is BatchState)
					{
						BatchState batch = (BatchState)(object)connection;
						TypedValue idValue = new TypedValue("p0", 11, null);
						TypedValue hostValue = new TypedValue("p1", 16, null);
						TypedValue databaseValue = new TypedValue("p2", 16, null);
						TypedValue userValue = new TypedValue("p3", 16, null);
						TypedValue passwordValue = new TypedValue("p4", 16, null);
						TypedValue retryCountValue = new TypedValue("p5", 11, null);
						TypedValue retryDelayValue = new TypedValue("p6", 11, null);
						TypedValue poolSizeValue = new TypedValue("p7", 11, null);
						TypedValue portValue = new TypedValue("p8", 11, null);
						TypedValue timeoutValue = new TypedValue("p9", 11, null);
						TypedValue allowNullsValue = new TypedValue("p10", 3, null);
						TypedValue pooledValue = new TypedValue("p11", 3, null);
						TypedValue useCacheValue = new TypedValue("p12", 3, null);
						TypedValue trackChangesValue = new TypedValue("p13", 3, null);
						TypedValue encryptionValue = new TypedValue("p14", 3, null);
						TypedValue batchValue = new TypedValue("p15", 3, null);
						TypedValue logValue = new TypedValue("p16", 3, null);
						TypedValue charsetValue = new TypedValue("p17", 16, null);
						TypedValue collationValue = new TypedValue("p18", 16, null);
						TypedValue jsonValue = new TypedValue("p19", 16, null);
						TypedValue timestampValue = new TypedValue("p20", 6, DateTimeParser.E());
						TypedValueList values = new TypedValueList(21);
						values.Add(idValue);
						values.Add(hostValue);
						values.Add(databaseValue);
						values.Add(userValue);
						values.Add(passwordValue);
						values.Add(retryCountValue);
						values.Add(retryDelayValue);
						values.Add(poolSizeValue);
						values.Add(portValue);
						values.Add(timeoutValue);
						values.Add(allowNullsValue);
						values.Add(pooledValue);
						values.Add(useCacheValue);
						values.Add(trackChangesValue);
						values.Add(encryptionValue);
						values.Add(batchValue);
						values.Add(logValue);
						values.Add(charsetValue);
						values.Add(collationValue);
						values.Add(jsonValue);
						values.Add(timestampValue);
						SqlTextHelper helper = new SqlTextHelper();
						for (int index = 0; index < columns.Length; index++)
						{
							ConnectionSettings5 column = columns[index];
							idValue.SetValue(column.GetId());
							hostValue.SetValue(column.GetHost());
							databaseValue.SetValue(column.GetDatabase());
							userValue.SetValue(column.GetUsername());
							passwordValue.SetValue(column.GetPassword());
							retryCountValue.SetValue(column.GetRetryCount());
							retryDelayValue.SetValue(column.GetRetryDelay());
							poolSizeValue.SetValue(column.GetPoolSize());
							portValue.SetValue(column.GetPort());
							timeoutValue.SetValue(column.GetTimeout());
							allowNullsValue.SetValue(column.AllowNulls());
							pooledValue.SetValue(column.IsPooled());
							useCacheValue.SetValue(column.UseCache());
							trackChangesValue.SetValue(column.TrackChanges());
							encryptionValue.SetValue(column.ForceEncryption());
							batchValue.SetValue(column.AllowBatch());
							logValue.SetValue(column.LogQueries());
							charsetValue.SetValue(column.GetCharset());
							collationValue.SetValue(column.GetCollation());
							jsonValue.SetValue(helper.ToJsonText(column));
							// Each pass overwrites all 21 shared parameter objects before bM, so
							// no value carries over from the previous row.
							batch.bM(null, statement, values);
						}
						try
						{
							batch.eZ();
						}
						finally
						{
							batch.eS();
						}
					}
				}
			}
			// BuildFilteredQuery runs for TABLE/COLUMNS. It uses null names when HasColumnNamed
			// reports "Columns", and the resolved names and table otherwise.
			string statusCatalog = this.ResolveCatalog(catalog);
			string statusSchema = ResolveSchema(schema);
			bool shared = ConnectionHelper.HasColumnNamed(services, "Columns");
			if (shared)
			{
				command = statusCollection.BuildFilteredQuery(null, null, null, "TABLE", new string[] { "COLUMNS" });
			}
			else
			{
				command = statusCollection.BuildFilteredQuery(statusCatalog, statusSchema, table, "TABLE", new string[] { "COLUMNS" });
			}
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			// command is cleared so that the final block runs only if one of the cases below picks
			// a status command.
			command = null;
			if (shared && columns != null)
			{
				if (columns.Length == 0)
				{
					command = statusCollection.BuildParameterizedQuery(null, null, null, "TABLE", "COLUMNS", "E");
				}
				else
				{
					if (columns.Length > 0)
					{
						command = statusCollection.BuildParameterizedQuery(null, null, null, "TABLE", "COLUMNS", "F");
					}
				}
			}
			// The outcomes are as follows. An empty array records "E" under the resolved names,
			// since this assignment replaces the shared "E" chosen above. A non-empty array under
			// the shared setting records "F" with null names. A non-empty array without it, and a
			// null list, record nothing.
			if (columns != null && columns.Length == 0)
			{
				command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, table, "TABLE", "COLUMNS", "E");
			}
			if (command != null)
			{
				try
				{
					command.Execute(connection);
				}
				finally
				{
					command.ReleaseResources();
				}
			}
		}

		/// <summary>
		/// Runs the command from indexesCollection.W for the table, then batch-inserts one row per
		/// entry using the statement from indexesCollection.m. The TABLE/INDEX status command then
		/// runs with the resolved names, and only a non-null empty array records "E". Non-empty
		/// lists need no status, because GetViewList finds their rows first.
		/// </summary>
		private void SaveIndexes(ITransactionalDatabase connection, string catalog, string schema, string table, ParameterDescriptor[] indexes)
		{
			CommandExecutor command = indexesCollection.W(catalog, schema, table);
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			if (indexes != null && indexes.Length > 0)
			{
				ParsedStatement statement = indexesCollection.m();
				if ((object)connection is BatchState)
				{
					BatchState batch = (BatchState)(object)connection;
					TypedValueList values = new TypedValueList(13);
					values.Add(new TypedValue("p0", 11, null));
					values.Add(new TypedValue("p1", 11, null));
					values.Add(new TypedValue("p2", 16, null));
					values.Add(new TypedValue("p3", 16, null));
					values.Add(new TypedValue("p4", 16, null));
					values.Add(new TypedValue("p5", 16, null));
					values.Add(new TypedValue("p6", 16, null));
					values.Add(new TypedValue("p7", 16, null));
					values.Add(new TypedValue("p8", 3, null));
					values.Add(new TypedValue("p9", 3, null));
					values.Add(new TypedValue("p10", 11, null));
					values.Add(new TypedValue("p11", 16, null));
					values.Add(new TypedValue("p12", 6, DateTimeParser.E()));
					SqlTextHelper helper = new SqlTextHelper();
					for (int index = 0; index < indexes.Length; index++)
					{
						ParameterDescriptor descriptor = indexes[index];
						// Values are set by position through p, and p0 takes the zero-based loop
						// index. The timestamp at position 12 is set once when the list is built.
						values.p(0).SetValue(index);
						values.p(1).SetValue(descriptor.GetMaxLength());
						values.p(2).SetValue(descriptor.GetAlias());
						values.p(3).SetValue(descriptor.GetDescription());
						values.p(4).SetValue(descriptor.GetCategory());
						values.p(5).SetValue(descriptor.GetLabel());
						values.p(6).SetValue(descriptor.GetPath());
						values.p(7).SetValue(descriptor.GetValue());
						values.p(8).SetValue(descriptor.IsOptional());
						values.p(9).SetValue(descriptor.IsSecret());
						values.p(10).SetValue(descriptor.GetMinLength());
						values.p(11).SetValue(helper.ToJsonText(descriptor));
						batch.bM(null, statement, values);
					}
					try
					{
						batch.eZ();
					}
					finally
					{
						batch.eS();
					}
				}
			}
			string statusCatalog = this.ResolveCatalog(catalog);
			string statusSchema = ResolveSchema(schema);
			command = statusCollection.BuildFilteredQuery(statusCatalog, statusSchema, table, "TABLE", new string[] { "INDEX" });
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			if (indexes != null && indexes.Length == 0)
			{
				command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, table, "TABLE", "INDEX", "E");
				try
				{
					command.Execute(connection);
				}
				finally
				{
					command.ReleaseResources();
				}
			}
		}

		/// <summary>
		/// Sets every provider's cache lifetime and works out which cache tables are absent. The
		/// absent ones get their command run inside one write transaction. The lifetime comes from
		/// "DbCacheExpireTime" in minutes, converted to milliseconds with long arithmetic. Example:
		/// 30 gives 30 × 60 × 1000 = 1,800,000; zero or a negative value leaves the lifetime at 0.
		/// </summary>
		private void EnsureCacheTables(IStatementBuilder connection, SchemaProviderBase[] providers)
		{
			long lifetime = 0L;
			long expireMinutes = services.GetIntValue("DbCacheExpireTime", 0);
			if (expireMinutes > 0)
			{
				lifetime = expireMinutes * 60L * 1000L;
			}
			RecordList2<SchemaProviderBase> missing = new RecordList2<SchemaProviderBase>();
			for (int index = 0; index < providers.Length; index++)
			{
				bool exists = false;
				SchemaProviderBase provider = providers[index];
				// A table counts as present only when GetColumns returns at least one column. An
				// exception is logged as a level-2 warning, and that table is then treated as
				// missing.
				try
				{
					provider.SetCacheLifetime(lifetime);
					ConnectionSettings5[] columns = connection.GetColumns(provider.GetSession().GetCatalog(), provider.GetSession().GetSchema(), provider.GetSession().GetName(), null);
					exists = (columns != null && columns.Length > 0);
				}
				catch (Exception e)
				{
					if (metadataSource != null)
					{
						metadataSource.a(2, LogEntry.MetaStorageLog, "Warning. It's unable to find the table " + provider.GetSession().GetQualifiedName() + ". \r\n" + StringUtil.xB(e), new object[0]);
					}
				}
				if (!exists)
				{
					missing.Add(provider);
				}
			}
			// The write connection is opened even when nothing is missing, in which case an empty
			// transaction is committed. Any failure is logged, a rollback is tried, and a
			// ScriptEngineException is thrown, which also makes LoadSettings fail.
			ITransactionalDatabase writer = GetWriteConnection();
			try
			{
				try
				{
					writer.BeginTransaction();
				}
				catch (Exception e)
				{
					throw new ScriptEngineException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.xB(e), e);
				}
				try
				{
					for (int index = 0; index < missing.Length(); index++)
					{
						SchemaProviderBase provider = missing.GetAt(index);
						CommandExecutor command = provider.CreateColumnsCommand();
						try
						{
							command.Execute(writer);
						}
						finally
						{
							command.ReleaseResources();
						}
					}
					writer.Commit();
				}
				catch (Exception e)
				{
					if (metadataSource != null)
					{
						metadataSource.a(1, LogEntry.MetaStorageLog, StringUtil.xB(e), new object[0]);
					}
					try
					{
						writer.Rollback();
					}
					catch (Exception)
					{
						if (metadataSource != null)
						{
							metadataSource.a(1, LogEntry.MetaStorageLog, StringUtil.xB(e), new object[0]);
						}
					}
					throw new ScriptEngineException("DbMetadataStorage", "Unable to create cache tables. " + StringUtil.xB(e), e);
				}
			}
			finally
			{
				this.ReleaseWriteConnection(writer);
			}
		}

		/// <summary>
		/// Returns the status for one level, type and set of names, or null when no row comes back.
		/// When Ri returns false, the value read through eP(0, 16) is returned. ReleaseResources
		/// still runs in the finally after that early return.
		/// </summary>
		private string ReadStatus(ITransactionalDatabase connection, string catalog, string schema, string table, string level, string type)
		{
			CommandExecutor command = statusCollection.BuildRestrictionQuery(catalog, schema, table, level, type);
			try
			{
				ResultSet rows = command.Execute(connection);
				if (!rows.Ri())
				{
					return (string)rows.eP(0, 16);
				}
			}
			finally
			{
				command.ReleaseResources();
			}
			return null;
		}

		/// <summary>
		/// Maps a collection name to its level and type pair and reads that status with null names,
		/// the row the Set methods write when HasColumnNamed holds for that name. Only "Tables"
		/// takes its type from objectType. A name outside the nine handled throws an Exception
		/// before any query runs.
		/// </summary>
		private string ReadCollectionStatus(ITransactionalDatabase connection, string collection, string objectType, string table)
		{
			CommandExecutor command;
			if (collection.Equals("Catalogs"))
			{
				command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "ROOT", "CATALOG");
			}
			else
			{
				if (collection.Equals("Schemas"))
				{
					command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "CATALOG", "SCHEMA");
				}
				else
				{
					if (collection.Equals("Tables"))
					{
						command = statusCollection.BuildRestrictionQuery(null, null, null, "SCHEMA", objectType);
					}
					else
					{
						if (collection.Equals("Columns"))
						{
							command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "TABLE", "COLUMNS");
						}
						else
						{
							if (collection.Equals("Procedures"))
							{
								command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "SCHEMA", "PROCEDURE");
							}
							else
							{
								if (collection.Equals("SPParameters"))
								{
									command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "PROCEDURE", "PROCEDUREPARAMETERS");
								}
								else
								{
									if (collection.Equals("Indexes"))
									{
										command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "TABLE", "INDEX");
									}
									else if (collection.Equals("Functions"))
									{
										command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "SCHEMA", "FUNCTION");
									}
									else if (collection.Equals("FunctionParameters"))
									{
										command = statusCollection.BuildRestrictionQuery((string)null, (string)null, (string)null, "FUNCTION", "FUNCTIONPARAMETERS");
									}
									else
									{
										throw new Exception("Unsupported.");
									}
								}
							}
						}
					}
				}
			}
			try
			{
				ResultSet rows = command.Execute(connection);
				if (!rows.Ri())
				{
					return (string)rows.eP(0, 16);
				}
			}
			finally
			{
				command.ReleaseResources();
			}
			return null;
		}

		/// <summary>
		/// Runs the functions command for the catalog, schema and table, then batch-inserts one row
		/// per entry with a 1-based id, names, collation, JSON and a shared timestamp. This happens
		/// only for a non-empty list and a BatchState connection.
		/// </summary>
		private void SaveFunctions(ITransactionalDatabase connection, string catalog, string schema, string table, SchemaEntry[] entries)
		{
			CommandExecutor command = objectsCollection.CreateFunctionsCommand(catalog, schema, table);
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			if (entries != null && entries.Length > 0)
			{
				ParsedStatement statement = objectsCollection.GetFunctionsDefinition();
				if ((object)connection is BatchState)
				{
					BatchState batch = (BatchState)(object)connection;
					TypedValue idValue = new TypedValue("p0", 11, null);
					TypedValue keyValue = new TypedValue("p1", 16, null);
					TypedValue tableValue = new TypedValue("p2", 16, null);
					TypedValue schemaValue = new TypedValue("p3", 16, null);
					TypedValue columnValue = new TypedValue("p4", 16, null);
					TypedValue collationValue = new TypedValue("p5", 16, null);
					TypedValue jsonValue = new TypedValue("p6", 16, null);
					TypedValue timestampValue = new TypedValue("p7", 6, DateTimeParser.E());
					TypedValueList values = new TypedValueList(10);
					values.Add(idValue);
					values.Add(keyValue);
					values.Add(tableValue);
					values.Add(schemaValue);
					values.Add(columnValue);
					values.Add(collationValue);
					values.Add(jsonValue);
					values.Add(timestampValue);
					SqlTextHelper helper = new SqlTextHelper();
					for (int index = 0; index < entries.Length; index++)
					{
						idValue.SetValue(1 + index);
						keyValue.SetValue(entries[index].GetKeyName());
						tableValue.SetValue(entries[index].GetTableName());
						schemaValue.SetValue(entries[index].GetSchemaName());
						columnValue.SetValue(entries[index].GetColumnName());
						collationValue.SetValue(entries[index].GetCollation());
						jsonValue.SetValue(helper.ToJsonText(entries[index]));
						batch.bM(null, statement, values);
					}
					try
					{
						batch.eZ();
					}
					finally
					{
						batch.eS();
					}
				}
			}
		}

		/// <summary>
		/// State is "F" for a non-empty list and "E" for null or empty. Status is written only for
		/// a whole-schema call (table null), under null names when HasColumnNamed reports
		/// "Functions" and under the resolved names otherwise, matching the fallback in
		/// GetForeignKeyList.
		/// </summary>
		private void SaveFunctionStatus(ITransactionalDatabase connection, string catalog, string schema, string table, SchemaEntry[] entries)
		{
			string state = (entries != null && entries.Length > 0) ? "F" : "E";
			if (table == null)
			{
				string statusCatalog;
				string statusSchema;
				if (ConnectionHelper.HasColumnNamed(services, "Functions"))
				{
					statusCatalog = null;
					statusSchema = null;
				}
				else
				{
					statusCatalog = this.ResolveCatalog(catalog);
					statusSchema = ResolveSchema(schema);
				}
				RecordList2<string> subTypes = new RecordList2<string>();
				subTypes.Add("FUNCTION");
				CommandExecutor command = statusCollection.QueryWithSubTypeList(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
				try
				{
					command.Execute(connection);
				}
				finally
				{
					command.ReleaseResources();
				}
				command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, null, "SCHEMA", "FUNCTION", state);
				try
				{
					command.Execute(connection);
				}
				finally
				{
					command.ReleaseResources();
				}
			}
		}

		/// <summary>
		/// Runs the funcParams filter command for the function, then writes each parameter with the
		/// same 18-position layout that SetProcedures uses. This happens only for a non-empty list
		/// and a BatchState connection.
		/// </summary>
		private void SaveFunctionParameters(ITransactionalDatabase connection, string catalog, string schema, string function, ColumnInfo2[] parameters)
		{
			CommandExecutor command = funcParamsCollection.CreateProcedureFilterCommand(catalog, schema, function);
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			if (parameters != null && parameters.Length > 0)
			{
				ParsedStatement statement = funcParamsCollection.GetProceduresMapping();
				if ((object)connection is BatchState)
				{
					BatchState batch = (BatchState)(object)connection;
					TypedValue idValue = new TypedValue("p0", 11, null);
					TypedValue ordinalValue = new TypedValue("p1", 11, null);
					TypedValue labelValue = new TypedValue("p2", 16, null);
					TypedValue tableValue = new TypedValue("p3", 16, null);
					TypedValue schemaValue = new TypedValue("p4", 16, null);
					TypedValue catalogValue = new TypedValue("p5", 16, null);
					TypedValue typeValue = new TypedValue("p6", 16, null);
					TypedValue lengthValue = new TypedValue("p7", 11, null);
					TypedValue precisionValue = new TypedValue("p8", 11, null);
					TypedValue scaleValue = new TypedValue("p9", 11, null);
					TypedValue radixValue = new TypedValue("p10", 11, null);
					TypedValue kindValue = new TypedValue("p11", 11, null);
					TypedValue uniqueValue = new TypedValue("p12", 3, null);
					TypedValue readOnlyValue = new TypedValue("p13", 3, null);
					TypedValue collationValue = new TypedValue("p14", 16, null);
					TypedValue commentValue = new TypedValue("p15", 16, null);
					TypedValue jsonValue = new TypedValue("p16", 16, null);
					TypedValue timestampValue = new TypedValue("p17", 6, DateTimeParser.E());
					TypedValueList values = new TypedValueList(18);
					values.Add(idValue);
					values.Add(ordinalValue);
					values.Add(labelValue);
					values.Add(tableValue);
					values.Add(schemaValue);
					values.Add(catalogValue);
					values.Add(typeValue);
					values.Add(lengthValue);
					values.Add(precisionValue);
					values.Add(scaleValue);
					values.Add(radixValue);
					values.Add(kindValue);
					values.Add(uniqueValue);
					values.Add(readOnlyValue);
					values.Add(collationValue);
					values.Add(commentValue);
					values.Add(jsonValue);
					values.Add(timestampValue);
					SqlTextHelper helper = new SqlTextHelper();
					for (int index = 0; index < parameters.Length; index++)
					{
						ColumnInfo2 parameter = parameters[index];
						idValue.SetValue(1 + index);
						ordinalValue.SetValue(parameter.GetOrdinal());
						labelValue.SetValue(parameter.GetLabel());
						tableValue.SetValue(parameter.GetTableName());
						schemaValue.SetValue(parameter.GetSchemaName());
						catalogValue.SetValue(parameter.GetCatalogName());
						typeValue.SetValue(parameter.GetDataTypeName());
						lengthValue.SetValue(parameter.GetLength());
						precisionValue.SetValue(parameter.GetPrecision());
						scaleValue.SetValue(parameter.GetScale());
						radixValue.SetValue(parameter.GetRadix());
						kindValue.SetValue(parameter.GetKind());
						uniqueValue.SetValue(parameter.IsUnique());
						readOnlyValue.SetValue(parameter.IsReadOnly());
						collationValue.SetValue(parameter.GetCollation());
						commentValue.SetValue(parameter.GetComment());
						jsonValue.SetValue(helper.ToJsonText(parameter));
						batch.bM(null, statement, values);
					}
					try
					{
						batch.eZ();
					}
					finally
					{
						batch.eS();
					}
				}
			}
		}

		/// <summary>
		/// Runs BuildFilteredQuery for FUNCTION/FUNCTIONPARAMETERS, with null names when
		/// HasColumnNamed reports "FunctionParameters". It records "E" only for a non-null empty
		/// array, under the same names, so GetProcedureParameters can tell a function with no
		/// parameters from one not yet cached.
		/// </summary>
		private void SaveFunctionParameterStatus(ITransactionalDatabase connection, string catalog, string schema, string function, ColumnInfo2[] parameters)
		{
			CommandExecutor command;
			string statusCatalog = this.ResolveCatalog(catalog);
			string statusSchema = ResolveSchema(schema);
			bool shared = ConnectionHelper.HasColumnNamed(services, "FunctionParameters");
			if (shared)
			{
				command = statusCollection.BuildFilteredQuery(null, null, null, "FUNCTION", new string[] { "FUNCTIONPARAMETERS" });
			}
			else
			{
				command = statusCollection.BuildFilteredQuery(statusCatalog, statusSchema, function, "FUNCTION", new string[] { "FUNCTIONPARAMETERS" });
			}
			try
			{
				command.Execute(connection);
			}
			finally
			{
				command.ReleaseResources();
			}
			if (parameters != null && parameters.Length == 0)
			{
				if (shared)
				{
					command = statusCollection.BuildParameterizedQuery((string)null, (string)null, (string)null, "FUNCTION", "FUNCTIONPARAMETERS", "E");
				}
				else
				{
					command = statusCollection.BuildParameterizedQuery(statusCatalog, statusSchema, function, "FUNCTION", "FUNCTIONPARAMETERS", "E");
				}
				try
				{
					command.Execute(connection);
				}
				finally
				{
					command.ReleaseResources();
				}
			}
		}


		#endregion

		/// <summary>
		/// Static, so one registry serves every instance in the process. ReadTableRow and
		/// ReadViewRow look entries up by cacheKey, and Refresh releases them.
		/// </summary>
		private static RefCountRegistry handleRegistry = new RefCountRegistry();
	}
}
