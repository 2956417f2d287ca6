/*
 * Holds a table description (schema name, table name, alias, column list and an active flag) as
 * plain get/set pairs with no validation; active starts false, and the column array is stored and
 * returned as the same reference.
 */
namespace App.Failures
{
	internal class TableSpec
	{
		private string schemaName;

		private string tableName;

		private string alias;

		private string[] columns;

		private bool active = false;

		public bool IsActive()
		{
			return active;
		}

		public string GetSchemaName()
		{
			return this.schemaName;
		}

		public string GetTableName()
		{
			return tableName;
		}

		public string GetAlias()
		{
			return alias;
		}

		public string[] GetColumns()
		{
			return columns;
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		public void SetSchemaName(string value)
		{
			this.schemaName = value;
		}

		public void SetTableName(string value)
		{
			tableName = value;
		}

		public void SetAlias(string value)
		{
			alias = value;
		}

		public void SetColumns(string[] value)
		{
			columns = value;
		}
	}

}
