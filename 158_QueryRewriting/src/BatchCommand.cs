/*
 * Forwards batch work to a bulk writer found on the connection's data source chain, and falls back
 * to a no-op, zero, null or empty result when there is none. Each distinct query text is prepared
 * once through QueryHelper before the writer takes it. At log verbosity 2 and up, each added
 * operation is recorded with its writer index and target table, so that after ExecuteBatch a
 * summary per operation type and table can be logged. The records are dropped after every
 * execution. batchNumber starts at 1, rises after each ExecuteBatch whether it succeeds or fails,
 * and is passed to the preparation step.
 */
namespace QueryRewriting {
/*
 * When DisableAutoCommitInBatch is set to true and AutoCommit is on, AutoCommit is
 * turned off while the batch executes: the batch is committed when it succeeds and
 * rolled back when it fails. AutoCommit is turned back on afterwards.
 */

using System;

internal class BatchCommand : BulkWriter
{

	private DataConnection connection;

	/// <summary>
	/// First BulkWriter in the connection's source chain, or null; every forwarding method checks
	/// it before use.
	/// </summary>
	private BulkWriter writer;

	/// <summary>
	/// Used as a set of query texts already prepared, with "true" as a dummy value; only ClearBatch
	/// empties it, so a text is prepared once across several executions.
	/// </summary>
	private LookupTable<string, string> preparedQueries;

	private bool disableAutoCommit;

	private CommandContext logger;

	private int logLevel;

	internal int batchNumber = 1;

	/// <summary>
	/// Recorded operations grouped by operation type; each entry pairs the writer's index of the
	/// operation with its target table.
	/// </summary>
	private LookupTable<OperationType, ValueList<OperationKey>> operations = new LookupTable<OperationType, ValueList<OperationKey>>();

	internal BatchCommand(DataConnection connection)
	{
		this.connection = connection;
		this.preparedQueries = new LookupTable<string, string>();
		try
		{
			this.writer = BatchCommand.FindBulkWriter(connection);
		}
		catch (System.Exception)
		{
			throw;
		}
		// The DisableAutoCommitInBatch setting is read with the connection flag as its default,
		// and the flag itself is read with true as its default.
		this.disableAutoCommit = this.connection.GetBoolSetting("DisableAutoCommitInBatch", this.connection.GetBoolProperty(ConnectionFlag.DisableAutoCommitInBatch, true));
		this.logLevel = this.connection.GetLogVerbosity();
		this.logger = this.connection.GetLogger();
		if (this.logger != null && this.logLevel >= 2)
		{
			this.operations = new LookupTable<OperationType, ValueList<OperationKey>>();
		}
	}

	private void TrackOperation(QueryDefinition query)
	{
		// Called right after the writer has taken the operation, so count minus one is its index.
		// For example, the third addition gives count 3 and index 2, which GetRowCount and
		// GetBatchError later look up.
		int num = this.writer.GetOperationCount() - 1;
		OperationType type = query.GetOperationType();
		// Operations without a parsed statement get a null table and are reported under UNKNOWN
		// TABLE.
		MappingSpec table = (query.GetStatement() == null ? null : query.GetStatement().GetIdentifier());
		if (!this.operations.ContainsKey(type))
		{
			this.operations.Put(type, new ValueList<OperationKey>());
		}
		this.operations.Get(type).Add(new OperationKey(num, table));
	}

	public void AddBatch(ISqlContext command, QueryDefinition query)
	{
		if (this.writer != null)
		{
			// Preparation runs before the writer sees the query, and only for a text not seen
			// before.
			this.PrepareQuery(query);
			if (this.logger != null && this.logLevel >= 4)
			{
				TextBuilder builder = new TextBuilder();
				builder.Append("Executing general addbatch operation.");
				builder.Append(" Query:");
				string str = (query.GetStatement() == null ? query.GetText() : query.GetStatement().ToString());
				builder.Append(str);
				builder.Append(".");
				this.connection.GetLogger().Log(4, LogCategory.SqlBulk, builder.ToString(), new object[0]);
			}
			this.writer.AddBatch(command, query);
			if (this.logger != null && this.logLevel >= 2)
			{
				// Tracking must follow writer.AddBatch, because the index comes from the writer's
				// count after the addition.
				this.TrackOperation(query);
			}
		}
	}

	public void AddBatchWithParams(ISqlContext command, QueryDefinition query, CommandParameters parameters)
	{
		if (this.writer != null)
		{
			this.PrepareQuery(query);
			if (this.logger != null && this.logLevel >= 4)
			{
				TextBuilder builder = new TextBuilder();
				builder.Append("Executing general addbatch operation.");
				builder.Append(" Query:");
				string str = (query.GetStatement() == null ? query.GetText() : query.GetStatement().ToString());
				builder.Append(str);
				builder.Append(".");
				this.connection.GetLogger().Log(4, LogCategory.SqlBulk, builder.ToString(), new object[0]);
			}
			this.writer.AddBatchWithParams(command, query, parameters);
			if (this.logger != null)
			{
				if (this.logLevel >= 4)
				{
					TextBuilder builder1 = new TextBuilder();
					builder1.Append("Inserted data. Parameters:");
					// A null value prints [null], and stream values and the explicit-null marker
					// print as placeholders rather than their content.
					for (int i = 0; i < parameters.GetCount(); i++)
					{
						if (i != 0)
						{
							builder1.Append(",");
						}
						DbParameter2 parameter = parameters.GetItem(i);
						object obj = parameter.GetValue();
						if (obj == null)
						{
							builder1.Append("[null]");
						}
						else if (object.ReferenceEquals(obj, EmptyMarker.ExplicitNull))
						{
							builder1.Append("EXPLICIT_NULL");
						}
						else if (obj is StreamWrapper)
						{
							builder1.Append("[stream]");
						}
						else
						{
							builder1.Append(parameter.GetValueString());
						}
					}
					builder1.Append(".");
					this.connection.GetLogger().Log(4, LogCategory.SqlBulk, builder1.ToString(), new object[0]);
				}
				if (this.logLevel >= 2)
				{
					this.TrackOperation(query);
				}
			}
		}
	}

	public void ClearBatch()
	{
		// Dropping the prepared texts makes the next addition of the same query prepare it again.
		this.preparedQueries.Clear();
		if (this.writer != null)
		{
			this.writer.ClearBatch();
		}
		if (this.operations != null)
		{
			this.operations.Clear();
		}
	}

	public int[] ExecuteBatch()
	{
		// True only when this call switched auto-commit off, and it decides commit, rollback and
		// restore. If switching fails, the error is logged and the batch runs under the current
		// mode.
		bool flag = false;
		try
		{
			if (this.disableAutoCommit && this.IsAutoCommit())
			{
				flag = this.ApplyAutoCommit(false);
			}
		}
		catch (System.Exception exception1)
		{
			System.Exception exception = exception1;
			this.connection.WriteLog(2, LogCategory.SqlBulk, exception.Message, new object[0]);
		}
		int[] numArray;
		try
		{
			int[] numArray1 = new int[0];
			if (this.writer != null)
			{
				numArray1 = this.writer.ExecuteBatch();
				// Commit follows a successful writer run. With no writer, an empty array is
				// returned and nothing is committed.
				if (flag)
				{
					this.connection.Commit();
				}
			}
			if (this.logger != null && this.logLevel >= 2)
			{
				this.LogBatchSummary();
			}
			numArray = numArray1;
		}
		catch (System.Exception exception3)
		{
			System.Exception exception2 = exception3;
			// A failing rollback is logged at level 1 and swallowed, so the batch's own error is
			// the one wrapped and thrown.
			try
			{
				if (flag)
				{
					this.connection.Rollback();
				}
			}
			catch (System.Exception exception4)
			{
				if (this.logger != null)
				{
					this.logger.Log(1, LogCategory.SqlBulk, exception4.Message, new object[0]);
				}
			}
			throw ExceptionFactory.Wrap(exception2, ErrorCode.GeneralError);
		}
		finally
		{
			// Runs on success and failure alike: the recorded operations are dropped, the batch
			// number advances, and auto-commit is turned back on if this call turned it off.
			if (this.operations != null)
			{
				this.operations.Clear();
			}
			this.batchNumber++;
			if (flag)
			{
				this.ApplyAutoCommit(true);
			}
		}
		return numArray;
	}

	private void LogBatchSummary()
	{
		// For each operation type, entries are grouped by qualified table name, and the counted
		// flags give each table one line. Example: INSERT on A, B, A yields one line for A with 2
		// operations and both row counts summed, then one for B. Each failed operation also logs
		// its own error at level 1.
		IStreamSource keys = StringUtil.GetKeyIterator<OperationType, ValueList<OperationKey>>(this.operations);
		while (keys.MoveNext())
		{
			OperationType type = (OperationType)keys.GetCurrent();
			ValueList<OperationKey> list = this.operations.Get(type);
			bool[] counted = new bool[list.GetCount()];
			string typeName = type.ToString();
			for (int h = 0; h < list.GetCount(); h++)
			{
				if (!counted[h])
				{
					int operationCount = 0;
					int affectedRows = 0;
					int failures = 0;
					OperationKey first = list.GetItem(h);
					string text = (first.TableName == null ? "UNKNOWN TABLE" : first.TableName.GetQualifiedName());
					for (int l = h; l < list.GetCount(); l++)
					{
						if (!counted[l])
						{
							OperationKey key = list.GetItem(l);
							string tableName = (key.TableName == null ? "UNKNOWN TABLE" : key.TableName.GetQualifiedName());
							if (tableName.Equals(text))
							{
								counted[l] = true;
								operationCount++;
								affectedRows = affectedRows + this.GetRowCount(key.OperationIndex);
								if (this.GetBatchError(key.OperationIndex) != null)
								{
									this.connection.GetLogger().Log(1, LogCategory.SqlBulk, "Executing batch failed. Error: " + StringUtil.GetMessage(this.GetBatchError(key.OperationIndex)), new object[0]);
									failures++;
								}
							}
						}
					}
					string message = StringFormatter.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { typeName, text, operationCount, affectedRows, failures });
					this.connection.WriteLog(2, LogCategory.SqlBulk, message, new object[0]);
				}
			}
		}
	}

	public int GetRowCount(int index)
	{
		int num;
		if (this.writer != null)
		{
			num = this.writer.GetRowCount(index);
		}
		else
		{
			num = 0;
		}
		int num1 = num;
		return num1;
	}

	public Exception GetBatchError(int index)
	{
		Exception error;
		if (this.writer != null)
		{
			error = this.writer.GetBatchError(index);
		}
		else
		{
			error = null;
		}
		Exception exception = error;
		return exception;
	}

	public int GetOperationCount()
	{
		int num;
		if (this.writer != null)
		{
			num = this.writer.GetOperationCount();
		}
		else
		{
			num = 0;
		}
		int num1 = num;
		return num1;
	}

	public void SetOption(string name, string value)
	{
		if (this.writer != null)
		{
			this.writer.SetOption(name, value);
		}
	}

	private static BulkWriter FindBulkWriter(DataConnection connection)
	{
		// Starts at the connection's metadata store and follows GetInner until a source that is
		// itself a BulkWriter appears; returns null when the chain ends without one.
		IDataSource source = connection.GetMetadataStoreLazy();
		while (source != null)
		{
			if (source is BulkWriter)
			{
				BulkWriter found = (BulkWriter)source;
				return found;
			}
			source = source.GetInner();
		}
		BulkWriter none = null;
		return none;
	}

	private bool IsAutoCommit()
	{
		bool autoCommit = this.connection.GetAutoCommit();
		return autoCommit;
	}

	private bool ApplyAutoCommit(bool autoCommit)
	{
		// Returns true once the mode is set, so the caller's flag stays false only when
		// SetAutoCommit throws.
		this.connection.SetAutoCommit(autoCommit);
		bool flag = true;
		return flag;
	}

	private void PrepareQuery(QueryDefinition query)
	{
		// A null query or one without text is skipped; the raw text is the key for the once-only
		// check.
		if (query != null && query.GetText() != null && !this.preparedQueries.ContainsKey(query.GetText()))
		{
			QueryHelper.TryExecuteBatch(query, this.connection, this.batchNumber);
			this.preparedQueries.Put(query.GetText(), "true");
		}
	}
}
}
