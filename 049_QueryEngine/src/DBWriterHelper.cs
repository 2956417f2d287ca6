namespace QueryEngine
{
    internal sealed class ColumnPair
    {
        public ColumnMetadata First;
        public ColumnMetadata Second;
        public int Flags;
        public ColumnPair(ColumnMetadata causeColumn, ColumnMetadata effectColumn, int position)
        {
            this.First = causeColumn;
            this.Second = effectColumn;
            this.Flags = position;
        }
        /// <summary>
        /// True when any bit of v is set in Flags.
        /// </summary>
        public bool HasFlag(int v)
        {
            bool returnValue = (Flags & v) > 0;
            return returnValue;
        }
    }
    internal abstract class BulkOperationBase
    {
        protected bool Enabled;
        protected internal RealDbConnectionBase Context;
        protected internal ILogSink Log;
        protected internal int LogLevel;
        protected internal BulkTransferOperation Mapping;
        protected internal SynchronizedTable<string, object> DuplicateKeys;
        protected internal BulkCopyWriter Interceptor;
        protected internal BulkOperationBase(RealDbConnectionBase dw, ILogSink debugConsumer, int debugLevel)
        {
            this.Context = dw;
            this.Log = debugConsumer;
            this.LogLevel = debugLevel;
            Enabled = true;
        }
        public abstract AlterResult Execute(DbConnection2 wRecords, QueryField writeColumns, ColumnMetadata[] readColumns, int[] correspondence, AlterOptions writeProperty);
        protected internal abstract string BuildCommandText(QueryField writeColumns, ColumnMetadata[] readColumns, int[] correspondence, AlterOptions writeProperty);
        public void SetMapping(BulkTransferOperation retryManager)
        {
            this.Mapping = retryManager;
        }
        public void SetEnabled(bool value)
        {
            Enabled = value;
        }
        protected internal AlterResult BulkCopy(System.Data.Common.DbCommand insertCommand, System.Data.DataTable dataTable, DbConnection2 wRecords, ColumnMetadata[] readColumns, int[] correspondence, AlterOptions writeProperty)
        {
            AlterResult returnValue = new AlterResult();
            int updateBatchSize = writeProperty.w;
            int internalBatchSize = writeProperty.c;
            // Raise a positive internal batch size that is smaller than the update batch size, so
            // a transaction never ends before the pending adapter batch is flushed. For example,
            // with w = 500 and c = 200, c becomes 500 and both steps fire on the same row. A value
            // of zero or less leaves it alone and turns off periodic commits.
            if (internalBatchSize > 0 && internalBatchSize < updateBatchSize)
            {
                internalBatchSize = updateBatchSize;
            }
            ColumnMetadata[] rRecordColumns = wRecords.HK();
            // The string-length check runs only when option bit 2 is set, read columns exist and
            // the driver reports support for it. Otherwise, oversized strings pass through without
            // warning or truncation.
            bool fFallbackDetection = (writeProperty.B(2) && readColumns != null && readColumns.Length > 0) ? Context.GetDriver().PQ() : false;
            System.Data.Common.DbTransaction dbTransaction = null;
            System.Data.Common.DbDataAdapter dataAdapter = Context.CreateDataAdapter();
            dataAdapter.InsertCommand = insertCommand;
            Context.SetCommandTimeout(dataAdapter.InsertCommand, writeProperty.F);
            // The adapter's batch size is set only while enabled; when disabled, the adapter keeps
            // its default.
            if (Enabled)
            {
                dataAdapter.UpdateBatchSize = updateBatchSize;
            }
            // Count only mapped positions (not -1), so the row buffer matches the insert
            // parameters one to one and in order.
            int recordColumnCount = 0;
            for (int k = 0; k < correspondence.Length; ++k)
            {
                if (correspondence[k] != -1)
                {
                    ++recordColumnCount;
                }
            }
            object[] objRecordColumns = new object[recordColumnCount];
            // Created lazily so that each column warns at most once per call.
            bool[] warned = null;
            // A fresh table on every call, so GetDuplicateKeys reflects only the last transfer.
            DuplicateKeys = new SynchronizedTable<string, object>();
            int numWritten = 0;
            TextBuilder rowKeySbs = null;
            bool hasKey = _hasKey(readColumns);
            // Duplicate-key tracking needs the option, the RealDB default not set to TRUE, and at
            // least one hidden (key) read column.
            if (writeProperty.fjw && !StringUtil.Qn(ProviderConfig.GetDefaultValue("RealDB"), "TRUE") && hasKey)
            {
                rowKeySbs = new TextBuilder();
            }
            // Indexed by positions of correspondence, so correspondence must not be longer than
            // readColumns.
            int[] inRRecColumnsIdxs = new int[readColumns.Length];
            for (int k = 0; k < correspondence.Length; ++k)
            {
                inRRecColumnsIdxs[k] = SqlStatements.FindColumnIndex(wRecords.HK(), readColumns[k].GetDisplayName(), writeProperty.u);
            }
            // Holds one caster per write position, and stays null at unmapped positions. A null
            // caster falls back to ConvertValue.
            ValueCaster[] converters = new ValueCaster[correspondence.Length];
            for (int i = 0; i < correspondence.Length; ++i)
            {
                if (correspondence[i] == -1)
                {
                    continue;
                }
                converters[i] = ValueCastFactory.CreateCaster(rRecordColumns[inRRecColumnsIdxs[correspondence[i]]], readColumns[correspondence[i]]);
            }
            bool[] isList = new bool[rRecordColumns.Length];
            for (int i = 0; i < rRecordColumns.Length; ++i)
            {
                // Columns flagged isUnsigned are later read with the promoted type code instead of
                // their own precision.
                isList[i] = StringUtil.QX(rRecordColumns[i].GetFacetValue("isUnsigned"), false);
            }
            int syn_active = 0;
            int syn_start = 0;
            int syn_end = 0;
            int syn_syn = 0;
            DateTimeValue comparableSynTime = DateTimeValue.S();
            // The sync column indexes stay 0 unless option f is set, and they are only consulted
            // when f is set.
            if (writeProperty.f)
            {
                syn_active = SqlStatements.FindColumnIndex(rRecordColumns, "_cdatasync_active", writeProperty.u);
                syn_start = SqlStatements.FindColumnIndex(rRecordColumns, "_cdatasync_start", writeProperty.u);
                syn_end = SqlStatements.FindColumnIndex(rRecordColumns, "_cdatasync_end", writeProperty.u);
                syn_syn = SqlStatements.FindColumnIndex(rRecordColumns, writeProperty.K, writeProperty.u);
            }
            try
            {
                long readMilliseconds = 0;
                long processMilliseconds = 0;
                long commitMilliseconds = 0;
                long totalReadMilliseconds = 0;
                long totalProcessMilliseconds = 0;
                long totalCommitMilliseconds = 0;
                long curTime = 0, prevTime = Clock.O();
                while (wRecords.HP())
                {
                    curTime = Clock.O();
                    readMilliseconds += curTime - prevTime;
                    prevTime = curTime;
                    ++numWritten;
                    // The stop flag is checked on rows 1, 101, 201 and so on. Checking every 100th
                    // row keeps the lookup cost low while still letting a cancel stop the run.
                    if (writeProperty.fjn != null && (numWritten - 1) % 100 == 0 && !EntryRegistry.GetFlag(writeProperty.fjn))
                    {
                        throw new System.Exception("Operation interrupted.");
                    }
                    if (writeProperty.y)
                    {
                        // just started transaction
                        if (dbTransaction == null)
                        {
                            dbTransaction = BeginTransaction2();
                            if (dataAdapter.InsertCommand != null)
                            {
                                dataAdapter.InsertCommand.Transaction = dbTransaction;
                            }
                            if (Log != null && LogLevel >= RealDbConnectionBase.InfoLogLevel)
                            {
                                Log.LogText(RealDbConnectionBase.InfoLogLevel, string.Empty, ErrorMessages.Format("Started transaction", new object[0]));
                            }
                        }
                    }
                    else if (dataAdapter.InsertCommand.Transaction == null)
                    {
                        dataAdapter.InsertCommand.Transaction = Context.GetTransaction();
                    }
                    TextBuilder dLRecordSb = null;
                    int num2 = 0;
                    int num3 = 0;
                    bool hasKeyValue = false;
                    for (int i = 0; i < correspondence.Length; ++i)
                    {
                        if (correspondence[i] == -1)
                        {
                            continue;
                        }
                        ColumnMetadata rRecordColumn = rRecordColumns[inRRecColumnsIdxs[correspondence[i]]];
                        object value = null;
                        if (isList[inRRecColumnsIdxs[correspondence[i]]])
                        {
                            value = wRecords.VD(inRRecColumnsIdxs[correspondence[i]], SqlStatements.PromoteUnsignedCode(rRecordColumn.GetPrecision()));
                        }
                        else
                        {
                            // The sync columns are matched against the record index, not the
                            // write position i.
                            if (writeProperty.f)
                            {
                                if (inRRecColumnsIdxs[correspondence[i]] == syn_active)
                                {
                                    value = (writeProperty.e && writeProperty.fjx) ? wRecords.VD(inRRecColumnsIdxs[correspondence[i]], rRecordColumn.GetPrecision()) : true;
                                }
                                else if (inRRecColumnsIdxs[correspondence[i]] == syn_start)
                                {
                                    if (writeProperty.e)
                                    {
                                        value = writeProperty.fjx ? wRecords.VD(inRRecColumnsIdxs[correspondence[i]], rRecordColumn.GetPrecision()) : comparableSynTime;
                                    }
                                    else
                                    {
                                        value = wRecords.VD(syn_syn, rRecordColumn.GetPrecision());
                                    }
                                }
                                else if (inRRecColumnsIdxs[correspondence[i]] == syn_end)
                                {
                                    // SET endTime will be ignored
                                    value = null;
                                }
                                else
                                {
                                    value = wRecords.VD(inRRecColumnsIdxs[correspondence[i]], rRecordColumn.GetPrecision());
                                }
                            }
                            else
                            {
                                value = wRecords.VD(inRRecColumnsIdxs[correspondence[i]], rRecordColumn.GetPrecision());
                            }
                        }
                        // A per-column caster takes priority over the generic conversion.
                        if (converters[i] != null)
                        {
                            value = converters[i].Vx(value, writeProperty);
                        }
                        else
                        {
                            try
                            {
                                // A value that fails to convert is logged and written as DBNull,
                                // so one bad cell does not abort the transfer.
                                value = ConvertValue(value, rRecordColumn, writeProperty);
                            }
                            catch (System.Exception e)
                            {
                                if (Log != null && LogLevel >= RealDbConnectionBase.DefaultLogLevel)
                                {
                                    Log.LogDetail(RealDbConnectionBase.DefaultLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", ErrorMessages.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new object[] { value != null ? value.ToString() : "<NULL>", rRecordColumn.GetDisplayName(), rRecordColumn.GetSystemType() }), "SQL ", "Bulk  ");
                                }
                                value = (object)System.DBNull.Value;
                            }
                        }
                        // Type code 16 marks string columns. The length check is skipped for
                        // hidden (key) columns.
                        if (fFallbackDetection && value != null && value != System.DBNull.Value && rRecordColumn.GetPrecision() == 16 && !rRecordColumn.IsHidden())
                        {
                            // ascii string
                            ColumnMetadata readColumn = readColumns[correspondence[i]];
                            string sValue = value.ToString();
                            // The limit is the read column's max length divided by s. For example,
                            // a max length of 100 with s = 2 allows 50 characters. A max length of
                            // -1 means no limit.
                            if (readColumn.GetMaxLength() != -1 && sValue.Length > readColumn.GetMaxLength() / writeProperty.s)
                            {
                                bool lenMayBeLoss = false;
                                // Truncation happens only when option bit 2 is set. Otherwise, the
                                // value goes out at full length.
                                if (writeProperty.n(2))
                                {
                                    value = StringUtil2.C(sValue, 0, readColumn.GetMaxLength() / writeProperty.s);
                                    lenMayBeLoss = true;
                                }
                                if (Log != null)
                                {
                                    if (warned == null)
                                    {
                                        warned = new bool[readColumns.Length];
                                    }
                                    if (!warned[i])
                                    {
                                        warned[i] = true;
                                        if (LogLevel >= RealDbConnectionBase.WarningLogLevel)
                                        {
                                            Log.LogDetail(RealDbConnectionBase.WarningLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "Warning: The size of data for the column '" + readColumn.GetDisplayName() + "' with size '" + sValue.Length + "' is too large and " + (!lenMayBeLoss ? "may be" : "is") + " truncated to '" + readColumn.GetMaxLength() + "'.", "SQL ", "Bulk  ");
                                        }
                                    }
                                }
                                // Throw only when the value was not truncated and option J(1) asks
                                // for strict length checking.
                                if (!lenMayBeLoss && writeProperty.J(1))
                                {
                                    throw new System.Exception("Warning: The size of string data for the column '" + readColumn.GetDisplayName() + "' with size '" + sValue.Length + "' is too large.");
                                }
                            }
                        }
                        else if (value != null && value != System.DBNull.Value && rRecordColumn.GetPrecision() == 1 && !rRecordColumn.IsHidden())
                        {
                            // binary data
                            if (value is byte[])
                            {
                                ColumnMetadata readColumn = readColumns[correspondence[i]];
                                byte[] binValue = (byte[])value;
                                if (readColumn.GetMaxLength() != -1 && binValue.Length > readColumn.GetMaxLength())
                                {
                                    if (Log != null)
                                    {
                                        if (warned == null)
                                        {
                                            warned = new bool[readColumns.Length];
                                        }
                                        if (!warned[i])
                                        {
                                            warned[i] = true;
                                            if (LogLevel >= RealDbConnectionBase.WarningLogLevel)
                                            {
                                                Log.LogDetail(RealDbConnectionBase.WarningLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "Warning: The size of data for the column '" + readColumn.GetDisplayName() + "' with size '" + binValue.Length + "' is too large and may be truncated to '" + readColumn.GetMaxLength() + "'.", "SQL ", "Bulk  ");
                                            }
                                        }
                                    }
                                    // For binary data, strict mode always throws on oversize
                                    // because nothing was cut.
                                    if (writeProperty.J(1))
                                    {
                                        throw new System.Exception("Warning: The size of binary data for the column '" + readColumn.GetDisplayName() + "' with size '" + binValue.Length + "' is too large.");
                                    }
                                }
                            }
                        }
                        // Hidden columns form the row key. Each non-null part is followed by a
                        // '\0' separator, so the pairs ("a","bc") and ("ab","c") give different
                        // keys. Null parts add a marker to the key.
                        if (rRecordColumn.IsHidden())
                        {
                            if (rowKeySbs != null)
                            {
                                // key column
                                if (value != null && value != System.DBNull.Value)
                                {
                                    rowKeySbs.NV(value.ToString()).NV('\0');
                                    hasKeyValue = true;
                                }
                                else
                                {
                                    rowKeySbs.NV('\u0001');
                                }
                                ++num3;
                            }
                        }
                        if (Log != null && LogLevel >= RealDbConnectionBase.InfoLogLevel)
                        {
                            if (dLRecordSb == null)
                            {
                                dLRecordSb = new TextBuilder();
                            }
                            else
                            {
                                dLRecordSb.NV(", ");
                            }
                            dLRecordSb.NV(ErrorMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[] { rRecordColumn.GetTableName(), rRecordColumn.GetPrecision(), value != null ? value : "<NULL>" }));
                        }
                        objRecordColumns[num2++] = value;
                    }
                    // A row with no non-null key part gets its key cleared and is never treated as
                    // a duplicate.
                    if (rowKeySbs != null && !hasKeyValue)
                    {
                        rowKeySbs.f(0);
                    }
                    if (rowKeySbs != null && rowKeySbs.k() > 0)
                    {
                        string rowKey = rowKeySbs.ToString();
                        // Reset the builder so the next row starts its key from empty.
                        rowKeySbs.f(0);
                        if (DuplicateKeys.ContainsKey(rowKey))
                        {
                            // Undo the count for a skipped duplicate, so batch flushes, commits
                            // and cancel checks count only written rows.
                            --numWritten;
                            // Store a copy of the duplicate row only when it carries non-key
                            // columns. A clone is needed because the buffer is reused for the next
                            // row.
                            if (objRecordColumns.Length > num3)
                            {
                                DuplicateKeys.Swap(rowKey, objRecordColumns.Clone());
                            }
                            if (Log != null && LogLevel >= RealDbConnectionBase.WarningLogLevel)
                            {
                                Log.LogDetail(RealDbConnectionBase.WarningLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "The current row with key = '" + rowKey + "' is a duplicate.", "SQL ", "Bulk  ");
                            }
                            continue;
                        }
                        else
                        {
                            // The first occurrence of a key is recorded with a null value.
                            DuplicateKeys.Swap(rowKey, null);
                        }
                    }
                    // Option d selects batched adapter updates. Otherwise, each row is inserted
                    // immediately.
                    if (writeProperty.d)
                    {
                        AddRow(dataTable, objRecordColumns);
                    }
                    else
                    {
                        returnValue.O(ExecuteInsert(insertCommand, objRecordColumns));
                    }
                    if (writeProperty.fjn != null)
                    {
                        EntryRegistry.IncrementCount(writeProperty.fjn, 1L);
                    }
                    if (Log != null && LogLevel >= RealDbConnectionBase.InfoLogLevel)
                    {
                        Log.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", ErrorMessages.Format("Prepared Parameters: {0}.", new object[] { dLRecordSb.ToString() }), "SQL ", "Bulk  ");
                    }
                    // Flush the accumulated DataTable every updateBatchSize written rows. For
                    // example, with 500, this happens after rows 500, 1000 and so on. Per-batch
                    // timings are then added to the totals and reset.
                    if (writeProperty.d && updateBatchSize > 0 && numWritten % updateBatchSize == 0)
                    {
                        long tbT = Clock.O();
                        returnValue.O(UpdateTable(dataAdapter, dbTransaction, dataTable));
                        curTime = Clock.O();
                        commitMilliseconds = curTime - tbT;
                        prevTime = curTime;
                        if (Log != null)
                        {
                            Log.LogDetail(2, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", numWritten + " rows are committed. Elapsed time: " + (readMilliseconds + processMilliseconds + commitMilliseconds) + "ms, Next time: " + readMilliseconds + "ms, Process time: " + processMilliseconds + "ms, Commit time: " + commitMilliseconds + "ms", "SQL ", "Bulk  ");
                        }
                        totalReadMilliseconds += readMilliseconds;
                        totalProcessMilliseconds += processMilliseconds;
                        totalCommitMilliseconds += commitMilliseconds;
                        readMilliseconds = 0;
                        processMilliseconds = 0;
                    }
                    // The commit follows the flush at the same row count, so flushed rows are
                    // included in it. The next row then opens a new transaction.
                    if (writeProperty.y && internalBatchSize > 0 && numWritten % internalBatchSize == 0)
                    {
                        if (writeProperty.d && dataTable.Rows.Count > 0)
                        {
                            returnValue.O(UpdateTable(dataAdapter, dbTransaction, dataTable));
                        }
                        CommitTransaction(ref dbTransaction);
                        if (Log != null && LogLevel >= RealDbConnectionBase.InfoLogLevel)
                        {
                            Log.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", ErrorMessages.Format("Ended transaction", new object[0]), "SQL ", "Bulk  ");
                        }
                    }
                    curTime = Clock.O();
                    processMilliseconds += curTime - prevTime;
                    prevTime = curTime;
                }
                // Flush the rows left over since the last full batch, which is fewer than
                // updateBatchSize.
                if (writeProperty.d)
                {
                    long tbT = Clock.O();
                    returnValue.O(UpdateTable(dataAdapter, dbTransaction, dataTable));
                    curTime = Clock.O();
                    commitMilliseconds = curTime - tbT;
                    if (Log != null)
                    {
                        Log.LogDetail(2, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", numWritten + " rows are committed. Elapsed time: " + (readMilliseconds + processMilliseconds + commitMilliseconds) + "ms, Next time: " + readMilliseconds + "ms, Process time: " + processMilliseconds + "ms, Commit time: " + commitMilliseconds + "ms", "SQL ", "Bulk  ");
                    }
                    totalReadMilliseconds += readMilliseconds;
                    totalProcessMilliseconds += processMilliseconds;
                    totalCommitMilliseconds += commitMilliseconds;
                }
                // Commit the last open transaction. This does nothing if the final row count
                // landed exactly on a commit boundary.
                if (writeProperty.y)
                {
                    CommitTransaction(ref dbTransaction);
                }
                if (Log != null)
                {
                    Log.LogDetail(2, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", "The transfer is finished. Elapsed time: " + (totalReadMilliseconds + totalProcessMilliseconds + totalCommitMilliseconds) + "ms, Next time: " + totalReadMilliseconds + "ms, Process time: " + totalProcessMilliseconds + "ms, Commit time: " + totalCommitMilliseconds + "ms", "SQL ", "Bulk  ");
                }
            }
            catch (System.Exception ex)
            {
                // Use the connection's update error text when there is any; otherwise, name the
                // row number being processed.
                TextBuilder sb = new TextBuilder();
                if (!StringUtil.yv(Context.GetUpdateErrorText()))
                {
                    sb.NV(Context.GetUpdateErrorText()).NV(System.Environment.NewLine);
                }
                else
                {
                    sb.NV("Failed to cache row [").NV(numWritten).NV("] ").NV(StringUtil.vb(ex)).NV(System.Environment.NewLine);
                }
                sb.NV("StackTrace:\r\n").NV(StringUtil.vw(ex));
                returnValue.h = new System.Exception(sb.ToString(), ex);
                // A rollback failure is appended after the exception text is built, so it appears
                // only in the log.
                if (writeProperty.y)
                {
                    try
                    {
                        RollbackTransaction(ref dbTransaction);
                    }
                    catch (System.Exception ex1)
                    {
                        sb.NV("Failed to rollback transaction ").NV(StringUtil.vb(ex1)).NV(System.Environment.NewLine);
                    }
                }
                if (Log != null)
                    Log.LogDetail(0, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] ", sb.ToString(), "SQL ", "Bulk  ");
                // The exception is always rethrown; returnValue is returned only on success.
                throw returnValue.h;
            }
            finally
            {
                // The DataTable is disposed on every path, so callers must not reuse it after
                // BulkCopy.
                dataTable.Dispose();
                Context.ReleaseDataAdapter(dataAdapter);
            }
            return returnValue;
        }
        /// <summary>
        /// Builds the insert command and a matching DataTable of object columns, one per mapped
        /// read column, in the same order as the row buffer.
        /// </summary>
        protected internal virtual System.Data.Common.DbCommand CreateInsertCommand(QueryField writeColumns, ColumnMetadata[] readColumns, int[] correspondence, out System.Data.DataTable returnValue, AlterOptions writeProperty)
        {
            string sql = BuildCommandText(writeColumns, readColumns, correspondence, writeProperty);
            if (Log != null)
            {
                Log.LogDetail(4, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[EXEC|Orignl] ", "Preparing statement: [" + sql + "].", "EXEC", "Orignl");
            }
            // 파라미터 생성
            ReplacementTemplate paramType = Context.CreateIdentifierCase();
            // Command 생성
            var command = Context.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            // None means inserted rows are not refreshed from command results, which keeps
            // batching possible.
            command.UpdatedRowSource = System.Data.UpdateRowSource.None;
            // Return DataTable
            returnValue = new System.Data.DataTable();
            // Legacy mode uses bare names p1, p2 and so on; otherwise, names are formatted by the
            // connection's identifier style.
            bool oldMode2 = Context.GetConnectionOptions().x;
            for (int i = 0; i < readColumns.Length; ++i)
            {
                if (correspondence[i] == -1)
                {
                    continue;
                }
                ColumnMetadata readColumn = readColumns[correspondence[i]];
                var prm = command.CreateParameter();
                prm.SourceColumn = readColumn.GetDisplayName();
                // Parameter numbers follow position i + 1, including skipped positions, so gaps
                // can appear.
                prm.ParameterName = oldMode2 ? "p" + (i + 1) : new ColumnRef("@p" + (i + 1)).k(paramType);
                command.Parameters.Add(prm);
                returnValue.Columns.Add(new System.Data.DataColumn(readColumn.GetDisplayName(), typeof(object)));
            }
            return command;
        }
        protected internal virtual void AddRow(System.Data.DataTable dataTable, object[] objData)
        {
            dataTable.Rows.Add(objData);
        }
        /// <summary>
        /// Sends the pending rows through the adapter and returns the affected count.
        /// </summary>
        protected internal virtual AlterResult UpdateTable(System.Data.Common.DbDataAdapter dataAdapter, System.Data.Common.DbTransaction dbTransaction, System.Data.DataTable dataTable)
        {
            AlterResult returnValue = new AlterResult();
            try
            {
                returnValue.U = dataAdapter.Update(dataTable);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // Rows are cleared even when the update fails, so a retry never resends them.
                dataTable.Rows.Clear();
            }
            return returnValue;
        }
        protected internal System.Data.Common.DbTransaction BeginTransaction2()
        {
            System.Data.Common.DbTransaction tMN = Context.GetDbConnection().BeginTransaction();
            return tMN;
        }
        /// <summary>
        /// Commits and disposes the transaction, then nulls the caller's reference so the next row
        /// starts a new one. A null input is a no-op.
        /// </summary>
        protected internal void CommitTransaction(ref System.Data.Common.DbTransaction tMN)
        {
            if (tMN != null)
            {
                tMN.Commit();
                tMN.Dispose();
            }
            tMN = null;
        }
        /// <summary>
        /// Same contract as CommitTransaction, but rolls back instead.
        /// </summary>
        protected internal void RollbackTransaction(ref System.Data.Common.DbTransaction tMN)
        {
            if (tMN != null)
            {
                tMN.Rollback();
                tMN.Dispose();
            }
            tMN = null;
        }
        protected internal object ConvertValue(object value, ColumnMetadata rRecordColumn, AlterOptions wOption)
        {
            // Option bit 4 asks for invalid dates to be replaced. The presence of an interceptor
            // adds TransferFlagFour.
            int convertFlag = 0;
            if (wOption.n(4))
            {
                convertFlag = RealDbConnectionBase.ReplaceInvalidDates;
            }
            if (Interceptor != null)
            {
                convertFlag |= RealDbConnectionBase.TransferFlagFour;
            }
            object returnValue = Context.ConvertValue(value, rRecordColumn.GetPrecision(), convertFlag);
            return returnValue;
        }
        /// <summary>
        /// Relies on objData matching the command's parameters by position, as built by
        /// CreateInsertCommand.
        /// </summary>
        protected internal AlterResult ExecuteInsert(System.Data.Common.DbCommand insertCommand, object[] objData)
        {
            for (int num = 0; num < objData.Length; ++num)
            {
                insertCommand.Parameters[num].Value = objData[num];
            }
            AlterResult cMN = new AlterResult();
            cMN.U = insertCommand.ExecuteNonQuery(); // command.Execute 도 있으나 ExecuteScalar 와 같이 반환값이 있기 때문에 속도를 위해 ExecuteNonQuery를 이용한다.
            return cMN;
        }
        protected internal SynchronizedTable<string, object> GetDuplicateKeys()
        {
            SynchronizedTable<string, object> returnValue = DuplicateKeys;
            return returnValue;
        }
        /// <summary>
        /// True when any read column is hidden, meaning a key is present. A null array gives false.
        /// </summary>
        private bool _hasKey(ColumnMetadata[] readColumns)
        {
            bool returnValue = false;
            if (readColumns != null)
            {
                for (int i = 0; i < readColumns.Length; ++i)
                {
                    if (readColumns[i].IsHidden())
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }
    }
}
