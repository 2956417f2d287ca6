/*
 * Collects the column-name strings used to read schema metadata rows; the fields are static and
 * not readonly, and lookups elsewhere must match these exact texts, including their mixed casing.
 */
using System;

namespace EvdeFen.SqlServer
{
	internal sealed class SchemaColumnNames
	{
		public static String SchemaName = "SchemaName";
		public static String TableName = "TableName";
		public static String TypeName = "Type";
		public static String BaseSchemaName = "BaseSchemaName";
		public static String BaseTableName = "TableName";
		public static String ColumnName = "ColumnName";
		public static String OrdinalPosition = "ORDINAL_POSITION";
		public static String AllowDBNull = "AllowDBNull";
		public static String IsReadOnly = "ISREADONLY";
		public static String DataType = "DataType";
	}
}
