/*
 * A DataTable that describes result-set columns, one row per column. Most column names reuse the
 * standard SchemaTableColumn constants, and the rest are plain string literals. The constructor
 * calls DefineColumns, which adds each column with its type, keys the table on the column name and
 * sets defaults. The defaults let rows that fill only some fields still carry flag and size
 * values. The static name fields are initialised before any instance exists, so DefineColumns
 * always sees them set.
 */
using System;

namespace Compression.Tables{
internal sealed class SchemaTableDataTable : System.Data.DataTable {

    // Constructor
    internal SchemaTableDataTable() {
        this.DefineColumns();
    }

	/// <summary>
	/// Meant to run once from the constructor; a second call on the same table would fail, because
	/// the column collection rejects a name it already holds.
	/// </summary>
	internal void DefineColumns() {
	    this.Columns.Add(ColumnNameKey, typeof(string));
	    this.Columns.Add(ColumnOrdinal, typeof(int));
	    this.Columns.Add(TableNameDisplay, typeof(string));
	    this.Columns.Add(BaseServerNameColumn, typeof(string));
	    this.Columns.Add(BaseSchemaNameColumn, typeof(string));
	    this.Columns.Add(BaseCatalogNameColumn, typeof(string));
	    this.Columns.Add(BaseTableNameColumn, typeof(string));
	    this.Columns.Add(BaseColumnNameColumn, typeof(string));
	    this.Columns.Add(IsAutoIncrement, typeof(bool));
	    this.Columns.Add(ColumnSize, typeof(int));
	    this.Columns.Add(IsUnique, typeof(bool));
	    this.Columns.Add(IsLong, typeof(bool));
	    this.Columns.Add(IsKey, typeof(bool));
	    this.Columns.Add(IsRowVersion, typeof(bool));
	    // These three columns hold System.Type objects, not type names.
	    this.Columns.Add(DataType, typeof(System.Type));
	    this.Columns.Add(NonVersionedProviderType, typeof(System.Type));
	    this.Columns.Add(AllowDBNull, typeof(bool));
	    this.Columns.Add(ProviderType, typeof(System.Type));
	    this.Columns.Add(IsExpression, typeof(bool));
	    this.Columns.Add(IsHidden, typeof(bool));
	    this.Columns.Add(IsReadOnly, typeof(bool));
	    this.Columns.Add(Description, typeof(string));
	    this.Columns.Add(CompactDataType, typeof(int));
		// Added last, so these two header-style columns sit after CompactDataType in ordinal
		// order.
		this.Columns.Add(TableNameHeader, typeof(string));
		this.Columns.Add(ColumnNameHeader, typeof(string));

	    // Keying on the column name makes that column unique and non-null, so adding two rows that
	    // describe columns of the same name fails.
	    this.PrimaryKey = new System.Data.DataColumn[] { this.Columns[ColumnNameKey] };

	    // Default values
	    this.Columns[ColumnSize].DefaultValue = 0x7d0;
		// Every flag defaults to false except AllowDBNull and IsReadOnly, which default to true
		// below.
		this.Columns[IsKey].DefaultValue = false;
		this.Columns[IsLong].DefaultValue = false;				
		this.Columns[IsExpression].DefaultValue = false;
		this.Columns[IsRowVersion].DefaultValue = false;
		this.Columns[IsHidden].DefaultValue = false;
		this.Columns[IsUnique].DefaultValue = false;
		this.Columns[AllowDBNull].DefaultValue = true;
		this.Columns[IsReadOnly].DefaultValue = true;
		this.Columns[IsAutoIncrement].DefaultValue = false;
	}

	/// <summary>
	/// These names are plain literals, while the ones that follow mostly reuse SchemaTableColumn
	/// constants.
	/// </summary>
	public static readonly string TableNameDisplay = "TableName";
	public static readonly string BaseServerNameColumn = "BaseServerName";
	public static readonly string BaseSchemaNameColumn = "BaseSchemaName";
	public static readonly string BaseCatalogNameColumn = "BaseCatalogName";
	public static readonly string BaseTableNameColumn = "BaseTableName";
	public static readonly string TableNameHeader = "TABLE_NAME";
	public static readonly string ColumnNameHeader = "COLUMN_NAME";

	
	/// <summary>
	/// The key column takes its name from SchemaTableColumn.ColumnName, so it matches the standard
	/// schema-table column of that name.
	/// </summary>
	public static readonly string ColumnNameKey = System.Data.Common.SchemaTableColumn.ColumnName;
	public static readonly string BaseColumnNameColumn = "BaseColumnName";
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
	/// <summary>
	/// IsRowVersion, IsHidden, IsReadOnly and IsAutoIncrement are literals here rather than
	/// SchemaTableColumn constants.
	/// </summary>
	public static readonly string IsRowVersion = "IsRowVersion";
	public static readonly string IsExpression = System.Data.Common.SchemaTableColumn.IsExpression;
	public static readonly string IsHidden = "IsHidden";
	public static readonly string AllowDBNull = System.Data.Common.SchemaTableColumn.AllowDBNull;
	public static readonly string IsReadOnly = "IsReadOnly";
	public static readonly string IsAutoIncrement = "IsAutoIncrement";
}
}
