/*
 * Caches database metadata in database tables: catalogs, schemas, tables and views, and procedures
 * share one object table, while columns, procedure parameters and indexes each have their own
 * table, and a status table records lookups stored with an "E" or "F" marker. Readers query on
 * readTransaction, opened in gV. A non-empty result is returned as is; otherwise the matching
 * status row is tested against "E" to pick an empty array or null. Writers share one write
 * transaction opened on first use. They begin it, delete the old rows for the same key,
 * batch-insert the new rows, replace the status row, and then commit, or report, roll back and
 * rethrow. The nested table classes build these commands, QueryExecutor runs and releases each
 * one, and ObjectCache hands out lock objects per key through a static map.
 */
using System;
using System.Data;
using System.Data.Common;

using DataProviderSettings;

namespace DataProviderSettings
{
    /// <summary>
    /// gV must run before any read method, because every reader and both status lookups execute on
    /// readTransaction, which stays null until gV opens it. Writers need no setup step, since
    /// GetWriteTransaction opens their transaction on first use.
    /// </summary>
    sealed class DbMetadataStorage : MetaCache
    {
        /// <summary>
        /// Status rows are keyed by Catalog, Schema, Name, Type and SubType. Readers consult them
        /// only when the data table gave no rows, so a status row matters only for lookups stored
        /// as empty or not stored at all.
        /// </summary>
        readonly CatalogTable statusTable;
        /// <summary>
        /// Catalogs, schemas, tables and procedures live in this one table, kept apart by the
        /// constant ObjectType value that each kind's insert writes and each kind's select and
        /// delete filter on.
        /// </summary>
        readonly ObjectTable objectTable;
        readonly ColumnTable columnTable;
        readonly ProcedureParamTable procedureParamTable;
        /// <summary>
        /// IndexTable derives from ColumnTable, so the column-named builders
        /// CreateColumnSelectCommand, CreateColumnFilterCommand and GetColumnInsertParams work on
        /// index rows when called on this field.
        /// </summary>
        readonly IndexTable indexTable;
        /// <summary>
        /// Set once in the constructor from the cachecatalog and cacheschema settings. They are the
        /// catalog and schema of every cache table's ClientInfo, so all five tables sit side by
        /// side.
        /// </summary>
        String cacheCatalog;
        String cacheSchema;
        /// <summary>
        /// Static, so one ObjectCache per J value is shared by every DbMetadataStorage instance in
        /// the process. Vj and VV add entries under lock(objectCaches) and then keep the entry in
        /// the instance field objectCache.
        /// </summary>
        static ColumnMap<String, ObjectCache> objectCaches = new ColumnMap<String, ObjectCache>();
        /// <summary>
        /// Opened in gV and used by every read method and by GetStatus and GetSharedStatus. It is
        /// never begun, committed or rolled back in this class, only passed to Execute.
        /// </summary>
        Transaction readTransaction;
        /// <summary>
        /// Opened by GetWriteTransaction on first need and reused by every writer. Each write
        /// method begins it with VB and ends with Vt on success or VP on failure.
        /// </summary>
        Transaction writeTransaction;
        /// <summary>
        /// Filled lazily by Vj or VV from objectCaches; once set, later calls on this instance skip
        /// the static map entirely.
        /// </summary>
        ObjectCache objectCache;

        public DbMetadataStorage(ISession session, String prefix) 
            : base(session)
        {
            cacheCatalog = I.GetStringSetting("cachecatalog");
            cacheSchema = I.GetStringSetting("cacheschema");
            // When KeywordHelper.Qk(prefix) holds, no prefix is used; otherwise the prefix and an
            // underscore lead every table name. Example: prefix "app" gives
            // "app_sys_metadata_status", so storages with different prefixes keep separate tables
            // in the same catalog and schema.
            String tablePrefix = KeywordHelper.Qk(prefix) ? "" : prefix + "_";
            // All five tables share cacheCatalog and cacheSchema and differ only by their
            // sys_metadata_ suffix, so the prefix is the one thing that separates one storage's
            // tables from another's.
            statusTable = new CatalogTable(new ClientInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_status"));
            columnTable = new ColumnTable(new ClientInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_columns"));
            objectTable = new ObjectTable(new ClientInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_objects"));
            indexTable = new IndexTable(new ClientInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_indexes"));
            procedureParamTable = new ProcedureParamTable(new ClientInfo(cacheCatalog, cacheSchema, tablePrefix + "sys_metadata_spparams"));

            // Both transactions start null. gV opens the read one and GetWriteTransaction the
            // write one, and gC skips whichever is still null.
            readTransaction = null;
            writeTransaction = null;
        }

        /// <summary>
        /// Runs the base gV, opens readTransaction through CreateCache(true) and VH, then makes
        /// sure the five cache tables exist, creating any missing ones.
        /// </summary>
        public override void gV()
        {
            base.gV();

            // CreateCache(true) is called here and again in GetWriteTransaction, so reads and
            // writes run on two separate objects.
            readTransaction = I.CreateCache(true);
            readTransaction.VH();

            // Clears the write reference, so the next writer gets a newly opened transaction from
            // GetWriteTransaction.
            writeTransaction = null;

            // lock(this) keeps two gV calls on the same instance from checking and creating the
            // tables at the same time; other instances lock on themselves and are not held back by
            // it.
            lock (this)
            {
                Transaction transaction = readTransaction;
                // The existence checks run on readTransaction, while any table creation inside
                // CreateCacheTables goes through the write transaction with its own begin and
                // commit.
                this.CreateCacheTables(transaction, new CacheTableBase[] { statusTable, objectTable, columnTable, procedureParamTable, indexTable });
            }
        }

        /// <summary>
        /// Calls Vr on each transaction that is set. Neither field is reset to null, so the same
        /// objects remain in the fields afterwards.
        /// </summary>
        public override void gC()
        {
            if (readTransaction != null)
            {
                readTransaction.Vr();
            }

            if (writeTransaction != null)
            {
                writeTransaction.Vr();
            }
        }

        /// <summary>
        /// Drops cached entries. "ROOT" empties all five cache tables; "TABLE" deletes the column
        /// rows, index rows or both for one table, as subType selects, along with their status
        /// rows. Any other objectType, or an unknown subType, commits a transaction that changed
        /// nothing.
        /// </summary>
        public override void r(String catalog, String schema, String table, String objectType, String subType)
        {
            Transaction transaction = GetWriteTransaction();
            // A failure to begin is wrapped in ProviderException and thrown before the inner try,
            // so no rollback is attempted for it.
            try
            {
                transaction.VB();
            }
            catch (Exception ex) 
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: "  + KeywordHelper.WA(ex), ex);
            }

            try
            {
                // objectType must not be null: a null makes Equals throw inside the try, and that
                // exception is reported, rolled back and rethrown like any other.
                if (objectType.Equals("ROOT"))
                {
                    // Each clean command runs the table's ClearStatement with no filter, so every
                    // row goes, status rows included. Afterwards no "E" marker survives, and the
                    // readers find neither rows nor status.
                    QueryExecutor executor = statusTable.CreateCleanCommand();
                    try
                    {
                        // The finally block releases each executor even when Execute throws, and
                        // the exception still reaches the outer catch, which rolls back all clean
                        // steps together.
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }
                    executor = objectTable.CreateCleanCommand();
                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }
                    executor = this.columnTable.CreateCleanCommand();
                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }
                    executor = indexTable.CreateCleanCommand();
                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }
                    executor = procedureParamTable.CreateCleanCommand();
                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }
                }
                else if (objectType.Equals("TABLE"))
                {
                    // A null subType is rejected with the exception from ErrorFactory.h; the outer
                    // catch reports it, rolls back and rethrows it.
                    if (subType == null)
                    {
                        throw ErrorFactory.h("DbMetadataStorage", "Not Support.");
                    }
                    else if (subType.Equals("*"))
                    {
                        // Passing null arrays makes SaveColumns and SaveIndexes only delete: the
                        // table's data rows and its status row go, and no "E" row is written,
                        // because that needs a non-null empty array.
                        SaveColumns(transaction, catalog, schema, table, null);
                        SaveIndexes(transaction, catalog, schema, table, null);
                    }
                    else if (subType.Equals("INDEXES"))
                    {
                        SaveIndexes(transaction, catalog, schema, table, null);
                    }
                    else if (subType.Equals("COLUMNS"))
                    {
                        SaveColumns(transaction, catalog, schema, table, null);
                    }
                }

                // Vt is reached only when every step before it succeeded; any exception skips it,
                // and the catch below calls VP instead.
                transaction.Vt();
            }
            catch (Exception ex)
            {
                // The failure is reported through X.CI when X is set. VP is then tried; a second
                // failure from VP is only reported, and throw; rethrows the first exception with
                // its stack trace intact.
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception) 
                {
                    if (X != null)
                    {
                        // This report carries the text of the original exception, not of the one
                        // VP threw.
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }

        }

        /// <summary>
        /// Replaces one table's cached columns inside the caller's transaction. It deletes the old
        /// column rows, batch-inserts the new ones, deletes the TABLE/COLUMNS status row, and
        /// writes "E" only for an empty array. It neither begins nor commits; m and r do that
        /// around it.
        /// </summary>
        private void SaveColumns(Transaction transaction, String catalog, String schema, String table, ColumnInfo[] columns)
        {
            // A null catalog, schema or table adds no condition, so a null widens the delete; with
            // all three null, every column row in the table is removed.
            QueryExecutor executor = columnTable.CreateColumnFilterCommand(catalog, schema, table);
            try
            {
                executor.Execute(transaction);
            }
            finally
            {
                executor.Dispose();
            }

            // Null and empty arrays both skip the insert; they differ only in the status step at
            // the end of the method.
            if (columns != null && columns.Length > 0)
            {
                ParsedStatement insert = columnTable.GetColumnInsertParams();
                // Rows are written only through IBatchCommand; when the transaction is not one,
                // the delete and the status steps still run, but no column rows are inserted.
                if (transaction is IBatchCommand)
                {
                    // Slot order follows columnInsert's value list: @p0 feeds Ordinal, @p1 to @p4
                    // the catalog, schema, table and column names, @p19 ExtraInfo and @p20
                    // CreateTime, 21 slots in all. Version and Edition are constants inside the
                    // statement and need no slot.
                    ColumnBinder parameters = new ColumnBinder(21);
                    parameters.Add(new ColumnValue("p0", 11, null));
                    parameters.Add(new ColumnValue("p1", 16, null));
                    parameters.Add(new ColumnValue("p2", 16, null));
                    parameters.Add(new ColumnValue("p3", 16, null));
                    parameters.Add(new ColumnValue("p4", 16, null));
                    parameters.Add(new ColumnValue("p5", 11, null));
                    parameters.Add(new ColumnValue("p6", 11, null));
                    parameters.Add(new ColumnValue("p7", 11, null));
                    parameters.Add(new ColumnValue("p8", 11, null));
                    parameters.Add(new ColumnValue("p9", 11, null));
                    parameters.Add(new ColumnValue("p10", 3, null));
                    parameters.Add(new ColumnValue("p11", 3, null));
                    parameters.Add(new ColumnValue("p12", 3, null));
                    parameters.Add(new ColumnValue("p13", 3, null));
                    parameters.Add(new ColumnValue("p14", 3, null));
                    parameters.Add(new ColumnValue("p15", 3, null));
                    parameters.Add(new ColumnValue("p16", 3, null));
                    parameters.Add(new ColumnValue("p17", 16, null));
                    parameters.Add(new ColumnValue("p18", 16, null));
                    parameters.Add(new ColumnValue("p19", 16, null));
                    // Slot 20 gets its value once, here; the loop never touches it, so every row
                    // stored by one call carries the same CreateTime, the value CheckExpiry later
                    // tests on the first row read.
                    parameters.Add(new ColumnValue("p20", 6, DateConverter.d()));
                    IBatchCommand batch = (IBatchCommand)transaction;
                    // The value of extraInfo.G for each item goes into the ExtraInfo column; the
                    // readers later pass that stored text to J on a new bi.
                    bi extraInfo = new bi();

                    // Slots 0 to 19 are overwritten for each column before the binder is handed to
                    // VU with the shared insert statement.
                    for (int z = 0; z < columns.Length; z++)
                    {
                        ColumnInfo column = columns[z];
                        parameters.u(0).T(column.S());
                        parameters.u(1).T(column.M());
                        parameters.u(2).T(column.f());
                        parameters.u(3).T(column.d());
                        parameters.u(4).T(column.X());
                        parameters.u(5).T(column.L());
                        parameters.u(6).T(column.n());
                        parameters.u(7).T(column.J());
                        parameters.u(8).T(column.b());
                        parameters.u(9).T(column.v());
                        parameters.u(10).T(column.R());
                        parameters.u(11).T(column.O());
                        parameters.u(12).T(column.Z());
                        parameters.u(13).T(column.QS());
                        parameters.u(14).T(column.QQ());
                        parameters.u(15).T(column.QM());
                        parameters.u(16).T(column.QY());
                        parameters.u(17).T(column.Qf());
                        parameters.u(18).T(column.Qd());
                        parameters.u(19).T(extraInfo.G(column));
                        batch.VU(insert, parameters);
                    }

                    // VK runs once after every row is queued, and Va runs in finally even when VK
                    // throws, before the exception reaches the caller's catch.
                    try
                    {
                        batch.VK();
                    }
                    finally
                    {
                        batch.Va();
                    }
                }
            }

            // Status rows are keyed with v(catalog) and k(schema), while the column rows above
            // were deleted with the raw arguments; the readers apply v and k to both their row
            // query and their status lookup.
            String catalogName = v(catalog);
            String schemaName = k(schema);
            // When ConnectionParser.Li returns true for "Columns", a single status row with null
            // catalog, schema and name stands for every table; otherwise the row is keyed by this
            // table.
            Boolean shared = ConnectionParser.Li(I, "Columns");
            if (shared)
            {
                // Despite its name, CreateSelectCommand builds a delete, so this removes the old
                // TABLE/COLUMNS status row before a new one may be written.
                executor = statusTable.CreateSelectCommand(null, null, null, "TABLE", new String[] { "COLUMNS" });
            }
            else
            {
                executor = statusTable.CreateSelectCommand(catalogName, schemaName, table, "TABLE", new String[] { "COLUMNS" });
            }
            try
            {
                executor.Execute(transaction);
            }
            finally
            {
                executor.Dispose();
            }

            // Only a non-null empty array writes "E". Example: new ColumnInfo[0] stores "E", so CN
            // can answer with an empty array later; a non-empty array or null leaves no status
            // row.
            if (columns != null && columns.Length == 0)
            {
                if (shared)
                {
                    executor = statusTable.CreateInsertCommand(null, null, null, "TABLE", "COLUMNS", "E");
                }
                else
                {
                    executor = statusTable.CreateInsertCommand(catalogName, schemaName, table, "TABLE", "COLUMNS", "E");
                }

                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the cached catalogs. When no rows are stored, the ROOT/CATALOG status row is
        /// checked against "E" to choose between an empty array and null.
        /// </summary>
        public override CatalogInfo[] Uz()
        {
            CatalogInfo[] catalogs;
            IRowSet rows;
            // The rows must be read inside the try, because Dispose in finally closes the row set.
            // ReadCatalogs throws MetadataException when the first row has expired, and that
            // exception leaves this method after Dispose.
            QueryExecutor executor = objectTable.CreateObjectsCommand();
            try
            {
                rows = executor.Execute(readTransaction);
                catalogs = objectTable.ReadCatalogs(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (catalogs != null && catalogs.Length > 0)
            {
                return catalogs;
            }
            String status;
            // Li decides whether the status comes from GetSharedStatus or from GetStatus; for
            // catalogs both look for a row with null catalog, schema and name.
            if (ConnectionParser.Li(I, "Catalogs"))
            {
                status = GetSharedStatus("Catalogs", null, null);
            }
            else
            {
                status = GetStatus(null, null, null, "ROOT", "CATALOG");
            }

            // When KeywordHelper.nF accepts status against "E", an empty array is returned;
            // otherwise the method returns null.
            if (KeywordHelper.nF("E", status))
            {
                return new CatalogInfo[0];
            }

            return null;
        }

        /// <summary>
        /// Follows Uz for the schemas of one catalog. Here the catalog is used as given, without v,
        /// both in the row query and in the status key, just as Co deletes schema rows by the raw
        /// catalog.
        /// </summary>
        public override SchemaInfo2[] UI(String catalog)
        {
            SchemaInfo2[] schemas;
            // A null catalog adds no CatalogName condition, so schemas of every catalog come back
            // in Index order.
            QueryExecutor executor = objectTable.CreateSchemaObjectsCommand(catalog);
            IRowSet rows;
            try
            {
                rows = executor.Execute(this.readTransaction);
                schemas = objectTable.ReadSchemas(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (schemas != null && schemas.Length > 0)
            {
                return schemas;
            }

            String status;
            if (ConnectionParser.Li(I, "Schemas"))
            {
                status = GetSharedStatus("Schemas", null, null);
            }
            else
            {
                status = GetStatus(catalog, null, null, "CATALOG", "SCHEMA");
            }

            if (KeywordHelper.nF("E", status))
            {
                return new SchemaInfo2[0];
            }

            return null;
        }

        /// <summary>
        /// Returns cached tables or views of one type. catalog and schema go through v and k first,
        /// the same calls H applies to its status keys, so the status lookup below uses matching
        /// keys.
        /// </summary>
        public override TableInfo[] Q(String catalog, String schema, String table, String tableType)
        {
            catalog = v(catalog);
            schema = k(schema);

            TableInfo[] tables;
            // Null catalog, schema or table add no condition, but tableType is always compared
            // with Equal, even when it is null.
            QueryExecutor executor = objectTable.CreateTableListCommand(catalog, schema, table, tableType);
            IRowSet rows;
            try
            {
                rows = executor.Execute(readTransaction);
                tables = objectTable.ReadTables(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (tables != null && tables.Length > 0)
            {
                return tables;
            }

            String kind, setting, status;
            // GetTableKind only picks the setting name, "Tables" or "Views", that is passed to Li;
            // the shared lookup itself always takes the "Tables" branch of GetSharedStatus, with
            // tableType as its SubType.
            kind = GetTableKind(tableType);

            if (kind.Equals("T"))
            {
                setting = "Tables";
            }
            else
            {
                setting = "Views";
            }

            if (ConnectionParser.Li(I, setting))
            {
                status = GetSharedStatus("Tables", tableType, null);
            }
            else
            {
                // The non-shared status is keyed by catalog and schema with a null name, the same
                // row H writes when it stores a full listing for that type.
                status = GetStatus(catalog, schema, null, "SCHEMA", tableType);
            }

            if (KeywordHelper.nF("E", status))
            {
                return new TableInfo[0] {
                };
            }

            return null;
        }

        /// <summary>
        /// Returns cached procedures of one schema, narrowed to one name when procedure is set. Its
        /// SCHEMA/PROCEDURE status row is written by F only for full listings, so a miss for a
        /// single name finds no per-name status.
        /// </summary>
        public override ProcedureInfo[] Cg(String catalog, String schema, String procedure)
        {
            catalog = v(catalog);
            schema = k(schema);

            ProcedureInfo[] procedures;
            QueryExecutor executor = objectTable.CreateProcedureCommand(catalog, schema, procedure);
            IRowSet rows;
            try
            {
                rows = executor.Execute(readTransaction);
                procedures = objectTable.ReadProcedures(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (procedures != null && procedures.Length > 0)
            {
                return procedures;
            }

            String status;
            if (ConnectionParser.Li(I, "Procedures"))
            {
                status = GetSharedStatus("Procedures", null, null);
            }
            else
            {
                status = GetStatus(catalog, schema, null, "SCHEMA", "PROCEDURE");
            }

            if (KeywordHelper.nF("E", status))
            {
                return new ProcedureInfo[0] {
                };
            }

            return null;
        }

        /// <summary>
        /// Returns the cached columns of one table. The status key is the table itself, or all
        /// nulls when Li is true for "Columns", the same keys SaveColumns writes.
        /// </summary>
        public override ColumnInfo[] CN(String catalog, String schema, String table)
        {
            catalog = v(catalog);
            schema = k(schema);

            ColumnInfo[] columns;
            QueryExecutor executor = columnTable.CreateColumnSelectCommand(catalog, schema, table);
            IRowSet rows;
            try
            {
                rows = executor.Execute(readTransaction);
                columns = columnTable.ReadColumns(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (columns != null && columns.Length > 0)
            {
                return columns;
            }

            String status;
            if (ConnectionParser.Li(I, "Columns"))
            {
                status = GetSharedStatus("Columns", null, null);
            }
            else
            {
                status = GetStatus(catalog, schema, table, "TABLE", "COLUMNS");
            }

            if (KeywordHelper.nF("E", status))
            {
                return new ColumnInfo[0] {
                };
            }

            return null;
        }

        /// <summary>
        /// Returns the cached parameters of one procedure; the PROCEDURE/PROCEDUREPARAMETERS status
        /// row is keyed by the procedure name, or by all nulls in shared mode, matching what o
        /// writes.
        /// </summary>
        public override ProcedureParameterInfo[] Cs(String catalog, String schema, String procedure)
        {
            catalog = v(catalog);
            schema = k(schema);

            ProcedureParameterInfo[] parameters;
            // ReadProcedureParams fills null cells with fixed defaults, where the other readers
            // cast each cell directly.
            QueryExecutor executor = procedureParamTable.CreateProcedureParamSelectCommand(catalog, schema, procedure);
            IRowSet rows;
            try
            {
                rows = executor.Execute(readTransaction);
                parameters = procedureParamTable.ReadProcedureParams(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (parameters != null && parameters.Length > 0)
            {
                return parameters;
            }

            String status;
            if (ConnectionParser.Li(I, "SPParameters"))
            {
                status = GetSharedStatus("SPParameters", null, null);
            }
            else
            {
                status = GetStatus(catalog, schema, procedure, "PROCEDURE", "PROCEDUREPARAMETERS");
            }

            if (KeywordHelper.nF("E", status))
            {
                return new ProcedureParameterInfo[0] {
                };
            }

            return null;
        }

        /// <summary>
        /// Returns the cached indexes of one table. The status lookup here uses SubType "INDEX".
        /// </summary>
        public override IndexInfo[] CH(String catalog, String schema, String table)
        {
            // v and k are applied before both the row query and the status lookup, matching the
            // keys SaveIndexes gives its status row.
            catalog = v(catalog);
            schema = k(schema);

            IndexInfo[] indexes;
            // CreateColumnSelectCommand is inherited from ColumnTable but builds from IndexTable's
            // own columnSelect, so it filters the index table on CatalogName, SchemaName and
            // TableName and orders by Index.
            QueryExecutor executor = indexTable.CreateColumnSelectCommand(catalog, schema, table);
            IRowSet rows;
            try
            {
                rows = executor.Execute(readTransaction);
                indexes = indexTable.ReadIndexes(rows);
            }
            finally
            {
                executor.Dispose();
            }

            if (indexes != null && indexes.Length > 0)
            {
                return indexes;
            }

            String status;
            if (ConnectionParser.Li(I, "Indexes"))
            {
                status = GetSharedStatus("Indexes", null, null);
            }
            else
            {
                status = GetStatus(catalog, schema, table, "TABLE", "INDEX");
            }

            if (KeywordHelper.nF("E", status))
            {
                return new IndexInfo[0] {
                };
            }

            return null;
        }

        /// <summary>
        /// Replaces the whole catalog list. It deletes every CATALOG row, batch-inserts the given
        /// catalogs numbered from 1, and rewrites the single ROOT/CATALOG status row as "F" when
        /// catalogs were given and "E" otherwise.
        /// </summary>
        public override void UY(CatalogInfo[] catalogs)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                // Vl receives the status and object table descriptors with CacheProvider.auk
                // before any write, and Vo is called after the writes. Both calls are wrapped so
                // any exception, including an InvalidCastException when the transaction is not a
                // CacheProvider, is ignored and the write goes on.
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(statusTable.GetTable());
                cacheTables.Add(objectTable.GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                // CreateCatalogCommand deletes by ObjectType alone, so every cached catalog goes,
                // whatever was stored before.
                QueryExecutor executor = objectTable.CreateCatalogCommand();
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }


                if (catalogs != null && catalogs.Length > 0)
                {
                    ParsedStatement insert = objectTable.GetCatalogInsertParams();
                    if (transaction is IBatchCommand)
                    {
                        ColumnBinder parameters = new ColumnBinder(4);
                        parameters.Add(new ColumnValue("p0", 11, null));
                        parameters.Add(new ColumnValue("p1", 16, null));
                        parameters.Add(new ColumnValue("p2", 16, null));
                        parameters.Add(new ColumnValue("p3", 6, DateConverter.d()));
                        IBatchCommand batch = (IBatchCommand)transaction;
                        bi extraInfo = new bi();

                        for (int z = 0; z < catalogs.Length; z++)
                        {
                            // Index is 1 + z, so catalogs[0] is stored with Index 1. catalogSelect
                            // orders by Index, so Uz returns catalogs in the order they were given
                            // here.
                            parameters.u(0).T(1 + z);
                            parameters.u(1).T(catalogs[z].M());
                            parameters.u(2).T(extraInfo.G(catalogs[z]));
                            batch.VU(insert, parameters);
                        }

                        try
                        {
                            batch.VK();
                        }
                        finally
                        {
                            batch.Va();
                        }
                    }
                }

                RowList<String> subTypes = new RowList<String>();
                // This delete targets SubType "CATALOG", the SubType the insert below writes.
                subTypes.Add("CATALOG");

                // Status keys for catalogs are all null; deleting before inserting leaves a single
                // ROOT/CATALOG row.
                QueryExecutor statusExecutor = statusTable.CreateFilteredCommand(null, null, null, "ROOT", subTypes);
                try
                {
                    statusExecutor.Execute(transaction);
                }
                finally
                {
                    statusExecutor.Dispose();
                }

                // Example: three catalogs give "F"; null or an empty array gives "E", which lets
                // Uz tell a stored empty list apart from nothing cached.
                String status = catalogs != null && catalogs.Length > 0 ? "F" : "E";
                statusExecutor = statusTable.CreateInsertCommand(null, null, null, "ROOT", "CATALOG", status);
                try
                {
                    statusExecutor.Execute(transaction);
                }
                finally
                {
                    statusExecutor.Dispose();
                }

                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Replaces the cached schemas of one catalog and rewrites its CATALOG/SCHEMA status row,
        /// in the same begin, delete, insert, status, commit order as UY.
        /// </summary>
        public override void Co(String catalog, SchemaInfo2[] schemas)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(statusTable.GetTable());
                cacheTables.Add(objectTable.GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                // A null catalog removes the SCHEMA rows of every catalog; otherwise only rows
                // whose CatalogName equals the raw catalog argument are removed.
                QueryExecutor executor = objectTable.CreateSchemaCommand(catalog);
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }

                if (schemas != null && schemas.Length > 0)
                {
                    ParsedStatement insert = objectTable.CreateRowsCommand();
                    if (transaction is IBatchCommand)
                    {
                        ColumnBinder parameters = new ColumnBinder(5);
                        parameters.Add(new ColumnValue("p0", 11, null));
                        parameters.Add(new ColumnValue("p1", 16, null));
                        parameters.Add(new ColumnValue("p2", 16, null));
                        parameters.Add(new ColumnValue("p3", 16, null));
                        parameters.Add(new ColumnValue("p4", 6, DateConverter.d()));
                        IBatchCommand batch = (IBatchCommand)transaction;
                        bi extraInfo = new bi();

                        for (int z = 0; z < schemas.Length; z++)
                        {
                            // Schemas are numbered from 1, like catalogs. Each row's CatalogName
                            // comes from its SchemaInfo2, not from the catalog argument, so rows
                            // for another catalog are stored under that catalog's name.
                            parameters.u(0).T(1 + z);
                            parameters.u(1).T(schemas[z].p());
                            parameters.u(2).T(schemas[z].R());
                            parameters.u(3).T(extraInfo.G(schemas[z]));
                            batch.VU(insert, parameters);
                        }

                        try
                        {
                            batch.VK();
                        }
                        finally
                        {
                            batch.Va();
                        }
                    }
                }

                // In non-shared mode, v(catalog) becomes the status key, the same key UI uses when
                // it looks the status up.
                String statusCatalog;
                // When the "Schemas" setting applies, the status row carries a null catalog and
                // covers all catalogs.
                if (ConnectionParser.Li(I, "Schemas"))
                {
                    statusCatalog = null;
                }
                else
                {
                    statusCatalog = v(catalog);
                }

                RowList<String> subTypes = new RowList<String>();
                subTypes.Add("SCHEMA");

                executor = statusTable.CreateFilteredCommand(statusCatalog, null, null, "CATALOG", subTypes);
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }

                // "F" for at least one schema, "E" for null or an empty array; the row is written
                // after the old CATALOG/SCHEMA row for the same key has been deleted.
                String status = schemas != null && schemas.Length > 0 ? "F" : "E";
                executor = statusTable.CreateInsertCommand(statusCatalog, null, null, "CATALOG", "SCHEMA", status);
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }

                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert CatalogInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Replaces cached tables of one type for a catalog and schema, or one table by name.
        /// Entries whose catalog or schema fail the checks below are skipped, and the SCHEMA status
        /// rows are rewritten only for a full listing, when table is null.
        /// </summary>
        public override void H(String catalog, String schema, String table, String tableType, TableInfo[] tables)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(statusTable.GetTable());
                cacheTables.Add(objectTable.GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                // Every null argument drops its condition, so the delete can be wider than the
                // insert: with catalog null, all TABLE rows of this type are removed across
                // catalogs.
                QueryExecutor executor = objectTable.CreateTableCommand(catalog, schema, table, tableType);
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }

                // count holds how many rows were queued after the filters; it decides whether VK
                // runs and which status is written.
                int count = 0;
                if (tables != null && tables.Length > 0)
                {
                    ParsedStatement insert = objectTable.GetTableInsertParams();
                    if (transaction is IBatchCommand)
                    {
                        ColumnBinder parameters = new ColumnBinder(10);
                        parameters.Add(new ColumnValue("p0", 11, null));
                        parameters.Add(new ColumnValue("p1", 16, null));
                        parameters.Add(new ColumnValue("p2", 16, null));
                        parameters.Add(new ColumnValue("p3", 16, null));
                        parameters.Add(new ColumnValue("p4", 16, null));
                        parameters.Add(new ColumnValue("p5", 16, null));
                        parameters.Add(new ColumnValue("p6", 16, null));
                        parameters.Add(new ColumnValue("p7", 3, null));
                        parameters.Add(new ColumnValue("p8", 16, null));
                        parameters.Add(new ColumnValue("p9", 6, DateConverter.d()));
                        IBatchCommand batch = (IBatchCommand)transaction;
                        bi extraInfo = new bi();

                        for (int z = 0; z < tables.Length; z++)
                        {
                            String tableCatalog = tables[z].Ha();
                            // When this.i is false and catalog is set, an entry for which
                            // KeywordHelper.nF(tableCatalog, catalog) is false is skipped; the
                            // schema check below does the same with S and schema.
                            if (!this.i && catalog != null)
                            {
                                if (!KeywordHelper.nF(tableCatalog, catalog))
                                {
                                    continue;
                                }
                            }
                            String tableSchema = tables[z].HK();
                            if (!S && schema != null)
                            {
                                if (!KeywordHelper.nF(tableSchema, schema))
                                {
                                    continue;
                                }
                            }
                            // Index stays 1 + z, so skipped entries leave gaps. Example: with
                            // tables[1] skipped out of four, the stored indices are 1, 3 and 4,
                            // and the read order still follows the input.
                            parameters.u(0).T(1 + z);
                            parameters.u(1).T(tableCatalog);
                            parameters.u(2).T(tableSchema);
                            parameters.u(3).T(tables[z].He());
                            parameters.u(4).T(tables[z].HQ());
                            parameters.u(5).T(tables[z].HF());
                            parameters.u(6).T(tables[z].Hm());
                            parameters.u(7).T(tables[z].Ho());
                            parameters.u(8).T(extraInfo.G(tables[z]));
                            batch.VU(insert, parameters);
                            count++;
                        }
                        try
                        {
                            // VK runs only when at least one row was queued, while Va runs in
                            // every case.
                            if (count > 0)
                            {
                                batch.VK();
                            }
                        }
                        finally
                        {
                            batch.Va();
                        }
                    }
                }

                // A single-table call, with table set, leaves the status rows alone, so it cannot
                // mark the whole schema listing as complete or empty.
                if (table == null)
                {
                    String kind = GetTableKind(tableType);
                    String setting;
                    if (kind.Equals("T"))
                    {
                        setting = "Tables";
                    }
                    else
                    {
                        setting = "Views";
                    }
                    Boolean shared = ConnectionParser.Li(I, setting);
                    String statusCatalog;
                    String statusSchema;
                    if (shared)
                    {
                        statusCatalog = null;
                        statusSchema = null;
                        // In shared mode the delete covers every subtype listed in g, and the
                        // inserts below write one row per entry of g, all with null keys and the
                        // same status.
                        executor = statusTable.CreateFilteredCommand(statusCatalog, statusSchema, null, "SCHEMA", g);
                    }
                    else
                    {
                        statusCatalog = v(catalog);
                        statusSchema = k(schema);
                        RowList<String> subTypes = new RowList<String>();
                        subTypes.Add(tableType);
                        executor = statusTable.CreateFilteredCommand(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
                    }

                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }

                    // A null tables array deletes the status rows without writing new ones, so
                    // later reads of this listing find no status at all.
                    if (tables != null)
                    {
                        // Example: tables holds four entries, but all fail the catalog check, so
                        // count is 0 and the status becomes "E" although the input was not empty.
                        String status = tables.Length > 0 && count > 0 ? "F" : "E";
                        if (shared)
                        {
                            for (int z = 0; z < this.g.sB(); z++)
                            {
                                executor = statusTable.CreateInsertCommand(statusCatalog, statusSchema, null, "SCHEMA", this.g.Nx(z), status);
                                try
                                {
                                    executor.Execute(transaction);
                                }
                                finally
                                {
                                    executor.Dispose();
                                }
                            }
                        }
                        else
                        {
                            executor = statusTable.CreateInsertCommand(statusCatalog, statusSchema, null, "SCHEMA", tableType, status);
                            try
                            {
                                executor.Execute(transaction);
                            }
                            finally
                            {
                                executor.Dispose();
                            }
                        }
                    }
                }

                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Replaces cached procedures like H, but without per-row checks. The SCHEMA/PROCEDURE
        /// status is rewritten only when procedure is null, using null keys when Li is true for
        /// "Procedures".
        /// </summary>
        public override void F(String catalog, String schema, String procedure, ProcedureInfo[] procedures)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(statusTable.GetTable());
                cacheTables.Add(objectTable.GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                // Null catalog, schema or procedure drop their conditions, widening the delete of
                // PROCEDURE rows.
                QueryExecutor executor = objectTable.CreateProcedureListCommand(catalog, schema, procedure);
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }

                if (procedures != null && procedures.Length > 0)
                {
                    ParsedStatement insert = objectTable.GetProcedureInsertParams();
                    if (transaction is IBatchCommand)
                    {
                        ColumnBinder parameters = new ColumnBinder(10);
                        parameters.Add(new ColumnValue("p0", 11, null));
                        parameters.Add(new ColumnValue("p1", 16, null));
                        parameters.Add(new ColumnValue("p2", 16, null));
                        parameters.Add(new ColumnValue("p3", 16, null));
                        parameters.Add(new ColumnValue("p4", 16, null));
                        parameters.Add(new ColumnValue("p5", 16, null));
                        parameters.Add(new ColumnValue("p6", 16, null));
                        parameters.Add(new ColumnValue("p7", 6, DateConverter.d()));
                        IBatchCommand batch = (IBatchCommand)transaction;
                        bi extraInfo = new bi();

                        for (int z = 0; z < procedures.Length; z++)
                        {
                            // Procedures are numbered from 1, so procedureSelect's Index ordering
                            // returns them in input order.
                            parameters.u(0).T(1 + z);
                            parameters.u(1).T(procedures[z].S());
                            parameters.u(2).T(procedures[z].M());
                            parameters.u(3).T(procedures[z].A());
                            parameters.u(4).T(procedures[z].n());
                            parameters.u(5).T(procedures[z].X());
                            parameters.u(6).T(extraInfo.G(procedures[z]));
                            batch.VU(insert, parameters);
                        }

                        try
                        {
                            batch.VK();
                        }
                        finally
                        {
                            batch.Va();
                        }
                    }
                }

                if (procedure == null)
                {
                    Boolean shared = ConnectionParser.Li(I, "Procedures");
                    String statusCatalog;
                    String statusSchema;
                    if (shared)
                    {
                        statusCatalog = null;
                        statusSchema = null;
                    }
                    else
                    {
                        statusCatalog = v(catalog);
                        statusSchema = k(schema);
                    }

                    RowList<String> subTypes = new RowList<String>();
                    subTypes.Add("PROCEDURE");

                    executor = statusTable.CreateFilteredCommand(statusCatalog, statusSchema, null, "SCHEMA", subTypes);
                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }

                    // "F" for at least one procedure, "E" for null or empty; per-name calls never
                    // reach this point.
                    String status = procedures != null && procedures.Length > 0 ? "F" : "E";

                    executor = statusTable.CreateInsertCommand(statusCatalog, statusSchema, null, "SCHEMA", "PROCEDURE", status);
                    try
                    {
                        executor.Execute(transaction);
                    }
                    finally
                    {
                        executor.Dispose();
                    }
                }

                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert TableInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Stores one table's columns through SaveColumns inside its own transaction, with Vl and
        /// Vo called around it on the status and column tables.
        /// </summary>
        public override void m(String catalog, String schema, String table, ColumnInfo[] columns)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(statusTable.GetTable());
                cacheTables.Add(columnTable.GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                SaveColumns(transaction, catalog, schema, table, columns);
                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert ColumnInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }

        }

        /// <summary>
        /// Replaces one procedure's cached parameters. It deletes the old rows, batch-inserts the
        /// new ones numbered from 1, deletes the PROCEDURE/PROCEDUREPARAMETERS status row, and
        /// writes "E" for an empty array.
        /// </summary>
        public override void o(String catalog, String schema, String procedure, ProcedureParameterInfo[] procedureParams)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(statusTable.GetTable());
                // The cast selects CacheTableBase.GetTable, which returns the table descriptor;
                // ProcedureParamTable hides that name with a method returning its insert
                // statement.
                cacheTables.Add(((CacheTableBase)procedureParamTable).GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                // Null catalog, schema or procedure add no condition, so the delete of parameter
                // rows widens as SaveColumns' delete does.
                QueryExecutor executor = procedureParamTable.CreateProcedureParamFilterCommand(catalog, schema, procedure);
                try
                {
                    executor.Execute(transaction);
                }
                finally
                {
                    executor.Dispose();
                }

                if (procedureParams != null && procedureParams.Length > 0)
                {
                    // Called on a ProcedureParamTable reference, GetTable resolves to the hiding
                    // method and yields the parameter insert statement.
                    ParsedStatement insert = procedureParamTable.GetTable();
                    if (transaction is IBatchCommand)
                    {
                        // 18 slots: @p0 Index, @p1 Ordinal through @p16 ExtraInfo, and @p17
                        // CreateTime, which gets its value once here, as in SaveColumns; Version
                        // and Edition are constants.
                        ColumnBinder parameters = new ColumnBinder(18);
                        parameters.Add(new ColumnValue("p0", 11, null));
                        parameters.Add(new ColumnValue("p1", 11, null));
                        parameters.Add(new ColumnValue("p2", 16, null));
                        parameters.Add(new ColumnValue("p3", 16, null));
                        parameters.Add(new ColumnValue("p4", 16, null));
                        parameters.Add(new ColumnValue("p5", 16, null));
                        parameters.Add(new ColumnValue("p6", 16, null));
                        parameters.Add(new ColumnValue("p7", 11, null));
                        parameters.Add(new ColumnValue("p8", 11, null));
                        parameters.Add(new ColumnValue("p9", 11, null));
                        parameters.Add(new ColumnValue("p10", 11, null));
                        parameters.Add(new ColumnValue("p11", 11, null));
                        parameters.Add(new ColumnValue("p12", 3, null));
                        parameters.Add(new ColumnValue("p13", 3, null));
                        parameters.Add(new ColumnValue("p14", 16, null));
                        parameters.Add(new ColumnValue("p15", 16, null));
                        parameters.Add(new ColumnValue("p16", 16, null));
                        parameters.Add(new ColumnValue("p17", 6, DateConverter.d()));
                        IBatchCommand batch = (IBatchCommand)transaction;
                        bi extraInfo = new bi();
                        for (int z = 0; z < procedureParams.Length; z++)
                        {
                            ProcedureParameterInfo parameter = procedureParams[z];
                            parameters.u(0).T(1 + z);
                            parameters.u(1).T(parameter.b());
                            parameters.u(2).T(parameter.i());
                            parameters.u(3).T(parameter.W());
                            parameters.u(4).T(parameter.T());
                            parameters.u(5).T(parameter.p());
                            parameters.u(6).T(parameter.A());
                            parameters.u(7).T(parameter.k());
                            parameters.u(8).T(parameter.M());
                            parameters.u(9).T(parameter.L());
                            parameters.u(10).T(parameter.R());
                            parameters.u(11).T(parameter.bQ());
                            parameters.u(12).T(parameter.bb());
                            parameters.u(13).T(parameter.bi());
                            parameters.u(14).T(parameter.bW());
                            parameters.u(15).T(parameter.bC());
                            parameters.u(16).T(extraInfo.G(parameter));
                            batch.VU(insert, parameters);
                        }

                        try
                        {
                            batch.VK();
                        }
                        finally
                        {
                            batch.Va();
                        }
                    }
                }

                String catalogName = v(catalog);
                String schemaName = k(schema);

                QueryExecutor statusExecutor;
                // With Li true for "SPParameters", a single status row with null keys stands for
                // all procedures, as Cs expects when it looks the status up.
                Boolean shared = ConnectionParser.Li(I, "SPParameters");
                if (shared)
                {
                    statusExecutor = statusTable.CreateSelectCommand(null, null, null, "PROCEDURE", new String[] { "PROCEDUREPARAMETERS" });
                }
                else
                {
                    statusExecutor = statusTable.CreateSelectCommand(catalogName, schemaName, procedure, "PROCEDURE", new String[] { "PROCEDUREPARAMETERS" });
                }

                try
                {
                    statusExecutor.Execute(transaction);
                }
                finally
                {
                    statusExecutor.Dispose();
                }

                // An empty array writes "E"; a non-empty one leaves no status row, since Cs then
                // returns the rows themselves.
                if (procedureParams.Length == 0)
                {
                    if (shared)
                    {
                        statusExecutor = statusTable.CreateInsertCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                    }
                    else
                    {
                        statusExecutor = statusTable.CreateInsertCommand(catalogName, schemaName, procedure, "PROCEDURE", "PROCEDUREPARAMETERS", "E");
                    }

                    try
                    {
                        statusExecutor.Execute(transaction);
                    }
                    finally
                    {
                        statusExecutor.Dispose();
                    }
                }

                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if(X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert SpParameterInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }

        }

        /// <summary>
        /// Stores one table's indexes through SaveIndexes inside its own transaction, with Vl and
        /// Vo called around it on the status and index tables.
        /// </summary>
        public override void z(String catalog, String schema, String table, IndexInfo[] indexes)
        {
            Transaction transaction = GetWriteTransaction();

            try
            {
                transaction.VB();
            }
            catch (Exception ex)
            {
                throw new ProviderException("DbMetadataStorage", "Error while beginning transaction: " + KeywordHelper.WA(ex), ex);
            }

            try
            {
                RowList<ClientInfo> cacheTables = new RowList<ClientInfo>();
                cacheTables.Add(this.statusTable.GetTable());
                cacheTables.Add(indexTable.GetTable());
                try
                {
                    ((CacheProvider)(object)transaction).Vl(cacheTables, CacheProvider.auk);
                }
                catch (Exception)
                {
                }

                SaveIndexes(transaction, catalog, schema, table, indexes);
                try
                {
                    ((CacheProvider)(object)transaction).Vo();
                }
                catch (Exception)
                {
                }

                transaction.Vt();
            }
            catch (Exception ex)
            {
                if (X != null)
                {
                    X.CI(1, "DbMetadataStorage", "Error while insert IndexInfo into the cache database. " + KeywordHelper.WA(ex));
                }

                try
                {
                    transaction.VP();
                }
                catch (Exception)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", "Error while rollback transaction. " + KeywordHelper.WA(ex));
                    }
                }

                throw;
            }

        }

        /// <summary>
        /// Index counterpart of SaveColumns. The delete, batch insert, status delete and "E" insert
        /// run in the same order inside the caller's transaction, which it neither begins nor
        /// commits.
        /// </summary>
        private void SaveIndexes(Transaction transaction, String catalog, String schema, String table, IndexInfo[] indexes)
        {
            // Inherited from ColumnTable, this delete uses IndexTable's columnFilter with
            // CatalogName, SchemaName and TableName conditions, each dropped when its argument is
            // null.
            QueryExecutor executor = indexTable.CreateColumnFilterCommand(catalog, schema, table);
            try
            {
                executor.Execute(transaction);
            }
            finally
            {
                executor.Dispose();
            }

            if (indexes != null && indexes.Length > 0)
            {
                ParsedStatement insert = indexTable.GetColumnInsertParams();
                if (transaction is IBatchCommand)
                {
                    // 13 slots: @p0 Index, @p1 Ordinal through @p11 ExtraInfo, and @p12
                    // CreateTime, which gets its value once so every row of the call shares it.
                    ColumnBinder parameters = new ColumnBinder(13);
                    parameters.Add(new ColumnValue("p0", 11, null));
                    parameters.Add(new ColumnValue("p1", 11, null));
                    parameters.Add(new ColumnValue("p2", 16, null));
                    parameters.Add(new ColumnValue("p3", 16, null));
                    parameters.Add(new ColumnValue("p4", 16, null));
                    parameters.Add(new ColumnValue("p5", 16, null));
                    parameters.Add(new ColumnValue("p6", 16, null));
                    parameters.Add(new ColumnValue("p7", 16, null));
                    parameters.Add(new ColumnValue("p8", 3, null));
                    parameters.Add(new ColumnValue("p9", 3, null));
                    parameters.Add(new ColumnValue("p10", 11, null));
                    parameters.Add(new ColumnValue("p11", 16, null));
                    parameters.Add(new ColumnValue("p12", 6, DateConverter.d()));
                    IBatchCommand batch = (IBatchCommand)transaction;
                    bi extraInfo = new bi();

                    for (int z = 0; z < indexes.Length; z++)
                    {
                        IndexInfo index = indexes[z];
                        // Index is z here, so the first index is stored with 0, where the other
                        // writers start at 1; the select still orders by it, keeping the input
                        // order.
                        parameters.u(0).T(z);
                        parameters.u(1).T(index.p());
                        parameters.u(2).T(index.W());
                        parameters.u(3).T(index.X());
                        parameters.u(4).T(index.q());
                        parameters.u(5).T(index.f());
                        parameters.u(6).T(index.k());
                        parameters.u(7).T(index.O());
                        parameters.u(8).T(index.A());
                        parameters.u(9).T(index.S());
                        parameters.u(10).T(index.E());
                        parameters.u(11).T(extraInfo.G(index));
                        batch.VU(insert, parameters);
                    }

                    try
                    {
                        batch.VK();
                    }
                    finally
                    {
                        batch.Va();
                    }
                }
            }

            String catalogName = v(catalog);
            String schemaName = k(schema);
            // The status row is keyed by this table whatever Li returns for "Indexes"; r also
            // reaches this point with a null array and so only deletes.
            QueryExecutor statusExecutor = statusTable.CreateSelectCommand(catalogName, schemaName, table, "TABLE", new String[] { "INDEX" });
            try
            {
                statusExecutor.Execute(transaction);
            }
            finally
            {
                statusExecutor.Dispose();
            }

            if (indexes != null && indexes.Length == 0)
            {
                statusExecutor = statusTable.CreateInsertCommand(catalogName, schemaName, table, "TABLE", "INDEX", "E");
                try
                {
                    statusExecutor.Execute(transaction);
                }
                finally
                {
                    statusExecutor.Dispose();
                }
            }
        }

        public override long gI() 
        {
            return NumericBounds.Zero | NumericBounds.One;
        }

        /// <summary>
        /// Returns the lock object for one metadata key from the ObjectCache shared by all storages
        /// with the same J.
        /// </summary>
        public override Object Vj(String objectType, String catalog, String schema, String name)
        {
            if (this.objectCache == null)
            {
                // Double-checked: the first ContainsKey avoids taking the lock once the entry
                // exists, and the second, under the lock, keeps two threads from both adding an
                // ObjectCache for the same J.
                if (!objectCaches.ContainsKey(this.J))
                {
                    lock (objectCaches)
                    {
                        if (!objectCaches.ContainsKey(this.J))
                        {
                            objectCaches.L(this.J, new ObjectCache(this.I));
                        }
                    }
                }

                this.objectCache = objectCaches.L(this.J);
            }

            return objectCache.GetObject(objectType, catalog, schema, name);
        }

        /// <summary>
        /// Same lazy lookup as Vj, but GetLockObject returns one object per ObjectCache whatever
        /// the arguments, so all VV callers with the same J share one lock.
        /// </summary>
        public override Object VV(String objectType, String catalog, String schema, String name)
        {
            if (this.objectCache == null)
            {
                if (!objectCaches.ContainsKey(this.J))
                {
                    lock (objectCaches)
                    {
                        if (!objectCaches.ContainsKey(this.J))
                        {
                            objectCaches.L(this.J, new ObjectCache(this.I));
                        }
                    }
                }

                this.objectCache = objectCaches.L(this.J);
            }

            return objectCache.GetLockObject(objectType, catalog, schema, name);
        }

        /// <summary>
        /// Gives every cache table the expiry from DbCacheExpireTime and checks each table for
        /// columns through context.z. The missing ones are created on the write transaction in a
        /// single begin and commit.
        /// </summary>
        private void CreateCacheTables(ProviderContext context, CacheTableBase[] tables)
        {
            long expireTime = 0;
            // DbCacheExpireTime is in minutes and defaults to 0; a value of 0 or less leaves
            // expireTime at 0, which turns CheckExpiry off. Example: 5 gives 5 * 60 * 1000 =
            // 300000 ms.
            long minutes = I.GetIntSetting("DbCacheExpireTime", 0);
            if (minutes > 0)
            {
                expireTime = minutes * 60 * 1000;
            }

            RowList<CacheTableBase> missing = new RowList<CacheTableBase>();
            for (int z = 0; z < tables.Length; z++)
            {
                Boolean exists = false;
                CacheTableBase table = tables[z];
                table.SetExpireTime(expireTime);
                try
                {
                    // A table counts as present only when z returns at least one column. An
                    // exception is reported as a warning through X.CI when X is set, and the table
                    // is treated as missing.
                    ColumnInfo[] columns = context.z(table.GetTable().f(), table.GetTable().R(), table.GetTable().v());
                    exists = columns != null && columns.Length > 0;
                }
                catch (Exception ex)
                {
                    if(X != null)
                    {
                        X.CI(2, "DbMetadataStorage", "Warning. It's unable to find the table " + table.GetTable().X() + ". \r\n" + KeywordHelper.WA(ex));
                    }
                }
                if (exists == false)
                {
                    if (missing == null)
                    {
                        missing = new RowList<CacheTableBase>();
                    }

                    missing.Add(table);
                }
            }

            // missing is created before the loop and never null here, so a write transaction is
            // begun and committed on every call, with no statements run when all tables exist.
            if (missing != null)
            {
                Transaction transaction = GetWriteTransaction();

                try
                {
                    transaction.VB();
                }
                catch (Exception ex)
                {
                    throw new DD("DbMetadataStorage", "Unable to create cache tables. " + KeywordHelper.WA(ex), ex);
                }

                try
                {
                    for (int z = 0; z < missing.sB(); z++)
                    {
                        CacheTableBase table = missing.Nx(z);
                        // table is typed CacheTableBase, so this binds to the base
                        // CreateRowsCommand, which runs the statement built from the column
                        // definitions, not to ObjectTable's hiding method that returns its schema
                        // insert.
                        QueryExecutor executor = table.CreateRowsCommand();
                        try
                        {
                            executor.Execute(transaction);
                        }
                        finally
                        {
                            executor.Dispose();
                        }
                    }
                    transaction.Vt();
                }
                catch (Exception ex)
                {
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", KeywordHelper.WA(ex));
                    }

                    try
                    {
                        transaction.VP();
                    }
                    catch (Exception)
                    {
                        if (X != null)
                        {
                            X.CI(1, "DbMetadataStorage", KeywordHelper.WA(ex));
                        }
                    }

                    // Any failure is reported, rolled back and wrapped in DD, so gV fails when the
                    // tables cannot be created.
                    throw new DD("DbMetadataStorage", "Unable to create cache tables. " + KeywordHelper.WA(ex), ex);
                }
            }
        }

        /// <summary>
        /// Returns "T" when KeywordHelper.nW(this.L, tableType) is above -1 and "V" otherwise;
        /// callers use it only to choose between the "Tables" and "Views" settings.
        /// </summary>
        private String GetTableKind(String tableType)
        {
            if (KeywordHelper.nW(this.L, tableType) > -1)
            {
                return "T";
            }
            return "V";
        }

        /// <summary>
        /// Returns the Status of the first row matching all five keys on readTransaction, or null
        /// when none matches. Null keys match only rows whose column is null, never any value.
        /// </summary>
        private String GetStatus(String catalog, String schema, String name, String type, String subType)
        {
            QueryExecutor executor = statusTable.CreateLookupCommand(catalog, schema, name, type, subType);
            try
            {
                IRowSet rows = executor.Execute(readTransaction);
                if (rows.MoveNext())
                {
                    // The value is read and returned before the finally block disposes the
                    // executor and closes the row set.
                    return (String)rows.GetValueAs(0, 16);
                }
            }
            finally
            {
                executor.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Looks up the status row that holds a shared result, where catalog, schema and name are
        /// all null. Only "Catalogs", "Schemas", "Tables", "Columns", "Procedures", "SPParameters"
        /// and "Indexes" are handled; any other kind throws.
        /// </summary>
        private String GetSharedStatus(String kind, String subType, String unused)
        {
            QueryExecutor executor;
            if (kind.Equals("Catalogs"))
            {
                executor = statusTable.CreateLookupCommand(null, null, null, "Root", "CATALOG");
            }
            else if (kind.Equals("Schemas"))
            {
                executor = statusTable.CreateLookupCommand(null, null, null, "Catalog", "SCHEMA");
            }
            else if (kind.Equals("Tables"))
            {
                // Only this branch uses subType; Q passes the table type, matching the SCHEMA rows
                // that H writes per type.
                executor = statusTable.CreateLookupCommand(null, null, null, "SCHEMA", subType);
            }
            else if (kind.Equals("Columns"))
            {
                executor = statusTable.CreateLookupCommand(null, null, null, "TABLE", "COLUMNS");
            }
            else if (kind.Equals("Procedures"))
            {
                executor = statusTable.CreateLookupCommand(null, null, null, "SCHEMA", "PROCEDURE");
            }
            else if (kind.Equals("SPParameters"))
            {
                executor = statusTable.CreateLookupCommand(null, null, null, "PROCEDURE", "PROCEDUREPARAMETERS");
            }
            else if (kind.Equals("Indexes"))
            {
                executor = statusTable.CreateLookupCommand(null, null, null, "TABLE", "INDEX");
            }
            else
            {
                throw new Exception("Unsupported.");
            }

            try
            {
                IRowSet rows = executor.Execute(readTransaction);
                if (rows.MoveNext())
                {
                    return (String)rows.GetValueAs(0, 16);
                }
            }
            finally
            {
                executor.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Opens writeTransaction on first use and returns it to every later writer. When VD().m is
        /// false it reports and throws ProviderException, and it calls Vz(false), whose failure is
        /// reported as being unable to disable auto-commit.
        /// </summary>
        private Transaction GetWriteTransaction()
        {
            if (writeTransaction == null)
            {
                try
                {
                    writeTransaction = I.CreateCache(true);
                    writeTransaction.VH();
                }
                catch (Exception ex)
                {
                    throw new ProviderException("DbMetadataStorage", "Error while connect to the write realDb: " + KeywordHelper.WA(ex), ex);
                }

                if (!writeTransaction.VD().m)
                {
                    String message = "The realDB doesn't support transaction! The metadata cache failed!";
                    if (X != null)
                    {
                        X.CI(1, "DbMetadataStorage", message);
                    }
                    throw new ProviderException("DbMetadataStorage", message);
                }

                try
                {
                    writeTransaction.Vz(false);
                }
                catch (Exception ex)
                {
                    throw new ProviderException("DbMetadataStorage", "Unable to disable the auto-commit feature. " + KeywordHelper.WA(ex), ex);
                }
            }
            return writeTransaction;
        }

        /// <summary>
        /// Status table with six VARCHAR columns. Its delete and lookup treat null keys as IsNull
        /// tests, so a null key addresses only rows stored with null, unlike the object, column and
        /// index filters, where a null argument drops the condition.
        /// </summary>
        internal sealed class CatalogTable : CacheTableBase
        {
            readonly QueryCommand statusSelect;
            readonly InsertCommand statusInsert;
            readonly DeleteCommand statusDelete;

            public CatalogTable(ClientInfo table) 
            {
                // Initialize must come before the Add calls, because it creates the
                // columnDefinitions list they fill.
                this.Initialize(table, 6);
                columnDefinitions.Add(CreateColumnDefinition("Catalog", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Schema", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("SubType", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Status", "VARCHAR", "5"));

                // statusSelect names only the table and the Status column; CreateLookupCommand
                // adds the key conditions on each call.
                this.statusSelect = BuildSearchStatement(new String[]{"Status"}, null, null, null);
                // The names array drives BuildStatement, so each name takes the value at the same
                // position: Catalog gets @p0 and Status gets @p5.
                statusInsert = BuildStatement(new String[] { "Catalog", "Schema", "Name", "Type", "SubType", "Status" }, 
                    new Object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6") });
                statusDelete = BuildFilteredStatement(null, null);
            }

            /// <summary>
            /// Binds the six values by name, p0 to p5, matching the placeholders in statusInsert's
            /// value list.
            /// </summary>
            public QueryExecutor CreateInsertCommand(String catalog, String schema, String name, String type, String subType, String status)
            {
                ColumnBinder parameters = new ColumnBinder(6);
                parameters.Add(new ColumnValue("p0", catalog));
                parameters.Add(new ColumnValue("p1", schema));
                parameters.Add(new ColumnValue("p2", name));
                parameters.Add(new ColumnValue("p3", type));
                parameters.Add(new ColumnValue("p4", subType));
                parameters.Add(new ColumnValue("p5", status));
                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statusInsert), parameters);
                return executor;
            }

            /// <summary>
            /// Converts the subtype list with J and hands it to CreateSelectCommand, so this also
            /// deletes; a null list means no SubType condition at all.
            /// </summary>
            public QueryExecutor CreateFilteredCommand(String catalog, String schema, String name, String type, RowList<String> subTypes)
            {
                String[] values = null;
                if (subTypes != null)
                {
                    values = subTypes.J();
                }
                QueryExecutor executor = this.CreateSelectCommand(catalog, schema, name, type, values);
                return executor;
            }
            /// <summary>
            /// Builds a DELETE on the status table, not a select. Type must equal type; a single
            /// subtype becomes an Equal test and several an In test; null catalog, schema and name
            /// become IsNull tests.
            /// </summary>
            public QueryExecutor CreateSelectCommand(String catalog, String schema, String name, String type, String[] subTypes)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(statusDelete.sK());
                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(new BinaryExpression(new ColumnNode("Type"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, type)));
                if (subTypes != null)
                {
                    // Example: { "COLUMNS" } gives an Equal test on SubType, while H's shared
                    // branch passes every entry of g and gets a single In condition over them.
                    if (subTypes.Length == 1)
                    {
                        conditions.Add(new BinaryExpression(new ColumnNode("SubType"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, subTypes[0])));
                    }
                    else
                    {
                        EntityLink[] values = new EntityLink[subTypes.Length];
                        for (int z = 0; z < subTypes.Length; z++)
                        {
                            values[z] = new ValueExpression(FieldKind.String, subTypes[z]);
                        }
                        conditions.Add(new BinaryExpression(new ColumnNode("SubType"), ComparisonOperator.In, new ConstantExpression(values)));
                    }
                }
                // Null keys match IsNull rather than any value, so deleting the shared all-null
                // row leaves per-table rows in place, and a per-table delete leaves the shared row
                // in place.
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Catalog"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                else
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Catalog"), ComparisonOperator.IsNull, new ValueExpression(ColumnMapping.J())));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Schema"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                else
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Schema"), ComparisonOperator.IsNull, new ValueExpression(ColumnMapping.J())));
                }
                if (name != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, name)));
                }
                else
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.IsNull, new ValueExpression(ColumnMapping.J())));
                }

                if (conditions.sB() > 0)
                {
                    statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                }

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statement), new ColumnBinder());
                return executor;
            }
            /// <summary>
            /// Builds a select of Status with the same exact-match rules as the delete: null keys
            /// become IsNull tests, and Type and SubType are always compared with Equal.
            /// </summary>
            public QueryExecutor CreateLookupCommand(String catalog, String schema, String name, String type, String subType)
            {
                QueryCommand query = new QueryCommand();
                // A new QueryCommand is built per call from statusSelect's parts, so the
                // conditions are set on the new query and statusSelect keeps no filter.
                query.NQ(statusSelect.sK());
                query.ND(statusSelect.se());

                RowList<Expression> conditions = new RowList<Expression>();
                if (catalog == null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Catalog"), ComparisonOperator.IsNull, new ValueExpression(ColumnMapping.J())));
                }
                else
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Catalog"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }

                if (schema == null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Schema"), ComparisonOperator.IsNull, new ValueExpression(ColumnMapping.J())));
                }
                else
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Schema"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }

                if (name == null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.IsNull, new ValueExpression(ColumnMapping.J())));
                }
                else
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, name)));
                }
                conditions.Add(new BinaryExpression(new ColumnNode("Type"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, type)));
                conditions.Add(new BinaryExpression(new ColumnNode("SubType"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, subType)));
                query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                QueryExecutor executor = new QueryExecutor(new ParsedStatement(query), new ColumnBinder());
                return executor;
            }
        }

        /// <summary>
        /// One table for catalogs, schemas, tables and procedures. Each kind has a select, a delete
        /// and an insert whose ObjectType filter or constant keeps the kinds apart; every select
        /// orders by Index and puts CreateTime first.
        /// </summary>
        internal sealed class ObjectTable : CacheTableBase
        {
            readonly QueryCommand catalogSelect;
            readonly QueryCommand schemaSelect;
            readonly QueryCommand tableSelect;
            readonly QueryCommand procedureSelect;
            readonly DeleteCommand catalogDelete;
            readonly DeleteCommand schemaDelete;
            readonly DeleteCommand tableDelete;
            readonly DeleteCommand procedureDelete;
            readonly InsertCommand catalogInsert;
            readonly InsertCommand schemaInsert;
            readonly InsertCommand tableInsert;
            readonly InsertCommand procedureInsert;

            public ObjectTable(ClientInfo table)
            {
                this.Initialize(table, 14);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INT", null));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Name", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Type", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Properties", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Remark", "VARCHAR", "2000"));
                columnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("Description", "VARCHAR", "2000"));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "VARCHAR", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("ObjectType", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

                // CreateTime is position 0 in every select of this class, the position the readers
                // pass to CheckExpiry.
                catalogSelect = BuildSearchStatement(new String[] { "CreateTime", "Name", "ExtraInfo", "ObjectType" }, new String[] { "ObjectType" }, new String[] { "CATALOG" }, new String[] { "Index" });
                catalogDelete = BuildFilteredStatement(new String[] { "ObjectType" }, new String[] { "CATALOG" });
                // BuildStatement turns the string "CATALOG" into a constant, so only Index, Name,
                // ExtraInfo and CreateTime are bound, @p0 to @p3, matching UY's four slots.
                catalogInsert = BuildStatement(new String[] { "Index", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" },
                new Object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), "CATALOG", new ValueExpression("@p3"), version, edition });

                schemaSelect = BuildSearchStatement(new String[] { "CreateTime", "CatalogName", "Name", "ExtraInfo", "ObjectType" }, new String[] { "ObjectType" }, new String[] { "SCHEMA" }, new String[] { "Index" });
                schemaDelete = BuildFilteredStatement(new String[] { "ObjectType" }, new String[] { "SCHEMA" });
                // @p0 to @p4 match Co's five slots; the constant "SCHEMA" fills ObjectType.
                schemaInsert = BuildStatement(new String[] { "Index", "CatalogName", "Name", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" },
                new Object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), "SCHEMA", new ValueExpression("@p4"), version, edition });

                tableSelect = BuildSearchStatement(new String[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType" }, new String[] { "ObjectType" }, new String[] { "TABLE" }, new String[] { "Index" });
                tableDelete = BuildFilteredStatement(new String[] { "ObjectType" }, new String[] { "TABLE" });
                // @p0 to @p9 match H's ten slots, with IsHidden at @p7, ExtraInfo at @p8 and
                // CreateTime at @p9.
                tableInsert = BuildStatement(new String[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Properties", "Remark", "IsHidden", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" },
                new Object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), new ValueExpression("@p7"), new ValueExpression("@p8"), "TABLE", new ValueExpression("@p9"), version, edition });

                procedureSelect = BuildSearchStatement(new String[] { "CreateTime", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo" }, new String[] { "ObjectType" }, new String[] { "PROCEDURE" }, new String[] { "Index" });
                procedureDelete = BuildFilteredStatement(new String[] { "ObjectType" }, new String[] { "PROCEDURE" });
                // @p0 to @p7 match F's eight bound slots, with ExtraInfo at @p6 and CreateTime at
                // @p7.
                procedureInsert = BuildStatement(new String[] { "Index", "CatalogName", "SchemaName", "Name", "Type", "Description", "ExtraInfo", "ObjectType", "CreateTime", "Version", "Edition" },
                new Object[] { new ValueExpression("@p0"), new ValueExpression("@p1"), new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), new ValueExpression("@p5"), new ValueExpression("@p6"), "PROCEDURE", new ValueExpression("@p7"), version, edition });
            }

            /// <summary>
            /// Runs catalogSelect as built, returning every CATALOG row in Index order.
            /// </summary>
            public QueryExecutor CreateObjectsCommand()
            {
                QueryExecutor executor = new QueryExecutor(new ParsedStatement(catalogSelect), new ColumnBinder(0));
                return executor;
            }

            /// <summary>
            /// Adds a CatalogName condition to schemaSelect's own ObjectType filter when catalog is
            /// set, on a new QueryCommand, so the stored template keeps no per-call filter.
            /// </summary>
            public QueryExecutor CreateSchemaObjectsCommand(String catalog)
            {
                QueryCommand query = new QueryCommand();
                query.NQ(this.schemaSelect.sK());
                query.ND(this.schemaSelect.se());

                RowList<Expression> conditions = new RowList<Expression>();
                if (this.schemaSelect.sQ() != null)
                {
                    conditions.Add(this.schemaSelect.sQ());
                }
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }

                query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                query.No(this.schemaSelect.HH());

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(query), new ColumnBinder(0));
                return executor;
            }

            /// <summary>
            /// Catalog, schema and name are optional filters; Type is always compared, so a null
            /// type is compared as null as well.
            /// </summary>
            public QueryExecutor CreateTableListCommand(string catalog, string schema, string name, string type)
            {
                QueryCommand query = new QueryCommand();
                query.NQ(tableSelect.sK());
                query.ND(tableSelect.se());

                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(tableSelect.sQ());
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                if (name != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, name)));
                }
                conditions.Add(new BinaryExpression(new ColumnNode("Type"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, type)));
                query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                query.No(tableSelect.HH());

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(query), new ColumnBinder(0));
                return executor;
            }
            public QueryExecutor CreateProcedureCommand(string catalog, string schema, string name)
            {
                QueryCommand query = new QueryCommand();
                query.NQ(this.procedureSelect.sK());
                query.ND(this.procedureSelect.se());

                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(this.procedureSelect.sQ());

                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                if (name != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, name)));
                }

                query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                query.No(this.procedureSelect.HH());

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(query), new ColumnBinder(0));
                return executor;
            }

            /// <summary>
            /// Deletes every CATALOG row, since UY always replaces the whole list.
            /// </summary>
            public QueryExecutor CreateCatalogCommand()
            {
                QueryExecutor executor = new QueryExecutor(new ParsedStatement(catalogDelete), new ColumnBinder());
                return executor;
            }

            /// <summary>
            /// Keeps the SCHEMA filter and adds CatalogName only when catalog is set, so a null
            /// catalog removes every schema row.
            /// </summary>
            public QueryExecutor CreateSchemaCommand(string catalog)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(schemaDelete.sK());
                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(schemaDelete.sQ());
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statement), new ColumnBinder());
                return executor;
            }

            /// <summary>
            /// Starts from the TABLE filter; type, catalog, schema and name each add a condition
            /// only when not null, so every null widens the delete.
            /// </summary>
            public QueryExecutor CreateTableCommand(string catalog, string schema, string name, string type)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(tableDelete.sK());
                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(tableDelete.sQ());
                if (type != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Type"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, type)));
                }
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                if (name != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, name)));
                }
                statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statement), new ColumnBinder());
                return executor;
            }
            /// <summary>
            /// Starts from the PROCEDURE filter and adds catalog, schema and name conditions only
            /// for non-null arguments.
            /// </summary>
            public QueryExecutor CreateProcedureListCommand(String catalog, String schema, String name)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(procedureDelete.sK());
                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(procedureDelete.sQ());
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                if (name != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("Name"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, name)));
                }
                statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statement), new ColumnBinder());
                return executor;
            }

            /// <summary>
            /// Each call wraps the shared catalogInsert in a new ParsedStatement that UY hands to
            /// the batch.
            /// </summary>
            public ParsedStatement GetCatalogInsertParams()
            {
                ParsedStatement statement = new ParsedStatement(this.catalogInsert);
                return statement;
            }

            /// <summary>
            /// Hides CacheTableBase.CreateRowsCommand with a different return type; only calls
            /// through an ObjectTable reference, as in Co, reach this one.
            /// </summary>
            public new ParsedStatement CreateRowsCommand()
            {
                ParsedStatement statement = new ParsedStatement(this.schemaInsert);
                return statement;
            }
            public ParsedStatement GetTableInsertParams()
            {
                ParsedStatement statement = new ParsedStatement(tableInsert);
                return statement;
            }

            public ParsedStatement GetProcedureInsertParams()
            {
                ParsedStatement statement = new ParsedStatement(this.procedureInsert);
                return statement;
            }

            /// <summary>
            /// Builds CatalogInfo from Name and ExtraInfo per row and checks expiry once, on the
            /// first row; with no rows, CheckExpiry is never called.
            /// </summary>
            public CatalogInfo[] ReadCatalogs(IRowSet rows)
            {
                RowList<CatalogInfo> catalogs = new RowList<CatalogInfo>();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        // Only the first row's CreateTime is checked; the rows of one store share
                        // it, since each writer gives its CreateTime slot a value once per batch.
                        CheckExpiry(rows.GetValueAs(0, 6));
                        first = false;
                    }
                    String name = (String)rows.GetValueAs(1, 16);
                    String extra = (String)rows.GetValueAs(2, 16);
                    catalogs.Add(new CatalogInfo(name, extraInfo.J(extra)));
                }
                return catalogs.J();
            }
            /// <summary>
            /// Reads catalog, name and ExtraInfo at positions 1 to 3, after CreateTime at position
            /// 0.
            /// </summary>
            public SchemaInfo2[] ReadSchemas(IRowSet rows)
            {
                RowList<SchemaInfo2> schemas = new RowList<SchemaInfo2>();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        CheckExpiry(rows.GetValueAs(0, 6));
                        first = false;
                    }
                    String catalog = (String)rows.GetValueAs(1, 16);
                    String name = (String)rows.GetValueAs(2, 16);
                    String extra = (String)rows.GetValueAs(3, 16);
                    schemas.Add(new SchemaInfo2(catalog, name, extraInfo.J(extra)));
                }
                return schemas.J();
            }
            /// <summary>
            /// Reads positions 1 to 8 in the order of tableSelect; IsHidden at position 7 is cast
            /// to Boolean and ExtraInfo at position 8 goes through J.
            /// </summary>
            public TableInfo[] ReadTables(IRowSet rows)
            {
                RowList<TableInfo> tables = new RowList<TableInfo>();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        CheckExpiry(rows.GetValueAs(0, 6));
                        first = false;
                    }
                    String catalog = (String)rows.GetValueAs(1, 16);
                    String schema = (String)rows.GetValueAs(2, 16);
                    String name = (String)rows.GetValueAs(3, 16);
                    String type = (String)rows.GetValueAs(4, 16);
                    String properties = (String)rows.GetValueAs(5, 16);
                    String remark = (String)rows.GetValueAs(6, 16);
                    Boolean hidden = (Boolean)rows.GetValueAs(7, 3);
                    String extra = (String)rows.GetValueAs(8, 16);
                    tables.Add(new TableInfo(catalog, schema, name, type, properties, remark, hidden, extraInfo.J(extra)));
                }
                return tables.J();
            }

            /// <summary>
            /// Reads positions 1 to 6 of procedureSelect after the expiry check on position 0.
            /// </summary>
            public ProcedureInfo[] ReadProcedures(IRowSet rows)
            {
                RowList<ProcedureInfo> procedures = new RowList<ProcedureInfo>();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        CheckExpiry(rows.GetValueAs(0, 6));
                        first = false;
                    }
                    String catalog = (String)rows.GetValueAs(1, 16);
                    String schema = (String)rows.GetValueAs(2, 16);
                    String name = (String)rows.GetValueAs(3, 16);
                    String type = (String)rows.GetValueAs(4, 16);
                    String description = (String)rows.GetValueAs(5, 16);
                    String extra = (String)rows.GetValueAs(6, 16);
                    procedures.Add(new ProcedureInfo(catalog, schema, name, type, description, extraInfo.J(extra)));
                }
                return procedures.J();
            }
        }

        /// <summary>
        /// Column cache table and base of IndexTable. Its builders read the protected fields
        /// columnSelect, columnFilter and columnInsert, so a subclass retargets them by assigning
        /// those fields.
        /// </summary>
        internal class ColumnTable : CacheTableBase
        {
            protected QueryCommand columnSelect;
            protected DeleteCommand columnFilter;
            protected InsertCommand columnInsert;


            /// <summary>
            /// Lets IndexTable skip this class's public constructor, so no column layout is built
            /// only to be replaced.
            /// </summary>
            protected ColumnTable() { }
            public ColumnTable(ClientInfo table)
            {
                // The layout declares 26 columns, while the select and insert below name 23 of
                // them.
                this.Initialize(table, 26);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("TableName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("BinaryDataType", "INTEGER", "10"));
                columnDefinitions.Add(CreateColumnDefinition("IsDbGenerated", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsOwnedByDB", "BIT", "512"));
                columnDefinitions.Add(CreateColumnDefinition("IsHidden", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsReadonly", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsKey", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("IsAutoIncrement", "BIT", "5"));
                columnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Description", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("Reference", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "VARCHAR", "5000"));
                columnDefinitions.Add(CreateColumnDefinition("TableType", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

                // Ordinal is position 0 and CreateTime position 20 in this select, the positions
                // ReadColumns relies on.
                columnSelect = BuildSearchStatement(new String[] {
                    "Ordinal","CatalogName","SchemaName","TableName","ColumnName"
                    ,"ColumnSize","Precision","Scale","DataType","BinaryDataType"
                    ,"IsDbGenerated","IsOwnedByDB","IsHidden","IsNullable","IsReadonly"
                    ,"IsKey","IsAutoIncrement","Description","Reference","ExtraInfo"
                    ,"CreateTime","Version","Edition"},
                                        null, null, null);
                columnFilter = BuildFilteredStatement(null, null);
                columnInsert = BuildStatement(new String[] {
                    "Ordinal","CatalogName","SchemaName","TableName","ColumnName"
                    ,"ColumnSize","Precision","Scale","DataType","BinaryDataType"
                    ,"IsDbGenerated","IsOwnedByDB","IsHidden","IsNullable","IsReadonly"
                    ,"IsKey","IsAutoIncrement","Description","Reference","ExtraInfo"
                    ,"CreateTime","Version","Edition"
                },
                new Object[] { 
                    new ValueExpression("@p0"), new ValueExpression("@p1"),  new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"), 
                    new ValueExpression("@p5"), new ValueExpression("@p6"),  new ValueExpression("@p7"), new ValueExpression("@p8"), new ValueExpression("@p9"), 
                    new ValueExpression("@p10"),new ValueExpression("@p11"), new ValueExpression("@p12"),new ValueExpression("@p13"), new ValueExpression("@p14"), 
                    new ValueExpression("@p15"),new ValueExpression("@p16"), new ValueExpression("@p17"),new ValueExpression("@p18"), new ValueExpression("@p19"), 
                    new ValueExpression("@p20"),version, edition
                });
            }

            /// <summary>
            /// With all three arguments null, no filter is set and every row of the table is read.
            /// </summary>
            public QueryExecutor CreateColumnSelectCommand(String catalog, String schema, String table)
            {
                QueryCommand query = new QueryCommand();
                query.NQ(this.columnSelect.sK());
                query.ND(this.columnSelect.se());

                RowList<Expression> conditions = new RowList<Expression>();
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }

                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }

                if (table != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("TableName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, table)));
                }

                if (conditions.sB() > 0)
                {
                    query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                }

                query.No(this.columnSelect.HH());

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(query), new ColumnBinder());
                return executor;
            }

            /// <summary>
            /// Each null argument drops its condition, so the delete widens; SaveColumns and
            /// SaveIndexes pass their raw arguments.
            /// </summary>
            public QueryExecutor CreateColumnFilterCommand(String catalog, String schema, String table)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(this.columnFilter.sK());
                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(this.columnFilter.sQ());
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                if (table != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("TableName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, table)));
                }
                statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statement), new ColumnBinder());
                return executor;
            }

            public ParsedStatement GetColumnInsertParams()
            {
                ParsedStatement statement = new ParsedStatement(columnInsert);
                return statement;
            }

            /// <summary>
            /// ColumnInfo takes dataType and binaryDataType before columnSize, precision and scale,
            /// although the select lists them after; keep the two orders apart when adding fields.
            /// </summary>
            public ColumnInfo[] ReadColumns(IRowSet rows)
            {
                RowList<ColumnInfo> columns = new RowList<ColumnInfo>();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        // CreateTime sits at position 20, after the 20 data columns read below.
                        CheckExpiry(rows.GetValueAs(20, 6));
                        first = false;
                    }
                    int ordinal = (int)rows.GetValueAs(0, 11);
                    String catalog = (String)rows.GetValueAs(1, 16);
                    String schema = (String)rows.GetValueAs(2, 16);
                    String table = (String)rows.GetValueAs(3, 16);
                    String name = (String)rows.GetValueAs(4, 16);
                    int columnSize = (int)rows.GetValueAs(5, 11);
                    int precision = (int)rows.GetValueAs(6, 11);
                    int scale = (int)rows.GetValueAs(7, 11);
                    int dataType = (int)rows.GetValueAs(8, 11);
                    int binaryDataType = (int)rows.GetValueAs(9, 11);
                    Boolean isDbGenerated = (Boolean)rows.GetValueAs(10, 3);
                    Boolean isOwnedByDb = (Boolean)rows.GetValueAs(11, 3);
                    Boolean isHidden = (Boolean)rows.GetValueAs(12, 3);
                    Boolean isNullable = (Boolean)rows.GetValueAs(13, 3);
                    Boolean isReadonly = (Boolean)rows.GetValueAs(14, 3);
                    Boolean isKey = (Boolean)rows.GetValueAs(15, 3);
                    Boolean isAutoIncrement = (Boolean)rows.GetValueAs(16, 3);
                    String description = (String)rows.GetValueAs(17, 16);
                    String reference = (String)rows.GetValueAs(18, 16);
                    String extra = (String)rows.GetValueAs(19, 16);
                    columns.Add(new ColumnInfo(ordinal, catalog, schema, table, name, dataType, binaryDataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo.J(extra)));
                }
                return columns.J();
            }
        }

        internal sealed class ProcedureParamTable : CacheTableBase
        {
            QueryCommand paramSelect;
            DeleteCommand paramDelete;
            InsertCommand paramInsert;

            /// <summary>
            /// Parameter layout with 20 columns; Index orders the rows, and Id is stored and read
            /// back next to Ordinal.
            /// </summary>
            public ProcedureParamTable(ClientInfo table)
            {
                this.Initialize(table, 20);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Id", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ProcedureName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ParameterName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ParamType", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("DataType", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("ColumnSize", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Precision", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Scale", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("IsNullable", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("IsRequired", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("DataTypeName", "VARCHAR", "16000"));
                columnDefinitions.Add(CreateColumnDefinition("Description", "VARCHAR", "16000"));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "VARCHAR", "16000"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

                // Index is used only for ordering and is not selected, so each select position is
                // one less than the insert slot: CreateTime is @p17 in the insert and position 16
                // here.
                paramSelect = BuildSearchStatement(new String[] {
                    "Ordinal","Id","CatalogName","SchemaName","ProcedureName","ParameterName"
                    ,"ParamType","DataType","ColumnSize","Precision","Scale"
                    ,"IsNullable","IsRequired","DataTypeName","Description","ExtraInfo"
                    ,"CreateTime"
                },
                                        null, null, new String[] { "Index" });
                paramDelete = BuildFilteredStatement(null, null);
                paramInsert = BuildStatement(new String[] {
                    "Index","Ordinal","Id","CatalogName","SchemaName","ProcedureName","ParameterName"
                    ,"ParamType","DataType","ColumnSize","Precision","Scale"
                    ,"IsNullable","IsRequired","DataTypeName","Description","ExtraInfo"
                    ,"CreateTime","Version","Edition"
                },
                new Object[] { 
                     new ValueExpression("@p0"), new ValueExpression("@p1"),  new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4")
                    ,new ValueExpression("@p5"), new ValueExpression("@p6"),  new ValueExpression("@p7"), new ValueExpression("@p8"), new ValueExpression("@p9")
                    ,new ValueExpression("@p10"),new ValueExpression("@p11"), new ValueExpression("@p12"),new ValueExpression("@p13"), new ValueExpression("@p14")
                    ,new ValueExpression("@p15"),new ValueExpression("@p16"), new ValueExpression("@p17"),version, edition
                });
            }

            public QueryExecutor CreateProcedureParamSelectCommand(String catalog, String schema, String procedure)
            {
                QueryCommand query = new QueryCommand();
                query.NQ(paramSelect.sK());
                query.ND(paramSelect.se());

                RowList<Expression> conditions = new RowList<Expression>();
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }

                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }

                if (procedure != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("ProcedureName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, procedure)));
                }

                if (conditions.sB() > 0)
                {
                    query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                }

                query.No(paramSelect.HH());

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(query), new ColumnBinder());
                return executor;
            }

            public QueryExecutor CreateProcedureParamFilterCommand(String catalog, String schema, String procedure)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(paramDelete.sK());
                RowList<Expression> conditions = new RowList<Expression>();
                conditions.Add(paramDelete.sQ());
                if (catalog != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("CatalogName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, catalog)));
                }
                if (schema != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("SchemaName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, schema)));
                }
                if (procedure != null)
                {
                    conditions.Add(new BinaryExpression(new ColumnNode("ProcedureName"), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, procedure)));
                }
                statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));

                QueryExecutor executor = new QueryExecutor(new ParsedStatement(statement), new ColumnBinder());
                return executor;
            }

            /// <summary>
            /// Hides CacheTableBase.GetTable with a method that returns the insert statement; code
            /// that needs the descriptor must cast to CacheTableBase, as o does.
            /// </summary>
            public new ParsedStatement GetTable()
            {
                ParsedStatement statement = new ParsedStatement(this.paramInsert);
                return statement;
            }

            /// <summary>
            /// Null cells fall back to fixed defaults: ordinal and paramType 0, dataType 16,
            /// columnSize and precision 255, scale 0, nullable true, required false, and null for
            /// the strings.
            /// </summary>
            public ProcedureParameterInfo[] ReadProcedureParams(IRowSet rows)
            {
                vtk parameters = new vtk();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        CheckExpiry(rows.GetValueAs(16, 6));
                        first = false;
                    }
                    int ordinal = this.ReadInt(rows, 0, 0);
                    String id = ReadString(rows, 1, null);
                    String catalog = ReadString(rows, 2, null);
                    String schema = ReadString(rows, 3, null);
                    String procedure = ReadString(rows, 4, null);
                    String name = ReadString(rows, 5, null);
                    int paramType = this.ReadInt(rows, 6, 0);
                    int dataType = this.ReadInt(rows, 7, 16);
                    int columnSize = this.ReadInt(rows, 8, 255);
                    int precision = this.ReadInt(rows, 9, 255);
                    int scale = this.ReadInt(rows, 10, 0);
                    Boolean isNullable = this.ReadBool(rows, 11, true);
                    Boolean isRequired = this.ReadBool(rows, 12, false);
                    String dataTypeName = ReadString(rows, 13, null);
                    String description = ReadString(rows, 14, null);
                    String extra = ReadString(rows, 15, null);
                    parameters.h(new ProcedureParameterInfo(ordinal, id, catalog, schema, procedure, name, paramType, dataType, columnSize, precision, scale, isNullable, isRequired, dataTypeName, description, extraInfo.J(extra)));
                }
                return parameters.v();
            }
        }

        /// <summary>
        /// Index cache table that reuses ColumnTable's builders by assigning its own columnSelect,
        /// columnFilter and columnInsert. It calls the protected parameterless base constructor, so
        /// ColumnTable's layout is never built for it.
        /// </summary>
        internal sealed class IndexTable : ColumnTable
        {
            public IndexTable(ClientInfo table)
            {
                this.Initialize(table, 15);
                columnDefinitions.Add(CreateColumnDefinition("Index", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("Ordinal", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("CatalogName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SchemaName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("TableName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("ColumnName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("IndexName", "VARCHAR", "512"));
                columnDefinitions.Add(CreateColumnDefinition("SortOrder", "VARCHAR", "20"));
                columnDefinitions.Add(CreateColumnDefinition("IsUnique", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("IsPrimary", "BIT", null));
                columnDefinitions.Add(CreateColumnDefinition("Type", "INTEGER", null));
                columnDefinitions.Add(CreateColumnDefinition("ExtraInfo", "VARCHAR", "16000"));
                columnDefinitions.Add(CreateColumnDefinition("CreateTime", "TIMESTAMP", null));
                columnDefinitions.Add(CreateColumnDefinition("Version", "VARCHAR", "50"));
                columnDefinitions.Add(CreateColumnDefinition("Edition", "VARCHAR", "50"));

                // The select orders by Index and puts CreateTime at position 11, the position
                // ReadIndexes checks.
                columnSelect = BuildSearchStatement(new String[] { "Ordinal","CatalogName","SchemaName","TableName","ColumnName"
                                    ,"IndexName","SortOrder","IsUnique","IsPrimary","Type"
                                    ,"ExtraInfo","CreateTime","Version","Edition"}, null, null, new String[] { "Index" });
                columnFilter = BuildFilteredStatement(null, null);
                // Here Index is @p0 and CreateTime @p12, the 13 slots SaveIndexes binds.
                columnInsert = BuildStatement(new String[] {
                    "Index","Ordinal","CatalogName","SchemaName","TableName","ColumnName","IndexName"
                    ,"SortOrder","IsUnique","IsPrimary","Type","ExtraInfo","CreateTime","Version","Edition"
                },
                new Object[] { 
                    new ValueExpression("@p0"), new ValueExpression("@p1"),  new ValueExpression("@p2"), new ValueExpression("@p3"), new ValueExpression("@p4"),
                    new ValueExpression("@p5"), new ValueExpression("@p6"),  new ValueExpression("@p7"), new ValueExpression("@p8"), new ValueExpression("@p9"),
                    new ValueExpression("@p10"),new ValueExpression("@p11"), new ValueExpression("@p12"),version, edition
                });
            }

            /// <summary>
            /// IndexInfo takes the row values in a different order from the select: isUnique,
            /// isPrimary and type come before sortOrder, and ordinal comes near the end.
            /// </summary>
            public IndexInfo[] ReadIndexes(IRowSet rows)
            {
                hD indexes = new hD();
                bi extraInfo = new bi();
                Boolean first = true;
                while (rows.MoveNext())
                {
                    if (first)
                    {
                        CheckExpiry(rows.GetValueAs(11, 6));
                        first = false;
                    }
                    int ordinal = (int)rows.GetValueAs(0, 11);
                    String catalog = (String)rows.GetValueAs(1, 16);
                    String schema = (String)rows.GetValueAs(2, 16);
                    String table = (String)rows.GetValueAs(3, 16);
                    String column = (String)rows.GetValueAs(4, 16);
                    String indexName = (String)rows.GetValueAs(5, 16);
                    String sortOrder = (String)rows.GetValueAs(6, 16);
                    Boolean isUnique = (Boolean)rows.GetValueAs(7, 3);
                    Boolean isPrimary = (Boolean)rows.GetValueAs(8, 3);
                    int type = (int)rows.GetValueAs(9, 11);
                    String extra = (String)rows.GetValueAs(10, 16);
                    indexes.h(new IndexInfo(catalog, schema, table, column, indexName, isUnique, isPrimary, type, sortOrder, ordinal, extraInfo.J(extra)));
                }
                return indexes.q();
            }
        }

        /// <summary>
        /// Runs one statement and keeps the document and row set it produced, so Dispose can
        /// release them; callers create one per statement and dispose it in finally.
        /// </summary>
        internal sealed class QueryExecutor
        {
            readonly ParsedStatement statement;
            readonly ColumnBinder parameters;
            IDocumentContext document;
            IRowSet rowSet;
            public QueryExecutor(ParsedStatement statement, ColumnBinder parameters) 
            {
                this.statement = statement;
                this.parameters = parameters;
            }

            public IRowSet Execute(ProviderContext context)
            {
                // A second Execute overwrites both fields, so Dispose would release only the last
                // document and row set.
                document = context.Vm(new CommandRequest(statement, 1));
                rowSet = context.VI(document, parameters, 0);
                IRowSet result = rowSet;
                return result;
            }

            /// <summary>
            /// Closes the row set first, then detaches the document. Each step swallows its own
            /// exception so the other still runs, and fields left null by a failed Execute are
            /// skipped.
            /// </summary>
            public void Dispose()
            {
                if (rowSet != null)
                {
                    try
                    {
                        rowSet.CloseSource();
                    }
                    catch (Exception) { }
                }

                if (document != null)
                {
                    try
                    {
                        document.Detach();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Hands out lock objects. GetObject maps an object type and names to a normalized key and
        /// returns one object per key; GetLockObject returns a single object for every caller.
        /// </summary>
        internal sealed class ObjectCache
        {

            public ObjectCache(ISession session)
            {
                this.session = session;
                // Captured once from the session. They fill a null catalog or schema in GetObject,
                // so a key built from the defaults and one built from explicit equal names
                // coincide.
                defaultCatalog = ((IDataSource)session).GetCatalog();
                this.defaultSchema = ((IDataSource)session).GetSchema();
                locks = new ColumnMap<string, object>();
            }

            /// <summary>
            /// Narrows the key to what one cache entry covers: catalogs share one key, schemas are
            /// per catalog, tables and procedures per catalog and schema without the name, and
            /// columns, parameters and indexes keep the name. When Li is true for the matching
            /// setting, all parts are dropped.
            /// </summary>
            public Object GetObject(String objectType, String catalog, String schema, String name)
            {
                if ("CATALOG".Equals(objectType))
                {
                    name = null;
                    schema = null;
                    catalog = null;
                }
                else if ("SCHEMA".Equals(objectType))
                {
                    if (ConnectionParser.Li(this.session, "Schemas"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        catalog = catalog != null ? catalog : defaultCatalog;
                        name = null;
                        schema = null;
                    }
                }
                else if ("TABLE".Equals(objectType))
                {
                    if (ConnectionParser.Li(this.session, "Tables"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        catalog = catalog != null ? catalog : defaultCatalog;
                        schema = schema != null ? schema : this.defaultSchema;
                        name = null;
                    }
                }
                else if ("PROCEDURE".Equals(objectType))
                {
                    if (ConnectionParser.Li(this.session, "Procedures"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        catalog = catalog != null ? catalog : defaultCatalog;
                        schema = schema != null ? schema : this.defaultSchema;
                        name = null;
                    }
                }
                else if ("COLUMNS".Equals(objectType))
                {
                    if (ConnectionParser.Li(this.session, "Columns"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        catalog = catalog != null ? catalog : defaultCatalog;
                        schema = schema != null ? schema : this.defaultSchema;
                    }
                }
                else if ("PARAMETERS".Equals(objectType))
                {
                    if (ConnectionParser.Li(this.session, "SPParameters"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        catalog = catalog != null ? catalog : defaultCatalog;
                        schema = schema != null ? schema : this.defaultSchema;
                    }
                }
                else if ("INDEXES".Equals(objectType))
                {
                    if (ConnectionParser.Li(this.session, "Indexes"))
                    {
                        name = null;
                        schema = null;
                        catalog = null;
                    }
                    else
                    {
                        catalog = catalog != null ? catalog : defaultCatalog;
                        schema = schema != null ? schema : this.defaultSchema;
                    }
                }
                else
                {
                    throw new ProviderException("DbMetadataStorage", "The Object type '{0}' is not supported!");
                }
                // The key decides which callers share a lock; calls that reduce to the same type
                // and parts receive the same object.
                return this.GetLock(BuildKey(objectType, catalog, schema, name));
            }

            /// <summary>
            /// Ignores its arguments and returns the same object for all of them, created on first
            /// use.
            /// </summary>
            public Object GetLockObject(string objectType, String catalog, String schema, String name)
            {
                if (this.sharedLock == null)
                {
                    this.sharedLock = new Object();
                }
                return this.sharedLock;
            }
            /// <summary>
            /// Double-checked like Vj: the outer ContainsKey skips the lock once the key exists,
            /// and the inner one, under lock(locks), stops two threads from storing different
            /// objects for one key.
            /// </summary>
            private Object GetLock(string key)
            {
                if (!locks.ContainsKey(key))
                {
                    lock (locks)
                    {
                        if (!locks.ContainsKey(key))
                        {
                            locks.L(key, new Object());
                        }
                    }
                }

                return locks.L(key);
            }

            /// <summary>
            /// Joins the four parts, each followed by "\0"; a part for which KeywordHelper.Qk is
            /// true adds only its separator, so positions stay fixed. ToUpper follows the current
            /// culture, so names differing only in case share a lock.
            /// </summary>
            private String BuildKey(String objectType, String catalog, String schema, String name)
            {
                StringBuffer buffer = new StringBuffer();
                if (!KeywordHelper.Qk(objectType))
                {
                    buffer.PC(objectType);
                }
                buffer.PC("\0");
                if (!KeywordHelper.Qk(catalog))
                {
                    buffer.PC(catalog);
                }
                buffer.PC("\0");
                if (!KeywordHelper.Qk(schema))
                {
                    buffer.PC(schema);
                }
                buffer.PC("\0");
                if (!KeywordHelper.Qk(name))
                {
                    buffer.PC(name);
                }
                buffer.PC("\0");
                String key = buffer.ToString().ToUpper();
                return key;
            }

            private Object sharedLock;
            private ColumnMap<string, object> locks;
            String defaultCatalog;
            String defaultSchema;
            ISession session;
        }

        /// <summary>
        /// Shared base of the cache tables. It holds the table descriptor, the column layout, the
        /// create and clear statements built from them, and helpers that build select, delete and
        /// insert templates and read typed cells.
        /// </summary>
        internal abstract class CacheTableBase
        {
            /// <summary>
            /// Read per instance from AppSettings and written by BuildStatement as constant Version
            /// and Edition values in every insert that lists those columns.
            /// </summary>
            protected readonly String version = AppSettings.y("Version");
            protected readonly String edition = AppSettings.y("Edition");
            protected ClientInfo tableName;
            protected ColumnList<CacheColumn> columnDefinitions;
            protected ClearStatement clearStatement;
            protected InsertStatement insertStatement;
            /// <summary>
            /// Set by CreateCacheTables; 0 or less turns CheckExpiry off.
            /// </summary>
            protected long expireMilliseconds;
            public void SetExpireTime(long milliseconds)
            {
                this.expireMilliseconds = milliseconds;
            }

            protected CacheTableBase() { }

            public ClientInfo GetTable()
            {
                return tableName;
            }

            /// <summary>
            /// Runs insertStatement, which CreateTableStatement builds from the column definitions;
            /// CreateCacheTables uses it for tables found missing.
            /// </summary>
            public QueryExecutor CreateRowsCommand()
            {
                return new QueryExecutor(new ParsedStatement(insertStatement), new ColumnBinder());
            }

            /// <summary>
            /// Runs clearStatement, which names only the table; r uses it to empty each table
            /// completely.
            /// </summary>
            public QueryExecutor CreateCleanCommand()
            {
                return new QueryExecutor(new ParsedStatement(clearStatement), new ColumnBinder());
            }

            /// <summary>
            /// A filter value may be a String, which becomes a string literal, or an EntityLink,
            /// used as is; any other value adds no condition for its column. filterValues must be
            /// at least as long as filterColumns.
            /// </summary>
            protected QueryCommand BuildSearchStatement(String[] columns, String[] filterColumns, Object[] filterValues, String[] orderColumns)
            {
                QueryCommand query = new QueryCommand();
                query.NQ(tableName);

                ColumnList<CommandNode> selected = new ColumnList<CommandNode>(columns.Length);
                for (int z = 0; z < columns.Length; z++)
                {
                    selected.Add(new ColumnNode(columns[z]));
                }
                query.ND(selected);

                if (filterColumns != null && filterColumns.Length > 0)
                {
                    RowList<Expression> conditions = new RowList<Expression>();
                    for (int z = 0; z < filterColumns.Length; z++)
                    {
                        Object value = filterValues[z];
                        if (value is String)
                        {
                            conditions.Add(new BinaryExpression(new ColumnNode(filterColumns[z]), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, (string)value)));
                        }
                        else if (value is EntityLink)
                        {
                            conditions.Add(new BinaryExpression(new ColumnNode(filterColumns[z]), ComparisonOperator.Equal, (EntityLink)value));
                        }
                    }
                    query.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                }

                if (orderColumns != null && orderColumns.Length > 0)
                {
                    ColumnList<SortItem> order = new ColumnList<SortItem>();
                    for (int z = 0; z < orderColumns.Length; z++)
                    {
                        order.Add(new SortItem(new ColumnNode(orderColumns[z]), 0, false, false));
                    }
                    query.No(order);
                }

                return query;
            }

            /// <summary>
            /// Same filter rules as BuildSearchStatement; with null filterColumns the delete has no
            /// condition and would cover the whole table.
            /// </summary>
            protected DeleteCommand BuildFilteredStatement(String[] filterColumns, Object[] filterValues)
            {
                DeleteCommand statement = new DeleteCommand();
                statement.NQ(tableName);

                if (filterColumns != null && filterColumns.Length > 0)
                {
                    RowList<Expression> conditions = new RowList<Expression>();
                    for (int z = 0; z < filterColumns.Length; z++)
                    {
                        Object value = filterValues[z];
                        if (value is String)
                        {
                            conditions.Add(new BinaryExpression(new ColumnNode(filterColumns[z]), ComparisonOperator.Equal, new ValueExpression(FieldKind.String, (string)value)));
                        }
                        else if (value is EntityLink)
                        {
                            conditions.Add(new BinaryExpression(new ColumnNode(filterColumns[z]), ComparisonOperator.Equal, (EntityLink)value));
                        }
                    }
                    statement.Na(ExpressionHelper.y(conditions, LogicalOperator.And));
                }

                return statement;
            }

            protected InsertCommand BuildStatement(String[] names, Object[] values)
            {
                InsertCommand statement = new InsertCommand();
                statement.NQ(tableName);
                ColumnList<CommandNode> columns = new ColumnList<CommandNode>(names.Length);

                for (int z = 0; z < names.Length; z++)
                {
                    Object value = values[z];
                    if (value == null)
                    {
                        columns.Add(new ColumnNode(names[z], new ValueExpression(ColumnMapping.J())));
                    }
                    else if (value is String)
                    {
                        columns.Add(new ColumnNode(names[z], new ValueExpression(FieldKind.String, (string)value)));
                    }
                    else if (value is ValueExpression)
                    {
                        columns.Add(new ColumnNode(names[z], (ValueExpression)value));
                    }
                }
                statement.ND(columns);

                return statement;
            }

            /// <summary>
            /// size may be null, as for the INT, INTEGER, BIT and TIMESTAMP columns declared
            /// without one.
            /// </summary>
            protected CacheColumn CreateColumnDefinition(String name, String type, String size)
            {
                CacheColumn column = new CacheColumn();
                column.O = name;
                column.m = type;
                column.V = size;
                return column;
            }

            /// <summary>
            /// Returns defaultValue when the cell is null; other values are cast to String.
            /// </summary>
            protected String ReadString(IRowSet rows, int index, String defaultValue)
            {
                String value = (String)rows.GetValueAs(index, 16);
                if (value == null)
                {
                    return defaultValue;
                }
                else
                {
                    return value;
                }
            }

            /// <summary>
            /// Returns defaultValue for null or DBNull.Value; the single | evaluates both tests.
            /// Any other value must be a boxed Boolean for the cast to succeed.
            /// </summary>
            protected Boolean ReadBool(IRowSet rows, int index, Boolean defaultValue)
            {
                Object value = rows.GetValueAs(index, 3);

                if (value == null | value == DBNull.Value)
                {
                    return defaultValue;
                }
                else
                {
                    return (Boolean)value;
                }
            }

            /// <summary>
            /// Returns defaultValue for null or DBNull.Value; any other value must be a boxed int,
            /// since the cast unboxes without converting.
            /// </summary>
            protected int ReadInt(IRowSet rows, int index, int defaultValue)
            {
                Object value = rows.GetValueAs(index, 11);
                if (value == null | value == DBNull.Value)
                {
                    return defaultValue;
                }
                else
                {
                    return (int)value;
                }
            }

            /// <summary>
            /// Throws MetadataException when createTime is a DateConverter and its dX() plus
            /// expireMilliseconds is below DateConverter.d().dX(); other values, null included,
            /// pass. Example: with 300000 ms and a stored dX() of 1000000, any
            /// DateConverter.d().dX() above 1300000 throws.
            /// </summary>
            protected void CheckExpiry(Object createTime)
            {
                if (this.expireMilliseconds <= 0)
                {
                    return;
                }

                if (createTime is DateConverter)
                {
                    long now = DateConverter.d().dX();
                    if (((DateConverter)createTime).dX() + expireMilliseconds < now)
                    {
                        throw new MetadataException("DbMetadataStorage", "Cache is expired.");
                    }
                }
            }

            /// <summary>
            /// Must run first in each constructor: it stores the descriptor, creates the empty
            /// columnDefinitions list and builds the create and clear statements for the table.
            /// </summary>
            protected void Initialize(ClientInfo table, int columnCount)
            {
                this.tableName = table;
                this.columnDefinitions = new ColumnList<CacheColumn>(columnCount);
                this.insertStatement = CreateTableStatement();
                this.clearStatement = CreateClearStatement();
            }

            /// <summary>
            /// Receives the columnDefinitions list object while it is still empty; the constructors
            /// add the columns to that same list afterwards.
            /// </summary>
            private InsertStatement CreateTableStatement()
            {
                InsertStatement statement = new InsertStatement();
                statement.NQ(this.tableName);
                statement.f(this.columnDefinitions);
                return statement;
            }

            private ClearStatement CreateClearStatement()
            {
                ClearStatement statement = new ClearStatement();
                statement.NQ(tableName);
                return statement;
            }
        }
    }
}
