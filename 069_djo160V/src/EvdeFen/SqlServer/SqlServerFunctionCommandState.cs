/*
 * Answers a select whose columns are functions and that names no table, by computing each function
 * locally and returning one row. For each function column it looks up the definition to get the
 * result type. It builds bulk-copy metadata from that type, and then evaluates the function for
 * the single row's value. The metadata and row are wrapped in a TDS result-set provider and sent
 * with SendRows. A statement that does name a table sends nothing at all.
 */
using System;

using EvdeFen.Core;
using EvdeFen.TDSConnector;

namespace EvdeFen.SqlServer
{
	internal class SqlServerFunctionCommandState : CommandState
	{
		public override void Execute(DataRoute dataRoute, Statement statement, object[] obj)
		{
			if (statement.GetSqlStatement().TableName == null || statement.GetSqlStatement().TableName.Length == 0)
			{
				BulkCopyColumnMetaData[] columns = new BulkCopyColumnMetaData[statement.GetSqlStatement().Columns.Count()];
				TdsList rows = new TdsList();
				TdsList row = new TdsList();
				int index = 0;

				foreach (SelectColumn column in statement.GetSqlStatement().Columns)
				{
					// Only function columns add metadata and a value, so other column kinds are
					// skipped for both.
					if (column is FunctionColumn)
					{
						SqlServerFunction function = new SqlServerFunction((FunctionColumn)column);
						FunctionDefinition definition = SqlServerFunction.Find(column.Name.ToUpper());
						// An unknown function aborts with error 16 before any part of the result
						// is sent.
						if (definition == null)
						{
							throw new SqlServerException(16, ErrorMessages.UnknownFunction(column.Name.ToUpper()));
						}
						DataTypeUtility type = definition.GetResultType();
						// Each column uses the alias as its name and is marked not nullable, not
						// read-only and not a key.
						columns[index++] = BulkCopyColumnFactory.CreateColumn(column.Alias, type.TDSType, (int)type.TDSTypeLength, type.TDSPrecision, type.TDSScale, false, false, false);
						row.Add(function.Evaluate());
					}
				}

				rows.Add(row);
				TdsList metaData = BulkCopyColumnFactory.CreateMetaData(columns, null);
				SqlServerBulkCopyTdsResultSetRowProvider provider = new SqlServerBulkCopyTdsResultSetRowProvider(metaData, rows);
				this.SendRows(dataRoute, provider, 0, false);
			}
		}
	}
}
