/*
 * Runs a prepared command and writes its outcome to the client as TDS tokens. Execute turns the
 * supplied Parameter objects into query parameters. It runs the command, streams any result set
 * through WriteResult, and when no more results follow, ends with SendDone. The closing row count
 * and command code depend on the statement type. SendBrowseMetadata runs the statement for
 * metadata only and sends column metadata, the table-name parts and per-column key flags. The
 * statement given to Execute or SendBrowseMetadata is kept for GetStatement. SetSkipMetaData
 * controls whether Execute's result set repeats column metadata.
 */
using System;

using EvdeFen.Core;
using EvdeFen.TDSConnector;

namespace EvdeFen.SqlServer
{
	internal sealed class SqlServerCommandState : CommandState
	{
		private SessionState session;

		private DBCommand command;

		private Statement statement;

		private bool skipMetaData = false;

		public SqlServerCommandState(SessionState session, DBCommand command)
		{
			this.session = session;
			this.command = command;
		}

		public override void Execute(DataRoute dataRoute, Statement statement, object[] obj)
		{
			this.statement = statement;
			// A single-slot array lets ExecuteCommand hand back the affected-row count alongside
			// the provider it returns.
			int[] rowCounts = new int[1];
			ValueList<QueryParameter> values = null;

			// Every element is cast to Parameter, so any other object type in the array throws
			// here.
			if (obj != null && obj.Length > 0)
			{
				values = new ValueList<QueryParameter>();
				for (int i = 0; i < obj.Length; i++)
				{
					object oValue = obj[i];
					String name = ((Parameter)oValue).Name;
					object value = ((Parameter)oValue).Value;
					QueryParameter parameter = new QueryParameter(name, value);
					values.Add(parameter);
				}
			}

			SqlServerBulkCopyDataProvider provider = this.ExecuteCommand(dataRoute, statement, 0, this.command, rowCounts, values);
			TdsOutputStream tds = new TdsOutputStream();
			try
			{
				int num = rowCounts[0];
				if (provider.GetColumnCount() > 0)
				{
					// When the command yields columns, the count becomes the number of rows
					// written, not the affected-row count.
					num = this.WriteResult(dataRoute, provider, tds, true, this.skipMetaData);
				}
				if (!dataRoute.HasMoreResults())
				{
					short num1 = GetCommandCode(statement.GetSqlStatement());
					// Only code 193, from a select or an unrecognized statement, keeps the
					// written-row count. For example, an UPDATE maps to 197, so its done message
					// reports rowCounts[0] even if rows were streamed.
					if (num1 != 193)
					{
						num = rowCounts[0];
					}
					this.SendDone(dataRoute, tds, num1, num);
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				throw new SqlServerException(4, ExceptionAdapter.ToString(exception));
			}
		}

		protected internal int WriteResult(DataRoute dataRoute, SqlServerBulkCopyDataProvider bulkData, TdsOutputStream tds, bool countRows, bool skipMetaData)
		{
			int num = 0;
			try
			{
				// The current command is cleared before writing, and metadata is written only when
				// skipMetaData is false.
				dataRoute.SetCurrentCommand(null);
				if (!skipMetaData)
				{
					this.WriteColumnMetaData(dataRoute, bulkData, tds);
				}
				num = this.WriteRows(dataRoute, bulkData, tds, countRows);
				if (!dataRoute.HasMoreResults())
				{
					// The trailing done token is added only when this is the last result, so
					// chained results are not cut short.
					CommandState.WriteDone(dataRoute, 4, tds, 0);
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				throw new SqlServerException(16, ExceptionAdapter.ToString(exception));
			}
			return num;
		}

		protected internal override void SendDone(DataRoute dataRoute, TdsOutputStream tds, short command, int rowCount)
		{
			long version = dataRoute.GetTdsVersion();
			// The buffered tokens are sent as a non-final packet first, then the procedure-done
			// tokens follow in a final packet.
			CommandState.Send(dataRoute, 4, tds, false);
			this.WriteProcedureDone(tds, version, command, (long)rowCount);
			CommandState.Send(dataRoute, 4, tds, true);
		}

		public void SendBrowseMetadata(DataRoute dataRoute, Statement statement, object[] obj)
		{
			this.statement = statement;
			SqlServerBulkCopyDataProvider provider = this.ExecuteReader(dataRoute, statement, 2, this.command, null);
			String[] tableNameParts = null;
			SelectQuery query = statement.GetSelectQuery();
			TdsOutputStream tds;
			long version;
			int columnCount;

			try
			{
				TableIdentifier table = Statement.ParseTableName(query.TableName);
				// The most complete name available is used: catalog.schema.table, then
				// schema.table, then the table alone. If no table part is present, no table-name
				// token is written.
				if (table.Catalog != null && table.Schema != null && table.Table != null)
				{
					tableNameParts = new String[3];
					tableNameParts[0] = table.Catalog;
					tableNameParts[1] = table.Schema;
					tableNameParts[2] = table.Table;
				}
				else if (table.Schema != null && table.Table != null)
				{
					tableNameParts = new String[2];
					tableNameParts[0] = table.Schema;
					tableNameParts[1] = table.Table;
				}
				else if (table.Table != null)
				{
					tableNameParts = new String[1];
					tableNameParts[0] = table.Table;
				}
			}
			catch (Exception exception)
			{
				throw new SqlServerException(15, ExceptionAdapter.ToString(exception));
			}

			tds = new TdsOutputStream();
			version = dataRoute.GetTdsVersion();
			columnCount = provider.GetColumnCount();
			try
			{
				this.WriteColumnMetaData(dataRoute, provider, tds);
				if (tableNameParts != null)
				{
					TdsDataContext.AddTableNameToken(tds, version, tableNameParts);
				}
				byte[] flags = new byte[columnCount];
				for (int i = 0; i < columnCount; i++)
				{
					// Columns marked in keyColumns get flag byte 8 and all others 0, giving one
					// flag per column in column order.
					flags[i] = this.keyColumns[i] ? (byte)8 : (byte)0;
				}
				TdsDataContext.AddColumnInfoToken(tds, flags);
				// The browse reply always ends with command code 193 and a zero row count.
				this.WriteProcedureDone(tds, version, 193, 0L);
				CommandState.Send(dataRoute, 4, tds, true);
			}
			catch (Exception exception)
			{
				throw new SqlServerException(4, ExceptionAdapter.ToString(exception));
			}
		}

		public void SendProcedureDone(DataRoute dataRoute)
		{
			long version = dataRoute.GetTdsVersion();
			TdsOutputStream tds = new TdsOutputStream();
			TdsDataContext.AddReturnStatusToken(tds, 0);
			TdsDataContext.AddDoneProcToken(tds, version, 0, 224, 0L);
			CommandState.Send(dataRoute, 4, tds, true);
		}

		public Statement GetStatement()
		{
			Statement current = this.statement;
			return current;
		}

		public void SetSkipMetaData(bool value)
		{
			this.skipMetaData = value;
		}

		private void WriteProcedureDone(TdsOutputStream tds, long version, short command, long rowCount)
		{
			// The tokens go out in a fixed order: done-in-proc with the row count, return status
			// 0, one unnamed int return value of 1, then done-proc.
			TdsDataContext.AddDoneInProcToken(tds, version, 17, command, rowCount);
			TdsDataContext.AddReturnStatusToken(tds, 0);
			short ordinal = 0;
			String name = null;
			DataTypeUtility type = DataTypeUtility.Create(4);

			int value = 1;
			TdsDataContext.AddReturnValueToken(tds, version, ordinal, name, 1, 0, 0, type, value);
			TdsDataContext.AddDoneProcToken(tds, version, 0, 224, 0L);
		}

		private static short GetCommandCode(SqlStatement sqlStatement)
		{
			short code;
			if (sqlStatement is SelectStatement)
			{
				code = 193;
			}
			else if (sqlStatement is UpdateStatement)
			{
				code = 197;
			}
			else if (sqlStatement is InsertStatement)
			{
				code = 195;
			}
			else if (sqlStatement is DeleteStatement)
			{
				code = 196;
			}
			else
			{
				// Statements other than update, insert or delete share the select code.
				code = 193;
			}
			return code;
		}
	}
}
