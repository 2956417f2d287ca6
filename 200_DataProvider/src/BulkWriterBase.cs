using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace DataProvider {
	/// <summary>
	/// The util class to load data into database.
	/// </summary>
	abstract class BulkWriterBase {
		#region Variants of BulkWriterBase.

		/// <summary>
		/// The variant to indicate the adapter uses the batch size for updates.
		/// </summary>
		protected bool UpdateEnabled;

		/// <summary>
		/// The <see cref="T:DataAccessBase"/> instance.
		/// </summary>
		protected internal DataAccessBase Connection;

		/// <summary>
		/// The <see cref="T:Logger"/> instance.
		/// </summary>
		protected internal Logger LogWriter;

		/// <summary>
		/// The level to log with the <see cref="T:Logger"/> instance.
		/// </summary>
		protected internal int LogLevel;

		/// <summary>
		/// The retriever to fetch schema for the target database table.
		/// </summary>
		protected internal TableWriter Settings;

		/// <summary>
		/// The cache to record the processed key columns.
		/// </summary>
		protected internal KeyValueMap<string, object> Cache;

		/// <summary>
		/// The interceptor that changes how values are converted.
		/// </summary>
		protected internal ArrayBulkWriter Interceptor;

		/// <summary>
		/// The converter holding the culture info for date time data.
		/// </summary>
		protected internal ValueConverter3 Culture;
		#endregion

		#region Methods of BulkWriterBase.

		/// <summary>
		/// Execute the operation and get the result.
		/// </summary>
		/// <param name="reader">The reader reads data from source.</param>
		/// <param name="meta">The meta data of the destination table.</param>
		/// <param name="columns">The columns information to transfer.</param>
		/// <param name="columnMatches">The array indicating the mapping relations of the source and database table column match.</param>
		/// <param name="options">The settings of transferring.</param>
		/// <returns>The result carrier of transferring operation.</returns>
		public abstract ResultBuffer Execute(ResultSet reader, QualifiedName meta, ConnectionSettings5[] columns, int[] columnMatches, QueryOptions options);

		/// <summary>
		/// Generates the command string to execute the operation. This method should be overrided.
		/// </summary>
		/// <param name="meta">The meta data of the destination table.</param>
		/// <param name="columns">The columns information to transfer.</param>
		/// <param name="columnMatches">The matches of columns with properties of same index. A column is not matched if the value of various attribute is -1.</param>
		/// <param name="options">The settings for this transfer action.</param>
		/// <returns>
		/// The executable command string.
		/// </returns>
		/// <remarks>
		/// This method is used by the <see cref="M:PrepareCommand"/> method.
		/// </remarks>
		protected internal abstract string BuildCommandText(QualifiedName meta, ConnectionSettings5[] columns, int[] columnMatches, QueryOptions options);
		#endregion

		#region Methods of BulkWriterBase for customization.

		/// <summary>
		/// Initializes with the mandatory instances.
		/// </summary>
		/// <param name="connection">The connection manager.</param>
		/// <param name="logWriter">The logger.</param>
		/// <param name="logLevel">The log level.</param>
		protected internal BulkWriterBase(DataAccessBase connection, Logger logWriter, int logLevel) {
			Connection = connection;
			LogWriter = logWriter;
			LogLevel = logLevel;
			this.UpdateEnabled = true;
		}

		/// <summary>
		/// Sets the <see cref="T:TableWriter"/> instance to get schema for the destination table.
		/// </summary>
		/// <param name="settings">The schema retriever.</param>
		public void SetSettings(TableWriter settings) {
			Settings = settings;
		}

		/// <summary>
		/// Sets whether the adapter uses the batch size for updates.
		/// </summary>
		/// <param name="enabled">True means the batch size is applied.</param>
		public void SetUpdateEnabled(bool enabled) {
			this.UpdateEnabled = enabled;
		}
		#endregion

		#region Methods for BulkWriterBase to be used.

		/// <summary>
		/// To execute the operation data load using a pre-cached DataTable, see <see cref="T:DataTable"/> class.
		/// </summary>
		/// <param name="command">The instance of <see cref="T:DbCommand"/> class.</param>
		/// <param name="dataTable">The DataTable instance cached.</param>
		/// <param name="reader">The reader reads data from source.</param>
		/// <param name="columns">The destination table columns.</param>
		/// <param name="columnMatches">The array indicating the mapping relations of the source and database table column match.</param>
		/// <param name="options">The settings of transferring.</param>
		/// <returns>The result carrier of transferring operation.</returns>
		protected internal ResultBuffer WriteBatch(DbCommand command, DataTable dataTable, ResultSet reader, ConnectionSettings5[] columns, int[] columnMatches, QueryOptions options) {
			ResultBuffer result = new ResultBuffer();
			int batchSize = options.BatchSize;
			int commitInterval = options.MaxRows;
			// The commit interval is raised to at least the batch size. For example, a batch size
			// of 500 with MaxRows 200 commits every 500 rows, and a non-positive MaxRows disables
			// periodic commits.
			if(commitInterval > 0 && commitInterval < batchSize) {
				commitInterval = batchSize;
			}
			ConnectionSettings5[] sourceColumns = reader.GetColumns();
			// Strings are only checked for length when style flag 2 is set, destination columns
			// exist and the dialect supports truncation.
			bool truncateStrings = options.HasStyleFlag(2) && columns != null && columns.Length > 0 && Connection.GetDialect().SupportsTruncation();
			DbTransaction transaction = Connection.GetTransaction();
			DbDataAdapter adapter = Connection.CreateDataAdapter();
			adapter.InsertCommand = command;
			Connection.SetCommandTimeout(adapter.InsertCommand, options.TimeoutSeconds);
			if(this.UpdateEnabled) {
				adapter.UpdateBatchSize = batchSize;
			}
			int matchedCount = 0;
			// Counts the matched columns. Each row's value array holds only matched columns, in
			// match order, so its length must equal the number of command parameters.
			for(int u = 0; u < columnMatches.Length; u++) {
				if(columnMatches[u] != -1) {
					matchedCount = matchedCount + 1;
				}
			}
			object[] values = new object[matchedCount];
			int[] sourceTypes = new int[matchedCount];
			int[] destTypes = new int[matchedCount];
			bool[] warned = null;
			Cache = new KeyValueMap<string, object>();
			int rowCount = 0;
			SqlBuilder keyBuilder = null;
			bool hasKeyColumns = HasAllowBatchColumn(columns);
			if(options.Visible && hasKeyColumns) {
				keyBuilder = new SqlBuilder();
			}
			// Sized by columns.Length but filled up to columnMatches.Length, so columnMatches must
			// not be longer than columns.
			int[] sourceIndexes = new int[columns.Length];
			for(int u = 0; u < columnMatches.Length; u++) {
				sourceIndexes[u] = SchemaUtilities.FindColumnIndex(reader.GetColumns(), columns[u].GetPassword(), options.Verbose);
			}
			ValueConverter[] converters = new ValueConverter[columnMatches.Length];
			for(int index = 0; index < columnMatches.Length; index++) {
				if(columnMatches[index] != -1) {
					// A converter is built only for matched columns. Unmatched slots stay null and
					// are skipped by the row loop.
					converters[index] = ValueConverterFactory.CreateConverter(sourceColumns[sourceIndexes[columnMatches[index]]], columns[columnMatches[index]], options, GetValueConverter(options.Collation));
				}
			}
			bool[] unsignedColumns = new bool[sourceColumns.Length];
			for(int u = 0; u < sourceColumns.Length; u++) {
				// SByte source columns and columns whose "isUnsigned" property is true are read
				// through a mapped type code, so their values are fetched as a wider type.
				unsignedColumns[u] = sourceColumns[u].GetPort() == (int)DbType.SByte || StringUtil.ToBoolean(sourceColumns[u].ResolveName("isUnsigned"), false);
			}
			try {
				try {
					long nextTime = 0L;
					long processTime = 0L;
					long commitTime = 0L;
					long totalNextTime = 0L;
					long totalProcessTime = 0L;
					long totalCommitTime = 0L;
					long now = 0L;
					long last = Clock.NowMillis();
					long commitStart;
					while(reader.Read()) {
						now = Clock.NowMillis();
						// Time spent inside reader.Read() since the last checkpoint is counted as
						// "Next time".
						nextTime = nextTime + (now - last);
						last = now;
						rowCount = rowCount + 1;
						// The cancellation check runs only on rows 1, 101, 201 and so on, to limit
						// tracker lookups.
						if(options.Prefix != null && (rowCount - 1) % 100 == 0 && !ProgressTracker2.IsRunning(options.Prefix)) {
							throw new Exception("Operation interrupted.");
						}
						if(options.Enabled) {
							// A transaction is opened lazily on the first row, and again on the
							// first row after each periodic commit.
							if(transaction == null) {
								transaction = BeginTransaction();
								if(LogWriter != null && LogLevel >= DataAccessBase.LogLevelVerbose) {
									LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), ResourceMessages.Format("Started transaction", new object[0]), new object[0]);
								}
							}
							if(adapter.InsertCommand != null) {
								// The transaction is reattached on every row because
								// CommitTransaction may replace it.
								adapter.InsertCommand.Transaction = transaction;
							}
						}
						SqlBuilder parameterLog = null;
						int valueIndex = 0;
						int keyCount = 0;
						bool hasKeyValue = false;
						for(int index = 0; index < columnMatches.Length; index++) {
							if(columnMatches[index] == -1) {
								continue;
							}
							int columnIndex = columnMatches[index];
							int sourceIndex = sourceIndexes[columnIndex];
							ConnectionSettings5 sourceColumn = sourceColumns[sourceIndex];
							object value = null;
							// Source and destination type codes are captured from the first row
							// only and reused for every later row.
							if(rowCount == 1) {
								sourceTypes[valueIndex] = sourceColumn.GetPort();
								destTypes[valueIndex] = columns[columnIndex].GetPort();
							}
							if(unsignedColumns[sourceIndex]) {
								value = reader.GetValue(sourceIndex, SchemaUtilities.MapTypeCode(sourceTypes[valueIndex]));
							} else {
								value = reader.GetValue(sourceIndex, sourceTypes[valueIndex]);
							}
							if(converters[index] != null) {
								value = converters[index].Convert(value, options);
							} else {
								// Fallback conversion. A value that fails to convert becomes
								// DBNull instead of failing the row.
								try {
									value = this.ConvertValue(value, sourceColumn, options);
								} catch(Exception) {
									if(LogWriter != null && LogLevel >= DataAccessBase.LogLevelDetail) {
										object[] args = new object[3];
										args[0] = value != null ? string.Concat(value) : "<NULL>";
										args[1] = sourceColumn.GetPassword();
										args[2] = sourceColumn.GetDataTypeName();
										LogWriter.Log(DataAccessBase.LogLevelDetail, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), ResourceMessages.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", args), new object[0]);
									}
									value = DBNull.Value;
								}
							}
							// Only string source types are length-checked here, and columns that
							// form part of the row key are never truncated or rejected.
							if(truncateStrings && value != null && value != DBNull.Value && (sourceTypes[valueIndex] == (int)DbType.String || sourceTypes[valueIndex] == (int)DbType.StringFixedLength) && !sourceColumn.AllowBatch()) {
								ConnectionSettings5 destColumn = columns[columnIndex];
								string text = value.ToString();
								bool[] truncated = new bool[1];
								truncated[0] = false;
								// GetRetryCount is used as the column size limit, where -1 or 0
								// means no limit.
								if(destColumn.GetRetryCount() != -1 && destColumn.GetRetryCount() != 0) {
									if(options.HasReadFlag(2)) {
										// The limit is divided by options.Step before truncation.
										// For example, a size of 100 with Step 4 gives a limit of
										// 25.
										value = Connection.TruncateUtf8(text, destColumn.GetRetryCount() / options.Step, truncated);
									} else {
										// The result is discarded here. The call only sets
										// truncated[0], so an oversize string can be reported
										// without being altered.
										Connection.TruncateUtf8(text, destColumn.GetRetryCount() / options.Step, truncated);
									}
								}
								if(truncated[0]) {
									if(LogWriter != null) {
										// The warned array is allocated lazily and indexed by
										// matched position, so each column is warned about only
										// once per load.
										if(warned == null) {
											warned = new bool[columns.Length];
										}
										if(!warned[index]) {
											warned[index] = true;
											if(LogLevel >= DataAccessBase.LogLevelWarning) {
												object[] parts = new object[9];
												parts[0] = "Warning: The size of data for the column '";
												parts[1] = destColumn.GetPassword();
												parts[2] = "' with size '";
												parts[3] = text.Length;
												parts[4] = "' is too large and ";
												parts[5] = !truncated[0] ? "may be" : "is";
												parts[6] = " truncated to '";
												parts[7] = destColumn.GetRetryCount();
												parts[8] = "'.";
												LogWriter.Log(DataAccessBase.LogLevelWarning, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), string.Concat(parts), new object[0]);
											}
										}
									}
									// Without read flag 2, scan flag 1 turns an oversize string
									// into an error that aborts the load.
									if(!options.HasReadFlag(2) && options.HasScanFlag(1)) {
										object[] parts = new object[5];
										parts[0] = "Warning: The size of string data for the column '";
										parts[1] = destColumn.GetPassword();
										parts[2] = "' with size '";
										parts[3] = text.Length;
										parts[4] = "' is too large.";
										throw new Exception(string.Concat(parts));
									}
								}
							} else if(value != null && value != DBNull.Value && sourceTypes[valueIndex] == (int)DbType.Binary && !sourceColumn.AllowBatch()) {
								ConnectionSettings5 destColumn = columns[columnIndex];
								if(destColumn.GetRetryCount() != -1 && destColumn.GetRetryCount() != 0 && value is byte[]) {
									byte[] bytes = (byte[])value;
									if(bytes.Length > destColumn.GetRetryCount()) {
										if(LogWriter != null) {
											if(warned == null) {
												warned = new bool[columns.Length];
											}
											if(!warned[index]) {
												warned[index] = true;
												if(LogLevel >= DataAccessBase.LogLevelWarning) {
													object[] parts = new object[7];
													parts[0] = "Warning: The size of data for the column '";
													parts[1] = destColumn.GetPassword();
													parts[2] = "' with size '";
													parts[3] = bytes.Length;
													parts[4] = "' is too large and may be truncated to '";
													parts[5] = destColumn.GetRetryCount();
													parts[6] = "'.";
													LogWriter.Log(DataAccessBase.LogLevelWarning, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), string.Concat(parts), new object[0]);
												}
											}
										}
										// Binary data follows the same rule, with read flag 8 as
										// the opt-out.
										if(!options.HasReadFlag(8) && options.HasScanFlag(1)) {
											object[] parts = new object[5];
											parts[0] = "Warning: The size of binary data for the column '";
											parts[1] = destColumn.GetPassword();
											parts[2] = "' with size '";
											parts[3] = bytes.Length;
											parts[4] = "' is too large.";
											throw new Exception(string.Concat(parts));
										}
										if(options.HasReadFlag(8)) {
											// The bytes are copied to the column size. For
											// example, 300 bytes with a size of 256 keep the first
											// 256 bytes.
											byte[] shortened = new byte[Math.Min(bytes.Length, destColumn.GetRetryCount())];
											Array.Copy(bytes, shortened, shortened.Length);
											value = shortened;
										}
									}
								}
							}
							if(sourceColumn.AllowBatch() && keyBuilder != null) {
								if(value != null && value != DBNull.Value) {
									if(value is DateTime) {
										// DateTime values use their Ticks so the key does not
										// depend on culture formatting. The '\0' separator keeps
										// adjacent key parts from running together.
										keyBuilder.Append((object)((DateTime)value).Ticks).Append('\0');
									} else {
										keyBuilder.Append(value.ToString()).Append('\0');
									}
									hasKeyValue = true;
								} else {
									keyBuilder.Append('\u0001');
								}
								// keyCount includes null key parts, which add a marker to the key
								// string.
								keyCount = keyCount + 1;
							}
							if(LogWriter != null && LogLevel >= DataAccessBase.LogLevelVerbose) {
								if(parameterLog == null) {
									parameterLog = new SqlBuilder();
								} else {
									parameterLog.Append(", ");
								}
								object[] args = new object[3];
								args[0] = sourceColumn.GetUnitName();
								args[1] = sourceTypes[valueIndex];
								args[2] = value != null ? SchemaUtilities.FormatValue(value, CultureInfo.InvariantCulture, StringUtil.DefaultDateFormat) : "<NULL>";
								parameterLog.Append(ResourceMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", args));
							}
							values[valueIndex] = value;
							valueIndex = valueIndex + 1;
						}
						// When every key part is null the key is cleared, so the row is never
						// treated as a duplicate.
						if(keyBuilder != null && !hasKeyValue) {
							keyBuilder.SetLength(0);
						}
						if(keyBuilder != null && keyBuilder.Length() > 0) {
							string key = keyBuilder.ToString();
							keyBuilder.SetLength(0);
							if(Cache.ContainsKey(key)) {
								// Duplicates are not counted, so batch and commit boundaries
								// follow accepted rows only.
								rowCount = rowCount - 1;
								// The duplicate's values are stored only when the row has non-key
								// columns. The array is cloned because it is reused for the next
								// row.
								if(values.Length > keyCount) {
									Cache.Put(key, values.Clone());
								}
								if(LogWriter != null && LogLevel >= DataAccessBase.LogLevelWarning) {
									LogWriter.Log(DataAccessBase.LogLevelWarning, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), "The current row with key = '" + key + "' is a duplicate.", new object[0]);
								}
								continue;
							}
							// A null value marks the first occurrence of a key.
							Cache.Put(key, null);
						}
						if(options.Strict) {
							// In Strict mode rows are buffered in the DataTable for the adapter.
							// Otherwise each row is executed immediately.
							this.AddRow(dataTable, values);
						} else {
							result.Append(this.ExecuteBatch(command, values));
						}
						if(options.Prefix != null) {
							ProgressTracker2.Increment(options.Prefix, 1L);
						}
						if(LogWriter != null && LogLevel >= DataAccessBase.LogLevelVerbose) {
							object[] args = new object[1];
							// parameterLog is non-null here only when at least one matched column
							// was visited, which requires columnMatches to have a match.
							args[0] = parameterLog.ToString();
							LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), ResourceMessages.Format("Prepared Parameters: {0}.", args), new object[0]);
						}
						// The adapter is flushed every batchSize accepted rows. A batchSize of 0
						// or less defers everything to the final flush.
						if(options.Strict && batchSize > 0 && rowCount % batchSize == 0) {
							commitStart = Clock.NowMillis();
							if(LogWriter != null) {
								LogWriter.Log(2, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()).WithPrefix(Connection.GetLogPrefix()), rowCount + " rows are being committed.", new object[0]);
							}
							result.Append(this.CommitAdapter(adapter, transaction, dataTable));
							now = Clock.NowMillis();
							commitTime = now - commitStart;
							// Resetting last keeps commit time out of the next processTime
							// measurement.
							last = now;
							if(LogWriter != null) {
								object[] parts = new object[10];
								parts[0] = rowCount;
								parts[1] = " rows are committed. Elapsed time: ";
								parts[2] = nextTime + processTime + commitTime;
								parts[3] = "ms, Next time: ";
								parts[4] = nextTime;
								parts[5] = "ms, Process time: ";
								parts[6] = processTime;
								parts[7] = "ms, Commit time: ";
								parts[8] = commitTime;
								parts[9] = "ms";
								LogWriter.Log(2, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), string.Concat(parts), new object[0]);
							}
							totalNextTime = totalNextTime + nextTime;
							totalProcessTime = totalProcessTime + processTime;
							totalCommitTime = totalCommitTime + commitTime;
							nextTime = 0L;
							processTime = 0L;
						}
						// Rows still buffered in the adapter are flushed before each periodic
						// commit, so the commit includes them.
						if(options.Enabled && commitInterval > 0 && rowCount % commitInterval == 0) {
							if(options.Strict && dataTable.Rows.Count > 0) {
								result.Append(this.CommitAdapter(adapter, transaction, dataTable));
							}
							CommitTransaction(ref transaction);
							if(LogWriter != null && LogLevel >= DataAccessBase.LogLevelVerbose) {
								LogWriter.Log(DataAccessBase.LogLevelVerbose, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), ResourceMessages.Format("Ended transaction", new object[0]), new object[0]);
							}
						}
						now = Clock.NowMillis();
						processTime = processTime + (now - last);
						last = now;
					}
					// The final flush writes any rows left over after the last full batch.
					if(options.Strict) {
						commitStart = Clock.NowMillis();
						if(LogWriter != null) {
							LogWriter.Log(2, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), rowCount + " rows are being committed.", new object[0]);
						}
						result.Append(this.CommitAdapter(adapter, transaction, dataTable));
						now = Clock.NowMillis();
						commitTime = now - commitStart;
						if(LogWriter != null) {
							object[] parts = new object[10];
							parts[0] = rowCount;
							parts[1] = " rows are committed. Elapsed time: ";
							parts[2] = nextTime + processTime + commitTime;
							parts[3] = "ms, Next time: ";
							parts[4] = nextTime;
							parts[5] = "ms, Process time: ";
							parts[6] = processTime;
							parts[7] = "ms, Commit time: ";
							parts[8] = commitTime;
							parts[9] = "ms";
							LogWriter.Log(2, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), string.Concat(parts), new object[0]);
						}
						totalNextTime = totalNextTime + nextTime;
						totalProcessTime = totalProcessTime + processTime;
						totalCommitTime = totalCommitTime + commitTime;
					}
					if(options.Enabled) {
						// Commits the remaining open transaction after the final flush.
						CommitTransaction(ref transaction);
					}
					if(LogWriter != null) {
						object[] parts = new object[9];
						parts[0] = "The transfer is finished. Elapsed time: ";
						parts[1] = totalNextTime + totalProcessTime + totalCommitTime;
						parts[2] = "ms, Next time: ";
						parts[3] = totalNextTime;
						parts[4] = "ms, Process time: ";
						parts[5] = totalProcessTime;
						parts[6] = "ms, Commit time: ";
						parts[7] = totalCommitTime;
						parts[8] = "ms";
						LogWriter.Log(2, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), string.Concat(parts), new object[0]);
					}
				} catch(Exception ex) {
					SqlBuilder details = new SqlBuilder();
					SqlBuilder message = new SqlBuilder();
					// The connection's last error message is preferred over the exception text,
					// because it carries the database-side cause.
					if(!StringUtil.IsNullOrEmpty(Connection.GetLastErrorMessage())) {
						details.Append(Connection.GetLastErrorMessage()).Append(Environment.NewLine);
						message.Append(Connection.GetLastErrorMessage());
					} else {
						details.Append("Failed to cache row [").Append((object)rowCount).Append("] ").Append(StringUtil.GetErrorMessage(ex)).Append(Environment.NewLine);
						message.Append("Failed to cache row [").Append((object)rowCount).Append("] ").Append(ex.Message);
					}
					details.Append("StackTrace:\r\n").Append(StringUtil.GetStackTrace(ex));
					result.Error = new Exception(message.ToString(), ex);
					if(options.Enabled) {
						// A rollback failure is only added to the log. The original error is still
						// the one thrown.
						try {
							RollbackTransaction(ref transaction);
						} catch(Exception rollbackError) {
							details.Append("Failed to rollback transaction ").Append(StringUtil.GetErrorMessage(rollbackError)).Append(Environment.NewLine);
						}
					}
					if(LogWriter != null) {
						LogWriter.Log(0, LogEntry.SqlBulkLog.WithPrefix(Connection.GetLogPrefix()), details.ToString(), new object[0]);
					}
					throw result.Error;
				}
			} finally {
				// Runs on success and failure alike, so the DataTable passed in cannot be reused
				// after this call.
				dataTable.Dispose();
				Connection.ReleaseDataAdapter(adapter);
			}
			return result;
		}

		/// <summary>
		/// Gets the <see cref="T:DbCommand"/> instance to execute the data load.
		/// </summary>
		/// <param name="meta">The meta information of the destination table.</param>
		/// <param name="columns">The destination table columns.</param>
		/// <param name="columnMatches">The array mapping the source to destination columns.</param>
		/// <param name="dataTable">A DataTable instance for caching.</param>
		/// <param name="options">Custom settings.</param>
		/// <returns>
		/// The command object will be executed to load data into database.
		/// </returns>
		/// <remarks>
		/// This method uses the command string generated by <see cref="M:BuildCommandText"/> method.
		/// </remarks>
		protected internal virtual DbCommand PrepareCommand(QualifiedName meta, ConnectionSettings5[] columns, int[] columnMatches, out DataTable dataTable, QueryOptions options) {
			string commandText = BuildCommandText(meta, columns, columnMatches, options);
			if(LogWriter != null) {
				object[] args = new object[1];
				args[0] = commandText;
				LogWriter.Log(4, LogEntry.ExecOriginLog.WithPrefix(Connection.GetLogPrefix()), "Preparing statement: [{0}].", args);
			}
			NameCaseOptions nameOptions = Connection.GetNameOptions();
			DbCommand command = Connection.GetConnection().CreateCommand();
			command.CommandText = commandText;
			command.UpdatedRowSource = UpdateRowSource.None;
			dataTable = new DataTable();
			bool supportsPrepare = Connection.CreateCapabilities().SupportsPrepare;
			for(int index = 0; index < columns.Length; index++) {
				if(columnMatches[index] != -1) {
					ConnectionSettings5 column = columns[columnMatches[index]];
					DbParameter parameter = command.CreateParameter();
					parameter.SourceColumn = column.GetPassword();
					parameter.DbType = (DbType)column.GetPort();
					// Parameter names use the index of the columns array, not the matched
					// position, so unmatched columns leave gaps. For example, matches at 0 and 2
					// give p1 and p3.
					parameter.ParameterName = supportsPrepare ? "p" + (index + 1) : new ValueExpression("@p" + (index + 1)).QuoteName(nameOptions);
					command.Parameters.Add(parameter);
					// The DataTable column name must equal SourceColumn so the adapter can bind
					// each parameter to its column.
					dataTable.Columns.Add(new DataColumn(column.GetPassword(), typeof(object)));
				}
			}
			if(Connection.CreateCapabilities().SupportsPrepare) {
				command.Prepare();
			}
			return command;
		}

		/// <summary>
		/// Adds a row of data to the DataTable instance.
		/// </summary>
		/// <param name="dataTable">The DataTable instance.</param>
		/// <param name="dataRow">object array denotes the row.</param>
		protected internal virtual void AddRow(DataTable dataTable, object[] dataRow) {
			dataTable.Rows.Add(dataRow);
		}

		/// <summary>
		/// Commit the given DataTable to the database.
		/// </summary>
		/// <param name="adapter">The instance of <see cref="T:DbDataAdapter"/> class.</param>
		/// <param name="transaction">The transaction associated.</param>
		/// <param name="dataTable">The DataTable instance cached data to commit.</param>
		/// <returns>The result carrier of committing.</returns>
		protected internal virtual ResultBuffer CommitAdapter(DbDataAdapter adapter, DbTransaction transaction, DataTable dataTable) {
			ResultBuffer result = new ResultBuffer();
			try {
				result.Count = adapter.Update(dataTable);
			} finally {
				// Rows are cleared even when Update throws, so a failed batch is not resent.
				dataTable.Rows.Clear();
			}
			return result;
		}

		/// <summary>
		/// Initializes the transaction for the purpose of committing operations by times.
		/// </summary>
		/// <returns>The DbTransaction instance initialized.</returns>
		protected internal DbTransaction BeginTransaction() {
			Connection.BeginTransaction();
			DbTransaction transaction = Connection.GetTransaction();
			return transaction;
		}

		/// <summary>
		/// Commit current batch operations and gets the transaction for subsequent ones.
		/// </summary>
		/// <param name="transaction">The transaction instance associated.</param>
		protected internal void CommitTransaction(ref DbTransaction transaction) {
			Connection.Commit();
			// Connection.Commit may leave no transaction open. The returned transaction, or null,
			// tells the caller to begin a new one.
			transaction = Connection.GetTransaction();
		}

		/// <summary>
		/// Rolls back current batch operations and gets the transaction for subsequent ones.
		/// </summary>
		/// <param name="transaction">The transaction instance associated.</param>
		protected internal void RollbackTransaction(ref DbTransaction transaction) {
			Connection.Rollback();
			transaction = Connection.GetTransaction();
		}

		/// <summary>
		/// Converts the given object to the value of the column type.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="column">The meta information of the column to retrieved data of.</param>
		/// <param name="options">The settings for load into database.</param>
		/// <returns>The converted value.</returns>
		protected internal object ConvertValue(object value, ConnectionSettings5 column, QueryOptions options) {
			int flags = 0;
			if(options.HasReadFlag(4)) {
				flags = DataAccessBase.ConvertStrict;
			}
			if(this.Interceptor != null) {
				flags |= DataAccessBase.ConvertIntercepted;
			}
			object result = Connection.ConvertValue(value, column.GetPort(), flags);
			return result;
		}

		/// <summary>
		/// Executes a DbCommand instance with the prepared parameter values.
		/// </summary>
		/// <param name="command">The DbCommand instance.</param>
		/// <param name="parameterValues">The object values corresponding to DbCommand instance.</param>
		/// <returns>The result carrier.</returns>
		protected internal ResultBuffer ExecuteBatch(DbCommand command, object[] parameterValues) {
			for(int index = 0; index < parameterValues.Length; index++) {
				command.Parameters[index].Value = parameterValues[index];
			}
			ResultBuffer result = new ResultBuffer();
			result.Count = command.ExecuteNonQuery();
			return result;
		}

		/// <summary>
		/// Gets the key value combinations.
		/// </summary>
		/// <returns>The property of the cache.</returns>
		protected internal KeyValueMap<string, object> GetCache() {
			KeyValueMap<string, object> cache = Cache;
			return cache;
		}

		private bool HasAllowBatchColumn(ConnectionSettings5[] columns) {
			if(columns != null) {
				for(int index = 0; index < columns.Length; index++) {
					if(columns[index].AllowBatch()) {
						return true;
					}
				}
			}
			return false;
		}

		private ValueConverter3 GetValueConverter(string cultureName) {
			if(Culture == null) {
				// The culture converter is created once, on first use. Later calls ignore
				// cultureName.
				Culture = ValueConverter3.Default.Clone();
				Culture.SetCulture(new CultureInfo(cultureName));
			}
			return Culture;
		}
		#endregion
	}
}
