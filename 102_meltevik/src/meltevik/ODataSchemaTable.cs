/*
 * Builds an empty DataTable whose rows each describe one result column. It uses standard ADO.NET
 * schema column names where SchemaTableColumn provides them, and plain names for the rest. The
 * constructor lays out the columns and makes ColumnName the primary key, so a column name can
 * appear only once. It also sets defaults, so a row that fills only a few fields still has
 * sensible flags. The static name fields double as the keys callers use to read and write each
 * field of a row.
 */
using System;
using System.Data;
using System.Data.Common;

namespace meltevik {
internal sealed class ODataSchemaTable : DataTable {
		internal ODataSchemaTable() { InitTable(); }
		/// <summary>
		/// Columns are added in a fixed order, so their positions follow this list. The static name
		/// fields are already set, because static initializers run before any instance constructor.
		/// </summary>
		internal void InitTable() {
			this.Columns.Add(new DataColumn(ColumnName, typeof(string)));
			this.Columns.Add(new DataColumn(ColumnOrdinal, typeof(int)));
			this.Columns.Add(new DataColumn(SourceTableName, typeof(string)));
			this.Columns.Add(new DataColumn(BaseServerName, typeof(string)));
			this.Columns.Add(new DataColumn(BaseSchemaName, typeof(string)));
			this.Columns.Add(new DataColumn(BaseCatalogName, typeof(string)));
			this.Columns.Add(new DataColumn(BaseTableName, typeof(string)));
			this.Columns.Add(new DataColumn(BaseColumnName, typeof(string)));
			this.Columns.Add(new DataColumn(IsAutoIncrement, typeof(bool)));
			this.Columns.Add(new DataColumn(ColumnSize, typeof(int)));
			this.Columns.Add(new DataColumn(IsUnique, typeof(bool)));
			this.Columns.Add(new DataColumn(IsLong, typeof(bool)));
			this.Columns.Add(new DataColumn(IsKey, typeof(bool)));
			this.Columns.Add(new DataColumn(IsRowVersion, typeof(bool)));
			// The DataType, NonVersionedProviderType and ProviderType columns store System.Type
			// objects, not type names.
			this.Columns.Add(new DataColumn(DataType, typeof(Type)));
			this.Columns.Add(new DataColumn(NonVersionedProviderType, typeof(Type)));
			this.Columns.Add(new DataColumn(AllowDBNull, typeof(bool)));
			this.Columns.Add(new DataColumn(ProviderType, typeof(Type)));
			this.Columns.Add(new DataColumn(IsExpression, typeof(bool)));
			this.Columns.Add(new DataColumn(IsHidden, typeof(bool)));
			this.Columns.Add(new DataColumn(IsReadOnly, typeof(bool)));
			this.Columns.Add(new DataColumn(Description, typeof(string)));
			this.Columns.Add(new DataColumn(CompactDataType, typeof(int)));
			this.Columns.Add(new DataColumn(UpperTableName, typeof(string)));
			this.Columns.Add(new DataColumn(UpperColumnName, typeof(string)));

			// With ColumnName as the key, adding a second row with the same name throws
			// ConstraintException, and a row without a name cannot be added.
			DataColumn[] pk = new DataColumn[] { Columns[ColumnName] };
			this.PrimaryKey = pk;

			// Defaults fill any field a row leaves unset: ColumnSize 2000, AllowDBNull true,
			// IsReadOnly true and the other listed flags false. A row that sets only ColumnName
			// and DataType therefore reads as a nullable, read-only, non-key column of size 2000.
			Columns[ColumnSize].DefaultValue = 2000;
			Columns[IsKey].DefaultValue = false;
			Columns[IsLong].DefaultValue = false;
			Columns[IsExpression].DefaultValue = false;
			Columns[IsRowVersion].DefaultValue = false;
			Columns[IsHidden].DefaultValue = false;
			Columns[IsUnique].DefaultValue = false;
			Columns[AllowDBNull].DefaultValue = true;
			Columns[IsReadOnly].DefaultValue = true;
			Columns[IsAutoIncrement].DefaultValue = false;
		}

		/// <summary>
		/// TABLE_NAME and COLUMN_NAME are upper-case names kept as separate columns, alongside
		/// TableName and ColumnName.
		/// </summary>
		public static readonly string UpperTableName = "TABLE_NAME";
		public static readonly string UpperColumnName = "COLUMN_NAME";
		public static readonly string SourceTableName = "TableName";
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
	}
}
