/*
 * Writes a source result set against a table through a prepared DbCommand whose text matches rows
 * by column equality. Matched rows are either marked with a deleted flag or covered by a rendered
 * ParameterNode statement. Execute prepares the command with the base class's PrepareCommand and
 * runs WriteBatch inside one transaction while holding the connection's sync root. It disposes the
 * command afterwards. BuildCommandText picks between the two statement forms based on
 * options.TableName.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DataProvider
{
    internal sealed class QueryExecutor : BulkWriterBase
    {
        public QueryExecutor(DataAccessBase connection, Logger logger, int flags)
            : base(connection, logger, flags)
        {
        }

        public override ResultBuffer Execute(ResultSet source, QualifiedName table, ConnectionSettings5[] columns, int[] ordinals, QueryOptions options)
        {
            ResultBuffer result;
            DbCommand command = null;
            try
            {
                lock (Connection.GetSyncRoot())
                {
                    DataTable schemaTable;
                    command = PrepareCommand(table, columns, ordinals, out schemaTable, options);
                    // A clone is adjusted so the caller's options keep their own MaxRows; a
                    // negative limit is passed to WriteBatch as 0.
                    QueryOptions batchOptions = options.Clone();
                    if (batchOptions.MaxRows < 0)
                    {
                        batchOptions.MaxRows = 0;
                    }

                    bool ownsTransaction = true;
                    try
                    {
                        try
                        {
                            SchemaUtilities.BeginTransaction(Connection, false, options.Enabled, LogWriter);
                            try
                            {
                                // Indexes are restored in a finally, so a failing WriteBatch still
                                // restores them before the rollback runs.
                                Connection.DisableIndexesBeforeWrite(table, options);
                                result = WriteBatch(command, schemaTable, source, columns, ordinals, batchOptions);
                            }
                            finally
                            {
                                Connection.RestoreIndexesAfterWrite(table, options);
                            }
                            SchemaUtilities.CommitTransaction(Connection, false, options.Enabled, LogWriter);
                        }
                        catch (Exception ex)
                        {
                            SchemaUtilities.RollbackTransaction(Connection, false, options.Enabled, LogWriter, ex);
                            throw;
                        }
                    }
                    finally
                    {
                        SchemaUtilities.DoNothing(Connection, ownsTransaction);
                    }
                }
            }
            finally
            {
                // The command is disposed outside the lock, after the commit or rollback, whether
                // or not Execute throws.
                if (command != null)
                {
                    command.Dispose();
                }
            }

            // WriteBatch may return null, so callers always receive a ResultBuffer.
            if (result == null)
            {
                result = new ResultBuffer();
            }
            return result;
        }

        protected internal override string BuildCommandText(QualifiedName table, ConnectionSettings5[] columns, int[] ordinals, QueryOptions options)
        {
            Predicate condition = null;
            // Parameters are numbered by position in ordinals, starting at 1, so skipped positions
            // leave gaps. For example, ordinals {2, -1, 0} yield column 2 = @p1 AND column 0 =
            // @p3. The loop runs to columns.Length, so ordinals must be at least that long.
            for (int i = 0; i < columns.Length; i++)
            {
                if (ordinals[i] == -1)
                {
                    continue;
                }

                ColumnExpression column = new ColumnExpression(columns[ordinals[i]].GetPassword());
                ValueExpression parameter = new ValueExpression("@p" + (i + 1));
                if (condition == null)
                {
                    condition = new ComparePredicate(column, ComparisonKind.Equal, parameter);
                }
                else
                {
                    condition = new BinaryPredicate(condition, CompareOperator.And, new ComparePredicate(column, ComparisonKind.Equal, parameter));
                }
            }
            // A mapping where every entry is -1 is rejected, since there would be no condition to
            // render.
            if (condition == null)
            {
                throw new InvalidOperationException("No column is mapped to build the row filter.");
            }

            // When TableName is "SoftDelete" in any letter case, matched rows get
            // _cdatasync_deleted set to a numeric literal built from Connection.ConvertValue(true,
            // 3, 0), instead of the ParameterNode form.
            if (StringUtil.EqualsIgnoreCase(options.TableName, "SoftDelete"))
            {
                UpdateStatement2 update = new UpdateStatement2((SqlDialect)null);
                update.SetTable(table);
                ItemList2<SqlNode> assignments = new ItemList2<SqlNode>();
                Expression deletedValue = new ValueExpression(LiteralKind.Number, StringUtil.ToStringValue(Connection.ConvertValue(true, 3, 0)));
                SqlNode deletedFlag = new ColumnExpression("_cdatasync_deleted", deletedValue);
                assignments.Add(deletedFlag);
                update.SetColumns(assignments);
                update.SetWhere(condition);
                return Connection.RenderQuery(update);
            }

            ParameterNode delete = new ParameterNode((SqlDialect)null);
            delete.SetTable(table);
            delete.SetWhere(condition);
            return Connection.RenderQuery(delete);
        }
    }
}
