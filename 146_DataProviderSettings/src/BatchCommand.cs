using System;
using DataProviderSettings;
namespace DataProviderSettings
{
	/// <summary>
	/// Collects statements into a batch and passes them to the batch command found in the connection chain.
	/// </summary>
	internal class BatchCommand : IBatchCommand
	{
		/// <summary>
		/// The parameters used when a statement is added without any.
		/// </summary>
		private static ColumnBinder DefaultParameters = new ColumnBinder();

		/// <summary>
		/// The data session.
		/// </summary>
		private SageConnection connection;
		/// <summary>
		/// The delegate batch command instance.
		/// </summary>
		private IBatchCommand batchDelegate;
		/// <summary>
		/// The set of sql statements already seen.
		/// </summary>
		private ColumnMap<string, string> preparedStatements;
		/// <summary>
		/// Whether auto commit is turned off while the batch is executed.
		/// </summary>
		private bool disableAutoCommit;
		/// <summary>
		/// The logging instance to use.
		/// </summary>
		private ITraceSink traceSink;
		/// <summary>
		/// The current log level.
		/// </summary>
		private int logLevel;
		/// <summary>
		/// Counts the batch executions, starting at 1.
		/// </summary>
		internal int BatchCount = 1;
			
		/// <summary>
		/// Creates a new BatchCommand for the given session.
		/// </summary>
		/// <param name="session"> The session instance needed to insert records </param>
		public BatchCommand(SageConnection session)
		{
			this.connection = session;
			preparedStatements = new ColumnMap<string, string>();
			try
			{
				// A failure while searching the chain is swallowed, so the command is still built;
				// with no delegate, additions are dropped, Commit returns an empty array and the
				// row queries return 0 or null.
				batchDelegate = FindBatchDelegate(session);
			}
			catch (Exception)
			{
			}
			// The session setting wins; the cached option is only the fallback, and auto-commit is
			// held back by default when neither is set.
			disableAutoCommit = this.connection.GetBoolSetting("DisableAutoCommitInBatch", this.connection.GetBoolOption(CacheFeature.DisableAutoCommitInBatch, true));
			// Verbosity and logger are read once here, so later changes on the session do not
			// affect this command's logging.
			this.logLevel = this.connection.GetDefaultVerbosity();
			traceSink = this.connection.GetLogger();
		}

		/// <summary>	
		/// Stores the provided request into the batch. </summary>
		/// <param name="statement"> The request. </param>
		public void Add(ParsedStatement statement)
		{
			AddWithParameters(statement, DefaultParameters);
		}

		/// <summary>
		/// Stores the specified statement and its parameters into the batch.
		/// </summary>
		/// <param name="statement"> the statement to be added </param>
		/// <param name="parameters"> the parameters of the statement </param>
		public void AddWithParameters(ParsedStatement statement, ColumnBinder parameters)
		{
			// Without a delegate the statement is silently ignored, including its preparation.
			if (batchDelegate != null)
			{
				// Parameters are bound before the delegate sees the statement, and only the first
				// time its text appears in this batch.
				PrepareOnce(statement);
				if (traceSink != null && logLevel >= 4)
				{
					StringBuffer message = new StringBuffer();
					message.PC("Executing general addbatch operation.");
					message.PC(" Query:");
					message.PC(Convert.ToString(statement.GetStatement()));
					message.PC(".");
					this.connection.LogQuery(message.ToString(), 4);
				}
				batchDelegate.AddWithParameters(statement, parameters);
				if (traceSink != null && logLevel >= 4)
				{
					StringBuffer message = new StringBuffer();
					message.PC("Inserted data. Parameters:");
					// Builds a comma separated list such as "Inserted data.
					// Parameters:1,[null],abc." for three parameters.
					for (int index = 0; index < parameters.W(); index++)
					{
						if (index != 0)
						{
							message.PC(",");
						}
						ColumnValue parameter = parameters.u(index);
						object value = parameter.f();
						if (value == null)
						{
							message.PC("[null]");
						}
						else
						{
							// The sentinel is compared by reference so an explicit null logs apart
							// from a missing value.
							if (object.ReferenceEquals(value, SentinelValues.cum))
							{
								message.PC("EXPLICIT_NULL");
							}
							else
							{
								message.PC(value);
							}
						}
					}
					message.PC(".");
					this.connection.LogQuery(message.ToString(), 4);
				}
			}
		}

		/// <summary>
		/// Clears the batch.
		/// </summary>
		public void Reset()
		{
			// Clearing the seen texts means statements added after a reset are bound again.
			preparedStatements.Clear();
			if (batchDelegate != null)
			{
				batchDelegate.Reset();
			}
		}

		/// <summary>
		/// Executes all batched statements at once.
		/// </summary>
		/// <returns> The results reported for each statement in the batch. </returns>
		public int[] Commit()
		{
			// Tracks whether this call changed auto-commit, so only then is it committed
			// explicitly and restored.
			bool autoCommitDisabled = false;
			try
			{
				// A failure to switch auto-commit off is only logged; the batch then runs with
				// auto-commit as it was.
				if (disableAutoCommit && IsConnectionAlive())
				{
					autoCommitDisabled = ApplyAutoCommit(false);
				}
			}
			catch (Exception ex)
			{
				this.connection.LogMessage(ex.Message, 2, "SQL ", "Bulk  ");
			}
			try
			{
				int[] results = new int[0];
				if (batchDelegate != null)
				{
					results = batchDelegate.Commit();
					if (autoCommitDisabled)
					{
						// The explicit commit is needed only because auto-commit was switched off
						// for this batch.
						this.connection.CommitTransaction();
					}
				}
				return results;
			}
			catch (Exception ex)
			{
				// Any failure, including in the explicit commit, rolls back and is rethrown
				// wrapped with the original as inner exception.
				this.connection.RollbackTransaction();
				throw new ProviderException("Batch", ErrorHelper.S(ex), ex);
			}
			finally
			{
				// The counter grows on every attempt, successful or not.
				BatchCount++;
				if (autoCommitDisabled)
				{
					// Restoring in finally keeps the session's auto-commit on even when the batch
					// throws.
					ApplyAutoCommit(true);
				}
			}
		}

		/// <summary>
		/// Returns the result the delegate reports for a statement. </summary>
		/// <param name="index"> Index of a statement </param>
		/// <returns> The delegate's result, or 0 </returns>
		public int GetAffectedRows(int index)
		{
			int rows;
			if (batchDelegate != null)
			{
				rows = batchDelegate.GetAffectedRows(index);
			}
			else
			{
				rows = 0;
			}
			return rows;
		}

		/// <summary>
		/// Attempt to return the exception that caused a Batch error. </summary>
		/// <param name="index"> The statement index </param>
		/// <returns> The exception reported for the statement, or null. </returns>
		public System.Exception GetRowError(int index)
		{
			System.Exception error;
			if (batchDelegate != null)
			{
				error = batchDelegate.GetRowError(index);
			}
			else
			{
				error = null;
			}
			return error;
		}

		/// <summary>
		/// Returns the number of batch updates. May be zero.
		/// </summary>
		/// <returns> the number of batch updates </returns>
		public int GetBatchSize()
		{
			int size;
			if (batchDelegate != null)
			{
				size = batchDelegate.GetBatchSize();
			}
			else
			{
				size = 0;
			}
			return size;
		}

		/// <summary>
		/// Finds the nearest connection in the chain that is a batch command, and returns it.
		/// </summary>
		/// <param name="session"> The session to search from </param>
		/// <returns> The batch command found, or null </returns>
		private static IBatchCommand FindBatchDelegate(SageConnection session)
		{
			// Walks from the active connection through Vx links and stops at the first link that
			// implements the batch interface.
			ProviderContext current = session.GetActiveConnection();
			while (current != null)
			{
				if (current is IBatchCommand)
				{
					IBatchCommand found = (IBatchCommand)current;
					return found;
				}
				current = current.Vx();
			}
			return null;
		}

		/// <summary>
		/// Returns whether the session's connection is alive.
		/// </summary>
		private bool IsConnectionAlive()
		{
			bool alive = this.connection.IsConnectionAlive();
			return alive;
		}

		/// <summary>
		/// Sets the auto commit mode of the session.
		/// </summary>
		/// <param name="autoCommit"> auto commit flag </param>
		/// <returns> true upon success </returns>
		private bool ApplyAutoCommit(bool autoCommit)
		{
			// Always reports success; a failure surfaces as an exception from the session instead.
			this.connection.SetAutoCommit(autoCommit);
			bool applied = true;
			return applied;
		}

		/// <summary>
		/// Binds the parameters of a statement the first time its text is seen.
		/// </summary>
		/// <param name="statement"> The statement </param>
		private void PrepareOnce(ParsedStatement statement)
		{
			// Statements without source text are never bound here and never recorded as seen.
			if (statement != null && statement.GetSourceText() != null)
			{
				if (!preparedStatements.ContainsKey(statement.GetSourceText()))
				{
					ParameterBinder.u(statement, this.connection);
					// Only the key matters; the value is a marker.
					preparedStatements.L(statement.GetSourceText(), "true");
				}
			}
		}
	}

}
