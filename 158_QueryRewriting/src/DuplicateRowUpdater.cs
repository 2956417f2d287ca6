/*
 * Writes each reader row into an existing table as a parameterised update, one statement per row,
 * and adds up the counts the statements report. BuildUpdateSql splits the mapped columns: those
 * whose IsSigned() is true become equality conditions joined with And, and the rest become
 * assignments. Each placeholder is named "@p" plus the column index. Execute turns that text into
 * a QueryDefinition once, makes one DbParameter2 per placeholder and links every parameter to a
 * reader ordinal before any row is read. All work runs under a Monitor lock on the object from
 * Context.s(), inside a SyncHelper.F / t / k / D bracket that surrounds Context.AlterTable, the
 * row loop and Context.CreateTableWithData.
 */
using System;
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Holds no state of its own: each call works from Execute's locals and from the Context and
    /// Logger members inherited from BulkWriterBase.
    /// </summary>
    internal sealed class DuplicateRowUpdater : BulkWriterBase {
        public DuplicateRowUpdater(RealDbDataAccess dataAccess, CommandContext logger, int mode) : base(dataAccess, logger, mode) {

        }

        /// <summary>
        /// The parameters collection, parameterMap and sourceOrdinals are built once and reused for
        /// every row. Per row, only each DbParameter2's value and size are overwritten, so the
        /// order fixed while enumerating the statement must stay aligned with parameterNames and
        /// parameterMap.
        /// </summary>
        public override WriteResult Execute(DataReaderWrapper reader, MappingSpec table, ColumnDescriptor[] columns, int[] mapping, BulkOptions options) {
            object lockObject = default;
            WriteResult result = new WriteResult();
            object syncRoot = Context.s();
            string sql;
            QueryDefinition statement;
            CommandParameters parameters;
            ConnectionScope nameFormatter;
            bool rawNames;
            ValueList<string> parameterNames;
            RowMatch parameterNode;
            ColumnDescriptor[] sourceColumns;
            int[] parameterMap;
            int index;
            string parameterName;
            int mappingIndex;
            int[] sourceOrdinals;
            IOptions statementInfo;
            bool endTransaction;
            ErrorCategory category;
            bool logDebug;
            ISqlContext sqlCommand;
            DataReaderWrapper sqlResult;
            TextBuilder parameterLog;
            DbParameter2 parameter;
            int ordinal;
            object value;
            ColumnDescriptor sourceColumn;
            System.Exception error;
            LogEntry entry;
            DuplicateRowUpdater.DuplicateUpdateFailure failure;
            bool lockTaken = false;
            WriteResult returnValue;
            ListEnumerator<RowMatch> enumerator;
            bool skip;

            try {
                // Monitor.Enter with the ref flag sets lockTaken only once the lock is held, so
                // the outer finally calls Exit only in that case; the SQL is built inside the
                // lock, so the whole call is serialised on the object from Context.s().
                System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                sql = BuildUpdateSql(table, columns, mapping);
                statement = QueryDefinition.i(sql);
                parameters = new CommandParameters();
                nameFormatter = Context.GetNameFormatter();
                rawNames = Context.GetKeywordSet().K;
                parameterNames = new ValueList<string>();
                // One parameter is created per RowMatch node in enumeration order. parameterNames
                // stores q() of the same node at the same position, while the parameter itself is
                // named by q() when the keyword set's K flag is set and by P(nameFormatter)
                // otherwise.
                enumerator = statement.j().G().N();
                try {
                    while (enumerator.MoveNext()) {
                        parameterNode = enumerator.Current;
                        parameterNames.Add(parameterNode.q());
                        parameters.Add(new DbParameter2(rawNames ? parameterNode.q() : parameterNode.P(nameFormatter), (object)null));
                    }
                } finally {
                    skip = enumerator == null;
                    if (!skip) {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
                sourceColumns = reader.pd();
                parameterMap = new int[parameters.j()];
                // BuildUpdateSql names placeholders "@p" plus a column index, and here each
                // parameter name is tested with StringUtil.t against "p" plus each mapping value.
                // The first accepted mapping position is stored, and -1 stays when none is
                // accepted. Example: with mapping {4, -1, 2}, a name accepted against "p2" stores
                // position 2.
                for (index = 0; index < parameters.j(); index++) {
                    parameterName = parameterNames.RX(index);
                    parameterMap[index] = -1;
                    for (mappingIndex = 0; mappingIndex < mapping.Length; mappingIndex++) {
                        skip = !StringUtil.t(parameterName, 1, "p" + mapping[mappingIndex], 0);
                        if (!skip) {
                            parameterMap[index] = mappingIndex;
                            break;
                        }
                    }
                }
                // sourceOrdinals is indexed by column index, not mapping position, and holds the
                // reader column that SyncHelper.q finds from the column's native type name and
                // options.e; an entry of -1 gives that parameter a null value on every row.
                sourceOrdinals = new int[columns.Length];
                for (index = 0; index < columns.Length; index++) {
                    sourceOrdinals[index] = SyncHelper.q(reader.pd(), columns[index].GetNativeTypeName(), options.e);
                }
                statementInfo = new IOptions(statement, 1);
                endTransaction = true;
                try {
                    try {
                        category = LogCategory.SqlTransaction.WithSource(Context.GetConnectionId());
                        // logDebug is computed once, so the per-row parameter text is assembled
                        // only when a Logger exists and its Kd returns true for the debug level
                        // and this category.
                        logDebug = this.Logger != null && this.Logger.Kd(RealDbDataAccess.LogDebugLevel, category);
                        SyncHelper.F(Context, true, options.a, this.Logger);
                        Context.AlterTable(table, options);
                        // Rows are handled one at a time until reader.pV() returns false. An
                        // exception on any row is logged and rethrown, which ends the loop, skips
                        // CreateTableWithData and SyncHelper.t, and sends control to SyncHelper.k.
                        while (reader.pV()) {
                            sqlCommand = null;
                            sqlResult = null;
                            try {
                                try {
                                    parameterLog = null;
                                    for (index = 0; index < parameterMap.Length; index++) {
                                        parameter = ((ColumnCollection<DbParameter2>)parameters).N(index);
                                        // Two lookups lead from a parameter to its reader column.
                                        // Example: parameterMap[0] = 2, mapping[2] = 5 and
                                        // sourceOrdinals[5] = 7 make the parameter read reader
                                        // column 7 and take its size from columns[5].
                                        ordinal = sourceOrdinals[mapping[parameterMap[index]]];
                                        value = null;
                                        sourceColumn = null;
                                        skip = ordinal == -1;
                                        if (!skip) {
                                            sourceColumn = sourceColumns[ordinal];
                                            value = reader.ln(ordinal);
                                        }
                                        parameter.P(value);
                                        parameter.B(columns[mapping[parameterMap[index]]].GetColumnSize());
                                        skip = !logDebug;
                                        if (!skip) {
                                            // The TextBuilder is created on the first parameter,
                                            // and later entries are prefixed with ", ". A
                                            // parameter with no reader column is logged with
                                            // placeholder type and value text instead of column
                                            // details.
                                            skip = !(parameterLog == null);
                                            if (!skip) {
                                                parameterLog = new TextBuilder();
                                            } else {
                                                parameterLog.ZT(", ");
                                            }
                                            skip = !(sourceColumn == null);
                                            if (!skip) {
                                                parameterLog.ZT(MessageFormatter.j("[Parameter Column:{0}, DataType:{1}, Value:{2}]", parameter.N(), "<UNKNOWN>", "<NULL>"));
                                            } else {
                                                parameterLog.ZT(MessageFormatter.j("[Parameter Column:{0}, DataType:{1}, Value:{2}]", sourceColumn.GetNativeTypeName(), sourceColumn.GetColumnSize(), value == null ? "<NULL>" : value));
                                            }
                                        }
                                    }
                                    skip = !logDebug;
                                    if (!skip) {
                                        this.Logger.VV(RealDbDataAccess.LogDebugLevel, category, MessageFormatter.j("Prepared Parameters: {0}.", parameterLog.ToString()), new object[] { });
                                    }
                                    // A new statement and result are made for each row from the
                                    // same statementInfo and parameters, and the count from each
                                    // result's pU() is added to result.n.
                                    sqlCommand = Context.CreateStatement(statementInfo);
                                    sqlResult = Context.VQ(sqlCommand, parameters, 0);
                                    result.n += sqlResult.pU();
                                } catch (System.Exception ex) {
                                    error = ex;
                                    entry = null;
                                    failure = new DuplicateRowUpdater.DuplicateUpdateFailure();
                                    failure.Error = error;
                                    skip = this.Logger == null;
                                    if (!skip) {
                                        CommandContext log = this.Logger;
                                        int level = RealDbDataAccess.LogErrorLevel;
                                        ErrorCategory errorCategory = category;
                                        if (entry == null) {
                                            entry = new LogEntry(failure.BuildMessage);
                                        }
                                        log.VK(level, errorCategory, entry);
                                    }
                                    throw;
                                }
                            } finally {
                                // pK on the result and py on the statement run for this row's
                                // objects whether or not the row failed, and only for objects that
                                // were actually created before the failure.
                                skip = sqlResult == null;
                                if (!skip) {
                                    sqlResult.pK();
                                }
                                skip = sqlCommand == null;
                                if (!skip) {
                                    sqlCommand.py();
                                }
                            }
                        }
                        // Reached only when every row succeeded; CreateTableWithData and
                        // SyncHelper.t then close the sequence that SyncHelper.F and
                        // Context.AlterTable opened.
                        Context.CreateTableWithData(table, options);
                        SyncHelper.t(Context, true, options.a, this.Logger);
                    } catch (System.Exception ex) {
                        error = ex;
                        SyncHelper.k(Context, true, options.a, this.Logger, error);
                        throw;
                    }
                } finally {
                    // SyncHelper.D runs on success and failure alike with endTransaction, which
                    // stays true throughout.
                    SyncHelper.D(Context, endTransaction);
                }
                skip = !logDebug;
                if (!skip) {
                    // The success message reports the summed result.n and is written only after
                    // SyncHelper.D has run.
                    this.Logger.VV(RealDbDataAccess.LogDebugLevel, category, "Updating duplicate row is successful. Effected Row: {0}", new object[] { result.n });
                }
            } finally {
                skip = !lockTaken;
                if (!skip) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
            returnValue = result;
            return returnValue;
        }

        protected internal override string BuildCommandText(MappingSpec table, ColumnDescriptor[] columns, int[] mapping, BulkOptions options) {
            string sql = null;
            return sql;
        }

        protected internal string BuildUpdateSql(MappingSpec table, ColumnDescriptor[] columns, int[] mapping) {
            QueryBlock update = new QueryBlock((SqlDialect)null);
            ColumnCollection<NamedReference> assignments = new ColumnCollection<NamedReference>();
            TableRef condition = null;
            for (int index = 0; index < mapping.Length; index++) {
                if (mapping[index] != -1) {
                    ColumnDescriptor column = columns[mapping[index]];
                    if (column.IsSigned()) {
                        ComparisonExpression match = new ComparisonExpression(new NamedExpression(column.GetNativeTypeName()), ComparisonOp.Equal, new RowMatch("@p" + mapping[index]));
                        if (condition == null) {
                            condition = match;
                        } else {
                            condition = new LogicalExpression(condition, LogicalOperator.And, match);
                        }
                    } else {
                        NamedReference assignment = new NamedExpression(column.GetNativeTypeName(), new RowMatch("@p" + mapping[index]));
                        assignments.Add(assignment);
                    }
                }
            }
            // condition stays null when no mapped column has IsSigned() true. The text comes from
            // a CodeContext obtained by CodeContext.N, fed the block with bU and read with v.
            update.ApplyColumns(assignments);
            update.SetIdentifier(table);
            update.AddRelation(condition);
            CodeContext formatter = CodeContext.N();
            formatter.bU(update);
            string sql = formatter.v();
            return sql;
        }

        #region "Closures"

        /// <summary>
        /// Carries the caught exception so that BuildMessage can be handed to LogEntry as a
        /// delegate; the message puts StringUtil.hR of the exception into a fixed format through
        /// StringUtil.VD.
        /// </summary>
        private sealed class DuplicateUpdateFailure {

            public System.Exception Error;

            public DuplicateUpdateFailure() {
            }

            public string BuildMessage() {
                string format = "Updating duplicate row is failed. Error:{0}";
                bool flag = true;
                string message;
                object[] args = new object[1];
                args[0] = StringUtil.hR(Error);
                message = StringUtil.VD(format, flag, args);
                return message;
            }
        }

        #endregion
    }
}
