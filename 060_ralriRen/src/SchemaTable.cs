/*
 * A DataTable pre-shaped to hold column metadata, with one row per described column. It uses the
 * standard schema-table names from SchemaTableColumn where they exist and literal names for the
 * rest. The constructor builds the columns once, keys the table on the column-name column and sets
 * defaults, so rows created with only a few fields filled still carry flag values. The static name
 * fields are the shared names callers use to read and write those columns.
 */
using System;
using System.Data.Common;

namespace ralriRen {
   internal sealed class SchemaTable: System.Data.DataTable {
      internal SchemaTable() {
         // Static readonly fields are initialized before any instance constructor runs, so the
         // column names are ready here.
         InitializeColumns();
      }

      /// <summary>
      /// Must run only once per table, because adding a column name that already exists makes the
      /// column collection throw DuplicateNameException.
      /// </summary>
      internal void InitializeColumns() {
         // Columns are added in this order, so ColumnName is ordinal 0 and the two SQL-style name
         // columns come last.
         Columns.Add(new System.Data.DataColumn(ColColumnName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColColumnOrdinal, typeof(System.Int32)));
         Columns.Add(new System.Data.DataColumn(ColTableName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColBaseServerName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColBaseSchemaName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(
            ColBaseCatalogName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColBaseTableName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColBaseColumnName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColIsAutoIncrement, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(ColColumnSize, typeof(System.Int32)));
         Columns.Add(new System.Data.DataColumn(
            ColIsUnique, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(
            ColIsLong, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(
            ColIsKey, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(
            ColIsRowVersion, typeof(System.Boolean)));
         // This column and the two provider-type columns hold System.Type objects, not type names.
         Columns.Add(new System.Data.DataColumn(ColDataType, typeof(System.Type)));
         Columns.Add(new System.Data.DataColumn(
            ColNonVersionedProviderType, typeof(System.Type)));
         Columns.Add(new System.Data.DataColumn(
            ColAllowDBNull, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(
            ColProviderType, typeof(System.Type)));
         Columns.Add(new System.Data.DataColumn(
            ColIsExpression, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(ColIsHidden, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(ColIsReadOnly, typeof(System.Boolean)));
         Columns.Add(new System.Data.DataColumn(ColDescription, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(ColCompactDataType, typeof(System.Int32)));
         // TABLE_NAME and COLUMN_NAME are separate columns next to TableName and ColumnName, each
         // with its own values.
         Columns.Add(new System.Data.DataColumn(
            SqlTableName, typeof(System.String)));
         Columns.Add(new System.Data.DataColumn(
            SqlColumnName, typeof(System.String)));
         // Keying on ColumnName makes each described name unique. A second row with the same name,
         // or a row with no name, is rejected when added.
         System.Data.DataColumn[] keyColumns = new System.Data.DataColumn [1];
         keyColumns[0] = Columns[ColColumnName];
         PrimaryKey = keyColumns;
         // These defaults apply to new rows that leave a field unset. ColumnSize starts at 2000,
         // the Is* flags start false except IsReadOnly, which starts true, and AllowDBNull starts
         // true.
         Columns[ColColumnSize].DefaultValue = 2000;
         Columns[ColIsKey].DefaultValue = false;
         Columns[ColIsLong].DefaultValue = false;
         Columns[ColIsExpression].DefaultValue = false;
         Columns[ColIsRowVersion].DefaultValue = false;
         Columns[ColIsHidden].DefaultValue = false;
         Columns[ColIsUnique].DefaultValue = false;
         Columns[ColAllowDBNull].DefaultValue = true;
         Columns[ColIsReadOnly].DefaultValue = true;
         Columns[ColIsAutoIncrement].DefaultValue = false;
      }

      public static readonly string SqlTableName = "TABLE_NAME";
      public static readonly string SqlColumnName = "COLUMN_NAME";
      public static readonly string ColTableName = "TableName";
      public static readonly string ColBaseServerName = "BaseServerName";
      public static readonly string ColBaseSchemaName = "BaseSchemaName";
      public static readonly string ColBaseCatalogName = "BaseCatalogName";
      public static readonly string ColBaseTableName = "BaseTableName";
      /// <summary>
      /// Names taken from SchemaTableColumn match the keys of standard ADO.NET schema tables;
      /// literal strings cover the columns it lacks.
      /// </summary>
      public static readonly string ColColumnName = SchemaTableColumn.ColumnName;
      public static readonly string ColBaseColumnName = "BaseColumnName";
      public static readonly string ColColumnOrdinal = SchemaTableColumn.ColumnOrdinal;
      public static readonly string ColDataType = SchemaTableColumn.DataType;
      public static readonly string ColProviderType = SchemaTableColumn.ProviderType;
      public static readonly string ColNonVersionedProviderType = SchemaTableColumn.
         NonVersionedProviderType;
      public static readonly string ColCompactDataType = "CompactDataType";
      public static readonly string ColColumnSize = SchemaTableColumn.ColumnSize;
      public static readonly string ColDescription = "Description";
      public static readonly string ColIsLong = SchemaTableColumn.IsLong;
      public static readonly string ColIsKey = SchemaTableColumn.IsKey;
      public static readonly string ColIsUnique = SchemaTableColumn.IsUnique;
      public static readonly string ColIsRowVersion = "IsRowVersion";
      public static readonly string ColIsExpression = SchemaTableColumn.IsExpression;
      public static readonly string ColIsHidden = "IsHidden";
      public static readonly string ColAllowDBNull = SchemaTableColumn.AllowDBNull;
      public static readonly string ColIsReadOnly = "IsReadOnly";
      public static readonly string ColIsAutoIncrement = "IsAutoIncrement";
   }
}
