namespace ck150I
{
	using System;

	/// <summary>
	/// Column names used when reading schema tables.
	/// </summary>
	sealed class SchemaTableColumns
	{
		public SchemaTableColumns()
		{
		}

		public static string SchemaName = "SchemaName";

		public static string TableName = "TableName";

		public static string Type = "Type";

		public static string BaseSchemaName = "BaseSchemaName";

		/// <summary>
		/// Same text as TableName, so both keys read the same column.
		/// </summary>
		public static string y = "TableName";

		public static string ColumnName = "ColumnName";

		public static string OrdinalPosition = "ORDINAL_POSITION";

		public static string AllowDBNull = "AllowDBNull";

		public static string IsReadOnly = "ISREADONLY";

		public static string DataType = "DataType";
	}
}
