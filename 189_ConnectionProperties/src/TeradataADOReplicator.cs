/*
 * Two writers push rows from a source result into a target table through the session, both holding
 * the session's sync-root lock. The delete handler builds a parameterized DELETE, or an UPDATE
 * that sets a deletion flag when the delete mode is SoftDelete, and passes the rows to the base
 * class's BulkInsert. The duplicate-row updater builds one UPDATE matched on key columns and runs
 * it once per source row. Both wrap their work in TempTableHelper begin, complete or fail, and
 * release calls, with the session's before- and after-transfer hooks in between.
 */
namespace ConnectionProperties
{
	using System;
	using System.Data.Common;
	using System.Data;

	/// <summary>
	/// Deletes or soft-deletes target rows whose mapped columns all equal the parameter values.
	/// </summary>
	internal sealed class DeleteCommandHandler : BulkWriterBase
	{
		public DeleteCommandHandler(DatabaseMetaDataBase connection, ILogSink2 logger, int rowInsertErrorThreshold)
			: base(connection, logger, rowInsertErrorThreshold)
		{
		}

		public override AlterResult Transfer(QueryResult source, FilterBuilder table, ColumnInfo[] columns, int[] colMap, CacheOptions options)
		{
			AlterResult result;
			DbCommand command = null;
			try
			{
				// Command creation and the whole transfer run under the session's sync root, so
				// another writer on the same session waits until this one finishes.
				lock (Session.GetSyncRoot())
				{
					DataTable dataTable;
					command = CreateInsertCommand(table, columns, colMap, out dataTable, options);

					// The clamp acts on a clone, so the caller's options keep their value; a group
					// size of -1 becomes 0 only for this transfer.
					CacheOptions batchOptions = options.Clone();
					if (batchOptions.ParameterGroupSize < 0)
						batchOptions.ParameterGroupSize = 0;
					try
					{
						try
						{
							// Begin is matched by Complete on success or Fail on error, and the
							// outer finally calls Release in every case.
							TempTableHelper.BeginInteraction(Session, false, options.SynchronizeSchema, Logger);
							try
							{
								Session.OnBeforeTransfer(table, options);
								result = BulkInsert(command, dataTable, source, columns, colMap, batchOptions);
							}
							finally
							{
								// Runs in finally, so the after-transfer hook fires even when
								// BulkInsert throws, before FailInteraction.
								Session.OnAfterTransfer(table, options);
							}
							TempTableHelper.CompleteInteraction(Session, false, options.SynchronizeSchema, Logger);
						}
						catch (Exception ex)
						{
							TempTableHelper.FailInteraction(Session, false, options.SynchronizeSchema, Logger, ex);
							throw;
						}
					}
					finally
					{
						TempTableHelper.ReleaseInteraction(Session, true);
					}
				}
			}
			finally
			{
				// Disposed after the lock is released; command is still null if
				// CreateInsertCommand threw.
				if (command != null)
					command.Dispose();
			}
			// A null from BulkInsert becomes an empty result, so callers never get null.
			if (result == null)
				result = new AlterResult();
			return result;
		}

		protected internal override string BuildStatement(FilterBuilder table, ColumnInfo[] columns, int[] colMap, CacheOptions options)
		{
			Condition where = null;
			for (int index = 0; index < columns.Length; index++)
			{
				if (colMap[index] == -1)
					continue;

				ComputedColumnInfo column = new ComputedColumnInfo(columns[colMap[index]].GetName());
				ColumnSpec parameter = new ColumnSpec("@p" + (index + 1));
				if (where == null)
					where = new BinaryExpression2(column, BinaryOperator.Equal, parameter);
				else
					where = new BinaryExpression(where, BinaryOperator2.And, new BinaryExpression2(column, BinaryOperator.Equal, parameter));
			}

			string sql;
			// The mode comparison ignores case, so "softdelete" also takes the UPDATE path; any
			// other mode deletes the rows.
			if (StringUtil2.EqualsIgnoreCase(options.DeleteMode, "SoftDelete"))
			{
				BatchUpdateRequest update = new BatchUpdateRequest((SessionHandle)null);
				update.SetTable(table);
				ColumnCollection<ColumnEntry> setColumns = new ColumnCollection<ColumnEntry>();
				// The true literal comes from the session's FormatLiteral, so the SET value uses
				// the session's own rendering of a boolean.
				IParameterValue deletedValue = new ColumnSpec(LiteralKind.Boolean, StringUtil2.AsString(Session.FormatLiteral(true, 3, 0)));
				ColumnEntry deletedColumn = new ComputedColumnInfo("_cdatasync_deleted", deletedValue);
				setColumns.Add(deletedColumn);
				update.SetColumns(setColumns);
				update.SetWhere(where);
				sql = Session.BuildSql(update);
			}
			else
			{
				BatchDeleteRequest delete = new BatchDeleteRequest((SessionHandle)null);
				delete.SetTable(table);
				delete.SetWhere(where);
				sql = Session.BuildSql(delete);
			}
			return sql;
		}
	}

	/// <summary>
	/// Updates existing target rows, running the statement once per source row with non-key columns
	/// in SET and key columns in WHERE.
	/// </summary>
	internal sealed class DuplicateRowUpdater : BulkWriterBase
	{
		public DuplicateRowUpdater(DatabaseMetaDataBase connection, ILogSink2 logger, int rowInsertErrorThreshold)
			: base(connection, logger, rowInsertErrorThreshold)
		{
		}

		public override AlterResult Transfer(QueryResult source, FilterBuilder table, ColumnInfo[] columns, int[] colMap, CacheOptions options)
		{
			AlterResult result = new AlterResult();
			lock (Session.GetSyncRoot())
			{
				string sql = BuildWhereClause(table, columns, colMap);
				// The SQL is parsed back so its parameters can be listed in the order they appear
				// in the statement.
				ResultMetadata metadata = ResultMetadata.Parse(sql);
				ParameterCollection parameters = new ParameterCollection();
				IdentifierFormatter formatter = Session.GetIdentifierFormatter();
				// The provider capability decides whether parameters are bound by plain names or
				// by names quoted with the session's identifier formatter.
				bool rawNames = Session.GetCapabilities().UseRawParameterNames;
				ElementList<string> parameterNames = new ElementList<string>();
				using (ColumnEnumerator<ColumnSpec> parameterEnumerator = metadata.GetStatement().GetParameters().GetEnumerator())
				{
					while (parameterEnumerator.MoveNext())
					{
						ColumnSpec parameterSpec = parameterEnumerator.Current;
						parameterNames.Add(parameterSpec.GetName());
						parameters.Add(new CommandParameter(rawNames ? parameterSpec.GetName() : parameterSpec.GetQuotedName(formatter), null));
					}
				}

				ColumnInfo[] sourceColumns = source.GetColumns();
				// parameterMap links each statement parameter to the colMap position whose value
				// its name carries, or -1 when none matches.
				int[] parameterMap = new int[parameters.Count()];
				for (int index = 0; index < parameters.Count(); index++)
				{
					string parameterName = parameterNames.GetItem(index);
					parameterMap[index] = -1;
					for (int mapIndex = 0; mapIndex < colMap.Length; mapIndex++)
					{
						// Compares from the second character, skipping the parameter prefix, so
						// "@p3" matches colMap value 3. The lengths must also agree, so "@p31"
						// does not match 3.
						if (parameterName.Length == ("p" + colMap[mapIndex]).Length + 1
							&& StringUtil2.RegionMatches(parameterName, 1, "p" + colMap[mapIndex], 0))
						{
							parameterMap[index] = mapIndex;
							break;
						}
					}
				}

				// For each target column, the index of the same-named source column, using the
				// IgnoreCase option; -1 when the source lacks it.
				int[] sourceColMap = new int[columns.Length];
				for (int index = 0; index < columns.Length; index++)
				{
					sourceColMap[index] = TempTableHelper.FindColumn(source.GetColumns(), columns[index].GetName(), options.IgnoreCase);
				}

				// One request and one parameter set serve every row, and each row overwrites every
				// parameter value before it runs.
				CommandRequest request = new CommandRequest(metadata, 1);
				try
				{
					try
					{
						TempTableHelper.BeginInteraction(Session, true, options.SynchronizeSchema, Logger);
						Session.OnBeforeTransfer(table, options);
						while (source.Read())
						{
							CommandHandle handle = null;
							QueryResult updateResult = null;
							try
							{
								try
								{
									SqlBuilder preparedParameters = null;
									for (int index = 0; index < parameterMap.Length; index++)
									{
										CommandParameter parameter = parameters.GetParameter(index);
										// Two lookups lead from parameter to source column: for
										// @p3 matched at colMap position 1 with colMap[1] = 3, the
										// value is read at sourceColMap[3].
										int sourceIndex = sourceColMap[colMap[parameterMap[index]]];
										object value = null;
										ColumnInfo sourceColumn = null;
										// A target column missing from the source binds null and
										// is logged with an unknown data type.
										if (sourceIndex != -1)
										{
											sourceColumn = sourceColumns[sourceIndex];
											value = source.GetValue(sourceIndex);
										}
										parameter.SetValue(value);
										parameter.SetDataType(columns[colMap[parameterMap[index]]].GetDataType());

										// The log text is built only when a logger exists.
										if (Logger != null)
										{
											if (preparedParameters == null)
												preparedParameters = new SqlBuilder();
											else
												preparedParameters.Append(", ");

											if (sourceColumn == null)
											{
												preparedParameters.Append(ErrorFactory.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]",
													new object[] { parameter.GetName(), "<UNKNOWN>", "<NULL>" }));
											}
											else
											{
												preparedParameters.Append(ErrorFactory.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]",
													new object[] { sourceColumn.GetName(), sourceColumn.GetDataType(), value ?? "<NULL>" }));
											}
										}
									}

									if (Logger != null)
									{
										Logger.WriteLog(DatabaseMetaDataBase.DebugLevel, LogCategory.General.For(Session.GetProviderName()),
											ErrorFactory.Format("Prepared Parameters: {0}.", new object[] { preparedParameters.ToString() }), new object[0]);
									}

									handle = Session.AdvanceToken(request);
									updateResult = Session.GetTokenRange(handle, parameters, 0);
									result.RowsAffected += updateResult.GetRowsAffected();
								}
								catch (Exception ex)
								{
									if (Logger != null)
									{
										Logger.WriteLog(2, LogCategory.General.For(Session.GetProviderName()), "Updating duplicate row is failed. Error:{0}",
											new object[] { StringUtil2.GetMessage(ex) });
									}
									throw;
								}
							}
							finally
							{
								// Result and handle are closed after every row, including a failed
								// one.
								if (updateResult != null)
									updateResult.Close();
								if (handle != null)
									handle.Close();
							}
						}
						// Unlike the delete handler, this hook is outside a finally, so it runs
						// only when every row succeeded; an exception goes straight to
						// FailInteraction.
						Session.OnAfterTransfer(table, options);
						TempTableHelper.CompleteInteraction(Session, true, options.SynchronizeSchema, Logger);
					}
					catch (Exception ex)
					{
						TempTableHelper.FailInteraction(Session, true, options.SynchronizeSchema, Logger, ex);
						throw;
					}
				}
				finally
				{
					TempTableHelper.ReleaseInteraction(Session, true);
				}

				if (Logger != null)
				{
					Logger.WriteLog(5, LogCategory.General.For(Session.GetProviderName()), "Updating duplicate row is successful. Effected Row: {0}",
						new object[] { result.RowsAffected });
				}
			}
			return result;
		}

		protected internal override string BuildStatement(FilterBuilder table, ColumnInfo[] columns, int[] colMap, CacheOptions options)
		{
			return null;
		}

		protected internal string BuildWhereClause(FilterBuilder table, ColumnInfo[] columns, int[] colMap)
		{
			BatchUpdateRequest statementUpdate = new BatchUpdateRequest((SessionHandle)null);
			ColumnCollection<ColumnEntry> setColumns = new ColumnCollection<ColumnEntry>();
			Condition where = null;

			for (int index = 0; index < colMap.Length; index++)
			{
				if (colMap[index] == -1)
					continue;

				ColumnInfo column = columns[colMap[index]];
				if (column.IsKey())
				{
					BinaryExpression2 condition = new BinaryExpression2(new ComputedColumnInfo(column.GetName()), BinaryOperator.Equal, new ColumnSpec("@p" + colMap[index]));
					if (where == null)
						where = condition;
					else
						where = new BinaryExpression(where, BinaryOperator2.And, condition);
				}
				else
				{
					ColumnEntry columnParameter = new ComputedColumnInfo(column.GetName(), new ColumnSpec("@p" + colMap[index]));
					setColumns.Add(columnParameter);
				}
			}

			statementUpdate.SetColumns(setColumns);
			statementUpdate.SetTable(table);
			statementUpdate.SetWhere(where);

			// Rendered through SqlStatementWriter, not Session.BuildSql as in the delete handler.
			SqlStatementWriter writer = SqlStatementWriter.Create();
			writer.Write(statementUpdate);

			string updateSql = writer.GetSql();
			return updateSql;
		}
	}
}
