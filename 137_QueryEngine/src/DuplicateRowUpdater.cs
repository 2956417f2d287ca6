using System;

namespace QueryEngine
{
    /// <summary>
    /// <para>This class is to represent the command component to execute the UPDATE statement for each row of the reader.</para>
    /// </summary>
    internal sealed class DuplicateRowUpdater : BulkWriterBase
    {
        #region Public methods

        /// <summary>
        /// Constructor of this command componet
        /// </summary>
        /// <param name="conn">The connection to execute the command</param>
        /// <param name="source">The log of this command component</param>
        /// <param name="commandTimeout">The command timeout</param>
        public DuplicateRowUpdater(DatabaseMetaDataBase conn, ILogSink2 source, Int32 commandTimeout)
          : base(conn, source, commandTimeout)
        {
        }

        /// <summary>
        /// Exeute the command component
        /// </summary>
        /// <param name="conn">The reader of the rows to update</param>
        /// <param name="targetTable">The table name to update </param>
        /// <param name="parameterCols">The columns' schema of the parameters</param>
        /// <param name="bindingParamIndexs">It's the value of the mapping table: &lt;index of parameter columms,  index of selected columns&gt;. 
        /// These selected columns are returned from the "select" statement.</param>
        /// <param name="serviceContext">The context of the service.</param>
        /// <returns>The effeted rows</returns>
        public override TableAlterResult Execute(DataReader conn, TableInfo targetTable, IColumnInfo[] parameterCols, Int32[] bindingParamIndexs, SyncOptions serviceContext)
        {
            TableAlterResult result = new TableAlterResult();

            lock (g.M())
            {
                // The statement is built once. It is then run once per reader row, with the
                // parameter values rebound each time.
                String sql = BuildWhereClause(targetTable, parameterCols, bindingParamIndexs);

                CommandParameter statement = CommandParameter.A(sql);
                ExecutionContext parameters = new ExecutionContext();
                ReplParamTemplate paramTemplate = g.oG();
                Boolean usePlainNames = g.ou().v;
                ItemList<String> parameterNames = new ItemList<String>();

                // Parameter names are collected in the order the parameters appear in the
                // statement. The loop below depends on that order to match names to values.
                IExpressionEnumerator<BoolConstant> enumerator = statement.U().Q().fr();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        BoolConstant parameter = enumerator.Current;
                        parameterNames.Add(parameter.S());
                        // Depending on the connection setting, each parameter is added under its
                        // bare name or under the name produced by the connection's template.
                        parameters.Add(new IParameterItem(usePlainNames ? parameter.S() : parameter.B(paramTemplate), null));
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                IColumnInfo[] sourceCols = conn.GetColumns();

                // Each statement parameter is matched to the binding entry whose "p" plus index
                // equals its name from position 1 on. For example, "@p3" matches an entry that
                // holds 3. A parameter with no match keeps -1.
                Int32[] parameterBindings = new Int32[parameters.fv()];
                for (Int32 i = 0; i < parameters.fv(); i++)
                {
                    String parameterName = parameterNames.GetAt(i);
                    parameterBindings[i] = -1;
                    for (Int32 j = 0; j < bindingParamIndexs.Length; j++)
                    {
                        if (StringUtil.Eu(parameterName, 1, "p" + bindingParamIndexs[j], 0))
                        {
                            parameterBindings[i] = j;
                            break;
                        }
                    }
                }

                Int32[] sourceIndexes = new Int32[parameterCols.Length];
                // The loop runs over every parameter column, matching the size of the array.
                // Columns are looked up in the reader by the parameter column's name, and -1 means
                // the column was not found.
                for (Int32 i = 0; i < parameterCols.Length; i++)
                {
                    sourceIndexes[i] = BackupSqlHelper.FindColumnIndex(conn.GetColumns(), parameterCols[i].mf(), serviceContext.F);
                }

                DbRequest request = new DbRequest(statement, 1);

                try
                {
                    // All updates for the reader share one backup transaction, so if any row
                    // fails, the updates to earlier rows are rolled back as well.
                    BackupSqlHelper.BeginBackupTransaction(g, true, serviceContext.G, L);
                    g.bw(targetTable);

                    // One UPDATE runs per row while the reader has rows. The shown code never
                    // advances the reader, so ending the loop depends on HasRows.
                    while (conn.HasRows())
                    {
                        IResultCursor cursor = null;
                        DataReader updated = null;
                        try
                        {
                            try
                            {
                                SqlBuilder parameterLog = null;
                                for (Int32 i = 0; i < parameterBindings.Length; i++)
                                {
                                    IParameterItem parameter = parameters.A(i);
                                    // The lookup goes through two steps: from the statement
                                    // parameter to its binding entry, and then from the bound
                                    // parameter index to the reader column. A -1 in
                                    // parameterBindings would throw here.
                                    Int32 sourceIndex = sourceIndexes[bindingParamIndexs[parameterBindings[i]]];
                                    Object value = null;
                                    IColumnInfo sourceCol = null;
                                    // When the reader has no matching column, the parameter is
                                    // bound to null and the log shows the column as "<UNKNOWN>".
                                    if (sourceIndex != -1)
                                    {
                                        sourceCol = sourceCols[sourceIndex];
                                        value = conn.GetValue(sourceIndex);
                                    }
                                    parameter.B(value);
                                    parameter.x(parameterCols[bindingParamIndexs[parameterBindings[i]]].mm());

                                    if (L != null)
                                    {
                                        if (parameterLog == null)
                                        {
                                            parameterLog = new SqlBuilder();
                                        }
                                        else
                                        {
                                            parameterLog.Py(", ");
                                        }

                                        if (sourceCol == null)
                                        {
                                            parameterLog.Py(ExceptionFactory2.U("[Parameter Column:{0}, DataType:{1}, Value:{2}]",
                                                new Object[] { parameter.Q(), "<UNKNOWN>", "<NULL>" }));
                                        }
                                        else
                                        {
                                            parameterLog.Py(ExceptionFactory2.U("[Parameter Column:{0}, DataType:{1}, Value:{2}]",
                                                new Object[] { sourceCol.mf(), sourceCol.mm(), value == null ? "<NULL>" : value }));
                                        }
                                    }
                                }

                                if (L != null)
                                {
                                    // parameterLog stays null when there are no parameters, so
                                    // this log call assumes the statement has at least one
                                    // parameter.
                                    L.WriteEntry(DatabaseMetaDataBase.dqw, "[" + g.oJ() + "|Q-Id]\t[SQL |Transc] ",
                                        ExceptionFactory2.U("Prepared Parameters: {0}.", new Object[] { parameterLog.ToString() }),
                                        "SQL ", "Transc");
                                }

                                cursor = g.oG(request);
                                updated = g.lu(cursor, parameters, 0);
                                // The affected counts are added up over every row the reader
                                // supplies.
                                result.M += updated.RowCount();
                            }
                            catch (Exception e)
                            {
                                if (L != null)
                                {
                                    L.WriteFullList(2, "", "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is failed. Error:{0}",
                                        new String[] { StringUtil.jE(e), "SQL ", "Transc" }, "SQL ", "Transc");
                                }
                                throw;
                            }
                        }
                        finally
                        {
                            // The reader and the cursor are closed and reset after each row, so
                            // each iteration starts with a clean cursor.
                            if (updated != null)
                            {
                                updated.Close();
                            }
                            if (cursor != null)
                            {
                                cursor.Reset();
                            }
                        }
                    }

                    BackupSqlHelper.CommitBackupTransaction(g, true, serviceContext.G, L);
                }
                catch (Exception)
                {
                    BackupSqlHelper.RollbackBackupTransaction(g, true, serviceContext.G, L);
                    throw;
                }

                if (L != null)
                {
                    L.WriteFullList(5, "", "[" + g.oJ() + "|Q-Id]\t[{1}|{2}] Updating duplicate row is successful. Effected Row: {0}",
                        new String[] { String.Concat(result.M), "SQL ", "Transc" }, "SQL ", "Transc");
                }
            }
            return result;
        }

        /// <summary>
        /// Inherit the abstract method. No longer use here
        /// </summary>
        /// <param name="table">It doesn't matter， no longer use me here</param>
        /// <param name="parameterCols">It doesn't matter， never use me here</param>
        /// <param name="bindingIndex">It doesn't matter, never use me here</param>
        /// <param name="serviceContext">It doesn't matter, never use me here</param>
        /// <returns>This will return <b>null</b>.</returns>
        protected internal override String BuildCommandText(TableInfo table, IColumnInfo[] parameterCols, Int32[] bindingIndex, SyncOptions serviceContext)
        {
            String result = null;
            return result;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Generate the update DML statement
        /// </summary>
        /// <param name="targetTable">The table name to update</param>
        /// <param name="parameterCols">The columns' schema of the parameters</param>
        /// <param name="mappingIndex">It's the value of the mapping table: &lt;index of parameter columms,  index of selected columns&gt;</param>
        /// <returns>The written out update DML statement</returns>
        protected internal String BuildWhereClause(TableInfo targetTable, IColumnInfo[] parameterCols, Int32[] mappingIndex)
        {
            // Despite its name, this method builds an UPDATE statement. Key columns (Xy) go into
            // the WHERE clause, and all other bound columns go into SET.
            DeleteStatement2 updateStatement = new DeleteStatement2((EmptyDialect)null);
            NodeList<Expression> setClause = new NodeList<Expression>();
            CaptureFilter whereClause = null;
            Int32 i = 0;
            for (; i < mappingIndex.Length; i++)
            {
                if (mappingIndex[i] == -1)
                {
                    continue;
                }

                IColumnInfo colSchem = parameterCols[mappingIndex[i]];
                if (colSchem.Xy())
                {//WHERE PK   
                    // Parameters here are named "@p" plus the mapped index itself, with no +1.
                    // This is what the "p" plus index match in Execute relies on.
                    ComparisonNode gren = new ComparisonNode(new ColumnExpression(colSchem.mf()), CompareOp.Equal,
                        new BoolConstant("@p" + mappingIndex[i]));
                    if (whereClause == null)
                    {
                        whereClause = gren;
                    }
                    else
                    {
                        whereClause = new BinaryNode(whereClause, LogicalOperator.And, gren);
                    }
                }
                else
                {//SET clause
                    Expression expr = new ColumnExpression(colSchem.mf(),
                        new BoolConstant("@p" + mappingIndex[i]));
                    setClause.Add(expr);
                }
            }

            updateStatement.KX(setClause);
            updateStatement.KP(targetTable);
            // If no column is a key, the WHERE clause is null and the statement has no filter.
            updateStatement.Kr(whereClause);

            SqlDialect dialect = SqlDialect.U();
            dialect.n(updateStatement);
            String result = dialect.C();
            return result;
        }
        #endregion
    }
}
