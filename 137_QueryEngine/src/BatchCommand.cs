/*
 * Wraps the first batch-capable executor found on a connection and forwards queued statements to
 * it. When a logger exists at verbosity 2 or more, it also records each queued statement's
 * position and table under its operation type so it can write a per-table summary after the run.
 * The add methods log each distinct statement once, queue it with the executor, then record it.
 * ExecuteBatch may switch autocommit off around the run, then calls BeginTransaction on success or
 * EndTransaction on failure, writes the summary, clears the records and increments BatchNumber. If
 * no executor is found, every batch method does nothing and returns empty defaults.
 */
using System;

namespace QueryEngine
{
	internal class BatchCommand : IBatchExecutor
	{
		private DataConnection connection;

		/// <summary>
		/// Stays null when no source in the chain implements IBatchExecutor or the lookup throws;
		/// every forwarding method checks for that and returns a default.
		/// </summary>
		private IBatchExecutor executor;

		/// <summary>
		/// Set of statement keys already passed to BatchLogger.B; the stored "true" value only
		/// marks presence, and ClearBatch empties it so later batches log again.
		/// </summary>
		private SyncHashtable<string, string> loggedStatements;

		private bool disableAutoCommit;

		/// <summary>
		/// Starts at 1 and is incremented in ExecuteBatch's finally block, so failed runs advance
		/// it too.
		/// </summary>
		internal int BatchNumber = 1;

		/// <summary>
		/// Operation type mapped to the entries queued under it, in queue order; read by
		/// LogBatchSummary and emptied after every ExecuteBatch.
		/// </summary>
		private SyncHashtable<OperationType, ItemList<BatchEntry>> operations = new SyncHashtable<OperationType, ItemList<BatchEntry>>();

		private ILogSink2 logger;

		private int logLevel;

		private static ExecutionContext emptyParameters = new ExecutionContext();

		public BatchCommand(DataConnection owner)
		{
			connection = owner;
			loggedStatements = new SyncHashtable<string, string>();
			try
			{
				// An exception during the lookup is swallowed, leaving executor null so the
				// command degrades to no-ops instead of failing construction.
				executor = FindBatchExecutor(owner);
			}
			catch (Exception)
			{
			}
			// The named option wins; when it is absent, the fallback is another connection option
			// that itself defaults to true.
			disableAutoCommit = connection.GetBoolOption("DisableAutoCommitInBatch", connection.GetOptionBool((ConnectionOption)46, true));
			logLevel = connection.GetLogVerbosity();
			logger = connection.GetLogger();
			if (logger != null && logLevel >= 2)
			{
				operations = new SyncHashtable<OperationType, ItemList<BatchEntry>>();
			}
		}

		private void TrackOperation(CommandParameter statement)
		{
			// Runs right after executor.AddBatch, so count minus one is the index of the statement
			// just queued; the third statement gives count 3 and position 2, the index later
			// passed to GetAffectedRows and GetBatchError.
			int position = executor.GetOperationCount() - 1;
			OperationType key = statement.p();
			TableInfo table = (statement.U() != null) ? statement.U().fu() : null;
			// Each operation type gets its list on first use.
			if (!operations.ContainsKey(key))
			{
				operations.Put(key, new ItemList<BatchEntry>());
			}
			operations.Get(key).Add(new BatchEntry(position, table));
		}

		public void AddBatch(IResultCursor cursor, CommandParameter statement)
		{
			if (executor == null)
			{
				return;
			}
			checked
			{
				// Runs before any verbosity check, so the once-per-statement logging happens at
				// every log level.
				LogStatementOnce(statement);
				if (logger != null && logLevel >= 4)
				{
					SqlBuilder builder = new SqlBuilder();
					builder.Py("Executing general addbatch operation.");
					builder.Py(" Query:");
					builder.Py(Convert.ToString(statement.U()));
					builder.Py(".");
					connection.WriteInfoLog(builder.ToString(), 4);
				}
				// Must be queued before TrackOperation, which derives the position from the
				// executor's new operation count.
				executor.AddBatch(cursor, statement);
				if (logger != null && logLevel >= 2)
				{
					TrackOperation(statement);
				}
			}
		}

		public void AddBatchWithParameters(IResultCursor cursor, CommandParameter statement, ExecutionContext parameters)
		{
			if (executor == null)
			{
				return;
			}
			checked
			{
				LogStatementOnce(statement);
				if (logger != null && logLevel >= 4)
				{
					SqlBuilder builder = new SqlBuilder();
					builder.Py("Executing general addbatch operation.");
					builder.Py(" Query:");
					builder.Py(Convert.ToString(statement.U()));
					builder.Py(".");
					connection.WriteInfoLog(builder.ToString(), 4);
				}
				executor.AddBatchWithParameters(cursor, statement, parameters);
				if (logger != null)
				{
					if (logLevel >= 4)
					{
						SqlBuilder builder = new SqlBuilder();
						builder.Py("Inserted data. Parameters:");
						int index = 0;
						// Builds a comma-separated parameter dump: values 5, null and "a" give
						// "Inserted data. Parameters:5,[null],a.", and the NullMarkers.fvd
						// sentinel, matched by reference, prints as EXPLICIT_NULL.
						while (true)
						{
							if (index < parameters.fv())
							{
								if (index != 0)
								{
									builder.Py(",");
								}
								IParameterItem parameter = parameters.A(index);
								object value = parameter.j();
								if (value == null)
								{
									builder.Py("[null]");
								}
								else if (object.ReferenceEquals(value, NullMarkers.fvd))
								{
									builder.Py("EXPLICIT_NULL");
								}
								else
								{
									builder.Py(value);
								}
								index++;
								continue;
							}
							break;
						}
						builder.Py(".");
						connection.WriteInfoLog(builder.ToString(), 4);
					}
					if (logLevel >= 2)
					{
						TrackOperation(statement);
					}
				}
			}
		}

		public void ClearBatch()
		{
			// All three stores are reset together so logging, queued work and tracking stay in
			// step for the next batch.
			loggedStatements.Clear();
			if (executor != null)
			{
				executor.ClearBatch();
			}
			if (operations != null)
			{
				operations.Clear();
			}
		}

		/// <summary>
		/// Within each operation type, groups entries by table name with a counted flag per entry,
		/// writing one log line per table. For UPDATE entries on A, B, A at positions 0, 1, 2, it
		/// writes two lines: A with 2 operations whose rows sum positions 0 and 2, and B with 1.
		/// </summary>
		private void LogBatchSummary()
		{
			KeyEnumerator keys = StringUtil.Ic(operations);
			while (keys.NN())
			{
				OperationType type = (OperationType)keys.NP();
				ItemList<BatchEntry> entries = operations.Get(type);
				bool[] counted = new bool[entries.CountItems()];
				string typeName = type.ToString();
				for (int i = 0; i < entries.CountItems(); i++)
				{
					if (counted[i])
					{
						continue;
					}
					BatchEntry entry = entries.GetAt(i);
					// Entries without a table share the "UNKNOWN TABLE" label, so they are
					// summarized as one group.
					string tableName = (entry.Command == null) ? "UNKNOWN TABLE" : entry.Command.g();
					int operationCount = 0;
					int affectedRows = 0;
					int failures = 0;
					// Starts at i so the current entry counts itself; entries already claimed by
					// an earlier group are skipped.
					for (int j = i; j < entries.CountItems(); j++)
					{
						if (counted[j])
						{
							continue;
						}
						BatchEntry other = entries.GetAt(j);
						string otherTable = (other.Command == null) ? "UNKNOWN TABLE" : other.Command.g();
						if (!otherTable.Equals(tableName))
						{
							continue;
						}
						counted[j] = true;
						operationCount++;
						affectedRows += GetAffectedRows(other.Position);
						// A failure is any position for which the executor reports a non-null
						// error.
						if (GetBatchError(other.Position) != null)
						{
							failures++;
						}
					}
					string format = "Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.";
					object[] args = new object[5];
					args[0] = typeName;
					args[1] = tableName;
					args[2] = operationCount;
					args[3] = affectedRows;
					args[4] = failures;
					string message = MessageFormatter.F(format, args);
					connection.WriteLog(message, 2, "SQL ", "Bulk  ");
				}
			}
		}

		public int[] ExecuteBatch()
		{
			checked
			{
				bool autoCommitChanged = false;
				try
				{
					// Autocommit is switched off only when the option asks for it and it is
					// currently on. An exception here is only logged, and autoCommitChanged stays
					// false, so nothing is restored later.
					if (disableAutoCommit && IsAutoCommitEnabled())
					{
						autoCommitChanged = ApplyAutoCommit(false);
					}
				}
				catch (Exception ex)
				{
					connection.WriteLog(ex.Message, 2, "SQL ", "Bulk  ");
				}
				int[] array;
				try
				{
					// With no executor the result is an empty array, and the summary still runs.
					array = new int[0];
					if (executor != null)
					{
						array = executor.ExecuteBatch();
						// After the batch has run, while autocommit is still off,
						// connection.BeginTransaction() calls the source's Close(); on failure the
						// catch below calls EndTransaction (the source's Reset()) instead.
						if (autoCommitChanged)
						{
							connection.BeginTransaction();
						}
					}
					if (logger != null && logLevel >= 2)
					{
						LogBatchSummary();
					}
				}
				catch (Exception ex2)
				{
					// Any failure in running, committing or summarizing is wrapped in a
					// CdcException with category "Batch" after EndTransaction.
					connection.EndTransaction();
					throw new CdcException("Batch", ExceptionFormatter.k(ex2), ex2);
				}
				finally
				{
					// Runs on success and failure alike: tracking is emptied, the batch counter
					// advances and autocommit is restored only if this call turned it off.
					if (operations != null)
					{
						operations.Clear();
					}
					BatchNumber++;
					if (autoCommitChanged)
					{
						ApplyAutoCommit(true);
					}
				}
				return array;
			}
		}

		/// <summary>
		/// Position is the executor's operation index; returns 0 when there is no executor.
		/// </summary>
		public int GetAffectedRows(int position)
		{
			if (executor != null)
			{
				return executor.GetAffectedRows(position);
			}
			return 0;
		}

		/// <summary>
		/// Returns null when there is no executor or the executor reports no error for that
		/// position.
		/// </summary>
		public Exception GetBatchError(int position)
		{
			if (executor != null)
			{
				return executor.GetBatchError(position);
			}
			return null;
		}

		public int GetOperationCount()
		{
			checked
			{
				if (executor != null)
				{
					return executor.GetOperationCount();
				}
				return 0;
			}
		}

		/// <summary>
		/// Starts at owner.GetExecutor() and replaces the source with source.oa() until one
		/// implements IBatchExecutor; returns null if the loop reaches a null source first.
		/// </summary>
		private static IBatchExecutor FindBatchExecutor(DataConnection owner)
		{
			checked
			{
				IExecutionSource source = owner.GetExecutor();
				while (source != null)
				{
					if (source is IBatchExecutor)
					{
						return (IBatchExecutor)source;
					}
					source = source.oa();
				}
				return null;
			}
		}

		private bool IsAutoCommitEnabled()
		{
			bool result = connection.GetAutoCommit();
			return result;
		}

		/// <summary>
		/// Returns true unconditionally after setting the value, which is what marks autocommit as
		/// changed in ExecuteBatch.
		/// </summary>
		private bool ApplyAutoCommit(bool value)
		{
			connection.SetAutoCommit(value);
			bool result = true;
			return result;
		}

		private void LogStatementOnce(CommandParameter statement)
		{
			// A null statement or a null statement.M() is skipped; otherwise BatchLogger.B runs
			// once per distinct key until ClearBatch.
			if (statement != null && statement.M() != null && !loggedStatements.ContainsKey(statement.M()))
			{
				BatchLogger.B(statement, connection);
				loggedStatements.Put(statement.M(), "true");
			}
		}
	}
}
