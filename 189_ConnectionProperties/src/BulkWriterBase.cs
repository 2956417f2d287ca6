using System;
using System.Data.Common;
using System.Data;
using System.Globalization;

namespace ConnectionProperties {
	internal abstract class BulkWriterBase {
		protected bool BatchUpdates;

		protected internal DatabaseMetaDataBase Session;
		protected internal ILogSink2 Logger;
		protected internal int TraceLevel;
		protected internal SchemaFactory Options;
		protected internal ConfigMap<String, Object> RowsByKey;
		protected internal IDbWriter Transformer;
		protected internal QueryCommand Locale;

		public abstract AlterResult Transfer(QueryResult source, FilterBuilder dstTable, ColumnInfo[] dstColumns, int[] curColumnIndexes, CacheOptions request);

		protected internal abstract String BuildStatement(FilterBuilder dstTable, ColumnInfo[] dstColumns, int[] curColumnIndexes, CacheOptions request);

		protected internal BulkWriterBase(DatabaseMetaDataBase session, ILogSink2 logger, int traceLevel) {
			Session = session;
			Logger = logger;
			TraceLevel = traceLevel;
			BatchUpdates = true;
		}

		public void SetOptions(SchemaFactory options) {
			Options = options;
		}

		public void SetBatchUpdates(bool batchUpdates) {
			BatchUpdates = batchUpdates;
		}

		protected internal AlterResult BulkInsert(DbCommand command, DataTable dataTable, QueryResult source, ColumnInfo[] dstColumns, int[] curColumnIndexes, CacheOptions request) {
			AlterResult result = new AlterResult();
			int maxRows = request.BatchSize;
			int maxCommitedRows = request.MaxCommittedRows;
			bool useBatch = maxCommitedRows > 0 ? maxCommitedRows >= maxRows : true;
			if (!useBatch) {
				maxCommitedRows = maxRows;
			}
			ColumnInfo[] srcColumns = source.GetColumns();
			bool checkSize = request.HasCheckFlag(2) && dstColumns != null && dstColumns.Length > 0 ? Session.GetCapabilities().SupportsSizeCheck() : false;

			DbTransaction trans = Session.GetTransactionForExecute();
			DbDataAdapter adapter = Session.CreateDataAdapter();
			adapter.InsertCommand = command;
			Session.SetCommandTimeout(adapter.InsertCommand, request.CommandTimeout);
			if (BatchUpdates) {
				adapter.UpdateBatchSize = maxRows;
			}

			int valueCount = 0;
			for (int i = 0; i < curColumnIndexes.Length; i++) {
				if (curColumnIndexes[i] != -1) {
					valueCount++;
				}
			}
			Object[] curValues = new Object[valueCount];
			int[] localTypes = new int[valueCount];
			bool[] truncated = null;
			RowsByKey = new ConfigMap<String, Object>();
			int rowsTransferred = 0;
			SqlBuilder keyBuilder = null;
			bool hasKeyColumns = HasKeyColumns(dstColumns);
			if (request.DetectDuplicates && hasKeyColumns) {
				keyBuilder = new SqlBuilder();
			}

			int[] dsrcCids = new int[dstColumns.Length];
			for (int i = 0; i < curColumnIndexes.Length; i++) {
				dsrcCids[i] = TempTableHelper.FindColumn(source.GetColumns(), dstColumns[i].GetName(), request.IgnoreCase);
			}
			IValueRetriever[] converters = new IValueRetriever[curColumnIndexes.Length];
			for (int i = 0; i < curColumnIndexes.Length; i++) {
				if (curColumnIndexes[i] == -1) {
					continue;
				}
				converters[i] = ValueCastFactory.CreateCast(srcColumns[dsrcCids[curColumnIndexes[i]]], dstColumns[curColumnIndexes[i]], request, GetCulture(request.Locale));
			}

			bool[] valOverflows = new bool[srcColumns.Length];
			for (int i = 0; i < srcColumns.Length; i++) {
				if (srcColumns[i].GetDataType() == 14) {
					valOverflows[i] = true;
					continue;
				}
				valOverflows[i] = StringUtil2.ToBoolean(srcColumns[i].GetProperty("isUnsigned"), false);
			}

			try {
				try {
					long nextTime = 0;
					long processTime = 0;
					long commitTime = 0;
					long totalNextTime = 0;
					long totalProcessTime = 0;
					long totalCommitTime = 0;
					long newTime = 0;
					long startTime = Clock.GetTickCount();
					while (source.NextRow()) {
						newTime = Clock.GetTickCount();
						nextTime += (newTime - startTime);
						startTime = newTime;
						rowsTransferred++;

						// interrupt check
						if (request.Interrupter != null && (rowsTransferred - 1) % 100 == 0) {
							if (!CacheFileStore.CheckProgress(request.Interrupter)) {
								throw new Exception("Operation interrupted.");
							}
						}

						if (request.UseTransaction) {
							if (trans == null) {
								trans = BeginTransaction();
								if (Logger != null && TraceLevel >= DatabaseMetaDataBase.TraceInfo) {
									Logger.WriteLog(DatabaseMetaDataBase.TraceInfo, LogCategory.Write.WithContext(Session.GetLogContext()), ErrorFactory.Format("Started transaction", new Object[0]), new Object[0]);
								}
							}
							if (adapter.InsertCommand != null) {
								adapter.InsertCommand.Transaction = trans;
							}
						}

						SqlBuilder curTarget = null;
						int ccount = 0;
						int dcount = 0;
						bool hasKeyValue = false;
						for (int i = 0; i < curColumnIndexes.Length; i++) {
							if (curColumnIndexes[i] == -1) {
								continue;
							}
							ColumnInfo column = srcColumns[dsrcCids[curColumnIndexes[i]]];
							Object val = null;
							if (rowsTransferred == 1) {
								localTypes[ccount] = column.GetDataType();
							}
							if (valOverflows[dsrcCids[curColumnIndexes[i]]]) {
								val = source.GetValue(dsrcCids[curColumnIndexes[i]], TempTableHelper.ToUnsignedType(localTypes[ccount]));
							} else {
								val = source.GetValue(dsrcCids[curColumnIndexes[i]], localTypes[ccount]);
							}

							if (converters[i] != null) {
								val = converters[i].Retrieve(val, request);
							} else {
								try {
									val = ConvertValue(val, column, request);
								} catch (Exception) {
									if (Logger != null && TraceLevel >= DatabaseMetaDataBase.TraceException) {
										Logger.WriteLog(DatabaseMetaDataBase.TraceException, LogCategory.Write.WithContext(Session.GetLogContext()), ErrorFactory.Format("The value [{0}] for column [{1}] is not suitable for type: [{2}].", new Object[] { val != null ? String.Concat(val) : "<NULL>", column.GetName(), column.GetTypeName() }), new Object[0]);
									}
									val = DBNull.Value;
								}
							}

							if (checkSize &&
								val != null &&
								val != DBNull.Value &&
								(localTypes[ccount] == 16 || localTypes[ccount] == 23) &&
								!column.IsKey()) {
								ColumnInfo oVal = dstColumns[curColumnIndexes[i]];
								String sVal = val.ToString();
								bool[] r_truncated = new bool[1];
								r_truncated[0] = false;
								if (oVal.GetSize() != -1 &&
									oVal.GetSize() != 0) {
									if (request.IsSet(2)) {
										val = Session.TruncateString(sVal, oVal.GetSize() / request.MaxCharSize, r_truncated);
									} else {
										Session.TruncateString(sVal, oVal.GetSize() / request.MaxCharSize, r_truncated);
									}
								}

								if (r_truncated[0]) {
									if (Logger != null) {
										if (truncated == null) {
											truncated = new bool[dstColumns.Length];
										}
										if (!truncated[i]) {
											truncated[i] = true;
											if (TraceLevel >= DatabaseMetaDataBase.TraceWarning) {
												Logger.WriteLog(DatabaseMetaDataBase.TraceWarning, LogCategory.Write.WithContext(Session.GetLogContext()), "Warning: The size of data for the column '" + oVal.GetName() + "' with size '" + sVal.Length + "' is too large and " + ((!r_truncated[0]) ? "may be" : "is") + " truncated to '" + oVal.GetSize() + "'.", new Object[0]);
											}
										}
									}
									if (!request.IsSet(2) && request.HasErrorFlag(1)) {
										throw new Exception("Warning: The size of string data for the column '" + oVal.GetName() + "' with size '" + sVal.Length + "' is too large.");
									}
								}
							} else if (val != null &&
									val != DBNull.Value &&
									localTypes[ccount] == 1 &&
									!column.IsKey()) {
								ColumnInfo oVal = dstColumns[curColumnIndexes[i]];
								if (oVal.GetSize() != -1 &&
									oVal.GetSize() != 0) {
									if (val is byte[]) {
										byte[] byVal = (byte[])val;
										if (byVal.Length > oVal.GetSize()) {
											if (Logger != null) {
												if (truncated == null) {
													truncated = new bool[dstColumns.Length];
												}
												if (!truncated[i]) {
													truncated[i] = true;
													if (TraceLevel >= DatabaseMetaDataBase.TraceWarning) {
														Logger.WriteLog(DatabaseMetaDataBase.TraceWarning, LogCategory.Write.WithContext(Session.GetLogContext()), "Warning: The size of data for the column '" + oVal.GetName() + "' with size '" + byVal.Length + "' is too large and may be truncated to '" + oVal.GetSize() + "'.", new Object[0]);
													}
												}
											}
											if (!request.IsSet(8) && request.HasErrorFlag(1)) {
												throw new Exception("Warning: The size of binary data for the column '" + oVal.GetName() + "' with size '" + byVal.Length + "' is too large.");
											}
											if (request.IsSet(8)) {
												byte[] truncatedVal = new byte[Math.Min(byVal.Length, oVal.GetSize())];
												Array.Copy(byVal, truncatedVal, truncatedVal.Length);
												val = truncatedVal;
											}
										}
									}
								}
							}
							if (column.IsKey() && keyBuilder != null) {
								if (val != null &&
									val != DBNull.Value) {
									if (val is DateTime) {
										DateTime dtVal2 = ((DateTime)val);
										keyBuilder.Append((Object)dtVal2.Ticks).Append('\0');
									} else {
										keyBuilder.Append(val.ToString()).Append('\0');
									}
									hasKeyValue = true;
								} else {
									keyBuilder.Append('\u0001');
								}
								dcount++;
							}
							if (Logger != null && TraceLevel >= DatabaseMetaDataBase.TraceInfo) {
								if (curTarget == null) {
									curTarget = new SqlBuilder();
								} else {
									curTarget.Append(", ");
								}
								curTarget.Append(ErrorFactory.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new Object[] { column.GetDisplayName(), localTypes[ccount], val != null ? TempTableHelper.FormatValue(val, CultureInfo.InvariantCulture, StringUtil2.DefaultFormat) : "<NULL>" }));
							}
							curValues[ccount] = val;
							ccount++;
						}

						if (keyBuilder != null && !hasKeyValue) {
							keyBuilder.SetLength(0);
						}
						if (keyBuilder != null &&
							keyBuilder.GetLength() > 0) {
							String pk = keyBuilder.ToString();
							keyBuilder.SetLength(0);
							if (RowsByKey.ContainsKey(pk)) {
								rowsTransferred--;
								if (curValues.Length > dcount) {
									RowsByKey.Set(pk, curValues.Clone());
								}
								if (Logger != null && TraceLevel >= DatabaseMetaDataBase.TraceWarning) {
									Logger.WriteLog(DatabaseMetaDataBase.TraceWarning, LogCategory.Write.WithContext(Session.GetLogContext()), "The current row with key = '" + pk + "' is a duplicate.", new Object[0]);
								}
								continue;
							}
							RowsByKey.Set(pk, null);
						}

						if (request.CacheAll) {
							AddRow(dataTable, curValues);
						} else {
							result.Merge(ExecuteInsert(command, curValues));
						}

						if (request.Interrupter != null) {
							CacheFileStore.AddProgress(request.Interrupter, 1L);
						}

						if (Logger != null && TraceLevel >= DatabaseMetaDataBase.TraceInfo) {
							Logger.WriteLog(DatabaseMetaDataBase.TraceInfo, LogCategory.Write.WithContext(Session.GetLogContext()), ErrorFactory.Format("Prepared Parameters: {0}.", new Object[] { curTarget.ToString() }), new Object[0]);
						}

						if (request.CacheAll &&
							maxRows > 0 &&
							(rowsTransferred % maxRows) == 0) {
							long commitStartTime = Clock.GetTickCount();
							if (Logger != null) {
								Logger.WriteLog(2, LogCategory.Write.WithContext(Session.GetLogContext()).WithContext(Session.GetLogContext()), rowsTransferred + " rows are being committed.", new Object[0]);
							}
							result.Merge(CommitBatch(adapter, trans, dataTable));
							newTime = Clock.GetTickCount();
							commitTime = (newTime - commitStartTime);
							startTime = newTime;
							if (Logger != null) {
								Logger.WriteLog(2, LogCategory.Write.WithContext(Session.GetLogContext()), rowsTransferred + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms", new Object[0]);
							}
							totalNextTime += nextTime;
							totalProcessTime += processTime;
							totalCommitTime += commitTime;
							nextTime = 0;
							processTime = 0;
						}

						if (request.UseTransaction &&
							maxCommitedRows > 0 &&
							(rowsTransferred % maxCommitedRows) == 0) {
							if (request.CacheAll && dataTable.Rows.Count > 0) {
								result.Merge(CommitBatch(adapter, trans, dataTable));
							}
							CommitTransaction(ref trans);
							if (Logger != null && TraceLevel >= DatabaseMetaDataBase.TraceInfo) {
								Logger.WriteLog(DatabaseMetaDataBase.TraceInfo, LogCategory.Write.WithContext(Session.GetLogContext()), ErrorFactory.Format("Ended transaction", new Object[0]), new Object[0]);
							}
						}

						newTime = Clock.GetTickCount();
						processTime += (newTime - startTime);
						startTime = newTime;
					}
					if (request.CacheAll) {
						long commitStartTime = Clock.GetTickCount();
						if (Logger != null) {
							Logger.WriteLog(2, LogCategory.Write.WithContext(Session.GetLogContext()), rowsTransferred + " rows are being committed.", new Object[0]);
						}
						result.Merge(CommitBatch(adapter, trans, dataTable));
						newTime = Clock.GetTickCount();
						commitTime = (newTime - commitStartTime);
						if (Logger != null) {
							Logger.WriteLog(2, LogCategory.Write.WithContext(Session.GetLogContext()), rowsTransferred + " rows are committed. Elapsed time: " + (nextTime + processTime + commitTime) + "ms, Next time: " + nextTime + "ms, Process time: " + processTime + "ms, Commit time: " + commitTime + "ms", new Object[0]);
						}
						totalNextTime += nextTime;
						totalProcessTime += processTime;
						totalCommitTime += commitTime;
					}
					if (request.UseTransaction) {
						CommitTransaction(ref trans);
					}
					if (Logger != null) {
						Logger.WriteLog(2, LogCategory.Write.WithContext(Session.GetLogContext()), "The transfer is finished. Elapsed time: " + (totalNextTime + totalProcessTime + totalCommitTime) + "ms, Next time: " + totalNextTime + "ms, Process time: " + totalProcessTime + "ms, Commit time: " + totalCommitTime + "ms", new Object[0]);
					}
				} catch (Exception ex) {
					SqlBuilder errorMessageLog = new SqlBuilder();
					SqlBuilder errorMessage = new SqlBuilder();
					if (!StringUtil2.IsEmpty(Session.GetOperation())) {
						errorMessageLog.Append(Session.GetOperation()).Append(Environment.NewLine);
						errorMessage.Append(Session.GetOperation());
					} else {
						errorMessageLog.Append("Failed to cache row [").Append((Object)rowsTransferred).Append("] ").Append(StringUtil2.GetMessage(ex)).Append(Environment.NewLine);
						errorMessage.Append("Failed to cache row [").Append((Object)rowsTransferred).Append("] ").Append(ex.Message);
					}
					errorMessageLog.Append("StackTrace:\r\n").Append(StringUtil2.GetStackTrace(ex));
					result.Exception = new Exception(errorMessage.ToString(), ex);
					if (request.UseTransaction) {
						// Rollback the transaction when failed
						try {
							RollbackTransaction(ref trans);
						} catch (Exception ex1) {
							errorMessageLog.Append("Failed to rollback transaction ").Append(StringUtil2.GetMessage(ex1)).Append(Environment.NewLine);
						}
					}
					if (Logger != null) {
						Logger.WriteLog(0, LogCategory.Write.WithContext(Session.GetLogContext()), errorMessageLog.ToString(), new Object[0]);
					}
					throw result.Exception;
				}
			} finally {
				dataTable.Dispose();
				Session.ReleaseDataAdapter(adapter);
			}
			return result;
		}

		protected internal virtual DbCommand CreateInsertCommand(FilterBuilder dstTable, ColumnInfo[] columns, int[] curColumnIndexes, out DataTable dataTable, CacheOptions request) {
			String sql = BuildStatement(dstTable, columns, curColumnIndexes, request);
			if (Logger != null) {
				Logger.WriteLog(4, LogCategory.Prepare.WithContext(Session.GetLogContext()), "Preparing statement: [{0}].", new Object[] { sql });
			}
			IdentifierFormatter ps = Session.GetIdentifierFormatter();
			DbCommand command = Session.GetConnection().CreateCommand();
			command.CommandText = sql;
			command.UpdatedRowSource = UpdateRowSource.None;
			dataTable = new DataTable();
			bool usePositional = Session.GetSettings().UsePositionalParameters;
			for (int i = 0; i < columns.Length; i++) {
				if (curColumnIndexes[i] == -1) {
					continue;
				}
				ColumnInfo dstColumn = columns[curColumnIndexes[i]];
				DbParameter param = command.CreateParameter();
				param.SourceColumn = dstColumn.GetName();
				param.DbType = (DbType)dstColumn.GetDataType();
				param.ParameterName = usePositional ? "p" + (i + 1).ToString() : new ColumnSpec("@p" + (i + 1)).Format(ps);
				command.Parameters.Add(param);
				dataTable.Columns.Add(new DataColumn(dstColumn.GetName(), typeof(Object)));
			}
			if (Session.GetSettings().UsePositionalParameters) {
				command.Prepare();
			}
			return command;
		}

		protected internal virtual void AddRow(DataTable dataTable, Object[] values) {
			dataTable.Rows.Add(values);
		}

		protected internal virtual AlterResult CommitBatch(DbDataAdapter adapter, DbTransaction trans, DataTable dataTable) {
			AlterResult result = new AlterResult();
			try {
				result.RowsAffected = adapter.Update(dataTable);
			} catch (Exception) {
				throw;
			} finally {
				dataTable.Rows.Clear();
			}
			return result;
		}

		protected internal DbTransaction BeginTransaction() {
			Session.AssureTransactionForExecute();
			DbTransaction trans = Session.GetTransactionForExecute();
			return trans;
		}

		protected internal void CommitTransaction(ref DbTransaction trans) {
			Session.CommitTransactionIfNeeded();
			trans = Session.GetTransactionForExecute();
		}

		protected internal void RollbackTransaction(ref DbTransaction trans) {
			Session.RollbackTransactionIfNeeded();
			trans = Session.GetTransactionForExecute();
		}

		protected internal Object ConvertValue(Object value, ColumnInfo srcColumn, CacheOptions request) {
			int searchFlags = 0;
			if (request.IsSet(4)) {
				searchFlags = DatabaseMetaDataBase.AutoConvertFlag;
			}
			if (Transformer != null) {
				searchFlags |= DatabaseMetaDataBase.CustomConvertFlag;
			}
			Object convertedValue = Session.ConvertFromObject(value, srcColumn.GetDataType(), searchFlags);
			return convertedValue;
		}

		protected internal AlterResult ExecuteInsert(DbCommand command, Object[] values) {
			for (int i = 0; i < values.Length; i++) {
				command.Parameters[i].Value = values[i];
			}
			AlterResult result = new AlterResult();
			result.RowsAffected = command.ExecuteNonQuery();
			return result;
		}

		protected internal ConfigMap<String, Object> GetRowsByKey() {
			return RowsByKey;
		}

		private bool HasKeyColumns(ColumnInfo[] columns) {
			if (columns != null) {
				for (int i = 0; i < columns.Length; i++) {
					if (columns[i].IsKey()) {
						return true;
					}
				}
			}
			return false;
		}

		private QueryCommand GetCulture(String locale) {
			if (Locale == null) {
				Locale = QueryCommand.Default.Clone();
				Locale.SetCulture(new CultureInfo(locale));
			}
			return Locale;
		}
	}
}
