using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Threading;

namespace QueryEngine
{
    #region Bulk Transfer Operations

    /// <summary>
    /// Represents a bulk transfer operation.
    /// </summary>
    internal class BulkTableWriter : ILogSink
    {
        #region Fields

        /// <summary> The context of bulk operation. </summary>
        protected internal DatabaseMetaDataBase Connection;

        /// <summary> The tracer for this operation. </summary>
        protected internal ILogSink2 Logger;

        /// <summary> The batch size passed to the writers. </summary>
        protected internal int BatchSize;

        /// <summary> The temporary state for the bulk query. </summary>
        protected internal BulkTableWriter.WriteState State;

        /// <summary> The write mode for bulk write operation. </summary>
        private int writeMode;

        /// <summary> The override mode for bulk write operation. </summary>
        private int modeOverride;

        /// <summary> flag buffered insert or updates. </summary>
        private bool bufferRows;

        /// <summary> The ordered set of types that may convert into each other. </summary>
        private ItemList<int> convertibleTypes;

        /// <summary> The ordered set of integer types that may convert into each other. </summary>
        private ItemList<int> integerTypes;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Create a new instance of BulkTableWriter class.
        /// </summary>
        /// <param name="connection">The context of current operation.</param>
        /// <param name="logger">The tracer for the current operation.</param>
        /// <param name="batchSize">The batch size for the operation.</param>
        public BulkTableWriter(DatabaseMetaDataBase connection, ILogSink2 logger, int batchSize)
            : this(connection, logger, batchSize, 1)
        {
        }

        /// <summary>
        /// Create a new instance of BulkTableWriter class.
        /// </summary>
        /// <param name="connection">The context of current operation.</param>
        /// <param name="logger">The tracer for the current operation.</param>
        /// <param name="batchSize">The batch size for the operation.</param>
        /// <param name="writeMode">The bulk write mode.</param>
        public BulkTableWriter(DatabaseMetaDataBase connection, ILogSink2 logger, int batchSize, int writeMode)
        {
            this.Connection = connection;
            this.Logger = logger;
            this.BatchSize = batchSize;
            this.writeMode = writeMode;

            // Reset the override mode and the state.
            this.modeOverride = 0;
            this.State = null;
            this.bufferRows = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Enable or disable optimize inserts or updates by buffering row(s) and execute them in a batch.
        /// </summary>
        /// <param name="enabled">true to buffer rows; otherwise false.</param>
        public void SetTransferEnabled(bool enabled)
        {
            this.bufferRows = enabled;
        }

        public int GetMode()
        {
            // An override of 0 means that no override is set.
            int mode = (this.modeOverride == 0) ? (this.writeMode) : (this.modeOverride);
            return mode;
        }

        public void SetModeOverride(int mode)
        {
            this.modeOverride = mode;
        }

        #region ILogSink methods

        public virtual void Prepare(TableInfo table)
        {
            // do nothing by default.
        }

        public virtual void Cleanup(TableInfo table)
        {
            // do nothing by default.
        }

        /// <summary>
        /// Perform the bulk transfer operation.
        /// </summary>
        /// <param name="reader">The query out stream.</param>
        /// <param name="table">The facet of current table.</param>
        /// <param name="options">The connection properties for the query.</param>
        /// <returns>The result of the write.</returns>
        public virtual TableAlterResult WriteRows(DataReader reader, TableInfo table, SyncOptions options)
        {
            // check to create temporary data 
            if (this.State == null)
            {
                this.State = new BulkTableWriter.WriteState();
            }

            // initialize return value
            TableAlterResult result = new TableAlterResult();

            // Retrieve the column schema of the destination table.
            if (this.State.Columns == null || options.HasBulkAction(1))
            {
                // remove change-data-sync columns.
                IColumnInfo[] sourceColumns = reader.GetColumns();
                if (options.IsChangeDataSync && options.ExcludeSyncColumn)
                {
                    // The filtered array is exactly one slot shorter than the source. This
                    // requires the sync column to appear exactly once in the source columns.
                    IColumnInfo[] filtered = new IColumnInfo[sourceColumns.Length - 1];
                    for (int i = 0, k = 0; i < sourceColumns.Length; i++)
                    {
                        if (!StringUtil.EqualsIgnoreCase(sourceColumns[i].GetName(), options.SyncColumnName))
                        {
                            filtered[k++] = sourceColumns[i];
                        }
                    }
                    sourceColumns = filtered;
                }

                // create empty table logic
                try
                {
                    // Table preparation runs in its own backup transaction, so a failed create or
                    // alter is rolled back before the error propagates.
                    BackupSqlHelper.BeginBackupTransaction(this.Connection, true, options.UseTransaction, Logger);
                    this.State.Columns = this.PrepareTable(this.State, table, sourceColumns, options);
                    BackupSqlHelper.CommitBackupTransaction(this.Connection, true, options.UseTransaction, Logger);
                }
                catch (System.Exception)
                {
                    BackupSqlHelper.RollbackBackupTransaction(this.Connection, true, options.UseTransaction, Logger);
                    throw;
                }
            }

            // construct destination table column indices based on the source schema.
            this.State.ColumnIndexes = this.Connection.MapColumnIndexes(reader.GetColumns(), this.State.Columns, options);

            // insert or update the records.
            if (options.Stage > 1)
            {
                result = this.TransferAndUpdateDuplicates(reader, table, options);
            }

            // release the resource unless this is evaluation.
            if (!options.IsEvaluation)
            {
                if (this.State.Backup != null)
                {
                    this.State.Backup.DropBackupTable(table);
                    this.State.Backup = null;
                }

                this.State = null;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Perform and report the process and the results.
        /// </summary>
        /// <param name="reader">The query out stream.</param>
        /// <param name="table">The facet of current table.</param>
        /// <param name="options">The connection properties for the query.</param>
        /// <returns>The result of the write.</returns>
        protected internal virtual TableAlterResult TransferAndUpdateDuplicates(DataReader reader, TableInfo table, SyncOptions options)
        {
            int mode = this.GetMode();
            TableAlterResult result = new TableAlterResult();

            // [transactional delete]
            if (!(mode == 4))
            {
                // Replication mode 1 clears an existing table before writing. A table created in
                // this same run is skipped because it is already empty. Mode 4 never truncates.
                if (options.IsReplicationMode(1) && this.State.TableExists && !this.State.TableCreated && !this.State.TableTruncated)
                {
                    this.TruncateTable(this.State, table, options);
                }
            }

            try
            {
                // The write mode is only re-resolved for bulk action 2 with default DML handling.
                // Otherwise the configured or overridden mode is used as is.
                if (options.HasBulkAction(2) && options.OtherDmlHandling == 0)
                {
                    mode = this.ResolveWriteMode(Logger, table, this.State, mode, options);
                }

                // bulk insert
                BulkWriterBase writer = this.CreateWriter(options, mode);
                writer.SetOwner(this);
                writer.SetBufferRows(this.bufferRows);
                // The writer returns rows rejected as duplicates instead of failing on them. These
                // rows are re-applied below as updates.
                result = writer.WriteRows(reader, table, this.State.Columns, this.State.ColumnIndexes, options);

                // check duplicate inserts and update existing records
                SyncHashtable<string, object> duplicates = writer.GetDuplicateRows();
                if (duplicates != null && duplicates.GetCount() > 0)
                {
                    long startTime = ByteCopy.GetTimestamp();
                    bool hasRows = false;
                    ItemList<IColumnInfo> mappedColumns = new ItemList<IColumnInfo>();
                    // Only source columns that map to a destination column (index other than -1)
                    // take part. The in-memory reader's column order therefore follows the source
                    // order of the mapped columns.
                    for (int i = 0; i < this.State.ColumnIndexes.Length; i++)
                    {
                        if (this.State.ColumnIndexes[i] != -1)
                        {
                            mappedColumns.Add(this.State.Columns[this.State.ColumnIndexes[i]]);
                        }
                    }
                    IColumnInfo[] columns = new IColumnInfo[mappedColumns.CountItems()];
                    for (int i = 0; i < mappedColumns.CountItems(); i++)
                        columns[i] = mappedColumns.GetAt(i);

                    InMemoryDataReader duplicateReader = new InMemoryDataReader(columns);
                    foreach (object row in duplicates.Values)
                    {
                        // Entries that are not object arrays are skipped. If none remain, no
                        // updater is created.
                        if (row != null && row is object[])
                        {
                            duplicateReader.AddRow((object[])row);
                            hasRows = true;
                        }
                    }

                    // perform update action
                    if (hasRows)
                    {
                        if (this.Logger != null) this.Logger.WriteEntry(DatabaseMetaDataBase.LogLevelVerbose, "[" + Connection.GetQueryId() + "|Q-Id]\t[SQL |Bulk  ] ", "Begin updating duplicate rows.", "SQL ", "Bulk  ");
                        ConnectionContext context = this.Connection.GetConnectionContext();

                        // Use write mode 5 when updates are supported, otherwise write mode 3.
                        BulkWriterBase updater;
                        // Mode 5 is used for the update pass unless OtherDmlHandling is 3 or the
                        // connection context does not list UPDATE among its supported actions. In
                        // those cases mode 3 is used instead.
                        if (options.OtherDmlHandling != 3 && StringUtil.ContainsIgnoreCase(context.SupportedActions, "UPDATE"))
                        {
                            updater = this.CreateWriter(options, 5);
                        }
                        else
                        {
                            updater = this.CreateWriter(options, 3);
                        }

                        updater.SetOwner(this);
                        updater.SetBufferRows(this.bufferRows);
                        // The duplicate pass reuses the same column index map as the first pass,
                        // so the rows must keep the source column layout.
                        updater.WriteRows(duplicateReader, table, this.State.Columns, this.State.ColumnIndexes, options);
                    }

                    long endTime = ByteCopy.GetTimestamp();
                    if (this.Logger != null) this.Logger.WriteEntry(DatabaseMetaDataBase.LogLevelVerbose, "[" + Connection.GetQueryId() + "|Q-Id]\t[SQL |Bulk  ] ", "Completed updating Duplicate Rows. Elapsed time: " + (endTime - startTime) + "ms", "SQL ", "Bulk  ");
                }

                // [finish] perform commit
                if (options.UseTransaction)
                {
                    // A failed commit is logged and rethrown, so the backed up table is restored.
                    try
                    {
                        this.Connection.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        if (this.Logger != null) this.Logger.WriteEntry(DatabaseMetaDataBase.LogLevelVerbose, "[" + Connection.GetQueryId() + "|Q-Id]\t[SQL |Bulk  ] ", "Commit the cleanup actions is failed. Error:" + StringUtil.GetErrorMessage(ex), "SQL ", "Bulk  ");
                        throw;
                    }
                }
            }
            catch (System.Exception)
            {
                // [failure] restore the backed up table
                if (this.State.Backup != null)
                {
                    this.State.Backup.Restore(table);
                }

                throw;
            }

            return result;
        }

        /// <summary>
        /// Query the cache database for the schema of the destination table, creating or altering it as needed.
        /// </summary>
        /// <param name="state">The temporary write state.</param>
        /// <param name="table">The facet of the destination table.</param>
        /// <param name="sourceColumns">The source table columns.</param>
        /// <param name="options">The replication properties.</param>
        /// <returns>An array of column schema slice of the destination table.</returns>
        protected internal virtual IColumnInfo[] PrepareTable(BulkTableWriter.WriteState state, TableInfo table, IColumnInfo[] sourceColumns, SyncOptions options)
        {
            IColumnInfo[] columns;
            try
            {
                // A metadata lookup that fails is treated as if the table does not exist.
                columns = this.Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null); // retrieve metadata
            }
            catch (System.Exception) { columns = null; }

            // retrieve schema name and check conflicts
            if (columns != null && columns.Length > 0)
            {
                // Every returned column must come from the same schema. Columns from several
                // schemas mean the unqualified table name is ambiguous.
                string schema = columns[0].GetSchemaName();
                foreach (IColumnInfo column in columns)
                {
                    // check conflicting 
                    if (!StringUtil.EqualsIgnoreCase(schema, column.GetSchemaName()))
                    {
                        throw new System.Exception("Multiple schemas '" + schema + "', '" + column.GetSchemaName() + "' contain a table '" + table.GetName() + "'. There is no schema specified, please write it in the replication SQL or set the connection property 'DestinationSchema'.");
                    }
                }
            }

            // determine whether the table is recreated in history mode
            bool recreate = (options.HistoryMode && !options.SkipRecreate && !options.IsReplicationMode(1));

            if (options.HistoryMode)
            {
                if (options.HasBulkAction(4))
                {
                    // Bulk action 4 records the first source column name in the options, so this
                    // has a side effect beyond preparing the table.
                    options.FirstColumnName = sourceColumns[0].GetName();
                }

                // determine if the existing table carries history columns
                bool exists = columns != null && columns.Length > 0;
                bool hasHistoryColumns = exists && this.HasHistoryColumns(columns);
                if (exists)
                {
                    // An existing history table is reused as is. No alteration or backup is
                    // applied to it.
                    if (hasHistoryColumns && !recreate)
                    {
                        return columns;
                    }

                    if (!hasHistoryColumns && !recreate)
                    {
                        throw new System.Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
                    }

                    if (recreate)
                    {
                        // drop table before create
                        this.DropTable(table);
                        table = this.CreateTable(table, sourceColumns, options);
                        // The columns are re-read after creation so that they reflect what the
                        // database actually stored.
                        return this.Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                    }
                }
                else
                {
                    table = this.CreateTable(table, sourceColumns, options);
                    return this.Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                }
            }

            bool tableExists = columns != null && columns.Length > 0;
            bool recreateWithoutHistory = (!options.HistoryMode && !options.SkipRecreate && !options.IsReplicationMode(1));
            if (tableExists)
            {
                // A table that carries history columns cannot be written to outside history mode
                // unless it is set to be recreated.
                if (this.HasHistoryColumns(columns) && !recreateWithoutHistory)
                {
                    throw new System.Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
                }
            }

            // compare columns and update table definition.
            if (4 == this.GetMode())
            {
                state.TableExists = tableExists;
                return this.MergeColumnSchemas(sourceColumns, columns, options);
            }
            else if (tableExists && options.IsSchemaChangeAllowed(1))
            {
                // Backup mode 0 drops the table without a backup. Otherwise a backup is taken
                // first, and in both cases the table is then treated as missing and gets recreated
                // below.
                if (options.BackupMode == 0)
                {
                    // Dropping depends on cache action 4. When it is not allowed, the existing
                    // table is kept and altered instead.
                    if (this.Connection.IsCacheActionAllowed(4))
                    {
                        this.DropTable(table);
                        tableExists = false;
                    }
                    else
                    {
                        this.LogMessage(DatabaseMetaDataBase.LogLevelVerbose, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Skipped table dropping operation.", null);
                    }
                }
                else
                {
                    if (state.Backup == null)
                    {
                        // The backup handler is created only once per state, so a second backup
                        // within the same state reuses it.
                        state.Backup = new TableBackup(this.Connection, options.UseTransaction, this.Logger);
                    }

                    this.LogMessage(4, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Backup the table '{0}'", new string[] { table.GetFullName() });
                    state.Backup.Backup(table);

                    tableExists = false;
                }
            }

            // determine to alter table definition or not.
            bool altered = false;
            if (tableExists)
            {
                if (this.Connection.IsCacheActionAllowed(2))
                {
                    if (this.AlterTableSchema(table, sourceColumns, columns, options))
                    {
                        altered = true;
                    }
                }
                else
                {
                    this.LogMessage(DatabaseMetaDataBase.LogLevelVerbose, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Skipped table schema alteration operation.", null);
                }
            }
            else if (this.Connection.IsCacheActionAllowed(1))
            {
                table = this.CreateTable(table, sourceColumns, options);
                altered = true;
                tableExists = true;

                // indicate table is just created
                state.TableCreated = true;
            }
            else
            {
                this.LogMessage(DatabaseMetaDataBase.LogLevelVerbose, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Skipped table creation operation.", null);
            }

            // Reflects the latest table schema.
            state.TableExists = tableExists;
            // The columns are re-read only after a create or a successful alteration. Otherwise
            // the columns read at the start are returned.
            if (altered)
            {
                columns = this.Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
            }

            // Borrow the column schema from the source if destination columns are not initialized.
            if (columns == null || columns.Length == 0)
            {
                // Without permission to create tables, a schema built from the source columns
                // stands in for the missing destination metadata. If creation was allowed and
                // still no columns come back, an error is raised.
                if (!this.Connection.IsCacheActionAllowed(1) && sourceColumns != null && sourceColumns.Length > 0)
                {
                    return this.BuildCacheSchema(sourceColumns);
                }
                else
                {
                    throw new System.Exception(StringUtil.Format("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.", new string[] { table.GetName(), this.Connection.GetProviderName() }));
                }
            }
            else
            {
                return columns;
            }
        }

        /// <summary>
        /// Back up the table if required and remove its rows.
        /// </summary>
        /// <param name="state">The temporary write state.</param>
        /// <param name="table">The table to truncate.</param>
        /// <param name="options">The replication properties (i.e. database properties).</param>
        protected internal void TruncateTable(BulkTableWriter.WriteState state, TableInfo table, SyncOptions options)
        {
            // The backup must happen before the rows are cleared so that a failed copy can restore
            // them. Backup mode 0 clears the rows with no backup.
            if (options.BackupMode != 0)
            {
                if (state.Backup == null)
                {
                    state.Backup = new BackupAndRestoreOperation(this.Connection, options.UseTransaction, this.Logger);
                }

                this.LogMessage(4, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Backup the table '{0}'", new string[] { table.GetFullName() });
                state.Backup.Backup(table); // we need to backup before truncate so that we can restore the records if something wrong happens during the copy.
                this.LogMessage(4, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Truncate the table '{0}'.", new string[] { table.GetFullName() });
            }

            try
            {
                BackupSqlHelper.ClearRows(this.Connection, table);
                // The write mode resolution reads this flag to decide that the table is empty and
                // can be written with inserts only.
                state.TableTruncated = true;
            }
            catch (System.Exception)
            {
                this.LogMessage(4, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[Bulk  |Cache ] ", "Unable to truncate the table '{0}'.", new string[] { table.GetFullName() });
                throw;
            }
        }

        /// <summary>
        /// Apply a create table request to temporary storage.
        /// </summary>
        /// <param name="table">The query table.</param>
        /// <param name="columns">The columns to create.</param>
        /// <param name="options">The replication properties.</param>
        protected internal virtual TableInfo CreateTable(TableInfo table, IColumnInfo[] columns, SyncOptions options)
        {
            // Creating a table with no columns is rejected before any SQL is generated.
            if (table == null || columns == null || columns.Length < 1)
            {
                throw new System.Exception("Lack of table name or the column information for creating table.");
            }

            NodeList<ColumnDefinition> definitions = new NodeList<ColumnDefinition>();
            for (int i = 0; i < columns.Length; i++)
            {
                IColumnInfo column = columns[i];

                // Data Type
                ColumnDefinition definition = ColumnSpecFactory.FromColumn(column);
                definition.IsNew = true;

                // Scale the size of character columns by the storage size multiplier.
                if (columns[i].GetDataType() == 16 || columns[i].GetDataType() == 23)
                {
                    // Character columns (types 16 and 23) are widened by the size multiplier. For
                    // example, a width of 50 with a multiplier of 4 becomes 200. A width of -1 is
                    // written as the largest int value.
                    if (columns[i].GetSize() == -1)
                    {
                        definition.Size = "" + int.MaxValue;
                    }
                    else
                    {
                        definition.Size = "" + (columns[i].GetSize() * options.SizeMultiplier);
                    }
                }
                // Map unsigned columns.
                if (StringUtil.ToBoolean(column.GetProperty("isUnsigned"), false))
                {
                    if (this.Connection.GetConnectionContext().SupportsUnsigned)
                    {
                        definition.TypeName = BackupSqlHelper.ToUnsignedType(definition.TypeName);
                    }
                    else
                    {
                        int typeCode = BackupSqlHelper.WidenTypeCode(column.GetDataType());
                        definition.TypeName = DatabaseMetaDataBase.GetTypeName(typeCode);
                        definition.Size = "";
                    }
                }
                // An exact source database type, when present, overrides every type mapping above.
                if (column.GetProperty("RealDbDataSourceDataType") != null) // If the precise DB type is available, use it
                {
                    definition.TypeName = column.GetProperty("RealDbDataSourceDataType");
                }

                // Nullability mode 1 makes every created column NOT NULL.
                if (options.NullabilityMode == 1)
                {
                    definition.IsNullable = false;
                }

                definitions.Add(definition);
            }

            // [ARGS] encapsulate the necessary components.
            TableIdentifier createQuery = new TableIdentifier((EmptyDialect)null);
            createQuery.SetTable(table);
            createQuery.SetColumns(definitions);

            // [MAIN] output CREATE TABLE query.
            SqlDialect dialect = SqlDialect.Create("Sqlite");
            DbRequest request = new DbRequest(CommandParameter.Create(dialect.Generate(createQuery)), 1);
            this.LogQuery(this.Logger, 4, request.GetStatement(), null); // 4 - Cache Command

            // [MAIN] perform transformation.
            IResultCursor cursor = null;
            DataReader result = null;
            try
            {
                cursor = this.Connection.CreateCursor(request);
                result = this.Connection.ExecuteQuery(cursor, new ExecutionContext(), 0);
            }
            finally
            {
                // Close and reset failures are swallowed so that they cannot hide an error from
                // executing the statement.
                if (result != null) { try { result.Close(); } catch (System.Exception) { } }
                if (cursor != null) { try { cursor.Reset(); } catch (System.Exception) { } }
            }

            return table;
        }

        /// <summary>
        /// Apply a drop table request to temporary storage.
        /// </summary>
        /// <param name="table">The query table.</param>
        protected internal virtual void DropTable(TableInfo table)
        {
            // [ARGS] encapsulate the necessary components.
            DropTableCommand command = new DropTableCommand((EmptyDialect)null);
            command.SetTable(table);

            // [MAIN] output DROP TABLE query.
            SqlDialect dialect = SqlDialect.CreateDefault();
            dialect.Visit(command);
            DbRequest request = new DbRequest(CommandParameter.Create(dialect.GetText()), 1);
            this.LogQuery(this.Logger, 4, request.GetStatement(), null); // 4 - Cache Command

            // [MAIN] perform transformation.
            IResultCursor cursor = null;
            DataReader result = null;
            try
            {
                cursor = this.Connection.CreateCursor(request);
                result = Connection.ExecuteQuery(cursor, new ExecutionContext(), 0);
            }
            finally
            {
                if (result != null) { try { result.Close(); } catch (System.Exception) { } }
                if (cursor != null) { try { cursor.Reset(); } catch (System.Exception) { } }
            }
        }

        /// <summary>
        /// Check and perform necessary differential action(s) including create, alter, or none if no changes.
        /// </summary>
        /// <param name="table">The table information to replicate.</param>
        /// <param name="sourceColumns">The source columns.</param>
        /// <param name="cachedColumns">The destination colums.</param>
        /// <param name="options">The replication properties.</param>
        /// <returns>
        /// Whether any actions have been applied to reflect the difference.
        /// </returns>
        protected internal virtual bool AlterTableSchema(TableInfo table, IColumnInfo[] sourceColumns, IColumnInfo[] cachedColumns, SyncOptions options)
        {
            if (sourceColumns != null && cachedColumns != null)
            {
                // [Discovery] Collect column schema changes.
                BulkTableWriter.ColumnDiff diff = this.CompareColumns(sourceColumns, cachedColumns, options);

                bool changed = false;

                // handle missing columns and new columns in source
                if (this.Connection.GetConnectionContext().AllowAddColumns && diff.MissingColumns.Length > 0)
                {
                    // this is a potential new column.
                    if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Column [{0}] can't be found in the cache.", new string[] { diff.MissingColumns[0].GetAlias() + " ...", "META", "Cache " }, "META", "Cache "); }

                    // A missing column is an error unless schema change 2, adding columns, is
                    // allowed.
                    if (!options.IsSchemaChangeAllowed(2)) { throw ErrorFactory2.CreateError("", "Unable to cache data. The table schema has been modified.", new object[0]); }

                    // add columns
                    try
                    {
                        this.AddColumns(table, diff.MissingColumns, options.SizeMultiplier);
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] The column [{0}] has been added to the schema.", new string[] { diff.MissingColumns[0].GetAlias() + " ...", "META", "Schema" }, "META", "Schema"); }

                        changed = true;
                    }
                    catch (System.Exception ex)
                    {
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelError, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Unable to add the column [{0}] to the schema. {1}", new string[] { diff.MissingColumns[0].GetAlias() + " ...", StringUtil.GetErrorMessage(ex), "META", "Schema" }, "META", "Schema"); }

                        throw;
                    }
                }
                else
                {
                    // add the missing columns one by one.
                    foreach (IColumnInfo column in diff.MissingColumns)
                    {
                        // this means the column is missing in the cache.
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Column [{0}] can't be found in the cache.", new string[] { column.GetAlias(), "META", "Cache " }, "META", "Cache "); }

                        if (!options.IsSchemaChangeAllowed(2)) { throw ErrorFactory2.CreateError("", "Unable to cache data. The table schema has been modified.", new object[0]); }

                        try
                        {
                            this.AddColumns(table, new IColumnInfo[] { column }, options.SizeMultiplier);
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] The column [{0}] has been added to the schema.", new string[] { column.GetAlias(), "META", "Schema" }, "META", "Schema"); }

                            changed = true;
                        }
                        catch (System.Exception ex)
                        {
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelError, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Unable to add the column [{0}] to the schema. {1}", new string[] { column.GetAlias(), StringUtil.GetErrorMessage(ex), "META", "Schema" }, "META", "Schema"); }

                            throw;
                        }
                    }
                }

                // handle name, data type and size mismatches between source and cache
                ColumnMapping[] changes = diff.ColumnChanges;
                for (int i = 0; i < changes.Length; i++)
                {
                    ColumnMapping mapping = changes[i];
                    // Renaming requires schema change 8. A skipped rename still lets the type and
                    // size checks below run for the same mapping.
                    if (mapping.HasFlag(4))
                    {
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Column name [{0}] does not match the name [{1}] found in the cache.", new string[] { mapping.Source.GetAlias(), mapping.Target.GetName(), "META", "Cache " }, "META", "Cache "); }

                        if (!options.IsSchemaChangeAllowed(8))
                        {
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelVerbose, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Skip the rename operation for column [{0}].", new string[] { mapping.Target.GetName(), "META", "Schema" }, "META", "Schema"); }

                            continue;
                        }

                        // rename column
                        try
                        {
                            this.RenameColumn(table, mapping.Target, mapping.Source);
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] The column [{0}] has been modify from the schema.", new string[] { mapping.Source.GetAlias(), "META", "Schema" }, "META", "Schema"); }

                            changed = true;
                        }
                        catch (System.Exception ex)
                        {
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelError, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] from the schema. {1}", new string[] { mapping.Source.GetAlias(), StringUtil.GetErrorMessage(ex), "META", "Schema" }, "META", "Schema"); }

                            throw;
                        }
                    }

                    // A type change also regenerates the size, so a size-only change is handled
                    // only when no type change was flagged.
                    if (mapping.HasFlag(2))
                    {
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{3}|{4}] Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).", new string[] { mapping.Source.GetAlias(), "" + mapping.Source.GetDataType(), "" + mapping.Target.GetDataType(), "META", "Cache " }, "META", "Cache "); }

                        if (!options.IsSchemaChangeAllowed(32))
                        {
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelVerbose, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Skip the data type alteration for column [{0}].", new string[] { mapping.Target.GetName(), "META", "Schema" }, "META", "Schema"); }
                        }
                        else
                        {
                            // modify column(s) data type
                            try
                            {
                                this.ChangeColumnType(table, mapping.Target, mapping.Source, options.SizeMultiplier);
                                if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] The column [{0}] data type has been modified from the schema.", new string[] { mapping.Source.GetAlias(), "META", "Schema" }, "META", "Schema"); }

                                changed = true;
                            }
                            catch (System.Exception ex)
                            {
                                if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelError, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] data type from the schema. {1}", new string[] { mapping.Source.GetAlias(), StringUtil.GetErrorMessage(ex), "META", "Schema" }, "META", "Schema"); }

                                throw;
                            }
                        }
                    }
                    else if (mapping.HasFlag(1))
                    {
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelVerbose, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{3}|{4}] Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).", new string[] { mapping.Source.GetAlias(), "" + mapping.Source.GetSize(), "" + mapping.Target.GetSize(), "META", "Cache " }, "META", "Cache "); }

                        if (!options.IsSchemaChangeAllowed(16))
                        {
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelVerbose, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Skip the column size alteration for column [{0}].", new string[] { mapping.Target.GetName(), "META", "Schema" }, "META", "Schema"); }
                        }
                        else
                        {
                            // modify column(s) length
                            try
                            {
                                this.ChangeColumnType(table, mapping.Target, mapping.Source, options.SizeMultiplier);
                                if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] The column [{0}] size has been modify from the schema.", new string[] { mapping.Source.GetAlias(), "META", "Schema" }, "META", "Schema"); }

                                changed = true;
                            }
                            catch (System.Exception ex)
                            {
                                if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelError, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Unable to modify the column [{0}] size from the schema. {1}", new string[] { mapping.Source.GetAlias(), StringUtil.GetErrorMessage(ex), "META", "Schema" }, "META", "Schema"); }

                                throw;
                            }
                        }
                    }
                }

                // cleanup unneeded columns.
                IColumnInfo[] unmatched = diff.MatchedColumns;
                // These are cached columns that no source column matched. They are dropped only
                // with schema change 4, and a drop does not set the changed flag.
                for (int i = 0; i < unmatched.Length; i++)
                {
                    IColumnInfo column = unmatched[i];
                    if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Column [{0}] in the cache can't be found from the schema.", new string[] { column.GetName(), "META", "Schema" }, "META", "Schema"); }

                    if (!options.IsSchemaChangeAllowed(4))
                    {
                        if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelVerbose, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] Skip the drop column operation for column [{0}].", new string[] { column.GetName(), "META", "Schema" }, "META", "Schema"); }
                    }
                    else
                    {
                        // drop column(s)
                        try
                        {
                            this.DropColumn(table, column);
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelInfo, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{1}|{2}] The column [{0}] has been drop from the schema.", new string[] { column.GetAlias(), "META", "Schema" }, "META", "Schema"); }
                        }
                        catch (System.Exception ex)
                        {
                            if (Logger != null) { Logger.WriteFullList(DatabaseMetaDataBase.LogLevelError, "", "[" + Connection.GetQueryId() + "|Q-Id]\t[{2}|{3}] Unable to drop the column [{0}] from the schema. {1}", new string[] { column.GetAlias(), StringUtil.GetErrorMessage(ex), "META", "Schema" }, "META", "Schema"); }

                            throw;
                        }
                    }
                }

                // [Finish]
                return changed;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Append new columns to the specified table.
        /// </summary>
        /// <param name="table">The target table.</param>
        /// <param name="columns">The new columns.</param>
        /// <param name="sizeMultiplier">The cache table storage size multifactor.</param>
        protected internal virtual void AddColumns(TableInfo table, IColumnInfo[] columns, int sizeMultiplier)
        {
            if (table == null || columns == null || columns.Length == 0)
            {
                throw new System.Exception("Lack of table name or the column information for adding column.");
            }

            // column(s)
            NodeList<ColumnDefinition> definitions = new NodeList<ColumnDefinition>();
            foreach (IColumnInfo column in columns)
            {
                // Data Type
                ColumnDefinition definition = ColumnSpecFactory.FromColumn(column);
                definition.IsNew = true;

                // Length
                if (column.GetDataType() == 16 || column.GetDataType() == 23)
                {
                    // A source width of -1 is written as the largest int value, not multiplied.
                    if (column.GetSize() == -1)
                    {
                        definition.Size = "" + int.MaxValue;
                    }
                    else
                    {
                        definition.Size = "" + (column.GetSize() * sizeMultiplier);
                    }
                }

                definitions.Add(definition);
            }

            AddColumnsAction action = new AddColumnsAction(definitions, false, false);

            // [ARGS] encapsulate the necessary components.
            ColumnAlteration alteration = new ColumnAlteration(false, (ColumnChange)action);
            alteration.SetTable(table);

            // [MAIN] output ADD COLUMN query.
            SqlDialect dialect = SqlDialect.Create("Sqlite");
            DbRequest request = new DbRequest(CommandParameter.Create(dialect.Generate(alteration)), 1);
            this.LogQuery(this.Logger, 4, request.GetStatement(), null); // 4 - Cache Command

            // [MAIN] perform transformation.
            IResultCursor cursor = null;
            DataReader result = null;
            try
            {
                cursor = this.Connection.CreateCursor(request);
                result = Connection.ExecuteQuery(cursor, new ExecutionContext(), 0);
            }
            finally
            {
                if (result != null) { try { result.Close(); } catch (System.Exception) { } }
                if (cursor != null) { try { cursor.Reset(); } catch (System.Exception) { } }
            }
        }

        /// <summary>
        /// Modify the data type or width (length) of the specified column.
        /// </summary>
        /// <param name="table">The target table.</param>
        /// <param name="cachedColumn">The origin column.</param>
        /// <param name="sourceColumn">The source column.</param>
        /// <param name="sizeMultiplier">The cache table storage size multifactor.</param>
        protected internal virtual void ChangeColumnType(TableInfo table, IColumnInfo cachedColumn, IColumnInfo sourceColumn, int sizeMultiplier)
        {
            if (table == null || cachedColumn == null || sourceColumn == null)
            {
                throw new System.Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
            }

            // column(s)
            NodeList<ColumnDefinition> definitions = new NodeList<ColumnDefinition>();

            // Data Type
            ColumnDefinition definition = ColumnSpecFactory.FromColumn(sourceColumn);
            // The column keeps its cached name while it takes the source type, so a rename is
            // applied separately.
            definition.Name = cachedColumn.GetName(); // for what to modify

            // Adjust length and scale to fit the cache storage restriction.
            if (sourceColumn.GetDataType() == 16 || sourceColumn.GetDataType() == 23)
            {
                definition.Size = "" + (sourceColumn.GetSize() * sizeMultiplier);
            }
            else if (sourceColumn.GetDataType() == 7)
            {
                // Adjust precision
                if (cachedColumn.GetPrecision() > sourceColumn.GetPrecision())
                {
                    definition.Size = "" + cachedColumn.GetPrecision();
                }

                // Adjust scale
                if (cachedColumn.GetScale() > sourceColumn.GetScale())
                {
                    definition.Scale = "" + cachedColumn.GetScale();
                }
            }

            definitions.Add(definition);

            // [ARGS] encapsulate the necessary components.
            ModifyColumnsAction action = new ModifyColumnsAction(definitions);
            ColumnAlteration alteration = new ColumnAlteration((EmptyDialect)null);
            alteration.SetTable(table);
            alteration.SetAction(action);

            // [MAIN] output ALTER COLUMN query.
            SqlDialect dialect = SqlDialect.CreateDefault();
            dialect.Visit(alteration);
            DbRequest request = new DbRequest(CommandParameter.Create(dialect.GetText()), 1);
            this.LogQuery(this.Logger, 4, request.GetStatement(), null); // 4 - Cache Command

            // [MAIN] perform transformation.
            IResultCursor cursor = null;
            DataReader result = null;
            try
            {
                cursor = this.Connection.CreateCursor(request);
                result = Connection.ExecuteQuery(cursor, new ExecutionContext(), 0);
            }
            finally
            {
                if (result != null) { try { result.Close(); } catch (System.Exception) { } }
                if (cursor != null) { try { cursor.Reset(); } catch (System.Exception) { } }
            }
        }

        /// <summary>
        /// Change the name of the specified column.
        /// </summary>
        /// <param name="table">The target table.</param>
        /// <param name="cachedColumn">The origin column.</param>
        /// <param name="sourceColumn">The source column.</param>
        protected internal virtual void RenameColumn(TableInfo table, IColumnInfo cachedColumn, IColumnInfo sourceColumn)
        {
            if (table == null || cachedColumn == null || sourceColumn == null)
            {
                throw new System.Exception("Lack of the table name or the column information for changing column name.");
            }

            // [ARGS] encapsulate the necessary components.
            Expression oldName = new ColumnExpression(cachedColumn.GetName());
            // The new name comes from the source alias, not the source name.
            Expression newName = new ColumnExpression(sourceColumn.GetAlias());

            // [MAIN] output RENAME COLUMN query.
            RenameColumnAction action = new RenameColumnAction(oldName, newName);
            ColumnAlteration alteration = new ColumnAlteration((EmptyDialect)null);
            alteration.SetTable(table);
            alteration.SetAction(action);

            SqlDialect dialect = SqlDialect.CreateDefault();
            dialect.Visit(alteration);
            DbRequest request = new DbRequest(CommandParameter.Create(dialect.GetText()), 1);

            // [MAIN] perform transformation.
            IResultCursor cursor = null;
            DataReader result = null;
            try
            {
                cursor = this.Connection.CreateCursor(request);
                result = Connection.ExecuteQuery(cursor, new ExecutionContext(), 0);
            }
            finally
            {
                if (result != null) { try { result.Close(); } catch (System.Exception) { } }
                if (cursor != null) { try { cursor.Reset(); } catch (System.Exception) { } }
            }
        }

        /// <summary>
        /// Drop the specified column.
        /// </summary>
        /// <param name="table">The target table.</param>
        /// <param name="column">The target column.</param>
        protected internal virtual void DropColumn(TableInfo table, IColumnInfo column)
        {
            string columnName = column.GetName();
            if (table == null || StringUtil.IsNullOrEmpty(columnName))
            {
                throw new System.Exception("Lack of the table name or the column name for dropping column.");
            }

            // [ARGS] encapsulate the necessary components.
            ColumnDefinition definition = new ColumnDefinition();
            NodeList<ColumnDefinition> definitions = new NodeList<ColumnDefinition>();
            definitions.Add(definition);
            definition.Name = columnName;
            DropColumnsAction action = new DropColumnsAction(definitions, false);

            ColumnAlteration alteration = new ColumnAlteration(false, (ColumnChange)action);
            alteration.SetTable(table);

            // [MAIN] output DROP COLUMN query.
            SqlDialect dialect = SqlDialect.Create("Sqlite");
            DbRequest request = new DbRequest(CommandParameter.Create(dialect.Generate(alteration)), 1);
            this.LogQuery(this.Logger, 4, request.GetStatement(), null); // 4 - Cache Command

            // [MAIN] perform transformation.
            IResultCursor cursor = null;
            DataReader result = null;
            try
            {
                cursor = this.Connection.CreateCursor(request);
                result = Connection.ExecuteQuery(cursor, new ExecutionContext(), 0);
            }
            finally
            {
                if (result != null) { try { result.Close(); } catch (System.Exception) { } }
                if (cursor != null) { try { cursor.Reset(); } catch (System.Exception) { } }
            }
        }

        /// <summary>
        /// Evaluates whether the source type narrows into the destination type of the same family.
        /// </summary>
        /// <param name="source">The source column.</param>
        /// <param name="target">The destination column.</param>
        /// <returns>2 if the data type has to change; otherwise 0.</returns>
        protected internal virtual int GetTypeCompatibility(IColumnInfo source, IColumnInfo target)
        {
            int sourceType = source.GetDataType();
            int targetType = target.GetDataType();

            // The type lists are built on first use and cached on the instance. Their order
            // defines what narrowing means.
            if (convertibleTypes == null)
            {
                convertibleTypes = new ItemList<int>();
                convertibleTypes.Add(2);
                convertibleTypes.Add(10);
                convertibleTypes.Add(11);
                convertibleTypes.Add(12);
            }

            if (integerTypes == null)
            {
                integerTypes = new ItemList<int>();
                // A double source against a real target comes later in this list, so it flags a
                // type change. The reverse order never does.
                integerTypes.Add(15); // real (single precision)
                integerTypes.Add(8); // double
            }

            // check whether the source type narrows into the destination type.
            if (sourceType != targetType)
            {
                // Only types in the same family are compared. A change across families, or between
                // types outside both lists, never yields a data type flag.
                if (convertibleTypes.Contains(sourceType) && convertibleTypes.Contains(targetType))
                {
                    if (IsNarrowing(sourceType, targetType, convertibleTypes))
                    {
                        return 2;  // COLUMN DATA TYPE
                    }
                }
                else if (integerTypes.Contains(sourceType) && integerTypes.Contains(targetType))
                {
                    if (IsNarrowing(sourceType, targetType, integerTypes))
                    {
                        return 2;  // COLUMN DATA TYPE
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Evaluates whether the source column size exceeds the destination column size.
        /// </summary>
        /// <param name="source">The source column.</param>
        /// <param name="target">The destination column.</param>
        /// <param name="sizeMultiplier">The cache table storage size multifactor.</param>
        /// <returns>1 if the size has to change; otherwise 0.</returns>
        protected internal virtual int IsSizeCompatible(IColumnInfo source, IColumnInfo target, int sizeMultiplier)
        {
            int sourceType = source.GetDataType();
            int targetType = target.GetDataType();

            //check for equality
            if (sourceType == targetType)
            {
                switch (sourceType)
                {
                    case 16:
                    case 23: // CHAR / VARCHAR
                        // check if column length was modified in the source
                        if (source.GetSize() != -1 && source.GetSize() > (target.GetSize() / sizeMultiplier))
                        {
                            return 1;
                        }
                        break;
                    case 7: // DECIMAL
                        // check if number precision was modified in the source
                        if (source.GetPrecision() > target.GetPrecision() || source.GetScale() > target.GetScale())
                        {
                            return 1;
                        }
                        break;
                    case 8:
                    case 15: // INT32 / INT64
                        // For the integer types, a higher source precision counts as a size
                        // change, not a type change.
                        if (source.GetPrecision() > target.GetPrecision())
                        {
                            return 1;  //LENGTH
                        }
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Evaluates whether these columns match or need a rename, type or size change.
        /// </summary>
        /// <param name="source">The source column.</param>
        /// <param name="cached">The cached column.</param>
        /// <param name="options">The replication properties.</param>
        /// <returns>The match result.</returns>
        protected internal virtual ColumnMapping CreateColumnMapping(IColumnInfo source, IColumnInfo cached, SyncOptions options)
        {
            int flags = 0;

            // name mismatch
            string sourceName = source.GetName();
            string sourceAlias = source.GetAlias();
            string cachedName = cached.GetName();
            // A name mismatch is flagged only when the source alias differs from the cached name
            // and the source name equals it. A column whose alias already matches the cache is
            // never flagged.
            if (!(BackupSqlHelper.NamesEqual(sourceAlias, cachedName, options.CaseSensitive) || !BackupSqlHelper.NamesEqual(sourceName, cachedName, options.CaseSensitive)))
            {
                flags |= 4;
            }

            // data type mismatch                    
            flags |= this.GetTypeCompatibility(source, cached);

            // size mismatch
            flags |= this.IsSizeCompatible(source, cached, options.SizeMultiplier);

            return new ColumnMapping(source, cached, flags);
        }

        /// <summary>
        /// Perform and report the message.
        /// </summary>
        /// <param name="level">The status code.</param>
        /// <param name="headline">The headline.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The parameters for the message.</param>
        protected internal void LogMessage(int level, string headline, string message, string[] args)
        {
            if (Logger != null)
            {
                Logger.WriteList(level, headline, message, args);
            }
        }

        /// <summary>
        /// Stringify message params.
        /// </summary>
        /// <param name="parameters">The parameters of the query.</param>
        /// <returns>The string representation of message params.</returns>
        protected internal static string BuildParameterList(ExecutionContext parameters)
        {
            SqlBuilder builder = new SqlBuilder();
            if (parameters != null)
            {
                int index = 1;
                IExpressionEnumerator<IParameterItem> items = parameters.GetItems();
                try
                {
                    while (items.MoveNext())
                    {
                        IParameterItem item = items.Current;
                        if (builder.GetLength() > 0)
                        {
                            builder.Append(",");
                        }

                        // Parameters without a name are labeled p1, p2 and so on by their
                        // position.
                        string name = (item.GetName() == null) ? ("p" + index) : item.GetName();
                        string value = item.GetValue();
                        if (value == null)
                        {
                            value = "NULL";
                        }

                        builder.Append(name).Append("=").Append("'").Append(value).Append("'");
                        index++;
                    }
                }
                finally
                {
                    IDisposable disposable = items as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Trace the SQL statement.
        /// </summary>
        /// <param name="logger">The tracer.</param>
        /// <param name="level">The status code.</param>
        /// <param name="query">The SQL query.</param>
        /// <param name="parameters">The SQL parameters.</param>
        protected internal void LogQuery(ILogSink2 logger, int level, CommandParameter query, ExecutionContext parameters)
        {
            if (logger != null && query != null)
            {
                SqlBuilder builder = new SqlBuilder();
                builder.Append(MessageFormatter.Format("Executing cache query: [{0}]", new object[] { query.GetText() }));
                string parameterList = BuildParameterList(parameters);
                if (!StringUtil.IsNullOrEmpty(parameterList))
                {
                    builder.Append(" ").Append(MessageFormatter.Format("Args: [{0}].", new object[] { parameterList }));
                }

                logger.WriteEntry(level, "[" + Connection.GetQueryId() + "|Q-Id]\t[META|Cache ] ", builder.ToString(), "META", "Cache ");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Determine appropriate Write Mode for different replication property values.
        /// </summary>
        /// <param name="logger">The tracer.</param>
        /// <param name="table">The target table.</param>
        /// <param name="state">The temporary write state.</param>
        /// <param name="mode">The initial Write Mode.</param>
        /// <param name="options">The replication properties.</param>
        /// <returns>The actual Write Mode for this instance.</returns>
        private int ResolveWriteMode(ILogSink2 logger, TableInfo table, BulkTableWriter.WriteState state, int mode, SyncOptions options)
        {
            if (options.HistoryMode)
            {
                // History mode always uses write mode 1.
                mode = 1;
            }
            else
            {
                if (mode == 1 || mode == 2)
                {
                    // An existing table that was neither created nor truncated in this run may
                    // already hold rows, so only then is the key check needed to pick an
                    // update-capable mode. With UseDeleteFrom set, the check runs anyway.
                    if ((!state.TableCreated && !state.TableTruncated) || options.UseDeleteFrom)
                    {
                        // check primary key
                        bool hasKey = false;
                        foreach (IColumnInfo column in state.Columns)
                        {
                            if (column.IsKey())
                            {
                                hasKey = true;
                                break;
                            }
                        }

                        // With no key column, no forced upsert and no user-supplied key columns,
                        // rows cannot be matched for update, so the write falls back to insert
                        // only.
                        if ((!hasKey) && (!Connection.Options.ForceUpsert) && ((options.KeyMode != 1 || options.KeyColumns == null || options.KeyColumns.Length <= 0)))
                        {
                            if (logger != null) logger.WriteEntry(DatabaseMetaDataBase.LogLevelInfo, "[" + this.Connection.GetQueryId() + "|Q-Id]\t[SQL |Transc] ", "Optimize the action to Insert Only since there's no primary key found in the table '" + table.Quote('[', ']') + "'", "SQL ", "Transc");

                            return 3;
                        }
                        else if (options.IsChangeDataSync)
                        {
                            // Change-data-sync with a usable key switches to mode 6, which selects
                            // the change-data writer.
                            return 6;
                        }
                    }
                    else
                    {
                        // the table was just created or truncated.
                        return 3;
                    }
                }
            }

            // Modes other than 1 and 2 pass through unchanged.
            return mode;
        }

        /// <summary>
        /// Find differences between 2 column sets.
        /// </summary>
        /// <param name="sourceColumns">The source columns.</param>
        /// <param name="cachedColumns">The cached columns.</param>
        /// <param name="options">The replication properties.</param>
        /// <returns>The differences between the source columns and the cached columns.</returns>
        private BulkTableWriter.ColumnDiff CompareColumns(IColumnInfo[] sourceColumns, IColumnInfo[] cachedColumns, SyncOptions options)
        {
            ItemList<IColumnInfo> missing = new ItemList<IColumnInfo>();
            ItemList<ColumnMapping> changes = new ItemList<ColumnMapping>();
            ColumnMetadataCollection remaining = new ColumnMetadataCollection(cachedColumns);

            // separate missing columns from mismatching columns.
            foreach (IColumnInfo column in sourceColumns)
            {
                // The alias is tried first and the name second, so a column that was renamed
                // through an alias still pairs with its cached counterpart.
                int index = BackupSqlHelper.FindColumnIndex(cachedColumns, column.GetAlias(), options.CaseSensitive);

                // If alias not found, then try using the name
                if (index == -1)
                {
                    index = BackupSqlHelper.FindColumnIndex(cachedColumns, column.GetName(), options.CaseSensitive);
                }

                if (index > -1)
                {
                    IColumnInfo cached = cachedColumns[index];
                    ColumnMapping mapping = CreateColumnMapping(column, cached, options);

                    // Each matched cached column is removed here, so whatever remains afterwards
                    // is a cached column with no source counterpart. These become drop candidates.
                    remaining.RemoveColumn(cached); // the cached column is matched

                    // Columns that match with no flags produce no mapping, so an identical schema
                    // yields an empty change list.
                    if (mapping.Flags > 0)
                    {
                        changes.Add(mapping);
                    }
                }
                else
                {
                    missing.Add(column); // column is missing from the cache
                }
            }

            // return result.
            return new BulkTableWriter.ColumnDiff() { MissingColumns = missing.ToArray(), ColumnChanges = changes.ToArray(), MatchedColumns = remaining.GetAllColumns() };
        }

        /// <summary>
        /// Create a new writer based on the bulk write mode and applicable replication properties.
        /// </summary>
        /// <param name="options">The replication properties.</param>
        /// <param name="mode">The write mode.</param>
        /// <returns>The writer based on the supplied parameters.</returns>
        private BulkWriterBase CreateWriter(SyncOptions options, int mode)
        {
            BulkWriterBase writer;
            if (options.HasBulkAction(2))
            {
                switch (mode)
                {
                    case 1:
                        writer = new TempTableWriter(this.Connection, this.Logger, this.BatchSize);
                        break;
                    case 6:
                        // Mode 6 is reached through ResolveWriteMode when change-data-sync has a
                        // usable key.
                        writer = new CdcWriter(this.Connection, this.Logger, this.BatchSize);
                        break;
                    case 2:
                        writer = new UpsertWriter(this.Connection, this.Logger, this.BatchSize);
                        break;
                    case 3:
                        writer = new InsertWriter(this.Connection, this.Logger, this.BatchSize);
                        break;
                    case 4:
                        writer = new TempTableBulkInsert(this.Connection, this.Logger, this.BatchSize);
                        break;
                    case 5:
                        // Mode 5 updates duplicates with UPDATE statements when the connection
                        // supports them.
                        writer = new DuplicateRowUpdater(this.Connection, this.Logger, this.BatchSize);
                        break;
                    default:
                        throw new System.Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
                }
            }
            else if (options.HasBulkAction(4))
            {
                // Without bulk action 2, the mode is ignored and the writer follows bulk action 4
                // and history mode only.
                if (options.HistoryMode)
                {
                    writer = new TempTableWriter(this.Connection, this.Logger, this.BatchSize);
                }
                else
                {
                    writer = new SoftDeleteSync(this.Connection, this.Logger, this.BatchSize);
                }
            }
            else
            {
                throw new System.Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
            }

            return writer;
        }

        /// <summary>
        /// Merge the source schema into the cached schema.
        /// </summary>
        /// <param name="sourceColumns">The source column schema.</param>
        /// <param name="cachedColumns">The cached column schema.</param>
        /// <param name="options">The replication properties.</param>
        /// <returns>The merged column schema.</returns>
        private IColumnInfo[] MergeColumnSchemas(IColumnInfo[] sourceColumns, IColumnInfo[] cachedColumns, SyncOptions options)
        {
            // A missing cache table, or bulk action 1 together with schema change 1, produces a
            // fresh schema built from the source instead of a merge.
            if (cachedColumns == null || cachedColumns.Length == 0)  // Caching table was not created
            {
                return this.BuildCacheSchema(sourceColumns);
            }
            else if (options.HasBulkAction(1) && options.IsSchemaChangeAllowed(1))
            {
                return this.BuildCacheSchema(sourceColumns);
            }

            // gather column intersections.
            BulkTableWriter.ColumnDiff diff = CompareColumns(sourceColumns, cachedColumns, options);

            ColumnMetadataCollection merged = new ColumnMetadataCollection(cachedColumns);

            // add missing columns
            foreach (IColumnInfo column in diff.MissingColumns)
            {
                // A missing column aborts the merge unless adding columns is allowed.
                if (!options.IsSchemaChangeAllowed(2))
                {
                    throw ErrorFactory2.CreateError("", "Unable to cache data. The table schema has been modified.", new object[0]);
                }

                merged.AddColumn(column);
            }

            // adjust changed columns.
            foreach (ColumnMapping mapping in diff.ColumnChanges)
            {
                if (mapping.HasFlag(4))
                {
                    // skip if column rename is not enabled.
                    if (!options.IsSchemaChangeAllowed(8))
                    {
                        continue;
                    }

                    IColumnInfo target = mapping.Target;
                    int index = merged.IndexOf(target);
                    if (index > -1)
                    {
                        // A rename keeps every property of the target column except its name, which
                        // takes the source alias.
                        merged.ReplaceAt(index, IColumnInfo.Create(target, target.GetSourceName(), target.GetCatalogName(), target.GetSchemaName(), target.GetTableName(), target.GetTableAlias(), mapping.Source.GetAlias(), mapping.Source.GetAlias(), target.GetDataType(), target.GetDataTypeName(), target.GetSize(), target.GetPrecision(), target.GetScale(), target.IsNullable(), target.IsReadOnly(), target.IsAutoIncrement(), target.IsUnique(), target.IsHidden(), target.IsKey(), target.IsLong(), target.IsRowVersion(), target.IsExpression()));
                    }
                }

                // check type and size match
                int size;
                if (mapping.Source.GetDataType() == 16 || mapping.Source.GetDataType() == 23) // CHAR or VARCHAR
                {
                    // As with the physical columns, character widths are scaled by the multiplier.
                    // For example, 20 times 3 gives 60.
                    size = mapping.Source.GetSize() * options.SizeMultiplier;
                }
                else
                {
                    size = mapping.Source.GetSize();
                }

                // data type need to be changed.
                if (mapping.HasFlag(2))
                {
                    // skip if column data type modification is not enabled.
                    if (!options.IsSchemaChangeAllowed(32))
                    {
                        // A disallowed type change skips the whole mapping, so its size change is
                        // not applied either.
                        continue;
                    }

                    // modify type
                    IColumnInfo target = mapping.Target;
                    int index = merged.IndexOf(target);
                    if (index > -1)
                    {
                        merged.ReplaceAt(index, IColumnInfo.Create(target, target.GetSourceName(), target.GetCatalogName(), target.GetSchemaName(), target.GetTableName(), target.GetTableAlias(), target.GetName(), target.GetAlias(), mapping.Source.GetDataType(), mapping.Source.GetDataTypeName(), size, mapping.Source.GetPrecision(), mapping.Source.GetScale(), target.IsNullable(), target.IsReadOnly(), target.IsAutoIncrement(), target.IsUnique(), target.IsHidden(), target.IsKey(), target.IsLong(), target.IsRowVersion(), target.IsExpression()));
                    }
                }
                else if (mapping.HasFlag(1))  // length or precision need to be changed.
                {
                    // skip if column length or precision modification is not enabled.
                    if (!options.IsSchemaChangeAllowed(16))
                    {
                        continue;
                    }

                    // modify size
                    IColumnInfo target = mapping.Target;
                    int index = merged.IndexOf(target);
                    if (index > -1)
                    {
                        merged.ReplaceAt(index, IColumnInfo.Create(target, target.GetSourceName(), target.GetCatalogName(), target.GetSchemaName(), target.GetTableName(), target.GetTableAlias(), target.GetName(), target.GetAlias(), target.GetDataType(), target.GetDataTypeName(), size, target.GetPrecision(), target.GetScale(), target.IsNullable(), target.IsReadOnly(), target.IsAutoIncrement(), target.IsUnique(), target.IsHidden(), target.IsKey(), target.IsLong(), target.IsRowVersion(), target.IsExpression()));
                    }
                }
            }

            // remove columns not found in the source
            IColumnInfo[] unmatched = diff.MatchedColumns;
            for (int i = 0; i < unmatched.Length; i++)
            {
                IColumnInfo column = unmatched[i];

                // column dropable?
                if (!options.IsSchemaChangeAllowed(4))
                {
                    continue;
                }

                merged.RemoveColumn(column);
            }

            // [END] return result
            return merged.GetAllColumns();
        }

        /// <summary>
        /// Check whether the source type comes after the destination type in the same type ordering set.
        /// </summary>
        /// <param name="sourceType">The source type.</param>
        /// <param name="targetType">The destination type.</param>
        /// <param name="orderedTypes">The ordered type collection.</param>
        /// <returns>Whether the source type comes after the destination type.</returns>
        private bool IsNarrowing(int sourceType, int targetType, ItemList<int> orderedTypes)
        {
            int sourceIndex = orderedTypes.IndexOf(sourceType);
            int targetIndex = orderedTypes.IndexOf(targetType);

            // A type that is not in the list gets index -1, so it never counts as coming after a
            // listed type.
            return sourceIndex > targetIndex;
        }

        /// <summary>
        /// Regenerate a fully cached schema for the mirror storage.
        /// </summary>
        /// <param name="sourceColumns">The source schema.</param>
        /// <returns>The metadata of cache schema.</returns>
        private IColumnInfo[] BuildCacheSchema(IColumnInfo[] sourceColumns)
        {
            // columns.
            IColumnInfo[] result = new IColumnInfo[sourceColumns.Length];

            for (int i = 0; i < sourceColumns.Length; i++)
            {
                IColumnInfo column = sourceColumns[i];

                // names.
                string name = (column.GetAlias() == null) ? (column.GetName()) : (column.GetAlias());
                string tableName = (column.GetTableAlias() == null) ? (column.GetTableName()) : (column.GetTableAlias());

                // lengths, scales, and precisions.
                int size = -1;
                TypeMapping mapping = this.Connection.GetTypeMapping(DatabaseMetaDataBase.GetTypeName(column.GetDataType()), "" + column.GetSize());
                string[] parts = DatabaseMetaDataBase.SplitTypeSize(mapping, "" + column.GetSize(), "" + column.GetScale());

                int precision, scale;
                // A size of MAX maps to -1 for size, precision and scale alike.
                if (StringUtil.EqualsIgnoreCase("MAX", parts[1]))
                {
                    size = -1; // max
                    precision = -1; // precision
                    scale = -1; // scale
                }
                else
                {
                    size = StringUtil.ToInt32(parts[1], -1); // length
                    // Precision is parsed from the same part as the size, so the two always hold
                    // the same value.
                    precision = StringUtil.ToInt32(parts[1], -1); // precision
                    scale = (StringUtil.IsNullOrEmpty(parts[2]) ? -1 : StringUtil.ToInt32(parts[2], -1)); // scale
                }

                // new schema.
                result[i] = IColumnInfo.Create(column, column.GetSourceName(), column.GetCatalogName(), column.GetSchemaName(), tableName, tableName, name, name, mapping.GetTypeCode(), column.GetDataTypeName(), size, precision, scale, column.IsNullable(), column.IsReadOnly(), column.IsAutoIncrement(), column.IsUnique(), column.IsHidden(), column.IsKey(), column.IsLong(), column.IsRowVersion(), column.IsExpression());
            }

            // return result.
            return result;
        }

        /// <summary>
        /// Check whether a table carries the history mode meta columns.
        /// </summary>
        /// <param name="columns">The columns to check.</param>
        /// <returns>Whether meta column names found.</returns>
        private bool HasHistoryColumns(IColumnInfo[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                string name = columns[i].GetName();
                // Any one of the three meta column names is enough to mark the table as a history
                // table.
                if (StringUtil.EqualsIgnoreCase(name, "_cdatasync_start") || StringUtil.EqualsIgnoreCase(name, "_cdatasync_end") || StringUtil.EqualsIgnoreCase(name, "_cdatasync_active"))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Internal Class

        /// <summary>
        /// These class is used for recording columns to add, remove or modify.
        /// </summary>
        internal sealed class ColumnDiff
        {
            /// <summary> The column candidates to create. </summary>
            public IColumnInfo[] MissingColumns;

            /// <summary> The column candidates to remove. </summary>
            public IColumnInfo[] MatchedColumns;

            /// <summary> The column candidates to change name, type or length. </summary>
            public ColumnMapping[] ColumnChanges;
        }

        /// <summary>
        /// Represents the temporary state of a bulk write.
        /// </summary>
        internal sealed class WriteState
        {
            /// <summary> The table backup handler. </summary>
            public TableBackupBase Backup;

            /// <summary> The metadata of the destination table. </summary>
            public IColumnInfo[] Columns;

            /// <summary> The column indices of the destination table metadata based on the source metadata. </summary>
            public int[] ColumnIndexes;

            /// <summary> Indicates whether the destination table exists. </summary>
            public bool TableExists;

            /// <summary> Indicates whether the table has recently been created. </summary>
            public bool TableCreated;

            /// <summary> Indicates whether the rows have been truncated from the table before adding them. </summary>
            public bool TableTruncated;

            /// <summary>
            /// Create a new temporary bulk write state.
            /// </summary>
            public WriteState()
            {
                this.Backup = null;
                this.Columns = null;
                this.ColumnIndexes = null;

                this.TableExists = false;
                this.TableCreated = false;
                this.TableTruncated = false;
            }
        }

        #endregion
    }
    #endregion
}
