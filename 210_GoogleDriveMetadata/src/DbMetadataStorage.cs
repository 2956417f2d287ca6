/*
 * Keeps database metadata (catalogs, schemas, tables, procedures, columns, procedure parameters
 * and indexes) as rows in five cache tables. These tables live in the catalog and schema named by
 * the provider's "cachecatalog" and "cacheschema" properties. Reads run on a read connection
 * opened by OpenAndCreateTables, which must be called before any Get method. Each save runs as one
 * transaction on a write connection that is opened on first use with auto-commit off: it deletes
 * the matching rows, batch-inserts the new ones and then replaces a status row. The status table
 * lets an empty result be told apart: status "E", written when an empty list is saved, makes a Get
 * method return an empty array, while no status row makes it return null so the caller knows
 * nothing usable is cached. Nested classes build and run the statements for each cache table, and
 * a static map shares lock objects between storages that have the same CacheKey.
 */
namespace GoogleDrive.Metadata
{
    using System;
    using System.Data;

    /// <summary>
    /// The constructor only creates the five table wrappers and names their tables. Nothing touches
    /// the database until OpenAndCreateTables runs, and after that every read goes through
    /// readDatabase and every write through the connection returned by GetWriteDatabase.
    /// </summary>
    internal sealed class DbMetadataStorage : MetadataStorage
    {
        /// <summary>
        /// Holds one row per saved scope, Type and SubType, with an "F" or "E" Status. Most Get
        /// methods consult it only after their data query returns no rows; GetTables is the
        /// exception and consults it first.
        /// </summary>
        private readonly CatalogStatusTable statusTable;

        /// <summary>
        /// One physical table holds catalog, schema, table and procedure rows side by side, told
        /// apart by its ObjectType column.
        /// </summary>
        private readonly ObjectsTable objectsTable;

        private readonly ColumnsTable columnsTable;

        private readonly IndexesTable indexesTable;

        private readonly ProcedureParametersTable parametersTable;

        /// <summary>
        /// Opened in OpenAndCreateTables and used by every Get method and every status lookup. It
        /// stays null until that call, so a Get before OpenAndCreateTables has no connection to run
        /// on.
        /// </summary>
        private DatabaseContext readDatabase;

        /// <summary>
        /// Created on first use by GetWriteDatabase and then reused by every save in this storage.
        /// CloseConnections closes it but leaves the field set.
        /// </summary>
        private DatabaseContext writeDatabase;

        /// <summary>
        /// Per-instance reference to the shared entry in lockCaches, filled in by the first
        /// LookupObjectLock or LookupSharedLock call and reused after that.
        /// </summary>
        private LockedObjectCache lockCache;

        /// <summary>
        /// Static, so every storage whose CacheKey is equal gets the same LockedObjectCache, and
        /// therefore the same lock object for the same normalized key, even across instances.
        /// </summary>
        private static NameValueMap<string, LockedObjectCache> lockCaches = new NameValueMap<string, LockedObjectCache>();

        /// <summary>
        /// Read once in the constructor from the provider and used to qualify all five cache table
        /// names.
        /// </summary>
        private string cacheCatalog;

        private string cacheSchema;

        #region 构造
        /// <summary>
        /// Only names the cache tables; no connection is opened and no table is checked here.
        /// </summary>
        public DbMetadataStorage(ProviderConnection connection, string prefix) : base(connection)
        {
            this.cacheCatalog = this.Provider.GetProperty("cachecatalog");
            this.cacheSchema = this.Provider.GetProperty("cacheschema");
            // Different prefixes give different table names. For example, prefix "app" gives
            // "app_sys_metadata_status", and a null or empty prefix gives plain
            // "sys_metadata_status"; the same rule applies to all five tables.
            string tablePrefix = (ConnectionStringUtil.IsNullOrEmpty(prefix) ? "" : (prefix + "_"));
            this.statusTable = new CatalogStatusTable(new QualifiedName(this.cacheCatalog, this.cacheSchema, tablePrefix + "sys_metadata_status"));
            this.columnsTable = new ColumnsTable(new QualifiedName(this.cacheCatalog, this.cacheSchema, tablePrefix + "sys_metadata_columns"));
            this.objectsTable = new ObjectsTable(new QualifiedName(this.cacheCatalog, this.cacheSchema, tablePrefix + "sys_metadata_objects"));
            this.indexesTable = new IndexesTable(new QualifiedName(this.cacheCatalog, this.cacheSchema, tablePrefix + "sys_metadata_indexes"));
            this.parametersTable = new ProcedureParametersTable(new QualifiedName(this.cacheCatalog, this.cacheSchema, tablePrefix + "sys_metadata_spparams"));
            this.readDatabase = null;
            this.writeDatabase = null;
        }
        #endregion


        /// <summary>
        /// Must run before any Get or Save method. It opens the read connection and then makes sure
        /// all five cache tables exist, creating any table that is not found.
        /// </summary>
        public override void OpenAndCreateTables()
        {
            base.OpenAndCreateTables();
            // The read connection stays open for the life of the storage and is closed only by
            // CloseConnections.
            this.readDatabase = this.Provider.OpenDatabase(true);
            this.readDatabase.Open();
            // With the field reset, the next GetWriteDatabase call opens a new write connection;
            // the first such call is the one EnsureCacheTables makes just below.
            this.writeDatabase = null;

            // Locking on this instance stops two threads that open the same storage from both
            // trying to create the same tables. It does not serialize against other storage
            // instances.
            lock (this)
            {
                // The array order is the order in which existence is checked and, for tables not
                // found, the order in which they are created inside the single transaction.
                this.EnsureCacheTables(this.readDatabase, new CacheTableBase[]
                {
                    this.statusTable,
                    this.objectsTable,
                    this.columnsTable,
                    this.parametersTable,
                    this.indexesTable
                });
            }
        }

        /// <summary>
        /// Closes whichever of the two connections has been opened. Neither field is set back to
        /// null.
        /// </summary>
        public override void CloseConnections()
        {
            if (this.readDatabase != null)
            {
                this.readDatabase.Close();
            }

            if (this.writeDatabase != null)
            {
                this.writeDatabase.Close();
            }
        }

        /// <summary>
        /// Clears cached data in one transaction without inserting anything. With objectType "ROOT"
        /// every row of all five cache tables is deleted. With "TABLE" the subType chooses whether
        /// that table's columns, indexes or both are cleared. Any other objectType commits an empty
        /// transaction.
        /// </summary>
        public override void SaveMetadataTree(string catalog, string schema, string table, string objectType, string subType)
        {
            // GetWriteDatabase runs outside the try, so its own exceptions reach the caller
            // directly and no rollback is attempted.
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                // A failure to begin is wrapped and thrown at once. There is no transaction to
                // roll back yet, which is why this step sits outside the try below; the original
                // exception is kept as the inner exception.
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                // Equals is called on objectType itself, so a null objectType throws inside the
                // try and follows the same log, rollback and rethrow path as any other failure.
                if (objectType.Equals("ROOT"))
                {
                    // CreateQueryRunner runs each table's queryTemplate, the statement with no
                    // WHERE clause built by BuildDeleteStatement. These five runs therefore empty
                    // the status, objects, columns, indexes and parameters tables, in that order.
                    using (var current = this.statusTable.CreateQueryRunner())
                    {
                        current.Execute(writeDB);
                    }

                    using (var current = this.objectsTable.CreateQueryRunner())
                    {
                        current.Execute(writeDB);
                    }

                    using (var current = this.columnsTable.CreateQueryRunner())
                    {
                        current.Execute(writeDB);
                    }

                    using (var current = this.indexesTable.CreateQueryRunner())
                    {
                        current.Execute(writeDB);
                    }

                    using (var current = this.parametersTable.CreateQueryRunner())
                    {
                        current.Execute(writeDB);
                    }
                }
                else if (objectType.Equals("TABLE"))
                {
                    // A null subType is refused with an exception, which the catch below then
                    // logs, rolls back and rethrows.
                    if (subType == null)
                    {
                        throw LicenseErrors.Create("DbMetadataStorage", "Not Support.");
                    }

                    // Passing null arrays makes WriteColumns and WriteIndexes delete the table's
                    // rows and its own TABLE status rows without inserting anything. No "E" is
                    // written, because only an empty non-null array writes one, so a later
                    // GetColumns or GetIndexes finds no status row of this table's own. A subType
                    // other than "*", "INDEXES" or "COLUMNS" changes nothing.
                    if (subType.Equals("*"))
                    {
                        this.WriteColumns(writeDB, catalog, schema, table, null);
                        this.WriteIndexes(writeDB, catalog, schema, table, null);
                    }
                    else if (subType.Equals("INDEXES"))
                    {
                        this.WriteIndexes(writeDB, catalog, schema, table, null);
                    }
                    else if (subType.Equals("COLUMNS"))
                    {
                        this.WriteColumns(writeDB, catalog, schema, table, null);
                    }
                }

                // Commit runs only after every step above has succeeded; any exception before it
                // goes to the catch.
                writeDB.Commit();
            }
            catch (Exception ex)
            {
                // The error is logged first and then rollback is attempted. A rollback failure is
                // also logged but swallowed, so the caller sees the original exception, rethrown
                // with its stack trace intact.
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Queries the CATALOG rows ordered by Index. Only when none come back does it read the
        /// status row to choose between an empty array and null.
        /// </summary>
        public override CatalogInfo[] GetCatalogs()
        {
            CatalogInfo[] catalogs;
            using (var current = this.objectsTable.CreateCatalogsQuery())
            {
                // ReadCatalogs reads the rows inside the using block because disposing the runner
                // closes the reader. ReadCatalogs can throw CacheExpiredException when the first
                // row is older than the expire time.
                ConnectionContext reader = current.Execute(this.readDatabase);
                catalogs = this.objectsTable.ReadCatalogs(reader);
            }

            // A non-empty result is returned without reading the status row at all.
            if ((catalogs != null) && (catalogs.Length > 0))
            {
                return catalogs;
            }
            else
            {
                string status;
                // Both branches look up Type "ROOT" and SubType "CATALOG" with a null catalog,
                // schema and name, so they reach the same row. The scope check only decides which
                // helper builds the lookup.
                if (MetadataScope.IsUnscoped(this.Provider, "Catalogs"))
                {
                    status = this.GetGlobalStatus("Catalogs", null, null);
                }
                else
                {
                    status = this.GetStatus(null, null, null, "ROOT", "CATALOG");
                }

                // SaveCatalogs writes "E" when it saves a null or empty list, so the empty array
                // reports that an empty list was cached. No status row, or any other value, gives
                // null, meaning nothing usable is cached.
                if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
                {
                    return new CatalogInfo[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Follows the same read-then-status pattern as GetCatalogs, for SCHEMA rows. A null
        /// catalog reads the schemas of every catalog.
        /// </summary>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            SchemaInfo[] schemas;
            using (var current = this.objectsTable.CreateSchemasQuery(catalog))
            {
                ConnectionContext reader = current.Execute(this.readDatabase);
                schemas = this.objectsTable.ReadSchemas(reader);
            }

            if ((schemas != null) && (schemas.Length > 0))
            {
                return schemas;
            }
            else
            {
                string status;
                if (MetadataScope.IsUnscoped(this.Provider, "Schemas"))
                {
                    status = this.GetGlobalStatus("Schemas", null, null);
                }
                else
                {
                    // The lookup matches a status row whose Catalog equals this value or is NULL,
                    // so a status saved with no catalog also answers for any catalog asked about
                    // here.
                    status = this.GetStatus(catalog, null, null, "CATALOG", "SCHEMA");
                }

                if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
                {
                    return new SchemaInfo[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike the other Get methods, this one reads the status rows before querying: one per
        /// requested table type, merged into one value that decides whether to query at all. For
        /// example, types {"TABLE","VIEW"} with statuses "F" and "E" merge to "F" and the query
        /// runs. If "VIEW" has no status row, the merge stops at null and a list request returns
        /// null.
        /// </summary>
        public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            // Catalog and schema are resolved before both the status lookups and the query, so
            // they match the resolved values SaveTables writes into its status rows.
            catalog = this.ResolveCatalog(catalog);
            schema = this.ResolveSchema(schema);

            // A null type list means every type in TableTypes, the same default SaveTables uses
            // when it writes status rows.
            if (tableTypes == null)
            {
                tableTypes = this.TableTypes.ToArray();
            }

            string status = null;
            // An empty tableTypes array skips the loop and leaves status null, which takes the
            // null branch below.
            for (int num = 0; num < tableTypes.Length; num++)
            {
                // Each lookup matches Type "SCHEMA" with this table type as SubType, for this
                // catalog and schema or for NULL ones.
                string typeStatus = this.GetStatus(catalog, schema, null, "SCHEMA", tableTypes[num]);
                if (typeStatus == null)
                {
                    // Without a status for every requested type, the stored rows could be an
                    // incomplete list, so the whole request is treated as unknown.
                    status = null;
                    break;
                }
                status = MergeStatus(status, typeStatus);
            }

            // With no usable status, a list request (table null) returns null. A lookup of one
            // named table still queries, because rows saved through SaveTableIfMissing carry no
            // status row of their own.
            if (status == null)
            {
                if (table == null)
                {
                    return null;
                }

                TableInfo[] tables;
                using (var current = this.objectsTable.CreateTablesQuery(catalog, schema, table, tableTypes))
                {
                    ConnectionContext reader = current.Execute(this.readDatabase);
                    tables = this.objectsTable.ReadTables(reader);
                }

                // An empty single-table result is reported as null rather than empty, because no
                // status says the table is absent.
                if ((tables != null) && (tables.Length > 0))
                {
                    return tables;
                }

                return null;
            }
            else if (ConnectionStringUtil.EqualsIgnoreCase("F", status))
            {
                using (var current = this.objectsTable.CreateTablesQuery(catalog, schema, table, tableTypes))
                {
                    ConnectionContext reader = current.Execute(this.readDatabase);
                    return this.objectsTable.ReadTables(reader);
                }
            }
            else if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
            {
                return new TableInfo[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same read-then-status pattern as GetCatalogs, for PROCEDURE rows. The query
        /// is filtered by the resolved catalog and schema, and by the procedure name when one is
        /// given.
        /// </summary>
        public override ProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            catalog = this.ResolveCatalog(catalog);
            schema = this.ResolveSchema(schema);

            ProcedureInfo[] procedures;
            using (var current = this.objectsTable.CreateProceduresQuery(catalog, schema, procedure))
            {
                ConnectionContext reader = current.Execute(this.readDatabase);
                procedures = this.objectsTable.ReadProcedures(reader);
            }

            if ((procedures != null) && (procedures.Length > 0))
            {
                return procedures;
            }
            else
            {
                string status;
                // Scoped lookups use Type "SCHEMA" and SubType "PROCEDURE" with the resolved
                // catalog and schema. The unscoped lookup uses null for both, which is where
                // SaveProcedures writes its status in that case.
                if (MetadataScope.IsUnscoped(this.Provider, "Procedures"))
                {
                    status = this.GetGlobalStatus("Procedures", null, null);
                }
                else
                {
                    status = this.GetStatus(catalog, schema, null, "SCHEMA", "PROCEDURE");
                }

                if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
                {
                    return new ProcedureInfo[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Reads the cached columns of one table, or of many when table, schema or catalog is null.
        /// The status fallback uses Type "TABLE" and SubType "COLUMNS".
        /// </summary>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            catalog = this.ResolveCatalog(catalog);
            schema = this.ResolveSchema(schema);

            ColumnInfo[] columns;
            using (var current = this.columnsTable.CreateColumnsQuery(catalog, schema, table))
            {
                ConnectionContext reader = current.Execute(this.readDatabase);
                columns = this.columnsTable.ReadColumns(reader);
            }

            if ((columns != null) && (columns.Length > 0))
            {
                return columns;
            }
            else
            {
                string status;
                if (MetadataScope.IsUnscoped(this.Provider, "Columns"))
                {
                    status = this.GetGlobalStatus("Columns", null, null);
                }
                else
                {
                    // The table name is part of the lookup, so each table has its own "E" status,
                    // written by WriteColumns when an empty column array is saved for it.
                    status = this.GetStatus(catalog, schema, table, "TABLE", "COLUMNS");
                }

                if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
                {
                    return new ColumnInfo[0];
                }

                return null;
            }
        }

        /// <summary>
        /// The unscoped check uses the "SPParameters" key, as the save path does.
        /// </summary>
        public override ProcedureParameterInfo[] GetProcedureColumns(string catalog, string schema, string procedure)
        {
            // SaveProcedureParameters writes its scoped status under the resolved catalog and
            // schema with the procedure name as passed, which is the same triple looked up below.
            catalog = this.ResolveCatalog(catalog);
            schema = this.ResolveSchema(schema);

            ProcedureParameterInfo[] parameters;
            using (var current = this.parametersTable.CreateParametersQuery(catalog, schema, procedure))
            {
                ConnectionContext reader = current.Execute(this.readDatabase);
                parameters = this.parametersTable.ReadParameters(reader);
            }

            if ((parameters != null) && (parameters.Length > 0))
            {
                return parameters;
            }
            else
            {
                string status;
                if (MetadataScope.IsUnscoped(this.Provider, "SPParameters"))
                {
                    status = this.GetGlobalStatus("SPParameters", null, null);
                }
                else
                {
                    // The scoped lookup includes the procedure name, so an "E" status covers one
                    // procedure's empty parameter list. With procedure null, only a status saved
                    // with a NULL name matches.
                    status = this.GetStatus(catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
                }

                if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
                {
                    return new ProcedureParameterInfo[0];
                }

                return null;
            }
        }

        /// <summary>
        /// An empty result is settled by the "TABLE"/"INDEX" status.
        /// </summary>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            // Resolution here mirrors WriteIndexes, which stores its status under the resolved
            // catalog and schema.
            catalog = this.ResolveCatalog(catalog);
            schema = this.ResolveSchema(schema);

            IndexInfo[] indexes;
            // This builder comes from ColumnsTable, which IndexesTable inherits. It filters on
            // CatalogName, SchemaName and TableName, columns the index table also defines.
            using (var current = this.indexesTable.CreateColumnsQuery(catalog, schema, table))
            {
                ConnectionContext reader = current.Execute(this.readDatabase);
                indexes = this.indexesTable.ReadIndexes(reader);
            }

            if ((indexes != null) && (indexes.Length > 0))
            {
                return indexes;
            }
            else
            {
                string status;
                // When unscoped, the lookup uses null for catalog, schema and table, so only a
                // status row saved with all three NULL matches.
                if (MetadataScope.IsUnscoped(this.Provider, "Indexes"))
                {
                    status = this.GetGlobalStatus("Indexes", null, null);
                }
                else
                {
                    status = this.GetStatus(catalog, schema, table, "TABLE", "INDEX");
                }

                if (ConnectionStringUtil.EqualsIgnoreCase("E", status))
                {
                    return new IndexInfo[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Replaces the whole cached catalog list in one transaction. Every CATALOG row is deleted,
        /// the new list is batch-inserted, and the single ROOT/CATALOG status row is replaced with
        /// "F" or "E".
        /// </summary>
        public override void SaveCatalogs(CatalogInfo[] catalogs)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                // The status and objects tables are locked exclusively for this transaction. The
                // cast and the lock sit in a try whose failure is ignored, so a connection without
                // table locking still saves, only without the lock.
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.objectsTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                // The catalog delete filters on nothing but ObjectType, so every previously cached
                // catalog is removed whatever list follows.
                using (StatementRunner current = this.objectsTable.CreateCatalogDeleteRunner())
                {
                    current.Execute(writeDB);
                }

                if ((catalogs != null) && (catalogs.Length > 0))
                {
                    QueryData insertCommand = this.objectsTable.CreateCatalogInsertCommand();
                    // Rows are inserted only through a batch-capable connection. On any other
                    // connection the list is not inserted, but the status row below is still
                    // written.
                    BatchConnection conn = writeDB as BatchConnection;
                    if (conn != null)
                    {
                        // These four parameters bind to @p0..@p3 of the catalog insert: Index,
                        // Name, ExtraInfo and CreateTime. ObjectType, Version and Edition are
                        // literal values in the template.
                        CommandParameter param_1 = new CommandParameter("p0", 11, null);
                        CommandParameter param_2 = new CommandParameter("p1", 16, null);
                        CommandParameter param_3 = new CommandParameter("p2", 16, null);
                        // The timestamp is taken once, so every row of this save has the same
                        // CreateTime. The readers check expiry on the first row only, and this
                        // makes that row stand for the whole list.
                        CommandParameter param_4 = new CommandParameter("p3", 6, DateTimeValue.Now());

                        ExecutionOptions ps = new ExecutionOptions(4);
                        ps.Add(param_1);
                        ps.Add(param_2);
                        ps.Add(param_3);
                        ps.Add(param_4);

                        ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                        for (int iCount = 0; iCount < catalogs.Length; iCount++)
                        {
                            // Index is one-based and follows the array order; three catalogs get
                            // 1, 2 and 3. The catalog select orders by Index, so GetCatalogs
                            // returns them in the order they were saved.
                            param_1.SetValue(1 + iCount);
                            param_2.SetValue(catalogs[iCount].GetName());
                            param_3.SetValue(pUtil.Serialize(catalogs[iCount]));

                            // The same parameter objects are given new values for each row and
                            // then queued with AddBatch; nothing runs until ExecuteBatch.
                            conn.AddBatch(insertCommand, ps);
                        }

                        // ClearBatch runs in finally so the connection's batch is emptied even
                        // when ExecuteBatch throws.
                        try
                        {
                            conn.ExecuteBatch();
                        }
                        finally
                        {
                            conn.ClearBatch();
                        }
                    }
                }

                {
                    // Deletes the old ROOT/CATALOG status row, with null catalog, schema and name,
                    // before the new one is inserted, so the scope keeps a single status row.
                    ChangeList<string> names = new ChangeList<string>();
                    names.Add("CATALOG");
                    // The delete filters on SubType "CATALOG", as the insert below writes.
                    using (var current = this.statusTable.CreateStatusQuery(null, null, null, "ROOT", names))
                    {
                        current.Execute(writeDB);
                    }
                }


                // A null list is treated like an empty one and marked "E", so after
                // SaveCatalogs(null) GetCatalogs returns an empty array rather than null.
                string tagValue = (catalogs != null && catalogs.Length > 0) ? "F" : "E";
                using (var current = this.statusTable.CreateStatusInsertRunner(null, null, null, "ROOT", "CATALOG", tagValue))
                {
                    current.Execute(writeDB);
                }


                // Unlock failures are ignored just like lock failures; the commit below still
                // runs.
                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                // Commit applies the delete, the inserts and the status change together.
                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Replaces the cached schemas of one catalog, or of every catalog when catalog is null,
        /// and then rewrites the CATALOG/SCHEMA status row in the same transaction.
        /// </summary>
        public override void SaveSchemas(string catalog, SchemaInfo[] schemas)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.objectsTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                // The delete uses the catalog exactly as passed. A null catalog removes the schema
                // rows of every catalog.
                using (var current = this.objectsTable.CreateSchemaDeleteRunner(catalog))
                {
                    current.Execute(writeDB);
                }


                if ((schemas != null) && (schemas.Length > 0))
                {
                    QueryData insertCommand = this.objectsTable.CreateSchemaInsertCommand();
                    BatchConnection conn = writeDB as BatchConnection;
                    if (conn != null)
                    {
                        // These five parameters bind to @p0..@p4 of the schema insert: Index,
                        // CatalogName, Name, ExtraInfo and CreateTime.
                        CommandParameter param_1 = new CommandParameter("p0", 11, null);
                        CommandParameter param_2 = new CommandParameter("p1", 16, null);
                        CommandParameter param_3 = new CommandParameter("p2", 16, null);
                        CommandParameter param_4 = new CommandParameter("p3", 16, null);
                        CommandParameter param_5 = new CommandParameter("p4", 6, DateTimeValue.Now());

                        ExecutionOptions ps = new ExecutionOptions(5);
                        ps.Add(param_1);
                        ps.Add(param_2);
                        ps.Add(param_3);
                        ps.Add(param_4);
                        ps.Add(param_5);

                        ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                        for (int iCount = 0; iCount < schemas.Length; iCount++)
                        {
                            param_1.SetValue(1 + iCount);
                            // Each row takes its catalog from the SchemaInfo itself, not from the
                            // catalog argument.
                            param_2.SetValue(schemas[iCount].GetCatalog());
                            param_3.SetValue(schemas[iCount].GetName());
                            param_4.SetValue(pUtil.Serialize(schemas[iCount]));

                            conn.AddBatch(insertCommand, ps);
                        }

                        try
                        {
                            conn.ExecuteBatch();
                        }
                        finally
                        {
                            conn.ClearBatch();
                        }
                    }
                }


                string statusCatalog;
                // The scope check here uses the key "Schemas", as GetSchemas does.
                if (MetadataScope.IsUnscoped(this.Provider, "Schemas"))
                {
                    // When unscoped, the status row is saved with a NULL catalog, which
                    // CreateStatusLookup also matches for any catalog asked about later.
                    statusCatalog = null;
                }
                else
                {
                    // When scoped, the status row belongs to the resolved catalog only.
                    statusCatalog = this.ResolveCatalog(catalog);
                }
                {
                    ChangeList<string> names = new ChangeList<string>();
                    names.Add("SCHEMA");
                    using (var current = this.statusTable.CreateStatusQuery(statusCatalog, null, null, "CATALOG", names))
                    {
                        current.Execute(writeDB);
                    }
                }


                // As in SaveCatalogs, null and empty lists both give "E".
                string tagValue = ((schemas != null) && (schemas.Length > 0)) ? "F" : "E";
                using (var current = this.statusTable.CreateStatusInsertRunner(statusCatalog, null, null, "CATALOG", "SCHEMA", tagValue))
                {
                    current.Execute(writeDB);
                }


                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Replaces the cached table rows that match the given catalog, schema, name and types.
        /// Only a list save (table null) also rewrites the SCHEMA status rows, one per table type.
        /// </summary>
        public override void SaveTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.objectsTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                // The delete mirrors CreateTablesQuery: each non-null argument narrows it, and a
                // null or empty tableTypes removes rows of every type in that scope.
                using (var current = this.objectsTable.CreateTableDeleteRunner(catalog, schema, table, tableTypes))
                {
                    current.Execute(writeDB);
                }


                // num counts the rows actually queued, which can be fewer than tables.Length
                // because of the catalog and schema checks below.
                int num = 0;
                if ((tables != null) && (tables.Length > 0))
                {
                    QueryData insertCommand = this.objectsTable.CreateTableInsertCommand();
                    BatchConnection conn = writeDB as BatchConnection;
                    if (conn != null)
                    {
                        // These ten parameters bind to @p0..@p9 of the table insert: Index,
                        // CatalogName, SchemaName, Name, Type, Properties, Remark, IsHidden,
                        // ExtraInfo and CreateTime.
                        CommandParameter param_1 = new CommandParameter("p0", 11, null);
                        CommandParameter param_2 = new CommandParameter("p1", 16, null);
                        CommandParameter param_3 = new CommandParameter("p2", 16, null);
                        CommandParameter param_4 = new CommandParameter("p3", 16, null);
                        CommandParameter param_5 = new CommandParameter("p4", 16, null);
                        CommandParameter param_6 = new CommandParameter("p5", 16, null);
                        CommandParameter param_7 = new CommandParameter("p6", 16, null);
                        CommandParameter param_8 = new CommandParameter("p7", 3, null);
                        CommandParameter param_9 = new CommandParameter("p8", 16, null);
                        CommandParameter param_10 = new CommandParameter("p9", 6, DateTimeValue.Now());

                        ExecutionOptions ps = new ExecutionOptions(10);
                        ps.Add(param_1);
                        ps.Add(param_2);
                        ps.Add(param_3);
                        ps.Add(param_4);
                        ps.Add(param_5);
                        ps.Add(param_6);
                        ps.Add(param_7);
                        ps.Add(param_8);
                        ps.Add(param_9);
                        ps.Add(param_10);

                        ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                        for (int iCount = 0; iCount < tables.Length; iCount++)
                        {
                            string tableCatalog = tables[iCount].GetCatalog();
                            // A table is kept when catalog filtering is disabled, when no catalog
                            // was requested, or when its catalog equals the requested one ignoring
                            // case. Otherwise it is skipped.
                            if (!(this.CatalogFilterDisabled || catalog == null || ConnectionStringUtil.EqualsIgnoreCase(tableCatalog, catalog)))
                            {
                                continue;
                            }

                            string tableSchema = tables[iCount].GetSchema();
                            // The same rule applies to the schema, written in negated form: a
                            // table is skipped only when schema filtering is on, a schema was
                            // requested, and the table's schema differs from it ignoring case.
                            if (!this.SchemaFilterDisabled && schema != null && !ConnectionStringUtil.EqualsIgnoreCase(tableSchema, schema))
                            {
                                continue;
                            }

                            // Index keeps the table's position in the input array, so skipped
                            // tables leave gaps. For [A in "X", B in "Y", C in "X"] saved with
                            // catalog "X", A gets Index 1, C gets 3, and num ends at 2.
                            param_1.SetValue(1 + iCount);
                            param_2.SetValue(tableCatalog);
                            param_3.SetValue(tableSchema);
                            param_4.SetValue(tables[iCount].GetName());
                            param_5.SetValue(tables[iCount].GetTableType());
                            param_6.SetValue(tables[iCount].GetProperties());
                            param_7.SetValue(tables[iCount].GetRemark());
                            param_8.SetValue(tables[iCount].IsHidden());
                            param_9.SetValue(pUtil.Serialize(tables[iCount]));

                            conn.AddBatch(insertCommand, ps);
                            num++;
                        }

                        try
                        {
                            // If every table was filtered out, nothing was queued and ExecuteBatch
                            // is skipped; ClearBatch still runs.
                            if (num > 0)
                            {
                                conn.ExecuteBatch();
                            }
                        }
                        finally
                        {
                            conn.ClearBatch();
                        }
                    }
                }


                // Status is written only for a list save. Saving one named table, as
                // SaveTableIfMissing does, leaves the status rows untouched.
                if (table == null)
                {
                    // The resolved names match the ones GetTables uses for its status lookups.
                    string statusCatalog = this.ResolveCatalog(catalog);
                    string statusSchema = this.ResolveSchema(schema);

                    // The parameter is replaced with the default list, so the status rows cover
                    // exactly the types GetTables uses by default.
                    if (tableTypes == null)
                    {
                        tableTypes = this.TableTypes.ToArray();
                    }


                    {
                        ChangeList<string> words = new ChangeList<string>();
                        for (int index = 0; index < tableTypes.Length; index++)
                        {
                            words.Add(tableTypes[index]);
                        }

                        // The status rows for all these types are deleted in one statement, with
                        // SubType IN (...) or, for a single type, equality.
                        using (var current = this.statusTable.CreateStatusQuery(statusCatalog, statusSchema, null, "SCHEMA", words))
                        {
                            current.Execute(writeDB);
                        }
                    }


                    // A null tables argument deletes the status rows without writing new ones, so
                    // the next GetTables list request finds no status and returns null.
                    if (tables != null)
                    {
                        // "F" needs at least one inserted row. If every table was filtered out,
                        // the list is recorded as empty; for example, five tables all in another
                        // catalog give num 0 and status "E".
                        string tagValue = (tables.Length > 0) && (num > 0) ? "F" : "E";

                        // Each type gets its own row with the same value, because GetTables looks
                        // status up per type and merges the results.
                        for (int index = 0; index < tableTypes.Length; index++)
                        {
                            using (var current = this.statusTable.CreateStatusInsertRunner(statusCatalog, statusSchema, null, "SCHEMA", tableTypes[index], tagValue))
                            {
                                current.Execute(writeDB);
                            }
                        }
                    }
                }


                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Replaces the cached procedure rows for the given catalog, schema and name. For a list
        /// save (procedure null) it also rewrites the SCHEMA/PROCEDURE status row.
        /// </summary>
        public override void SaveProcedures(string catalog, string schema, string procedure, ProcedureInfo[] procedures)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.objectsTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                // This ObjectsTable method builds a delete of PROCEDURE rows, narrowed by each
                // non-null argument.
                using (var current = this.objectsTable.CreateColumnDefinition(catalog, schema, procedure))
                {
                    current.Execute(writeDB);
                }
                

                if ((procedures != null) && (procedures.Length > 0))
                {
                    QueryData insertCommand = this.objectsTable.CreateProcedureInsertCommand();
                    BatchConnection conn = writeDB as BatchConnection;
                    if (conn != null)
                    {
                        // These eight parameters bind to @p0..@p7 of the procedure insert: Index,
                        // CatalogName, SchemaName, Name, Type, Description, ExtraInfo and
                        // CreateTime.
                        CommandParameter param_1 = new CommandParameter("p0", 11, null);
                        CommandParameter param_2 = new CommandParameter("p1", 16, null);
                        CommandParameter param_3 = new CommandParameter("p2", 16, null);
                        CommandParameter param_4 = new CommandParameter("p3", 16, null);
                        CommandParameter param_5 = new CommandParameter("p4", 16, null);
                        CommandParameter param_6 = new CommandParameter("p5", 16, null);
                        CommandParameter param_7 = new CommandParameter("p6", 16, null);
                        CommandParameter param_8 = new CommandParameter("p7", 6, DateTimeValue.Now());

                        ExecutionOptions ps = new ExecutionOptions(10);
                        ps.Add(param_1);
                        ps.Add(param_2);
                        ps.Add(param_3);
                        ps.Add(param_4);
                        ps.Add(param_5);
                        ps.Add(param_6);
                        ps.Add(param_7);
                        ps.Add(param_8);

                        ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                        for (int iCount = 0; iCount < procedures.Length; iCount++)
                        {
                            // Index is one-based in input order; the procedure select orders by
                            // it.
                            param_1.SetValue(1 + iCount);
                            param_2.SetValue(procedures[iCount].GetCatalog());
                            param_3.SetValue(procedures[iCount].GetSchema());
                            param_4.SetValue(procedures[iCount].GetName());
                            param_5.SetValue(procedures[iCount].GetProcedureType());
                            param_6.SetValue(procedures[iCount].GetDescription());
                            param_7.SetValue(pUtil.Serialize(procedures[iCount]));

                            conn.AddBatch(insertCommand, ps);
                        }

                        try
                        {
                            conn.ExecuteBatch();
                        }
                        finally
                        {
                            conn.ClearBatch();
                        }
                    }
                }


                // Saving one named procedure leaves the status rows untouched.
                if (procedure == null)
                {
                    // When unscoped, the status row is kept at NULL catalog and schema, the same
                    // place GetProcedures looks in that case.
                    bool unscoped = MetadataScope.IsUnscoped(this.Provider, "Procedures");

                    string statusCatalog;
                    string statusSchema;
                    if (unscoped)
                    {
                        statusCatalog = null;
                        statusSchema = null;
                    }
                    else
                    {
                        statusCatalog = this.ResolveCatalog(catalog);
                        statusSchema = this.ResolveSchema(schema);
                    }


                    {
                        ChangeList<string> names = new ChangeList<string>();
                        names.Add("PROCEDURE");
                        using (var current = this.statusTable.CreateStatusQuery(statusCatalog, statusSchema, null, "SCHEMA", names))
                        {
                            current.Execute(writeDB);
                        }
                    }


                    // Null and empty lists both give "E".
                    string tagValue = (procedures != null) && (procedures.Length > 0) ? "F" : "E";
                    using (var current = this.statusTable.CreateStatusInsertRunner(statusCatalog, statusSchema, null, "SCHEMA", "PROCEDURE", tagValue))
                    {
                        current.Execute(writeDB);
                    }
                }


                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Locks the status and columns tables and hands the delete, insert and status update to
        /// WriteColumns inside one transaction.
        /// </summary>
        public override void SaveColumns(string catalog, string schema, string table, ColumnInfo[] columns)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.columnsTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                // WriteColumns is the same helper SaveMetadataTree uses; here it receives a real
                // column array.
                this.WriteColumns(writeDB, catalog, schema, table, columns);


                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert ColumnInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Replaces the cached parameter rows of the procedures that match the given names, and
        /// updates the PROCEDURE/PROCEDUREPARAMETERS status row.
        /// </summary>
        public override void SaveProcedureParameters(string catalog, string schema, string procedure, ProcedureParameterInfo[] parameters)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.parametersTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                // Each non-null argument narrows the delete; with all three null, every cached
                // parameter row is removed.
                using (StatementRunner current = this.parametersTable.CreateParameterDeleteRunner(catalog, schema, procedure))
                {
                    current.Execute(writeDB);
                }
                

                if ((parameters != null) && (parameters.Length > 0))
                {
                    QueryData insertCommand = this.parametersTable.CreateParameterInsertCommand();
                    BatchConnection conn = writeDB as BatchConnection;
                    if (conn != null)
                    {
                        // These eighteen parameters bind to @p0..@p17 in the insert's column
                        // order, Index through CreateTime. Version and Edition are literal values
                        // in the template.
                        CommandParameter param_1 = new CommandParameter("p0", 11, null);
                        CommandParameter param_2 = new CommandParameter("p1", 11, null);
                        CommandParameter param_3 = new CommandParameter("p2", 16, null);
                        CommandParameter param_4 = new CommandParameter("p3", 16, null);
                        CommandParameter param_5 = new CommandParameter("p4", 16, null);
                        CommandParameter param_6 = new CommandParameter("p5", 16, null);
                        CommandParameter param_7 = new CommandParameter("p6", 16, null);
                        CommandParameter param_8 = new CommandParameter("p7", 11, null);
                        CommandParameter param_9 = new CommandParameter("p8", 11, null);
                        CommandParameter param_10 = new CommandParameter("p9", 11, null);
                        CommandParameter param_11 = new CommandParameter("p10", 11, null);
                        CommandParameter param_12 = new CommandParameter("p11", 11, null);
                        CommandParameter param_13 = new CommandParameter("p12", 3, null);
                        CommandParameter param_14 = new CommandParameter("p13", 3, null);
                        CommandParameter param_15 = new CommandParameter("p14", 16, null);
                        CommandParameter param_16 = new CommandParameter("p15", 16, null);
                        CommandParameter param_17 = new CommandParameter("p16", 16, null);
                        CommandParameter param_18 = new CommandParameter("p17", 6, DateTimeValue.Now());

                        ExecutionOptions ps = new ExecutionOptions(18);
                        ps.Add(param_1);
                        ps.Add(param_2);
                        ps.Add(param_3);
                        ps.Add(param_4);
                        ps.Add(param_5);
                        ps.Add(param_6);
                        ps.Add(param_7);
                        ps.Add(param_8);
                        ps.Add(param_9);
                        ps.Add(param_10);
                        ps.Add(param_11);
                        ps.Add(param_12);
                        ps.Add(param_13);
                        ps.Add(param_14);
                        ps.Add(param_15);
                        ps.Add(param_16);
                        ps.Add(param_17);
                        ps.Add(param_18);

                        ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                        for (int iCount = 0; iCount < parameters.Length; iCount++)
                        {
                            ProcedureParameterInfo parameter = parameters[iCount];
                            // Index is one-based in input order. The parameter select orders by
                            // it, so GetProcedureColumns returns the parameters in the order they
                            // were saved.
                            param_1.SetValue(1 + iCount);
                            param_2.SetValue(parameter.GetOrdinal());
                            param_3.SetValue(parameter.GetId());
                            param_4.SetValue(parameter.GetCatalog());
                            param_5.SetValue(parameter.GetSchema());
                            param_6.SetValue(parameter.GetProcedureName());
                            param_7.SetValue(parameter.GetParameterName());
                            param_8.SetValue(parameter.GetParameterType());
                            param_9.SetValue(parameter.GetDataType());
                            param_10.SetValue(parameter.GetColumnSize());
                            param_11.SetValue(parameter.GetPrecision());
                            param_12.SetValue(parameter.GetScale());
                            param_13.SetValue(parameter.IsNullable());
                            param_14.SetValue(parameter.IsRequired());
                            param_15.SetValue(parameter.GetDataTypeName());
                            param_16.SetValue(parameter.GetDescription());
                            param_17.SetValue(pUtil.Serialize(parameter));

                            conn.AddBatch(insertCommand, ps);
                        }

                        try
                        {
                            conn.ExecuteBatch();
                        }
                        finally
                        {
                            conn.ClearBatch();
                        }
                    }
                }


                string statusCatalog = this.ResolveCatalog(catalog);
                string statusSchema = this.ResolveSchema(schema);
                StatementRunner statusRunner;
                // When unscoped, the status delete and insert use NULL catalog, schema and name,
                // matching the unscoped lookup in GetProcedureColumns. When scoped, they use the
                // resolved catalog and schema with the procedure name as passed.
                if (MetadataScope.IsUnscoped(this.Provider, "SPParameters"))
                {
                    statusRunner = this.statusTable.CreateStatusFilteredQuery(null, null, null, "PROCEDURE", new string[]
                    {
                        "PROCEDUREPARAMETERS"
                    });
                }
                else
                {
                    statusRunner = this.statusTable.CreateStatusFilteredQuery(statusCatalog, statusSchema, procedure, "PROCEDURE", new string[]
                    {
                        "PROCEDUREPARAMETERS"
                    });
                }

                // The old status row is deleted whatever the new list is, so a non-empty save
                // leaves no status row; reads then find the rows themselves.
                using (statusRunner)
                {
                    statusRunner.Execute(writeDB);
                }


                // Only a non-null empty array writes "E". A null array clears the rows and the
                // status and writes nothing, so a later read returns null.
                if (parameters != null && parameters.Length == 0)
                {
                    if (MetadataScope.IsUnscoped(this.Provider, "SPParameters"))
                    {
                        statusRunner = this.statusTable.CreateStatusInsertRunner(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                    }
                    else
                    {
                        statusRunner = this.statusTable.CreateStatusInsertRunner(statusCatalog, statusSchema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                    }

                    using (statusRunner)
                    {
                        statusRunner.Execute(writeDB);
                    }
                }


                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert SpParameterInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Locks the status and indexes tables and hands the work to WriteIndexes inside one
        /// transaction.
        /// </summary>
        public override void SaveIndexes(string catalog, string schema, string table, IndexInfo[] indexes)
        {
            DatabaseContext writeDB = this.GetWriteDatabase();
            try
            {
                writeDB.BeginTransaction();
            }
            catch (Exception e)
            {
                throw new NotImplementedFeatureException("DbMetadataStorage", "Error while beginning transaction: " + ConnectionStringUtil.GetMessage(e), e);
            }

            try
            {
                ChangeList<QualifiedName> serverTables = new ChangeList<QualifiedName>();
                serverTables.Add(this.statusTable.GetMetadataSource());
                serverTables.Add(this.indexesTable.GetMetadataSource());

                try
                {
                    ((DatabaseSession)writeDB).LockTables(serverTables, DatabaseSession.ExclusiveLock);
                }
                catch (Exception)
                {
                }

                this.WriteIndexes(writeDB, catalog, schema, table, indexes);


                try
                {
                    ((DatabaseSession)writeDB).UnlockTables();
                }
                catch (Exception)
                {
                }

                writeDB.Commit();
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + ConnectionStringUtil.GetMessage(ex));
                }

                try
                {
                    writeDB.Rollback();
                }
                catch (Exception)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", "Error while rollback transaction. " + ConnectionStringUtil.GetMessage(ex));
                    }
                }
                throw;
            }
        }

        public override long GetCapabilities()
        {
            // The two capability flags are combined with bitwise OR.
            return StorageCapabilities.SharedCache | StorageCapabilities.ObjectLocks;
        }

        /// <summary>
        /// Sets the expire time on every cache table and checks each one for existence through the
        /// given connection. Tables that are not found are then created on the write connection in
        /// one transaction.
        /// </summary>
        private void EnsureCacheTables(DatabaseConnection connection, CacheTableBase[] tables)
        {
            long expire = 0L;
            // DbCacheExpireTime is given in minutes; for example, 30 gives 30 * 60 * 1000 =
            // 1,800,000 ms. Zero or a negative value leaves expire at 0, which turns the expiry
            // check off.
            long minutes = this.Provider.GetIntProperty("DbCacheExpireTime", 0);
            if (minutes > 0L)
            {
                expire = minutes * 60L * 1000L;
            }

            ChangeList<CacheTableBase> serverTables = new ChangeList<CacheTableBase>();
            for (int index = 0; index < tables.Length; index++)
            {
                bool exists = false;
                CacheTableBase metadataTable = tables[index];
                try
                {
                    // The expire time is set before the existence check, so it applies to tables
                    // that already exist as well.
                    metadataTable.SetExpireTime(expire);
                    ColumnInfo[] infos = connection.GetColumns(metadataTable.GetMetadataSource().GetCatalog(), metadataTable.GetMetadataSource().GetSchema(), metadataTable.GetMetadataSource().GetName());
                    // A table counts as existing when the connection reports at least one column
                    // for its qualified name.
                    exists = infos != null && infos.Length > 0;
                }
                catch (Exception ex)
                {
                    // A failed lookup is logged as a warning and the table is treated as absent,
                    // so creation is attempted and any real problem shows up there.
                    if (this.Logger != null)
                    {
                        this.Logger.Log(2, "DbMetadataStorage", "Warning. It's unable to find the table " + metadataTable.GetMetadataSource().GetFullName() + ". \r\n" + ConnectionStringUtil.GetMessage(ex));
                    }
                }

                if (!exists)
                {
                    if (serverTables == null)
                    {
                        serverTables = new ChangeList<CacheTableBase>();
                    }
                    serverTables.Add(metadataTable);
                }
            }

            if (serverTables != null)
            {
                // Because the write connection is opened here, a connection failure or a database
                // without transaction support surfaces from OpenAndCreateTables.
                DatabaseContext writeDB = this.GetWriteDatabase();
                try
                {
                    writeDB.BeginTransaction();
                }
                catch (Exception ex)
                {
                    throw new MetadataCacheException("DbMetadataStorage", "Unable to create cache tables. " + ConnectionStringUtil.GetMessage(ex), ex);
                }

                try
                {
                    // CreateInsertRunner executes the table's create-table statement, built from
                    // its column definitions.
                    for (int index = 0; index < serverTables.GetCount(); index++)
                    {
                        CacheTableBase metadataTable = serverTables.Get(index);
                        using (var current = metadataTable.CreateInsertRunner())
                        {
                            current.Execute(writeDB);
                        }
                    }
                    // All the tables are created in one commit. If one creation fails, rollback is
                    // attempted and the error is rethrown wrapped in MetadataCacheException.
                    writeDB.Commit();
                }
                catch (Exception ex)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", ConnectionStringUtil.GetMessage(ex));
                    }

                    try
                    {
                        writeDB.Rollback();
                    }
                    catch (Exception)
                    {
                        if (this.Logger != null)
                        {
                            this.Logger.Log(1, "DbMetadataStorage", ConnectionStringUtil.GetMessage(ex));
                        }
                    }

                    throw new MetadataCacheException("DbMetadataStorage", "Unable to create cache tables. " + ConnectionStringUtil.GetMessage(ex), ex);
                }
            }
        }

        /// <summary>
        /// Opens the write connection once and reuses it for every later save. The connection must
        /// support transactions and have auto-commit off, because each save relies on
        /// BeginTransaction, Commit and Rollback to apply its delete, insert and status steps as
        /// one unit.
        /// </summary>
        private DatabaseContext GetWriteDatabase()
        {
            if (this.writeDatabase == null)
            {
                try
                {
                    // OpenDatabase(true) is the same call the read connection uses, but this opens
                    // a second, separate connection.
                    this.writeDatabase = this.Provider.OpenDatabase(true);
                    this.writeDatabase.Open();
                }
                catch (Exception e)
                {
                    throw new NotImplementedFeatureException("DbMetadataStorage", "Error while connect to the write realDb: " + ConnectionStringUtil.GetMessage(e), e);
                }

                // A database without transaction support is logged and refused with an exception.
                if (!this.writeDatabase.GetFeatures().SupportsTransactions)
                {
                    string text = "The realDB doesn't support transaction! The metadata cache failed!";
                    if (this.Logger != null)
                    {
                        this.Logger.Log(1, "DbMetadataStorage", text);
                    }

                    throw new NotImplementedFeatureException("DbMetadataStorage", text);
                }

                try
                {
                    // With auto-commit on, each statement would commit on its own, and the
                    // rollback in the save methods could not undo a partial save.
                    this.writeDatabase.SetAutoCommit(false);
                }
                catch (Exception e)
                {
                    throw new NotImplementedFeatureException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + ConnectionStringUtil.GetMessage(e), e);
                }
            }

            return this.writeDatabase;
        }

        /// <summary>
        /// Returns the Status of the first matching row, or null when no row matches.
        /// CreateStatusLookup also accepts NULL catalog, schema and name, so a row saved at a
        /// wider, unscoped level answers a scoped request too. The lookup has no ORDER BY, so with
        /// several matches the first row the database returns wins.
        /// </summary>
        private string GetStatus(string catalog, string schema, string name, string type, string subType)
        {
            using (var current = this.statusTable.CreateStatusLookup(catalog, schema, name, type, subType))
            {
                ConnectionContext reader = current.Execute(this.readDatabase);
                if (reader.Read())
                {
                    // The value is read inside the using block, before the runner closes the
                    // reader.
                    return (string)reader.GetValue(0, 16);
                }

                return null;
            }
        }

        /// <summary>
        /// Maps an object kind to the fixed Type and SubType pair the save methods write, and looks
        /// it up with catalog, schema and name all NULL. Only "Tables" takes its SubType from the
        /// argument, and any other kind throws.
        /// </summary>
        private string GetGlobalStatus(string objectKind, string subType, string unused)
        {
            StatementRunner statusRunner;
            if (objectKind.Equals("Catalogs"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "ROOT", "CATALOG");
            } 
            else if (objectKind.Equals("Schemas"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "CATALOG", "SCHEMA");
            }
            else if (objectKind.Equals("Tables"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "SCHEMA", subType);
            }
            else if (objectKind.Equals("Columns"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "TABLE", "COLUMNS");
            }
            else if (objectKind.Equals("Procedures"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "SCHEMA", "PROCEDURE");
            }
            else if (objectKind.Equals("SPParameters"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
            }
            else if (objectKind.Equals("Indexes"))
            {
                statusRunner = this.statusTable.CreateStatusLookup(null, null, null, "TABLE", "INDEX");
            }
            else
            {
                throw new Exception("Unsupported.");
            }

            using (statusRunner)
            {
                ConnectionContext reader = statusRunner.Execute(this.readDatabase);
                if (reader.Read())
                {
                    return (string)reader.GetValue(0, 16);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the lock object for the normalized object key. On the first call the storage
        /// fetches, or creates, the LockedObjectCache registered under its CacheKey in the static
        /// map, so storages with equal keys hand out the same lock objects.
        /// </summary>
        public override object LookupObjectLock(string objectType, string catalog, string schema, string name)
        {
            if (this.lockCache == null)
            {
                string key = this.CacheKey;
                // The unlocked check skips the monitor once the entry exists. The check is
                // repeated after entering the monitor so that two threads racing here create only
                // one cache.
                if (!lockCaches.ContainsKey(key))
                {
                    bool lockTaken = false;
                    try
                    {
                        // The ref lockTaken form of Monitor.Enter lets the finally block call Exit
                        // only when the monitor was actually acquired.
                        System.Threading.Monitor.Enter(DbMetadataStorage.lockCaches, ref lockTaken);

                        if (!lockCaches.ContainsKey(key))
                        {
                            // The new cache takes its default catalog and schema from the provider
                            // of whichever storage creates it first; later storages with the same
                            // key reuse those defaults.
                            lockCaches.Put(key, new LockedObjectCache(this.Provider));
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(DbMetadataStorage.lockCaches);                        
                        }
                    }
                }

                // The reference is kept in lockCache so later calls skip the map entirely.
                this.lockCache = lockCaches.Get(key);
            }

            return this.lockCache.GetObjectLock(objectType, catalog, schema, name);
        }

        /// <summary>
        /// Uses the same lazy setup of lockCache as LookupObjectLock; GetSharedLock then returns
        /// the same object for every call on that cache.
        /// </summary>
        public override object LookupSharedLock(string objectType, string catalog, string schema, string name)
        {
            if (this.lockCache == null)
            {
                string key = this.CacheKey;
                if (!lockCaches.ContainsKey(key))
                {
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(DbMetadataStorage.lockCaches, ref lockTaken);

                        if (!lockCaches.ContainsKey(key))
                        {
                            lockCaches.Put(key, new LockedObjectCache(this.Provider));
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(DbMetadataStorage.lockCaches);
                        }
                    }
                }


                this.lockCache = lockCaches.Get(key);
            }

            return this.lockCache.GetSharedLock(objectType, catalog, schema, name);
        }

        /// <summary>
        /// Saves one table only when GetTables finds no cached row for its catalog, schema, name
        /// and type. Because a name is given, SaveTables replaces only that table's rows and writes
        /// no status.
        /// </summary>
        public override void SaveTableIfMissing(TableInfo tableInfo)
        {
            TableInfo[] existing = this.GetTables(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName(), new string[]
			{
				tableInfo.GetTableType()
			});
            // GetTables returns null when no status is set and the name is not found. It returns
            // an empty array when the type's status is "E", or when it is "F" but the name is not
            // listed. Each of these cases leads to the save below.
            if ((existing != null) && (existing.Length > 0))
            {
                return;
            }
            this.SaveTables(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName(), new string[]
			{
				tableInfo.GetTableType()
			}, new TableInfo[]
			{
				tableInfo
			});
        }

        public override void SaveColumnsIfMissing(QualifiedName tableName, ColumnInfo[] columns)
        {
            // An expired cache makes GetColumns throw CacheExpiredException, which leaves this
            // method without saving.
            ColumnInfo[] existing = this.GetColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
            if ((existing != null) && (existing.Length > 0))
            {
                return;
            }
            this.SaveColumns(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName(), columns);
        }

        /// <summary>
        /// Folds one table type's status into the running result across several types. A null
        /// status gives null; GetTables stops at the first such type, so that null is never
        /// overwritten. "F" for any type wins over "E". "E" only takes hold while
        /// nothing else has been seen yet. For example, the inputs "E", "F" give "F", and "F",
        /// null, "E" give null in GetTables.
        /// </summary>
        private static string MergeStatus(string current, string status)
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
            // A status other than "E" or "F" is ignored and the running result is kept.
            return current;
        }

        /// <summary>
        /// Deletes the table's cached column rows, batch-inserts the given columns, and then
        /// replaces the TABLE/COLUMNS status row. It runs inside the caller's transaction and
        /// neither commits nor rolls back.
        /// </summary>
        private void WriteColumns(DatabaseContext database, string catalog, string schema, string table, ColumnInfo[] columns)
        {
            // Each non-null argument narrows the delete. The runner is disposed afterwards, which
            // closes its statement.
            StatementRunner deleteRunner = this.columnsTable.CreateColumnDeleteRunner(catalog, schema, table);
            using (deleteRunner)
            {
                deleteRunner.Execute(database);
            }

            if ((columns != null) && (columns.Length > 0))
            {
                QueryData insertCommand = this.columnsTable.CreateColumnInsertCommand();
                BatchConnection conn = database as BatchConnection;
                if (conn != null)
                {
                    // These twenty-one parameters bind to @p0..@p20 in insert order, Ordinal
                    // through CreateTime. Unlike the other inserts this one has no Index column,
                    // so the first parameter carries the column's own ordinal.
                    CommandParameter param_1 = new CommandParameter("p0", 11, null);
                    CommandParameter param_2 = new CommandParameter("p1", 16, null);
                    CommandParameter param_3 = new CommandParameter("p2", 16, null);
                    CommandParameter param_4 = new CommandParameter("p3", 16, null);
                    CommandParameter param_5 = new CommandParameter("p4", 16, null);
                    CommandParameter param_6 = new CommandParameter("p5", 11, null);
                    CommandParameter param_7 = new CommandParameter("p6", 11, null);
                    CommandParameter param_8 = new CommandParameter("p7", 11, null);
                    CommandParameter param_9 = new CommandParameter("p8", 11, null);
                    CommandParameter param_10 = new CommandParameter("p9", 11, null);
                    CommandParameter param_11 = new CommandParameter("p10", 3, null);
                    CommandParameter param_12 = new CommandParameter("p11", 3, null);
                    CommandParameter param_13 = new CommandParameter("p12", 3, null);
                    CommandParameter param_14 = new CommandParameter("p13", 3, null);
                    CommandParameter param_15 = new CommandParameter("p14", 3, null);
                    CommandParameter param_16 = new CommandParameter("p15", 3, null);
                    CommandParameter param_17 = new CommandParameter("p16", 3, null);
                    CommandParameter param_18 = new CommandParameter("p17", 16, null);
                    CommandParameter param_19 = new CommandParameter("p18", 16, null);
                    CommandParameter param_20 = new CommandParameter("p19", 16, null);
                    CommandParameter param_21 = new CommandParameter("p20", 6, DateTimeValue.Now());

                    ExecutionOptions ps = new ExecutionOptions(21);
                    ps.Add(param_1);
                    ps.Add(param_2);
                    ps.Add(param_3);
                    ps.Add(param_4);
                    ps.Add(param_5);
                    ps.Add(param_6);
                    ps.Add(param_7);
                    ps.Add(param_8);
                    ps.Add(param_9);
                    ps.Add(param_10);
                    ps.Add(param_11);
                    ps.Add(param_12);
                    ps.Add(param_13);
                    ps.Add(param_14);
                    ps.Add(param_15);
                    ps.Add(param_16);
                    ps.Add(param_17);
                    ps.Add(param_18);
                    ps.Add(param_19);
                    ps.Add(param_20);
                    ps.Add(param_21);

                    ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                    // All parameters, booleans included, are set from the ColumnInfo in the same
                    // positions ReadColumns later reads them from.
                    for (int iCount = 0; iCount < columns.Length; iCount++)
                    {
                        ColumnInfo column = columns[iCount];
                        param_1.SetValue(column.GetOrdinal());
                        param_2.SetValue(column.GetCatalog());
                        param_3.SetValue(column.GetSchema());
                        param_4.SetValue(column.GetTableName());
                        param_5.SetValue(column.GetColumnName());
                        param_6.SetValue(column.GetColumnSize());
                        param_7.SetValue(column.GetPrecision());
                        param_8.SetValue(column.GetScale());
                        param_9.SetValue(column.GetDataType());
                        param_10.SetValue(column.GetBinaryDataType());
                        param_11.SetValue(column.IsDbGenerated());
                        param_12.SetValue(column.IsOwnedByDb());
                        param_13.SetValue(column.IsHidden());
                        param_14.SetValue(column.IsNullable());
                        param_15.SetValue(column.IsReadOnly());
                        param_16.SetValue(column.IsKey());
                        param_17.SetValue(column.IsAutoIncrement());
                        param_18.SetValue(column.GetDescription());
                        param_19.SetValue(column.GetReference());
                        param_20.SetValue(pUtil.Serialize(column));

                        conn.AddBatch(insertCommand, ps);
                    }


                    try
                    {
                        conn.ExecuteBatch();
                    }
                    finally
                    {
                        conn.ClearBatch();
                    }
                }
            }

            string statusCatalog = this.ResolveCatalog(catalog);
            string statusSchema = this.ResolveSchema(schema);
            StatementRunner statusRunner;
            // When unscoped, the status row is kept at NULL catalog, schema and table. When
            // scoped, it uses the resolved catalog and schema plus the table name as passed, which
            // is what GetColumns looks up.
            if (MetadataScope.IsUnscoped(this.Provider, "Columns"))
            {
                statusRunner = this.statusTable.CreateStatusFilteredQuery(null, null, null, "TABLE", new string[]
				{
					"COLUMNS"
				});
            }
            else
            {
                statusRunner = this.statusTable.CreateStatusFilteredQuery(statusCatalog, statusSchema, table, "TABLE", new string[]
				{
					"COLUMNS"
				});
            }


            // The old status row is always removed; a non-empty save writes none back, since
            // GetColumns finds the rows themselves.
            using (statusRunner)
            {
                statusRunner.Execute(database);
            }


            // Only a non-null empty array is recorded as "E"; a null array leaves no status row.
            if (columns != null && columns.Length == 0)
            {
                if (MetadataScope.IsUnscoped(this.Provider, "Columns"))
                {
                    statusRunner = this.statusTable.CreateStatusInsertRunner(null, null, null, "TABLE", "COLUMNS", "E");
                }
                else
                {
                    statusRunner = this.statusTable.CreateStatusInsertRunner(statusCatalog, statusSchema, table, "TABLE", "COLUMNS", "E");
                }

                using (statusRunner)
                {
                    statusRunner.Execute(database);
                }
            }
        }

        /// <summary>
        /// Applies the same delete, insert and status steps as WriteColumns, for index rows, inside
        /// the caller's transaction.
        /// </summary>
        private void WriteIndexes(DatabaseContext database, string catalog, string schema, string table, IndexInfo[] indexes)
        {
            // CreateColumnDeleteRunner is inherited from ColumnsTable; here it deletes from the
            // indexes table, because IndexesTable sets its own templates.
            using (StatementRunner current = this.indexesTable.CreateColumnDeleteRunner(catalog, schema, table))
            {
                current.Execute(database);
            }


            if ((indexes != null) && (indexes.Length > 0))
            {
                QueryData insertCommand = this.indexesTable.CreateColumnInsertCommand();
                BatchConnection conn = database as BatchConnection;
                if (conn != null)
                {
                    // These thirteen parameters bind to @p0..@p12, Index through CreateTime. They
                    // are set by position through ps.Get, so their order here must match the
                    // insert's column order.
                    ExecutionOptions ps = new ExecutionOptions(13);
                    ps.Add(new CommandParameter("p0", 11, null));
                    ps.Add(new CommandParameter("p1", 11, null));
                    ps.Add(new CommandParameter("p2", 16, null));
                    ps.Add(new CommandParameter("p3", 16, null));
                    ps.Add(new CommandParameter("p4", 16, null));
                    ps.Add(new CommandParameter("p5", 16, null));
                    ps.Add(new CommandParameter("p6", 16, null));
                    ps.Add(new CommandParameter("p7", 16, null));
                    ps.Add(new CommandParameter("p8", 3, null));
                    ps.Add(new CommandParameter("p9", 3, null));
                    ps.Add(new CommandParameter("p10", 11, null));
                    ps.Add(new CommandParameter("p11", 16, null));
                    ps.Add(new CommandParameter("p12", 6, DateTimeValue.Now()));

                    ExtraInfoSerializer pUtil = new ExtraInfoSerializer();
                    for (int iCount = 0; iCount < indexes.Length; iCount++)
                    {
                        IndexInfo index = indexes[iCount];
                        // Index is zero-based here; three entries get 0, 1 and 2. The index select
                        // orders by Index, so the saved order comes back.
                        ps.Get(0).SetValue(iCount);
                        ps.Get(1).SetValue(index.GetOrdinal());
                        ps.Get(2).SetValue(index.GetCatalog());
                        ps.Get(3).SetValue(index.GetSchema());
                        ps.Get(4).SetValue(index.GetTableName());
                        ps.Get(5).SetValue(index.GetColumnName());
                        ps.Get(6).SetValue(index.GetIndexName());
                        ps.Get(7).SetValue(index.GetSortOrder());
                        ps.Get(8).SetValue(index.IsUnique());
                        ps.Get(9).SetValue(index.IsPrimary());
                        ps.Get(10).SetValue(index.GetIndexType());
                        ps.Get(11).SetValue(pUtil.Serialize(index));

                        conn.AddBatch(insertCommand, ps);
                    }


                    try
                    {
                        conn.ExecuteBatch();
                    }
                    finally
                    {
                        conn.ClearBatch();
                    }
                }
            }

            // The status row uses the resolved catalog and schema and the table name as passed.
            string statusCatalog = this.ResolveCatalog(catalog);
            string statusSchema = this.ResolveSchema(schema);
            // This status delete and the insert below use SubType "INDEX", as GetIndexes looks up.
            using (StatementRunner statusRunner = this.statusTable.CreateStatusFilteredQuery(statusCatalog, statusSchema, table, "TABLE", new string[]
			{
				"INDEX"
			}))
            {
                statusRunner.Execute(database);
            }


            // Only a non-null empty array writes "E".
            if (indexes != null && indexes.Length == 0)
            {
                using (StatementRunner statusRunner = this.statusTable.CreateStatusInsertRunner(statusCatalog, statusSchema, table, "TABLE", "INDEX", "E"))
                {
                    statusRunner.Execute(database);
                }
            }
        }


        /// <summary>
        /// Base class of the five table wrappers. It holds the qualified table name, the column
        /// definitions, a create-table template, a template that deletes every row, and the expire
        /// time its readers check. Subclass constructors call InitializeTable first, then add their
        /// column definitions and build their own statement templates with the Build helpers.
        /// </summary>
        internal abstract class CacheTableBase
        {
            /// <summary>
            /// Version and edition are read from ConnectionSettings at construction and written as
            /// literal values into the Version and Edition columns of every inserted row.
            /// </summary>
            protected readonly string version;

            protected readonly string edition;

            /// <summary>
            /// Qualified name of the cache table. InitializeTable sets it, and every statement the
            /// wrapper builds targets it.
            /// </summary>
            protected QualifiedName metadataSource;

            /// <summary>
            /// Filled in by the subclass constructor; it forms the column list of the create-table
            /// statement.
            /// </summary>
            protected ColumnCollection<ColumnDefinition> columnDefinitions;

            /// <summary>
            /// The statement with no WHERE clause built by BuildDeleteStatement; CreateQueryRunner
            /// runs it to empty the table.
            /// </summary>
            protected TruncateTableStatement queryTemplate;

            /// <summary>
            /// The create-table statement that CreateInsertRunner runs.
            /// </summary>
            protected CreateTableStatement insertTemplate;

            /// <summary>
            /// Number of milliseconds after CreateTime at which cached rows count as expired; 0
            /// turns the check off.
            /// </summary>
            protected long expireMilliseconds;

            protected CacheTableBase()
            {
                this.version = ConnectionSettings.GetSettingValue("Version");
                this.edition = ConnectionSettings.GetSettingValue("Edition");
            }

            public void SetExpireTime(long milliseconds)
            {
                this.expireMilliseconds = milliseconds;
            }

            public QualifiedName GetMetadataSource()
            {
                return this.metadataSource;
            }

            /// <summary>
            /// EnsureCacheTables uses this to create a table that was not found.
            /// </summary>
            public StatementRunner CreateInsertRunner()
            {
                return new StatementRunner(new QueryData(this.insertTemplate), new ExecutionOptions());
            }

            /// <summary>
            /// SaveMetadataTree uses this to clear the whole table.
            /// </summary>
            public StatementRunner CreateQueryRunner()
            {
                return new StatementRunner(new QueryData(this.queryTemplate), new ExecutionOptions());
            }

            /// <summary>
            /// Builds a select of the given columns, with optional equality filters joined by AND
            /// and an optional ascending ORDER BY. A string filter value becomes a string literal,
            /// an IParameterValue is used as is, and any other value adds no condition for that
            /// column. filterValues must be at least as long as filterColumns. For example, columns
            /// {"CreateTime","Name"} with filter ObjectType = "CATALOG" and order by Index select
            /// those two columns where ObjectType = 'CATALOG', ordered by Index.
            /// </summary>
            protected IndexDefinition BuildSelectStatement(string[] columns, string[] filterColumns, object[] filterValues, string[] orderColumns)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.metadataSource);
                ColumnCollection<BulkParameter> selectColumns = new ColumnCollection<BulkParameter>(columns.Length);
                for (int num = 0; num < columns.Length; num++)
                {
                    selectColumns.Add(new IndexColumn(columns[num]));
                }
                select.SetColumns(selectColumns);
                if ((filterColumns != null) && (filterColumns.Length > 0))
                {
                    ChangeList<ICondition> list = new ChangeList<ICondition>();
                    for (int num = 0; num < filterColumns.Length; num++)
                    {
                        object value = filterValues[num];
                        if (value is string)
                        {
                            list.Add(new ComparisonCondition(new IndexColumn(filterColumns[num]), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, (string)value)));
                        }
                        else if (value is IParameterValue)
                        {
                            list.Add(new ComparisonCondition(new IndexColumn(filterColumns[num]), ComparisonOperator.Equal, (IParameterValue)value));
                        }
                    }
                    select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                }
                if ((orderColumns != null) && (orderColumns.Length > 0))
                {
                    ColumnCollection<OrderByItem> orderBy = new ColumnCollection<OrderByItem>();
                    for (int num = 0; num < orderColumns.Length; num++)
                    {
                        orderBy.Add(new OrderByItem(new IndexColumn(orderColumns[num]), SortDirection.Ascending, false, false));
                    }
                    select.SetOrderBy(orderBy);
                }
                return select;
            }

            /// <summary>
            /// Builds a delete on this table using the same filter rules as BuildSelectStatement.
            /// With no filter columns the WHERE clause is left unset, so the delete matches every
            /// row.
            /// </summary>
            protected TruncateTableStatement BuildWhereTemplate(string[] filterColumns, object[] filterValues)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.metadataSource);
                if ((filterColumns != null) && (filterColumns.Length > 0))
                {
                    ChangeList<ICondition> list = new ChangeList<ICondition>();
                    for (int num = 0; num < filterColumns.Length; num++)
                    {
                        object value = filterValues[num];
                        if (value is string)
                        {
                            list.Add(new ComparisonCondition(new IndexColumn(filterColumns[num]), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, (string)value)));
                        }
                        else if (value is IParameterValue)
                        {
                            list.Add(new ComparisonCondition(new IndexColumn(filterColumns[num]), ComparisonOperator.Equal, (IParameterValue)value));
                        }
                    }
                    delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                }
                return delete;
            }

            /// <summary>
            /// Builds an insert that pairs each column with the value at the same position. A null
            /// value becomes a NULL literal, a string becomes a string literal, a
            /// ParameterPlaceholder becomes a bound parameter, and any other value leaves that
            /// column out. Only columns.Length values are read, so values must have at least that
            /// many entries.
            /// </summary>
            protected CreateIndexStatement BuildParameterizedWhere(string[] columns, object[] values)
            {
                CreateIndexStatement insert = new CreateIndexStatement((OwnerContext)null);
                insert.SetTable(this.metadataSource);
                ColumnCollection<BulkParameter> insertColumns = new ColumnCollection<BulkParameter>(columns.Length);
                for (int num = 0; num < columns.Length; num++)
                {
                    object value = values[num];
                    if (value == null)
                    {
                        insertColumns.Add(new IndexColumn(columns[num], new ParameterPlaceholder(NullLiteral.Create())));
                    }
                    else if (value is string)
                    {
                        insertColumns.Add(new IndexColumn(columns[num], new ParameterPlaceholder(LiteralKind.String, (string)value)));
                    }
                    else if (value is ParameterPlaceholder)
                    {
                        insertColumns.Add(new IndexColumn(columns[num], (ParameterPlaceholder)value));
                    }
                }
                insert.SetColumns(insertColumns);
                return insert;
            }

            /// <summary>
            /// Creates one column definition; size is null for types that take no size.
            /// </summary>
            protected ColumnDefinition CreateColumnDefinition(string name, string dataType, string size)
            {
                return new ColumnDefinition()
                {
                    Name = name,
                    DataType = dataType,
                    Size = size
                };
            }

            protected string ReadStringColumn(ConnectionContext reader, int index, string defaultValue)
            {
                object cell = reader.GetValue(index, 16);
                // A DBNull cell is turned into null first, so both DBNull and null return
                // defaultValue.
                string value = (cell == DBNull.Value) ? null : (string)cell;
                if (value == null)
                {
                    return defaultValue;
                }

                return value;
            }

            /// <summary>
            /// Returns defaultValue for a null or DBNull cell. Any other value is unboxed to bool,
            /// which throws InvalidCastException if it is not a boxed bool.
            /// </summary>
            protected bool ReadBoolColumn(ConnectionContext reader, int index, bool defaultValue)
            {
                object value = reader.GetValue(index, 3);
                if (value == null || value == DBNull.Value)
                {
                    return defaultValue;
                }
                return (bool)value;
            }

            /// <summary>
            /// Uses the same rule for ints. Unboxing needs a boxed int, so a cell that comes back
            /// as another numeric type, such as long, throws InvalidCastException.
            /// </summary>
            protected int ReadIntColumn(ConnectionContext reader, int index, int defaultValue)
            {
                object value = reader.GetValue(index, 11);
                if (value == null || value == DBNull.Value)
                {
                    return defaultValue;
                }
                return (int)value;
            }

            /// <summary>
            /// Throws CacheExpiredException when createTime plus the expire time lies before now.
            /// For example, with 1,800,000 ms a row created at time t passes at t + 1,000,000 and
            /// fails at t + 1,900,000. A zero expire time, or a createTime that is not a
            /// DateTimeValue, skips the check.
            /// </summary>
            protected void CheckNotExpired(object createTime)
            {
                if (this.expireMilliseconds > 0L)
                {
                    if (!(createTime is DateTimeValue))
                    {
                        return;
                    }
                    long now = DateTimeValue.Now().GetTime();
                    if (((DateTimeValue)createTime).GetTime() + this.expireMilliseconds < now)
                    {
                        throw new CacheExpiredException("DbMetadataStorage", "Cache is expired.");
                    }
                }
            }

            /// <summary>
            /// Must be the first call in a subclass constructor. It sets the table name, creates
            /// the empty column collection that the constructor then fills, and builds the create
            /// and delete-every-row templates for that table.
            /// </summary>
            protected void InitializeTable(QualifiedName source, int columnCount)
            {
                this.metadataSource = source;
                this.columnDefinitions = new ColumnCollection<ColumnDefinition>(columnCount);
                this.insertTemplate = this.BuildCreateTableStatement();
                this.queryTemplate = this.BuildDeleteStatement();
            }

            private CreateTableStatement BuildCreateTableStatement()
            {
                CreateTableStatement createTable = new CreateTableStatement((OwnerContext)null);
                createTable.SetTable(this.metadataSource);
                createTable.SetColumnDefinitions(this.columnDefinitions);
                return createTable;
            }

            private TruncateTableStatement BuildDeleteStatement()
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.metadataSource);
                return delete;
            }
        }

        /// <summary>
        /// Wrapper for the status table. Its six columns hold the scope (Catalog, Schema, Name),
        /// the Type and SubType of the saved list, and the list's Status. Lookups match loosely,
        /// treating a NULL scope column as a wildcard, while deletes match the scope exactly.
        /// </summary>
        internal sealed class CatalogStatusTable : CacheTableBase
        {
            /// <summary>
            /// Selects the Status column only; lookups copy its table and column list and add their
            /// own WHERE clause.
            /// </summary>
            private readonly IndexDefinition statusSelect;

            /// <summary>
            /// The insert that CreateStatusInsertRunner fills with p0..p5 in column order.
            /// </summary>
            private readonly CreateIndexStatement statusInsert;

            /// <summary>
            /// Has no WHERE clause; only its table name is reused by the filtered deletes.
            /// </summary>
            private readonly TruncateTableStatement statusDelete;

            public CatalogStatusTable(QualifiedName source)
            {
                this.InitializeTable(source, 6);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Catalog", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Schema", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Name", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Type", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SubType", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Status", "VARCHAR", "5"));
                this.statusSelect = this.BuildSelectStatement(new string[]
				{
					"Status"
				}, null, null, null);
                this.statusInsert = this.BuildParameterizedWhere(new string[]
				{
					"Catalog", 
					"Schema", 
					"Name", 
					"Type", 
					"SubType", 
					"Status"
				}, new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					new ParameterPlaceholder("@p4"), 
					new ParameterPlaceholder("@p5"), 
					new ParameterPlaceholder("@p6")
				});
                this.statusDelete = this.BuildWhereTemplate(null, null);
            }

            /// <summary>
            /// Binds catalog, schema, name, type, subType and status to p0..p5. A null argument
            /// stores NULL, which is how unscoped status rows are written.
            /// </summary>
            public StatementRunner CreateStatusInsertRunner(string catalog, string schema, string name, string type, string subType, string status)
            {
                ExecutionOptions parameters = new ExecutionOptions(6);
                parameters.Add(new CommandParameter("p0", catalog));
                parameters.Add(new CommandParameter("p1", schema));
                parameters.Add(new CommandParameter("p2", name));
                parameters.Add(new CommandParameter("p3", type));
                parameters.Add(new CommandParameter("p4", subType));
                parameters.Add(new CommandParameter("p5", status));
                return new StatementRunner(new QueryData(this.statusInsert), parameters);
            }

            /// <summary>
            /// Converts the list to an array and hands it to CreateStatusFilteredQuery, so this
            /// also returns a delete runner.
            /// </summary>
            public StatementRunner CreateStatusQuery(string catalog, string schema, string name, string type, ChangeList<string> subTypes)
            {
                string[] subtype = null;
                if (subTypes != null)
                {
                    subtype = subTypes.ToArray();
                }

                return this.CreateStatusFilteredQuery(catalog, schema, name, type, subtype);
            }

            /// <summary>
            /// Builds a delete of status rows. Type must equal type, and SubType must equal the
            /// single entry or be IN the list; a null subTypes skips the SubType filter. Catalog,
            /// Schema and Name must each equal the argument or, for a null argument, be NULL, so
            /// null means exactly the unscoped row, not every row. For example, ("X", null, null,
            /// "SCHEMA", {"TABLE","VIEW"}) deletes rows where Type = 'SCHEMA', SubType IN
            /// ('TABLE','VIEW'), Catalog = 'X', Schema IS NULL and Name IS NULL.
            /// </summary>
            public StatementRunner CreateStatusFilteredQuery(string catalog, string schema, string name, string type, string[] subTypes)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.statusDelete.GetTable());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(new ComparisonCondition(new IndexColumn("Type"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, type)));
                if (subTypes != null)
                {
                    if (subTypes.Length == 1)
                    {
                        list.Add(new ComparisonCondition(new IndexColumn("SubType"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, subTypes[0])));
                    }
                    else
                    {
                        IParameterValue[] values = new IParameterValue[subTypes.Length];
                        for (int num = 0; num < subTypes.Length; num++)
                        {
                            values[num] = new ParameterPlaceholder(LiteralKind.String, subTypes[num]);
                        }
                        list.Add(new ComparisonCondition(new IndexColumn("SubType"), ComparisonOperator.In, new ValueList(values)));
                    }
                }

                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Catalog"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                else
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Catalog"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                }

                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Schema"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                else
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Schema"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                }

                if (name != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, name)));
                }
                else
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                }

                if (list.GetCount() > 0)
                {
                    delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                }
                return new StatementRunner(new QueryData(delete), new ExecutionOptions());
            }

            /// <summary>
            /// Builds a select of Status. A null argument requires NULL in that column, while a
            /// non-null argument accepts that value or NULL, so a row saved at a wider scope also
            /// answers. Type and SubType must match exactly. For example, ("X", "dbo", null,
            /// "SCHEMA", "TABLE") matches a row whose Catalog is 'X' or NULL, Schema is 'dbo' or
            /// NULL, and Name is NULL.
            /// </summary>
            public StatementRunner CreateStatusLookup(string catalog, string schema, string name, string type, string subType)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.statusSelect.GetTable());
                select.SetColumns(this.statusSelect.GetColumns());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                if (catalog == null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Catalog"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                }
                else
                {
                    LogicalCondition condition = new LogicalCondition(new ComparisonCondition(new IndexColumn("Catalog"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)), LogicalOperator.Or, new ComparisonCondition(new IndexColumn("Catalog"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                    list.Add(condition);
                }

                if (schema == null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Schema"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                }
                else
                {
                    LogicalCondition condition = new LogicalCondition(new ComparisonCondition(new IndexColumn("Schema"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)), LogicalOperator.Or, new ComparisonCondition(new IndexColumn("Schema"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                    list.Add(condition);
                }

                if (name == null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                }
                else
                {
                    LogicalCondition condition = new LogicalCondition(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, name)), LogicalOperator.Or, new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Is, new ParameterPlaceholder(NullLiteral.Create())));
                    list.Add(condition);
                }


                list.Add(new ComparisonCondition(new IndexColumn("Type"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, type)));
                list.Add(new ComparisonCondition(new IndexColumn("SubType"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, subType)));

                select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                return new StatementRunner(new QueryData(select), new ExecutionOptions());
            }
        }

        /// <summary>
        /// Wrapper for the objects table, which stores catalogs, schemas, tables and procedures
        /// side by side. Each insert writes its kind as a literal ObjectType, and each select and
        /// delete template filters on that same literal, so the four kinds never mix. Every select
        /// lists CreateTime first, which is why the readers check expiry on column 0.
        /// </summary>
        internal sealed class ObjectsTable : CacheTableBase
        {
            /// <summary>
            /// The select templates are built once in the constructor. Each per-call query copies
            /// their table, columns, WHERE clause and ORDER BY into a new statement.
            /// </summary>
            private readonly IndexDefinition catalogSelect;

            private readonly IndexDefinition schemaSelect;

            private readonly IndexDefinition tableSelect;

            private readonly IndexDefinition procedureSelect;

            /// <summary>
            /// Each delete template carries only its ObjectType condition; the per-call runners add
            /// the scope filters.
            /// </summary>
            private readonly TruncateTableStatement catalogDelete;

            private readonly TruncateTableStatement schemaDelete;

            private readonly TruncateTableStatement tableDelete;

            private readonly TruncateTableStatement procedureDelete;

            /// <summary>
            /// Insert templates that the save methods fill by parameter position.
            /// </summary>
            private readonly CreateIndexStatement catalogInsert;

            private readonly CreateIndexStatement schemaInsert;

            private readonly CreateIndexStatement tableInsert;

            private readonly CreateIndexStatement procedureInsert;

            public ObjectsTable(QualifiedName source)
            {
                this.InitializeTable(source, 14);
                // base. is written out because this class's own CreateColumnDefinition(string,
                // string, string), declared with new, hides the inherited factory.
                this.columnDefinitions.Add(base.CreateColumnDefinition("Index", "INT", null));
                this.columnDefinitions.Add(base.CreateColumnDefinition("CatalogName", "VARCHAR", "50"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("SchemaName", "VARCHAR", "50"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Name", "VARCHAR", "512"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Type", "VARCHAR", "50"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Properties", "VARCHAR", "512"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Remark", "VARCHAR", "2000"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("IsHidden", "BIT", "5"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Description", "VARCHAR", "2000"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("ExtraInfo", "VARCHAR", "5000"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("ObjectType", "VARCHAR", "50"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(base.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                // Selects CreateTime, Name, ExtraInfo and ObjectType of CATALOG rows, ordered by
                // Index; ReadCatalogs reads positions 0 to 2 of that list.
                this.catalogSelect = this.BuildSelectStatement(new string[]
				{
					"CreateTime", 
					"Name", 
					"ExtraInfo", 
					"ObjectType"
				}, new string[]
				{
					"ObjectType"
				}, new string[]
				{
					"CATALOG"
				}, new string[]
				{
					"Index"
				});
                this.catalogDelete = this.BuildWhereTemplate(new string[]
				{
					"ObjectType"
				}, new string[]
				{
					"CATALOG"
				});
                // Index, Name, ExtraInfo and CreateTime take @p0..@p3 from SaveCatalogs;
                // ObjectType, Version and Edition are literal values.
                this.catalogInsert = this.BuildParameterizedWhere(new string[]
				{
					"Index", 
					"Name", 
					"ExtraInfo", 
					"ObjectType", 
					"CreateTime", 
					"Version", 
					"Edition"
				}, new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					"CATALOG", 
					new ParameterPlaceholder("@p3"), 
					this.version, 
					this.edition
				});
                // ReadSchemas reads CatalogName at position 1, Name at 2 and ExtraInfo at 3 of
                // this select.
                this.schemaSelect = this.BuildSelectStatement(new string[]
				{
					"CreateTime", 
					"CatalogName", 
					"Name", 
					"ExtraInfo", 
					"ObjectType"
				}, new string[]
				{
					"ObjectType"
				}, new string[]
				{
					"SCHEMA"
				}, new string[]
				{
					"Index"
				});
                this.schemaDelete = this.BuildWhereTemplate(new string[]
				{
					"ObjectType"
				}, new string[]
				{
					"SCHEMA"
				});
                // @p0..@p4 fill Index, CatalogName, Name, ExtraInfo and CreateTime, while
                // "SCHEMA", Version and Edition are literal values.
                this.schemaInsert = this.BuildParameterizedWhere(new string[]
				{
					"Index", 
					"CatalogName", 
					"Name", 
					"ExtraInfo", 
					"ObjectType", 
					"CreateTime", 
					"Version", 
					"Edition"
				}, new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					"SCHEMA", 
					new ParameterPlaceholder("@p4"), 
					this.version, 
					this.edition
				});
                // The ObjectType filter on "TABLE" is separate from the Type column, which holds
                // each table's own type and is filtered by CreateTablesQuery.
                this.tableSelect = this.BuildSelectStatement(new string[]
				{
					"CreateTime", 
					"CatalogName", 
					"SchemaName", 
					"Name", 
					"Type", 
					"Properties", 
					"Remark", 
					"IsHidden", 
					"ExtraInfo", 
					"ObjectType"
				}, new string[]
				{
					"ObjectType"
				}, new object[]
				{
					"TABLE"
				}, new string[]
				{
					"Index"
				});
                this.tableDelete = this.BuildWhereTemplate(new string[]
				{
					"ObjectType"
				}, new object[]
				{
					"TABLE"
				});
                // @p0..@p8 fill Index through ExtraInfo, "TABLE" is the literal ObjectType, and
                // @p9 is CreateTime, in the same order SaveTables binds them.
                this.tableInsert = this.BuildParameterizedWhere(new string[]
				{
					"Index", 
					"CatalogName", 
					"SchemaName", 
					"Name", 
					"Type", 
					"Properties", 
					"Remark", 
					"IsHidden", 
					"ExtraInfo", 
					"ObjectType", 
					"CreateTime", 
					"Version", 
					"Edition"
				}, new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					new ParameterPlaceholder("@p4"), 
					new ParameterPlaceholder("@p5"), 
					new ParameterPlaceholder("@p6"), 
					new ParameterPlaceholder("@p7"), 
					new ParameterPlaceholder("@p8"), 
					"TABLE", 
					new ParameterPlaceholder("@p9"), 
					this.version, 
					this.edition
				});
                // ObjectType is not in this select's column list, so ReadProcedures finds
                // ExtraInfo at position 6.
                this.procedureSelect = this.BuildSelectStatement(new string[]
				{
					"CreateTime", 
					"CatalogName", 
					"SchemaName", 
					"Name", 
					"Type", 
					"Description", 
					"ExtraInfo"
				}, new string[]
				{
					"ObjectType"
				}, new object[]
				{
					"PROCEDURE"
				}, new string[]
				{
					"Index"
				});
                this.procedureDelete = this.BuildWhereTemplate(new string[]
				{
					"ObjectType"
				}, new object[]
				{
					"PROCEDURE"
				});
                // @p0..@p6 fill Index through ExtraInfo, then comes the literal "PROCEDURE", then
                // @p7 for CreateTime; these are the eight parameters SaveProcedures binds.
                this.procedureInsert = this.BuildParameterizedWhere(new string[]
				{
					"Index", 
					"CatalogName", 
					"SchemaName", 
					"Name", 
					"Type", 
					"Description", 
					"ExtraInfo", 
					"ObjectType", 
					"CreateTime", 
					"Version", 
					"Edition"
				}, new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					new ParameterPlaceholder("@p4"), 
					new ParameterPlaceholder("@p5"), 
					new ParameterPlaceholder("@p6"), 
					"PROCEDURE", 
					new ParameterPlaceholder("@p7"), 
					this.version, 
					this.edition
				});
            }

            /// <summary>
            /// Runs the catalog template unchanged, because catalogs have no further filter.
            /// </summary>
            public StatementRunner CreateCatalogsQuery()
            {
                return new StatementRunner(new QueryData(this.catalogSelect), new ExecutionOptions(0));
            }

            /// <summary>
            /// Builds a new select on every call from the schema template's table, columns and
            /// ORDER BY. The WHERE clause is the template's ObjectType condition plus, when a
            /// catalog is given, a CatalogName condition.
            /// </summary>
            public StatementRunner CreateSchemasQuery(string catalog)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.schemaSelect.GetTable());
                select.SetColumns(this.schemaSelect.GetColumns());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                if (this.schemaSelect.GetWhere() != null)
                {
                    list.Add(this.schemaSelect.GetWhere());
                }
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                select.SetOrderBy(this.schemaSelect.GetOrderBy());
                return new StatementRunner(new QueryData(select), new ExecutionOptions(0));
            }

            /// <summary>
            /// Each null argument, and a null or empty type list, drops its condition. For example,
            /// ("X", null, null, {"TABLE","VIEW"}) gives ObjectType = 'TABLE' AND CatalogName = 'X'
            /// AND Type IN ('TABLE','VIEW') ORDER BY Index.
            /// </summary>
            public StatementRunner CreateTablesQuery(string catalog, string schema, string table, string[] tableTypes)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.tableSelect.GetTable());
                select.SetColumns(this.tableSelect.GetColumns());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.tableSelect.GetWhere());
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (table != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, table)));
                }
                if ((tableTypes != null) && (tableTypes.Length > 0))
                {
                    if (tableTypes.Length == 1)
                    {
                        list.Add(new ComparisonCondition(new IndexColumn("Type"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, tableTypes[0])));
                    }
                    else
                    {
                        IParameterValue[] values = new IParameterValue[tableTypes.Length];
                        for (int num = 0; num < tableTypes.Length; num++)
                        {
                            values[num] = new ParameterPlaceholder(LiteralKind.String, tableTypes[num]);
                        }
                        list.Add(new ComparisonCondition(new IndexColumn("Type"), ComparisonOperator.In, new ValueList(values)));
                    }
                }
                select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                select.SetOrderBy(this.tableSelect.GetOrderBy());
                return new StatementRunner(new QueryData(select), new ExecutionOptions(0));
            }

            /// <summary>
            /// Uses the same construction for PROCEDURE rows, narrowed by each non-null argument
            /// and ordered by Index.
            /// </summary>
            public StatementRunner CreateProceduresQuery(string catalog, string schema, string procedure)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.procedureSelect.GetTable());
                select.SetColumns(this.procedureSelect.GetColumns());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.procedureSelect.GetWhere());
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (procedure != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, procedure)));
                }
                select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                select.SetOrderBy(this.procedureSelect.GetOrderBy());
                return new StatementRunner(new QueryData(select), new ExecutionOptions(0));
            }

            /// <summary>
            /// Deletes every CATALOG row, since SaveCatalogs always replaces the full list.
            /// </summary>
            public StatementRunner CreateCatalogDeleteRunner()
            {
                return new StatementRunner(new QueryData(this.catalogDelete), new ExecutionOptions());
            }

            /// <summary>
            /// Deletes SCHEMA rows, narrowed to one catalog when catalog is non-null.
            /// </summary>
            public StatementRunner CreateSchemaDeleteRunner(string catalog)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.schemaDelete.GetTable());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.schemaDelete.GetWhere());
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                return new StatementRunner(new QueryData(delete), new ExecutionOptions());
            }

            /// <summary>
            /// Builds its conditions the same way CreateTablesQuery does, so a save deletes exactly
            /// the rows a read with the same arguments would return.
            /// </summary>
            public StatementRunner CreateTableDeleteRunner(string catalog, string schema, string table, string[] tableTypes)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.tableDelete.GetTable());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.tableDelete.GetWhere());
                if (tableTypes != null && tableTypes.Length > 0)
                {
                    if (tableTypes.Length == 1)
                    {
                        list.Add(new ComparisonCondition(new IndexColumn("Type"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, tableTypes[0])));
                    }
                    else
                    {
                        IParameterValue[] values = new IParameterValue[tableTypes.Length];
                        for (int num = 0; num < tableTypes.Length; num++)
                        {
                            values[num] = new ParameterPlaceholder(LiteralKind.String, tableTypes[num]);
                        }

                        ValueList valueList = new ValueList(values);
                        list.Add(new ComparisonCondition(new IndexColumn("Type"), ComparisonOperator.In, valueList));
                    }
                }
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (table != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, table)));
                }
                delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                return new StatementRunner(new QueryData(delete), new ExecutionOptions());
            }

            /// <summary>
            /// Builds a delete of PROCEDURE rows, narrowed by each non-null argument. The new
            /// modifier hides the inherited CreateColumnDefinition, which has the same three string
            /// parameters.
            /// </summary>
            public new StatementRunner CreateColumnDefinition(string catalog, string schema, string procedure)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.procedureDelete.GetTable());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.procedureDelete.GetWhere());
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (procedure != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("Name"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, procedure)));
                }
                delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                return new StatementRunner(new QueryData(delete), new ExecutionOptions());
            }

            /// <summary>
            /// Each call wraps the insert template in a new QueryData; the caller binds the
            /// parameters.
            /// </summary>
            public QueryData CreateCatalogInsertCommand()
            {
                return new QueryData(this.catalogInsert);
            }

            public QueryData CreateSchemaInsertCommand()
            {
                return new QueryData(this.schemaInsert);
            }

            public QueryData CreateTableInsertCommand()
            {
                return new QueryData(this.tableInsert);
            }

            public QueryData CreateProcedureInsertCommand()
            {
                return new QueryData(this.procedureInsert);
            }

            /// <summary>
            /// Reads CATALOG rows in query order. Only the first row's CreateTime is checked for
            /// expiry, since all rows of one save share one timestamp. No rows gives an empty
            /// array.
            /// </summary>
            public CatalogInfo[] ReadCatalogs(ConnectionContext reader)
            {
                ChangeList<CatalogInfo> catalogs = new ChangeList<CatalogInfo>();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(0, 6));
                        first = false;
                    }
                    string name = (string)reader.GetValue(1, 16);
                    string extraInfo = (string)reader.GetValue(2, 16);
                    catalogs.Add(new CatalogInfo(name, serializer.Deserialize(extraInfo)));
                }
                return catalogs.ToArray();
            }

            /// <summary>
            /// Reads schemas the same way: expiry is checked on the first row, then catalog, name
            /// and extra info are read at positions 1 to 3.
            /// </summary>
            public SchemaInfo[] ReadSchemas(ConnectionContext reader)
            {
                ChangeList<SchemaInfo> schemas = new ChangeList<SchemaInfo>();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)reader.GetValue(1, 16);
                    string name = (string)reader.GetValue(2, 16);
                    string extraInfo = (string)reader.GetValue(3, 16);
                    schemas.Add(new SchemaInfo(catalog, name, serializer.Deserialize(extraInfo)));
                }
                return schemas.ToArray();
            }

            /// <summary>
            /// Column positions follow tableSelect: CreateTime at 0, then CatalogName, SchemaName,
            /// Name, Type, Properties, Remark, IsHidden and ExtraInfo at 1 to 8. These direct casts
            /// have no default value, unlike the Read...Column helpers.
            /// </summary>
            public TableInfo[] ReadTables(ConnectionContext reader)
            {
                ChangeList<TableInfo> tables = new ChangeList<TableInfo>();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)reader.GetValue(1, 16);
                    string schema = (string)reader.GetValue(2, 16);
                    string name = (string)reader.GetValue(3, 16);
                    string type = (string)reader.GetValue(4, 16);
                    string properties = (string)reader.GetValue(5, 16);
                    string remark = (string)reader.GetValue(6, 16);
                    bool isHidden = (bool)reader.GetValue(7, 3);
                    string extraInfo = (string)reader.GetValue(8, 16);
                    tables.Add(new TableInfo(catalog, schema, name, type, properties, remark, isHidden, serializer.Deserialize(extraInfo)));
                }
                return tables.ToArray();
            }

            /// <summary>
            /// Positions follow procedureSelect: CreateTime at 0, then catalog, schema, name, type
            /// and description at 1 to 5, and ExtraInfo at 6.
            /// </summary>
            public ProcedureInfo[] ReadProcedures(ConnectionContext reader)
            {
                ChangeList<ProcedureInfo> procedures = new ChangeList<ProcedureInfo>();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(0, 6));
                        first = false;
                    }
                    string catalog = (string)reader.GetValue(1, 16);
                    string schema = (string)reader.GetValue(2, 16);
                    string name = (string)reader.GetValue(3, 16);
                    string type = (string)reader.GetValue(4, 16);
                    string description = (string)reader.GetValue(5, 16);
                    string extraInfo = (string)reader.GetValue(6, 16);
                    procedures.Add(new ProcedureInfo(catalog, schema, name, type, description, serializer.Deserialize(extraInfo)));
                }
                return procedures.ToArray();
            }
        }

        /// <summary>
        /// Wrapper for the column cache table and base class of IndexesTable. Its three protected
        /// templates drive CreateColumnsQuery, CreateColumnDeleteRunner and
        /// CreateColumnInsertCommand, so a subclass that sets its own templates reuses those
        /// builders against its own table.
        /// </summary>
        internal class ColumnsTable : CacheTableBase
        {
            /// <summary>
            /// Set by this class's public constructor or by IndexesTable; they are protected so the
            /// subclass can supply its own.
            /// </summary>
            protected IndexDefinition columnSelect;

            protected TruncateTableStatement columnWhere;

            protected CreateIndexStatement columnInsert;

            /// <summary>
            /// Lets IndexesTable skip the column definitions and templates below and build its own.
            /// </summary>
            protected ColumnsTable()
            {
            }

            public ColumnsTable(QualifiedName source)
            {
                this.InitializeTable(source, 26);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("TableName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsHidden", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsReadonly", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsKey", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Reference", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "VARCHAR", "5000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("TableType", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                string[] array = new string[]
				{
					"Ordinal", 
					"CatalogName", 
					"SchemaName", 
					"TableName", 
					"ColumnName", 
					"ColumnSize", 
					"Precision", 
					"Scale", 
					"DataType", 
					"BinaryDataType", 
					"IsDbGenerated", 
					"IsOwnedByDB", 
					"IsHidden", 
					"IsNullable", 
					"IsReadonly", 
					"IsKey", 
					"IsAutoIncrement", 
					"Description", 
					"Reference", 
					"ExtraInfo", 
					"CreateTime", 
					"Version", 
					"Edition"
				};

                // The column select has no ORDER BY, so rows come back in whatever order the
                // database returns; each ColumnInfo carries its ordinal.
                this.columnSelect = this.BuildSelectStatement(array, null, null, null);
                // Has no WHERE clause; the delete runner adds the filters on each call.
                this.columnWhere = this.BuildWhereTemplate(null, null);
                string[] array2 = new string[]
				{
					"Ordinal", 
					"CatalogName", 
					"SchemaName", 
					"TableName", 
					"ColumnName", 
					"ColumnSize", 
					"Precision", 
					"Scale", 
					"DataType", 
					"BinaryDataType", 
					"IsDbGenerated", 
					"IsOwnedByDB", 
					"IsHidden", 
					"IsNullable", 
					"IsReadonly", 
					"IsKey", 
					"IsAutoIncrement", 
					"Description", 
					"Reference", 
					"ExtraInfo", 
					"CreateTime", 
					"Version", 
					"Edition"
				};
                // @p0..@p20 bind Ordinal through CreateTime in the order WriteColumns sets them;
                // Version and Edition are literal values.
                object[] array3 = new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					new ParameterPlaceholder("@p4"), 
					new ParameterPlaceholder("@p5"), 
					new ParameterPlaceholder("@p6"), 
					new ParameterPlaceholder("@p7"), 
					new ParameterPlaceholder("@p8"), 
					new ParameterPlaceholder("@p9"), 
					new ParameterPlaceholder("@p10"), 
					new ParameterPlaceholder("@p11"), 
					new ParameterPlaceholder("@p12"), 
					new ParameterPlaceholder("@p13"), 
					new ParameterPlaceholder("@p14"), 
					new ParameterPlaceholder("@p15"), 
					new ParameterPlaceholder("@p16"), 
					new ParameterPlaceholder("@p17"), 
					new ParameterPlaceholder("@p18"), 
					new ParameterPlaceholder("@p19"), 
					new ParameterPlaceholder("@p20"), 
					this.version, 
					this.edition
				};
                this.columnInsert = this.BuildParameterizedWhere(array2, array3);
            }

            /// <summary>
            /// Each non-null argument adds an equality filter. With all three null, the WHERE
            /// clause is left unset and every row of the table is read.
            /// </summary>
            public StatementRunner CreateColumnsQuery(string catalog, string schema, string table)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.columnSelect.GetTable());
                select.SetColumns(this.columnSelect.GetColumns());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (table != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("TableName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, table)));
                }
                if (list.GetCount() > 0)
                {
                    select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                }
                select.SetOrderBy(this.columnSelect.GetOrderBy());
                return new StatementRunner(new QueryData(select), new ExecutionOptions());
            }

            /// <summary>
            /// Filters the same way as CreateColumnsQuery, so a save removes the rows a read with
            /// the same arguments would see.
            /// </summary>
            public StatementRunner CreateColumnDeleteRunner(string catalog, string schema, string table)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.columnWhere.GetTable());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.columnWhere.GetWhere());
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (table != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("TableName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, table)));
                }
                delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                return new StatementRunner(new QueryData(delete), new ExecutionOptions());
            }

            public QueryData CreateColumnInsertCommand()
            {
                return new QueryData(this.columnInsert);
            }

            /// <summary>
            /// CreateTime is the 21st selected column, so expiry is checked at position 20 on the
            /// first row. The other positions follow the select list, from Ordinal at 0 to
            /// ExtraInfo at 19.
            /// </summary>
            public ColumnInfo[] ReadColumns(ConnectionContext reader)
            {
                ChangeList<ColumnInfo> columns = new ChangeList<ColumnInfo>();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(20, 6));
                        first = false;
                    }
                    int ordinal = (int)reader.GetValue(0, 11);
                    string catalog = (string)reader.GetValue(1, 16);
                    string schema = (string)reader.GetValue(2, 16);
                    string table = (string)reader.GetValue(3, 16);
                    string column = (string)reader.GetValue(4, 16);
                    int columnSize = (int)reader.GetValue(5, 11);
                    int precision = (int)reader.GetValue(6, 11);
                    int scale = (int)reader.GetValue(7, 11);
                    int dataType = (int)reader.GetValue(8, 11);
                    int binaryDataType = (int)reader.GetValue(9, 11);
                    bool isDbGenerated = (bool)reader.GetValue(10, 3);
                    bool isOwnedByDb = (bool)reader.GetValue(11, 3);
                    bool isHidden = (bool)reader.GetValue(12, 3);
                    bool isNullable = (bool)reader.GetValue(13, 3);
                    bool isReadOnly = (bool)reader.GetValue(14, 3);
                    bool isKey = (bool)reader.GetValue(15, 3);
                    bool isAutoIncrement = (bool)reader.GetValue(16, 3);
                    string description = (string)reader.GetValue(17, 16);
                    string reference = (string)reader.GetValue(18, 16);
                    string extraInfo = (string)reader.GetValue(19, 16);
                    columns.Add(new ColumnInfo(ordinal, catalog, schema, table, column, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadOnly, isKey, isAutoIncrement, description, reference, serializer.Deserialize(extraInfo)));
                }
                return columns.ToArray();
            }
        }

        /// <summary>
        /// Wrapper for the procedure parameter table. It has a select ordered by Index, deletes and
        /// selects filtered on each call, and a reader that uses defaults for NULL cells.
        /// </summary>
        internal sealed class ProcedureParametersTable : CacheTableBase
        {
            private IndexDefinition parameterSelect;

            private TruncateTableStatement parameterDelete;

            private CreateIndexStatement parameterInsert;

            public ProcedureParametersTable(QualifiedName source)
            {
                this.InitializeTable(source, 20);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Id", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ProcedureName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ParamType", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataType", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnSize", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Precision", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Scale", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsNullable", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsRequired", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("DataTypeName", "VARCHAR", "16000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Description", "VARCHAR", "16000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "VARCHAR", "16000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                string[] array = new string[]
				{
					"Ordinal", 
					"Id", 
					"CatalogName", 
					"SchemaName", 
					"ProcedureName", 
					"ParameterName", 
					"ParamType", 
					"DataType", 
					"ColumnSize", 
					"Precision", 
					"Scale", 
					"IsNullable", 
					"IsRequired", 
					"DataTypeName", 
					"Description", 
					"ExtraInfo", 
					"CreateTime"
				};

                string[] orderColumns = new string[]
				{
					"Index"
				};
                // Selects 17 columns ending with CreateTime at position 16, ordered by Index so
                // parameters come back in the order they were saved.
                this.parameterSelect = this.BuildSelectStatement(array, null, null, orderColumns);
                this.parameterDelete = this.BuildWhereTemplate(null, null);
                string[] array2 = new string[]
				{
					"Index", 
					"Ordinal", 
					"Id", 
					"CatalogName", 
					"SchemaName", 
					"ProcedureName", 
					"ParameterName", 
					"ParamType", 
					"DataType", 
					"ColumnSize", 
					"Precision", 
					"Scale", 
					"IsNullable", 
					"IsRequired", 
					"DataTypeName", 
					"Description", 
					"ExtraInfo", 
					"CreateTime", 
					"Version", 
					"Edition"
				};

                // @p0..@p17 bind Index through CreateTime, the eighteen parameters
                // SaveProcedureParameters sets.
                object[] array3 = new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					new ParameterPlaceholder("@p4"), 
					new ParameterPlaceholder("@p5"), 
					new ParameterPlaceholder("@p6"), 
					new ParameterPlaceholder("@p7"), 
					new ParameterPlaceholder("@p8"), 
					new ParameterPlaceholder("@p9"), 
					new ParameterPlaceholder("@p10"), 
					new ParameterPlaceholder("@p11"), 
					new ParameterPlaceholder("@p12"), 
					new ParameterPlaceholder("@p13"), 
					new ParameterPlaceholder("@p14"), 
					new ParameterPlaceholder("@p15"), 
					new ParameterPlaceholder("@p16"), 
					new ParameterPlaceholder("@p17"), 
					this.version, 
					this.edition
				};
                this.parameterInsert = this.BuildParameterizedWhere(array2, array3);
            }

            /// <summary>
            /// Each non-null argument adds a filter on CatalogName, SchemaName or ProcedureName;
            /// with all three null, every cached parameter is read.
            /// </summary>
            public StatementRunner CreateParametersQuery(string catalog, string schema, string procedure)
            {
                IndexDefinition select = new IndexDefinition((OwnerContext)null);
                select.SetTable(this.parameterSelect.GetTable());
                select.SetColumns(this.parameterSelect.GetColumns());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (procedure != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("ProcedureName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, procedure)));
                }
                if (list.GetCount() > 0)
                {
                    select.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                }
                select.SetOrderBy(this.parameterSelect.GetOrderBy());
                return new StatementRunner(new QueryData(select), new ExecutionOptions());
            }

            /// <summary>
            /// Filters match CreateParametersQuery, so a save replaces exactly what the matching
            /// read returns.
            /// </summary>
            public StatementRunner CreateParameterDeleteRunner(string catalog, string schema, string procedure)
            {
                TruncateTableStatement delete = new TruncateTableStatement((OwnerContext)null);
                delete.SetTable(this.parameterDelete.GetTable());
                ChangeList<ICondition> list = new ChangeList<ICondition>();
                list.Add(this.parameterDelete.GetWhere());
                if (catalog != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("CatalogName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, catalog)));
                }
                if (schema != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("SchemaName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, schema)));
                }
                if (procedure != null)
                {
                    list.Add(new ComparisonCondition(new IndexColumn("ProcedureName"), ComparisonOperator.Equal, new ParameterPlaceholder(LiteralKind.String, procedure)));
                }
                delete.SetWhere(TypeCodeResolver.Combine(list, LogicalOperator.And));
                return new StatementRunner(new QueryData(delete), new ExecutionOptions());
            }

            public QueryData CreateParameterInsertCommand()
            {
                return new QueryData(this.parameterInsert);
            }

            /// <summary>
            /// Reads with the null-tolerant helpers, so each NULL cell gets the default given at
            /// that call: for example, a NULL ColumnSize or Precision becomes 255, a NULL
            /// IsNullable true and a NULL IsRequired false. Only the first row's CreateTime, at
            /// position 16, is checked for expiry.
            /// </summary>
            public ProcedureParameterInfo[] ReadParameters(ConnectionContext reader)
            {
                ProcedureParameterList parameters = new ProcedureParameterList();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(16, 6));
                        first = false;
                    }
                    int ordinal = this.ReadIntColumn(reader, 0, 0);
                    string id = this.ReadStringColumn(reader, 1, null);
                    string catalog = this.ReadStringColumn(reader, 2, null);
                    string schema = this.ReadStringColumn(reader, 3, null);
                    string procedureName = this.ReadStringColumn(reader, 4, null);
                    string parameterName = this.ReadStringColumn(reader, 5, null);
                    int parameterType = this.ReadIntColumn(reader, 6, 0);
                    int dataType = this.ReadIntColumn(reader, 7, 16);
                    int columnSize = this.ReadIntColumn(reader, 8, 255);
                    int precision = this.ReadIntColumn(reader, 9, 255);
                    int scale = this.ReadIntColumn(reader, 10, 0);
                    bool isNullable = this.ReadBoolColumn(reader, 11, true);
                    bool isRequired = this.ReadBoolColumn(reader, 12, false);
                    string dataTypeName = this.ReadStringColumn(reader, 13, null);
                    string description = this.ReadStringColumn(reader, 14, null);
                    string extraInfo = this.ReadStringColumn(reader, 15, null);
                    parameters.Add(new ProcedureParameterInfo(ordinal, id, catalog, schema, procedureName, parameterName, parameterType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, serializer.Deserialize(extraInfo)));
                }
                return parameters.ToArray();
            }
        }

        /// <summary>
        /// Wrapper for the index cache table. It inherits ColumnsTable so that CreateColumnsQuery,
        /// CreateColumnDeleteRunner and CreateColumnInsertCommand work on this table through the
        /// protected templates it sets. Those builders filter on CatalogName, SchemaName and
        /// TableName, which this table also defines.
        /// </summary>
        internal sealed class IndexesTable : ColumnsTable
        {
            /// <summary>
            /// Runs the protected parameterless ColumnsTable constructor, so none of the column
            /// table's definitions or templates are built before InitializeTable points this
            /// instance at its own table.
            /// </summary>
            public IndexesTable(QualifiedName source)
            {
                this.InitializeTable(source, 15);
                this.columnDefinitions.Add(this.CreateColumnDefinition("Index", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Ordinal", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("TableName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IndexName", "VARCHAR", "512"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsUnique", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("IsPrimary", "BIT", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Type", "INTEGER", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("ExtraInfo", "VARCHAR", "16000"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Version", "VARCHAR", "50"));
                this.columnDefinitions.Add(this.CreateColumnDefinition("Edition", "VARCHAR", "50"));
                string[] array = new string[]
				{
					"Ordinal", 
					"CatalogName", 
					"SchemaName", 
					"TableName", 
					"ColumnName", 
					"IndexName", 
					"SortOrder", 
					"IsUnique", 
					"IsPrimary", 
					"Type", 
					"ExtraInfo", 
					"CreateTime", 
					"Version", 
					"Edition"
				};

                string[] orderColumns = new string[]
				{
					"Index"
				};
                // Ordered by Index, which WriteIndexes sets zero-based in input order.
                this.columnSelect = this.BuildSelectStatement(array, null, null, orderColumns);
                this.columnWhere = this.BuildWhereTemplate(null, null);
                string[] array2 = new string[]
				{
					"Index", 
					"Ordinal", 
					"CatalogName", 
					"SchemaName", 
					"TableName", 
					"ColumnName", 
					"IndexName", 
					"SortOrder", 
					"IsUnique", 
					"IsPrimary", 
					"Type", 
					"ExtraInfo", 
					"CreateTime", 
					"Version", 
					"Edition"
				};

                // @p0..@p12 bind Index through CreateTime by position, in the order WriteIndexes
                // fills them.
                object[] array3 = new object[]
				{
					new ParameterPlaceholder("@p0"), 
					new ParameterPlaceholder("@p1"), 
					new ParameterPlaceholder("@p2"), 
					new ParameterPlaceholder("@p3"), 
					new ParameterPlaceholder("@p4"), 
					new ParameterPlaceholder("@p5"), 
					new ParameterPlaceholder("@p6"), 
					new ParameterPlaceholder("@p7"), 
					new ParameterPlaceholder("@p8"), 
					new ParameterPlaceholder("@p9"), 
					new ParameterPlaceholder("@p10"), 
					new ParameterPlaceholder("@p11"), 
					new ParameterPlaceholder("@p12"), 
					this.version, 
					this.edition
				};
                this.columnInsert = this.BuildParameterizedWhere(array2, array3);
            }

            /// <summary>
            /// Positions follow the select list: Ordinal at 0 through ExtraInfo at 10, with
            /// CreateTime at 11, which is checked for expiry on the first row only. The IndexInfo
            /// constructor takes the index name before the column name, the reverse of the read
            /// order.
            /// </summary>
            public IndexInfo[] ReadIndexes(ConnectionContext reader)
            {
                IndexInfoList indexes = new IndexInfoList();
                ExtraInfoSerializer serializer = new ExtraInfoSerializer();

                bool first = true;
                while (reader.Read())
                {
                    if (first)
                    {
                        this.CheckNotExpired(reader.GetValue(11, 6));
                        first = false;
                    }
                    int ordinal = (int)reader.GetValue(0, 11);
                    string catalog = (string)reader.GetValue(1, 16);
                    string schema = (string)reader.GetValue(2, 16);
                    string table = (string)reader.GetValue(3, 16);
                    string column = (string)reader.GetValue(4, 16);
                    string indexName = (string)reader.GetValue(5, 16);
                    string sortOrder = (string)reader.GetValue(6, 16);
                    bool isUnique = (bool)reader.GetValue(7, 3);
                    bool isPrimary = (bool)reader.GetValue(8, 3);
                    int indexType = (int)reader.GetValue(9, 11);
                    string extraInfo = (string)reader.GetValue(10, 16);
                    indexes.Add(new IndexInfo(catalog, schema, table, indexName, column, isUnique, isPrimary, indexType, sortOrder, ordinal, serializer.Deserialize(extraInfo)));
                }
                return indexes.ToArray();
            }
        }

        /// <summary>
        /// Runs one prepared statement with its parameters and keeps the statement and reader so
        /// that Dispose can close both. Every statement, including deletes, inserts and table
        /// creation, goes through ExecuteQuery. Callers that read results must do so inside the
        /// using block, before Dispose closes the reader.
        /// </summary>
        internal sealed class StatementRunner : IDisposable
        {
            private readonly QueryData query;

            private readonly ExecutionOptions parameters;

            /// <summary>
            /// Set by Execute and closed by Release.
            /// </summary>
            private PreparedStatement statement;

            private ConnectionContext reader;

            public StatementRunner(QueryData query, ExecutionOptions parameters)
            {
                this.query = query;
                this.parameters = parameters;
            }

            public ConnectionContext Execute(DatabaseConnection connection)
            {
                // The statement is prepared on the connection passed to each call, so the same
                // runner type serves both the read and the write connection.
                this.statement = connection.Prepare(new SqlCommandRequest(this.query, 1));
                this.reader = connection.ExecuteQuery(this.statement, this.parameters, 0);
                return this.reader;
            }

            /// <summary>
            /// Close errors are swallowed so that disposing a runner while an exception is already
            /// propagating does not replace that exception. The reader is closed before its
            /// statement.
            /// </summary>
            public void Release()
            {
                if (this.reader != null)
                {
                    try
                    {
                        this.reader.Close();
                    }
                    catch (Exception)
                    {}
                }

                if (this.statement != null)
                {
                    try
                    {
                        this.statement.Close();
                    }
                    catch (Exception)
                    {}
                }
            }

            /// <summary>
            /// Lets callers use using blocks; it only calls Release.
            /// </summary>
            public void Dispose()
            {
                this.Release();
            }
        }

        /// <summary>
        /// Hands out lock objects keyed by object type and scope. GetObjectLock reduces each
        /// request to the scope at which that metadata list is saved, so requests for different
        /// names in the same list share one lock; for example, two tables of one schema get the
        /// same "TABLE" lock. When MetadataScope.IsUnscoped is true for a kind, every request of
        /// that kind shares one lock.
        /// </summary>
        internal sealed class LockedObjectCache
        {
            /// <summary>
            /// Used for the MetadataScope checks on every request.
            /// </summary>
            private ProviderConnection connection;

            /// <summary>
            /// Keys come from BuildLockKey. Entries are only ever added, so a key always maps to
            /// the same object.
            /// </summary>
            private NameValueMap<string, object> locks;

            private object sharedLock;

            /// <summary>
            /// Every "ROOT" request returns this object without creating a map entry.
            /// </summary>
            private object rootLock = new object();

            /// <summary>
            /// Read once from the connection at construction and used to fill a null catalog or
            /// schema, so a request with nulls and one naming the defaults share a lock.
            /// </summary>
            private string defaultCatalog;

            private string defaultSchema;

            public LockedObjectCache(ProviderConnection connection)
            {
                this.connection = connection;
                this.defaultCatalog = connection.GetDefaultCatalog();
                this.defaultSchema = connection.GetDefaultSchema();
                this.locks = new NameValueMap<string, object>();
            }

            /// <summary>
            /// Any objectType not handled below throws NotImplementedFeatureException. For example,
            /// with default catalog "db1" and schema "dbo", ("TABLE", null, null, "Orders") and
            /// ("TABLE", "db1", "dbo", "Customers") both give the key "TABLE\0DB1\0DBO\0\0".
            /// </summary>
            public object GetObjectLock(string objectType, string catalog, string schema, string name)
            {
                if ("ROOT".Equals(objectType))
                {
                    return this.rootLock;
                }

                if ("CATALOG".Equals(objectType))
                {
                    // The catalog list is a single list, so every CATALOG request shares one lock.
                    name = null;
                    schema = null;
                    catalog = null;
                }
                else if ("SCHEMA".Equals(objectType))
                {
                    if (MetadataScope.IsUnscoped(this.connection, "Schemas"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        // Schemas are saved per catalog, so the lock keeps only the catalog,
                        // filled with the default when it is null.
                        catalog = ((catalog == null) ? this.defaultCatalog : catalog);

                        name = null;
                        schema = null;
                    }
                }
                else if ("TABLE".Equals(objectType))
                {
                    if (MetadataScope.IsUnscoped(this.connection, "Tables"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        // Tables are listed per catalog and schema, so the name is dropped and
                        // null parts are filled with the defaults.
                        catalog = ((catalog == null) ? this.defaultCatalog : catalog);
                        schema = ((schema == null) ? this.defaultSchema : schema);

                        name = null;
                    }
                }
                else if ("PROCEDURE".Equals(objectType))
                {
                    if (MetadataScope.IsUnscoped(this.connection, "Procedures"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        // Procedures are listed per catalog and schema, so the name is dropped
                        // here too.
                        catalog = ((catalog == null) ? this.defaultCatalog : catalog);
                        schema = ((schema == null) ? this.defaultSchema : schema);

                        name = null;
                    }
                }
                else if ("COLUMNS".Equals(objectType))
                {
                    if (MetadataScope.IsUnscoped(this.connection, "Columns"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        // Columns are saved per table, so COLUMNS keeps the name along with the
                        // catalog and schema, filled with the defaults when null.
                        catalog = ((catalog == null) ? this.defaultCatalog : catalog);
                        schema = ((schema == null) ? this.defaultSchema : schema);
                    }
                }
                else if ("PARAMETERS".Equals(objectType))
                {
                    if (MetadataScope.IsUnscoped(this.connection, "SPParameters"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        // Parameters are saved per procedure, so the name is kept.
                        catalog = ((catalog == null) ? this.defaultCatalog : catalog);
                        schema = ((schema == null) ? this.defaultSchema : schema);
                    }
                }
                else if ("INDEXES".Equals(objectType))
                {
                    if (MetadataScope.IsUnscoped(this.connection, "Indexes"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        // Indexes are saved per table, so the name is kept.
                        catalog = ((catalog == null) ? this.defaultCatalog : catalog);
                        schema = ((schema == null) ? this.defaultSchema : schema);
                    }
                }
                else
                {
                    throw new NotImplementedFeatureException("DbMetadataStorage", "The Object type '{0}' is not supported!");
                }

                return this.GetOrAddLock(this.BuildLockKey(objectType, catalog, schema, name));
            }

            /// <summary>
            /// Returns one object per cache, created on the first call, for every request.
            /// </summary>
            public object GetSharedLock(string objectType, string catalog, string schema, string name)
            {
                if (this.sharedLock == null)
                {
                    this.sharedLock = new object();
                }
                return this.sharedLock;
            }

            /// <summary>
            /// Double-checked insertion. The unlocked ContainsKey skips the monitor for keys
            /// already present, and the second check inside the monitor makes sure two racing
            /// threads store only one lock object per key.
            /// </summary>
            private object GetOrAddLock(string key)
            {
                if (!this.locks.ContainsKey(key))
                {
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(this.locks, ref lockTaken);
                        if (!this.locks.ContainsKey(key))
                        {
                            this.locks.Put(key, new object());
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(this.locks);
                        }
                    }
                }

                return this.locks.Get(key);
            }

            /// <summary>
            /// Joins the four parts with "\0" separators, writing nothing for a null or empty part,
            /// and uppercases the result so keys that differ only in case share a lock. For
            /// example, ("TABLE", "db1", "dbo", null) gives "TABLE\0DB1\0DBO\0\0".
            /// </summary>
            private string BuildLockKey(string objectType, string catalog, string schema, string name)
            {
                CharBuffer buffer = new CharBuffer();

                if (!ConnectionStringUtil.IsNullOrEmpty(objectType))
                {
                    buffer.Append(objectType);
                }
                // A separator follows every part, empty or not, so parts stay in their positions:
                // catalog "ab" with an empty schema and catalog "a" with schema "b" give different
                // keys.
                buffer.Append("\0");

                if (!ConnectionStringUtil.IsNullOrEmpty(catalog))
                {
                    buffer.Append(catalog);
                }
                buffer.Append("\0");

                if (!ConnectionStringUtil.IsNullOrEmpty(schema))
                {
                    buffer.Append(schema);
                }
                buffer.Append("\0");

                if (!ConnectionStringUtil.IsNullOrEmpty(name))
                {
                    buffer.Append(name);
                }
                buffer.Append("\0");


                return buffer.ToString().ToUpper();
            }
        }
    }
}
