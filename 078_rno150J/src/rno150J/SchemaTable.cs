/*
 * Builds an in-memory table that describes result-set columns, one row per column, in the shape a
 * data reader's schema query returns. The constructor runs Init once. Init adds the typed columns,
 * makes ColumnName the primary key and sets defaults for the size and flag columns. The static
 * name fields supply every column name; most come from the standard SchemaTableColumn constants,
 * and the rest are spelled out as literals.
 */
using System;
using System.Data;
using System.Data.Common;
namespace rno150J {
  sealed class SchemaTable : DataTable {
    internal SchemaTable() {
      Init();
    }
    /// <summary>
    /// Adds columns to an empty collection, so a second call on the same instance would fail on
    /// duplicate column names; it is meant to run once, from the constructor. The static name
    /// fields it reads are initialized before any instance constructor runs, so none of them is
    /// null here.
    /// </summary>
    internal void Init() {
        Columns.Add(new DataColumn(ColumnName, typeof(string)));
        Columns.Add(new DataColumn(ColumnOrdinal, typeof(int)));
        Columns.Add(new DataColumn(TableName, typeof(string)));
        Columns.Add(new DataColumn(BaseServerName, typeof(string)));
        Columns.Add(new DataColumn(BaseSchemaName,typeof(string)));
        Columns.Add(new DataColumn(BaseCatalogName,typeof(string)));
        Columns.Add(new DataColumn(BaseTableName,typeof(string)));
        Columns.Add(new DataColumn(BaseColumnName,typeof(string)));
        Columns.Add(new DataColumn(IsAutoIncrement,typeof(bool)));
        Columns.Add(new DataColumn(ColumnSize,typeof(int)));
        Columns.Add(new DataColumn(IsUnique,typeof(bool)));
        Columns.Add(new DataColumn(IsLong,typeof(bool)));
        Columns.Add(new DataColumn(IsKey,typeof(bool)));
        Columns.Add(new DataColumn(IsRowVersion,typeof(bool)));
        Columns.Add(new DataColumn(DataType,typeof(Type)));
        Columns.Add(new DataColumn(NonVersionedProviderType,typeof(Type)));
      Columns.Add(new DataColumn(AllowDBNull, typeof(bool)));
        Columns.Add(new DataColumn(ProviderType,typeof(Type)));
        Columns.Add(new DataColumn(IsExpression,typeof(bool)));
        Columns.Add(new DataColumn(IsHidden,typeof(bool)));
        Columns.Add(new DataColumn(IsReadOnly, typeof(bool)));
        Columns.Add(new DataColumn(Description, typeof(string)));
        Columns.Add(new DataColumn(CompactDataType, typeof(int)));
        Columns.Add(new DataColumn(TABLE_NAME, typeof(string)));
        Columns.Add(new DataColumn(COLUMN_NAME, typeof(string)));

      // Keying on ColumnName makes that column unique and non-null, so adding two rows with the
      // same column name, or a row without a name, throws a constraint error.
      DataColumn[] pk = new DataColumn[1];
      pk[0] = Columns[ColumnName];
      this.PrimaryKey = pk;
      // Defaults fill any value a row leaves unset. For example, a row that gives only ColumnName
      // and ColumnOrdinal reads ColumnSize 2000, IsReadOnly true, AllowDBNull true, and false for
      // each of the other Is flags set below.
      Columns[ColumnSize].DefaultValue = 2000;
      Columns[IsRowVersion].DefaultValue = false;
      Columns[IsLong].DefaultValue = false;
      Columns[IsHidden].DefaultValue = false;
      Columns[IsExpression].DefaultValue = false;
      Columns[IsReadOnly].DefaultValue = true;
      Columns[IsUnique].DefaultValue = false;
      Columns[AllowDBNull].DefaultValue = true;
      Columns[IsAutoIncrement].DefaultValue = false;
      Columns[IsKey].DefaultValue = false; 
    }
    /// <summary>
    /// These two upper-case names are separate columns from TableName and ColumnName, not aliases
    /// for them.
    /// </summary>
    public static readonly string TABLE_NAME = "TABLE_NAME";
    public static readonly string COLUMN_NAME = "COLUMN_NAME";
    //column names used for the DataTables Schema
    public static readonly string TableName = "TableName";
    public static readonly string BaseServerName = "BaseServerName";
    public static readonly string BaseSchemaName = "BaseSchemaName";
    public static readonly string BaseCatalogName = "BaseCatalogName";
    public static readonly string BaseTableName = "BaseTableName";
    /// <summary>
    /// Values taken from SchemaTableColumn follow the standard schema-table key names; the other
    /// fields give their names as literal strings.
    /// </summary>
    public static readonly string ColumnName = SchemaTableColumn.ColumnName;
    public static readonly string BaseColumnName = "BaseColumnName";
    public static readonly string ColumnOrdinal = SchemaTableColumn.ColumnOrdinal;
    public static readonly string DataType = SchemaTableColumn.DataType;
    public static readonly string ProviderType = SchemaTableColumn.ProviderType;
    public static readonly string NonVersionedProviderType = SchemaTableColumn.NonVersionedProviderType;
    public static readonly string CompactDataType = "CompactDataType";
    public static readonly string ColumnSize = SchemaTableColumn.ColumnSize;
    public static readonly string Description = "Description";
    public static readonly string IsLong= SchemaTableColumn.IsLong;
    public static readonly string IsKey = SchemaTableColumn.IsKey;
    public static readonly string IsUnique = SchemaTableColumn.IsUnique;
    public static readonly string IsRowVersion = "IsRowVersion";
    public static readonly string IsExpression = SchemaTableColumn.IsExpression;
    public static readonly string IsHidden = "IsHidden";
    public static readonly string AllowDBNull = SchemaTableColumn.AllowDBNull;
    public static readonly string IsReadOnly = "IsReadOnly";
    public static readonly string IsAutoIncrement = "IsAutoIncrement";
  }
}
