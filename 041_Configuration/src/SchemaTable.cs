/*
 * Builds a DataTable whose rows each describe one column of a result set, such as its name,
 * position, type, size and flags. Where System.Data.Common.SchemaTableColumn defines a standard
 * name, the column uses that name. The other columns get literal names held in the static fields.
 * The constructor adds every column, sets the column-name column as the primary key and fills in
 * defaults. A row that sets only some fields still gets definite size and flag values.
 */
namespace Configuration
{
	using System;
	using System.Data;

	internal sealed class SchemaTable : DataTable {
		internal SchemaTable() {DefineColumns();}
  
		  /// <summary>
		  /// The constructor already calls this. A second call would try to add columns whose names
		  /// already exist, which DataColumnCollection rejects.
		  /// </summary>
		  internal void DefineColumns() {
      DataColumnCollection cols = Columns;
      // Column indexes follow the order of these Add calls, so ColumnName is index 0,
      // ColumnOrdinal is 1 and TableName is 2.
      cols.Add(new DataColumn(ColumnNameColumn, typeof(string)));
      cols.Add(new DataColumn(ColumnOrdinalColumn, typeof(int)));
      cols.Add(new DataColumn(TableNameColumn, typeof(string)));
      cols.Add(new DataColumn(BaseServerNameColumn, typeof(string)));
      cols.Add(new DataColumn(BaseSchemaNameColumn, typeof(string)));
      cols.Add(new DataColumn(BaseCatalogNameColumn, typeof(string)));
      cols.Add(new DataColumn(BaseTableNameColumn, typeof(string)));
      cols.Add(new DataColumn(BaseColumnNameColumn, typeof(string)));
			cols.Add(new DataColumn(IsAutoIncrementColumn, typeof(bool)));
			cols.Add(new DataColumn(ColumnSizeColumn, typeof(int)));
			cols.Add(new DataColumn(IsUniqueColumn, typeof(bool)));
			cols.Add(new DataColumn(IsLongColumn, typeof(bool)));
			cols.Add(new DataColumn(IsKeyColumn, typeof(bool)));
			cols.Add(new DataColumn(IsRowVersionColumn, typeof(bool)));
			cols.Add(new DataColumn(DataTypeColumn, typeof(Type)));
			cols.Add(new DataColumn(NonVersionedProviderTypeColumn, typeof(Type)));
			cols.Add(new DataColumn(AllowDBNullColumn, typeof(bool)));
			cols.Add(new DataColumn(ProviderTypeColumn, typeof(Type)));
      cols.Add(new DataColumn(IsExpressionColumn, typeof(bool)));
      cols.Add(new DataColumn(IsHiddenColumn, typeof(bool)));
      cols.Add(new DataColumn(IsReadOnlyColumn, typeof(bool)));
      cols.Add(new DataColumn(DescriptionColumn, typeof(string)));
			cols.Add(new DataColumn(CompactDataTypeColumn, typeof(int)));
      // These add upper-case "TABLE_NAME" and "COLUMN_NAME" columns next to the "TableName" and
      // ColumnName columns above, so a row can carry both spellings of the table and column names.
      cols.Add(new DataColumn(TableNameKey, typeof(string)));
      cols.Add(new DataColumn(ColumnNameKey, typeof(string)));

      // With ColumnName as the primary key, a second row with the same column name is refused,
      // even if its table name differs. Rows can also be found by column name through Rows.Find.
      DataColumn[] pk = new DataColumn[1];
			pk[0] = cols[ColumnNameColumn];
      PrimaryKey = pk;
      // A row that gives no size gets 2000.
      cols[ColumnSizeColumn].DefaultValue = 2000;
      cols[IsLongColumn].DefaultValue = false;
      cols[IsKeyColumn].DefaultValue = false;
      cols[IsExpressionColumn].DefaultValue = false;
      cols[IsHiddenColumn].DefaultValue = false;
      cols[IsRowVersionColumn].DefaultValue = false;
      cols[IsAutoIncrementColumn].DefaultValue = false;
			// Unlike the other flags, IsReadOnly and AllowDBNull default to true. A row added
			// without them is therefore treated as read-only and nullable.
			cols[IsReadOnlyColumn].DefaultValue = true;
			cols[IsUniqueColumn].DefaultValue = false;
			cols[AllowDBNullColumn].DefaultValue = true;
		}

    /// <summary>
    /// These two names are separate from TableNameColumn and ColumnNameColumn, so the table has two
    /// distinct columns for each.
    /// </summary>
    public static readonly string TableNameKey = "TABLE_NAME";
    public static readonly string ColumnNameKey = "COLUMN_NAME";
    public static readonly string TableNameColumn = "TableName";
		public static readonly string BaseServerNameColumn = "BaseServerName";
		public static readonly string BaseSchemaNameColumn = "BaseSchemaName";
		public static readonly string BaseCatalogNameColumn = "BaseCatalogName";
		public static readonly string BaseTableNameColumn = "BaseTableName";
		/// <summary>
		/// This takes the standard name from SchemaTableColumn, so code that reads the table by the
		/// usual schema column names finds this column.
		/// </summary>
		public static readonly string ColumnNameColumn = System.Data.Common.SchemaTableColumn.ColumnName;
		public static readonly string BaseColumnNameColumn = "BaseColumnName";
		public static readonly string ColumnOrdinalColumn = System.Data.Common.SchemaTableColumn.ColumnOrdinal;
		public static readonly string DataTypeColumn = System.Data.Common.SchemaTableColumn.DataType;
		public static readonly string ProviderTypeColumn = System.Data.Common.SchemaTableColumn.ProviderType;
		public static readonly string NonVersionedProviderTypeColumn = System.Data.Common.SchemaTableColumn.NonVersionedProviderType;
		public static readonly string CompactDataTypeColumn = "CompactDataType";
    public static readonly string ColumnSizeColumn = System.Data.Common.SchemaTableColumn.ColumnSize;
    public static readonly string DescriptionColumn = "Description";
    public static readonly string IsLongColumn = System.Data.Common.SchemaTableColumn.IsLong;
    public static readonly string IsKeyColumn = System.Data.Common.SchemaTableColumn.IsKey;
    public static readonly string IsUniqueColumn = System.Data.Common.SchemaTableColumn.IsUnique;
    public static readonly string IsRowVersionColumn = "IsRowVersion";
    public static readonly string IsExpressionColumn = System.Data.Common.SchemaTableColumn.IsExpression;
    /// <summary>
    /// IsHidden, IsReadOnly, IsAutoIncrement and IsRowVersion use literal strings rather than
    /// SchemaTableColumn fields.
    /// </summary>
    public static readonly string IsHiddenColumn = "IsHidden";
    public static readonly string AllowDBNullColumn = System.Data.Common.SchemaTableColumn.AllowDBNull;
    public static readonly string IsReadOnlyColumn = "IsReadOnly";
    public static readonly string IsAutoIncrementColumn = "IsAutoIncrement";
	}
}
