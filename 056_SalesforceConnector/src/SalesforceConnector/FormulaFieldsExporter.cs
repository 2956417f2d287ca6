/*
 * Lists calculated columns and their formulas. It covers the table named by the query's TableName
 * criterion, or every table from Q for the connection's TY and TN values when no name is given.
 * Each table's column metadata is read with formula skipping turned off.
 */
namespace SalesforceConnector
{
	internal class FormulaFieldsExporter : IOperation
	{

		public void Execute(IExecutionContext executionContext) {
			ExecutionResult queryResult = (ExecutionResult) executionContext.Ar("query");
			ConfigProvider connection = (ConfigProvider) executionContext.Ar("connection");
			string tableName = MetadataHelper.XR(queryResult.L().Ph(), "TableName");
			TableListing tables;
			if (tableName != null) {
				ExportTable(connection, executionContext, tableName);
			} else {
				tables = connection.Q(connection.TY(), connection.TN(), null);
				foreach (IFieldDescription table in tables.i()) {
					ExportTable(connection, executionContext, table.t());
				}
			}
		}
		private static void ExportTable(ConfigProvider connection, IExecutionContext executionContext, string tableName) {
			try {
				// Setting _skipformulafields to "false" keeps calculated fields in
				// ColumnMetadataReader even when skipformulafields is on. The finally block writes
				// "true" back even if reading fails.
				connection.YY("_skipformulafields", "false");
				ColumnListBuilder columns = MetadataHelper.XP(executionContext, tableName);
				WriteFormulaFields(executionContext, columns);
			} finally {
				connection.YY("_skipformulafields", "true");
			}
		}
		private static void WriteFormulaFields(IExecutionContext executionContext, ColumnListBuilder columns) {
			foreach (ColumnDescriptor column in columns.XY()) {
				// Only columns whose calculated attribute passes yH produce a row.
				if (SafeStringUtil.yH(column.FM("calculated"), false)) {
					executionContext.su("TableName", column.O());
					executionContext.su("ColumnName", column.Q());
					executionContext.su("Formula", column.FM("calculatedformula"));
					executionContext.IM();
				}
			}
		}
		public string GetWhereClause() {
			string whereClause = null;
			return whereClause;
		}
	}
}
