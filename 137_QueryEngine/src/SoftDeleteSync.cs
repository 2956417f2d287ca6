using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
    /// <summary>
    /// <para>The class is to represent the command component that deletes the rows matching the bound key values.</para>
    /// <para>In the soft delete mode the rows are not removed; the matching rows are marked as deleted instead.</para>
    /// </summary>
    internal sealed class SoftDeleteSync : BulkWriterBase
    {
        #region Public methods

        /// <summary>
        /// Constructor of class
        /// </summary>
        /// <param name="conn">The connection of this command component</param>
        /// <param name="source">The log of this command component</param>
        /// <param name="commandTimeout">The command timeout</param>
        public SoftDeleteSync(DatabaseMetaDataBase conn, ILogSink2 source, Int32 commandTimeout)
          : base (conn, source, commandTimeout)
        {
        }

        /// <summary>
        /// Exeute the command component
        /// </summary>
        /// <param name="conn">The reader of the rows</param>
        /// <param name="targetTable">The table name of the statement </param>
        /// <param name="parameterCols">The columns' schema of the parameters</param>
        /// <param name="bindingParamIndexs">It's the value of the mapping table: &lt;index of parameter columms, index of selected columns&gt;. 
        /// These selected columns are returned from the "select" statement.</param>
        /// <param name="serviceContext">The context of the service</param>
        /// <returns>The effected rows</returns>
        public override TableAlterResult Execute(DataReader conn, TableInfo targetTable, IColumnInfo[] parameterCols, Int32[] bindingParamIndexs, SyncOptions serviceContext)
        {
            TableAlterResult result;
            System.Data.Common.DbCommand cmd = null;
            DataTable parameterValues;

            try
            {
                // The build, the load and the transaction all run under the connection's lock, as
                // in the other writers.
                lock (g.M())
                {
                    cmd = this.EE(targetTable, parameterCols, bindingParamIndexs, out parameterValues, serviceContext);
                    SyncOptions watch = serviceContext.U();

                    if (watch.e < 0)
                        watch.e = 0;

                    try
                    {
                        BackupSqlHelper.BeginBackupTransaction(g, false, serviceContext.G, L);

                        try
                        {
                            // g.bw and g.bJ are paired around the statement, and bJ runs even if F
                            // throws.
                            g.bw(targetTable);

                            result = F(cmd, parameterValues,
                                conn, parameterCols, bindingParamIndexs, watch);
                        }
                        finally
                        {
                            g.bJ(targetTable);
                        }

                        BackupSqlHelper.CommitBackupTransaction(g, false, serviceContext.G, L);
                    }
                    catch (Exception)
                    {
                        // The transaction starts with false and is rolled back with false.
                        BackupSqlHelper.RollbackBackupTransaction(g, false, serviceContext.G, L);
                        throw;
                    }
                }
            }
            finally
            {
                if (cmd != null) { cmd.Dispose(); }
            }
            // Callers always receive a result object, never null.
            if (result == null)
            {
                result = new TableAlterResult();
            }
            return result;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Generate the statement that deletes, or marks as deleted, the rows matching the bound values
        /// </summary>
        /// <param name="table">The table name of the statement</param>
        /// <param name="parameterCols"> The columns of the parameters schema. </param>
        /// <param name="bindingIndexs">It's the value of the mapping table: &lt;index of parameter columms,  index of selected columns&gt;. </param>
        /// <param name="serviceContext">The context of the service</param>
        /// <returns>The written out statement</returns>
        protected internal override String BuildCommandText(TableInfo table, IColumnInfo[] parameterCols, Int32[] bindingIndexs, SyncOptions serviceContext)
        {
            CaptureFilter paraList = null;
            Int32 i = 0;
            // i counts from zero, and parameters are named "@p" plus i+1, matching the numbering
            // used for the bound values.
            for (; i < parameterCols.Length; i++)
            {
                if (bindingIndexs[i] == -1)
                {
                    continue;
                }

                ColumnExpression column = new ColumnExpression(parameterCols[bindingIndexs[i]].mf());
                BoolConstant value = new BoolConstant("@p" + (i + 1));
                // Each bound column adds an equality test, joined to the others with AND. If every
                // binding is -1, paraList stays null and the statement has no filter on key
                // columns.
                if (paraList == null)
                {
                    paraList = new ComparisonNode(column, CompareOp.Equal, value);
                }
                else
                {
                    paraList = new BinaryNode(paraList, LogicalOperator.And,
                     new ComparisonNode(column, CompareOp.Equal, value));
                }
            }


            // In soft delete mode the matching rows stay in the table. Instead, the column
            // _cdatasync_deleted is set to the value from g.lc, which marks the rows as deleted.
            if (StringUtil.Ay(serviceContext.evn, "SoftDelete"))
            {
                DeleteStatement2 st = new DeleteStatement2((EmptyDialect)null);
                st.KP(table);
                NodeList<Expression> setValue = new NodeList<Expression>();
                Expr deletedValue = new BoolConstant(DataKind.Boolean, StringUtil.mb(g.lc(true, 3, 0)));
                Expression deletedColumn = new ColumnExpression("_cdatasync_deleted", deletedValue);
                setValue.Add(deletedColumn);
                st.KX(setValue);
                st.Kr(paraList);

                String result = g.bc(st);
                return result;
            }
            else
            {
                DeleteSelect st = new DeleteSelect((EmptyDialect)null);
                st.KP(table);
                st.Kr(paraList);

                String result = g.bc(st);
                return result;
            }
        }
        #endregion
    }
}
