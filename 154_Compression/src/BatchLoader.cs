/*
 * Copies rows from an IResultReader into a target table through a parameterized insert command.
 * Subclasses supply Load and the command text. PrepareCommand builds the command plus a DataTable
 * whose columns line up with its parameters. ExecuteBatch then reads each row and converts every
 * mapped column. It checks string and binary sizes, optionally drops rows whose key repeats, and
 * either sends the row at once or buffers it in the DataTable. Buffered rows are flushed through a
 * DbDataAdapter every batchSize rows, and a transaction can be committed every commitSize rows. On
 * failure it rolls back, logs and rethrows; in every case it disposes the table and hands the
 * adapter to Provider.WC.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;


namespace Compression {
    internal abstract class BatchLoader {
        /// <summary>
        /// Starts true in the constructor; when true, ExecuteBatch sets the adapter's
        /// UpdateBatchSize to the batch size, otherwise the adapter keeps its own setting.
        /// </summary>
        protected  bool BatchUpdates;
        protected internal DbProvider Provider;
        protected internal ProviderLog Tracer;
        protected internal int Level;
        protected internal LoadOptions Options;
        /// <summary>
        /// Replaced with a new table at the start of every ExecuteBatch. It holds each distinct row
        /// key, with null for the first occurrence; a later duplicate overwrites the entry with a
        /// copy of its values array when the row has more values than key columns.
        /// </summary>
        protected internal LookupTable<string, object> Rows;
        protected internal ValueConverter Converter;
        /// <summary>
        /// Filled lazily by GetLocale and then kept, so the culture passed on the first call is
        /// used for the life of this instance.
        /// </summary>
        protected internal IDiagnostics Locale;

        public abstract TransferResult Load(IResultReader reader, UriResolver table, ColumnInfo[] columns, int[] mapping, TransferOptions options);

        /// <summary>
        /// The text returned here becomes the CommandText of the command built by PrepareCommand.
        /// </summary>
        protected internal abstract String BuildCommandText(UriResolver table, ColumnInfo[] columns, int[] mapping, TransferOptions options);

        protected internal BatchLoader(DbProvider provider, ProviderLog tracer, int level) {
            Provider = provider;
            this.Tracer = tracer;
            this.Level = level;
            this.BatchUpdates = true;
        }

        public  void SetOptions(LoadOptions options) {
            Options = options;
        }

        public void SetBatchUpdates(bool enabled) {
            this.BatchUpdates = enabled;
        }

        /// <summary>
        /// The first row is processed before reader.IS() is first called, so the reader is expected
        /// to already be on a row when this is entered. The table and adapter are released in the
        /// finally block whether the transfer succeeds or fails.
        /// </summary>
        protected internal  TransferResult ExecuteBatch(DbCommand command, DataTable table, IResultReader reader, ColumnInfo[] columns, int[] mapping, TransferOptions options) {
            TransferResult result = new TransferResult();
            int batchSize = options.n;
            int commitSize = options.e;
            // A positive commit size smaller than the batch size is raised to the batch size. For
            // example, batch 500 and commit 200 gives commitSize 500, while commit 0 is kept and
            // no periodic commits are made.
            bool commitSizeValid = commitSize > 0 ? commitSize >= batchSize : true;
            if (!commitSizeValid) {
                commitSize = batchSize;
            }

            ColumnInfo[] sourceColumns = reader.It();
            // String size checks run only when options.s(2) is true, columns is non-empty and
            // Provider.y().IC() returns true.
            bool checkSizes = options.s(2) && (columns != null && columns.Length > 0) ? Provider.y().IC() : false;
            // May already hold a transaction from the provider; if it is null and options.bfh is
            // set, one is started lazily inside the loop.
            System.Data.Common.DbTransaction transaction = Provider.KL();

            DbDataAdapter adapter = Provider.Vn();
            adapter.InsertCommand = command;
            Provider.KK(adapter.InsertCommand, options.G);
            if (this.BatchUpdates) {
                adapter.UpdateBatchSize = batchSize;
            }

            // values, sourceTypes and targetTypes are indexed by position among mapped columns
            // only. For example, mapping {0, -1, 1} gives paramCount 2, with slots 0 and 1.
            int paramCount = 0;
            for (int i = 0; i < mapping.Length; i++) {
                if (mapping[i] != -1) {
                    paramCount++;
                }
            }
            object[] values = new object[paramCount];
            int[] sourceTypes = new int[paramCount];
            int[] targetTypes = new int[paramCount];
            bool[] warned = null;
            Rows = new LookupTable<string, object>();
            int rowCount = 0;

            // Duplicate detection is active only when options.bfq is set and at least one column
            // reports tm() as true.
            DecimalBuilder keyBuilder = null;
            bool hasKeys = HasKeyColumns(columns);
            if (options.bfq && hasKeys) {
                keyBuilder = new DecimalBuilder();
            }

            // Maps each target column to its position in the reader, located by its v() name with
            // options.bfe passed through.
            int[] sourceIndexes = new int[columns.Length];
            for (int i = 0; i < mapping.Length; i++) {
                sourceIndexes[i] = TempTableHelper.G(reader.It(), columns[i].v(), options.bfe);
            }

            // Indexed by col; entries stay null for unmapped columns, and a column without a
            // writer falls back to ConvertValue.
            ColumnWriter[] writers = new ColumnWriter[mapping.Length];
            for (int col = 0; col < mapping.Length; col++) {
                if (mapping[col] == -1) {
                    continue;
                }

                writers[col] = ColumnWriterFactory.j(sourceColumns[sourceIndexes[mapping[col]]], columns[mapping[col]], options, GetLocale(options.M));
            }

            // Marks a reader column when P() is 14 or its "isUnsigned" property parses as true
            // (default false). Values of marked columns are read with the type code passed through
            // TempTableHelper.m.
            bool[] mapTypes = new bool[sourceColumns.Length];
            for (int i = 0; i < sourceColumns.Length; i++) {
                if (sourceColumns[i].P() == 14 && !StringUtil.HL(sourceColumns[i].WY("isUnsigned"), false)) {
                    mapTypes[i] = true;
                } else {
                    mapTypes[i] = StringUtil.HL(sourceColumns[i].WY("isUnsigned"), false);
                }
            }


            try {
                // Times come from differences between successive ArrayCopier2.a() readings.
                // nextTime covers the span from the end of one pass to the start of the next,
                // processTime covers the row work, and commitTime covers one flush; totals grow at
                // each flush.
                long nextTime = 0L, processTime = 0L, commitTime = 0L, totalNext = 0L, totalProcess = 0L, totalCommit = 0L, now = 0L, last = ArrayCopier2.a();
                do {
                    now = ArrayCopier2.a();
                    nextTime = nextTime + (now - last);
                    last = now;
                    rowCount++;
                    // Checked on rows 1, 101, 201 and so on. The exception is caught below, so an
                    // interruption rolls back an open transaction.
                    if (options.c != null && (rowCount - 1) % 100 == 0 && !ProgressCounter.m(options.c)) {
                        throw new System.Exception("Operation interrupted.");
                    }

                    // Runs again after every commit that leaves Provider.KL() null, so each commit
                    // window gets its own transaction. command is the adapter's InsertCommand, so
                    // this one assignment covers both write paths.
                    if (options.bfh && transaction == null) {
                        transaction = BeginTransaction();
                        if (Tracer != null && this.Level >= DbProvider.axx) {
                            Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()), MessageFormatter.l("Started transaction", new object[0]), new object[0]);
                        }

                        if (adapter.InsertCommand != null) {
                            adapter.InsertCommand.Transaction = transaction;
                        }
                    }

                    DecimalBuilder paramLog = null;
                    int valueIndex = 0, keyCount = 0;
                    bool hasKeyValue = false;
                    for (int col = 0; col < mapping.Length; col++) {
                        if (mapping[col] == -1) {
                            continue;
                        }

                        ColumnInfo sourceColumn = sourceColumns[sourceIndexes[mapping[col]]];
                        object value = null;
                        // Type codes are captured from the first row only and reused for all later
                        // rows.
                        if (rowCount == 1) {
                            sourceTypes[valueIndex] = sourceColumn.P();
                            targetTypes[valueIndex] = columns[mapping[col]].P();
                        }

                        if (mapTypes[sourceIndexes[mapping[col]]]) {
                            value = reader.KH(sourceIndexes[mapping[col]], TempTableHelper.m(sourceTypes[valueIndex]));
                        } else {
                            value = reader.KH(sourceIndexes[mapping[col]], sourceTypes[valueIndex]);
                        }

                        if (writers[col] != null) {
                            value = writers[col].Kx(value, options);
                        } else
                            try {
                                value = ConvertValue(value, sourceColumn, options);
                            }
                            catch (Exception) {
                                if (Tracer != null && this.Level >= DbProvider.axv) {
                                    Tracer.b(DbProvider.axv, LogCategory.F.Kx(Provider.KH()), MessageFormatter.l("The value [{0}] for column [{1}] is not suitable for type: [{2}].", value != null ? value + "" : "<NULL>", sourceColumn.v(), sourceColumn.k()));
                                }

                                value = System.DBNull.Value;
                            }


                        // The length limit is B() divided by options.d; a B() of -1 or 0 skips the
                        // check. For example, B() 100 and d 2 give a limit of 50. With
                        // options.T(2), qZ's result replaces the value; otherwise qZ only sets the
                        // one-element truncated flag.
                        if (checkSizes && value != null && value != System.DBNull.Value && (sourceTypes[valueIndex] == 16 || sourceTypes[valueIndex] == 23) && sourceColumn.tm()) {
                            ColumnInfo targetColumn = columns[mapping[col]];
                            string text = value.ToString();
                            bool[] truncated = { false };
                            if (targetColumn.B() != -1 && targetColumn.B() != 0) {
                                if (options.T(2)) {
                                    value = Provider.qZ(text, targetColumn.B() / options.d, truncated);
                                } else {
                                    Provider.qZ(text, targetColumn.B() / options.d, truncated);
                                }
                            }

                            // The warned array is created on first need and makes each column warn
                            // at most once per call, but only when a Tracer exists.
                            if (truncated[0]) {
                                if (Tracer != null) {
                                    if (warned == null) {
                                        warned = new bool[columns.Length];
                                    }

                                    if (!warned[col]) {
                                        warned[col] = true;
                                    
                                        if (this.Level >= DbProvider.axw) {
                                            Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()), "Warning: The size of data for the column '" + targetColumn.v() + "' with size '" + text.Length + "' is too large and " + (!truncated[0] ? "may be" : "is") + " truncated to '" + targetColumn.B() + "'.");
                                        }
                                    }
                                }

                                // Throwing here ends the whole transfer through the catch block,
                                // which rolls back when options.bfh is set.
                                if (!options.T(2) && options.y(1)) {
                                    throw new System.Exception("Warning: The size of string data for the column '" + targetColumn.v() + "' with size '" + text.Length + "' is too large.");
                                }
                            }
                        }else
                            if (value != null && value != System.DBNull.Value && (sourceTypes[valueIndex] == 1 || sourceTypes[valueIndex] == 1 || sourceTypes[valueIndex] == 1) && sourceColumn.tm()) {

                                ColumnInfo targetColumn = columns[mapping[col]];
                                if (targetColumn.B() != -1 && targetColumn.B() != 0) {
                                    if (value is byte[]) {
                                        byte[] bytes = (byte[]) value;
                                        if (bytes.Length > targetColumn.B()) {
                                            if (Tracer != null) {
                                                if (warned == null) {
                                                    warned = new bool[columns.Length];
                                                }

                                                if (!warned[col]) {
                                                    warned[col] = true;
                                                    if (this.Level >= DbProvider.axw) {
                                                        Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()), "Warning: The size of data for the column '" + targetColumn.v() + "' with size '" + bytes.Length + "' is too large and may be truncated to '" + targetColumn.B() + "'.");
                                                    }
                                                }
                                            }

                                            // Without options.T(8), an oversized array either
                                            // aborts the transfer (when options.y(1)) or is passed
                                            // on unchanged.
                                            if (!options.T(8) && options.y(1)) {
                                                throw new System.Exception("Warning: The size of binary data for the column '" + targetColumn.v() + "' with size '" + bytes.Length + "' is too large.");
                                            }

                                            // Keeps the first B() bytes. For example, 120 bytes
                                            // with B() 100 become a new 100-byte array.
                                            if (options.T(8)) {
                                                value = new byte[targetColumn.B()];
                                                System.Array.Copy(bytes, (byte[]) value, System.Math.Min(bytes.Length, targetColumn.B()));
                                            }
                                        }
                                    }
                                }
                            }

                        if (sourceColumn.tm() && keyBuilder != null) {
                            if (value != null && value != System.DBNull.Value) {
                                if (value is DateTime) {
                                    keyBuilder.dt(((DateTime) value).Ticks).dt('\0');
                                } else {
                                    keyBuilder.dt(value + "").dt('\0');
                                }
                                hasKeyValue = true;
                            } else {
                                keyBuilder.dt('\u0001');
                            }

                            keyCount++;
                        }

                        if (Tracer != null && this.Level >= DbProvider.axx) {
                            if (paramLog == null) {
                                paramLog = new DecimalBuilder();
                            } else {
                                paramLog.dt(", ");
                            }

                            paramLog.dt(MessageFormatter.l("[Parameter Column:{0}, DataType:{1}, Value:{2}]", sourceColumn.JF(), sourceTypes[valueIndex],
                                value != null ? TempTableHelper.e(value, CultureInfo.InvariantCulture, StringUtil.aux) : "<NULL>"));
                        }

                        values[valueIndex] = value;
                        valueIndex++;
                    }

                    // Applied when every key column was null or DBNull.
                    if (keyBuilder != null && !hasKeyValue) {
                        keyBuilder.y(0);
                    }
                    if (keyBuilder != null && keyBuilder.j() > 0) {
                        string key = keyBuilder + "";
                        keyBuilder.y(0);
                        // A repeated key is not written. Decrementing rowCount keeps batch and
                        // commit counting tied to written rows. Cloning is needed because values
                        // is overwritten by the next row.
                        if (Rows.ContainsKey(key)) {
                            rowCount--;
                            if (values.Length > keyCount) {
                                Rows.T(key, values.Clone());
                            }

                            if (Tracer != null && this.Level >= DbProvider.axw) {
                                Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()), "The current row with key = '" + key + "' is a duplicate.");
                            }

                            // In a do-while this jumps to reader.IS(), so progress, logging,
                            // flushing, commit and timing updates are all skipped for the
                            // duplicate.
                            continue;
                        }

                        Rows.T(key, null);
                    }

                    // With options.bfj the row is buffered for the adapter; otherwise it is
                    // inserted at once and the affected count is added to result.
                    if (options.bfj) {
                        AddRow(table, values);
                    } else {
                        result.X(ExecuteInsert(command, values));
                    }

                    if (options.c != null) {
                        ProgressCounter.h(options.c, 1L);
                    }

                    if (Tracer != null && this.Level >= DbProvider.axx) {
                        Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()), MessageFormatter.l("Prepared Parameters: {0}.", paramLog + ""));
                    }

                    // Flushes every batchSize written rows, for example at rows 500 and 1000 when
                    // batchSize is 500. The per-window next and process counters are then folded
                    // into the totals and reset.
                    if (options.bfj && batchSize > 0 && rowCount % batchSize == 0) {
                        long commitStart = ArrayCopier2.a();
                        if (Tracer != null) {
                            Tracer.b(2, LogCategory.F.Kx(Provider.KH()).Kx(Provider.KH()),
                                rowCount + " rows are being committed.");
                        }

                        result.X(CommitRows(adapter, transaction, table));
                        now = ArrayCopier2.a();
                        commitTime = now - commitStart;
                        last = now;
                        if (Tracer != null) {
                            Tracer.b(2, LogCategory.F.Kx(Provider.KH()),
                                rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime +
                                "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
                        }

                        totalNext = totalNext + nextTime;
                        totalProcess = totalProcess + processTime;
                        totalCommit = totalCommit + commitTime;
                        nextTime = 0L;
                        processTime = 0L;
                    }

                    // Pending buffered rows are flushed first so they belong to the transaction
                    // being committed. When commitSize equals the batch size, the batch flush
                    // above has already emptied the table and this flush is skipped.
                    if (options.bfh && commitSize > 0 && rowCount % commitSize == 0) {
                        if (options.bfj && table.Rows.Count > 0) {
                            result.X(CommitRows(adapter, transaction, table));
                        }
                        CommitTransaction(ref transaction);
                        if (Tracer != null && this.Level >= DbProvider.axx) {
                            Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()), MessageFormatter.l("Ended transaction", new object[0]));
                        }
                    }

                    now = ArrayCopier2.a();
                    processTime = processTime + (now - last);
                    last = now;
                }
                while (reader.IS());

                // Sends whatever remains in the table after the last row; this happens even when
                // the table is empty.
                if (options.bfj) {
                    long commitStart = ArrayCopier2.a();
                    if (Tracer != null) {
                        Tracer.b(2, LogCategory.F.Kx(Provider.KH()),
                            rowCount + " rows are being committed.");
                    }

                    result.X(CommitRows(adapter, transaction, table));
                    now = ArrayCopier2.a();
                    commitTime = now - commitStart;
                    if (Tracer != null) {
                        Tracer.b(2, LogCategory.F.Kx(Provider.KH()),
                            rowCount + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime +
                            "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms");
                    }

                    totalNext = totalNext + nextTime;
                    totalProcess = totalProcess + processTime;
                    totalCommit = totalCommit + commitTime;
                }

                // Commits the last, partly filled commit window.
                if (options.bfh) {
                    CommitTransaction(ref transaction);
                }

                if (Tracer != null) {
                    Tracer.b(2, LogCategory.F.Kx(Provider.KH()), "The transfer is finished. Elapsed time: " + (totalNext + totalProcess + totalCommit) +
                        "ms, Next time: " + totalNext + "ms, Process time: " + totalProcess + "ms, Commit time: " + totalCommit + "ms");
                }
            }
            catch (Exception ex) {
                DecimalBuilder details = new DecimalBuilder();
                DecimalBuilder message = new DecimalBuilder();
                if (!StringUtil.Ts(Provider.i())) {
                    details.dt(Provider.i()).dt(System.Environment.NewLine);
                    message.dt(Provider.i());
                } else {
                    details.dt("Failed to cache row [").dt(rowCount).dt("] ").dt(StringUtil.yF(ex)).dt(System.Environment.NewLine);
                    message.dt("Failed to cache row [").dt(rowCount).dt("] ").dt(ex.Message);
                }

                details.dt("StackTrace:\r\n").dt(StringUtil.yk(ex));
                result.cpd = new System.Exception(message + "", ex);
                if (options.bfh) {
                    try {
                        RollbackTransaction(ref transaction);
                    }
                    catch (Exception rollbackEx) {
                        details.dt("Failed to rollback transaction ").dt(StringUtil.yF(rollbackEx)).dt(System.Environment.NewLine);
                    }
                }

                if (Tracer != null) {
                    Tracer.b(0, LogCategory.F.Kx(Provider.KH()), details.ToString());
                }

                throw result.cpd;
            } finally {
                table.Dispose();
                Provider.WC(adapter);
            }

            return result;
        }

        /// <summary>
        /// Adds one parameter and one object-typed DataColumn per mapped column, in the same order
        /// ExecuteBatch fills values. This lets ExecuteInsert assign by position and lets the
        /// adapter match each parameter's SourceColumn to a DataColumn of the same name. Names use
        /// i + 1, so mapping {0, -1, 2} gives p1 and p3.
        /// </summary>
        protected internal virtual System.Data.Common.DbCommand PrepareCommand(UriResolver table, ColumnInfo[] columns, int[] mapping, out System.Data.DataTable dataTable,
            TransferOptions options) {
            String commandText = this.BuildCommandText(table, columns, mapping, options);
            if (Tracer != null) {
                Tracer.b(4, LogCategory.E.Kx(Provider.KH()), "Preparing statement: [{0}].", commandText);
            }

            ParameterContext context = Provider.Vp();
            System.Data.Common.DbCommand command = Provider.o().CreateCommand();
            command.CommandText = commandText;
            // With UpdateRowSource.None, the adapter writes nothing from the insert back into the
            // DataTable rows.
            command.UpdatedRowSource = UpdateRowSource.None;
            dataTable = new DataTable();
            bool namedParams = Provider.KS().m;
            for (int i = 0; i < columns.Length; i++) {
                if (mapping[i] == -1) {
                    continue;
                }

                ColumnInfo column = columns[mapping[i]];
                System.Data.Common.DbParameter parameter = command.CreateParameter();
                parameter.SourceColumn = column.v();
                // column.P() is cast directly to DbType.
                parameter.DbType = (System.Data.DbType) column.P();
                parameter.ParameterName = namedParams
                    ? "p" + (i + 1)
                    : new ConstantExpression("@p" + (i + 1)).c(context);
                command.Parameters.Add(parameter);
                dataTable.Columns.Add(new DataColumn(column.v(), typeof(Object)));
            }

            // The command is prepared only under the same provider setting that selects plain "p"
            // names.
            if (Provider.KS().m) {
                command.Prepare();
            }

            return command;
        }

        /// <summary>
        /// DataRowCollection.Add copies the values into a new row, so ExecuteBatch can reuse its
        /// values array for the next row.
        /// </summary>
        protected internal virtual void AddRow(System.Data.DataTable table, object[] values) {
            table.Rows.Add(values);
        }

        /// <summary>
        /// adapter.Update inserts the table's added rows and the count goes to W. Rows are cleared
        /// in finally, so a failed batch is discarded rather than resent.
        /// </summary>
        protected internal virtual TransferResult CommitRows(DbDataAdapter adapter, System.Data.Common.DbTransaction transaction,
            System.Data.DataTable table) {
            TransferResult result = new TransferResult();
            try {
                result.W = adapter.Update(table);
            }
            catch (System.Exception) {
                throw;
            }
            finally {
                table.Rows.Clear();
            }

            return result;
        }

        /// <summary>
        /// Calls Provider.KE() and then returns whatever Provider.KL() yields.
        /// </summary>
        protected internal System.Data.Common.DbTransaction BeginTransaction() {
            Provider.KE();
            System.Data.Common.DbTransaction transaction = Provider.KL();
            return transaction;
        }

        /// <summary>
        /// Refreshes the caller's reference from Provider.KL(); in ExecuteBatch a null result makes
        /// the next row begin a new transaction.
        /// </summary>
        protected internal void CommitTransaction(ref System.Data.Common.DbTransaction transaction) {
            Provider.Kx();
            transaction = Provider.KL();
        }

        /// <summary>
        /// Also refreshes the caller's reference from Provider.KL() after Provider.Kd().
        /// </summary>
        protected internal void RollbackTransaction(ref System.Data.Common.DbTransaction transaction) {
            Provider.Kd();
            transaction = Provider.KL();
        }

        /// <summary>
        /// Adds flag axs when options.T(4) is set and axu when a Converter is assigned, then passes
        /// both with column.P() to Provider.qx. Exceptions reach the caller, which turns them into
        /// DBNull.
        /// </summary>
        protected internal object ConvertValue(object value, ColumnInfo column, TransferOptions options) {
            int flags = 0;
            if (options.T(4)) {
                flags = DbProvider.axs;
            }

            if (Converter != null) {
                flags |= DbProvider.axu;
            }

            object converted = Provider.qx(value, column.P(), flags);
            return converted;
        }

        /// <summary>
        /// Assigns values by position, so values must follow the parameter order set up by
        /// PrepareCommand; W receives the affected row count.
        /// </summary>
        protected internal TransferResult ExecuteInsert(System.Data.Common.DbCommand command, object[] values) {
            for (int i = 0; i < values.Length; i++) {
                command.Parameters[i].Value = values[i];
            }

            TransferResult result = new TransferResult();
            result.W = command.ExecuteNonQuery();
            return result;
        }

        /// <summary>
        /// Returns the key table from the latest ExecuteBatch, or null if none has run.
        /// </summary>
        protected internal LookupTable<string, object> GetRows() {
            LookupTable<string, object> rows = Rows;
            return rows;
        }

        /// <summary>
        /// Returns false for null or empty columns and true as soon as any column reports tm().
        /// </summary>
        bool HasKeyColumns(ColumnInfo[] columns) {
            if (columns != null) {
                for (int i = 0; i < columns.Length; i++) {
                    if (columns[i].tm()) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The culture argument is used only on the first call, while Locale is still null.
        /// </summary>
        IDiagnostics GetLocale(string culture) {
            if (Locale == null) {
                Locale = IDiagnostics.E.i();
                Locale.gT(new CultureInfo(culture));
            }

            IDiagnostics locale = Locale;
            return locale;
        }
    }
}
