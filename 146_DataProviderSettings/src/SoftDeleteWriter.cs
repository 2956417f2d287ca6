/*
 * Removes rows from the destination table by key, either with a DELETE or, when KeywordHelper.nF
 * matches upsert.buh against "SoftDelete", with an UPDATE that sets _cdatasync_deleted. Write
 * holds the monitor from avq.X(), gets the command from CreateCommand, clamps a negative bue to 0
 * and runs N between avq.CB and avq.Cl on the table name. Unlike the bulk writers, it obtains no
 * avq.Vm() object and overrides neither FinishAdapterUpdate nor AddRow.
 */
namespace DataProviderSettings
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Threading;

    internal sealed class SoftDeleteWriter : BulkWriterBase
    {
        public SoftDeleteWriter(CacheProvider dataContext, ITraceSink logWriter,
            int fetchSize) : base(dataContext, logWriter, fetchSize)
        {
        }

        #region Command Processing.
        public override AlterResult Write(IRowSet rows, ClientInfo tableName, ColumnInfo[] columns,
          int[] pks, AlterOptions upsert)
        {
            AlterResult result = null;

            DbCommand cmd = null;
            try
            {
                object xLock = avq.X();
                bool lockTaken = false;
                try
                {
                    // Exit below runs only when Enter set lockTaken.
                    Monitor.Enter(xLock, ref lockTaken);

                    // Build the delete statement.
                    cmd = CreateCommand(tableName, columns, pks,
                      out DataTable schemaTable, upsert);

                    // Auto configure batch if possible and disabled.
                    AlterOptions delete = upsert.X();
                    if (delete.bue < 0)
                    {
                        delete.bue = 0;
                    }

                    try
                    {
                        avq.CB(tableName);
                        result = N(cmd,
                            schemaTable,
                            rows,
                            columns,
                            pks,
                            delete);
                    }
                    finally
                    {
                        // Cl runs even if N throws, so it always follows CB.
                        avq.Cl(tableName);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(xLock);
                    }
                }
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }

            if (result == null)
            {
                result = new AlterResult();
            }

            return result;
        }
        #endregion

        #region Statements.
        protected internal override string BuildCommandText(ClientInfo tableName,
            ColumnInfo[] columns, int[] pks, AlterOptions upsert)
        {
            // Create where conditions only for columns
            // that are pks.
            Expression conditions = null;

            // Conditions are chained left to right: for columns A, B, C and pks {0, -1, 1}, the
            // result is (A = @p1) AND (B = @p3); positions holding -1 are skipped but still use up
            // a parameter number.
            for (int c = 0; c < columns.Length; c++)
            {
                if (pks[c] == -1)
                {
                    continue;
                }

                ColumnNode column = new ColumnNode(
                    columns[pks[c]].X());
                ValueExpression value = new ValueExpression("@p" + (c + 1));

                if (conditions == null)
                {
                    conditions = new BinaryExpression(column,
                        ComparisonOperator.Equal, value);
                }
                else
                {
                    conditions = new LogicalExpression(conditions,
                        LogicalOperator.And, new BinaryExpression(column, ComparisonOperator.Equal, value));
                }
            }
            // If every pks entry is -1, or columns is empty, no filter exists and the method
            // throws instead of producing an unfiltered statement.
            if (conditions == null)
            {
                throw new System.InvalidOperationException("No column is mapped to build the row filter.");
            }

            // Both branches use the same conditions; only the kind of statement differs.
            if (KeywordHelper.nF(upsert.buh, "SoftDelete"))
            {
                UpdateCommand softDeleteCmd = new UpdateCommand(null);
                softDeleteCmd.NQ(tableName);
                ColumnList<CommandNode> updates = new ColumnList<CommandNode>();
                // The value assigned to _cdatasync_deleted is a Boolean built by KeywordHelper.Qg
                // from avq.VU(true, 3, 0).
                ColumnNode deletedColumn = new ColumnNode("_cdatasync_deleted",
                    new ValueExpression(FieldKind.Boolean, KeywordHelper.Qg(avq.VU(true, 3, 0))));
                updates.Add(deletedColumn);
                softDeleteCmd.ND(updates);
                softDeleteCmd.Na(conditions);

                return avq.CP(softDeleteCmd);
            }
            else
            {
                DeleteCommand deleteCmd = new DeleteCommand(null);
                deleteCmd.NQ(tableName);
                deleteCmd.Na(conditions);
                return avq.CP(deleteCmd);
            }
        }
        #endregion
    }
}
