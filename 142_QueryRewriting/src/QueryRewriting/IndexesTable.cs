/*
 * Lists index entries as rows of the sys_indexes metadata table. GetRows passes catalog, schema
 * and table restrictions to the connection core's GetIndexes. It asks for exact results and all
 * indexes rather than unique ones only, with the primary key included. Each returned entry is
 * mapped onto the ten columns set up by Configure. Errors go through HandleError, and a null
 * result yields an empty table.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;



namespace QueryRewriting {
	sealed class IndexesTable : MetadataTableBase {

		/// <summary>
		/// Positions of each column in Columns and in every row. They must match the 10 slots
		/// filled in Configure.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int IndexNameIndex = 3;
		public static readonly int ColumnNameIndex = 4;
		public static readonly int IsUniqueIndex = 5;
		public static readonly int IsPrimaryIndex = 6;
		public static readonly int IndexTypeIndex = 7;
		public static readonly int SortOrderIndex = 8;
		public static readonly int OrdinalPositionIndex = 9;

		public IndexesTable()
			: base("sys_indexes") {
		}

		public override void Configure() {

			Columns = new ProcedureInfo[10];

			Columns[CatalogNameIndex] = StringColumn(CatalogNameIndex, "CatalogName", 255);
			Columns[SchemaNameIndex] = StringColumn(SchemaNameIndex, "SchemaName", 255);
			Columns[TableNameIndex] = StringColumn(TableNameIndex, "TableName", 512);
			Columns[IndexNameIndex] = StringColumn(IndexNameIndex, "IndexName", 255);
			Columns[ColumnNameIndex] = StringColumn(ColumnNameIndex, "ColumnName", 255);
			Columns[IsUniqueIndex] = StringColumn(IsUniqueIndex, "IsUnique");
			Columns[IsPrimaryIndex] = StringColumn(IsPrimaryIndex, "IsPrimary");
			// Type and Ordinal_Position are short columns, but their values are stored as ToString
			// text in GetRows.
			Columns[IndexTypeIndex] = ShortColumn(IndexTypeIndex, "Type");
			Columns[SortOrderIndex] = StringColumn(SortOrderIndex, "SortOrder", 255);
			Columns[OrdinalPositionIndex] = ShortColumn(OrdinalPositionIndex, "Ordinal_Position");

			base.Configure();
		}

		public override ItemList<ImportRecord> GetRows(IBaseConnection connection, LiveTableTarget restrictions, BatchOptions batchOptions) {

			var p = (ConnectionCore)((MetadataConnection)connection).GetCore();

			string catalogName = GetRestrictValue(restrictions, "CatalogName", batchOptions);
			string schemaName = GetRestrictValue(restrictions, "SchemaName", batchOptions);
			string tableName = GetRestrictValue(restrictions, "TableName", batchOptions);

			var options = new GetIndexesOptions() {
				Approximate = false,
				UniqueOnly = false,
				IncludePrimaryKey = true,
				ThrowOnError = true,
			};

			PrimaryKeyInfo[] indexes = null;

			try {
				indexes = p.GetIndexes(catalogName, schemaName, tableName, options);
			} catch (Exception e) {
				// Rethrows only when HandleError returns true. Otherwise indexes stays null and
				// the table is empty.
				if (HandleError(connection, e)) {
					throw;
				}
			}

			if (indexes == null) {
				return new ItemList<ImportRecord>();
			}

			var resultrows = new ItemList<ImportRecord>();

			// No source columns are merged, so rows contain only the ten fixed columns.
			ProcedureInfo[] columns = MergeColumns(Columns, null);

			var schema = GetSchema(columns);

			// One row per returned entry, with no filtering or sorting, so row order follows the
			// array from GetIndexes.
			foreach (var i in indexes) {
				var row = new RowData(columns.Length);
				row.EnsureSize(columns.Length);

				row.Set(CatalogNameIndex, i.GetCatalogName());
				row.Set(SchemaNameIndex, i.GetSchemaName());
				row.Set(TableNameIndex, i.GetTableName());
				row.Set(IndexNameIndex, i.GetIndexName());
				row.Set(ColumnNameIndex, i.GetColumnName());
				// IsUnique and IsPrimary are written as the ToString text of the returned values.
				row.Set(IsUniqueIndex, i.IsUnique().ToString());
				row.Set(IsPrimaryIndex, i.IsPrimary().ToString());
				row.Set(IndexTypeIndex, i.GetIndexType().ToString());
				row.Set(SortOrderIndex, i.GetSortOrder());
				row.Set(OrdinalPositionIndex, i.GetOrdinal().ToString());

				ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
				resultrows.Add(odbcRow);
			}

			return resultrows;
		}
	}
}
