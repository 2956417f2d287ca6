/*
 * Defines a DataTable whose rows each describe one column of a result set, keyed by column name.
 * The constructor builds the 25 columns, then sets the primary key and the default values. The
 * static name fields supply every column name, several of them taken from the framework's
 * SchemaTableColumn constants so that readers using those standard names find them.
 */
using System;
using System.Data;
using Microsoft.VisualBasic;

namespace Records
{
	internal sealed class ColumnSchemaTable : System.Data.DataTable
	{
		/// <summary>
		/// InitializeColumns runs once from here; calling it again on the same instance fails,
		/// because adding a column whose name already exists throws DuplicateNameException.
		/// </summary>
		internal ColumnSchemaTable()
		{
			this.InitializeColumns();
		}

		internal void InitializeColumns()
		{
			Columns.Add(new System.Data.DataColumn(ColumnName, typeof(string)));
			Columns.Add(new System.Data.DataColumn(ColumnOrdinal, typeof(int)));
			Columns.Add(new System.Data.DataColumn(TableNameColumn, typeof(string)));
			Columns.Add(new System.Data.DataColumn(BaseServerName, typeof(string)));
			Columns.Add(new System.Data.DataColumn(BaseSchemaName, typeof(string)));
			Columns.Add(new System.Data.DataColumn(BaseCatalogName, typeof(string)));
			Columns.Add(new System.Data.DataColumn(BaseTableName, typeof(string)));
			Columns.Add(new System.Data.DataColumn(BaseColumnName, typeof(string)));
			Columns.Add(new System.Data.DataColumn(IsAutoIncrement, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(ColumnSize, typeof(int)));
			Columns.Add(new System.Data.DataColumn(IsUnique, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(IsLong, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(IsKey, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(IsRowVersion, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(DataType, typeof(Type)));
			Columns.Add(new System.Data.DataColumn(NonVersionedProviderType, typeof(Type)));
			Columns.Add(new System.Data.DataColumn(AllowDbNull, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(ProviderType, typeof(Type)));
			Columns.Add(new System.Data.DataColumn(IsExpression, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(IsHidden, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(IsReadOnly, typeof(bool)));
			Columns.Add(new System.Data.DataColumn(Description, typeof(string)));
			Columns.Add(new System.Data.DataColumn(CompactDataType, typeof(int)));
			// TABLE_NAME and COLUMN_NAME are separate columns from TableName and ColumnName; the
			// underscore keeps the names distinct within the table.
			Columns.Add(new System.Data.DataColumn(SourceTableNameColumn, typeof(string)));
			Columns.Add(new System.Data.DataColumn(SourceColumnNameColumn, typeof(string)));
			// Making ColumnName the primary key forbids nulls and duplicates in it. Adding two
			// rows for the same column name therefore throws ConstraintException, and Rows.Find
			// can look a row up by its name.
			System.Data.DataColumn[] primaryKey = new System.Data.DataColumn[1];
			primaryKey[0] = Columns[ColumnName];
			this.PrimaryKey = primaryKey;
			// Rows added without these values get the defaults: size 2000, AllowDBNull and
			// IsReadOnly true, and every other flag here false. Columns given no default, such as
			// DataType or ColumnOrdinal, are left DBNull.
			Columns[ColumnSize].DefaultValue = 2000;
			Columns[IsKey].DefaultValue = false;
			Columns[IsLong].DefaultValue = false;
			Columns[IsExpression].DefaultValue = false;
			Columns[IsRowVersion].DefaultValue = false;
			Columns[IsHidden].DefaultValue = false;
			Columns[IsUnique].DefaultValue = false;
			Columns[AllowDbNull].DefaultValue = true;
			Columns[IsReadOnly].DefaultValue = true;
			Columns[IsAutoIncrement].DefaultValue = false;
		}

		/// <summary>
		/// Static readonly fields are initialized before the first instance is constructed, so
		/// InitializeColumns always sees their values.
		/// </summary>
		public static readonly string SourceTableNameColumn = "TABLE_NAME";
		public static readonly string SourceColumnNameColumn = "COLUMN_NAME";
		public static readonly string TableNameColumn = "TableName";
		public static readonly string BaseServerName = "BaseServerName";
		public static readonly string BaseSchemaName = "BaseSchemaName";
		public static readonly string BaseCatalogName = "BaseCatalogName";
		public static readonly string BaseTableName = "BaseTableName";
		public static readonly string ColumnName = System.Data.Common.SchemaTableColumn.ColumnName;
		public static readonly string BaseColumnName = "BaseColumnName";
		public static readonly string ColumnOrdinal = System.Data.Common.SchemaTableColumn.ColumnOrdinal;
		public static readonly string DataType = System.Data.Common.SchemaTableColumn.DataType;
		public static readonly string ProviderType = System.Data.Common.SchemaTableColumn.ProviderType;
		public static readonly string NonVersionedProviderType = System.Data.Common.SchemaTableColumn.NonVersionedProviderType;
		public static readonly string CompactDataType = "CompactDataType";
		public static readonly string ColumnSize = System.Data.Common.SchemaTableColumn.ColumnSize;
		public static readonly string Description = "Description";
		public static readonly string IsLong = System.Data.Common.SchemaTableColumn.IsLong;
		public static readonly string IsKey = System.Data.Common.SchemaTableColumn.IsKey;
		public static readonly string IsUnique = System.Data.Common.SchemaTableColumn.IsUnique;
		public static readonly string IsRowVersion = "IsRowVersion";
		public static readonly string IsExpression = System.Data.Common.SchemaTableColumn.IsExpression;
		public static readonly string IsHidden = "IsHidden";
		public static readonly string AllowDbNull = System.Data.Common.SchemaTableColumn.AllowDBNull;
		public static readonly string IsReadOnly = "IsReadOnly";
		public static readonly string IsAutoIncrement = "IsAutoIncrement";
	}
}
