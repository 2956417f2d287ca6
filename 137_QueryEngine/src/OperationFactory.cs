/*
 * Chooses the operation for a request. A non-null command picks a statement executor by its
 * query's operation type. Otherwise, the lowercased operationname from the execution context
 * selects a built-in operation, and an unknown name throws.
 */
using System;
using System.Data;

namespace QueryEngine
{
	class OperationFactory : IOperationFactory
	{
		public IOperation CreateOperation(DataConnection a, CommandParameter b, QueryContext d)
		{
			IOperation g = null;
			
			if (b != null)
			{
				OperationType e = d.GetQuery().p();
				
				if (e == OperationType.Select)
				{
					g = new StatementExecutor3();
				}
				else if (e == OperationType.Update || e == OperationType.Delete || e == OperationType.Insert)
				{
					g = new StatementExecutor();
				}
			}

			// Also reached for a command whose type is not select, update, delete or insert.
			if (g == null)
			{
				// Compared lowercased, so ListTables and listtables match.
				string f = StringUtil.AS(d.GetExecutionContext().vN("operationname"), "").ToLower();
				
				if (f.Equals("testconnection"))
				{
					g = new TestConnectionOperation();
				}
				else if (f.Equals("listtables"))
				{
					g = new TableCatalogReader();
				}
				else if (f.Equals("listtablecolumns"))
				{
					g = new ScanOperation();
				}
				else if (f.Equals("dynamodbcreatetable"))
				{
					g = new CreateTableHandler();
				}
				else
				{
					throw new WrappedException("Could not execute operation.");
				}
			}

			return g;
		}
	}
}
