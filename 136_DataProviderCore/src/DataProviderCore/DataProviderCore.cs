/*
 * Inserts rows read from a RawResultReader into a database through a parameterised DbCommand. A
 * subclass supplies BuildSql and Execute; CreateInsertCommand turns the SQL into a command plus a
 * DataTable with matching columns. TransferRows then reads each source row, converts or transforms
 * each mapped value, checks string and binary sizes, and skips rows whose key was already seen. It
 * then either buffers the row in the table for DbDataAdapter batch updates or runs the insert at
 * once. Transactions, batch flushes and commits are counted in inserted rows, and any failure
 * rolls back, logs and rethrows.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
namespace DataProviderCore
{
	internal sealed class ColumnMapping
	{
		public ColumnInfo Source;
		public ColumnInfo Target;
		/// <summary>
		/// Bit set tested by HasOption; for example Options 5 gives true for option 4 and false for
		/// option 2.
		/// </summary>
		public int Options;
		public ColumnMapping(ColumnInfo source, ColumnInfo target, int options)
		{
			this.Source = source;
			this.Target = target;
			this.Options = options;
		}
		public bool HasOption(int option)
		{
			return (this.Options & option) > 0;
		}
	}
}
namespace DataProviderCore
{
	internal abstract class BatchWriterBase
	{
		/// <summary>
		/// True by default; when SetBatching turns it off, TransferRows leaves the adapter's
		/// UpdateBatchSize unset.
		/// </summary>
		protected bool batching;
		protected internal DbProvider Provider;
		protected internal TraceWriter logger;
		protected internal int logLevel;
		protected internal TransferContext context;
		/// <summary>
		/// Holds one entry per distinct row key seen during a TransferRows call, replaced at the
		/// start of each call and exposed through GetPendingRows.
		/// </summary>
		protected internal ContextVariableMap<string, object> pendingRows;
		/// <summary>
		/// Only checked for null: ConvertValue adds DbProvider.bay to its conversion flags when a
		/// converter is set.
		/// </summary>
		protected internal ValueConverter converter;
		/// <summary>
		/// Created once by GetFormatter and reused for every later call.
		/// </summary>
		protected internal CultureFormatter formatter;
		public abstract TransferResult Execute(RawResultReader reader, QueryTemplate query, ColumnInfo[] columns, int[] columnMap, TransferOptions options);
		protected internal abstract string BuildSql(QueryTemplate query, ColumnInfo[] columns, int[] columnMap, TransferOptions options);
		protected internal BatchWriterBase(DbProvider provider, TraceWriter logger, int logLevel)
		{
			this.Provider = provider;
			this.logger = logger;
			this.logLevel = logLevel;
			this.batching = true;
		}
		public void SetContext(TransferContext context)
		{
			this.context = context;
		}
		public void SetBatching(bool batching)
		{
			this.batching = batching;
		}
		protected internal TransferResult TransferRows(DbCommand command, DataTable table, RawResultReader reader, ColumnInfo[] columns, int[] columnMap, TransferOptions options)
		{
			TransferResult result = new TransferResult();
			// A commit interval that is positive but smaller than the batch size is raised to the
			// batch size; for example t = 500 and b = 200 give a commit every 500 rows, while b =
			// 0 disables mid-transfer commits.
			int batchSize = options.t;
			int commitInterval = options.b;
			bool flag;
			if (commitInterval > 0)
			{
				flag = commitInterval >= batchSize;
			}
			else
			{
				flag = true;
			}
			if (!flag)
			{
				commitInterval = batchSize;
			}
			ColumnInfo[] sourceColumns = reader.Mh();
			bool flag2;
			if (!options.C(2))
			{
				flag2 = false;
			}
			else
			{
				if (columns == null)
				{
					flag2 = false;
				}
				else
				{
					if (columns.Length <= 0)
					{
						flag2 = false;
					}
					else
					{
						// String size checks need option C(2), a non-empty target column array and
						// the provider's MF() capability.
						flag2 = this.Provider.mJ().MF();
					}
				}
			}
			bool checkStringSize = flag2;
			// Starts from the provider's current transaction; when it is null and option k is set,
			// a transaction is begun before the first row.
			DbTransaction transaction = this.Provider.wo();
			DbDataAdapter adapter = this.Provider.nE();
			adapter.InsertCommand = command;
			this.Provider.ww(adapter.InsertCommand, options.s);
			flag = this.batching;
			if (flag)
			{
				adapter.UpdateBatchSize = batchSize;
			}
			// Counts the columnMap entries that are not -1; the values and type arrays hold only
			// mapped columns, in columnMap order, which is also the order CreateInsertCommand adds
			// parameters in.
			int mappedCount = 0;
			int index = 0;
			flag = index < columnMap.Length;
			while (flag)
			{
				flag = columnMap[index] == -1;
				if (!flag)
				{
					mappedCount++;
				}
				index++;
				flag = index < columnMap.Length;
			}
			object[] values = new object[mappedCount];
			int[] sourceTypes = new int[mappedCount];
			int[] targetTypes = new int[mappedCount];
			bool[] warned = null;
			this.pendingRows = new ContextVariableMap<string, object>();
			int rowCount = 0;
			PathCursor keyBuilder = null;
			// The key builder exists only when option bjg is set and at least one target column
			// has Cb() true; otherwise no duplicate detection takes place.
			bool hasKeys = this.HasKeyColumns(columns);
			bool flag5;
			if (options.bjg)
			{
				flag5 = !hasKeys;
			}
			else
			{
				flag5 = true;
			}
			flag = flag5;
			if (!flag)
			{
				keyBuilder = new PathCursor();
			}
			// Maps each target column, through its X() value and option e, to a position in the
			// reader's columns; later lookups go columnMap entry → target index → sourceIndexes →
			// source column.
			int[] sourceIndexes = new int[columns.Length];
			index = 0;
			flag = index < columnMap.Length;
			while (flag)
			{
				sourceIndexes[index] = DbValueHelper.t(reader.Mh(), columns[index].X(), options.e);
				index++;
				flag = index < columnMap.Length;
			}
			// One transformer per mapped position, built against that column's source and target;
			// a null transformer means the value goes through ConvertValue instead.
			ValueTransformer[] transformers = new ValueTransformer[columnMap.Length];
			int columnIndex = 0;
			flag = columnIndex < columnMap.Length;
			while (flag)
			{
				flag = columnMap[columnIndex] == -1;
				if (!flag)
				{
					transformers[columnIndex] = TransformFactory.m(sourceColumns[sourceIndexes[columnMap[columnIndex]]], columns[columnMap[columnIndex]], options, this.GetFormatter(options.bje));
				}
				columnIndex++;
				flag = columnIndex < columnMap.Length;
			}
			// Source columns with type code 14 are always read as unsigned; any other column is
			// unsigned only when its "isUnsigned" property reads as true, defaulting to false.
			bool[] unsignedColumns = new bool[sourceColumns.Length];
			index = 0;
			flag = index < sourceColumns.Length;
			while (flag)
			{
				bool flag6;
				if (sourceColumns[index].L() == 14)
				{
					flag6 = StringUtil.oh(sourceColumns[index].ST("isUnsigned"), false);
				}
				else
				{
					flag6 = true;
				}
				flag = flag6;
				if (!flag)
				{
					unsignedColumns[index] = true;
				}
				else
				{
					unsignedColumns[index] = StringUtil.oh(sourceColumns[index].ST("isUnsigned"), false);
				}
				index++;
				flag = index < sourceColumns.Length;
			}
			try
			{
				// nextTime measures time spent waiting on reader.MQ(), processTime the work on
				// each row, and commitTime the last adapter flush; the per-batch counters are
				// added to the totals at each flush and then reset.
				long nextTime = 0L;
				long processTime = 0L;
				long commitTime = 0L;
				long totalNextTime = 0L;
				long totalProcessTime = 0L;
				long totalCommitTime = 0L;
				long now = 0L;
				long lastTick = TickClock.D();
				while (reader.MQ())
				{
					now = TickClock.D();
					nextTime += now - lastTick;
					lastTick = now;
					rowCount++;
					bool flag7;
					// The interrupt check runs on rows 1, 101, 201 and so on; a false result stops
					// the transfer with an exception, which the catch block below wraps and
					// rethrows.
					if (options.bja != null && (rowCount - 1) % 100 == 0)
					{
						flag7 = InterruptHelper.k(options.bja);
					}
					else
					{
						flag7 = true;
					}
					flag = flag7;
					if (!flag)
					{
						throw new Exception("Operation interrupted.");
					}
					// Option k wraps the transfer in transactions; the insert command is bound on
					// every row so it follows the transaction that the last commit left in place.
					flag = options.k;
					if (flag)
					{
						flag = transaction == null;
						if (flag)
						{
							transaction = this.BeginTransaction();
							bool flag8;
							if (this.logger != null)
							{
								flag8 = this.logLevel < DbProvider.bbb;
							}
							else
							{
								flag8 = true;
							}
							flag = flag8;
							if (!flag)
							{
								this.logger.l(DbProvider.bbb, TraceFactory.Y.wK(this.Provider.wR()), MessageFormatter.D("Started transaction", new object[0]), new object[0]);
							}
						}
						flag = adapter.InsertCommand != null;
						if (flag)
						{
							adapter.InsertCommand.Transaction = transaction;
						}
					}
					PathCursor parameterLog = null;
					int valueIndex = 0;
					int keyCount = 0;
					bool hasKeyValue = false;
					columnIndex = 0;
					flag = columnIndex < columnMap.Length;
					while (flag)
					{
						flag = columnMap[columnIndex] == -1;
						if (!flag)
						{
							ColumnInfo column = sourceColumns[sourceIndexes[columnMap[columnIndex]]];
							object obj = null;
							// Source and target type codes are read on the first row and reused
							// for every later row.
							flag = rowCount == 1;
							if (flag)
							{
								sourceTypes[valueIndex] = column.L();
								targetTypes[valueIndex] = columns[columnMap[columnIndex]].L();
							}
							flag = unsignedColumns[sourceIndexes[columnMap[columnIndex]]];
							if (flag)
							{
								// Unsigned source columns are read with the type code that
								// DbValueHelper.D derives from the source type.
								obj = reader.wR(sourceIndexes[columnMap[columnIndex]], DbValueHelper.D(sourceTypes[valueIndex]));
							}
							else
							{
								obj = reader.wR(sourceIndexes[columnMap[columnIndex]], sourceTypes[valueIndex]);
							}
							flag = transformers[columnIndex] != null;
							if (flag)
							{
								obj = transformers[columnIndex].wK(obj, options);
							}
							else
							{
								try
								{
									obj = this.ConvertValue(obj, column, options);
								}
								catch (Exception)
								{
									bool flagLog;
									if (this.logger != null)
									{
										flagLog = this.logLevel < DbProvider.baz;
									}
									else
									{
										flagLog = true;
									}
									flag = flagLog;
									if (!flag)
									{
										this.logger.l(DbProvider.baz, TraceFactory.Y.wK(this.Provider.wR()), MessageFormatter.D("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new object[]
										{
											(obj != null) ? string.Concat(obj) : "<NULL>",
											column.X(),
											column.g()
										}), new object[0]);
									}
									// A value that fails conversion is logged and stored as
									// DBNull, so one bad value does not stop the row.
									obj = DBNull.Value;
								}
							}
							bool flag9;
							// The string size check applies to non-null values of source type 16
							// or 23 in columns whose Cb() is false.
							if (checkStringSize && obj != null && obj != DBNull.Value && (sourceTypes[valueIndex] == 16 || sourceTypes[valueIndex] == 23))
							{
								flag9 = column.Cb();
							}
							else
							{
								flag9 = true;
							}
							flag = flag9;
							if (!flag)
							{
								ColumnInfo target = columns[columnMap[columnIndex]];
								string text = obj.ToString();
								bool[] truncated = new bool[1];
								// A target size of -1 or 0 skips the measurement, so truncated
								// stays false and nothing is logged or thrown.
								flag = (target.i() != -1 && target.i() != 0);
								if (flag)
								{
									// The size passed to aZ is the target size divided by option
									// o; for example size 100 with o = 2 gives a limit of 50. With
									// option U(2) the shortened text replaces the value, otherwise
									// aZ only reports whether truncation would occur.
									flag = options.U(2);
									if (flag)
									{
										obj = this.Provider.aZ(text, target.i() / options.o, truncated);
									}
									else
									{
										this.Provider.aZ(text, target.i() / options.o, truncated);
									}
								}
								flag = truncated[0];
								if (flag)
								{
									flag = this.logger != null;
									if (flag)
									{
										// The warned array is created on the first oversize value,
										// and each column is logged at most once per transfer.
										flag = warned == null;
										if (flag)
										{
											warned = new bool[columns.Length];
										}
										flag = !warned[columnIndex];
										if (flag)
										{
											warned[columnIndex] = true;
											flag = this.logLevel < DbProvider.bba;
											if (!flag)
											{
												this.logger.l(DbProvider.bba, TraceFactory.Y.wK(this.Provider.wR()), "Warning: The size of data for the column '" + target.X() + "' with size '" + text.Length + "' is too large and " + ((!truncated[0]) ? "may be" : "is") + " truncated to '" + target.i() + "'.", new object[0]);
											}
										}
									}
									// Without U(2), option m(1) turns an oversize string into an
									// error that aborts the transfer.
									flag = (!options.U(2) && options.m(1));
									if (flag)
									{
										throw new Exception(string.Concat(new object[]
										{
											"Warning: The size of string data for the column '",
											target.X(),
											"' with size '",
											text.Length,
											"' is too large."
										}));
									}
								}
							}
							else
							{
								bool flag10;
								if (obj != null && obj != DBNull.Value && (sourceTypes[valueIndex] == 1 || sourceTypes[valueIndex] == 1 || sourceTypes[valueIndex] == 1))
								{
									flag10 = column.Cb();
								}
								else
								{
									flag10 = true;
								}
								flag = flag10;
								if (!flag)
								{
									ColumnInfo target = columns[columnMap[columnIndex]];
									flag = (target.i() != -1 && target.i() != 0);
									if (flag)
									{
										flag = (obj is byte[]);
										if (flag)
										{
											byte[] bytes = (byte[])obj;
											flag = (bytes.Length > target.i());
											if (flag)
											{
												flag = this.logger != null;
												if (flag)
												{
													flag = warned == null;
													if (flag)
													{
														warned = new bool[columns.Length];
													}
													flag = !warned[columnIndex];
													if (flag)
													{
														warned[columnIndex] = true;
														flag = this.logLevel < DbProvider.bba;
														if (!flag)
														{
															this.logger.l(DbProvider.bba, TraceFactory.Y.wK(this.Provider.wR()), "Warning: The size of data for the column '" + target.X() + "' with size '" + bytes.Length + "' is too large and may be truncated to '" + target.i() + "'.", new object[0]);
														}
													}
												}
												// Without U(8), option m(1) turns oversize binary
												// data into an error that aborts the transfer; with
												// U(8) the bytes are cut to the target size instead.
												flag = (!options.U(8) && options.m(1));
												if (flag)
												{
													throw new Exception(string.Concat(new object[]
													{
														"Warning: The size of binary data for the column '",
														target.X(),
														"' with size '",
														bytes.Length,
														"' is too large."
													}));
												}
												flag = options.U(8);
												if (flag)
												{
													// Keeps the leading bytes; for example 300 bytes
													// into a column of size 256 leaves the first 256.
													byte[] shortened = new byte[Math.Min(bytes.Length, target.i())];
													Array.Copy(bytes, shortened, shortened.Length);
													obj = shortened;
												}
											}
										}
									}
								}
							}
							// Key parts are the column values joined with '\0' separators.
							// DateTime values use Ticks, so the key does not depend on how the
							// culture formats dates. Null and DBNull add a marker to the key and
							// are still counted in keyCount.
							flag = column.Cb();
							if (flag)
							{
								flag = (keyBuilder != null);
								if (flag)
								{
									flag = (obj != null);
									if (flag)
									{
										flag = (obj != DBNull.Value);
										if (flag)
										{
											flag = (obj is DateTime);
											if (flag)
											{
												PathCursor keyPart = keyBuilder;
												DateTime dateTime = (DateTime)obj;
												keyPart.ch(dateTime.Ticks).ch('\0');
											}
											else
											{
												keyBuilder.ch(obj.ToString()).ch('\0');
											}
											hasKeyValue = true;
										}
									}
									if (obj == null || obj == DBNull.Value)
									{
										keyBuilder.ch('\u0001');
									}
									// keyCount counts key columns, null ones included, and is
									// later compared with the number of values to see whether the
									// row holds any non-key data.
									keyCount++;
								}
							}
							// The parameter description is built only when the logger accepts
							// level bbb, so no string work is done otherwise.
							flag = (this.logger != null) ? (this.logLevel < DbProvider.bbb) : true;
							if (!flag)
							{
								flag = (parameterLog == null);
								if (flag)
								{
									parameterLog = new PathCursor();
								}
								else
								{
									parameterLog.ch(", ");
								}
								parameterLog.ch(MessageFormatter.D("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[]
								{
									column.pv(),
									sourceTypes[valueIndex],
									(obj != null) ? DbValueHelper.P(obj, CultureInfo.InvariantCulture, StringUtil.M) : "<NULL>"
								}));
							}
							// The values array is reused for every row, so anything kept past this
							// row needs a copy.
							values[valueIndex] = obj;
							valueIndex++;
						}
						columnIndex++;
						flag = columnIndex < columnMap.Length;
					}
					// If every key part of a row was null, the key is cleared and the row is always
					// inserted, never treated as a duplicate.
					if (keyBuilder != null && !hasKeyValue)
					{
						keyBuilder.A(0);
					}
					// A non-empty key is compared with the keys already seen in this transfer.
					flag = (keyBuilder != null) ? (keyBuilder.i() <= 0) : true;
					if (!flag)
					{
						string key = keyBuilder.ToString();
						// The builder is emptied so the next row's key starts fresh.
						keyBuilder.A(0);
						flag = this.pendingRows.ContainsKey(key);
						if (flag)
						{
							// A duplicate is not inserted, and rowCount is lowered so that batch
							// and commit counts count only inserted rows.
							rowCount--;
							flag = (values.Length > keyCount);
							if (flag)
							{
								// When the row has columns beyond its key, a copy of its values is
								// recorded under the key; Clone is needed because the values array
								// is overwritten by the next row.
								this.pendingRows.D(key, values.Clone());
							}
							flag = ((this.logger != null) ? (this.logLevel < DbProvider.bba) : true);
							if (!flag)
							{
								this.logger.l(DbProvider.bba, TraceFactory.Y.wK(this.Provider.wR()), "The current row with key = '" + key + "' is a duplicate.", new object[0]);
							}
							continue;
						}
						// The first row with a key is recorded with a null value and inserted
						// normally.
						this.pendingRows.D(key, null);
					}
					// Option a buffers rows in the DataTable for adapter batch updates; otherwise
					// each row is inserted at once and its result added to the total.
					flag = options.a;
					if (flag)
					{
						this.AddDataRow(table, values);
					}
					else
					{
						result.D(this.ExecuteInsert(command, values));
					}
					flag = options.bja != null;
					if (flag)
					{
						InterruptHelper.r(options.bja, 1L);
					}
					flag = ((this.logger != null) ? (this.logLevel < DbProvider.bbb) : true);
					if (!flag)
					{
						this.logger.l(DbProvider.bbb, TraceFactory.Y.wK(this.Provider.wR()), MessageFormatter.D("Prepared Parameters: {0}.", new object[]
						{
							parameterLog.ToString()
						}), new object[0]);
					}
					// With buffering, the table is flushed each time the inserted row count
					// reaches a multiple of the batch size; for example batch size 500 flushes at
					// rows 500, 1000 and so on.
					flag = (options.a && batchSize > 0 && rowCount % batchSize == 0);
					if (flag)
					{
						long commitStart = TickClock.D();
						flag = (this.logger != null);
						if (flag)
						{
							this.logger.l(2, TraceFactory.Y.wK(this.Provider.wR()).wK(this.Provider.wR()), string.Concat(new object[]
							{
								rowCount,
								" rows are being committed."
							}), new object[0]);
						}
						result.D(this.UpdateAdapter(adapter, transaction, table));
						now = TickClock.D();
						commitTime = now - commitStart;
						// lastTick is moved past the flush so that commit time is not counted
						// again in processTime.
						lastTick = now;
						flag = (this.logger != null);
						if (flag)
						{
							this.logger.l(2, TraceFactory.Y.wK(this.Provider.wR()), string.Concat(new object[]
							{
								rowCount,
								" rows are committed. Elapsed time: ",
								nextTime + processTime + commitTime,
								"ms, Next time: ",
								nextTime,
								"ms, Process time: ",
								processTime,
								"ms, Commit time: ",
								commitTime,
								"ms"
							}), new object[0]);
						}
						totalNextTime += nextTime;
						totalProcessTime += processTime;
						totalCommitTime += commitTime;
						nextTime = 0L;
						processTime = 0L;
					}
					// Buffered rows are flushed before the commit so they are written inside the
					// transaction that is being committed.
					flag = (options.k && commitInterval > 0 && rowCount % commitInterval == 0);
					if (flag)
					{
						if (options.a && table.Rows.Count > 0)
						{
							result.D(this.UpdateAdapter(adapter, transaction, table));
						}
						this.CommitTransaction(ref transaction);
						flag = (this.logger != null);
						if (flag)
						{
							flag = (this.logLevel < DbProvider.bbb);
							if (!flag)
							{
								this.logger.l(DbProvider.bbb, TraceFactory.Y.wK(this.Provider.wR()), MessageFormatter.D("Ended transaction", new object[0]), new object[0]);
							}
						}
					}
					now = TickClock.D();
					processTime += now - lastTick;
					lastTick = now;
				}
				// Flushes the rows left over after the last full batch; UpdateAdapter empties the
				// table in any case.
				flag = options.a;
				if (flag)
				{
					long commitStart = TickClock.D();
					flag = (this.logger != null);
					if (flag)
					{
						this.logger.l(2, TraceFactory.Y.wK(this.Provider.wR()), string.Concat(new object[]
						{
							rowCount,
							" rows are being committed."
						}), new object[0]);
					}
					result.D(this.UpdateAdapter(adapter, transaction, table));
					now = TickClock.D();
					commitTime = now - commitStart;
					flag = (this.logger != null);
					if (flag)
					{
						this.logger.l(2, TraceFactory.Y.wK(this.Provider.wR()), string.Concat(new object[]
						{
							rowCount,
							" rows are committed. Elapsed time: ",
							nextTime + processTime + commitTime,
							"ms, Next time: ",
							nextTime,
							"ms, Process time: ",
							processTime,
							"ms, Commit time: ",
							commitTime,
							"ms"
						}), new object[0]);
					}
					totalNextTime += nextTime;
					totalProcessTime += processTime;
					totalCommitTime += commitTime;
				}
				flag = options.k;
				if (flag)
				{
					// Commits whatever the last commit interval left open.
					this.CommitTransaction(ref transaction);
				}
				flag = (this.logger != null);
				if (flag)
				{
					this.logger.l(2, TraceFactory.Y.wK(this.Provider.wR()), string.Concat(new object[]
					{
						"The transfer is finished. Elapsed time: ",
						totalNextTime + totalProcessTime + totalCommitTime,
						"ms, Next time: ",
						totalNextTime,
						"ms, Process time: ",
						totalProcessTime,
						"ms, Commit time: ",
						totalCommitTime,
						"ms"
					}), new object[0]);
				}
			}
			catch (Exception ex2)
			{
				PathCursor details = new PathCursor();
				PathCursor message = new PathCursor();
				// The message uses the provider's own error text when it has one, otherwise the
				// row number and the exception message.
				flag = StringUtil.xf(this.Provider.L());
				if (!flag)
				{
					details.ch(this.Provider.L()).ch(Environment.NewLine);
					message.ch(this.Provider.L());
				}
				else
				{
					details.ch("Failed to cache row [").ch(rowCount).ch("] ").ch(StringUtil.iH(ex2)).ch(Environment.NewLine);
					message.ch("Failed to cache row [").ch(rowCount).ch("] ").ch(ex2.Message);
				}
				details.ch("StackTrace:\r\n").ch(StringUtil.iA(ex2));
				result.csj = new Exception(message.ToString(), ex2);
				flag = options.k;
				if (flag)
				{
					try
					{
						// A failed rollback is only added to the logged details, so the original
						// error is still what is thrown.
						this.RollbackTransaction(ref transaction);
					}
					catch (Exception ex3)
					{
						details.ch("Failed to rollback transaction ").ch(StringUtil.iH(ex3)).ch(Environment.NewLine);
					}
				}
				flag = (this.logger != null);
				if (flag)
				{
					this.logger.l(0, TraceFactory.Y.wK(this.Provider.wR()), details.ToString(), new object[0]);
				}
				// The exception stored in result.csj wraps the original one and is the exception
				// the caller receives.
				throw result.csj;
			}
			finally
			{
				// Runs on success and on failure, so the table is disposed and the adapter handed
				// back to the provider on every exit.
				table.Dispose();
				this.Provider.nP(adapter);
			}
			return result;
		}
		/// <summary>
		/// Builds the SQL through the subclass, then adds one parameter and one untyped DataTable
		/// column per mapped target column. The column name matches the parameter's SourceColumn,
		/// which is how adapter.Update fills parameters from buffered rows. Parameter numbers
		/// follow the position in the column array, not the count of mapped columns, so columnMap
		/// [0, -1, 2] gives p1 and p3.
		/// </summary>
		protected internal virtual DbCommand CreateInsertCommand(QueryTemplate query, ColumnInfo[] columns, int[] columnMap, out DataTable table, TransferOptions options)
		{
			string text = this.BuildSql(query, columns, columnMap, options);
			bool flag = this.logger != null;
			if (flag)
			{
				this.logger.l(4, TraceFactory.L.wK(this.Provider.wR()), "Preparing statement: [{0}].", new object[]
				{
					text
				});
			}
			SqlDialect dialect = this.Provider.nJ();
			DbCommand dbCommand = this.Provider.e().CreateCommand();
			dbCommand.CommandText = text;
			dbCommand.UpdatedRowSource = UpdateRowSource.None;
			table = new DataTable();
			bool plainNames = this.Provider.wQ().p;
			int index = 0;
			flag = (index < columns.Length);
			while (flag)
			{
				flag = (columnMap[index] == -1);
				if (!flag)
				{
					ColumnInfo column = columns[columnMap[index]];
					DbParameter dbParameter = dbCommand.CreateParameter();
					dbParameter.SourceColumn = column.X();
					// The column's type code is used directly as a DbType value.
					dbParameter.DbType = (DbType)column.L();
					// Without the provider's p flag, the name is "@p" plus the number, passed
					// through IdentifierQuoter for the provider's SQL dialect.
					dbParameter.ParameterName = (plainNames ? ("p" + (index + 1)) : new IdentifierQuoter("@p" + (index + 1)).i(dialect));
					dbCommand.Parameters.Add(dbParameter);
					table.Columns.Add(new DataColumn(column.X(), typeof(object)));
				}
				index++;
				flag = (index < columns.Length);
			}
			flag = this.Provider.wQ().p;
			if (flag)
			{
				// The command is prepared only when the provider's p flag is set, the same flag
				// that selects plain parameter names.
				dbCommand.Prepare();
			}
			return dbCommand;
		}
		protected internal virtual void AddDataRow(DataTable table, object[] values)
		{
			// DataRowCollection.Add copies the array into the new row, so the caller's reused
			// array can be overwritten afterwards.
			table.Rows.Add(values);
		}
		protected internal virtual TransferResult UpdateAdapter(DbDataAdapter adapter, DbTransaction transaction, DataTable table)
		{
			TransferResult result = new TransferResult();
			try
			{
				// Q holds the count that DbDataAdapter.Update reports for this flush.
				result.Q = adapter.Update(table);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// The table is emptied even when the update fails, so the next batch never sends
				// rows again.
				table.Rows.Clear();
			}
			return result;
		}
		/// <summary>
		/// Asks the provider to begin a transaction, then returns whatever the provider reports as
		/// its current one.
		/// </summary>
		protected internal DbTransaction BeginTransaction()
		{
			this.Provider.wY();
			DbTransaction result = this.Provider.wo();
			return result;
		}
		/// <summary>
		/// After the provider commits, the caller's variable is replaced with the provider's
		/// current transaction, which decides whether TransferRows begins a new one on the next
		/// row.
		/// </summary>
		protected internal void CommitTransaction(ref DbTransaction transaction)
		{
			this.Provider.wK();
			transaction = this.Provider.wo();
		}
		protected internal void RollbackTransaction(ref DbTransaction transaction)
		{
			this.Provider.wc();
			transaction = this.Provider.wo();
		}
		/// <summary>
		/// Builds the conversion flags from option U(4) and from whether a converter is set, then
		/// lets the provider convert the value to the column's type code. TransferRows passes the
		/// source column here.
		/// </summary>
		protected internal object ConvertValue(object value, ColumnInfo column, TransferOptions options)
		{
			int flags = 0;
			bool flag = options.U(4);
			if (flag)
			{
				flags = DbProvider.baw;
			}
			flag = (this.converter != null);
			if (flag)
			{
				flags |= DbProvider.bay;
			}
			return this.Provider.aK(value, column.L(), flags);
		}
		protected internal TransferResult ExecuteInsert(DbCommand command, object[] values)
		{
			// Values are assigned to parameters by position, so the values array must follow the
			// same order as the parameters added in CreateInsertCommand.
			int index = 0;
			while (index < values.Length)
			{
				command.Parameters[index].Value = values[index];
				index++;
			}
			return new TransferResult
			{
				Q = command.ExecuteNonQuery()
			};
		}
		protected internal ContextVariableMap<string, object> GetPendingRows()
		{
			return this.pendingRows;
		}
		private bool HasKeyColumns(ColumnInfo[] columns)
		{
			// A null array or one with no column whose Cb() is true gives false.
			bool result;
			bool flag = columns != null;
			if (flag)
			{
				int index = 0;
				bool flag2 = index < columns.Length;
				while (flag2)
				{
					flag = columns[index].Cb();
					if (flag)
					{
						result = true;
						return result;
					}
					index++;
					flag2 = (index < columns.Length);
				}
			}
			result = false;
			return result;
		}
		private CultureFormatter GetFormatter(string cultureName)
		{
			// The culture is read only on the first call; later calls return the cached formatter
			// whatever name they pass.
			bool flag = this.formatter == null;
			if (flag)
			{
				this.formatter = CultureFormatter.J.j();
				this.formatter.Sw(new CultureInfo(cultureName));
			}
			return this.formatter;
		}
	}
}
