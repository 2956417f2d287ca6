/*
 * Defines a DataTable with one row per result-set column, keyed by column name, in the shape of an
 * ADO.NET schema table. The constructor adds each column with its type, sets the primary key and
 * fills in defaults, so rows added later need only the values that differ. Column names come from
 * the static fields below, which mix SchemaTableColumn constants with literal names.
 */
using System;
using System.Data;
using System.Data.Common;

namespace App.Labels {

  sealed class ColumnSchemaTable : System.Data.DataTable {

    /// <summary>
    /// Building the columns here gives every instance the full layout. The static name fields are
    /// initialised before any instance exists, so InitializeColumns can read them.
    /// </summary>
    internal ColumnSchemaTable() {
      InitializeColumns();
    }
    /// <summary>
    /// Must run only once per table: a second call would add columns whose names already exist, and
    /// DataColumnCollection.Add throws DuplicateNameException for that. The Add order fixes each
    /// column's position in Columns.
    /// </summary>
    internal void InitializeColumns() {
      Columns.Add(new DataColumn(ColumnNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(ColumnOrdinalColumn, typeof(System.Int32)));
      Columns.Add(new DataColumn(TableNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(BaseServerNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(BaseSchemaNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(BaseCatalogNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(BaseTableNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(BaseColumnNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(IsAutoIncrementColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(ColumnSizeColumn, typeof(System.Int32)));
      Columns.Add(new DataColumn(IsUniqueColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(IsLongColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(IsKeyColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(IsRowVersionColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(DataTypeColumn, typeof(System.Type)));
      Columns.Add(new DataColumn(NonVersionedProviderTypeColumn, typeof(System.Type)));
      Columns.Add(new DataColumn(AllowDbNullColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(ProviderTypeColumn, typeof(System.Type)));
      Columns.Add(new DataColumn(IsExpressionColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(IsHiddenColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(IsReadOnlyColumn, typeof(System.Boolean)));
      Columns.Add(new DataColumn(DescriptionColumn, typeof(System.String)));
      Columns.Add(new DataColumn(CompactDataTypeColumn, typeof(System.Int32)));
      Columns.Add(new DataColumn(SourceTableNameColumn, typeof(System.String)));
      Columns.Add(new DataColumn(SourceColumnNameColumn, typeof(System.String)));
      // Keying on the column name makes the table reject a second row with the same name
      // (ConstraintException) and a row with a null name. It also lets Rows.Find look up a
      // column's metadata by its name.
      DataColumn[] tPK = { Columns[ColumnNameColumn] };
      PrimaryKey = tPK;
      // Defaults apply when a new row leaves the field unset: a column is taken as 2000 wide,
      // nullable and read-only, and every flag listed below starts false. Fields without a default
      // here, such as DataType or ColumnOrdinal, stay DBNull until they are set.
      Columns[ColumnSizeColumn].DefaultValue = 2000;
      Columns[IsKeyColumn].DefaultValue = false;
      Columns[IsLongColumn].DefaultValue = false;
      Columns[IsExpressionColumn].DefaultValue = false;
      Columns[IsRowVersionColumn].DefaultValue = false;
      Columns[IsHiddenColumn].DefaultValue = false;
      Columns[IsUniqueColumn].DefaultValue = false;
      Columns[AllowDbNullColumn].DefaultValue = true;
      Columns[IsReadOnlyColumn].DefaultValue = true;
      Columns[IsAutoIncrementColumn].DefaultValue = false;
    }
    /// <summary>
    /// These two use upper-case literal names that differ from TableName and ColumnName, so both
    /// pairs can exist side by side in the same table.
    /// </summary>
    public static readonly String SourceTableNameColumn = "TABLE_NAME";
    public static readonly String SourceColumnNameColumn = "COLUMN_NAME";
    public static readonly String TableNameColumn = "TableName";
    public static readonly String BaseServerNameColumn = "BaseServerName";
    public static readonly String BaseSchemaNameColumn = "BaseSchemaName";
    public static readonly String BaseCatalogNameColumn = "BaseCatalogName";
    public static readonly String BaseTableNameColumn = "BaseTableName";
    public static readonly String ColumnNameColumn = SchemaTableColumn.ColumnName;
    public static readonly String BaseColumnNameColumn = "BaseColumnName";
    public static readonly String ColumnOrdinalColumn = SchemaTableColumn.ColumnOrdinal;
    public static readonly String DataTypeColumn = SchemaTableColumn.DataType;
    public static readonly String ProviderTypeColumn = SchemaTableColumn.ProviderType;
    public static readonly String NonVersionedProviderTypeColumn = SchemaTableColumn.NonVersionedProviderType;
    public static readonly String CompactDataTypeColumn = "CompactDataType";
    public static readonly String ColumnSizeColumn = SchemaTableColumn.ColumnSize;
    public static readonly String DescriptionColumn = "Description";
    public static readonly String IsLongColumn = SchemaTableColumn.IsLong;
    public static readonly String IsKeyColumn = SchemaTableColumn.IsKey;
    public static readonly String IsUniqueColumn = SchemaTableColumn.IsUnique;
    public static readonly String IsRowVersionColumn = "IsRowVersion";
    public static readonly String IsExpressionColumn = SchemaTableColumn.IsExpression;
    public static readonly String IsHiddenColumn = "IsHidden";
    public static readonly String AllowDbNullColumn = SchemaTableColumn.AllowDBNull;
    public static readonly String IsReadOnlyColumn = "IsReadOnly";
    public static readonly String IsAutoIncrementColumn = "IsAutoIncrement";
  }
}
