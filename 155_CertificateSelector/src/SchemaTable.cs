/*
 * Defines a schema DataTable whose column names are the constants below, most taken from
 * System.Data.Common.SchemaTableColumn and the rest plain strings. The constructor adds all 25
 * columns with fixed types, makes the column-name column the primary key and sets defaults. Rows
 * made with NewRow start with these values unless set. The defaults agree with what
 * AddSchemaColumns reports: column size 2000, not a key and not auto-increment.
 */
using System;
using System.Data;
using System.Data.Common;

namespace CertificateSelector
{
    // for getting all column from  table 
    internal sealed class SchemaTable : DataTable
    {
        internal SchemaTable()
        {
            this.DefineColumns();
        }
        /// <summary>
        /// Static fields are set when the type initializes, before any constructor runs, so their
        /// position after the constructor does not matter.
        /// </summary>
        public static readonly string SourceTableNameColumn = "TABLE_NAME";
        public static readonly string SourceColumnNameColumn = "COLUMN_NAME";
        public static readonly string TableNameColumn = "TableName";
        public static readonly string BaseServerNameColumn = "BaseServerName";
        public static readonly string BaseSchemaNameColumn = "BaseSchemaName";
        public static readonly string BaseCatalogNameColumn = "BaseCatalogName";
        public static readonly string BaseTableNameColumn = "BaseTableName";
        /// <summary>
        /// Names from SchemaTableColumn are the standard schema-table names used by
        /// DbDataReader.GetSchemaTable, so code reading those keys finds them here.
        /// </summary>
        public static readonly string NameColumn = SchemaTableColumn.ColumnName;
        public static readonly string BaseColumnNameColumn = "BaseColumnName";
        public static readonly string OrdinalColumn = SchemaTableColumn.ColumnOrdinal;
        public static readonly string DataTypeColumn = SchemaTableColumn.DataType;
        public static readonly string ProviderTypeColumn = SchemaTableColumn.ProviderType;
        public static readonly string NonVersionedProviderTypeColumn = SchemaTableColumn.NonVersionedProviderType;
        public static readonly string CompactDataTypeColumn = "CompactDataType";
        public static readonly string SizeColumn = SchemaTableColumn.ColumnSize;
        public static readonly string DescriptionColumn = "Description";
        public static readonly string IsLongColumn = SchemaTableColumn.IsLong;
        public static readonly string IsKeyColumn = SchemaTableColumn.IsKey;
        public static readonly string IsUniqueColumn = SchemaTableColumn.IsUnique;
        public static readonly string IsRowVersionColumn = "IsRowVersion";
        public static readonly string IsExpressionColumn = SchemaTableColumn.IsExpression;
        public static readonly string IsHiddenColumn = "IsHidden";
        public static readonly string AllowDbNullColumn = SchemaTableColumn.AllowDBNull;
        public static readonly string IsReadOnlyColumn = "IsReadOnly";
        public static readonly string IsAutoIncrementColumn = "IsAutoIncrement";
       
        /// <summary>
        /// The order of Add calls fixes each column's ordinal: Name is 0, Ordinal 1, TableName 2,
        /// up to SourceColumnName at 24. A second call on the same table throws a
        /// DuplicateNameException because the names already exist.
        /// </summary>
        internal void DefineColumns()
        {
            this.Columns.Add(new DataColumn(SchemaTable.NameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.OrdinalColumn, typeof(int)));
            this.Columns.Add(new DataColumn(SchemaTable.TableNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.BaseServerNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.BaseSchemaNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.BaseCatalogNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.BaseTableNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.BaseColumnNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.IsAutoIncrementColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.SizeColumn, typeof(int)));
            this.Columns.Add(new DataColumn(SchemaTable.IsUniqueColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.IsLongColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.IsKeyColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.IsRowVersionColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.DataTypeColumn, typeof(Type)));
            this.Columns.Add(new DataColumn(SchemaTable.NonVersionedProviderTypeColumn, typeof(Type)));
            this.Columns.Add(new DataColumn(SchemaTable.AllowDbNullColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.ProviderTypeColumn, typeof(Type)));
            this.Columns.Add(new DataColumn(SchemaTable.IsExpressionColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.IsHiddenColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.IsReadOnlyColumn, typeof(bool)));
            this.Columns.Add(new DataColumn(SchemaTable.DescriptionColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.CompactDataTypeColumn, typeof(int)));
            this.Columns.Add(new DataColumn(SchemaTable.SourceTableNameColumn, typeof(string)));
            this.Columns.Add(new DataColumn(SchemaTable.SourceColumnNameColumn, typeof(string)));
            // With the column name as primary key, that column becomes unique and non-null. Adding
            // two rows with the same name throws a ConstraintException, and Rows.Find can look a
            // row up by name.
            DataColumn[] primaryKey = new DataColumn[] {
                this.Columns[SchemaTable.NameColumn]
            };
            this.PrimaryKey = primaryKey;
           
            // Columns without a default, such as Ordinal, DataType and Description, start as
            // DBNull. AllowDBNull and IsReadOnly default to true and every other flag to false.
            this.Columns[SchemaTable.SizeColumn].DefaultValue = 2000;
            this.Columns[SchemaTable.IsKeyColumn].DefaultValue = false;
            this.Columns[SchemaTable.IsLongColumn].DefaultValue = false;
            this.Columns[SchemaTable.IsExpressionColumn].DefaultValue = false;
            this.Columns[SchemaTable.IsRowVersionColumn].DefaultValue = false;
            this.Columns[SchemaTable.IsHiddenColumn].DefaultValue = false;
            this.Columns[SchemaTable.IsUniqueColumn].DefaultValue = false;
            this.Columns[SchemaTable.AllowDbNullColumn].DefaultValue = true;
            this.Columns[SchemaTable.IsReadOnlyColumn].DefaultValue = true;
            this.Columns[SchemaTable.IsAutoIncrementColumn].DefaultValue = false;
        }
    }

}
