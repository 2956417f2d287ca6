/*
 * Runs a bulk transfer whose command text is a row filter over the mapped columns.
 * BuildCommandText produces a DELETE or, with the SoftDelete option, a QueryBlock that assigns a
 * marker column; both forms use the same condition. Execute builds the command with
 * BuildInsertCommand and passes it to TransferRows under a Monitor lock on Context.s(). The
 * transfer sits between Context.AlterTable and Context.CreateTableWithData, inside a SyncHelper.F
 * / t / k / D bracket whose second argument is false.
 */
using System;
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting {
    internal sealed class RowDeleter : BulkWriterBase {
        public RowDeleter(RealDbDataAccess dataAccess, CommandContext logger, int mode) : base(dataAccess, logger, mode) {

        }

        /// <summary>
        /// Cleanup is nested so the lock is released first and the command is disposed last, even
        /// when the transfer fails. A null result from TransferRows is returned as an empty
        /// WriteResult.
        /// </summary>
        public override WriteResult Execute(DataReaderWrapper reader, MappingSpec table, ColumnDescriptor[] columns, int[] mapping, BulkOptions options) {
            WriteResult result;
            System.Data.Common.DbCommand command = null;
            object syncRoot;
            System.Data.DataTable dataTable;
            BulkOptions transferOptions;
            bool endTransaction, lockTaken;
            WriteResult returnValue;
            object lockObject = default;
            bool skip;

            try {
                syncRoot = Context.s();
                lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                    command = BuildInsertCommand(table, columns, mapping, out dataTable, options);
                    // transferOptions comes from options.j(), and its L is raised to 0 when
                    // negative before TransferRows receives it.
                    transferOptions = options.j();
                    skip = transferOptions.L >= 0;
                    if (!skip) {
                        transferOptions.L = 0;
                    }
                    endTransaction = true;
                    try {
                        try {
                            SyncHelper.F(Context, false, options.a, this.Logger);
                            try {
                                Context.AlterTable(table, options);
                                result = this.TransferRows(command, dataTable, reader, columns, mapping, transferOptions);
                            } finally {
                                Context.CreateTableWithData(table, options);
                            }
                            SyncHelper.t(Context, false, options.a, this.Logger);
                        } catch (System.Exception ex) {
                            SyncHelper.k(Context, false, options.a, this.Logger, ex);
                            throw;
                        }
                    } finally {
                        SyncHelper.D(Context, endTransaction);
                    }
                } finally {
                    skip = ! lockTaken;
                    if (!skip) {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            } finally {
                skip = command == null;
                if (!skip) {
                    command.Dispose();
                }
            }
            skip = !(result == null);
            if (!skip) {
                result = new WriteResult();
            }
            returnValue = result;
            return returnValue;
        }

        protected internal override string BuildCommandText(MappingSpec table, ColumnDescriptor[] columns, int[] mapping, BulkOptions options) {
            // The WHERE clause is an AND of equalities over every mapped column. If no column is
            // mapped, no statement is built and an exception is thrown.
            TableRef condition = null;
            // mapping must have at least columns.Length entries. Placeholders are numbered by loop
            // position plus one, while the column comes from the mapped index. Example: mapping
            // {3, -1, 0} gives columns[3] = @p1 And columns[0] = @p3.
            for (int index = 0; index < columns.Length; index++) {
                if (mapping[index] != -1) {
                    NamedExpression column = new NamedExpression(columns[mapping[index]].GetNativeTypeName());
                    RowMatch parameter = new RowMatch("@p" + (index + 1));
                    if (condition == null) {
                        condition = new ComparisonExpression(column, ComparisonOp.Equal, parameter);
                    } else {
                        condition = new LogicalExpression(condition, LogicalOperator.And, new ComparisonExpression(column, ComparisonOp.Equal, parameter));
                    }
                }
            }
            if (condition == null) {
                throw new InvalidOperationException("No column is mapped to build the row filter.");
            }
            string sql;
            // When StringUtil.nk(options.bey, "SoftDelete") is true, the QueryBlock form assigns
            // the marker column a boolean literal made by StringUtil.Gi from
            // Context.ConvertValue(true, 3, 0) instead of building a delete; both forms get their
            // text from Context.BuildSqlText.
            if (StringUtil.nk(options.bey, "SoftDelete")) {
                QueryBlock update = new QueryBlock((SqlDialect)null);
                update.SetIdentifier(table);
                ColumnCollection<NamedReference> assignments = new ColumnCollection<NamedReference>();
                SchemaNode deletedValue = new RowMatch(LiteralKind.Boolean, StringUtil.Gi(Context.ConvertValue(true, 3, 0)));
                NamedReference deletedColumn = new NamedExpression("_cdatasync_deleted", deletedValue);
                assignments.Add(deletedColumn);
                update.ApplyColumns(assignments);
                update.AddRelation(condition);
                sql = Context.BuildSqlText(update);
            } else {
                DeleteStatement3 delete = new DeleteStatement3((SqlDialect)null);
                delete.SetIdentifier(table);
                delete.AddRelation(condition);
                sql = Context.BuildSqlText(delete);
            }
            return sql;
        }
    }
}
