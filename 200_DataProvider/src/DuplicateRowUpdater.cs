/*
 * Writes each row of a source result set to a table as an UPDATE, running the statement once per
 * source row inside a single transaction. BuildKeyFilter produces the statement text, and for each
 * target column it decides whether that column goes in SET or in WHERE. Execute parses that text
 * and builds one typed parameter per placeholder. It links each placeholder back to a target
 * column and from there to a source column, then binds and runs the statement for every row. The
 * row counts reported by each execution are summed into the returned ResultBuffer. All of this,
 * including statement preparation, happens while the connection's sync root is held.
 */
using System;

namespace DataProvider
{
    internal sealed class DuplicateRowUpdater : BulkWriterBase
    {
        public DuplicateRowUpdater(DataAccessBase connection, Logger logger, int flags)
            : base(connection, logger, flags)
        {
        }

        /// <summary>
        /// Here columns are the target table's columns and ordinals indexes into them, where -1
        /// marks an entry that BuildKeyFilter skips. Only Count is set on the returned
        /// ResultBuffer.
        /// </summary>
        public override ResultBuffer Execute(ResultSet source, QualifiedName table, ConnectionSettings5[] columns, int[] ordinals, QueryOptions options)
        {
            ResultBuffer result = new ResultBuffer();
            lock (Connection.GetSyncRoot())
            {
                // The text carries placeholders named "@p" plus a target column index, so parsing
                // it yields one parameter per used column.
                string sql = BuildKeyFilter(table, columns, ordinals);
                ParsedStatement statement = ParsedStatement.ParseSingle(sql);
                TypedValueList parameters = new TypedValueList();
                NameCaseOptions nameOptions = Connection.GetNameOptions();
                bool useRawNames = Connection.CreateCapabilities().UseRawNames;
                RecordList2<string> parameterNames = new RecordList2<string>();

                foreach (ValueExpression parameter in statement.GetNode().GetParameters())
                {
                    parameterNames.Add(parameter.GetName());
                    // Each value starts as null and is overwritten for every row. The name is used
                    // raw or quoted with the connection's name options, depending on the
                    // UseRawNames capability.
                    parameters.Add(new TypedValue(useRawNames ? parameter.GetName() : parameter.QuoteName(nameOptions), (object)null));
                }

                ConnectionSettings5[] sourceColumns = source.GetColumns();
                int[] parameterOrdinals = new int[parameters.GetCount()];
                // Maps each parsed parameter to its position j in ordinals by comparing the
                // parameter name, from its second character on, with "p" plus ordinals[j]. For
                // example, with ordinals {0, 4}, the parameter "@p4" gets position 1. A parameter
                // that matches nothing keeps -1.
                for (int i = 0; i < parameters.GetCount(); i++)
                {
                    string name = parameterNames.GetAt(i);
                    parameterOrdinals[i] = -1;
                    for (int j = 0; j < ordinals.Length; j++)
                    {
                        if (StringUtil.RegionMatches(name, 1, "p" + ordinals[j], 0))
                        {
                            parameterOrdinals[i] = j;
                            break;
                        }
                    }
                }

                // For each target column, this looks up the index of a source column with
                // FindColumnIndex, using the target's GetPassword value. A result of -1 is treated
                // below as a missing source value.
                int[] sourceIndexes = new int[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    sourceIndexes[i] = SchemaUtilities.FindColumnIndex(source.GetColumns(), columns[i].GetPassword(), options.Verbose);
                }

                NamedItem target = new NamedItem(statement, 1);
                bool ownsTransaction = true;
                try
                {
                    try
                    {
                        // One transaction covers every row, so a failure on any row rolls back all
                        // updates made so far and rethrows.
                        SchemaUtilities.BeginTransaction(Connection, true, options.Enabled, LogWriter);
                        // Indexes are disabled once before the loop and restored after it, just
                        // before the commit.
                        Connection.DisableIndexesBeforeWrite(table, options);
                        while (source.Read())
                        {
                            EvdeFenStatement command = null;
                            ResultSet updated = null;
                            try
                            {
                                try
                                {
                                    SqlBuilder trace = null;
                                    for (int i = 0; i < parameterOrdinals.Length; i++)
                                    {
                                        TypedValue parameter = parameters.GetAt(i);
                                        // Follows the chain from parameter to ordinals position,
                                        // then to target column index, then to source column
                                        // index. Continuing the example, "@p4" at position 1 reads
                                        // ordinals[1] = 4 and then sourceIndexes[4].
                                        int sourceIndex = sourceIndexes[ordinals[parameterOrdinals[i]]];
                                        object cellValue = null;
                                        ConnectionSettings5 sourceColumn = null;
                                        // When the source has no matching column, the parameter is
                                        // bound to null and traced with an "<UNKNOWN>" type.
                                        if (sourceIndex != -1)
                                        {
                                            sourceColumn = sourceColumns[sourceIndex];
                                            cellValue = source.GetValue(sourceIndex);
                                        }
                                        parameter.SetValue(cellValue);
                                        parameter.SetSize(columns[ordinals[parameterOrdinals[i]]].GetPort());

                                        // The trace text is built only when a log writer exists.
                                        // It is a comma-separated list with one bracketed entry
                                        // per parameter.
                                        if (LogWriter != null)
                                        {
                                            if (trace == null)
                                            {
                                                trace = new SqlBuilder();
                                            }
                                            else
                                            {
                                                trace.Append(", ");
                                            }

                                            if (sourceColumn == null)
                                            {
                                                trace.Append(ResourceMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[]
                                                {
                                                    parameter.GetText(),
                                                    "<UNKNOWN>",
                                                    "<NULL>"
                                                }));
                                            }
                                            else
                                            {
                                                trace.Append(ResourceMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[]
                                                {
                                                    sourceColumn.GetPassword(),
                                                    sourceColumn.GetPort(),
                                                    cellValue == null ? "<NULL>" : cellValue
                                                }));
                                            }
                                        }
                                    }

                                    if (LogWriter != null)
                                    {
                                        LogWriter.Log(DataAccessBase.TraceLevel, LogEntry.SqlTranscriptLog.WithPrefix(Connection.GetLogSource()), ResourceMessages.Format("Prepared Parameters: {0}.", new object[] { trace.ToString() }), new object[0]);
                                    }

                                    // A fresh command and result are created for each row. Both
                                    // are closed in the finally below, even when the execution
                                    // throws.
                                    command = Connection.CreateTableHandle(target);
                                    updated = Connection.CreateTable(command, parameters, 0);
                                    // Adds each execution's GetRowCount, so the final Count is the
                                    // total over all rows.
                                    result.Count += updated.GetRowCount();
                                }
                                catch (Exception ex)
                                {
                                    if (LogWriter != null)
                                    {
                                        LogWriter.Log(2, LogEntry.SqlTranscriptLog.WithPrefix(Connection.GetLogSource()), "Updating duplicate row is failed. Error:{0}", new object[] { StringUtil.GetErrorMessage(ex) });
                                    }
                                    throw;
                                }
                            }
                            finally
                            {
                                if (updated != null)
                                {
                                    updated.Close();
                                }
                                if (command != null)
                                {
                                    command.Close();
                                }
                            }
                        }
                        Connection.RestoreIndexesAfterWrite(table, options);
                        SchemaUtilities.CommitTransaction(Connection, true, options.Enabled, LogWriter);
                    }
                    catch (Exception ex)
                    {
                        SchemaUtilities.RollbackTransaction(Connection, true, options.Enabled, LogWriter, ex);
                        throw;
                    }
                }
                finally
                {
                    SchemaUtilities.DoNothing(Connection, ownsTransaction);
                }

                if (LogWriter != null)
                {
                    // This is logged at level 5 only after the commit has succeeded; a failure
                    // leaves the method through the rethrow instead.
                    LogWriter.Log(5, LogEntry.SqlTranscriptLog.WithPrefix(Connection.GetLogSource()), "Updating duplicate row is successful. Effected Row: {0}", new object[] { result.Count });
                }
            }
            return result;
        }

        /// <summary>
        /// Execute does not call this; its statement text comes from BuildKeyFilter.
        /// </summary>
        protected internal override string BuildCommandText(QualifiedName table, ConnectionSettings5[] columns, int[] ordinals, QueryOptions options)
        {
            return null;
        }

        protected internal string BuildKeyFilter(QualifiedName table, ConnectionSettings5[] columns, int[] ordinals)
        {
            UpdateStatement2 update = new UpdateStatement2((SqlDialect)null);
            ItemList2<SqlNode> assignments = new ItemList2<SqlNode>();
            Predicate condition = null;
            for (int i = 0; i < ordinals.Length; i++)
            {
                if (ordinals[i] == -1)
                {
                    continue;
                }

                ConnectionSettings5 column = columns[ordinals[i]];
                if (column.AllowBatch())
                {
                    ComparePredicate match = new ComparePredicate(new ColumnExpression(column.GetPassword()), ComparisonKind.Equal, new ValueExpression("@p" + ordinals[i]));
                    if (condition == null)
                    {
                        condition = match;
                    }
                    else
                    {
                        condition = new BinaryPredicate(condition, CompareOperator.And, match);
                    }
                }
                else
                {
                    SqlNode assignment = new ColumnExpression(column.GetPassword(), new ValueExpression("@p" + ordinals[i]));
                    assignments.Add(assignment);
                }
            }

            update.SetColumns(assignments);
            update.SetTable(table);
            update.SetWhere(condition);
            // The text is rendered by a standalone IdentifierFormatter rather than through the
            // connection, and Execute then parses it again.
            IdentifierFormatter formatter = IdentifierFormatter.Create();
            formatter.Format(update);
            return formatter.GetText();
        }
    }
}
