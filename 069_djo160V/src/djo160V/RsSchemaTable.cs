/*
 * A DataTable preset with the columns of a column-schema result: names, ordinals, base table and
 * column names, type information and per-column flags. Most column names reuse the standard
 * ADO.NET SchemaTableColumn names, and the rest are literal strings. ColumnName is the primary
 * key, and the size and flag columns start with default values.
 */
using System;
using System.Data;
using System.Data.Common;

namespace djo160V
{
    internal sealed class RsSchemaTable : DataTable
    {
		/// <summary>
		/// TABLE_NAME and COLUMN_NAME are columns of their own, separate from TableName and
		/// ColumnName.
		/// </summary>
		public static readonly string TABLE_NAME = "TABLE_NAME";
		public static readonly string COLUMN_NAME = "COLUMN_NAME";
		public static readonly string TableName = "TableName";
		public static readonly string BaseServerName = "BaseServerName";
		public static readonly string BaseSchemaName = "BaseSchemaName";
		public static readonly string BaseCatalogName = "BaseCatalogName";
		public static readonly string BaseTableName = "BaseTableName";
		public static readonly string ColumnName = SchemaTableColumn.ColumnName;
		public static readonly string BaseColumnName = "BaseColumnName";
		public static readonly string ColumnOrdinal = SchemaTableColumn.ColumnOrdinal;
		public static readonly string DataType = SchemaTableColumn.DataType;
		public static readonly string ProviderType = SchemaTableColumn.ProviderType;
		public static readonly string NonVersionedProviderType = SchemaTableColumn.NonVersionedProviderType;
		public static readonly string CompactDataType = "CompactDataType";
		public static readonly string ColumnSize = SchemaTableColumn.ColumnSize;
		public static readonly string Description = "Description";

		public static readonly string IsLong = SchemaTableColumn.IsLong;
		public static readonly string IsKey = SchemaTableColumn.IsKey;
		public static readonly string IsUnique = SchemaTableColumn.IsUnique;
		public static readonly string IsRowVersion = "IsRowVersion";
		public static readonly string IsExpression = SchemaTableColumn.IsExpression;
		public static readonly string IsHidden = "IsHidden";
		public static readonly string AllowDBNull = SchemaTableColumn.AllowDBNull;
		public static readonly string IsReadOnly = "IsReadOnly";
		public static readonly string IsAutoIncrement = "IsAutoIncrement";
		
        /// <summary>
        /// Internal, so only code in this assembly builds one; all columns are set up during
        /// construction.
        /// </summary>
        internal RsSchemaTable()
        {
            this.InitColumns();
        }

        internal void InitColumns()
        {	
			// The order of these calls sets each schema column's ordinal, with ColumnName first.
			Columns.Add(new DataColumn(ColumnName, typeof(System.String)));
			Columns.Add(new DataColumn(ColumnOrdinal, typeof(System.Int32)));
			Columns.Add(new DataColumn(TableName, typeof(System.String)));
			Columns.Add(new DataColumn(BaseServerName, typeof(System.String)));
			Columns.Add(new DataColumn(BaseSchemaName, typeof(System.String)));
			Columns.Add(new DataColumn(BaseCatalogName, typeof(System.String)));
			Columns.Add(new DataColumn(BaseTableName, typeof(System.String)));
			Columns.Add(new DataColumn(BaseColumnName, typeof(System.String)));
			Columns.Add(new DataColumn(IsAutoIncrement, typeof(System.Boolean)));
			Columns.Add(new DataColumn(ColumnSize, typeof(System.Int32)));
			Columns.Add(new DataColumn(IsUnique, typeof(System.Boolean)));
			Columns.Add(new DataColumn(IsLong, typeof(System.Boolean)));
			Columns.Add(new DataColumn(IsKey, typeof(System.Boolean)));
			Columns.Add(new DataColumn(IsRowVersion, typeof(System.Boolean)));
			// DataType, NonVersionedProviderType and ProviderType hold System.Type objects, not
			// type names.
			Columns.Add(new DataColumn(DataType, typeof(System.Type)));
			Columns.Add(new DataColumn(NonVersionedProviderType, typeof(System.Type)));
			Columns.Add(new DataColumn(AllowDBNull, typeof(System.Boolean)));
			Columns.Add(new DataColumn(ProviderType, typeof(System.Type)));
			Columns.Add(new DataColumn(IsExpression, typeof(System.Boolean)));
			Columns.Add(new DataColumn(IsHidden, typeof(System.Boolean)));
			Columns.Add(new DataColumn(IsReadOnly, typeof(System.Boolean)));
			Columns.Add(new DataColumn(Description, typeof(System.String)));
			Columns.Add(new DataColumn(CompactDataType, typeof(System.Int32)));
			Columns.Add(new DataColumn(TABLE_NAME, typeof(System.String)));
			Columns.Add(new DataColumn(COLUMN_NAME, typeof(System.String)));

			// Making ColumnName the key means each row needs a non-null name unique within the
			// table, and a second row with the same name throws a ConstraintException. Under the
			// table's default case-insensitive comparison, "Id" and "ID" also clash.
			System.Data.DataColumn[] iu=new System.Data.DataColumn[1];
            iu[0]=Columns[ColumnName];
            this.PrimaryKey=iu;
            // Rows that don't set ColumnSize get 2000.
            Columns[ColumnSize].DefaultValue=2000;

            // Unset flags default to false except AllowDBNull and IsReadOnly, which start true. A
            // new row therefore describes a nullable, read-only, non-key column.
            Columns[IsKey].DefaultValue=false;
            Columns[IsLong].DefaultValue=false;
            Columns[IsExpression].DefaultValue=false;
            Columns[IsRowVersion].DefaultValue=false;
            Columns[IsHidden].DefaultValue=false;
            Columns[IsUnique].DefaultValue=false;
            Columns[AllowDBNull].DefaultValue=true;
            Columns[IsReadOnly].DefaultValue=true;
            Columns[IsAutoIncrement].DefaultValue=false;
        }

    }
}
