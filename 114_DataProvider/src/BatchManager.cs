/*
 * Queues insert, update, delete and upsert commands as rows inserted into per-table temporary
 * tables, then commits them as one set-based statement per temp table. EnqueueWithContext
 * classifies the statement, derives the bracketed target and temp names, runs an INSERT into the
 * temp table at once, and registers a ReaderState on both the BatchCommand and the manager-wide
 * list. CommitBatch runs the groups in the order insert, update, upsert, delete, reads each row's
 * outcome back from LastResultInfo, and marks the batch executed. The next enqueue then calls
 * FlushBatch, which drops the temp tables and clears all state.
 */
using System;

namespace DataProvider
{
	internal class BatchManager : IBufferReader
	{
		public BatchManager(MongoConnection connection)
		{
			this.connection = connection;
			this.batchCommands = new TypedHashtable<string, BatchCommand>();
			this.results = new ItemList<ReaderState>();
			this.executed = false;
		}

		public void Enqueue(CommandText command)
		{
			this.EnqueueWithContext(command, null);
		}

		public void EnqueueWithContext(CommandText command, QueryParameters parameters)
		{
			bool flag = !ProviderBootstrap.Settings.IsEnabled(ConfigKey.SupportsBatch);
			if (flag)
			{
				throw new Exception(CacheErrors.Format("Batch operations are not supported.", new object[0]));
			}
			// After a commit, the first new enqueue discards the previous batch so its results do
			// not mix with the new one.
			flag = this.executed;
			if (flag)
			{
				this.FlushBatch();
			}
			// The statement type selects the command type and a name suffix. The suffix gives an
			// insert and an update on the same table separate temp tables, and so separate
			// BatchCommands.
			CacheScope statement = command.GetStatement();
			flag = (statement is ExpressionNode);
			int commandType;
			string suffix;
			if (flag)
			{
				commandType = 1;
				suffix = "@INSERT";
			}
			else
			{
				flag = (statement is QueryNode2);
				if (flag)
				{
					commandType = 2;
					suffix = "@UPDATE";
				}
				else
				{
					flag = (statement is CountQuery);
					if (flag)
					{
						commandType = 3;
						suffix = "@DELETE";
					}
					else
					{
						flag = (statement is UpsertStatement);
						if (!flag)
						{
							throw new Exception(CacheErrors.Format("The query cannot be executed: {0} is not supported.", new object[]
							{
								command.GetText()
							}));
						}
						commandType = 4;
						suffix = "@UPSERT";
					}
				}
			}
			// Catalog, schema and name are each bracketed when present. For example, catalog c,
			// schema s, table t and an insert give "[c].[s].[t]" and "[c].[s].[t@INSERT#Temp]".
			// With no table, both names stay empty.
			string tableName = "";
			string tempTableName = "";
			TableRef table = command.GetStatement().GetTable();
			flag = (table != null && !NameUtil.IsNullOrEmpty(table.GetCatalog()));
			if (flag)
			{
				tableName = tableName + "[" + table.GetCatalog() + "].";
				tempTableName = tempTableName + "[" + table.GetCatalog() + "].";
			}
			flag = (table != null && !NameUtil.IsNullOrEmpty(table.GetSchema()));
			if (flag)
			{
				tableName = tableName + "[" + table.GetSchema() + "].";
				tempTableName = tempTableName + "[" + table.GetSchema() + "].";
			}
			flag = (table != null && !NameUtil.IsNullOrEmpty(table.GetName()));
			if (flag)
			{
				tableName = tableName + "[" + table.GetName() + "]";
				tempTableName = string.Concat(new string[]
				{
					tempTableName,
					"[",
					table.GetName(),
					suffix,
					"#Temp]"
				});
			}
			CommandText insertCommand;
			try
			{
				// Columns and values come from the statement's assigned columns plus its equality
				// criteria. The SQL is parsed so its column list can be read after execution.
				TextBuilder columns = new TextBuilder();
				TextBuilder values = new TextBuilder();
				BatchManager.AppendStatement(command, columns, values);
				TextBuilder sql = new TextBuilder();
				sql.Append("INSERT INTO ").Append(tempTableName).Append(" (").Append(columns.ToString()).Append(") VALUES (").Append(values.ToString()).Append(")");
				insertCommand = CommandText.Parse(sql.ToString());
			}
			catch (Exception ex)
			{
				throw new Exception(ErrorMessages2.GetMessage(ex));
			}
			BatchCommand batchCommand = new BatchCommand(tableName, tempTableName, commandType);
			string key = batchCommand.GetNormalizedKey();
			// An existing command for the same temp table is reused and the new one is dropped, so
			// the target name from the first registration is the one kept.
			flag = this.batchCommands.ContainsKey(key);
			if (flag)
			{
				batchCommand = this.batchCommands.Lookup(key);
			}
			else
			{
				this.batchCommands.Replace(key, batchCommand);
			}
			// The state is stored twice: per command for mapping outcomes, and manager-wide for
			// index-based lookups and the order of CommitBatch's array. This happens before
			// execution, so a failing temp insert still leaves its state queued.
			ReaderState state = new ReaderState(insertCommand, parameters);
			batchCommand.AddResult(state);
			this.results.Add(state);
			// The temp-table insert runs right away, and the statement is released in the finally
			// block even when execution throws.
			StatementBase statementBase = new BatchStatement();
			statementBase.Session = this.connection;
			statementBase.Offset = 0;
			statementBase.ExecutionMode = 1;
			statementBase.Request = insertCommand;
			try
			{
				try
				{
					statementBase.Execute(parameters);
				}
				catch (Exception ex)
				{
					throw new Exception(ErrorMessages2.GetMessage(ex));
				}
			}
			finally
			{
				statementBase.Release();
			}
			batchCommand.MarkCommitted();
			// Columns are registered only after the temp insert succeeds. They are taken from the
			// parsed insert, so BuildSql later selects exactly the columns written to the temp
			// table.
			Enumerator2<ColumnDefinition> enumerator = insertCommand.GetQuery().GetColumns().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition column = enumerator.Current;
					batchCommand.AddColumn(column.GetName());
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Drops each queued temp table. Any error is swallowed and ends the loop early, skipping
		/// the remaining drops. The finally block still clears the commands, the results and the
		/// executed flag; batchId is not reset.
		/// </summary>
		public void FlushBatch()
		{
			bool flag = !ProviderBootstrap.Settings.IsEnabled(ConfigKey.SupportsBatch);
			if (flag)
			{
				throw new Exception(CacheErrors.Format("Batch operations are not supported.", new object[0]));
			}
			try
			{
				flag = (this.batchCommands != null);
				if (flag)
				{
					ItemEnumerator enumerator = this.batchCommands.KeyList();
					BulkRowsTable bulkTable = this.connection.GetBulkTable();
					while (enumerator.MoveNext())
					{
						string key = (string)enumerator.GetCurrent();
						BatchCommand batchCommand = this.batchCommands.Lookup(key);
						flag = (batchCommand != null);
						if (flag)
						{
							bulkTable.DropTable(batchCommand.GetTempTableName());
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				this.batchCommands.Clear();
				this.results.Clear();
				this.executed = false;
			}
		}

		public int[] CommitBatch()
		{
			bool flag = !ProviderBootstrap.Settings.IsEnabled(ConfigKey.SupportsBatch);
			if (flag)
			{
				throw new Exception(CacheErrors.Format("Batch operations are not supported.", new object[0]));
			}
			// A batch that has already been committed returns an empty array instead of running
			// again.
			flag = this.executed;
			int[] result;
			if (flag)
			{
				result = new int[0];
			}
			else
			{
				bool autoCommitChanged = false;
				try
				{
					// Autocommit is turned off only when DisableAutoCommitInBatch (default true)
					// is set and the driver reports autocommit on. autoCommitChanged records
					// whether it must be restored. Errors here are logged at level 2 and the
					// commit goes on.
					flag = (this.connection.GetBoolSetting("DisableAutoCommitInBatch", true) && this.IsAutoCommit());
					if (flag)
					{
						autoCommitChanged = this.SetAutoCommit(false);
					}
				}
				catch (Exception ex)
				{
					this.connection.Log(ex.Message, 2);
				}
				try
				{
					this.ExecuteCommands(1);
					this.ExecuteCommands(2);
					this.ExecuteCommands(4);
					this.ExecuteCommands(3);
					this.connection.Rollback();
					int count = 0;
					flag = (this.results != null);
					if (flag)
					{
						count = this.results.GetCount();
					}
					// One entry per queued state in enqueue order, each holding the 1 or 0 that
					// ExecuteCommands set. For example, three enqueues with the second failing
					// give [1, 0, 1].
					int[] array = new int[count];
					for (int i = 0; i < count; i++)
					{
						array[i] = this.results.GetAt(i).GetRowIndex();
					}
					this.executed = true;
					result = array;
				}
				catch (Exception ex)
				{
					this.connection.Commit();
					throw new DataAccessException("Batch", ErrorMessages2.GetMessage(ex));
				}
				finally
				{
					// batchId advances whether or not the commit succeeded, and autocommit is
					// restored only if this call changed it.
					this.batchId++;
					flag = autoCommitChanged;
					if (flag)
					{
						this.SetAutoCommit(true);
					}
				}
			}
			return result;
		}

		public int GetAffectedRows(int index)
		{
			// An out-of-range index yields 0 here, and null from GetRowError.
			bool flag = index > -1 && index < this.results.GetCount();
			int result;
			if (flag)
			{
				result = this.results.GetAt(index).GetRowIndex();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public Exception GetRowError(int index)
		{
			bool flag = index > -1 && index < this.results.GetCount();
			Exception result;
			if (flag)
			{
				result = this.results.GetAt(index).GetError();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public int CountResults()
		{
			int count = this.results.GetCount();
			return count;
		}

		/// <summary>
		/// Each command of the given type is built, bound to the current batchid and executed. An
		/// execution error is captured rather than thrown, so the remaining commands still run.
		/// LastResultInfo rows are then paired with the command's states by position.
		/// </summary>
		private void ExecuteCommands(int commandType)
		{
			int verbosity = this.connection.GetVerbosity();
			BatchCommand[] array = this.GetCommands(commandType);
			for (int i = 0; i < array.Length; i++)
			{
				BatchCommand batchCommand = array[i];
				string sql = null;
				StatementBase statement = null;
				Exception error = null;
				bool flag;
				try
				{
					try
					{
						sql = batchCommand.BuildSql();
						statement = new CommandFactory().Create(this.connection, 1, sql);
						statement.SetParameter("batchid", this.batchId);
						statement.Execute(null);
					}
					catch (Exception ex)
					{
						error = ex;
						flag = verbosity > 0;
						if (flag)
						{
							this.connection.Log(ErrorMessages2.GetMessage(ex), 0);
						}
					}
				}
				finally
				{
					flag = statement != null;
					if (flag)
					{
						statement.Release();
					}
				}
				BulkRowsTable bulkTable = this.connection.GetBulkTable();
				flag = bulkTable.TableExists("LastResultInfo");
				IPropertyBag[] rows;
				if (flag)
				{
					rows = bulkTable.SelectRows("LastResultInfo");
				}
				else
				{
					rows = new IPropertyBag[0];
				}
				ReaderState[] states = batchCommand.GetResults();
				for (int j = 0; j < states.Length; j++)
				{
					Exception rowError = null;
					ReaderState state = states[j];
					int success = 0;
					// States beyond the rows returned keep success 0 and no row error.
					flag = j < rows.Length;
					if (flag)
					{
						IPropertyBag row = rows[j];
						flag = (row != null);
						if (flag)
						{
							flag = NameUtil.ToBool(row.GetString("Success"), false);
							if (flag)
							{
								success = 1;
							}
							string message = row.GetString("ErrorMessage");
							string statusCode = row.GetString("ErrorStatusCode");
							// A row without a status code falls back to "BatchException". An error
							// object is created only when ErrorMessage is non-empty.
							statusCode = (NameUtil.IsNullOrEmpty(statusCode) ? "BatchException" : statusCode);
							flag = !NameUtil.IsNullOrEmpty(message);
							if (flag)
							{
								rowError = CacheErrors.Create(statusCode, message, new object[0]);
							}
						}
					}
					// A statement-level error overrides every row error of that command, so all
					// its states report the same exception.
					Exception stateError = (error != null) ? error : rowError;
					state.SetRowIndex(success);
					state.SetError(stateError);
					flag = (verbosity > 0 && stateError != null);
					if (flag)
					{
						this.connection.Log(ErrorMessages2.GetMessage(stateError), 0);
					}
				}
			}
		}

		/// <summary>
		/// Filters the queued commands by type, in the order the hashtable's key list yields them.
		/// </summary>
		private BatchCommand[] GetCommands(int commandType)
		{
			ItemList<BatchCommand> list = new ItemList<BatchCommand>();
			bool flag = this.batchCommands != null;
			if (flag)
			{
				ItemEnumerator enumerator = this.batchCommands.KeyList();
				while (enumerator.MoveNext())
				{
					string key = (string)enumerator.GetCurrent();
					BatchCommand batchCommand = this.batchCommands.Lookup(key);
					flag = batchCommand.GetCommandType() == commandType;
					if (flag)
					{
						list.Add(batchCommand);
					}
				}
			}
			BatchCommand[] result = list.ToArray(typeof(BatchCommand));
			return result;
		}

		private static void AppendStatement(CommandText command, TextBuilder columns, TextBuilder values)
		{
			CacheScope statement = command.GetStatement();
			// Columns are appended before criteria into the same pair of builders, which keeps
			// each column aligned with its value.
			BatchManager.AppendColumns(statement.GetColumns(), columns, values);
			BatchManager.AppendCriteria(statement.GetCriteria(), columns, values);
		}

		/// <summary>
		/// Expression columns contribute their value text unquoted, null values become NULL, and
		/// other values are quoted with embedded quotes doubled. For example, O'Brien becomes
		/// 'O''Brien'.
		/// </summary>
		private static void AppendColumns(Collection<ColumnDefinition> source, TextBuilder columns, TextBuilder values)
		{
			Enumerator2<ColumnDefinition> enumerator = source.GetEnumerator();
			bool flag;
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDefinition column = enumerator.Current;
					flag = columns.GetLength() > 0;
					if (flag)
					{
						columns.Append(", ");
						values.Append(", ");
					}
					columns.Append("[").Append(column.GetName()).Append("]");
					flag = column.HasExpression();
					if (flag)
					{
						values.Append(((SourceMapping)column).GetValueText());
					}
					else
					{
						SqlValue value = column.GetValue();
						flag = (value.GetValueKind() == ValueKind.Null);
						if (flag)
						{
							values.Append("NULL");
						}
						else
						{
							values.Append("'").Append(BatchManager.EscapeLiteral(value.GetText(""))).Append("'");
						}
					}
				}
			}
			finally
			{
				flag = (enumerator != null);
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		private static void AppendCriteria(JoinBase criteria, TextBuilder columns, TextBuilder values)
		{
			bool flag = criteria is BinaryExpression;
			if (flag)
			{
				BinaryExpression expression = (BinaryExpression)criteria;
				string columnName = null;
				string parameterName = null;
				SqlValue value = null;
				flag = expression.IsLeftParameter();
				if (flag)
				{
					parameterName = ((BindingExpression)expression.GetLeft()).GetParameterName();
				}
				else
				{
					flag = (expression.GetLeft() is SourceMapping);
					if (flag)
					{
						columnName = ((SourceMapping)expression.GetLeft()).GetName();
					}
					else
					{
						flag = (expression.GetLeft() is BindingExpression);
						if (flag)
						{
							value = ((BindingExpression)expression.GetLeft()).GetValue();
						}
						else
						{
							flag = (expression.GetLeft() is ColumnExpression2);
							if (flag)
							{
								value = ((ColumnExpression2)expression.GetLeft()).GetValue();
							}
						}
					}
				}
				flag = expression.IsRightParameter();
				if (flag)
				{
					parameterName = ((BindingExpression)expression.GetRight()).GetParameterName();
				}
				else
				{
					flag = (expression.GetRight() is SourceMapping);
					if (flag)
					{
						columnName = ((SourceMapping)expression.GetRight()).GetName();
					}
					else
					{
						flag = (expression.GetRight() is BindingExpression);
						if (flag)
						{
							value = ((BindingExpression)expression.GetRight()).GetValue();
						}
						else
						{
							flag = (expression.GetRight() is ColumnExpression2);
							if (flag)
							{
								value = ((ColumnExpression2)expression.GetRight()).GetValue();
							}
						}
					}
				}
				flag = !NameUtil.IsNullOrEmpty(columnName);
				if (flag)
				{
					flag = (columns.GetLength() > 0);
					if (flag)
					{
						columns.Append(", ");
						values.Append(", ");
					}
					columns.Append("[").Append(columnName).Append("]");
					flag = (parameterName != null);
					if (flag)
					{
						values.Append(parameterName);
					}
					else
					{
						flag = (value.GetValueKind() == ValueKind.Null);
						if (flag)
						{
							values.Append("NULL");
						}
						else
						{
							values.Append("'").Append(BatchManager.EscapeLiteral(value.GetText(""))).Append("'");
						}
					}
				}
			}
			else
			{
				flag = (criteria is LogicalExpression);
				if (flag)
				{
					LogicalExpression logical = (LogicalExpression)criteria;
					flag = (logical.GetLeft() is JoinBase);
					if (flag)
					{
						BatchManager.AppendCriteria((JoinBase)logical.GetLeft(), columns, values);
					}
					flag = (logical.GetRight() is JoinBase);
					if (flag)
					{
						BatchManager.AppendCriteria((JoinBase)logical.GetRight(), columns, values);
					}
				}
			}
		}

		/// <summary>
		/// Doubles single quotes for use inside a quoted SQL literal; null passes through
		/// unchanged.
		/// </summary>
		private static string EscapeLiteral(string text)
		{
			return (text == null) ? null : text.Replace("'", "''");
		}

		private bool IsAutoCommit()
		{
			// With no driver this reports false, so CommitBatch leaves autocommit alone.
			Database database = this.connection.GetDriver();
			bool result;
			bool flag = database != null;
			if (flag)
			{
				result = database.GetAutoCommit();
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The return value tells whether the driver existed, which CommitBatch uses to decide
		/// whether to restore autocommit later.
		/// </summary>
		private bool SetAutoCommit(bool autoCommit)
		{
			Database database = this.connection.GetDriver();
			bool result;
			bool flag = database != null;
			if (flag)
			{
				database.SetAutoCommit(autoCommit);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private MongoConnection connection;

		/// <summary>
		/// Keyed by the upper-cased temp table name.
		/// </summary>
		protected internal TypedHashtable<string, BatchCommand> batchCommands;

		private ItemList<ReaderState> results;

		/// <summary>
		/// Set by a successful CommitBatch and cleared by FlushBatch. While set, CommitBatch
		/// returns an empty array and the next enqueue flushes first.
		/// </summary>
		private bool executed;

		/// <summary>
		/// Starts at 1 and is passed as the "batchid" parameter to each set-based statement.
		/// </summary>
		private int batchId = 1;
	}
}
