/*
 * Loads source rows into a scratch table named after the target, then moves them into the target.
 * Execute derives the scratch name, rebuilds the scratch table and bulk copies into it. When
 * Context supplies a column mapper, the copy goes through it, and UpdateTable then uses it in
 * place of the base adapter path. Execute then calls MoveToTarget and tries to remove the scratch
 * table, treating a failure there as a warning only. Everything runs under a lock on the
 * connection object; other failures are logged and rethrown, and the command is disposed either
 * way.
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class TempTableBulkInsert : BulkOperationBase
	{
		public TempTableBulkInsert(RealDbConnectionBase connection, ILogSink log, int logLevel) : base(connection, log, logLevel)
		{
		}

		public override AlterResult Execute(DbConnection2 source, QueryField table, ColumnMetadata[] columns, int[] columnMap, AlterOptions options)
		{
			System.Data.Common.DbCommand cmd = null;
			AlterResult tmpUpd;

			String tmpExpltable = options.fjr;

			// The fixed default suffix is used when StringUtil.yv holds for options.fjr.
			if (StringUtil.yv(tmpExpltable))
			{
				tmpExpltable = "evdefen_d_temp";
			}

			QueryField tempTable = null;

			// When StringUtil.yv holds for the table part, the name is the third part plus the
			// suffix; otherwise the table part is put in front too. Example: table part Orders,
			// third part Items and the default suffix give Orders_Items_evdefen_d_temp.
			if (StringUtil.yv(table.GetTableName()))
			{
				tempTable = new QueryField(table.GetSchemaName(), table.GetTableName(), table.GetColumnName() + "_" + tmpExpltable);
			}
			else
			{
				tempTable = new QueryField(table.GetSchemaName(), table.GetTableName(), table.GetTableName() + "_" + table.GetColumnName() + "_" + tmpExpltable);
			}

			try
			{
				if (Log != null)
				{
					Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { table.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
				}

				lock (Context.GetDbConnection())
				{
					// Passing true always runs the removal attempt before Mapping.v builds the
					// scratch table.
					tempTable = RecreateTempTable(tempTable, columns, true, options);

					cmd = CreateInsertCommand(tempTable, columns, columnMap, out System.Data.DataTable dTbl, options);

					AlterOptions copyOptions = options.L();
					if (copyOptions.c < 0)
					{
						copyOptions.c = 0;
					}
					// A non-null mapper gets the scratch table and the selected columns here, and
					// UpdateTable later feeds rows to it.
					Interceptor = Context.CreateColumnMapper(options);
					if (Interceptor != null)
					{
						Interceptor.Ho(tempTable);
						Interceptor.Hm(SqlStatements.SelectColumns(columns, columnMap));
						if (Log != null)
						{
							Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { Interceptor.Hs(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
					try
					{
						// PrepareTable in finally follows FinishTable even when BulkCopy throws.
						Context.FinishTable(tempTable);
						tmpUpd = BulkCopy(cmd, dTbl, source, columns, columnMap, copyOptions);
					}
					finally
					{
						Context.PrepareTable(tempTable);
					}

					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { tmpUpd == null ? "0" : "" + tmpUpd.U, tempTable.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}

					// Column metadata for the move comes from source.HK(), not from the columns
					// argument.
					MoveToTarget(tempTable, table, source.HK(), options);

					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the table {1}.", new string[] { tmpUpd == null ? "0" : "" + tmpUpd.U, table.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
					if (tempTable != null)
					{
						try
						{
							// Removal is tried only when TableHasColumns reports the scratch
							// table; an error here is logged as a warning and does not fail the
							// transfer.
							if (SqlStatements.TableHasColumns(Context, tempTable))
							{
								SqlStatements.ExecuteCreateTable(Context, tempTable);
							}

							if (Log != null)
							{
								Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
							}
						}
						catch (System.Exception dropError)
						{
							if (Log != null)
							{
								Log.LogListDetail(RealDbConnectionBase.WarningLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.BuildQualifiedName('[', ']'), StringUtil.vb(dropError), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				if (Log != null)
				{
					Log.LogDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[SQL |Bulk  ] [Insert Temporary Table Mode] ", "Unable to transfer rows. " + StringUtil.vb(ex), "SQL ", "Bulk  ");
				}
				throw;
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}

			if (tmpUpd == null)
			{
				tmpUpd = new AlterResult();
			}

			return tmpUpd;
		}

		protected internal override string BuildCommandText(QueryField table, ColumnMetadata[] columns, int[] columnMap, AlterOptions options)
		{
			ColumnList<ColumnBase> columnList = new ColumnList<ColumnBase>();

			for (int i = 0; i < columns.Length; i++)
			{

				if (columnMap[i] == -1)
				{
					continue;
				}

				columnList.Add(new ResultColumn(columns[columnMap[i]].GetDisplayName(), new ColumnRef("@p" + (i + 1))));

			}

			InsertStatement tmpSelected = new InsertStatement(null);
			tmpSelected.xr(table);
			tmpSelected.xV(columnList);
			return Context.GetQueryString(tmpSelected);
		}

		protected internal override AlterResult UpdateTable(DbDataAdapter adapter, System.Data.Common.DbTransaction transaction, System.Data.DataTable dtbl)
		{
			// Without a mapper, rows go through the base adapter update.
			if (Interceptor == null)
				return base.UpdateTable(adapter, transaction, dtbl);

			try
			{
				AlterResult result = new AlterResult();

				Interceptor.HK(transaction);
				Interceptor.Hs(dtbl);
				// The row count is read before the finally clears dtbl, so it reports the rows
				// handed to the mapper.
				result.U = dtbl.Rows.Count;
				return result;
			}
			finally
			{
				// Clearing in finally leaves dtbl empty after every call, even when the mapper
				// throws.
				dtbl.Rows.Clear();
			}
		}

		protected internal override void AddRow(System.Data.DataTable t, Object[] col)
		{
			// Rows are added as raw value arrays in the table's column order.
			t.Rows.Add(col);
		}

		private QueryField RecreateTempTable(QueryField table, ColumnMetadata[] columns, bool truncateReqd, AlterOptions rqre)
		{

			// Errors while removing the old scratch table are logged and swallowed, so creation
			// through Mapping.v still runs.
			if (truncateReqd)
			{
				try
				{
					if (SqlStatements.TableHasColumns(Context, table))
					{
						SqlStatements.ExecuteCreateTable(Context, table);
					}

					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { table.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
				catch (System.Exception)
				{
					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.WarningLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { table.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
			}

			Mapping.v(table, columns, rqre);

			if (Log != null)
			{
				Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { table.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
			}
			// Returns the same QueryField that was passed in.
			return table;
		}

		private void MoveToTarget(QueryField temp, QueryField target, ColumnMetadata[] columns, AlterOptions dopt)
		{
			// When dopt.y is set, every step below shares one transaction, committed at the end
			// and rolled back on any failure.
			if (dopt.y)
			{
				Context.BeginTransaction();
			}

			ColumnMetadata[] oldCols = null;

			try
			{
				// A failed column lookup is treated like a missing target, with oldCols null.
				oldCols = Context.GetColumns(target.GetSchemaName(), target.GetTableName(), target.GetColumnName());
			}
			catch (System.Exception)
			{
				oldCols = null;
			}

			try
			{
				bool targetTableExists = oldCols != null && oldCols.Length > 0;

				if (targetTableExists)
				{
					// When dopt.B(1) and dopt.q(1) both hold, ExecuteCreateTable runs on the
					// target (logged as a drop). The target is then handled as absent, so the
					// scratch table goes through the ExecuteAlterTable branch below.
					if (dopt.B(1) && dopt.q(1))
					{
						SqlStatements.ExecuteCreateTable(Context, target);
						targetTableExists = false;

						if (Log != null)
						{
							Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Drop table {0}", new string[] { target.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
					else if (dopt.B(2) && dopt.n(1))
					{
						// Reached when the first pair fails but dopt.B(2) and dopt.n(1) hold. The
						// target stays (logged as a truncate) and goes on to the existing-target
						// branch.
						SqlStatements.ExecuteTableStatement(Context, target);

						if (Log != null)
						{
							Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Truncate table {0}", new string[] { target.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
				}


				if (targetTableExists)
				{
					// With dopt.B(1), Mapping.J gets both the source column list and the target's
					// current columns before rows are moved.
					if (dopt.B(1))
					{
						Mapping.J(target, columns, oldCols, dopt);
					}

					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Ensure the schema for the table {0}", new string[] { target.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}

					// ExecuteCreateConstraint takes the scratch table as source and the target as
					// destination; the log calls this a row copy.
					SqlStatements.ExecuteCreateConstraint(Context, temp, target);

					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Copy table rows from table {0} to {1}", new string[] { temp.BuildQualifiedName('[', ']'), target.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
				else
				{
					// With no usable target, ExecuteAlterTable is applied to the scratch table and
					// the target, logged as a rename.
					SqlStatements.ExecuteAlterTable(Context, temp, target);

					if (Log != null)
					{
						Log.LogListDetail(RealDbConnectionBase.InfoLogLevel, "[" + Context.GetUserConnectionId() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Rename table {0} to {1}", new string[] { temp.BuildQualifiedName('[', ']'), target.BuildQualifiedName('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
				if (dopt.y)
				{
					Context.CommitTransaction();
				}
			}
			catch (System.Exception)
			{
				if (dopt.y)
				{
					Context.RollbackTransaction();
				}
				throw;
			}
		}
	}
}
