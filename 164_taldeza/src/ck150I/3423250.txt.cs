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

		public static string q = "SchemaName";

		public static string o = "TableName";

		public static string g = "Type";

		public static string K = "BaseSchemaName";

		/// <summary>
		/// Same text as o, so both keys read the same column.
		/// </summary>
		public static string y = "TableName";

		public static string T = "ColumnName";

		public static string p = "ORDINAL_POSITION";

		public static string H = "AllowDBNull";

		public static string S = "ISREADONLY";

		public static string m = "DataType";
	}
}
