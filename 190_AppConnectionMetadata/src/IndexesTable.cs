/*
 * Lists index columns as a virtual system table. The catalog, schema and table criteria are passed
 * to the session's metadata provider with options that request all indexes, exact results, their
 * columns and primary keys. Each returned entry becomes one row holding its names, its unique and
 * primary flags, its type, its sort order and its ordinal position, with non-string values
 * converted to text.
 */
using System;

namespace App.ConnectionMetadata
{
	internal sealed class IndexesTable : SchemaTableBase
    {
        
        public IndexesTable() : base("sys_indexes")
		{
		}
		public override void DefineColumns()
		{
			// Ten slots, one for each ordinal field from 0 to 9; Type and Ordinal_Position are
			// short-integer columns.
			base.Columns = new ColumnInfo[10];
			base.Columns[IndexesTable.CatalogNameOrdinal] = StringColumn(IndexesTable.CatalogNameOrdinal, "CatalogName", 255);
			base.Columns[IndexesTable.SchemaNameOrdinal] = StringColumn(IndexesTable.SchemaNameOrdinal, "SchemaName", 255);
			base.Columns[IndexesTable.TableNameOrdinal] = StringColumn(IndexesTable.TableNameOrdinal, "TableName", 512);
			base.Columns[IndexesTable.IndexNameOrdinal] = StringColumn(IndexesTable.IndexNameOrdinal, "IndexName", 255);
			base.Columns[IndexesTable.ColumnNameOrdinal] = StringColumn(IndexesTable.ColumnNameOrdinal, "ColumnName", 255);
			base.Columns[IndexesTable.IsUniqueOrdinal] = this.BoolColumn(IndexesTable.IsUniqueOrdinal, "IsUnique");
			base.Columns[IndexesTable.IsPrimaryOrdinal] = this.BoolColumn(IndexesTable.IsPrimaryOrdinal, "IsPrimary");
			base.Columns[IndexesTable.IndexTypeOrdinal] = ShortColumn(IndexesTable.IndexTypeOrdinal, "Type");
			base.Columns[IndexesTable.SortOrderOrdinal] = StringColumn(IndexesTable.SortOrderOrdinal, "SortOrder", 255);
			base.Columns[IndexesTable.OrdinalPositionOrdinal] = ShortColumn(IndexesTable.OrdinalPositionOrdinal, "Ordinal_Position");
			base.DefineColumns();
		}
		public override ExpressionList<IRow> BuildRowSet(DbSession session, QueryResult query, IValueSource values)
		{
			CatalogMetadataProvider provider = (CatalogMetadataProvider) ((ProviderContext) session).GetMetadataProvider();
			string catalog = this.GetCriteriaValue(query, "CatalogName", values);
			string schema = this.GetCriteriaValue(query, "SchemaName", values);
			string table = this.GetCriteriaValue(query, "TableName", values);
			// UniqueOnly false keeps non-unique indexes, Approximate false asks for exact data,
			// and the two Include flags add column names and primary keys to the result.
			IndexQueryOptions options = new IndexQueryOptions();
			options.UniqueOnly = false;
			options.Approximate = false;
			options.IncludeColumns = true;
			options.IncludePrimaryKeys = true;
			IndexInfo[] indexes = null;
			// If ShouldRethrow declines, the exception is dropped and the null result below turns
			// into an empty row set.
			try
			{
				indexes = provider.GetTables(catalog, schema, table, options);
			}
			catch (Exception ex)
			{
				if (ShouldRethrow(session, ex))
				{
					throw;
				}
			}
			if (indexes == null)
			{
				return new ExpressionList<IRow>();
			}
			ExpressionList<IRow> rows = new ExpressionList<IRow>();
			// No extra session columns are merged here, so every row has exactly the ten base
			// columns.
			ColumnInfo[] columns = this.MergeColumns(base.Columns, null);
			NameValueStore nameStore = SchemaTableBase.CreateNameStore(columns);
			for (int index = 0; index < indexes.Length; index++)
			{
				IndexInfo indexInfo = indexes[index];
				RowCollection row = new RowCollection(columns.Length);
				row.EnsureSize(columns.Length);
				row.SetValue(IndexesTable.CatalogNameOrdinal, indexInfo.GetCatalogName());
				row.SetValue(IndexesTable.SchemaNameOrdinal, indexInfo.GetSchemaName());
				row.SetValue(IndexesTable.TableNameOrdinal, indexInfo.GetTableName());
				row.SetValue(IndexesTable.IndexNameOrdinal, indexInfo.GetIndexName());
				row.SetValue(IndexesTable.ColumnNameOrdinal, indexInfo.GetColumnName());
				// Flags and numbers are turned into text with ToString before being stored,
				// matching how the other schema tables fill their rows.
				row.SetValue(IndexesTable.IsUniqueOrdinal, indexInfo.IsUnique().ToString());
				row.SetValue(IndexesTable.IsPrimaryOrdinal, indexInfo.IsPrimary().ToString());
				row.SetValue(IndexesTable.IndexTypeOrdinal, indexInfo.GetIndexType().ToString());
				row.SetValue(IndexesTable.SortOrderOrdinal, indexInfo.GetSortOrder());
				row.SetValue(IndexesTable.OrdinalPositionOrdinal, indexInfo.GetOrdinalPosition().ToString());
				IRow record = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
				rows.Add(record);
			}
			return rows;
		}

		/// <summary>
		/// Column positions used by both DefineColumns and BuildRowSet; changing one value means
		/// changing its slot in both places.
		/// </summary>
		public static readonly int CatalogNameOrdinal = 0;

		public static readonly int SchemaNameOrdinal = 1;

		public static readonly int TableNameOrdinal = 2;

		public static readonly int IndexNameOrdinal = 3;

		public static readonly int ColumnNameOrdinal = 4;

		public static readonly int IsUniqueOrdinal = 5;

		public static readonly int IsPrimaryOrdinal = 6;

		public static readonly int IndexTypeOrdinal = 7;

		public static readonly int SortOrderOrdinal = 8;

		public static readonly int OrdinalPositionOrdinal = 9;
	}
}
