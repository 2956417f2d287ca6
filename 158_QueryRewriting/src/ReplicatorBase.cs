/*
 * Copies rows from a reader into a destination table after bringing the table's schema into line
 * with the reader's columns. Execute reads the source columns and runs FetchSourceColumns between
 * the SyncHelper F, t, k and D calls; that step drops, backs up, creates or alters the table. The
 * result is filtered into a SyncState and the reader's columns are mapped onto it. ExecuteRows may
 * truncate, writes through a writer from getBulkWrite, replays cached duplicate rows through a
 * second writer, commits when option a is set, and restores any backup if anything throws. The
 * SyncState survives between Execute calls only while option ber is set.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Provides a common interface for replicating data from an existing data source to another data source.
    /// </summary>
    internal class ReplicatorBase : ReplicatorBaseType
    {
        #region Protected Fields
        /// <summary>
        /// Destination access used for everything that touches the target: reading column metadata,
        /// the DDL helpers, building the reader-to-table column mapping, committing, and the
        /// connection id shown in every log category.
        /// </summary>
        protected internal RealDbDataAccess Connection;
        /// <summary>
        /// Receives every log message. It may be null, and each direct log call in this class
        /// checks for that first; the SyncHelper calls in Execute receive it unchecked.
        /// </summary>
        protected internal CommandContext Logger;
        /// <summary>
        /// Filled from the constructor's id argument and passed as the third constructor argument
        /// to every writer that getBulkWrite creates.
        /// </summary>
        protected internal int BatchSize;
        /// <summary>
        /// Per-run replication state. Execute creates it on demand and clears it at the end unless
        /// option ber is set, so a non-null value means a previous run chose to keep its cached
        /// columns and backup.
        /// </summary>
        protected internal SyncState State;
        /// <summary>
        /// Mode used whenever no override is set. It is chosen at construction and never changed
        /// afterwards.
        /// </summary>
        private int defaultBulkMode;
        /// <summary>
        /// Override set through SetActionOverride. The value 0 means "no override", so GetAction
        /// falls back to defaultBulkMode.
        /// </summary>
        private int currentBulkMode;
        /// <summary>
        /// Starts as true. It is changed only by SetCommitOnSuccess and is passed to SetRowByRow on
        /// both the main writer and the duplicate-row writer.
        /// </summary>
        private bool m_discardErrorRow;
        /// <summary>
        /// Ordered type-code lists used by CompareColumnTypes, filled on first use. A type's
        /// position in its list is what isIncrease compares, so reordering the Add calls changes
        /// which conversions are reported.
        /// </summary>
        private ValueList<int> length_DataType;
        private ValueList<int> precision_DataType;

        #endregion

        #region Constructors

        /// <summary>
        /// Convenience constructor that fixes the default bulk mode at 1. Under option t(2),
        /// getBulkWrite maps mode 1 to TempTableMergeWriter.
        /// </summary>
        public ReplicatorBase(RealDbDataAccess dataSource, CommandContext handler, int id)
            : this(dataSource, handler, id, 1)
        {
        }

        /// <summary>
        /// Creates a new instance of the replicator.
        /// </summary>
        /// <param name="dataSource">The data source that is written to.</param>
        /// <param name="handler">The handler that receives the log messages.</param>
        /// <param name="id">The id of the replicator.</param>
        /// <param name="bulkMode">Bulk insert mode.</param>
        public ReplicatorBase(RealDbDataAccess dataSource, CommandContext handler, int id, int bulkMode)
        {
            this.Connection = dataSource;
            this.Logger = handler;
            // The value called id is stored as the batch size; nothing else in this class reads
            // it.
            this.BatchSize = id;
            this.defaultBulkMode = bulkMode;
            // No override at start, so GetAction returns the mode passed in until
            // SetActionOverride is called with a non-zero value.
            this.currentBulkMode = 0;
            this.State = null;
            // The default is true, so writers get SetRowByRow(true) unless
            // SetCommitOnSuccess(false) is called before Execute.
            this.m_discardErrorRow = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets only the flag later handed to SetRowByRow. The change takes effect from the next
        /// writer creation, which happens inside ExecuteRows.
        /// </summary>
        public void SetCommitOnSuccess(bool value)
        {
            this.m_discardErrorRow = value;
        }

        /// <summary>
        /// returns the currently active bulk mode, i.e. the current bulk mode or the default bulk mode (if the current one is 0)
        /// </summary>
        public int GetAction()
        {
            // Returns the override when it is non-zero. For example, with default 2 and override 0
            // the result is 2; after SetActionOverride(5) it is 5, and after SetActionOverride(0)
            // it is 2 again.
            return (this.currentBulkMode == 0 ? this.defaultBulkMode : this.currentBulkMode);
        }

        /// <summary>
        /// Passing 0 clears the override. Any other value wins over the default. ExecuteRows and
        /// FetchSourceColumns read the result through GetAction, and mode 4 changes both the schema
        /// path and the truncation decision.
        /// </summary>
        public void SetActionOverride(int bulkMode)
        {
            this.currentBulkMode = bulkMode;
        }

        /// <summary>
        /// Empty virtual hooks, this one and AfterExecute, for subclasses to override.
        /// </summary>
        public virtual void BeforeExecute(MappingSpec table)
        {
        }

        public virtual void AfterExecute(MappingSpec table)
        {
        }

        /// <summary>
        /// Prepares the destination table and transfers the rows.
        /// </summary>
        /// <param name="cacheProvider">Cache data source.</param>
        /// <param name="destProvider">Destination table.</param>
        /// <param name="rOption">The replication options.</param>
        /// <returns>A return result object that indicates the status of the operation.</returns>
        public virtual WriteResult Execute(DataReaderWrapper cacheProvider, MappingSpec destProvider, BulkOptions rOption)
        {
            // Created lazily so a run that keeps State (option ber) can reuse its cached columns,
            // backup and Truncated flag on the next call.
            if (this.State == null)
                this.State = new SyncState();

            WriteResult returnResult = new WriteResult();

            // The destination schema is fetched again only on the first run, or whenever
            // rOption.t(1) holds. Otherwise the CachedColumns from the kept State are reused as
            // they are.
            if (this.State.CachedColumns == null || rOption.t(1))
            {
                ColumnDescriptor[] columnInfo = cacheProvider.pd();

                // This flag is never changed, so D in the finally block always receives true,
                // whether the fetch succeeded or threw.
                bool isLockAcquired = true;
                try
                {
                    // Order matters: F runs before the schema work, t only after it succeeds, k
                    // with the exception when it fails (the exception is then rethrown), and D in
                    // every case.
                    SyncHelper.F(this.Connection, true, rOption.a, Logger);
                    ColumnDescriptor[] sourceColumns = this.FetchSourceColumns(this.State, destProvider, columnInfo, rOption);
                    // Only the filtered list is cached. Key columns and the columns named in
                    // rOption.bfd are kept, expression columns are dropped, and the others are
                    // kept but marked hidden.
                    this.State.CachedColumns = filterColumns(sourceColumns, rOption.bfd, Logger);
                    SyncHelper.t(this.Connection, true, rOption.a, Logger);
                }
                catch (Exception e)
                {
                    SyncHelper.k(this.Connection, true, rOption.a, Logger, e);
                    throw;
                }
                finally
                {
                    SyncHelper.D(this.Connection, isLockAcquired);
                }
            }

            // The reader-to-table index map is rebuilt on every call, even when the columns came
            // from the cache, because the reader's columns may differ from run to run.
            this.State.ColumnIndexes = this.Connection.CreateUpdateMapping(cacheProvider.pd(), this.State.CachedColumns, rOption);

            // Rows are written only when option Y exceeds 1. Otherwise the empty WriteResult
            // created above is returned after the schema work.
            if (rOption.Y > 1)
                returnResult = this.ExecuteRows(cacheProvider, destProvider, rOption);

            // Unless option ber keeps the state, the backup table is dropped and State is cleared,
            // so the next Execute fetches and filters the schema again.
            if (!rOption.ber)
            {
                if (this.State.Backup != null)
                {
                    this.State.Backup.DropBackupTable(destProvider);
                    this.State.Backup = null;
                }

                this.State = null;
            }

            return (returnResult);
        }

        /// <summary>
        /// Transfers the rows and writes the duplicate rows again as updates.
        /// </summary>
        /// <param name="cacheProvider">Cache data source.</param>
        /// <param name="destProvider">Destination table.</param>
        /// <param name="rOption">The replication options.</param>
        /// <returns>A return result object that indicates the status of the operation.</returns>
        protected internal virtual WriteResult ExecuteRows(DataReaderWrapper cacheProvider, MappingSpec destProvider, BulkOptions rOption)
        {
            // Mode 4 skips the truncation below, and optimizeBulkMode may still replace the mode
            // before the writer is chosen.
            int bulkMode = this.GetAction();

            // Truncation needs option h(1), a destination table that exists after the schema step
            // (HasChanges), one that was not just created, and one not already truncated. The last
            // check stops a kept State from truncating twice.
            if (4 != bulkMode && rOption.h(1) && this.State.HasChanges && !this.State.IsNewTable && !this.State.Truncated)
                this.TruncateTable(this.State, destProvider, rOption);

            try
            {
                // Only under option t(2) with H equal to 0 may the mode be changed. The change
                // applies to this run only; currentBulkMode is untouched.
                if (rOption.t(2) && rOption.H == 0)
                    bulkMode = this.optimizeBulkMode(Logger, destProvider, this.State, bulkMode, rOption);

                // The writer gets this replicator as its resolver and the row-by-row flag before
                // Execute, so both must be set ahead of the write.
                BulkWriterBase bulkWriter = getBulkWrite(rOption, bulkMode);
                bulkWriter.SetResolver(this);
                bulkWriter.SetRowByRow(m_discardErrorRow);

                // Writes all rows from the reader using the cached columns and the index map
                // computed in Execute. Its result is what this method returns on success.
                WriteResult returnResult = bulkWriter.Execute(cacheProvider, destProvider, this.State.CachedColumns, this.State.ColumnIndexes, rOption);

                // The writer may hand back a cache of rows it held back. Only object[] values in
                // it are re-sent, as updates, after the main write.
                LookupTable<string, object> duplicateRowHash = bulkWriter.GetRowCache();
                if (duplicateRowHash != null && duplicateRowHash.JO() > 0)
                {
                    long beginTime = ArrayUtil.h();
                    bool duplicateFound = false;
                    ValueList<ColumnDescriptor> clonedTableInfo = new ValueList<ColumnDescriptor>();
                    // Builds the column list in index-map order and skips unmapped entries. For
                    // example, ColumnIndexes [2, -1, 0] gives [CachedColumns[2],
                    // CachedColumns[0]], so each cached row lines up with those columns.
                    for (int i = 0; i < this.State.ColumnIndexes.Length; i++)
                    {
                        if (this.State.ColumnIndexes[i] != -1)
                            clonedTableInfo.Add(this.State.CachedColumns[this.State.ColumnIndexes[i]]);
                    }

                    ColumnDescriptor[] columnInfo = new ColumnDescriptor[clonedTableInfo.lK()];
                    for (int i = 0; i < clonedTableInfo.lK(); i++)
                    {
                        columnInfo[i] = clonedTableInfo.RX(i);
                    }

                    // The batch is a reader-like container over the cached rows, so it can go
                    // through the same writer Execute signature as the original reader.
                    ColumnBatch rs = new ColumnBatch(columnInfo, ((ConfigSource)(object)this.Connection.settings).Uw());

                    // Values that are not object[] are skipped. If none qualify, no update writer
                    // is created, though the completion message is still logged.
                    foreach (object val in duplicateRowHash.Values)
                    {
                        if (val is object[])
                        {
                            rs.h((object[])val);
                            duplicateFound = true;
                        }
                    }

                    if (duplicateFound)
                    {
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(Connection.GetConnectionId()), "Begin updating duplicate rows.");
                        }
                        global::TableDefinition sqlExpression = Connection.GetKeywordSet();

                        BulkWriterBase updateBulkWriter;
                        // Mode 5 (DuplicateRowUpdater) is used when H is not 3 and StringUtil.nU
                        // accepts the keyword set's w with "UPDATE". Otherwise mode 3
                        // (InsertWriter) is used. Without option t(2), getBulkWrite ignores this
                        // mode and picks by t(4).
                        if (rOption.H != 3 && StringUtil.nU(sqlExpression.w, "UPDATE"))
                        {
                            updateBulkWriter = getBulkWrite(rOption, 5);
                        }
                        else
                        {
                            updateBulkWriter = getBulkWrite(rOption, 3);
                        }

                        updateBulkWriter.SetResolver(this);
                        updateBulkWriter.SetRowByRow(m_discardErrorRow);
                        // The update writer's WriteResult is not kept. The caller only sees the
                        // main write's result.
                        updateBulkWriter.Execute(rs, destProvider, this.State.CachedColumns, this.State.ColumnIndexes, rOption);
                    }

                    // The difference between the two ArrayUtil.h readings is what the completion
                    // message reports as elapsed time.
                    long endTime = ArrayUtil.h();
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(Connection.GetConnectionId()),
                            "Completed updating Duplicate Rows. Elapsed time: {0}ms", endTime - beginTime);
                    }
                }

                // A failed commit is logged and rethrown, so the backed up table is restored.
                if (rOption.a)
                {
                    try
                    {
                        Connection.CommitTransaction();
                    }
                    catch (Exception e)
                    {
                        if (Logger != null)
                        {
                            Logger.VK(RealDbDataAccess.LogErrorLevel, LogCategory.SqlBulk.WithSource(Connection.GetConnectionId()), new LogEntry(delegate
                            {
                                return "Commit the cleanup actions is failed. Error:" + StringUtil.hR(e);
                            }));
                        }
                        throw;
                    }
                }

                return returnResult;
            }
            catch (Exception)
            {
                // Any exception from the truncation, the writes or the commit brings back the
                // backed-up table, if one exists, before it is rethrown.
                if (this.State.Backup != null)
                    this.State.Backup.RestoreTable(destProvider);
                throw;
            }
        }

        /// <summary>
        /// this method does the preprocessing for the replicating process (e.g. get schema information or drop and create the table)
        /// </summary>
        /// <param name="info">Stores the state of the replicating process.</param>
        /// <param name="dmtInfo">The destination table.</param>
        /// <param name="cacheColumns">The column information in the caching database.</param>
        /// <param name="rOption">The replication options.</param>
        /// <returns>the column information after checking the schema of the destination table</returns>
        protected internal virtual ColumnDescriptor[] FetchSourceColumns(SyncState info, MappingSpec dmtInfo, ColumnDescriptor[] cacheColumns, BulkOptions rOption)
        {
            ColumnDescriptor[] destColumns;
            try
            {
                // If reading the metadata fails, the error is discarded and the table is treated
                // as missing. The path below may then create it.
                destColumns = Connection.GetColumns(dmtInfo.j(), dmtInfo.L(), dmtInfo.M(), null);
            }
            catch (Exception)
            {
                destColumns = null;
            }

            if (destColumns != null && destColumns.Length > 0)
            {
                // All columns must report the same GetTableName as the first one according to
                // StringUtil.nk. A mismatch means the name resolved in more than one place, and
                // the run stops.
                String destSchemaName = destColumns[0].GetTableName();

                foreach (ColumnDescriptor destColumn in destColumns)
                {
                    if (!StringUtil.nk(destSchemaName, destColumn.GetTableName()))
                    {
                        throw new Exception("Multiple schemas '" + destSchemaName + "', '" + destColumn.GetTableName() +
                            "' contain a table '" + dmtInfo.M() +
                            "'. There is no schema specified, please write it in the replication SQL or set the connection property 'DestinationSchema'.");
                    }
                }
            }

            // In history mode (bfe), the existing table is recreated only when neither beu nor
            // option h(1) is set.
            bool requestConfirm = rOption.bfe && !rOption.beu && !rOption.h(1);

            // create the history table or recreate it if the table exists
            try
            {
                // When bfe is set, every path in this block returns or throws. The shared code
                // after it runs only outside history mode.
                if (rOption.bfe)
                {
                    // A table counts as existing only if metadata came back non-empty. Its history
                    // status depends on any column carrying one of the three fixed history column
                    // names.
                    bool srcExist = destColumns != null && !StringUtil.uu(destColumns.ToString()) && destColumns.Length > 0;
                    bool srcHistoryMode = srcExist && isReplicatedByHistoryMode(destColumns);

                    if (srcExist)
                    {
                        // An existing history table is reused as is, and a non-history one is
                        // refused. Both happen only when recreation is not requested.
                        if (srcHistoryMode && !requestConfirm)
                        {
                            return destColumns;
                        }
                        if (!srcHistoryMode && !requestConfirm)
                        {
                            throw new Exception("This table has been previously replicated with History Mode off. Set DropExisting to true to start using history mode.");
                        }

                        if (requestConfirm)
                        {
                            // Recreation drops the table, builds it from the converted cache
                            // columns, and re-reads the metadata so the caller gets the database's
                            // view of the new table.
                            DropTable(dmtInfo);
                            cacheColumns = SyncHelper.P(cacheColumns, Connection);
                            dmtInfo = CreateTable(dmtInfo, cacheColumns, rOption);
                            return Connection.GetColumns(dmtInfo.j(), dmtInfo.L(), dmtInfo.M(), null);
                        }
                    }
                    else
                    {
                        // No table yet: it is created from the converted cache columns and read
                        // back.
                        cacheColumns = SyncHelper.P(cacheColumns, Connection);
                        dmtInfo = CreateTable(dmtInfo, cacheColumns, rOption);
                        return Connection.GetColumns(dmtInfo.j(), dmtInfo.L(), dmtInfo.M(), null);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            bool hasDestTable = (destColumns != null && destColumns.Length > 0);
            // A table that already holds history columns is refused in history mode, or when beu
            // or option bit 1 is set.
            bool checkTableName = !rOption.bfe && !rOption.beu && !rOption.h(1);

            if (hasDestTable)
            {
                // History mode has already returned above, so at this point only beu or option
                // h(1) can make an existing history table an error.
                if (isReplicatedByHistoryMode(destColumns) && !checkTableName)
                {
                    throw new Exception("This table has been previously replicated with History Mode on. Set DropExisting to true to use Incremental Replication.");
                }
            }

            // Mode 4 does not create, drop or back up the table here. computeDDLToTargetTable
            // predicts the resulting columns and may alter the table itself.
            if (4 == GetAction())
            {
                info.HasChanges = hasDestTable;

                cacheColumns = computeDDLToTargetTable(dmtInfo, cacheColumns, destColumns, rOption);
            }
            else
            {
                // Drop the table
                if (hasDestTable && rOption.v(1))
                {
                    // With m equal to 0 the table is dropped outright, if the connection reports
                    // DDL capability 4. Otherwise only a message is logged, and the table stays
                    // and goes on to the alter path.
                    if (rOption.m == 0)
                    {
                        if (Connection.SupportsDdl(4))
                        {
                            DropTable(dmtInfo);
                            hasDestTable = false;
                        }
                        else
                        {
                            LogMessage(RealDbDataAccess.LogErrorLevel, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()), "Skipped table dropping operation.");
                        }
                    }
                    else
                    {
                        // Execute passes this.State as info, so the null check and the assignment
                        // refer to the same object. An existing backup object is reused for
                        // another BackupTable2 call.
                        if (this.State.Backup == null)
                            info.Backup = new TableBackup(Connection, rOption.a, Logger);

                        LogMessage(4, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()), "Backup the table '{0}'", dmtInfo.u());

                        info.Backup.BackupTable2(dmtInfo, rOption);
                        // After the backup the table is treated as missing, so it is recreated
                        // below.
                        hasDestTable = false;
                    }
                }

                // Modify the schema of table
                bool hasAltered = false;
                // An existing table is altered only if DDL capability 2 is reported. Otherwise its
                // current columns are used unchanged.
                if (hasDestTable)
                {
                    if (Connection.SupportsDdl(2))
                    {
                        if (AlterColumns(dmtInfo, cacheColumns, destColumns, rOption))
                        {
                            hasAltered = true;
                        }
                    }
                    else
                    {
                        LogMessage(RealDbDataAccess.LogErrorLevel, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()), "Skipped table schema alteration operation.");
                    }
                }
                else
                {
                    // Create table
                    if (Connection.SupportsDdl(1))
                    {
                        // The cache columns are converted before creation, and the converted list
                        // is what gets returned if the metadata cannot be read back.
                        cacheColumns = SyncHelper.P(cacheColumns, Connection);
                        dmtInfo = CreateTable(dmtInfo, cacheColumns, rOption);
                        hasAltered = true;

                        hasDestTable = true;
                        // Marks a fresh table so ExecuteRows does not truncate it, and so
                        // optimizeBulkMode can switch modes 1 and 2 to insert (3) unless bew is
                        // set.
                        info.IsNewTable = true;
                    }
                    else
                    {
                        LogMessage(RealDbDataAccess.LogErrorLevel, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()), "Skipped table creation operation.");
                    }
                }

                // HasChanges records whether a destination table exists after this step.
                // ExecuteRows requires it before truncating.
                info.HasChanges = hasDestTable;

                // Metadata is re-read only after a create or alter. An untouched table keeps the
                // columns read at the start.
                if (hasAltered)
                    destColumns = Connection.GetColumns(dmtInfo.j(), dmtInfo.L(), dmtInfo.M(), null);

                // With no destination metadata, the converted cache columns are used only when
                // table creation is unsupported. For example, a missing table with DDL capability
                // 1 unavailable yields the cache columns; a failed read after creation throws.
                if (destColumns == null || destColumns.Length == 0)
                {
                    if (!Connection.SupportsDdl(1) && (cacheColumns != null && cacheColumns.Length > 0))
                    {
                        cacheColumns = SyncHelper.P(cacheColumns, Connection);
                    }
                    else
                    {
                        throw new Exception(StringUtil.Eb("Unable to retrieve the column information of '{0}' table from '{1}' cache provider.",
                                                          new string[] { dmtInfo.M(), Connection.ProviderName() }));
                    }
                }
                else
                    cacheColumns = destColumns;
            }
            return cacheColumns;
        }

        /// <summary>
        /// Backs up the table if requested and truncates it.
        /// </summary>
        protected internal void TruncateTable(SyncState info, MappingSpec table, BulkOptions rOption)
        {
            // A backup is taken only when m is non-zero. This path uses TableBackupCommand, while
            // FetchSourceColumns uses TableBackup for the same Backup slot.
            if (rOption.m != 0)
            {
                if (info.Backup == null)
                    info.Backup = new TableBackupCommand(Connection, rOption.a, Logger);

                LogMessage(4, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()),
                                "Backup the table '{0}'", table.u());
                info.Backup.BackupTable2(table, rOption);

                LogMessage(4, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()),
                                "Truncate the table '{0}'.", table.u());
            }

            try
            {
                // Truncated is set only after SyncHelper.E returns, so a failure leaves the flag
                // false and the exception goes up to ExecuteRows, which restores any backup.
                SyncHelper.E(Connection, table);
                info.Truncated = true;
            }
            catch (Exception)
            {
                LogMessage(4, LogCategory.SqlCache.WithSource(Connection.GetConnectionId()),
                                "Unable to truncate the table '{0}'.", table.u());
                throw;
            }
        }

        /// <summary>
        /// creates a table from the table info and the column info.
        /// </summary>
        protected internal virtual MappingSpec CreateTable(MappingSpec tableInfo, ColumnDescriptor[] cacheColumns, BulkOptions poution)
        {
            // A null table, or a null or empty column list, is rejected before any statement is
            // built.
            if (tableInfo == null || cacheColumns == null || cacheColumns.Length < 1)
                throw new Exception("Lack of table name or the column information for creating table.");
            ColumnCollection<ColumnSpec> cols = new ColumnCollection<ColumnSpec>();

            for (int i = 0; i < cacheColumns.Length; i++)
            {
                ColumnDescriptor columnIn = cacheColumns[i];
                // Each column is converted by jXe.N and flagged with T. For columns with size code
                // 16 or 23 the length string g is then replaced as described below.
                ColumnSpec col = jXe.N(columnIn);
                col.T = true;
                // For column size codes 16 and 23 the length is the scale times option D. For
                // example, scale 50 with D 3 gives "150"; a scale of -1 gives int.MaxValue.
                if (cacheColumns[i].GetColumnSize() == 16 || cacheColumns[i].GetColumnSize() == 23)
                {
                    if (cacheColumns[i].GetScale() == -1)
                    {
                        col.g = int.MaxValue + "";
                    }
                    else
                    {
                        col.g = (cacheColumns[i].GetScale() * poution.D) + "";
                    }
                }
                /* If the table is for staging. */
                if (poution.bfc == 1)
                    col.K = false;
                cols.Add(col);
            }

            // The statement object is rendered with the dialect context from CodeContext.bK,
            // wrapped in a QueryDefinition, logged at level 4, then executed.
            CreateTableQuery createStmt = new CreateTableQuery((SqlDialect)null);
            createStmt.SetIdentifier(tableInfo);
            createStmt.t(cols);
            CodeContext sqlExprObj = CodeContext.bK("Sqlite");
            IOptions eventInfo = new IOptions(QueryDefinition.i(sqlExprObj.bH(createStmt)), 1);
            LogQuery(Logger, 4, eventInfo.k(), null);
            ISqlContext sourceRs = null;
            DataReaderWrapper destProvider = null;
            try
            {
                // The statement is created and run through VQ with empty parameters. Any error
                // here propagates to the caller after the cleanup below.
                sourceRs = Connection.CreateStatement(eventInfo);
                destProvider = Connection.VQ(sourceRs, new CommandParameters(), 0);
            }
            finally
            {
                // Cleanup calls pK on the reader and py on the statement, each in its own try. A
                // failure in one does not skip the other and does not replace an exception already
                // leaving the try block.
                if (destProvider != null)
                {
                    try
                    {
                        destProvider.pK();
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (sourceRs != null)
                {
                    try
                    {
                        sourceRs.py();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            // The same MappingSpec that was passed in is returned. Callers that assign it to
            // dmtInfo keep the same reference.
            return tableInfo;
        }

        /// <summary>
        /// drops a table from the database.
        /// </summary>
        protected internal virtual void DropTable(MappingSpec tableInfo)
        {
            // Unlike CreateTable, this statement is rendered through CodeContext.N, bU and v
            // rather than a named dialect context. The result is logged at level 4 and run with
            // the same cleanup pattern.
            CreateTableStatement2 dropStmt = new CreateTableStatement2((SqlDialect)null);
            dropStmt.SetIdentifier(tableInfo);

            CodeContext sqlExprObj = CodeContext.N();
            sqlExprObj.bU(dropStmt);
            IOptions eventInfo = new IOptions(QueryDefinition.i(sqlExprObj.v()), 1);

            LogQuery(Logger, 4, eventInfo.k(), null);
            ISqlContext sourceRs = null;
            DataReaderWrapper destProvider = null;
            try
            {
                sourceRs = Connection.CreateStatement(eventInfo);
                destProvider = Connection.VQ(sourceRs, new CommandParameters(), 0);
            }
            finally
            {
                if (destProvider != null)
                {
                    try
                    {
                        destProvider.pK();
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (sourceRs != null)
                {
                    try
                    {
                        sourceRs.py();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// this method compares the cache columns with the columns of the table and adds, renames, alters or drops the columns of the table.
        /// </summary>
        protected internal virtual bool AlterColumns(MappingSpec tableInfo, ColumnDescriptor[] sourceColumns, ColumnDescriptor[] destColumns, BulkOptions rOption)
        {
            // A null list on either side means nothing can be compared, so the method reports no
            // change without touching the table.
            if (sourceColumns == null || destColumns == null)
                return false;
            bool hasAltered = false;

            // The diff gives source columns missing from the table, destination columns with no
            // source match, and matched pairs whose flags are non-zero.
            ColumnDiff comparCols = Comparison(sourceColumns, destColumns, rOption);

            // When the keyword set's Q is true, all missing columns go in one AddColumns call.
            // Only the first column's name appears in the log messages.
            if (Connection.GetKeywordSet().Q && comparCols.UnmatchedSource.Length > 0)
            {
                if (Logger != null)
                {
                    Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaCache.WithSource(Connection.GetConnectionId()), "Column [{0}] can't be found in the cache.",
                              (comparCols.UnmatchedSource[0].GetBaseColumnName() == null ? comparCols.UnmatchedSource[0].GetNativeTypeName() : comparCols.UnmatchedSource[0].GetBaseColumnName()));
                }

                // Adding columns needs option v(2). Without it, any missing column stops the run
                // with an error instead of being skipped.
                if (!rOption.v(2))
                {
                    throw MessageFormatter.i("", "Unable to cache data. The table schema has been modified.");
                }
                try
                {
                    AddColumns(tableInfo, comparCols.UnmatchedSource, rOption.D);
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "The column [{0}] has been added to the schema.",
                                  (comparCols.UnmatchedSource[0].GetBaseColumnName() == null ? comparCols.UnmatchedSource[0].GetNativeTypeName() : comparCols.UnmatchedSource[0].GetBaseColumnName()));
                    }
                    hasAltered = true;
                }
                catch (Exception e)
                {
                    if (Logger != null)
                    {
                        Logger.VK(RealDbDataAccess.LogInfoLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), new LogEntry(delegate
                        {
                            string errorMessage = "Unable to add the column [{0}] to the schema. {1}";
                            return StringUtil.VD(errorMessage, true, new object[] { (comparCols.UnmatchedSource[0].GetBaseColumnName() == null ? comparCols.UnmatchedSource[0].GetNativeTypeName() : comparCols.UnmatchedSource[0].GetBaseColumnName()), StringUtil.hR(e) });
                        }));
                    }

                    throw;
                }
            }
            else
            {
                // Otherwise each missing column gets its own AddColumns statement. A failure stops
                // the loop after the earlier columns have already been added.
                foreach (ColumnDescriptor column in comparCols.UnmatchedSource)
                {
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaCache.WithSource(Connection.GetConnectionId()), "Column [{0}] can't be found in the cache.",
                                  (column.GetBaseColumnName() == null ? column.GetNativeTypeName() : column.GetBaseColumnName()));
                    }

                    if (!rOption.v(2))
                    {
                        throw MessageFormatter.i("", "Unable to cache data. The table schema has been modified.");
                    }
                    try
                    {
                        AddColumns(tableInfo, new ColumnDescriptor[] { column }, rOption.D);
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "The column [{0}] has been added to the schema.",
                                      (column.GetBaseColumnName() == null ? column.GetNativeTypeName() : column.GetBaseColumnName()));
                        }
                        hasAltered = true;
                    }
                    catch (Exception e)
                    {
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogInfoLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "Unable to add the column [{0}] to the schema. {1}",
                                      (column.GetBaseColumnName() == null ? column.GetNativeTypeName() : column.GetBaseColumnName()),
                                      StringUtil.hR(e));
                        }
                        throw;
                    }
                }
            }

            // Flag 4 means the name differs, 2 the type and 1 the size. The values come from
            // BuildColumnChange, and a pair may carry several.
            for (int i = 0; i < comparCols.Mappings.Length; i++)
            {
                ColumnMapping2 tStruct = comparCols.Mappings[i];
                if (tStruct.HasFlag(4))
                {
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaCache.WithSource(Connection.GetConnectionId()),
                                  "Column name [{0}] does not match the name [{1}] found in the cache.",
                                  (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()),
                                  (tStruct.TargetColumn.GetNativeTypeName()));
                    }

                    // Without option v(8) the rename is skipped, and continue also skips the type
                    // and size checks for this same column.
                    if (!rOption.v(8))
                    {
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "Skip the rename operation for column [{0}].", tStruct.TargetColumn.GetNativeTypeName());
                        }
                        continue;
                    }

                    try
                    {
                        RenameColumn(tableInfo, tStruct.TargetColumn, tStruct.SourceColumn);
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "The column [{0}] has been modify from the schema.",
                                      (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()));
                        }
                        hasAltered = true;
                    }
                    catch (Exception e)
                    {
                        if (Logger != null)
                        {
                            Logger.VK(RealDbDataAccess.LogInfoLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), new LogEntry(delegate
                            {
                                string errorMessage = "Unable to modify the column [{0}] from the schema. {1}";
                                return StringUtil.VD(errorMessage, true, new object[] { (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()), StringUtil.hR(e) });
                            }));
                        }
                        throw;
                    }
                }

                // A type change (2) takes precedence over a size change (1) because of the
                // else-if. AlterColumnType handles both, so a pair with flags 3 gets a single
                // statement.
                if (tStruct.HasFlag(2))
                {
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaCache.WithSource(Connection.GetConnectionId()),
                                  "Column [{0}] data type ({1}) mismatches to the data type found in the cache ({2}).",
                                  (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()),
                                  (tStruct.SourceColumn.GetColumnSize()),
                                  (tStruct.TargetColumn.GetColumnSize()));
                    }

                    if (!rOption.v(32))
                    {
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "Skip the data type alteration for column [{0}].", tStruct.TargetColumn.GetNativeTypeName());
                        }
                    }
                    else
                    {
                        try
                        {
                            AlterColumnType(tableInfo, tStruct.TargetColumn, tStruct.SourceColumn, rOption.D);
                            if (Logger != null)
                            {
                                Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "The column [{0}] data type has been modified from the schema.",
                                          (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()));
                            }
                            hasAltered = true;
                        }
                        catch (Exception e)
                        {
                            if (Logger != null)
                            {
                                Logger.VK(RealDbDataAccess.LogInfoLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), new LogEntry(delegate
                                {
                                    string errorMessage = "Unable to modify the column [{0}] data type from the schema. {1}";
                                    return StringUtil.VD(errorMessage, true, new object[] { (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()), StringUtil.hR(e) });
                                }));
                            }
                            throw;
                        }
                    }
                }
                else if (tStruct.HasFlag(1))
                {
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaCache.WithSource(Connection.GetConnectionId()),
                                  "Column [{0}] size ({1}) mismatches the column size found in the cache ({2}).",
                                  (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()),
                                  tStruct.SourceColumn.GetScale(),
                                  tStruct.TargetColumn.GetScale());
                    }

                    // Size changes need option v(16). Without it they are only logged, and the
                    // loop moves on.
                    if (!rOption.v(16))
                    {
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "Skip the column size alteration for column [{0}].", tStruct.TargetColumn.GetNativeTypeName());
                        }
                    }
                    else
                    {
                        try
                        {
                            AlterColumnType(tableInfo, tStruct.TargetColumn, tStruct.SourceColumn, rOption.D);
                            if (Logger != null)
                            {
                                Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "The column [{0}] size has been modify from the schema.",
                                          (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()));
                            }
                            hasAltered = true;
                        }
                        catch (Exception e)
                        {
                            if (Logger != null)
                            {
                                Logger.VK(RealDbDataAccess.LogInfoLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), new LogEntry(delegate
                                {
                                    string errorMessage = "Unable to modify the column [{0}] size from the schema. {1}";
                                    return StringUtil.VD(errorMessage, true, new object[] { (tStruct.SourceColumn.GetBaseColumnName() == null ? tStruct.SourceColumn.GetNativeTypeName() : tStruct.SourceColumn.GetBaseColumnName()), StringUtil.hR(e) });
                                }));
                            }
                            throw;
                        }
                    }
                }
            }

            // Destination columns with no source match are dropped only under option v(4). A
            // failed drop is logged and rethrown.
            foreach (ColumnDescriptor destColumn in comparCols.UnmatchedTarget)
            {
                if (Logger != null)
                {
                    Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "Column [{0}] in the cache can't be found from the schema.",
                              destColumn.GetNativeTypeName());
                }

                if (!rOption.v(4))
                {
                    if (Logger != null)
                    {
                        Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "Skip the drop column operation for column [{0}].",
                                  (destColumn.GetBaseColumnName() == null ? destColumn.GetNativeTypeName() : destColumn.GetBaseColumnName()));
                    }
                }
                else
                {
                    try
                    {
                        DropColumn(tableInfo, destColumn);
                        if (Logger != null)
                        {
                            Logger.VV(RealDbDataAccess.LogErrorLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), "The column [{0}] has been drop from the schema.",
                                      (destColumn.GetBaseColumnName() == null ? destColumn.GetNativeTypeName() : destColumn.GetBaseColumnName()));
                        }
                    }
                    catch (Exception e)
                    {
                        if (Logger != null)
                        {
                            Logger.VK(RealDbDataAccess.LogInfoLevel, LogCategory.MetaSchema.WithSource(Connection.GetConnectionId()), new LogEntry(delegate
                            {
                                string errorMessage = "Unable to drop the column [{0}] from the schema. {1}";
                                return StringUtil.VD(errorMessage, true, new object[] { (destColumn.GetBaseColumnName() == null ? destColumn.GetNativeTypeName() : destColumn.GetBaseColumnName()), StringUtil.hR(e) });
                            }));
                        }
                        throw;
                    }
                }
            }

            // True after any successful add, rename, type change or size change.
            // FetchSourceColumns then re-reads the metadata.
            return hasAltered;
        }

        /// <summary>
        /// this method adds columns to a table
        /// </summary>
        protected internal virtual void AddColumns(MappingSpec tableInfo, ColumnDescriptor[] columns, int textScale)
        {
            // An empty column list is rejected just like a missing table.
            if (tableInfo == null || columns == null || columns.Length == 0)
            {
                throw new Exception("Lack of table name or the column information for adding column.");
            }

            ColumnCollection<ColumnSpec> cols = new ColumnCollection<ColumnSpec>();
            foreach (ColumnDescriptor columnIn in columns)
            {
                ColumnSpec col = jXe.N(columnIn);
                col.T = true;
                // Same length rule as CreateTable: for size codes 16 and 23 the length is the
                // scale times textScale, and a scale of -1 gives int.MaxValue.
                if (columnIn.GetColumnSize() == 16 || columnIn.GetColumnSize() == 23)
                {
                    if (columnIn.GetScale() == -1)
                    {
                        col.g = int.MaxValue + "";
                    }
                    else
                    {
                        col.g = (columnIn.GetScale() * textScale) + "";
                    }
                }
                cols.Add(col);
            }

            // All given columns go into one statement, so a multi-column call either runs as one
            // statement or fails as one.
            AddColumnStatement t = new AddColumnStatement(cols, false, false);
            TableDefinition r = new TableDefinition(false, (SpecBase)t);

            r.SetIdentifier(tableInfo);
            CodeContext sqlExprObj = CodeContext.bK("Sqlite");
            IOptions eventInfo = new IOptions(QueryDefinition.i(sqlExprObj.bH(r)), 1);

            // Logged at level 2, like the other alter-style statements, while create and drop use
            // level 4.
            LogQuery(Logger, 2, eventInfo.k(), null);

            ISqlContext sourceRs = null;
            DataReaderWrapper destProvider = null;
            try
            {
                sourceRs = Connection.CreateStatement(eventInfo);
                destProvider = Connection.VQ(sourceRs, new CommandParameters(), 0);
            }
            finally
            {
                if (destProvider != null)
                {
                    try
                    {
                        destProvider.pK();
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (sourceRs != null)
                {
                    try
                    {
                        sourceRs.py();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// alters the data type (width) of a column
        /// </summary>
        protected internal virtual void AlterColumnType(MappingSpec tableInfo, ColumnDescriptor oldColumn, ColumnDescriptor newColumn, int dataScale)
        {
            // Any null argument is rejected. oldColumn supplies the column's current name and
            // newColumn supplies the target type.
            if (tableInfo == null || oldColumn == null || newColumn == null)
            {
                throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
            }

            ColumnCollection<ColumnSpec> cols = new ColumnCollection<ColumnSpec>();
            ColumnSpec col = jXe.N(newColumn);

            // The spec is built from the new column, but e is set to the old column's
            // GetNativeTypeName, so the statement refers to the existing column.
            col.e = oldColumn.GetNativeTypeName();
            // For size codes 16 and 23 the length is the scale times dataScale, for example scale
            // 40 with dataScale 2 gives "80". There is no special case for -1 here.
            if (newColumn.GetColumnSize() == 16 || newColumn.GetColumnSize() == 23)
            {
                col.g = (newColumn.GetScale() * dataScale) + "";
            }
            else if (newColumn.GetColumnSize() == 7)
            {
                // For code 7 the larger flags and offset win. For example, old flags 12 against
                // new flags 10 sets g to "12"; when the new values are larger, jXe.N's values
                // stay.
                if (oldColumn.GetFlags() > newColumn.GetFlags())
                {
                    col.g = oldColumn.GetFlags() + "";
                }
                if (oldColumn.GetOffset() > newColumn.GetOffset())
                {
                    col.chv = oldColumn.GetOffset() + "";
                }
            }

            cols.Add(col);

            AlterColumnStatement columnList = new AlterColumnStatement(cols);

            TableDefinition alterColumnStmt = new TableDefinition((SqlDialect)null);
            alterColumnStmt.SetIdentifier(tableInfo);
            alterColumnStmt.SetStatement(columnList);

            CodeContext sqlExprObj = CodeContext.N();
            sqlExprObj.bU(alterColumnStmt);
            IOptions eventInfo = new IOptions(QueryDefinition.i(sqlExprObj.v()), 1);

            LogQuery(Logger, 2, eventInfo.k(), null);

            ISqlContext sourceRs = null;
            DataReaderWrapper destProvider = null;
            try
            {
                sourceRs = Connection.CreateStatement(eventInfo);
                destProvider = Connection.VQ(sourceRs, new CommandParameters(), 0);
            }
            finally
            {
                if (destProvider != null)
                {
                    try
                    {
                        destProvider.pK();
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (sourceRs != null)
                {
                    try
                    {
                        sourceRs.py();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// this method renames a column
        /// </summary>
        protected internal virtual void RenameColumn(MappingSpec tableInfo, ColumnDescriptor oldColumn, ColumnDescriptor newColumn)
        {
            if (tableInfo == null || oldColumn == null || newColumn == null)
            {
                throw new Exception("Lack of the table name or the column information for changing column name.");
            }

            // The column is renamed from the destination's GetNativeTypeName to the source's
            // GetBaseColumnName. This matches BuildColumnChange, which sets flag 4 only when the
            // native name matched but the base name did not.
            NamedReference regColName = new NamedExpression(oldColumn.GetNativeTypeName());
            NamedReference newColName = new NamedExpression(newColumn.GetBaseColumnName());

            RenameColumnSpec renameColumnStmt = new RenameColumnSpec(regColName, newColName);

            TableDefinition alterTableStmt = new TableDefinition((SqlDialect)null);
            alterTableStmt.SetIdentifier(tableInfo);
            alterTableStmt.SetStatement(renameColumnStmt);

            CodeContext sqlExprExt = CodeContext.N();
            sqlExprExt.bU(alterTableStmt);

            IOptions eventInfo = new IOptions(QueryDefinition.i(sqlExprExt.v()), 1);

            LogQuery(Logger, 2, eventInfo.k(), null);

            ISqlContext sourceRs = null;
            DataReaderWrapper destProvider = null;
            try
            {
                sourceRs = Connection.CreateStatement(eventInfo);
                destProvider = Connection.VQ(sourceRs, new CommandParameters(), 0);
            }
            finally
            {
                if (destProvider != null)
                {
                    try
                    {
                        destProvider.pK();
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (sourceRs != null)
                {
                    try
                    {
                        sourceRs.py();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// this method drops a column from a table
        /// </summary>
        protected internal virtual void DropColumn(MappingSpec tableInfo, ColumnDescriptor column)
        {
            // The name comes from GetNativeTypeName and is read before the check. The check
            // rejects a null table or a name that StringUtil.uu rejects.
            string columnName = column.GetNativeTypeName();
            if (tableInfo == null || StringUtil.uu(columnName))
            {
                throw new Exception("Lack of the table name or the column name for dropping column.");
            }

            ColumnSpec dColumn = new ColumnSpec();
            ColumnCollection<ColumnSpec> dColumns = new ColumnCollection<ColumnSpec>();
            dColumns.Add(dColumn);
            dColumn.e = columnName;

            DropColumnSpec dropColumnStmt = new DropColumnSpec(dColumns, false);

            TableDefinition alterTableStmt = new TableDefinition(false, (SpecBase)dropColumnStmt);

            alterTableStmt.SetIdentifier(tableInfo);

            // Rendered with the same dialect context as CreateTable and AddColumns, and logged at
            // level 4.
            CodeContext sqlExprObj = CodeContext.bK("Sqlite");
            IOptions eventInfo = new IOptions(QueryDefinition.i(sqlExprObj.bH(alterTableStmt)), 1);

            LogQuery(Logger, 4, eventInfo.k(), null);

            ISqlContext sourceRs = null;
            DataReaderWrapper destProvider = null;
            try
            {
                sourceRs = Connection.CreateStatement(eventInfo);
                destProvider = Connection.VQ(sourceRs, new CommandParameters(), 0);
            }
            finally
            {
                if (destProvider != null)
                {
                    try
                    {
                        destProvider.pK();
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (sourceRs != null)
                {
                    try
                    {
                        sourceRs.py();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// returns 2 if the data type of the source column does not fit the data type of the destination column, and 0 otherwise.
        /// </summary>
        protected internal virtual int CompareColumnTypes(ColumnDescriptor srcColumn, ColumnDescriptor destColumn)
        {
            // The flag value 2 from here is ORed into the pair's flags by BuildColumnChange. Equal
            // type codes always give 0.
            int srcDataType = srcColumn.GetColumnSize();
            int destDataType = destColumn.GetColumnSize();

            // The lists are built once per instance and then reused by later comparisons.
            if (length_DataType == null)
            {
                length_DataType = new ValueList<int>();
                length_DataType.Add(14);
                length_DataType.Add(10);
                length_DataType.Add(11);
                length_DataType.Add(12);
                length_DataType.Add(7);
            }
            if (precision_DataType == null)
            {
                precision_DataType = new ValueList<int>();
                precision_DataType.Add(15);
                precision_DataType.Add(8);
            }

            // Both codes must be in the same list. For example, source 12 against destination 10
            // sits at index 3 against 1 and returns 2, while 10 against 12 returns 0. In the other
            // list, 8 against 15 returns 2.
            if (srcDataType != destDataType)
            {
                if (length_DataType.Contains(srcDataType) && length_DataType.Contains(destDataType))
                {
                    if (isIncrease(srcDataType, destDataType, length_DataType))
                        return 2;
                }
                else if (precision_DataType.Contains(srcDataType) && precision_DataType.Contains(destDataType))
                {
                    if (isIncrease(srcDataType, destDataType, precision_DataType))
                        return 2;
                }
                else if (srcDataType == 16 || srcDataType == 23)
                {
                    // A differing type whose source code is 16 or 23 always counts as a type
                    // change unless both codes share a list, and they never do, since neither list
                    // contains 16 or 23.
                    return 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// returns 1 if the source column needs a bigger size, precision or scale than the destination column, and 0 otherwise.
        /// </summary>
        protected internal virtual int GetTypeChangeRisk(ColumnDescriptor srcColumn, ColumnDescriptor destColumn, int textScale, ColumnOptions typeInfo)
        {
            // Only equal type codes are checked here, and a result of 1 marks a size change. A
            // matched typeInfo can waive it: W for codes 16 and 23, m for the rest.
            int srcDataType = srcColumn.GetColumnSize();
            int destDataType = destColumn.GetColumnSize();

            if (srcDataType == destDataType)
            {
                switch (srcDataType)
                {
                    case 16:
                    case 23:
                        // The destination scale is divided by textScale with integer division, so
                        // textScale must be non-zero when this line is reached. For example,
                        // destination 300 with textScale 3 gives 100, so a source scale of 120
                        // returns 1. A source scale of -1 never does.
                        if (srcColumn.GetScale() != -1 && srcColumn.GetScale() > destColumn.GetScale() / textScale)
                            return (typeInfo != null && typeInfo.W) ? 0 : 1;
                        break;
                    case 7:
                        // For code 7 either a larger flags value or a larger offset on the source
                        // side is enough to report a size change.
                        if (srcColumn.GetFlags() > destColumn.GetFlags() || srcColumn.GetOffset() > destColumn.GetOffset())
                            return (typeInfo != null && typeInfo.m) ? 0 : 1;
                        break;
                    case 6:
                    case 17:
                        // Codes 6 and 17 compare only the offset, and codes 8 and 15 below compare
                        // only the flags.
                        if (srcColumn.GetOffset() > destColumn.GetOffset())
                            return (typeInfo != null && typeInfo.m) ? 0 : 1;
                        break;
                    case 8:
                    case 15:
                        if (srcColumn.GetFlags() > destColumn.GetFlags())
                            return (typeInfo != null && typeInfo.m) ? 0 : 1;
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// compares the source column with the destination column. The flags of the result:
        /// 1: the size differs, 2: the data type differs, 4: the column name differs.
        /// </summary>
        protected internal virtual ColumnMapping2 BuildColumnChange(ColumnDescriptor srcColumn, ColumnDescriptor destColumn, BulkOptions rOption)
        {
            // Flags build up by OR. For example, a renamed column whose type also changed gets 4 |
            // 2 = 6.
            int valueFormat = 0;

            string srcColumnName = srcColumn.GetNativeTypeName();
            string srcColumnWUName = srcColumn.GetBaseColumnName();
            string destColumnName = destColumn.GetNativeTypeName();

            // Flag 4 is set when SyncHelper.M rejects the source's base name against the
            // destination name but accepts the source's native name, both under rOption.e.
            if (!SyncHelper.M(srcColumnWUName, destColumnName, rOption.e) &&
                SyncHelper.M(srcColumnName, destColumnName, rOption.e))
                valueFormat |= 4;

            ColumnOptions DbTypeUtil = null;

            string dbType = null;
            // An extended type hint stored on the destination column overrides its column size
            // code when looking up the type name. When StringUtil.nJ yields the fallback -1, the
            // size code is used.
            int hintDataType = StringUtil.nJ(destColumn.GetStringProperty("RealDbExtendDataType"), -1);
            if (hintDataType == -1)
                dbType = RealDbDataAccess.GetDbTypeName(destColumn.GetColumnSize());
            else
                dbType = RealDbDataAccess.GetDbTypeName(hintDataType);
            try
            {
                bool isUnsigned = StringUtil.nw(destColumn.GetStringProperty("IsUnsigned"), false);
                // The destination column's scale, flags, offset and unsigned property are used to
                // find the matching type description. It may come back null or throw, and both are
                // absorbed below.
                DbTypeUtil = Connection.FindMatchingDataType(dbType, destColumn.GetScale(), destColumn.GetFlags(), destColumn.GetOffset(), isUnsigned);
                // When a code 7 source maps to a type whose f is not 7, a substitute type is
                // chosen from the source's flags and offset, and the source descriptor is rebuilt
                // with that type and size.
                if (srcColumn.GetColumnSize() == 7 && DbTypeUtil.f != 7)
                {
                    // The limit comes from q and defaults to 38 when q cannot be read through nJ.
                    int numMaxLen = StringUtil.nJ(DbTypeUtil.q, 38);
                    String goodDBType = null;
                    int size = -1;
                    // Example traces: flags 0 gives VARCHAR size 129; flags 40 with offset 2 and
                    // limit 38 gives VARCHAR size 42; flags 3 with offset 5 gives FLOAT with size
                    // -1; flags 20 with offset 25 gives VARCHAR size 27.
                    if (srcColumn.GetFlags() <= 0)
                    {
                        /* invalid precision --> Use the smallest varchar. */
                        goodDBType = "VARCHAR";
                        size = 129;
                    }
                    else if (srcColumn.GetFlags() >= srcColumn.GetOffset())
                    {
                        // When flags are at least the offset but within the limit, no substitute
                        // is chosen and the source column is left as it is.
                        if (srcColumn.GetFlags() > numMaxLen)
                        {
                            goodDBType = "VARCHAR";
                            size = System.Math.Abs(srcColumn.GetFlags()) + 2;
                        }
                    }
                    else if (srcColumn.GetFlags() < srcColumn.GetOffset())
                    {
                        if (srcColumn.GetFlags() < 7)
                        {
                            goodDBType = "FLOAT";
                        }
                        else if (srcColumn.GetFlags() < 15)
                        {
                            goodDBType = "DOUBLE";
                        }
                        else
                        {
                            goodDBType = "VARCHAR";
                            size = System.Math.Abs(srcColumn.GetOffset()) + 2;
                        }
                    }

                    if (goodDBType != null)
                    {
                        // The substitute descriptor keeps ordinal and names and takes the found
                        // type's f as its type code. Later comparisons see this rebuilt column,
                        // and so does the returned mapping.
                        DbTypeUtil = Connection.FindMatchingDataType(goodDBType, size, srcColumn.GetFlags(), srcColumn.GetOffset(), isUnsigned);
                        srcColumn =
                            new ColumnDescriptor(srcColumn.GetOrdinal(), srcColumn.GetSchemaName(), srcColumn.GetBaseSchemaName(), srcColumn.GetNativeTypeName(), srcColumn.GetBaseColumnName(), DbTypeUtil.f, size);
                    }
                }
            }
            catch (Exception)
            {
            }

            // When the matched type's v is 2, the type and size comparisons are skipped entirely,
            // so only the name flag can be set.
            if (!((DbTypeUtil != null) && (DbTypeUtil.v == 2)))
            {
                valueFormat |= CompareColumnTypes(srcColumn, destColumn);
                valueFormat |= GetTypeChangeRisk(srcColumn, destColumn, rOption.D, DbTypeUtil);
            }

            return new ColumnMapping2(srcColumn, destColumn, valueFormat);
        }

        /// <summary>
        /// passes a message to the log handler.
        /// </summary>
        /// <param name="code">The log level.</param>
        /// <param name="message">The log category.</param>
        /// <param name="formatStr">The message format.</param>
        /// <param name="exceptionArgs">The arguments of the message.</param>
        protected internal void LogMessage(int code, ErrorCategory message, string formatStr, params object[] exceptionArgs)
        {
            // A null Logger makes this a no-op, so callers can log without checking.
            if (Logger != null)
            {
                Logger.VV(code, message, formatStr, exceptionArgs);
            }
        }

        /// <summary>
        /// builds the list of the query parameters for the log.
        /// </summary>
        protected internal static string BuildQueryParameters(CommandParameters parameters)
        {
            // Produces a list like p1='5',@x='NULL'. A parameter whose N() is null is named p plus
            // its 1-based position, and a null u() value is written as the quoted text NULL. A
            // null collection gives an empty string.
            TextBuilder strBuilder = new TextBuilder();
            if (parameters != null)
            {
                int index = 1;
                ListEnumerator<DbParameter2> enumerator = parameters.N();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DbParameter2 ldType = enumerator.Current;
                        if (strBuilder.Y() > 0)
                        {
                            strBuilder.ZT(",");
                        }

                        // The index counts every parameter, named or not, so an unnamed third
                        // parameter is p3 even if the first two had names.
                        string cName = ldType.N() == null ? "p" + index : ldType.N();
                        string cValue = ldType.u();

                        if (cValue == null)
                        {
                            cValue = "NULL";
                        }

                        strBuilder.ZT(cName).ZT("=").ZT("'").ZT(cValue).ZT("'");
                        index++;
                    }
                }
                finally
                {
                    // The enumerator is disposed even if reading a parameter throws.
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// logs a query that is executed against the cache.
        /// </summary>
        protected internal void LogQuery(CommandContext handler, int errorCode, QueryDefinition query, CommandParameters parameters)
        {
            // Nothing is logged when the handler or the query is null.
            if (handler != null && query != null)
            {
                // The text is built inside the delegate, so the query rendering and the parameter
                // list are produced only when VK invokes it. The Args part is added only when
                // StringUtil.uu rejects the parameter string.
                LogEntry message = new LogEntry(delegate
                {
                    TextBuilder strBuilder = new TextBuilder();
                    strBuilder.ZT(StringFormatter.j("Executing cache query: [{0}]", new object[] { query.F() }));
                    string fennoNixfListColumn = BuildQueryParameters(parameters);
                    if (!StringUtil.uu(fennoNixfListColumn))
                    {
                        strBuilder.ZT(" ").ZT(StringFormatter.j("Args: [{0}].", new object[] { fennoNixfListColumn }));
                    }
                    return strBuilder.ToString();
                });
                handler.VK(errorCode, LogCategory.MetaCache.WithSource(Connection.GetConnectionId()), message);
            }
        }

        /// <summary>
        /// Result of Comparison. UnmatchedSource holds source columns with no destination match,
        /// Mappings holds matched pairs with non-zero flags, and UnmatchedTarget comes from
        /// ColumnMapping.F after u has been applied for each matched destination column.
        /// </summary>
        internal sealed class ColumnDiff
        {
            public ColumnDescriptor[] UnmatchedSource;
            public ColumnDescriptor[] UnmatchedTarget;
            public ColumnMapping2[] Mappings;
        }

        /// <summary>
        /// Shared between Execute, ExecuteRows, FetchSourceColumns and TruncateTable for one run.
        /// It is reused across runs while option ber is set.
        /// </summary>
        internal sealed class SyncState
        {
            /// <summary>
            /// Backup taken before a drop or truncate. ExecuteRows restores it on failure, and
            /// Execute drops it when the state is discarded.
            /// </summary>
            public TableBackupStrategy Backup = null;
            public ColumnDescriptor[] CachedColumns = null;
            /// <summary>
            /// For each reader column, the index into CachedColumns, or -1 when unmapped. It is
            /// rebuilt on every Execute.
            /// </summary>
            public int[] ColumnIndexes = null;
            /// <summary>
            /// Set from whether a destination table exists after the schema step. ExecuteRows
            /// requires it before truncating.
            /// </summary>
            public bool HasChanges = false;
            public bool IsNewTable = false;
            public bool Truncated = false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// chooses the bulk mode from the replication options and the state of the destination table.
        /// </summary>
        private int optimizeBulkMode(CommandContext handler, MappingSpec destProvider, SyncState info, int bulkMode, BulkOptions rOption)
        {
            // History mode always picks 3 when M is set and 1 otherwise, whatever mode was asked
            // for.
            if (rOption.bfe)
            {
                if (rOption.M)
                {
                    return 3;
                }
                bulkMode = 1;
                return bulkMode;
            }

            // Only modes 1 and 2 are reconsidered here. Any other mode is returned unchanged.
            if (bulkMode == 1 || bulkMode == 2)
            {
                // A just-created or just-truncated table switches to 3 unless bew is set.
                if ((info.IsNewTable || info.Truncated) && !rOption.bew)
                {
                    return 3;
                }
                bool primaryKeyExist = false;
                // The IsSigned flag is what this code treats as a key column, as its log message
                // says. One such column is enough to keep modes 1 and 2.
                foreach (ColumnDescriptor column in info.CachedColumns)
                {
                    if (column.IsSigned())
                    {
                        primaryKeyExist = true;
                        break;
                    }
                }
                // Without any such column, and unless p equals 1, the mode falls back to 3 and a
                // debug message is logged.
                if (!primaryKeyExist && rOption.p != 1)
                {
                    if (handler != null)
                    {
                        handler.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlTransaction.WithSource(Connection.GetConnectionId()), "Optimize the action to Insert Only since there's no primary key found in the table '{0}'", destProvider.v('[', ']'));
                    }
                    return 3;
                }
            }

            return bulkMode;
        }

        /// <summary>
        /// compares the source columns with the destination columns.
        /// </summary>
        private ColumnDiff Comparison(ColumnDescriptor[] scrColumns, ColumnDescriptor[] destColumns, BulkOptions rOption)
        {
            // Source columns are looked up by name in the destination, and unmatched ones are
            // collected. The destination columns go into a ColumnMapping from which
            // UnmatchedTarget is later taken.
            ValueList<ColumnDescriptor> sourceColumnWithoutValue = new ValueList<ColumnDescriptor>();
            ValueList<ColumnMapping2> valueFormat = new ValueList<ColumnMapping2>();

            ColumnMapping mergeTool = new ColumnMapping(destColumns);

            foreach (ColumnDescriptor srcColumn in scrColumns)
            {
                // The base column name is tried first, then the native name. For example, a source
                // whose base name is absent but whose native name matches the third destination
                // column pairs with that column.
                int pos = SyncHelper.q(destColumns, srcColumn.GetBaseColumnName(), rOption.e);
                if (pos == -1)
                {
                    pos = SyncHelper.q(destColumns, srcColumn.GetNativeTypeName(), rOption.e);
                }

                if (pos > -1)
                {
                    ColumnDescriptor destColumn = destColumns[pos];

                    ColumnMapping2 tStruct = BuildColumnChange(srcColumn, destColumn, rOption);

                    // u is applied to every matched destination column, whether or not its pair
                    // has flags, before F builds UnmatchedTarget.
                    mergeTool.u(destColumn);
                    // Pairs without any flag are dropped, so Mappings lists only columns needing a
                    // rename, type change or size change.
                    if (tStruct.Flags > 0)
                    {
                        valueFormat.Add(tStruct);
                    }
                }
                else
                {
                    sourceColumnWithoutValue.Add(srcColumn);
                }
            }

            ColumnDiff result = new ColumnDiff();
            result.UnmatchedSource = sourceColumnWithoutValue.A();
            result.Mappings = valueFormat.A();
            result.UnmatchedTarget = mergeTool.F();
            return result;
        }

        /// <summary>
        /// this method gets a bulk writer for the replicator
        /// </summary>
        /// <param name="rOption">The option of the replication.</param>
        /// <param name="bulkmode">The method of writing the rows.</param>
        private BulkWriterBase getBulkWrite(BulkOptions rOption, int bulkmode)
        {
            // Under t(2), modes 1 to 5 pick TempTableMergeWriter, UpsertWriter, InsertWriter,
            // TempTableBulkInserter and DuplicateRowUpdater in that order, and any other mode
            // throws. The t(2) check is made before t(4).
            BulkWriterBase bulkWriter;

            if (rOption.t(2))
            {
                switch (bulkmode)
                {
                    case 1:
                        bulkWriter = new TempTableMergeWriter(Connection, Logger, BatchSize);
                        break;
                    case 2:
                        bulkWriter = new UpsertWriter(Connection, Logger, BatchSize);
                        break;
                    case 3:
                        bulkWriter = new InsertWriter(Connection, Logger, BatchSize);
                        break;
                    case 4:
                        bulkWriter = new TempTableBulkInserter(Connection, Logger, BatchSize);
                        break;
                    case 5:
                        bulkWriter = new DuplicateRowUpdater(Connection, Logger, BatchSize);
                        break;
                    default:
                        throw new Exception("Unable the transfer rows because the 'Bulk Write Mode' is not supported.");
                }
            }
            else if (rOption.t(4))
            {
                // Under t(4) without t(2), the mode argument is ignored: history mode (bfe) picks
                // TempTableMergeWriter, and anything else picks RowDeleter.
                if (rOption.bfe)
                {
                    bulkWriter = new TempTableMergeWriter(Connection, Logger, BatchSize);
                }
                else
                {
                    bulkWriter = new RowDeleter(Connection, Logger, BatchSize);
                }
            }
            else
            {
                // If neither t(2) nor t(4) holds, no writer can be built and the run stops.
                throw new Exception("Unable the transfer rows because the 'Bulk Transfer Action' is not supported.");
            }

            return bulkWriter;
        }

        /// <summary>
        /// computes the columns of the destination table after the schema changes
        /// </summary>
        /// <param name="dmtInfo">The destination table.</param>
        /// <param name="cacheColumns">The column information in the caching database.</param>
        /// <param name="destColumns">The column information in the destination database.</param>
        /// <param name="rOption">The replication options.</param>
        private ColumnDescriptor[] computeDDLToTargetTable(MappingSpec dmtInfo, ColumnDescriptor[] cacheColumns, ColumnDescriptor[] destColumns, BulkOptions rOption)
        {
            // With no destination columns, or when t(1) and v(1) both hold, the converted cache
            // columns are returned without any comparison or alteration.
            if (destColumns == null || destColumns.Length == 0)
            {
                return SyncHelper.P(cacheColumns, Connection);
            }

            if (rOption.t(1) && rOption.v(1))
            {
                return SyncHelper.P(cacheColumns, Connection);
            }

            // A second ColumnMapping over the destination columns is edited to predict the columns
            // after the schema changes that the options allow.
            ColumnDiff comparCols = Comparison(cacheColumns, destColumns, rOption);
            ColumnMapping mergeTool = new ColumnMapping(destColumns);

            // Missing source columns require option v(2), exactly as in AlterColumns. Each missing
            // column is passed to F on the mapping.
            foreach (ColumnDescriptor column in comparCols.UnmatchedSource)
            {
                if (!rOption.v(2))
                    throw MessageFormatter.i("", "Unable to cache data. The table schema has been modified.");
                mergeTool.F(column);
            }

            for (int i = 0; i < comparCols.Mappings.Length; i++)
            {
                ColumnMapping2 tStruct = comparCols.Mappings[i];
                // Under v(8) a renamed column's entry is replaced with a copy built from the
                // destination column's own values. Without v(8), continue skips the type and size
                // handling too, as in AlterColumns.
                if (tStruct.HasFlag(4))
                {
                    if (!rOption.v(8))
                        continue;

                    ColumnDescriptor destColumn = tStruct.TargetColumn;
                    int index = mergeTool.P(destColumn);
                    if (index > -1)
                        mergeTool.h(index, ColumnDescriptor.CreateWithFlags(destColumn, destColumn.GetOrdinal(), destColumn.GetColumnName(),
                                        destColumn.GetTableName(), destColumn.GetSchemaName(), destColumn.GetBaseSchemaName(), destColumn.GetNativeTypeName(),
                                        destColumn.GetBaseColumnName(), destColumn.GetColumnSize(), destColumn.GetPrecision(), destColumn.GetScale(), destColumn.GetFlags(), destColumn.GetOffset(), destColumn.IsUnique(),
                                        destColumn.IsAutoIncrement(), destColumn.IsReadOnly(), destColumn.IsHidden(), destColumn.IsExpression(), destColumn.IsSigned(), destColumn.IsNullable(), destColumn.GetBaseTableName(), destColumn.GetCatalogName()));
                }

                // The predicted length for size codes 16 and 23 is the scale times D. For example,
                // scale 50 with D 2 gives 100; other codes keep the source scale.
                int columnSize;
                if (tStruct.SourceColumn.GetColumnSize() == 16 || tStruct.SourceColumn.GetColumnSize() == 23)
                {
                    columnSize = tStruct.SourceColumn.GetScale() * rOption.D;
                }
                else
                {
                    columnSize = tStruct.SourceColumn.GetScale();
                }

                // Under v(32) a type change keeps the destination's names and flags but takes the
                // source's type code, precision, offset and flags, with the length computed above.
                if (tStruct.HasFlag(2))
                {
                    if (!rOption.v(32))
                        continue;

                    ColumnDescriptor destColumn = tStruct.TargetColumn;
                    int index = mergeTool.P(destColumn);
                    if (index > -1)
                        mergeTool.h(index, ColumnDescriptor.CreateWithFlags(destColumn, destColumn.GetOrdinal(), destColumn.GetColumnName(),
                                        destColumn.GetTableName(), destColumn.GetSchemaName(), destColumn.GetBaseSchemaName(), destColumn.GetNativeTypeName(),
                                        destColumn.GetBaseColumnName(), tStruct.SourceColumn.GetColumnSize(), tStruct.SourceColumn.GetPrecision(), columnSize,
                                        tStruct.SourceColumn.GetFlags(), tStruct.SourceColumn.GetOffset(),
                                        destColumn.IsUnique(), destColumn.IsAutoIncrement(), destColumn.IsReadOnly(), destColumn.IsHidden(), destColumn.IsExpression(), destColumn.IsSigned(), destColumn.IsNullable(), destColumn.GetBaseTableName(), destColumn.GetCatalogName()));
                }
                else if (tStruct.HasFlag(1))
                {
                    // Under v(16) a size change replaces only the scale with the computed length
                    // and keeps the destination's type.
                    if (!rOption.v(16))
                        continue;

                    ColumnDescriptor destColumn = tStruct.TargetColumn;
                    int index = mergeTool.P(destColumn);
                    if (index > -1)
                        mergeTool.h(index, ColumnDescriptor.CreateWithFlags(destColumn, destColumn.GetOrdinal(), destColumn.GetColumnName(),
                                        destColumn.GetTableName(), destColumn.GetSchemaName(), destColumn.GetBaseSchemaName(), destColumn.GetNativeTypeName(),
                                        destColumn.GetBaseColumnName(), destColumn.GetColumnSize(), destColumn.GetPrecision(), columnSize,
                                        destColumn.GetFlags(), destColumn.GetOffset(),
                                        destColumn.IsUnique(), destColumn.IsAutoIncrement(), destColumn.IsReadOnly(), destColumn.IsHidden(), destColumn.IsExpression(), destColumn.IsSigned(), destColumn.IsNullable(), destColumn.GetBaseTableName(), destColumn.GetCatalogName()));
                }
            }

            // Unmatched destination columns are passed to u on the mapping only under v(4), which
            // is the same option AlterColumns needs to drop them.
            foreach (ColumnDescriptor column in comparCols.UnmatchedTarget)
            {
                if (rOption.v(4))
                {
                    mergeTool.u(column);
                }
            }

            // When DDL capability 2 is reported, the table itself is also altered from the
            // original cache and destination lists, and AlterColumns' boolean result is not used.
            if (this.Connection.SupportsDdl(2))
            {
                this.AlterColumns(dmtInfo, cacheColumns, destColumns, rOption);
            }

            // The predicted list, not fresh metadata, becomes the run's column list in mode 4.
            return mergeTool.F();
        }

        /// <summary>
        /// returns true if the source data type comes after the destination data type in the ordered type list
        /// </summary>
        private bool isIncrease(int srcDataType, int destDataType, ValueList<int> typeMark)
        {
            // Callers check list membership first. A code missing from the list would get index -1
            // and count as the lowest position.
            int srcIndex = typeMark.IndexOf(srcDataType);
            int destIndex = typeMark.IndexOf(destDataType);
            return srcIndex > destIndex;
        }

        /// <summary>
        /// returns true if the table has the columns of a table replicated in history mode.
        /// </summary>
        private bool isReplicatedByHistoryMode(ColumnDescriptor[] allColumns)
        {
            // Returns on the first column that StringUtil.nk accepts against any of the three
            // fixed history column names. An empty array gives false.
            for (int i = 0; i < allColumns.Length; i++)
            {
                string columnName = allColumns[i].GetNativeTypeName();
                if (StringUtil.nk(columnName, "_cdatasync_start") || StringUtil.nk(columnName, "_cdatasync_end") || StringUtil.nk(columnName, "_cdatasync_active")) return true;
            }
            return false;
        }

        /// <summary>
        /// keeps the key columns and the selected columns, discards the read-only columns and marks the other columns as hidden
        /// </summary>
        /// <param name="columns">destination columns</param>
        /// <param name="columnNames">the selected column names</param>
        /// <param name="handler">the handler that receives the log messages</param>
        private ColumnDescriptor[] filterColumns(ColumnDescriptor[] columns, string[] columnNames, CommandContext handler)
        {
            // A null input is returned as null, and Execute caches that value.
            if (columns == null)
            {
                return columns;
            }

            ValueList<ColumnDescriptor> result = new ValueList<ColumnDescriptor>();
            foreach (ColumnDescriptor column in columns)
            {
                // Key columns and columns named in the selection are kept unchanged, even when
                // they are expressions or hidden.
                if (column.IsSigned() || StringUtil.nU(columnNames, column.GetNativeTypeName()))
                {
                    result.Add(column);
                }
                else if (column.IsExpression())
                {
                    // Expression columns outside the selection are left out of the result and
                    // logged at debug level.
                    if (handler != null)
                    {
                        handler.VV(RealDbDataAccess.LogDebugLevel, LogCategory.SqlBulk, "Discard the readOnly column: {0}", column.GetNativeTypeName());
                    }
                }
                else if (!column.IsHidden())
                {
                    // A visible, unselected column is kept as a copy with its hidden flag set to
                    // true; all its other values come from the original.
                    result.Add(ColumnDescriptor.CreateWithFlags(column, column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), true, column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName()));
                }
                else
                {
                    result.Add(column);
                }
            }

            // The list is turned into a typed ColumnDescriptor array. For example, key column A,
            // unselected visible column B and expression column C give [A, B marked hidden].
            return result.D(typeof(ColumnDescriptor)) as ColumnDescriptor[];
        }

        #endregion
    }
}
