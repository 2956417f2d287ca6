/*
 * Collects parameterized INSERT, UPDATE, DELETE and UPSERT statements as rows in per-table staging
 * tables held in a BulkStore, then applies each staging table to its real table with one set-based
 * SQL statement and maps the rows of a shared result-info table back to per-call affected counts
 * and errors. Each distinct statement compiles once into a BatchStatement whose Bind picks the
 * operation type, derives a suffixed staging name and shares a BatchTarget keyed by that name.
 * EnqueueWithParameters turns one call into rows through BuildParameters, stores them, and
 * registers one BatchResult on both the target and the processor's results list. ExecuteBatch
 * prepares the results table, can switch auto-commit off, runs INSERT, UPSERT, UPDATE and DELETE
 * targets in that order, then commits or rolls back. OnOperationAdded can pin one currentStatement
 * that every later enqueue reuses, which also changes how ClearBatch cleans up.
 */
using System;
using System.Globalization;

namespace DataProvider
{
	/// <summary>
	/// The results field holds one BatchResult per enqueue call in call order, across all targets;
	/// the array from ExecuteBatch and the index taken by GetAffectedRows and GetError both refer
	/// to positions in that list, while targets and statements are keyed maps shared by every
	/// compiled BatchStatement.
	/// </summary>
	internal class BatchProcessor : BatchState, ISlotHandler, IWaitHandle, IRangeMarker
	{
		//Connection.
		private ConnectionContext connection;

		//List of statements included in the batch.
		private ConnectionProperties<string, BatchTarget> targets;

		//List of compiled statements.
		private ConnectionProperties<string, BatchStatement> statements;

		//The list of results.
		private RecordList2<BatchResult> results;

		//The batch executed flag.
		private bool executed;


		//The batch utils.
		private BulkStore bulkStore;


		//Current query.
		private BatchStatement currentStatement;


		//The rowset size.
		private int rowsetSize;

		//The buffer load parameter.
		private int bufferLoad;

		//The current culture.
		private CultureInfo culture;

		//The bulk transmission activated flag.
		private bool bulkActivated;

		//The list of output rows.
		private RecordList2<AttributeCollection2> outputRows;

		//Logger.
		private Logger logger;

		//The flag disabling auto-commit in batch.
		private readonly bool disableAutoCommit;

		//The table alias.
		private ConnectionProperties<string, string> aliases;

		//The update batch counter.
		private int batchCounter = 1;

		//The flag indicating that DML is processed in one batch.
		private bool batchMode = true;


		//The transactional flag.
		private bool transactional = true;


		//The simple update mode flag.
		private bool simpleMode = false;


		//////////////////////
		// Construct the instance.
		// @param adoNetCon - ADO.NET connection.
        public BatchProcessor(ConnectionContext adoNetCon)
        {
            connection = adoNetCon;
            targets = new ConnectionProperties<string, BatchTarget>();
            statements = new ConnectionProperties<string, BatchStatement>();
            results = new RecordList2<BatchResult>();
            executed = false;

            // A single BulkStore serves both the per-target staging tables and the ResultInfo
            // table that ExecuteOperation and GetOutputRows read back.
            bulkStore = connection.GetTableMetadata().GetAlternateKey();

            rowsetSize = 0;
            bufferLoad = 0;

            // The culture is handed to every BatchStatement created later and used when parameter
            // values are formatted into text.
            this.culture = connection.Policy.H();

            // The connection value named DisableAutoCommitInBatch wins when present; the
            // ConnectionOption setting, itself true when unset, is only the fallback passed in.
            disableAutoCommit = connection.GetBoolValue("DisableAutoCommitInBatch", connection.GetBoolSetting(ConnectionOption.DisableAutoCommitInBatch, true));

            int version = connection.GetVerbosity();

            // The detailed bulk log messages are only built when logger is set, so at verbosity
            // below 4 enqueueing skips all string building; warnings and errors still go straight
            // to connection.GetEventLog().
            if (version >= 4)
                logger = connection.GetEventLog();
        }



		/////////////////////////
		// Analyze statement.
		// @param statement - Statement.
		public void OnOperationAdded(ParsedStatement statement)
		{
			// Only the first statement after construction or Clear2 is compiled; later calls do
			// nothing until Clear2 sets currentStatement back to null.
			if (currentStatement == null)
			{
				//Normalize statement.
				try
				{
					// A failure here either switches the processor into simple mode, when
					// AllowSimpleBatch is on, or aborts with the statement text; nothing in this
					// class sets simpleMode back to false, so GetStatement also builds
					// DatabaseBatchStatement from then on.
					BatchSizeCalculator.r(statement, connection);
				}
				catch (Exception ex)
				{
					if (connection.GetBoolSetting(ConnectionOption.AllowSimpleBatch, false))
						simpleMode = true;
					else
					{
						throw new Exception(ErrorFactory5.q("The query cannot be executed: {0} is not supported.", new object[] { statement.GetText() }), ex);
					}
				}

				//Create query.
				BatchStatement batchStatement = null;
				// In simple mode a DatabaseBatchStatement is built, which queries the database for
				// the rows the statement touches; otherwise a SimpleBatchStatement turns the
				// statement's own values and predicate into exactly one row per call.
				if (simpleMode)
				{
					batchStatement = new DatabaseBatchStatement(connection, connection.GetTypeInfo(), this.culture);
				}
				else
				{
					batchStatement = new SimpleBatchStatement(connection.GetTypeInfo(), this.culture);
				}

				//Compile query.
				try
				{
					// Bind also registers or reuses the statement's BatchTarget in targets, so the
					// staging target exists before any row is enqueued.
					batchStatement.Bind(statement.GetNode(), targets, rowsetSize, bufferLoad);
				}
				catch (Exception ex)
				{
					throw new Exception(ErrorFactory5.q("The query cannot be executed: {0} is not supported.", new object[] { statement.GetText() }), ex);
				}

				// Once pinned, EnqueueWithParameters bypasses GetStatement and builds rows in the
				// statement's own column order together with its parameter names.
				currentStatement = batchStatement;

				if (logger != null)
				{
					SqlBuilder sb = new SqlBuilder();

					sb.NM("Inserting data into memory table ");
					sb.NM(batchStatement.GetGroup().targetTable.GetQualifiedName());
					sb.NM(".");

					sb.NM(" Query:");
					sb.NM(statement.GetNode().ToString());
					sb.NM(".");

					connection.GetEventLog().a(4, LogEntry.SqlBulkLog, sb.ToString(), new object[0]);
				}
			}
		}

		/////////////////////
		// Sets flag indicating that DML is processed in batch.
		// @param value - Flag value.
		public void SetLogEnabled(bool value)
		{
			batchMode = true;
		}


		/// <summary>
		/// Forces the next ExecuteBatch to call ActivateBulk again and makes GetOutputRows reread
		/// the ResultInfo table instead of returning its cached list.
		/// </summary>
		public void ResetState()
		{
			outputRows = null;
			bulkActivated = false;
		}


		public RecordList2<AttributeCollection2> GetOutputRows()
		{
			RecordList2<AttributeCollection2> list = null;

			if (batchMode)
			{
				// The rows are read once and cached until ResetState; when the ResultInfo table
				// does not exist an empty list is cached and returned.
				if (outputRows == null)
				{
					CachedTable table = bulkStore.U(BulkRowsTableManager.ResultInfoTableName, false);
					outputRows = new RecordList2<AttributeCollection2>();
					if (table != null)
					{
						ItemEnumerator<AttributeCollection2> en = table.K().I();
						try
						{
							while (en.MoveNext())
							{
								AttributeCollection2 row = en.Current;
								outputRows.Add(row);
							}
						}
						finally
						{
							// The enumerator is disposed even if copying a row throws, and any
							// rows copied before the failure stay in outputRows.
							if (en != null) ((IDisposable)en).Dispose();
						}
					}
				}
				list = outputRows;
			}

			return list;
		}

		/// <summary>
		/// Clears script.
		/// </summary>
		public void Clear2()
		{
			// Clearing currentStatement first makes ClearBatch take its full path, which hands the
			// staging tables to bulkStore.l and forgets every compiled statement and target.
			currentStatement = null;
			this.ClearBatch();
		}


		/////////////////////////
		// Appends the parameter list to the batch.
		// @param listener - The data listener.
		// @param statement - Source command.
		public void Enqueue(EvdeFenStatement listener, ParsedStatement statement)
		{
			EnqueueWithParameters(listener, statement, null);
		}


		/// <summary>
		/// Appends the parameter list to the batch.
		/// </summary>
		/// <param name="listener">The data listener.</param>
		/// <param name="statement">The command.</param>
		/// <param name="row">The data row.</param>
		public void EnqueueWithParameters(EvdeFenStatement listener, ParsedStatement statement, TypedValueList row)
		{
			// The first enqueue after a completed ExecuteBatch starts a fresh batch, so results
			// from the previous run are discarded only at this point.
			if (executed)
				this.ClearBatch();

			BatchStatement batchStatement = currentStatement;
			if (batchStatement == null)
			{
				// Without a pinned statement the compiled statement comes from the cache keyed by
				// statement text, so repeated enqueues of the same SQL share one BatchTarget.
				batchStatement = GetStatement(statement);

				if (logger != null)
				{
					SqlBuilder sb = new SqlBuilder();

					sb.NM("Inserting data into memory table ");
					sb.NM(batchStatement.GetGroup().targetTable.GetQualifiedName());
					sb.NM(".");

					sb.NM(" Query:");
					sb.NM(statement.GetNode().ToString());
					sb.NM(".");

					connection.GetEventLog().a(4, LogEntry.SqlBulkLog, sb.ToString(), new object[0]);
				}
			}
        
			BatchTarget target = batchStatement.GetGroup();
			// GetTable creates the staging table on the first use of this target and returns the
			// same instance afterwards.
			CachedTable table = target.GetTable(bulkStore);
			RecordList2<string> parameterNames = null;
			RecordList2<TypeMappingList> rows;
			// A pinned statement passes its parameter names to the store and builds rows in
			// statement column order (bulk false); otherwise no names are passed and rows are laid
			// out by the staging table's own column positions (bulk true).
			if (currentStatement != null) {
				parameterNames = batchStatement.GetParameterNames();
				rows = batchStatement.BuildParameters(table, row, false);
			} else
			{
				rows = batchStatement.BuildParameters(table, row, true);
			}

			// The count given to BatchResult is the number of rows this call produced; a
			// DatabaseBatchStatement whose query finds nothing yields 0 rows but still adds a
			// result.
			BatchResult result = new BatchResult(null, rows.Length());
			// The same BatchResult object is put on the target's list, which ExecuteOperation
			// fills in, and on results, which ExecuteBatch reads, so both see the filled values.
			target.AddItem(result);

			results.Add(result);
        
			for (int i = 0; i < rows.Length(); i++)
			{
				TypeMappingList values = rows.GetAt(i);

				// Each built row is written to the staging table separately, always with a count
				// of 1.
				bulkStore.U(table, batchStatement.GetColumns(), parameterNames, values, 1);

				if (logger != null)
				{
					SqlBuilder sb = new SqlBuilder();

					sb.NM("Inserted data. Parameters:");
					for (var j = 0; j < values.U(); j++)
					{
						if (j > 0)
							sb.NM(",");

						// The SGG.k marker is compared by reference and logged as EXPLICIT_NULL so
						// it can be told apart from an ordinary null value in the log.
						if (object.ReferenceEquals(values.q(j), SGG.k))
						{
							sb.NM("EXPLICIT_NULL");
						}
						else if (values.q(j) == null)
						{
							sb.NM("[null]");
						}
						else
							sb.NM(values.q(j));
					}
					sb.NM(".");

					connection.GetEventLog().a(4, LogEntry.SqlBulkLog, sb.ToString(), new object[0]);
				}
			}
		}

		/// <summary>
		/// Clears the batch.
		/// </summary>
		public void ClearBatch()
		{
			// With no pinned statement the batch is torn down completely; with one, the targets
			// and compiled statement are kept and only the staged data and per-target results are
			// emptied.
			if (currentStatement == null)
			{
				// Any exception while tearing down staging tables is swallowed so that the finally
				// block still empties statements and targets.
				try
				{
					if (targets != null)
					{
						ConnectionStringEnumerator en = targets.Y();
						while (en.ie())
						{
							string key = (string)en.ib();
							BatchTarget target = targets.j(key);
							if (target != null)
							{
								CachedTable table = bulkStore.U(target.targetTable, false);
								if (table != null) {
									bulkStore.l(table);
								}
							}
						}
					}
				}
				catch (Exception)
				{

				}
				finally
				{
					statements.Clear();
					targets.Clear();
				}
			}
			else
			{
				// In pinned mode each target's result list is emptied and table.s() is called on
				// its staging table; the target objects themselves survive for the next enqueue.
				try
				{
					if (targets != null)
					{
						ConnectionStringEnumerator en = targets.Y();
						while (en.ie())
						{
							string key = (string)en.ib();
							BatchTarget target = targets.j(key);
							if (target != null)
							{
								target.GetItems().Clear();
								CachedTable table = bulkStore.U(target.targetTable, false);
								if (table != null)
								{
									table.s();
								}
							}
						}
					}
				}
				catch (Exception)
				{

				}
			}
			// Both paths end with no results and executed reset, so GetBatchCount returns 0 and
			// ExecuteBatch runs again on new data.
			results.Clear();
			executed = false;
		}


		/////////////////////
		// Executes batch.
		public int[] ExecuteBatch()
		{
			// A second call without any new enqueue returns an empty array rather than executing
			// the staged rows again.
			if (executed)
			{
				return new int[0];
			}
			else
			{
				// The results table is set up once per processor, or again after ResetState, not
				// on every execution.
				if (!bulkActivated)
					ActivateBulk();

				// wasAutocommit ends up true only when disableAutoCommit is on, the server reports
				// auto-commit and a builder was found to switch it; a failure here is logged at
				// level 2 and execution continues with the mode untouched.
				bool wasAutocommit = false;
				try
				{
					if (disableAutoCommit)
						if (IsAutoCommit())
							wasAutocommit = SetAutoCommit(false);
				}
				catch (Exception ex)
				{
					connection.GetEventLog().a(2, LogEntry.SqlBulkLog, ex.Message, new object[0]);
				}
            
				try
				{
					// Targets run grouped by operation type in the order INSERT (1), UPSERT (4),
					// UPDATE (2), DELETE (3), whatever order the statements were enqueued in.
					ExecuteOperation(1);
					ExecuteOperation(4);
					ExecuteOperation(2);
					ExecuteOperation(3);

					// An explicit commit is issued only when this method itself turned auto-commit
					// off.
					if (wasAutocommit)
						connection.CommitTransaction();

					// The returned array has one entry per enqueue call; for example three
					// enqueues give an array of length 3 whose entries come from each result's
					// XZ().
					int count = 0;
					if (results != null)
						count = results.Length();

					int[] affected = new int[count];
					for (int i = 0; i < count; i++)
						affected[i] = results.GetAt(i).XZ();

					executed = true;

					return affected;
				}
				catch (Exception ex)
				{
					// On any failure the transaction is rolled back and executed stays false, so
					// staged rows and results remain and a later ExecuteBatch runs everything
					// again.
					connection.RollbackTransaction();
					throw new DetailedException("Batch", ExceptionFormatter.T(ex), ex);
				}
				finally
				{
					// batchCounter grows on every execution attempt, successful or not, and
					// becomes the cursor name of the commands in ExecuteOperation.
					batchCounter++;
					// Auto-commit is restored in finally so the connection's mode is put back even
					// when the batch throws.
					if (wasAutocommit)
						SetAutoCommit(true);
				}
			}
		}

		/////////////////////
		// Returns the count of affected rows for the specified operation.
		// @param index - Operation index.
		// @return Count of affected rows.
		public int GetAffectedRows(int index)
		{
			int generated;
			// An index outside the results list yields 0 instead of throwing.
			if (index > -1 && index < results.Length())
				generated = results.GetAt(index).XZ();
			else generated = 0;
			return generated;
		}

		/////////////////////
		// Returns the exception occurred when executing operation.
		// @param index - Operation index.
		// @return The exception.
		public Exception GetError(int index)
		{
			Exception generated;
			// An index outside the results list yields null, the same value as an operation that
			// succeeded.
			if (index > -1 && index < results.Length())
				generated = results.GetAt(index).au();
			else generated = null;
			return generated;
		}



		///////////////////
		// Returns the count of completed operations.
		public int GetBatchCount()
		{
			//Returns results.
			int count = results.Length();
			// Counts enqueue calls since the last clear, not the rows they produced.
			return count;
		}


		//*******
		// Sets table name alias.
		// @param name - Table name.
		// @param alias - Table alias.
		//*******
		public void SetColumnOverride(string name, string alias)
		{
			// The alias map is created on first use; names are lowercased as keys, so names
			// differing only in case map to the same key.
			if (aliases == null)
				aliases = new ConnectionProperties<string, string>();
			string key = name.ToLower();
			// The alias map is passed to every command built in ExecuteOperation through
			// SetStringParameters.
			aliases.I(key, alias);
		}

		///**********
		// Sets property value.
		// @param index - Property index.
		// @param value - Property value.
		//**********
		public void SetOption(int index, int value)
		{
			// Index 1 sets the rowset size and index 2 the buffer load; other indexes are ignored,
			// and only statements compiled after this call see the new values because Bind copies
			// them at compile time.
			if (1 == index) rowsetSize = value;
			else if (2 == index) bufferLoad = value;
		}


		///*******************
		// Sets the transactional flag passed to the statements.
		// @param enabled - Flag: enabled.
		//*******************
		public void SetTransactional(bool enabled)
		{
			// The flag reaches every executed command through SetEnabled in ExecuteOperation.
			this.transactional = enabled;
		}


		/////////////////////
		// Executes batch for the specified type of operation.
		// @param operationType - Operation type.
		private void ExecuteOperation(int operationType)
		{
			// Verbosity above 0 logs command failures, and 2 or more adds a per-target summary.
			int debug = connection.GetVerbosity();
			RecordList2<BatchTarget> targetList = GetTargets(operationType);

			for (int i = 0; i < targetList.Length(); i++)
			{
				BatchTarget target = targetList.GetAt(i);
				CachedTable table = target.GetTable(bulkStore);


				// A target for which table.B() returns 0 is skipped with a warning, so its
				// BatchResult entries are not touched by this run.
				if (table.B() == 0)
				{
					connection.GetEventLog().a(2, LogEntry.SqlBulkLog, "There is no rows to update/delete in the advanced batch mode!", new object[0]);
					continue;
				}


				//Execute statement.
				DataStatement command = null;
				try
				{
					try
					{
						//Execute SQL statement.
						string oper = target.BuildSqlStatement();
						// The generated statement reads all its data from the target's temporary
						// table, so it runs with the default empty parameter list.
						command = new StatementFactory().CreateStatement(connection, 1, oper);

						// The cursor name is the current batchCounter, so it differs between
						// ExecuteBatch calls.
						command.SetCursorName("" + (batchCounter));
						command.SetUseCache(false);
						command.SetTrackChanges(false);
						command.SetEnabled(transactional);

						command.SetStringParameters(aliases);

						command.Execute(TypedValueList.Default);
					}
					catch (Exception ex)
					{
						// The error is logged and rethrown unchanged; ExecuteBatch then rolls back
						// and wraps it.
						if (debug > 0)
						{
							connection.GetEventLog().a(0, LogEntry.SqlBulkLog, ExceptionFormatter.T(ex), new object[0]);
						}
						throw;
					}
            
					RecordList2<BatchResult> operations = target.GetItems();
            
					int count = operations.Length();

					// The shared ResultInfo table is looked up again for every target, without
					// creating it.
					CachedTable resultTable = bulkStore.U(BulkRowsTableManager.ResultInfoTableName, false);
					// When there is no result table, every operation of this target is given zero
					// affected rows and processing moves on to the next target.
					if (resultTable == null)
					{
						//The result set is not specified. Sets the count of affected rows to ZERO.
						for (int k = 0; k < count; k++)
						{
							BatchResult result = operations.GetAt(k);
							result.Xe(0);
						}
						// When there is no result table, every operation of this target gets zero
						// affected rows and processing moves on to the next target.
						continue;
					}

					//Analyze result.
					DataReaderBase reader = null;
				
					// Columns of the result table are located by name, so their order in the table
					// does not matter.
					int successIndex = -1, messageIndex = -1, statusIndex = -1, affectedIndex = -1, descriptionIndex = -1;
					reader = new CursorDataReader(resultTable);
					successIndex = reader.GetOrdinal("Success");
					messageIndex = reader.GetOrdinal("ErrorMessage");
					descriptionIndex = reader.GetOrdinal("ErrorDescription");
					statusIndex = reader.GetOrdinal("ErrorStatusCode");
					affectedIndex = reader.GetOrdinal("AffectedRows");

					int operationIndex = 0;
					int processed = 0;
					int affected = 0;

					while (reader.Read())
					{
						Exception error = null;
						int affectedRows = StringUtil.tk(reader.GetString(affectedIndex), 1);//affected rows per statement
						bool success = StringUtil.tX(reader.GetString(successIndex), false);//successful on this statement generally, but does not equate to success for each loaded row
						// A failed row builds one error with the status code as its code and a
						// text chosen by StringUtil.vO on message and description: a fixed
						// unknown-exception text, the message alone, or message and description
						// joined by " : ".
						if (!success)
						{
							//The batch insert failed.
							string code = StringUtil.tQ(reader.GetString(statusIndex), "BatchException");
							string message = reader.GetString(messageIndex);
							string description = reader.GetString(descriptionIndex);

							if (StringUtil.vO(message))
							{
								error = ErrorFactory5.d(code, "An unknown exception occurred.", new object[0]);
							}
							else if (StringUtil.vO(description))
							{
								error = ErrorFactory5.d(code, message, new object[0]);
							}
							else
							{
								error = ErrorFactory5.d(code, message + " : " + description, new object[0]);
							}
						}

						// Each result row stands for affectedRows staged rows, at least one; for
						// example, if result.ab() returns 2 for the first operation and 1 for the
						// second, one successful row with AffectedRows 3 gives the first operation
						// 2, the second 1, and leaves operationIndex at 2.
						int rowCount = affectedRows > 0 ? affectedRows : 1;
						// The operationIndex < count check makes surplus result rows beyond the
						// last operation be ignored.
						for (int j = 0; j < rowCount && operationIndex < count; j++)
						{
							BatchResult result = operations.GetAt(operationIndex);

							// affected grows by one per staged row of a successful result row, not
							// by the AffectedRows value itself, and by zero when that value is
							// below 1.
							if (success)
								affected += ((affectedRows < 1) ? 0 : 1);

							//Not success.
							if (result.au() == null)
							{
								result.XD(error);
							}

							processed++;
							//All affected rows are processed...
							if (result.ab() == processed)
							{
								result.Xe(affected);
								affected = 0;
								processed = 0;
								operationIndex++;
							}
						}
					}

					// The summary totals every operation on this target, including those whose
					// counts were set by earlier rows of the loop above.
					if (debug >= 2)
					{
						string operationName = "UNKNOWN";
						// Unknown type values keep the name UNKNOWN; the numbers match the type
						// codes set in BatchStatement.Bind.
						switch (operationType)
						{
							case 1:
								operationName = "INSERT";
								break;
							case 2:
								operationName = "UPDATE";
								break;
							case 4:
								operationName = "UPSERT";
								break;
							case 3:
								operationName = "DELETE";
								break;
						}

						int generated = 0;
						var errors = 0;
						ItemEnumerator<BatchResult> en = operations.CreateEnumerator();
						try
						{
							while (en.MoveNext())
							{
								BatchResult result = en.Current;
								generated += result.XZ();
								if (result.au() != null)
								{
									connection.GetEventLog().a(1, LogEntry.SqlBulkLog, "Executing batch failed. Error: " + StringUtil.xB(result.au()), new object[0]);
									errors++;
								}
							}
						}
						finally
						{
							if (en != null) ((IDisposable)en).Dispose();
						}

						string summary = LocalizedMessages2.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { operationName, target.sourceTable.GetQualifiedName(), count, generated, errors });
						connection.WriteLog(2, LogEntry.SqlBulkLog, summary, new object[0]);
					}
				}
				finally
				{
					// The command is released whether execution, result mapping or logging failed.
					if (command != null)
						command.Release();
				}
			}
		}


		//////////////////////////
		// Returns statement list for the specified operation.
		// @param operationType - Operation type.
		// @return Statement list.
		private RecordList2<BatchTarget> GetTargets(int operationType)
		{
			// A new list is built on each call, holding the targets with the given type in the
			// enumeration order of the targets map.
			RecordList2<BatchTarget> generated = new RecordList2<BatchTarget>();
			if (targets != null)
			{
				ConnectionStringEnumerator en = targets.Y();
                while (en.ie())
                {
                    string key = (string)en.ib();
                    BatchTarget target = targets.j(key);
                    if (target.operation == operationType)
                        generated.Add(target);
                }
			}
			return generated;
		}


		//////////////////////////
		// Returns SQL statement.
		// @param statement - Prepared statement.
		// @return Statement.
		private BatchStatement GetStatement(ParsedStatement statement)
		{
			// Normalization is optional and only applied to UpdateStatement2 and ParameterNode
			// statements.
			if (connection.GetBoolValue("NormalizeBatchStatement", false))
			{
				ColumnSchemaRow node = statement.GetNode();
				//Normalize statement.
				if (node is UpdateStatement2 || node is ParameterNode)
				{
					statement = NormalizeStatement(statement);
				}
			}

			// The cache key is read after normalization, so the key is the text of the statement
			// as normalization left it.
			string key = statement.GetText();
			BatchStatement batchStatement;
            // Identical statement text reuses the compiled statement, including the simple-mode
            // choice made when it was first compiled.
            if (statements.ContainsKey(key))
            {
                batchStatement = statements.j(key);
            }
            else
            {
                if (simpleMode)
                {
                    batchStatement = new DatabaseBatchStatement(connection, connection.GetTypeInfo(), this.culture);
                }
                else
                {
                    batchStatement = new SimpleBatchStatement(connection.GetTypeInfo(), this.culture);
                }

                // Bind runs before the statement is cached, so a statement that fails to bind is
                // never stored and its exception reaches the caller unwrapped.
                batchStatement.Bind(statement.GetNode(), targets, rowsetSize, bufferLoad);
                statements.I(key, batchStatement);
            }
            return batchStatement;
		}


		private ParsedStatement NormalizeStatement(ParsedStatement statement)
		{
			ColumnSchemaRow node = statement.GetNode();

			ConnectionProperties<string, ColumnInfoCollection> mappings = connection.GetColumnMappings(node);

			// StatementNormalizer.Ra works on the given statement, and that same instance is
			// returned.
			new StatementNormalizer(mappings, node.GX()).Ra(statement);
            ParsedStatement result = statement;

			return result;
		}

		//////////////////
		// Returns the flag indicating that the server operates in auto-commit mode.
		// return the flag value.
		private bool IsAutoCommit()
		{
			// Without a header builder the server is treated as not in auto-commit mode, so
			// ExecuteBatch leaves the mode alone.
			IStatementBuilder builder = connection.GetHeaderInfo();
			bool generated;
			if (builder != null)
			{
				generated = builder.IsRoot();
			}
			else generated = false;
			return generated;
		}

		/////////////////////
		// Sets the auto-commit mode for the server.
		// @param value - Flag value.
		// @return true if the mode was set.
		private bool SetAutoCommit(bool value)
		{
			// The result only says whether a builder existed to receive the call, not whether the
			// server's mode changed.
			IStatementBuilder builder = connection.GetHeaderInfo();
			bool generated;
			if (builder != null)
			{
				builder.SetAutoCommit(value);
				generated = true;
			}
			else generated = false;
			return generated;
		}


		//////////////////////
		// Activates BULK transmission.
		private void ActivateBulk()
		{
			// An existing results table is dropped first so that CreateResultsTable never meets a
			// table of the same name.
			BulkRowsTableManager manager = connection.GetSessionInfo();
			if (manager.TableExists(BulkRowsTableManager.ResultInfoTableName))
			{
				manager.DropTable(BulkRowsTableManager.ResultInfoTableName);
			}
			manager.CreateResultsTable();

			bulkActivated = true;
		}

		/////////////////
		//The utility class.
		internal abstract class BatchStatement
		{
			//The statement instance.
			protected BatchTarget group;

			/// <summary>
			/// In SimpleBatchStatement columns runs parallel to parameterValues; in
			/// DatabaseBatchStatement its first parameterValues.Length() entries match
			/// parameterValues and the rest come from the columns the row query selects.
			/// </summary>
			protected ItemList2<SqlNode> columns;

			protected RecordList2<object> parameterValues;

			/// <summary>
			/// Holds the predicate column names for SimpleBatchStatement and the selected column
			/// names for DatabaseBatchStatement.
			/// </summary>
			protected RecordList2<string> parameterNames;

			protected QualifiedName tableName;

			protected DateFormats provider;
			protected CultureInfo culture;

			private int operationType;
			private QualifiedName tempTableName;
			private string key;

			public abstract RecordList2<TypeMappingList> BuildParameters(CachedTable table, TypedValueList values, bool bulk);

			protected abstract void Initialize(ColumnSchemaRow statement);

			/// <summary>
			/// Set by Bind to the rowset size for inserts and to the buffer load for updates; it
			/// stays 0 for deletes and upserts and is passed to BatchSizeCalculator.d with every
			/// bound value.
			/// </summary>
			protected int batchSize = 0;

			protected BatchStatement(DateFormats formats, CultureInfo cultureInfo)
			{
				provider = formats;
				culture = cultureInfo;
			}


			////////////////
			// Compiles statement.
			// @param statement - Statement instance.
			// @param statementTargets - The batch statements.
			// @param rowSetSize - Rowset size.
			// @param bufferLoad - Buffer load parameter.
			public void Bind(ColumnSchemaRow statement, ConnectionProperties<string, BatchTarget> statementTargets, int rowSetSize, int bufferLoad)
			{
				// The node type alone decides the operation code and the name suffix; any other
				// node type is rejected before any target is created.
				string suffix = null;

				if (statement is SqlLiteralValue)
				{
					this.operationType = 1;
					suffix = "@INSERT";
				}
				else if (statement is UpdateStatement2)
				{
					this.operationType = 2;
					suffix = "@UPDATE";
				}
				else if (statement is ParameterNode)
				{
					this.operationType = 3;
					suffix = "@DELETE";
				}
				else if (statement is UpsertStatement2)
				{
					this.operationType = 4;
					suffix = "@UPSERT";
				}
				else
				{
					throw new Exception(ErrorFactory5.q("Unsupported statement type.", new object[0]));
				}

				if (1 == this.operationType)
				{
					batchSize = rowSetSize;
				}
				else if (2 == this.operationType)
				{
					batchSize = bufferLoad;
				}


				string catalog = null;
				string schema = null;
				string name = null;

				// Each name part of the source table is kept only when StringUtil.vO returns false
				// for it, and only the table part gets the suffix, so an insert and an update on
				// the same table land in different staging targets.
				QualifiedName table = statement.GX();

				if (!StringUtil.vO(table.GetCatalog()))
					catalog = table.GetCatalog();

				if (!StringUtil.vO(table.GetSchema()))
					schema = table.GetSchema();

				if (!StringUtil.vO(table.GetName()))
					name = table.GetName() + suffix;

				tableName = table;
				tempTableName = QualifiedName.BeginWithParts(catalog, schema, name).GetAlias();

				// The key is the bracketed staging name in upper case, so statements naming the
				// table with different letter case share one target.
				string targetKey = this.GetKey();

				//Create temporary tables.
				if (statementTargets.ContainsKey(targetKey))
				{
					group = statementTargets.j(targetKey);
				}
				else
				{
					group = new BatchTarget(tableName, tempTableName, this.operationType);
					statementTargets.I(targetKey, group);
				}

				// Initialize runs after group is set and fills the column and value lists that
				// BuildParameters relies on.
				Initialize(statement);
			}


			//*******
			// Returns the group of the statement.
			//*******
			public BatchTarget GetGroup()
			{
				BatchTarget generated = group;
				return generated;
			}

			//*******
			// Created SQL statement. Uses bind variables.
			//*******
			public ItemList2<SqlNode> GetColumns()
			{
				ItemList2<SqlNode> generated = columns;
				return generated;
			}

			//*******
			// Created SQL statement. Uses bind variables.
			//*******
			public RecordList2<string> GetParameterNames()
			{
				RecordList2<string> generated = parameterNames;
				return generated;
			}

			///**************
			// Sets data types and values for the bind variables.
			// @param source - Column definitions from statement.
			// @param target - Column definitions.
			// @param values - Data values for bind variables.
			//**************
			protected void CollectParameters(ItemList2<SqlNode> source, ItemList2<SqlNode> target, RecordList2<object> values)
			{
				// Each source node adds one column expression named by node.q() and one value:
				// node.GL() when node.GN() is true, otherwise null for a null literal or the
				// literal's text formatted with an empty default.
				int count = source.GetCount();
				for (int i = 0; i < count; i++)
				{
					SqlNode node = source.GetAt(i);

					target.Add(new ColumnExpression(node.q()));

					if (node.GN())
					{
						values.Add(node.GL());
					}
					else
					{
						SqlValue value = node.n();
						if (value.GetKind() == LiteralKind.Null)
						{
							values.Add(null);
						}
						else
						{
							values.Add(value.FormatOrDefault(""));
						}
					}
				}
			}

			private string GetKey()
			{
				// The key is computed on first use and cached; tempTableName is fixed by Bind
				// before GetKey is called.
				if (key == null)
				{
					key = FormatKey(tempTableName);
				}

				return key;
			}

			private string FormatKey(QualifiedName name)
			{
				string quoted = name.BuildQualifiedName('[', ']');
				string upper = quoted.ToUpper();

				return upper;
			}
		}
        

		/////////////////
		//The utility class.
		internal sealed class DatabaseBatchStatement : BatchStatement
		{
			//Connection.
			private ConnectionContext connection;
			/// <summary>
			/// The WHERE predicate of the original statement, reused as the filter of the row query
			/// in BuildQuery.
			/// </summary>
			private Predicate filter;


			//Constructor.
			public DatabaseBatchStatement(ConnectionContext context, DateFormats formats, CultureInfo cultureInfo) : base(formats, cultureInfo)
			{
				connection = context;
			}

			//Prepare.
			protected override void Initialize(ColumnSchemaRow statement)
			{
				// Columns get the assigned values from statement.Ga() first and the selected
				// columns after them, which BuildParameters relies on when placing query results.
				columns = new ItemList2<SqlNode>();
				parameterValues = new RecordList2<object>();
				parameterNames = new RecordList2<string>();
				filter = statement.Gy();
				this.CollectParameters(statement.Ga(), columns, parameterValues);
				CollectColumns(statement, columns, parameterNames);
			}


            public override RecordList2<TypeMappingList> BuildParameters(CachedTable table, TypedValueList values, bool bulk)
			{
				//Result.
				RecordList2<TypeMappingList> generated = new RecordList2<TypeMappingList>();

				int count = columns.GetCount();

				//Indexes for BULK calls.
				int[] indexes = new int[count];

				int size;
				// In bulk mode each column is mapped to its staging table position by name;
				// unknown columns get positions after table.v(), in order. For example with
				// table.v() returning 3, columns found at 1 and two not found give indexes 1, 3, 4
				// and a record size of 5.
				if (bulk)
				{
					size = table.v();
					for (int j = 0; j < count; j++)
					{
						indexes[j] = table.j(columns.GetAt(j).q());
						if (indexes[j] < 0)
						{
							indexes[j] = size++;
						}
					}
				}
				else
				{
					// Outside bulk mode the record simply follows column order.
					size = count;
					for (int j = 0; j < count; j++)
					{
						indexes[j] = j;
					}
				}

				//Create record.
				TypeMappingList record = new TypeMappingList(size);
				record.j(size);

				//Bind variables.
				for (int i = 0; i < parameterValues.Length(); i++)
				{
					object obj = parameterValues.GetAt(i);
					if (obj is ValueExpression)
					{
						string name = ((ValueExpression)obj).GetName();

						TypedValue parameter = null;
						// The parameter is found by calling StringUtil.r with offset 1 into the
						// expression name and offset 0 into the candidate text; the first match
						// wins.
						for (int k = 0; k < values.E(); k++)
						{
							TypedValue candidate = values.p(k);
							if (candidate != null && StringUtil.r(name, 1, candidate.GetText(), 0))
							{
								parameter = candidate;
								break;
							}
						}

						// A parameter with no matching value stops the enqueue before the query
						// runs or any row is stored.
						if (parameter == null)
						{
							throw new Exception(ErrorFactory5.q("Unable to bind the parameter: {0}.", new object[] { ((ValueExpression)obj).GetName() }));
						}

						// When parameter.GetSize() is 1 the raw value is kept; any other size
						// formats the value to text with the statement's formats and culture.
						switch (parameter.GetSize())
						{
							case 1:
								obj = parameter.GetValue();
								break;
							default:
								obj = SqlValue.FormatObject(parameter.GetValue(), (string)null, provider, culture);
								break;
						}
					}

					record.C(indexes[i], BatchSizeCalculator.d(obj, batchSize));
				}


				//Run query.
				//Load data.
				ResultSet resultSet = null;
				try
				{
					// The query receives the same values list, so parameters inside the filter
					// bind from the caller's arguments.
					resultSet = ExecuteQuery(values);
					ValueConverter3 converter = connection.GetDiagnostics();

					// One output row per result row: each is a copy of the bound record with the
					// query columns placed from index parameterValues.Length() onward; no matching
					// rows give an empty list.
					while (resultSet.Ri())
					{
						int index = parameterValues.Length();
						TypeMappingList copy = (TypeMappingList)record.Clone();

						for (int j = 0; j < resultSet.Rc().Length; j++)
						{
							object value = resultSet.Ve(j);
							// Query values are converted to text before they are stored in the
							// copy.
							copy.C(indexes[index], converter.ToText(value));
							index++;
						}

						//Add row.
						generated.Add(copy);
					}
				}
				finally
				{
					// The result set is closed with RP() even when reading or converting a row
					// fails.
					if (resultSet != null) resultSet.RP();
				}

				return generated;
			}


            /// <summary>
            /// Update statements take their columns from the IBlockLoader select list,
            /// ParameterNode statements from the IBlockReader column entries, and anything else
            /// from the table columns for which AllowBatch() is true.
            /// </summary>
            private void CollectColumns(ColumnSchemaRow statement, ItemList2<SqlNode> target, RecordList2<string> names)
			{
				//Statements with tables.
				if (statement is UpdateStatement2)
				{
					IBlockLoader loader = (IBlockLoader)connection.GetValueAs(typeof(IBlockLoader));
					ItemList2<SqlNode> list = loader.BuildSelectList(new CachingSchemaReader(connection), statement);

                    ItemListEnumerator<SqlNode> en = list.GetEnumerator();
                    try
                    {
                        while (en.MoveNext())
                        {
                            SqlNode node = en.Current;
                            names.Add(node.q());
                            target.Add(node);
                        }
                    }
                    finally
                    {
                        if (en != null) ((IDisposable)en).Dispose();
                    }
                }
                else if (statement is ParameterNode)
                {
                    IBlockReader reader = (IBlockReader)connection.GetValueAs(typeof(IBlockReader));
                    ItemList2<SqlNode> list = reader.BuildColumnEntries(new CachingSchemaReader(connection), statement);

                    ItemListEnumerator<SqlNode> en = list.GetEnumerator();
                    try
                    {
                        while (en.MoveNext())
                        {
                            SqlNode node = en.Current;
                            names.Add(node.q());
                            target.Add(node);
                        }
                    }
                    finally
                    {
                        if (en != null) ((IDisposable)en).Dispose();
                    }
                }
                else
				{
					ColumnInfoCollection info = connection.OpenReader(tableName.GetCatalog(), tableName.GetSchema(), tableName.GetName());
					for (int i = 0; i < info.U(); i++)
					{
						ConnectionSettings5 column = info.I(i);
						if (column.AllowBatch())
						{
							names.Add(column.GetPassword());
							target.Add(new ColumnExpression(column.GetPassword()));
						}
					}
				}
            }

			//////
			// Runs the query that selects the rows for the statement.
			// @param values - Statement parameters.
			// @return Query result.
			private ResultSet ExecuteQuery(TypedValueList values)
			{
				// The SQL built from the column list and filter is parsed into a statement and run
				// through a fresh DefaultCacheStatement on this connection.
				ParsedStatement query = ParsedStatement.ParseSingle(BuildQuery());
				DefaultCacheStatement command = new DefaultCacheStatement();
				command.Attach(connection);
				command.SetQuery(query);
				command.SetOptions(1);
				command.RefreshSchema();
				ResultSet result = command.Execute(values);
				return result;
			}

			/////////////////////////
			// Creates SQL statement.
			// @return Statement.
			private string BuildQuery()
			{
				// The query selects every name in parameterNames from the statement's table,
				// restricted by the statement's filter.
				DerivedTable select = new DerivedTable((SqlDialect)null);
				select.ac(BuildColumnList());
				select.yu(tableName);
				select.af(filter);

				string sql = IdentifierFormatter.I().Ak(select);
				return sql;
			}

			//////////////////
			// Binds column definitions to bind variables.
			// @return Statement.
			private ItemList2<SqlNode> BuildColumnList()
			{
				// One column expression per name, in the same order as the names, so result column
				// j lines up with parameterNames[j].
				ItemList2<SqlNode> list = new ItemList2<SqlNode>();
				for (int i = 0; i < parameterNames.Length(); i++)
				{
					list.Add(new ColumnExpression(parameterNames.GetAt(i)));
				}
				return list;
			}
		}

		/////////////////
		//The utility class.
		internal sealed class SimpleBatchStatement : BatchStatement
		{
			//Constructor.
			public SimpleBatchStatement(DateFormats formats, CultureInfo cultureInfo) : base(formats, cultureInfo)
			{
			}

			//Prepare.
			protected override void Initialize(ColumnSchemaRow statement)
			{
				// Columns get the assigned values first and then one entry per predicate
				// comparison that names a column, keeping columns and parameterValues the same
				// length.
				columns = new ItemList2<SqlNode>();
				parameterValues = new RecordList2<object>();
				parameterNames = new RecordList2<string>();

				this.CollectParameters(statement.Ga(), columns, parameterValues);
				CollectPredicateValues(statement.Gy(), columns, parameterValues, parameterNames);
			}

			//Iterate literals.
			private void CollectPredicateValues(Predicate predicate, ItemList2<SqlNode> target, RecordList2<object> values, RecordList2<string> names)
			{
				// Each side of a comparison may yield a parameter, a column name or a literal
				// value; the right side is read after the left, so a right-hand value replaces one
				// found on the left.
				if (predicate is ComparePredicate)
				{
					ComparePredicate compare = (ComparePredicate)predicate;

					string column = null;
					ValueExpression parameter = null;

					SqlValue value = null;

					// When compare.H() is true the left operand is taken as a parameter;
					// compare.q() plays the same role for the right operand.
					if (compare.H())
					{
						parameter = (ValueExpression)compare.r();
					}
					else if (compare.r() is ColumnExpression)
					{
						column = ((ColumnExpression)compare.r()).q();
					}
					else if (compare.r() is ValueExpression)
					{
						value = ((ValueExpression)compare.r()).GetValue();
					}
					else if (compare.r() is FunctionCall)
					{
						value = ((FunctionCall)compare.r()).GM();
					}

					if (compare.q())
					{
						parameter = (ValueExpression)compare.C();
					}
					else if (compare.C() is ColumnExpression)
					{
						column = ((ColumnExpression)compare.C()).q();
					}
					else if (compare.C() is ValueExpression)
					{
						value = ((ValueExpression)compare.C()).GetValue();
					}
					else if (compare.C() is FunctionCall)
					{
						value = ((FunctionCall)compare.C()).GM();
					}

					// A comparison contributes only when a column name was found; its value is the
					// parameter when there is one, otherwise null for a null literal or the
					// literal's formatted text.
					if (!StringUtil.vO(column))
					{
						target.Add(new ColumnExpression(column));
						names.Add(column);
						if (parameter != null)
						{
							values.Add(parameter);
						}
						else
						{
							if (value.GetKind() == LiteralKind.Null)
							{
								values.Add(null);
							}
							else
							{
								values.Add(value.FormatOrDefault((string)null));
							}
						}
					}
				}
				else if (predicate is BinaryPredicate)
				{
					// Binary predicates are walked left then right, so columns keep the order in
					// which comparisons appear; other predicate kinds add nothing.
					BinaryPredicate binary = (BinaryPredicate)predicate;

					if (binary.GetLeft() is Predicate)
					{
						CollectPredicateValues((Predicate)binary.GetLeft(), target, values, names);
					}
					if (binary.GetRight() is Predicate)
					{
						CollectPredicateValues((Predicate)binary.GetRight(), target, values, names);
					}
				}
			}


			//////////////////////////
			// Converts arguments into a record.
			// @param table - Bulk table.
			// @param values - Statement parameters.
			// @param bulk - Use the bulk table column indexes.
			// @return Converted arguments.
			public override RecordList2<TypeMappingList> BuildParameters(CachedTable table, TypedValueList values, bool bulk)
			{
				//Indexes for BULK calls.
				int count = columns.GetCount();
				int[] indexes = new int[count];

				int size;
				if (bulk)
				{
					size = table.v();
					for (int j = 0; j < count; j++)
					{
						indexes[j] = table.j(columns.GetAt(j).q());
						if (indexes[j] < 0)
						{
							indexes[j] = size++;
						}
					}
				}
				else
				{
					size = count;
					for (int j = 0; j < count; j++)
					{
						indexes[j] = j;
					}
				}

				//Create record.
				TypeMappingList record = new TypeMappingList(size);
				record.j(size);

				//Bind variables.
				for (int i = 0; i < count; i++)
				{
					var obj = parameterValues.GetAt(i);

					if (obj is ValueExpression)
					{
						string name = ((ValueExpression)obj).GetName();

						TypedValue parameter = null;
						for (int k = 0; k < values.E(); k++)
						{
							TypedValue candidate = values.p(k);
							string text = candidate.GetText();
                            // A leading "@" is skipped on either side before comparing, so a
                            // parameter written as "@id" matches a value named "id" and the
                            // reverse.
                            int nameOffset = name.StartsWith("@") ? 1 : 0;
                            int textOffset = text.StartsWith("@") ? 1 : 0;
                            if (candidate != null && StringUtil.r(name, nameOffset, text, textOffset))
							{
								parameter = candidate;
								break;
							}
						}

						if (parameter == null)
						{
							throw new Exception(ErrorFactory5.q("Unable to bind the parameter: {0}.", new object[] { ((ValueExpression)obj).GetName() }));
						}

						switch (parameter.GetSize())
						{
							case 1:
								obj = parameter.GetValue();
								break;
							default:
								obj = SqlValue.FormatObject(parameter.GetValue(), (string)null, provider, culture);
								break;
						}
					}

					record.C(indexes[i], BatchSizeCalculator.d(obj, batchSize));
				}

				// A SimpleBatchStatement always produces exactly one record per enqueue call.
				RecordList2<TypeMappingList> generated = new RecordList2<TypeMappingList>();

				generated.Add(record);

				//Return data.
				return generated;
			}
		}

		/////////////////
		//The utility class.
		internal sealed class BatchTarget
		{
			//The table the statements refer to.
			public readonly QualifiedName sourceTable;

			//The temporary table name for the rows of the statements.
			public readonly QualifiedName targetTable;

			//Operation type.
			//1 - INSERT
			//2 - UPDATE
			//3 - DELETE
			//4 - UPSERT
			public readonly int operation;

			//The base table.
			private CachedTable table;

			//The operation list.
			private RecordList2<BatchResult> items = new RecordList2<BatchResult>();


			//Constructor.
			public BatchTarget(QualifiedName source, QualifiedName target, int operationType)
			{
				sourceTable = source;
				this.targetTable = target;
				operation = operationType;
			}


			/// <summary>
			/// The staging table is created through the store on the first call and cached; later
			/// calls return it without using the store argument.
			/// </summary>
			public CachedTable GetTable(BulkStore store)
			{
				CachedTable generated;
				if (table == null)
				{
					table = store.U(targetTable, true);
				}
				generated = table;
				return generated;
			}

			/**
			 * Registers operation.
			 */
			public void AddItem(BatchResult result)
			{
				items.Add(result);
			}

			/////////////////////
			// Returns statement.
			public string BuildSqlStatement()
			{
				// The table field is only set by GetTable, so BuildSqlStatement depends on
				// GetTable having run first, as it does in ExecuteOperation.
				SqlBuilder columnList = new SqlBuilder();

				ConnectionSettings5[] tableColumns = table.C();
				for (int k = 0; k < tableColumns.Length; k++)
				{
					if (columnList.I() > 0)
						columnList.NM(", ");
					columnList.NM("[").NM(SqlQuoter.WG(tableColumns[k].GetPassword())).NM("]");
				}

				string source = FormatName(sourceTable, '[', ']');

				// The statement reads from a name derived from the staging name plus "#Temp",
				// built with the staging table's catalog and schema.
				string tempName = targetTable.GetName() + "#Temp";
				QualifiedName tempTable = QualifiedName.BeginWithParts(targetTable.GetCatalog(), targetTable.GetSchema(), tempName).GetAlias();
				string temp = FormatName(tempTable, '[', ']');


				//Update. Select verify parameters from the temporary table.
				string statement;
				// Each operation type gets its own SQL shape over the same bracketed column list
				// of the staging table; any other type throws with the source name.
				if (operation == 1)
				{
					SqlBuilder sql = new SqlBuilder();
					sql.NM("INSERT INTO ").NM(source).NM(" (").NM(columnList.ToString()).NM(") ");
					sql.NM("SELECT ").NM(columnList.ToString()).NM(" FROM ").NM(temp);

					statement = sql.ToString();
				}
				else if (operation == 2)
				{
					SqlBuilder sql = new SqlBuilder();
					sql.NM("UPDATE ").NM(source).NM(" (").NM(columnList.ToString()).NM(") ");
					sql.NM("SELECT ").NM(columnList.ToString()).NM(" FROM ").NM(temp);
					statement = sql.ToString();
				}
				else if (operation == 3)
				{
					SqlBuilder sql = new SqlBuilder();
					sql.NM("DELETE FROM ").NM(source).NM(" ");
					sql.NM("WHERE EXISTS SELECT ").NM(columnList.ToString()).NM(" FROM ").NM(temp);
					statement = sql.ToString();
				}
				else if (operation == 4)
				{
					SqlBuilder sql = new SqlBuilder();
					sql.NM("UPSERT INTO ").NM(source).NM(" (").NM(columnList.ToString()).NM(") ");
					sql.NM("SELECT ").NM(columnList.ToString()).NM(" FROM ").NM(temp);
					statement = sql.ToString();
				}
				else
				{
					throw new Exception(ErrorFactory5.q("Invalid query [{0}].", new object[] { source }));
				}

				return statement;
			}

			/**
			 * Returns the list of operations.
			 */
			public RecordList2<BatchResult> GetItems()
			{
				RecordList2<BatchResult> generated = items;
				return generated;
			}

			private string FormatName(QualifiedName name, char open, char close)
			{
				// Present parts are bracketed and joined by a single dot only after an earlier
				// part was written; a name with only a schema and a table gives two bracketed
				// parts joined by one dot.
				SqlBuilder sb = new SqlBuilder();

				string catalog = name.GetCatalog();
				if (!StringUtil.vO(catalog))
				{
					sb.NM(open).NM(SqlQuoter.WG(catalog)).NM(close);
				}

				string schema = name.GetSchema();
				if (!StringUtil.vO(schema))
				{
					if (sb.I() != 0)
						sb.NM('.');
					sb.NM(open).NM(SqlQuoter.WG(schema)).NM(close);
				}

				string tableName = name.GetName();
				if (!StringUtil.vO(tableName))
				{
					if (sb.I() != 0)
						sb.NM('.');
					sb.NM(open).NM(SqlQuoter.WG(tableName)).NM(close);
				}

				string generated = sb.ToString();
				return generated;
			}
		}
	}
}
