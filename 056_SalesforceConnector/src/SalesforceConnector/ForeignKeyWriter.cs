/*
 * Writes foreign-key rows for polymorphic columns, either for one table or, when objectName is
 * empty, for every table the connection lists. For each column whose IsPolymorphic attribute
 * passes yH, the comma-joined referenceto list is split. One row is written per referenced table,
 * pointing at that table's Id column and carrying the column's Salesforce type and relationship
 * name.
 */
using System;

namespace SalesforceConnector
{
	internal class ForeignKeyWriter : SalesforceCommand, IOperation
	{

		public void Execute(IExecutionContext executionContext) {
			Initialize(executionContext);
			string objectName = executionContext.AX("objectName");
			IFieldDescription[] tables;
			if (SafeStringUtil.Pd(objectName)) {
				// In the all-tables path, any exception, including one thrown by WriteForeignKeys,
				// surfaces as ConfigurationError "Failed to retrieve tables!". The single-table
				// path lets exceptions pass through.
				try {
					tables = connection.ee(null, null, null);
					foreach (IFieldDescription table in tables) {
						this.WriteForeignKeys(executionContext, table.t());
					}
				} catch (Exception) {
					throw new ConfigurationError("", "Failed to retrieve tables!");
				}
			} else {
				this.WriteForeignKeys(executionContext, objectName);
			}
		}
		private void WriteForeignKeys(IExecutionContext executionContext, string tableName) {
			ColumnListBuilder columns = MetadataHelper.XP(executionContext, tableName);
			string[] referencedTables;
			string catalogName;
			string schemaName;
			string columnName;
			foreach (ColumnDescriptor column in columns.XY()) {
				if (SafeStringUtil.yH(column.FM("IsPolymorphic"), false)) {
					// For example, referenceto "Account,Contact" writes two rows, with
					// ReferencedTableName Account and Contact and ReferencedColumnName Id on both.
					referencedTables = SafeStringUtil.kf(column.FM("referenceto"), ",");
					catalogName = column.j();
					schemaName = column.E();
					columnName = column.Q();
					if (referencedTables.Length > 0) {
						foreach (string referencedTable in referencedTables) {
							executionContext.su("TableName", tableName);
							executionContext.su("ColumnName", columnName);
							executionContext.su("PrimaryKeyName", TypeMapper.n(catalogName, schemaName, referencedTable, "Id"));
							executionContext.su("ForeignKeyName", TypeMapper.n(column, catalogName, schemaName, referencedTable, "Id"));
							executionContext.su("ReferencedColumnName", "Id");
							executionContext.su("ReferencedTableName", referencedTable);
							executionContext.su("SalesforceType", column.FM("sf_type"));
							executionContext.su("RelationshipName", column.FM("relationshipName"));
							executionContext.IM();
						}
					}
				}
			}
		}
		public string GetWhereClause() {
			string whereClause = null;
			return whereClause;
		}
	}
}
